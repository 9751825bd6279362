using System.Windows.Controls;
using System.Windows.Input;

namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// A tool of a 2D drawing canvas. The canvas (PanelControl2D) passes its mouse events to its
    /// current tool, and sets the tool's cursor when the tool becomes current.
    /// </summary>
    public abstract class Tool
    {
        /// <summary>
        /// Called when a mouse button is pressed on the canvas.
        /// </summary>
        /// <param name="drawingCanvas">The canvas being worked on.</param>
        /// <param name="e">The event data.</param>
        public abstract void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e);

        /// <summary>
        /// Called when the mouse moves over the canvas.
        /// </summary>
        public abstract void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e);

        /// <summary>
        /// Called when a mouse button is released over the canvas.
        /// </summary>
        public abstract void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e);

        /// <summary>
        /// Sets the canvas cursor for this tool.
        /// </summary>
        public abstract void SetCursor(Canvas drawingCanvas);

        /// <summary>
        /// Called on the tunnelling mouse press, before the canvas children see it.
        /// </summary>
        public abstract void PreviewMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e);
    }
}
