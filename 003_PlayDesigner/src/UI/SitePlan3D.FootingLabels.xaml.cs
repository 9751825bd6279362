/*
 * Draws and maintains the footing annotations on the 2D site plan, and handles the controls for
 * the footing tables. Each structure's footing labels live in a child canvas tagged FOOTING_LABELS
 * on that structure's content canvas. ProcessVertexList builds one such layer per call and returns
 * the last number it used, so numbering can run on across structures, and
 * RemoveFootingLabelsCanvas finds the layers by the same tag. LabelFootings reorders one
 * structure's footings so the footing under the last pressed button comes first, then passes all
 * structures to LabelAllFootings. Table changes go through RemoveReplaceFootingTables, which
 * removes the tables, clears uniqueFootingTypes and the label layers, then recreates the ordinate
 * table from window fields and TopViewSiteInformation.Instance.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using HelixToolkit.Wpf;
using Point = System.Windows.Point;

using UC;
using WinPoint = System.Windows.Point;
using WinCursors = System.Windows.Input.Cursors;
using ImgBrush = PlayDesigner.Functions.DesignerImageBrush;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Diagnostics.Eventing.Reader;
using PlayDesigner.Data_Structures;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {

        

        /// <summary>
        /// Builds a fresh label layer for one structure. Each footing in vertexListing gets a
        /// number continuing from lastNum, usually followed by a letter from uniqueFootingTypes,
        /// and post footings with a height also get a height label. The new lastNum is returned so
        /// the next structure can continue from it. ftp.Value must not be empty, because its first
        /// point supplies the structure canvas and First() throws on an empty list.
        /// </summary>
        private int ProcessVertexList(List<FootingPoint> vertexListing, KeyValuePair<Component2D, List<FootingPoint>> ftp, int lastNum, bool ClearFLC)
        {
            Canvas Structure2DCanvas = ftp.Value.First().Structure2D.Content as Canvas;
            Canvas FootingLabelsCanvas;

            // Only the first child canvas tagged FOOTING_LABELS is removed, and the break also
            // ends the foreach before the changed Children collection is enumerated again. With
            // ClearFLC false, any earlier layer stays and the new one is added alongside it.
            if (ClearFLC)
            {
                foreach (var c in Structure2DCanvas.Children)
                {
                    if (c is Canvas)
                    {
                        if ((c as Canvas).Tag != null)
                        {
                            if ((c as Canvas).Tag.ToString() == "FOOTING_LABELS")
                            {
                                var flCanvas = c as Canvas;
                                Structure2DCanvas.Children.Remove(flCanvas);
                                break;
                            }
                        }
                    }
                }
            }
            
            // All labels from this call go into this one tagged canvas, which is how this method
            // and RemoveFootingLabelsCanvas find them later.
            FootingLabelsCanvas = new Canvas()
            {
                Margin = new Thickness(0, 0, 0, 0),
                Tag = "FOOTING_LABELS"

            };

            for (int i = 0; i < vertexListing.Count; i++)
            {
                FootingPoint fp1 = vertexListing[i];

                 // This is a deferred query, so each ToList, Count and First below runs it again
                 // against the current uniqueFootingTypes. A match needs the same footing type
                 // ignoring case, and exactly equal width, length and depth.
                 var filteredList = uniqueFootingTypes.Values.Cast<FootingPoint>()
                     .Where(pt => pt.FootingType.ToUpper() == fp1.FootingType.ToUpper() &&
                      pt.FootingWidth == fp1.FootingWidth &&
                      pt.FootingLength == fp1.FootingLength &&
                      pt.FootingDepth == fp1.FootingDepth);


                int number = i + 1;


                // Keeps numbering running across structures: if an earlier structure already used
                // numbers up to lastNum, this footing takes lastNum+1. Example: lastNum 7, i 0
                // gives number 1, which becomes 8 and lastNum becomes 8. When number equals
                // lastNum it also takes lastNum+1.
                if (lastNum < number) lastNum = number;
                else if (number <= lastNum)
                {
                    number = lastNum+1;
                    lastNum = number;
                }

                double fsize;
                // A blank, non-numeric or non-positive font size falls back to the system font
                // size.
                double.TryParse(MOTLabelFontSizeTb.Text.Trim(), out fsize);
                if (!(fsize > 0)) fsize = SystemFonts.MessageFontSize;

                TextBlock text1 = new()
                {

                    Text = string.Format("{0}", number.ToString()),
                    FontSize = fsize,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Arial")
                };
                
                // Places the label's top-left corner 1.5 units right of and 1.5 units below the
                // footing point.
                text1.Margin = new Thickness(
                    fp1.Point.X + 1.5,
                    fp1.Point.Y + 1.5,
                    0, 0);


                // text2 is the same TextBlock as text1, not a copy, so every change made through
                // text2 below applies to the single label that is added to the canvas.
                TextBlock text2 = text1;

                // Angled EFO footings get a horizontal offset of 3.0 instead of 1.5. This type
                // test is case-sensitive, unlike the type match in filteredList.
                if ((fp1.FootingType == "EFO") && fp1.MountingType == ActiveMountEnum.ANGLED)
                {
                    text2.Margin = new Thickness(
                        fp1.Point.X + 3.0,
                        fp1.Point.Y + 1.5,
                        0, 0);
                }


                

                // When exactly one footing type matches, it decides the letter directly. The text
                // is the number followed by the letter, so number 8 with letter "B" gives "8B",
                // and the letter is also stored in Tag.
                if (filteredList.ToList().Count == 1)
                {
                    text2.Text = string.Format("{0}{1}", number.ToString("0"), filteredList.First().Letter);
                    text2.Tag = filteredList.First().Letter;
                }
                else
                {
                    if (filteredList.Count() > 0)
                    {
                        // Several types share these sizes, so each candidate is tested in order.
                        // The first two branches do not break, so a later candidate that also
                        // meets them replaces the letter; the other branches stop at the first
                        // hit. If no candidate fits, the label keeps the bare number.
                        foreach (FootingPoint ftq in filteredList.ToList())
                        {
                            

                            /* Priority goes right to left:
                             * Eg. StrucMount: ----FS...
                             *  1) Group together all 'F' FootingType.
                             *  2) Look for SM_PartNumber from RAW footing in consideration ('F') inside list. i.e. 'EFO','UFO', 'PostFooting'
                             *  3) Look for PostFilename to contain -RV for Raw Footing and not for RAW 'PostFooting' in consideration.
                             */

                            if (fp1.SM_PartNumber != "None" && fp1.SM_PartNumber == ftq.SM_PartNumber)
                            {
                                text2.Text = string.Format("{0}{1}", number.ToString("0"), ftq.Letter);
                                text2.Tag = ftq.Letter;
                            }
                            else if (fp1.PostFilename.Contains("-RV5-") && ftq.SM_PartNumber.Contains("-RV"))
                            {
                                text2.Text = string.Format("{0}{1}", number.ToString("0"), ftq.Letter);
                                text2.Tag = ftq.Letter;
                            }

                            
                            
                            else if (fp1.FootingType == ftq.FootingType && ComponentDataDictionary.Instance.ContainsKey(fp1.Filename) && !ComponentDataDictionary.Instance[fp1.Filename].Family.ToUpper().Contains("SLIDE"))
                            {
                                if (fp1.PostFilename.Contains("-RV5-") && ftq.SM_PartNumber.Contains("-RV"))
                                {
                                    text2.Text = string.Format("{0}{1}", number.ToString("0"), ftq.Letter);
                                    text2.Tag = ftq.Letter;
                                    break;
                                }
                                else if(!fp1.PostFilename.Contains("-RV5-") && !ftq.SM_PartNumber.Contains("-RV"))
                                {
                                    // When neither side is an RV variant, an equal part number
                                    // picks the letter. This test also accepts two "None" part
                                    // numbers, which the first branch excludes.
                                    if (fp1.SM_PartNumber == ftq.SM_PartNumber || fp1.PostFilename.Contains("-RV5-"))
                                    {
                                        text2.Text = string.Format("{0}{1}", number.ToString("0"), ftq.Letter);
                                        text2.Tag = ftq.Letter;
                                        break;
                                    }
                                    
                                }
                            }
                            else if (fp1.FootingType == ftq.FootingType && ComponentDataDictionary.Instance.ContainsKey(fp1.Filename) && ComponentDataDictionary.Instance[fp1.Filename].Family.ToUpper().Contains("SLIDE"))
                            {
                                if (ftq.SM_PartNumber.Contains("FS"))
                                {
                                    if (fp1.SM_PartNumber == ftq.SM_PartNumber)
                                    {
                                        text2.Text = string.Format("{0}{1}", number.ToString("0"), ftq.Letter);
                                        text2.Tag = ftq.Letter;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No stored footing type matched. Straight mounts get the number followed
                        // by the FDTableDictionary entry for the footing type, or the raw footing
                        // type when there is no entry. Other mounting types keep the bare number
                        // and get no Tag.
                        if (vertexListing[i].MountingType == ActiveMountEnum.STRAIGHT)
                        {
                            string table = FDTableDictionary.ContainsKey(vertexListing[i].FootingType) ? FDTableDictionary[vertexListing[i].FootingType] : vertexListing[i].FootingType;
                            text2.Text = string.Format("{0}{1}", number.ToString("0"), table);
                        }
                        
                    }
                }

                FootingLabelsCanvas.Children.Add(text2);

                
                string postHeightVal = string.Empty;
                // Check if it has the height value in post file footings.
                if (fp1.FootingType == "PostFooting" && fp1.PostHeight > 0)
                {
                    double phCalc;

                    // Worked example: a PostHeight of 55 gives (55 + 41) / 12 = 8, shown as "8".
                    // Math.Round rounds halves to even, so 49 gives 7.5, which becomes 8, and 37
                    // gives 6.5, which becomes 6. When Filename contains "-RV", the label instead
                    // shows PostHeight + 42 without dividing, so 55 shows "97".
                    phCalc = Math.Round((Convert.ToDouble(fp1.PostHeight) + 41.0) / 12);
                    if (fp1.Filename.Contains("-RV")) phCalc = Math.Round((Convert.ToDouble(fp1.PostHeight) + 42.0), 0);

                    postHeightVal = phCalc.ToString();

                    TextBlock text3 = new()
                    {

                        Text = postHeightVal,
                        FontSize = 6.5,
                        FontWeight = FontWeights.Normal,
                        FontFamily = new FontFamily("Arial")
                    };

                    
                    // The height label sits 3 units left of and 10.5 units above the footing
                    // point, at a fixed size of 6.5. RotateTextBlocks uses the same 3 and 10.5
                    // offsets when it sets the rotation origin of digit-only labels.
                    text3.Margin = new Thickness(
                        fp1.Point.X - 3,
                        fp1.Point.Y - 10.5,
                        0, 0);
                    

                    TextBlock text4 = text3;
                    FootingLabelsCanvas.Children.Add(text4);
                }

            }

            // The layer is attached only after every label is built. It is rotated when the
            // canvas's parent is a Component2D with a non-zero Rotation.
            Structure2DCanvas.Children.Add(FootingLabelsCanvas);
            bool rotateLabels = true;

            if (rotateLabels && Structure2DCanvas.Parent is Component2D && (Structure2DCanvas.Parent as Component2D).Rotation != 0)
            {
                var c2d = Structure2DCanvas.Parent as Component2D;
                RotateTextBlocks(FootingLabelsCanvas, c2d);
            }

            // This is the highest number used. With an empty vertexListing, lastNum comes back
            // unchanged.
            return lastNum;
        }


        /// <summary>
        /// Gives each TextBlock in the label layer the structure's rotation angle. Digit-only texts
        /// (height labels, and footing labels that got no letter) have their origin set on each
        /// SizeChanged, because ActualWidth and ActualHeight are still zero before layout; until
        /// that event fires they turn about their top-left corner. All other texts turn about their
        /// centre.
        /// </summary>
        private void RotateTextBlocks(Canvas FootingLabelsCanvas, Component2D comp2d)
        {
            double angle = comp2d.Rotation;
            if (comp2d.Content is Canvas)
            {
                foreach (UIElement element in FootingLabelsCanvas.Children)
                {
                    if (element is TextBlock textBlock)
                    {
                        RotateTransform rotateTransform = new RotateTransform(angle);
                        textBlock.RenderTransform = rotateTransform;

                        if (ContainsOnlyNumbers(textBlock.Text))
                        {
                            // Adjust the RenderTransformOrigin for numbers only
                            textBlock.SizeChanged += (sender, e) => UpdateTextBlockTransformOrigin(textBlock, angle, 3, 10.5);
                        }
                        else
                        {
                            // Keep the RenderTransformOrigin centered for text
                            textBlock.RenderTransformOrigin = new Point(0.5, 0.5);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// RenderTransformOrigin is relative to the element's size, so each offset is divided by
        /// the actual size and added to the centre (0.5). Example: width 12 and height 21 with
        /// offsets 3 and 10.5 give 0.5 + 0.25 = 0.75 and 0.5 + 0.5 = 1.0, a point 3 units right of
        /// and 10.5 units below the centre.
        /// </summary>
        private void UpdateTextBlockTransformOrigin(TextBlock textBlock, double angle, double offsetX, double offsetY)
        {
            // Adjust the origin based on the specified offset values
            double newX = 0.5 + (offsetX / textBlock.ActualWidth);
            double newY = 0.5 + (offsetY / textBlock.ActualHeight);

            // Apply the updated RenderTransformOrigin
            textBlock.RenderTransformOrigin = new Point(newX, newY);

            // Apply the RotateTransform again after updating RenderTransformOrigin
            textBlock.RenderTransform = new RotateTransform(angle);
        }

        /// <summary>
        /// Returns true when the string has at least one ASCII letter and at least one digit
        /// anywhere in it, as in "12B"; an empty string gives false.
        /// </summary>
        private static bool ContainsLettersAndNumbers(string input)
        {
            return Regex.IsMatch(input, @"^(?=.*[a-zA-Z])(?=.*\d).+$");
        }

        /// <summary>
        /// Returns true only for a string made entirely of ASCII letters with at least one
        /// character: "B" passes, while "B2" and "" do not.
        /// </summary>
        private static bool ContainsOnlyLetters(string input)
        {
            return Regex.IsMatch(input, @"^[a-zA-Z]+$");
        }

        /// <summary>
        /// Returns true for one or more digits and nothing else. In .NET, \d also accepts non-ASCII
        /// Unicode digits. "12" passes, while "12B" and "" do not.
        /// </summary>
        private static bool ContainsOnlyNumbers(string input)
        {
            return Regex.IsMatch(input, @"^\d+$");
        }


        /// <summary>
        /// Relabels starting from the footing chosen by the last pressed button. That footing is
        /// placed first in its structure's list so it takes number 1, and all other structures are
        /// passed on unchanged as notatchedList. Nothing is labelled when there are no footing
        /// points or when the button's Tag is not an XYD.
        /// </summary>
        private void LabelFootings(XYD origin)
        {
            // RemoveFootingLabelsCanvas contains no await, so even though it is not awaited here,
            // it finishes removing the layers before the next line runs.
            RemoveFootingLabelsCanvas();

            XYD ftpQ = null;

            if (_FootingPoints.Count > 0)
            {
                if (LastButtonPressed != null)
                {
                    if (LastButtonPressed.Tag is not null && LastButtonPressed.Tag is XYD)
                    {
                        ftpQ = LastButtonPressed.Tag as XYD;
                        Console.WriteLine($"XYD Point[{ftpQ.X},{ftpQ.Y}]");
                        Console.WriteLine($"XYD Local Point[{ftpQ.LocalPoint.X},{ftpQ.LocalPoint.Y}]");
                        Console.WriteLine($"Structure: {ftpQ.Structure2D.Name}");
                        Console.WriteLine($"- - - - - - - - - - - - - - - - - - - - - - -");

                    }
                }
            }

            if (ftpQ != null)
            {
                bool foundMatch = false;

                var groupedNewList = new Dictionary<Component2D, List<FootingPoint>>();
                var notatchedList = new Dictionary<Component2D, List<FootingPoint>>();

                foreach (var ftpu in _FootingPointsDictionary)
                {
                    // Structures are matched by Name, not by reference.
                    if (ftpQ.Structure2D.Name == ftpu.Key.Name)
                    {
                        ftpQ.Footing_Point.Structure2D = ftpQ.Structure2D;
                        var newList = new List<FootingPoint>() { ftpQ.Footing_Point };
                        foreach (FootingPoint ftp in ftpu.Value)
                        {
                            // Positions are compared after rounding to whole units with
                            // Math.Round's half-to-even rule. For example, 12.4 and 11.6 both
                            // become 12 and match, but 12.4 and 12.6 become 12 and 13 and do not;
                            // 12.5 becomes 12.
                            double qX = Math.Round(ftpQ.X, 0);
                            double qY = Math.Round(ftpQ.Y, 0);
                            double pX = Math.Round(ftp.WorldPoint.X, 0);
                            double pY = Math.Round(ftp.WorldPoint.Y, 0);

                            if (pX == qX && pY == qY)
                            {
                                // The matching point's geometry, type, file names and ID are
                                // copied onto the selected point, which keeps its own values for
                                // other fields such as MountingType, SM_PartNumber and PostHeight.
                                // The matching point itself is not added to newList, so that
                                // footing appears only once.
                                newList.First().Filename = ftp.Filename;
                                newList.First().FootingAngle = ftp.FootingAngle;
                                newList.First().FootingDepth = ftp.FootingDepth;
                                newList.First().FootingLength = ftp.FootingLength;
                                newList.First().FootingType = ftp.FootingType;
                                newList.First().FootingWidth = ftp.FootingWidth;
                                newList.First().ID = ftp.ID;
                                newList.First().Point = ftp.Point;
                                newList.First().PostFilename = ftp.PostFilename;
                                newList.First().WorldPoint = ftp.WorldPoint;

                                foundMatch = true;
                            }
                            else
                            {
                                newList.Add(ftp);
                            }


                        }
                        groupedNewList.Add(ftpu.Key, newList);
                    }
                    else
                    {
                        notatchedList.Add(ftpu.Key, ftpu.Value);
                    }


                }

                // Labelling goes ahead only when the selected point was found among the stored
                // ones and exactly one structure carried the selected name. If two structures
                // share the name, nothing is labelled.
                if (foundMatch && groupedNewList.Count == 1 && notatchedList.Count >= 0)
                {
                    LabelAllFootings(groupedNewList, notatchedList);
                }



            }


        }

        /// <summary>
        /// When checked, shows the markings and the footing snap controls. When unchecked, removes
        /// the markings and empties the footing collections, after which LabelFootings does nothing
        /// until those collections are filled again.
        /// </summary>
        private void ToggleMarkingsGeoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton tbPar && (sender as ToggleButton).Name.ToString() == "ToggleMarkingsGeoBtn")
            {
                if (ToggleMarkingsGeoBtn is not null && ToggleMarkingsGeoBtn.IsChecked == true)
                {
                    ShowGeometry();
                    HideGeometry(false);
                    ShowAllMarkings();
                    // Snap is switched off in both states, so showing the markings again always
                    // starts with snapping off.
                    FootingSnapSwitch.IsChecked = false;
                    FootingSnapStack.Visibility = Visibility.Visible;
                    _MarkingsShown = true;
                }
                else
                {
                    ShowGeometry();
                    RemoveAllMarkings();
                    FootingSnapStack.Visibility = Visibility.Collapsed;
                    FootingSnapSwitch.IsChecked = false;
                    _MarkingsShown = false;

                    _FootingPoints.Clear();

                    _FootingPointsDictionary.Clear();
                    _FootingHoleDictionary.Clear();

                }
            }
        }

        /// <summary>
        /// Moves the ordinate table by the amount in MovAmtTb. "Up" subtracts from the top margin
        /// because WPF's y axis grows downward. Text that does not parse gives a move of 0. A Tag
        /// other than the four directions leaves the margins unchanged, but they are still stored
        /// and the table data is still refreshed.
        /// </summary>
        private void Move_MOT_Table_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton)
            {
                RepeatButton rpButton = sender as RepeatButton;
                Canvas ordinateTable = Get_MOT_TableCanvas(SitePlan2D);
                var marginVal = ordinateTable.Margin;

                double left = marginVal.Left;
                double top = marginVal.Top;
                double right = marginVal.Right;
                double bottom = marginVal.Bottom;

                double.TryParse(MovAmtTb.Text.Trim(), out double amount);

                // Only an explicit false moves the ordinate table alone. True, or a null
                // (indeterminate) state, also moves the line table by the same amount, so the two
                // tables keep their positions relative to each other.
                if (Lock_MOT_MLT.IsChecked == false)
                {

                    switch (rpButton.Tag.ToString())
                    {
                        case "Up":
                            ordinateTable.Margin = new Thickness(left, top - amount, right, bottom);
                            break;
                        case "Down":
                            ordinateTable.Margin = new Thickness(left, top + amount, right, bottom);
                            break;
                        case "Left":
                            ordinateTable.Margin = new Thickness(left - amount, top, right, bottom);
                            break;
                        case "Right":
                            ordinateTable.Margin = new Thickness(left + amount, top, right, bottom);
                            break;
                    }
                    UpdateFootingTableData(SitePlan2D);
                }
                else
                {
                    Canvas lineTable = Get_MLT_TableCanvas(SitePlan2D);
                    var marginVal2 = lineTable.Margin;

                    double lineLeft = marginVal2.Left;
                    double lineTop = marginVal2.Top;
                    double lineRight = marginVal2.Right;
                    double lineBottom = marginVal2.Bottom;

                    double.TryParse(MovAmtTb.Text.Trim(), out double lineAmount);

                    switch (rpButton.Tag.ToString())
                    {
                        case "Up":
                            ordinateTable.Margin = new Thickness(left, top - amount, right, bottom);
                            lineTable.Margin = new Thickness(lineLeft, lineTop - lineAmount, lineRight, lineBottom);
                            break;
                        case "Down":
                            ordinateTable.Margin = new Thickness(left, top + amount, right, bottom);
                            lineTable.Margin = new Thickness(lineLeft, lineTop + lineAmount, lineRight, lineBottom);
                            break;
                        case "Left":
                            ordinateTable.Margin = new Thickness(left - amount, top, right, bottom);
                            lineTable.Margin = new Thickness(lineLeft - lineAmount, lineTop, lineRight, lineBottom);
                            break;
                        case "Right":
                            ordinateTable.Margin = new Thickness(left + amount, top, right, bottom);
                            lineTable.Margin = new Thickness(lineLeft + lineAmount, lineTop, lineRight, lineBottom);
                            break;
                    }

                    _FootingDetailTableMargin = new Point(lineTable.Margin.Left, lineTable.Margin.Top);
                }
                // Set after either branch, so this field holds the table's top-left corner after
                // every move.
                _FootingOrdinateTableMargin = new Point(ordinateTable.Margin.Left, ordinateTable.Margin.Top);
                UpdateFootingTableData(SitePlan2D);
            }
        }


        /// <summary>
        /// Removes the tables and all label layers, then creates the ordinate table again using the
        /// current font size, the counts from GetTableRowsAndColumns and the saved margin. Label
        /// layers are removed from the window's own SitePlan2D member, not from the SitePlan2D
        /// parameter.
        /// </summary>
        public void RemoveReplaceFootingTables(PanelControl2D SitePlan2D)
        {
            RemoveMOT_Table(SitePlan2D);
            RemoveMountsTable(SitePlan2D);
            // uniqueFootingTypes is the collection ProcessVertexList searches for letters, so it
            // is emptied together with the tables.
            uniqueFootingTypes.Clear();

            RemoveFootingLabelsCanvas();

            GetTableRowsAndColumns(out int columns, out int rows);
            MOT_Columns = columns;
            MOT_Rows = rows;

            // When a button is selected, it is passed on to CreateMOT_Table; otherwise the
            // overload without a button is used.
            if (SelectedButton == null)
                CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches,TopViewSiteInformation.Instance.MOTMargin);
            else CreateMOT_Table(SelectedButton, SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);

        }

        /// <summary>
        /// Performs the same rebuild as the public overload, except that a single column whose
        /// CalcRows equals TotalRows keeps exactly those counts instead of recalculating them; for
        /// example, 1 column and 23 footings gives a 1 x 23 table. Being async void, it cannot be
        /// awaited by its callers.
        /// </summary>
        private async void RemoveReplaceFootingTables(int MOT_MaxColumns, int CalcRows, int TotalRows)
        {
            await RemoveMOT_Table(SitePlan2D);
            await RemoveMountsTable(SitePlan2D);
            uniqueFootingTypes.Clear();

            await RemoveFootingLabelsCanvas();

            int columns = 0;
            int rows = 0;
            if (MOT_MaxColumns == 1 && CalcRows == TotalRows)
            {
                MOT_Columns = 1;
                MOT_Rows = Convert.ToInt32(CalcRows);
                columns = 1;
                rows = MOT_Rows;
            }
            else
            {
                GetTableRowsAndColumns(out columns, out rows);
                MOT_Columns = columns;
                MOT_Rows = rows;
            }

            if (SelectedButton == null)
                CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
            else CreateMOT_Table(SelectedButton, SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
        }

        /// <summary>
        /// Steps the table font size by 1 within the range 3 to 11 inclusive; at either limit the
        /// click does nothing. The new size is saved to TopViewSiteInformation, and the tables are
        /// rebuilt so the size takes effect.
        /// </summary>
        private void btn_MOT_TableFontSize_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                var btn = sender as RepeatButton;
                var tag = btn.Tag.ToString();

                if (tag == "+")
                {
                    if (MOT_FontSize + 1 <= 11)
                    {
                        MOT_FontSize += 1;
                        TopViewSiteInformation.Instance.MOTFontSize = MOT_FontSize;

                        MOTFontSizeTb.Text = MOT_FontSize.ToString();
                        RemoveReplaceFootingTables(SitePlan2D);
                    }

                }
                else if (tag == "-")
                {
                    if (MOT_FontSize - 1 >= 3)
                    {
                        MOT_FontSize -= 1;
                        TopViewSiteInformation.Instance.MOTFontSize = MOT_FontSize;
                        MOTFontSizeTb.Text = MOT_FontSize.ToString();
                        RemoveReplaceFootingTables(SitePlan2D);
                    }

                }

            }

        }

        /// <summary>
        /// Moves only the line table, by the amount in MovAmtTb; text that does not parse gives a
        /// move of 0. The resulting top-left corner is stored both in _FootingDetailTableMargin and
        /// in MLT_Margin, the latter with its right and bottom set to 0.
        /// </summary>
        private void MoveMLT_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton)
            {
                RepeatButton rpButton = sender as RepeatButton;
                Canvas lineTable = Get_MLT_TableCanvas(SitePlan2D);
                var marginVal = lineTable.Margin;

                double left = marginVal.Left;
                double top = marginVal.Top;
                double right = marginVal.Right;
                double bottom = marginVal.Bottom;

                double.TryParse(MovAmtTb.Text.Trim(), out double amount);

                switch (rpButton.Tag.ToString())
                {
                    case "Up":
                        lineTable.Margin = new Thickness(left, top - amount, right, bottom);
                        break;
                    case "Down":
                        lineTable.Margin = new Thickness(left, top + amount, right, bottom);
                        break;
                    case "Left":
                        lineTable.Margin = new Thickness(left - amount, top, right, bottom);
                        break;
                    case "Right":
                        lineTable.Margin = new Thickness(left + amount, top, right, bottom);
                        break;
                }

                _FootingDetailTableMargin = new Point(lineTable.Margin.Left, lineTable.Margin.Top);
                MLT_Margin = new Thickness(lineTable.Margin.Left, lineTable.Margin.Top, 0, 0);
                UpdateFootingTableData(SitePlan2D);
            }
        }

        private void MOT_ColumnsChange_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                var tag = (sender as RepeatButton).Tag.ToString();
                // Text that does not parse gives 0, in which case "+" yields 1 column (provided
                // MaxFOT_Columns is at least 1) and "-" is refused.
                double.TryParse(MOT_ColumnsTb.Text.Trim(), out var curCol);

                bool flag = true;

                switch (tag)
                {

                    case "+":
                        if (curCol + 1 <= MaxFOT_Columns)
                        {
                            curCol += 1;
                            MOT_ColumnsTb.Text = curCol.ToString();

                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                        break;
                    case "-":
                        if (curCol - 1 >= 1)
                        {
                            curCol -= 1;
                            MOT_ColumnsTb.Text = curCol.ToString();
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                        break;
                }

                if (flag)
                {

                    int totalCalc = 0;
                    // Counts every footing point across all structures.
                    foreach (var kvp in _FootingPointsDictionary)
                    {
                        totalCalc += kvp.Value.Count();
                    }

                    int total = totalCalc;

                    // Because curCol is a double, this is real division before rounding up: 23
                    // footings in 4 columns gives 5.75, which becomes 6 rows.
                    int row = Convert.ToInt32(Math.Ceiling(total / curCol));

                    MOT_RowsTb.Text = row.ToString();

                    // With 1 column the row count equals the total, which lets the rebuild keep
                    // that exact 1-column layout instead of recalculating it.
                    RemoveReplaceFootingTables(Convert.ToInt32(curCol), row, total);
                    UpdateFootingTableData(SitePlan2D);

                }

            }
        }

        /// <summary>
        /// Removes canvases tagged FOOTING_LABELS from the structures that are direct children of
        /// SitePlan2D. Any exception is caught and discarded, so a failure leaves the remaining
        /// layers in place and the caller is not told.
        /// </summary>
        private async Task RemoveFootingLabelsCanvas()
        {

            try
            {
                List<Canvas> CanvasesToRemove = new List<Canvas>();

                for (var a = 0; a < SitePlan2D.Children.Count; a++)
                {
                    var chd = SitePlan2D.Children[a];
                    if (chd is Component2D && (chd as Component2D).Content is Canvas)
                    {
                        var Structure2DCanvas = (chd as Component2D).Content as Canvas;
                        for (var b = 0; b < Structure2DCanvas.Children.Count; b++)
                        {
                            var item = Structure2DCanvas.Children[b];
                            if (item is Canvas)
                            {
                                if ((item as Canvas).Tag != null)
                                {
                                    if ((item as Canvas).Tag.ToString() == "FOOTING_LABELS")
                                        Structure2DCanvas.Children.Remove((item as Canvas));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }

        }


        /// <summary>
        /// Makes sure markings are shown, sets the footing controls row to 40 and collapses the
        /// site-controls row. It then builds the ordinate table only when the line table is not
        /// shown, and removes the ordinate table otherwise.
        /// </summary>
        private void AutoLabelFootings()
        {
            if (_MarkingsShown)
            {
                RowFootings.Height = new GridLength(40);
                Row2DSiteControls.Height = new GridLength(0);

                if (_MLT_TableShown == false)
                {
                    GetTableRowsAndColumns(out int columns, out int rows);

                    MOT_Columns = columns;
                    MOT_Rows = rows;

                    CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
                }
                else
                {

                    RemoveMOT_Table(SitePlan2D);
                }

            }
            else
            {
                ShowGeometry();
                HideGeometry(false);
                ShowAllMarkings();
                _MarkingsShown = true;
                RowFootings.Height = new GridLength(40);
                Row2DSiteControls.Height = new GridLength(0);
                if (_MLT_TableShown == false)
                {

                    int calcTotal = 0;

                    foreach (var kvp in _FootingPointsDictionary)
                    {
                        calcTotal += kvp.Value.Count();
                    }
                    
                    // A saved layout in TopViewSiteInformation is used when both its columns and
                    // rows are non-zero; those values are written to the text boxes and passed
                    // straight to CreateMOT_Table. Otherwise the counts are computed.
                    if (TopViewSiteInformation.Instance.MOTColumns != 0 && TopViewSiteInformation.Instance.MOTRows != 0)
                    {
                        MOT_ColumnsTb.Text = TopViewSiteInformation.Instance.MOTColumns.ToString();
                        MOT_RowsTb.Text = TopViewSiteInformation.Instance.MOTRows.ToString();
                        int cols = TopViewSiteInformation.Instance.MOTColumns;
                        int rrs = TopViewSiteInformation.Instance.MOTRows;

                        CreateMOT_Table(SitePlan2D, MOT_FontSize, cols, rrs, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
                    }
                    else
                    {
                        GetTableRowsAndColumns(out int columns, out int rows);

                        MOT_Columns = columns;
                        MOT_Rows = rows;

                        CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
                    }

                }
                else
                {

                    RemoveMOT_Table(SitePlan2D);
                }
            }
        }



        /// <summary>
        /// Collects the sketch items whose ContentType is "Dimension", skipping Component2D
        /// children. Hidden keeps their layout space, unlike Collapsed. _ShowDims changes only
        /// inside the loops, so with no dimension items it keeps its previous value.
        /// </summary>
        private void ToggleDimensions(bool show)
        {

            List<object> Dimensions = new();

            foreach (var c in SitePlan2D.Children)
            {
                if (c is Component2D)
                {

                }
                else
                {
                    if (c is SketchCanvasItem && (c as SketchCanvasItem).ContentType == "Dimension")
                        Dimensions.Add(c);
                }
            }

            if (show)
            {
                foreach (var d in Dimensions)
                {
                    if (d is UIElement)
                    {
                        UIElement refD = d as UIElement;
                        refD.Visibility = Visibility.Visible;
                        _ShowDims = true;
                    }
                }
            }
            else
            {
                foreach (var d in Dimensions)
                {
                    if (d is UIElement)
                    {
                        UIElement refD = d as UIElement;
                        refD.Visibility = Visibility.Hidden;
                        _ShowDims = false;
                    }
                }
            }


        }

        /// <summary>
        /// Asks for the opposite of _ShowDims. When there are no dimension items the flag never
        /// changes, so every click asks for the same state.
        /// </summary>
        private void ToggleDimensionsBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleDimensions(!_ShowDims);
        }
    }
}
