/*
 * Handles the drawing tool buttons of a window that holds a 2D site plan and a drawing canvas.
 * ToolBtn_Click first strips selection, plain Line shapes and "TEMP" elements from the plan. It
 * then either clears the whole drawing canvas after a Yes/No prompt, or makes the clicked tool the
 * only checked tool, turns on canvas input and shows the tool name and its instructions.
 * UnChecked_Click resets the state tied to the tool being released. When no tool in its list is
 * still checked, it turns canvas input off and removes "TEMP" and "FINAL" elements. Both handlers
 * share the class fields _MeasurePoly, _MoveObject and start, and each writes any exception to the
 * console instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared click handler for the tool buttons; what it does is chosen by the sender's type
        /// and its Tag string, so a Tag that matches no case below only changes the tool label.
        /// </summary>
        private void ToolBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SitePlan2D.ClearSelected();

                // The Line shapes are copied into a separate list first, because removing items
                // from Children while enumerating that same collection would invalidate the
                // enumerator and throw.
                List<System.Windows.Shapes.Line> _TempSelectionList = new List<System.Windows.Shapes.Line>();
                // Only children that are Line shapes are taken; every other kind of child stays on
                // SitePlan2D.
                foreach (var item in this.SitePlan2D.Children)
                    if (item is System.Windows.Shapes.Line)
                        _TempSelectionList.Add(item as System.Windows.Shapes.Line);

                foreach (var item in _TempSelectionList)
                    this.SitePlan2D.Children.Remove(item);

                // This cleanup runs on every click, before the sender is examined, so starting any
                // tool or choosing "Delete All" begins without leftover "TEMP" elements.
                this.RemoveTempElements("TEMP");

                // This branch needs a Button, not a ToggleButton; ToggleButton derives from
                // ButtonBase rather than Button, so the tool toggles never reach it even if a Tag
                // matches.
                if (sender is Button == true && (sender as Button).Tag != null && (sender as Button).Tag.ToString() == "Delete All")
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("Delete all drawn elements?", "Delete Drawn Elements", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // On No, nothing more happens here; the selection and line cleanup above has
                    // already run.
                    if (result == MessageBoxResult.Yes)
                    {
                        // Called before the clear, and only after the user confirms with Yes.
                        this.DisabledDrawingCanvasTools(this);

                        // Clear removes every child of DrawingCanvas, not only the ones the tools
                        // drew in this session.
                        this.DrawingCanvas.Children.Clear();
                    }
                }
                else if (sender is System.Windows.Controls.Primitives.ToggleButton == true && (sender as System.Windows.Controls.Primitives.ToggleButton).Tag != null) // Called ToolButtons
                {
                    System.Windows.Controls.Primitives.ToggleButton tBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
                    string path = tBtn.Tag.ToString();

                    // The raw Tag is shown as the active tool name, e.g. "Arc3" for the 3-point
                    // arc tool.
                    this.ActiveToolTb.Text = path;

                    // Each case unchecks every other tool toggle and leaves the clicked one as WPF
                    // toggled it, so at most one tool stays checked; the canvas toggle is checked
                    // and canvas hit testing turned on so the canvas gets mouse input.
                    switch (path)
                    {
                        case "Text": // Text Tool
                            // The Text tool shows no instructions, so any text left by the
                            // previous tool is cleared.
                            this.ActiveToolInstructionsTb.Text = "";

                            this.RectangleToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            // Hit testing must be on, or the canvas would let mouse clicks pass
                            // through and the tool could not take points.
                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Line": // Line Tool
                            this.ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";

                            this.TextToolBtn.IsChecked = false;
                            this.RectangleToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Arc3": // 3Pt Arc Tool
                            this.ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";

                            this.TextToolBtn.IsChecked = false;
                            this.RectangleToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Move": // Move Tool
                            // A ToggleButton raises Click both when it becomes checked and when it
                            // becomes unchecked, so IsChecked tells whether this click turned Move
                            // on or off.
                            if (this.MoveToolBtn.IsChecked == true)
                            {
                                this.TextToolBtn.IsChecked = false;
                                this.RectangleToolBtn.IsChecked = false;
                                this.EllipseToolBtn.IsChecked = false;
                                this.LineToolBtn.IsChecked = false;
                                this.ArcToolBtn.IsChecked = false;
                                this.Arc3ToolBtn.IsChecked = false;
                                this.PolygonToolBtn.IsChecked = false;
                                this.SelectionToolBtn.IsChecked = false;
                                this.MeasureToolBtn.IsChecked = false;

                                this.DrawingCanvasBtn.IsChecked = true;
                                this.DrawingCanvas.IsHitTestVisible = true;
                            }
                            else
                            {
                                // new Point() is (0,0), which resets the stored move origin when
                                // Move is turned off.
                                this.start = new Point();
                                // Clearing the flag together with the origin ends any move in
                                // progress, so neither value is kept for a later move.
                                this._MoveObject = false;

                                this.UnSelectAllDrawingCanvasItems();

                                // Both labels are emptied because no tool is active after Move is
                                // turned off; the other tool buttons are left as they were.
                                this.ActiveToolTb.Text = string.Empty;
                                this.ActiveToolInstructionsTb.Text = string.Empty;
                            }

                            break;
                        case "Ellipse": // Ellipse Tool
                            this.ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";

                            this.TextToolBtn.IsChecked = false;
                            this.RectangleToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Polygon": // Polygon Tool
                            this.ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            
                            this.TextToolBtn.IsChecked = false;
                            this.RectangleToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                        // Unlike the drawing tools, Measure sets no instructions text, so
                        // ActiveToolInstructionsTb keeps whatever the previous tool wrote.
                        case "Measure": // Measure Poly Tool
                            this.TextToolBtn.IsChecked = false;
                            this.RectangleToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            // The flag stays true until the Measure case in UnChecked_Click sets
                            // it back to false.
                            this._MeasurePoly = true; // polygon measuring operation on

                            break;
                        case "Rectangle": // Rect Tool
                            this.ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";

                            this.TextToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Arc": // 2Pt Arc Tool
                            this.ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";

                            this.TextToolBtn.IsChecked = false;
                            this.RectangleToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.SelectionToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Select": // Selection Tool
                            // Select is the only tool whose instructions mention right click.
                            this.ActiveToolInstructionsTb.Text = "Left Click to select, Right Click for Options";

                            this.TextToolBtn.IsChecked = false;
                            this.RectangleToolBtn.IsChecked = false;
                            this.EllipseToolBtn.IsChecked = false;
                            this.LineToolBtn.IsChecked = false;
                            this.ArcToolBtn.IsChecked = false;
                            this.Arc3ToolBtn.IsChecked = false;
                            this.PolygonToolBtn.IsChecked = false;
                            this.MeasureToolBtn.IsChecked = false;
                            this.MoveToolBtn.IsChecked = false;

                            this.DrawingCanvasBtn.IsChecked = true;
                            this.DrawingCanvas.IsHitTestVisible = true;

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is only written to the console, so a failure partway through can
                // leave some buttons already unchecked and others not.
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Handles a tool toggle being released; it first decides whether any tool is still active
        /// and then undoes the state of the released tool.
        /// </summary>
        private void UnChecked_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // These are the ten tool toggles taken into account; DrawingCanvasBtn is not in
                // the list, so its own state never keeps the canvas active.
                List<System.Windows.Controls.Primitives.ToggleButton> toggleBtns = new List<System.Windows.Controls.Primitives.ToggleButton>()
                {
                    this.SelectionToolBtn,
                    this.TextToolBtn,
                    this.RectangleToolBtn,
                    this.EllipseToolBtn,
                    this.PolygonToolBtn,
                    this.LineToolBtn,
                    this.ArcToolBtn,
                    this.Arc3ToolBtn,
                    this.MoveToolBtn,
                    this.MeasureToolBtn,
                };

                // Stays false only if none of the listed toggles is checked when this handler
                // runs.
                bool CanDisplayEditSelected = false;

                // Check if any tool activated
                foreach (System.Windows.Controls.Primitives.ToggleButton toggleBtn in toggleBtns)
                {
                    // IsChecked is a nullable bool, so an indeterminate (null) state counts as not
                    // checked here.
                    if (toggleBtn.IsChecked == true)
                    {
                        CanDisplayEditSelected = true;

                        // One checked tool is enough, so the loop stops at the first one found.
                        break;
                    }
                }

                // Tool-specific reset by Tag; Text, Line and any unmatched Tag fall through with
                // no reset of their own.
                if (sender is System.Windows.Controls.Primitives.ToggleButton == true && (sender as System.Windows.Controls.Primitives.ToggleButton).Tag != null)
                {
                    System.Windows.Controls.Primitives.ToggleButton tBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
                    string path = tBtn.Tag.ToString();

                    switch (path)
                    {
                        case "Text": // Text Tool
                            break;
                        case "Line": // Line Tool
                            break;
                        case "Measure": // Measure Poly Tool
                            // Items selected during measuring are deselected before the measuring
                            // flag is turned off.
                            this.UnSelectAllDrawingCanvasItems();
                            this._MeasurePoly = false; // polygon measuring operation off
                            break;
                        case "Move": // Move Tool
                            // Same reset as the Move-off path in ToolBtn_Click: origin back to
                            // (0,0) and the move flag cleared.
                            this.start = new Point();
                            this._MoveObject = false;

                            this.UnSelectAllDrawingCanvasItems();

                            break;
                        case "Select": // Selection Tool
                            this.UnSelectAllDrawingCanvasItems();

                            break;
                        default:
                            break;
                    }
                }

                // Runs only when no listed tool is checked. For example, unchecking Line while no
                // other tool is on clears everything below; if another tool is still checked, the
                // canvas stays active and its elements stay.
                if (CanDisplayEditSelected == false)
                {
                    this.DrawingCanvasBtn.IsChecked = false;
                    this.DrawingCanvas.IsHitTestVisible = false;
                    this.UnSelectAllDrawingCanvasItems();

                    this.RemoveTempElements("TEMP");
                    // Besides the "TEMP" elements that ToolBtn_Click also clears, "FINAL" elements
                    // are removed here, but only once no tool is active.
                    this.RemoveTempElements("FINAL");
                }

                // Same condition as the block above; the tool name and instructions are cleared
                // only when no tool remains checked, so an active tool keeps its labels.
                if (CanDisplayEditSelected == false)
                {
                    this.ActiveToolTb.Text = string.Empty;
                    this.ActiveToolInstructionsTb.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // As in ToolBtn_Click, exceptions are logged to the console and the canvas may be
                // left partly reset.
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
