using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// The "move structure" tool, the counterpart of ToolRotateStructure. Like that tool it only
    /// records where the mouse was pressed; no window makes it the current tool (they select
    /// _tools[0] or _tools[2]).
    /// </summary>
    public class ToolMoveStructure : Tool
    {
        /// <summary>
        /// Canvas coordinates of the last mouse press.
        /// </summary>
        private Point _startPoint;

        public override void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(drawingCanvas);
        }

        public override void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e)
        {
        }

        public override void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
        }

        public override void SetCursor(Canvas drawingCanvas)
        {
        }

        public override void PreviewMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
        }
    }
}
