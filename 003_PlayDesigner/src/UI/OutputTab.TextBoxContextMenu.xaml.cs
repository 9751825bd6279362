/*
 * Builds the right-click menus for text boxes on an output tab, fills a blank box with use-zone or
 * slide-zone text, and sets which toolbar controls show for each output type.
 * SetTextBoxContextMenu appends delete, move, resize, font, zone and alignment items to a box's
 * ContextMenu and wires each item to a click handler on this class. It picks icons and enabled
 * states from the box's current font size and alignment. AddUseZoneText_Click and
 * AddSlideZoneText_Click reach the box through the menu's PlacementTarget and restyle it, then
 * give it a fresh ContextMenu and call SetTextBoxContextMenu again so the status rows show the new
 * font. SetLegendTextBoxContextMenu builds a shorter menu for legend boxes, and
 * SetOutputTabVisibility records the output type and sets control visibility to match it.
 */
namespace PlayDesigner.UI
{
    using System;
    using HtmlAgilityPack;
    using PlayDesigner.Data_Structures;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Markup;
    using System.Windows.Media;
    using HelixToolkit.Wpf;
    using static System.Collections.Specialized.BitVector32;
    using System.Printing;
    using System.Windows.Threading;

    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Adds items to the box's menu without clearing it, so calling this again on the same menu
        /// lists every item twice; the zone-text handlers below replace the menu before they call
        /// it. tb must not be null, because it is dereferenced straight away.
        /// </summary>
        public void SetTextBoxContextMenu(TextBox tb)
        {
            #region Delete
            // A menu is created only when the box has none; an existing menu keeps its items, and
            // the items below are added after them.
            if (tb.ContextMenu == null)
                tb.ContextMenu = new System.Windows.Controls.ContextMenu();

            System.Windows.Controls.MenuItem deleteItem = new System.Windows.Controls.MenuItem();
            deleteItem.Header = "Delete Text Box";
            deleteItem.Click += new RoutedEventHandler(deleteItem_Click);
            deleteItem.HorizontalAlignment = HorizontalAlignment.Left;
            // Every icon in this menu is loaded from a relative URI under the ContextMenu images
            // folder and shown at 20 by 20.
            var image1 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/Text_Remove.png", UriKind.Relative));
            deleteItem.Icon = new System.Windows.Controls.Image { Source = image1, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(deleteItem);
            #endregion

            #region Move
            System.Windows.Controls.MenuItem moveItem = new System.Windows.Controls.MenuItem();
            moveItem.Header = "Move Text Box";
            moveItem.Click += new RoutedEventHandler(moveItem_Click);
            moveItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image2 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/TextBox_Move.png", UriKind.Relative));
            moveItem.Icon = new System.Windows.Controls.Image { Source = image2, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(moveItem);
            #endregion

            #region Resize
            System.Windows.Controls.MenuItem resizeItem = new System.Windows.Controls.MenuItem();
            resizeItem.Header = "Resize Text Box";
            resizeItem.Click += new RoutedEventHandler(resizeItem_Click);
            resizeItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image3 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/TextBox_Resize.png", UriKind.Relative));
            resizeItem.Icon = new System.Windows.Controls.Image { Source = image3, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(resizeItem);

            // Auto-resize goes to tb_AutoResize rather than a *_Click method; that method only
            // needs the RoutedEventHandler signature to be wired here.
            System.Windows.Controls.MenuItem resizeAutoItem = new System.Windows.Controls.MenuItem();
            resizeAutoItem.Header = "Auto-Resize Text Box";
            resizeAutoItem.Click += new RoutedEventHandler(tb_AutoResize);
            resizeAutoItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image4 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/TextBox_AutoResize.png", UriKind.Relative));
            resizeAutoItem.Icon = new System.Windows.Controls.Image { Source = image4, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(resizeAutoItem);
            #endregion

            tb.ContextMenu.Items.Add(new System.Windows.Controls.Separator());

            #region Font   
            System.Windows.Controls.MenuItem fontFamilyStatusItem = new System.Windows.Controls.MenuItem();
            // The header copies the font family at the moment the menu is built; it does not
            // update by itself if the font changes later.
            fontFamilyStatusItem.Header = "Font Family: " + tb.FontFamily.ToString();
            fontFamilyStatusItem.HorizontalAlignment = HorizontalAlignment.Left;
            // With hit testing off the row ignores the mouse, so it works as a read-only label
            // inside the menu rather than as a command.
            fontFamilyStatusItem.IsHitTestVisible = false;
            var image5 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/Font.png", UriKind.Relative));
            fontFamilyStatusItem.Icon = new System.Windows.Controls.Image { Source = image5, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontFamilyStatusItem);

            System.Windows.Controls.MenuItem fontSizeStatusItem = new System.Windows.Controls.MenuItem();
            // Like the family row, this shows the size at build time; the zone-text handlers
            // rebuild the menu after changing the size so the row is current.
            fontSizeStatusItem.Header = "Font Size: " + tb.FontSize.ToString();
            fontSizeStatusItem.HorizontalAlignment = HorizontalAlignment.Left;
            fontSizeStatusItem.IsHitTestVisible = false;
            var image6 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontSize.png", UriKind.Relative));
            fontSizeStatusItem.Icon = new System.Windows.Controls.Image { Source = image6, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontSizeStatusItem);

            System.Windows.Controls.MenuItem modifyFontItem = new System.Windows.Controls.MenuItem();
            modifyFontItem.Header = "Modify Font Size";
            modifyFontItem.Click += new RoutedEventHandler(textSizeModify_Click);
            modifyFontItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image7 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/ModifyFont.png", UriKind.Relative));
            modifyFontItem.Icon = new System.Windows.Controls.Image { Source = image7, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(modifyFontItem);

            System.Windows.Controls.MenuItem textSizeIncreaseItem = new System.Windows.Controls.MenuItem();
            textSizeIncreaseItem.Header = "Increase Text Size";
            textSizeIncreaseItem.Click += new RoutedEventHandler(textSizeIncreaseItem_Click);
            textSizeIncreaseItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image8 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontSize_Increase.png", UriKind.Relative));
            textSizeIncreaseItem.Icon = new System.Windows.Controls.Image { Source = image8, Width = 20, Height = 20 };

            // The check is exact equality, so only a box whose FontSize equals _MaxFontSize has
            // this item disabled; any other size leaves it enabled.
            if (tb.FontSize == this._MaxFontSize)
                textSizeIncreaseItem.IsEnabled = false;
            else
                textSizeIncreaseItem.IsEnabled = true;

            tb.ContextMenu.Items.Add(textSizeIncreaseItem);

            System.Windows.Controls.MenuItem textSizeDecreaseItem = new System.Windows.Controls.MenuItem();
            textSizeDecreaseItem.Header = "Decrease Text Size";
            textSizeDecreaseItem.Click += new RoutedEventHandler(textSizeDecreaseItem_Click);
            textSizeDecreaseItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image9 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontSize_Decrease.png", UriKind.Relative));
            textSizeDecreaseItem.Icon = new System.Windows.Controls.Image { Source = image9, Width = 20, Height = 20 };

            // Mirrors the increase check: the item is disabled only when FontSize equals
            // _MinFontSize exactly.
            if (tb.FontSize == this._MinFontSize)
                textSizeDecreaseItem.IsEnabled = false;
            else
                textSizeDecreaseItem.IsEnabled = true;
            tb.ContextMenu.Items.Add(textSizeDecreaseItem);
            #endregion

            tb.ContextMenu.Items.Add(new System.Windows.Controls.Separator());

            #region Teams & Slide Gap
            // Zone items appear only for SITEPLAN, not SITEPLANFOOTINGS, even though
            // SetOutputTabVisibility shows the zone toolbar buttons for both types.
            if (this._oType == OutputType.SITEPLAN)
            {
                // These two items have no icon, unlike the items above.
                System.Windows.Controls.MenuItem addUseZoneItem = new System.Windows.Controls.MenuItem();
                addUseZoneItem.Header = "Add Use Zone Text";
                addUseZoneItem.Click += new RoutedEventHandler(AddUseZoneText_Click);
                addUseZoneItem.HorizontalAlignment = HorizontalAlignment.Left;
                tb.ContextMenu.Items.Add(addUseZoneItem);

                System.Windows.Controls.MenuItem addSlideZoneItem = new System.Windows.Controls.MenuItem();
                addSlideZoneItem.Header = "Add Slide Zone Text";
                addSlideZoneItem.Click += new RoutedEventHandler(AddSlideZoneText_Click);
                addSlideZoneItem.HorizontalAlignment = HorizontalAlignment.Left;
                tb.ContextMenu.Items.Add(addSlideZoneItem);

                // The trailing separator is added only with the zone items, so other output types
                // don't get two separators in a row.
                tb.ContextMenu.Items.Add(new System.Windows.Controls.Separator());
            }
            #endregion

            #region Align
            System.Windows.Controls.MenuItem fontAlignmentVerticalTopItem = new System.Windows.Controls.MenuItem { Header =  "Font Align Vertical Top", HorizontalAlignment = HorizontalAlignment.Left };
            fontAlignmentVerticalTopItem.Click += new RoutedEventHandler(fontAlignmentVTopItem_Click);
            var image10 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_VTop.png", UriKind.Relative));
            // The _Over icon marks the alignment the box already uses. A box set to Stretch or
            // another alignment not tested here gets no highlighted vertical item.
            if (tb.VerticalContentAlignment == VerticalAlignment.Top)
                image10 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_VTop_Over.png", UriKind.Relative));
            fontAlignmentVerticalTopItem.Icon = new System.Windows.Controls.Image { Source = image10, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentVerticalTopItem);

            System.Windows.Controls.MenuItem fontAlignmentVerticalCenterItem = new System.Windows.Controls.MenuItem { Header = "Font Align Vertical Center", HorizontalAlignment = HorizontalAlignment.Left };
            fontAlignmentVerticalCenterItem.Click += new RoutedEventHandler(fontAlignmentVCenterItem_Click);
            var image11 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_VCenter.png", UriKind.Relative));
            if (tb.VerticalContentAlignment == VerticalAlignment.Center)
                image11 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_VCenter_Over.png", UriKind.Relative));
            fontAlignmentVerticalCenterItem.Icon = new System.Windows.Controls.Image { Source = image11, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentVerticalCenterItem);

            System.Windows.Controls.MenuItem fontAlignmentVerticalBottomItem = new System.Windows.Controls.MenuItem { Header = "Font Align Vertical Bottom", HorizontalAlignment = HorizontalAlignment.Left };
            fontAlignmentVerticalBottomItem.Click += new RoutedEventHandler(fontAlignmentVBottomItem_Click);
            var image12 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_VBottom.png", UriKind.Relative));
            if (tb.VerticalContentAlignment == VerticalAlignment.Bottom)
                image12 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_VBottom_Over.png", UriKind.Relative));
            fontAlignmentVerticalBottomItem.Icon = new System.Windows.Controls.Image { Source = image12, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentVerticalBottomItem);

            tb.ContextMenu.Items.Add(new System.Windows.Controls.Separator());

            // Horizontal items read TextAlignment, not HorizontalContentAlignment, so they show
            // text alignment inside the box; Justify highlights none of the three.
            System.Windows.Controls.MenuItem fontAlignmentHorizontalLeftItem = new System.Windows.Controls.MenuItem();
            fontAlignmentHorizontalLeftItem.Header = "Font Align Horizontal Left";
            fontAlignmentHorizontalLeftItem.Click += new RoutedEventHandler(fontAlignmentLeftItem_Click);
            fontAlignmentHorizontalLeftItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image13 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_Left.png", UriKind.Relative));
            if (tb.TextAlignment == TextAlignment.Left)
                image13 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_Left_Over.png", UriKind.Relative));
            fontAlignmentHorizontalLeftItem.Icon = new System.Windows.Controls.Image { Source = image13, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentHorizontalLeftItem);

            System.Windows.Controls.MenuItem fontAlignmentHorizontalCenterItem = new System.Windows.Controls.MenuItem();
            fontAlignmentHorizontalCenterItem.Header = "Font Align Horizontal Center";
            fontAlignmentHorizontalCenterItem.Click += new RoutedEventHandler(fontAlignmentCenterItem_Click);
            fontAlignmentHorizontalCenterItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image14 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_Center.png", UriKind.Relative));
            if (tb.TextAlignment == TextAlignment.Center)
                image14 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_Center_Over.png", UriKind.Relative));
            fontAlignmentHorizontalCenterItem.Icon = new System.Windows.Controls.Image { Source = image14, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentHorizontalCenterItem);

            System.Windows.Controls.MenuItem fontAlignmentHorizontalRightItem = new System.Windows.Controls.MenuItem();
            fontAlignmentHorizontalRightItem.Header = "Font Align Horizontal Right";
            fontAlignmentHorizontalRightItem.Click += new RoutedEventHandler(fontAlignmentRightItem_Click);
            fontAlignmentHorizontalRightItem.HorizontalAlignment = HorizontalAlignment.Left;
            var image15 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_Right.png", UriKind.Relative));
            if (tb.TextAlignment == TextAlignment.Right)
                image15 = new BitmapImage(new System.Uri(@"../Images/ContextMenu/FontAlign_Right_Over.png", UriKind.Relative));
            fontAlignmentHorizontalRightItem.Icon = new System.Windows.Controls.Image { Source = image15, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentHorizontalRightItem);
            #endregion

            // Removing the handler before adding it keeps exactly one subscription even when this
            // method runs again on the same box, as the zone-text handlers do.
            tb.MouseDoubleClick -= Textbox_MouseDoubleClick;
            tb.MouseDoubleClick += Textbox_MouseDoubleClick;
        }

        /// <summary>
        /// Puts slide-zone text into the box that opened the menu, but only if the box is empty. It
        /// then restyles the box and rebuilds its menu.
        /// </summary>
        private void AddSlideZoneText_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Stays empty unless one of the ASTMUseZone branches below assigns a message.
                string body = string.Empty;

                // MetricUnits on the main window picks metres or feet and inches for the message.
                if (_MainWindow.MetricUnits)
                {
                    // With ASTMUseZone true the metric text says 1.83M, and false gives 1.8M. If
                    // the property matches neither test, which can only happen if it is nullable
                    // and null, body stays empty.
                    if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == true)
                        body = "1.83M MINIMUM SLIDE ZONE";
                    else if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == false)
                        body = "1.8M MINIMUM SLIDE ZONE";
                }
                else
                {
                    // The imperial pair follows the same rule: true gives 6 FT, false gives 5 FT -
                    // 11 IN.
                    if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == true)
                        body = "6 FT MINIMUM SLIDE ZONE";
                    else if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == false)
                        body = "5 FT - 11 IN MINIMUM SLIDE ZONE";
                }

                // If sender is not a MenuItem, or its Parent is not a ContextMenu, the next
                // dereference throws. The catch below then ends the handler with no message.
                var mnui = sender as MenuItem;
                var contextMenuOwner = mnui.Parent as ContextMenu;
                // A menu opened over anything other than a TextBox falls through and the click has
                // no effect.
                if (contextMenuOwner.PlacementTarget is TextBox)
                {
                    var tb = contextMenuOwner.PlacementTarget as TextBox;

                    // Only a box whose Text is exactly empty is changed; any other text, including
                    // whitespace, shows the message instead.
                    if (tb.Text == string.Empty)
                    {
                        tb.FontSize = 12;
                        tb.BorderThickness = new Thickness(.5);
                        tb.BorderBrush = new SolidColorBrush(Colors.LightGray);
                        tb.TextWrapping = System.Windows.TextWrapping.Wrap;
                        tb.Background = Brushes.Transparent;
                        // Z-index 9999 draws the box above sibling elements in its Panel that have
                        // a lower ZIndex.
                        tb.SetValue(Panel.ZIndexProperty, 9999);
                        // Each successful run adds one LostFocus subscription. A second run is
                        // only possible after the user clears the text again.
                        tb.LostFocus += tb_LostFocus;
                        tb.TextAlignment = TextAlignment.Center;
                        tb.FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                        tb.Text = body;
                        // Width and Height are assigned after ResizeTextBoxToText, so the 70 by 70
                        // size replaces any size that method set.
                        ResizeTextBoxToText(tb);
                        tb.Height = 70;
                        tb.Width = 70;
                        // A new, empty menu stops SetTextBoxContextMenu from appending a second
                        // copy of every item to the old menu. It also lets the status rows read
                        // the new 12-point size and default font.
                        tb.ContextMenu = new System.Windows.Controls.ContextMenu();
                        SetTextBoxContextMenu(tb);
                    }
                    else
                        System.Windows.MessageBox.Show("Slide zone text can only be added to a blank TextBox");
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Same flow as AddSlideZoneText_Click; only the message text and the warning differ. With
        /// ASTMUseZone true it gives 1.83M or 6 FT, and false gives 1.8M or 5 FT - 11 IN.
        /// </summary>
        private void AddUseZoneText_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string body = string.Empty;

                if (_MainWindow.MetricUnits)
                {
                    if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == true)
                        body = "1.83M MINIMUM USE ZONE";
                    else if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == false)
                        body = "1.8M MINIMUM USE ZONE";
                }
                else
                {
                    if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == true)
                        body = "6 FT MINIMUM USE ZONE";
                    else if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone == false)
                        body = "5 FT - 11 IN MINIMUM USE ZONE";
                }

                // A null or wrongly typed sender or parent throws here, and the catch swallows it,
                // so nothing is shown.
                var mnui = sender as MenuItem;
                var contextMenuOwner = mnui.Parent as ContextMenu;
                if (contextMenuOwner.PlacementTarget is TextBox)
                {
                    var tb = contextMenuOwner.PlacementTarget as TextBox;

                    // Non-empty boxes are left untouched and the user is told why.
                    if (tb.Text == string.Empty)
                    {
                        tb.FontSize = 12;
                        tb.BorderThickness = new Thickness(.5);
                        tb.BorderBrush = new SolidColorBrush(Colors.LightGray);
                        tb.TextWrapping = System.Windows.TextWrapping.Wrap;
                        tb.Background = Brushes.Transparent;
                        tb.SetValue(Panel.ZIndexProperty, 9999);
                        tb.LostFocus += tb_LostFocus;
                        tb.TextAlignment = TextAlignment.Center;
                        tb.FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                        tb.Text = body;
                        // The fixed 70 by 70 size set next replaces whatever size
                        // ResizeTextBoxToText produced.
                        ResizeTextBoxToText(tb);
                        tb.Height = 70;
                        tb.Width = 70;
                        // The menu is replaced before it is rebuilt, so items are not duplicated
                        // and the font rows show the restyled values.
                        tb.ContextMenu = new System.Windows.Controls.ContextMenu();
                        SetTextBoxContextMenu(tb);
                    }
                    else
                        System.Windows.MessageBox.Show("Use zone text can only be added to a blank TextBox");
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Builds a shorter menu for legend boxes: move, resize, a font-size row and
        /// increase/decrease. It has no icons, no delete, no alignment, and no min/max disabling.
        /// </summary>
        public void SetLegendTextBoxContextMenu(TextBox tb)
        {
            #region Move
            // As in SetTextBoxContextMenu, an existing menu keeps its items and these are appended
            // to it.
            if (tb.ContextMenu == null)
                tb.ContextMenu = new System.Windows.Controls.ContextMenu();

            System.Windows.Controls.MenuItem moveItem = new System.Windows.Controls.MenuItem();
            moveItem.Header = "Move Text Box";
            moveItem.Click += new RoutedEventHandler(moveItem_Click);
            moveItem.HorizontalAlignment = HorizontalAlignment.Left;
            tb.ContextMenu.Items.Add(moveItem);
            #endregion

            #region Resize
            System.Windows.Controls.MenuItem resizeItem = new System.Windows.Controls.MenuItem();
            resizeItem.Header = "Resize Text Box";
            resizeItem.Click += new RoutedEventHandler(resizeItem_Click);
            resizeItem.HorizontalAlignment = HorizontalAlignment.Left;
            tb.ContextMenu.Items.Add(resizeItem);
            #endregion

            tb.ContextMenu.Items.Add(new System.Windows.Controls.Separator());

            #region Font   
            System.Windows.Controls.MenuItem fontSizeStatusItem = new System.Windows.Controls.MenuItem();
            // Shows the size when the menu is built. The row is not clickable, and it does not
            // refresh after the size changes.
            fontSizeStatusItem.Header = "Font Size: " + tb.FontSize.ToString();
            fontSizeStatusItem.HorizontalAlignment = HorizontalAlignment.Left;
            fontSizeStatusItem.IsHitTestVisible = false;
            tb.ContextMenu.Items.Add(fontSizeStatusItem);

            System.Windows.Controls.MenuItem textSizeIncreaseItem = new System.Windows.Controls.MenuItem();
            textSizeIncreaseItem.Header = "Increase Text Size";
            textSizeIncreaseItem.Click += new RoutedEventHandler(textSizeIncreaseItem_Click);
            textSizeIncreaseItem.HorizontalAlignment = HorizontalAlignment.Left;
            tb.ContextMenu.Items.Add(textSizeIncreaseItem);

            System.Windows.Controls.MenuItem textSizeDecreaseItem = new System.Windows.Controls.MenuItem();
            textSizeDecreaseItem.Header = "Decrease Text Size";
            textSizeDecreaseItem.Click += new RoutedEventHandler(textSizeDecreaseItem_Click);
            textSizeDecreaseItem.HorizontalAlignment = HorizontalAlignment.Left;
            tb.ContextMenu.Items.Add(textSizeDecreaseItem);
            #endregion

            // This subscribes without removing first, so each call on the same box adds one more
            // Textbox_MouseDoubleClick handler.
            tb.MouseDoubleClick += Textbox_MouseDoubleClick;
        }

        public void ResetVisibility()
        {
        }

        /// <summary>
        /// Stores the output type, then shows or hides toolbar groups for it. Types with no case
        /// below only have the type recorded, and every control keeps its current visibility.
        /// </summary>
        private void SetOutputTabVisibility(OutputType oType)
        {
            // The type is stored before the switch, so it is recorded even for values that no case
            // handles.
            _outputTabType = oType;
            switch (oType)
            {
                // Site plan hides text-grid, bubble, textbox, font-reset, above/below text, leader
                // and FOT table controls. It shows the print-area and zone-text buttons.
                case OutputType.SITEPLAN:
                    //TEXTGRID
                    this.btnResetOriginalText.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTPROPERTIES
                    this.btnDisplayBubbles.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnDisplayTextboxes.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnResetFontSize.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTALIGNMENTPROPERTIES
                    this.btnDisplayTextboxes.Visibility = System.Windows.Visibility.Collapsed;
                    this.Seperator0.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnDisplayBubbles.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTPRINTAREA
                    this.SetPrintArea.Visibility = System.Windows.Visibility.Visible;

                    //TEXTTOOLS
                    this.btnAddAboveText.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddBelowText.Visibility = System.Windows.Visibility.Collapsed;
                    this.Reset_PTB_ToOrigin.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddUseZoneText.Visibility = System.Windows.Visibility.Visible;
                    this.btnAddSlideText.Visibility = System.Windows.Visibility.Visible;

                    //LEADERTOOLS
                    this.LeaderLockPanel.Visibility = System.Windows.Visibility.Collapsed;
                    this.LeaderButtonBar.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnClearAllLeaders.Visibility = System.Windows.Visibility.Collapsed;

                    // FOT TABLE CONTROLS
                    this.FOTTableControls.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                // Identical to SITEPLAN except that the FOT table controls are shown.
                case OutputType.SITEPLANFOOTINGS:
                    //TEXTGRID
                    this.btnResetOriginalText.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTPROPERTIES
                    this.btnDisplayBubbles.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnDisplayTextboxes.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnResetFontSize.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTALIGNMENTPROPERTIES
                    this.btnDisplayTextboxes.Visibility = System.Windows.Visibility.Collapsed;
                    this.Seperator0.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnDisplayBubbles.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTPRINTAREA
                    this.SetPrintArea.Visibility = System.Windows.Visibility.Visible;

                    //TEXTTOOLS
                    this.btnAddAboveText.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddBelowText.Visibility = System.Windows.Visibility.Collapsed;
                    this.Reset_PTB_ToOrigin.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddUseZoneText.Visibility = System.Windows.Visibility.Visible;
                    this.btnAddSlideText.Visibility = System.Windows.Visibility.Visible;

                    //LEADERTOOLS
                    this.LeaderLockPanel.Visibility = System.Windows.Visibility.Collapsed;
                    this.LeaderButtonBar.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnClearAllLeaders.Visibility = System.Windows.Visibility.Collapsed;

                    // FOT TABLE CONTROLS
                    this.FOTTableControls.Visibility = System.Windows.Visibility.Visible;
                    break;

                // Top view hides the zone-text buttons, underlay bar, textbox toggle and dimension
                // tools, and shows the font-size text and print area. Controls not named in this
                // case keep whatever visibility they already had.
                case OutputType.TOPVIEW:
                    //TEXTPROPERTIES
                    this.CurrentFontSizeTxt.Visibility = System.Windows.Visibility.Visible;

                    //TEXTTOOLS
                    this.btnAddSlideText.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddUseZoneText.Visibility = System.Windows.Visibility.Collapsed;

                    //UNDERLAYBAR
                    this.UnderlayBar.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTPROPERTIES
                    this.btnDisplayTextboxes.Visibility = System.Windows.Visibility.Collapsed;

                    //DIMTOOLS
                    this.DimTools.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTPRINTAREA
                    this.SetPrintArea.Visibility = System.Windows.Visibility.Visible;
                    this.btnAddUseZoneText.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddSlideText.Visibility = System.Windows.Visibility.Collapsed;

                    // FOT TABLE CONTROLS
                    this.FOTTableControls.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                // Identical to TOPVIEW except that the FOT table controls are shown.
                case OutputType.TOPVIEWFOOTINGS:
                    //TEXTPROPERTIES
                    this.CurrentFontSizeTxt.Visibility = System.Windows.Visibility.Visible;

                    //TEXTTOOLS
                    this.btnAddSlideText.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddUseZoneText.Visibility = System.Windows.Visibility.Collapsed;

                    //UNDERLAYBAR
                    this.UnderlayBar.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXTPROPERTIES
                    this.btnDisplayTextboxes.Visibility = System.Windows.Visibility.Collapsed;

                    //DIMTOOLS
                    this.DimTools.Visibility = System.Windows.Visibility.Collapsed;

                    //TEXSTPRINTAREA
                    this.SetPrintArea.Visibility = System.Windows.Visibility.Visible;
                    this.btnAddUseZoneText.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddSlideText.Visibility = System.Windows.Visibility.Collapsed;

                    // FOT TABLE CONTROLS
                    this.FOTTableControls.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }
    }
}
