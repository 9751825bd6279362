using System.Collections.Generic;
using System.Windows;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Lists the errors that are visible on a design panel, one per line (opened from the error
    /// text of a status bar).
    /// </summary>
    public partial class ErrorList : Window
    {
        public ErrorList(IEnumerable<string> errors)
        {
            InitializeComponent();
            foreach (string error in errors)
                ErrorsListBox.Items.Add(error);
        }
    }
}
