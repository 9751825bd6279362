/*
 * Handles keyboard input and several buttons for the site plan window's 2D drawing canvas and its
 * dimension tools. Grid_KeyDown sends each key to one of three paths. If MainGrid has focus, it
 * only records modifier keys. If the drawing-canvas toggle is on, it drives the drawing tools:
 * Escape cancels shapes, Delete removes the selection, Shift sets the arc options, and two presses
 * of M move a line endpoint. Otherwise it fills the dimension point boxes and rotates components.
 * The line-group buttons edit _LineGroup, which the Delete, M-move and polygon conversion code
 * also use. LineDictionary maps "X,Y|X,Y" text keys to Line objects and is kept in step with
 * DrawingCanvas whenever lines are removed or replaced.
 */
using Amazon.Runtime.Internal;
using HtmlAgilityPack;
using Newtonsoft.Json;
using PdfSharp.Pdf.IO;
using PlayDesigner.Data_Structures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Xml.Linq;
using Orientation = System.Windows.Controls.Orientation;
using SystemColors = System.Windows.SystemColors;
using Point = System.Windows.Point;
using HelixToolkit.Wpf;
using System.Windows.Media.Animation;
using Vector = System.Windows.Vector;
using System.Windows.Ink;
using System.Windows.Xps.Serialization;
using Amazon.Runtime;
using Image = System.Windows.Controls.Image;
using System.Printing.Interop;
using Path = System.IO.Path;
using Renci.SshNet;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Asks for confirmation, then removes from SitePlan2D every SketchCanvasItem whose Tag
        /// text is exactly "AUTODIM". Other sketch items and non-sketch children are left alone.
        /// </summary>
        private void DeleteDimsBtn_Click(object sender, RoutedEventArgs e)
        {
            //check for windows in the UI thread and block until finished, otherwise active windows get closed
            Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
            // The zero-size, hidden, topmost window is shown only to own the MessageBox, and it is
            // closed as soon as the answer is known.
            win.Show();
            var res = MessageBox.Show(win, "Are you sure you want to delete All Dimensions in the Site Plan?", "Delete All Dimensions", MessageBoxButton.YesNo, MessageBoxImage.Question);
            win.Close();
            if (res == MessageBoxResult.Yes)
            {
                // Drawing tools are turned off before the dimensions are removed.
                DisableDrawingCanvasTools();
                // Matching items are gathered first and removed in a second loop, because removing
                // from Children inside the foreach would change the collection while it is being
                // enumerated.
                var TempLines = new List<SketchCanvasItem>();
                foreach (var item in SitePlan2D.Children)
                {
                    if (item is SketchCanvasItem)
                        if ((item as SketchCanvasItem).Tag.ToString() == "AUTODIM")
                            TempLines.Add(item as SketchCanvasItem);
                }
                foreach (var sketchCanvasItem in TempLines)
                {
                    SitePlan2D.Children.Remove(sketchCanvasItem);
                }
            }
        }

        /// <summary>
        /// Empties both dimension endpoint boxes. The D key reads two empty boxes as the state in
        /// which no dimension point has been picked yet.
        /// </summary>
        private void ClearDimText()
        {
            X1Y1_2D.Text = string.Empty;
            X2Y2_2D.Text = string.Empty;
        }

        private void ClearDimTbsBtn_Click(object sender, RoutedEventArgs e)
        {
            ClearDimText();
        }

        /// <summary>
        /// Point is a struct, so Pt1 and Pt2 are local copies and the caller's values change only
        /// if it uses the returned tuple. For example, (1,2),(3,4) returns ((3,4),(1,2)).
        /// </summary>
        private (Point Pt1, Point Pt2) SwapPoints(Point Pt1, Point Pt2)
        {
            var Pt1Copy = Pt1;
            Pt1 = Pt2;
            Pt2 = Pt1Copy;
            return (Pt1, Pt2);
        }

        /// <summary>
        /// Key dispatcher with three exclusive branches. The first two return early, so a key
        /// handled in MainGrid-focus or drawing-canvas mode never reaches the dimension and
        /// rotation keys at the bottom.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            // While MainGrid itself has focus, only the Shift and Ctrl state is recorded, and no
            // drawing or dimension key acts.
            if (MainGrid.IsFocused)
            {
                try
                {
                    switch (e.Key)
                    {
                        case Key.LeftShift:
                            // Two flags record the same press. The line-group buttons below reset
                            // _LeftShiftDown but not LeftShiftButtonPressed.
                            LeftShiftButtonPressed = true;
                            _LeftShiftDown = true;
                            break;
                        case Key.LeftCtrl:
                        case Key.RightCtrl:
                            // Either Ctrl key sets the flag. Nothing in this handler clears it.
                            CTRLButtonPressed = true;
                            break;
                    }
                }
                catch
                {
                }

                return;
            }

            // Drawing-canvas mode. Every key here is read against whichever tool toggle button is
            // checked.
            if (DrawingCanvasBtn.IsChecked.GetValueOrDefault())
            {
                switch (e.Key)
                {
                    case Key.Escape:
                        _textMoveActive = false;
                        // Escape first returns SitePlan2D to the first tool in _tools and its
                        // cursor, then cancels the in-progress state of each checked tool in turn.
                        SitePlan2D.CurrentTool = _tools[0];
                        SitePlan2D.CurrentTool.SetCursor(SitePlan2D);
                        if (PolygonToolBtn.IsChecked.GetValueOrDefault() && startpressed)
                        {
                            // A polygon is finished only after more than two clicks. (0,0) serves
                            // as the unset marker, because the fields are reset to new Point(), so
                            // a vertex exactly at the origin counts as unset.
                            if (startPoint != new Point(0, 0) && endPoint != new Point(0, 0) && polycount > 2)
                            {
                                // startPoint and endPoint are used here, for the closing point and
                                // the FINAL line, before they are reset just below, so this order
                                // must be kept.
                                PolygonPoints.Add(new Point(startPoint.X, startPoint.Y));
                                CreateLine(startPoint, endPoint, 1, 1, "FINAL", Brushes.DeepSkyBlue, DrawingCanvas, false);
                                startpressed = false;
                                startPoint = new Point();
                                endPoint = new Point();
                                var newPolygon = new Polygon
                                {
                                    StrokeThickness = 1, Stroke = Brushes.Black, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round, Fill = Brushes.Transparent, Tag = Guid.NewGuid()
                                };
                                // Clone gives the polygon its own PointCollection, so clearing
                                // PolygonPoints afterwards does not empty the new polygon.
                                newPolygon.Points = PolygonPoints.Clone();
                                // The TEMP preview lines and the FINAL line are removed, so only
                                // the Polygon stays on the canvas.
                                RemoveTempElements("TEMP");
                                RemoveTempElements("FINAL");
                                DrawingCanvas.Children.Add(newPolygon);
                                polycount = 0;
                                PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                                PolygonPoints.Clear();
                            }
                            else
                            {
                                // With too few points, the polygon in progress is discarded and
                                // nothing is added to the canvas.
                                startpressed = false;
                                startPoint = new Point();
                                endPoint = new Point();
                                PolygonPoints.Clear();
                                polycount = 0;
                                PolyCountTb.Text = "";
                            }
                            RemoveTempElements("TEMP");
                            ActiveToolInstructionsTb.Text = string.Empty;
                        }

                        if (PolygonToolBtn.IsChecked.GetValueOrDefault() && startpressed)
                            startpressed = false;
                        // With the selection tool, Escape simply clears the current selection.
                        if (SelectionToolBtn.IsChecked.GetValueOrDefault())
                            UnSelectAllDrawingCanvasItems();
                        // The line tool is cancelled whether or not a start point exists. The arc
                        // tools are cancelled only while placing, and the three-point arc also
                        // after its second point. secondPointSelected is cleared as well.
                        if (LineToolBtn.IsChecked.GetValueOrDefault()
                            || (ArcToolBtn.IsChecked.GetValueOrDefault() && startpressed)
                            || (Arc3ToolBtn.IsChecked.GetValueOrDefault() && (startpressed || secondPointSelected)))
                        {
                            startpressed = false;
                            secondPointSelected = false;
                            RemoveTempElements("TEMP");
                            UtilityMsgTb.Text = string.Empty;
                            ActiveToolInstructionsTb.Text = string.Empty;
                        }

                        // Rectangles and ellipses need two clicks, so Escape only matters after
                        // the first click set startpressed.
                        if ((RectangleToolBtn.IsChecked.GetValueOrDefault() || EllipseToolBtn.IsChecked.GetValueOrDefault()) && startpressed)
                        {
                            startpressed = false;
                            RemoveTempElements("TEMP");
                            UtilityMsgTb.Text = string.Empty;
                            ActiveToolInstructionsTb.Text = string.Empty;
                        }
                        break;
                    case Key.Delete:
                        // Each selected element is removed from the canvas. A Line is also dropped
                        // from LineDictionary and _LineGroup, so neither keeps a reference to an
                        // element that is no longer drawn.
                        foreach (var selectedItem in _SelectedItems)
                        {
                            if (selectedItem is Line)
                            {
                                var selectedLine = selectedItem as Line;
                                // The key is built from the raw double coordinates. A line from
                                // (10,20) to (30,40) gives "10,20|30,40", and it matches only if
                                // the entry was stored with the same text.
                                var lineKey = $"{selectedLine.X1},{selectedLine.Y1}|{selectedLine.X2},{selectedLine.Y2}";
                                if (LineDictionary.ContainsKey(lineKey))
                                    LineDictionary.Remove(lineKey);
                                if (_LineGroup.Contains(selectedLine))
                                    _LineGroup.Remove(selectedLine);
                            }
                            DrawingCanvas.Children.Remove(selectedItem);
                        }
                        _MoveObject = false;
                        // Selection is reset after the loop, not inside it, because the loop is
                        // still enumerating _SelectedItems.
                        UnSelectAllDrawingCanvasItems();
                        break;
                    case Key.LeftShift:
                        LeftShiftButtonPressed = true;
                        _LeftShiftDown = true;
                        // While an arc is being placed, each LeftShift press flips the sweep
                        // between Clockwise and Counterclockwise.
                        if (ArcToolBtn.IsChecked.GetValueOrDefault() || Arc3ToolBtn.IsChecked.GetValueOrDefault())
                            if (startpressed || secondPointSelected)
                            {
                                if (_SweepDir == SweepDirection.Clockwise)
                                    _SweepDir = SweepDirection.Counterclockwise;
                                else
                                    _SweepDir = SweepDirection.Clockwise;
                            }
                        break;
                    case Key.RightShift:
                        // Each RightShift press toggles the large-arc choice, whatever tool is
                        // checked.
                        _LargeArc = !_LargeArc;
                        break;
                    case Key.B:
                        ClearSelectedPoint();
                        break;
                    case Key.M:
                        // M works in two presses. The first press (M_Pressed false) picks the line
                        // endpoint under the mouse. The second press moves that endpoint to where
                        // the mouse is then.
                        if (!M_Pressed)
                        {
                            M_Pressed = true;
                            var mousePt = new Point();
                            // If the snap radius text is not a number, TryParse leaves snapDist at
                            // 0, so only an exact coordinate match selects an endpoint.
                            double.TryParse(SnapRadiusTb.Text.Trim(), out var snapDist);
                            var canvasLines = DrawingCanvas.Children.Cast<UIElement>().Where(child => child is Line).Select(child => child as Line);
                            foreach (var canvasLine in canvasLines)
                            {
                                // The mouse position comes from the Tags of XPos and YPos, with 0
                                // when a Tag is missing. It is re-read for each line, so every
                                // line is tested against the raw mouse point.
                                var mouseX = XPos.Tag != null ? Convert.ToDouble(XPos.Tag.ToString()) : 0;
                                var mouseY = YPos.Tag != null ? Convert.ToDouble(YPos.Tag.ToString()) : 0;
                                mousePt = new Point(mouseX, mouseY);
                                // This is a box test on both axes. With snapDist 5, mouse (102,48)
                                // and X1,Y1 = (100,50), both differences are 2, so mousePt becomes
                                // exactly (100,50). The end point is compared with rounded
                                // coordinates but snapped to the unrounded ones.
                                if (mousePt.X >= canvasLine.X1 - snapDist && mousePt.X <= canvasLine.X1 + snapDist &&
                                    mousePt.Y >= canvasLine.Y1 - snapDist && mousePt.Y <= canvasLine.Y1 + snapDist)
                                    mousePt = new Point(canvasLine.X1, canvasLine.Y1);
                                else if (mousePt.X >= Math.Round(canvasLine.X2, 0) - snapDist && mousePt.X <= Math.Round(canvasLine.X2, 0) + snapDist &&
                                         mousePt.Y >= Math.Round(canvasLine.Y2, 0) - snapDist && mousePt.Y <= Math.Round(canvasLine.Y2, 0) + snapDist)
                                    mousePt = new Point(canvasLine.X2, canvasLine.Y2);

                                // Keys are searched after every canvas line, so a later line whose
                                // snapped point matches a key overwrites the selection. After the
                                // loop, mousePt holds the value from the last canvas line.
                                foreach (var key in LineDictionary.Keys)
                                {
                                    // Each end point in the key is compared in full with
                                    // Point.ToString(). Its text depends on the current culture, so
                                    // it must stay in the same format as the dictionary keys.
                                    if (key.Split('|').Contains(mousePt.ToString()))
                                    {
                                        _SelectedKey = key;
                                        _SelectedPoint = mousePt.ToString();
                                        _SelectedLine = LineDictionary[_SelectedKey];
                                        SelectDrawingCanvasElement(Brushes.DeepSkyBlue, _SelectedLine, true);
                                        break;
                                    }
                                }
                            }

                            // If no endpoint was matched, the first press ends by clearing the
                            // selection, the TEMP marks and the picked point.
                            if (_SelectedPoint != string.Empty && _SelectedLine != null)
                            {
                                var snapPt = GetSnapPoint(_SelectedLine, snapDist, mousePt);
                                // A zero-length TEMP line at the snap point marks the picked
                                // endpoint. It is removed with the other TEMP elements when the
                                // move finishes or is cancelled.
                                CreateLine(snapPt, snapPt, 0.5, 4, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                            }
                            else
                            {
                                UnSelectAllDrawingCanvasItems();
                                RemoveTempElements("TEMP");
                                ClearSelectedPoint();
                            }
                        }
                        else if (M_Pressed && _SelectedKey != string.Empty && _SelectedPoint != string.Empty && _SelectedLine != new Line())
                        {
                            // On the second press, the target is the mouse position at that
                            // moment, taken from the same Tags as on the first press.
                            var targetX = XPos.Tag != null ? Convert.ToDouble(XPos.Tag.ToString()) : 0;
                            var targetY = YPos.Tag != null ? Convert.ToDouble(YPos.Tag.ToString()) : 0;
                            var targetPt = new Point(targetX, targetY);
                            double.TryParse(SnapRadiusTb.Text.Trim(), out var moveSnapDist);
                            // The selected line is replaced, not edited, by a copy with the same
                            // geometry and style. This lets the canvas child and its dictionary
                            // entry be swapped together below.
                            var movedLine = new Line
                            {
                                X1 = _SelectedLine.X1, Y1 = _SelectedLine.Y1, X2 = _SelectedLine.X2, Y2 = _SelectedLine.Y2, Stroke = _SelectedLine.Stroke, StrokeThickness = _SelectedLine.StrokeThickness, StrokeStartLineCap = _SelectedLine.StrokeStartLineCap, StrokeEndLineCap = _SelectedLine.StrokeEndLineCap, Opacity = _SelectedLine.Opacity, Margin = _SelectedLine.Margin, IsHitTestVisible = true, Tag = _SelectedLine.Tag
                            };
                            var newKey = string.Empty;
                            foreach (var entry in LineDictionary)
                            {
                                // Every key that contains _SelectedKey as a substring triggers
                                // this block. Each match parses _SelectedKey again, so all matches
                                // produce the same newKey.
                                if (entry.Key.Contains(_SelectedKey))
                                {
                                    var keyParts = _SelectedKey.Split('|').ToList();
                                    if (keyParts.Count == 2)
                                    {
                                        var startParts = keyParts[0].Split(',').ToList();
                                        var endParts = keyParts[1].Split(',').ToList();
                                        var lineX1 = Convert.ToDouble(startParts[0].Trim());
                                        var lineY1 = Convert.ToDouble(startParts[1].Trim());
                                        var lineX2 = Convert.ToDouble(endParts[0].Trim());
                                        var lineY2 = Convert.ToDouble(endParts[1].Trim());
                                        var selectedParts = _SelectedPoint.Split(',').ToList();
                                        var selX = Convert.ToDouble(selectedParts[0].Trim());
                                        var selY = Convert.ToDouble(selectedParts[1].Trim());
                                        // The console output only traces the values being compared
                                        // and has no effect on the result.
                                        Console.WriteLine($"X1({lineX1}),Y1({lineY1})");
                                        Console.WriteLine($"X2({lineX2}),Y2({lineY2})");
                                        Console.WriteLine($"SX2({selX}),SY2({selY})");
                                        // The start point is tested first, so on a line shorter
                                        // than the snap distance the start end always moves. For
                                        // example, picked (100,50) on (100,50)-(200,50) with
                                        // distance 5 moves X1,Y1 to the target.
                                        if (selX >= lineX1 - moveSnapDist && selX <= lineX1 + moveSnapDist && selY >= lineY1 - moveSnapDist && selY <= lineY1 + moveSnapDist)
                                        {
                                            Console.WriteLine($"{selX} >= {lineX1} - {moveSnapDist} [{lineX1 - moveSnapDist}] && {selX} <= {lineX1} + {moveSnapDist} [{lineX1 + moveSnapDist}]");
                                            Console.WriteLine($"{selY} >= {lineY1} - {moveSnapDist} [{lineY1 - moveSnapDist}] && {selY} <= {lineY1} + {moveSnapDist} [{lineY1 + moveSnapDist}]");
                                            Console.WriteLine("****** [X1,Y1] ******");
                                            movedLine.X1 = targetPt.X;
                                            movedLine.Y1 = targetPt.Y;
                                            // With snapping on, the moved end jumps to the nearest
                                            // line point that FindClosestLinePoint finds within
                                            // the distance. If it finds none, the raw mouse target
                                            // is kept.
                                            if (SnapSwitch.IsChecked.GetValueOrDefault())
                                            {
                                                var closestPt = FindClosestLinePoint(targetPt, moveSnapDist, DrawingCanvas);
                                                if (closestPt.HasValue)
                                                {
                                                    movedLine.X1 = closestPt.Value.X;
                                                    movedLine.Y1 = closestPt.Value.Y;
                                                }
                                            }
                                        }
                                        else if (selX >= lineX2 - moveSnapDist && selX <= lineX2 + moveSnapDist && selY >= lineY2 - moveSnapDist && selY <= lineY2 + moveSnapDist)
                                        {
                                            Console.WriteLine($"{selX} >= {lineX2} - {moveSnapDist} [{lineX2 - moveSnapDist}] && {selX} <= {lineX2} + {moveSnapDist} [{lineX2 + moveSnapDist}]");
                                            Console.WriteLine($"{selY} >= {lineY2} - {moveSnapDist} [{lineY2 - moveSnapDist}] && {selY} <= {lineY2} + {moveSnapDist} [{lineY2 + moveSnapDist}]");
                                            Console.WriteLine("****** [X2,Y2] ******");
                                            movedLine.X2 = targetPt.X;
                                            movedLine.Y2 = targetPt.Y;
                                            if (SnapSwitch.IsChecked.GetValueOrDefault())
                                            {
                                                var closestPt = FindClosestLinePoint(targetPt, moveSnapDist, DrawingCanvas);
                                                if (closestPt.HasValue)
                                                {
                                                    movedLine.X2 = closestPt.Value.X;
                                                    movedLine.Y2 = closestPt.Value.Y;
                                                }
                                            }
                                        }
                                        var newStart = new Point(movedLine.X1, movedLine.Y1);
                                        var newEnd = new Point(movedLine.X2, movedLine.Y2);
                                        // The new key uses Point.ToString for both ends, the same
                                        // text form the first press searches for with
                                        // mousePt.ToString().
                                        newKey = $"{newStart}|{newEnd}";
                                    }
                                }
                            }

                            // An empty newKey means no dictionary entry matched, so the original
                            // line is left as it was.
                            if (newKey != string.Empty)
                            {
                                // The old child and entry are removed before the new ones are
                                // added. Dictionary.Add throws if another line already has exactly
                                // the new key.
                                DrawingCanvas.Children.Remove(_SelectedLine);
                                LineDictionary.Remove(_SelectedKey);
                                LineDictionary.Add(newKey, movedLine);
                                DrawingCanvas.Children.Add(movedLine);
                                // Group membership moves to the replacement Line, so a later
                                // polygon conversion sees the moved geometry and not the removed
                                // element.
                                if (_LineGroup.Contains(_SelectedLine))
                                {
                                    _LineGroup.Remove(_SelectedLine);
                                    _LineGroup.Add(movedLine);
                                }
                                RemoveTempElements("TEMP");
                                DrawingCanvas.UpdateLayout();
                                UpdateLayout();
                                // Clearing the picked point ends the two-press cycle, so the next
                                // M press starts a new pick.
                                ClearSelectedPoint();
                            }
                        }
                        else
                        {
                            // An M press with only part of the pick state set resets everything,
                            // so the next press starts a new pick.
                            ClearSelectedPoint();
                            UnSelectAllDrawingCanvasItems();
                            RemoveTempElements("TEMP");
                        }
                        break;
                    case Key.V:
                        ShowVertexMarksForLines();
                        break;
                }

                return;
            }

            // Outside drawing-canvas mode, keys pick dimension points, cancel dimension modes,
            // track LeftShift and rotate the selected components.
            switch (e.Key)
            {
                case Key.D:
                    // The dimension expander is opened before the focus check, so D opens it even
                    // while a dimension box is being typed in.
                    if (!DimensionExp.IsExpanded)
                        DimensionExp.IsExpanded = true;
                    // D and C are letters. While a dimension text box has focus they count as
                    // typing, and no point is captured.
                    if (X1Y1_2D.IsFocused || X2Y2_2D.IsFocused || XY_2D.IsFocused) return;
                    // The mouse position here comes from the Content of XPos and YPos. Text that
                    // is not a number gives 0.
                    double.TryParse(XPos.Content.ToString(), out var xPos0);
                    double.TryParse(YPos.Content.ToString(), out var yPos0);
                    var SWPt0 = new Point(xPos0, yPos0);
                    if (SnapSwitch.IsChecked.GetValueOrDefault())
                    {
                        double.TryParse(SnapRadiusTb.Text.Trim(), out var dist0);
                        // Each child's GetSnapPoint gets the previous result, so a later child can
                        // move the point again, and the last child that snaps decides the point.
                        foreach (var child in DrawingCanvas.Children)
                            SWPt0 = GetSnapPoint(child, dist0, SWPt0);
                    }

                    // Each D press fills the next empty box: first box, then second box, then back
                    // to the first. Mouse (12.6,7.4) becomes "13,7". Math.Round rounds halves to
                    // even, so 12.5 gives 12.
                    if (X1Y1_2D.Text == string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        var X = Math.Round(SWPt0.X, 0).ToString();
                        var Y = Math.Round(SWPt0.Y, 0).ToString();
                        X1Y1_2D.Text = $"{X},{Y}";
                    }
                    else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        var X = Math.Round(SWPt0.X, 0).ToString();
                        var Y = Math.Round(SWPt0.Y, 0).ToString();
                        X2Y2_2D.Text = $"{X},{Y}";
                    }
                    else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text != string.Empty)
                    {
                        // When both boxes are full, the second box is emptied and the new point
                        // starts a fresh pair in the first box.
                        X2Y2_2D.Text = string.Empty;
                        X2Y2_2D.Text = string.Empty;
                        var X = Math.Round(SWPt0.X, 0).ToString();
                        var Y = Math.Round(SWPt0.Y, 0).ToString();
                        X1Y1_2D.Text = $"{X},{Y}";
                    }
                    break;
                case Key.C:
                    if (X1Y1_2D.IsFocused || X2Y2_2D.IsFocused || XY_2D.IsFocused) return;
                    double.TryParse(XPos.Content.ToString(), out var xPosc);
                    double.TryParse(YPos.Content.ToString(), out var yPosc);
                    var SWPtc = new Point(xPosc, yPosc);
                    if (SnapSwitch.IsChecked.GetValueOrDefault())
                    {
                        double.TryParse(SnapRadiusTb.Text.Trim(), out var distc);
                        foreach (var child in DrawingCanvas.Children)
                            SWPtc = GetSnapPoint(child, distc, SWPtc);
                    }

                    // Unlike D, C writes the snapped point unrounded, for example "12.6,7.4".
                    XY_2D.Text = $"{SWPtc.X},{SWPtc.Y}";
                    break;
                case Key.Escape:
                    _textMoveActive = false;
                    SitePlan2D.CurrentTool = _tools[0];
                    SitePlan2D.CurrentTool.SetCursor(SitePlan2D);
                    X1Y1_2D.Text = string.Empty;
                    X2Y2_2D.Text = string.Empty;
                    TempPt1 = new Point();
                    TempPt2 = new Point();
                    CreateDimensionPromptsBtn.Content = string.Empty;
                    CreateAlignedHDimButtonPressed = false;
                    CreateAlignedVDimButtonPressed = false;
                    CreateDimButtonPressed = false;
                    // The three dimension-mode handlers are detached. SitePlan2D_MouseDown is
                    // removed and then added, so it ends up attached only once and not duplicated
                    // if it was already attached.
                    SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                    SitePlan2D.MouseLeftButtonDown -= SitePlan2D_MouseLeftButtonDown;
                    SitePlan2D.MouseLeftButtonDown -= SitePlan2D_HDim_MouseLeftButtonDown;
                    SitePlan2D.MouseLeftButtonDown -= SitePlan2D_VDim_MouseLeftButtonDown;
                    SitePlan2D.MouseDown += SitePlan2D_MouseDown;
                    // Temporary lines tagged "TEMP" are cleared along with the reset dimension
                    // state.
                    RemoveLines("TEMP");
                    break;
                case Key.LeftShift:
                    LeftShiftButtonPressed = true;
                    _LeftShiftDown = true;
                    break;
                case Key.OemComma:
                    // Comma and period rotate the currently selected components left and right.
                    // The lookup runs on each press, so the rotation applies to whatever is
                    // selected at that moment.
                    var selectedComps0 = GetSelectedComponents();
                    RotateComponentsByDirection("Left", selectedComps0);
                    break;
                case Key.OemPeriod:
                    var selectedComps1 = GetSelectedComponents();
                    RotateComponentsByDirection("Right", selectedComps1);
                    break;
            }
        }

        /// <summary>
        /// Asks for confirmation, then empties the line group and resets the LeftShift flag. The
        /// lines stay on the canvas.
        /// </summary>
        private void RemoveAllLinesFromLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
            win.Show();
            var res = MessageBox.Show(win, "Clear the LineGroup of all Lines?", "Clear LineGroup", MessageBoxButton.YesNo, MessageBoxImage.Question);
            win.Close();
            if (res == MessageBoxResult.Yes)
            {
                _LineGroup.Clear();
                _LeftShiftDown = false;
            }
        }

        private void RemoveLineFromLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when exactly one item is selected and it is a Line. Anything else is
            // ignored without a message.
            if (_SelectedItems.Count == 1)
                if (_SelectedItems.First() is Line)
                {
                    var Selectedline = _SelectedItems.First() as Line;
                    if (_LineGroup.Contains(Selectedline))
                        _LineGroup.Remove(Selectedline);
                }
        }

        private void ShowAllLinesInLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shows the lines of the current group on the canvas.
            ShowLinesInLineGroup(true, true);
        }

        /// <summary>
        /// Adds every canvas Line not yet in the group. addedLinesCount2 counts all lines and
        /// addedLinesCount only the new ones.
        /// </summary>
        private void AddAllLinesToLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
            win.Show();
            var res = MessageBox.Show(win, "Add all Lines in DrawingCanvas to LineGroup?", "Add All Lines", MessageBoxButton.YesNo, MessageBoxImage.Question);
            win.Close();
            if (res == MessageBoxResult.Yes)
            {
                var addedLinesCount = 0;
                var addedLinesCount2 = 0;
                foreach (var child in DrawingCanvas.Children)
                { 
                    if (child is Line)
                        addedLinesCount2++;
                    if (child is Line && !_LineGroup.Contains(child as Line))
                    {
                        _LineGroup.Add(child as Line);
                        addedLinesCount++;
                    }
                }
                // The "none exist" message appears only when the canvas has no Line. If every line
                // is already in the group, the message reports "0 Lines were added".
                if (addedLinesCount2 == 0 && addedLinesCount == 0)
                    MessageBox.Show("No Lines could be added because none exist in the Site Plan Drawing Canvas.",
                    "No Lines Added");
                else
                    MessageBox.Show($"{addedLinesCount} Lines were added to the Line Group", "Lines Added");
                _LeftShiftDown = false;
            }
        }

        /// <summary>
        /// Adds the single selected Line to the group. Selections of other sizes or types are
        /// ignored, and duplicates are not added.
        /// </summary>
        private void AddLineToLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedItems.Count == 1)
                if (_SelectedItems.First() is Line)
                {
                    var Selectedline = _SelectedItems.First() as Line;
                    if (!_LineGroup.Contains(Selectedline))
                    {
                        _LineGroup.Add(Selectedline);
                    }
                }
        }

        /// <summary>
        /// Turns the line group into one Polygon. Lines are compared with whole-number coordinates.
        /// SortLines orders the points, and any unattached lines stop the conversion and are shown
        /// in red. After success, the user may delete the source lines.
        /// </summary>
        private void ConvertLineGroupToPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            UnSelectAllDrawingCanvasItems();
            RemoveTempElements("TEMP");
            RemoveTempElements("FINAL");
            if (_LineGroup.Count > 0)
            {
                var LGLines = new List<(double X1, double Y1, double X2, double Y2)>();
                foreach (var line in _LineGroup)
                {
                    double X1 = line.X1;
                    double Y1 = line.Y1;
                    double X2 = line.X2;
                    double Y2 = line.Y2;
                    // RoundPts is set true just above, so coordinates are always rounded to whole
                    // numbers, with halves rounded to even.
                    var RoundPts = true;
                    if (RoundPts)
                    {
                        X1 = Math.Round(line.X1, 0);
                        Y1 = Math.Round(line.Y1, 0);
                        X2 = Math.Round(line.X2, 0);
                        Y2 = Math.Round(line.Y2, 0);
                    }
                    var tupleLine = (X1: X1, Y1: Y1, X2: X2, Y2: Y2);
                    LGLines.Add(tupleLine);
                }
                // The group is shown before the confirmation prompt. The decline path below calls
                // RemoveTempLines and clears the selection.
                ShowLinesInLineGroup(false, false);
                Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                win.Show();
                var res = MessageBox.Show(win, "Create a new Polygon from the selected lines?", "Create Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);
                win.Close();
                if (res == MessageBoxResult.Yes)
                {
                    // Splits the rounded tuples. The first list, SelectedLines, decides which
                    // group lines are marked for removal in the loop below.
                    var (SelectedLines, RemainingLines) = GetUnattachedLines4(LGLines);
                    var _selectedLinesForRemoval = new List<Line>();
                    foreach (var item in DrawingCanvas.Children)
                    {
                        if (item is Line)
                        {
                            var l = item as Line;
                            var tl = (Math.Round(l.X1, 0), Math.Round(l.Y1, 0), Math.Round(l.X2, 0), Math.Round(l.Y2, 0));
                            // SelectedLines holds the unattached lines (GetUnattachedLines4's
                            // first list). Only group lines are marked for removal, and their
                            // coordinates are rounded the same way as SelectedLines, so a group
                            // line used for the polygon is marked and other lines are left.
                            if (_LineGroup.Contains(l) && !SelectedLines.Contains(tl))
                            {
                                l.Stroke = Brushes.DeepSkyBlue;
                                _selectedLinesForRemoval.Add(l);
                            }
                        }
                    }
                    // First() is safe because the group count was checked above. The polygon takes
                    // its stroke thickness from the first group line.
                    var polygon = new Polygon
                    {
                        Stroke = Brushes.Black, StrokeThickness = _LineGroup.First().StrokeThickness, Fill = Brushes.Transparent, StrokeStartLineCap = CurrentPenLineCap, StrokeEndLineCap = CurrentPenLineCap, Margin = new Thickness(0, 0, 0, 0)
                    };
                    // SortLines works on the Line objects themselves, not on the rounded tuples
                    // used for the removal marking.
                    var (points, unattachedLines) = SortLines(_LineGroup);
                    // If any lines are unattached, they are highlighted in red and the method
                    // returns. No polygon is added, and the group and the lines marked blue are
                    // kept.
                    if (unattachedLines != null && unattachedLines.Count > 0)
                    {
                        UnSelectAllDrawingCanvasItems();
                        foreach (var line in unattachedLines)
                            SelectDrawingCanvasElement(Brushes.Red, line, true);
                        DrawingCanvas.UpdateLayout();
                        MessageBox.Show($"Cannot convert the selected Lines to a Polygon because some of the lines are not connected.", "Convert to Polygon Failed");
                        return;
                    }

                    // Null points are reported with the same not-connected message as unattached
                    // lines.
                    if (points != null)
                    {
                        polygon.Points = points;
                        polygon.Tag = Guid.NewGuid();
                        DrawingCanvas.Children.Add(polygon);
                        Window win2 = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                        win2.Show();
                        var res2 = MessageBox.Show(win2, "Remove the lines used to create the new Polygon?", "Remove Lines", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        win2.Close();
                        if (res2 == MessageBoxResult.Yes)
                        {
                            // Only the lines marked during the canvas scan are deleted, and the
                            // group is emptied. Answering No keeps both the lines and the group.
                            foreach (var line in _selectedLinesForRemoval)
                                DrawingCanvas.Children.Remove(line);
                            _LineGroup.Clear();
                        }
                    }
                    else
                        MessageBox.Show($"Cannot convert the selected Lines to a Polygon because some of the lines are not connected.", "Convert to Polygon Failed");
                }
                else
                {
                    // Declining removes the temporary lines and highlights left from showing the
                    // group, then clears the selection.
                    RemoveTempLines();
                    RemoveTempElements("TEMP");
                    UnSelectAllDrawingCanvasItems();
                    return;
                }
            }
        }
    }
}
