/*
 * Handles the site plan's text and layout tools: it places preset notes, use-zone and slide-zone
 * labels and crosshair markers on the 2D canvas, resizes component text, and zooms to extents or
 * print areas. Each text-placing method builds a transparent, word-wrapped Arial TextBox and gives
 * it a high Z-index, the shared LostFocus handler and a context menu. It then adds the box to
 * SitePlan2D, resets both text anchor points and stores the box in _tbMove with _textMoveActive
 * set for the move logic. Most button handlers call DisableDrawingCanvasTools first. Font sizes
 * come from CompTextFontSizeTb for component text and SitePlanTextFontSizeTb for site-plan labels,
 * with a fallback when the value is zero or won't parse.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Asks for confirmation, then auto-resizes the print area for the mode held in the
        /// button's Tag.
        /// </summary>
        private void btnAutoSizePrintArea_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            // The Tag check guards the ToString call, so a sender that is not a Button or has no
            // Tag does nothing and shows no prompt.
            if (sender is Button && (sender as Button).Tag != null)
            {
                string mode = (sender as Button).Tag.ToString();
                MessageBoxResult result = MessageBox.Show("Are you sure you want to auto-resize the print area?",
                                                          "Auto-Resize Print Area",
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Each known mode passes its own string on unchanged. A Tag such as "sb" in
                    // lower case matches no case, so the user is asked and then nothing is
                    // resized.
                    switch (mode)
                    {
                        case "SB":
                            AutoResizePrintArea("SB");
                            break;
                        case "MOT":
                            AutoResizePrintArea("MOT");
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Applies the font size typed in CompTextFontSizeTb to every custom text box on the 2D
        /// canvas, then refits each non-empty one to its text at the active display DPI.
        /// </summary>
        private void UpdateAllPCTbFontSizeBtn_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            double fontsize;
            // TryParse leaves fontsize at 0 on bad input, so the zero check below rejects both
            // text that won't parse and an explicit 0. Negative values still pass.
            double.TryParse(CompTextFontSizeTb.Text.Trim(), out fontsize);

            if (fontsize != 0)
            {
                string msg = string.Format("Update the font size of all Component Text to {0}?", fontsize);
                MessageBoxResult result = MessageBox.Show(msg,
                                                          "Update All Component Text",
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Only the custom text box type matches here. Plain TextBox labels created
                    // with new TextBox() by AddPresetText or the zone buttons are not changed.
                    IEnumerable<QuavivanTextBox> list = from tb in SitePlan2D.Children.Cast<UIElement>()
                                                         where tb is QuavivanTextBox
                                                         select tb as QuavivanTextBox;
                    // The list is built once, so the loop works on a fixed snapshot of the
                    // matching boxes.
                    List<QuavivanTextBox> sbQuavivanTB = list.ToList();

                    foreach (QuavivanTextBox ptb in sbQuavivanTB)
                    {
                        ptb.FontSize = fontsize;
                        // Empty boxes take the new font size but keep their current dimensions.
                        if (ptb.Text != "")
                        {
                            Utilities.Utilities.ResizeTextBoxToText(ptb, ActiveDisp.DPI);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a text box from the sender button's Tag. Tags starting with "!" pick preset text
        /// with a fixed base size, while "(ABOVE)" and "(BELOW)" measure their text. Any exception
        /// is swallowed, and if it happens before Children.Add no box appears.
        /// </summary>
        private void AddPresetText(object sender)
        {
            try
            {
                // This is set before anything else, so move mode is already on even if a later
                // step throws.
                _textMoveActive = true;
                string txt = string.Empty;
                int width = 0;
                int height = 0;
                string tag = string.Empty;

                // These are the default standard names, used when the ProjectStandard list has no
                // entry containing "ASTM" or "CSA". If several entries match, the last one wins.
                string strASTM = "ASTM F1487-21";
                string strCSA = "CSA Z614-20";
                // The list is read from the database on every call, so the standard name in the
                // note text follows the current list.
                List<ListType> listTypes = SQL_Quavivan.GetAllListTypesFromDatabase("ProjectStandard");
                foreach (ListType lt in listTypes)
                {
                    if (lt.Type.Contains("ASTM")) strASTM = lt.Type;
                    if (lt.Type.Contains("CSA")) strCSA = string.Format("{0}", lt.Type);
                }

                if ((sender as Button).Tag != null)
                {
                    tag = (sender as Button).Tag.ToString();
                    // The Tag is compared in upper case, so "!berm" and "!BERM" pick the same
                    // preset, but the unchanged Tag is what gets stored on the new box. An unknown
                    // tag leaves txt empty and width and height at 0.
                    switch ((sender as Button).Tag.ToString().ToUpper())
                    {
                        case "!BERM":
                            txt = string.Format("Please Note:\n\nThis play structure requires the additiion of a berm with the appropriate guard rails or walls for wheelchair access.\n\nQuavivan Systems is not responsible for the provision or installation of the berm or related equipment.");
                            width = 158;
                            height = 133;
                            break;
                        case "!BRATEDOR":
                            txt = string.Format("Please Note:\n\nThis play structure does not fit within the given area.\n\nPlease carefully review this proof copy of your sign to be sure that all lettering and dimensions are correct. Quavivan Systems will not be responsible for any unreported errors or discrepancies.\n\nYour signature below indicates your approval of the sign exactly as presented on this proof.");
                            width = 167;
                            height = 180;
                            break;
                        case "!NOT":
                            txt = string.Format("Please Note:\n\nQuavivan Systems is not responsible for the installation and/or modification of equipment shown and it is the sole responsibility of the project owner and distributor (i.e. Distributor Name). Any equipment modifications voids the warranty.");
                            width = 155;
                            height = 123;
                            break;
                        case "!GENERAL":
                            // Both {0} placeholders receive strASTM.
                            txt = string.Format("NOTES:\n\n1. Post footing dimensions are from centers of support posts.\n2. Deck heights shown are finished heights at top of decks above ground cover. Adjust footing depth of support posts, compensating for required ground cover depth.\n3. This structure is NOT accessible by transfer point.\n4. It is the opinion of the manufacturer that this design does not meet the accessibility requirements of the ADAAG and {0} when properly installed over accessible surfacing.\n4. It is the opinion of the manufacturer that this design meets the accessibility requirements of the ADAAG and {0} when properly installed over accessible surfacing.\n5. This structure meets the USCPSC and ASTM guidelines for playground safety.\n6. This equipment was designed for use by children 2-5-12 years of age.\n7. WARNING: An impact absorbing safety surfacing is required under and around all playground equipment.", strASTM);
                            width = 173;
                            height = 369;
                            break;
                        case "!SURFACING":
                            txt = string.Format("WARNING: An impact absorbing safety surfacing is required under and around all playground equipment.");
                            width = 196;
                            height = 39;
                            break;
                        case "!SIGNATURE":
                            txt = string.Format("______________________________________________________\n Signature                                      Date");
                            width = 316;
                            height = 32;
                            break;
                        // The bracket tags size the box from the measured pixel size of the string
                        // at the current component font size, dividing each dimension by 1.5. For
                        // example, a measured 45 by 15 becomes 30 by 10.
                        case "(ABOVE)":
                            txt = string.Format("(above)");
                            double fs;
                            double.TryParse(CompTextFontSizeTb.Text.Trim(), out fs);
                            System.Drawing.SizeF size = Strings.GetStringLengthInPixels(txt, "Arial", Convert.ToInt32(fs));
                            width = Convert.ToInt32(size.Width / 1.5);
                            height = Convert.ToInt32(size.Height / 1.5);
                            break;
                        case "(BELOW)":
                            txt = string.Format("(below)");
                            // fs is declared in the previous case and reused here because all
                            // switch sections share one scope. TryParse sets it again, so its
                            // value always comes from the text box.
                            double.TryParse(CompTextFontSizeTb.Text.Trim(), out fs);
                            size = Strings.GetStringLengthInPixels(txt, "Arial", Convert.ToInt32(fs));
                            width = Convert.ToInt32(size.Width / 1.5);
                            height = Convert.ToInt32(size.Height / 1.5);
                            break;
                        default:
                            break;
                    }
                }
                else
                    txt = (sender as Button).Tag.ToString();

                double fontsize;
                double.TryParse(CompTextFontSizeTb.Text, out fontsize);
                // A zero or unparsable size falls back to 10 for this box, and a value is written
                // back into CompTextFontSizeTb.
                if (fontsize == 0)
                {
                    fontsize = 10;
                    CompTextFontSizeTb.Text = "6";
                }

                TextBox tb = new TextBox()
                {
                    BorderThickness = new Thickness(0.5),
                    BorderBrush = new SolidColorBrush(Colors.Transparent),
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Left,
                    Background = Brushes.Transparent,
                    FontFamily = new FontFamily("Arial"),
                    FontSize = fontsize,
                    Text = txt,
                    Tag = tag
                };

                // Box dimensions are doubled only when the font size is exactly 12. For example,
                // "!SURFACING" at size 12 requests 392 by 78 instead of 196 by 39.
                int scalingFactor = 1;
                if (tb.FontSize == 12) scalingFactor = 2;
                width = width * scalingFactor;
                height = height * scalingFactor;

                // The high Z-index keeps the note above other canvas children. Use-zone paths
                // added by ComputeCompositeUseZone sit at -1.
                tb.SetValue(Panel.ZIndexProperty, 9999);
                tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
                // The final size comes from CalculateTextBoxSize, which takes the text, font, font
                // size, the requested width and height, and the active DPI. The width and height
                // passed in are targets, possibly doubled, not the size the box ends up with.
                System.Drawing.Size stringSize = Utilities.Utilities.CalculateTextBoxSize(tb.Text, "Arial", fontsize, width, height, ActiveDisp.DPI);
                tb.Width = stringSize.Width;
                tb.Height = stringSize.Height;
                // Makes sure a menu exists before CreateTextBoxContextMenu runs.
                if (tb.ContextMenu == null)
                    tb.ContextMenu = new ContextMenu();
                CreateTextBoxContextMenu(tb);
                SitePlan2D.Children.Add(tb);
                // Both anchor points are reset and the box is stored in _tbMove, so placing this
                // box starts from a clean state.
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;
                _tbMove = tb;
            }
            catch { }
        }
        /// <summary>
        /// Lets a combo box act as a row of preset buttons. Item 0 is a placeholder; choosing any
        /// other item wraps that item's Tag in a throwaway Button so AddPresetText can read it,
        /// then the selection goes back to 0.
        /// </summary>
        private void SoldNotesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisableDrawingCanvasTools();
            if (sender is ComboBox && (sender as ComboBox).SelectedIndex != 0)
            {
                ComboBox cb = (sender as ComboBox);
                if (cb.SelectedIndex != 0)
                {
                    Button btn = new Button() { Tag = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Tag };
                    AddPresetText(btn);
                    // Setting the index back to 0 raises SelectionChanged again, which the index
                    // checks ignore. It also lets the same item be picked again later.
                    cb.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Returns the smallest rectangle enclosing every use zone of the active standard: ASTM
        /// when ASTMUseZone is set, otherwise CSA. It can also add each zone's path to the canvas
        /// behind other elements. With no zones it returns a zero-size rectangle at the origin; on
        /// any exception it returns Rect.Empty.
        /// </summary>
        public Rect ComputeCompositeUseZone(bool displayUseZones)
        {
            Rect compositeUseZone = Rect.Empty;
            try
            {
                List<UseZone> useZones = new List<UseZone>();
                if (ProjectProperties.Instance.ASTMUseZone)
                    useZones = SitePlan2D.GetSelectUseZones("ASTM", false);
                else
                    useZones = SitePlan2D.GetSelectUseZones("CSA", false);

                double x_min = 0;
                double y_min = 0;
                double x_max = 0;
                double y_max = 0;

                if (useZones.Count > 0)
                {
                    // Starting from the first zone instead of 0 keeps the result correct when
                    // every zone lies away from the origin. The loop then checks that first zone
                    // again with no effect.
                    x_min = useZones[0].Path.Data.Bounds.TopLeft.X;
                    y_min = useZones[0].Path.Data.Bounds.TopLeft.Y;
                    x_max = useZones[0].Path.Data.Bounds.BottomRight.X;
                    y_max = useZones[0].Path.Data.Bounds.BottomRight.Y;
                }

                foreach (UseZone u in useZones)
                {
                    // Example: bounds (10,20)-(50,60) and (40,5)-(90,30) give a minimum of (10,5)
                    // and a maximum of (90,60), so the rectangle sits at (10,5) and is 80 wide and
                    // 55 high.
                    if (x_min > u.Path.Data.Bounds.TopLeft.X) x_min = u.Path.Data.Bounds.TopLeft.X;
                    if (y_min > u.Path.Data.Bounds.TopLeft.Y) y_min = u.Path.Data.Bounds.TopLeft.Y;
                    if (x_max < u.Path.Data.Bounds.BottomRight.X) x_max = u.Path.Data.Bounds.BottomRight.X;
                    if (y_max < u.Path.Data.Bounds.BottomRight.Y) y_max = u.Path.Data.Bounds.BottomRight.Y;

                    if (displayUseZones)
                    {
                        // A Z-index of -1 puts the zone outline beneath children at the default 0
                        // and beneath text boxes at 9999.
                        Panel.SetZIndex(u.Path, -1);
                        SitePlan2D.Children.Add(u.Path);
                    }
                }

                compositeUseZone = new Rect(x_min, y_min, x_max - x_min, y_max - y_min);
            }
            catch (Exception) { }

            return compositeUseZone;
        }
        /// <summary>
        /// Zooms the 2D view to a named target. "Extents" fits all publishable elements, while
        /// "PrintArea" and "MOTPrintArea" fit the matching selection border plus a margin; any
        /// other string does nothing. Each branch sets a very small zoom with Zoom(0.0001) before
        /// calling ZoomWindow.
        /// </summary>
        public void ZoomTo(string zoomType)
        {
            if (zoomType == "Extents") // all publishable elements
            {
                Zoom(0.0001);

                Rect imageBounds = GetImageBounds(false);
                ZoomWindow(imageBounds.TopLeft, imageBounds.BottomRight, 0, 0);
            }
            else if (zoomType == "PrintArea")
            {
                Zoom(0.0001);

                // The border's position comes from the canvas centre: half the canvas size, minus
                // half the border size, plus half the left or top margin, rounded to whole units.
                // For example, a canvas 2000 wide, a border 800 wide and a left margin of 100 give
                // x = 1000 - 400 + 50 = 650.
                double x = Math.Round(SitePlan2D.Width / 2 - SelectionBorder.Width / 2 + SelectionBorder.Margin.Left / 2,0);
                double y = Math.Round(SitePlan2D.Height / 2 - SelectionBorder.Height / 2 + SelectionBorder.Margin.Top / 2,0);
                
                Rect r = new Rect(x, y, SelectionBorder.Width, SelectionBorder.Height);
                // The window is padded by 12 units before the border and 25 after it. For example,
                // a border from x 650 to 1450 is zoomed as 638 to 1475.
                Point topleft = new Point((r.TopLeft.X - 12), (r.TopLeft.Y - 12));
                Point bottomright = new Point((r.BottomRight.X + 25), (r.BottomRight.Y + 25));
                ZoomWindow(topleft, bottomright, 0, 0);
            }
            else if (zoomType == "MOTPrintArea")
            {
                Zoom(0.0001);

                // Same calculation as the PrintArea branch, using MOTSelectionBorder.
                double x = Math.Round(SitePlan2D.Width / 2 - MOTSelectionBorder.Width / 2 + MOTSelectionBorder.Margin.Left / 2, 0);
                double y = Math.Round(SitePlan2D.Height / 2 - MOTSelectionBorder.Height / 2 + MOTSelectionBorder.Margin.Top / 2, 0);

                Rect r = new Rect(x, y, MOTSelectionBorder.Width, MOTSelectionBorder.Height);
                Point topleft = new Point((r.TopLeft.X - 12), (r.TopLeft.Y - 12));
                Point bottomright = new Point((r.BottomRight.X + 25), (r.BottomRight.Y + 25));
                ZoomWindow(topleft, bottomright, 0, 0);
            }
        }
        /// <summary>
        /// Creates a centred minimum-use-zone label. Its wording depends on metric versus imperial
        /// units and on whether the ASTM use zone is selected, and it is then handed off like
        /// AddPresetText's boxes. The font size comes from SitePlanTextFontSizeTb and defaults to
        /// 12 when zero or unparsable.
        /// </summary>
        private void btnAddUseZoneText_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            try
            {
                double fontsize;
                double.TryParse(SitePlanTextFontSizeTb.Text, out fontsize);
                if (fontsize == 0)
                {
                    fontsize = 12;
                    SitePlanTextFontSizeTb.Text = "12";
                }

                ProjectOutput.Instance.OutputStatus = "Place Use Zone text";
                _textMoveActive = true;
                // This default is always replaced below, because each if/else-if pair covers both
                // values of ASTMUseZone.
                string text = "6 FT MINIMUM USE   ZONE";

                if (_MainWindow.MetricUnits)
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        text = "1.83M MINIMUM USE   ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        text = "1.8M MINIMUM USE   ZONE";
                }
                else // Imperial (US/UK) units R 18.10
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        text = "6 FT MINIMUM USE   ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        text = "5 FT - 11 IN MINIMUM USE   ZONE";
                }

                FontFamily font = new FontFamily("Arial");
                // Unlike AddPresetText, this passes 0 for both requested width and height. The
                // variable length receives the measured height.
                System.Drawing.Size size = Utilities.Utilities.CalculateTextBoxSize(text, font.ToString(), fontsize, 0, 0, ActiveDisp.DPI);
                double length = size.Height;
                double width = size.Width;

                // At exactly size 12 the measured size is ignored and the box is a fixed 70 by 70;
                // any other size uses the measured width and height.
                TextBox tb = new TextBox()
                {
                    Text = text,
                    FontSize = fontsize,
                    Height = fontsize == 12 ? 70 : length,
                    Width = fontsize == 12 ? 70 : width,
                    BorderThickness = new Thickness(0.5),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    TextWrapping = TextWrapping.Wrap,
                    Background = Brushes.Transparent,
                    TextAlignment = TextAlignment.Center,
                    FontFamily = new FontFamily("Arial")
                };

                tb.SetValue(Panel.ZIndexProperty, 9999);
                tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
                if (tb.ContextMenu == null)
                    tb.ContextMenu = new ContextMenu();
                CreateTextBoxContextMenu(tb);
                SitePlan2D.Children.Add(tb);
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;
                _tbMove = tb;
                // This replaces the LightGray brush set at creation, so the label has no visible
                // border once handed off.
                tb.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            catch { }
        }
        /// <summary>
        /// Same flow as btnAddUseZoneText_Click, with slide-zone wording. The ASTMUseZone flag also
        /// chooses this label's figures.
        /// </summary>
        private void btnAddSlideText_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            try
            {
                double fontsize;
                double.TryParse(SitePlanTextFontSizeTb.Text, out fontsize);
                if (fontsize == 0)
                {
                    fontsize = 12;
                    SitePlanTextFontSizeTb.Text = "12";
                }

                ProjectOutput.Instance.OutputStatus = "Place Slide Zone text";
                _textMoveActive = true;
                // This default is always replaced below, because each if/else-if pair covers both
                // values of ASTMUseZone.
                string text = "6 FT MINIMUM SLIDE ZONE";

                if (_MainWindow.MetricUnits)
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        text = "1.83M MINIMUM SLIDE ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        text = "1.8M MINIMUM SLIDE ZONE";
                }
                else // Imperial (US/UK) units R 18.10
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        text = "6 FT MINIMUM SLIDE ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        text = "5 FT - 11 IN MINIMUM SLIDE ZONE";
                }

                FontFamily font = new FontFamily("Arial");
                System.Drawing.Size size = Utilities.Utilities.CalculateTextBoxSize(text, font.ToString(), fontsize, 0, 0, ActiveDisp.DPI);
                double length = size.Height;
                double width = size.Width;

                TextBox tb = new TextBox()
                {
                    Text = text,
                    FontSize = fontsize,
                    Height = fontsize == 12 ? 70 : length,
                    Width = fontsize == 12 ? 70 : width,
                    BorderThickness = new Thickness(0.5),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    TextWrapping = TextWrapping.Wrap,
                    Background = Brushes.Transparent,
                    TextAlignment = TextAlignment.Center,
                    FontFamily = new FontFamily("Arial")
                };

                tb.SetValue(Panel.ZIndexProperty, 9999);
                tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
                if (tb.ContextMenu == null)
                    tb.ContextMenu = new ContextMenu();
                CreateTextBoxContextMenu(tb);
                SitePlan2D.Children.Add(tb);
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;
                _tbMove = tb;
                tb.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            catch { }
        }
        /// <summary>
        /// Draws a small green cross centred on the "x,y" typed into XY_2D, made of two 12-unit
        /// lines tagged "CROSSHAIR2D" so Delete2DCrosshairsBtn_Click can find them. After trimming,
        /// the input needs a comma and at least three characters, which guarantees two split parts.
        /// </summary>
        private void Create2DCrosshairBtn_Click(object sender, RoutedEventArgs e)
        {
            if (XY_2D.Text.Trim() != string.Empty && XY_2D.Text.Trim().Contains(",") && XY_2D.Text.Trim().Length >= 3)
            {
                // Only the first two comma-separated parts are read. Parts that won't parse become
                // 0, so "abc,5" draws the cross at (0,5).
                List<string> xy = XY_2D.Text.Trim().Split(',').ToList();
                double x;
                double.TryParse(xy[0], out x);
                double y;
                double.TryParse(xy[1], out y);
                // XY_2D is rewritten with the parsed numbers, so the tooltips show the values
                // actually used.
                XY_2D.Text = string.Format("{0},{1}", x, y);
                Brush strokeBrush = Brushes.Green;

                Line line1 = new System.Windows.Shapes.Line
                {
                    X1 = x - 6,
                    Y1 = y,
                    X2 = x + 6,
                    Y2 = y,
                    Stroke = strokeBrush,
                    StrokeThickness = 1.0,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    ToolTip = XY_2D.Text,
                    Tag = "CROSSHAIR2D"
                };

                Line line2 = new Line
                {
                    X1 = x,
                    Y1 = y - 6,
                    X2 = x,
                    Y2 = y + 6,
                    Stroke = strokeBrush,
                    StrokeThickness = 1.0,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    ToolTip = XY_2D.Text,
                    Tag = "CROSSHAIR2D"
                };

                SitePlan2D.Children.Add(line1);
                SitePlan2D.Children.Add(line2);
            }
        }
        /// <summary>
        /// Removes every canvas Line whose Tag is "CROSSHAIR2D". Matches are collected first and
        /// removed in a second loop, because changing SitePlan2D.Children while enumerating it
        /// would invalidate the enumerator.
        /// </summary>
        private void Delete2DCrosshairsBtn_Click(object sender, RoutedEventArgs e)
        {
            List<Line> lines = new List<Line>();
            foreach (var item in SitePlan2D.Children)
            {
                if (item is Line && (item as Line).Tag.ToString() == "CROSSHAIR2D")
                    lines.Add(item as Line);
            }

            foreach (var item in lines)
            {
                SitePlan2D.Children.Remove(item);
            }
        }
    }
}
