/*
 * A startup dialog where the user picks a user type by clicking one of several buttons. The chosen
 * value is exposed through UserType, and the window closes after any click. If the window closes
 * while UserType is still Unknown, the whole process is terminated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using PlayDesigner.Data_Structures;


namespace PlayDesigner.UI
{
    public partial class UserTypeSelection : Window
    {

        private UserEnum _UserType = UserEnum.Unknown;
        public UserEnum UserType
        {
            get
            {
                return _UserType;
            }
            set
            {
                _UserType = value;
            }
        }

        public UserTypeSelection()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The caption is upper-cased, so the match ignores case: "Rep" becomes "REP" and gives
            // UserEnum.Rep. A caption with no matching case leaves UserType as Unknown.
            switch ((sender as Button).Content.ToString().ToUpper())
            {
                case "REP":
                    UserType = UserEnum.Rep;
                    break;
                case "INTERNAL":
                    UserType = UserEnum.Internal;
                    break;
                case "SOLD":
                    UserType = UserEnum.Sold;
                    break;
                case "ADMINISTRATOR":
                    UserType = UserEnum.Administrator;
                    break;
                case "DEVELOPER":
                    UserType = UserEnum.Developer;
                    break;
            }

            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // This also runs after a button click, so an unmatched caption ends the application as
            // well.
            if (UserType == UserEnum.Unknown) KillApp();
        }

        private void KillApp()
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            GC.Collect();
            Application.Current.Shutdown();
        }


    }
}
