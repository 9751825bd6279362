/*
 * Code-behind for a window that shows content in a scroll area with message-box style buttons.
 * Each constructor fills the scroll area with text, or in one overload with a caller's ListView,
 * then sizes the window and hides the buttons the chosen MessageBoxButton does not use. The window
 * is made 100 units taller than the given scroll heights, leaving room for the rest of the layout.
 * Clicking a visible button records the matching MessageBoxResult and closes the window, so the
 * caller reads MessageBoxResult once the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LibraryManager.Helpers
{
    /// <summary>
    /// Interaction logic for ScrollerMsgBox.xaml
    /// </summary>
    public partial class ScrollerMsgBox : Window
    {

        /// <summary>
        /// Starts as Cancel, so closing the window without pressing a button (for example with the
        /// title bar close box) reports Cancel.
        /// </summary>
        private MessageBoxResult _MessageBoxResult = MessageBoxResult.Cancel;
        public MessageBoxResult MessageBoxResult
        {
            get { return _MessageBoxResult; }
            set { _MessageBoxResult = value; }
        }
        private ListView _ListViewData = new ListView();
        public ListView ListViewData
        {
            get { return _ListViewData; }
            set { _ListViewData = value; }
        }
        /// <summary>
        /// Text overload with an optional question line; fonts and text alignment keep whatever the
        /// markup sets.
        /// </summary>
        public ScrollerMsgBox(string text, string title, string Question, int width, int height, MessageBoxButton button)
        {
            InitializeComponent();
            ScrollerMsgBoxTb.Text = text;
            this.Title = title;
            this.Width = width;
            this.MinWidth = width;
            // The window is 100 taller than the scroll area; for example, height 300 gives a
            // 400-high window over a 300-high scroller.
            this.Height = height + 100;
            Scroller1.Height = height;
            QuestionTb.Text = Question;
            // An empty question hides its text block so it takes no space; the check reads back
            // the Text just assigned.
            if(QuestionTb.Text==String.Empty)QuestionTb.Visibility = Visibility.Collapsed;

            // Each case only collapses buttons, and the buttons it leaves alone stay as the markup
            // defines them; OK keeps only OK, OKCancel keeps OK and Cancel, YesNo keeps Yes and
            // No, YesNoCancel keeps all but OK. Any other value matches no case and hides nothing.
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
        /// Same as the fixed-font overload below, except that constrainWidth also sets MaxWidth to
        /// width, so the window cannot be widened past its starting size.
        /// </summary>
        public ScrollerMsgBox(string text, string title, int width, int height, string fontfamily, MessageBoxButton button, bool constrainWidth)
        {
            InitializeComponent();
            ScrollerMsgBoxTb.Text = text;
            // Top alignment keeps short text at the top of the scroll area.
            ScrollerMsgBoxTb.VerticalContentAlignment = VerticalAlignment.Top;
            ScrollerMsgBoxTb.FontFamily = new FontFamily(fontfamily);
            this.Title = title;
            this.Width = width;
            this.MinWidth = width;
            if(constrainWidth)this.MaxWidth = width;
            this.Height = height + 100;
            Scroller1.Height = height;
            QuestionTb.Visibility = Visibility.Collapsed;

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
        /// Shows a caller-built ListView instead of text; the question line is always hidden in
        /// this overload.
        /// </summary>
        public ScrollerMsgBox(ListView lv, string title, int width, int height, string fontfamily, MessageBoxButton button, bool constrainWidth)
        {
            InitializeComponent();

            if (lv.Items.Count == 0 && ListViewData.Items.Count>0)lv = ListViewData;
 
            // Sets the font on the caller's own ListView object, so the change stays on it after
            // the window closes.
            lv.FontFamily= new FontFamily(fontfamily);

            // The ListView replaces the scroll area's content. A WPF element can have only one
            // parent, so lv must not already sit in another container.
            Scroller1.Content = lv as ListView;
            this.Title = title;
            this.Width = width;
            this.MinWidth = width;
            if (constrainWidth) this.MaxWidth = width;
            this.Height = height + 100;
            Scroller1.Height = height;
            QuestionTb.Visibility = Visibility.Collapsed;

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
        /// Like the overload above but without the width cap; MaxWidth stays as the markup defines
        /// it.
        /// </summary>
        public ScrollerMsgBox(string text, string title, int width, int height, string fontfamily, MessageBoxButton button)
        {
            InitializeComponent();
            ScrollerMsgBoxTb.Text = text;
            ScrollerMsgBoxTb.VerticalContentAlignment = VerticalAlignment.Top;
            ScrollerMsgBoxTb.FontFamily = new FontFamily(fontfamily);
            this.Title = title;
            this.Width = width;
            this.MinWidth = width;
            this.Height = height + 100;
            Scroller1.Height = height;
            QuestionTb.Visibility = Visibility.Collapsed;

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
        /// Two-panel overload: text1 fills the first scroll area and text2, when present, the
        /// second, each with its own font and height.
        /// </summary>
        public ScrollerMsgBox(string text1, string text2, string title, int width, int height1, int height2, string fontfamily1, string fontfamily2, MessageBoxButton button)
        {
            InitializeComponent();
            ScrollerMsgBoxTb.Text = text1;
            ScrollerMsgBoxTb.VerticalContentAlignment = VerticalAlignment.Top;
            ScrollerMsgBoxTb.FontFamily = new FontFamily(fontfamily1);
            this.Title = title;
            this.Width = width;
            this.MinWidth = width;
            // Both heights count toward the window even when the second panel stays hidden; for
            // example, 200 and 150 give a window 450 high.
            this.Height = height1 + height2 + 100;
            Scroller1.Height = height1;

            // A null or empty text2 leaves Scroller2 in its markup state, and its height and font
            // are not applied.
            if (text2 != null && text2 != String.Empty)
            {
                Scroller2.Height = height2;
                Scroller2.Visibility = Visibility.Visible;
                ScrollerMsgBox2Tb.FontFamily = new FontFamily(fontfamily2);
                ScrollerMsgBox2Tb.Text = text2;
            }
            
            QuestionTb.Visibility = Visibility.Collapsed;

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
        /// Each click handler stores its result before calling Close, so the value is already set
        /// when the window's closing completes and the caller reads it.
        /// </summary>
        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            this._MessageBoxResult = MessageBoxResult.Yes;
            this.Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            this._MessageBoxResult = MessageBoxResult.No;
            this.Close();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            this._MessageBoxResult = MessageBoxResult.OK;
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this._MessageBoxResult = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
