/*
 * A login dialog checks the typed password, and optionally a username, against stored values,
 * records the outcome in PasswordOkay and then closes. The caller passes the expected password and
 * the username flag to the constructor, shows the window, and reads PasswordOkay once it has
 * closed. The button and the Enter key both lead to the same Submit routine.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PlayDesigner.Data_Structures;



namespace PlayDesigner.UI
{
    public partial class PasswordWindow : Window
    {
        private string _password = "<PASSWORD>";
        private string _username = "<USERNAME>";
        private bool _ShowUsername = false;
        private bool _Result = false;
        public bool ShowUsername
        {
            get
            {
                return _ShowUsername;
            }
            set
            {
                _ShowUsername = value;
            }
        }
        public bool PasswordOkay
        {
            get
            {
                return _Result;
            }
            set
            {
                _Result = value;
            }
        }

        /// <summary>
        /// With showusername false, the username row is collapsed, a placeholder is shown and focus
        /// goes to the password box; otherwise focus starts on the username box.
        /// </summary>
        public PasswordWindow(bool showusername, string password)
        {
            InitializeComponent();
            _ShowUsername = showusername;
            _password = password;
            if (!_ShowUsername)
            {
                UsernameStack.Visibility = Visibility.Collapsed;
                Placeholder1.Visibility = Visibility.Visible;
                PasswordField.Focus();
            }
            else
                UsernameField.Focus();
        }

        /// <summary>
        /// A mismatch leaves PasswordOkay false, and the window closes either way, so each instance
        /// allows a single attempt.
        /// </summary>
        private void Submit()
        {
            if (!_ShowUsername)
            {
                if (PasswordField.Password == _password)
                    PasswordOkay = true;
            }
            else if ((_ShowUsername))
            {
                // The expected username is the field initializer value, since the constructor
                // never sets _username.
                if (UsernameField.Text == _username && PasswordField.Password == _password)
                    PasswordOkay = true;
            }
            this.Close();
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            Submit();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Enter with an empty password does nothing, but the submit button has no
                // such check.
                if (PasswordField.Password != string.Empty)
                {
                    Submit();
                }
            }
        }
    }
}
