/*
 * Provides a tab whose header can be renamed in place. The header is a horizontal StackPanel whose
 * first child is swapped between a TextBlock for display and a TextBox for editing. Right-clicking
 * the text opens the editor. Tab, Return or losing focus commits the edit, and an empty edit
 * restores the previous text kept in the TextBox's Tag. The constructor also points the
 * "ClientLetterInfo" data provider at the ClientLetterInformation singleton.
 */
using PlayDesigner.Data_Structures;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ClientLetterTab.xaml
    /// </summary>
    public partial class ClientLetterTab: TabItem
    {
        public ClientLetterTab(string headerText)
        {
            InitializeComponent();

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            // A placeholder child is added so the first RemoveAt(0) in UpdateOrderFormTabHeader
            // has something to remove.
            sp.Children.Add(new TextBlock());

            this.Header = sp;

            UpdateOrderFormTabHeader(headerText);

            // Any exception from finding or casting the resource is swallowed, which leaves the
            // provider without an instance.
            try
            {
                ObjectDataProvider odp = (ObjectDataProvider)this.FindResource("ClientLetterInfo");
                odp.ObjectInstance = ClientLetterInformation.Instance;
            }
            catch
            {

            }
        }

        private void UpdateOrderFormTabHeader(string headerText)
        {
            // A new TextBlock is built on every commit and carries the right-click handler, so
            // each renamed header can be edited again.
            TextBlock tb = new TextBlock();
            tb.Text = headerText;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.MouseRightButtonDown += new MouseButtonEventHandler(headerTextBlock_MouseRightButtonDown);

            ((StackPanel)Header).Children.RemoveAt(0);
            ((StackPanel)Header).Children.Insert(0, tb);
        }

        private void headerTextBlock_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock)
            {
                TextBlock tb = sender as TextBlock;

                TextBox tbx = new TextBox();
                tbx.ContextMenu = null;
                tbx.VerticalAlignment = VerticalAlignment.Center;
                tbx.KeyDown += new KeyEventHandler(headerTextBox_KeyDown);
                tbx.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(headerTextBox_LostKeyboardFocus);
                // The Tag keeps the text from before the edit so that an empty result can restore
                // it.
                tbx.Tag = tb.Text;
                tbx.Text = tb.Text;
                tbx.SelectAll();

                ((StackPanel)Header).Children.RemoveAt(0);
                ((StackPanel)Header).Children.Insert(0, tbx);

                // The layout is updated before focusing so the newly inserted TextBox is laid out
                // when it receives focus.
                this.UpdateLayout();

                tbx.Focus();
            }
        }

        private void headerTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tbx = sender as TextBox;

                switch (e.Key)
                {
                    case Key.Tab:
                    case Key.Return:
                        // An empty box restores the previous name rather than leaving a blank
                        // header.
                        if (tbx.Text == string.Empty)
                            UpdateOrderFormTabHeader(tbx.Tag.ToString());
                        else
                            UpdateOrderFormTabHeader(tbx.Text);
                        break;
                    // Both minus keys append "-" to the end of the text and move the caret there,
                    // whatever the caret position was.
                    case Key.Subtract:
                    case Key.OemMinus:
                        tbx.Text = tbx.Text + "-";
                        tbx.CaretIndex = tbx.Text.Length;
                        break;
                }
            }
        }

        private void headerTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tbx = sender as TextBox;

                // Losing focus commits under the same rule as Tab or Return.
                if (tbx.Text == string.Empty)
                    UpdateOrderFormTabHeader(tbx.Tag.ToString());
                else
                    UpdateOrderFormTabHeader(tbx.Text);
            }
        }
    }
}
