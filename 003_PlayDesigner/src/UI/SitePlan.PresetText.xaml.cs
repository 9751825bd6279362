/*
 * Partial SitePlan handlers place text, use-zone bounds, zoom windows and crosshair markers on the
 * SitePlan2D canvas. Confirmation prompts go through a hidden, zero-size, topmost window that acts
 * as the owner of the MessageBox. Text-adding methods share one sequence: they build a transparent
 * TextBox at ZIndex 9999, add it to SitePlan2D, and wire LostFocus and a context menu. They then
 * reset _textFirstPoint and _textSecondPoint, clear OutputStatus, set _textMoveActive and store
 * the box in _tbMove. The sold-notes combo reuses AddPresetText by wrapping its item's Tag in a
 * temporary Button.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using StringHelper;
using SQLTables;
using System.Linq;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using SizeF = System.Drawing.SizeF;
using System.Windows.Documents;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan
    {
        #region Slide Zone

        /// <summary>
        /// Reads an auto-size code from the clicked button's Tag and, after a Yes answer, forwards
        /// it to AutoResizePrintArea. A sender that is not a Button, or has a null Tag, does
        /// nothing beyond disabling the tools.
        /// </summary>
        private void btnAutoSizePrintArea_Click(object sender, RoutedEventArgs e)
        {
            // Drawing tools are switched off first, even when the click later turns out to do
            // nothing.
            DisableDrawingCanvasTools();

            if (sender is Button && (sender as Button).Tag != null)
            {
                string autoSizeCode = (sender as Button).Tag.ToString();

                //Create prompt
                Window promptWindow = new Window()
                {
                    Width = 0,
                    Height = 0,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Visibility = Visibility.Hidden
                };
                //We need to show to get the TopLeft Location and Dimensions of the promptWindow
                promptWindow.Show();

                //Prompt user
                MessageBoxResult Result = MessageBox.Show(promptWindow, "Are you sure you want to auto-resize the print area?", "Auto-Resize Print Area",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                //Close the promptWindow because we do not need it anymore
                promptWindow.Close();

                // No, or closing the dialog, leaves the print area untouched.
                if (Result == MessageBoxResult.Yes)
                {
                    // Only the tags "SB" and "MOT" reach AutoResizePrintArea, and each case passes
                    // the same string it matched. Any other tag is ignored after the prompt.
                    switch (autoSizeCode)
                    {
                        case "SB":
                            AutoResizePrintArea("SB");
                            break;
                        case "MOT":
                            AutoResizePrintArea("MOT");
                            break;
                        default:
                            break;
                    }
                }
            }

        }

        #endregion

        #region Site Plan SECTION OUTPUT

        #region General Section Functions
        /// <summary>
        /// Applies the number in CompTextFontSizeTb to every QuavivanTextBox on SitePlan2D after a
        /// Yes answer, then refits each non-empty box to its text.
        /// </summary>
        private void UpdateAllPCTbFontSizeBtn_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();

            double newFontSize;
            // TryParse leaves 0 when the text is empty or not a number, so bad input and a literal
            // 0 both skip the prompt entirely.
            double.TryParse(CompTextFontSizeTb.Text.Trim(), out newFontSize);

            // Only a zero result is rejected here; any other parsed value, such as 8.5, goes into
            // the prompt and is applied as given.
            if (newFontSize != 0)
            {
                string updateFontSizePrompt = string.Format("Update the font size of all Component Text to {0}?", newFontSize);
                    
                //Create prompt
                Window promptWindow = new Window()
                {
                    Width = 0,
                    Height = 0,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Visibility = Visibility.Hidden
                };
                //We need to show to get the TopLeft Location and Dimensions of the promptWindow
                promptWindow.Show();
                //Prompt user
                MessageBoxResult Result = MessageBox.Show(promptWindow, updateFontSizePrompt, "Update All Component Text",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                //Close the promptWindow because we do not need it anymore
                promptWindow.Close();
                if (Result == MessageBoxResult.Yes)
                {
                    // Only QuavivanTextBox children count as component text. Plain TextBoxes added
                    // as notes keep their own size.
                    IEnumerable<QuavivanTextBox> transferContainerIEnumerable = from ptb in SitePlan2D.Children.Cast<UIElement>()
                                                                                 where ptb is QuavivanTextBox
                                                                                 select ptb as QuavivanTextBox;

                    // The query is materialized before the loop, so the loop walks a fixed
                    // snapshot of the canvas children.
                    List<QuavivanTextBox> textboxes = transferContainerIEnumerable.ToList();

                    foreach (QuavivanTextBox tb in textboxes)
                    {
                        tb.FontSize = newFontSize;
                        // Empty boxes get the new font size but keep their current width and
                        // height; only boxes with text are resized at ActiveDisp.DPI.
                        if(tb.Text != "")
                        {
                            Utilities.Utilities.ResizeTextBoxToText(tb, ActiveDisp.DPI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects sender to be a Button whose Tag names a preset. It builds the matching note text
        /// and size, adds it as a new TextBox on SitePlan2D and makes that box the one in _tbMove.
        /// Any exception ends the method silently through the empty catch, so whatever steps
        /// already ran stay in effect.
        /// </summary>
        private void AddPresetText(object sender)
        {
            try
            {
                _textMoveActive = true;
                string phrase = string.Empty;
                int _width = 0;
                int _height = 0;
                string buttonTitle = string.Empty;

              
                // These strings are the fallback when the database holds no standard containing
                // "ASTM" or "CSA".
                string ASTMNum = "ASTM F1487-21";
                string CSANum = "CSA Z614-20";

                // Every ProjectStandard entry is scanned. A later match overwrites an earlier one,
                // so the last entry containing "ASTM" wins. An entry containing both substrings
                // sets both names.
                var dbProjStds = SQL_Quavivan.GetAllListTypesFromDatabase("ProjectStandard");
                foreach(ListType projStd in dbProjStds)
                {
                    if (projStd.Type.Contains("ASTM"))
                        ASTMNum = projStd.Type;
                    if (projStd.Type.Contains("CSA"))
                        CSANum = string.Format("{0}",projStd.Type);
                }

                if ((sender as Button).Tag != null)
                {
                    
                    buttonTitle = (sender as Button).Tag.ToString();
                    // The tag is upper-cased for matching, so "!general" and "!GENERAL" pick the
                    // same preset. An unknown tag leaves the phrase empty and the size 0 by 0, yet
                    // a box is still added.
                    switch (buttonTitle.ToUpper())
                    {
                        case "!GENERAL":
                            // The {0} placeholders are both filled with ASTMNum, so the
                            // accessibility lines name the database's ASTM standard or the
                            // fallback string.
                            phrase = string.Format("NOTES:\n\n1. Post footing dimensions are from centers of support posts.\n2. Deck heights shown are finished heights at top of decks above ground cover. Adjust footing depth of support posts, compensating for required ground cover depth.\n3. This structure is NOT accessible by transfer point.\n4. It is the opinion of the manufacturer that this design does not meet the accessibility requirements of the ADAAG and {0} when properly installed over accessible surfacing.\n4. It is the opinion of the manufacturer that this design meets the accessibility requirements of the ADAAG and {0} when properly installed over accessible surfacing.\n5. This structure meets the USCPSC and ASTM guidelines for playground safety.\n6. This equipment was designed for use by children 2-5-12 years of age.\n7. WARNING: An impact absorbing safety surfacing is required under and around all playground equipment.",ASTMNum);
                            // Preset notes use fixed pixel sizes chosen per phrase; they are not
                            // measured from the text, unlike the (above) and (below) labels.
                            _width = 170;
                            _height = 387;
                            break;
                        case "!BRATEDOR":
                            phrase = string.Format("Please Note:\n\nThis play structure does not fit within the given area.\n\nPlease carefully review this proof copy of your sign to be sure that all lettering and dimensions are correct. Quavivan Systems will not be responsible for any unreported errors or discrepancies.\n\nYour signature below indicates your approval of the sign exactly as presented on this proof.");
                            _width = 167;
                            _height = 180;
                            break;
                        case "!NOT":
                            phrase = string.Format("Please Note:\n\nQuavivan Systems is not responsible for the installation and/or modification of equipment shown and it is the sole responsibility of the project owner and distributor (i.e. Distributor Name). Any equipment modifications voids the warranty.");
                            _width = 155;
                            _height = 123;
                            break;
                        case "!BERM":
                            phrase = string.Format("Please Note:\n\nThis play structure requires the additiion of a berm with the appropriate guard rails or walls for wheelchair access.\n\nQuavivan Systems is not responsible for the provision or installation of the berm or related equipment.");
                            _width = 158;
                            _height = 133;
                            break;
                        case "!SIGNATURE":
                            phrase = string.Format("______________________________________________________\n Signature                                      Date");
                            _width = 316;
                            _height = 32;
                            break;
                        case "!SURFACING":
                            phrase = string.Format("WARNING: An impact absorbing safety surfacing is required under and around all playground equipment.");
                            _width = 196;
                            _height = 39;
                            break;
                        case "(BELOW)":
                            phrase = string.Format("(below)");
                            // The (below) label is sized from its measured text at the font size
                            // typed in CompTextFontSizeTb. That size is rounded to an int by
                            // Convert.ToInt32 before measuring.
                            double _fontSizeBelow = 0;
                            double.TryParse(CompTextFontSizeTb.Text.Trim(), out _fontSizeBelow);

                            SizeF sizeBelow = phrase.GetStringLengthInPixels(PlayDesignerUserExt.DefaultOutputFont, Convert.ToInt32(_fontSizeBelow));
                            // The measured size is divided by 1.5 and rounded. For example, a
                            // measured 30 by 15 becomes a 20 by 10 box.
                            _width = Convert.ToInt32(sizeBelow.Width / 1.5);
                            _height = Convert.ToInt32(sizeBelow.Height / 1.5);
                            break;
                        case "(ABOVE)":
                            phrase = string.Format("(above)");
                            double _fontSizeAbove = 0;
                            double.TryParse(CompTextFontSizeTb.Text.Trim(), out _fontSizeAbove);

                            // Same measuring and 1.5 division as the (below) label, applied to the
                            // text "(above)".
                            SizeF sizeAbove = phrase.GetStringLengthInPixels(PlayDesignerUserExt.DefaultOutputFont, Convert.ToInt32(_fontSizeAbove));
                            _width = Convert.ToInt32(sizeAbove.Width / 1.5);
                            _height = Convert.ToInt32(sizeAbove.Height / 1.5);
                            break;
                        default:
                            break;
                    }
                }
                else
                    phrase = (sender as Button).Tag.ToString();

                // The box font comes from CompTextFontSizeTb. If parsing fails or gives 0, the box
                // is created at size 10.
                double fontSize;
                double.TryParse(CompTextFontSizeTb.Text, out fontSize);
                if (fontSize == 0)
                {
                    fontSize = 10;
                    CompTextFontSizeTb.Text = "6";
                }

                // Tag keeps the button's tag as written, not upper-cased, so the box can be traced
                // back to its preset.
                var tb = new TextBox
                {
                    BorderThickness = new Thickness(0.5),
                    BorderBrush = new SolidColorBrush(Colors.Transparent),
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Left,
                    Background = Brushes.Transparent,
                    FontFamily = new FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                    FontSize = fontSize,
                    Text = phrase,
                    Width = _width,
                    Height = _height,
                    Tag = buttonTitle,
                };

                // ZIndex 9999 keeps the note above ordinary children and above the use-zone paths
                // that ComputeCompositeUseZone adds at -1.
                tb.SetValue(Panel.ZIndexProperty, 9999);

                tb.LostFocus += tb_LostFocus;
                // Makes sure a ContextMenu object exists before CreateTextBoxContextMenu is called
                // on the box.
                if (tb.ContextMenu == null)
                    tb.ContextMenu = new System.Windows.Controls.ContextMenu();
                CreateTextBoxContextMenu(tb);

                SitePlan2D.Children.Add(tb);

                // Both placement points go back to the origin and the status line is cleared, so
                // the next placement starts fresh.
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;

                // The new box becomes _tbMove. The measured (above) and (below) labels get one
                // more ResizeTextBox pass once they are on the canvas.
                _tbMove = tb;
                if (buttonTitle.ToUpper() == "(ABOVE)" || buttonTitle.ToUpper() == "(BELOW)")
                    ResizeTextBox(tb);
            }
            catch { }
        }

        /// <summary>
        /// Treats the sold-notes combo as a command list: choosing an item adds that item's preset
        /// note, then clears the selection.
        /// </summary>
        private void SoldNotesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisableDrawingCanvasTools();

            var combo = sender as ComboBox;
            if (combo != null && combo.SelectedIndex != -1)
            {
                // AddPresetText reads only sender's Button Tag, so the selected ComboBoxItem's Tag
                // is copied onto a throwaway Button.
                Button tempBtn = new Button();
                tempBtn.Tag = (combo.Items[combo.SelectedIndex] as ComboBoxItem).Tag;
                Button btn = tempBtn;
                AddPresetText(btn);
                // The handler is detached while SelectedIndex goes back to -1, so the reset raises
                // no second call. Because the selection is cleared, the same note can be picked
                // again.
                combo.SelectionChanged -= SoldNotesCb_SelectionChanged;
                combo.SelectedIndex = -1;
                combo.SelectionChanged += SoldNotesCb_SelectionChanged;
            }
        }

        /// <summary>
        /// Returns the bounding rectangle of all ASTM or CSA use zones, chosen by
        /// ProjectProperties.ASTMUseZone, and optionally draws them. No zones give Rect(0,0,0,0),
        /// not Rect.Empty. An exception gives Rect.Empty. Example: zone bounds (10,20)-(50,60) and
        /// (40,5)-(90,30) give xMin 10, yMin 5, xMax 90, yMax 60, so the result is
        /// Rect(10,5,80,55).
        /// </summary>
        public Rect ComputeCompositeUseZone(bool displayUseZones)
        {
            System.Windows.Rect UseZoneRect = System.Windows.Rect.Empty;

            try
            {
                List<UseZone> TempUZCollection = new List<UseZone>();

                if (ProjectProperties.Instance.ASTMUseZone) TempUZCollection = SitePlan2D.GetSelectUseZones("ASTM", false,false);
                else TempUZCollection = SitePlan2D.GetSelectUseZones("CSA", false, false);

                double xMax = 0, xMin = 0, yMax=0, yMin = 0;

                if (TempUZCollection.Count > 0)
                {
                    // Extents are seeded from the first zone rather than from 0, so zones lying
                    // away from the origin do not stretch the box back to it. The loop then
                    // revisits that first zone without effect.
                    xMin = TempUZCollection[0].Path.Data.Bounds.TopLeft.X;
                    yMin = TempUZCollection[0].Path.Data.Bounds.TopLeft.Y;
                    xMax = TempUZCollection[0].Path.Data.Bounds.BottomRight.X;
                    yMax = TempUZCollection[0].Path.Data.Bounds.BottomRight.Y;
                }

                foreach (UseZone uz in TempUZCollection)
                {
                    //This is how we calculate extents
                    if (xMin > uz.Path.Data.Bounds.TopLeft.X) xMin = uz.Path.Data.Bounds.TopLeft.X;
                    if (yMin > uz.Path.Data.Bounds.TopLeft.Y) yMin = uz.Path.Data.Bounds.TopLeft.Y;
                    if (xMax < uz.Path.Data.Bounds.BottomRight.X) xMax = uz.Path.Data.Bounds.BottomRight.X;
                    if (yMax < uz.Path.Data.Bounds.BottomRight.Y) yMax = uz.Path.Data.Bounds.BottomRight.Y;

                    // With displayUseZones set, each zone path is put behind other children at
                    // ZIndex -1 and added to the canvas during the same pass that measures it.
                    if (displayUseZones)
                    {
                        Panel.SetZIndex(uz.Path, -1);
                        SitePlan2D.Children.Add(uz.Path);
                    }
                }

                UseZoneRect = new System.Windows.Rect(xMin, yMin, xMax - xMin, yMax - yMin);
                
            }
            catch (Exception)
            {

            }

            return UseZoneRect;
        }

        /// <summary>
        /// Zooms the view to the drawing's extents or to one of two print borders. Strings other
        /// than "Extents", "PrintArea" and "MOTPrintArea" do nothing.
        /// </summary>
        public void ZoomTo(string zoomType)
        {
            if (zoomType == "Extents")
            {
                //setting zoom to minimum so all the images drawn into 2dPanel can be seen and os2DImageBounds have all the drawings boundaries. Because 450 x 450 isnt big enough in 2dPanel with
                //groundplanes and canopies, screen is set to minimum to see the whole drawing
                Zoom(0.0001);
                System.Windows.Rect b = GetImageBounds(false);
                ZoomWindow(b.TopLeft, b.BottomRight, 0, 0);
            }
            else if (zoomType == "PrintArea")
            {
                // The same near-zero zoom used for Extents runs before the print border rectangle
                // is worked out and passed to ZoomWindow.
                Zoom(0.0001);
                // The border's top-left is placed at the canvas centre minus half the border size,
                // plus half its margin. Example: canvas 1000 by 800, border 400 by 300, margin
                // left 20 and top 10 give x1 = 310 and y1 = 255.
                double x1 = Math.Round(SitePlan2D.Width / 2 - SelectionBorder.Width / 2 + SelectionBorder.Margin.Left / 2, 0);
                double y1 = Math.Round(SitePlan2D.Height / 2 - SelectionBorder.Height / 2 + SelectionBorder.Margin.Top / 2, 0);

                System.Windows.Rect PrintRect = new System.Windows.Rect(x1,y1,SelectionBorder.Width, SelectionBorder.Height);

                // The window is padded by 12 at the top-left and 25 at the bottom-right. For the
                // example, the border 310,255 to 710,555 becomes 298,243 to 735,580.
                System.Windows.Point p1 = new System.Windows.Point(PrintRect.TopLeft.X - 12, PrintRect.TopLeft.Y - 12);
                System.Windows.Point p2 = new System.Windows.Point(PrintRect.BottomRight.X + 25, PrintRect.BottomRight.Y + 25);

                ZoomWindow(p1, p2, 0, 0);
            }
            else if (zoomType == "MOTPrintArea")
            {
                // Same calculation as PrintArea, but measured from MOTSelectionBorder.
                Zoom(0.0001);
                double x1 = Math.Round(SitePlan2D.Width / 2 - MOTSelectionBorder.Width / 2 + MOTSelectionBorder.Margin.Left / 2, 0);
                double y1 = Math.Round(SitePlan2D.Height / 2 - MOTSelectionBorder.Height / 2 + MOTSelectionBorder.Margin.Top / 2, 0);

                System.Windows.Rect PrintRect = new System.Windows.Rect(x1, y1, MOTSelectionBorder.Width, MOTSelectionBorder.Height);

                System.Windows.Point p1 = new System.Windows.Point(PrintRect.TopLeft.X - 12, PrintRect.TopLeft.Y - 12);
                System.Windows.Point p2 = new System.Windows.Point(PrintRect.BottomRight.X + 25, PrintRect.BottomRight.Y + 25);

                ZoomWindow(p1, p2, 0, 0);
            }
        }

        /// <summary>
        /// Adds a minimum use-zone label whose wording depends on metric units and the ASTM flag,
        /// using the site plan font size. It then hands the box to _tbMove for placement.
        /// </summary>
        private void btnAddUseZoneText_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            try
            {
                double fontSize;
                // A failed parse or 0 becomes 12, and the text box is set to "12" to match.
                double.TryParse(SitePlanTextFontSizeTb.Text, out fontSize);
                if (fontSize == 0)
                {
                    fontSize = 12;
                    SitePlanTextFontSizeTb.Text = "12";
                }
                ProjectOutput.Instance.OutputStatus = "Place Use Zone text";
                _textMoveActive = true;

                // Every branch below overwrites this default.
                string phrase = "6 FT MINIMUM USE   ZONE";

                // The four cases are: metric with ASTM gives 1.83M, metric without ASTM gives
                // 1.8M, imperial with ASTM gives 6 FT, and imperial without ASTM gives 5 FT - 11
                // IN.
                if (_MainWindow.MetricUnits)
                {
                    if(ProjectProperties.Instance.ASTMUseZone)
                        phrase = "1.83M MINIMUM USE   ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        phrase = "1.8M MINIMUM USE   ZONE";
                }
                else
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        phrase = "6 FT MINIMUM USE   ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        phrase = "5 FT - 11 IN MINIMUM USE   ZONE";
                }

                //Get string height and width
                FontFamily usedFont = new FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                (double width, double height)  = Utilities.Utilities.CalculateTextBoxSize(phrase, usedFont.ToString(), fontSize, 0, 0,ActiveDisp.DPI);

                //We need to reach a safe textbox size to make sure no text was lost
                if (phrase.Length <= 4)
                {
                    height = height - fontSize / 1.6;
                }

                // The measured size is used only when the font is not exactly 12; at 12 the box is
                // a fixed 70 by 70.
                double incH = height;
                double incW = width;

                var tb = new TextBox
                {
                    Text = phrase,
                    FontSize = fontSize,
                    //we needed to make this way bigger so text locks on publish. It finds the height based off of text length, if someone hits 28, it becomes way too thin if original size is 28
                    Height = fontSize == 12 ? 70 : incH,
                    Width = fontSize == 12 ? 70 : incW,
                    BorderThickness = new Thickness(0.5),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    TextWrapping = TextWrapping.Wrap,
                    Background = Brushes.Transparent,
                    TextAlignment = TextAlignment.Center,
                    FontFamily = new FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                };

                tb.SetValue(Panel.ZIndexProperty, 9999);

                tb.LostFocus += tb_LostFocus;
                if (tb.ContextMenu == null)
                    tb.ContextMenu = new System.Windows.Controls.ContextMenu();
                CreateTextBoxContextMenu(tb);

                SitePlan2D.Children.Add(tb);

                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;

                _tbMove = tb;
                // The LightGray border set in the initializer is replaced with Transparent at the
                // end, so the placed label has no visible frame.
                tb.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            catch { }
        }

        /// <summary>
        /// Works like btnAddUseZoneText_Click, with SLIDE ZONE wording and its own status text:
        /// same font fallback, same unit and ASTM choice, same 70 by 70 box at size 12.
        /// </summary>
        private void btnAddSlideText_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();

            try
            {
                double fontSize;
                // A failed parse or 0 becomes 12, and the text box is updated to "12".
                double.TryParse(SitePlanTextFontSizeTb.Text, out fontSize);
                if (fontSize == 0)
                {
                    fontSize = 12;
                    SitePlanTextFontSizeTb.Text = "12";
                }
                ProjectOutput.Instance.OutputStatus = "Place Slide Zone text";
                _textMoveActive = true;

                string phrase = "6 FT MINIMUM SLIDE ZONE";
                // Metric with ASTM gives 1.83M, metric without ASTM gives 1.8M, imperial with ASTM
                // gives 6 FT, and imperial without ASTM gives 5 FT - 11 IN.
                if(_MainWindow.MetricUnits)
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        phrase = "1.83M MINIMUM SLIDE ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        phrase = "1.8M MINIMUM SLIDE ZONE";
                }
                else
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        phrase = "6 FT MINIMUM SLIDE ZONE";
                    else if (!ProjectProperties.Instance.ASTMUseZone)
                        phrase = "5 FT - 11 IN MINIMUM SLIDE ZONE";
                }

                //Get string height and width
                FontFamily usedFont = new FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                (double width, double height) = Utilities.Utilities.CalculateTextBoxSize(phrase, usedFont.ToString(), fontSize, 0, 0, ActiveDisp.DPI);

                //We need to reach a safe textbox size to make sure no text was lost
                if (phrase.Length <= 4)
                {
                    height = height - fontSize / 1.6;
                }

                double incH = height;
                double incW = width;

                var tb = new TextBox
                {
                    Text = phrase,
                    FontSize = fontSize,
                    Height = fontSize == 12 ? 70 : incH,
                    Width = fontSize == 12 ? 70 : incW,
                    BorderThickness = new Thickness(0.5),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    TextWrapping = TextWrapping.Wrap,
                    Background = Brushes.Transparent,
                    TextAlignment = TextAlignment.Center,
                    FontFamily = new FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                };

                tb.SetValue(Panel.ZIndexProperty, 9999);

                tb.LostFocus += tb_LostFocus;
                if (tb.ContextMenu == null)
                    tb.ContextMenu = new System.Windows.Controls.ContextMenu();
                CreateTextBoxContextMenu(tb);

                SitePlan2D.Children.Add(tb);

                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;

                _tbMove = tb;
                // The border ends up transparent, as with the use-zone label.
                tb.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            catch { }
        }
        #endregion

        #region 2D Tools

        /// <summary>
        /// Draws a green crosshair at the "x,y" typed in XY_2D and rewrites that text in normalized
        /// form. Unlike the text handlers, it does not disable the drawing tools.
        /// </summary>
        private void Create2DCrosshairBtn_Click(object sender, RoutedEventArgs e)
        {
            if (XY_2D.Text.Trim() != string.Empty)
            {
                // The text must contain a comma and be at least three characters long. Anything
                // after a second comma is ignored.
                if (XY_2D.Text.Trim().Contains(",") && XY_2D.Text.Trim().Length >= 3)
                {
                    List<string> result = XY_2D.Text.Trim().Split(',').ToList<string>();
                    double x;
                    // A part that fails to parse becomes 0. For example, "abc,40" draws at 0,40
                    // and the text is rewritten as "0,40".
                    double.TryParse(result[0], out x);
                    double y;
                    double.TryParse(result[1], out y);
                    // The normalized text also serves as both lines' tooltip. For example, "12.5,
                    // 40" becomes "12.5,40".
                    XY_2D.Text = string.Format("{0},{1}", x, y);

                    Brush myBrush = Brushes.Green;
                    // The horizontal arm spans x - 6 to x + 6. At x = 12.5 it runs from 6.5 to
                    // 18.5 along y = 40.
                    Line aLine = new Line
                    {
                        X1 = x - 6,
                        Y1 = y,
                        X2 = x + 6,
                        Y2 = y,
                        Stroke = myBrush,
                        StrokeThickness = 1,
                        StrokeStartLineCap = PenLineCap.Round,
                        StrokeEndLineCap = PenLineCap.Round,
                        ToolTip = XY_2D.Text,
                        Tag = "CROSSHAIR2D"
                    };

                    // The vertical arm spans y - 6 to y + 6 at the same x. Both arms carry the
                    // CROSSHAIR2D tag, which the delete button looks for.
                    Line aLine2 = new Line
                    {
                        X1 = x,
                        Y1 = y - 6,
                        X2 = x,
                        Y2 = y + 6,
                        Stroke = myBrush,
                        StrokeThickness = 1,
                        StrokeStartLineCap = PenLineCap.Round,
                        StrokeEndLineCap = PenLineCap.Round,
                        ToolTip = XY_2D.Text,
                        Tag = "CROSSHAIR2D"
                    };
                    
                    SitePlan2D.Children.Add(aLine);
                    SitePlan2D.Children.Add(aLine2);
                }
            }
            
        }

        /// <summary>
        /// Removes every Line on SitePlan2D whose Tag reads "CROSSHAIR2D", leaving all other
        /// children in place.
        /// </summary>
        private void Delete2DCrosshairsBtn_Click(object sender, RoutedEventArgs e)
        {
            List<Line> CrosshairContainer = new List<Line>();

            // Matches are gathered first and removed afterwards, because removing items from
            // Children while enumerating it makes the enumerator throw.
            foreach (var child in SitePlan2D.Children)
            {
                if (child is Line && (child as Line).Tag.ToString() == "CROSSHAIR2D")
                    CrosshairContainer.Add(child as Line);
            }

            foreach (Line l in CrosshairContainer)
            {
                SitePlan2D.Children.Remove(l);
            }
        }
        #endregion

        #region Site Plan 2D STAMP
        #endregion
        #endregion
    }
}
