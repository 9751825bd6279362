/*
 * Provides context-menu actions for shapes on the site-plan drawing canvas: offsetting a polygon,
 * exploding it into lines, and deleting, duplicating or resetting the margin of polygons, lines,
 * ellipses and arc paths, plus helpers that switch the drawing tools off. Each click handler reads
 * its target shape from the Tag of the ContextMenu that owns the clicked MenuItem. It acts only
 * when the first entry of _SelectedItems has that same shape type. The handlers share window
 * state: DrawingCanvas children, LineDictionary, _LineGroup and the in-progress drawing fields.
 * Every method catches all exceptions and only writes the message to the console.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Prompts for an offset and adds a second polygon whose points come from
        /// CalcEnlargedPolygon applied to the menu's polygon. The source polygon stays on the
        /// canvas. The new one gets a fresh Guid tag, a black 1-pixel outline and a transparent
        /// fill.
        /// </summary>
        private void OffsetPolygon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each cast in this chain follows an "is" test, so a menu whose Tag is not a
                // polygon falls through without doing anything.
                if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Polygon)
                {
                    // Only the type of the first selected item is checked; the shape that is
                    // actually offset is always the one stored in the menu Tag.
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Polygon)
                    {
                        System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                        List<FieldType> fields = new List<FieldType> 
                        {
                            new FieldType() { Name = "OffsetInches", Description = "Offset (Inches)", FieldWidth = 60, Value = "" },
                        };
                        // ShowDialog blocks until the prompt closes, so the field value read below
                        // is whatever text the user left in it.
                        UserPromptWindow pw = new UserPromptWindow("Set Polygon Offset", String.Format("Enter the offset in inches.\nNote: Setting the offset to zero\ncancels the offset."), fields, false, false, 0, 0);

                        pw.ShowDialog();

                        double _offset = 0;

                        // TryParse sets _offset to 0 on empty or non-numeric text, so a blank
                        // entry takes the same path as an explicit zero and only resets the
                        // drawing state.
                        double.TryParse(pw.Fields["OffsetInches"].Value, out _offset);

                        if (_offset != 0)
                        {
                            System.Windows.Shapes.Polygon _poly = (cm.Tag as System.Windows.Shapes.Polygon);

                            List<Vertex> _vertices = new List<Vertex>();

                            // The bounding-box extremes are seeded with 10000 and 0, so points
                            // inside that range replace them. For example, points (20,30),
                            // (120,30) and (120,90) give left 20, right 120, top 30 and bottom 90.
                            double _left = 10000;
                            double _right = 0;
                            double _top = 10000;
                            double _bottom = 0;

                            int _key = 1;
                            foreach (System.Windows.Point _p in _poly.Points)
                            {
                                if (_p.X <= _left)
                                    _left = _p.X;
                                if (_p.X > _right)
                                    _right = _p.X;
                                if (_p.Y <= _top)
                                    _top = _p.Y;
                                if (_p.Y > _bottom)
                                    _bottom = _p.Y;

                                // Vertices are numbered from 1 in point order, with Z fixed at 0.
                                _vertices.Add(new Vertex(_key, _p.X, _p.Y, 0));
                                _key++;
                            }

                            // The bounding-box corners are shifted by the polygon's Margin into
                            // canvas coordinates.
                            System.Windows.Point p1 = new System.Windows.Point(_left + _poly.Margin.Left, _top + _poly.Margin.Top);
                            System.Windows.Point p2 = new System.Windows.Point(_right + _poly.Margin.Left, _top + _poly.Margin.Top);
                            System.Windows.Point p3 = new System.Windows.Point(_right + _poly.Margin.Left, _bottom + _poly.Margin.Top);
                            System.Windows.Point p4 = new System.Windows.Point(_left + _poly.Margin.Left, _bottom + _poly.Margin.Top);

                            // A negative offset shrinks the shape, so it is accepted only when the
                            // bounding box spans at least twice its absolute value in both
                            // directions. The offset is compared directly with the box size. With
                            // the 100 by 60 box above, -30 passes and -31 fails on the height. Any
                            // positive offset is accepted.
                            if ((_offset < 0 && (_right - _left >= Math.Abs(_offset * 2)) && (_bottom - _top >= Math.Abs(_offset * 2))) || _offset > 0)
                            {
                                System.Windows.Media.PointCollection _lst = new System.Windows.Media.PointCollection();

                                List<System.Windows.Point> _points = CalcEnlargedPolygon(_poly, _offset);

                                foreach (System.Windows.Point _p in _points)
                                {
                                    _lst.Add(_p);
                                }
                                // Appending the first point again closes the ring explicitly.
                                // Because ExplodePolygonToLines walks only consecutive point
                                // pairs, this is also what gives an exploded offset polygon its
                                // closing edge.
                                _lst.Add(_points[0]);

                                // The shared drawing fields are reset so that a half-finished
                                // canvas interaction does not carry over once the new polygon is
                                // added.
                                startPoint = new System.Windows.Point();
                                endPoint = new System.Windows.Point();

                                // Reassigning _poly replaces only the local reference; the
                                // original polygon remains in DrawingCanvas.Children.
                                _poly = new System.Windows.Shapes.Polygon()
                                {
                                    StrokeThickness = 1,
                                    Stroke = Brushes.Black,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Fill = Brushes.Transparent,
                                    Tag = Guid.NewGuid(),
                                };
                                _poly.Points = _lst;
                                DrawingCanvas.Children.Add(_poly);

                                // The on-screen point counter is cleared together with its backing
                                // count.
                                polycount = 0;
                                PolyCountTb.Text = String.Empty;

                                PolygonPoints.Clear();
                                startpressed = false;
                            }
                            else
                            {
                                // A rejected negative offset draws nothing and only clears the
                                // drawing state.
                                startpressed = false;
                                startPoint = new System.Windows.Point();
                                endPoint = new System.Windows.Point();
                                PolygonPoints.Clear();
                            }
                        }
                        else
                        {
                            // A zero or unparsable offset gets the same reset, with no new shape.
                            startpressed = false;
                            startPoint = new System.Windows.Point();
                            endPoint = new System.Windows.Point();
                            PolygonPoints.Clear();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The failure is only logged, so any shape already added before the exception
                // stays on the canvas.
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Splits a polygon into one Line per consecutive pair of points, registers each line in
        /// LineDictionary, optionally adds it to the given canvas, and returns the lines. N points
        /// give N-1 lines. An edge back to the first point appears only when the point list repeats
        /// its first point at the end.
        /// </summary>
        private List<System.Windows.Shapes.Line> ExplodePolygonToLines(System.Windows.Shapes.Polygon poly, System.Windows.Controls.Canvas drawingCanvas)
        {
            List<System.Windows.Shapes.Line> _lines = new List<Line>();

            try
            {
                // The loop stops at Count-1 because each pass reads point i+1; an empty or
                // single-point polygon yields an empty list.
                for (int i = 0; i < poly.Points.Count - 1; i++)
                {
                    // Adding the Margin turns the polygon's relative points into absolute canvas
                    // positions, so each line lands where the polygon edge was shown. For example,
                    // point (10,5) with margin left 40 and top 20 becomes (50,25).
                    System.Windows.Point p1 = new System.Windows.Point(poly.Points[i].X + poly.Margin.Left, poly.Points[i].Y + poly.Margin.Top);
                    System.Windows.Point p2 = new System.Windows.Point(poly.Points[i + 1].X + poly.Margin.Left, poly.Points[i + 1].Y + poly.Margin.Top);

                    // Opacity and stroke thickness are taken from the polygon, while the colour is
                    // always black.
                    Line l1 = CreateLine(p1, p2, poly.Opacity, poly.StrokeThickness, "LINE", Brushes.Black);

                    string key1 = String.Format("{0},{1}", p1.X, p1.Y);
                    string key2 = String.Format("{0},{1}", p2.X, p2.Y);

                    // The key has the form "x1,y1|x2,y2" and keeps the direction, so the same
                    // segment walked the other way produces a different key.
                    string key = String.Format("{0}|{1}", key1, key2);

                    // When the key already exists, the Line stored earlier is kept; the new Line
                    // is still drawn and returned.
                    if (!LineDictionary.ContainsKey(key))
                        LineDictionary.Add(key, l1);

                    // Passing a null canvas lets a caller build and register the lines without
                    // showing them.
                    if (drawingCanvas != null)
                        drawingCanvas.Children.Add(l1);

                    _lines.Add(l1);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // If an exception occurs, the lines built before the failure are still returned.
            return _lines;
        }

        /// <summary>
        /// After a Yes confirmation, replaces the menu's polygon with its edge lines. The lines are
        /// added to the canvas through ExplodePolygonToLines first, and then the polygon is
        /// removed.
        /// </summary>
        private void ExplodePolygon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Polygon)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Polygon)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Explode the selected Polygon into Lines?"), "Explode Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Polygon poly = (cm.Tag as System.Windows.Shapes.Polygon);

                            List<System.Windows.Shapes.Line> _lines = ExplodePolygonToLines(poly, DrawingCanvas);

                            // Only the polygon leaves the canvas; the lines added above and their
                            // LineDictionary entries stay in place.
                            DrawingCanvas.Children.Remove(poly);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Deletes the menu's target after a Yes confirmation. There is one branch per shape type
        /// (polygon, line, ellipse, arc path), tried in that order through else-if, so only the
        /// first matching Tag type runs. A Tag of any other type does nothing.
        /// </summary>
        private void DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Polygon)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Polygon)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Delete the selected Polygon?"), "Delete Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Polygon poly = (cm.Tag as System.Windows.Shapes.Polygon);

                            // Removing the shape from Children takes it off screen; no other
                            // collection is updated for polygons.
                            DrawingCanvas.Children.Remove(poly);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Line)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Line)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Delete the selected Line?"), "Delete Line", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Line poly = (cm.Tag as System.Windows.Shapes.Line);

                            DrawingCanvas.Children.Remove(poly);

                            // Lines are also tracked in _LineGroup, so a deleted line is removed
                            // there too, and the group never keeps a line that is no longer on the
                            // canvas.
                            if (_LineGroup.Contains(poly))
                                _LineGroup.Remove(poly);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Ellipse)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Ellipse)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Delete the selected Ellipse?"), "Delete Ellipse", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Ellipse poly = (cm.Tag as System.Windows.Shapes.Ellipse);

                            DrawingCanvas.Children.Remove(poly);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Path)
                {
                    // Arcs are held as Path elements, which is why this branch tests for Path
                    // while its prompt says "Arc".
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Path)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Delete the selected Arc?"), "Delete Arc", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Path poly = (cm.Tag as System.Windows.Shapes.Path);

                            DrawingCanvas.Children.Remove(poly);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Duplicates the menu's target after confirmation, for a polygon, line, ellipse or arc
        /// path. The copy has the same Margin and geometry, so it lands exactly over the original.
        /// Its style is always reset to a black 1-pixel stroke, a transparent fill and round caps,
        /// whatever the source used. A new Guid Tag tells it apart from the source.
        /// </summary>
        private void DuplicateElement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Polygon)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Polygon)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Duplicate the selected Polygon?"), "Duplicate Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Polygon s = (cm.Tag as System.Windows.Shapes.Polygon);

                            // Points.Clone() gives the copy its own point collection, so later
                            // edits to the duplicate's points leave the source unchanged.
                            Polygon poly = new Polygon()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                Fill = Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(s.Margin.Left, s.Margin.Top, s.Margin.Right, s.Margin.Bottom),
                                Points = s.Points.Clone(),
                                Tag = Guid.NewGuid(),
                            };

                            // The copy is added first, then the TEMP and FINAL helper elements are
                            // cleared, and only then is the copy selected. That order leaves the
                            // selection highlight on the new shape and not among removed markers.
                            DrawingCanvas.Children.Add(poly);
                            RemoveTempElements("TEMP");
                            RemoveTempElements("FINAL");
                            SelectDrawingCanvasElement(Brushes.DeepSkyBlue, poly, true);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Line)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Line)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Duplicate the selected Line?"), "Duplicate Line", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Line l = (cm.Tag as System.Windows.Shapes.Line);

                            // The line copy takes its endpoints and margin from the source, but
                            // not its stroke brush or thickness.
                            Line line = new Line()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                Fill = Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(l.Margin.Left, l.Margin.Top, l.Margin.Right, l.Margin.Bottom),
                                X1 = l.X1,
                                X2 = l.X2,
                                Y1 = l.Y1,
                                Y2 = l.Y2,
                                Tag = Guid.NewGuid(),
                            };

                            DrawingCanvas.Children.Add(line);
                            RemoveTempElements("TEMP");
                            RemoveTempElements("FINAL");
                            SelectDrawingCanvasElement(Brushes.DeepSkyBlue, line, true);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Ellipse)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Ellipse)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Duplicate the selected Ellipse?"), "Duplicate Ellipse", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Ellipse ell = (cm.Tag as System.Windows.Shapes.Ellipse);

                            // The ellipse copy takes Width and Height from the source; any other
                            // sizing set on the source is not carried over.
                            Ellipse ellipse = new Ellipse()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                Fill = Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(ell.Margin.Left, ell.Margin.Top, ell.Margin.Right, ell.Margin.Bottom),
                                Width = ell.Width,
                                Height = ell.Height,
                                Tag = Guid.NewGuid(),
                            };

                            DrawingCanvas.Children.Add(ellipse);
                            RemoveTempElements("TEMP");
                            RemoveTempElements("FINAL");
                            SelectDrawingCanvasElement(Brushes.DeepSkyBlue, ellipse, true);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Path)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Path)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Duplicate the selected Arc?"), "Duplicate Arc", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Path path = (cm.Tag as System.Windows.Shapes.Path);

                            // Data = path.Data assigns the same Geometry object to both paths
                            // instead of a copy, so a change made to that geometry through one
                            // path shows on both.
                            Path _path = new Path()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                Fill = Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(path.Margin.Left, path.Margin.Top, path.Margin.Right, path.Margin.Bottom),
                                Data = path.Data,
                                Tag = Guid.NewGuid(),
                            };

                            DrawingCanvas.Children.Add(_path);
                            RemoveTempElements("TEMP");
                            RemoveTempElements("FINAL");
                            SelectDrawingCanvasElement(Brushes.DeepSkyBlue, _path, true);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// After confirmation, sets the Margin of a polygon, line or arc path to zero; ellipses
        /// have no branch here. The shape's coordinates are measured from its margin, so the shape
        /// shifts back by the margin amount. A polygon point (10,5) with margin left 40 and top 20
        /// moves from (50,25) on the canvas to (10,5).
        /// </summary>
        private void ResetElementMargin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Polygon)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Polygon)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Reset the Polygon Margin?"), "Reset Polygon Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Polygon poly = (cm.Tag as System.Windows.Shapes.Polygon);

                            // new Thickness(0) sets all four sides to zero, including Right and
                            // Bottom.
                            poly.Margin = new Thickness(0);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Line)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Line)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Reset the Line Margin?"), "Reset Line Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Line poly = (cm.Tag as System.Windows.Shapes.Line);

                            poly.Margin = new Thickness(0);
                        }
                    }
                }
                else if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is System.Windows.Shapes.Path)
                {
                    if ((_SelectedItems.Count > 0) && _SelectedItems.First() is System.Windows.Shapes.Path)
                    {
                        MessageBoxResult confirmMsg = System.Windows.MessageBox.Show(String.Format("Reset the Arc Margin?"), "Reset Arc Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirmMsg == MessageBoxResult.Yes)
                        {
                            System.Windows.Controls.ContextMenu cm = (sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu;

                            System.Windows.Shapes.Path poly = (cm.Tag as System.Windows.Shapes.Path);

                            poly.Margin = new Thickness(0);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Sets IsChecked to false on the ten tool toggle buttons of the window that is passed in,
        /// so no drawing tool appears active. It acts on the siteplan3d argument, which need not be
        /// this instance.
        /// </summary>
        private void UncheckAllDrawingCanvasTools(SitePlan3D siteplan3d)
        {
            try
            {
                siteplan3d.TextToolBtn.IsChecked = false;
                siteplan3d.RectangleToolBtn.IsChecked = false;
                siteplan3d.EllipseToolBtn.IsChecked = false;
                siteplan3d.PolygonToolBtn.IsChecked = false;
                siteplan3d.LineToolBtn.IsChecked = false;
                siteplan3d.ArcToolBtn.IsChecked = false;
                siteplan3d.Arc3ToolBtn.IsChecked = false;
                siteplan3d.MeasureToolBtn.IsChecked = false;
                siteplan3d.SelectionToolBtn.IsChecked = false;
                siteplan3d.MoveToolBtn.IsChecked = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Turns canvas editing off by unchecking every tool, stopping the canvas from receiving
        /// hits, unchecking the canvas toggle, and clearing the active-tool name and its
        /// instructions.
        /// </summary>
        private void DisabledDrawingCanvasTools(SitePlan3D siteplan3d)
        {
            try
            {
                UncheckAllDrawingCanvasTools(siteplan3d);

                // With IsHitTestVisible false, the canvas and all its children receive no mouse
                // input, so clicks reach whatever lies beneath them.
                siteplan3d.DrawingCanvas.IsHitTestVisible = false;
                siteplan3d.DrawingCanvasBtn.IsChecked = false;

                siteplan3d.ActiveToolTb.Text = String.Empty;
                siteplan3d.ActiveToolInstructionsTb.Text = String.Empty;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

    }
}
