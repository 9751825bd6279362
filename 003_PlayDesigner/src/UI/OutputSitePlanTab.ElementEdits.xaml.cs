/*
 * Context-menu and keyboard handlers for the shapes on DrawingCanvas. Each menu handler reads the
 * shape stored in its parent ContextMenu's Tag. It goes on only when the first entry of
 * _SelectedItems is the same shape type and the user confirms with Yes. It then explodes, deletes,
 * duplicates or zeroes the margin of that Tag shape; the selection only gates the action. The key
 * handlers share the drawing state (startpressed, startPoint, endPoint, polycount, PolygonPoints,
 * _SweepDir) with the tool code: Escape finishes or cancels an in-progress shape, Delete removes
 * the selection, and LeftShift flips the arc sweep.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Tools2D;


namespace PlayDesigner.UI
{
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Splits a polygon into separate Line elements, one per pair of consecutive points, then
        /// removes the polygon. The loop runs to Count - 1, so 4 points give 3 lines and no segment
        /// joins the last point back to the first. A polygon with 0 or 1 points yields no lines and
        /// is just removed.
        /// </summary>
        private void ExplodePolygon_Click(object sender, RoutedEventArgs e)
        {
            // Explode simple connected Polygons into separate lines  
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // We MUST have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    // The dialog is shown only after both the Tag type check and the selection
                    // check pass; on No, nothing changes.
                    MessageBoxResult result = MessageBox.Show(String.Format("Explode the selected Polygon into Lines?"), "Explode Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        // The shape acted on comes from the ContextMenu's Tag rather than from
                        // _SelectedItems, so both must refer to the intended element.
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Polygon ctxPolygon = ctxMenu.Tag as Polygon;
                        // go through all of its points -1
                        for (int i = 0; i < ctxPolygon.Points.Count - 1; i++)
                        {
                            // Polygon points are relative to the polygon's Margin, so Left and Top
                            // are added to place each line where the segment appears on the
                            // canvas. For example, point (10, 5) with Margin Left 20 and Top 30
                            // becomes (30, 35).
                            Point p1 = new Point(ctxPolygon.Points[i].X + ctxPolygon.Margin.Left, ctxPolygon.Points[i].Y + ctxPolygon.Margin.Top);
                            Point p2 = new Point(ctxPolygon.Points[i + 1].X + ctxPolygon.Margin.Left, ctxPolygon.Points[i + 1].Y + ctxPolygon.Margin.Top);
                            // Add to the canvas
                            Line newLine = CreateLine(p1, p2, ctxPolygon.Opacity, ctxPolygon.StrokeThickness, "LINE", Brushes.Black);
                            // The new lines copy the polygon's Opacity and StrokeThickness, but
                            // their colour is always black and their tag text is "LINE".
                            DrawingCanvas.Children.Add(newLine);
                        }

                        // remove the polygon
                        DrawingCanvas.Children.Remove(ctxPolygon);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the context-menu shape from DrawingCanvas after confirmation. It handles
        /// Polygon, Line, Ellipse and Path (shown to the user as "Arc"). Each branch repeats the
        /// same pattern: the Tag type test, a check that the first selected item has the same type,
        /// then a Yes/No prompt.
        /// </summary>
        private void DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            // The branches are tried in order, and the first Tag type that matches decides which
            // branch runs; a Tag of any other type falls through and does nothing.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // We MUST have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    // Only the first element of _SelectedItems is checked, so a multi-selection
                    // whose first item is a Polygon also passes.
                    MessageBoxResult result = MessageBox.Show(String.Format("Delete the selected Polygon?"), "Delete Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Polygon ctxElem = ctxMenu.Tag as Polygon;
                        // Only the Tag element is removed from the canvas; _SelectedItems is not
                        // changed here.
                        DrawingCanvas.Children.Remove(ctxElem);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
            {
                // We MUST have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line)
                {
                    // The Line branch follows the same gate and confirmation as the Polygon branch
                    // above it.
                    MessageBoxResult result = MessageBox.Show(String.Format("Delete the selected Line?"), "Delete Line", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Line ctxElem = ctxMenu.Tag as Line;
                        DrawingCanvas.Children.Remove(ctxElem);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                // We MUST have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                {
                    // The Ellipse branch follows the same gate and confirmation as the Polygon
                    // branch.
                    MessageBoxResult result = MessageBox.Show(String.Format("Delete the selected Ellipse?"), "Delete Ellipse", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Ellipse ctxElem = ctxMenu.Tag as Ellipse;
                        DrawingCanvas.Children.Remove(ctxElem);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                // We MUST have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                {
                    // A Path is presented to the user as an Arc in this prompt and in its caption.
                    MessageBoxResult result = MessageBox.Show(String.Format("Delete the selected Arc?"), "Delete Arc", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Path ctxElem = ctxMenu.Tag as Path;
                        DrawingCanvas.Children.Remove(ctxElem);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a copy of the context-menu shape at the same position, adds it to the canvas,
        /// clears the temporary drawing elements and selects the copy. Every copy gets a black
        /// stroke of thickness 1, a transparent fill and round caps, whatever the source's styling
        /// was. Only the geometry and the Margin are carried over.
        /// </summary>
        private void DuplicateElement_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // We must have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    // The duplicate prompt appears only after the same Tag type and
                    // first-selection checks as in the delete handler.
                    MessageBoxResult result = MessageBox.Show(String.Format("Duplicate the selected Polygon?"), "Duplicate Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Polygon ctxElem = ctxMenu.Tag as Polygon;
                        // The full Margin is copied, so the duplicate lies exactly on top of the
                        // original until it is moved.
                        Polygon dupElem = new Polygon
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1.0d,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(ctxElem.Margin.Left, ctxElem.Margin.Top, ctxElem.Margin.Right, ctxElem.Margin.Bottom),
                            Points = { }
                        };

                        // Clone gives the copy its own PointCollection, so later edits to either
                        // polygon's points do not affect the other. The empty Points initializer
                        // above adds nothing and is replaced here.
                        dupElem.Points = ctxElem.Points.Clone();
                        // Each duplicate gets a fresh Guid in Tag, so it never shares that
                        // identity value with its source.
                        dupElem.Tag = Guid.NewGuid();
                        // Add this to the canvas.
                        DrawingCanvas.Children.Add(dupElem);

                        // remove anything temp from the canvas
                        RemoveTempElements("TEMP");
                        // The "TEMP" and "FINAL" elements are cleared before SelectElement runs,
                        // so the copy is selected on a canvas without leftover drawing guides.
                        RemoveTempElements("FINAL");

                        // We want to show this as selected so we can then
                        //  move it or whatever is needed.
                        SelectElement(dupElem, true);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
            {
                // We must have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line)
                {
                    // The Line copy follows the same flow as the Polygon copy, with the endpoint
                    // coordinates copied one by one.
                    MessageBoxResult result = MessageBox.Show(String.Format("Duplicate the selected Line?"), "Duplicate Line", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Line ctxElem = ctxMenu.Tag as Line;
                        Line dupElem = new Line
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1.0d,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(ctxElem.Margin.Left, ctxElem.Margin.Top, ctxElem.Margin.Right, ctxElem.Margin.Bottom)
                        };

                        // Copying X1, X2, Y1 and Y2 together with the Margin places the duplicate
                        // line on the same canvas position as the original.
                        dupElem.X1 = ctxElem.X1;
                        dupElem.X2 = ctxElem.X2;
                        dupElem.Y1 = ctxElem.Y1;
                        dupElem.Y2 = ctxElem.Y2;
                        // Each duplicate line gets its own new Guid in Tag.
                        dupElem.Tag = Guid.NewGuid();
                        // Add this to the canvas.
                        DrawingCanvas.Children.Add(dupElem);

                        // remove anything temp from the canvas
                        RemoveTempElements("TEMP");
                        // The temporary elements are cleared before the copy is selected, as in
                        // the Polygon branch.
                        RemoveTempElements("FINAL");

                        // We want to show this as selected so we can then
                        //  move it or whatever is needed.
                        SelectElement(dupElem, true);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                // We must have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                {
                    // The Ellipse copy follows the same flow as the Polygon copy.
                    MessageBoxResult result = MessageBox.Show(String.Format("Duplicate the selected Ellipse?"), "Duplicate Ellipse", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Ellipse ctxElem = ctxMenu.Tag as Ellipse;
                        Ellipse dupElem = new Ellipse
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1.0d,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(ctxElem.Margin.Left, ctxElem.Margin.Top, ctxElem.Margin.Right, ctxElem.Margin.Bottom)
                        };

                        // An ellipse's size is held in Width and Height, so these, together with
                        // the Margin, fully place the duplicate.
                        dupElem.Width = ctxElem.Width;
                        dupElem.Height = ctxElem.Height;
                        // Each duplicate ellipse gets its own new Guid in Tag.
                        dupElem.Tag = Guid.NewGuid();
                        // Add this to the canvas.
                        DrawingCanvas.Children.Add(dupElem);

                        // remove anything temp from the canvas
                        RemoveTempElements("TEMP");
                        // The temporary elements are cleared before the copy is selected, as in
                        // the other branches.
                        RemoveTempElements("FINAL");

                        // We want to show this as selected so we can then
                        //  move it or whatever is needed.
                        SelectElement(dupElem, true);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                // We must have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                {
                    // A Path is treated as an Arc in this prompt, as in the delete handler.
                    MessageBoxResult result = MessageBox.Show(String.Format("Duplicate the selected Arc?"), "Duplicate Arc", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Path ctxElem = ctxMenu.Tag as Path;
                        // The new Path gets the fixed black, thickness 1 styling used for every
                        // duplicate.
                        Path dupElem = new Path
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1.0d,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(ctxElem.Margin.Left, ctxElem.Margin.Top, ctxElem.Margin.Right, ctxElem.Margin.Bottom)
                        };

                        // This assigns the same Geometry object to both paths rather than a copy.
                        // Changing that geometry in place therefore changes both arcs, while
                        // assigning a new Data to either path leaves the other one alone.
                        dupElem.Data = ctxElem.Data;
                        // Each duplicate arc gets its own new Guid in Tag.
                        dupElem.Tag = Guid.NewGuid();
                        // Add this to the canvas.
                        DrawingCanvas.Children.Add(dupElem);

                        // remove anything temp from the canvas
                        RemoveTempElements("TEMP");
                        // The temporary elements are cleared before the copy is selected, as in
                        // the other branches.
                        RemoveTempElements("FINAL");

                        // We want to show this as selected so we can then
                        //  move it or whatever is needed.
                        SelectElement(dupElem, true);
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, sets the Tag shape's Margin to zero on all four sides, for Polygon,
        /// Line and Path. Since the shape's coordinates are offset by its Margin, this moves the
        /// shape back to its raw coordinates. There is no Ellipse branch here, so an Ellipse Tag
        /// does nothing.
        /// </summary>
        private void ResetElementMargin_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // We must have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    // The same Tag type and first-selection gate used by the other menu handlers
                    // applies before the prompt.
                    MessageBoxResult result = MessageBox.Show(String.Format("Reset the Polygon Margin?"), "Reset Polygon Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Polygon ctxElem = ctxMenu.Tag as Polygon;
                        // Thickness(0.0d) sets Left, Top, Right and Bottom all to zero.
                        ctxElem.Margin = new Thickness(0.0d);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
            {
                // We must have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line)
                {
                    // The Line branch resets the margin in the same way as the Polygon branch.
                    MessageBoxResult result = MessageBox.Show(String.Format("Reset the Line Margin?"), "Reset Line Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Line ctxElem = ctxMenu.Tag as Line;
                        // The line's X1, Y1, X2 and Y2 values are kept, so only the Margin offset
                        // is removed.
                        ctxElem.Margin = new Thickness(0.0d);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                // We must have one selected
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                {
                    // A Path is reset as an "Arc" in this prompt, like the other Path branches.
                    MessageBoxResult result = MessageBox.Show(String.Format("Reset the Arc Margin?"), "Reset Arc Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        ContextMenu ctxMenu = (sender as MenuItem).Parent as ContextMenu;
                        Path ctxElem = ctxMenu.Tag as Path;
                        // The path's Data is kept; only its Margin offset is removed.
                        ctxElem.Margin = new Thickness(0.0d);
                    }
                }
            }
        }
        /// <summary>
        /// Handles Escape, Delete and LeftShift for the tab; all other keys are ignored.
        /// </summary>
        private void OutputSitePlanTab_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Stop drawing the line
                case Key.Escape:
                    // Escape always switches back to the first tool in _tools and refreshes the
                    // cursor, even when no shape was being drawn.
                    DesignPanel.CurrentTool = _tools[0];
                    DesignPanel.CurrentTool.SetCursor(DesignPanel);
                    // The polygon branch runs only while a polygon is in progress, which
                    // startpressed signals.
                    if (PolygonToolBtn.IsChecked.GetValueOrDefault() && startpressed)
                    {
                        // Close the polygon if enough points were set
                        if (startPoint != new Point(0, 0) && endPoint != new Point(0, 0) && polycount > 2)
                        {
                            // A point at (0, 0) counts as unset here, so the polygon is closed
                            // only when both points are set and more than two points were counted.
                            // For example, polycount 3 closes the polygon, while polycount 2 drops
                            // to the else branch and discards it.
                            Console.Beep(900, 40);
                            // startPoint is appended to PolygonPoints before they are copied, so
                            // it becomes the polygon's last vertex.
                            PolygonPoints.Add(new Point(startPoint.X, startPoint.Y));
                            // This overload of CreateLine is passed DrawingCanvas, unlike the call
                            // in ExplodePolygon_Click, whose result is added to the canvas by the
                            // caller.
                            CreateLine(startPoint, endPoint, 1.0d, 1.0d, "FINAL", Brushes.DeepSkyBlue, DrawingCanvas);
                            // Setting startpressed to false and both points back to (0, 0) returns
                            // the tool to its no-shape-in-progress state.
                            startpressed = false;
                            startPoint = new Point(0, 0);
                            endPoint = new Point(0, 0);
                            // The finished polygon gets a black stroke of thickness 1, round caps
                            // and joins, a transparent fill and a fresh Guid in Tag.
                            Polygon newPoly = new Polygon
                            {
                                StrokeThickness = 1.0d,
                                Stroke = Brushes.Black,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                StrokeLineJoin = PenLineJoin.Round,
                                Fill = Brushes.Transparent,
                                Tag = Guid.NewGuid()
                            };
                            // set the Poygon Points
                            newPoly.Points = PolygonPoints.Clone();
                            // remove the temporary ovals
                            RemoveTempElements("TEMP");
                            // The "FINAL" elements, including any line tagged "FINAL", are cleared
                            // before the finished polygon is added.
                            RemoveTempElements("FINAL");
                            // No Margin is set on the new polygon, so its points are used as
                            // canvas coordinates directly.
                            DrawingCanvas.Children.Add(newPoly);
                            // The counter display is cleared because polycount is now 0 and the
                            // conditional shows an empty string for zero.
                            polycount = 0;
                            PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                            // Clearing is done after the Clone, so the new polygon keeps its own
                            // copy of the points.
                            PolygonPoints.Clear();
                        }
                        else
                        {
                            // If there are too few points or an unset point, the polygon in
                            // progress is discarded instead of closed.
                            startpressed = false;
                            startPoint = new Point(0, 0);
                            endPoint = new Point(0, 0);
                            PolygonPoints.Clear();
                        }

                        // The temporary elements are removed on both paths, whether the polygon
                        // was closed or discarded.
                        RemoveTempElements("TEMP");
                    }

                    if (PolygonToolBtn.IsChecked.GetValueOrDefault() && startpressed) startpressed = false;
                    // With the selection tool active, Escape clears the whole selection.
                    if (SelectionToolBtn.IsChecked.GetValueOrDefault()) UnSelectAll();
                    // Cancelling a line, arc, rectangle or ellipse in progress uses a lower 600 Hz
                    // beep; closing a polygon uses 900 Hz.
                    if ((LineToolBtn.IsChecked.GetValueOrDefault() || ArcToolBtn.IsChecked.GetValueOrDefault()) && startpressed)
                    {
                        startpressed = false;
                        Console.Beep(600, 40);
                        RemoveTempElements("TEMP");
                        // The helper message is cleared along with the temporary preview.
                        UtilityMsgTb.Text = string.Empty;
                    }
                    if ((RectangleToolBtn.IsChecked.GetValueOrDefault() || EllipseToolBtn.IsChecked.GetValueOrDefault()) && startpressed)
                    {
                        startpressed = false;
                        Console.Beep(600, 40);
                        RemoveTempElements("TEMP");
                        // The rectangle and ellipse cancel matches the line and arc cancel step
                        // for step.
                        UtilityMsgTb.Text = string.Empty;
                    }

                    break;

                case Key.Delete:

                    // Delete removes every selected element from the canvas without any
                    // confirmation, unlike the context-menu delete. The loop enumerates
                    // _SelectedItems and removes only from DrawingCanvas.Children.
                    foreach (UIElement item in _SelectedItems)
                        DrawingCanvas.Children.Remove(item);
                    // Any polygon move in progress is stopped before the selection is cleared,
                    // since the moved items are no longer on the canvas.
                    _MovePoly = false;
                    // if we were moving items and press delete, the items will
                    //  be removed....so we need to remove our selection references
                    UnSelectAll();

                    break;
                // and watch the LeftShift key to flip the direction of the arc
                case Key.LeftShift:
                    // Both shift flags are set on every LeftShift KeyDown and cleared only in
                    // OutputSitePlanTab_KeyUp.
                    LeftShiftButtonPressed = true;
                    _LeftShiftDown = true;
                    // The sweep direction is flipped only while an arc is being drawn; at any
                    // other time LeftShift just sets the flags.
                    if (ArcToolBtn.IsChecked.GetValueOrDefault() && startpressed)
                    {
                        // Each KeyDown toggles _SweepDir between Clockwise and Counterclockwise,
                        // and releasing the key does not toggle it back.
                        if (_SweepDir == SweepDirection.Clockwise)
                        {
                            _SweepDir = SweepDirection.Counterclockwise;
                        }
                        else
                        {
                            _SweepDir = SweepDirection.Clockwise;
                        }
                    }

                    break;

            }
        }

        /// <summary>
        /// Clears the two LeftShift flags that OutputSitePlanTab_KeyDown sets when the key is
        /// released.
        /// </summary>
        private void OutputSitePlanTab_KeyUp(object sender, KeyEventArgs e)
        {
            // Any exception raised while clearing the flags is caught and discarded, so it never
            // leaves this handler.
            try
            {
                switch (e.Key)
                {
                    // and watch the LeftShift key to flip the direction of the arc
                    case Key.LeftShift:
                        // Both flags are cleared together so that they stay in step with the
                        // KeyDown handler, which sets them together.
                        LeftShiftButtonPressed = false;
                        _LeftShiftDown = false;
                        break;

                }

            }
            catch
            {

            }

        }
    }
}
