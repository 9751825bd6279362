/*
 * Tracks the mouse over the 2D site plan, pans the 2D scroller with the middle button, measures
 * the site's extent, and shows, hides or toggles use zones, guides and developer markings. Panning
 * keeps state between MouseMove calls in the _panDC flag and the temp anchor point: a press sets
 * the anchor, each later move scrolls by the change times CurrentZoomFactor, and a move after
 * release clears the flag. Site size comes from the bounds of tagged paths in each Component2D,
 * mapped into SitePlan2D space, and is stored in feet on TopViewSiteInformation. Area estimation
 * flattens each use-zone geometry, samples points along its outline and passes them to GetArea,
 * turning square inches into square feet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;


using HelixToolkit.Wpf;
using Model_3DS;
using _3DToolsVertex2 = _3D_Tools.Vertex2;
using _3DToolsVertex2F = _3D_Tools.Vertex2F;
using _3DToolsVertex3 = _3D_Tools.Vertex3;

using PlayDesigner.Data_Structures;



namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window
    {
        #region 3d VIEWPORT Navigation Actions
        #region Grid
        /// <summary>
        /// Telemetry is updated only while the 2D row has height. When that row is collapsed,
        /// nothing reads the pointer position against SitePlan2D.
        /// </summary>
        void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            //Keep Mouse Coordinates up to date.
            if (this.Row2D.ActualHeight > 0)
            {
                Point pos = e.GetPosition(this.SitePlan2D);
                // Math.Round with no mode rounds halves to even, so a pointer at (12.5, 7.6)
                // reports (12, 8).
                double mouseX = Math.Round(pos.X, 0);
                double mouseY = Math.Round(pos.Y, 0);

                this.Update2DTelemetry(mouseX, mouseY);

            }

            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                if (this.SitePlan2DScroller != null)
                {
                    // The anchor is taken only on the first move with the middle button down. The
                    // 2D pan keeps it until release, so later moves measure from that first point;
                    // the 3D pan moves it to each end point. On that first move the pan block
                    // below sees zero change.
                    if (_panDC == false)
                    {
                        _panDC = true;
                        // The anchor must come from the same element the pan block below measures
                        // against. If it did not, the first difference would mix the 3D hosting
                        // grid's coordinates with the DrawingCanvas's coordinates.
                        if (this.Row3D.ActualHeight > 0)
                            temp = e.GetPosition(this.SitePlan3DHostingGrid);
                        else
                            temp = e.GetPosition(this.DrawingCanvas);
                    }
                }
            }

            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                if (this.SitePlan2DScroller != null)
                {
                    if (_panDC)
                    {
                        if (this.Row3D.ActualHeight > 0)
                        {
                            Point end = e.GetPosition(this.SitePlan3DHostingGrid);
                            // Both branches of the conditional equal temp - end. Dragging right by
                            // 10 gives xChange = -10, and at a zoom factor of 2 the horizontal
                            // offset drops by 20, so the content follows the cursor.
                            double xChange = end.X > temp.X ? -1 * (end.X - temp.X) : temp.X - end.X;
                            double yChange = end.Y > temp.Y ? -1 * (end.Y - temp.Y) : temp.Y - end.Y;
                            this.SitePlan2DScroller.ScrollToHorizontalOffset(this.SitePlan2DScroller.HorizontalOffset + xChange * this.CurrentZoomFactor);
                            this.SitePlan2DScroller.ScrollToVerticalOffset(this.SitePlan2DScroller.VerticalOffset + yChange * this.CurrentZoomFactor);
                            // Moving the anchor makes each move scroll only by its own step. If
                            // the anchor stayed at the first point, the full distance from that
                            // point would be added again on every event.
                            temp = end;
                        }
                        else
                        {
                            Point end = e.GetPosition(this.DrawingCanvas);
                            double xChange = end.X > temp.X ? -1 * (end.X - temp.X) : temp.X - end.X;
                            double yChange = end.Y > temp.Y ? -1 * (end.Y - temp.Y) : temp.Y - end.Y;
                            this.SitePlan2DScroller.ScrollToHorizontalOffset(this.SitePlan2DScroller.HorizontalOffset + xChange * this.CurrentZoomFactor);
                            this.SitePlan2DScroller.ScrollToVerticalOffset(this.SitePlan2DScroller.VerticalOffset + yChange * this.CurrentZoomFactor);
                        }
                    }
                }
            }

            // The flag clears only on a MouseMove that arrives with the middle button up. The next
            // press then takes a new anchor.
            if (e.MiddleButton == MouseButtonState.Released)
            {
                _panDC = false;
            }
        }

        /// <summary>
        /// The title shows the window's Width and Height, not the grid's size, rounded to whole
        /// units. It is refreshed each time the grid is resized.
        /// </summary>
        void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Title = string.Format("SitePlan 3D ({0} x {1})", Math.Round(Width, 0), Math.Round(Height, 0));
        }
        #endregion
        #endregion


        #region New UText
        /// <summary>
        /// Each text box must hold an "x,y" pair of at least three characters, such as "3,4". A
        /// part that fails to parse becomes 0, because TryParse sets its out value to 0. So "a,4"
        /// is read as (0, 4), and any text after a second comma is ignored.
        /// </summary>
        private void GetDistanceBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                string pt1 = this.X1Y1_2D.Text.Trim();
                string pt2 = this.X2Y2_2D.Text.Trim();
                if (pt1.Contains(",") && pt1.Length >= 3 && pt2.Contains(",") && pt2.Length >= 3)
                {
                    List<string> arrayPt1 = pt1.Split(',').ToList();
                    List<string> arrayPt2 = pt2.Split(',').ToList();

                    double X1;
                    double Y1;
                    double.TryParse(arrayPt1[0], out X1);
                    double.TryParse(arrayPt1[1], out Y1);
                    double X2;
                    double Y2;
                    double.TryParse(arrayPt2[0], out X2);
                    double.TryParse(arrayPt2[1], out Y2);

                    Point Pt1 = new Point(X1, Y1);
                    Point Pt2 = new Point(X2, Y2);
                    double distanceBetweenTheTwoPoints = GetDistance(Pt1, Pt2);
                    // The result of GetDistance is shown rounded to two decimal places.
                    this.DistanceTb.Text = Math.Round(distanceBetweenTheTwoPoints, 2).ToString();
                }
            }
        }

        /// <summary>
        /// Gets the x and y dimensions of the site plan regardless of pan/zoom state.
        /// </summary>
        /// <returns>Returns a width and height in inches</returns>
        private (double, double) GetSitePlanDimensions(bool showText)
        {
            // Holds one bounding rectangle per top-level Component2D, in that component's own
            // canvas coordinates, paired with the component so it can be mapped later.
            List<(Component2D, Rect)> allUZRects = new List<(Component2D, Rect)>();
            IEnumerable<Component2D> comps = this.SitePlan2D.Children.Cast<object>()
                .Where((object comp) => comp is Component2D)
                .Select((object comp) => comp as Component2D);
            foreach (Component2D comp in comps)
            {
                // The tag match ignores case through ToUpper, so "UseZone", "USEZONE" and
                // "Outline" all count toward a component's extent.
                IEnumerable<Path> allPathsInComp = (comp.Content as Canvas).Children.Cast<UIElement>()
                    .Where((UIElement temp) =>
                        temp is Path &&
                        temp is Path &&
                        (temp as Path).Tag != null &&
                        ((temp as Path).Tag.ToString().ToUpper() == "USEZONE" ||
                        (temp as Path).Tag.ToString().ToUpper() == "OUTLINE")
                    )
                    .Select((UIElement temp) => temp as Path);
                Rect allOfCompUZ = new Rect();
                // The first path's bounds seed the rectangle. A default Rect is a zero-size
                // rectangle at (0,0), and a union with it would drag the component's origin into
                // the extent.
                bool firstRectFromPath = true;
                foreach (Path singlePath in allPathsInComp)
                {
                    if (firstRectFromPath)
                    {
                        allOfCompUZ = singlePath.Data.Bounds;
                        firstRectFromPath = false;
                    }
                    else
                        allOfCompUZ.Union(singlePath.Data.Bounds);
                }
                // A component with no matching paths still adds its default zero rectangle. Its
                // local origin then takes part in the site extent.
                allUZRects.Add((comp, allOfCompUZ));
            }
            // With no Component2D children the site measures (0, 0), as in SitePlan, since these
            // seeds would never be replaced.
            if (allUZRects.Count == 0) return (0, 0);
            // The extreme seeds ensure the first component's corners replace them on the first
            // pass.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            foreach ((Component2D, Rect) uzTuple in allUZRects)
            {
                Point topLeft = new Point(uzTuple.Item2.X, uzTuple.Item2.Y);
                Point bottomRight = new Point(uzTuple.Item2.X + uzTuple.Item2.Width, uzTuple.Item2.Y + uzTuple.Item2.Height);
                // The top-left corner feeds the minimums and the bottom-right corner feeds the
                // maximums, after both are converted into SitePlan2D coordinates.
                Point point1InSitePlan = this.GetPointRelativeToSitePlan2D(topLeft, uzTuple.Item1);
                Point point2InSitePlan = this.GetPointRelativeToSitePlan2D(bottomRight, uzTuple.Item1);
                minX = Math.Min(minX, point1InSitePlan.X);
                maxX = Math.Max(maxX, point2InSitePlan.X);
                minY = Math.Min(minY, point1InSitePlan.Y);
                maxY = Math.Max(maxY, point2InSitePlan.Y);
            }

            // Width and length are the spans between the extremes. Components reaching from x =
            // 100 to x = 340 give ww = 240, in inches.
            double ww = maxX - minX;
            double ll = maxY - minY;
            if (showText)
            {
                // An exception while formatting leaves UtilityMsgTb unchanged. The measured
                // dimensions are still returned.
                try
                {
                    string completeWidthStr = StringHelper.Numbers.ConvertToArchitecturalText(ww, 1);
                    string completeHeightStr = StringHelper.Numbers.ConvertToArchitecturalText(ll, 1);
                    // Feet are rounded up and metres are rounded to three places. With ww = 240,
                    // convertedWidth = 20 and convertedWidthM = 6.096.
                    double convertedWidth = Math.Ceiling(ww / 12);
                    double convertedHeight = Math.Ceiling(ll / 12);
                    double convertedWidthM = Math.Round(ww * 0.0254, 3);
                    double convertedHeightM = Math.Round(ll * 0.0254, 3);
                    this.UtilityMsgTb.Text = $"{completeWidthStr} ({convertedWidth}' / {convertedWidthM}m) W x {completeHeightStr} ({convertedHeight}' / {convertedHeightM}m) L";
                }
                catch { }
            } 
            return (ww, ll);
        }

        /// <summary>
        /// Converts the measured inches to feet without rounding, so 246 inches is stored as 20.5.
        /// Passing showText also refreshes the message text as a side effect.
        /// </summary>
        private void UpdateSiteDimensions(bool showText)
        {
            (double, double) dims = this.GetSitePlanDimensions(showText);
            TopViewSiteInformation.Instance.Width = dims.Item1 / 12;
            TopViewSiteInformation.Instance.Length = dims.Item2 / 12;
        }

        /// <summary>
        /// The template currently applied serves as the state; the checked value itself is not
        /// read. With the X template applied, the zones are hidden and the button switches to the
        /// eye template. Any other template shows the zones and switches back to X.
        /// </summary>
        private void btnHideCompositeZone1_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnHideCompositeZone1 != null)
            {
                if (this.btnHideCompositeZone1.IsChecked.HasValue)
                {
                    ControlTemplate eyeTemplate = this.FindResource("CompositeZoneTemplate") as ControlTemplate;
                    ControlTemplate xTemplate = this.FindResource("CompositeZoneXTemplate") as ControlTemplate;
                    if (this.btnHideCompositeZone1.Template == xTemplate)
                    {
                        this.HideCompositeZone();
                        this.btnHideCompositeZone1.Template = eyeTemplate;
                    }
                    else
                    {
                        this.ShowCompositeZone(true);
                        this.btnHideCompositeZone1.Template = xTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the zones whether the button is checked or unchecked. Only the indeterminate
        /// state, where IsChecked is null, does nothing.
        /// </summary>
        private void btnHideCompositeZone_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnHideCompositeZone != null)
            {
                if (this.btnHideCompositeZone.IsChecked.HasValue)
                {
                    this.HideCompositeZone();
                }
            }
        }

        /// <summary>
        /// The checked state goes straight to ShowCompositeZone, true or false. An indeterminate
        /// check box does nothing.
        /// </summary>
        private void btnShowCompositeZone_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnShowCompositeZone.IsChecked != null)
            {
                if (this.btnShowCompositeZone.IsChecked == true)
                {
                    this.ShowCompositeZone(true);
                }
                else
                    this.ShowCompositeZone(false);
            }
        }

        /// <summary>
        /// Guides are toggled only on Component2D items nested one level inside each top-level
        /// Component2D's canvas. The top-level components themselves are not toggled.
        /// </summary>
        private void ToggleGUIDES()
        {
            //https://learn.microsoft.com/en-us/dotnet/api/system.windows.visibility?view=windowsdesktop-7.0
            //Visible          0          Display the UIElement and allocate layout space for it.
            //Hidden           1          Do not display the UIElement. However, allocate layout space for the UIElement as if it were visible.
            //Collapsed        2          Do not display the UIElement. Do not allocate layout space for the UIElement.
            List<Component2D> comps = new List<Component2D>();
            foreach (object singleChild in this.SitePlan2D.Children)
            {
                if (singleChild is Component2D)
                {
                    Component2D singlePlaySet = singleChild as Component2D;
                    Canvas playSetCanvas = singlePlaySet.Content as Canvas;
                    foreach (object comp in playSetCanvas.Children)
                    {
                        if (comp is Component2D)
                            comps.Add(comp as Component2D);
                    }
                }
            }

            foreach (Component2D comp in comps)
            {
                // Only Visible and Hidden are swapped. A guide that is Collapsed is left
                // collapsed.
                if (comp.GUIDE_Visibility == Visibility.Hidden)
                    comp.GUIDE_Visibility = Visibility.Visible;
                else if (comp.GUIDE_Visibility == Visibility.Visible)
                    comp.GUIDE_Visibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Hides the developer markings if any of them is currently visible.
        /// </summary>
        private void HideDevMarkings()
        {
            // Stops scanning at the first visible DevMarkings line, leaving both loops through the
            // stop flag. Then one call to ToggleDevMarkings flips every marking at once.
            bool hideMarkings = false;
            foreach (object singleChild in this.SitePlan2D.Children)
            {
                if (singleChild is Component2D)
                {
                    Component2D singlePS = singleChild as Component2D;
                    Canvas playSetCanvas = singlePS.Content as Canvas;
                    bool stop = false;
                    foreach (object playSetChild in playSetCanvas.Children)
                    {
                        // The tag comparison here is case-sensitive, unlike the one in
                        // GetSitePlanDimensions.
                        if (playSetChild is Line && (playSetChild as Line).Tag != null && (playSetChild as Line).Tag.ToString() == "DevMarkings")
                        {
                            if ((playSetChild as Line).Visibility == Visibility.Visible)
                            {
                                hideMarkings = true;
                                stop = true;
                                break;
                            }
                        }
                    }
                    if (stop)
                    {
                        break;
                    }
                }
            }
            if (hideMarkings)
                this.ToggleDevMarkings();
        }

        private void ToggleDevMarkings()
        {
            //https://learn.microsoft.com/en-us/dotnet/api/system.windows.visibility?view=windowsdesktop-7.0
            //Visible          0          Display the UIElement and allocate layout space for it.
            //Hidden           1          Do not display the UIElement. However, allocate layout space for the UIElement as if it were visible.
            //Collapsed        2          Do not display the UIElement. Do not allocate layout space for the UIElement.

            bool showMarkings = false;

            // Each tagged line directly in a top-level component's canvas is flipped on its own.
            // showMarkings ends up matching the last line flipped, and stays false if no marking
            // exists or all are Collapsed.
            foreach (object singleChild in this.SitePlan2D.Children)
            {
                if (singleChild is Component2D)
                {
                    Component2D singlePS = singleChild as Component2D;
                    Canvas playSetCanvas = singlePS.Content as Canvas;
                    foreach (object playSetChild in playSetCanvas.Children)
                    {
                        if (playSetChild is Line && (playSetChild as Line).Tag != null && (playSetChild as Line).Tag.ToString() == "DevMarkings")
                        {
                            if ((playSetChild as Line).Visibility == Visibility.Visible)
                            {
                                (playSetChild as Line).Visibility = Visibility.Hidden;
                                showMarkings = false;
                            }
                            else if ((playSetChild as Line).Visibility == Visibility.Hidden)
                            {
                                (playSetChild as Line).Visibility = Visibility.Visible;
                                showMarkings = true;
                            }
                        }
                    }
                }
            }

            // The old axis lines are taken out of SitePlan2D before the crosshair is redrawn.
            // Without this, each toggle would stack another copy.
            List<Line> underlayLines = GetLines("UnderlayAxis");
            if (underlayLines.Count > 0)
            {
                foreach (Line l in underlayLines)
                {
                    this.SitePlan2D.Children.Remove(l);
                }
            }
            // The crosshair is redrawn with the new marking state, so the axis matches the
            // markings just flipped.
            this.DrawUnderlayAxisCrosshair(showMarkings);
        }

        private void ToggleDevMarkingsBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleDevMarkings();
        }

        private void ToggleGuidesBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleGUIDES();
        }
        #endregion

        #region UZ calculations
        private void RefreshAreaEstimateBtn_Click(object sender, RoutedEventArgs e)
        {
            //For some reason, areas ignore rotation on the first check - show them
            this.ShowCompositeZone(false);
            this.ShowCompositeZone(true);
            this.btnShowCompositeZone.IsChecked = true;
            // Only a button whose Name contains "1", such as RefreshAreaEstimateBtn1, asks for the
            // blue fill. Every other sender, including a sender that is not a Button, estimates
            // without fill.
            if (sender is Button && (sender as Button).Name.Contains("1"))
            {
                this.EstimateUZAreaForSelection(0, true);
            }
            else
            {
                this.EstimateUZAreaForSelection(0, false);
            }
        }
        /// <summary>
        /// Estimates the UZ area of the selected component, or of all UZs on the site plan, by sampling the outline of each UZ geometry.
        /// https://learn.microsoft.com/en-us/dotnet/api/system.windows.media.combinedgeometry?view=windowsdesktop-7.0
        /// https://learn.microsoft.com/en-us/dotnet/api/system.windows.media.geometrygroup?view=windowsdesktop-7.0
        /// 
        /// Sampling code for any nested combinedgeometry from below answer
        /// https://stackoverflow.com/questions/27729029/wpf-multiple-object-bounding-box
        /// </summary>
        /// <param name="padding">Extra area to be calculated to each UZ</param>
        /// <param name="showFill">Whether or not to show a blue fill for the UZ</param>
        public void EstimateUZAreaForSelection(double padding, bool showFill)
        {
            // The flag is set true here, so the estimation block always runs.
            bool testRotation = true;
            if (testRotation)
            {
                //Get all UZ paths from site: if there is no single selection, evaluate this collection
                IEnumerable<Path> usezones = this.SitePlan2D.Children.Cast<UIElement>()
                    .Where((UIElement temp) => temp is Path && (temp as Path).Tag != null && (temp as Path).Tag.ToString() == "UseZone")
                    .Select((UIElement temp) => temp as Path);

                List<Path> selectedUZPathSingles = new List<Path>();
                bool hasSelection = false;
                // Data is never assigned to this Path. So each CombinedGeometry below holds a
                // single zone's geometry, each zone is measured separately, and the areas are
                // summed.
                Path pathEquivalentOfAllSelection = new Path();
                double totalArea = 0;
                List<CombinedGeometry> finalUZsToIterate = new List<CombinedGeometry>();
                //Check if any items are selected first before doing area calc
                if(this.SitePlan2D.SelectedComponent2DList.Count == 1)
                {
                    // The transformed path is chosen only when exactly one component is selected.
                    // With no selection, or several, the code measures loose use-zone paths on
                    // SitePlan2D instead.
                    hasSelection = true;
                    Component2D singleComponent = this.SitePlan2D.SelectedComponent2DList[0];
                    
                    if(singleComponent.Content is Canvas)
                    {
                        Canvas comp = (singleComponent.Content as Canvas);
                        foreach (UIElement childComp in comp.Children)
                        {
                            // Every Path in the selected component's canvas is measured here,
                            // whatever its Tag.
                            if (childComp is Path)
                            {
                                Path uzPath = (childComp as Path);
                                selectedUZPathSingles.Add(uzPath);
                                // The geometry is cloned so that setting its Transform does not
                                // move the path that is on screen.
                                Geometry geo = uzPath.Data.Clone();
                                TranslateTransform translation = new System.Windows.Media.TranslateTransform(
                                    Canvas.GetLeft(singleComponent),
                                    Canvas.GetTop(singleComponent)
                                    );
                                RotateTransform rotation = new System.Windows.Media.RotateTransform(-1 * singleComponent.Rotation, singleComponent.Position.X, singleComponent.Position.Y);
                                // The translation is applied first, then the rotation about the
                                // component's Position. With Left 100 and Top 50, a local point
                                // (10,0) goes to (110,50) and is then turned by the negated
                                // Rotation.
                                geo.Transform = new MatrixTransform(geo.Transform.Value * translation.Value);
                                geo.Transform = new MatrixTransform(geo.Transform.Value * rotation.Value);

                                CombinedGeometry singleTransformed = new CombinedGeometry
                                (
                                    GeometryCombineMode.Union,
                                    pathEquivalentOfAllSelection.Data, 
                                    geo
                                );
                                finalUZsToIterate.Add(singleTransformed);
                            }
                        }
                    }
                }
                else
                {
                    // Loose zones are measured as they are, with no transform, and only when their
                    // Tag is exactly "UseZone".
                    if (!(usezones.Count() < 1))
                    {
                        pathEquivalentOfAllSelection = new Path();
                        //Iterate each unique uz
                        foreach (Path uz in usezones)
                        {
                            CombinedGeometry singleGeometry = new CombinedGeometry
                            (
                                GeometryCombineMode.Union,
                                pathEquivalentOfAllSelection.Data, 
                                uz.Data
                            );
                            finalUZsToIterate.Add(singleGeometry);
                        }
                    }
                }

                if(!(finalUZsToIterate.Count<1))
                {
                    //foreach interation of UZ geo, sample and create polygon
                    foreach (CombinedGeometry finalUZGeoToIterate in finalUZsToIterate)
                    {
                        // Flattening replaces curves with line segments, so the sampled points lie
                        // on a polyline outline.
                        PathGeometry outlinedPath = finalUZGeoToIterate.GetFlattenedPathGeometry();
                        // Points from all figures of one geometry go into one list, so a geometry
                        // with several figures yields a single vertex list.
                        List<Point> allPoints = new List<Point>();
                        foreach (PathFigure figure in outlinedPath.Figures)
                        {
                            PathGeometry singlePathGeometry = new PathGeometry();
                            singlePathGeometry.Figures.Add(figure);

                            Point p = new Point();
                            Point tangent = new Point();

                            // The sample count is read from SamplesTb, clamped to between 5 and
                            // 1000, and the clamped value is written back. Text that fails to
                            // parse becomes 0 and so becomes 5: "abc" gives 5, and "2500" gives
                            // 1000.
                            int totalSamples = 1000;
                            try
                            {
                                int.TryParse(this.SamplesTb.Text, out totalSamples);
                                if (totalSamples < 5)
                                {
                                    totalSamples = 5;
                                    this.SamplesTb.Text = $"{totalSamples}";
                                }
                                else if (totalSamples > 1000)
                                {
                                    totalSamples = 1000;
                                    this.SamplesTb.Text = $"{totalSamples}";
                                }
                            }
                            catch
                            {
                                totalSamples = 1000;
                                this.SamplesTb.Text = $"{totalSamples}";
                            }
                            for (int i = 0; i < totalSamples; i++)
                            {
                                // Fractions run from 0 to 1 inclusive. With 5 samples they are 0,
                                // 0.25, 0.5, 0.75 and 1. The minimum of 5 keeps totalSamples - 1
                                // from being zero.
                                double fraction = ((double)i / (double)(totalSamples - 1));
                                singlePathGeometry.GetPointAtFractionLength(fraction, out p, out tangent);
                                allPoints.Add(p);
                            }
                        }
                        List<PlayDesigner.Data_Structures.Vertex> vertices = new List<PlayDesigner.Data_Structures.Vertex>();
                        foreach (Point p in allPoints)
                        {
                            vertices.Add(new PlayDesigner.Data_Structures.Vertex(1, p.X, p.Y, 0));
                        }

                        // GetArea's result is divided by 144, taking square inches to square feet.
                        // Padding is added after that conversion, so it is in square feet. The sum
                        // is rounded per zone before totalling: 28800 with padding 0 gives 200.
                        double area = Math.Round((this.GetArea(vertices, this.SitePlan2D, hasSelection, showFill) / 144) + padding, 0);
                        totalArea += area;
                    }
                    // The label changes only when at least one geometry was measured. Otherwise it
                    // keeps its previous text.
                    this.AreaLbl.Content = $"{totalArea} Sq. Ft.";
                }
            }
        }
        #endregion

        #region 2D composite zone show/hide
        /// <summary>
        /// Hides the UZs of all play sets and removes loose UZs from the site plan. Make sure to have a way to reset them after
        /// </summary>
        public void HideCompositeZone()
        {
            //Get all play sets in site
            IEnumerable<Component2D> playSets =
                this.SitePlan2D.Children.Cast<UIElement>().Where(temp => temp is Component2D && ((temp as Component2D).Content as Canvas).Children.Count > 0).Select(s => s as Component2D);
            // Only top-level components whose canvas has children are visited. Their UseZone paths
            // are set to Hidden, which keeps layout space, so UnHideCompositeZone can bring them
            // back.
            foreach (Component2D set in playSets.ToArray())
            {
                foreach (object element in (set.Content as Canvas).Children)
                {
                    if (element is Path && (element as Path).Tag != null && (element as Path).Tag.ToString() == "UseZone")
                    {
                        (element as Path).Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            // Loose use zones placed directly on SitePlan2D are removed, not hidden.
            // UnHideCompositeZone does not restore them.
            IEnumerable<Path> hiddenUZs = this.SitePlan2D.Children.Cast<UIElement>()
                .Where((UIElement temp) => temp is Path && (temp as Path).Tag != null && (temp as Path).Tag.ToString() == "UseZone")
                .Select((UIElement temp) => temp as Path);
            // ToArray takes a snapshot first, because removing items from Children while the live
            // query enumerates it would throw.
            foreach (Path uz in hiddenUZs.ToArray())
            {
                this.SitePlan2D.Children.Remove(uz);
            }
        }

        /// <summary>
        /// Make hidden UZs visible again
        /// </summary>
        public void UnHideCompositeZone()
        {
            // Restores only the UseZone paths nested inside components. Loose zones removed by
            // HideCompositeZone are not recreated here.
            IEnumerable<Component2D> playSets =
                this.SitePlan2D.Children.Cast<UIElement>().Where(temp => temp is Component2D && ((temp as Component2D).Content as Canvas).Children.Count > 0).Select(s => s as Component2D);
            foreach (Component2D set in playSets.ToArray())
            {
                foreach (object element in (set.Content as Canvas).Children)
                {
                    if (element is Path && (element as Path).Tag != null && (element as Path).Tag.ToString() == "UseZone")
                    {
                        (element as Path).Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
        #endregion
    }
}
