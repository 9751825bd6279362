using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// Класс "Повернуть структуру".
    /// </summary>
    public class ToolRotateStructure : Tool
    {
        /// <summary>
        /// Canvas coordinates of the last mouse press, taken relative to the canvas the tool is
        /// working on.
        /// </summary>
        private Point _startPoint;
        

        /// <summary>
        /// Метод, вызываемый при нажатии кнопки мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        /// <param name="e">Данные о событии.</param>
        public override void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Only the press position is recorded; the move and release steps below leave it
            // unused, so pressing again simply overwrites it.
            _startPoint = e.GetPosition(drawingCanvas);
        }


        /// <summary>
        /// Метод, вызываемый при перемещении мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        /// <param name="e">Данные о событии.</param>
        public override void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e)
        {
        }


        /// <summary>
        /// Метод, вызываемый при подъеме кнопки мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        /// <param name="e">Данные о событии.</param>
        public override void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Метод, устанавливающий курсор мыши.
        /// </summary>
        /// <param name="drawingCanvas">Полотно, на котором сейчас идет работа.</param>
        public override void SetCursor(Canvas drawingCanvas)
        {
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
