using System.ComponentModel;
using System.Windows;

namespace PlayDesigner
{
    /// <summary>
    /// The Reports menu item that MainWindow.OpenSaveCommands leaves out: the roto twister report of the selected
    /// design tab.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Reports menu

        private void RotoTwisterReport_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDesignTab != null) UI.Reports.RotoReports.Generate_RotoTwisterReport(SelectedDesignTab);
        }

        #endregion
    }
}
