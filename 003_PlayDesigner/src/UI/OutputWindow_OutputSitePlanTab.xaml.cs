/*
 * Part of the site plan tab that draws, moves and manages shapes on DrawingCanvas. Nudge buttons
 * move the selected Polygon, Line, Ellipse and Path shapes by changing their Margin by the amount
 * typed in MoveIncrementTb. The Create methods build shapes from two points using the shared pen
 * cap and the _LeftShiftDown snap state, and RemoveTempElements strips shapes from the canvas by
 * tag. Right-clicking the rectangle or ellipse tool opens a prompt whose feet values are stored,
 * times 12, in size fields, and CreateEllipse reads its pair of those fields when it sizes the
 * shape. The context menu builders attach one shared set of click handlers to each kind of shape.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputWindow_OutputSitePlanTab.xaml
    /// </summary>
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        #region Pan Event'

        /// <summary>
        /// Nudges every selected shape by one step each time the RepeatButton fires; the button's
        /// Tag names the direction as "Up", "Down", "Left" or "Right", and any other Tag leaves the
        /// shapes where they are.
        /// </summary>
        private void BtnPanPoly_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                RepeatButton btn = sender as RepeatButton;
                string panDir = btn.Tag.ToString();
                // If the text does not parse, TryParse sets panAmt to 0, so a click moves nothing
                // instead of throwing.
                double.TryParse(MoveIncrementTb.Text.Trim(), out double panAmt);

                // Only Polygon, Line, Ellipse and Path items are moved; any other element in
                // _SelectedItems is passed over by the four type checks below.
                foreach (var element in _SelectedItems)
                {
                    if (element is Polygon)
                    {
                        Polygon poly = element as Polygon;
                        // Right and Bottom are read so the new Thickness keeps them unchanged;
                        // only Left or Top is shifted.
                        double left = poly.Margin.Left;
                        double top = poly.Margin.Top;
                        double right = poly.Margin.Right;
                        double bottom = poly.Margin.Bottom;

                        if (_SelectedItems.Count > 0)
                        {
                            // "Up" adds to the top margin and "Down" subtracts from it; for
                            // example Margin (10, 20, 0, 0) with panAmt 5 and "Down" becomes (10,
                            // 15, 0, 0).
                            switch (panDir)
                            {
                                case "Up":
                                    poly.Margin = new Thickness(left, top + panAmt, right, bottom);
                                    break;
                                case "Down":
                                    poly.Margin = new Thickness(left, top - panAmt, right, bottom);
                                    break;
                                case "Left":
                                    // "Left" adds to the left margin and "Right" subtracts, so
                                    // (10, 20, 0, 0) with panAmt 5 and "Left" becomes (15, 20, 0,
                                    // 0).
                                    poly.Margin = new Thickness(left + panAmt, top, right, bottom);
                                    break;
                                case "Right":
                                    poly.Margin = new Thickness(left - panAmt, top, right, bottom);
                                    break;
                            }
                        }
                    }

                    // Same margin shift as for polygons, applied to lines.
                    if (element is Line)
                    {
                        Line line = element as Line;
                        double left = line.Margin.Left;
                        double top = line.Margin.Top;
                        double right = line.Margin.Right;
                        double bottom = line.Margin.Bottom;

                        if (_SelectedItems.Count > 0)
                        {
                            switch (panDir)
                            {
                                case "Up":
                                    line.Margin = new Thickness(left, top + panAmt, right, bottom);
                                    break;
                                case "Down":
                                    line.Margin = new Thickness(left, top - panAmt, right, bottom);
                                    break;
                                case "Left":
                                    line.Margin = new Thickness(left + panAmt, top, right, bottom);
                                    break;
                                case "Right":
                                    line.Margin = new Thickness(left - panAmt, top, right, bottom);
                                    break;
                            }
                        }
                    }

                    // Same margin shift, applied to ellipses.
                    if (element is Ellipse)
                    {
                        Ellipse ell = element as Ellipse;
                        double left = ell.Margin.Left;
                        double top = ell.Margin.Top;
                        double right = ell.Margin.Right;
                        double bottom = ell.Margin.Bottom;

                        if (_SelectedItems.Count > 0)
                        {
                            switch (panDir)
                            {
                                case "Up":
                                    ell.Margin = new Thickness(left, top + panAmt, right, bottom);
                                    break;
                                case "Down":
                                    ell.Margin = new Thickness(left, top - panAmt, right, bottom);
                                    break;
                                case "Left":
                                    ell.Margin = new Thickness(left + panAmt, top, right, bottom);
                                    break;
                                case "Right":
                                    ell.Margin = new Thickness(left - panAmt, top, right, bottom);
                                    break;
                            }
                        }
                    }

                    // Same margin shift, applied to arcs and other Path shapes.
                    if (element is Path)
                    {
                        Path path = element as Path;
                        double left = path.Margin.Left;
                        double top = path.Margin.Top;
                        double right = path.Margin.Right;
                        double bottom = path.Margin.Bottom;

                        if (_SelectedItems.Count > 0)
                        {
                            switch (panDir)
                            {
                                case "Up":
                                    path.Margin = new Thickness(left, top + panAmt, right, bottom);
                                    break;
                                case "Down":
                                    path.Margin = new Thickness(left, top - panAmt, right, bottom);
                                    break;
                                case "Left":
                                    path.Margin = new Thickness(left + panAmt, top, right, bottom);
                                    break;
                                case "Right":
                                    path.Margin = new Thickness(left - panAmt, top, right, bottom);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        #endregion Pan Event

        #region Drawing Elements and Draw Events

        /// <summary>
        /// Removes every Line, Ellipse, Polygon or Path whose tag contains the given text. The
        /// match is on substrings, so a tag of "Temp" also removes shapes tagged "TempLine" or
        /// "RectTemp".
        /// </summary>
        private void RemoveTempElements(string tag)
        {
            // Matches are gathered first and removed afterwards because changing
            // DrawingCanvas.Children while a foreach is enumerating it throws
            // InvalidOperationException.
            List<UIElement> toDelete = new List<UIElement>();
            foreach (var el in DrawingCanvas.Children)
            {
                // Shapes with no Tag are skipped before ToString is called, so untagged shapes are
                // never removed.
                if (el is Line && (el as Line).Tag != null && (el as Line).Tag.ToString().Contains(tag))
                {
                    toDelete.Add(el as UIElement);
                }

                if (el is Ellipse && (el as Ellipse).Tag != null && (el as Ellipse).Tag.ToString().Contains(tag))
                {
                    toDelete.Add(el as UIElement);
                }

                if (el is Polygon && (el as Polygon).Tag != null && (el as Polygon).Tag.ToString().Contains(tag))
                {
                    toDelete.Add(el as UIElement);
                }

                // A Path carries a List<object> whose first item is its text tag, the shape
                // CreateArcSegment gives it, so the test reads item [0] instead of the Tag itself.
                if (el is Path && (el as Path).Tag != null && (el as Path).Tag is List<object> && ((el as Path).Tag as List<object>)[0].ToString().Contains(tag))
                {
                    toDelete.Add(el as UIElement);
                }
            }

            foreach (var item in toDelete)
            {
                DrawingCanvas.Children.Remove(item);
            }
        }

        private void TextToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Builds a line, adds it to the supplied canvas and returns the end point actually used,
        /// which differs from pt2 when the shift snap moved it. A non-empty measurement becomes the
        /// tooltip and makes the line hit-testable; an empty measurement gives no tooltip and a
        /// line that ignores the mouse.
        /// </summary>
        private Point CreateLine(Point pt1, Point pt2, double opacity, double sw, string tag, string measurement, System.Windows.Media.Brush color, Canvas DrawingCanvas)
        {
            Line e = new Line();
            e.Stroke = color;
            e.Opacity = opacity;
            e.StrokeThickness = sw;
            e.StrokeStartLineCap = CurrentPenLineCap;
            e.StrokeEndLineCap = CurrentPenLineCap;

            // The vector from pt2 to pt1 only feeds the snap test; its sign does not matter
            // because both parts are compared by absolute value.
            Vector v = new Vector(pt1.X - pt2.X, pt1.Y - pt2.Y);
            // With left Shift held the line snaps to the nearer axis: from (0,0) to (10,3), |10| >
            // |3|, so pt2 becomes (10,0). A tie such as (5,5) goes to the else branch and becomes
            // vertical at (0,5).
            if (_LeftShiftDown)
            {
                if ((Math.Abs(v.X) > Math.Abs(v.Y)))
                {
                    pt2.Y = pt1.Y;
                }
                else
                {
                    pt2.X = pt1.X;
                }
            }

            e.X1 = pt1.X;
            e.Y1 = pt1.Y;
            e.X2 = pt2.X;
            e.Y2 = pt2.Y;
            e.ToolTip = measurement != string.Empty ? measurement : null;
            e.IsHitTestVisible = measurement == string.Empty ? false : true;
            e.Tag = tag;
            DrawingCanvas.Children.Add(e);
            // Point is a struct, so the snapped pt2 is a local copy; returning it is the only way
            // the caller learns the adjusted end point.
            return pt2;
        }

        /// <summary>
        /// Same as the overload above without a measurement: the line gets no tooltip, is never
        /// hit-testable, and is added to the given canvas.
        /// </summary>
        private Point CreateLine(Point pt1, Point pt2, double opacity, double sw, string tag, System.Windows.Media.Brush color, Canvas DrawingCanvas)
        {
            Line e = new Line();
            e.Stroke = color;
            e.Opacity = opacity;
            e.StrokeThickness = sw;
            e.StrokeStartLineCap = CurrentPenLineCap;
            e.StrokeEndLineCap = CurrentPenLineCap;

            Vector v = new Vector(pt1.X - pt2.X, pt1.Y - pt2.Y);
            if (_LeftShiftDown)
            {
                if ((Math.Abs(v.X) > Math.Abs(v.Y)))
                {
                    pt2.Y = pt1.Y;
                }
                else
                {
                    pt2.X = pt1.X;
                }
            }

            e.X1 = pt1.X;
            e.Y1 = pt1.Y;
            e.X2 = pt2.X;
            e.Y2 = pt2.Y;
            e.IsHitTestVisible = false;
            e.Tag = tag;
            DrawingCanvas.Children.Add(e);
            return pt2;
        }

        /// <summary>
        /// Builds a hit-testable line with the same shift snapping but does not add it to any
        /// canvas; the caller must add the returned Line itself.
        /// </summary>
        private Line CreateLine(Point pt1, Point pt2, double opacity, double sw, string tag, System.Windows.Media.Brush color)
        {
            Line e = new Line();
            e.Stroke = color;
            e.Opacity = opacity;
            e.StrokeThickness = sw;
            e.StrokeStartLineCap = CurrentPenLineCap;
            e.StrokeEndLineCap = CurrentPenLineCap;

            Vector v = new Vector(pt1.X - pt2.X, pt1.Y - pt2.Y);
            if (_LeftShiftDown)
            {
                if ((Math.Abs(v.X) > Math.Abs(v.Y)))
                {
                    pt2.Y = pt1.Y;
                }
                else
                {
                    pt2.X = pt1.X;
                }
            }

            e.X1 = pt1.X;
            e.Y1 = pt1.Y;
            e.X2 = pt2.X;
            e.Y2 = pt2.Y;
            e.IsHitTestVisible = true;
            e.Tag = tag;
            return e;
        }

        /// <summary>
        /// Builds an open path holding one arc from pt1 to pt2 with the given radii, rotation,
        /// large-arc flag and sweep direction. The Path is returned without being added to a
        /// canvas.
        /// </summary>
        private Path CreateArcSegment(string tag, Point pt1, Point pt2, double sw, double rotationAngle, Size size, bool isLargeArc, SweepDirection swd, System.Windows.Media.Brush color)
        {
            PathFigure pFigure = new PathFigure();
            pFigure.StartPoint = pt1;

            ArcSegment aSeg = new ArcSegment();
            aSeg.Point = pt2;
            aSeg.Size = size;
            aSeg.IsLargeArc = isLargeArc;
            aSeg.SweepDirection = swd;
            aSeg.RotationAngle = rotationAngle;

            PathSegmentCollection pSegColl = new PathSegmentCollection();
            pSegColl.Add(aSeg);

            pFigure.Segments = pSegColl;

            PathFigureCollection pFigureColl = new PathFigureCollection();
            pFigureColl.Add(pFigure);

            PathGeometry pGeometry = new PathGeometry();
            pGeometry.Figures = pFigureColl;

            Path path = new Path();
            path.Stroke = color;
            path.StrokeThickness = sw;
            path.Data = pGeometry;
            // A Transparent fill, unlike a null fill, lets WPF hit-test the area inside the arc as
            // well as its stroke.
            path.Fill = Brushes.Transparent;
            // The tag list stores the text tag first, which RemoveTempElements reads at index 0,
            // and the ArcSegment second, so the segment can be reached from the Path.
            path.Tag = new List<object> { tag, aSeg };

            return path;
        }

        /// <summary>
        /// Builds a rectangle as a Polygon with pt1 and pt2 as opposite corners and returns it
        /// without adding it to a canvas; hitTest decides whether it takes mouse input.
        /// </summary>
        private Polygon CreateRectangle(Point pt1, Point pt2, double opacity, double sw, string tag, System.Windows.Media.Brush color, bool hitTest)
        {
            Polygon e = new Polygon();
            e.Stroke = color;
            e.Opacity = opacity;
            e.StrokeThickness = sw;
            e.StrokeStartLineCap = CurrentPenLineCap;
            e.StrokeEndLineCap = CurrentPenLineCap;
            e.Fill = Brushes.Transparent;

            PointCollection points = new PointCollection();
            Point rectPoint1 = pt1;
            // Without Shift the corners run pt1, (pt2.X, pt1.Y), pt2, (pt1.X, pt2.Y), so dragging
            // in any direction gives an axis-aligned box.
            Point rectPoint2 = new Point(pt2.X, pt1.Y);
            Point rectPoint3 = new Point(pt2.X, pt2.Y);
            Point rectPoint4 = new Point(pt1.X, pt2.Y);
            // With Shift the height is taken from the width: the pt1 to rectPoint2 distance from
            // GetDistanceFromPoints is scaled by 12, the same factor the size prompts apply to
            // feet, and the box always extends downward from pt1.Y by that amount, whatever the
            // drag direction.
            if (_LeftShiftDown)
            {
                rectPoint2 = new Point(pt2.X, pt1.Y);
                double heightRectangle = GetDistanceFromPoints(pt1, rectPoint2, 4) * 12;
                rectPoint3 = new Point(rectPoint2.X, rectPoint1.Y + heightRectangle);
                rectPoint4 = new Point(pt1.X, rectPoint2.Y + heightRectangle);
            }

            // The first corner is repeated at the end so the outline closes back at pt1.
            e.Points = new PointCollection { rectPoint1, rectPoint2, rectPoint3, rectPoint4, rectPoint1 };

            e.IsHitTestVisible = hitTest;
            e.Tag = tag;

            return e;
        }

        /// <summary>
        /// Handle rectangle mouse down. If not right-click, leave.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RectangleToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // Finds the host OutputWindow by walking up the visual parents: TabControl, Grid,
                // Border, Grid, then the window itself.
                Window win = (((OutputSiteTabItem.Parent as TabControl).Parent as Grid).Parent as Border).Parent as Grid == null ? null : ((((OutputSiteTabItem.Parent as TabControl).Parent as Grid).Parent as Border).Parent as Grid).Parent as OutputWindow;

                // Get the correct screen so prompt box can spawn on the correct screen.
                System.Windows.Forms.Screen[] Screens = System.Windows.Forms.Screen.AllScreens;

                System.Windows.Forms.Screen fromScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(win.Left), Convert.ToInt32(win.Top)));

                Matrix toDevice = PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
                ScaleTransform dpiTransform = new ScaleTransform(1 / toDevice.M11, 1 / toDevice.M22);

                double this_Left = 0;
                double this_Top = 0;

                // In a normal window the prompt is placed at a fixed offset of 365 right and 160
                // down from the window's corner; otherwise it is placed at the cursor position
                // relative to _MainWindow, 50 units lower.
                if (win.WindowState == WindowState.Normal)
                {
                    this_Left = win.Left + 365;
                    this_Top = win.Top + 160;
                }
                else
                {
                    Point pt = e.GetPosition(_MainWindow);
                    this_Left = pt.X;
                    this_Top = pt.Y + 50;
                }

                // The field Names are the keys the code uses to read the answers from
                // rectDlg.Fields after the dialog closes, so a name changed here must also be
                // changed below.
                List<FieldType> fields = new List<FieldType>
                {
                    new FieldType() { Name = "RectWidth", Description = "Width", FieldWidth = 60, Value = "" },
                    new FieldType() { Name = "RectHeight", Description = "Height", FieldWidth = 60, Value = "" }
                };

                // Display prompt window with input fields for width and height.
                global::LibraryManager.Helpers.UserPromptWindow rectDlg = new global::LibraryManager.Helpers.UserPromptWindow("Set Rectangle Width and Height", $"Enter the width and height in feet.\nNote: Setting the width or height to zero\nwill remove size constraint.", fields, false, false, this_Left, this_Top);
                // ShowDialog blocks until the prompt closes, so the values read below are the ones
                // the user entered.
                rectDlg.ShowDialog();

                // Blank or non-numeric input leaves the parsed value at 0, which takes the
                // clear-constraint branch below.
                double.TryParse(rectDlg.Fields["RectWidth"].Value, out double parsedWidth);
                double.TryParse(rectDlg.Fields["RectHeight"].Value, out double parsedHeight);

                // Both values must be non-zero to set a fixed size; entered in feet, they are
                // stored times 12, so 10 and 5 become 120 and 60. If either is zero, both stored
                // sizes are cleared to 0.
                if (parsedWidth != 0 && parsedHeight != 0)
                {
                    _RectangleWidth = parsedWidth * 12;
                    _RectangleHeight = parsedHeight * 12;
                }
                else
                {
                    _RectangleWidth = 0;
                    _RectangleHeight = 0;
                }
            }
        }

        /// <summary>
        /// Builds an ellipse that fills the box between pt1 and pt2 and returns it without adding
        /// it to a canvas; hitTest decides whether it takes mouse input.
        /// </summary>
        private Ellipse CreateEllipse(Point pt1, Point pt2, double opacity, double sw, string tag, System.Windows.Media.Brush color, bool hitTest)
        {
            Ellipse e = new Ellipse();
            e.Stroke = color;
            e.Opacity = opacity;
            e.StrokeThickness = sw;
            e.StrokeStartLineCap = CurrentPenLineCap;
            e.StrokeEndLineCap = CurrentPenLineCap;
            e.Fill = Brushes.Transparent;

            Point ellipsePoint1 = pt1;
            Point ellipsePoint2 = new Point(pt2.X, pt1.Y);
            Point ellipsePoint3 = new Point(pt2.X, pt2.Y);
            Point ellipsePoint4 = new Point(pt1.X, pt2.Y);

            // Width and height are absolute differences, so pt1 (50,40) and pt2 (20,10) give a 30
            // by 30 ellipse whichever way the drag went.
            double deltaX = (pt1.X > pt2.X) ? pt1.X - pt2.X : pt2.X - pt1.X;
            double deltaY = (pt1.Y > pt2.Y) ? pt1.Y - pt2.Y : pt2.Y - pt1.Y;

            e.Width = deltaX;
            e.Height = deltaY;

            if (_LeftShiftDown)
            {
                ellipsePoint2 = new Point(pt2.X, pt1.Y);
                double heightEllipse = GetDistanceFromPoints(pt1, ellipsePoint2, 4) * 12;
                ellipsePoint3 = new Point(ellipsePoint2.X, ellipsePoint1.Y + heightEllipse);
                ellipsePoint4 = new Point(pt1.X, ellipsePoint2.Y + heightEllipse);

                deltaX = (pt1.X > pt2.X) ? pt1.X - pt2.X : pt2.X - pt1.X;
                deltaY = (pt1.Y > pt2.Y) ? pt1.Y - pt2.Y : pt2.Y - pt1.Y;

                e.Width = deltaX;
                e.Height = deltaY;
            }

            // A fixed size from the ellipse prompt replaces the dragged size, but only when both
            // stored values are above zero; a cleared pair of 0 keeps the dragged size.
            if (_EllipseWidth > 0 && _EllipseHeight > 0)
            {
                e.Width = _EllipseWidth;
                e.Height = _EllipseHeight;
            }

            // The ellipse is placed by its Margin with pt1 as the top-left corner, so it always
            // extends right and down from the first point.
            e.Margin = new Thickness(ellipsePoint1.X, ellipsePoint1.Y, 0, 0);

            e.IsHitTestVisible = hitTest;
            e.Tag = tag;

            return e;
        }

        /// <summary>
        /// Handle ellipse mouse down. If not right-click, leave.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EllipseToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // Walks the same chain of parents to reach the host OutputWindow, here without the
                // null check used in the rectangle handler.
                Window win = ((((OutputSiteTabItem.Parent as TabControl).Parent as Grid).Parent as Border).Parent as Grid).Parent as OutputWindow;

                // Get the correct screen so prompt box can spawn on the correct screen.
                System.Windows.Forms.Screen[] Screens = System.Windows.Forms.Screen.AllScreens;

                System.Windows.Forms.Screen fromScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(win.Left), Convert.ToInt32(win.Top)));

                Matrix toDevice = PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
                ScaleTransform dpiTransform = new ScaleTransform(1 / toDevice.M11, 1 / toDevice.M22);

                double this_Left = 0;
                double this_Top = 0;

                // Prompt placement follows the same rule as the rectangle prompt: a fixed offset
                // in a normal window, otherwise the cursor position lowered by 50.
                if (win.WindowState == WindowState.Normal)
                {
                    this_Left = win.Left + 365;
                    this_Top = win.Top + 160;
                }
                else
                {
                    Point pt = e.GetPosition(_MainWindow);
                    this_Left = pt.X;
                    this_Top = pt.Y + 50;
                }

                List<FieldType> fields = new List<FieldType>
                {
                    new FieldType() { Name = "EllipseWidth", Description = "Width", FieldWidth = 60, Value = "" },
                    new FieldType() { Name = "EllipseHeight", Description = "Height", FieldWidth = 60, Value = "" }
                };

                // Display prompt window with input fields for width and height.
                global::LibraryManager.Helpers.UserPromptWindow ellipseDlg = new global::LibraryManager.Helpers.UserPromptWindow("Set Ellipse Width and Height", $"Enter the width and height in feet.\nNote: Setting the width or height to zero\nwill remove size constraint.", fields, false, false, this_Left, this_Top);
                ellipseDlg.ShowDialog();

                // The keys match the FieldType Names given above; text that does not parse reads
                // as 0.
                double.TryParse(ellipseDlg.Fields["EllipseWidth"].Value, out double parsedWidth);
                double.TryParse(ellipseDlg.Fields["EllipseHeight"].Value, out double parsedHeight);

                // Any pair of non-zero values is stored, so negative input is kept here as well,
                // but CreateEllipse applies the fixed size only when both values are above zero.
                if (parsedWidth != 0 && parsedHeight != 0)
                {
                    _EllipseWidth = parsedWidth * 12;
                    _EllipseHeight = parsedHeight * 12;
                }
                else
                {
                    _EllipseWidth = 0;
                    _EllipseHeight = 0;
                }
            }
        }

        #endregion Drawing Elements and Draw Events

        #region Context Menus

        private void CreateDrawingCanvasContextMenu(System.Windows.Controls.Button Btn)
        {
        }

        /// <summary>
        /// Builds the right-click menu for a polygon. The menu's Tag holds the polygon it was built
        /// for, and every item is wired to a handler shared with the line, ellipse and arc menus,
        /// except Offset and Explode, which appear only here.
        /// </summary>
        private ContextMenu CreatePolyContextMenu(Polygon poly)
        {
            ContextMenu polyct = new ContextMenu() { Tag = poly };

            // The Information, Reset Margin, Delete, Duplicate and front/back items use the same
            // handlers in all four menus; only the header text names the shape.
            MenuItem PolyGetInformation = new MenuItem() { Header = "Get Polygon Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            PolyGetInformation.Click += new RoutedEventHandler(GetInformation_Click);
            polyct.Items.Add(PolyGetInformation);

            Separator spoly1 = new Separator();
            polyct.Items.Add(spoly1);

            MenuItem migOffSetPolygon = new MenuItem() { Header = "Offset Polygon", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            migOffSetPolygon.Click += new RoutedEventHandler(OffsetPolygon_Click);
            polyct.Items.Add(migOffSetPolygon);

            MenuItem migExplodePolyText = new MenuItem() { Header = "Explode Polygon", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            migExplodePolyText.Click += new RoutedEventHandler(ExplodePolygon_Click);
            polyct.Items.Add(migExplodePolyText);

            MenuItem PolyResetMargin = new MenuItem() { Header = "Reset Polygon Margin", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            PolyResetMargin.Click += new RoutedEventHandler(ResetElementMargin_Click);
            polyct.Items.Add(PolyResetMargin);

            Separator spoly2 = new Separator();
            polyct.Items.Add(spoly2);

            MenuItem PolyDelete = new MenuItem() { Header = "Delete Polygon", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            PolyDelete.Click += new RoutedEventHandler(DeleteElement_Click);
            polyct.Items.Add(PolyDelete);

            Separator s_1 = new Separator();
            polyct.Items.Add(s_1);

            MenuItem miDuplicateElement = new MenuItem() { Header = "Duplicate Polygon", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miDuplicateElement.Click += new RoutedEventHandler(DuplicateElement_Click);
            polyct.Items.Add(miDuplicateElement);

            Separator s_2 = new Separator();
            polyct.Items.Add(s_2);

            MenuItem miSendToFront = new MenuItem() { Header = "Send to Front", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToFront.Click += new RoutedEventHandler(SendToFront_Click);
            polyct.Items.Add(miSendToFront);

            MenuItem miSendToBack = new MenuItem() { Header = "Send to Back", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToBack.Click += new RoutedEventHandler(SendToBack_Click);
            polyct.Items.Add(miSendToBack);

            return polyct;
        }

        /// <summary>
        /// Builds the line menu with the polygon menu's shared items minus Offset and Explode; the
        /// menu's Tag holds the line.
        /// </summary>
        private ContextMenu CreateLineContextMenu(Line line)
        {
            ContextMenu linect = new ContextMenu() { Tag = line };

            MenuItem LineGetInformation = new MenuItem() { Header = "Get Line Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            LineGetInformation.Click += new RoutedEventHandler(GetInformation_Click);
            linect.Items.Add(LineGetInformation);

            Separator sline1 = new Separator();
            linect.Items.Add(sline1);

            MenuItem LineResetMargin = new MenuItem() { Header = "Reset Line Margin", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            LineResetMargin.Click += new RoutedEventHandler(ResetElementMargin_Click);
            linect.Items.Add(LineResetMargin);

            Separator sline2 = new Separator();
            linect.Items.Add(sline2);

            MenuItem LineDelete = new MenuItem() { Header = "Delete Line", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            LineDelete.Click += new RoutedEventHandler(DeleteElement_Click);
            linect.Items.Add(LineDelete);

            Separator s_1 = new Separator();
            linect.Items.Add(s_1);

            MenuItem miDuplicateElement = new MenuItem() { Header = "Duplicate Line", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miDuplicateElement.Click += new RoutedEventHandler(DuplicateElement_Click);
            linect.Items.Add(miDuplicateElement);

            MenuItem miSendToFront = new MenuItem() { Header = "Send to Front", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToFront.Click += new RoutedEventHandler(SendToFront_Click);
            linect.Items.Add(miSendToFront);

            MenuItem miSendToBack = new MenuItem() { Header = "Send to Back", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToBack.Click += new RoutedEventHandler(SendToBack_Click);
            linect.Items.Add(miSendToBack);

            return linect;
        }

        /// <summary>
        /// Builds the ellipse menu with the same items and handlers as the line menu; the menu's
        /// Tag holds the ellipse.
        /// </summary>
        private ContextMenu CreateEllipseContextMenu(Ellipse ell)
        {
            ContextMenu ellipsect = new ContextMenu() { Tag = ell };

            MenuItem ELGetInformation = new MenuItem() { Header = "Get Ellipse Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            ELGetInformation.Click += new RoutedEventHandler(GetInformation_Click);
            ellipsect.Items.Add(ELGetInformation);

            Separator sEllipse1 = new Separator();
            ellipsect.Items.Add(sEllipse1);

            MenuItem EllipseResetMargin = new MenuItem() { Header = "Reset Ellipse Margin", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            EllipseResetMargin.Click += new RoutedEventHandler(ResetElementMargin_Click);
            ellipsect.Items.Add(EllipseResetMargin);

            Separator sEllipse2 = new Separator();
            ellipsect.Items.Add(sEllipse2);

            MenuItem ELDelete = new MenuItem() { Header = "Delete Ellipse", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            ELDelete.Click += new RoutedEventHandler(DeleteElement_Click);
            ellipsect.Items.Add(ELDelete);

            Separator s_1 = new Separator();
            ellipsect.Items.Add(s_1);

            MenuItem miDuplicateElement = new MenuItem() { Header = "Duplicate Ellipse", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miDuplicateElement.Click += new RoutedEventHandler(DuplicateElement_Click);
            ellipsect.Items.Add(miDuplicateElement);

            MenuItem miSendToFront = new MenuItem() { Header = "Send to Front", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToFront.Click += new RoutedEventHandler(SendToFront_Click);
            ellipsect.Items.Add(miSendToFront);

            MenuItem miSendToBack = new MenuItem() { Header = "Send to Back", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToBack.Click += new RoutedEventHandler(SendToBack_Click);
            ellipsect.Items.Add(miSendToBack);

            return ellipsect;
        }

        /// <summary>
        /// Builds the menu for an arc Path with the same items and handlers as the line menu; the
        /// menu's Tag holds the Path.
        /// </summary>
        private ContextMenu CreateArcContextMenu(Path arc)
        {
            ContextMenu arcct = new ContextMenu() { Tag = arc };

            MenuItem ARCGetInformation = new MenuItem() { Header = "Get Arc Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            ARCGetInformation.Click += new RoutedEventHandler(GetInformation_Click);
            arcct.Items.Add(ARCGetInformation);

            Separator sArc1 = new Separator();
            arcct.Items.Add(sArc1);

            MenuItem ArcResetMargin = new MenuItem() { Header = "Reset Arc Margin", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            ArcResetMargin.Click += new RoutedEventHandler(ResetElementMargin_Click);
            arcct.Items.Add(ArcResetMargin);

            Separator sArc2 = new Separator();
            arcct.Items.Add(sArc2);

            MenuItem ARCDelete = new MenuItem() { Header = "Delete Arc", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            ARCDelete.Click += new RoutedEventHandler(DeleteElement_Click);
            arcct.Items.Add(ARCDelete);

            Separator s_1 = new Separator();
            arcct.Items.Add(s_1);

            MenuItem miDuplicateElement = new MenuItem() { Header = "Duplicate Arc", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miDuplicateElement.Click += new RoutedEventHandler(DuplicateElement_Click);
            arcct.Items.Add(miDuplicateElement);

            MenuItem miSendToFront = new MenuItem() { Header = "Send to Front", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToFront.Click += new RoutedEventHandler(SendToFront_Click);
            arcct.Items.Add(miSendToFront);

            MenuItem miSendToBack = new MenuItem() { Header = "Send to Back", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            miSendToBack.Click += new RoutedEventHandler(SendToBack_Click);
            arcct.Items.Add(miSendToBack);

            return arcct;
        }

        #endregion Context Menus

        #region Reset Event

        /// <summary>
        /// Reset rectangle size.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnResetRect_Click(object sender, RoutedEventArgs e)
        {
            RectWidthTb.Text = string.Empty;
            RectLengthTb.Text = string.Empty;
        }

        #endregion Reset Event
    }
}
