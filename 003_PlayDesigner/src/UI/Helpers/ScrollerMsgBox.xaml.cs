/*
 * Builds a scrollable dialog window whose layout depends on which constructor is called: plain or
 * wrapped text, a ListView, rows moved in from caller-built StackPanels, fixed-width text columns,
 * a form of length-limited input fields, or a thumbnail picker above such fields. Each constructor
 * first runs InitializeComponent, then shows or hides the named panels and sets the buttons,
 * either through SetButtons or through a switch that only hides. The button handlers store a
 * MessageBoxResult or set SubmitBtnClick, then close the window. In the field variants,
 * FieldDictionary and FieldLimits share the field index stored in each input box's Tag.
 * FieldTb_TextChanged enforces the limit and records the text, and a thumbnail click writes into
 * the first field through that same path. Once the window is closed, the answer is read from these
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using SQLTables;
using StringHelper;

namespace PlayDesigner.UI.Helpers
{
    /// <summary>
    /// Interaction logic for ScrollerMsgBox.xaml
    /// </summary>
    public partial class ScrollerMsgBox : Window
    {
        #region Mess and Variables

        /// <summary>
        /// Text placed on the clipboard by the copy button. Only the constructor taking header and
        /// data stacks sets it, and only when its copy flag is true; otherwise it stays empty.
        /// </summary>
        private string _ClipbrdText = string.Empty;
        /// <summary>
        /// Starts as Cancel and changes only in the Yes, No, OK and Cancel click handlers. A window
        /// closed by a thumbnail click, the submit button or the window's own close control
        /// therefore reports Cancel.
        /// </summary>
        private MessageBoxResult _MessageBoxResult = MessageBoxResult.Cancel;
        public MessageBoxResult MessageBoxResult
        {
            get { return _MessageBoxResult; }
            set { _MessageBoxResult = value; }
        }

        /// <summary>
        /// Holds the current text of each input field, keyed by its zero-based position in the
        /// fields list. It is seeded with the value part of "name|value" entries and rewritten by
        /// FieldTb_TextChanged on every edit, so it holds the user's input after the window closes.
        /// </summary>
        private Dictionary<int, string> _FieldDictionary = new Dictionary<int, string>();
        public Dictionary<int, string> FieldDictionary
        {
            get { return _FieldDictionary; }
            set { _FieldDictionary = value; }
        }

        /// <summary>
        /// Maximum text length per input field, keyed by the same zero-based index as
        /// FieldDictionary and filled from fieldlimits in list order. FieldTb_TextChanged looks up
        /// every edited field's index here, so fieldlimits needs at least as many entries as
        /// fields.
        /// </summary>
        private Dictionary<int, int> _FieldLimits = new Dictionary<int, int>();
        public Dictionary<int, int> FieldLimits
        {
            get { return _FieldLimits; }
            set { _FieldLimits = value; }
        }

        private ListView _ListViewData = new ListView();
        public ListView ListViewData
        {
            get { return _ListViewData; }
            set { _ListViewData = value; }
        }

        /// <summary>
        /// Set to true only by SubmitBtn_Click. It lets the caller tell a submit apart from other
        /// ways of closing, because submitting leaves MessageBoxResult at Cancel.
        /// </summary>
        private bool _SubmitBtnClick = false;
        public bool SubmitBtnClick
        {
            get
            { return _SubmitBtnClick; }
            set
            { _SubmitBtnClick = value; }
        }

        #endregion
        #region "===== CONSTRUCTOR ====="

        //==========================================================

        public ScrollerMsgBox(string text, string title, int width, int height, string fontfamily, System.Windows.MessageBoxButton button)
        {
            // InitializeComponent must run before anything else, because every named element used
            // below, such as ScrollerMsgBoxTb, Scroller and the buttons, is created by it.
            InitializeComponent();

            ScrollerMsgBoxTb.Text = text;
            ScrollerMsgBoxTb.VerticalContentAlignment = VerticalAlignment.Top;

            ScrollerMsgBoxTb.FontFamily = new FontFamily(fontfamily);

            CopyToClipbrdBtn.Visibility = Visibility.Hidden;

            Title = title;
            this.Width = width;
            this.MinWidth = width;
            // The window is 100 units taller than the scroller to leave room for the rest of the
            // layout: a height of 400 gives a 500-high window around a 400-high scroller.
            this.Height = height + 100;
            Scroller.Height = height;

            // Unlike SetButtons, this switch only hides buttons, so each button not hidden keeps
            // the visibility it got from InitializeComponent. OK hides Yes, No and Cancel,
            // YesNoCancel hides only OK, and any other value hides nothing.
            switch (button)
            {
                case MessageBoxButton.OK:
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.OKCancel:
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Hidden;
                    break;

                default:
                    break;
            }

        }
        //==========================================================
        /// <param name="lv">ListView</param>
        /// <param name="title">string</param>
        /// <param name="width">int</param>
        /// <param name="height">int</param>
        /// <param name="fontfamily">string</param>
        /// <param name="button">MessageBoxButton</param>
        /// <param name="constrainWidth">bool</param>
        public ScrollerMsgBox(ListView lv, string title, int width, int height, string fontfamily, System.Windows.MessageBoxButton button, bool constrainWidth)
        {
            InitializeComponent();

            if (lv.Items.Count == 0 && ListViewData.Items.Count > 0)
                lv = ListViewData;

            // The passed ListView itself becomes the scroller's content, so it must not already
            // belong to another parent element. Its font is replaced by fontfamily.
            lv.FontFamily = new FontFamily(fontfamily);

            Scroller.Content = lv;

            Title = title;
            this.Width = width;
            this.MinWidth = width;
            // With constrainWidth, MinWidth and MaxWidth both equal width, so the window can no
            // longer be resized horizontally.
            if (constrainWidth)
                this.MaxWidth = width;
            this.Height = height + 100;
            Scroller.Height = height;

            // Same hide-only switch as in the text constructor; buttons not named here keep their
            // state from InitializeComponent.
            switch (button)
            {
                case MessageBoxButton.OK:
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.OKCancel:
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Hidden;
                    break;

                default:
                    break;
            }
        }
        //==========================================================

        public ScrollerMsgBox(string title, string text, string font, Brush backgroundcolor, int width, int height)
        {
            InitializeComponent();

            // The same brush colours the window and the text box below, so the two read as one
            // surface.
            this.Background = backgroundcolor;
            this.BorderThickness = new Thickness(0);

            // The top stack, bottom text and copy button are hidden, so only the scroller and the
            // buttons remain visible.
            ScrollerTopStack.Visibility = Visibility.Hidden;
            BottomTextTb.Visibility = Visibility.Hidden;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;

            TextBox tb = new TextBox()
            {
                Text = text,
                FontWeight = FontWeights.Normal,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                Background = backgroundcolor,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                IsReadOnly = true,
            };

            // An empty font string falls back to a fixed font family name; any other value is
            // passed to FontFamily as given.
            if (font == string.Empty)
                tb.FontFamily = new FontFamily("Lucinda Console");
            else
                tb.FontFamily = new FontFamily(font);

            Scroller.Content = tb;

            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);

            // Buttons are hidden directly rather than through SetButtons, so OK keeps whatever
            // visibility it got from InitializeComponent.
            YesBtn.Visibility = Visibility.Hidden;
            NoBtn.Visibility = Visibility.Hidden;
            CancelBtn.Visibility = Visibility.Hidden;

        }
        //==========================================================

        public ScrollerMsgBox(string title, string text, string BottomText, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();

            ScrollerMsgBoxTb.Visibility = Visibility.Visible;
            ScrollerTopStack.Visibility = Visibility.Hidden;
            ScrollerMsgBoxStack.Visibility = Visibility.Hidden;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;

            // SetButtons sets all four buttons explicitly, unlike the hide-only switches, so the
            // chosen set is exact.
            SetButtons(button);

            ScrollerMsgBoxTb.Text = text;
            ScrollerMsgBoxTb.Width = width;
            ScrollerMsgBoxTb.Background = Brushes.White;

            // A non-empty bottom text makes the main text bold, so the top text stands out as a
            // heading over the bottom text.
            if (BottomText != string.Empty)
                ScrollerMsgBoxTb.FontWeight = FontWeights.Bold;

            ScrollerMsgBoxTb.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
            ScrollerMsgBoxTb.IsReadOnly = true;
            ScrollerMsgBoxTb.FontFamily = new FontFamily("Lucinda Console");

            Title = title;
            this.Width = width;
            // MaxWidth equal to Width, with the text box also width wide and wrapping, keeps long
            // lines wrapping inside the window instead of widening it.
            this.MaxWidth = width;
            this.Margin = new Thickness(5);
            Scroller.Height = height;

            // An empty bottom text hides its box. Otherwise the bottom text wraps and gets the
            // scroller's height, so a height of 200 gives a 200-high scroller and a 200-high
            // bottom text.
            if (BottomText == string.Empty)
            {
                BottomTextTb.Visibility = Visibility.Hidden;
            }
            else
            {
                BottomTextTb.Text = BottomText;
                BottomTextTb.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
                BottomTextTb.Height = height;
            }

        }
        //==========================================================
        public ScrollerMsgBox(string title, string text, string font, Brush backgroundcolor, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Hidden;
            BottomTextTb.Visibility = Visibility.Hidden;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;

            // This variant differs from the background-colour one above only in that SetButtons
            // picks the visible buttons, instead of leaving OK as initialized.
            SetButtons(button);

            TextBox tb = new TextBox()
            {
                Text = text,
                FontWeight = FontWeights.Normal,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                Background = backgroundcolor,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                IsReadOnly = true,
            };

            if (font == string.Empty)
                tb.FontFamily = new FontFamily("Lucinda Console");
            else
                tb.FontFamily = new FontFamily(font);

            Scroller.Content = tb;

            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);
        }
        //==========================================================

        public ScrollerMsgBox(string title, string text, string font, Brush backgroundcolor, int width, int height, bool enforceWidth)
        {
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Hidden;
            BottomTextTb.Visibility = Visibility.Hidden;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;

            TextBox tb = new TextBox()
            {
                Text = text,
                FontWeight = FontWeights.Normal,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                Background = backgroundcolor,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                IsReadOnly = true,
            };

            if (font == string.Empty)
                tb.FontFamily = new FontFamily("Lucinda Console");
            else
                tb.FontFamily = new FontFamily(font);

            Scroller.Content = tb;

            Title = title;
            this.Width = width;

            // enforceWidth caps the window at width and height and makes the text wrap. The
            // scroller is 40 less than the cap, so a height of 300 gives a window of at most 300
            // with a 260-high scroller. Without the flag, height has no effect here.
            if (enforceWidth)
            {
                this.MaxWidth = width;
                tb.TextWrapping = TextWrapping.WrapWithOverflow;
                this.MaxHeight = height;
                Scroller.Height = height - 40;
            }

            this.Margin = new Thickness(5);
            YesBtn.Visibility = Visibility.Hidden;
            NoBtn.Visibility = Visibility.Hidden;
            CancelBtn.Visibility = Visibility.Hidden;

        }
        //==========================================================
        public ScrollerMsgBox(string title, string text, StackPanel stack, string BottomText, bool BottomTextBold, int WindowWidth, int MiddleScrollerHeight, MessageBoxButton button)
        {
            // Shows text above elements taken out of a caller-built StackPanel, with optional
            // bottom text and buttons chosen by SetButtons.
            InitializeComponent();

            ScrollerMsgBoxTb.Visibility = Visibility.Visible;
            ScrollerMsgBoxTb.Text = text;
            ScrollerTopStack.Visibility = Visibility.Hidden;
            ScrollerMsgBoxStack.Visibility = Visibility.Visible;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;

            SetButtons(button);

            Title = title;
            Width = WindowWidth;
            this.Margin = new Thickness(5);
            Scroller.Height = MiddleScrollerHeight;

            if (BottomText == string.Empty)
            {
                BottomTextTb.Visibility = Visibility.Hidden;
            }
            else
            {
                BottomTextTb.Visibility = Visibility.Visible;
                BottomTextTb.Text = BottomText;
                // Bold is applied only when there is bottom text to show; the flag has no effect
                // when BottomText is empty.
                BottomTextTb.FontWeight = BottomTextBold ? FontWeights.Bold : FontWeights.Normal;
            }

            int count = 0;

            // MOVE of stack has to be coded other wise err!
            if (stack.Children != null && stack.Children.Count > 0)
            {
                count = stack.Children.Count;
                UIElement[] ss = new UIElement[count];
                stack.Children.CopyTo(ss, 0);
                stack.Children.Clear();    // Remove again
                foreach (UIElement item in ss)
                {
                    ScrollerMsgBoxStack.Children.Add(item);
                }
            }
        }
        //==========================================================

        public ScrollerMsgBox(string title, string text, StackPanel stack, string BottomText, bool BottomTextBold, int WindowWidth, int MiddleScrollerHeight, MessageBoxButton button, List<Button> buttonList)
        {
            InitializeComponent();

            ScrollerMsgBoxTb.Visibility = Visibility.Visible;
            ScrollerMsgBoxTb.Text = text;
            ScrollerTopStack.Visibility = Visibility.Hidden;
            ScrollerMsgBoxStack.Visibility = Visibility.Visible;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;

            SetButtons(button);

            // bu starts as a fresh Button and is replaced only when the source stack's first child
            // is a Button.
            Button bu = new Button();

            // Check, if "Export PDF" Button than move button to Top
            if (buttonList.Count > 0 && buttonList[0].Content.ToString() == "Export PDF")
            {
                // Move to Top
                if (stack.Children[0] is Button)
                    bu = (stack.Children[0] as Button);

                stack.Children.Remove(bu);

                bu.Tag = stack;
                ButtonStack1.Children.Add(bu);
            }

            Title = title;
            Width = WindowWidth;
            this.Margin = new Thickness(5);
            Scroller.Height = MiddleScrollerHeight;

            if (BottomText == string.Empty)
            {
                BottomTextTb.Visibility = Visibility.Hidden;
            }
            else
            {
                BottomTextTb.Visibility = Visibility.Visible;
                BottomTextTb.Text = BottomText;
                BottomTextTb.FontWeight = BottomTextBold ? FontWeights.Bold : FontWeights.Normal;
            }

            // The remaining children of stack are moved into the scroller stack exactly as in the
            // previous constructor.
            int count = 0;

            // MOVE of stack has to be coded other wise err!
            if (stack.Children != null && stack.Children.Count > 0)
            {
                count = stack.Children.Count;
                UIElement[] ss = new UIElement[count];
                stack.Children.CopyTo(ss, 0);
                stack.Children.Clear();    // Remove again
                foreach (UIElement item in ss)
                {
                    ScrollerMsgBoxStack.Children.Add(item);
                }
            }
        }

        //==========================================================
        public ScrollerMsgBox(string title, StackPanel headerstack, StackPanel datastack, string text, int width, MessageBoxButton button, bool ShowCopyButton)
        {

            // Shows a header and data rows moved out of two caller-built stacks, optionally with a
            // copy-to-clipboard button.
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Hidden;
            ScrollerMsgBoxTb.Visibility = Visibility.Hidden;
            ScrollerMsgBoxStack.Visibility = Visibility.Visible;
            BottomTextTb.Visibility = Visibility.Hidden;

            // The text argument is used only here, as clipboard content for the copy button; it is
            // never displayed.
            if (ShowCopyButton)
            {
                CopyToClipbrdBtn.Visibility = Visibility.Visible;
                _ClipbrdText = text;
            }
            else
            {
                CopyToClipbrdBtn.Visibility = Visibility.Hidden;
            }

            Title = title;
            this.Margin = new Thickness(5);
            Scroller.Width = width;
            // Scroller height grows with the row count at 20 per data row plus 30, so 10 rows give
            // 230. It must be computed before datastack is emptied below, because its count then
            // drops to zero.
            Scroller.Height = datastack.Children.Count * 20 + 30;

            ScrollerMsgBoxStack.Background = Brushes.White;


            SetButtons(button);

            int count = 0;

            if (datastack.Children != null && datastack.Children.Count > 0)
            {
                // With the copy button, only the header's first child is moved, as a StackPanel.
                // Without it, the whole header stack is inserted, so that stack must have no other
                // parent. Index 0 keeps the header above the data rows appended after it. Both
                // branches run only when datastack has rows.
                if (headerstack != null && headerstack.Children.Count > 0 && ShowCopyButton)
                {
                    StackPanel sp = headerstack.Children[0] as StackPanel;
                    headerstack.Children.Remove(sp);

                    ScrollerMsgBoxStack.Children.Insert(0, sp);
                }
                else if (headerstack != null && headerstack.Children.Count > 0 && !ShowCopyButton)
                {
                    ScrollerMsgBoxStack.Children.Insert(0, headerstack);
                }

                // MOVE of stack has to be coded other wise err!
                if (datastack != null && datastack.Children.Count > 0)
                {
                    count = datastack.Children.Count;
                    UIElement[] ss = new UIElement[count];
                    datastack.Children.CopyTo(ss, 0);
                    datastack.Children.Clear();    // Remove again
                    foreach (UIElement item in ss)
                    {
                        ScrollerMsgBoxStack.Children.Add(item);
                    }
                }
            }
        }

        //==========================================================
        public ScrollerMsgBox(string title, string MessagePrompt, string font, Brush backgroundcolor, int width, int height, int FieldNameWidth, int FieldWidth, List<string> fields, List<int> fieldlimits)
        {
            // Builds an input form: a prompt, then one labelled, length-limited text box per entry
            // of fields. ButtonStack2 replaces the usual button row.
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Hidden;
            BottomTextTb.Visibility = Visibility.Hidden;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;
            ButtonStack1.Visibility = Visibility.Hidden;
            ButtonStack2.Visibility = Visibility.Visible;

            StackPanel contentstack = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(5)
            };

            TextBox tbPrompt = new TextBox()
            {
                Text = MessagePrompt,
                FontWeight = FontWeights.Normal,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5),
                Margin = new Thickness(0, 0, 0, 5),
                Background = backgroundcolor,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
            };

            if (font == string.Empty)
                tbPrompt.FontFamily = new FontFamily("Lucinda Console");
            else
                tbPrompt.FontFamily = new FontFamily(font);

            contentstack.Children.Add(tbPrompt);

            // Limits are keyed by position, so fieldlimits [10, 20] gives FieldLimits {0:10,
            // 1:20}. Each constructor fills the empty dictionary once, so no key repeats.
            int limitid = 0;
            foreach (int limit in fieldlimits)
            {
                FieldLimits.Add(limitid, limit);
                limitid++;
            }

            // tblast ends up as the first field's box (id 0), which gets the focus at the end. If
            // fields is empty, it stays a TextBox that is not in the window.
            TextBox tblast = new TextBox();
            int id = 0;

            foreach (string s in fields)
            {
                StackPanel fieldstack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 5)
                };

                string fieldname = s;
                string value = string.Empty;

                // An entry "Name|Bob" splits into the label "Name" and the initial value "Bob". An
                // entry without "|" becomes a label with an empty value, and any parts after the
                // second are dropped.
                if (s.Contains("|"))
                {
                    List<string> sc = s.Split('|').ToList<string>();
                    fieldname = sc[0];
                    value = sc[1];
                }

                TextBox textblockfield = new TextBox()
                {
                    Text = fieldname,
                    FontWeight = FontWeights.DemiBold,
                    Width = FieldNameWidth,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 0, 0, 0),
                    Background = backgroundcolor,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsHitTestVisible = false,
                };

                fieldstack.Children.Add(textblockfield);

                // Tag carries the field index, so FieldTb_TextChanged can find this box's limit
                // and its dictionary slot.
                TextBox FieldTb = new TextBox()
                {
                    Text = value,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    MinWidth = FieldWidth,
                    Padding = new Thickness(5, 5, 5, 5),
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    Tag = id
                };

                // The handler is attached after the initializer has set Text, so the initial value
                // is neither truncated nor raised as an edit. It is recorded by the Add below,
                // even if it is longer than the limit.
                FieldTb.TextChanged += new TextChangedEventHandler(FieldTb_TextChanged);
                fieldstack.Children.Add(FieldTb);


                if (id == 0)
                    tblast = FieldTb;

                FieldDictionary.Add(id, value);

                contentstack.Children.Add(fieldstack);

                id++;

            }

            Scroller.Content = contentstack;

            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);

            // Focuses the first field and puts the caret after its initial text.
            tblast.Focus();
            tblast.SelectionStart = tblast.Text.Length;
        }
        //==========================================================

        public ScrollerMsgBox(string title, WrapPanel wrapPanel, Brush backgroundcolor, int width, int height, int FieldNameWidth, int FieldWidth, List<string> fields, List<int> fieldlimits, string instructions)
        {
            // Thumbnail picker: the same input rows go in UserInputStack beside a caller-built
            // WrapPanel of thumbnails. Clicking a thumbnail writes its text into the first field
            // and closes the window.
            InitializeComponent();

            ScrollerTopStack.Visibility = Visibility.Hidden;
            BottomTextTb.Visibility = Visibility.Hidden;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;
            ButtonStack1.Visibility = Visibility.Hidden;
            ButtonStack2.Visibility = Visibility.Visible;

            // The instructions panel is shown only for this exact title, though InstructionTb
            // receives the instructions text in every case.
            if (title == "Select DesignTab")
            {
                InstructionsStack.Visibility = Visibility.Visible;
                ButtonStack2.Margin = new Thickness(5, 5, 5, 5);
            }

            int limitid = 0;
            foreach (int limit in fieldlimits)
            {
                FieldLimits.Add(limitid, limit);
                limitid++;
            }

            TextBox tblast = new TextBox();
            int id = 0;

            foreach (string s in fields)
            {
                StackPanel fieldstack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 5)
                };

                string fieldname = s;
                string value = string.Empty;

                if (s.Contains("|"))
                {
                    List<string> sc = s.Split('|').ToList<string>();
                    fieldname = sc[0];
                    value = sc[1];
                }

                TextBox textblockfield = new TextBox()
                {
                    Text = fieldname,
                    FontWeight = FontWeights.DemiBold,
                    Width = FieldNameWidth,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    Background = backgroundcolor,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    IsHitTestVisible = false,
                };

                fieldstack.Children.Add(textblockfield);

                TextBox FieldTb = new TextBox()
                {
                    Text = value,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    MinWidth = FieldWidth,
                    Padding = new Thickness(5, 5, 5, 5),
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    Tag = id
                };

                FieldTb.TextChanged += new TextChangedEventHandler(FieldTb_TextChanged);
                fieldstack.Children.Add(FieldTb);


                if (id == 0)
                    tblast = FieldTb;

                FieldDictionary.Add(id, value);

                UserInputStack.Children.Add(fieldstack);

                id++;

            }

            // Each StackPanel in the wrap panel must hold a Border wrapping an Image at index 0
            // and a TextBox at index 1, and the Image's Tag must be non-null. The Tag's string
            // form becomes the text written into the field on a click.
            foreach (var wpchild in wrapPanel.Children)
            {

                if (wpchild is StackPanel)
                {
                    StackPanel sp = (StackPanel)wpchild;
                    Border bb = sp.Children[0] as Border;
                    Image im = bb.Child as Image;
                    TextBox tb = sp.Children[1] as TextBox;

                    string text = im.Tag.ToString();

                    // Pass Text, TextBox, and Border (Mouse In Visual)
                    im.Tag = new List<object>() { text, tblast, tb, bb };

                    // The handlers read the Tag list by position: index 0 is the text, 1 the
                    // target field and 3 the border lit on hover, so the order built above must
                    // stay.
                    im.MouseDown += new MouseButtonEventHandler(Thumbnail_MouseDown);
                    im.MouseEnter += new MouseEventHandler(Thumbnail_MouseEnter);
                    im.MouseLeave += new MouseEventHandler(Thumbnail_MouseLeave);
                }
            }

            // The wrap panel is placed directly as scroller content, so it must not already have a
            // parent.
            Scroller.Content = wrapPanel;
            UserInputStack.Visibility = Visibility.Visible;

            Title = title;
            this.Width = width;
            this.Margin = new Thickness(5);


            tblast.Focus();
            tblast.SelectionStart = tblast.Text.Length;

            InstructionTb.Text = instructions;
        }
        //==========================================================

        public ScrollerMsgBox(string title, List<string> columnText, string BottomText, int height, MessageBoxButton button)
        {
            // Builds fixed-width, read-only text columns side by side in ColumnStack, one for each
            // entry of columnText except the last.
            InitializeComponent();

            ScrollerMsgBoxTb.Visibility = Visibility.Hidden;
            ScrollerTopStack.Visibility = Visibility.Hidden;
            ScrollerMsgBoxStack.Visibility = Visibility.Hidden;
            CopyToClipbrdBtn.Visibility = Visibility.Hidden;
            ColumnStack.Visibility = Visibility.Visible;

            SetButtons(button);

            int endLoop = columnText.Count - 1;

            // The widths come from entry 4 as a comma list, so columnText needs at least five
            // entries, and entry 4 needs a number for each column built. With five entries,
            // entries 0 to 3 become columns, and "100, 200, 80, 50" sets their widths.
            List<string> ColumnWidths = columnText[4].Split(',').ToList();

            // The condition x + 1 <= endLoop stops at Count - 2, so the last entry is never shown
            // as a column.
            for (int x = 0; x + 1 <= endLoop; x++)
            {
                TextBox TbCol1 = new TextBox()
                {
                    Name = string.Format("col{0}", x),
                    Text = columnText[x],
                    Background = Brushes.White,
                    Width = Convert.ToDouble(ColumnWidths[x].Trim()),
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 5, 5, 5),
                    MinHeight = 26,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    TextWrapping = TextWrapping.NoWrap,
                    FontFamily = new FontFamily("Lucinda Console"),
                    IsReadOnly = true
                };

                ColumnStack.Children.Add(TbCol1);
            }


            Title = title;

            this.Margin = new Thickness(5);
            Scroller.Height = height;

            // Same bottom-text rule as the text variant: hidden when empty, otherwise wrapped and
            // as tall as the scroller.
            if (BottomText == string.Empty)
            {
                BottomTextTb.Visibility = Visibility.Hidden;
            }
            else
            {
                BottomTextTb.Text = BottomText;
                BottomTextTb.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
                BottomTextTb.Height = height;

            }
        }
        //==========================================================

        public ScrollerMsgBox(string text, string title, int width, int height, string fontfamily, System.Windows.MessageBoxButton button, bool constrainWidth)
        {
            // Same as the first text constructor, plus constrainWidth, which also sets MaxWidth to
            // width. The copy button is not hidden here, so it keeps its state from
            // InitializeComponent.
            InitializeComponent();

            ScrollerMsgBoxTb.Text = text;
            ScrollerMsgBoxTb.VerticalContentAlignment = VerticalAlignment.Top;
            ScrollerMsgBoxTb.FontFamily = new FontFamily(fontfamily);

            Title = title;
            this.Width = width;
            this.MinWidth = width;
            if (constrainWidth)
                this.MaxWidth = width;
            this.Height = height + 100;
            Scroller.Height = height;

            // Hide-only switch, as in the other text constructors.
            switch (button)
            {
                case MessageBoxButton.OK:
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.OKCancel:
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Hidden;
                    break;

                default:
                    break;
            }
        }

        #endregion
        #region Events
        //==========================================================

        private void Thumbnail_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the hover highlight; index 3 of the list built in the thumbnail constructor
            // is the Border around the image.
            if (sender is Image)
            {
                Image im = (Image)sender;
                List<object> lstTag = im.Tag as List<object>;
                Border bb = lstTag[3] as Border;
                bb.BorderBrush = Brushes.Transparent;
            }
        }
        //==========================================================

        private void Thumbnail_MouseEnter(object sender, MouseEventArgs e)
        {
            // Lights the Border stored at index 3 of the Tag list while the pointer is over the
            // thumbnail.
            if (sender is Image)
            {
                Image im = (Image)sender;
                List<object> lstTag = im.Tag as List<object>;
                Border bb = lstTag[3] as Border;
                bb.BorderBrush = Brushes.SkyBlue;
            }
        }
        //=========================================================

        private void Thumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting the first field's Text raises FieldTb_TextChanged, which cuts the text to
            // field 0's limit and records it in FieldDictionary[0] before the window closes.
            // MessageBoxResult stays Cancel and SubmitBtnClick stays false, so the choice is found
            // in FieldDictionary.
            if (sender is Image)
            {
                Image im = (Image)sender;
                List<object> lstTag = im.Tag as List<object>;
                string txt = lstTag[0] as string;
                TextBox tb = lstTag[1] as TextBox;
                tb.Text = txt;
                this.Close();
            }
        }
        //==========================================================

        private void FieldTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps each field within its limit and mirrors the field's text into FieldDictionary
            // under its index.
            if (sender is TextBox)
            {
                TextBox tb = (TextBox)sender;

                int id = 0;

                // A box whose Tag is not an int is treated as field 0 for the limit check and is
                // not recorded.
                if (tb.Tag is int)
                    id = Convert.ToInt32(tb.Tag.ToString());

                // Every id that reaches here must exist in FieldLimits, or the lookup throws.
                // Overlong text is cut to the limit: with a limit of 5, pasting "abcdefgh" leaves
                // "abcde". Setting Text here raises TextChanged again; the nested call finds the
                // text within the limit and records it, then this call records it too.
                if (tb.Text.Length > FieldLimits[id])
                {
                    tb.Text = tb.Text.Substring(0, FieldLimits[id]);
                    tb.Focus();
                    // Replacing Text moves the caret, so it is put back at the end to let typing
                    // continue after the kept text.
                    tb.SelectionStart = tb.Text.Length;
                }

                if (tb.Tag is int && FieldDictionary.ContainsKey(id))
                {
                    FieldDictionary[Convert.ToInt32(tb.Tag.ToString())] = tb.Text;
                }
            }
        }

        //==========================================================

        private void SetButtons(System.Windows.MessageBoxButton button)
        {
            // Sets all four buttons' visibility, so the result does not depend on their earlier
            // state. A value not listed here leaves them unchanged.
            switch (button)
            {
                case MessageBoxButton.OK:
                    OKBtn.Visibility = Visibility.Visible;
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.OKCancel:
                    OKBtn.Visibility = Visibility.Visible;
                    YesBtn.Visibility = Visibility.Hidden;
                    NoBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    OKBtn.Visibility = Visibility.Hidden;
                    YesBtn.Visibility = Visibility.Visible;
                    NoBtn.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.YesNoCancel:
                    OKBtn.Visibility = Visibility.Hidden;
                    YesBtn.Visibility = Visibility.Visible;
                    NoBtn.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;

                default:
                    break;
            }
        }
        //==========================================================

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each result button stores its result before closing; the stored value is exposed
            // through MessageBoxResult.
            _MessageBoxResult = MessageBoxResult.Yes;
            Close();
        }
        //==========================================================

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.No;
            Close();
        }
        //==========================================================

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.OK;
            Close();
        }
        //==========================================================

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _MessageBoxResult = MessageBoxResult.Cancel;
            Close();
        }

        private void CopyToClipbrdBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies as plain text; _ClipbrdText is empty unless the header/data constructor set
            // it.
            System.Windows.Clipboard.SetData(System.Windows.DataFormats.Text, _ClipbrdText);
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Submit sets only this flag; MessageBoxResult keeps its default of Cancel.
            SubmitBtnClick = true;
            Close();
        }

        #endregion

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
