/*
 * Lets the user edit a delivery address and flags the required address fields that the caller
 * reports as missing. The constructor first loads the XAML and points the "DataStructures" data
 * provider at the ProjectProperties singleton. It then reads the caller's list of validation flags
 * and gives each failed field a thick red border. It also hooks those fields to a handler that
 * swaps the border back and forth as the user types. Clear wipes every field after the user
 * confirms, and OK just closes the window.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for DeliveryAddressWindow.xaml
    /// </summary>
    public partial class DeliveryAddressWindow : Window
    {
        /// <summary>
        /// Holds the caller's flags; only indices 4 through 10 are read, one per required address
        /// field.
        /// </summary>
        List<bool> _ValidationList = new List<bool>();
        /// <summary>
        /// Snapshot of the text boxes built by PerformBackup; it starts as an empty AddressInfo.
        /// </summary>
        AddressInfo _AddressBackup = new AddressInfo();

        /// <summary>
        /// RunCommonTasks must run first, because InitializeComponent creates the text boxes that
        /// ColorValidationFields and Focus touch.
        /// </summary>
        public DeliveryAddressWindow(List<bool> validationList)
        {
            RunCommonTasks();

            _ValidationList = validationList;
            ColorValidationFields(_ValidationList);

            DeliveryLocationNameTb.Focus();
        }

        private void RunCommonTasks()
        {
            this.InitializeComponent();

            // Pointing the provider at ProjectProperties.Instance makes the XAML bindings that go
            // through "DataStructures" read and write that shared object.
            ObjectDataProvider dataSource = FindResource("DataStructures") as ObjectDataProvider;
            dataSource.ObjectInstance = ProjectProperties.Instance;
        }

        private void ColorValidationFields(List<bool> validationList)
        {
            // An empty list skips all checks, so no border changes and no message. A non-empty
            // list must hold at least 11 entries, or the indexing below throws
            // ArgumentOutOfRangeException.
            if (validationList.Count > 0)
            {
                var missingFields = false;
                if (!validationList[4])
                {
                    missingFields = true;
                    this.DeliveryLocationNameTb.BorderBrush = new SolidColorBrush(Colors.Red);
                    this.DeliveryLocationNameTb.BorderThickness = new Thickness(2);
                    // The handler is attached only to flagged fields, so unflagged fields never
                    // turn red while typing.
                    this.DeliveryLocationNameTb.TextChanged += Field_TextChanged;
                }

                if (!validationList[5])
                {
                    missingFields = true;
                    this.AddressTb.BorderBrush = new SolidColorBrush(Colors.Red);
                    this.AddressTb.BorderThickness = new Thickness(2);
                    this.AddressTb.TextChanged += Field_TextChanged;
                }

                if (!validationList[6])
                {
                    missingFields = true;
                    this.Address2Tb.BorderBrush = new SolidColorBrush(Colors.Red);
                    this.Address2Tb.BorderThickness = new Thickness(2);
                    this.Address2Tb.TextChanged += Field_TextChanged;
                }

                if (!validationList[7])
                {
                    missingFields = true;
                    this.CityTb.BorderBrush = new SolidColorBrush(Colors.Red);
                    this.CityTb.BorderThickness = new Thickness(2);
                    this.CityTb.TextChanged += Field_TextChanged;
                }

                if (!validationList[8])
                {
                    missingFields = true;
                    this.StateTb.BorderBrush = new SolidColorBrush(Colors.Red);
                    this.StateTb.BorderThickness = new Thickness(2);
                    this.StateTb.TextChanged += Field_TextChanged;
                }

                if (!validationList[9])
                {
                    missingFields = true;
                    this.ZipTb.BorderBrush = new SolidColorBrush(Colors.Red);
                    this.ZipTb.BorderThickness = new Thickness(2);
                    this.ZipTb.TextChanged += Field_TextChanged;
                }

                if (!validationList[10])
                {
                    missingFields = true;
                    this.CountryTb.BorderBrush = new SolidColorBrush(Colors.Red);
                    this.CountryTb.BorderThickness = new Thickness(2);
                    this.CountryTb.TextChanged += Field_TextChanged;
                }

                // One warning is shown however many fields failed, and only if at least one did.
                if (missingFields)
                    MessageBox.Show("Please fill out the fields marked in Red. These fields are required" + Environment.NewLine +
                            "and must be filled out or you will not be able to submit KCD files.", "Missing Data", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Restores the normal thin grey border once a flagged box holds more than one character,
        /// and shows the thick red border again otherwise.
        /// </summary>
        void Field_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(sender is TextBox)
            {
                var tbSend = sender as TextBox;
                // Worked case: typing "N" leaves the length at 1, so the border stays red; typing
                // "NY" gives length 2 and resets the border to 1 px grey.
                if(tbSend.Text.Length > 1)
                {
                    tbSend.BorderThickness = new Thickness(1);
                    tbSend.BorderBrush = ColorHelper.GetBrushFromHexString("#FFABADB3");
                }
                else if(tbSend.Text.Length <= 1)
                {
                    tbSend.BorderThickness = new Thickness(2);
                    tbSend.BorderBrush = new SolidColorBrush(Colors.Red);
                }
            }
        }

        /// <summary>
        /// Only closes the window; no field values are read here.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void PerformBackup()
        {
            // Copies the current text of all nine boxes, including phone and contact name, into a
            // new AddressInfo that replaces _AddressBackup.
            _AddressBackup = new AddressInfo()
            {
                LocationName = this.DeliveryLocationNameTb.Text.ToString(),
                Address = this.AddressTb.Text.ToString(),
                Address2 = this.Address2Tb.Text.ToString(),
                City = this.CityTb.Text.ToString(),
                State = this.StateTb.Text.ToString(),
                Zip = this.ZipTb.Text.ToString(),
                Country = this.CountryTb.Text.ToString(),
                Phone = this.PhoneTb.Text.ToString(),
                ContactName = this.ContactNameTb.Text.ToString()
            };
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Clear all Delivery Address fields?", "Clear Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any answer other than Yes leaves the fields as they are.
            if (result == MessageBoxResult.Yes)
            {
                // Setting Text to empty raises TextChanged, so any field flagged earlier goes back
                // to its red border, since its length is 0.
                this.DeliveryLocationNameTb.Text = String.Empty;
                this.AddressTb.Text = String.Empty;
                this.Address2Tb.Text = String.Empty;
                this.CityTb.Text = String.Empty;
                this.StateTb.Text = String.Empty;
                this.ZipTb.Text = String.Empty;
                this.CountryTb.Text = String.Empty;
                this.PhoneTb.Text = String.Empty;
                this.ContactNameTb.Text = String.Empty;
                this.DeliveryLocationNameTb.Focus();
            }
        }
    }
}
