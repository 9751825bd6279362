using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// The default tool of a design canvas: a left click selects the component under the mouse. A
    /// plain click selects only that component, Ctrl+click adds it to the selection or takes it out,
    /// and a plain click on empty canvas clears the selection.
    /// </summary>
    public class ToolPointer : Tool
    {
        public override void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            bool addToSelection = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            Component2D hit = FindComponent(drawingCanvas, e.OriginalSource as DependencyObject);

            if (!addToSelection)
            {
                foreach (Component2D component in drawingCanvas.Children.OfType<Component2D>())
                {
                    if (component != hit)
                        component.IsSelected = false;
                }
            }

            if (hit != null)
                hit.IsSelected = addToSelection ? !hit.IsSelected : true;
        }

        public override void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e)
        {
        }

        public override void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
        }

        public override void SetCursor(Canvas drawingCanvas)
        {
            drawingCanvas.Cursor = Cursors.Arrow;
        }

        public override void PreviewMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The component of the canvas that holds the clicked element, or null when the click was
        /// not on a component.
        /// </summary>
        protected static Component2D FindComponent(Canvas drawingCanvas, DependencyObject source)
        {
            while (source != null && source != drawingCanvas)
            {
                if (source is Component2D component && drawingCanvas.Children.Contains(component))
                    return component;
                source = source is Visual || source is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(source)
                    : LogicalTreeHelper.GetParent(source);
            }
            return null;
        }
    }
}
