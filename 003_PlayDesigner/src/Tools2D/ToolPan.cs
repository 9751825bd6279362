using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// Pans the view: dragging with the left button scrolls the scroll viewer that holds the canvas
    /// by the distance the mouse moved.
    /// </summary>
    public class ToolPan : Tool
    {
        private ScrollViewer _scroller;
        private Point _lastPoint;
        private bool _bToolIsRunning;

        /// <summary>
        /// Starts a drag at the press point. Positions are taken relative to the scroll viewer, so
        /// they do not move with the canvas being scrolled.
        /// </summary>
        public override void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            _scroller = FindScrollViewer(drawingCanvas);
            if (_scroller == null)
                return;

            _lastPoint = e.GetPosition(_scroller);
            _bToolIsRunning = true;
            drawingCanvas.CaptureMouse();
        }

        /// <summary>
        /// Scrolls against the mouse movement, so the drawing follows the mouse.
        /// </summary>
        public override void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e)
        {
            if (!_bToolIsRunning || e.LeftButton != MouseButtonState.Pressed)
                return;

            Point point = e.GetPosition(_scroller);
            _scroller.ScrollToHorizontalOffset(_scroller.HorizontalOffset - (point.X - _lastPoint.X));
            _scroller.ScrollToVerticalOffset(_scroller.VerticalOffset - (point.Y - _lastPoint.Y));
            _lastPoint = point;
        }

        public override void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (!_bToolIsRunning)
                return;

            _bToolIsRunning = false;
            drawingCanvas.ReleaseMouseCapture();
        }

        public override void SetCursor(Canvas drawingCanvas)
        {
            drawingCanvas.Cursor = Cursors.Hand;
        }

        public override void PreviewMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The nearest scroll viewer above the canvas, or null when the canvas is not scrolled.
        /// </summary>
        private static ScrollViewer FindScrollViewer(DependencyObject element)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is ScrollViewer))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as ScrollViewer;
        }
    }
}
