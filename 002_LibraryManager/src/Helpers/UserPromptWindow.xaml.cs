/*
 * Builds a prompt form at run time from a list of FieldType entries. Each constructor sizes the
 * label column to the longest description, skips duplicate names, and adds one row per field to
 * FieldStack. A row holds a label plus a text box, password box, combo box or set of colour
 * checkboxes. Every input control keeps its FieldType in Tag, and change handlers write edits
 * straight back into that object, so results are read from the same FieldType objects after the
 * window closes. The template controls FieldLabel, FieldTb and btnOk in the XAML supply the sizes,
 * margins and styles copied onto generated controls.
 */
using LibraryManager;
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;


namespace LibraryManager.Helpers
{
    /// <summary>
    /// Interaction logic for UserPromptWindow.xaml
    /// </summary>
    public partial class UserPromptWindow : Window
    {
        #region  Properties
        object _result = new object();
        public object Result
        {
            get { return _result; }
            set { _result = value; }
        }
        /// <summary>
        /// These start as detached boxes and are swapped for the generated boxes of fields named
        /// Width or Height (any case). BrowseBtn_Click writes image dimensions into whichever boxes
        /// they hold.
        /// </summary>
        private TextBox _widthtb = new TextBox();
        private TextBox _heighttb = new TextBox();
        /// <summary>
        /// Width of the label column: the larger of FieldLabel.Width and 8 units per character of
        /// the longest description.
        /// </summary>
        private double _maxwidth = 0;


        /// <summary>
        /// Set true only by the OK button and false by the Cancel button; closing the window any
        /// other way leaves it false.
        /// </summary>
        private bool _OkayPressed = false;
        public bool OkayPressed
        {
            get { return _OkayPressed; }
            set { _OkayPressed = value; }
        }
        /// <summary>
        /// Holds the createNew constructor argument for the caller to read.
        /// </summary>
        private bool _CreateNew = true;
        public bool CreateNew
        {
            get { return _CreateNew; }
            set { _CreateNew = value; }

        }
        /// <summary>
        /// Set true only by the Cancel button, which is made visible only when a constructor's
        /// cancel argument is true.
        /// </summary>
        private bool _Cancel = false;
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }
        /// <summary>
        /// Keyed by FieldType.Name and holding the same FieldType objects the caller passed in, so
        /// edits made through the controls are visible through either.
        /// </summary>
        private Dictionary<string, FieldType> _fields = new Dictionary<string, FieldType>();
        public Dictionary<string, FieldType> Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Variant with an explicit minimum size that keeps the window on top. Every field goes
        /// through the two-argument CreateFieldStack, so only Text fields and Color fields with a
        /// non-empty ColorList produce rows; the Password and ValueList settings have no effect
        /// here.
        /// </summary>
        public UserPromptWindow(string title, List<FieldType> fields, bool createNew, bool cancel, double minWidth, double minHeight)
        {
            this.InitializeComponent();
            Title = title;
            this.Topmost = true;
            this.MinWidth = minWidth;
            this.MinHeight = minHeight;

            // The cancel button is shown only on request; otherwise it keeps the visibility set in
            // XAML.
            if (cancel)
                CancelBtn.Visibility = Visibility.Visible;

            _CreateNew = createNew;

            Fields.Clear();

            // Example: if FieldLabel.Width were 100, a 20-character description gives 160 and
            // every label in the form becomes 160 wide; descriptions of 12 characters or fewer
            // (96) leave it at 100.
            _maxwidth = FieldLabel.Width;
            foreach (FieldType field in fields)
            {
                if (_maxwidth < field.Description.Length * 8)
                    _maxwidth = field.Description.Length * 8;
            }


            //add the fields
            foreach (FieldType field in fields)

            {
                // Duplicate names are skipped, so only the first field with a given Name gets a
                // row and a dictionary entry.
                if (!Fields.ContainsKey(field.Name))
                {
                    Fields.Add(field.Name, field);

                    //add the field controls for prompts
                    CreateFieldStack(field.Name, field);
                }
            }
        }
        /// <summary>
        /// Starts empty and is read only by Window_LocationChanged.
        /// </summary>
        private string _Title= string.Empty;
        /// <summary>
        /// Variant that picks the control per field. Password fields get a PasswordBox, fields with
        /// a non-empty ValueList get a ComboBox, and all others use the three-argument
        /// CreateFieldStack text row, whatever their Type. count numbers only the fields actually
        /// added, so the first non-duplicate field is the one that can become FirstField.
        /// </summary>
        public UserPromptWindow(string title, List<FieldType> fields, bool createNew, bool cancel)
        {
            this.InitializeComponent();
            Title = title;

            if (cancel)
                CancelBtn.Visibility = Visibility.Visible;

            _CreateNew = createNew;

            Fields.Clear();

            _maxwidth = FieldLabel.Width;
            foreach (FieldType field in fields)
            {
                if (_maxwidth < field.Description.Length * 8)
                    _maxwidth = field.Description.Length * 8;
            }

            // Passed to the row builders, which treat count 0 as the field that receives initial
            // focus.
            int count = 0;
            //add the fields
            foreach (FieldType field in fields)

            {
                if (!Fields.ContainsKey(field.Name))
                {
                    Fields.Add(field.Name, field);

                    //add the field controls for prompts
                    if (field.Password)
                        CreatePasswordFieldStack(field.Name, field, count);
                    else if (field.ValueList.Count > 0)
                    {
                        CreateComboBoxFieldStack(field.Name, field, count);

                    }
                    else
                        CreateFieldStack(field.Name, field, count);

                    // Incremented only inside the duplicate check, so skipped names do not shift
                    // which field counts as first.
                    count++;
                }
            }

            //set the focus
            if (FirstField is TextBox)
                ((TextBox)FirstField).Focus();
            else if (FirstField is PasswordBox)
                ((PasswordBox)FirstField).Focus();
        }
        /// <summary>
        /// Variant with optional instruction text and optional manual placement. It fixes MinHeight
        /// at 220, builds rows with the two-argument CreateFieldStack, and finally focuses the
        /// first text box that overload stored in FieldStack.Tag.
        /// </summary>
        public UserPromptWindow(string title, string instructions, List<FieldType> fields, bool createNew, bool cancel, double left, double top)
        {
            this.InitializeComponent();

            // Position is applied only when both values are non-zero, so a window wanted at left 0
            // keeps the default startup location.
            if (left != 0 && top != 0)
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = left;
                this.Top = top;
            }
            Title = title;
            // The instruction block stays hidden when an empty string is passed.
            if (instructions != string.Empty)
            {
                InstructionsTb.Visibility = Visibility.Visible;
                InstructionsTb.Text = instructions;
            }

