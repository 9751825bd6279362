/*
 * Builds the right-click menus for the 3D site plan window and handles the structure-menu
 * commands. CreateQuavivanContextMenu fills a QuavivanTextBox's menu with editing, font,
 * alignment, background and information items, and stores the box in the menu's Tag so handlers
 * can find their target. CreateStructureContextMenu returns a per-structure menu whose Tag holds
 * the Component2D, and Window_ContextMenuOpening re-applies item visibility by fixed index each
 * time a menu opens. The Create, Update and Delete label handlers go from sender to menu Tag to
 * structure, then ask for confirmation, change the labels and clear the structure's highlight and
 * selection.
 */
using PlaneDescription;
using System.Collections.Generic;
using System.ComponentModel;
using PlayDesigner.BusinessLogicLayer;
using PlayDesigner.Data_Structures;
using PlayDesigner.Reporting;
using PlayDesigner.Utilities;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using HelixToolkit;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using P3D = System.Windows.Media.Media3D.Point3D;
using Vector = System.Windows.Vector;
using System.Windows.Media;
using PlayDesigner.UI.Helpers;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.TextFormatting;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region Context Menu - 3D View

        /// <summary>
        /// Adds the full text-box menu to ptb and attaches a double-click handler. An existing
        /// ContextMenu is reused, and the new items are appended after whatever it already holds.
        /// Enabled states and highlighted icons are computed once, from ptb's state at the moment
        /// this method runs.
        /// </summary>
        public void CreateQuavivanContextMenu(QuavivanTextBox ptb)
        {
            // Every icon path below is this prefix plus a file name, turned into a relative Uri,
            // so all menu images must sit together in this one folder.
            string imagesRoot = "../Images/ContextMenu/";

            // Creating the menu only when it is missing keeps any menu the text box already
            // carries; the items are added to that menu rather than to a replacement.
            if (ptb.ContextMenu == null)
                ptb.ContextMenu = new System.Windows.Controls.ContextMenu();

            #region setLeader

            MenuItem setLeaderItem = new MenuItem();
            setLeaderItem.Header = "Set Leader";
            // Like every clickable item here, this handler gets no direct reference to ptb; it has
            // to recover the text box through the menu's Tag, which is set at the end of this
            // method.
            setLeaderItem.Click += new RoutedEventHandler(setLeaderItem_Click);
            setLeaderItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi1_S = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "Leader_Add.png", System.UriKind.Relative));
            setLeaderItem.Icon = new System.Windows.Controls.Image() { Source = bi1_S, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(setLeaderItem);

            #endregion

            #region deleteLeader

            MenuItem deleteLeaderItem = new MenuItem();
            deleteLeaderItem.Header = "Delete Leader";
            deleteLeaderItem.Click += new RoutedEventHandler(deleteLeaderItem_Click);
            deleteLeaderItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi2_S = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "Leader_Remove.png", System.UriKind.Relative));
            deleteLeaderItem.Icon = new System.Windows.Controls.Image() { Source = bi2_S, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(deleteLeaderItem);

            #endregion

            // Separators only group the items visually. The order in which items are added is the
            // order the user sees.
            ptb.ContextMenu.Items.Add(new Separator());

            #region moveItem

            MenuItem moveItem = new MenuItem();
            moveItem.Header = "Move Text Box";
            moveItem.Click += new RoutedEventHandler(moveItem_Click);
            moveItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi3 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "TextBox_Move.png", System.UriKind.Relative));
            moveItem.Icon = new System.Windows.Controls.Image() { Source = bi3, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(moveItem);

            #endregion

            #region resizeItem

            MenuItem resizeItem = new MenuItem();
            resizeItem.Header = "Resize Text Box";
            resizeItem.Click += new RoutedEventHandler(resizeItem_Click);
            resizeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi4 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "TextBox_Resize.png", System.UriKind.Relative));
            resizeItem.Icon = new System.Windows.Controls.Image() { Source = bi4, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(resizeItem);

            #endregion

            #region AutoResizeItem

            MenuItem autoResizeItem = new MenuItem();
            autoResizeItem.Header = "Auto-Resize Text Box";
            // The auto-resize item points at tb_AutoResize, not at a method with a _Click name, so
            // a search for click handlers will not find it.
            autoResizeItem.Click += new RoutedEventHandler(tb_AutoResize);
            autoResizeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi5 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "TextBox_AutoResize.png", System.UriKind.Relative));
            autoResizeItem.Icon = new System.Windows.Controls.Image() { Source = bi5, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(autoResizeItem);

            #endregion

            ptb.ContextMenu.Items.Add(new Separator());

            #region moveToOriginItem

            // This item and the other items added without an Icon show only their header text,
            // with no image in the icon column.
            MenuItem moveToOriginItem = new MenuItem();
            moveToOriginItem.Header = "Reset Text Box Location";
            moveToOriginItem.Click += new RoutedEventHandler(moveToOriginItem_Click);
            moveToOriginItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ptb.ContextMenu.Items.Add(moveToOriginItem);

            #endregion

            ptb.ContextMenu.Items.Add(new Separator());

            #region fontFamily

            // The font family and font size entries show values and do nothing else. They have no
            // Click handler, and IsHitTestVisible is false, so the mouse cannot reach them.
            MenuItem fontFamilyInfo = new MenuItem();
            // The header is built from ptb.FontFamily when the menu is created. If the font
            // changes later, this text keeps the old family until the menu is rebuilt.
            fontFamilyInfo.Header = "Font Family: " + ptb.FontFamily.ToString();
            fontFamilyInfo.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            fontFamilyInfo.IsHitTestVisible = false;
            System.Windows.Media.Imaging.BitmapImage bi6 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "Font.png", System.UriKind.Relative));
            fontFamilyInfo.Icon = new System.Windows.Controls.Image() { Source = bi6, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(fontFamilyInfo);

            #endregion

            #region fontSize

            MenuItem fontSizeInfo = new MenuItem();
            // As with the family entry, the size is captured as text at build time. For example, a
            // 12-point box shows "Font Size: 12" even after the size is changed through the menu.
            fontSizeInfo.Header = "Font Size: " + ptb.FontSize.ToString();
            fontSizeInfo.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            fontSizeInfo.IsHitTestVisible = false;
            System.Windows.Media.Imaging.BitmapImage bi7 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontSize.png", System.UriKind.Relative));
            fontSizeInfo.Icon = new System.Windows.Controls.Image() { Source = bi7, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(fontSizeInfo);

            #endregion

            #region textSizeUpdate

            MenuItem tsuItem = new MenuItem();
            tsuItem.Header = "Update Font Size";
            tsuItem.Click += new RoutedEventHandler(textSizeUpdate_Click);
            tsuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ptb.ContextMenu.Items.Add(tsuItem);

            #endregion

            #region textSizeModify

            MenuItem tsmItem = new MenuItem();
            tsmItem.Header = "Modify Font Size";
            tsmItem.Click += new RoutedEventHandler(textSizeModify_Click);
            tsmItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi8 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "ModifyFont.png", System.UriKind.Relative));
            tsmItem.Icon = new System.Windows.Controls.Image() { Source = bi8, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(tsmItem);

            #endregion

            #region textSizeIncrease

            MenuItem tsiItem = new MenuItem();
            tsiItem.Header = "Increase Font Size";
            tsiItem.Click += new RoutedEventHandler(textSizeIncreaseItem_Click);
            tsiItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi9 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontSize_Increase.png", System.UriKind.Relative));
            tsiItem.Icon = new System.Windows.Controls.Image() { Source = bi9, Width = 20, Height = 20 };
            // The increase item is disabled only when the current size exactly equals
            // _MaxFontSize. A size above the maximum, or one that differs only by a fraction,
            // leaves the item enabled. The check runs once, when the menu is built.
            if (ptb.FontSize == _MaxFontSize) tsiItem.IsEnabled = false; else tsiItem.IsEnabled = true;
            ptb.ContextMenu.Items.Add(tsiItem);

            #endregion

            #region textSizeDecrease

            MenuItem tsdItem = new MenuItem();
            tsdItem.Header = "Decrease Font Size";
            tsdItem.Click += new RoutedEventHandler(textSizeDecreaseItem_Click);
            tsdItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi10 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontSize_Decrease.png", System.UriKind.Relative));
            tsdItem.Icon = new System.Windows.Controls.Image() { Source = bi10, Width = 20, Height = 20 };
            // Mirrors the increase check: the decrease item is disabled only when the size exactly
            // equals _MinFontSize, and this is decided when the menu is built.
            if (ptb.FontSize == _MinFontSize) tsdItem.IsEnabled = false; else tsdItem.IsEnabled = true;
            ptb.ContextMenu.Items.Add(tsdItem);

            #endregion

            ptb.ContextMenu.Items.Add(new Separator());

            #region text line item add above

            // The "Add (above)", "Add (below)" and "Remove (above/below)" items have no icons and
            // reach ptb through the menu Tag, like the other handlers.
            MenuItem addAboveItem = new MenuItem();
            addAboveItem.Header = "Add (above)";
            addAboveItem.Click += new RoutedEventHandler(AddAboveText_Click);
            addAboveItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ptb.ContextMenu.Items.Add(addAboveItem);

            #endregion

            #region text line item add below

            MenuItem addBelowItem = new MenuItem();
            addBelowItem.Header = "Add (below)";
            addBelowItem.Click += new RoutedEventHandler(AddBelowText_Click);
            addBelowItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ptb.ContextMenu.Items.Add(addBelowItem);

            #endregion

            #region text line item remove above/below

            MenuItem removeABItem = new MenuItem();
            removeABItem.Header = "Remove (above/below)";
            removeABItem.Click += new RoutedEventHandler(RemoveABText_Click);
            removeABItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ptb.ContextMenu.Items.Add(removeABItem);

            #endregion

            ptb.ContextMenu.Items.Add(new Separator());

            #region font alignment vertical top

            MenuItem alignVTopItem = new MenuItem() { Header = "Font Vertical Align Top", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            alignVTopItem.Click += new RoutedEventHandler(fontAlignmentVTopItem_Click);
            System.Windows.Media.Imaging.BitmapImage bi10a = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_VTop.png", System.UriKind.Relative));
            // The "_Over" image replaces the normal one when this alignment is the box's current
            // VerticalContentAlignment, so the active choice stands out among the three vertical
            // options.
            if (ptb.VerticalContentAlignment == System.Windows.VerticalAlignment.Top)
                bi10a = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_VTop_Over.png", System.UriKind.Relative));
            alignVTopItem.Icon = new System.Windows.Controls.Image() { Source = bi10a, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(alignVTopItem);

            #endregion

            #region font alignment vertical center

            MenuItem alignVCenterItem = new MenuItem() { Header = "Font Vertical Align Center", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            alignVCenterItem.Click += new RoutedEventHandler(fontAlignmentVCenterItem_Click);
            System.Windows.Media.Imaging.BitmapImage bi10b = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_VCenter.png", System.UriKind.Relative));
            if (ptb.VerticalContentAlignment == System.Windows.VerticalAlignment.Center)
                bi10b = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_VCenter_Over.png", System.UriKind.Relative));
            alignVCenterItem.Icon = new System.Windows.Controls.Image() { Source = bi10b, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(alignVCenterItem);

            #endregion

            #region font alignment vertical bottom

            MenuItem alignVBottomItem = new MenuItem() { Header = "Font Vertical Align Bottom", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            alignVBottomItem.Click += new RoutedEventHandler(fontAlignmentVBottomItem_Click);
            System.Windows.Media.Imaging.BitmapImage bi10c = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_VBottom.png", System.UriKind.Relative));
            if (ptb.VerticalContentAlignment == System.Windows.VerticalAlignment.Bottom)
                bi10c = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_VBottom_Over.png", System.UriKind.Relative));
            alignVBottomItem.Icon = new System.Windows.Controls.Image() { Source = bi10c, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(alignVBottomItem);

            #endregion

            ptb.ContextMenu.Items.Add(new Separator());

            #region textAlignmentLeft

            MenuItem alignLeftItem = new MenuItem();
            alignLeftItem.Header = "Font Alignment Left";
            alignLeftItem.Click += new RoutedEventHandler(fontAlignmentLeftItem_Click);
            alignLeftItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi10d = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_Left.png", System.UriKind.Relative));
            // The same highlighting applies to horizontal text alignment. Only the option that
            // matches ptb.TextAlignment gets its "_Over" image, for example the Center item when
            // the text is centred.
            if (ptb.TextAlignment == System.Windows.TextAlignment.Left)
                bi10d = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_Left_Over.png", System.UriKind.Relative));
            alignLeftItem.Icon = new System.Windows.Controls.Image() { Source = bi10d, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(alignLeftItem);

            #endregion

            #region textAlignmentCenter

            MenuItem alignCenterItem = new MenuItem();
            alignCenterItem.Header = "Font Alignment Center";
            alignCenterItem.Click += new RoutedEventHandler(fontAlignmentCenterItem_Click);
            alignCenterItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi10e = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_Center.png", System.UriKind.Relative));
            if (ptb.TextAlignment == System.Windows.TextAlignment.Center)
                bi10e = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_Center_Over.png", System.UriKind.Relative));
            alignCenterItem.Icon = new System.Windows.Controls.Image() { Source = bi10e, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(alignCenterItem);

            #endregion

            #region textAlignmentRight

            MenuItem alignRightItem = new MenuItem();
            alignRightItem.Header = "Font Alignment Right";
            alignRightItem.Click += new RoutedEventHandler(fontAlignmentRightItem_Click);
            alignRightItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage bi10f = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_Right.png", System.UriKind.Relative));
            if (ptb.TextAlignment == System.Windows.TextAlignment.Right)
                bi10f = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagesRoot + "FontAlign_Right_Over.png", System.UriKind.Relative));
            alignRightItem.Icon = new System.Windows.Controls.Image() { Source = bi10f, Width = 20, Height = 20 };
            ptb.ContextMenu.Items.Add(alignRightItem);

            #endregion

            ptb.ContextMenu.Items.Add(new Separator());

            #region background item

            // The background and information items set FontWeight to Normal explicitly, unlike the
            // items above, which take whatever weight the menu inherits.
            MenuItem background = new MenuItem() { Header = "Set Background", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            background.Click += new RoutedEventHandler(SetBackground_Click);
            ptb.ContextMenu.Items.Add((background));

            #endregion

            ptb.ContextMenu.Items.Add(new Separator());

            #region the textbox information item menu

            MenuItem tbinfo = new MenuItem() { Header = "TextBox Information", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            tbinfo.Click += new RoutedEventHandler(PCTextBoxInformation_Click);
            ptb.ContextMenu.Items.Add(tbinfo);

            #endregion

            // Storing the text box in the menu's Tag lets every handler go from sender to Parent
            // to Tag to reach the box. The handlers depend on this assignment being in place
            // before the menu can be opened.
            ptb.ContextMenu.Tag = ptb;
            // The double-click handler is attached with +=, so each call of this method adds one
            // more subscription of Textbox_MouseDoubleClick to the same box.
            ptb.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(Textbox_MouseDoubleClick);
        }
        
        /// <summary>
        /// Returns a new menu for one 2D structure and does not assign it to anything; the caller
        /// attaches it. The item order matters: Window_ContextMenuOpening finds items by position,
        /// with Select at 0, Information at 1, a separator at 2, Create, Update and Delete at 3 to
        /// 5, another separator at 6, and Front and Back at 7 and 8.
        /// </summary>
        System.Windows.Controls.ContextMenu CreateStructureContextMenu(Component2D comp2d)
        {
            // The Component2D is put in the Tag so the label handlers can get it back from the
            // clicked item's parent menu, and so Window_ContextMenuOpening can tell structure
            // menus from other menus.
            System.Windows.Controls.ContextMenu returnContextMenu = new System.Windows.Controls.ContextMenu() { Tag = comp2d };

            // Select
            System.Windows.Controls.MenuItem getSelect = new System.Windows.Controls.MenuItem() { Header = "Select Structure", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            // Visibility is set here for the first display only. Window_ContextMenuOpening
            // recomputes it each time the menu opens, because the button state it depends on can
            // change after the menu is built.
            getSelect.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
            getSelect.Click += new RoutedEventHandler(SelectStructure_Click);
            returnContextMenu.Items.Add(getSelect);

            // Information
            System.Windows.Controls.MenuItem getinfoItem = new System.Windows.Controls.MenuItem() { Header = "Get Structure Information", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            // The information item has no visibility condition and stays visible whatever state
            // the footings button is in.
            getinfoItem.Click += new RoutedEventHandler(GetStructureInformation_Click);
            returnContextMenu.Items.Add(getinfoItem);

            // dash line
            returnContextMenu.Items.Add(new Separator());

            // Create labels dialog
            System.Windows.Controls.MenuItem createTextLabelsItem = new System.Windows.Controls.MenuItem() { Header = "Create Text Labels", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            // Create, Update and Delete share the Select item's visibility rule: they show only
            // while SystemPropertyCheck returns true.
            createTextLabelsItem.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
            createTextLabelsItem.Click += new RoutedEventHandler(CreateTextLabels_Click);
            returnContextMenu.Items.Add(createTextLabelsItem);

            // Update labels dialog
            System.Windows.Controls.MenuItem updateTextLabelsItem = new System.Windows.Controls.MenuItem() { Header = "Update Text Labels", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            updateTextLabelsItem.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
            updateTextLabelsItem.Click += new RoutedEventHandler(UpdateTextLabels_Click);
            returnContextMenu.Items.Add(updateTextLabelsItem);

            // Delete labels dialog
            System.Windows.Controls.MenuItem deleteTextLabelsItem = new System.Windows.Controls.MenuItem() { Header = "Delete Text Labels", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            deleteTextLabelsItem.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
            deleteTextLabelsItem.Click += new RoutedEventHandler(DeleteTextLabels_Click);
            returnContextMenu.Items.Add(deleteTextLabelsItem);

            // dash line
            returnContextMenu.Items.Add(new Separator());

            // bring the selected structure to the front
            System.Windows.Controls.MenuItem toFrontItem = new System.Windows.Controls.MenuItem() { Header = "Send Structure to Front", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            // The front and back items are always visible and sit after the label group. The
            // opening handler does not touch them.
            toFrontItem.Click += new RoutedEventHandler(SendStructureToFront_Click);
            returnContextMenu.Items.Add(toFrontItem);

            // bring the selected structure to the back
            System.Windows.Controls.MenuItem toBackItem = new System.Windows.Controls.MenuItem() { Header = "Send Structure to Back", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            toBackItem.Click += new RoutedEventHandler(SendStructureToBackBtn_Click);
            returnContextMenu.Items.Add(toBackItem);

            // Each call returns a separate menu instance, so every structure has its own Tag and
            // its own visibility settings.
            return returnContextMenu;
        }

        /// <summary>
        /// Shows the size and font of the text box whose menu was clicked. Nothing happens unless
        /// the sender is a MenuItem and the menu's Tag holds a QuavivanTextBox.
        /// </summary>
        private void PCTextBoxInformation_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem parentMI = sender as MenuItem;
                // The cast is not null-checked. This handler assumes the item sits directly inside
                // a ContextMenu, as CreateQuavivanContextMenu places it.
                ContextMenu cm = parentMI.Parent as System.Windows.Controls.ContextMenu;
                if (cm.Tag is QuavivanTextBox)
                {
                    QuavivanTextBox ptb = cm.Tag as QuavivanTextBox;
                    // Width and Height are the box's set values, not its rendered size, so a box
                    // with no explicit size shows NaN. A 200 by 40 box with Arial at 12 reads
                    // "Size (WxH): 200px x 40px", then "FontFamily: Arial" and "FontSize:   12" on
                    // their own lines.
                    var info = string.Format("Size (WxH): {0}px x {1}px\nFontFamily: {2}\nFontSize:   {3}", ptb.Width, ptb.Height, ptb.FontFamily, ptb.FontSize);
                    ScrollerMsgBox dialog = new ScrollerMsgBox("TextBox Information", info, "Courier New", Brushes.WhiteSmoke, 150, 85);
                    // ShowDialog blocks until the information window is closed, so the handler
                    // returns only after that.
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns true only when the footings button's content, as text, reads exactly "Show
        /// Footings". Any other label, including one that differs only in case or spacing, returns
        /// false.
        /// </summary>
        bool SystemPropertyCheck()
        {
            // The check compares the button's display text, so renaming that caption changes which
            // structure-menu items appear and whether the label handlers do anything.
            return ShowFootingsBtn.Content.ToString() == "Show Footings";
        }

        /// <summary>
        /// Runs before any context menu in the window opens and refreshes the state-dependent items
        /// of structure menus. Menus on other elements are left as they are.
        /// </summary>
        private void Window_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement fe = e.Source as FrameworkElement;
            if (fe != null)
            {
                ContextMenu cm = fe.ContextMenu;
                // The Component2D Tag is how a structure menu is recognised. The test only checks
                // that the menu has at least one item, while the index reads below go up to 5, so
                // they depend on the nine-item layout from CreateStructureContextMenu.
                if (cm != null && cm.Items.Count > 0 && cm.Tag is Component2D)
                {
                    // Index 0 is the Select item. The "as" casts return null if an item at that
                    // position has another type, and the null checks then skip it.
                    MenuItem miSelect = cm.Items[0] as MenuItem;
                    if (miSelect != null)
                    {
                        miSelect.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
                    }
                    // Index 2 is the separator between Information and the label items. It is
                    // hidden together with the label group, so no separator is left on its own
                    // when those items are collapsed. CreateStructureContextMenu itself always
                    // creates this separator visible.
                    Separator sep1 = cm.Items[2] as Separator;
                    if (sep1 != null)
                    {
                        sep1.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
                    }
                    // Indices 3, 4 and 5 are Create, Update and Delete Text Labels, in the order
                    // they were added. SystemPropertyCheck is called again for each one.
                    MenuItem miCreate = cm.Items[3] as MenuItem;
                    if (miCreate != null)
                    {
                        miCreate.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
                    }
                    MenuItem miUpdate = cm.Items[4] as MenuItem;
                    if (miUpdate != null)
                    {
                        miUpdate.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
                    }
                    MenuItem miDelete = cm.Items[5] as MenuItem;
                    if (miDelete != null)
                    {
                        miDelete.Visibility = SystemPropertyCheck() ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        #endregion

        #region ButtonCode

        /// <summary>
        /// Removes the text labels of the structure under the menu after a Yes/No confirmation. The
        /// footings-button check is repeated here, so the command does nothing when the button text
        /// is not "Show Footings", even if the item is somehow visible.
        /// </summary>
        private void DeleteTextLabels_Click(object sender, RoutedEventArgs e)
        {
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                // Nothing happens unless the sender is a MenuItem whose direct parent is a
                // ContextMenu tagged with a Component2D. The same menu-to-structure path is used
                // by the Update and Create handlers.
                if (sender is MenuItem && (sender as MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is Component2D)
                {
                    Component2D comp2d = ((sender as MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag as Component2D;
                    if (comp2d != null)
                    {
                        // The structure's visual is expected to be a Canvas in the component's
                        // Content. The later Effect and Background changes are made on this
                        // canvas.
                        System.Windows.Controls.Canvas c = comp2d.Content as System.Windows.Controls.Canvas;
                        // The structure is looked up by the component's SiteID. A null result
                        // makes the two checks below fail, so no dialog is shown.
                        Site3DStructure selectedStructure = GetStructureFromSiteID(comp2d.SiteID);

                        // ToggleGlow runs before the confirmation, even when the lookup returned
                        // null. If the user answers No, the canvas stays as ToggleGlow left it,
                        // because the reset below happens only on Yes.
                        ToggleGlow(c, selectedStructure);

                        // The site information is created on first need. If OutputKCDInformation
                        // is still null after CreateTopViewSiteInformation, the next check fails
                        // and the command stops without a dialog.
                        if (TopViewSiteInformation.Instance.OutputKCDInformation == null && selectedStructure != null)
                            CreateTopViewSiteInformation();

                        if (TopViewSiteInformation.Instance.OutputKCDInformation != null && selectedStructure != null)
                        {
                            // The prompt names the structure by its StructureNumber from the
                            // design data, for example "Delete the text labels for the structure
                            // 12?".
                            string message = string.Format("Delete the text labels for the structure {0}?", selectedStructure.DesignTab.KCD_Data.StructureNumber);
                            MessageBoxResult result = MessageBox.Show(message, "Delete Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                // The deletion routine takes a list, so the single structure is
                                // wrapped in a one-element list.
                                DeleteQuavivanTextLabelsForSelected(new List<Site3DStructure>() { selectedStructure });
                                // After a confirmed action, the glow effect is removed and the
                                // canvas background is made transparent, whatever ToggleGlow had
                                // set.
                                c.Effect = null;
                                c.Background = Brushes.Transparent;

                                // The structure is also dropped from _SelectedStructures, so the
                                // visual reset and the selection state stay in step. Removal
                                // happens only if the ID is present, so a structure that was never
                                // selected causes no error.
                                if (selectedStructure != null && _SelectedStructures.ContainsKey(selectedStructure.ID))
                                {
                                    _SelectedStructures.Remove(selectedStructure.ID);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds text labels the structure is missing, after a confirmation. It follows the same
        /// gates as the delete handler: the footings-button text, the menu Tag, a found structure
        /// and available site information.
        /// </summary>
        private void UpdateTextLabels_Click(object sender, RoutedEventArgs e)
        {
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                if (sender is MenuItem && (sender as MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is Component2D)
                {
                    Component2D comp2d = ((sender as MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag as Component2D;
                    if (comp2d != null)
                    {
                        System.Windows.Controls.Canvas c = comp2d.Content as System.Windows.Controls.Canvas;
                        Site3DStructure selectedStructure = GetStructureFromSiteID(comp2d.SiteID);

                        ToggleGlow(c, selectedStructure);

                        if (TopViewSiteInformation.Instance.OutputKCDInformation == null && selectedStructure != null)
                            CreateTopViewSiteInformation();

                        // As in the other two handlers, the dialog appears only when both the site
                        // information and the structure are available. Otherwise the only visible
                        // effect is the earlier ToggleGlow call.
                        if (TopViewSiteInformation.Instance.OutputKCDInformation != null && selectedStructure != null)
                        {
                            string message = string.Format("Update missing text labels for the structure {0}?", selectedStructure.DesignTab.KCD_Data.StructureNumber);
                            MessageBoxResult result = MessageBox.Show(message, "Update Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                // UpdateTextLabelsForSite3DStructure changes the structure's
                                // TextLabelsList, and the loop below then reads that same list to
                                // decide which boxes to place on SitePlan2D.
                                UpdateTextLabelsForSite3DStructure(selectedStructure);

                                // Each box is passed to AddQuavivanTextBox only when ExistsPTB
                                // returns false for it against selectedStructure.TextLabelsList.
                                // That is the list being iterated, so the box is checked against
                                // the collection it comes from.
                                foreach (QuavivanTextBox ptb in selectedStructure.TextLabelsList)
                                {
                                    if (!ExistsPTB(ptb, selectedStructure.TextLabelsList))
                                        AddQuavivanTextBox(ptb, SitePlan2D);                                    
                                }

                                // Show the newly created and existing text boxes.
                                ShowText();
                                // The canvas and the selection are reset only after the labels
                                // have been updated and ShowText has run, the same way as in the
                                // delete and create handlers.
                                c.Effect = null;
                                c.Background = Brushes.Transparent;

                                if (selectedStructure != null && _SelectedStructures.ContainsKey(selectedStructure.ID))
                                {
                                    _SelectedStructures.Remove(selectedStructure.ID);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all text labels of the structure after a confirmation. Existing labels are
        /// deleted first, new ones are generated, and every generated box is added to SitePlan2D.
        /// </summary>
        private void CreateTextLabels_Click(object sender, RoutedEventArgs e)
        {
            // The same footings-button gate as in the other label handlers, repeated so the
            // command does nothing in the other button state.
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                if (sender is MenuItem && (sender as MenuItem).Parent is System.Windows.Controls.ContextMenu && ((sender as MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is Component2D)
                {
                    Component2D comp2d = ((sender as MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag as Component2D;
                    if (comp2d != null)
                    {
                        System.Windows.Controls.Canvas c = comp2d.Content as System.Windows.Controls.Canvas;
                        Site3DStructure selectedStructure = GetStructureFromSiteID(comp2d.SiteID);

                        ToggleGlow(c, selectedStructure);

                        if (TopViewSiteInformation.Instance.OutputKCDInformation == null && selectedStructure != null)
                        {
                            // Creating the site information here means the first label command on
                            // any structure also builds TopViewSiteInformation, which later
                            // commands then reuse.
                            CreateTopViewSiteInformation();
                        }

                        if (TopViewSiteInformation.Instance.OutputKCDInformation != null && selectedStructure != null)
                        {
                            string message = string.Format("Create text labels for the structure {0}?", selectedStructure.DesignTab.KCD_Data.StructureNumber);
                            MessageBoxResult result = MessageBox.Show(message, "Create Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                //First delete existing text labels
                                DeleteQuavivanTextLabelsForSelected(new List<Site3DStructure>() { selectedStructure });

                                // Generation fills selectedStructure.TextLabelsList. Because the
                                // delete has just run, the new set replaces the old labels instead
                                // of being added next to them.
                                CreateTextLabelsForSite3DStructure(selectedStructure);
                                // Unlike the update handler, every box in the list is added
                                // without an existence check, which relies on the deletion above
                                // having cleared the earlier boxes.
                                foreach (QuavivanTextBox ptb in selectedStructure.TextLabelsList)
                                {
                                    AddQuavivanTextBox(ptb, SitePlan2D);                                    
                                }

                                // Show the newly created and existing text boxes.
                                ShowText();
                                // The highlight is cleared and the structure deselected only on
                                // Yes. If the user answers No, the glow from ToggleGlow and any
                                // selection entry stay in place.
                                c.Effect = null;
                                c.Background = Brushes.Transparent;

                                if (selectedStructure != null && _SelectedStructures.ContainsKey(selectedStructure.ID))
                                {
                                    _SelectedStructures.Remove(selectedStructure.ID);
                                }
                            }
                        }                        
                    }
                }
            }
        }
        #endregion
    }
}
