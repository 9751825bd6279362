/*
 * Builds and maintains the right-click menus of the site plan window: one menu for Quavivan text
 * labels and one for 2D structure components. CreateQuavivanContextMenu fills a label's menu with
 * fixed items. Two of its submenus, text location and text alignment, are emptied and rebuilt each
 * time the mouse enters them, and the label is handed along through each item's Tag. Each
 * structure menu keeps its Component2D in the ContextMenu's Tag. Window_ContextMenuOpening later
 * re-applies visibility to items it finds by their fixed positions, so the item order in
 * CreateStructureContextMenu and the indexes read there must stay in step. The visibility of the
 * label-related structure items, and the delete action, both depend on the text of
 * ShowFootingsBtn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Threading;
using System.Data.SqlClient;

using SQLTables;

using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesigner.UI.Helpers;

using UtilitiesExt = PlayDesigner.Utilities.Utilities;
using System.Windows.Media.Effects;
using Ionic.Zip;
using Ionic.Crc;


using HelixToolkit;
using HelixToolkit.Wpf;
using System.Windows.Media.TextFormatting;
using System.Security.Cryptography;
using static PlayDesigner.Data_Structures.TopViewSiteInformation;
using Font = System.Drawing.Font;
using System.Windows.Automation;


namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Adds the label menu's items to ptb.ContextMenu and creates the menu only if there is
        /// none. Items are appended to whatever the menu already holds, and nothing is cleared
        /// here. At the end the ContextMenu's Tag is pointed at ptb. Handlers whose items carry no
        /// Tag of their own, such as the information item, find the label that way.
        /// </summary>
        public void CreateQuavivanContextMenu(QuavivanTextBox ptb)
        {

            SolidColorBrush ctxMenuFontBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF979797"));
            // Each icon below is a relative URI made from this folder prefix plus a file name, and
            // each is shown at 20 by 20.
            string pcImageFolder = "../Images/ContextMenu/";
            // Each block reuses this variable and assigns a fresh BitmapImage before setting its
            // icon, so no image carries over from one item to the next.
            System.Windows.Media.Imaging.BitmapImage pcImageSrc;

            // An existing menu is kept, so any items already in it stay ahead of the ones added
            // here.
            if (ptb.ContextMenu == null)
                ptb.ContextMenu = new System.Windows.Controls.ContextMenu();

            // Playdesigner Context Menu
            {
                // Set Leader
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Set Leader";
                    ctxMenuItem.Click += setLeaderItem_Click;
                    // For some reason, the default alignment for the header is centered.  Since we have an icon, we'll center it by
                    // default, and set default header alignments to the left.  This is so we don't have to specifically set each 'header' alignment.
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "Leader_Add.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                    // Items appear in the order they are added here; the blocks below follow the
                    // same pattern of create, wire the handler, align left, set the icon and add.
                    ptb.ContextMenu.Items.Add(ctxMenuItem);
                }

                // Remove Leader
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Delete Leader";
                    ctxMenuItem.Click += deleteLeaderItem_Click;                    
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "Leader_Remove.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                    ptb.ContextMenu.Items.Add(ctxMenuItem);

                }

                // Separators split the menu into groups: leader, box geometry, text location,
                // font, extra text, alignment, background and information.
                ptb.ContextMenu.Items.Add(new Separator());

                // Adjust position
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Move Text Box";
                    ctxMenuItem.Click += moveItem_Click;
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "TextBox_Move.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                    ptb.ContextMenu.Items.Add(ctxMenuItem);
                }

                // Adjust size
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Resize Text Box";
                    ctxMenuItem.Click += resizeItem_Click;
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "TextBox_Resize.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                    ptb.ContextMenu.Items.Add(ctxMenuItem);
                }

                // Auto-resize
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Auto-Resize Text Box";
                    ctxMenuItem.Click += tb_AutoResize;
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "TextBox_AutoResize.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });

                    ptb.ContextMenu.Items.Add(ctxMenuItem);
                }

                ptb.ContextMenu.Items.Add(new Separator());

                // Reset Text
                {
                    // Auto-Position Text Item
                    System.Windows.Controls.MenuItem resetTextMenuItem = new System.Windows.Controls.MenuItem() { Header = "Reset Text Location", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal, Tag = ptb };

                    // Create context menu items based on tag
                    resetTextMenuItem.MouseEnter += ResetTextLocation_MenuItem_MouseEnter;

                    // This item has no children until the mouse enters it.
                    // ResetTextLocation_MenuItem_MouseEnter then fills it and copies the Tag set
                    // above, which is the label, to each child so their click handlers can reach
                    // it.
                    ptb.ContextMenu.Items.Add(resetTextMenuItem);
                }

                ptb.ContextMenu.Items.Add(new Separator());

                // Text Size
                {
                    // Font Info
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        // The header is a snapshot taken when the menu is built. A later font
                        // change does not show here until this method runs again.
                        ctxMenuItem.Header = ("Font Family: " + ptb.FontFamily.ToString());
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        // Turning hit testing off makes the font family and font size rows
                        // display-only. They cannot be clicked or highlighted, and they have no
                        // handler.
                        ctxMenuItem.IsHitTestVisible = false;
                        pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "Font.png", System.UriKind.Relative));
                        ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }

                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = ("Font Size: " + ptb.FontSize.ToString());
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        ctxMenuItem.IsHitTestVisible = false;
                        pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "FontSize.png", System.UriKind.Relative));
                        ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }
                    
                    // Update Text Size
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = "Update Font Size";
                        ctxMenuItem.Click += textSizeUpdate_Click;
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        // In the font group, this is the only item built without an icon.
                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }

                    // Modify Text Size
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = "Modify Font Size";
                        ctxMenuItem.Click += textSizeModify_Click;                        
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "ModifyFont.png", System.UriKind.Relative));
                        ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }

                    // Increase Text Size
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = "Increase Font Size";
                        ctxMenuItem.Click += textSizeIncreaseItem_Click;
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "FontSize_Increase.png", System.UriKind.Relative));
                        ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });
                        
                        // The limit is compared by exact equality, so the item is disabled only
                        // when the size sits exactly on _MaxFontSize; any other size leaves it
                        // enabled. Like the headers above, this state is fixed when the menu is
                        // built.
                        if (ptb.FontSize == _MaxFontSize)
                            ctxMenuItem.IsEnabled = false;
                        else
                            ctxMenuItem.IsEnabled = true;

                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }

                    // Decrease Text Size
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = "Decrease Font Size";
                        ctxMenuItem.Click += textSizeDecreaseItem_Click;
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        pcImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(pcImageFolder + "FontSize_Decrease.png", System.UriKind.Relative));
                        ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = pcImageSrc, Width = 20, Height = 20 });

                        // Same rule as the increase item: only a size exactly equal to
                        // _MinFontSize disables this item, and the state is set when the menu is
                        // built.
                        if (ptb.FontSize == _MinFontSize)
                            ctxMenuItem.IsEnabled = false;                        
                        else
                            ctxMenuItem.IsEnabled = true;

                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }
                }

                ptb.ContextMenu.Items.Add(new Separator());

                // Add / Remove Text
                {
                    // Add above
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = "Add (above)";
                        ctxMenuItem.Click += AddAboveText_Click;
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }

                    // Add below
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = "Add (below)";
                        ctxMenuItem.Click += AddBelowText_Click;
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        
                        ptb.ContextMenu.Items.Add(ctxMenuItem);
                    }

                    // Remove Above/Below
                    {
                        System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                        ctxMenuItem.Header = "Remove (above/below)";
                        // One item covers both directions; RemoveABText_Click decides which extra
                        // text it removes.
                        ctxMenuItem.Click += RemoveABText_Click;
                        ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        
                        ptb.ContextMenu.Items.Add(ctxMenuItem);

                    }
                }

                ptb.ContextMenu.Items.Add(new Separator());

                // Text Alignment Options
                {
                    // Auto-Position Text Item
                    System.Windows.Controls.MenuItem textAlignSelectorMenuItem = new System.Windows.Controls.MenuItem() { Header = "Text Alignment", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal, Tag = ptb };

                    // Create context menu items based on tag
                    textAlignSelectorMenuItem.MouseEnter += TextAlignment_MenuItem_MouseEnter;

                    // This item is built empty, like the location item.
                    // TextAlignment_MenuItem_MouseEnter creates its children on hover, so the
                    // marked alignment matches the label at that moment rather than when this menu
                    // was built.
                    ptb.ContextMenu.Items.Add(textAlignSelectorMenuItem);
                }

                ptb.ContextMenu.Items.Add(new Separator());

                // Set Background
                {
                    System.Windows.Controls.MenuItem setBackgroundItem = new System.Windows.Controls.MenuItem() { Header = "Set Background", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
                    // Set Background and TextBox Information carry no Tag of their own.
                    // PCTextBoxInformation_Click reads the label from the ContextMenu's Tag
                    // instead.
                    setBackgroundItem.Click += SetBackground_Click;

                    ptb.ContextMenu.Items.Add(setBackgroundItem);
                }

                ptb.ContextMenu.Items.Add(new Separator());

                // Get Text Size
                {
                    System.Windows.Controls.MenuItem pcTextSizeItem = new System.Windows.Controls.MenuItem() { Header = "TextBox Information", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
                    pcTextSizeItem.Click += PCTextBoxInformation_Click;

                    ptb.ContextMenu.Items.Add(pcTextSizeItem);
                }

                // This is set last, after all items exist. Click handlers read it when clicked, so
                // it only has to be in place before the menu opens.
                ptb.ContextMenu.Tag = ptb;

                // Every rebuild of the menu calls this method again, so any earlier double-click
                // subscription is removed first and the label keeps exactly one.
                ptb.MouseDoubleClick -= Textbox_MouseDoubleClick;
                ptb.MouseDoubleClick += Textbox_MouseDoubleClick;

            }
        }

        /// <summary>
        /// Empties and refills the location submenu on every hover, so its three children are
        /// always new objects carrying the parent's current Tag. Without the Clear, each hover
        /// would add another set of three.
        /// </summary>
        private void ResetTextLocation_MenuItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = (System.Windows.Controls.MenuItem)sender;

            menuItem.Items.Clear();

            // Auto-Position Text Item
            {
                System.Windows.Controls.MenuItem autoPositionTextMenuItem = new System.Windows.Controls.MenuItem();
                // Each child copies the parent's Tag, the label, because its click handler reads
                // the label from the item's own Tag and not from the menu.
                autoPositionTextMenuItem.Tag = menuItem.Tag;
                autoPositionTextMenuItem.Header = "Auto-Position Text";
                autoPositionTextMenuItem.Click += AutoPositionText_Click;
                menuItem.Items.Add(autoPositionTextMenuItem);
            }

            // Component center
            {
                System.Windows.Controls.MenuItem textCompCenterMenuItem = new System.Windows.Controls.MenuItem();
                textCompCenterMenuItem.Tag = menuItem.Tag;
                textCompCenterMenuItem.Header = "Text To Component Center";
                textCompCenterMenuItem.Click += TextToComponentCenter_Click;
                menuItem.Items.Add(textCompCenterMenuItem);
            }

            // Component Mate
            {
                System.Windows.Controls.MenuItem textMateMenuItem = new System.Windows.Controls.MenuItem();
                textMateMenuItem.Tag = menuItem.Tag;
                textMateMenuItem.Header = "Text To Component Mate";
                textMateMenuItem.Click += TextToComponentMate_Click;
                menuItem.Items.Add(textMateMenuItem);
            }
        }

        /// <summary>
        /// The alignment submenu is rebuilt on each hover, so the "_Over" icon marks whichever
        /// horizontal alignment the text box has at that moment. Vertical options carry no such
        /// marker. If the Tag is not a QuavivanTextBox, the submenu is left empty.
        /// </summary>
        private void TextAlignment_MenuItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = (System.Windows.Controls.MenuItem)sender;

            menuItem.Items.Clear();

            if(menuItem.Tag != null && menuItem.Tag is QuavivanTextBox pTextBox)
            {
                // Horizontal Left
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Font Alignment Left";
                    ctxMenuItem.Click += fontAlignmentLeftItem_Click;
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    System.Windows.Media.Imaging.BitmapImage imageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left.png", System.UriKind.Relative));
                    // Example: for a label whose TextAlignment is Center, only the center row gets
                    // the _Over icon, and left and right keep their plain images. Justify matches
                    // none of the three rows, so no row is marked.
                    if (pTextBox.TextAlignment == System.Windows.TextAlignment.Left)
                        imageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left_Over.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = imageSrc, Width = 20, Height = 20 });

                    menuItem.Items.Add(ctxMenuItem);
                }

                // Horizontal Center
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Font Alignment Center";
                    ctxMenuItem.Click += fontAlignmentCenterItem_Click;
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    System.Windows.Media.Imaging.BitmapImage imageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center.png", System.UriKind.Relative));
                    if (pTextBox.TextAlignment == System.Windows.TextAlignment.Center)
                        imageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center_Over.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = imageSrc, Width = 20, Height = 20 });

                    menuItem.Items.Add(ctxMenuItem);
                }

                // Horizontal Right
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem();
                    ctxMenuItem.Header = "Font Alignment Right";
                    ctxMenuItem.Click += fontAlignmentRightItem_Click;
                    ctxMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    System.Windows.Media.Imaging.BitmapImage imageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right.png", System.UriKind.Relative));
                    if (pTextBox.TextAlignment == System.Windows.TextAlignment.Right)
                        imageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right_Over.png", System.UriKind.Relative));
                    ctxMenuItem.Icon = (new System.Windows.Controls.Image() { Source = imageSrc, Width = 20, Height = 20 });

                    menuItem.Items.Add(ctxMenuItem);
                }

                menuItem.Items.Add(new Separator());

                // Vertical Top
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem() { Header = "Font Vertical Align Top", HorizontalAlignment = System.Windows.HorizontalAlignment.Left};
                    ctxMenuItem.Click += fontAlignmentVTopItem_Click;

                    menuItem.Items.Add(ctxMenuItem);
                }

                // Vertical Center
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem() { Header = "Font Vertical Align Center", HorizontalAlignment = System.Windows.HorizontalAlignment.Left};
                    ctxMenuItem.Click += fontAlignmentVCenterItem_Click;

                    menuItem.Items.Add(ctxMenuItem);
                }

                // Vertical Bottom
                {
                    System.Windows.Controls.MenuItem ctxMenuItem = new System.Windows.Controls.MenuItem() { Header = "Font Vertical Align Bottom", HorizontalAlignment = System.Windows.HorizontalAlignment.Left};
                    ctxMenuItem.Click += fontAlignmentVBottomItem_Click;

                    menuItem.Items.Add(ctxMenuItem);
                }
            }
        }

        /// <summary>
        /// Repositions a label relative to the component it depends on. It scans every output
        /// canvas under SitePlan2D. The first canvas whose parent Component2D has an ID equal to
        /// the label's DependentComponent decides the placement, and the method returns right
        /// after. If no canvas matches, or the Tag is not a label, nothing moves.
        /// </summary>
        private void AutoPositionText_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem)
            {
                System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;

                if(menuItem.Tag != null && menuItem.Tag is QuavivanTextBox pTextBox)
                {
                    List<Canvas> outputCanvassesToSearch = GetAllOutputCanvas(SitePlan2D);

                    foreach (Canvas outputCanvas in outputCanvassesToSearch)
                    {
                        // First Parent should always be a component2d
                        if (outputCanvas.Parent is Component2D component)
                        {
                            // Decks and Fillers are placed at their mate center, and any other
                            // family is placed outside the component. The family test is an exact,
                            // case-sensitive string match. Example: a matching component of family
                            // "Decks" goes to PositionTextToMateCenter, while one of family
                            // "decks" goes to PositionTextOutsideComponent.
                            List<string> matesFamily = new List<string>() { "Decks", "Fillers" };

                            if (!matesFamily.Contains(component.Family) && component.ID == pTextBox.DependentComponent)
                            {
                                PositionTextOutsideComponent(component, pTextBox, false);
                                return;
                            }
                            else if (matesFamily.Contains(component.Family) && component.ID == pTextBox.DependentComponent)
                            {
                                PositionTextToMateCenter(component, pTextBox);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the label from the item's Tag, which the hover handler copied in, and hands it to
        /// PositionTextToComponentCenter. Unlike AutoPositionText_Click, this handler does no
        /// component search of its own.
        /// </summary>
        private void TextToComponentCenter_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem)
            {
                System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;

                if (menuItem.Tag != null && menuItem.Tag is QuavivanTextBox pTextBox)
                {
                    PositionTextToComponentCenter(pTextBox);
                }
            }
        }

        /// <summary>
        /// Same unwrapping as TextToComponentCenter_Click, but the label is passed to
        /// PositionTextToMatePointLocation.
        /// </summary>
        private void TextToComponentMate_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem)
            {
                System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;

                if (menuItem.Tag != null && menuItem.Tag is QuavivanTextBox pTextBox)
                {
                    PositionTextToMatePointLocation(pTextBox);
                }
            }
        }

        /// <summary>
        /// Builds a new menu for one structure and stores the component in the menu's Tag for the
        /// handlers. The item order is a contract. Window_ContextMenuOpening expects Select
        /// Structure at index 0, the first separator at 2, and the create, update and delete label
        /// items at 3, 4 and 5. Inserting or moving an item ahead of these shifts what that handler
        /// changes.
        /// </summary>
        private ContextMenu CreateStructureContextMenu(Component2D comp2d)
        {
            ContextMenu ctxMenu = new ContextMenu { Tag = comp2d };

            // Creat 'Select Structure' ContextMenu item.
            MenuItem selectStructureItem = new System.Windows.Controls.MenuItem() { Header = "Select Structure", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };

            // Visibility is set here for the first showing. Window_ContextMenuOpening sets it
            // again each time the menu opens, since the button text it reads can differ by then.
            if (SystemPropertyCheck())
                selectStructureItem.Visibility = System.Windows.Visibility.Visible;
            else
                selectStructureItem.Visibility = System.Windows.Visibility.Collapsed;

            selectStructureItem.Click += SelectStructure_Click;
            ctxMenu.Items.Add(selectStructureItem);

            // Creat 'Get Structure Information' ContextMenu item.
            MenuItem getInformationItem = new System.Windows.Controls.MenuItem() { Header = "Get Structure Information", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            getInformationItem.Click += GetStructureInformation_Click;
            // Get Structure Information is never collapsed, neither here nor when the menu opens.
            ctxMenu.Items.Add(getInformationItem);

            // Add Separator
            Separator separator = new Separator();
            // This separator starts visible whatever SystemPropertyCheck returns. Only
            // Window_ContextMenuOpening collapses it, together with the label items.
            ctxMenu.Items.Add(separator);

            // Create text labels
            MenuItem createTextLabels = new System.Windows.Controls.MenuItem() { Header = "Create Text Labels", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };

            if (SystemPropertyCheck())
                createTextLabels.Visibility = System.Windows.Visibility.Visible;
            else
                createTextLabels.Visibility = System.Windows.Visibility.Collapsed;
            createTextLabels.Click += CreateTextLabels_Click;
            ctxMenu.Items.Add(createTextLabels);

            // Update text labels
            MenuItem updateTextLabels = new System.Windows.Controls.MenuItem() { Header = "Update Text Labels", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };

            if (SystemPropertyCheck())
                updateTextLabels.Visibility = System.Windows.Visibility.Visible;
            else
                updateTextLabels.Visibility = System.Windows.Visibility.Collapsed;

            updateTextLabels.Click += UpdateTextLabels_Click;
            ctxMenu.Items.Add(updateTextLabels);

            MenuItem deleteTextLabels = new System.Windows.Controls.MenuItem() { Header = "Delete Text Labels", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };

            if (SystemPropertyCheck())
                deleteTextLabels.Visibility = System.Windows.Visibility.Visible;
            else
                deleteTextLabels.Visibility = System.Windows.Visibility.Collapsed;

            deleteTextLabels.Click += DeleteTextLabels_Click;
            ctxMenu.Items.Add(deleteTextLabels);
            
            // Add Separator
            Separator separator2 = new Separator();
            // Everything from here on, the second separator plus the ordering and rotation items,
            // is always visible and is never touched by Window_ContextMenuOpening.
            ctxMenu.Items.Add(separator2);

            // Send to front
            MenuItem sendToFront = new System.Windows.Controls.MenuItem() { Header = "Send Structure to Front", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            
            sendToFront.Click += SendStructureToFront_Click;
            ctxMenu.Items.Add(sendToFront);

            // Send to back
            MenuItem sendToBack = new System.Windows.Controls.MenuItem() { Header = "Send Structure to Back", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            
            sendToBack.Click += SendStructureToBackBtn_Click;
            ctxMenu.Items.Add(sendToBack);

            // Reset structure rotation
            MenuItem resetStructureRotation = new System.Windows.Controls.MenuItem() { Header = "Reset Structure Rotation", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontWeight = System.Windows.FontWeights.Normal };
            
            resetStructureRotation.Click += ResetStructureRotationBtn_Click;
            ctxMenu.Items.Add(resetStructureRotation);

            return ctxMenu;
        }

        /// <summary>
        /// Shows the label's Width, Height, FontFamily and FontSize in a dialog. Example: a 120 by
        /// 40 box at size 14 starts with "Size (WxH): 120px x 40px", followed by the family line
        /// and "FontSize:   14".
        /// </summary>
        private void PCTextBoxInformation_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem)
            {
                System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;

                // The text box is taken from the ContextMenu's Tag, which
                // CreateQuavivanContextMenu sets. This works only while the item sits directly in
                // that menu, not in a submenu.
                if (menuItem.Parent is System.Windows.Controls.ContextMenu contextMenu)
                {
                    if(contextMenu.Tag is QuavivanTextBox pTextbox)
                    {
                        string messageVal = string.Format("Size (WxH): {0}px x {1}px\nFontFamily: {2}\nFontSize:   {3}", pTextbox.Width, pTextbox.Height, pTextbox.FontFamily, pTextbox.FontSize);
                        // Courier New is monospaced, so the padded "FontSize:   " label lines up
                        // under "FontFamily: ", both 12 characters wide. ShowDialog blocks until
                        // the box is closed.
                        ScrollerMsgBox msgBox = new PlayDesigner.UI.Helpers.ScrollerMsgBox("TextBox Information", messageVal, "Courier New", System.Windows.Media.Brushes.WhiteSmoke, 150, 85);
                        msgBox.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the footings button's content, turned into a string, is exactly
        /// "Show Footings". Any other text, including a change of case, gives false. The structure
        /// menu's label items and the delete action both depend on this check.
        /// </summary>
        private bool SystemPropertyCheck()
        {
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Runs for context menus opened anywhere in the window. It acts only on structure menus,
        /// recognised by a Component2D in their Tag, and label menus and others pass through
        /// unchanged. It re-applies SystemPropertyCheck to the entries at indexes 0, 2, 3, 4 and 5,
        /// which match the layout built by CreateStructureContextMenu.
        /// </summary>
        private void Window_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // If the element that raised the event has no menu of its own, or has an empty one,
            // nothing is done.
            if (e.Source is FrameworkElement fe)
            {
                System.Windows.Controls.ContextMenu ctxMenu = fe.ContextMenu;

                if (ctxMenu != null && ctxMenu.Items.Count > 0)
                {
                    if(ctxMenu.Tag is Component2D)
                    {
                        // Each lookup uses as, so an entry of another type at that index becomes
                        // null and is skipped rather than causing an error.
                        MenuItem selectStructureMenuItem = ctxMenu.Items[0] as MenuItem;

                        if(selectStructureMenuItem != null)
                        {
                            if (SystemPropertyCheck())
                            {
                                selectStructureMenuItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                selectStructureMenuItem.Visibility = Visibility.Collapsed;
                            }
                        }

                        // Index 2 is the separator in front of the label items. It collapses with
                        // them, so only one separator stays between Get Structure Information and
                        // the ordering items.
                        Separator createLabelSeparator = ctxMenu.Items[2] as Separator;

                        if (createLabelSeparator != null)
                        {
                            if (SystemPropertyCheck())
                            {
                                createLabelSeparator.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                createLabelSeparator.Visibility = Visibility.Collapsed;
                            }
                        }

                        MenuItem createTextLabels = ctxMenu.Items[3] as MenuItem;                        

                        if(createTextLabels != null)
                        {
                            if (SystemPropertyCheck())
                            {
                                createTextLabels.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                createTextLabels.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }

                        MenuItem updateTextLabels = ctxMenu.Items[4] as MenuItem;

                        if (updateTextLabels != null)
                        {
                            if (SystemPropertyCheck())
                            {
                                updateTextLabels.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                updateTextLabels.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }

                        MenuItem deleteTextLabels = ctxMenu.Items[5] as MenuItem;

                        if (deleteTextLabels != null)
                        {
                            if (SystemPropertyCheck())
                            {
                                deleteTextLabels.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                deleteTextLabels.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the text labels of one structure after a yes/no question. It repeats the
        /// SystemPropertyCheck test inline, so it does nothing unless the footings button reads
        /// "Show Footings". It takes the structure from the parent ContextMenu's Tag. That works
        /// only while the item sits directly in a menu built by CreateStructureContextMenu.
        /// </summary>
        private void DeleteTextLabels_Click(object sender, RoutedEventArgs e)
        {
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is System.Windows.Controls.ContextMenu)
                {
                    if ((((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag is Component2D))
                    {
                        Component2D comp2d = ((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).Tag as Component2D;

                        if (comp2d != null)
                        {
                            Canvas curCanvas = comp2d.Content as Canvas;
                            // The component's site ID leads to its Site3DStructure. Every label
                            // step below is guarded against that lookup returning null.
                            Site3DStructure readStructure = GetStructureFromSiteID(comp2d.SiteID);

                            // Toggle the glow
                            ToggleGlow(curCanvas, readStructure);

                            // When the top-view information is missing and a structure was found,
                            // it is created on demand and then checked again; if it is still null,
                            // the dialog is skipped. The glow has already been toggled by now and
                            // stays toggled if the dialog is skipped or the user answers No.
                            if (TopViewSiteInformation.Instance.OutputKCDInformation == null && readStructure != null)
                                CreateTopViewSiteInformation();

                            if(TopViewSiteInformation.Instance.OutputKCDInformation != null && readStructure != null)
                            {
                                // Delete text label
                                string messageVal = string.Format("Delete the text labels for the structure {0}?", readStructure.DesignTab.KCD_Data.StructureNumber);
                                // A hidden, zero-sized, topmost window is shown only to own the
                                // message box, so the box appears above other windows. It is
                                // closed as soon as the box returns.
                                Window owner = new Window { Width = 0, Height = 0, WindowStyle = System.Windows.WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                                owner.Show();
                                MessageBoxResult mbr = MessageBox.Show(owner, messageVal, "Delete Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                owner.Close();

                                // Only on Yes are the labels deleted, the canvas effect removed,
                                // the background set to transparent and the structure's ID dropped
                                // from _SelectedStructures. Answering No leaves all of these as
                                // they were.
                                if (mbr == MessageBoxResult.Yes)
                                {
                                    // The single structure is wrapped in a list because
                                    // DeleteQuavivanTextLabelsForSelected takes a list of
                                    // structures.
                                    DeleteQuavivanTextLabelsForSelected(new List<Site3DStructure>() { readStructure });

                                    curCanvas.Effect = null;
                                    curCanvas.Background = System.Windows.Media.Brushes.Transparent;

                                    if (readStructure != null && _SelectedStructures.ContainsKey(readStructure.ID))
                                    {
                                        _SelectedStructures.Remove(readStructure.ID);
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
