/*
 * Opens a separate, non-modal window that previews the Path shapes of a saved canvas file. It
 * offers wheel zoom around the cursor, middle-button panning, and a status bar showing cursor
 * position and scroll offsets. ShowXamlCanvas loads the file through
 * Utilities.LoadComponent2DCanvas and copies each Path child of its Canvas into a fresh Canvas,
 * adding OUTLINE-tagged paths first. It then shifts everything so the combined geometry bounds
 * start at 10,10. The copy sits in a grid inside a ScrollViewer. The event handlers share the zoom
 * level, pan start values and original canvas size through closed-over local variables.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Holds only the static ShowXamlCanvas entry point and keeps no state between calls; each call
    /// builds its own window.
    /// </summary>
    public class XamlViewer
    {
        /// <summary>
        /// Problems found before the window appears are reported in an error message box, and the
        /// method returns without opening anything. Once the window is shown, the method returns at
        /// once and the window runs on its own.
        /// </summary>
        public static void ShowXamlCanvas(string xamlFilePath)
        {
            string playName = string.Empty;
            string playFilePath = string.Empty;

            if (string.IsNullOrEmpty(xamlFilePath) || !File.Exists(xamlFilePath))
            {
                System.Windows.MessageBox.Show($"XAML file not found: {xamlFilePath}", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            FileInfo info = new FileInfo(xamlFilePath);

            // The path is split into a file name and a folder with a trailing backslash, which are
            // the two arguments given to LoadComponent2DCanvas.
            playName = info.Name;
            playFilePath = info.Directory.FullName + "\\";

            try
            {
                // Load Component2D from the XAML file
                Component2D component2D = Utilities.LoadComponent2DCanvas(playFilePath, playName);
                if (component2D == null)
                {
                    System.Windows.MessageBox.Show("Failed to load Component2D from the XAML file.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // Only a Canvas that is the component's direct Content is accepted.
                Canvas sourceCanvas = component2D.Content as Canvas;
                if (sourceCanvas == null)
                {
                    System.Windows.MessageBox.Show("No <Canvas> element found in the Component2D.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // Create a new Canvas to display the paths
                Canvas viewerCanvas = new Canvas
                {
                    IsHitTestVisible = true, // Canvas has no background, so only its children take mouse input
                };

                // Calculate the bounding box of all paths to set the canvas size
                double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;

                // Add OUTLINE paths first
                foreach (var child in sourceCanvas.Children)
                {
                    // Only Path children are copied; other element types on the source canvas are
                    // left out. Adding OUTLINE paths in this first pass puts them earliest in
                    // Children, so without a ZIndex they are drawn beneath the paths added in the
                    // second pass.
                    if (child is System.Windows.Shapes.Path path && path.Tag?.ToString() == "OUTLINE")
                    {
                        // Only Fill, Stroke, StrokeThickness, Tag and Data carry over. Any
                        // Canvas.Left or Canvas.Top on the source path does not, so each copy is
                        // placed purely by its geometry coordinates.
                        var displayPath = new System.Windows.Shapes.Path
                        {
                            Fill = path.Fill,
                            Stroke = path.Stroke,
                            StrokeThickness = path.StrokeThickness,
                            Tag = path.Tag,
                            Data = path.Data // Reuse the same PathGeometry
                        };

                       
                        // Add ToolTip to show the Tag
                        if (displayPath.Tag != null)
                        {
                            ToolTip toolTip = new ToolTip
                            {
                                Content = $"Tag: {displayPath.Tag}"
                            };
                            displayPath.ToolTip = toolTip;
                        }

                        viewerCanvas.Children.Add(displayPath);

                        // Update bounding box
                        if (displayPath.Data != null)
                        {
                            // Geometry.Bounds is the shape's extent without stroke thickness. The
                            // four running values end as the union of all copied paths.
                            Rect bounds = displayPath.Data.Bounds;
                            minX = Math.Min(minX, bounds.Left);
                            minY = Math.Min(minY, bounds.Top);
                            maxX = Math.Max(maxX, bounds.Right);
                            maxY = Math.Max(maxY, bounds.Bottom);
                        }
                    }
                }

                // Add other paths on top of OUTLINE paths
                foreach (var child in sourceCanvas.Children)
                {
                    // Every Path not tagged OUTLINE takes this branch, including untagged ones,
                    // because a null Tag compares unequal to "OUTLINE".
                    if (child is System.Windows.Shapes.Path path && path.Tag?.ToString() != "OUTLINE")
                    {
                        var displayPath = new System.Windows.Shapes.Path
                        {
                            Fill = path.Fill,
                            Stroke = path.Stroke,
                            StrokeThickness = path.StrokeThickness,
                            Tag = path.Tag,
                            Data = path.Data // Reuse the same PathGeometry
                        };

                        // Add ToolTip to show the Tag
                        if (displayPath.Tag != null)
                        {
                            ToolTip toolTip = new ToolTip
                            {
                                Content = $"Tag: {displayPath.Tag}"
                            };
                            displayPath.ToolTip = toolTip;
                        }

                        viewerCanvas.Children.Add(displayPath);

                        // Update bounding box
                        if (displayPath.Data != null)
                        {
                            Rect bounds = displayPath.Data.Bounds;
                            minX = Math.Min(minX, bounds.Left);
                            minY = Math.Min(minY, bounds.Top);
                            maxX = Math.Max(maxX, bounds.Right);
                            maxY = Math.Max(maxY, bounds.Bottom);
                        }
                    }
                }

                // Set the canvas size based on the bounding box
                double originalCanvasWidth = 0;
                double originalCanvasHeight = 0;
                // When nothing was copied, the canvas width and height stay unset and the logged
                // original size stays 0.
                if (viewerCanvas.Children.Count > 0)
                {
                    // Adds a 10-unit margin on each side. Example: bounds from 50,30 to 250,130
                    // give a 220 by 120 canvas. Each path is then moved by -40 and -20, so the
                    // union starts at 10,10.
                    originalCanvasWidth = maxX - minX + 20;
                    originalCanvasHeight = maxY - minY + 20;
                    viewerCanvas.Width = originalCanvasWidth;
                    viewerCanvas.Height = originalCanvasHeight;

                    // Adjust positions to start at (10,10)
                    foreach (var child in viewerCanvas.Children)
                    {
                        if (child is System.Windows.Shapes.Path path)
                        {
                            double left = Canvas.GetLeft(path);
                            double top = Canvas.GetTop(path);
                            // The new paths have no Canvas.Left or Top, which read as NaN.
                            // Treating them as 0 makes the shift simply 10 minus the minimum.
                            if (double.IsNaN(left)) left = 0;
                            if (double.IsNaN(top)) top = 0;
                            Canvas.SetLeft(path, left - minX + 10);
                            Canvas.SetTop(path, top - minY + 10);
                        }
                    }
                }

                Debug.WriteLine($"Original Canvas Size: Width={originalCanvasWidth}, Height={originalCanvasHeight}");

                // Create a new window to display the viewerCanvas with ScrollViewer
                Window viewerWindow = new Window
                {
                    Title = $"XAML Viewer - {System.IO.Path.GetFileName(xamlFilePath)}",
                    Width = 800,
                    Height = 600,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };

                // Create a Grid to hold the ScrollViewer and the status bar
                Grid windowGrid = new Grid
                {
                    Margin = new Thickness(5)
                };
                // The star row gives the ScrollViewer the remaining height; the fixed 30-unit row
                // holds the status bar.
                windowGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                windowGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) }); // Status bar height

                // Create a ScrollViewer
                ScrollViewer scrollViewer = new ScrollViewer
                {
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Visible,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Visible,
                    CanContentScroll = false,
                    Background = Brushes.LightGray
                };
                // With CanContentScroll false, the offsets are in physical units, which the zoom
                // and pan arithmetic relies on.
                Grid.SetRow(scrollViewer, 0);

                // For the 800 by 600 window with a 5-unit grid margin, the ScrollViewer starts
                // 800-5-5-15 = 775 wide and 600-5-5-35-30 = 525 high. The final 30 is the status
                // bar row.
                double WOffset = 15;
                double HOffset = 35;
                // Set dimensions for ScrollViewer
                scrollViewer.Width = viewerWindow.Width - windowGrid.Margin.Left - windowGrid.Margin.Right - WOffset; // Account for margins and scrollbar
                scrollViewer.Height = viewerWindow.Height - windowGrid.Margin.Top - windowGrid.Margin.Bottom - HOffset - 30; // Account for margins, scrollbar, and status bar

                // Adjust ScrollViewer size dynamically on window resize
                viewerWindow.SizeChanged += (sender, e) =>
                {
                    // Reapplies the initial sizing formula to the new window size, so the
                    // ScrollViewer keeps pace with the window.
                    scrollViewer.Width = e.NewSize.Width - windowGrid.Margin.Left - windowGrid.Margin.Right - WOffset;
                    scrollViewer.Height = e.NewSize.Height - windowGrid.Margin.Top - windowGrid.Margin.Bottom - HOffset - 30;
                    Debug.WriteLine($"Window SizeChanged: ScrollViewer Width={scrollViewer.Width}, Height={scrollViewer.Height}");
                };

                // Wrap viewerCanvas in a Grid to ensure bounds are respected
                Grid containerGrid = new Grid();
                // The zoom transform and padded size go on this grid, not on the canvas. The
                // centered canvas sits in the grid's middle.
                containerGrid.Children.Add(viewerCanvas);
                // Center the viewerCanvas within the Grid
                viewerCanvas.HorizontalAlignment = HorizontalAlignment.Center;
                viewerCanvas.VerticalAlignment = VerticalAlignment.Center;
                scrollViewer.Content = containerGrid;


                // Create a StatusBar
                Grid statusBar = new Grid
                {
                    Height = 22,
                    Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 219, 219, 219)),
                };

                // The 22-unit bar sits in the 30-unit second row. Both StackPanels share its
                // single cell, one aligned left and one right.
                Grid.SetRow(statusBar, 1);

                // Create a StackPanel for the left part of the status bar (mouse position)
                StackPanel leftStatus = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };

                TextBlock mouseXLabel = new TextBlock
                {
                    Text = "Mouse X: 0.00",
                    FontSize = 10,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                TextBlock mouseYLabel = new TextBlock
                {
                    Text = "Mouse Y: 0.00",
                    FontSize = 10
                };

                leftStatus.Children.Add(mouseXLabel);
                leftStatus.Children.Add(mouseYLabel);

                // Create a StackPanel for the right part of the status bar (offset values)
                StackPanel rightStatus = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 5, 0)
                };

                TextBlock offsetXLabel = new TextBlock
                {
                    Text = "Offset X: 0.00",
                    FontSize = 10,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                TextBlock offsetYLabel = new TextBlock
                {
                    Text = "Offset Y: 0.00",
                    FontSize = 10
                };

                rightStatus.Children.Add(offsetXLabel);
                rightStatus.Children.Add(offsetYLabel);

                // Add left and right status panels to the status bar
                statusBar.Children.Add(leftStatus);
                statusBar.Children.Add(rightStatus);

                // Add components to the window's grid
                windowGrid.Children.Add(scrollViewer);
                windowGrid.Children.Add(statusBar);
                viewerWindow.Content = windowGrid;

                // Zoom controls
                double zoomLevel = 1.0;

                // Handle mouse wheel for zooming
                scrollViewer.PreviewMouseWheel += (sender, e) =>
                {
                    // Marking the wheel event handled stops the ScrollViewer from scrolling with
                    // it, so the wheel only zooms.
                    e.Handled = true;

                    // Get mouse position relative to the ScrollViewer
                    Point mousePosition = e.GetPosition(scrollViewer);
                    mouseXLabel.Text = $"Mouse X: {mousePosition.X:F2}";
                    mouseYLabel.Text = $"Mouse Y: {mousePosition.Y:F2}";

                    // Store previous zoom level and scroll offsets
                    double previousZoomLevel = zoomLevel;
                    double previousOffsetX = scrollViewer.HorizontalOffset;
                    double previousOffsetY = scrollViewer.VerticalOffset;

                    // Update zoom level
                    if (e.Delta > 0)
                    {
                        // Each notch multiplies or divides by 1.1, with no limit either way, and
                        // only the sign of Delta matters. Two notches in and one out go 1.0, 1.1,
                        // 1.21, then back to about 1.1.
                        zoomLevel *= 1.1; // Zoom in (10% increment)
                    }
                    else
                    {
                        zoomLevel /= 1.1; // Zoom out (10% decrement)
                    }

                    // Apply zoom using ScaleTransform
                    var scaleTransform = new ScaleTransform(zoomLevel, zoomLevel);
                    // A LayoutTransform, unlike a RenderTransform, takes part in layout. The
                    // scaled grid therefore changes the ScrollViewer's extent, and the scroll
                    // range grows with the zoom.
                    containerGrid.LayoutTransform = scaleTransform;

                    // Keep container at its unscaled size; the layout transform applies the zoom
                    containerGrid.Width = originalCanvasWidth + 400;
                    // The grid keeps the unscaled canvas size plus 400, the same value set on
                    // Loaded. That padding leaves room around the centered canvas.
                    containerGrid.Height = originalCanvasHeight + 400;

                    // Calculate scale change
                    double scaleChange = zoomLevel / previousZoomLevel;

                    // Adjust scroll offset to keep the mouse position at the same point
                    double newOffsetX = (previousOffsetX + mousePosition.X) * scaleChange - mousePosition.X;
                    // Both axes use the same rule. The content point under the cursor is offset +
                    // mouse; scaling moves it to that value times scaleChange, and subtracting the
                    // mouse position keeps it under the cursor. Example: offset 100, mouse 200,
                    // zoom in by 1.1 gives (100+200)*1.1-200 = 130.
                    double newOffsetY = (previousOffsetY + mousePosition.Y) * scaleChange - mousePosition.Y;

                    // Clamp offsets to valid ranges
                    newOffsetX = Math.Max(0, Math.Min(newOffsetX, scrollViewer.ScrollableWidth));
                    newOffsetY = Math.Max(0, Math.Min(newOffsetY, scrollViewer.ScrollableHeight));

                    scrollViewer.ScrollToHorizontalOffset(newOffsetX);
                    scrollViewer.ScrollToVerticalOffset(newOffsetY);

                    // Update offset labels
                    offsetXLabel.Text = $"Offset X: {newOffsetX:F2}";
                    offsetYLabel.Text = $"Offset Y: {newOffsetY:F2}";

                    Debug.WriteLine($"Zoom: ZoomLevel={zoomLevel}, PreviousZoomLevel={previousZoomLevel}, ScaleChange={scaleChange}, " +
                                    $"ScrollableWidth={scrollViewer.ScrollableWidth}, ScrollableHeight={scrollViewer.ScrollableHeight}, " +
                                    $"MousePositionX={mousePosition.X}, MousePositionY={mousePosition.Y}, NewOffsetX={newOffsetX}, NewOffsetY={newOffsetY}");
                };

                // Initialize scroll position to center after loading
                viewerWindow.Loaded += (sender, e) =>
                {
                    // Update container size after drawing is complete
                    containerGrid.Width = originalCanvasWidth + 400;
                    containerGrid.Height = originalCanvasHeight + 400;

                    // Calculate the exact center offset
                    double centerX = (containerGrid.Width - scrollViewer.ViewportWidth) / 2;
                    // These offsets put the middle of the padded grid in the middle of the
                    // viewport. Example: a 220-wide canvas gives a 620-wide grid, and a 500-wide
                    // viewport gives (620-500)/2 = 60. A viewport wider than the grid gives a
                    // negative value, which is clamped to 0.
                    double centerY = (containerGrid.Height - scrollViewer.ViewportHeight) / 2;

                    // Ensure non-negative offsets for small content
                    centerX = Math.Max(0, centerX);
                    centerY = Math.Max(0, centerY);

                    scrollViewer.ScrollToHorizontalOffset(centerX);
                    scrollViewer.ScrollToVerticalOffset(centerY);

                    // Update offset labels
                    offsetXLabel.Text = $"Offset X: {centerX:F2}";
                    offsetYLabel.Text = $"Offset Y: {centerY:F2}";

                    Debug.WriteLine($"Initial Scroll Position: OffsetX={centerX}, OffsetY={centerY}, " +
                                    $"ContainerGrid Width={containerGrid.Width}, Height={containerGrid.Height}");
                };

                // Middle mouse button for panning
                bool isPanning = false;
                // Pan state shared by the three mouse handlers. It holds the cursor position and
                // scroll offsets from the moment the middle button went down.
                Point startMousePosition = new Point();
                double startOffsetX = 0;
                double startOffsetY = 0;

                viewerWindow.MouseDown += (sender, e) =>
                {
                    // Only a press while the middle button is down starts panning; other buttons
                    // alone do nothing.
                    if (e.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
                    {
                        isPanning = true;
                        startMousePosition = e.GetPosition(scrollViewer);
                        startOffsetX = scrollViewer.HorizontalOffset;
                        startOffsetY = scrollViewer.VerticalOffset;
                        // Capturing the mouse keeps MouseMove and MouseUp arriving at the window
                        // while the cursor is dragged outside it.
                        viewerWindow.CaptureMouse();
                        Debug.WriteLine("Panning started");
                    }
                };

                viewerWindow.MouseMove += (sender, e) =>
                {
                    // Update mouse position in status bar
                    Point currentMousePosition = e.GetPosition(scrollViewer);
                    // The status bar tracks the cursor on every move, whether panning or not,
                    // relative to the ScrollViewer.
                    mouseXLabel.Text = $"Mouse X: {currentMousePosition.X:F2}";
                    mouseYLabel.Text = $"Mouse Y: {currentMousePosition.Y:F2}";

                    if (isPanning)
                    {
                        double deltaX = currentMousePosition.X - startMousePosition.X;
                        double deltaY = currentMousePosition.Y - startMousePosition.Y;

                        // Calculate new offsets
                        double newOffsetX = startOffsetX - deltaX;
                        // Offsets are always computed from the start values, not accumulated, and
                        // move opposite to the drag. Example: dragging 30 units right from offset
                        // 100 gives 70, so the content follows the cursor.
                        double newOffsetY = startOffsetY - deltaY;

                        // Ensure offsets stay within valid range
                        newOffsetX = Math.Max(0, Math.Min(newOffsetX, scrollViewer.ScrollableWidth));
                        newOffsetY = Math.Max(0, Math.Min(newOffsetY, scrollViewer.ScrollableHeight));

                        scrollViewer.ScrollToHorizontalOffset(newOffsetX);
                        scrollViewer.ScrollToVerticalOffset(newOffsetY);

                        // Update offset labels
                        offsetXLabel.Text = $"Offset X: {newOffsetX:F2}";
                        offsetYLabel.Text = $"Offset Y: {newOffsetY:F2}";

                        Debug.WriteLine($"Panning: DeltaX={deltaX}, DeltaY={deltaY}, NewOffsetX={newOffsetX}, NewOffsetY={newOffsetY}, " +
                                        $"ScrollableWidth={scrollViewer.ScrollableWidth}, ScrollableHeight={scrollViewer.ScrollableHeight}");
                    }
                };

                viewerWindow.MouseUp += (sender, e) =>
                {
                    // This runs on the release of any button. Panning ends only once the middle
                    // button reads released, so releasing another button while the middle one is
                    // held keeps it going.
                    if (e.MiddleButton == System.Windows.Input.MouseButtonState.Released)
                    {
                        isPanning = false;
                        viewerWindow.ReleaseMouseCapture();
                        Debug.WriteLine("Panning stopped");
                    }
                };

                // Show the new window
                viewerWindow.Show();
            }
            catch (Exception ex)
            {
                // Catches exceptions raised while loading and building the window. The event
                // handlers run later, outside this try.
                System.Windows.MessageBox.Show($"Failed to process XAML file: {ex.Message}", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
