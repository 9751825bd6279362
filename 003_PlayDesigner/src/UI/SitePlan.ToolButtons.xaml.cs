/*
 * Runs the drawing-canvas toolbar of the site plan window: the toggle buttons that pick a drawing
 * tool, a "Delete All" button, and a context-menu command that zeroes a shape's margin.
 * ToolBtn_Click clears the 2D plan's selection, its Line children and its "TEMP" elements. It then
 * unchecks the other tool toggles, checks DrawingCanvasBtn and turns on hit testing for
 * DrawingCanvas. UnChecked_Click does cleanup for the sender's tag and, when none of the ten tool
 * toggles is checked, turns the canvas off and removes "TEMP" and "FINAL" elements. The handlers
 * share _MeasurePoly, _MoveObject, start and _SelectedItems with the rest of the partial class,
 * and each one catches any exception and writes only its message to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using System.Windows.Interop;
using Size = System.Windows.Size;
using Shapes = System.Windows.Shapes;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The context menu's Tag holds the shape the menu was opened for. The Tag is tested as
        /// Polygon, then Line, then Path, and the reset goes ahead only if the first selected item
        /// has that same type and the user answers Yes. The margin that gets zeroed belongs to the
        /// Tag shape, not to the selected item; the selected item only has to match its type.
        /// </summary>
        private void ResetElementMargin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Shapes.Polygon)
                {
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Shapes.Polygon)
                    {
                        // A hidden, zero-size, topmost window is shown only to own the message
                        // box, so the prompt has a topmost owner; it is closed as soon as the
                        // answer comes back.
                        Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                        win.Show();
                        MessageBoxResult result = MessageBox.Show(win, "Reset the Polygon Margin?", "Reset Polygon Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            var cm = (sender as MenuItem).Parent as ContextMenu;
                            var polygon = cm.Tag as Shapes.Polygon;
                            // Thickness(0) sets all four sides to zero; the polygon's Points are
                            // left as they are.
                            polygon.Margin = new Thickness(0);
                        }
                    }
                }
                else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Shapes.Line)
                {
                    // Same flow as the polygon branch, for a Line shape.
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Shapes.Line)
                    {
                        Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                        win.Show();
                        MessageBoxResult result = MessageBox.Show(win, "Reset the Line Margin?", "Reset Line Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            var cm = (sender as MenuItem).Parent as ContextMenu;
                            var line = cm.Tag as Shapes.Line;
                            line.Margin = new Thickness(0);
                        }
                    }
                }
                else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Shapes.Path)
                {
                    // Path shapes are reached through this branch, and the prompt calls them arcs.
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Shapes.Path)
                    {
                        Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                        win.Show();
                        MessageBoxResult result = MessageBox.Show(win, "Reset the Arc Margin?", "Reset Arc Margin", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            var cm = (sender as MenuItem).Parent as ContextMenu;
                            var path = cm.Tag as Shapes.Path;
                            path.Margin = new Thickness(0);
                        }
                    }
                }
                
            }
            catch (Exception e1)
            {
                // Failures only reach the console, so the user sees no error and the margin stays
                // as it was.
                Console.WriteLine(e1.Message);
            }
        }

        /// <summary>
        /// Sets IsChecked to false on all ten tool toggles of the given window. DrawingCanvasBtn,
        /// hit testing and the status text are left alone; DisabledDrawingCanvasTools builds on
        /// this to do those too.
        /// </summary>
        private void UncheckAllDrawingCanvasTools(SitePlan siteplan3d)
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
        /// Turns drawing off completely. Tools are unchecked first, then DrawingCanvas stops taking
        /// mouse input because hit testing is off, the canvas toggle is unchecked and both status
        /// text blocks are emptied.
        /// </summary>
        private void DisabledDrawingCanvasTools(SitePlan siteplan3d)
        {
            try
            {
                UncheckAllDrawingCanvasTools(siteplan3d);

                siteplan3d.DrawingCanvas.IsHitTestVisible = false;
                siteplan3d.DrawingCanvasBtn.IsChecked = false;
                siteplan3d.ActiveToolTb.Text = string.Empty;
                siteplan3d.ActiveToolInstructionsTb.Text = string.Empty;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void ToolBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every click on a tool toggle or on the delete button starts by clearing the 2D
                // plan's selection.
                SitePlan2D.ClearSelected();

                // Lines are collected first and removed in a second loop, because removing from
                // Children while enumerating it would throw. Every Line child of SitePlan2D goes,
                // whatever it was drawn for.
                List<System.Windows.Shapes.Line> linesToRemove = new List<System.Windows.Shapes.Line>();
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is System.Windows.Shapes.Line)
                    {
                        linesToRemove.Add(child as System.Windows.Shapes.Line);
                    }
                }
                foreach (var line in linesToRemove)
                {
                    SitePlan2D.Children.Remove(line);
                }

                // This cleanup runs before the button type is checked, so even a cancelled "Delete
                // All" has already cleared these elements.
                RemoveTempElements("TEMP");

                // In WPF a ToggleButton is not a Button (both derive from ButtonBase), so this
                // branch and the toggle branch below can never both match one sender.
                if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag.ToString() == "Delete All")
                {
                    Window win = new Window { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                    win.Show();
                    MessageBoxResult result = MessageBox.Show(win, "Delete all drawn elements?", "Delete Drawn Elements", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    win.Close();

                    if (result == MessageBoxResult.Yes)
                    {
                        // Tools are switched off before the children are cleared. Clear removes
                        // every child of DrawingCanvas, not only those of one tool, and SitePlan2D
                        // is not touched here.
                        DisabledDrawingCanvasTools(this);
                        DrawingCanvas.Children.Clear();
                    }

                }
                else if (sender is ToggleButton && (sender as ToggleButton).Tag != null)
                {
                    var tbtn = sender as ToggleButton;
                    var tag = tbtn.Tag.ToString();

                    // The tag text becomes the active tool label; a toggle tagged "Rectangle"
                    // shows "Rectangle".
                    ActiveToolTb.Text = tag;

                    // Each tool case unchecks the other nine tool toggles and leaves the clicked
                    // one as WPF set it. It also checks DrawingCanvasBtn and enables hit testing.
                    // Only the Move case reads the toggle's IsChecked, so the other cases run the
                    // same way whichever way the click toggled. A tag with no case only updates
                    // the label.
                    switch (tag)
                    {
                        case "Text":
                            // Text is the one drawing tool that gets empty instruction text.
                            ActiveToolInstructionsTb.Text = "";
                            RectangleToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Rectangle":
                            // Rectangle, Ellipse, Polygon, Line, Arc and Arc3 all start with this
                            // same first-point prompt.
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            TextToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Ellipse":
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            TextToolBtn.IsChecked = false;
                            RectangleToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Polygon":
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            TextToolBtn.IsChecked = false;
                            RectangleToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Line":
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            TextToolBtn.IsChecked = false;
                            RectangleToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Arc":
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            TextToolBtn.IsChecked = false;
                            RectangleToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;

                            break;
                        case "Arc3":
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            TextToolBtn.IsChecked = false;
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
                        case "Select":
                            // Select keeps the usual unchecking and canvas enabling; only the
                            // instruction text differs.
                            ActiveToolInstructionsTb.Text = "Left Click to select, Right Click for Options";
                            TextToolBtn.IsChecked = false;
                            RectangleToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            MeasureToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;

                            break;
                        // Measure leaves the instruction text as it was before the click. It sets
                        // _MeasurePoly, which UnChecked_Click clears in its "Measure" case.
                        case "Measure":
                            TextToolBtn.IsChecked = false;
                            RectangleToolBtn.IsChecked = false;
                            EllipseToolBtn.IsChecked = false;
                            LineToolBtn.IsChecked = false;
                            ArcToolBtn.IsChecked = false;
                            Arc3ToolBtn.IsChecked = false;
                            PolygonToolBtn.IsChecked = false;
                            MoveToolBtn.IsChecked = false;
                            SelectionToolBtn.IsChecked = false;
                            DrawingCanvasBtn.IsChecked = true;
                            DrawingCanvas.IsHitTestVisible = true;
                            _MeasurePoly = true;

                            break;
                        case "Move":
                            // By the time Click is raised, WPF has already flipped IsChecked, so
                            // true here means the Move tool was just turned on.
                            if (MoveToolBtn.IsChecked == true)
                            {
                                TextToolBtn.IsChecked = false;
                                RectangleToolBtn.IsChecked = false;
                                EllipseToolBtn.IsChecked = false;
                                LineToolBtn.IsChecked = false;
                                ArcToolBtn.IsChecked = false;
                                Arc3ToolBtn.IsChecked = false;
                                PolygonToolBtn.IsChecked = false;
                                SelectionToolBtn.IsChecked = false;
                                MeasureToolBtn.IsChecked = false;

                                DrawingCanvasBtn.IsChecked = true;
                                DrawingCanvas.IsHitTestVisible = true;
                            }
                            else
                            {
                                // Turning Move off resets the drag state: start goes back to
                                // (0,0), _MoveObject to false, the selection is cleared and both
                                // labels are emptied. Unlike the other off path, DrawingCanvasBtn
                                // and hit testing are left as they are.
                                start = new Point();
                                _MoveObject = false;
                                UnSelectAllDrawingCanvasItems();
                                ActiveToolTb.Text = string.Empty;
                                ActiveToolInstructionsTb.Text = string.Empty;
                            }


                            break;

                    }
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.Message);
            }
        }

        /// <summary>
        /// Cleans up after a tool toggle is released. Cleanup for the sender's tag comes first;
        /// canvas-wide shutdown follows only when no tool is left checked.
        /// </summary>
        private void UnChecked_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The ten tool toggles are scanned and the scan stops at the first checked one.
                // The flag reads the other way from its name: true means at least one tool is
                // still checked.
                List<ToggleButton> tbIsChecked = new List<ToggleButton> { SelectionToolBtn, TextToolBtn, RectangleToolBtn, EllipseToolBtn, PolygonToolBtn, LineToolBtn, ArcToolBtn, Arc3ToolBtn, MoveToolBtn, MeasureToolBtn };
                bool unchecked_ = false;
                foreach (var tb in tbIsChecked)
                {
                    // GetValueOrDefault counts the indeterminate (null) state as unchecked.
                    if (tb.IsChecked.GetValueOrDefault())
                    {
                        unchecked_ = true;
                        break;
                    }
                }

                if (sender is ToggleButton && (sender as ToggleButton).Tag != null)
                {
                    var tbtn = sender as ToggleButton;
                    var tag = tbtn.Tag.ToString();
                    // Only "Select", "Measure" and "Move" do any work. The empty cases and any
                    // other tag, such as "Arc3", which has no case here, do nothing.
                    switch (tag)
                    {
                        case "Select":
                            UnSelectAllDrawingCanvasItems();
                            break;
                        case "Measure":
                            UnSelectAllDrawingCanvasItems();
                            // Clears the flag that ToolBtn_Click's "Measure" case set.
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
                            // Same reset as ToolBtn_Click's Move-off branch, except for the
                            // labels, which are cleared below only when no tool is left checked.
                            start = new Point();
                            _MoveObject = false;
                            UnSelectAllDrawingCanvasItems();
                            break;

                    }
                }

                // Runs when no tool is left checked: the canvas toggle is unchecked, hit testing
                // is turned off, the selection is cleared, and both "TEMP" and "FINAL" elements
                // are removed. For example, unchecking Line with nothing else checked leaves the
                // flag false and runs this block; if Select were still checked, the canvas would
                // stay live.
                if (!unchecked_)
                {
                    DrawingCanvasBtn.IsChecked = false;
                    DrawingCanvas.IsHitTestVisible = false;
                    UnSelectAllDrawingCanvasItems();
                    RemoveTempElements("TEMP");
                    RemoveTempElements("FINAL");

                }
                // The labels follow the same condition, so unchecking one tool while another is
                // still checked keeps the label that ToolBtn_Click set.
                if (!unchecked_)
                {
                    ActiveToolTb.Text = string.Empty;
                    ActiveToolInstructionsTb.Text = string.Empty;
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.Message);
            }
        }
    }
}
