/*
 * Builds and handles the right-click menu for text labels on the output canvas, the
 * QuavivanTextBox type, with matching branches for plain TextBox controls whose menu comes from
 * SetTextBoxContextMenu. SetQuavivanContextMenu appends leader, move and resize, font,
 * add-above/below and alignment items to a label's ContextMenu and wires each one to a handler.
 * Handlers that edit the label find it through the menu's PlacementTarget, apply the change, then
 * replace and rebuild the menu so its headers and enabled states show the new values. Two items
 * fill their submenus on hover and carry the label in Tag, so their sub-handlers read the label
 * from Tag rather than PlacementTarget. Most handlers swallow exceptions, so a failure ends the
 * handler silently.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        #region Modify FontSize into ContextMenu
        /// <summary>
        /// Lets the user pick an exact font size in a modal FontSizeWindow seeded with the current
        /// size. It then resizes the control to fit and rebuilds its menu so the "Font Size:"
        /// header and the increase/decrease states match the new size.
        /// </summary>
        private void textSizeModify_Click(object sender, RoutedEventArgs e)
        {
            // Any exception is swallowed, including the null dereference when the sender is not a
            // MenuItem or its parent is not a ContextMenu. In that case the font size stays as it
            // was.
            try
            {
                MenuItem tmpItem = sender as MenuItem;
                // The item must sit directly in the ContextMenu, as "Modify Font Size" does in
                // SetQuavivanContextMenu. PlacementTarget is then the control the menu was opened
                // on.
                ContextMenu tmpCM = tmpItem.Parent as ContextMenu;

                // QuavivanTextBox is tested before TextBox because the TextBox branch would also
                // match it; swapping the order would send labels to the plain-TextBox resize and
                // menu.
                if (tmpCM.PlacementTarget is QuavivanTextBox)
                {
                    QuavivanTextBox tmpPTB = tmpCM.PlacementTarget as QuavivanTextBox;
                    UI.Forms.FontSizeWindow fsw = new Forms.FontSizeWindow(tmpPTB.FontSize);
                    // ShowDialog blocks until the window closes, so NewFontSize is read only after
                    // the user has finished.
                    fsw.ShowDialog();

                    // A NewFontSize of 0 is taken as "no new size", and the current FontSize is
                    // kept.
                    if (fsw.NewFontSize != 0)
                        tmpPTB.FontSize = fsw.NewFontSize;

                    // Resizing is skipped for empty text. The menu is still rebuilt below.
                    if (tmpPTB.Text != "")
                    {
                        ResizeQuavivanTextBox(tmpPTB);
                    }

                    // The menu is replaced rather than cleared because SetQuavivanContextMenu only
                    // appends items; reusing the old menu would duplicate every entry. Rebuilding
                    // also refreshes the "Font Size:" header and the enabled state of increase and
                    // decrease.
                    tmpPTB.ContextMenu = new ContextMenu();
                    SetQuavivanContextMenu(tmpPTB);
                }
                else if (tmpCM.PlacementTarget is TextBox)
                {
                    // Plain TextBox branch. It follows the same steps but uses ResizeTextBoxToText
                    // and the TextBox menu builder.
                    TextBox tmpPTB = tmpCM.PlacementTarget as TextBox;
                    UI.Forms.FontSizeWindow fsw = new Forms.FontSizeWindow(tmpPTB.FontSize);
                    fsw.ShowDialog();

                    if (fsw.NewFontSize != 0)
                        tmpPTB.FontSize = fsw.NewFontSize;

                    if (tmpPTB.Text != "")
                    {
                        ResizeTextBoxToText(tmpPTB);
                    }

                    tmpPTB.ContextMenu = new ContextMenu();
                    SetTextBoxContextMenu(tmpPTB);
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Appends the full label menu to ptb.ContextMenu and creates a menu only when there is
        /// none. It never clears, so callers that rebuild must first assign a new ContextMenu, as
        /// every handler here does. Items are grouped by separators in this order: leader, text box
        /// move/resize, reset location, font info and size, add above/below, alignment.
        /// </summary>
        public void SetQuavivanContextMenu(QuavivanTextBox ptb)
        {
            if (ptb.ContextMenu == null)
                ptb.ContextMenu = new ContextMenu();

            //LEADER CONTROL
            MenuItem setLeaderItem = new MenuItem();
            setLeaderItem.Header = "Set Leader";
            // Each action item gets its own handler. The handler locates the label through the
            // menu's PlacementTarget when clicked, so no label reference is stored on the item.
            setLeaderItem.Click += new RoutedEventHandler(setLeaderItem_Click);
            setLeaderItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpSLeader = new BitmapImage(new Uri("../Images/ContextMenu/Leader_Add.png", UriKind.Relative));
            // Every icon is drawn at 20 by 20 so the menu rows stay a uniform height.
            setLeaderItem.Icon = new System.Windows.Controls.Image() { Source = bmpSLeader, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(setLeaderItem);

            MenuItem deleteLeaderItem = new MenuItem();
            deleteLeaderItem.Header = "Delete Leader";
            deleteLeaderItem.Click += new RoutedEventHandler(deleteLeaderItem_Click);
            deleteLeaderItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpDLeader = new BitmapImage(new Uri("../Images/ContextMenu/Leader_Remove.png", UriKind.Relative));
            deleteLeaderItem.Icon = new System.Windows.Controls.Image() { Source = bmpDLeader, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(deleteLeaderItem);

            // Separators only split the menu visually. Handlers that walk Parent links rely on
            // items being direct children of the ContextMenu, which separators do not change.
            ptb.ContextMenu.Items.Add(new Separator());

            //TEXTBOX CONTROL
            MenuItem moveItem = new MenuItem();
            moveItem.Header = "Move Text Box";
            moveItem.Click += new RoutedEventHandler(moveItem_Click);
            moveItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpMove = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_Move.png", UriKind.Relative));
            moveItem.Icon = new System.Windows.Controls.Image() { Source = bmpMove, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(moveItem);

            MenuItem resizeItem = new MenuItem();
            resizeItem.Header = "Resize Text Box";
            resizeItem.Click += new RoutedEventHandler(resizeItem_Click);
            resizeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpResize = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_Resize.png", UriKind.Relative));
            resizeItem.Icon = new System.Windows.Controls.Image() { Source = bmpResize, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(resizeItem);

            MenuItem autoResizeItem = new MenuItem();
            autoResizeItem.Header = "Auto-Resize Text Box";
            // Auto-resize is routed to tb_AutoResize rather than a click handler in this group.
            autoResizeItem.Click += new RoutedEventHandler(tb_AutoResize);
            autoResizeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpAutoResize = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_AutoResize.png", UriKind.Relative));
            autoResizeItem.Icon = new System.Windows.Controls.Image() { Source = bmpAutoResize, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(autoResizeItem);
            ptb.ContextMenu.Items.Add(new Separator());

            // This item has no Click handler. Its submenu is built on MouseEnter, and Tag holds
            // the label so the sub-items can reach it without PlacementTarget.
            MenuItem otherItem = new MenuItem() { Header = "Reset Text Location", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal, Tag = ptb };
            otherItem.MouseEnter += new MouseEventHandler(ResetTextLocation_MenuItem_MouseEnter);
            ptb.ContextMenu.Items.Add(otherItem);
            ptb.ContextMenu.Items.Add(new Separator());


            MenuItem textFont = new MenuItem();
            // The header captures the font family at build time. It only updates when the menu is
            // rebuilt.
            textFont.Header = "Font Family: " + ptb.FontFamily.ToString();
            textFont.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // IsHitTestVisible false makes this an information row that cannot be clicked or
            // highlighted.
            textFont.IsHitTestVisible = false;
            BitmapImage bmpFont = new BitmapImage(new Uri("../Images/ContextMenu/Font.png", UriKind.Relative));
            textFont.Icon = new System.Windows.Controls.Image() { Source = bmpFont, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(textFont);

            MenuItem textSize = new MenuItem();
            // Shows the size at build time, for example "Font Size: 12". Size-changing handlers
            // rebuild the menu so this text stays current.
            textSize.Header = "Font Size: " + ptb.FontSize.ToString();
            textSize.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            textSize.IsHitTestVisible = false;
            BitmapImage bmpSize = new BitmapImage(new Uri("../Images/ContextMenu/FontSize.png", UriKind.Relative));
            textSize.Icon = new System.Windows.Controls.Image() { Source = bmpSize, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(textSize);

            MenuItem modifyFontSize = new MenuItem();
            modifyFontSize.Header = "Modify Font Size";
            modifyFontSize.Click += new RoutedEventHandler(textSizeModify_Click);
            modifyFontSize.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpModFS = new BitmapImage(new Uri("../Images/ContextMenu/ModifyFont.png", UriKind.Relative));
            modifyFontSize.Icon = new System.Windows.Controls.Image() { Source = bmpModFS, Width = 20, Height = 20 };

            ptb.ContextMenu.Items.Add(modifyFontSize);

            MenuItem textIncreaseSize = new MenuItem();
            textIncreaseSize.Header = "Increase Font Size";
            textIncreaseSize.Click += new RoutedEventHandler(textSizeIncreaseItem_Click);
            textIncreaseSize.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpIncFontSize = new BitmapImage(new Uri("../Images/ContextMenu/FontSize_Increase.png", UriKind.Relative));
            textIncreaseSize.Icon = new System.Windows.Controls.Image() { Source = bmpIncFontSize, Width = 20, Height = 20 };

            // Increase is disabled only when FontSize equals _MaxFontSize exactly. A size that
            // does not land on the bound, such as one typed in FontSizeWindow, leaves the item
            // enabled.
            if (ptb.FontSize == _MaxFontSize)
                textIncreaseSize.IsEnabled = false;
            else
                textIncreaseSize.IsEnabled = true;

            ptb.ContextMenu.Items.Add(textIncreaseSize);

            MenuItem textDecreaseSize = new MenuItem();
            textDecreaseSize.Header = "Decrease Font Size";
            textDecreaseSize.Click += new RoutedEventHandler(textSizeDecreaseItem_Click);
            textDecreaseSize.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            BitmapImage bmpDecFontSize = new BitmapImage(new Uri("../Images/ContextMenu/FontSize_Decrease.png", UriKind.Relative));
            textDecreaseSize.Icon = new System.Windows.Controls.Image() { Source = bmpDecFontSize, Width = 20, Height = 20 };

            // Decrease is disabled by the same exact-equality test against _MinFontSize.
            if (ptb.FontSize == _MinFontSize)
                textDecreaseSize.IsEnabled = false;
            else
                textDecreaseSize.IsEnabled = true;

            ptb.ContextMenu.Items.Add(textDecreaseSize);

            ptb.ContextMenu.Items.Add(new Separator());

            MenuItem addAboveText = new MenuItem();
            // "Add (above)" and "Add (below)" append a suffix to the label text. Their handlers
            // below make sure each suffix is added only once.
            addAboveText.Header = "Add (above)";
            addAboveText.Click += new RoutedEventHandler(AddAboveText_Click);
            addAboveText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            ptb.ContextMenu.Items.Add(addAboveText);

            MenuItem addBelowText = new MenuItem();
            addBelowText.Header = "Add (below)";
            addBelowText.Click += new RoutedEventHandler(AddBelowText_Click);
            addBelowText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            ptb.ContextMenu.Items.Add(addBelowText);
            ptb.ContextMenu.Items.Add(new Separator());

            // Like "Reset Text Location", this item gets its submenu on hover from
            // TextAlignment_MenuItem_MouseEnter, with the label passed through Tag.
            MenuItem verticalAlignItem = new MenuItem() { Header = "Text Alignment", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal, Tag = ptb };
            verticalAlignItem.MouseEnter += new MouseEventHandler(TextAlignment_MenuItem_MouseEnter);

            ptb.ContextMenu.Items.Add(verticalAlignItem);

            // Every rebuild of the menu calls this method again, so any earlier double-click
            // subscription is removed first and the label keeps exactly one.
            ptb.MouseDoubleClick -= new MouseButtonEventHandler(Textbox_MouseDoubleClick);
            ptb.MouseDoubleClick += new MouseButtonEventHandler(Textbox_MouseDoubleClick);
        }

        /// <summary>
        /// Clears and refills the "Reset Text Location" submenu each time the pointer enters it, so
        /// repeated hovers never stack duplicate entries. Each sub-item copies the parent's Tag,
        /// because the click handlers read the label from Tag.
        /// </summary>
        private void ResetTextLocation_MenuItem_MouseEnter(object sender, MouseEventArgs e)
        {
            MenuItem par = (MenuItem)sender;
            // Clearing first is what keeps the count at three items no matter how many times the
            // mouse enters.
            par.Items.Clear();

            MenuItem autoPosText = new MenuItem();
            autoPosText.Tag = par.Tag;
            autoPosText.Header = "Auto-Position Text";
            autoPosText.Click += new RoutedEventHandler(AutoPositionText_Click);
            par.Items.Add(autoPosText);

            MenuItem compCenterText = new MenuItem();
            compCenterText.Tag = par.Tag;
            compCenterText.Header = "Text To Component Center";
            compCenterText.Click += new RoutedEventHandler(TextToComponentCenter_Click);
            par.Items.Add(compCenterText);

            MenuItem mateCenterText = new MenuItem();
            mateCenterText.Tag = par.Tag;
            mateCenterText.Header = "Text To Component Mate";
            mateCenterText.Click += new RoutedEventHandler(TextToComponentMate_Click);
            par.Items.Add(mateCenterText);
        }

        /// <summary>
        /// Places the label next to the component it depends on. It scans every output canvas under
        /// OT_DesignPanel for a Component2D whose ID equals tb.DependentComponent and stops at the
        /// first match. Nothing happens when no component matches or when Tag is not a label.
        /// </summary>
        private void AutoPositionText_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem itm = (sender as MenuItem);
                if (itm.Tag != null && itm.Tag is QuavivanTextBox)
                {
                    QuavivanTextBox tb = itm.Tag as QuavivanTextBox;

                    // Canvases are searched in the order GetAllOutputCanvas yields them. A
                    // matching ID on an earlier canvas wins.
                    IEnumerable<Canvas> tmp = GetAllOutputCanvas(OT_DesignPanel);
                    foreach (Canvas cv in tmp)
                    {
                        if (cv.Children.Count > 0)
                        {
                            foreach (object obj in cv.Children)
                            {
                                // Families in this list are placed at the mate center. Every other
                                // family is placed outside the component.
                                var newNames = new List<string> { "Decks", "Fillers" };

                                Component2D cmp = obj as Component2D;
                                // The two tests split on Family membership, so each child matches
                                // at most one. Children that are not Component2D yield null in
                                // both casts and are skipped.
                                if (cmp != null && !newNames.Contains(cmp.Family) && cmp.ID == tb.DependentComponent)
                                {
                                    PositionTextOutsideComponent(cmp, tb, false);
                                    // The return ends both loops, so only the first matching
                                    // component positions the label.
                                    return;
                                }

                                Component2D mate = obj as Component2D;
                                // For example, a component with Family "Decks" and a matching ID
                                // goes to PositionTextToMateCenter instead of the outside
                                // placement above.
                                if (mate != null && newNames.Contains(mate.Family) && mate.ID == tb.DependentComponent)
                                {
                                    PositionTextToMateCenter(mate, tb);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the label taken from the sub-item's Tag to its component's center through
        /// PositionTextToComponentCenter. A Tag that is null or not a label is ignored.
        /// </summary>
        private void TextToComponentCenter_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem itm = (sender as MenuItem);
                if (itm.Tag != null && itm.Tag is QuavivanTextBox)
                {
                    QuavivanTextBox tb = itm.Tag as QuavivanTextBox;

                    PositionTextToComponentCenter(tb);

                }
            }
        }

        /// <summary>
        /// Moves the label taken from Tag to its component's mate point through
        /// PositionTextToMatePointLocation. A Tag that is null or not a label is ignored.
        /// </summary>
        private void TextToComponentMate_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem itm = (sender as MenuItem);
                if (itm.Tag != null && itm.Tag is QuavivanTextBox)
                {
                    QuavivanTextBox tb = itm.Tag as QuavivanTextBox;

                    PositionTextToMatePointLocation(tb);

                }
            }
        }

        /// <summary>
        /// Rebuilds the alignment submenu on each hover so the highlighted "_Over" icon reflects
        /// the label's current TextAlignment. Nothing is added when Tag is not a QuavivanTextBox.
        /// </summary>
        private void TextAlignment_MenuItem_MouseEnter(object sender, MouseEventArgs e)
        {
            MenuItem par = (MenuItem)sender;
            par.Items.Clear();

            QuavivanTextBox tb;
            // The assignment inside the condition casts Tag once and tests the result. When the
            // test fails, the submenu is left empty after the clear above.
            if (par.Tag != null && (tb = par.Tag as QuavivanTextBox) != null)
            {
                MenuItem globalOrientationLeftItem = new MenuItem();
                globalOrientationLeftItem.Header = "Font Alignment Left";
                globalOrientationLeftItem.Click += new RoutedEventHandler(fontAlignmentLeftItem_Click);
                globalOrientationLeftItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                BitmapImage bmpHAlignCenter = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left.png", UriKind.Relative));
                // Only the option matching the current TextAlignment gets the "_Over" icon. Left,
                // Center and Right each highlight their own row. Justify matches none of them, so
                // no row is highlighted.
                if (tb.TextAlignment == System.Windows.TextAlignment.Left) bmpHAlignCenter = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left_Over.png", UriKind.Relative));

                globalOrientationLeftItem.Icon = new System.Windows.Controls.Image() { Source = bmpHAlignCenter, Width = 20, Height = 20 };

                par.Items.Add(globalOrientationLeftItem);

                MenuItem globalOrientationCenterItem = new MenuItem();
                globalOrientationCenterItem.Header = "Font Alignment Center";
                globalOrientationCenterItem.Click += new RoutedEventHandler(fontAlignmentCenterItem_Click);
                globalOrientationCenterItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                BitmapImage bmpHAlignLeft = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center.png", UriKind.Relative));
                if (tb.TextAlignment == System.Windows.TextAlignment.Center) bmpHAlignLeft = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center_Over.png", UriKind.Relative));

                globalOrientationCenterItem.Icon = new System.Windows.Controls.Image() { Source = bmpHAlignLeft, Width = 20, Height = 20 };

                par.Items.Add(globalOrientationCenterItem);

                MenuItem globalOrientationRightItem = new MenuItem();
                globalOrientationRightItem.Header = "Font Alignment Right";
                globalOrientationRightItem.Click += new RoutedEventHandler(fontAlignmentRightItem_Click);
                globalOrientationRightItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                BitmapImage bmpHAlignRight = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right.png", UriKind.Relative));
                if (tb.TextAlignment == System.Windows.TextAlignment.Right) bmpHAlignRight = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right_Over.png", UriKind.Relative));

                globalOrientationRightItem.Icon = new System.Windows.Controls.Image() { Source = bmpHAlignRight, Width = 20, Height = 20 };

                par.Items.Add(globalOrientationRightItem);

                par.Items.Add(new Separator());

                // The vertical options have no icons and no highlight, so the current
                // VerticalContentAlignment is not shown in the menu.
                MenuItem globalOrientationVerticalTopItem = new MenuItem() { Header = "Font Vertical Align Top", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                globalOrientationVerticalTopItem.Click += new RoutedEventHandler(fontAlignmentVTopItem_Click);
                par.Items.Add(globalOrientationVerticalTopItem);

                MenuItem globalOrientationVerticalCenterItem = new MenuItem() { Header = "Font Vertical Align Center", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                globalOrientationVerticalCenterItem.Click += new RoutedEventHandler(fontAlignmentVCenterItem_Click);
                par.Items.Add(globalOrientationVerticalCenterItem);

                MenuItem globalOrientationVerticalBottomItem = new MenuItem() { Header = "Font Vertical Align Bottom", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                globalOrientationVerticalBottomItem.Click += new RoutedEventHandler(fontAlignmentVBottomItem_Click);
                par.Items.Add(globalOrientationVerticalBottomItem);
            }
        }

        /// <summary>
        /// Expects the clicked item's Header to be a TextBox whose Tag is a label. Only when the
        /// current user name equals DevUser does it run resizetb with the label's text, size and
        /// the default output font, then write the returned resizestring into that header TextBox.
        /// Other users get no change.
        /// </summary>
        private void TextSizeInfo_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem par = sender as MenuItem;
                ContextMenu cm = par.Parent as ContextMenu;

                var ttt = (par.Header as TextBox).Tag as QuavivanTextBox;
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    System.Drawing.Size s1;
                    string resizestring;
                    // resizetb returns results through out parameters. Only resizestring is used
                    // here, and the size in s1 is discarded.
                    resizetb(ttt, ttt.Text, ttt.FontSize, PlayDesignerUserExt.DefaultOutputFont, "TEXT", out s1, out resizestring);
                    (par.Header as TextBox).Text = resizestring;
                }
            }
        }

        /// <summary>
        /// Applies a vertical content alignment to the control the menu was opened on, then
        /// rebuilds that control's menu. It handles two layouts: an item nested one level inside a
        /// submenu, such as the "Text Alignment" submenu items, and an item placed directly in a
        /// ContextMenu.
        /// </summary>
        private void fontVerticalAlignItem(object sender, VerticalAlignment textAlignment)
        {
            System.Windows.Controls.MenuItem myMenuItem = null;
            try
            {
                // A non-MenuItem sender makes myMenuItem null. The next line then throws, and the
                // catch at the end ends the handler silently.
                myMenuItem = sender as System.Windows.Controls.MenuItem;
                MenuItem parentItem = myMenuItem.Parent as MenuItem;
                ContextMenu cm;
                // A submenu item's Parent is the "Text Alignment" MenuItem, and that item's Parent
                // is the ContextMenu whose PlacementTarget is the label.
                if (parentItem != null && (cm = parentItem.Parent as ContextMenu) != null)
                {
                    // QuavivanTextBox is checked first so labels get their own menu instead of the
                    // plain TextBox menu.
                    if (cm.PlacementTarget is QuavivanTextBox)
                    {
                        QuavivanTextBox componentNameTB = cm.PlacementTarget as QuavivanTextBox;
                        componentNameTB.VerticalContentAlignment = textAlignment;
                        // The menu is replaced, not cleared, because the builders only append. The
                        // rebuilt menu starts without the hover-built submenu, which is filled
                        // again on the next hover.
                        componentNameTB.ContextMenu = new ContextMenu();
                        SetQuavivanContextMenu(componentNameTB);
                    }
                    else if (cm.PlacementTarget is TextBox)
                    {
                        TextBox componentNameTB = cm.PlacementTarget as TextBox;
                        componentNameTB.VerticalContentAlignment = textAlignment;
                        componentNameTB.ContextMenu = new ContextMenu();
                        SetTextBoxContextMenu(componentNameTB);
                    }
                }
                else
                {
                    // Fallback for an item that sits directly in a ContextMenu. If its Parent is
                    // not a ContextMenu either, nothing changes.
                    ContextMenu cm2 = myMenuItem.Parent as ContextMenu;
                    if (cm2 != null)
                    {
                        if (cm2.PlacementTarget is QuavivanTextBox)
                        {
                            QuavivanTextBox componentNameTB = cm2.PlacementTarget as QuavivanTextBox;
                            componentNameTB.VerticalContentAlignment = textAlignment;
                            componentNameTB.ContextMenu = new ContextMenu();
                            SetQuavivanContextMenu(componentNameTB);
                        }
                        else if (cm2.PlacementTarget is TextBox)
                        {
                            TextBox componentNameTB = cm2.PlacementTarget as TextBox;
                            componentNameTB.VerticalContentAlignment = textAlignment;
                            componentNameTB.ContextMenu = new ContextMenu();
                            SetTextBoxContextMenu(componentNameTB);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Top, Center and Bottom wrappers each pass a fixed VerticalAlignment to
        /// fontVerticalAlignItem so all three share one lookup path.
        /// </summary>
        private void fontAlignmentVTopItem_Click(object sender, RoutedEventArgs e)
        {
            fontVerticalAlignItem(sender, System.Windows.VerticalAlignment.Top);
        }
        private void fontAlignmentVCenterItem_Click(object sender, RoutedEventArgs e)
        {
            fontVerticalAlignItem(sender, System.Windows.VerticalAlignment.Center);
        }
        private void fontAlignmentVBottomItem_Click(object sender, RoutedEventArgs e)
        {
            fontVerticalAlignItem(sender, System.Windows.VerticalAlignment.Bottom);
        }

        /// <summary>
        /// Appends " (below)" to the text of the control the menu was opened on, resizes it to the
        /// longer text, and rebuilds its menu. Any exception, such as a sender that is not in a
        /// ContextMenu, is swallowed.
        /// </summary>
        private void AddBelowText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.MenuItem myMenuItem = sender as System.Windows.Controls.MenuItem;
                ContextMenu cm = myMenuItem.Parent as ContextMenu;
                if (cm.PlacementTarget is QuavivanTextBox)
                {
                    QuavivanTextBox componentNameTB = cm.PlacementTarget as QuavivanTextBox;
                    // The guard checks for "(below)" anywhere in the text, so the suffix is added
                    // once. For example, "QB" becomes "QB (below)", and a second click leaves it
                    // as is. The above and below checks are separate, so "QB (above) (below)" is
                    // possible.
                    if (!componentNameTB.Text.Contains("(below)"))
                    {
                        componentNameTB.Text = componentNameTB.Text + " (below)";

                        // Resizing must follow the text change, because the size is computed from
                        // the new, longer text.
                        ResizeQuavivanTextBox(componentNameTB);

                        // The menu is rebuilt only when the text actually changed. If the suffix
                        // was already there, the existing menu is kept.
                        componentNameTB.ContextMenu = new ContextMenu();
                        SetQuavivanContextMenu(componentNameTB);
                    }
                }
                else if (cm.PlacementTarget is TextBox)
                {
                    TextBox componentNameTB = cm.PlacementTarget as TextBox;
                    if (!componentNameTB.Text.Contains("(below)"))
                    {
                        componentNameTB.Text = componentNameTB.Text + " (below)";
                        // The plain TextBox branch follows the same order but uses its own resize
                        // and menu builder.
                        ResizeTextBoxToText(componentNameTB);
                        componentNameTB.ContextMenu = new ContextMenu();
                        SetTextBoxContextMenu(componentNameTB);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Mirror of AddBelowText_Click for the " (above)" suffix, with the same once-only guard,
        /// resize and rebuild order, and swallowed exceptions.
        /// </summary>
        private void AddAboveText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.MenuItem myMenuItem = sender as System.Windows.Controls.MenuItem;
                ContextMenu cm = myMenuItem.Parent as ContextMenu;
                if (cm.PlacementTarget is QuavivanTextBox)
                {
                    QuavivanTextBox componentNameTB = cm.PlacementTarget as QuavivanTextBox;
                    // Any existing "(above)" in the text blocks the append. For example, "WR
                    // (above)" stays unchanged on a repeat click.
                    if (!componentNameTB.Text.Contains("(above)"))
                    {
                        componentNameTB.Text = componentNameTB.Text + " (above)";

                        ResizeQuavivanTextBox(componentNameTB);

                        componentNameTB.ContextMenu = new ContextMenu();
                        SetQuavivanContextMenu(componentNameTB);
                    }
                }
                else if (cm.PlacementTarget is TextBox)
                {
                    TextBox componentNameTB = cm.PlacementTarget as TextBox;
                    if (!componentNameTB.Text.Contains("(above)"))
                    {
                        componentNameTB.Text = componentNameTB.Text + " (above)";
                        ResizeTextBoxToText(componentNameTB);
                        componentNameTB.ContextMenu = new ContextMenu();
                        SetTextBoxContextMenu(componentNameTB);
                    }
                }
            }
            catch { }
        }
    }
}
