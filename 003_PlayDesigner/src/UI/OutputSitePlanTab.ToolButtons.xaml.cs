/*
 * Handles the drawing-tool toolbar of the site plan tab. Clicking a tool button clears selections
 * and leftover guide lines, then leaves that tool as the only one checked, shows its name and lets
 * the drawing canvas take mouse input; a confirmed Delete All instead unchecks every tool and
 * empties the canvas. Releasing a tool runs cleanup for that tool, and once no tool remains
 * checked the canvas stops taking input. Two snapping helpers move a pointer position onto a
 * nearby vertex or endpoint of a polygon, line or path, so new drawing can start or end exactly on
 * existing geometry. The handlers share state with the rest of the class through the tool buttons'
 * checked states, the active tool text, the start point and the measure and move flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Shapes = System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputSitePlanTab.xaml
    /// </summary>
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// The sender's Tag picks the action. A sender that is neither a Button tagged Delete All
        /// nor a ToggleButton with a Tag still gets the clearing steps at the top.
        /// </summary>
        private void ToolBtn_Click(object sender, RoutedEventArgs e)
        {
            //Clear all selections the first thing with every click
            DesignPanel.ClearSelected();

            // Lines are gathered into a separate list first because removing children from
            // DesignPanel.Children while enumerating it would throw. Every Line child of
            // DesignPanel is removed, whatever drew it.
            List<Line> temp = new List<Line>();
            foreach (UIElement child in DesignPanel.Children)
            {
                if (child is Line)
                {
                    temp.Add((child as Line));
                }
            }

            foreach (Line line in temp)
            {
                DesignPanel.Children.Remove(line);
            }

            // This runs on every click, including a Delete All that the user then declines.
            RemoveTempElements("TEMP");

            //Clear button used
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag.ToString() == "Delete All")
            {
                //Check with user to confirm action
                MessageBoxResult result = MessageBox.Show("Delete all drawn elements?", "Delete Drawn Elements", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // Only a Yes answer changes anything further; on No, the clearing above has still
                // happened.
                if (result == MessageBoxResult.Yes)
                {
                    // Every tool is unchecked here, including Selection and Move, so no tool stays
                    // active over the emptied canvas.
                    TextToolBtn.IsChecked = false;
                    RectangleToolBtn.IsChecked = false;
                    EllipseToolBtn.IsChecked = false;
                    PolygonToolBtn.IsChecked = false;
                    LineToolBtn.IsChecked = false;
                    ArcToolBtn.IsChecked = false;
                    MeasureToolBtn.IsChecked = false;
                    SelectionToolBtn.IsChecked = false;
                    MoveToolBtn.IsChecked = false;

                    // With hit testing off, the drawing canvas no longer receives mouse input, and
                    // DrawingCanvasBtn is unchecked to match.
                    DrawingCanvas.IsHitTestVisible = false;
                    DrawingCanvasBtn.IsChecked = false;
                    // Only DrawingCanvas children are cleared below; DesignPanel keeps all of its
                    // children that are not Lines.
                    ActiveToolTb.Text = string.Empty;

                    //Clear all drawn objects
                    DrawingCanvas.Children.Clear();
                }
            }
            //Any other ToggleButton click
            else if (sender is ToggleButton && (sender as ToggleButton).Tag != null)
            {
                //Toggle button clicked
                ToggleButton btn = (sender as ToggleButton);
                // The tag is shown as the active tool name before the switch runs, so a tag that
                // matches no case still sets this text but changes no buttons.
                string tag = btn.Tag.ToString();
                ActiveToolTb.Text = tag;
                //Uncheck every other toggle button
                switch (tag)
                {
                    // Each drawing case unchecks every other tool and leaves the clicked button as
                    // it is. It then checks DrawingCanvasBtn and turns on hit testing so the
                    // canvas receives mouse input.
                    case "Text":
                        RectangleToolBtn.IsChecked = false;
                        EllipseToolBtn.IsChecked = false;
                        PolygonToolBtn.IsChecked = false;
                        LineToolBtn.IsChecked = false;
                        ArcToolBtn.IsChecked = false;
                        MeasureToolBtn.IsChecked = false;
                        SelectionToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        break;
                    case "Rectangle":
                        TextToolBtn.IsChecked = false;
                        EllipseToolBtn.IsChecked = false;
                        PolygonToolBtn.IsChecked = false;
                        LineToolBtn.IsChecked = false;
                        ArcToolBtn.IsChecked = false;
                        MeasureToolBtn.IsChecked = false;
                        SelectionToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        break;
                    case "Ellipse":
                        TextToolBtn.IsChecked = false;
                        RectangleToolBtn.IsChecked = false;
                        PolygonToolBtn.IsChecked = false;
                        LineToolBtn.IsChecked = false;
                        ArcToolBtn.IsChecked = false;
                        MeasureToolBtn.IsChecked = false;
                        SelectionToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        break;
                    case "Polygon":
                        TextToolBtn.IsChecked = false;
                        RectangleToolBtn.IsChecked = false;
                        EllipseToolBtn.IsChecked = false;
                        LineToolBtn.IsChecked = false;
                        ArcToolBtn.IsChecked = false;
                        MeasureToolBtn.IsChecked = false;
                        SelectionToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        break;
                    case "Line":
                        TextToolBtn.IsChecked = false;
                        RectangleToolBtn.IsChecked = false;
                        EllipseToolBtn.IsChecked = false;
                        PolygonToolBtn.IsChecked = false;
                        ArcToolBtn.IsChecked = false;
                        MeasureToolBtn.IsChecked = false;
                        SelectionToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        break;
                    case "Arc":
                        TextToolBtn.IsChecked = false;
                        RectangleToolBtn.IsChecked = false;
                        EllipseToolBtn.IsChecked = false;
                        PolygonToolBtn.IsChecked = false;
                        LineToolBtn.IsChecked = false;
                        MeasureToolBtn.IsChecked = false;
                        SelectionToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        break;
                    // Select unchecks the other tools just as the drawing tools do;
                    // SelectionToolBtn itself keeps whatever state the click gave it.
                    case "Select":
                        TextToolBtn.IsChecked = false;
                        RectangleToolBtn.IsChecked = false;
                        EllipseToolBtn.IsChecked = false;
                        LineToolBtn.IsChecked = false;
                        ArcToolBtn.IsChecked = false;
                        PolygonToolBtn.IsChecked = false;
                        MeasureToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        break;
                    case "Measure":
                        TextToolBtn.IsChecked = false;
                        RectangleToolBtn.IsChecked = false;
                        EllipseToolBtn.IsChecked = false;
                        LineToolBtn.IsChecked = false;
                        ArcToolBtn.IsChecked = false;
                        PolygonToolBtn.IsChecked = false;
                        MoveToolBtn.IsChecked = false;
                        SelectionToolBtn.IsChecked = false;
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;
                        // A WPF ToggleButton raises Click after flipping IsChecked. So
                        // _MeasurePoly becomes true when this click checked Measure and false when
                        // it unchecked it.
                        _MeasurePoly = MeasureToolBtn.IsChecked.GetValueOrDefault();
                        break;
                    case "Move":
                        // Move is the only case that branches on the button's new state. Checking
                        // Move makes it the only tool; unchecking it runs the reset in the else
                        // branch instead of enabling the canvas.
                        if (MoveToolBtn.IsChecked.GetValueOrDefault())
                        {
                            TextToolBtn.IsChecked = false;
                            RectangleToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;
                        }
                        else
                        {
                            // Resets the move anchor to a default Point (0,0), clears the move
                            // flag and selection, and blanks the tool name that was set just
                            // before the switch.
                            start = new Point();
                            _MovePoly = false;
                            UnSelectAll();
                            ActiveToolTb.Text = string.Empty;
                        }
                        break;
                }
            }
        }

        //===========================================================================
        #region Event Handlers
        #region Tool Buttons
        private void UnChecked_Click(object sender, RoutedEventArgs e)
        {
            // All nine tool buttons are listed here; DrawingCanvasBtn is not among them, so its
            // state never counts as a checked tool.
            List<ToggleButton> tools = new List<ToggleButton>() { SelectionToolBtn, TextToolBtn, RectangleToolBtn, EllipseToolBtn, PolygonToolBtn, LineToolBtn, ArcToolBtn, MoveToolBtn, MeasureToolBtn };
            // The scan stops at the first checked tool, because only whether one exists matters.
            bool hasCheckedTool = false;
            foreach (ToggleButton toggleBtn in tools)
            {
                //If a tool button is now Checked, the user is switching tools
                if (toggleBtn.IsChecked.GetValueOrDefault())
                {
                    hasCheckedTool = true;
                    break;
                }
            }

            //Unchecked a tool button
            if (sender is ToggleButton && (sender as ToggleButton).Tag != null)
            {
                //Toggle button unchecked
                ToggleButton btn = (sender as ToggleButton);
                string tag = btn.Tag.ToString();
                // Only Select, Measure and Move need cleanup. The drawing tool tags have empty
                // cases and leave everything to the shared check below.
                switch (tag)
                {
                    case "Select":
                        UnSelectAll();
                        break;
                    case "Measure":
                        UnSelectAll();
                        // Clearing _MeasurePoly undoes what ToolBtn_Click set when Measure was
                        // checked.
                        _MeasurePoly = false;
                        break;
                    case "Text":
                        break;
                    case "Line":
                        break;
                    case "Arc":
                        break;
                    case "Polygon":
                        break;
                    case "Rectangle":
                        break;
                    case "Ellipse":
                        break;
                    case "Move":
                        // Resets the move anchor to a default Point (0,0) and clears the move flag
                        // before dropping the selection.
                        start = new Point();
                        _MovePoly = false;
                        UnSelectAll();
                        break;
                }
            }

            // When no tool is left checked, the canvas returns to idle: DrawingCanvasBtn is
            // unchecked, hit testing is turned off, the selection is cleared, and
            // RemoveTempElements runs for both "TEMP" and "FINAL". Switching straight to another
            // tool skips this, so FINAL elements are not removed by a switch.
            if (!hasCheckedTool)
            {
                DrawingCanvasBtn.IsChecked = false;
                DrawingCanvas.IsHitTestVisible = false;
                UnSelectAll();
                RemoveTempElements("TEMP");
                RemoveTempElements("FINAL");
            }

            // The tool name is blanked only in the same no-tool case, so a switch keeps the text
            // that ToolBtn_Click sets.
            if (!hasCheckedTool) ActiveToolTb.Text = string.Empty;
        }
        //===========================================================================
        private Point GetToolStart(object child, double radius, Point start)
        {
            // Returns start snapped onto the first nearby vertex or endpoint of child, or start
            // unchanged if nothing is within reach or child is not a Polygon, Line or Path. The
            // test is a square, not a circle: each axis must be within radius, so a point off by
            // radius on both axes still snaps. For example, with radius 5 and a Line whose X1,Y1
            // is (100,100) at margin 0, start (104,96) becomes (100,100).
            if (child is Shapes.Polygon)
            {
                Shapes.Polygon poly = (child as Shapes.Polygon);

                // Polygon points are relative to the shape, so Margin.Left and Margin.Top are
                // added to compare them in canvas space. The loop stops at the first vertex within
                // reach.
                foreach (Point Point in poly.Points)
                {
                    if ((start.X >= (Point.X + poly.Margin.Left - radius) && start.X <= (Point.X + poly.Margin.Left + radius)) && ((start.Y >= (Point.Y + poly.Margin.Top - radius)) && (start.Y <= Point.Y + poly.Margin.Top + radius)))
                    {
                        start = new Point(Point.X + poly.Margin.Left, Point.Y + poly.Margin.Top);
                        break;
                    }
                }
            }
            else if (child is Shapes.Line)
            {
                Shapes.Line line = (child as Shapes.Line);

                // X1,Y1 is tested before X2,Y2, so when both ends are within reach the first
                // endpoint wins.
                if ((start.X >= (line.X1 + line.Margin.Left - radius) && start.X <= (line.X1 + line.Margin.Left + radius)) && ((start.Y >= (line.Y1 + line.Margin.Top - radius)) && (start.Y <= line.Y1 + line.Margin.Top + radius)))
                {
                    start = new Point(line.X1 + line.Margin.Left, line.Y1 + line.Margin.Top);
                }
                else if ((start.X >= (line.X2 + line.Margin.Left - radius)) && (start.X <= (line.X2 + line.Margin.Left + radius)) && ((start.Y >= (line.Y2 + line.Margin.Top - radius)) && (start.Y <= line.Y2 + line.Margin.Top + radius)))
                {
                    start = new Point(line.X2 + line.Margin.Left, line.Y2 + line.Margin.Top);
                }
            }
            else if (child is Shapes.Path)
            {
                Shapes.Path arc = (child as Shapes.Path);

                // Path coordinates are compared without any margin offset, and Data is read as a
                // PathGeometry. Unlike the polygon branch, this loop has no break. Each figure is
                // tested against start as already snapped by earlier figures, so a later figure
                // can move it again.
                foreach (PathFigure data in ((arc.Data as PathGeometry).Figures))
                {
                    Point arcStart = (data as PathFigure).StartPoint;
                    // The end point comes from the figure's string form: the last two
                    // comma-separated fields are parsed as X and Y. A field that does not parse
                    // leaves that coordinate at 0.
                    List<string> arcEndList = (data as PathFigure).ToString().Split(',').ToList();
                    var endStr = arcEndList[arcEndList.Count() - 2];
                    double endX;
                    double.TryParse(endStr, out endX);
                    var endStrTwo = arcEndList[arcEndList.Count() - 1];
                    double endY;
                    double.TryParse(endStrTwo, out endY);
                    Point arcEnd = new Point(endX, endY);

                    // The figure's start point is checked first, and the parsed end point only if
                    // the start did not match.
                    if ((start.X >= arcStart.X - radius && start.X <= arcStart.X + radius) && (start.Y >= arcStart.Y - radius && start.Y <= arcStart.Y + radius))
                    {
                        start = new Point(arcStart.X, arcStart.Y);
                    }
                    else if (start.X >= arcEnd.X - radius && start.X <= arcEnd.X + radius && (start.Y >= arcEnd.Y - radius && start.Y <= arcEnd.Y + radius))
                    {
                        start = new Point(arcEnd.X, arcEnd.Y);
                    }
                }
            }

            // Point is a value type, so the snap reaches the caller only through this return
            // value.
            return start;
        }
        //===========================================================================
        private Point GetToolEnd(object child, double radius, Point end)
        {
            // Applies the same snapping as GetToolStart to an end position: polygon vertices
            // first, then line X1,Y1 before X2,Y2, then each path figure's start and parsed end.
            // For example, with radius 3, a polygon at margin (10,20) with vertex (5,5) sits at
            // (15,25) in canvas space, so end (17,23) snaps to (15,25).
            if (child is Shapes.Polygon)
            {
                Shapes.Polygon poly = (child as Shapes.Polygon);

                foreach (Point Point in poly.Points)
                {
                    // Each axis is checked against the vertex shifted by the polygon's margin; the
                    // first vertex inside the square wins and ends the loop.
                    if ((end.X >= (Point.X + poly.Margin.Left - radius) && end.X <= (Point.X + poly.Margin.Left + radius)) && ((end.Y >= (Point.Y + poly.Margin.Top - radius)) && (end.Y <= Point.Y + poly.Margin.Top + radius)))
                    {
                        end = new Point(Point.X + poly.Margin.Left, Point.Y + poly.Margin.Top);
                        break;
                    }
                }
            }
            else if (child is Shapes.Line)
            {
                Shapes.Line line = (child as Shapes.Line);

                // When both ends of the line are within reach, X1,Y1 is chosen over X2,Y2.
                if ((end.X >= (line.X1 + line.Margin.Left - radius) && end.X <= (line.X1 + line.Margin.Left + radius)) && ((end.Y >= (line.Y1 + line.Margin.Top - radius)) && (end.Y <= line.Y1 + line.Margin.Top + radius)))
                {
                    end = new Point(line.X1 + line.Margin.Left, line.Y1 + line.Margin.Top);
                }
                else if ((end.X >= (line.X2 + line.Margin.Left - radius)) && (end.X <= (line.X2 + line.Margin.Left + radius)) && ((end.Y >= (line.Y2 + line.Margin.Top - radius)) && (end.Y <= line.Y2 + line.Margin.Top + radius)))
                {
                    end = new Point(line.X2 + line.Margin.Left, line.Y2 + line.Margin.Top);
                }
            }
            else if (child is Shapes.Path)
            {
                Shapes.Path arc = (child as Shapes.Path);

                // As in GetToolStart, there is no break here, so a later figure can re-snap an end
                // already moved by an earlier one.
                foreach (PathFigure data in ((arc.Data as PathGeometry).Figures))
                {
                    Point arcStart = (data as PathFigure).StartPoint;
                    // Uses the same end-point parsing as GetToolStart: the last two
                    // comma-separated fields of the figure's string form, with 0 for a field that
                    // does not parse.
                    List<string> arcEndList = (data as PathFigure).ToString().Split(',').ToList();
                    var endStr = arcEndList[arcEndList.Count() - 2];
                    double endX;
                    double.TryParse(endStr, out endX);
                    var endStrTwo = arcEndList[arcEndList.Count() - 1];
                    double endY;
                    double.TryParse(endStrTwo, out endY);
                    Point arcEnd = new Point(endX, endY);

                    if ((end.X >= arcStart.X - radius && end.X <= arcStart.X + radius) && (end.Y >= arcStart.Y - radius && end.Y <= arcStart.Y + radius))
                    {
                        end = new Point(arcStart.X, arcStart.Y);
                    }
                    else if (end.X >= arcEnd.X - radius && end.X <= arcEnd.X + radius && (end.Y >= arcEnd.Y - radius && end.Y <= arcEnd.Y + radius))
                    {
                        end = new Point(arcEnd.X, arcEnd.Y);
                    }
                }
            }

            // The caller must use this returned value; the end argument it passed in is left
            // unchanged.
            return end;
        }
        //===========================================================================
        #endregion
        #endregion
        //===========================================================================
    }
}
