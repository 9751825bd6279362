/*
 * Provides a dialog over the installation address. The constructor sets the "DataStructures" data
 * provider to the ProjectProperties singleton, so anything bound to that resource works against
 * the shared project properties, and then puts focus on the location name. OK closes the window
 * with no separate save step. Clear asks for confirmation and then blanks all nine address text
 * boxes.
 */
using PlayDesigner.Data_Structures;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for InstallationAddressWindow.xaml
    /// </summary>
    public partial class InstallationAddressWindow : Window
    {
        public InstallationAddressWindow()
        {
            InitializeComponent();

            ObjectDataProvider odp = (ObjectDataProvider)this.FindResource("DataStructures");
            odp.ObjectInstance = ProjectProperties.Instance;

            InstallationLocationNameTb.Focus();
        }

        /// <summary>
        /// Closing copies nothing itself, and the window keeps no values of its own.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show("Clear all Installation Address fields?", "Clear Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Nothing is cleared unless the user answers Yes. Afterwards focus goes back to the
            // first field so the address can be retyped.
            if(messageBoxResult == MessageBoxResult.Yes)
            {
                InstallationLocationNameTb.Text = string.Empty;
                AddressTb.Text = string.Empty;
                Address2Tb.Text = string.Empty;
                CityTb.Text = string.Empty;
                StateTb.Text = string.Empty;
                ZipTb.Text = string.Empty;
                CountryTb.Text = string.Empty;
                PhoneTb.Text = string.Empty;
                ContactNameTb.Text = string.Empty;

                InstallationLocationNameTb.Focus();
            }
        }
    }
}
