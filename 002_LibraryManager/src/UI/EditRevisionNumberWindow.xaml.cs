/*
 * Shows a file name with its current revision number and lets the user type a new one, accepting
 * it only if it parses as an int. After the window closes, the caller reads OriginalRevNumber and
 * NewRevNumber. The OK handler fills them only when the input is valid, so otherwise they keep
 * their earlier values, which are empty unless set.
 */
using System.Windows;
using System.Windows.Controls;

namespace LibraryManager.UI
{
    public partial class EditRevisionNumberWindow : Window
    {
        #region PublicProperties

        public string OriginalRevNumber
        {
            get
            {
                return _OriginalRevNumber;
            }
            set
            {
                _OriginalRevNumber = value;
            }
        }
        public string NewRevNumber
        {
            get
            {
                return _NewRevNumber;
            }
            set
            {
                _NewRevNumber = value;
            }
        }
        #endregion

        #region PrivateFields

        private string _OriginalRevNumber = string.Empty;
        private string _NewRevNumber = string.Empty;
        #endregion                

        #region Constructors

        public EditRevisionNumberWindow(string filename, string revnumber)
        {
            this.InitializeComponent();
            // populate fields
            FilenameTb.Text = filename;
            OldRevisionTb.Text = revnumber;
            // The new box starts with the old value, so pressing OK without editing gives equal
            // original and new numbers.
            NewRevisionTb.Text = revnumber;
        }

        #endregion

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // For example, "12" passes, while "12.5" and values beyond int range such as
            // "3000000000" fail.
            if (IsInteger(NewRevisionTb.Text))
            {
                _OriginalRevNumber = OldRevisionTb.Text;
                _NewRevNumber = NewRevisionTb.Text;
                this.Close();
            }
            else
            {
                MessageBox.Show("The new value is not an integer. Update failed.");
                // The window closes on failure too, so the caller must compare the properties
                // rather than assume an update happened.
                this.Close();
            }
        }

        private bool IsInteger(string text)
        {
            bool result = false;
            int tempInt;
            // Only the parse result is used; the parsed value is discarded.
            result = int.TryParse(text, out tempInt);
            return result;
        }
    }
}
