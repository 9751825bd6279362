/*
 * Applies a loaded design to the tab by recoloring its elements from the design's color scheme,
 * turning on 3D coloring, and then copying the 3D viewport's camera settings from the first saved
 * view.
 */
using System.ComponentModel;
using System.Windows.Controls;
using PlayDesigner.Data_Structures;
using SWF = System.Windows.Forms;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        private static int _TimerSeconds = 60;
        /// <summary>
        /// Static, so one timer is shared by every DesignTab instance.
        /// </summary>
        private static SWF.Timer DelayTimer = new SWF.Timer();

        private void Timer_Elapsed()
        {
            _MainWindow.UpdateLayout();
        }
        private void LoadDesign()
        {
            DesignTabFunctions.RecolorAllUsingScheme(this, this.KCD_Data.ColorScheme);
            Colored3D = true;

            // ViewList must hold at least one view; only the first one is applied here.
            ViewInformation view2 = ViewList[0];
            _quavivanViewport3D.CameraPosition = view2.CameraPosition;
            _quavivanViewport3D.Target = view2.Target;
            _quavivanViewport3D.CameraDistance = view2.CameraDistance;
            _quavivanViewport3D.CameraAngle = view2.CameraAngle;
            _quavivanViewport3D.RotationAngle = view2.RotationAngle;
        }
    }
}
