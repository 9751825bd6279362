/*
 * Dialog for choosing a rotation angle, which the caller reads from Result after it closes. Result
 * starts at the given angle and is replaced by a preset button's number, by valid text as it is
 * typed, or on Submit. A top and left of zero centre the window; otherwise it opens at that
 * position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PlayDesigner.Data_Structures;
using StringHelper;
using System.Text.RegularExpressions;

namespace PlayDesigner.UI.Forms
{
    public partial class RotationDegreesWindow : Window
    {
        private int _RotationAngle;

        public int Result { get; set; }

        public RotationDegreesWindow(int top, int left, string SystemType, int rotationAngle)
        {
            InitializeComponent();
            this._RotationAngle = rotationAngle;
            TbUserRotationAngle.Text = string.Format("{0}", rotationAngle.ToString());
            // Starting Result at the current angle means closing without a choice returns it
            // unchanged.
            Result = rotationAngle;

            if (top == 0 && left == 0)
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            else
            {
                this.Top = top;
                this.Left = left;
            }
        }

        private void degButton_Click(object sender, RoutedEventArgs e)
        {
            Button rBtn = sender as Button;
            try
            {
                // The button label is parsed without its degree sign; TryParse leaves 0 when the
                // rest is not an integer. The catch, which restores the original angle, is reached
                // only if rBtn or its Content is null.
                string result = rBtn.Content.ToString().Replace("°","");
                int.TryParse(result,out int rotationResult);
                Result = rotationResult;
            }
            catch
            {
                Result = this._RotationAngle;
            }
            Close();
        }

        private static bool IsTextAllowed(string text)
        {
            // Text fails for any character other than a digit, '.' or '-'; "1.5" passes, yet
            // Convert.ToInt32 then throws, so Result keeps its last value.
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void TbUserRotationAngle_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if(TbUserRotationAngle.Text != "" && IsTextAllowed(TbUserRotationAngle.Text))
                {
                    // Updating on every edit keeps Result at the last integer typed, even when the
                    // window is closed without Submit.
                    Result = Convert.ToInt32(TbUserRotationAngle.Text);
                }
            }
            catch
            {

            }

        } 
        
        private void RotAngleSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TbUserRotationAngle.Text != "" && IsTextAllowed(TbUserRotationAngle.Text))
                {
                    Result = Convert.ToInt32(TbUserRotationAngle.Text);
                }
            }
            catch
            {

            }
            // The window closes whether or not the text parsed.
            Close();

        }
    }
}
