/*
 * Keeps two key-state fields of the tab in step with the keyboard: pressing left Control or left
 * Shift sets a flag and releasing it clears it. The rotation handlers in the class read ctrl_down
 * to choose between the CCW and Real CCW directions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, System.ComponentModel.INotifyPropertyChanged
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void DesignTab_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the left keys are tracked, so right Control and right Shift leave both flags as
            // they are.
            switch (e.Key)
            {
                case Key.LeftCtrl:
                    ctrl_down = 0;
                    break;

                case Key.LeftShift:
                    LeftShiftButtonPressed = false;
                    break;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void DesignTab_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.LeftCtrl:
                    ctrl_down = 1;
                    break;

                case Key.LeftShift:
                    LeftShiftButtonPressed = true;
                    break;
            }
        }
     }
}
