using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI.Settings
{
    /// <summary>
    /// Interaction logic for LayerManagerWindow.xaml
    /// </summary>
    public partial class LayerManagerWindow : Window
    {


        /// <summary>
        /// Default constructor of the class.
        /// </summary>
        /// <param name="ws">The state of the main window; when maximized, the window opens at a fixed position.</param>
        public LayerManagerWindow(WindowState ws)
        {
            InitializeComponent();
           
            // Top and Left must be set before the window is shown to take effect.
            if (ws == WindowState.Maximized)
            {
                this.Top = 123;
                this.Left = 303;
                this.Title = string.Format( "Layer Manager");
            }
            else
            {
                // Centring is applied only when the main window is not maximized, since the
                // maximized branch sets Top and Left itself.
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ButtonAddLayer_Click(object sender, RoutedEventArgs e)
        {
            // The current layer count is passed as the new layer's argument; with layers numbered
            // from zero this is the next free index, e.g. 3 existing layers give 3.
            LayerManager.Instance.AddLayer(LayerManager.Instance.Layers.Count);
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_LocationChanged(object sender, System.EventArgs e)
        {

        }
    }
}
