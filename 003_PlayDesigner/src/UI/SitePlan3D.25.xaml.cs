using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Utilities;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using PlayDesigner.Controls;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using System.IO.Packaging;
using PlayDesigner.Views;
using PlayDesigner.Data_Structures;
using GraphicsHelpers.UI_Controls;
using System.Windows.Interop;
using PlayDesignerData;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using PlayDesigner.ViewModels;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    // Interaction logic for SitePlan3D.xaml
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region show/hide components

        /// <summary>
        /// Dims or hides the paths inside each nested Component2D. Before changing a path, it saves
        /// the original brushes in the path's Tag as "stroke|fill" so that ShowGeometry can restore
        /// them. Any earlier Tag value on the path is overwritten.
        /// </summary>
        public void HideGeometry(bool HideCompletely)
        {
            List<Component2D> listOfComponent2D = new List<Component2D>();
            List<object> listWithoutComponent = new List<object>();
            // Only direct children of SitePlan2D are sorted here. Component2D children are
            // searched two levels deep, and all other children are only hidden.
            foreach (var child in SitePlan2D.Children)
            {
                if (child is Component2D)
                {
                    Component2D yo = child as Component2D;
                    listOfComponent2D.Add(yo);
                }
                else
                {
                    listWithoutComponent.Add(child);
                }
            }

            foreach (var item in listOfComponent2D)
            {
                if (item.Content is Canvas)
                {
                    Canvas c = item.Content as Canvas;
                    foreach (var item2 in c.Children)
                    {
                        if (item2 is Component2D)
                        {
                            Component2D c2d = item2 as Component2D;

                            Canvas c2dCanvas = c2d.Content is Canvas ? c2d.Content as Canvas : null;
                            if (c2dCanvas != null)
                            {
                                IEnumerable<Path> paths = from p in c2dCanvas.Children.Cast<UIElement>()
                                                          where p is Path
                                                          select p as Path;

                                // In the non-complete mode, paths stay visible at 20% opacity
                                // instead of becoming transparent.
                                double latentOpacity = .2;

                                foreach (var item3 in paths)
                                {
                                    if (item3 is Path)
                                    {
                                        Path p = item3 as Path;
                                        // A path with neither a stroke nor a fill matches no
                                        // branch, so it keeps its Tag and its look.
                                        if (p.Stroke != null && p.Fill == null)
                                        {
                                            //handle path object
                                            p.Tag = $"{p.Stroke.ToString()}|{"null"}";
                                            // For a stroke-only path, complete hiding clears only
                                            // the stroke. The fill branches below clear only the
                                            // fill, so a stroked-and-filled path keeps its stroke
                                            // visible.
                                            if (HideCompletely)
                                                p.Stroke = Brushes.Transparent;
                                            else
                                                p.Opacity = latentOpacity;
                                        }
                                        else if (p.Stroke != null && p.Fill != null)
                                        {
                                            //handle path object
                                            p.Tag = $"{p.Stroke.ToString()}|{p.Fill.ToString()}";
                                            if (HideCompletely)
                                                p.Fill = Brushes.Transparent;
                                            else
                                                p.Opacity = latentOpacity;
                                        }
                                        else if (p.Stroke == null && p.Fill != null)
                                        {
                                            //handle path object
                                            p.Tag = $"{"null"}|{p.Fill.ToString()}";
                                            if (HideCompletely)
                                                p.Fill = Brushes.Transparent;
                                            else
                                                p.Opacity = latentOpacity;
                                        }
                                    }

                                }
                            }
                        }

                    }


                }
            }

            foreach (var item in listWithoutComponent)
            {
                if (item is UIElement)
                {
                    UIElement ui = item as UIElement;
                    // Only Visible elements are switched to Hidden. Collapsed elements stay
                    // collapsed, and ShowGeometry turns back only the Hidden ones.
                    if (ui.Visibility == Visibility.Visible)
                        ui.Visibility = Visibility.Hidden;

                }
            }
        }

        /// <summary>
        /// Reverses HideGeometry by reading the "stroke|fill" Tag saved there and resetting opacity
        /// to 1.
        /// </summary>
        public void ShowGeometry()
        {
            List<Component2D> listOfComponent2D = new List<Component2D>();
            List<object> listWithoutComponent = new List<object>();
            foreach (var child in SitePlan2D.Children)
            {
                if (child is Component2D)
                {
                    Component2D yo = child as Component2D;
                    listOfComponent2D.Add(yo);
                }
                else
                {
                    listWithoutComponent.Add(child);
                }
            }

            foreach (var item in listOfComponent2D)
            {
                if (item.Content is Canvas)
                {
                    Canvas c = item.Content as Canvas;
                    foreach (var item2 in c.Children)
                    {
                        if (item2 is Component2D)
                        {
                            Component2D c2d = item2 as Component2D;

                            Canvas c2dCanvas = c2d.Content is Canvas ? c2d.Content as Canvas : null;
                            if (c2dCanvas != null)
                            {
                                IEnumerable<Path> paths = from p in c2dCanvas.Children.Cast<UIElement>()
                                                          where p is Path
                                                          select p as Path;

                                foreach (var item3 in paths)
                                {
                                    if (item3 is Path)
                                    {
                                        Path p = item3 as Path;
                                        Brush toStroke = null;
                                        Brush toFill = null;


                                        // Use-zone, outline and guide paths carry a name Tag
                                        // instead of saved brushes. They are skipped so that their
                                        // Tag is never split as "stroke|fill".
                                        if (p == null || p.Tag == null || p.Tag.ToString() == "UseZone" || p.Tag.ToString() == "UZ_CSA" || p.Tag.ToString() == "UZ_ASTM" || p.Tag.ToString() == "OUTLINE" || p.Tag.ToString() == "GUIDE" || p.Tag.ToString() == "SLZ_CSA" || p.Tag.ToString() == "SLZ_ASTM" || p.Tag.ToString() == "CZ_CSA" || p.Tag.ToString() == "CZ_ASTM" || p.Tag.ToString() == "SWZ_CSA" || p.Tag.ToString() == "SWZ_ASTM") { continue; }

                                        if (p.Tag != null)
                                        {
                                            // The Tag must contain a '|'. A Tag without one leaves
                                            // tagitems with a single entry, and reading
                                            // tagitems[1] would throw.
                                            string[] tagitems = p.Tag.ToString().Split('|');
                                            // The literal "null" marks a brush that was absent
                                            // when hidden. That side is restored as null.
                                            if (tagitems[0] != "null")
                                                toStroke = ColorHelper.GetBrushFromHexString(tagitems[0]);
                                            if (tagitems[1] != "null")
                                                toFill = ColorHelper.GetBrushFromHexString(tagitems[1]);
                                        }


                                        // The branch is picked from the current brushes, which
                                        // HideGeometry set to Transparent rather than null. So the
                                        // same branch is taken as when the path was hidden.
                                        if (p.Stroke != null && p.Fill == null)
                                        {
                                            //handle path object
                                            p.Stroke = toStroke;
                                            p.Opacity = 1;
                                        }
                                        else if (p.Stroke != null && p.Fill != null)
                                        {
                                            //handle path object
                                            p.Stroke = toStroke;
                                            p.Fill = toFill;
                                            p.Opacity = 1;
                                        }
                                        else if (p.Stroke == null && p.Fill != null)
                                        {
                                            //handle path object
                                            p.Fill = toFill;
                                            p.Opacity = 1;
                                        }
                                    }

                                }
                            }
                        }

                    }


                }
            }

            foreach (var item in listWithoutComponent)
            {
                if (item is UIElement)
                {
                    UIElement ui = item as UIElement;
                    if (ui.Visibility == Visibility.Hidden)
                        ui.Visibility = Visibility.Visible;
                }

            }
        }



        public void SetUnits()
        {
        }

        #endregion


        #region Events

        /// <summary>
        /// Toggles footing mode. The button text is the state flag, so the two captions must match
        /// the Content strings set below exactly. Any other caption does nothing except
        /// UpdateLayout.
        /// </summary>
        public void ShowFootingsAndFootingTables(bool promptForFootingSave)
        {
            

            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                ShowFootingsBtn.Content = "Hide Footings";
                _ShowDims = false;



                // Underlay images are hidden while footings are shown, and their buttons are
                // disabled. The else branch undoes this.
                foreach (var child in UnderlayCanvas.Children)
                {
                    Image img = child as Image;
                    if (img != null)
                    {
                        img.Visibility = Visibility.Hidden;
                    }
                }

                btnAddUnderlay2.Opacity = .4;
                btnAddUnderlay2.IsHitTestVisible = false;
                btnAddUnderlay2.IsEnabled = false;
                UnderlayButtonStack.Visibility = Visibility.Collapsed;

                ActiveUnderlayControlsStack.Opacity = .4;
                ActiveUnderlayControlsStack.IsHitTestVisible = false;
                ActiveUnderlayControlsStack.IsEnabled = false;


                DimensionExp.Visibility = Visibility.Visible;
                DrawingCanvasExp.Visibility = Visibility.Visible;
                InstructionsExp.Visibility = Visibility.Collapsed;

                ToggleGuidesBtn.Visibility = Visibility.Collapsed;

                _FootingsMode = true;
                // Labels are generated on entry, and autolabeled records that this has happened.
                AutoLabelFootings();
                autolabeled = true;
                ToggleMarkingsGeoBtn.IsEnabled = false;

                FootingSnapSwitch.IsChecked = false;
                FootingSnapStack.Visibility = Visibility.Visible;

                // Only one print area is active per mode. The site print area is turned off here,
                // and the MOT print area is turned off on exit.
                TogglePrintArea(SetPrintArea, SelectionBorder, false);

                PrintAreaSep.Visibility = Visibility.Collapsed;

                btnTogglePrintArea.Visibility = Visibility.Collapsed;
                btnToggleMOTPrintArea.Visibility = Visibility.Visible;

                ShowPostHeightBtn.Visibility = Visibility.Collapsed;

                // The flag makes sure the SelectionChanged handler is attached only once across
                // repeated toggles. Without it, the handler would run once per entry into footing
                // mode.
                if (!MOTPaperSize2DCbSCAssigned)
                {
                    MOTPaperSize2DCb.SelectionChanged += MOTPaperSizeCb_SelectionChanged;
                    MOTPaperSize2DCbSCAssigned = true;
                }

                // A zero-by-zero border means no MOT print area has been set yet, so a default
                // size is computed.
                if (MOTSelectionBorder.Width == 0 && MOTSelectionBorder.Height == 0)
                {
                    AutoResizePrintArea("MOT");
                }

            }
            else if (ShowFootingsBtn.Content.ToString() == "Hide Footings")
            {
                _ShowDims = true;

                // The prompt comes before any footing state is cleared, so a save at this point
                // still sees the footing data.
                if (promptForFootingSave)
                {
                    MessageBoxResult msbR = MessageBox.Show("Save changes before hiding footings?", "Save Changes", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (msbR == MessageBoxResult.Yes)
                    {
                        SaveSitePlan2D3D(false);
                    }
                }

                DimensionExp.Visibility = Visibility.Visible;
                DrawingCanvasExp.Visibility = Visibility.Visible;
                InstructionsExp.Visibility = Visibility.Visible;

                UnderlayButtonStack.Visibility = Visibility.Visible;
                ToggleGuidesBtn.Visibility = Visibility.Visible;
                ShowPostHeightBtn.Visibility = Visibility.Visible;


                foreach (var child in UnderlayCanvas.Children)
                {
                    Image img = child as Image;
                    if (img != null)
                    {
                        img.Visibility = Visibility.Visible;
                    }
                }

                // This assumes SelectedUnderlayImage returns an image. A null result would throw
                // on the next line.
                Image underlayimg = SelectedUnderlayImage(false);
                underlayimg.Visibility = Visibility.Visible;

                // The add-underlay button is always re-enabled. The active-underlay controls are
                // enabled only when an image source is loaded.
                if (underlayimg.Source != null)
                {
                    btnAddUnderlay2.Opacity = 1;
                    btnAddUnderlay2.IsHitTestVisible = true;
                    btnAddUnderlay2.IsEnabled = true;

                    ActiveUnderlayControlsStack.Opacity = 1;
                    ActiveUnderlayControlsStack.IsHitTestVisible = true;
                    ActiveUnderlayControlsStack.IsEnabled = true;
                }
                else
                {
                    btnAddUnderlay2.Opacity = 1;
                    btnAddUnderlay2.IsHitTestVisible = true;
                    btnAddUnderlay2.IsEnabled = true;

                    ActiveUnderlayControlsStack.Opacity = .4;
                    ActiveUnderlayControlsStack.IsHitTestVisible = false;
                    ActiveUnderlayControlsStack.IsEnabled = false;
                }

                _FootingsMode = false;
                ShowFootingsBtn.Content = "Show Footings";


                autolabeled = false;
                ToggleMarkingsGeoBtn.IsChecked = false;
                RowFootings.Height = new GridLength(0);
                Row2DSiteControls.Height = new GridLength(40);

                FootingSnapStack.Visibility = Visibility.Collapsed;
                FootingSnapSwitch.IsChecked = false;

                // Brushes are restored before the markings and tables are removed and the footing
                // collections are cleared.
                ShowGeometry();
                RemoveAllMarkings();

                RemoveMOT_Table(SitePlan2D);
                RemoveMountsTable(SitePlan2D);

                _MarkingsShown = false;

                _FootingPoints.Clear();
                _FootingPointsDictionary.Clear();
                _FootingHoleDictionary.Clear();
                uniqueFootingTypes.Clear();

                ToggleMarkingsGeoBtn.IsEnabled = true;

                TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, false);

                btnToggleMOTPrintArea.Visibility = Visibility.Collapsed;
                PrintAreaSep.Visibility = Visibility.Visible;

                btnTogglePrintArea.Visibility = Visibility.Visible;

                // If no site print area has been set, a default size is computed, the same as for
                // MOT on entry.
                if (SelectionBorder.Width == 0 && SelectionBorder.Height == 0)
                {
                    AutoResizePrintArea("SB");
                }
            }

            this.UpdateLayout();
        }

        /// <summary>
        /// Drawing-canvas tools are turned off before the mode switch. A button click always
        /// prompts to save when leaving footing mode.
        /// </summary>
        private void ShowFootingsBtn_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            if (sender is Button)
            {
                Button b = sender as Button;
                ShowFootingsAndFootingTables(true);
            }

        }




        #region Mounting and Ortho Measurment

        private void FOT_RowsDown_Click(object sender, RoutedEventArgs e)
        {
            double currentRows = Convert.ToDouble(MOT_RowsTb.Text);
            if ((currentRows - 1) >= 1)
                currentRows -= 1;

            MOT_RowsTb.Text = currentRows.ToString();
        }

        /// <summary>
        /// The upper limit is the total number of footing points across all dictionary entries. For
        /// example, lists of 3 and 2 points allow up to 5 rows. With no points, the count never
        /// increases.
        /// </summary>
        private void FOT_RowsUp_Click(object sender, RoutedEventArgs e)
        {
            double currentRows = Convert.ToDouble(MOT_RowsTb.Text);
            int maxRow = 0;

            foreach (var kvp in _FootingPointsDictionary)
            {
                foreach (var item in kvp.Value)
                {
                    maxRow += 1;
                }
            }

            if ((currentRows + 1) <= maxRow)
                currentRows += 1;

            MOT_RowsTb.Text = currentRows.ToString();
        }





        #endregion

        #region 3D Testing

        /// <summary>
        /// Draws a test crosshair. The input is "x,y" or "x,y,z", for example "1,2". Z defaults to
        /// 0, and any part that fails to parse becomes 0.
        /// </summary>
        private void CreateCrosshairBtn_Click(object sender, RoutedEventArgs e)
        {
            string xyz = X1Y1Z1TB.Text.Trim();
            if (xyz.Contains(",") && xyz.Length >= 3)
            {
                List<string> coords = xyz.Split(',').ToList();

                double x;
                double.TryParse(coords[0], out x);
                double y;
                double.TryParse(coords[1], out y);
                double z = 0;
                if (coords.Count > 2)
                    double.TryParse(coords[2], out z);

                SitePlanViewport3D.DrawTargetCrosshairs(new Point3D() { X = x, Y = y, Z = z }, Colors.Red);
            }
        }

        private void CreateLineBtn_Click(object sender, RoutedEventArgs e)
        {
            string xyz1 = X1Y1Z1TB.Text.Trim();
            string xyz2 = X2Y2Z2TB.Text.Trim();
            // Both points need at least "x,y". A missing or unparsable part becomes 0.
            if (xyz1.Contains(",") && xyz1.Length >= 3 && xyz2.Contains(",") && xyz2.Length >= 3)
            {
                List<string> coords1 = xyz1.Split(',').ToList();
                List<string> coords2 = xyz2.Split(',').ToList();

                double x1;
                double.TryParse(coords1[0], out x1);
                double y1;
                double.TryParse(coords1[1], out y1);
                double z1 = 0;
                if (coords1.Count > 2)
                    double.TryParse(coords1[2], out z1);

                double x2;
                double.TryParse(coords2[0], out x2);
                double y2;
                double.TryParse(coords2[1], out y2);
                double z2 = 0;
                if (coords2.Count > 2)
                    double.TryParse(coords2[2], out z2);

                // Identical endpoints would produce a zero-length line, so nothing is drawn for
                // them.
                bool samePoint = x1 == x2 && y1 == y2 && z1 == z2;
                if (!samePoint)
                {
                    Point3D p1 = new Point3D() { X = x1, Y = y1, Z = z1 };
                    Point3D p2 = new Point3D() { X = x2, Y = y2, Z = z2 };

                    SitePlanViewport3D.CreateWireline(p1, p2, Colors.Black, 1.5, "LINE");
                }
            }
        }

        #endregion

        private void btnToggleInches_Click(object sender, RoutedEventArgs e)
        {
        }



        private void Lock_MOT_MLT_Click(object sender, RoutedEventArgs e)
        {
            if (Lock_MOT_MLT.IsChecked == true)
            {
                FT_Stack.Opacity = .30;
                FT_Stack.IsHitTestVisible = false;
            }
            else if (Lock_MOT_MLT.IsChecked == false)
            {


                FT_Stack.Opacity = 1;
                FT_Stack.IsHitTestVisible = true;
            }
        }

        private void HOLE_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;

                LastButtonPressed = b;

                // A button whose caption is "1" clears the selection, and the table is then built
                // without a selected button.
                if (b.Content.ToString() == "1")
                    SelectedButton = null;
                else
                    SelectedButton = b;

                XYD xyd = new XYD();
                if (b.Tag != null && b.Tag is XYD)
                    xyd = b.Tag as XYD;

                if (xyd != new XYD())
                {
                    // Existing tables, footing types and labels are removed before rebuilding, so
                    // the tables are not drawn twice.
                    RemoveMOT_Table(SitePlan2D);
                    RemoveMountsTable(SitePlan2D);
                    uniqueFootingTypes.Clear();

                    RemoveFootingLabelsCanvas();

                    int rows;
                    int columns;

                    GetTableRowsAndColumns(out rows, out columns);
                    MOT_Columns = rows;
                    MOT_Rows = columns;

                    bool createMOTTable = true;

                    if (createMOTTable)
                    {
                        if (SelectedButton == null)
                            CreateMOT_Table(SitePlan2D, MOT_FontSize, rows, columns, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
                        else
                            CreateMOT_Table(SelectedButton, SitePlan2D, MOT_FontSize, rows, columns, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
                    }

                }
            }


        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveSitePlan2D3D(true);
        }
        #endregion

        #region DRAWING METHODS

        /// <summary>
        /// Draw the extents of the 3D models as wirelines
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowExtents3DBtn_Click(object sender, RoutedEventArgs e)
        {
            // Outlines from an earlier click are removed first, so repeated clicks do not stack
            // outlines.
            SitePlanViewport3D.ClearSpecialMarkings("EXTENTS");
            Color c = GraphicsHelper.Converter.GetColorFromHexString("#FF26D1F9");
            Rect3D r = SitePlanViewport3D.ExtentsModels;
            // Choosing Yes swaps in the offset extents rectangle. Otherwise the plain model
            // extents are used.
            var msbr = MessageBox.Show("Use Extents with 72in Offset?", "Extents with Offset", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (msbr == MessageBoxResult.Yes)
            {
                r = SitePlanViewport3D.ExtentsWithOffset;
            }

            // Only the X and Z ranges of the extents are used. All four edges lie on Y = 0, the
            // ground plane of the 3D view, and this first edge runs along the lower Z bound.
            double x1 = r.X;
            double y1 = 0;
            double z1 = r.Z;
            double x2 = r.X + r.SizeX;
            double y2 = 0;
            double z2 = r.Z;



            Point3D p1 = new Point3D() { X = x1, Y = y1, Z = z1 };
            Point3D p2 = new Point3D() { X = x2, Y = y2, Z = z2 };

            SitePlanViewport3D.CreateWireline(p1, p2, c, 1.5, "EXTENTS");

            //BOT LEFT TO BOT RIGHT

            x1 = r.X;
            y1 = 0;
            z1 = r.Z + r.SizeZ;
            x2 = r.X + r.SizeX;
            y2 = 0;
            z2 = r.Z + r.SizeZ;

            p1 = new Point3D() { X = x1, Y = y1, Z = z1 };
            p2 = new Point3D() { X = x2, Y = y2, Z = z2 };

            SitePlanViewport3D.CreateWireline(p1, p2, c, 1.5, "EXTENTS");

            //TOP LEFT TO BOT LEFT

            x1 = r.X;
            y1 = 0;
            z1 = r.Z;
            x2 = r.X;
            y2 = 0;
            z2 = r.Z + r.SizeZ;

            p1 = new Point3D() { X = x1, Y = y1, Z = z1 };
            p2 = new Point3D() { X = x2, Y = y2, Z = z2 };

            SitePlanViewport3D.CreateWireline(p1, p2, c, 1.5, "EXTENTS");

            //TOP RIGHT TO BOT RIGHT

            x1 = r.X + r.SizeX;
            y1 = 0;
            z1 = r.Z;
            x2 = r.X + r.SizeX;
            y2 = 0;
            z2 = r.Z + r.SizeZ;

            p1 = new Point3D() { X = x1, Y = y1, Z = z1 };
            p2 = new Point3D() { X = x2, Y = y2, Z = z2 };

            SitePlanViewport3D.CreateWireline(p1, p2, c, 1.5, "EXTENTS");
        }

        private void ShowDrawingCanvas3DBtn_Click(object sender, RoutedEventArgs e)
        {
            // Either branch clears existing drawing-canvas lines first, so a redraw never
            // duplicates them.
            if (!_ShowingDC3D)
            {
                SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                _ShowingDC3D = false;
                ShowDrawingCanvasin3D();
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                _ShowingDC3D = false;
            }

            // The underlay polygon is redrawn when it is showing, then the view is zoomed to fit.
            if (ShowingUnderlay3D)
                ShowUnderlay3DPoly();

            ZoomExtents3DWithLights();
        }

        /// <summary>
        /// Clear the textboxes (length and width textboxes)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnResetRect_Click(object sender, RoutedEventArgs e)
        {
            RectWidthTb.Text = string.Empty;
            RectLengthTb.Text = string.Empty;
        }

        private void ShowUZ3DBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_ShowingUseZone)
            {
                // The use zone is drawn only for the first selected Component3D, because of the
                // break after it. Its parent Component2D is found through the sub-component's
                // Canvas.
                if (SitePlanViewport3D.SelectedComponents.Count() > 0)
                {
                    SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                    _ShowingUseZone = false;

                    List<Component2D> comps = new List<Component2D>();

                    foreach (var comp3d in SitePlanViewport3D.SelectedComponents)
                    {
                        if (comp3d is Component3D)
                        {
                            Component3D oComp3d = comp3d as Component3D;
                            if (oComp3d != null)
                            {
                                //return the 2D component associated with this 3D component
                                Component2D oComp2d = GetSubComponent2DFromID(oComp3d.ID);
                                if (oComp2d != null)
                                {
                                    if (oComp2d.Parent is Canvas && (oComp2d.Parent as Canvas).Parent is Component2D)
                                    {
                                        Canvas c = oComp2d.Parent as Canvas;
                                        Component2D comp2d = c.Parent as Component2D;
                                        // Tracking the parents in comps stops a parent from being
                                        // drawn twice.
                                        if (!comps.Contains(comp2d))
                                        {
                                            comps.Add(comp2d);

                                            foreach (var item in c.Children)
                                            {
                                                if (item is Path)
                                                {
                                                    Path p = item as Path;
                                                    var lines = SitePlanViewport3D.CreateLinesFromPath(comp2d, p, Colors.Gray, 1);
                                                    SitePlanViewport3D.CreateWirelines(lines, "USEZONE");
                                                    // Only the first Path on the parent canvas is turned
                                                    // into wirelines.
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                _ShowingUseZone = false;
            }

        }

        private void ShowAllUZ3DBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_ShowingUseZone)
            {
                ShowAllUZ3D();
                _ShowingUseZone = true;
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                _ShowingUseZone = false;
            }

            if (ShowingUnderlay3D)
                ShowUnderlay3DPoly();

            ZoomExtents3DWithLights();

        }

        private void ShowAllMarkings_Click(object sender, RoutedEventArgs e)
        {
            if (!_ShowingAllMarkings)
            {
                _ShowingAllMarkings = true;

                // Each kind of marking is cleared before it is redrawn, so turning everything on
                // does not leave duplicates.
                SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                _ShowingUseZone = true;

                SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                _ShowingDC3D = true;

                SitePlanViewport3D.ClearSpecialMarkings("UNDERLAY3D");
                _ShowUnderlay3D = true;

                ShowAllUZ3D();

                ShowDrawingCanvasin3D();

                ShowUnderlay3DPoly();
            }
            else
            {
                _ShowingAllMarkings = false;

                _ShowingUseZone = false;

                _ShowingDC3D = false;

                _ShowUnderlay3D = false;

                // "ALL" clears every kind of marking at once, matching the four flags reset above.
                SitePlanViewport3D.ClearSpecialMarkings("ALL");
            }

            ZoomExtents3DWithLights();
        }

        /// <summary>
        /// Builds one 3D polygon for each loaded underlay image. Each new polygon replaces the one
        /// held in _Underlay3D.
        /// </summary>
        private void ShowUnderlay3DPoly()
        {
            foreach (var child in UnderlayCanvas.Children)
            {
                Image img = child as Image;
                if (img != null)
                {
                    if (img != null && img.Source != null)
                    {
                        UnderlayData ud = new UnderlayData();
                        if (img.Tag is UnderlayData)
                        {
                            ud = img.Tag as UnderlayData;
                        }

                        // The image position comes from the offset of its RenderTransform, which
                        // must be a MatrixTransform or the cast throws. The size is the rendered
                        // size multiplied by the underlay scale factor. For example, 400x300 at a
                        // factor of 2 gives 800x600.
                        Matrix ltm = ((MatrixTransform)img.RenderTransform).Matrix;

                        BitmapImage ms = img.Source as BitmapImage;
                        double width = img.ActualWidth * ud.UnderlayScaleFactor;
                        double height = img.ActualHeight * ud.UnderlayScaleFactor;

                        System.Windows.Point p1 = new System.Windows.Point(ltm.OffsetX, ltm.OffsetY);
                        System.Windows.Point p2 = new System.Windows.Point(p1.X + width, p1.Y + height);

                        Polygon poly = CreateRectangle(p1, p2, 1, 1, "UNDERLAY3D", Brushes.Transparent, true);

                        // The origin marks that no previous point exists yet. A corner that sits
                        // exactly at (0,0) is therefore also treated as a first point.
                        Point3D pt = new Point3D(0, 0, 0);
                        foreach (var item in poly.Points)
                        {
                            if (pt == new Point3D(0, 0, 0))
                            {
                                // A 2D point (x, y) maps to the 3D point (x, 0, y), so the
                                // underlay lies flat on the ground plane.
                                pt = new Point3D(item.X, 0, item.Y);
                            }
                            else
                            {
                                double tempX = pt.X;
                                double tempY = pt.Y;
                                double tempZ = pt.Z;

                                double itemX = item.X;
                                double itemY = 0;
                                double itemZ = item.Y;

                                pt = new Point3D(itemX, itemY, itemZ);

                                // An edge is added only between consecutive points that differ, so
                                // zero-length segments are never drawn.
                                if (tempX != itemX || tempY != itemY || tempZ != itemZ)
                                {
                                    Point3D p1_U3D = new Point3D() { X = tempX, Y = tempY, Z = tempZ };
                                    Point3D p2_U3D = new Point3D() { X = itemX, Y = itemY, Z = itemZ };

                                    SitePlanViewport3D.CreateWireline(p1_U3D, p2_U3D, Colors.Transparent, 0, "UNDERLAY3D");
                                }

                            }
                        }

                        ModelVisual3D uzc = Create3DUZPoly(poly, ms);

                        _Underlay3D = uzc;

                        SitePlanViewport3D.CreateModelVisual3D(uzc);
                    }
                }
            }

        }

        /// <summary>
        /// The angle goes to Math.Cos and Math.Sin, so it is in radians. The product applies
        /// toOrigin first, then the rotation, then fromOrigin.
        /// </summary>
        public Matrix3D RotateAroundPoint(Point3D pointOfRotation, double angle)
        {
            var toOrigin = new Matrix3D(1, 0, 0, -pointOfRotation.X, 0, 1, 0, -pointOfRotation.Z, 0, 0, 1, -pointOfRotation.Y, 0, 0, 0, 1);

            var rotation = new Matrix3D(Math.Cos(angle), -Math.Sin(angle), 0, 0, Math.Sin(angle), Math.Cos(angle), 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

            var fromOrigin = new Matrix3D(1, 0, 0, pointOfRotation.X, 0, 1, 0, pointOfRotation.Y, 0, 0, 1, pointOfRotation.Z, 0, 0, 0, 1);

            return fromOrigin * rotation * toOrigin;
        }

        #endregion
    }
}
