/*
 * Starts a drag from a DataGrid row header: a left press records _startPoint, and a move with the
 * button held drags the Tag of the selected row's Part button in FORMAT when isRowDraggable allows
 * it.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PlayDesigner.Designer;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem
    {
        private void DataGridRowHeader_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }

        private void DataGridRowHeader_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && draggingGrid == false)
            {
                // When rows are not draggable, the move only sets draggingGrid and returns, and
                // the next move clears it.
                if (!isRowDraggable)
                {
                    draggingGrid = true;
                    return;
                }

                // No minimum drag distance is checked here, so the first qualifying move starts
                // the drag; the event is marked handled even when no row is selected.
                DataObject dragData = new DataObject();

                ObservableCollection<object> row = new ObservableCollection<object>();
                row.Add(dataGridSwitcher.SelectedItem as object);

                if (row[0] != null)
                {
                    Button btn = (row[0] as DataRowView).Row["Part"] as Button;
                    dragData.SetData(PlaygroundHelpers.FORMAT, btn.Tag);
                    DragDrop.DoDragDrop(sender as DataGrid, dragData, DragDropEffects.Move);
                }

                e.Handled = true;
            }
            else
            {
                draggingGrid = false;
            }
        }
    }
}
