/*
 * A WPF dialog that shows a current post height and collects a signed whole-number adjustment in
 * Result. The displayed height is raised by one for some post filenames. Result is set either by a
 * preset button, whose tag is divided by 12, rounded up and signed by a plus/minus toggle, or by
 * typed text. The preset and submit paths close the window, and cancel closes it with Result still
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI.Forms
{
    public partial class PromptForPostHeightWindow : Window
    {
        public int Result { get; set; }

        public int PromptWindowResult = 0;

        public bool Plus { get; set; }

		public PromptForPostHeightWindow(string title, int currentPostHeight, string PostFilename, bool okButton)
		{
			InitializeComponent();
			Result = 0;
            Title = title;
			CurrentHeight.Text = GetPostHeightForDisplay(currentPostHeight, PostFilename);
			Plus = true;
            UserDistance.Focus();
        }

		private string GetPostHeightForDisplay(int currentPostHeight, string PostFilename)
		{
			int displayPostHeight = 0;
			string[] tokens = PostFilename.Split('-');
			// PostFilename needs at least three '-'-separated parts, or this indexing throws out
			// of the constructor.
			if (tokens[2] == "R5F" || tokens[2] == "R35F")
			{
				displayPostHeight = currentPostHeight + 1;
			}
			else
				displayPostHeight = currentPostHeight;

			return displayPostHeight.ToString();
		}

        private void btnNum_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<String> toggleButtonTags = new List<string>();
                toggleButtonTags.Add("Plus");
                toggleButtonTags.Add("Minus");
                Button btn = sender as Button;

                // Any tag other than the two toggle tags must convert to a number. Otherwise the
                // exception is swallowed and the window stays open.
                if (!toggleButtonTags.Contains(btn.Tag.ToString()))
                {
                    double distance = Convert.ToDouble(btn.Tag);
                    if (Plus)
                    {
                        // For example, a tag of 30 gives 30/12 = 2.5, rounded up to 3, or -3 when
                        // the toggle is on minus.
                        Result = Convert.ToInt32(Math.Ceiling(distance / 12));
                    }
                    if (!Plus)
                    {
                        Result = Convert.ToInt32(Math.Ceiling(distance / 12));
                        Result = Result * -1;
                    }
                    this.Close();
                }
                else
                {
                    // The tag records the toggle state, so each click flips Plus and swaps the
                    // glyph and tag together.
                    if (btn.Tag.ToString() == "Plus")
                    {
                        Plus = false;
                        btnPosNegToggle.Content = Char.ConvertFromUtf32(0xE108);
                        btnPosNegToggle.Tag = "Minus";
                    }
                    else
                    {
                        Plus = true;
                        btnPosNegToggle.Content = Char.ConvertFromUtf32(0xE109);
                        btnPosNegToggle.Tag = "Plus";
                    }
                }
            }
            catch { }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            int tempResult = 0;
            try
            {
                tempResult = int.Parse(UserDistance.Text);
            }
            catch { }

            // Text that is not a whole number leaves tempResult at 0, so it gives the same Result
            // as empty text.
            if (UserDistance.Text == string.Empty)
            {
                Result = 0;
            }
            else
            {
                Result = tempResult;
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
