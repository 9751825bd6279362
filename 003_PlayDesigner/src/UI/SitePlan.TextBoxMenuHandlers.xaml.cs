using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The text box and label context-menu handlers of the site plan, as the output tab has them
    /// for its page: the menus are rebuilt through CreateTextBoxContextMenu and
    /// CreateQuavivanContextMenu.
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Text box menu handlers

        /// <summary>
        /// The text box a menu item belongs to: the menu's placement target, for items in the
        /// menu itself or in one of its submenus.
        /// </summary>
        private static TextBox GetMenuTextBox(object sender)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem?.Parent as ContextMenu ?? (menuItem?.Parent as MenuItem)?.Parent as ContextMenu;
            return contextMenu?.PlacementTarget as TextBox;
        }

        /// <summary>
        /// Sizes the text box to its text (a label shown as a bubble keeps the bubble's size) and
        /// builds its menu again, so headers and enabled states follow the change.
        /// </summary>
        private void RefreshTextBox(TextBox tb, bool resize)
        {
            if (tb is QuavivanTextBox ptb)
            {
                if (resize && ptb.Text != "")
                    ResizeQuavivanTextBox(ptb);
                ptb.ContextMenu = new ContextMenu();
                CreateQuavivanContextMenu(ptb);
            }
            else
            {
                if (resize && tb.Text != "")
                    ResizeTextBox(tb);
                tb.ContextMenu = new ContextMenu();
                CreateTextBoxContextMenu(tb);
            }
        }

        private void ResizeQuavivanTextBox(QuavivanTextBox ptb)
        {
            if (!ptb.DisplayBubble)
                ResizeTextBox(ptb);
            ptb.Update();
        }

        private void ResizeTextBox(TextBox tb)
        {
            Utilities.Utilities.ResizeTextBoxToText(tb, ActiveDisp.DPI);
        }

        private void deleteItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SitePlan2D.Children.Remove(GetMenuTextBox(sender));
            }
            catch { }
        }

        /// <summary>
        /// A copy of the text box placed right below it.
        /// </summary>
        private void CopyTextBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                if (tb is QuavivanTextBox ptb)
                {
                    SitePlan2D.Children.Add(CopyQuavivanTextBox(ptb, 0, ptb.Height));
                    return;
                }

                double left = Canvas.GetLeft(tb);
                double top = Canvas.GetTop(tb);
                TextBox copy = new TextBox()
                {
                    Text = tb.Text,
                    FontSize = tb.FontSize,
                    FontFamily = tb.FontFamily,
                    Width = tb.Width,
                    Height = tb.Height,
                    Tag = tb.Tag,
                    BorderThickness = tb.BorderThickness,
                    BorderBrush = tb.BorderBrush,
                    Background = tb.Background,
                    TextWrapping = tb.TextWrapping,
                    TextAlignment = tb.TextAlignment,
                    HorizontalContentAlignment = tb.HorizontalContentAlignment,
                    VerticalContentAlignment = tb.VerticalContentAlignment
                };
                copy.SetValue(Canvas.LeftProperty, double.IsNaN(left) ? 0 : left);
                copy.SetValue(Canvas.TopProperty, (double.IsNaN(top) ? 0 : top) + tb.Height);
                copy.SetValue(Panel.ZIndexProperty, Panel.GetZIndex(tb));
                copy.LostFocus += tb_LostFocus;
                copy.ContextMenu = new ContextMenu();
                CreateTextBoxContextMenu(copy);
                SitePlan2D.Children.Add(copy);
            }
            catch { }
        }

        private void moveItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _tbMove = GetMenuTextBox(sender);
                _textMoveActive = true;
            }
            catch { }
        }

        private void Textbox_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _textMoveActive = true;
                _tbMove = sender as TextBox;
            }
            catch { }
        }

        private void resizeItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _tbMove = GetMenuTextBox(sender);
                _textResizeActive = true;
            }
            catch { }
        }

        /// <summary>
        /// Labels and free text are sized to their text; the sold-notes boxes (tagged by their
        /// note, as SoldNotesCb places them) get their fixed size, doubled at font 12.
        /// </summary>
        private void tb_AutoResize(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                if (!(tb is QuavivanTextBox) && tb.Tag != null)
                {
                    OutputTab.SizeTaggedTextBox(tb);
                }
                else
                {
                    RefreshTextBox(tb, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Gives the label the site plan's current text size (TxtFontSize).
        /// </summary>
        private void textSizeUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                tb.FontSize = TxtFontSize;
                RefreshTextBox(tb, true);
            }
            catch { }
        }

        /// <summary>
        /// Asks for a font size; zero (closed without a choice) leaves the size as it is.
        /// </summary>
        private void textSizeModify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                UI.Forms.FontSizeWindow fsw = new Forms.FontSizeWindow(tb.FontSize);
                fsw.ShowDialog();

                if (fsw.NewFontSize != 0)
                    tb.FontSize = fsw.NewFontSize;

                RefreshTextBox(tb, true);
            }
            catch { }
        }

        private void textSizeIncreaseItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                if (tb.FontSize + 1 <= _MaxFontSize) tb.FontSize += 1;
                RefreshTextBox(tb, true);
            }
            catch { }
        }

        private void textSizeDecreaseItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                if (tb.FontSize - 1 >= _MinFontSize) tb.FontSize -= 1;
                RefreshTextBox(tb, true);
            }
            catch { }
        }

        private void fontAlignItem(object sender, TextAlignment textAlignment)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                tb.TextAlignment = textAlignment;
                RefreshTextBox(tb, false);
            }
            catch { }
        }

        private void fontAlignmentLeftItem_Click(object sender, RoutedEventArgs e)
        {
            fontAlignItem(sender, TextAlignment.Left);
        }

        private void fontAlignmentCenterItem_Click(object sender, RoutedEventArgs e)
        {
            fontAlignItem(sender, TextAlignment.Center);
        }

        private void fontAlignmentRightItem_Click(object sender, RoutedEventArgs e)
        {
            fontAlignItem(sender, TextAlignment.Right);
        }

        private void fontVerticalAlignItem(object sender, VerticalAlignment verticalAlignment)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                tb.VerticalContentAlignment = verticalAlignment;
                RefreshTextBox(tb, false);
            }
            catch { }
        }

        private void fontAlignmentVTopItem_Click(object sender, RoutedEventArgs e)
        {
            fontVerticalAlignItem(sender, VerticalAlignment.Top);
        }

        private void fontAlignmentVCenterItem_Click(object sender, RoutedEventArgs e)
        {
            fontVerticalAlignItem(sender, VerticalAlignment.Center);
        }

        private void fontAlignmentVBottomItem_Click(object sender, RoutedEventArgs e)
        {
            fontVerticalAlignItem(sender, VerticalAlignment.Bottom);
        }

        /// <summary>
        /// Appends " (above)" once; text that already holds "(above)" is left as it is.
        /// </summary>
        private void AddAboveText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                if (!tb.Text.Contains("(above)"))
                {
                    tb.Text = tb.Text + " (above)";
                    RefreshTextBox(tb, true);
                }
            }
            catch { }
        }

        private void AddBelowText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                if (!tb.Text.Contains("(below)"))
                {
                    tb.Text = tb.Text + " (below)";
                    RefreshTextBox(tb, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Takes the " (above)" and " (below)" markers off the text again.
        /// </summary>
        private void RemoveABText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = GetMenuTextBox(sender);
                string text = tb.Text.Replace(" (above)", "").Replace("(above)", "").Replace(" (below)", "").Replace("(below)", "");
                if (text != tb.Text)
                {
                    tb.Text = text;
                    RefreshTextBox(tb, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts placing a leader for the label: its old arrows are removed and the other text
        /// boxes are disabled, so the drag reaches the canvas.
        /// </summary>
        private void setLeaderItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _leaderTextBox = GetMenuTextBox(sender) as QuavivanTextBox;
                if (_leaderTextBox.Leader != null && _leaderTextBox.Leader.Arrow != null)
                {
                    foreach (Path path in _leaderTextBox.Leader.Arrow)
                    {
                        SitePlan2D.Children.Remove(path);
                    }
                }
                ToggleTextBoxEnable(false, SitePlan2D.Children, true);
                ProjectOutput.Instance.OutputStatus = "Click and drag to place a leader. The arrow will point away from where you originally click.";
                _addLeaderActive = true;
            }
            catch { }
        }

        private void deleteLeaderItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                QuavivanTextBox tb = GetMenuTextBox(sender) as QuavivanTextBox;
                if (tb.Leader != null && tb.Leader.Arrow != null)
                {
                    foreach (Path path in tb.Leader.Arrow)
                    {
                        SitePlan2D.Children.Remove(path);
                    }
                }
                tb.Leader = new LeaderInformation();
            }
            catch { }
        }

        /// <summary>
        /// A text box left empty is removed from the site canvas when it loses focus.
        /// </summary>
        private void tb_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text == String.Empty)
                    SitePlan2D.Children.Remove(sender as TextBox);
            }
            catch { }
        }

        #endregion
    }
}
