using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesignerData;

namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// The default tool of a design canvas: a left click selects the component under the mouse. A
    /// plain click selects only that component, Ctrl+click adds it to the selection or takes it out,
    /// and a plain click on empty canvas clears the selection. On a design tab open for editing the
    /// selected component is dragged with the mouse, snapped where it is released, and the tab is
    /// brought up to date as after a keypad move (posts, dependents, attachments, pricing).
    /// </summary>
    public class ToolPointer : Tool
    {
        /// <summary>
        /// The component being dragged (null when none), its position when it was pressed and the
        /// dependents of its posts, gathered then as the keypad move gathers them before a move.
        /// </summary>
        private Component2D _draggedComponent;
        private Point _coordinatesOnClick;
        private Dictionary<Guid, Component2D> _dependentsOnClick;

        public override void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            _draggedComponent = null;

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

            PanelControl2D panel = drawingCanvas as PanelControl2D;
            if (hit != null && hit.IsSelected && panel != null)
            {
                panel.InvokeComponentSelected(hit);

                // As for the keypad move, parts move only while the tab is unlocked. Tag holds the
                // grab offset that SnapComponentIntoPosition adds to the mouse point.
                if (panel.ParentTab != null && panel.ParentTab.DesignLock == LockState.Modifiable)
                {
                    _draggedComponent = hit;
                    _coordinatesOnClick = hit.Position;
                    _dependentsOnClick = DesignTabFunctions.GetAllDependentsForPosts(panel.ParentTab, hit, new Dictionary<Guid, Component2D>(), out _);
                    hit.Tag = hit.Position - e.GetPosition(drawingCanvas);
                    drawingCanvas.CaptureMouse();
                }
            }
        }

        public override void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e)
        {
            if (_draggedComponent == null || e.LeftButton != MouseButtonState.Pressed)
                return;

            _draggedComponent.Position = e.GetPosition(drawingCanvas) + (Vector)_draggedComponent.Tag;
        }

        /// <summary>
        /// Snaps the dragged component where it is released (snapping on, as for the keypad move;
        /// Shift held on the tab gives it the height of the part it mates to) and, when it moved,
        /// runs the tab's UpdateAfterComponentMoved as the keypad move does: accessories, fillers,
        /// posts of the part and its dependents, orphaned posts, attachments (with the angle the
        /// snap left pending), pricing and the ground plane.
        /// </summary>
        public override void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (_draggedComponent == null)
                return;

            Component2D component = _draggedComponent;
            _draggedComponent = null;
            drawingCanvas.ReleaseMouseCapture();

            PanelControl2D panel = (PanelControl2D)drawingCanvas;
            bool moved = panel.SnapComponentIntoPosition(component, e.GetPosition(drawingCanvas), _coordinatesOnClick, true, panel.ParentTab.LeftShiftButtonPressed);
            // The grab offset belongs to this drag only; later snaps of the part start without it.
            component.Tag = null;
            if (moved)
                panel.ParentTab.UpdateAfterComponentMoved(component, _dependentsOnClick);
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
