/*
 * Builds the mount locations table for the site plan: a WPF canvas holding a title, a four-column
 * header and one row per unique footing type, which is added to the design panel and kept in
 * MLT_Table_Canvas. Before building, CreateMountLocationsTable puts the user origin entry at the
 * head of _FootingPoints, or drops a leftover one. Each row gets a letter (A–Z, then AA–ZZ), which
 * is written back onto its footing-type entry and into FDTableDictionary. Footing labelling then
 * goes to LabelFootings or LabelAllFootings. Hovering a letter cell recolours the matching footing
 * labels inside every Component2D on SitePlan2D.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using Orientation = System.Windows.Controls.Orientation;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region "Create MOUNT LOCATIONS TABLE"
        /// <summary>
        /// Returns the number of data rows added, which is 0 when _FootingPoints is empty; in that
        /// case nothing is added to designPanel and no labelling runs. Passing a margin of all
        /// zeros means "use MLT_Margin"; any other margin places the table there directly.
        /// </summary>
        private int CreateMountLocationsTable(XYD origin_xyd, PanelControl2D designPanel, double dataFontSize, Thickness margin)
        {
            int return_int = 0;
            // The type-text-to-letter map is rebuilt from scratch on every call and filled row by
            // row below, so entries from an earlier build never survive.
            FDTableDictionary.Clear();
            TopViewSiteInformation tvs = TopViewSiteInformation.Instance;

            // sort list to add user origin point 
            if (_UserOriginPoint != new Point(0, 0))
            {
                // With a user origin set and the list not already starting with "OriginPoint", the
                // origin entry is pushed to index 0. When the list already starts with an origin
                // entry, that entry is swapped for the current UserOriginFootingPoint, so the
                // origin appears only once, at the head.
                if (UserOriginFootingPoint != null && _FootingPoints.FirstOrDefault()?.Filename != "OriginPoint")
                {
                    _FootingPoints.Insert(0, UserOriginFootingPoint);
                }
                else
                {
                    _FootingPoints.RemoveAt(0);
                    _FootingPoints.Insert(0, UserOriginFootingPoint);

                }
            }
            else
            {
                // With no user origin, a leftover origin entry at the head is dropped so it does
                // not become a table row.
                if (_FootingPoints.FirstOrDefault()?.Filename == "OriginPoint")
                {
                    _FootingPoints.RemoveAt(0);
                }
            }

            #region "Create MOUNT LOCATIONS TABLE"
            if (_FootingPoints.Count > 0)
            {
                List<string> FootingLetters = new List<string>(); ;
                List<string> FootingLetters2 = new List<string>();

                // Builds 26 single letters followed by 26 doubled letters (AA, BB, ... ZZ). Union
                // keeps this order and removes nothing because no two strings are equal, giving 52
                // row labels; row c uses FootingLetters[c], so the 27th row is "AA".
                for (char ch = 'A'; ch <= 'Z'; ch++)
                {
                    FootingLetters.Add(ch.ToString());
                    FootingLetters2.Add(String.Format("{0}{1}", ch, ch));
                }

                var combo = (FootingLetters.Union(FootingLetters2));
                FootingLetters = combo.ToList<string>();

                // build dynamic list of unique footing types in this site plan
                UpdateuniqueFootingTypes();

                #region "Create Table" 

                // All sizes scale from dataFontSize. For dataFontSize 7: font 7.5, margin_size 1,
                // row height 14, columns 21, 63, 91.7 and 44.8. grand_width is 21+63+91.7+44.8−3 =
                // 217.5. Three margins are subtracted because the last three columns each shift
                // left by margin_size to overlap borders, so the title matches the narrower row
                // width.
                double font_size = dataFontSize + 0.5;
                double margin_size = dataFontSize / 7;
                double height = (dataFontSize * 2);

                double cabbage = (dataFontSize * 3);
                double corn = dataFontSize * 9.0;
                double tomatoe = dataFontSize * 13.1;
                // Metric sizes produce longer text, so the SIZE/DEPTH column widens to 18 font
                // sizes (126 for size 7) instead of 13.1.
                if (_MainWindow.MetricUnits) { tomatoe = dataFontSize * 18.0; }
                double potato = dataFontSize * 6.4;
                double grand_width = cabbage + corn + tomatoe + potato - (margin_size * 3);

                Brush CabbageBrush = Brushes.LightGray;
                var TabColor2 = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                Brush TabColor = TabColor2;

                Thickness marginSize = new Thickness(margin_size);
                FontWeight NormFont = FontWeights.Normal;
                FontWeight BoldFont = FontWeights.Bold;

                // The table starts at the stored _MountDetailTableMargin. When
                // TopViewSiteInformation holds no saved MLT margin, it is placed 40 units right of
                // TR at TR's height instead.
                MLT_Margin = new Thickness(_MountDetailTableMargin.X, _MountDetailTableMargin.Y, 0, 0);
                // check if position is unset (top-right default position of the MLT_Table Canvas)
                if (tvs.MLTMargin == new Thickness(0))
                {
                    // if unset, position relative to the MOT_Table_Canvas 
                    MLT_Margin = new Thickness(TR.X + 40, TR.Y, 0, 0);
                    // Records MOT_Table_Canvas's top-left corner as the saved table position.
                    _MountDetailTableMargin = new Point(MOT_Table_Canvas.Margin.Left, MOT_Table_Canvas.Margin.Top);
                }
                // The Tag "MLT_TABLE" marks this canvas among the design panel's children.
                Canvas MT_canvas = new Canvas()
                {
                    Margin = margin == new Thickness(0, 0, 0, 0) ? MLT_Margin : margin,
                    Tag = "MLT_TABLE"
                };

                StackPanel MT_sp = new StackPanel();
                MT_sp.Orientation = Orientation.Vertical;

                // The title is not hit-testable, so mouse input passes through it, and it spans
                // the whole overlapped row width.
                TextBox MLT_Title_tb = new TextBox()
                {
                    Width = grand_width,
                    Text = MLT_Title,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsHitTestVisible = false,
                    FontSize = font_size,
                    Height = height,
                    FontWeight = BoldFont,
                    BorderThickness = marginSize,
                    Background = CabbageBrush
                };
                MT_sp.Children.Add(MLT_Title_tb);
                // The negative top margin pulls each row up by one border thickness so adjacent
                // borders share a line instead of doubling.
                StackPanel header_sp = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    Height = height,
                    Margin = new Thickness(0, -margin_size, 0, 0),
                };
                // Header cells set the width and content alignment that every data cell in the
                // same column copies, which keeps the columns aligned.
                TextBox letter_header_tb = new TextBox()
                {
                    Width = cabbage,
                    Text = "#",
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = BoldFont,
                    BorderThickness = marginSize,
                    Background = TabColor,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                header_sp.Children.Add(letter_header_tb);
                TextBox type_header_tb = new TextBox()
                {
                    Width = corn,
                    Text = "TYPE",
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = BoldFont,
                    BorderThickness = marginSize,
                    Background = TabColor,
                    Margin = new Thickness(-margin_size, 0, 0, 0),
                };
                header_sp.Children.Add(type_header_tb);
                TextBox size_header_tb = new TextBox()
                {
                    Width = tomatoe,
                    Text = "SIZE/DEPTH",
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = BoldFont,
                    BorderThickness = marginSize,
                    Background = TabColor,
                    Margin = new Thickness(-margin_size, 0, 0, 0),
                };
                header_sp.Children.Add(size_header_tb);
                TextBox qty_header_tb = new TextBox()
                {
                    Width = potato,
                    Text = Qty_Header,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = BoldFont,
                    BorderThickness = marginSize,
                    Background = TabColor,
                    Margin = new Thickness(-margin_size, 0, 0, 0),
                };
                header_sp.Children.Add(qty_header_tb);
                MT_sp.Children.Add(header_sp);
                // add all the rows
                int c = 0;
                // Listed part numbers get fixed ranks from −10000 to −9980 and come first in that
                // order; every other type ranks −1 and follows. For example, "AE-1025" (−9997)
                // sorts before "BE-0450" (−9993). OrderBy is stable, so unlisted types keep their
                // order from uniqueFootingTypes.
                var dictionary = uniqueFootingTypes.OrderBy(suft => {
                    return suft.Value.SM_PartNumber == "AE-7190-R5" ? -10000 : 
                        suft.Value.SM_PartNumber == "AE-7046-R35" ? -9999 :
                        suft.Value.SM_PartNumber == "AE-7046-RV" ? -9998 :
                        suft.Value.SM_PartNumber == "AE-1025" ? -9997 :
                        suft.Value.SM_PartNumber == "AE-5003" ? -9996 :
                        suft.Value.SM_PartNumber == "AE-0643" ? -9995 :
                        suft.Value.SM_PartNumber == "AD-0661" ? -9994 :
                        suft.Value.SM_PartNumber == "BE-0450" ? -9993 :
                        suft.Value.SM_PartNumber == "AE-1701-1" ? -9992 :
                        suft.Value.SM_PartNumber == "FS-1702-3-DS-SM" ? -9991 :
                        suft.Value.SM_PartNumber == "FS-1702-4-DS-SM" ? -9990 :
                        suft.Value.SM_PartNumber == "FS-1702-5-DS-SM" ? -9989 :
                        suft.Value.SM_PartNumber == "FS-1702-6-DS-SM" ? -9988 :
                        suft.Value.SM_PartNumber == "AE-1701-1-STL" ? -9987 :
                        suft.Value.SM_PartNumber == "FS-1702-3-DS-SM-STL" ? -9986 :
                        suft.Value.SM_PartNumber == "FS-1702-4-DS-SM-STL" ? -9985 :
                        suft.Value.SM_PartNumber == "FS-1702-5-DS-SM-STL" ? -9984 :
                        suft.Value.SM_PartNumber == "FS-1702-6-DS-SM-STL" ? -9983 :
                        suft.Value.SM_PartNumber == "FS-1702-7-DS-SM-STL" ? -9982 :
                        suft.Value.SM_PartNumber == "FS-1702-8-DS-SM-STL" ? -9981 :
                        suft.Value.SM_PartNumber == "None" ? -9980 : -1;
                });
                // Letters are handed out in this sorted order, so a type's letter depends on its
                // rank among the types present.
                foreach (var suft in dictionary)
                {
                    Brush DataBrush = Brushes.Black;
                    StackPanel data_sp = new StackPanel()
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Height = height,
                        Margin = new Thickness(0, -margin_size, 0, 0),
                    };

                    var LetterWidth = letter_header_tb.Width;
                    // The Tag carries the row letter so the hover handlers can match it against
                    // footing label tags on the plan.
                    TextBox letter_data_tb = new TextBox()
                    {
                        Width = LetterWidth,
                        Text = FootingLetters[c],
                        Foreground = DataBrush,
                        HorizontalContentAlignment = letter_header_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = letter_header_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = NormFont,
                        BorderThickness = marginSize,
                        Margin = new Thickness(0, 0, 0, 0),
                        ToolTip = $"P/N: {suft.Value.SM_PartNumber}",
                        Tag = FootingLetters[c]
                    };
                    // Entering the cell highlights the same letter's labels on the plan, and
                    // leaving clears them.
                    letter_data_tb.MouseEnter += FootingLetter_Tb_MouseEnter;
                    letter_data_tb.MouseLeave += FootingLetter_Tb_MouseLeave;
                    // Post mounts get a tooltip with post filename and height unless the filename
                    // is "N/A". Their letter cell is white when the part number is "None" and
                    // takes a highlight colour otherwise.
                    if (suft.Value.MountingType == ActiveMountEnum.Post)
                    {
                        if (suft.Value.PostFilename != "N/A")
                        {
                            letter_data_tb.ToolTip = $"{suft.Value.PostFilename} - Post Height: {suft.Value.PostHeight}\", P/N: {suft.Value.SM_PartNumber}";
                        }
                        if (suft.Value.MountingType == ActiveMountEnum.Post)
                        {
                            if (suft.Value.SM_PartNumber == "None")
                                letter_data_tb.Background = Brushes.White;
                            else
                                letter_data_tb.Background = ColorHelper.GetBrushFromHexString("#FFFFBE35");
                        }
                    }
                    // The assigned letter is stored on the footing-type entry itself, so it stays
                    // attached to that type after the table is built.
                    suft.Value.Letter = FootingLetters[c];
                    data_sp.Children.Add(letter_data_tb);

                    TextBox type_data_tb = new TextBox()
                    {
                        Width = type_header_tb.Width,
                        Text = $"{suft.Value.FootingType}",
                        Foreground = DataBrush,
                        HorizontalContentAlignment = type_header_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = type_header_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = NormFont,
                        BorderThickness = marginSize,
                        Margin = new Thickness(-margin_size, 0, 0, 0),
                    };
                    // For post mounts, or filenames containing "-SM", the TYPE column shows the
                    // part number instead of FootingType, unless the part number is "None".
                    if (suft.Value.PostFilename.Contains("-SM") || suft.Value.MountingType == ActiveMountEnum.Post)
                    {
                        if (suft.Value.SM_PartNumber != "None")
                        { type_data_tb.Text = suft.Value.SM_PartNumber; }
                    }
                    // The origin row always reads "Origin Point" in dark green, whatever the
                    // part-number rules set above.
                    if (suft.Value.Filename == "OriginPoint")
                    {
                        type_data_tb.Text = "Origin Point";
                        type_data_tb.Foreground = Brushes.DarkGreen;
                    }
                    data_sp.Children.Add(type_data_tb);
                    // The map is keyed on the text shown in the TYPE column, not the dictionary
                    // key. When two rows show the same text, the earlier row's letter wins.
                    if (!FDTableDictionary.ContainsKey(type_data_tb.Text))
                        FDTableDictionary.Add(type_data_tb.Text, letter_data_tb.Text);

                    // Imperial text has the form W:24" x L:24" x D:36", built from the raw width,
                    // length and depth values.
                    TextBox size_data_tb = new TextBox()
                    {
                        Width = size_header_tb.Width,
                        Text = "W:" + suft.Value.FootingWidth + "\"" + " x L:" + suft.Value.FootingLength + "\"" + " x D:" + suft.Value.FootingDepth + "\"",
                        Foreground = DataBrush,
                        HorizontalContentAlignment = size_header_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = size_header_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = NormFont,
                        BorderThickness = marginSize,
                        Margin = new Thickness(-margin_size, 0, 0, 0),
                    };
                    // In metric mode the whole size text is replaced, with each dimension
                    // converted separately using _metricDigits.
                    if (_MainWindow.MetricUnits) size_data_tb.Text = $"W:{GetMetricMeasurementFromDistance(Convert.ToDouble(suft.Value.FootingWidth), _metricDigits, true)} x L:{GetMetricMeasurementFromDistance(Convert.ToDouble(suft.Value.FootingLength), _metricDigits, true)} x D:{GetMetricMeasurementFromDistance(Convert.ToDouble(suft.Value.FootingDepth), _metricDigits, true)}";
                    // A real SM_Description overrides either size format for post or "-SM" mounts.
                    if (suft.Value.PostFilename.Contains("-SM") || suft.Value.MountingType == ActiveMountEnum.Post)
                    {
                        if (suft.Value.SM_Description != "None")
                        { size_data_tb.Text = $"{suft.Value.SM_Description}"; }
                    }
                    if (suft.Value.Filename == "OriginPoint")
                    {
                        // The origin row shows the user origin's rounded X,Y followed by "(0,0)".
                        // For example, 123.6 and 45.2 give "124, 45 (0,0)"; Math.Round rounds
                        // halves to even, so 2.5 gives 2.
                        size_data_tb.Text = $"{Math.Round(_UserOriginPointXY.X, 0)}, {Math.Round(_UserOriginPointXY.Y, 0)} (0,0)";
                        size_data_tb.Foreground = Brushes.DarkGreen;
                    }
                    data_sp.Children.Add(size_data_tb);

                    TextBox qty_data_tb = new TextBox()
                    {
                        Text = suft.Value.Qty.ToString(),
                        Foreground = DataBrush,
                        Width = qty_header_tb.Width,
                        HorizontalContentAlignment = qty_header_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = qty_header_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = NormFont,
                        BorderThickness = marginSize,
                        Margin = new Thickness(-margin_size, 0, 0, 0),
                    };
                    data_sp.Children.Add(qty_data_tb);
                    MT_sp.Children.Add(data_sp);

                    // return_int and c advance together, one per row; c also indexes
                    // FootingLetters.
                    return_int += 1;
                    c += 1;
                }

                // The finished table goes onto the design panel and is also kept in
                // MLT_Table_Canvas.
                MT_canvas.Children.Add(MT_sp);
                designPanel.Children.Add(MT_canvas);
                MLT_Table_Canvas = MT_canvas;
                // A nonzero diagonal distance on origin_xyd sends labelling through LabelFootings
                // with that origin. Otherwise LabelAllFootings runs with both dictionaries null,
                // which labels every component in _FootingPointsDictionary.
                if (origin_xyd.Diag_Distance != 0)
                { LabelFootings(origin_xyd); }
                else
                { LabelAllFootings(null, null); }
                #endregion
            }
            #endregion

            return return_int;
        }
        /// <summary>
        /// Clears the highlight of labels whose tag matches the letter cell's Tag.
        /// </summary>
        private void FootingLetter_Tb_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is TextBox b && b.Tag != null)
            {
                HighlightLabels(b.Tag.ToString(), Brushes.Transparent);
            }
        }

        /// <summary>
        /// Highlights labels whose tag matches the letter cell's Tag in sky blue.
        /// </summary>
        private void FootingLetter_Tb_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is TextBox b && b.Tag != null)
            {
                HighlightLabels(b.Tag.ToString(), Brushes.SkyBlue);
            }
        }

        /// <summary>
        /// Walks every Component2D on SitePlan2D, then each child canvas tagged "FOOTING_LABELS"
        /// inside its content canvas, and recolours each TextBlock whose Tag equals the letter.
        /// Both tag comparisons ignore case, so "aa" and "AA" match.
        /// </summary>
        private void HighlightLabels(string letter, Brush color)
        {
            foreach (var item in SitePlan2D.Children)
            {
                if (item is Component2D c2D)
                {
                    Canvas mainCanvas = c2D.Content as Canvas;
                    foreach (var child in mainCanvas.Children)
                    {
                        if (child is Canvas childCanvas && childCanvas.Tag.ToString().ToUpper() == "FOOTING_LABELS")
                        {
                            if (childCanvas.Children.Count > 0)
                            {
                                foreach (var block in childCanvas.Children)
                                {
                                    if (block is TextBlock textblock)
                                    {
                                        if (textblock.Tag != null && textblock.Tag.ToString().ToUpper() == letter.ToUpper())
                                        {
                                            textblock.Background = color;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, work happens when both dictionaries are null,
        /// or when FirstFootingsDictionary has exactly one entry; calls with 0 or 2+ entries there
        /// do nothing. numLabeled is passed into and returned from each ProcessVertexList call, so
        /// the count runs on across components.
        /// </summary>
        private void LabelAllFootings(Dictionary<Component2D, List<FootingPoint>> FirstFootingsDictionary, Dictionary<Component2D, List<FootingPoint>> OtherFootingsDictionary)
        {
            if (FirstFootingsDictionary == null && OtherFootingsDictionary == null ||
                (FirstFootingsDictionary != null && FirstFootingsDictionary.Count == 1) && OtherFootingsDictionary.Count >= 0)
            {
                int numLabeled = 0;
                if (FirstFootingsDictionary == null && OtherFootingsDictionary == null)
                {
                    // For each component, post footings sorted by X come first, followed by all
                    // other footings sorted by X.
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in _FootingPointsDictionary)
                    {
                        List<FootingPoint> FirstFootings_List = new List<FootingPoint>();
                        List<FootingPoint> OtherFootings_List = new List<FootingPoint>();
                        List<FootingPoint> allFootings_List = new List<FootingPoint>();
                        var first_ft = ftp.Value.Where(vt => vt.FootingType == "PostFooting").OrderBy(vt => vt.Point.X);
                        var others_ft = ftp.Value.Where(vt => vt.FootingType != "PostFooting").OrderBy(vt => vt.Point.X);
                        FirstFootings_List = first_ft.ToList();
                        // When a user origin is set and belongs to this component (matched by
                        // Structure2D name), it is placed ahead of the post footings so it is
                        // processed first.
                        if (_UserOriginPoint != new Point(0, 0) && UserOriginFootingPoint.Structure2D.Name == ftp.Key.Name)
                        {
                            // This search only checks that SitePlan2D holds at least one
                            // Component2D; the origin is inserted only when one is found and
                            // UserOriginFootingPoint is non-null.
                            Component2D c2d = null;
                            foreach (var c in SitePlan2D.Children)
                            {
                                if (c is Component2D)
                                {
                                    c2d = c as Component2D;
                                    break;
                                }
                            }
                            if (c2d != null && UserOriginFootingPoint != null)
                            {
                                FirstFootings_List.Insert(0, UserOriginFootingPoint);
                            }
                        }
                        OtherFootings_List = others_ft.ToList();
                        // Union removes duplicates while keeping first-seen order, so a footing in
                        // both lists appears once, at its earlier position.
                        allFootings_List = FirstFootings_List.Union(OtherFootings_List).ToList();
                        // Both this path and the first-dictionary path pass true as the last
                        // argument; the other-dictionary loop passes false.
                        numLabeled = ProcessVertexList(allFootings_List, ftp, numLabeled, true);
                    }
                }
                else
                {
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in FirstFootingsDictionary)
                    {
                        List<FootingPoint> FirstFootings_List = new List<FootingPoint>();
                        List<FootingPoint> OtherFootings_List = new List<FootingPoint>();
                        List<FootingPoint> allFootings_List = new List<FootingPoint>();
                        XYD userXYD = null;
                        if (LastButtonPressed != null && LastButtonPressed.Tag != null && LastButtonPressed.Tag is XYD)
                        {
                            userXYD = LastButtonPressed.Tag as XYD;
                        }
                        // The first footing of each list stays at the head, and the remaining
                        // footings are split into post and other footings, each sorted by X,
                        // behind it.
                        var first_ft = ftp.Value.Where(vt => vt.FootingType == "PostFooting" && vt != ftp.Value.First()).OrderBy(vt => vt.Point.X);
                        var others_ft =  ftp.Value.Where(vt => vt.FootingType != "PostFooting" && vt != ftp.Value.First()).OrderBy(vt => vt.Point.X);
                        List<FootingPoint> whd = new List<FootingPoint>() { ftp.Value.First() };
                        FirstFootings_List = first_ft.ToList();
                        OtherFootings_List = others_ft.ToList();
                        // Union keeps the pinned first footing at index 0 and drops any repeat of
                        // it from the sorted lists.
                        allFootings_List = whd.Union(FirstFootings_List).Union(OtherFootings_List).ToList();
                        numLabeled = ProcessVertexList(allFootings_List, ftp, numLabeled, true);
                    }
                    // Components in the other dictionary get the same post-then-other ordering by
                    // X, without a pinned first footing.
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in OtherFootingsDictionary)
                    {
                        List<FootingPoint> FirstFootings_List = new List<FootingPoint>();
                        List<FootingPoint> OtherFootings_List = new List<FootingPoint>();
                        List<FootingPoint> allFootings_List = new List<FootingPoint>();
                        var first_ft = ftp.Value.Where(vt => vt.FootingType == "PostFooting").OrderBy(vt => vt.Point.X);
                        var others_ft = ftp.Value.Where(vt => vt.FootingType != "PostFooting").OrderBy(vt => vt.Point.X);
                        FirstFootings_List = first_ft.ToList();
                        OtherFootings_List = others_ft.ToList();
                        allFootings_List = FirstFootings_List.Union(OtherFootings_List).ToList();
                        numLabeled = ProcessVertexList(allFootings_List, ftp, numLabeled, false);
                    }
                }
            }
        }
        #endregion
    }
}
