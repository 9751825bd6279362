/*
 * Provides a scrolling message window that can be built four ways: around a caller's ListView,
 * around a read-only text box with no result buttons, around a read-only text box with a chosen
 * button set, or by filling the XAML text box ScrollerMsgBoxTb. Each result button stores its
 * MessageBoxResult and closes the window, so callers read MessageBoxResult after the window
 * closes. Closing without one of those buttons leaves it at Cancel, and the submit button sets
 * SubmitBtnClick instead. For ListView content, text fields tagged with an integer key are
 * length-limited through FieldLimits and mirrored into FieldDictionary. Thumbnail images carry a
 * List<object> Tag that drives hover highlighting and click selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ColorDataTool.UI
{
    /// <summary>
    /// Interaction logic for ScrollerMsgBox.xaml
    /// </summary>
    public partial class ScrollerMsgBox : Window
    {
        private string _ClipbrdText = string.Empty;
        public MessageBoxResult MessageBoxResult { get { return _MessageBoxResult; } set { _MessageBoxResult = value; } }
        /// <summary>
        /// Starts as Cancel, so closing the window by any route other than Yes, No or OK reports
        /// Cancel.
        /// </summary>
        private MessageBoxResult _MessageBoxResult = MessageBoxResult.Cancel;

        /// <summary>
        /// Keyed by the integer in a text field's Tag; FieldTb_TextChanged only updates keys
        /// already present, so a field's text is mirrored only if the caller has added its key.
        /// </summary>
        public Dictionary<int, string> FieldDictionary { get { return _FieldDictionary; } set { _FieldDictionary = value; } }
        private Dictionary<int, string> _FieldDictionary = new Dictionary<int, string>();

        /// <summary>
        /// Maximum text length per field key; FieldTb_TextChanged indexes it on every edit, using
        /// key 0 for a field without an integer Tag, so a missing key throws.
        /// </summary>
        public Dictionary<int, int> FieldLimits { get { return _FieldLimits; } set { _FieldLimits = value; } }
        private Dictionary<int, int> _FieldLimits = new Dictionary<int, int>();

        public ListView ListViewData { get { return _ListViewData; } set { _ListViewData = value; } }
        private ListView _ListViewData = new ListView();

        /// <summary>
        /// Set by the submit button and independent of MessageBoxResult, which keeps its last value
        /// when submitting.
        /// </summary>
        public bool SubmitBtnClick { get { return _SubmitBtnClick; } set { _SubmitBtnClick = value; } }
        private bool _SubmitBtnClick = false;

        /// <summary>
        /// For ListView Text Data with controls
        /// Assign a unique integer to the text control (i.e. Tag ="3")
        /// Use FieldDictionary to get values of text fields during events. FieldDictionary[3]
        /// </summary>
        public ScrollerMsgBox(ListView lv, string title, int width, int height, string fontfamily, MessageBoxButton button, bool constrainWidth)
        {
            InitializeComponent();

            if (lv.Items.Count == 0 && ListViewData.Items.Count > 0) lv = ListViewData;

            lv.FontFamily = new FontFamily(fontfamily);

            Scroller.Content = lv;
            Title = title;

            // MinWidth makes the starting width a floor; with constrainWidth the window also
            // cannot grow past it, so its width is fixed.
            Width = width;
            this.MinWidth = width;
            if (constrainWidth) this.MaxWidth = width;

            // The window is 100 units taller than the scroll area it holds; for height 400 the
            // window is 500 and the scroller 400.
            Height = height + 100;
            Scroller.Height = height;

            // Only hides buttons outside the requested set; the others keep the visibility given
            // in XAML, unlike SetButtons, which sets all four explicitly.
            switch (button)
            {
                case MessageBoxButton.OK:
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// For text data only. This constructor has no buttons for results
        /// </summary>
        public ScrollerMsgBox(string title, string text, string font, Brush backgroundcolor, int width, int height)
        {
            InitializeComponent();
            Background = backgroundcolor;
            BorderThickness = new Thickness(0);
            // Hides the top panel, the bottom text and the copy button, so the window shows only
            // the text and the remaining buttons.
            ScrollerTopStack.Visibility = Visibility.Collapsed;
            BottomTextTb.Visibility = Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            TextBox tb = new TextBox
            {
                Text = text,
                FontWeight = FontWeights.Normal,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                Background = backgroundcolor,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
            };

            // An empty font name falls back to the named console font; any other value is used as
            // given.
            if (font == string.Empty) tb.FontFamily = new FontFamily("Lucinda Console");
            else tb.FontFamily = new FontFamily(font);

            Scroller.Content = tb;
            this.Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);

            // Of the four result buttons only OK is left untouched, so its visibility comes from
            // the XAML.
            YesBtn.Visibility = Visibility.Collapsed;
            NoBtn.Visibility = Visibility.Collapsed;
            CancelBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// For text data only w/ button results
        /// </summary>
        public ScrollerMsgBox(string title, string text, string font, System.Windows.Media.Brush backgroundcolor, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Collapsed;
            BottomTextTb.Visibility = Visibility.Collapsed;
            CopyToClipbrdBtn.Visibility = Visibility.Collapsed;

            // SetButtons sets every button's visibility, so the result buttons match the requested
            // set whatever their XAML defaults are.
            SetButtons(button);

            TextBox tb = new TextBox
            {
                Text = text,
                FontWeight = FontWeights.Normal,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                Background = backgroundcolor,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
            };

            if (font == string.Empty) tb.FontFamily = new FontFamily("Lucinda Console");
            else tb.FontFamily = new FontFamily(font);

            Scroller.Content = tb;
            this.Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
        }
        /// <summary>
        /// For Text Data
        /// </summary>
        public ScrollerMsgBox(string text, string title, int width, int height, string fontfamily, MessageBoxButton button, bool constrainWidth)
        {
            InitializeComponent();

            // Here the text goes into the XAML text box rather than a new one, and the scroller's
            // content is left as declared in XAML.
            ScrollerMsgBoxTb.Text = text;
            ScrollerMsgBoxTb.VerticalContentAlignment = VerticalAlignment.Top;
            ScrollerMsgBoxTb.FontFamily = new FontFamily(fontfamily);
            Title = title;

            Width = width;
            this.MinWidth = width;
            if (constrainWidth) this.MaxWidth = width;

            // Same sizing as the ListView constructor: the window is 100 units taller than the
            // scroller.
            Height = height + 100;
            Scroller.Height = height;

            switch (button)
            {
                case MessageBoxButton.OK:
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        //Copy custom hover and click motions
        private void Thumbnail_MouseLeave(object sender, MouseEventArgs e)
        {
            // The Tag list is shared with Thumbnail_MouseDown: element 0 is a path string, element
            // 1 is the text box that receives it, and element 3 is the border highlighted on
            // hover.
            if (sender is Image)
            {
                Image im = (Image)sender;
                List<object> objs = im.Tag as List<object>;
                TextBox tb = objs[2] as TextBox;
                Border border = objs[3] as Border;
                // Clears the highlight set by Thumbnail_MouseEnter.
                border.BorderBrush = Brushes.Transparent;
            }
        }
        private void Thumbnail_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Image)
            {
                Image im = (Image)sender;
                List<object> objs = im.Tag as List<object>;
                TextBox tb = objs[2] as TextBox;
                Border border = objs[3] as Border;
                border.BorderBrush = Brushes.SkyBlue;
            }
        }

        private void Thumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                Image im = (Image)sender;
                List<object> objs = im.Tag as List<object>;
                // Clicking writes the thumbnail's path into the target text box and closes the
                // window without setting MessageBoxResult.
                string path = objs[0] as String;
                TextBox tb = objs[1] as TextBox;
                tb.Text = path;
                Close();
            }
        }

        private void FieldTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox fieldTb = (TextBox)sender;

                int offset = 0;
                int limitsOffset = 0;

                // A Tag holding an int, or a string of one such as set in XAML, gives the offset.
                // Any other Tag leaves offset at 0.
                bool hasIntTag = fieldTb.Tag != null && int.TryParse(fieldTb.Tag.ToString(), out offset);

                // Truncates the text to the field's limit; for limit 5, typing a sixth letter
                // after abcde cuts it back to abcde. Assigning Text raises TextChanged again, and
                // on that pass the length is within the limit, so nothing more is cut.
                if (fieldTb.Text.Length > FieldLimits[offset])
                {
                    fieldTb.Text = fieldTb.Text.Substring(0, FieldLimits[offset]);
                    // Assigning Text moves the caret to the start, so the handler takes focus and
                    // puts the caret back at the end so typing can continue.
                    fieldTb.Focus();
                    fieldTb.SelectionStart = fieldTb.Text.Length;
                }

                // Only a field with an integer Tag whose key is already in FieldDictionary is
                // recorded; the Tag is parsed again to the same value as offset.
                if (hasIntTag && FieldDictionary.ContainsKey(offset))
                {
                    FieldDictionary[Convert.ToInt32(fieldTb.Tag.ToString())] = fieldTb.Text;
                }
            }
        }

        /// <summary>
        /// Maps a MessageBoxButton value to the visible result buttons, setting all four each time
        /// so earlier visibility does not carry over.
        /// </summary>
        private void SetButtons(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    OKBtn.Visibility = Visibility.Visible;
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    OKBtn.Visibility = Visibility.Visible;
                    YesBtn.Visibility = Visibility.Collapsed;
                    NoBtn.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Collapsed;
                    YesBtn.Visibility = Visibility.Visible;
                    NoBtn.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Collapsed;
                    YesBtn.Visibility = Visibility.Visible;
                    NoBtn.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each result handler stores its result before Close, so the caller sees it once the
            // window has closed.
            _MessageBoxResult = MessageBoxResult.Yes;
            Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.No;
            Close();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.OK;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.Cancel;
            Close();
        }

        private void CopyToClipbrdBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the text held in _ClipbrdText as plain text and leaves the window open.
            Clipboard.SetData(DataFormats.Text, _ClipbrdText);
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes without changing MessageBoxResult; callers check SubmitBtnClick to tell a
            // submit apart.
            SubmitBtnClick = true;
            Close();
        }
    }
}
