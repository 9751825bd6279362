/*
 * Shows a topmost dialog for picking a new font size, either from preset buttons whose caption is
 * the size or by typing a value and pressing Enter or Submit. The caller reads NewFontSize after
 * the window closes: 0 means cancelled, the size passed in means the input could not be parsed,
 * and any other value is the chosen size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for FontSizeWindow.xaml
    /// </summary>
    public partial class FontSizeWindow : Window
    {
        /// <summary>
        /// Kept so that unparsable input can hand back the original size, which the caller can
        /// treat as no change.
        /// </summary>
        private double _CurrentFontSize;


        public double NewFontSize { get; set; }

        public FontSizeWindow(double currentFontSize)
        {
            InitializeComponent();
            this.Topmost = true;
            _CurrentFontSize = currentFontSize;
            this.Title = "Modify Font Size";
            this.NewFontSize = 0;



            CurrentFontSize.Text = currentFontSize.ToString();
            UserFontSize.Focus();
        }


        private void btnPreset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button btn = sender as Button;
                    try
                    {  // Try to set font size to the preset value
                        // The button caption itself is the preset size, so a caption of 12 yields
                        // 12; a non-numeric caption falls back to the current size.
                        double fs = Convert.ToDouble(btn.Content);
                        this.NewFontSize = fs;
                        this.Close();
                    }
                    catch
                    {  // Return code for no value for no change.
                        this.NewFontSize = _CurrentFontSize;
                        this.Close();
                    }

                }
            }
            catch
            {
            }
        }

        private void Submit()
        {
            try
            {
                this.NewFontSize = Convert.ToDouble(UserFontSize.Text);
                this.Close();
            }
            catch
            {
                // Return code for no value for no change.
                this.NewFontSize = _CurrentFontSize;
                this.Close();
            }
        }


        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            Submit();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.NewFontSize = 0;
            this.Close();
        }

        private void UserFontSize_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Submit();
            }
        }
    }
}
