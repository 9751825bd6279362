/*
 * Shows a structure's name and number and lets the user pick how many duplicates to make,
 * reporting the result through two properties. Edits to the count box are clamped to 1–10 and
 * stored in DuplicateCount. Only the Duplicate button clears CancelDuplicate before closing.
 */
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI.Forms
{
    public partial class DuplicateDesignTabWindow : Window
    {
        /// <summary>
        /// Defaults to 1, so closing without editing the box still yields one duplicate.
        /// </summary>
        private int _DuplicateCount = 1;

        public int DuplicateCount
        {
            get { return _DuplicateCount; }
            set { _DuplicateCount = value; }
        }

        /// <summary>
        /// Starts true so any close other than the Duplicate button counts as a cancel; only Duplicate clears it.
        /// </summary>
        private bool _CancelDuplicate = true;

        public bool CancelDuplicate
        {
            get { return _CancelDuplicate; }
            set { _CancelDuplicate = value; }
        }

        public DuplicateDesignTabWindow(string name, string sn)
        {
            InitializeComponent();

            StructureNameTb.Text = name;
            StructureNumTb.Text = sn;

        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // Attaching the handler only after rendering keeps any initial text in the box from
            // being clamped or stored.
            DuplicatesCountTb.TextChanged += DuplicatesCountTb_TextChanged;
        }

        private void DuplicatesCountTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            int val;
            // Empty or non-numeric text fails to parse and leaves val at 0, which the lower branch
            // turns into 1; for example "abc" becomes "1" and "25" becomes "10".
            int.TryParse(DuplicatesCountTb.Text.Trim(), out val);

            if (val > 10)
            {
                val = 10;
                DuplicateCount = val;
                // Detaching while rewriting the text stops the assignment from re-entering this
                // handler.
                DuplicatesCountTb.TextChanged -= DuplicatesCountTb_TextChanged;
                DuplicatesCountTb.Text = val.ToString();
                DuplicatesCountTb.TextChanged += DuplicatesCountTb_TextChanged;

                // Puts the caret back at the end after the text is replaced.
                DuplicatesCountTb.SelectionStart = DuplicatesCountTb.Text.Length;
                DuplicatesCountTb.SelectionLength = 0;
            }
            else if (val <= 0)
            {
                val = 1;
                DuplicateCount = val;
                DuplicatesCountTb.TextChanged -= DuplicatesCountTb_TextChanged;
                DuplicatesCountTb.Text = val.ToString();
                DuplicatesCountTb.TextChanged += DuplicatesCountTb_TextChanged;

                DuplicatesCountTb.SelectionStart = DuplicatesCountTb.Text.Length;
                DuplicatesCountTb.SelectionLength = 0;
            }
            else
                DuplicateCount = val;

        }

        private void DuplicateBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelDuplicate = false;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelDuplicate = true;
            Close();
        }
    }
}
