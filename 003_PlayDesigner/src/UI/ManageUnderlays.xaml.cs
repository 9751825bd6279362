/*
 * Shows a dialog that lists the underlay entries of a dictionary passed in by the caller, one row
 * per entry with a thumbnail, a name box and edit, info and remove buttons. The window keeps the
 * caller's own dictionary object, so adding, editing, removing and remove-all change it in place
 * while the dialog is still open. Each change updates the rows too, either by rebuilding them all
 * through PopulateUnderlayManagerStackPanel or by removing a single row. Adding an underlay reads
 * an image file, checks its size, runs UnderlayWindow and stores the image re-encoded as JPEG in a
 * string. The Cancel flag is set only by the cancel button, and it does not undo any change
 * already made to the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Input;
using Microsoft.Win32;
using System.Linq;
using PlayDesigner.UI.Helpers;
using System.Drawing;
using System.Drawing.Drawing2D;
using PlayDesigner.Data_Structures;
using GraphicsHelper;
using UserPromptWindow = LibraryManager.Helpers.UserPromptWindow;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ManageUnderlays.xaml
    /// </summary>
    public partial class ManageUnderlays : Window
    {
        #region Properties

        #region Public Properties

        /// <summary>
        /// True only after the cancel button closes the window. Closing through OK or any other way
        /// leaves it false, so the caller can tell the two apart after ShowDialog returns.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return _Cancel;
            }
            set
            {
                _Cancel = value;
            }
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// The empty dictionary here is replaced in the constructor by the caller's instance.
        /// Because of that, every Add, Remove and property change made below is seen by the caller.
        /// </summary>
        private Dictionary<string, UnderlayData> _UnderlayDictionary = new Dictionary<string, UnderlayData>();
        private bool _Cancel = false;
        #endregion

        #endregion

        /// <summary>
        /// Rows are built from the dictionary as it stands when the window is created. Entries
        /// added to it later only appear after the next rebuild.
        /// </summary>
        public ManageUnderlays(Dictionary<string, UnderlayData> underlayDictionary)
        {
            InitializeComponent();            
                        
            _UnderlayDictionary = underlayDictionary;

            // The 28-unit reduction is taken from the height set by the XAML, so it has to come
            // after InitializeComponent.
            this.Height = this.Height - 28;
            this.Topmost = true;

            InstructionTb.Visibility = Visibility.Collapsed;
            NewStack.Visibility = Visibility.Collapsed;

            // Builds the rows only after the dictionary field is assigned; built any earlier, the
            // list would be empty.
            PopulateUnderlayManagerStackPanel();
        }
        
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Clears every row and creates one DockPanel per dictionary entry, in the dictionary's
        /// enumeration order. The row's Tag holds a list of the 1-based row number and the
        /// KeyValuePair for that entry. The pair keeps the key as it was at build time, but its
        /// Value is the same UnderlayData object the dictionary holds, so later edits to that
        /// object show through it.
        /// </summary>
        private void PopulateUnderlayManagerStackPanel()
        {
            UnderlayManagerStackPanel.Children.Clear();

            // A 1-based counter that is restarted on every rebuild. For example, the third entry
            // gets the names StackPanelRow3, ImageRow3 and TextBoxRow3, and its remove button gets
            // the Tag 3.
            int rows = 0;

            foreach (KeyValuePair<string, UnderlayData> row in _UnderlayDictionary)
            {
                rows += 1;

                DockPanel Row_StackPanel = new DockPanel
                {
                    Name = string.Format("StackPanelRow{0}", rows),
                    Margin = new Thickness(0, 0, 0, 5),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Background = System.Windows.Media.Brushes.White,
                    Tag = new List<object>
                    {
                        rows,
                        row
                    }
                };

                Border imageContainer = new Border
                {
                    Width = 210,
                    Height = 150,
                    Background = System.Windows.Media.Brushes.White,
                    BorderThickness = new Thickness(1),
                    BorderBrush = System.Windows.Media.Brushes.LightGray,
                    CornerRadius = new CornerRadius(4)
                };
                
                // When there is no image string, the bordered 210 x 150 box is still added but
                // stays empty.
                if (row.Value.UnderlayImageValue != null)
                {
                    // The stored string is turned back into image bytes by GraphicsHelper. Those
                    // bytes are copied into a fresh stream, which becomes the BitmapImage source.
                    MemoryStream Base64Image = GraphicsHelper.Imaging.ConvertStringToImage(row.Value.UnderlayImageValue);

                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = new MemoryStream(Base64Image.ToArray());
                    bitmapImage.EndInit();

                    // The 190 width plus 5 margin on each side fits the 210-wide border. The
                    // thumbnail uses the stored opacity, so it looks the way the underlay is set.
                    System.Windows.Controls.Image rowImage = new System.Windows.Controls.Image
                    {
                        Name = string.Format("ImageRow{0}", rows),
                        Width = 190,
                        Source = bitmapImage,
                        Stretch = Stretch.UniformToFill,
                        IsHitTestVisible = false,
                        Opacity = row.Value.UnderlayOpacity,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Margin = new Thickness(5)
                    };
                    RenderOptions.SetBitmapScalingMode(rowImage, System.Windows.Media.BitmapScalingMode.HighQuality);

                    imageContainer.Child = rowImage;
                }

                StackPanel nameInputStackpanel = new StackPanel();
                // The row's name box copies its size, look and read-only state from the
                // ULExampleNameTb element in the XAML. It shows the dictionary key, not
                // UnderlayName. RemoveAllUnderlaysBtn_Click reads this box by position.
                TextBox rowTextbox = new TextBox
                {
                    Name = string.Format("TextBoxRow{0}", rows),
                    Width = ULExampleNameTb.Width,
                    Height = ULExampleNameTb.Height,
                    Text = row.Key,
                    BorderThickness = ULExampleNameTb.BorderThickness,
                    Background = ULExampleNameTb.Background,
                    BorderBrush = ULExampleNameTb.BorderBrush,
                    Margin = ULExampleNameTb.Margin,
                    HorizontalContentAlignment = ULExampleNameTb.HorizontalContentAlignment,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsHitTestVisible = ULExampleNameTb.IsHitTestVisible,
                    IsReadOnly = ULExampleNameTb.IsReadOnly
                };
                nameInputStackpanel.Children.Add(rowTextbox);

                StackPanel rowButtonStackpanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };

                // The Tag pairs this row's name box with the entry's key. EditButton_Click uses
                // the box to show the new name and the key to find the entry, and then replaces
                // the Tag once a rename has happened.
                Button rowEditButton = new Button
                {
                    Tag = new List<object>
                    {
                        rowTextbox,
                        row.Key
                    },
                    Content = "\uE104",
                    Width = EditBtn.Width,
                    Height = EditBtn.Height,
                    Style = EditBtn.Style,
                    Margin = EditBtn.Margin,
                    FontSize = EditBtn.FontSize,
                    FontFamily = EditBtn.FontFamily,
                    FontWeight = EditBtn.FontWeight,
                    Foreground = EditBtn.Foreground,
                    BorderBrush = EditBtn.BorderBrush,
                    BorderThickness = EditBtn.BorderThickness,
                    VerticalAlignment = EditBtn.VerticalAlignment,
                    HorizontalAlignment = EditBtn.HorizontalAlignment,
                    HorizontalContentAlignment = EditBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = EditBtn.VerticalContentAlignment
                };
                rowEditButton.Click += EditButton_Click;
                rowButtonStackpanel.Children.Add(rowEditButton);

                // The Tag holds the key as it was when the row was built. InfoButton_Click looks
                // the entry up by this string.
                Button rowInfoButton = new Button
                {
                    Tag = row.Key,
                    Content = "\uE11A",
                    Width = InfoBtn.Width,
                    Height = InfoBtn.Height,
                    Style = InfoBtn.Style,
                    Margin = InfoBtn.Margin,
                    FontSize = InfoBtn.FontSize,
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    FontWeight = InfoBtn.FontWeight,
                    Foreground = InfoBtn.Foreground,
                    BorderBrush = InfoBtn.BorderBrush,
                    BorderThickness = InfoBtn.BorderThickness,
                    VerticalAlignment = InfoBtn.VerticalAlignment,
                    HorizontalAlignment = InfoBtn.HorizontalAlignment,
                    HorizontalContentAlignment = InfoBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = InfoBtn.VerticalContentAlignment
                };
                rowInfoButton.Click += InfoButton_Click;

                rowButtonStackpanel.Children.Add(rowInfoButton);

                // RemoveButton_Click finds its row by walking up Parent links from this button:
                // the button stack, then the name stack, then the DockPanel. The nesting built
                // below must stay as it is for that walk to work.
                Button rowRemoveButton = new Button
                {
                    Content = "X",
                    Tag = rows,
                    Width = RemoveBtn.Width,
                    Height = RemoveBtn.Height,
                    Style = RemoveBtn.Style,
                    Margin = RemoveBtn.Margin,
                    FontSize = RemoveBtn.FontSize,
                    FontFamily = RemoveBtn.FontFamily,
                    FontWeight = RemoveBtn.FontWeight,
                    Foreground = RemoveBtn.Foreground,
                    BorderBrush = RemoveBtn.BorderBrush,
                    BorderThickness = RemoveBtn.BorderThickness,
                    VerticalAlignment = RemoveBtn.VerticalAlignment,
                    HorizontalAlignment = RemoveBtn.HorizontalAlignment,
                    HorizontalContentAlignment = RemoveBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = RemoveBtn.VerticalContentAlignment
                };
                rowRemoveButton.Click += RemoveButton_Click;

                rowButtonStackpanel.Children.Add(rowRemoveButton);

                nameInputStackpanel.Children.Add(rowButtonStackpanel);

                // The child order matters: the image box comes first and the name stack second.
                // RemoveAllUnderlaysBtn_Click reads Children[1] and expects a StackPanel whose
                // first child is the name TextBox.
                Row_StackPanel.Children.Add(imageContainer);
                Row_StackPanel.Children.Add(nameInputStackpanel);

                UnderlayManagerStackPanel.Children.Add(Row_StackPanel);
            }
        }

        /// <summary>
        /// Opens a modal preview window with the full image and a read-only summary of the entry.
        /// Nothing happens if the Tag is null, if the key is no longer in the dictionary, or if the
        /// entry has no image string.
        /// </summary>
        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                if (button.Tag != null)
                {
                    string name = button.Tag.ToString();
                    // The shared width for the left-hand Name and Size labels, so the two rows of
                    // details line up.
                    double labelWidth = 60;
                    if (_UnderlayDictionary.ContainsKey(name))
                    {
                        UnderlayData underlayData = _UnderlayDictionary[name];

                        if (underlayData.UnderlayImageValue != null)
                        {
                            MemoryStream Base64Image = GraphicsHelper.Imaging.ConvertStringToImage(underlayData.UnderlayImageValue);

                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.StreamSource = new MemoryStream(Base64Image.ToArray());
                            bitmapImage.EndInit();

                            System.Windows.Controls.Image rowImage = new System.Windows.Controls.Image
                            {
                                Name = "ImagePreview",
                                Source = bitmapImage,
                                Stretch = Stretch.UniformToFill,
                                IsHitTestVisible = false,
                                Opacity = underlayData.UnderlayOpacity,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            RenderOptions.SetBitmapScalingMode(rowImage, BitmapScalingMode.HighQuality);

                            // The window is created on every click and shown modally. It is
                            // dropped when it closes, and nothing from it is read back.
                            Window previewImage = new Window
                            {
                                Title = "Underlay Preview",
                                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                Background = System.Windows.Media.Brushes.LightGray,
                                Width = 800,
                                Height = 600,
                                Topmost = true
                            };

                            Grid previewGrid = new Grid
                            {
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center
                            };

                            StackPanel stackPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical, Margin = new Thickness(5) };

                            // A fixed 780-wide container. With UniformToFill, the image is scaled
                            // to fill it and keeps its aspect ratio.
                            Grid imageContainer = new Grid
                            {
                                Width = 780,
                                HorizontalAlignment = HorizontalAlignment.Center
                            };
                            imageContainer.Children.Add(rowImage);
                            stackPanel.Children.Add(imageContainer);

                            StackPanel fileInfoStackpanel = new StackPanel { Background = System.Windows.Media.Brushes.LightGray };
                            {
                                StackPanel topStackpanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };
                                {
                                    Label lblName = new Label { Content = "Name", Width = labelWidth, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, FontWeight = FontWeights.DemiBold };
                                    topStackpanel.Children.Add(lblName);

                                    TextBox tbName = new TextBox { Text = underlayData.UnderlayName, Width = 150, IsReadOnly = true, IsTabStop = false, FontWeight = FontWeights.DemiBold, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, BorderThickness = new Thickness(0) };
                                    topStackpanel.Children.Add(tbName);


                                    Label lblSourcePath = new Label { Content = "Source Path", Width = 80, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, FontWeight = FontWeights.DemiBold };
                                    topStackpanel.Children.Add(lblSourcePath);

                                    string sourcePath = underlayData.UnderlayImagePath;
                                    // A blank or all-whitespace path is shown as Unknown in gray;
                                    // any other path is shown in black.
                                    if (sourcePath.Trim() == string.Empty) sourcePath = "Unknown";
                                    TextBox tbSourcePath = new TextBox { Text = sourcePath, Width = 400, IsReadOnly = true, IsTabStop = false, FontWeight = FontWeights.DemiBold, Foreground = (sourcePath != "Unknown") ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.Gray, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, BorderThickness = new Thickness(0) };
                                    topStackpanel.Children.Add(tbSourcePath);

                                    TextBox tbFileSize = new TextBox { Text = underlayData.UnderlayFileSize, Width = 90, IsReadOnly = true, IsTabStop = false, FontWeight = FontWeights.Normal, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Background = System.Windows.Media.Brushes.Transparent, BorderThickness = new Thickness(0), Margin = new Thickness(5, 0, 0, 0) };
                                    topStackpanel.Children.Add(tbFileSize);
                                }
                                fileInfoStackpanel.Children.Add(topStackpanel);

                                StackPanel bottomStackpanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 5) };
                                {
                                    Label lblSize = new Label { Content = "Size", Width = labelWidth, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, FontWeight = FontWeights.DemiBold };
                                    bottomStackpanel.Children.Add(lblSize);

                                    // Both sides are rounded to whole numbers with Math.Round's
                                    // default rounding. For example, 1024.4 x 767.6 is shown as
                                    // "1024 x 768". An entry with no stored size gives "0 x 0",
                                    // and that case is shown as Unknown.
                                    string sizeValue = $"{Math.Round(underlayData.UnderlayWidth, 0)} x {Math.Round(underlayData.UnderlayHeight, 0)}";
                                    if (sizeValue == "0 x 0") sizeValue = "Unknown";
                                    TextBox tbSize = new TextBox { Text = sizeValue, Width = 150, Foreground = (sizeValue != "Unknown") ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.Gray, IsReadOnly = true, IsTabStop = false, FontWeight = FontWeights.DemiBold, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, BorderThickness = new Thickness(0) };
                                    bottomStackpanel.Children.Add(tbSize);

                                    Label lblOpacity = new Label { Content = "Opacity", Width = 80, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, FontWeight = FontWeights.DemiBold };
                                    bottomStackpanel.Children.Add(lblOpacity);

                                    TextBox tbOpacity = new TextBox { Text = $"{underlayData.UnderlayOpacity}", Width = 50, IsReadOnly = true, IsTabStop = false, FontWeight = FontWeights.DemiBold, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, BorderThickness = new Thickness(0) };
                                    bottomStackpanel.Children.Add(tbOpacity);
                                }
                                fileInfoStackpanel.Children.Add(bottomStackpanel);
                            }
                            stackPanel.Children.Add(fileInfoStackpanel);

                            previewGrid.Children.Add(stackPanel);

                            previewImage.Content = previewGrid;
                            previewImage.ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the entry's fields in a UserPromptWindow, writes the edited name, sort order,
        /// opacity, margin and transform back into the stored UnderlayData, and then moves the
        /// entry to a new key if the name changed. The Tag list is expected to hold the row's
        /// TextBox at index 0 and the key string at index 1.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                List<object> stackEntry = button.Tag as List<object>;

                TextBox nameTb = stackEntry[0] as TextBox;

                string key = stackEntry[1] as string;
                UnderlayData row = _UnderlayDictionary[key];

                if (_UnderlayDictionary.ContainsKey(key))
                {
                    UnderlayData underlayData = _UnderlayDictionary[key];

                    // Each field is read back by its Name after the prompt closes. Fields marked
                    // ReadOnly are shown for information, though the margin and transform are
                    // still read back and applied below.
                    List<FieldType> Fields = new List<FieldType> {
                    new FieldType {
                        Name = "UnderlayName",
                        Description = "Underlay Name",
                        FieldWidth = 150,
                        Value = key
                        },
                    new FieldType {
                        Name = "UnderlaySortOrder",
                        Description = "Underlay SortOrder",
                        FieldWidth = 60,
                        Value = string.Format("{0}", underlayData.UnderlaySortOrder)
                        },
                    new FieldType {
                        Name = "UnderlayFilename",
                        Description = "Underlay Filename",
                        FieldWidth = 200,
                        Value = underlayData.UnderlayFilename,
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayFileSize",
                        Description = "Underlay File Size",
                        FieldWidth = 200,
                        Value = underlayData.UnderlayFileSize,
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayImagePath",
                        Description = "Underlay Image Path",
                        FieldWidth = 200,
                        Value = underlayData.UnderlayImagePath,
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayOpacity",
                        Description = "Underlay Opacity",
                        FieldWidth = 200,
                        Value = string.Format("{0}", underlayData.UnderlayOpacity)
                        },
                    new FieldType {
                        Name = "UnderlayScaleFactor",
                        Description = "Underlay Scale Factor",
                        FieldWidth = 200,
                        Value = string.Format("{0}", underlayData.UnderlayScaleFactor),
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayAxis",
                        Description = "Underlay Axis Point",
                        FieldWidth = 200,
                        Value = string.Format("{0}", underlayData.UnderlayAxis),
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayRotation",
                        Description = "Underlay Rotation",
                        FieldWidth = 60,
                        Value = string.Format("{0}", underlayData.UnderlayRotation),
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayWidth",
                        Description = "Underlay Width",
                        FieldWidth = 60,
                        Value = string.Format("{0}", Math.Round(underlayData.UnderlayWidth, 0)),
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayHeight",
                        Description = "Underlay Height",
                        FieldWidth = 60,
                        Value = string.Format("{0}", Math.Round(underlayData.UnderlayHeight, 0)),
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayMargin",
                        Description = "Underlay Margin",
                        FieldWidth = 400,
                        Value = string.Format("{0}", underlayData.UnderlayMargin),
                        ReadOnly = true
                        },
                    new FieldType {
                        Name = "UnderlayTransform",
                        Description = "Underlay Transform Value",
                        FieldWidth = 400,
                        Value = underlayData.UnderlayTransformValue??"",
                        ReadOnly = true
                        }
                    };
                    // The return value of ShowDialog is not checked. The values in uw.Fields are
                    // applied afterwards in every case.
                    UserPromptWindow uw = new UserPromptWindow("Edit Underlay", Fields, false, false, 350, 500);
                    uw.ShowDialog();

                    // change value in underlay dictionary
                    _UnderlayDictionary[key].UnderlayName = uw.Fields["UnderlayName"].Value;
                    // The row shows the name with its spaces removed, while the stored name and
                    // the new dictionary key keep them. For example, "Red Zone" is shown as
                    // "RedZone" but stored as "Red Zone".
                    nameTb.Text = uw.Fields["UnderlayName"].Value.Replace(" ", "");

                    int sortOrder;
                    // If the text does not parse, TryParse leaves 0. For example, "abc" gives a
                    // sort order of 0.
                    int.TryParse(uw.Fields["UnderlaySortOrder"].Value, out sortOrder);
                    _UnderlayDictionary[key].UnderlaySortOrder = sortOrder;

                    double opacity;
                    // Parsed with the current culture. Text that does not parse gives 0, which
                    // makes the underlay fully transparent.
                    double.TryParse(uw.Fields["UnderlayOpacity"].Value, out opacity);
                    _UnderlayDictionary[key].UnderlayOpacity = opacity;

                    string margin = uw.Fields["UnderlayMargin"].Value;
                    // Only a list with exactly four comma-separated parts replaces the margin; any
                    // other count keeps the old one. Each part is trimmed before it is parsed. For
                    // example, "10, 20, 0, 5" becomes Thickness(10, 20, 0, 5), while "10, 20"
                    // changes nothing.
                    List<string> marginValues = margin.Split(new char[] { ',' }).ToList();

                    if (marginValues.Count == 4)
                    {
                        double left, top, right, bottom;

                        // A part that fails to parse becomes 0, while the other parts are still
                        // used.
                        double.TryParse(marginValues[0].Trim(), out left);
                        double.TryParse(marginValues[1].Trim(), out top);
                        double.TryParse(marginValues[2].Trim(), out right);
                        double.TryParse(marginValues[3].Trim(), out bottom);

                        Thickness newMargin = new Thickness(left, top, right, bottom);
                        _UnderlayDictionary[key].UnderlayMargin = newMargin;
                    }

                    string transformValue = uw.Fields["UnderlayTransform"].Value;
                    _UnderlayDictionary[key].UnderlayTransformValue = transformValue;

                    // change name in dictionary key
                    UnderlayData underlayDictionaryValue = _UnderlayDictionary[key];
                    // A rename that clashes with another entry is refused: the name on both the
                    // object and the row goes back to the old key. Keeping the same name is not a
                    // clash, because the name equals the key.
                    if (underlayDictionaryValue.UnderlayName != key && _UnderlayDictionary.ContainsKey(underlayDictionaryValue.UnderlayName))
                    {
                        System.Windows.MessageBox.Show(string.Format("An underlay named {0} already exists.", underlayDictionaryValue.UnderlayName), "Edit Underlay");
                        underlayDictionaryValue.UnderlayName = key;
                        nameTb.Text = key;
                    }
                    // The entry is removed before it is added back, so keeping the same name
                    // works. A new name that matches another entry keeps the old name.
                    _UnderlayDictionary.Remove(key);
                    _UnderlayDictionary.Add(underlayDictionaryValue.UnderlayName, underlayDictionaryValue);

                    // update tag with new value
                    (sender as Button).Tag = new List<object>
                    {
                        nameTb,
                        underlayDictionaryValue.UnderlayName
                    };
                }
            }
        }

        /// <summary>
        /// Finds the row's DockPanel by walking up from the button and asks for confirmation. It
        /// then removes only that row and the matching dictionary entry, so the other rows keep
        /// their old row numbers.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button tempbtn = sender as Button;
                StackPanel StackPanelNested = tempbtn.Parent as StackPanel;
                StackPanel StackPanelOuter = StackPanelNested?.Parent as StackPanel;
                
                if (StackPanelOuter != null && StackPanelOuter.Parent is DockPanel)
                {
                    DockPanel Row_StackPanel = StackPanelOuter.Parent as DockPanel;
                    List<object> StackEntry = Row_StackPanel.Tag as List<object>;

                    // The entry's name is taken from the Value of the pair stored at build time.
                    // The Value is the same object the edits changed, so after a rename this
                    // lookup uses the new name, which is also the new key.
                    if (StackEntry != null && StackEntry[1] is KeyValuePair<string, UnderlayData>)
                    {
                        KeyValuePair<string, UnderlayData> row = (KeyValuePair<string, UnderlayData>)StackEntry[1];

                        MessageBoxResult Remove = System.Windows.MessageBox.Show(string.Format("Remove Underlay: {0}?", row.Value.UnderlayName), "Remove Underlay", MessageBoxButton.YesNo);
                        if (Remove == MessageBoxResult.Yes)
                        {
                            // remove visuals                        
                            UnderlayManagerStackPanel.Children.Remove(Row_StackPanel);
                            // The entry is removed only if its name is a key. If no key matches
                            // the name, only the row goes away.
                            UnderlayManagerStackPanel.UpdateLayout();

                            // remove data
                            if (_UnderlayDictionary.ContainsKey(row.Value.UnderlayName)) _UnderlayDictionary.Remove(row.Value.UnderlayName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The dictionary already holds every change, so OK only closes the window and leaves
        /// Cancel false.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before Close, so it is already true when the caller's ShowDialog
            // returns.
            Cancel = true;

            Close();
        }

        /// <summary>
        /// Picks an image file, rejects files that are empty or larger than the limit, and lets
        /// UnderlayWindow set it up. If that window returns true with a usable scale factor, the
        /// entry is stored under the chosen name and the rows are rebuilt.
        /// </summary>
        private void AddUnderlayBtn_Click(object sender, RoutedEventArgs e)
        {
            // set max file size limits 5000000 = 5mb
            double MaxFSLimit = 5000000;
            // Uses decimal megabytes: 5,000,000 / 1,000,000 = 5, so the message shows 5MB.
            double MaxFSLimitMB = Math.Round(MaxFSLimit / 1000000, 2);

            OpenFileDialog imageDialog = new OpenFileDialog
            {
                Filter = "Image Files|*.bmp;*.jpg;*.png",
                RestoreDirectory = true
            };
            // The dialog result is ignored. A cancelled dialog leaves FileName empty, and the
            // check below then skips everything.
            imageDialog.ShowDialog();
            if (imageDialog.FileName != "" && File.Exists(imageDialog.FileName))
            {
                FileInfo fileInfo = new FileInfo(imageDialog.FileName);
                // A file of 0 bytes is refused with an error message. The size check below only
                // handles files that are too large.
                if (fileInfo.Length == 0)
                {
                    string ms = string.Format("File Size: 0 KB\nThe Underlay file size is zero.");
                    System.Windows.MessageBox.Show(ms, "Underlay Image Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }
                else if (fileInfo.Length > MaxFSLimit)
                {
                    double bytes = Convert.ToDouble(fileInfo.Length);
                    // Rounded to two decimal places. For example, a 7,340,032-byte file is shown
                    // as 7.34MB.
                    string imageFileSize = string.Format("{0}", Math.Round(bytes / 1000000, 2));

                    string ms = string.Format("File Size: {0}MB (Maximum Allowed File Size: {1}MB)\nThe Underlay file size exceeds the maximum limit.",
                        imageFileSize,
                        MaxFSLimitMB
                        );
                    System.Windows.MessageBox.Show(ms, "Underlay Image Too Large", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    // Only a true result from UnderlayWindow goes on to build an entry; false or
                    // null leaves the dictionary unchanged.
                    UnderlayWindow underlayWindow = new UnderlayWindow(imageDialog.FileName, true, _UnderlayDictionary);
                    if (underlayWindow.ShowDialog() == true)
                    {
                        // Any exception inside this block is caught and dropped. A failed load
                        // then adds nothing and shows no message.
                        try
                        {
                            // A NaN scale factor from UnderlayWindow stops the add after a
                            // message, so no entry is made.
                            if (double.IsNaN(underlayWindow.UnderlayScaleFactor))
                            {
                                System.Windows.MessageBox.Show("The points you selected are too close to scale the underlay image. Please try again.");
                            }
                            else
                            {
                                // The image is read again from underlayWindow.UnderlayFilename,
                                // not from the dialog's path, and saved into memory as JPEG. JPEG
                                // has no alpha channel, so transparent areas of a PNG do not stay
                                // transparent.
                                MemoryStream stream = new MemoryStream();
                                using (FileStream image = File.OpenRead(underlayWindow.UnderlayFilename))
                                using (Bitmap bitmap = new Bitmap(image))
                                {
                                    bitmap.Save(stream, ImageFormat.Jpeg);
                                }

                                BitmapImage bitmapImage = new BitmapImage();
                                bitmapImage.BeginInit();
                                bitmapImage.StreamSource = new MemoryStream(stream.ToArray());
                                bitmapImage.EndInit();

                                var imageControl = new System.Windows.Controls.Image { Source = bitmapImage };
                                RenderOptions.SetBitmapScalingMode(imageControl, BitmapScalingMode.HighQuality);

                                // The same BitmapImage set on the control. Its Width and Height
                                // are in device-independent units, computed as pixels x 96 / DPI.
                                // For example, 1920 pixels at 72 DPI gives 2560, and the same
                                // image at 96 DPI gives 1920.
                                BitmapImage recImage = imageControl.Source as BitmapImage;

                                // The size shown comes from the original file on disk, not from
                                // the JPEG bytes that are stored. For example, 2,345,678 bytes
                                // becomes "2.35MB".
                                double bytes = Convert.ToDouble(fileInfo.Length);
                                string imageFileSize = string.Format("{0}MB", Math.Round(bytes / 1000000, 2));

                                // A new entry always starts with sort order 0 and the fixed
                                // transform string below. The image string is made from the JPEG
                                // stream, and the opacity is taken from the image control in
                                // UnderlayWindow.
                                UnderlayData newUnderlay = new UnderlayData
                                {
                                    UnderlayName = underlayWindow.UnderlayData.UnderlayName,
                                    UnderlayFilename = underlayWindow.UnderlayData.UnderlayFilename,
                                    UnderlayImagePath = underlayWindow.UnderlayFilename,
                                    UnderlayFileSize = imageFileSize,
                                    UnderlayWidth = recImage.Width,
                                    UnderlayHeight = recImage.Height,
                                    UnderlayImageValue = GraphicsHelper.Imaging.ConvertImageToString(recImage.StreamSource as MemoryStream),
                                    UnderlayScaleFactor = underlayWindow.UnderlayScaleFactor,
                                    UnderlayOpacity = underlayWindow.imageUnderlay.Opacity,
                                    UnderlaySortOrder = 0,
                                    UnderlayTransformValue = "1,0,0,1,5000,5000",
                                    UnderlayImage = imageControl
                                };

                                // if new underlay does not exist, add it to the list of available underlays
                                if (!_UnderlayDictionary.ContainsKey(underlayWindow.UnderlayData.UnderlayName)) _UnderlayDictionary.Add(underlayWindow.UnderlayData.UnderlayName, newUnderlay);
                                else _UnderlayDictionary[underlayWindow.UnderlayData.UnderlayName] = newUnderlay;
                                // Rebuilds every row so the new or replaced entry shows up. Adding
                                // under a name that already exists overwrites that entry without
                                // asking.
                                PopulateUnderlayManagerStackPanel();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, empties the dictionary and removes every row. The final rebuild then
        /// finds no entries and leaves the panel empty.
        /// </summary>
        private void RemoveAllUnderlaysBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult Remove = System.Windows.MessageBox.Show("Are you sure you want to remove all underlays?", "Remove All Underlays", MessageBoxButton.YesNo);
            if (Remove == MessageBoxResult.Yes)
            {
                List<string> underlaysToRemove = new List<string>();
                List<DockPanel> stackPanelsToRemove = new List<DockPanel>();
                // The rows are collected first and removed afterwards, because removing from
                // Children while enumerating it would change the collection during the loop.
                foreach (var x in UnderlayManagerStackPanel.Children)
                {
                    DockPanel Row_StackPanel = x as DockPanel;
                    if (Row_StackPanel != null)
                    {
                        string keyToRemove = ((Row_StackPanel.Children[1] as StackPanel).Children[0] as TextBox).Text;
                        stackPanelsToRemove.Add(Row_StackPanel);
                    }

                }

                // The dictionary is cleared as a whole, so no entry is kept, whatever names the
                // rows show.
                _UnderlayDictionary.Clear();
                foreach (DockPanel dp in stackPanelsToRemove)
                {
                    UnderlayManagerStackPanel.Children.Remove(dp);
                    UnderlayManagerStackPanel.UpdateLayout();
                }
                PopulateUnderlayManagerStackPanel();
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the list 140 units shorter than the window. For example, a window height of
            // 600 gives a scroller height of 460.
            UnderlayScroller.Height = this.Height - 140;
        }
    }
}
