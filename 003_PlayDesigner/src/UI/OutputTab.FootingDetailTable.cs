/*
 * Builds the footing detail table on a design panel, removes it again, and handles the row-count
 * buttons. CreateFootingDetail_Table first calls UpdateUniqueFootingTypes, which folds
 * _FootingPoints into uniqueFootingTypes groups with summed quantities. It then orders those
 * groups by a part-number rank, gives each one a letter, and draws one row of read-only TextBoxes
 * per group inside a tagged Canvas. Each row also records a type-text-to-letter pair in
 * FDTableDictionary, and LabelFootings is called once the table is on the panel. The two finder
 * methods locate canvases by their Tag string so the removal methods can take them off, and both
 * removal methods clear _MOT_TableShown.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PlayDesigner.UI {
    public partial class OutputTab : TabItem {


        #region Footing Points
        #region Footing Detail Table

        private void FOT_RowsDown_Click(object sender, RoutedEventArgs e) {
            //Remove Footing
            double rows = Convert.ToDouble(MOT_RowsTb.Text);
            // Lowers the count only while it stays at least 1, so "3" becomes "2" but "1" stays
            // "1".
            if (rows - 1 >= 1) rows--;
            MOT_RowsTb.Text = rows.ToString();
        }

        private void FOT_RowsUp_Click(object sender, RoutedEventArgs e) {
            //Add Footing
            double rows = Convert.ToDouble(MOT_RowsTb.Text);
            // The upper bound is the total number of footing points over every component, not the
            // number of components. For example, components holding 3 and 2 points allow up to 5
            // rows.
            int footingQty = 0;
            foreach (KeyValuePair<Component2D, List<FootingPoint>> footingPair in _FootingPointsDictionary) {
                foreach (var item in footingPair.Value) {
                    footingQty++;
                }
            }
            // With an empty _FootingPointsDictionary the count is 0, so the value never rises.
            if (rows + 1 <= footingQty) rows++;
            MOT_RowsTb.Text = rows.ToString();
        }

        /// <summary>
        /// Returns the first Canvas child whose Tag text is "FOTTABLE". If none matches, it returns
        /// a new, unattached Canvas, so callers always get a Canvas and never null.
        /// </summary>
        private Canvas Get_FOT_TableCanvas(PanelControl2D designPanel) {
            foreach (object element in designPanel.Children) {
                if (element is Canvas) {
                    // The Tag is checked for null before ToString, because untagged canvases may
                    // sit on the same panel.
                    if ((element as Canvas).Tag  != null) {
                        if ((element as Canvas).Tag.ToString() == "FOTTABLE") return element as Canvas;
                    }
                }

            }
            return new Canvas();
        }

        private void RemoveFOT_Table(PanelControl2D designPanel) {
            // When no tagged canvas exists, the fallback Canvas is not among the panel's children,
            // so nothing visible is taken away.
            designPanel.Children.Remove(Get_FOT_TableCanvas(designPanel));
            _MOT_TableShown = false;
        }

        /// <summary>
        /// Same lookup as Get_FOT_TableCanvas, but for the "FOOTINGDETAILTABLE" tag that
        /// CreateFootingDetail_Table puts on its canvas.
        /// </summary>
        private Canvas GetFootingDetailTableCanvas(PanelControl2D designPanel) {
            foreach (object element in designPanel.Children) {
                if (element is Canvas) {
                    if ((element as Canvas).Tag != null) {
                        if ((element as Canvas).Tag.ToString() == "FOOTINGDETAILTABLE") return element as Canvas;
                    }
                }
            }
            return new Canvas();
        }

        /// <summary>
        /// Groups footing points that share a display type and the same width x length x depth. The
        /// first point of each group is stored as its representative, and its Qty is overwritten to
        /// hold the group total. The FootingPoint objects themselves are mutated. Example: two
        /// ground-mounted points with the same key and Qty 2 and 3 give 1 + 3 = 4, because the
        /// first point's own Qty is reset to 1. Three surface-mounted points with SM_Qty "2" give 2
        /// + 2 + 2 = 6.
        /// </summary>
        private void UpdateUniqueFootingTypes() {
            foreach (FootingPoint fp in this._FootingPoints) {
                string footingType = fp.FootingType.ToUpper();
                // The size part of the key joins the raw dimension values, so the same type with a
                // different size starts a separate group.
                string tableString = $"{fp.FootingWidth}x{fp.FootingLength}x{fp.FootingDepth}";
                if (footingType.ToUpper() == "POSTFOOTING") {
                    Console.WriteLine(String.Format("Footing Filename: {0}, Type: {1}", fp.Filename, footingType.ToUpper()));
                }
                // A surface-mounted point with a non-zero SM_Qty and a post filename containing
                // "-SM" (or equal to "N/A") is grouped under its SM_PartNumber instead of its
                // footing type.
                if (fp.MountingType == ActiveMountEnum.DS_SM) {
                    if (fp.SM_Qty != "0") {
                        if (fp.PostFilename.Contains("-SM") || fp.PostFilename == "N/A") footingType = fp.SM_PartNumber;
                    }
                }

                string dictionaryKey = $"{footingType}|{tableString}";

                if (!uniqueFootingTypes.ContainsKey(dictionaryKey)) {
                    // A new group starts at its SM_Qty when surface-mounted, otherwise at Qty 1,
                    // except for this one key, which keeps the Qty it already carries.
                    if (dictionaryKey != "AE-1025|12x24x25") fp.Qty = fp.MountingType == ActiveMountEnum.DS_SM ? Int32.Parse(fp.SM_Qty) : 1;
                    uniqueFootingTypes.Add(dictionaryKey, fp);
                } else {
                    // Int32.Parse throws if SM_Qty is not an integer. Non-surface-mounted points
                    // add their own Qty unchanged.
                    uniqueFootingTypes[dictionaryKey].Qty += fp.MountingType == ActiveMountEnum.DS_SM ? Int32.Parse(fp.SM_Qty) : fp.Qty;
                }

            }
        }

        /// <summary>
        /// Clears FDTableDictionary first. With no footing points, the dictionary stays empty and
        /// no canvas is added.
        /// </summary>
        private void CreateFootingDetail_Table(XYD origin_xyd, PanelControl2D designPanel, double dataFontSize) {
            FDTableDictionary.Clear();

                if (this._FootingPoints.Count > 0) {

                    List<string> listOfLetters = new List<string>();
                    // Row letters run from A to Z, then AA to ZZ, and are picked by row index.
                    for (char letter = 'A'; letter <= 'Z'; letter++) listOfLetters.Add(letter.ToString());
                    // 26 single letters plus 676 double letters give 702 labels. A 703rd unique
                    // row would index past the end of listOfLetters and throw.
                    for (char first = 'A'; first <= 'Z'; first++) for (char second = 'A'; second <= 'Z'; second++) listOfLetters.Add($"{first}{second}");

                    UpdateUniqueFootingTypes();

                    //Define Sizes for Data Cell widths
                    double headerFontSize = dataFontSize + 0.5;
                    // Widths are multiples of dataFontSize. The "#", "TYPE" and "SIZE/DEPTH"
                    // columns take typeWidth, sizeWidth and depthWidth respectively.
                    double borderThickness = dataFontSize / 7;
                    double typeWidth = dataFontSize * 3;
                    double sizeWidth = dataFontSize * 9;
                    double depthWidth = _MainWindow.MetricUnits ? dataFontSize * 18 : dataFontSize * 13.1;
                    double qtyWidth = dataFontSize * 6.4;
                    // Three border widths are subtracted because each of the three later cells
                    // overlaps the one before it by a negative left margin of borderThickness. For
                    // dataFontSize 7 in imperial units: 21 + 63 + 91.7 + 44.8 - 3 = 217.5.
                    double tableWidth = typeWidth + sizeWidth + depthWidth + qtyWidth - (borderThickness * 3);

                    Brush headerBrush = Brushes.LightGray;
                    Brush indexBrush = ColorHelper.GetBrushFromHexString("#FFEBEBEB");

                    Thickness borderThicknessProp = new Thickness(borderThickness); //Used for the textbox border prop of TBs

                    FontWeight nonBold = FontWeights.Normal, boldFont = FontWeights.Bold;

                    // The Tag lets GetFootingDetailTableCanvas find this canvas later so
                    // RemoveFootingDetailTable can take it off the panel.
                    Canvas FT_TableCanvas = new Canvas() { Margin = new Thickness(_MountDetailTableMargin.X, _MountDetailTableMargin.Y, 0, 0), Tag = "FOOTINGDETAILTABLE" };
                    StackPanel FT_tableStackPanel = new StackPanel() { Orientation = Orientation.Vertical };

                    TextBox FT_Title_TextBox = new TextBox() { Width = tableWidth, Text = FT_Title, HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = false, FontSize = headerFontSize, Height = dataFontSize * 2, FontWeight = boldFont, BorderThickness = borderThicknessProp, Background = headerBrush };
                    FT_tableStackPanel.Children.Add(FT_Title_TextBox);

                    // The negative top margin makes the heading row share its top border with the
                    // title, instead of drawing a doubled line. Each data row does the same.
                    StackPanel tableHeadingStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Height = dataFontSize * 2, Margin = new Thickness(0, -borderThickness, 0, 0) };

                    TextBox indexCount_TextBox_HEADER = new TextBox() { Width = typeWidth, Text = "#", HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldFont, BorderThickness = borderThicknessProp, Background = indexBrush, Margin = new Thickness(0, 0, 0, 0) };
                    tableHeadingStackPanel.Children.Add(indexCount_TextBox_HEADER);

                    TextBox typeItem_TextBox_HEADER = new TextBox() { Width = sizeWidth, Text = "TYPE", HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldFont, BorderThickness = borderThicknessProp, Background = indexBrush, Margin = new Thickness(-borderThickness, 0, 0, 0) };
                    tableHeadingStackPanel.Children.Add(typeItem_TextBox_HEADER);

                    TextBox sizeItem_TextBox_HEADER = new TextBox() { Width = depthWidth, Text = "SIZE/DEPTH", HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldFont, BorderThickness = borderThicknessProp, Background = indexBrush, Margin = new Thickness(-borderThickness, 0, 0, 0) };
                    tableHeadingStackPanel.Children.Add(sizeItem_TextBox_HEADER);

                    TextBox qtyItem_TextBox_HEADER = new TextBox() { Width = qtyWidth, Text = Qty_Header, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldFont, BorderThickness = borderThicknessProp, Background = indexBrush, Margin = new Thickness(-borderThickness, 0, 0, 0) };
                    tableHeadingStackPanel.Children.Add(qtyItem_TextBox_HEADER);

                    FT_tableStackPanel.Children.Add(tableHeadingStackPanel);
                    //Add Data Rows
                    int i = 0;

                    //Reorder Footings by SM part number; this determines the letter order.
                    var sortedFootingByPN = from suft in uniqueFootingTypes
                                            orderby
                                                (
                                                    suft.Value.SM_PartNumber == "AE-7190-R5" ? -10000 :
                                                    suft.Value.SM_PartNumber == "AE-7046-R35" ? -9999 : //For Frozen Conditions
                                                    suft.Value.SM_PartNumber == "AE-7046-RV" ? -9998 : //For Frozen Conditions
                                                    suft.Value.SM_PartNumber == "AE-1025" ? -9997 : //For Permafrost Conditions
                                                    suft.Value.SM_PartNumber == "AE-5003" ? -9996 : //For Concrete Pier base
                                                    suft.Value.SM_PartNumber == "AE-0643" ? -9995 : //For Concrete Pier base
                                                    suft.Value.SM_PartNumber == "AD-0661" ? -9994 : //For Boring Pier base
                                                    suft.Value.SM_PartNumber == "BE-0450" ? -9993 : //For Rock Pier base
                                                    suft.Value.SM_PartNumber == "AE-1701-1" ? -9992 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-3-DS-SM" ? -9991 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-4-DS-SM" ? -9990 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-5-DS-SM" ? -9989 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-6-DS-SM" ? -9988 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "AE-1701-1-STL" ? -9987 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-3-DS-SM-STL" ? -9986 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-4-DS-SM-STL" ? -9985 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-5-DS-SM-STL" ? -9984 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-6-DS-SM-STL" ? -9983 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-7-DS-SM-STL" ? -9982 : //For Mounting to Sidewalks
                                                    suft.Value.SM_PartNumber == "FS-1702-8-DS-SM-STL" ? -9981 :
                                                    suft.Value.SM_PartNumber == "None" ? -9980 :
                                                    -1
                                                )
                                            select suft;

                // Part numbers not listed in the ordering get -1, which sorts after every listed
                // rank. LINQ orderby is stable, so groups with equal ranks keep the order in which
                // uniqueFootingTypes enumerates them.
                foreach (KeyValuePair<string, FootingPoint> uniqueFootingTypePair in sortedFootingByPN) {
                    StackPanel rowStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Height = dataFontSize * 2, Margin = new Thickness(0, -borderThickness, 0, 0) };

                    // Data cells copy width and alignment from the matching header cell, so the
                    // columns line up.
                    TextBox letterItem_TextBox = new TextBox() { Width = indexCount_TextBox_HEADER.Width, Text = listOfLetters[i], HorizontalContentAlignment = indexCount_TextBox_HEADER.HorizontalContentAlignment, VerticalContentAlignment = indexCount_TextBox_HEADER.VerticalContentAlignment, IsReadOnly = true, FontSize = dataFontSize, FontWeight = nonBold, BorderThickness = borderThicknessProp, Margin = new Thickness(0, 0, 0, 0), ToolTip = $"P/N: {uniqueFootingTypePair.Value.SM_PartNumber}", Tag = listOfLetters[i] };
                    letterItem_TextBox.MouseEnter += FootingLetter_Tb_MouseEnter;
                    letterItem_TextBox.MouseLeave += FootingLetter_Tb_MouseLeave;
                    // For surface-mounted groups, the tooltip adds the post filename and height
                    // when a post filename exists. The letter cell is white when the part number
                    // is "None" and tinted otherwise.
                    if (uniqueFootingTypePair.Value.MountingType == ActiveMountEnum.DS_SM) {
                        if (uniqueFootingTypePair.Value.PostFilename != "N/A") {
                            letterItem_TextBox.ToolTip = $"{uniqueFootingTypePair.Value.PostFilename} - Post Height: {uniqueFootingTypePair.Value.PostHeight}\", P/N: {uniqueFootingTypePair.Value.SM_PartNumber}";
                        }
                        if (uniqueFootingTypePair.Value.MountingType == ActiveMountEnum.DS_SM) {
                            if (uniqueFootingTypePair.Value.SM_PartNumber == "None") {
                                letterItem_TextBox.Background = Brushes.White;
                            } else {
                                letterItem_TextBox.Background = ColorHelper.GetBrushFromHexString("#FFFFBE35");
                            }
                        }
                    }
                    // The letter is written back onto the group's representative FootingPoint, so
                    // the point carries the same letter as its table row.
                    uniqueFootingTypePair.Value.Letter = listOfLetters[i];
                    rowStackPanel.Children.Add(letterItem_TextBox); 
                    TextBox typeItem_TextBox = new TextBox() { Width = typeItem_TextBox_HEADER.Width, Text = uniqueFootingTypePair.Value.FootingType.ToUpper(), HorizontalContentAlignment = typeItem_TextBox_HEADER.HorizontalContentAlignment, VerticalContentAlignment = typeItem_TextBox_HEADER.VerticalContentAlignment, IsReadOnly = true, FontSize = dataFontSize, FontWeight = nonBold, BorderThickness = borderThicknessProp, Margin = new Thickness(-borderThickness, 0, 0, 0) };
                    // The type cell shows the upper-cased footing type, unless the group is
                    // surface-mounted or uses a "-SM" post and has a real part number, in which
                    // case it shows SM_PartNumber.
                    if (uniqueFootingTypePair.Value.PostFilename.Contains("-SM") || uniqueFootingTypePair.Value.MountingType == ActiveMountEnum.DS_SM) {
                        if (uniqueFootingTypePair.Value.SM_PartNumber == "None") {
                        } else {
                            typeItem_TextBox.Text = uniqueFootingTypePair.Value.SM_PartNumber;
                        }
                    }
                    rowStackPanel.Children.Add(typeItem_TextBox);

                    //Add name, letter pairs

                    if (!FDTableDictionary.ContainsKey(typeItem_TextBox.Text)) FDTableDictionary.Add(typeItem_TextBox.Text, letterItem_TextBox.Text);

                    TextBox sizeItem_TextBox = new TextBox() { Width = sizeItem_TextBox_HEADER.Width, Text = $"W:{uniqueFootingTypePair.Value.FootingWidth}\" x L:{uniqueFootingTypePair.Value.FootingLength}\" x D:{uniqueFootingTypePair.Value.FootingDepth}\"", HorizontalContentAlignment = sizeItem_TextBox_HEADER.HorizontalContentAlignment, VerticalContentAlignment = sizeItem_TextBox_HEADER.VerticalContentAlignment, IsReadOnly = true, FontSize = dataFontSize, FontWeight = nonBold, BorderThickness = borderThicknessProp, Margin = new Thickness(-borderThickness, 0, 0, 0) };
                    // In metric mode each dimension goes through GetMetricMeasurementFromDistance
                    // with _metricDigits, and the inch marks are dropped.
                    if (_MainWindow.MetricUnits) sizeItem_TextBox.Text = $"W:{GetMetricMeasurementFromDistance(Convert.ToDouble(uniqueFootingTypePair.Value.FootingWidth), _metricDigits)} x L:{GetMetricMeasurementFromDistance(Convert.ToDouble(uniqueFootingTypePair.Value.FootingLength), _metricDigits)} x D:{GetMetricMeasurementFromDistance(Convert.ToDouble(uniqueFootingTypePair.Value.FootingDepth), _metricDigits)}";
                    // Surface-mounted or "-SM" groups replace the size text with SM_Description
                    // unless that description is "None".
                    if (uniqueFootingTypePair.Value.PostFilename.Contains("-SM") || uniqueFootingTypePair.Value.MountingType == ActiveMountEnum.DS_SM) {
                        if (uniqueFootingTypePair.Value.SM_Description == "None") {
                        } else sizeItem_TextBox.Text = uniqueFootingTypePair.Value.SM_Description;
                    }
                    rowStackPanel.Children.Add(sizeItem_TextBox);

                    // Shows the total accumulated by UpdateUniqueFootingTypes, not a count of
                    // rows.
                    TextBox qtyItem_TextBox = new TextBox() { Text = uniqueFootingTypePair.Value.Qty.ToString(), Width = qtyItem_TextBox_HEADER.Width, HorizontalContentAlignment = qtyItem_TextBox_HEADER.HorizontalContentAlignment, VerticalContentAlignment = qtyItem_TextBox_HEADER.VerticalContentAlignment, IsReadOnly = true, FontSize = dataFontSize, FontWeight = nonBold, BorderThickness = borderThicknessProp, Margin = new Thickness(-borderThickness, 0, 0, 0) };
                    rowStackPanel.Children.Add(qtyItem_TextBox);

                    FT_tableStackPanel.Children.Add(rowStackPanel);
                    // i advances once per group, so letters follow the sorted order with no gaps.
                    i++;
                }

                FT_TableCanvas.Children.Add(FT_tableStackPanel);
                designPanel.Children.Add(FT_TableCanvas);
                // A zero Diag_Distance selects the LabelFootings overload without an origin.
                // LabelFootings runs only after every row has set its Letter and the canvas is on
                // the panel.
                if (origin_xyd.Diag_Distance != 0) {
                    LabelFootings(origin_xyd);
                } else {
                    LabelFootings();
                }
            }
        }

        /// <summary>
        /// Takes off the canvas tagged "FOOTINGDETAILTABLE" and clears _MOT_TableShown, the same
        /// flag that RemoveFOT_Table clears.
        /// </summary>
        private void RemoveFootingDetailTable(PanelControl2D designPanel) {
            Canvas fotTableCanvas = GetFootingDetailTableCanvas(designPanel);
            designPanel.Children.Remove(fotTableCanvas);
            _MOT_TableShown = false;
        }
        #endregion
        #endregion
    }
}
