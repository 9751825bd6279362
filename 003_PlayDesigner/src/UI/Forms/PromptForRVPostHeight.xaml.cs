/*
 * Prompts for a change to a post's height and leaves it in Result for the caller. The current
 * height is shown, raised by one for certain railing types named in the post file name. A preset
 * button closes with a count of steps of 6, signed by the plus/minus toggle. Submit closes with
 * the typed integer. Cancelling leaves Result at the 0 set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for PromptForRVPostHeight.xaml
    /// </summary>
    public partial class PromptForRVPostHeight : Window
    {
        public int PromptWindowResult;

        public int Result
        {
            get;
            set;
        }

        public bool Plus
        {
            get;
            set;
        }

        public PromptForRVPostHeight(string title, int currentPostHeight, string PostFilename, bool okButton)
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
            int postHeight = 0;

            // The third dash-separated segment of the file name chooses the adjustment: R5F or
            // R35F adds 1, so a height of 40 displays as 41.
            string[] raillingName = PostFilename.Split('-');

            if(raillingName[2] == "R5F" || raillingName[2] == "R35F")
            {
                postHeight = currentPostHeight + 1;
            }
            else
            {
                postHeight = currentPostHeight;
            }
            return postHeight.ToString();
        }

        private void btnNum_Click(object sender, RoutedEventArgs e)
        {
            #region Validation

            try
            {
                List<string> numberChecker = new List<string>();
                numberChecker.Add("Plus");
                numberChecker.Add("Minus");

                Button btn = sender as Button;
                // Buttons tagged Plus or Minus flip the sign mode without closing; any other tag
                // is read as a number.
                if (!numberChecker.Contains(btn.Tag.ToString()))
                {
                    double pendingResult = Convert.ToDouble(btn.Tag);

                    if (Plus)
                    {
                        // Result counts steps of 6, rounded up: a tag of 15 gives ceil(2.5) = 3,
                        // or -3 in minus mode.
                        Result = Convert.ToInt32(Math.Ceiling(pendingResult / 6));
                    }

                    if (!Plus)
                    {
                        Result = Convert.ToInt32(Math.Ceiling(pendingResult / 6));
                        Result *= -1;
                    }

                    this.Close();
                }
                else
                {
                    // The tag names the mode being left, so clicking the Plus-tagged toggle
                    // switches to minus and retags the button Minus.
                    if (btn.Tag.ToString() == "Plus")
                    {
                        this.Plus = false;
                        this.btnPosNegToggle.Content = "\uE108";
                        this.btnPosNegToggle.Tag = "Minus";
                    }
                    else
                    {
                        this.Plus = true;
                        this.btnPosNegToggle.Content = "\uE109";
                        this.btnPosNegToggle.Tag = "Plus";
                    }
                }
            }
            catch
            {
            }

            #endregion
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            int customHeight = 0;

            #region Validation

            try
            {
                // Text that is not an integer leaves customHeight at 0, so Result becomes 0 and
                // the window still closes.
                customHeight = int.Parse(UserDistance.Text);
            }
            catch
            {
                //handle non-integer entries from user.
            }

            if(UserDistance.Text == string.Empty)
            {
                Result = 0;
            }
            else
            {
                Result = customHeight;
            }

            #endregion

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
