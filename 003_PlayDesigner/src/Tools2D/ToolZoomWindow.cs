/*
 * Lets the user drag a translucent rectangle on the canvas and then zooms the enclosing tab to
 * that rectangle. OnMouseDown sets the running flag, records the press point and adds a zero-size
 * Border there; OnMouseMove stretches that Border while the flag is set; OnMouseUp clears the
 * flag, reads the rectangle's corners, passes them to the parent tab's ZoomWindow and removes the
 * Border. The three fields are the state shared across these calls, so a press must come first for
 * the rectangle to exist.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Properties;
using PlayDesigner.UI;
using PlayDesigner.Utilities;

namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// Класс "Выделить окном и приблизить".
    /// </summary>
    class ToolZoomWindow : Tool
    {
        /// <summary>
        /// True only between a press and the matching release; it decides whether a move resizes
        /// the rectangle or removes a leftover one.
        /// </summary>
        private bool _bToolIsRunning;
        private Border _windowToZoom;
        /// <summary>
        /// Corner where the drag began; it stays fixed while the opposite corner follows the mouse.
        /// </summary>
        private Point _basePoint;

        /// <summary>
        /// Метод, вызываемый при нажатии кнопки мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        /// <param name="e">Данные о событии.</param>
        public override void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            _bToolIsRunning = true;
            _basePoint = e.GetPosition(drawingCanvas);

            // The SkyBlue background brush instance is also how the move and release handlers
            // later find this Border, since they compare brushes by reference.
            _windowToZoom = new Border { Width = 0, Height = 0, Background = Brushes.SkyBlue, BorderBrush = new SolidColorBrush(Colors.SkyBlue), Opacity = 0.7, BorderThickness = new Thickness(1) };
            Canvas.SetTop(_windowToZoom, _basePoint.Y);
            Canvas.SetLeft(_windowToZoom, _basePoint.X);

            drawingCanvas.Children.Add(_windowToZoom);
        }


        /// <summary>
        /// Метод, вызываемый при перемещении мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        /// <param name="e">Данные о событии.</param>
        public override void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e)
        {
            // Example: base (100,50), mouse (60,80) gives a=-40, b=30, so Left becomes 60, Top
            // stays 50, Width 40 and Height 30, covering x 60..100 and y 50..80.
            if (_bToolIsRunning)
            {
                Point mousePoint = e.GetPosition(drawingCanvas);

                double a = mousePoint.X - _basePoint.X;
                double b = mousePoint.Y - _basePoint.Y;

                // When dragging left or up, the top-left corner moves to the mouse so that Width
                // and Height can stay non-negative.
                if (a < 0)
                {
                    Canvas.SetLeft(_windowToZoom, mousePoint.X);
                }

                if (b < 0)
                {
                    Canvas.SetTop(_windowToZoom, mousePoint.Y);
                }

                _windowToZoom.Width = Math.Abs(a);
                _windowToZoom.Height = Math.Abs(b);
            }
            else
            {
                // Without a drag in progress, the first Border with the SkyBlue brush is removed;
                // the empty UIElement is what Remove receives when none matches.
                UIElement dragObject = new UIElement();
                foreach (UIElement child in drawingCanvas.Children)
                {
                    if (child is Border)
                    {
                        Border childToCheck = child as Border;
                        if (childToCheck.Background == Brushes.SkyBlue)
                        {
                            dragObject = childToCheck;
                            break;
                        }
                    }
                }

                drawingCanvas.Children.Remove(dragObject);
            }
        }


        /// <summary>
        /// Метод, вызываемый при подъеме кнопки мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        /// <param name="e">Данные о событии.</param>
        public override void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (_bToolIsRunning)
            {
                _bToolIsRunning = false;
                // Top-left and bottom-right corners of the dragged rectangle, e.g. (60,50) and
                // (100,80) for the example above.
                Point startPoint = new Point(Canvas.GetLeft(_windowToZoom), Canvas.GetTop(_windowToZoom));
                Point endPoint = new Point(Canvas.GetLeft(_windowToZoom) + _windowToZoom.Width, Canvas.GetTop(_windowToZoom) + _windowToZoom.Height);
                try
                {
                    // Any exception in this block, including when no DesignTab ancestor is found,
                    // sends control to the catch branch, which repeats the zoom and cleanup
                    // through an OutputSitePlanTab ancestor instead.
                    DesignTab investArea = PlayDesigner.Utilities.Utilities.FindParent<DesignTab>(drawingCanvas);
                    investArea.ZoomWindow(startPoint, endPoint);

                    UIElement deleteObject = new UIElement();
                    foreach (UIElement child in drawingCanvas.Children)
                    {
                        if (child is Border)
                        {
                            Border childToCheck = child as Border;
                            if (childToCheck.Background == Brushes.SkyBlue)
                            {
                                deleteObject = childToCheck;
                                break;
                            }
                        }
                    }
                    // Only the first Border with the SkyBlue brush is removed, the same lookup
                    // used during mouse move.
                    drawingCanvas.Children.Remove(deleteObject);
                }
                catch
                {
                    OutputSitePlanTab investArea = Utilities.Utilities.FindParent<OutputSitePlanTab>(drawingCanvas);
                    investArea.ZoomWindow(startPoint, endPoint);

                    UIElement deleteObject = new UIElement();
                    foreach (UIElement child in drawingCanvas.Children)
                    {
                        if (child is Border)
                        {
                            Border childToCheck = child as Border;
                            if (childToCheck.Background == Brushes.SkyBlue)
                            {
                                deleteObject = childToCheck;
                                break;
                            }
                        }
                    }
                    drawingCanvas.Children.Remove(deleteObject);
                }
            }
        }


        /// <summary>
        /// Метод, устанавливающий курсор мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        public override void SetCursor(Canvas drawingCanvas)
        {
            // The cursor image is built from the Rectangle resource bytes through a memory stream.
            drawingCanvas.Cursor = new Cursor(new MemoryStream(Resources.Rectangle));
        }

        /// <summary>
        /// Обработчик события мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно.</param>
        /// <param name="e">Событие мыши.</param>
        public override void PreviewMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {

        }
    }
}
