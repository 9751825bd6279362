/*
 * Shows a message window with Yes, No and Cancel buttons and an optional "remember answer" check
 * box. After the window closes, callers read Result and RememberAnswer. In OK mode, Cancel is
 * relabeled "OK" and Yes and No are hidden, so the only possible answer is Cancel. Each button
 * stores its answer, records the check box state and then closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        public enum MessageWindowResult
        {
            True,
            False,
            Cancel
        };

        /// <summary>
        /// Result starts as Cancel, so a window closed without any of the three buttons reports
        /// Cancel.
        /// </summary>
        private MessageWindowResult _result = MessageWindowResult.Cancel;
        public MessageWindowResult Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }
        }

        private bool _rememberAnswer = false;

        public bool RememberAnswer
        {
            get { return _rememberAnswer; }
            set { _rememberAnswer = value; }
        }

        /// <summary>
        /// This overload sets an explicit width and always hides the check box, so RememberAnswer
        /// can only come back false.
        /// </summary>
        public MessageWindow(string title, string message, int width, bool okButton)
        {
            InitializeComponent();

            Title = title;
            tbMessage.Text = message;
            Width = width;

            if (okButton)
            {
                btnCancel.Content = "OK";
                btnNo.Visibility = Visibility.Hidden;
                btnYes.Visibility = Visibility.Hidden;
            }

            cbRememberAnswer.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// This overload keeps the width from the XAML and lets the caller decide whether the check
        /// box is shown.
        /// </summary>
        public MessageWindow(string title, string message, bool okButton, bool rememberAnswerVisible)
        {
            InitializeComponent();

            Title = title;
            tbMessage.Text = message;

            if (okButton)
            {
                btnCancel.Content = "OK";
                btnNo.Visibility = Visibility.Hidden;
                btnYes.Visibility = Visibility.Hidden;
            }

            if (rememberAnswerVisible)
                cbRememberAnswer.Visibility = Visibility.Visible;
            else
                cbRememberAnswer.Visibility = Visibility.Hidden;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageWindowResult.True;
            // IsChecked is a nullable bool, and Convert.ToBoolean turns null into false.
            _rememberAnswer = Convert.ToBoolean(cbRememberAnswer.IsChecked);
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageWindowResult.False;
            _rememberAnswer = Convert.ToBoolean(cbRememberAnswer.IsChecked);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The relabeled OK button also ends up here, so in OK mode an acknowledgement reads as
            // Cancel.
            Result = MessageWindowResult.Cancel;
            _rememberAnswer = Convert.ToBoolean(cbRememberAnswer.IsChecked);
            this.Close();
        }
    }
}