            this.MinHeight = 220;

            if (cancel)
                CancelBtn.Visibility = Visibility.Visible;

            _CreateNew = createNew;

            Fields.Clear();

            _maxwidth = FieldLabel.Width;
            foreach (FieldType field in fields)
            {
                if (_maxwidth < field.Description.Length * 8)
                    _maxwidth = field.Description.Length * 8;
            }


            //add the fields
            foreach (FieldType field in fields)

            {
                if (!Fields.ContainsKey(field.Name))
                {
                    Fields.Add(field.Name, field);

                    //add the field controls for prompts
                    CreateFieldStack(field.Name, field);
                }
            }
            // FieldStack.Tag holds the first Text-type text box created. It stays null when only
            // colour checkbox rows were added, in which case no focus is set.
            if (FieldStack.Tag != null)
            {
                TextBox widthtb = FieldStack.Tag as TextBox;
                widthtb.Focus();
            }
        }
        /// <summary>
        /// Set by the three-argument CreateFieldStack and by CreatePasswordFieldStack when count is
        /// 0. Combo box rows never set it, so a form whose first field is a combo box starts with
        /// no focused field.
        /// </summary>
        object FirstField = null;
        #endregion

        #region Methods
        /// <summary>
        /// creates a labeled field for the prompt
        /// </summary>
        /// <param name="fieldName">name of the field</param>
        /// <param name="field">FieldType info</param>
        private void CreateFieldStack(string fieldName, FieldType field)
        {
            // Only Text fields, and Color fields with a non-empty ColorList, produce a row. Any
            // other type, or a Color field with an empty list, adds nothing to FieldStack even
            // though the field is already in Fields.
            if (field.Type == FieldTypes.Text)
            {
                StackPanel sp = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 5, 5),
                };

                //Make the Header
                Label header = new Label()
                {
                    Content = (field.Description != string.Empty) ? field.Description : field.Name,
                    Width = _maxwidth,
                    Height = FieldLabel.Height,
                    FontWeight = FieldLabel.FontWeight,
                    Margin = FieldLabel.Margin,
                    HorizontalAlignment = FieldLabel.HorizontalAlignment,
                    VerticalAlignment = FieldLabel.VerticalAlignment,
                    HorizontalContentAlignment = FieldLabel.HorizontalContentAlignment,
                    VerticalContentAlignment = FieldLabel.VerticalContentAlignment
                };
                // The label shows the Description, falling back to the Name when the Description
                // is empty.
                sp.Children.Add(header);

                //Make the TextBox with the field value
                TextBox tb = new TextBox()
                {
                    Name = fieldName,
                    Text = field.Value,
                    Width = field.FieldWidth,
                    Height = (fieldName == "Text") ? FieldTb.Height * 2 : FieldTb.Height,
                    FontWeight = FieldTb.FontWeight,
                    Margin = FieldTb.Margin,
                    HorizontalAlignment = FieldTb.HorizontalAlignment,
                    VerticalAlignment = FieldTb.VerticalAlignment,
                    HorizontalContentAlignment = FieldTb.HorizontalContentAlignment,
                    VerticalContentAlignment = FieldTb.VerticalContentAlignment,
                    BorderBrush = FieldTb.BorderBrush,
                    BorderThickness = FieldTb.BorderThickness,
                    TextWrapping = TextWrapping.Wrap,
                    IsReadOnly = field.ReadOnly,
                    Tag = field
                };
                // Read-only boxes get a fixed background brush parsed from a hex string, in
                // addition to IsReadOnly.
                if (field.ReadOnly)
                    tb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFECECEC");
                //keep the field value in step with the textbox
                tb.TextChanged += NewFieldTb_TextChanged;
                sp.Children.Add(tb);

                // Matching uses ToUpper, so "width", "Width" and "WIDTH" all register this box as
                // the target for image widths from the browse button.
                if (fieldName.ToUpper() == "WIDTH")
                {
                    _widthtb = tb;
                }
                if (fieldName.ToUpper() == "HEIGHT")
                {
                    _heighttb = tb;
                }

                //if the holder name contains the word "color", "fill" or "brush", assume it needs a color rectangle.
                if ((fieldName.ToUpper().Contains("COLOR") || fieldName.ToUpper().Contains("FILL")) || fieldName.ToUpper().Contains("BRUSH"))
                {
                    // The rectangle shares the text box's Name; NewFieldTb_ColorChanged finds it
                    // by that Name. An empty initial value gives a transparent fill instead of
                    // being parsed.
                    Rectangle rec = new Rectangle()
                    {
                        Name = fieldName,
                        Width = 26,
                        Height = 26,
                        Fill = (field.Value != string.Empty) ? GraphicsHelper.Converter.GetBrushFromHexString(field.Value) : Brushes.Transparent,
                        Margin = new Thickness(5, 0, 0, 0),
                        Tag = tb

                    };

                    //hook up the color rectangle's textbox to the new field color textbox
                    tb.TextChanged += NewFieldTb_ColorChanged;
                    sp.Children.Add(rec);
                }

                // A field named FileName (any case) gets a "..." browse button whose Tag points
                // back at this row's text box.
                if (fieldName.ToUpper() == "FILENAME")
                {
                    Button ok = new Button()
                    {
                        Content = "...",
                        Width = 35,
                        Height = 26,
                        Style = btnOk.Style,
                        Margin = new Thickness(5, 0, 0, 0),
                        Tag = tb
                    };
                    ok.Click += BrowseBtn_Click;
                    sp.Children.Add(ok);
                }

                FieldStack.Children.Add(sp);
                // Only the first text box added here is kept, and the third constructor uses it
                // for initial focus.
                if (FieldStack.Tag == null)
                    FieldStack.Tag = tb;
            }
            else if (field.Type == FieldTypes.Color && field.ColorList.Count>0)
            {
                // Color fields become a row of checkboxes, one per ColorList entry. Each box's Tag
                // is a three-item list of field, colour and the shared panel, in that order, which
                // the checkbox handlers index by position.
                StackPanel spColorChecks = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 5, 5),
                };

                foreach (var color in field.ColorList)
                {
                    CheckBox cb = new CheckBox()
                    {
                        Content = color.Color1,
                        Margin = new Thickness(5, 0, 0, 5),
                        Tag = new List<object> { field, color,spColorChecks }
                    };
                    // The box whose Color_Value equals the field's current Value starts checked.
                    // Handlers are attached afterwards, so this initial state does not change the
                    // field.
                    if (field.Value == color.Color_Value)
                        cb.IsChecked = true;
                    else
                        cb.IsChecked = false;

                    cb.Checked += Cb_Checked;
                    cb.Unchecked += Cb_Unchecked;

                    spColorChecks.Children.Add(cb);



                }
                FieldStack.Children.Add(spColorChecks);
            }
        }

        /// <summary>
        /// Makes the checkboxes in one panel behave as a single choice. Checking one unchecks any
        /// other checked box in the same panel, told apart from the sender by Content, and then
        /// stores the chosen Color_Value.
        /// </summary>
        private void Cb_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && (sender as CheckBox).Tag is List<object>)
            {
                List<object> stuffs = (sender as CheckBox).Tag as List<object>;

                FieldType field = null;
                ColorsType color = null;
                StackPanel sp = null;

                if (stuffs[0]  is FieldType)
                    field = (stuffs[0] as FieldType);
                if (stuffs[1] is ColorsType)
                    color = (stuffs[1] as ColorsType);
                if (stuffs[2] is StackPanel)
                    sp=(stuffs[2] as StackPanel);

                foreach(var obj in sp.Children)
                {
                    if (obj is CheckBox && (obj as CheckBox).IsChecked == true && ((obj as CheckBox).Content) != ((sender as CheckBox).Content))
                    {
                        (obj as CheckBox).IsChecked = false;

                    }
                }
                // Written after the loop because unchecking the previous box raises Cb_Unchecked,
                // which clears field.Value; setting it before the loop would be wiped out.
                field.Value = color.Color_Value;
            }
        }

        /// <summary>
        /// Clears the field's Value whenever a colour box is unchecked. This happens both when the
        /// user unticks a box and when Cb_Checked switches to another colour, in which case
        /// Cb_Checked then writes the new value.
        /// </summary>
        private void Cb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && (sender as CheckBox).Tag is List<object>)
            {
                List<object> stuffs = (sender as CheckBox).Tag as List<object>;

                FieldType field = null;
                ColorsType color = null;
                if (stuffs[0] is FieldType)
                    field = (stuffs[0] as FieldType);
                if (stuffs[1] is ColorsType)
                    color = (stuffs[1] as ColorsType);
                field.Value = string.Empty;
            }
        }

        /// <summary>
        /// Creates a fieldstack with a different layout
        /// </summary>
        private void CreateFieldStack(string fieldName, FieldType field, int count)
        {
            // Unlike the two-argument overload, this ignores field.Type and always builds a
            // text-box row. It honours FieldHeight and the special name "Warning", and records the
            // count-0 box as FirstField instead of using FieldStack.Tag.
            StackPanel sp = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness( 0, 0, 0, 5),
            };

            //Make the Header
            Label header = new Label()
            {
                Content = (field.Description != string.Empty) ? field.Description : field.Name,
                Width = _maxwidth,
                Height = (field.Name == "Warning") ? 60 : FieldLabel.Height,
                FontWeight = FieldLabel.FontWeight,
                Margin = FieldLabel.Margin,
                HorizontalAlignment = FieldLabel.HorizontalAlignment,
                VerticalAlignment = FieldLabel.VerticalAlignment,
                HorizontalContentAlignment = FieldLabel.HorizontalContentAlignment,
                VerticalContentAlignment = FieldLabel.VerticalContentAlignment
            };
            // A FieldHeight above 26 makes the label as tall as the enlarged text box set below.
            if (field.FieldHeight > 26)
            {
                header.Height = field.FieldHeight;
            }
            sp.Children.Add(header);

            //Make the TextBox with the field value
            TextBox tb = new TextBox()
            {
                Name = fieldName,
                Text = field.Value,
                Width = field.FieldWidth,
                Height = (fieldName == "Text") ? FieldTb.Height * 2 : (field.Name == "Warning") ? 60 : FieldTb.Height,
                FontWeight = FieldTb.FontWeight,
                Margin = FieldTb.Margin,
                HorizontalAlignment = FieldTb.HorizontalAlignment,
                VerticalAlignment = FieldTb.VerticalAlignment,
                HorizontalContentAlignment = FieldTb.HorizontalContentAlignment,
                VerticalContentAlignment = FieldTb.VerticalContentAlignment,
                BorderBrush = FieldTb.BorderBrush,
                BorderThickness = FieldTb.BorderThickness,
                TextWrapping = TextWrapping.Wrap,
                IsReadOnly = field.ReadOnly,
                Tag = field
            };
            // Each tall field grows the window by 74 and makes that the new minimum, e.g. two tall
            // fields add 148. Content is aligned top-left for multi-line entry.
            if (field.FieldHeight > 26)
            {
                tb.Height = field.FieldHeight;
                tb.HorizontalContentAlignment = HorizontalAlignment.Left;
                tb.VerticalContentAlignment = VerticalAlignment.Top;

                this.Height += 74;
                this.MinHeight = this.Height;
            }

            if (count == 0)
                FirstField = tb;

            if (field.ReadOnly)
                tb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFECECEC");

            // The exact, case-sensitive name "Warning" gives a 60-high box with a transparent
            // background, overriding the read-only brush set just above.
            if (field.Name == "Warning")
                tb.Background = Brushes.Transparent;
            //keep the field value in step with the textbox
            tb.TextChanged += NewFieldTb_TextChanged;
            sp.Children.Add(tb);

            // Same case-insensitive Width/Height registration as in the two-argument overload; a
            // later field with the same name replaces an earlier one.
            if (fieldName.ToUpper() == "WIDTH")
            {
                _widthtb = tb;
            }
            if (fieldName.ToUpper() == "HEIGHT")
            {
                _heighttb = tb;
            }

            //if the holder name contains the word "color", "fill" or "brush", assume it needs a color rectangle.
            if ((fieldName.ToUpper().Contains("COLOR") || fieldName.ToUpper().Contains("FILL")) || fieldName.ToUpper().Contains("BRUSH"))
            {
                // As in the two-argument overload, the rectangle is linked by Name to its text box
                // and starts transparent when the Value is empty.
                Rectangle rec = new Rectangle()
                {
                    Name = fieldName,
                    Width = 26,
                    Height = 26,
                    Fill = (field.Value != string.Empty) ? GraphicsHelper.Converter.GetBrushFromHexString(field.Value) : Brushes.Transparent,
                    Margin = new Thickness(5, 0, 0, 0),
                    Tag = tb

                };

                //hook up the color rectangle's textbox to the new field color textbox
                tb.TextChanged += NewFieldTb_ColorChanged;
                sp.Children.Add(rec);
            }

            // The browse button writes into this row's text box through its Tag.
            if (fieldName.ToUpper() == "FILENAME")
            {
                Button ok = new Button()
                {
                    Content = "...",
                    Width = 35,
                    Height = 26,
                    Style = btnOk.Style,
                    Margin = new Thickness(5, 0, 0, 0),
                    Tag = tb
                };
                ok.Click += BrowseBtn_Click;
                sp.Children.Add(ok);
            }

            FieldStack.Children.Add(sp);
        }
        /// <summary>
        /// Builds a label plus ComboBox row from field.ValueList, one ComboBoxItem per string. The
        /// field's Value holds the selected index as a decimal string, not the item text.
        /// </summary>
        private void CreateComboBoxFieldStack(string fieldName, FieldType field, int count)
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 5),
            };

            //Make the Header
            Label header = new Label()
            {
                Content = (field.Description != string.Empty) ? field.Description : field.Name,
                Width = _maxwidth,
                Height = (field.Name == "Warning") ? 60 : FieldLabel.Height,
                FontWeight = FieldLabel.FontWeight,
                Margin = FieldLabel.Margin,
                HorizontalAlignment = FieldLabel.HorizontalAlignment,
                VerticalAlignment = FieldLabel.VerticalAlignment,
                HorizontalContentAlignment = FieldLabel.HorizontalContentAlignment,
                VerticalContentAlignment = FieldLabel.VerticalContentAlignment
            };
            sp.Children.Add(header);

            //Make the combo box 
            ComboBox combo = new ComboBox()
            {
                Name = fieldName,
                Width = field.FieldWidth,
                Height = FieldTb.Height,
                Margin = FieldTb.Margin,
                HorizontalAlignment = FieldTb.HorizontalAlignment,
                VerticalAlignment = FieldTb.VerticalAlignment,
                HorizontalContentAlignment = FieldTb.HorizontalContentAlignment,
                VerticalContentAlignment = FieldTb.VerticalContentAlignment,
                BorderThickness = new Thickness(0),
                IsReadOnly = field.ReadOnly,
                Tag = field
            };
            foreach (string item in field.ValueList)
            {
                ComboBoxItem cbi = new ComboBoxItem()
                {
                    Content = item,
                };
                combo.Items.Add(cbi);
            }
            // A non-empty Value is parsed as the starting index, e.g. "2" selects the third item;
            // an empty Value leaves nothing selected.
            if (field.Value != string.Empty)
            {
                combo.SelectedIndex = Convert.ToInt32(field.Value);
            }

                // Subscribing after the preset SelectedIndex means the preset does not raise the
                // handler, so ComboBoxValue is only written when the user picks an item.
                combo.SelectionChanged += NewComboBox_SelectionChanged;
            sp.Children.Add(combo);

            FieldStack.Children.Add(sp);
        }

        /// <summary>
        /// Stores the new index as a string in Value and the picked item's text in ComboBoxValue,
        /// e.g. choosing the second item gives Value "1".
        /// </summary>
        private void NewComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;

                if (cb.Tag != null)
                {
                    FieldType field = cb.Tag as FieldType;

                    field.Value = cb.SelectedIndex.ToString();
                    field.ComboBoxValue= (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();

                }
            }
        }

        /// <summary>
        /// Builds a label plus PasswordBox row prefilled from field.Value. Input is limited to 128
        /// characters, and the count-0 box becomes FirstField.
        /// </summary>
        private void CreatePasswordFieldStack(string fieldName, FieldType field, int count)
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 5),
            };

            //Make the Header
            Label header = new Label()
            {
                Content = (field.Description != string.Empty) ? field.Description : field.Name,
                Width = _maxwidth,
                Height = FieldLabel.Height,
                FontWeight = FieldLabel.FontWeight,
                Margin = FieldLabel.Margin,
                HorizontalAlignment = FieldLabel.HorizontalAlignment,
                VerticalAlignment = FieldLabel.VerticalAlignment,
                HorizontalContentAlignment = FieldLabel.HorizontalContentAlignment,
                VerticalContentAlignment = FieldLabel.VerticalContentAlignment
            };
            sp.Children.Add(header);

            //Make the PasswordBox with the field value
            PasswordBox pb = new PasswordBox()
            {
                Name = fieldName,
                Password = field.Value,
                Width = field.FieldWidth,
                Height = (fieldName == "Text") ? FieldTb.Height * 2 : FieldTb.Height,
                FontWeight = FieldTb.FontWeight,
                Margin = FieldTb.Margin,
                HorizontalAlignment = FieldTb.HorizontalAlignment,
                VerticalAlignment = FieldTb.VerticalAlignment,
                HorizontalContentAlignment = FieldTb.HorizontalContentAlignment,
                VerticalContentAlignment = FieldTb.VerticalContentAlignment,
                BorderBrush = FieldTb.BorderBrush,
                BorderThickness = FieldTb.BorderThickness,
                MaxLength = 128,
                Tag = field
            };

            if (count == 0)
                FirstField = pb;

            pb.PasswordChanged += NewFieldPb_PasswordChanged;
            sp.Children.Add(pb);

            FieldStack.Children.Add(sp);
        }

        /// <summary>
        /// Copies the typed password into the field's Value on every change, so the FieldType holds
        /// it as a plain string.
        /// </summary>
        private void NewFieldPb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox)
            {
                PasswordBox pb = sender as PasswordBox;
                if (pb.Tag != null)
                {
                    FieldType field = pb.Tag as FieldType;
                    field.Value = pb.Password;
                }
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Scans every row of FieldStack for the Rectangle whose Name equals the text box's Name.
        /// It repaints it only when the text is exactly 9 characters, the length of a "#" plus
        /// eight hex digits (alpha, red, green, blue). Shorter partial input leaves the previous
        /// colour showing.
        /// </summary>
        private void NewFieldTb_ColorChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                foreach (UIElement fse in FieldStack.Children)
                {
                    if (fse is StackPanel)
                    {
                        foreach (object fseobj in (fse as StackPanel).Children)
                        {
                            //find the color rectangle for this color
                            if (fseobj is Rectangle && (fseobj as Rectangle).Name == tb.Name)
                            {
                                Rectangle rec = fseobj as Rectangle;
                                //check the color for a valid hex value (ARGB)
                                if (tb.Text.Length == 9)
                                    rec.Fill = GraphicsHelper.Converter.GetBrushFromHexString(tb.Text);

                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Lets the user pick a file and writes its path into the linked text box. It then opens
        /// the file as a System.Drawing.Bitmap to fill the Width and Height boxes and sets a
        /// tooltip of "width x height (size MB)". Any exception in this sequence, including a file
        /// that is not an image, ends in the same error message box, after the path has already
        /// been written.
        /// </summary>
        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                try
                {
                    Microsoft.Win32.OpenFileDialog od = new Microsoft.Win32.OpenFileDialog() { RestoreDirectory = true };

                    if ((bool)od.ShowDialog() && (od != null) && (od.FileName != null))
                    {

                        if (btn.Tag != null)
                        {
                            TextBox tb = btn.Tag as TextBox;

                            tb.Text = od.FileName;

                            FileInfo fi = new FileInfo(od.FileName);
                            string name = System.IO.Path.GetFileName(od.FileName);
                            double size = Convert.ToDouble(fi.Length);
                            // Size is in decimal megabytes rounded to two places, e.g. 2,345,678
                            // bytes gives 2.35 MB.
                            double Mb = Math.Round(size / 1000000, 2);
                            string sizeDefinition = $"{Mb} MB";

                            var img = new System.Drawing.Bitmap(od.FileName);

                            int width = img.Width;
                            int height = img.Height;

                            // These boxes are the ones registered by fields named Width and
                            // Height; writing their Text raises NewFieldTb_TextChanged, which
                            // updates those fields too.
                            _widthtb.Text = width.ToString();
                            _heighttb.Text = height.ToString();

                            tb.ToolTip = $"{width} x {height} ({sizeDefinition})";
                        }

                    }
                }
                catch
                {
                    MessageBox.Show("Error writing PDF", "PDF Output Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }
        /// <summary>
        /// Writes every edit straight into the FieldType held in Tag, so the values have already
        /// changed even if the window is closed with Cancel. OkayPressed and Cancel are the only
        /// record of how the window was closed.
        /// </summary>
        private void NewFieldTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb.Tag != null)
                {
                    FieldType field = tb.Tag as FieldType;
                    field.Value = tb.Text;
                }
            }
        }
        /// <summary>
        /// Sets the flag before closing so it can be read once the window has closed.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _OkayPressed = true;
            this.Close();
        }

        /// <summary>
        /// Clears OkayPressed as well, so Cancel and OkayPressed never both read true after this
        /// button.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _Cancel = true;
            _OkayPressed = false;
            this.Close();
        }

        /// <summary>
        /// Adds the window's current position to the title only when _Title has text; otherwise the
        /// constructor's title stays unchanged.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            if(_Title != string.Empty)
                this.Title = $"{_Title} ({this.Left},{this.Top})";
        }

        #endregion
    }
}
