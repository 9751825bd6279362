/*
 * Builds the mount locations table, a WPF grid of read-only text boxes listing each unique footing
 * type with a letter, type or part number, size or description, and quantity, and places it on a
 * design panel. While the rows are built, each footing type gets its letter and FDTableDictionary
 * maps the displayed type text to that letter. Once the table is placed, the footings on the 2D
 * site plan are labeled through LabelFootings or LabelAllFootings. Hovering a letter cell colours
 * the matching footing labels in SitePlan2D by comparing the cell's Tag with each label's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Windows.Threading;
using PlayDesignerData;
using System.ComponentModel.Design;
using System.Windows.Media.Media3D;
using DrawingPoint = System.Drawing.Point;
using HelixToolkit.Wpf;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using PlayDesigner.Data_Structures;
using static PlayDesigner.Utilities.PointArrayHelper;
using static PlayDesigner.W3E_POST_HELPER;
using System.Runtime.CompilerServices;
using AS3;
using static PlayDesigner.A3D_HELPER;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the number of rows written, one per entry in uniqueFootingTypes. The new canvas
        /// is added to designPanel and also kept in MLT_Table_Canvas. A zero margin means the
        /// stored table position is used.
        /// </summary>
        int CreateMountLocationsTable(XYD origin_xyd, PanelControl2D designPanel, double dataFontSize, Thickness margin)
        {
            // Counts the data rows. It stays 0 when there are no footing points, because the whole
            // build is skipped.
            int vertexCount = 0;
            // Cleared on every call so the map holds only the rows of this table. With no footing
            // points it stays empty.
            FDTableDictionary.Clear();
            if (_FootingPoints.Count > 0)
            {
                // Row labels: A to Z followed by doubled letters AA to ZZ.
                List<string> letters = new List<string>();
                List<string> dups = new List<string>();
                for (char c = 'A'; c <= 'Z'; c++)
                {
                    letters.Add(c.ToString());
                    dups.Add(string.Format("{0}{1}", c, c));
                }

                // All 52 strings are distinct and Union keeps first-seen order, so letters runs
                // A..Z then AA..ZZ. indexCount indexes this list directly, so the table has labels
                // for at most 52 footing types.
                IEnumerable<string> all = letters.Union(dups);
                letters = all.ToList();

                

                // Refreshes uniqueFootingTypes, which the rows below are built from.
                UpdateuniqueFootingTypes();

                // Every size scales with dataFontSize. The metric size column is wider because it
                // holds converted measurements rather than inch values.
                double LM_FS = dataFontSize + 0.5;
                double txtBoxInernalMargin = dataFontSize / 7.0;
                double letterBoxWidth = dataFontSize * 2.0;
                double qtyBoxWidth = dataFontSize * 3.0;
                double typeBoxWidth = dataFontSize * 9;
                double depBoxWidth = dataFontSize * 13.1;
                if (_MainWindow.MetricUnits) depBoxWidth = dataFontSize * 18.0;
                double headerBoxWidth = dataFontSize * 6.4;
                // Each of the three columns after the first is shifted left by the internal margin
                // so their borders overlap, so the title is narrowed by three margins to match the
                // row width. For dataFontSize 10: 30 + 90 + 131 + 64 - 3 × 1.43 ≈ 310.7.
                double totalWidth = qtyBoxWidth + typeBoxWidth + depBoxWidth + headerBoxWidth - txtBoxInernalMargin * 3.0;

                Brush LightBrush = Brushes.LightGray;
                Brush DarkBrush = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                Thickness internalMargin = new Thickness(txtBoxInernalMargin);
                FontWeight notSoBoldWeight = FontWeights.Normal;
                FontWeight mediumWeight = FontWeights.Bold;
                // The table position starts from the stored _MountDetailTableMargin point.
                MLT_Margin = new Thickness(_MountDetailTableMargin.X, _MountDetailTableMargin.Y, 0, 0);

                // With no saved margin in the site information, the table is placed 40 units right
                // of TR. The stored point is then taken from the MOT table canvas margin.
                if (TopViewSiteInformation.Instance.MLTMargin == new Thickness(0))
                {
                    MLT_Margin = new Thickness(TR.X + 40, TR.Y, 0, 0);
                    _MountDetailTableMargin = new Point(MOT_Table_Canvas.Margin.Left, MOT_Table_Canvas.Margin.Top);
                }

                // The Tag lets this canvas be recognised as the mount locations table among the
                // panel's children.
                Canvas MLT_Canvas = new Canvas()
                {
                    Margin = margin == new Thickness(0, 0, 0, 0) ? MLT_Margin : margin,
                    Tag = "MLT_TABLE"
                };

                StackPanel MLT_maxBox = new StackPanel() { Orientation = Orientation.Vertical };
                // Title row spanning the full table width. It ignores hit testing, so clicks pass
                // through it.
                TextBox headerHeader_tb = new TextBox() 
                { 
                    Width = totalWidth,  
                    Text = FT_Title,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                    FontSize = LM_FS,
                    Height = letterBoxWidth,
                    FontWeight = mediumWeight,
                    BorderThickness = internalMargin,
                    Background = LightBrush,
                };

                MLT_maxBox.Children.Add(headerHeader_tb);

                // The negative top margin pulls each row up by one border thickness so adjoining
                // borders overlap instead of doubling.
                StackPanel columnHeaders_sp = new StackPanel { Orientation = Orientation.Horizontal, Height = letterBoxWidth, Margin = new Thickness(0, -txtBoxInernalMargin, 0, 0) };

                // The header widths and alignments set here are copied by every data cell below,
                // so changing a header changes its whole column.
                TextBox index_hd_tb = new TextBox()
                {
                    Width = qtyBoxWidth,
                    Text = "#",
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = mediumWeight,
                    BorderThickness = internalMargin,
                    Background = DarkBrush,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                columnHeaders_sp.Children.Add(index_hd_tb);

                TextBox type_hd_tb = new TextBox()
                {
                    Width = typeBoxWidth,
                    Text = "TYPE", 
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = mediumWeight,
                    BorderThickness = internalMargin,
                    Background = DarkBrush,
                    Margin = new Thickness(-txtBoxInernalMargin, 0, 0, 0)
                };
                columnHeaders_sp.Children.Add(type_hd_tb);

                TextBox dimen_hd_tb = new TextBox()
                {
                    Width = depBoxWidth,
                    Text = "SIZE/DEPTH",
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = mediumWeight,
                    BorderThickness = internalMargin,
                    Background = DarkBrush,
                    Margin = new Thickness(-txtBoxInernalMargin, 0, 0, 0)
                };
                columnHeaders_sp.Children.Add(dimen_hd_tb);

                // The quantity column header uses Qty_Header, and its width comes from
                // headerBoxWidth.
                TextBox qty_hd_tb = new TextBox()
                {
                    Width = headerBoxWidth,
                    Text = Qty_Header,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    FontSize = dataFontSize,
                    FontWeight = mediumWeight,
                    BorderThickness = internalMargin,
                    Background = DarkBrush,
                    Margin = new Thickness(-txtBoxInernalMargin, 0, 0, 0)
                };
                columnHeaders_sp.Children.Add(qty_hd_tb);

                MLT_maxBox.Children.Add(columnHeaders_sp);

                int indexCount = 0;

                // Listed part numbers sort first, in the order written, with keys -10000 up to
                // -9980. Every other part number gets -1 and sorts after them. LINQ orderby is
                // stable, so the unlisted types keep their dictionary order.
                var UFTsorted = from suft in uniqueFootingTypes orderby 
                                suft.Value.SM_PartNumber == "AE-7190-R5" ? -10000 
                                : suft.Value.SM_PartNumber == "AE-7046-R35" ? -9999 
                                : suft.Value.SM_PartNumber == "AE-7046-RV" ? -9998 
                                : suft.Value.SM_PartNumber == "AE-1025" ? -9997 
                                : suft.Value.SM_PartNumber == "AE-5003" ? -9996 
                                : suft.Value.SM_PartNumber == "AE-0643" ? -9995 
                                : suft.Value.SM_PartNumber == "AD-0661" ? -9994 
                                : suft.Value.SM_PartNumber == "BE-0450" ? -9993 
                                : suft.Value.SM_PartNumber == "AE-1701-1" ? -9992 
                                : suft.Value.SM_PartNumber == "FS-1702-3-DS-SM" ? -9991 
                                : suft.Value.SM_PartNumber == "FS-1702-4-DS-SM" ? -9990 
                                : suft.Value.SM_PartNumber == "FS-1702-5-DS-SM" ? -9989 
                                : suft.Value.SM_PartNumber == "FS-1702-6-DS-SM" ? -9988 
                                : suft.Value.SM_PartNumber == "AE-1701-1-STL" ? -9987 
                                : suft.Value.SM_PartNumber == "FS-1702-3-DS-SM-STL" ? -9986 
                                : suft.Value.SM_PartNumber == "FS-1702-4-DS-SM-STL" ? -9985 
                                : suft.Value.SM_PartNumber == "FS-1702-5-DS-SM-STL" ? -9984 
                                : suft.Value.SM_PartNumber == "FS-1702-6-DS-SM-STL" ? -9983 
                                : suft.Value.SM_PartNumber == "FS-1702-7-DS-SM-STL" ? -9982 
                                : suft.Value.SM_PartNumber == "FS-1702-8-DS-SM-STL" ? -9981 
                                : suft.Value.SM_PartNumber == "None" ? -9980 
                                : -1
                                

                                select suft;

                Brush text_color = Brushes.Black;

                // One row per unique footing type, in sorted order. The row's position decides its
                // letter.
                foreach (KeyValuePair<string, FootingPoint> type_key in UFTsorted)
                {
                    StackPanel rowValues_sp = new StackPanel { Orientation = Orientation.Horizontal, Height = letterBoxWidth, Margin = new Thickness(0, -txtBoxInernalMargin, 0, 0) };

                    // The Tag holds the row letter. The hover handlers use it to find the footing
                    // labels with the same letter.
                    TextBox index_tb = new TextBox()
                    {
                        Width = index_hd_tb.Width,
                        Text = letters[indexCount],
                        Foreground = text_color,
                        HorizontalContentAlignment = index_hd_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = index_hd_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = notSoBoldWeight,
                        BorderThickness = internalMargin,
                        Margin = new Thickness(0, 0, 0, 0),
                        ToolTip = $"P/N: {type_key.Value.SM_PartNumber}",
                        Tag = letters[indexCount]
                    };

                    index_tb.MouseEnter += FootingLetter_Tb_MouseEnter;
                    index_tb.MouseLeave += FootingLetter_Tb_MouseLeave;

                    // For mechanical mounts, the tooltip shows the post file and height when a
                    // post file is set. The letter cell is white when the part number is "None"
                    // and tinted otherwise.
                    if (type_key.Value.MountingType == ActiveMountEnum.Mech)
                    {
                        if (type_key.Value.PostFilename != "N/A")
                        {
                            index_tb.ToolTip = $"{type_key.Value.PostFilename} - Post Height: {type_key.Value.PostHeight}\", P/N: {type_key.Value.SM_PartNumber}";
                        }

                        if (type_key.Value.MountingType == ActiveMountEnum.Mech)
                        {
                            if (type_key.Value.SM_PartNumber == "None") index_tb.Background = Brushes.White;
                            else index_tb.Background = ColorHelper.GetBrushFromHexString("#FFFFBE35");
                        }
                        
                    }
                       

                    // The letter is written back onto the footing type object, so it carries the
                    // same letter shown in the table.
                    type_key.Value.Letter = letters[indexCount];
                    rowValues_sp.Children.Add(index_tb);

                    TextBox type_tb = new TextBox()
                    {
                        Width = type_hd_tb.Width,
                        Text = type_key.Value.FootingType,
                        Foreground = text_color,
                        HorizontalContentAlignment = type_hd_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = type_hd_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = notSoBoldWeight,
                        BorderThickness = internalMargin,
                        Margin = new Thickness(-txtBoxInernalMargin, 0, 0, 0)
                    };

                    // For "-SM" post files or mechanical mounts, the type column shows the part
                    // number instead of the footing type, unless the part number is "None".
                    if (type_key.Value.PostFilename.Contains("-SM") || type_key.Value.MountingType == ActiveMountEnum.Mech)
                    {
                        if(type_key.Value.SM_PartNumber == "None")
                        {
                        }
                        else
                        {
                            type_tb.Text = type_key.Value.SM_PartNumber;
                        }
                    }
                    
                    rowValues_sp.Children.Add(type_tb);
                    // Maps the displayed type text to the row letter. If two rows show the same
                    // text, the first row's letter is kept.
                    if (!FDTableDictionary.ContainsKey(type_tb.Text)) FDTableDictionary.Add(type_tb.Text, index_tb.Text);


                    // The default size text gives width, length and depth with inch marks, for
                    // example W:24" x L:24" x D:36".
                    TextBox dimen_tb = new TextBox()
                    {
                        Width = dimen_hd_tb.Width,                       
                        Text = $"W:{type_key.Value.FootingWidth}\" x L:{type_key.Value.FootingLength}\" x D:{type_key.Value.FootingDepth}\"",
                        Foreground = text_color,
                        HorizontalContentAlignment = dimen_hd_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = dimen_hd_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = notSoBoldWeight,
                        BorderThickness = internalMargin,
                        Margin = new Thickness(-txtBoxInernalMargin, 0, 0, 0)
                    };

                    // In metric mode, each dimension is converted with _metricDigits. The inch
                    // marks are dropped because the converted text replaces them.
                    if(_MainWindow.MetricUnits) dimen_tb.Text = $"W:{GetMetricMeasurementFromDistance(Convert.ToDouble(type_key.Value.FootingWidth), _metricDigits)} x L:{GetMetricMeasurementFromDistance(Convert.ToDouble(type_key.Value.FootingLength), _metricDigits)} x D:{GetMetricMeasurementFromDistance(Convert.ToDouble(type_key.Value.FootingDepth), _metricDigits)}";

                    // Under the same "-SM" or mechanical condition, the description replaces the
                    // size text unless the description is "None". This overrides the metric text
                    // as well.
                    if (type_key.Value.PostFilename.Contains("-SM") || type_key.Value.MountingType == ActiveMountEnum.Mech)
                    {
                        if(type_key.Value.SM_Description == "None")
                        {

                        }
                        else dimen_tb.Text = type_key.Value.SM_Description;
                    }       
                    
                    rowValues_sp.Children.Add(dimen_tb);

                    // Shows the quantity stored on the footing type, formatted with ToString.
                    TextBox qty_tb = new TextBox()
                    {
                        Text = type_key.Value.Qty.ToString(),
                        Foreground = text_color,
                        Width = qty_hd_tb.Width,
                        HorizontalContentAlignment = qty_hd_tb.HorizontalContentAlignment,
                        VerticalContentAlignment = qty_hd_tb.VerticalContentAlignment,
                        IsReadOnly = true,
                        FontSize = dataFontSize,
                        FontWeight = notSoBoldWeight,
                        BorderThickness = internalMargin,
                        Margin = new Thickness(-txtBoxInernalMargin, 0, 0, 0)
                    };
                    rowValues_sp.Children.Add(qty_tb);

                    MLT_maxBox.Children.Add(rowValues_sp);

                    // vertexCount and indexCount rise together, so the returned count equals the
                    // number of letters used.
                    vertexCount++;
                    indexCount++;
                }

                MLT_Canvas.Children.Add(MLT_maxBox);
                designPanel.Children.Add(MLT_Canvas);
                // Keeps a reference to the placed table canvas.
                MLT_Table_Canvas = MLT_Canvas;

                // A non-zero diagonal distance on the origin means footings are labeled relative
                // to that origin. Otherwise every footing is labeled from
                // _FootingPointsDictionary.
                if (origin_xyd.Diag_Distance != 0)
                {
                    LabelFootings(origin_xyd);
                }
                else
                {
                    LabelAllFootings(null, null);
                }
            }

            return vertexCount;
        }

        /// <summary>
        /// Clears the highlight on the footing labels whose Tag matches this letter cell.
        /// </summary>
        private void FootingLetter_Tb_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBox TEXTBOX = sender as TextBox;

            if (TEXTBOX != null && TEXTBOX.Tag != null)
            {
                HighlightLabels(TEXTBOX.Tag.ToString(), System.Windows.Media.Brushes.Transparent);
            }
        }

        /// <summary>
        /// Highlights, in sky blue, the footing labels whose Tag matches the hovered letter cell.
        /// </summary>
        private void FootingLetter_Tb_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBox TEXTBOX = sender as TextBox;

            if (TEXTBOX != null && TEXTBOX.Tag != null)
            {
                HighlightLabels(TEXTBOX.Tag.ToString(), System.Windows.Media.Brushes.SkyBlue);
            }
        }

        /// <summary>
        /// Walks each Component2D on SitePlan2D, then the canvases inside its content canvas that
        /// are tagged FOOTING_LABELS. Every TextBlock whose Tag equals the letter gets the given
        /// background.
        /// </summary>
        private void HighlightLabels(string letter, Brush color)
        {
            foreach (var panelChild in SitePlan2D.Children)
            {
                Component2D component = panelChild as Component2D;
                if (component != null)
                {
                    Canvas cmpltCanvas = component.Content as Canvas;
                    foreach (var child in cmpltCanvas.Children)
                    {
                        Canvas baseCanvas_OR_DynamicCanvas = child as Canvas;

                        // The tag check ignores case, so "footing_labels" also matches.
                        if (baseCanvas_OR_DynamicCanvas != null && baseCanvas_OR_DynamicCanvas.Tag.ToString().ToUpper() == "FOOTING_LABELS")
                        {
                            if (baseCanvas_OR_DynamicCanvas.Children.Count > 0)
                            {
                                foreach (var FL_child in baseCanvas_OR_DynamicCanvas.Children)
                                {
                                    TextBlock FL = FL_child as TextBlock;

                                    if(FL != null && FL.Tag != null)
                                    {
                                        // The letter match ignores case. "AA" only matches the
                                        // full tag "AA", so it never matches "A".
                                        if (FL.Tag.ToString().ToUpper() == letter.ToUpper())
                                        {
                                            FL.Background = color;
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
        /// Orders the footings of each component and passes them to ProcessVertexList. The alphabet
        /// counter returned by one call is passed into the next, so letters continue across
        /// components.
        /// </summary>
        void LabelAllFootings(Dictionary<Component2D, List<FootingPoint>> FirstFootingsDictionary, Dictionary<Component2D, List<FootingPoint>> OtherFootingsDictionary)
        {
            // Labeling runs when both dictionaries are null, or when FirstFootingsDictionary holds
            // exactly one component. In any other case nothing is labeled.
            if ((FirstFootingsDictionary == null && OtherFootingsDictionary == null) || (FirstFootingsDictionary.Count == 1 && !(OtherFootingsDictionary.Count < 0)))
            {
                int alphabetCounter = 0;

                if (FirstFootingsDictionary == null && OtherFootingsDictionary == null)
                {
                    // Both null: every component in _FootingPointsDictionary is labeled the same
                    // way.
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in _FootingPointsDictionary)
                    {
                        List<FootingPoint> sortedB = new List<FootingPoint>();
                        List<FootingPoint> sortedC = new List<FootingPoint>();
                        List<FootingPoint> sortedBC = new List<FootingPoint>();

                        // Post footings come first, sorted by X, then all other footings sorted by
                        // X. For example, posts at X=5 and X=2 and another footing at X=1 give the
                        // order post 2, post 5, other 1.
                        var sortedB_LinqVersion = from vt in ftp.Value where vt.FootingType == "PostFooting" orderby vt.Point.X select vt;
                        var sortedC_LinqVersion = from vt in ftp.Value where vt.FootingType != "PostFooting" orderby vt.Point.X select vt;

                        sortedB = sortedB_LinqVersion.ToList();
                        sortedC = sortedC_LinqVersion.ToList();

                        // Union joins the two lists in order and drops any repeated element.
                        sortedBC = sortedB.Union(sortedC).ToList();

                        // The returned counter becomes the starting point for the next component.
                        alphabetCounter = ProcessVertexList(sortedBC, ftp, alphabetCounter, true);
                    }
                }
                else
                {
                    // Here the component's first footing stays at the front and the rest follow in
                    // the post-then-other X order.
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in FirstFootingsDictionary)
                    {
                        List<FootingPoint> sortedB = new List<FootingPoint>();
                        List<FootingPoint> sortedC = new List<FootingPoint>();
                        List<FootingPoint> sortedABC = new List<FootingPoint>();

                        XYD origin_xyd = null;

                        if(LastButtonPressed != null && LastButtonPressed.Tag != null && LastButtonPressed.Tag is XYD)
                        {
                            origin_xyd = LastButtonPressed.Tag as XYD;
                        }

                        // The first footing is excluded from both sorted groups so it appears only
                        // once, at the front.
                        var sortedB_LinqVersion = from vt in ftp.Value where vt.FootingType == "PostFooting" && vt != ftp.Value.First() orderby vt.Point.X select vt;
                        var sortedC_LinqVersion = from vt in ftp.Value where vt.FootingType != "PostFooting" && vt != ftp.Value.First() orderby vt.Point.X select vt;

                        List<FootingPoint> first_FTP = new List<FootingPoint>() { ftp.Value.First() };

                        sortedB = sortedB_LinqVersion.ToList();
                        sortedC = sortedC_LinqVersion.ToList();

                        // The first footing is followed by the sorted posts, then the sorted other
                        // footings.
                        sortedABC = first_FTP.Union(sortedB).Union(sortedC).ToList();

                        alphabetCounter = ProcessVertexList(sortedABC, ftp, alphabetCounter, true);
                    }

                    // The remaining components use the plain post-then-other ordering. They are
                    // passed false instead of true, and the counter continues from the first
                    // group.
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in OtherFootingsDictionary)
                    {
                        List<FootingPoint> sortedB = new List<FootingPoint>();
                        List<FootingPoint> sortedC = new List<FootingPoint>();
                        List<FootingPoint> sortedBC = new List<FootingPoint>();

                        var sortedB_LinqVersion = from vt in ftp.Value where vt.FootingType == "PostFooting" orderby vt.Point.X select vt;
                        var sortedC_LinqVersion = from vt in ftp.Value where vt.FootingType != "PostFooting" orderby vt.Point.X select vt;

                        sortedB = sortedB_LinqVersion.ToList();
                        sortedC = sortedC_LinqVersion.ToList();

                        sortedBC = sortedB.Union(sortedC).ToList();

                        alphabetCounter = ProcessVertexList(sortedBC, ftp, alphabetCounter, false);
                    }
                }
            }
        }
    }
}
