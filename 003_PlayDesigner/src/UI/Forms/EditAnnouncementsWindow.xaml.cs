/*
 * Drives a WPF editor for announcements and their sub-data lines, which GetData loads through
 * SQL_Quavivan into two in-memory dictionaries looked up by announcement ID. Each announcement
 * becomes a row panel tagged with its object, and clicking one makes it active, lists its sub-data
 * and renders a styled preview. For the PDU.Instance.DevUser user, rows carry edit, save, cancel
 * and delete buttons whose Tag pairs the row panel with its data object, and the save handlers
 * read the row's text boxes back by child position. When _UpdateDatabase is set, edits go to the
 * live tables and deletes copy records to archive tables first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using GraphicsHelper;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System.ComponentModel;
using System.Threading;
using Ionic.Zip;
using System.Windows.Input;
using System.Data;

namespace PlayDesigner.UI.Forms
{
    public partial class EditAnnouncementsWindow : Window
    {
        /// <summary>
        /// Delay in milliseconds before GetData repeats a query that came back null. Thread.Sleep
        /// blocks the calling thread, which is the UI thread when GetData runs from the constructor
        /// or from a button handler, so the window cannot repaint or respond during the wait.
        /// </summary>
        private static int _repeatTime = 200;
        /// <summary>
        /// When true, GetData calls Console.Beep each time it falls back to a second query attempt,
        /// giving an audible sign that the first query returned null.
        /// </summary>
        private static Boolean _debugBeep = true;
        /// <summary>
        /// Gates most database writes in the save and delete handlers; with false, edits and
        /// deletions change only the dictionaries and the rows on screen. The insert in
        /// SubSaveBtn_Click for a new sub-data line is not behind this flag.
        /// </summary>
        private static Boolean _UpdateDatabase = true;
        /// <summary>
        /// Default table names, used only until a constructor runs; each constructor replaces all
        /// four with the names held by PDU.Instance.
        /// </summary>
        private static String _AnnouncementsTable = "Announcements", _AnnouncementsSubTable = "Announcements_Subdata", _AnnouncementsArchiveTable = "Announcements.Archive", _AnnouncementsSubArchiveTable = "Announcements_Sub.Archive";

        /// <summary>
        /// Announcements from the live table, looked up by announcement ID throughout this class.
        /// Row Tags and button Tags hold references to these same objects, so editing an existing
        /// row's announcement changes the dictionary entry in place.
        /// </summary>
        private Dictionary<String, PD_Announcement> _Announcements = new Dictionary<String, PD_Announcement>();
        /// <summary>
        /// Sub-data lists per announcement. A list exists only for announcements that came back
        /// with sub-data, so every caller checks ContainsKey before indexing.
        /// </summary>
        private Dictionary<String, List<PD_Announcement_Subdata>> _AnnouncementSubdata = new Dictionary<String, List<PD_Announcement_Subdata>>();
        private Dictionary<String, StackPanel> _AnnouncementStackPanels = new Dictionary<String, StackPanel>();
        /// <summary>
        /// The announcement last chosen by a row click or by saving a new announcement;
        /// RefreshSubAnnouncementsBtn_Click rebuilds the sub-data list from it and
        /// RefreshAnnouncementsBtn_Click clears it.
        /// </summary>
        private PD_Announcement _ActiveAnnouncement = null;
        private MainWindow _MainWindow = null;

        /// <summary>
        /// Order matters here: the table names are copied before GetData, which queries them, and
        /// GetData completes before PopulateAnnouncementsScroller, which reads _Announcements to
        /// build the rows.
        /// </summary>
        public EditAnnouncementsWindow(MainWindow mw)
        {
            // InitializeComponent creates the named elements from XAML (the scrollers, labels and
            // button stack); every later step touches them, so it must run first.
            InitializeComponent();

            _MainWindow = mw;

            // The fields are static, so these assignments also change the table names seen by any
            // other open instance of this window.
            _AnnouncementsTable = PDU.Instance.AnnouncementsTable;
            _AnnouncementsSubTable = PDU.Instance.AnnouncementsSubTable;
            _AnnouncementsArchiveTable = PDU.Instance.AnnouncementsArchiveTable;
            _AnnouncementsSubArchiveTable = PDU.Instance.AnnouncementsSubArchiveTable;

            // The sub-data buttons stay hidden until an announcement is chosen;
            // RowStack_MouseDown, the new-announcement save path and AddSubAnnouncmentBtn_Click
            // make them visible again.
            SubAnnouncementsBtnStack.Visibility = Visibility.Collapsed;

            GetData();
            PopulateAnnouncementsScroller();
        }
        /// <summary>
        /// Replaces both dictionaries with fresh query results. A null result gets one more attempt
        /// after the delay, and a second null becomes an empty dictionary, so after a normal run
        /// neither field is null. Any exception is caught and dropped: a query that throws leaves
        /// its field unassigned, so announcements can be fresh while sub-data still holds the
        /// previous load.
        /// </summary>
        private void GetData()
        {
            // Local switch for timing. The Stopwatch object is created either way; it is only
            // started, stopped and reported while the switch is true.
            Boolean Stopwatch = true;
            try
            {
                Stopwatch StopWatchObj = new Stopwatch();
                if (Stopwatch)
                    StopWatchObj.Start();

                // Retried once after _repeatTime (200 ms) if the query returns null; if it is
                // still null, the list is empty.
                _Announcements = SQL_Quavivan.Get_PD_Announcements(_AnnouncementsTable);
                if (_Announcements == null)
                {
                    Thread.Sleep(_repeatTime);
                    if (_debugBeep)
                    {
                        Console.Beep();
                    }
                    _Announcements = SQL_Quavivan.Get_PD_Announcements(_AnnouncementsTable) ?? new Dictionary<String, PD_Announcement>();
                }

                // The sub-data is retried the same way. Its dictionary key is the parent
                // announcement ID.
                _AnnouncementSubdata = SQL_Quavivan.Get_PD_Announcement_Subdata(_AnnouncementsSubTable);
                if (_AnnouncementSubdata == null)
                {
                    Thread.Sleep(_repeatTime);
                    if (_debugBeep)
                    {
                        Console.Beep();
                    }
                    _AnnouncementSubdata = SQL_Quavivan.Get_PD_Announcement_Subdata(_AnnouncementsSubTable) ?? new Dictionary<String, List<PD_Announcement_Subdata>>();
                }

                if (Stopwatch)
                {
                    StopWatchObj.Stop();
                    // The elapsed time goes to WriteTimeToConsole under the label given here; an
                    // exception earlier in the try block skips this report.
                    Utilities.Utilities.WriteTimeToConsole(StopWatchObj, "GetPlayDesignerAnnouncements");
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds a vertical preview of one announcement: a header label in the announcement's own
        /// font settings, then one horizontal row per sub-data line in ascending SortOrder. Lines
        /// come from _AnnouncementSubdata, so a sub-data change appears here only once it is in
        /// that dictionary. The selection, save and refresh handlers place the result in
        /// PreviewScroller.
        /// </summary>
        private StackPanel CreateAnnouncementsPreview(PD_Announcement announcement)
        {
            StackPanel StP = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(3) };

            // The header text joins Date and Header with a spaced dash, so a Date of "X" and a
            // Header of "Y" show as "X - Y".
            Label header = new Label() { Content = String.Format("{0} - {1}", announcement.Date, announcement.Header), FontSize = announcement.FontSize, Foreground = announcement.FontColor, FontWeight = announcement.FontWeight, FontFamily = announcement.FontFamily };
            StP.Children.Add(header);

            List<PD_Announcement_Subdata> subdata = new List<PD_Announcement_Subdata>();
            // An announcement with no list in _AnnouncementSubdata previews as the header label
            // alone.
            if (_AnnouncementSubdata.ContainsKey(announcement.ID))
            {
                // OrderBy is stable, so lines with equal SortOrder keep their list order; for
                // SortOrder values 3, 1, 1 the two 1s render first in list order, then the 3.
                IOrderedEnumerable<PD_Announcement_Subdata> subdataSortOrder = _AnnouncementSubdata[announcement.ID].Cast<PD_Announcement_Subdata>().OrderBy(Asubdata => Asubdata.SortOrder);
                foreach (PD_Announcement_Subdata asub in subdataSortOrder)
                {
                    // Only lines whose own Key equals the announcement ID pass this filter, even
                    // though they already come from that ID's list.
                    if (asub.Key == announcement.ID)
                    {
                        subdata.Add(asub);
                    }
                }
            }

            // Each LineType is tested in its own if, so a line whose type matches none of the four
            // still adds an empty horizontal row that takes up its Margin.
            foreach (PD_Announcement_Subdata asub in subdata)
            {
                StackPanel RowStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = asub.Margin };

                // LIST: a fixed 15-unit marker box, then the content box 5 units to its right;
                // both are borderless, transparent and drawn in the line's own font settings.
                if (asub.LineType == LineTypeEnum.LIST)
                {
                    TextBox rowTB = new TextBox()
                    {
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        FontSize = (Double)asub.FontSize,
                        FontWeight = asub.FontWeight,
                        Foreground = asub.FontColor,
                        FontFamily = asub.FontFamily,
                        Width = 15
                    };

                    // A RowNumber of "3" shows as "3."; an empty RowNumber leaves the marker box
                    // blank but still 15 units wide, so content of numbered and unnumbered lines
                    // stays aligned.
                    if (asub.RowNumber.Length >= 1)
                        rowTB.Text = asub.RowNumber + ".";
                    RowStack.Children.Add(rowTB);

                    // Content is shown in a TextBox rather than a label, with no border and a
                    // transparent background, so it reads as plain text but can still be selected.
                    TextBox contentTB = new TextBox()
                    {
                        Text = asub.Content,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        FontSize = (Double)asub.FontSize,
                        FontWeight = asub.FontWeight,
                        Foreground = asub.FontColor,
                        FontFamily = asub.FontFamily,
                        Margin = new Thickness(5, 0, 0, 0)
                    };
                    RowStack.Children.Add(contentTB);
                }

                // HYPERLINK: the same marker box as LIST, followed by a TextBlock that receives a
                // single Hyperlink inline.
                if (asub.LineType == LineTypeEnum.HYPERLINK)
                {
                    TextBox rowTB = new TextBox();
                    if (asub.RowNumber.Length >= 1)
                        rowTB.Text = asub.RowNumber + ".";
                    rowTB.Background = Brushes.Transparent;
                    rowTB.BorderThickness = new Thickness(0);
                    rowTB.FontSize = (Double)asub.FontSize;
                    rowTB.FontWeight = asub.FontWeight;
                    rowTB.Foreground = asub.FontColor;
                    rowTB.FontFamily = asub.FontFamily;
                    rowTB.Width = 15;
                    RowStack.Children.Add(rowTB);

                    TextBlock textBlock = new TextBlock();
                    InlineCollection inlines = textBlock.Inlines;

                    // Content holds address|label. Split on '|' it must give exactly two parts,
                    // part 0 becoming the NavigateUri and part 1 the visible text; with one part,
                    // or more than two such as "a|b|c", no link is made and only an empty
                    // TextBlock is added.
                    String[] strArray = asub.Content.ToString().Split(new Char[] { '|' });
                    if (strArray.Count() == 2)
                    {
                        Run run = new Run(strArray[1]);

                        // Part 0 must parse as an absolute URI, since the Uri(string) constructor
                        // throws for other text.
                        Hyperlink hl = new Hyperlink(run)
                        {
                            Background = Brushes.Transparent,
                            FontSize = (Double)asub.FontSize,
                            FontWeight = asub.FontWeight,
                            FontFamily = asub.FontFamily,
                            NavigateUri = new Uri(strArray[0])
                        };
                        // A Hyperlink in a plain Window does not navigate by itself; it raises
                        // RequestNavigate, which Hyperlink_RequestNavigate handles by starting the
                        // address.
                        hl.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);

                        inlines.Add(hl);
                    }
                    RowStack.Children.Add(textBlock);
                }

                // BUTTON: the same address|label split; the label becomes the button text and the
                // address is kept in Tag for AnnouncementButton_Click. Size comes from the line's
                // Width and Height, and anything other than two parts adds no button at all.
                if (asub.LineType == LineTypeEnum.BUTTON)
                {
                    String[] strArray = asub.Content.ToString().Split(new Char[] { '|' });
                    if (strArray.Count() == 2)
                    {
                        Button announcementButton = new Button()
                        {
                            Width = (Double)asub.Width,
                            Height = (Double)asub.Height,
                            Content = strArray[1],
                            Tag = strArray[0]
                        };
                        announcementButton.Click += AnnouncementButton_Click;

                        RowStack.Children.Add(announcementButton);
                    }
                }

                // IMAGE: Content is used as the image address and must be absolute, since
                // UriKind.Absolute rejects relative text. Stretch.Uniform scales the bitmap to fit
                // Width by Height while keeping its aspect ratio. The line's Margin is applied to
                // both the row and the image, so each side's offset counts twice.
                if (asub.LineType == LineTypeEnum.IMAGE)
                {
                    Image announcementImage = new Image()
                    {
                        Source = new BitmapImage(new Uri(asub.Content, UriKind.Absolute)),
                        Width = (Double)asub.Width,
                        Height = (Double)asub.Height,
                        Stretch = Stretch.Uniform,
                        Margin = asub.Margin,
                    };
                    RowStack.Children.Add(announcementImage);
                }

                // Every line adds exactly one row panel, in the sorted order, below the header
                // label.
                StP.Children.Add(RowStack);
            }

            return StP;
        }
        /// <summary>
        /// Builds either the column-title row (createHeaderStack true; a is ignored and callers
        /// pass null) or one data row for announcement a. Both use the same width constants so
        /// titles sit above their columns. HitTestVisible true gives boxes with a WhiteSmoke
        /// background that accept the mouse, as used for blank rows from AddAnnouncmentBtn_Click;
        /// false gives transparent boxes that ignore it.
        /// </summary>
        private StackPanel CreateAnnouncementStack(PD_Announcement a, Boolean HitTestVisible, Boolean createHeaderStack)
        {
            Double _FontSize = 11;
            FontWeight _NormalFontWeight = FontWeights.Normal;
            FontWeight _BoldFontWeight = FontWeights.DemiBold;
            Brush _FontColor = Brushes.Black;
            FontFamily _FontFamily = new FontFamily("Courier New");

            // Column widths in device-independent units, shared by title and data rows: 35 + 40 +
            // 170 + 290 + 110 + 100 + 60 + 80 + 90 + 100 = 1075 units of boxes, plus a 3-unit left
            // margin on each of the nine boxes after ID, for 1102 before any buttons.
            Double _cIDWidth = 35;
            Double _cSortOrderWidth = 40;
            Double _cDateWidth = 170;
            Double _cHeaderWidth = 290;
            Double _cTypeWidth = 110;
            Double _cUsersWidth = 100;
            Double _cFontSizeWidth = 60;
            Double _cFontWeightWidth = 80;
            Double _cFontColorWidth = 90;
            Double _cFontFamilyWidth = 100;

            Double _RowHeight = 22;
            // Data boxes start with IsReadOnly false; in view mode they are kept from editing by
            // IsHitTestVisible false, and UpdateLineItem later sets IsReadOnly explicitly in both
            // directions.
            Boolean ReadOnly = false;

            // Title row: every box is read-only and ignores the mouse, and it carries no Tag, so
            // RowStack_MouseDown does nothing for it.
            if (createHeaderStack)
            {
                StackPanel RowStack = new StackPanel() { Orientation = Orientation.Horizontal };

                // The ID title gets the same 5-unit left padding as the ID box in data rows, so
                // the heading lines up with the values under it.
                TextBox cID = new TextBox() { Text = "ID", Width = _cIDWidth, Height = _RowHeight, Padding = new Thickness(5, 0, 0, 0), Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(0, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cID);

                TextBox cSortOrder = new TextBox() { Text = "S/O", Width = _cSortOrderWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cSortOrder);

                TextBox cDate = new TextBox() { Text = "Date", Width = _cDateWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cDate);

                TextBox cHeader = new TextBox() { Text = "Header", Width = _cHeaderWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cHeader);

                TextBox cType = new TextBox() { Text = "Type", Width = _cTypeWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cType);

                TextBox cUsers = new TextBox() { Text = "Users", Width = _cUsersWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cUsers);

                TextBox cFontSize = new TextBox() { Text = "FontSize", Width = _cFontSizeWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontSize);

                TextBox cFontWeight = new TextBox() { Text = "FontWeight", Width = _cFontWeightWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontWeight);

                TextBox cFontColor = new TextBox() { Text = "FontColor", Width = _cFontColorWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontColor);

                TextBox cFontFamily = new TextBox() { Text = "FontFamily", Width = _cFontFamilyWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontFamily);

                return RowStack;
            }
            else
            {
                // Data row: Tag holds the announcement so RowStack_MouseDown can select it, and a
                // Transparent rather than null Background lets the whole strip, gaps included,
                // receive mouse events. Children are added in a fixed order that SaveBtn_Click
                // reads by index: 0 ID, 1 SortOrder, 2 Date, 3 Header, 4 Type, 5 Users, 6
                // FontSize, 7 FontWeight, 8 FontColor, 9 FontFamily, then any buttons.
                StackPanel RowStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 0), Background = Brushes.Transparent, Tag = a };

                // The ID box is tagged "ID" so UpdateLineItem never makes it editable; every table
                // update locates its record by this ID.
                TextBox cID = new TextBox() { Text = a.ID, Width = _cIDWidth, Height = _RowHeight, Padding = new Thickness(5, 0, 0, 0), Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(0, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false, Tag = "ID" };
                RowStack.Children.Add(cID);

                TextBox cSortOrder = new TextBox() { Text = a.SortOrder.ToString(), Width = _cSortOrderWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cSortOrder);

                TextBox cDate = new TextBox() { Text = a.Date, Width = _cDateWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cDate);

                TextBox cHeader = new TextBox() { Text = a.Header, Width = _cHeaderWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cHeader);

                TextBox cType = new TextBox() { Text = a.Type, Width = _cTypeWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cType);

                TextBox cUsers = new TextBox() { Text = a.Users, Width = _cUsersWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cUsers);

                // The four font columns show their values' ToString text; on save that text goes
                // back through GetFontWeightFromString, GetBrushFromHexString and
                // GetFontFamilyFromString, so what is shown here is what those helpers receive
                // unless the user edits it.
                TextBox cFontSize = new TextBox() { Text = a.FontSize.ToString(), Width = _cFontSizeWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontSize);

                TextBox cFontWeight = new TextBox() { Text = a.FontWeight.ToString(), Width = _cFontWeightWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontWeight);

                TextBox cFontColor = new TextBox() { Text = a.FontColor.ToString(), Width = _cFontColorWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontColor);

                TextBox cFontFamily = new TextBox() { Text = a.FontFamily.ToString(), Width = _cFontFamilyWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = ReadOnly, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontFamily);

                // Edit, save, cancel and delete buttons are added only when the current user
                // equals PDU.Instance.DevUser; other users get plain rows. Each button's Tag is a
                // two-item list, the row panel and the announcement, unpacked by index in the
                // click handlers. UpdateLineItem tells the buttons apart only by their glyph
                // Content, so a glyph changed here must change there too.
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    Button RowEditBtn = new Button()
                    {
                        Content = "\uE104",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, a }
                    };
                    RowEditBtn.Click += EditBtn_Click;
                    RowStack.Children.Add(RowEditBtn);
                }
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    // Save and Cancel start collapsed; UpdateLineItem shows them, and hides Edit
                    // and Delete, when the row enters edit mode.
                    Button RowSaveBtn = new Button()
                    {
                        Content = "\uE10B",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, a },
                        Visibility = Visibility.Collapsed
                    };
                    RowSaveBtn.Click += SaveBtn_Click;
                    RowStack.Children.Add(RowSaveBtn);
                }
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    Button RowCancelBtn = new Button()
                    {
                        Content = "\uE10E",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, a },
                        Visibility = Visibility.Collapsed
                    };
                    RowCancelBtn.Click += CancelBtn_Click;
                    RowStack.Children.Add(RowCancelBtn);
                }
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    Button RowDeleteBtn = new Button()
                    {
                        Content = "\uE106",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, a }
                    };
                    RowDeleteBtn.Click += DeleteBtn_Click;
                    RowStack.Children.Add(RowDeleteBtn);
                }

                // A row whose ID is empty is treated as having no database record yet, so it opens
                // directly in edit mode; its save takes the insert path of SaveBtn_Click and its
                // cancel removes the row.
                if (a.ID == String.Empty)
                    UpdateLineItem(RowStack, true);

                // Handlers are attached after the buttons are in place; hovering paints the row
                // SkyBlue and pressing on it selects the announcement.
                RowStack.MouseEnter += RowStack_MouseEnter;
                RowStack.MouseLeave += RowStack_MouseLeave;
                RowStack.MouseDown += RowStack_MouseDown;

                return RowStack;
            }
        }
        /// <summary>
        /// Leaves edit mode for a saved row or discards an unsaved one. The announcement object is
        /// changed only by SaveBtn_Click, so cancelling writes nothing back to it or to the tables.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                Button btn = sender as Button;
                List<Object> senderData = btn.Tag as List<Object>;

                StackPanel RowStack = null;
                // Both Tag items are type-checked; if either is not of the expected type the click
                // does nothing.
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement pda = null;
                if (senderData[1] is PD_Announcement)
                    pda = senderData[1] as PD_Announcement;

                if (RowStack != null && pda != null)
                {
                    // A saved row only switches back to view mode through UpdateLineItem; its
                    // boxes keep whatever text they hold.
                    if (pda.ID != String.Empty)
                        UpdateLineItem(RowStack, false);
                    else
                    {
                        // An unsaved row exists only on screen, so removing it from the list panel
                        // is all that is needed.
                        if (AnnouncementsScroller.Content != null && AnnouncementsScroller.Content is StackPanel)
                        {
                            StackPanel mainStack = AnnouncementsScroller.Content as StackPanel;
                            mainStack.Children.Remove(RowStack);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the row's text boxes into the announcement, then either updates an existing
        /// record column by column or inserts a new one and reloads everything. Boxes are read by
        /// position, Children[1] to Children[9], matching the order CreateAnnouncementStack adds
        /// them; a child that is not a TextBox reads as an empty string.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                Button btn = sender as Button;
                List<Object> senderData = btn.Tag as List<Object>;

                StackPanel RowStack = null;
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement pda = null;
                if (senderData[1] is PD_Announcement)
                    pda = senderData[1] as PD_Announcement;

                if (RowStack != null && pda != null)
                {
                    String sortOrderStr = RowStack.Children[1] is TextBox ? (RowStack.Children[1] as TextBox).Text : String.Empty;
                    // A SortOrder that does not parse as an integer, such as "2a" or an empty box,
                    // becomes 0, because TryParse sets its out value to 0 on failure.
                    int.TryParse(sortOrderStr, out Int32 sortOrder);

                    String date = RowStack.Children[2] is TextBox ? (RowStack.Children[2] as TextBox).Text : String.Empty;
                    String header = RowStack.Children[3] is TextBox ? (RowStack.Children[3] as TextBox).Text : String.Empty;
                    String type = RowStack.Children[4] is TextBox ? (RowStack.Children[4] as TextBox).Text : String.Empty;
                    String users = RowStack.Children[5] is TextBox ? (RowStack.Children[5] as TextBox).Text : String.Empty;

                    String fontSizeStr = RowStack.Children[6] is TextBox ? (RowStack.Children[6] as TextBox).Text : String.Empty;
                    // A FontSize that fails int.TryParse, such as "12.5", keeps the announcement's
                    // previous size cast to Int32 instead.
                    if (!int.TryParse(fontSizeStr, out Int32 fontSize))
                        fontSize = (Int32)pda.FontSize;

                    String fontWeightStr = RowStack.Children[7] is TextBox ? (RowStack.Children[7] as TextBox).Text : String.Empty;
                    String fontColorStr = RowStack.Children[8] is TextBox ? (RowStack.Children[8] as TextBox).Text : String.Empty;
                    String fontFamilyStr = RowStack.Children[9] is TextBox ? (RowStack.Children[9] as TextBox).Text : String.Empty;

                    // These assignments change the object referenced from _Announcements, so
                    // memory holds the edit before, and independently of, the database calls.
                    pda.SortOrder = sortOrder;
                    pda.Date = date;
                    pda.Header = header;
                    pda.Type = type;
                    pda.Users = users;
                    pda.FontSize = fontSize;
                    pda.FontWeight = Utilities.Utilities.GetFontWeightFromString(fontWeightStr);
                    pda.FontColor = Converter.GetBrushFromHexString(fontColorStr);
                    pda.FontFamily = Utilities.Utilities.GetFontFamilyFromString(fontFamilyStr);

                    // A non-empty ID marks a record already in the table and takes the update
                    // path; an empty ID takes the insert path.
                    if (pda.ID != String.Empty)
                    {
                        // Nine separate UpdateTableField calls, each setting one column of the
                        // record whose ID matches. The values written are the parsed and converted
                        // ones, so a SortOrder box reading "abc" is stored as "0".
                        if (_UpdateDatabase)
                        {
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "SortOrder", pda.SortOrder.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "Date", pda.Date.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "Header", pda.Header.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "Type", pda.Type.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "Users", pda.Users.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "FontSize", pda.FontSize.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "FontWeight", pda.FontWeight.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "FontColor", pda.FontColor.ToString(), "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsTable, "FontFamily", pda.FontFamily.ToString(), "ID", pda.ID);
                        }

                        // The row returns to view mode, then the preview is rebuilt from the
                        // edited announcement so style changes show at once.
                        UpdateLineItem(RowStack, false);

                        PreviewScroller.Background = Converter.GetBrushFromHexString("#FF7ED2F3");
                        PreviewScroller.Content = CreateAnnouncementsPreview(pda);
                    }
                    else
                    {
                        if (_UpdateDatabase)
                        {
                            // The ID the new record carries afterwards depends on
                            // CreateAnnouncement; the selection step below runs only if pda.ID is
                            // a key of the reloaded dictionary.
                            SQL_Quavivan.CreateAnnouncement(_AnnouncementsTable, pda);
                        }

                        // Reloads both dictionaries, which replaces every announcement object;
                        // rows built earlier hold the old objects, so the list is rebuilt from the
                        // new ones next.
                        GetData();

                        StackPanel mainPanel = new StackPanel();

                        StackPanel aHeaderStack = CreateAnnouncementStack(null, false, true);
                        mainPanel.Children.Add(aHeaderStack);

                        // Rows are added in dictionary enumeration order here, without the
                        // SortOrder ordering that PopulateAnnouncementsScroller applies.
                        foreach (PD_Announcement a in _Announcements.Values)
                        {
                            StackPanel aStack = CreateAnnouncementStack(a, false, false);
                            mainPanel.Children.Add(aStack);
                        }
                        AnnouncementsScroller.Content = mainPanel;

                        // When found, the freshly loaded object replaces pda and becomes the
                        // active announcement, and the sub-data list and preview are refreshed
                        // just as a row click would.
                        if (_Announcements.ContainsKey(pda.ID))
                        {
                            pda = _Announcements[pda.ID];
                            _ActiveAnnouncement = pda;
                            ActiveAnnouncementLbl1.Content = String.Format("[{0}] {1}", _ActiveAnnouncement.ID, _ActiveAnnouncement.Header);
                            ActiveAnnouncementLbl2.Content = String.Format("[{0}] {1}", _ActiveAnnouncement.ID, _ActiveAnnouncement.Header);

                            if (_AnnouncementSubdata.ContainsKey(pda.ID))
                            {
                                SubAnnouncementsScroller.Content = null;
                                StackPanel mainSubPanel = new StackPanel();

                                StackPanel aSubHeaderStack = CreateAnnouncmentSubDataStack(null, false, true);
                                mainSubPanel.Children.Add(aSubHeaderStack);

                                // Sub-data rows are ordered by SortOrder ascending and built in
                                // view mode under a fresh title row.
                                IOrderedEnumerable<PD_Announcement_Subdata> subdataSortOrder = _AnnouncementSubdata[pda.ID].OrderBy(ss => ss.SortOrder);
                                foreach (PD_Announcement_Subdata asub in subdataSortOrder)
                                {
                                    StackPanel aSubStack = CreateAnnouncmentSubDataStack(asub, false, false);
                                    mainSubPanel.Children.Add(aSubStack);
                                }
                                SubAnnouncementsScroller.Content = mainSubPanel;
                                SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                SubAnnouncementsScroller.Content = null;
                                // The sub-data buttons are shown even when no lines exist, so the
                                // first line can still be added.
                                SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                            }

                            PreviewScroller.Background = Converter.GetBrushFromHexString("#FF7ED2F3");
                            PreviewScroller.Content = CreateAnnouncementsPreview(pda);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Puts the row into edit mode; nothing is read or written until Save or Cancel.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                List<Object> senderData = (sender as Button).Tag as List<Object>;

                StackPanel RowStack = null;
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement pda = null;
                if (senderData[1] is PD_Announcement)
                    pda = senderData[1] as PD_Announcement;

                if (RowStack != null && pda != null)
                {
                    UpdateLineItem(RowStack, true);
                }
            }
        }
        /// <summary>
        /// After a Yes answer, removes the announcement and its sub-data from memory and from the
        /// list, then, with _UpdateDatabase set, copies both to the archive tables and deletes them
        /// from the live ones.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                List<Object> senderData = (sender as Button).Tag as List<Object>;

                StackPanel RowStack = null;
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement pda = null;
                if (senderData[1] is PD_Announcement)
                    pda = senderData[1] as PD_Announcement;

                if (RowStack != null && pda != null)
                {
                    MessageBoxResult result = MessageBox.Show(String.Format("Are you sure you want to Delete the announcement:\n{0}\nand all of its sub-data?", pda.Header), "Delete Announcement", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The sub-data list is captured before the dictionary entry is removed
                        // below, because the archive call still needs it; an announcement without
                        // sub-data archives an empty list.
                        List<PD_Announcement_Subdata> subdata = _AnnouncementSubdata.ContainsKey(pda.ID) ? _AnnouncementSubdata[pda.ID] : new List<PD_Announcement_Subdata>();

                        if (_Announcements.ContainsKey(pda.ID))
                        {
                            _Announcements.Remove(pda.ID);
                        }
                        if (_AnnouncementSubdata.ContainsKey(pda.ID))
                        {
                            _AnnouncementSubdata.Remove(pda.ID);
                        }
                        // Only the row panel is removed; the active selection, sub-data list and
                        // preview stay as they are.
                        if (AnnouncementsScroller.Content is StackPanel)
                        {
                            StackPanel mainStack = AnnouncementsScroller.Content as StackPanel;
                            mainStack.Children.Remove(RowStack);
                        }

                        if (_UpdateDatabase)
                        {
                            // The archive call runs before the delete call, so the copy is written
                            // before the live rows are removed.
                            SQL_Quavivan.CreateAnnouncementAndSubAnnouncements(_AnnouncementsArchiveTable, _AnnouncementsSubArchiveTable, pda, subdata);
                            SQL_Quavivan.DeleteAnnouncement(_AnnouncementsTable, _AnnouncementsSubTable, pda);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Switches one announcement row between view and edit mode. Buttons are recognised only by
        /// their glyph Content: the list named editIcons holds the Save and Cancel glyphs and
        /// saveIcons holds the Delete and Edit glyphs. View mode shows Edit and Delete; edit mode
        /// shows Save and Cancel.
        /// </summary>
        private void UpdateLineItem(StackPanel RowStack, Boolean EditMode)
        {
            if (EditMode == false)
            {
                // View mode: every text box, the ID box included, becomes read-only, ignores the
                // mouse and turns transparent.
                foreach (UIElement ui in RowStack.Children)
                {
                    if (ui is TextBox)
                    {
                        TextBox tb = ui as TextBox;
                        tb.IsReadOnly = true;
                        tb.IsHitTestVisible = false;
                        tb.Background = Brushes.Transparent;
                    }

                    if (ui is Button)
                    {
                        Button btn = ui as Button;

                        List<String> editIcons = new List<String>() { "\uE10B", "\uE10E" };
                        if (editIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Collapsed;

                        List<String> saveIcons = new List<String>() { "\uE106", "\uE104" };
                        if (saveIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                TextBox firstRWTB = null;
                foreach (UIElement ui in RowStack.Children)
                {
                    // Edit mode skips only the box tagged "ID"; a box with no Tag counts as
                    // editable, which in a data row means every other column.
                    if (ui is TextBox && ((ui as TextBox).Tag == null || (ui as TextBox).Tag.ToString() != "ID"))
                    {
                        TextBox tb = ui as TextBox;
                        tb.IsReadOnly = false;
                        tb.IsHitTestVisible = true;
                        tb.Background = Brushes.White;
                        // The first editable box is remembered for focus; in a data row this is
                        // the SortOrder box at child index 1.
                        if (firstRWTB == null)
                            firstRWTB = tb;
                    }

                    if (ui is Button)
                    {
                        Button btn = ui as Button;

                        List<String> saveIcons = new List<String>() { "\uE106", "\uE104" };
                        if (saveIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Collapsed;

                        List<String> editIcons = new List<String>() { "\uE10B", "\uE10E" };
                        if (editIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Visible;
                    }
                }
                // Focus lands in the first editable box, so the user can type without clicking
                // first.
                firstRWTB.Focus();
            }
        }
        /// <summary>
        /// Selects a row: the announcement in the row's Tag becomes _ActiveAnnouncement, both
        /// labels show "[ID] Header", the sub-data list is rebuilt from memory and the preview
        /// redrawn. The sub-data buttons are made visible in both branches, so an announcement
        /// without sub-data can still receive its first line.
        /// </summary>
        private void RowStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                if (sp.Tag is PD_Announcement)
                {
                    PD_Announcement pda = sp.Tag as PD_Announcement;

                    _ActiveAnnouncement = pda;
                    // Both labels get identical text; an ID of "7" with header "Y" shows as "[7]
                    // Y".
                    ActiveAnnouncementLbl1.Content = String.Format("[{0}] {1}", _ActiveAnnouncement.ID, _ActiveAnnouncement.Header);
                    ActiveAnnouncementLbl2.Content = String.Format("[{0}] {1}", _ActiveAnnouncement.ID, _ActiveAnnouncement.Header);

                    if (_AnnouncementSubdata.ContainsKey(pda.ID))
                    {
                        SubAnnouncementsScroller.Content = null;
                        StackPanel mainPanel = new StackPanel();

                        StackPanel aHeaderStack = CreateAnnouncmentSubDataStack(null, false, true);
                        mainPanel.Children.Add(aHeaderStack);

                        // Sub-data rows are sorted ascending by SortOrder, keeping list order for
                        // ties, and built in view mode.
                        IOrderedEnumerable<PD_Announcement_Subdata> subdataSortOrder = _AnnouncementSubdata[pda.ID].OrderBy(sd => sd.SortOrder);
                        foreach (PD_Announcement_Subdata asub in subdataSortOrder)
                        {
                            StackPanel aStack = CreateAnnouncmentSubDataStack(asub, false, false);
                            mainPanel.Children.Add(aStack);
                        }
                        SubAnnouncementsScroller.Content = mainPanel;
                        SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        SubAnnouncementsScroller.Content = null;
                        SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                    }

                    PreviewScroller.Background = Converter.GetBrushFromHexString("#FF7ED2F3");
                    PreviewScroller.Content = CreateAnnouncementsPreview(pda);
                }
            }
        }
        private void RowStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                // Resetting to Transparent rather than null keeps the row hit-testable after the
                // pointer leaves.
                sp.Background = Brushes.Transparent;
            }
        }
        private void RowStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                // Hover highlight only; it changes no selection or data.
                sp.Background = Brushes.SkyBlue;
            }
        }
        /// <summary>
        /// Builds the title row or one sub-data row in the same pattern as CreateAnnouncementStack.
        /// Data rows add children in this order, which SubSaveBtn_Click reads by index: 0 ID, 1
        /// Key, 2 SortOrder, 3 LineType, 4 RowNumber, 5 Content, 6 Margin, 7 Width, 8 Height, 9
        /// FontSize, 10 FontWeight, 11 FontColor, 12 FontFamily, then buttons.
        /// </summary>
        private StackPanel CreateAnnouncmentSubDataStack(PD_Announcement_Subdata asub, Boolean HitTestVisible, Boolean createHeaderStack)
        {
            Double _FontSize = 10.5;
            FontWeight _NormalFontWeight = FontWeights.Normal;
            FontWeight _BoldFontWeight = FontWeights.DemiBold;
            Brush _FontColor = Brushes.Black;
            FontFamily _FontFamily = new FontFamily("Courier New");

            // The Key column reuses the ID width. Boxes total 35 + 35 + 40 + 70 + 50 + 555 + 60 +
            // 50 + 50 + 60 + 80 + 90 + 100 = 1275 units, plus twelve 3-unit margins for 1311
            // before buttons.
            Double _cIDWidth = 35;
            Double _cSortOrderWidth = 40;
            Double _cLineTypeWidth = 70;
            Double _cRowNumberWidth = 50;
            Double _cContentWidth = 555;
            Double _cMarginWidth = 60;
            Double _cWidthWidth = 50;
            Double _cHeightWidth = 50;
            Double _cFontSizeWidth = 60;
            Double _cFontWeightWidth = 80;
            Double _cFontColorWidth = 90;
            Double _cFontFamilyWidth = 100;

            Double _RowHeight = 22;
            Boolean ReadOnly = false;

            if (createHeaderStack)
            {
                StackPanel RowStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 0) };

                TextBox cID = new TextBox() { Text = "ID", Width = _cIDWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(0, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cID);

                TextBox cKey = new TextBox() { Text = "Key", Width = _cIDWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cKey);

                TextBox cSortOrder = new TextBox() { Text = "S/O", Width = _cSortOrderWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cSortOrder);

                TextBox cLineType = new TextBox() { Text = "LineType", Width = _cLineTypeWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cLineType);

                TextBox cRowNumber = new TextBox() { Text = "Row #", Width = _cRowNumberWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cRowNumber);

                TextBox cContent = new TextBox() { Text = "Content", Width = _cContentWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cContent);

                TextBox cMargin = new TextBox() { Text = "Margin", Width = _cMarginWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cMargin);

                TextBox cWidth = new TextBox() { Text = "Width", Width = _cWidthWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cWidth);

                TextBox cHeight = new TextBox() { Text = "Height", Width = _cHeightWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cHeight);

                TextBox cFontSize = new TextBox() { Text = "FontSize", Width = _cFontSizeWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontSize);

                TextBox cFontWeight = new TextBox() { Text = "FontWeight", Width = _cFontWeightWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontWeight);

                TextBox cFontColor = new TextBox() { Text = "FontColor", Width = _cFontColorWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontColor);

                TextBox cFontFamily = new TextBox() { Text = "FontFamily", Width = _cFontFamilyWidth, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _BoldFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, IsHitTestVisible = false };
                RowStack.Children.Add(cFontFamily);

                return RowStack;
            }
            else
            {
                // Tag holds the sub-data object. No MouseDown handler is attached, so clicking a
                // sub-data row does not change the selection.
                StackPanel RowStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 0), Tag = asub };

                // Tagged "ID" so SubUpdateLineItem never makes it editable; table updates locate
                // the line by this ID.
                TextBox cID = new TextBox() { Text = asub.ID, Padding = new Thickness(5, 0, 0, 0), Width = _cIDWidth, Height = _RowHeight, Background = Brushes.Transparent, BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(0, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = false, Tag = "ID" };
                RowStack.Children.Add(cID);

                // Key shows the parent announcement ID as text; it is editable in edit mode, and
                // SubSaveBtn_Click uses the typed Key to find both the parent list and the
                // announcement to preview.
                TextBox cKey = new TextBox() { Text = asub.Key.ToString(), Width = _cIDWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cKey);

                TextBox cSortOrder = new TextBox() { Text = asub.SortOrder.ToString(), Width = _cSortOrderWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cSortOrder);

                TextBox cLineType = new TextBox() { Text = asub.LineType.ToString(), Width = _cLineTypeWidth, Height = _RowHeight, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cLineType);

                TextBox cRowNumber = new TextBox() { Text = asub.RowNumber.ToString(), Width = _cRowNumberWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cRowNumber);

                TextBox cContent = new TextBox() { Text = asub.Content, Width = _cContentWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cContent);

                // Margin appears as Thickness.ToString text; SubSaveBtn_Click expects four
                // comma-separated numbers back, in left, top, right, bottom order.
                TextBox cMargin = new TextBox() { Text = asub.Margin.ToString(), Width = _cMarginWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cMargin);

                TextBox cWidth = new TextBox() { Text = asub.Width.ToString(), Width = _cWidthWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cWidth);

                TextBox cHeight = new TextBox() { Text = asub.Height.ToString(), Width = _cHeightWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cHeight);

                TextBox cFontSize = new TextBox() { Text = asub.FontSize.ToString(), Width = _cFontSizeWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontSize);

                TextBox cFontWeight = new TextBox() { Text = asub.FontWeight.ToString(), Width = _cFontWeightWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontWeight);

                TextBox cFontColor = new TextBox() { Text = asub.FontColor.ToString(), Width = _cFontColorWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontColor);

                TextBox cFontFamily = new TextBox() { Text = asub.FontFamily.ToString(), Width = _cFontFamilyWidth, Background = (HitTestVisible == true ? Brushes.WhiteSmoke : Brushes.Transparent), BorderThickness = new Thickness(0), FontSize = _FontSize, FontWeight = _NormalFontWeight, Foreground = _FontColor, FontFamily = _FontFamily, Margin = new Thickness(3, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = HitTestVisible };
                RowStack.Children.Add(cFontFamily);

                // Buttons are added only for the DevUser, each tagged with the row panel and the
                // sub-data object; SubUpdateLineItem toggles them by the same glyphs as the
                // announcement rows.
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    Button RowEditBtn = new Button()
                    {
                        Content = "\uE104",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, asub }
                    };
                    RowEditBtn.Click += SubEditBtn_Click;
                    RowStack.Children.Add(RowEditBtn);
                }
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    Button RowSaveBtn = new Button()
                    {
                        Content = "\uE10B",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, asub },
                        Visibility = Visibility.Collapsed
                    };
                    RowSaveBtn.Click += SubSaveBtn_Click;
                    RowStack.Children.Add(RowSaveBtn);
                }
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    Button RowCancelBtn = new Button()
                    {
                        Content = "\uE10E",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, asub },
                        Visibility = Visibility.Collapsed
                    };
                    RowCancelBtn.Click += SubCancelBtn_Click;
                    RowStack.Children.Add(RowCancelBtn);
                }

                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    Button RowDeleteBtn = new Button()
                    {
                        Content = "\uE106",
                        FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontWeight = FontWeights.Normal,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 20,
                        Height = 22,
                        Tag = new List<Object>() { RowStack, asub }
                    };
                    RowDeleteBtn.Click += SubDeleteBtn_Click;
                    RowStack.Children.Add(RowDeleteBtn);
                }

                // An empty ID marks a line not yet inserted, so the row opens in edit mode.
                if (asub.ID == String.Empty)
                    SubUpdateLineItem(RowStack, true);

                RowStack.MouseEnter += SubRowStack_MouseEnter;
                RowStack.MouseLeave += SubRowStack_MouseLeave;

                return RowStack;
            }
        }
        /// <summary>
        /// Puts a sub-data row into edit mode; nothing is saved until SubSaveBtn_Click.
        /// </summary>
        private void SubEditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                List<Object> senderData = (sender as Button).Tag as List<Object>;

                StackPanel RowStack = null;
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement_Subdata pda = null;
                if (senderData[1] is PD_Announcement_Subdata)
                    pda = senderData[1] as PD_Announcement_Subdata;

                if (RowStack != null && pda != null)
                {
                    SubUpdateLineItem(RowStack, true);
                }
            }
        }
        /// <summary>
        /// Reads the row by index, Children[1] to Children[12], into the sub-data object, then
        /// updates the existing record column by column or inserts a new line. The table updates
        /// receive the raw box text rather than the parsed values, so a Width box reading "abc" is
        /// stored as "abc" while pda.Width becomes 0.
        /// </summary>
        private void SubSaveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                Button btn = sender as Button;
                List<Object> senderData = btn.Tag as List<Object>;

                StackPanel RowStack = null;
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement_Subdata pda = null;
                if (senderData[1] is PD_Announcement_Subdata)
                    pda = senderData[1] as PD_Announcement_Subdata;

                if (RowStack != null && pda != null)
                {
                    // Key is kept as typed; no check is made here that an announcement with that
                    // ID is loaded.
                    String keyStr = RowStack.Children[1] is TextBox ? (RowStack.Children[1] as TextBox).Text : String.Empty;

                    String sortOrderStr = RowStack.Children[2] is TextBox ? (RowStack.Children[2] as TextBox).Text : String.Empty;
                    int.TryParse(sortOrderStr, out Int32 sortOrder);

                    String lineTypeStr = RowStack.Children[3] is TextBox ? (RowStack.Children[3] as TextBox).Text : String.Empty;
                    String rowNumberStr = RowStack.Children[4] is TextBox ? (RowStack.Children[4] as TextBox).Text : String.Empty;
                    String contentStr = RowStack.Children[5] is TextBox ? (RowStack.Children[5] as TextBox).Text : String.Empty;
                    String marginStr = RowStack.Children[6] is TextBox ? (RowStack.Children[6] as TextBox).Text : String.Empty;

                    String widthStr = RowStack.Children[7] is TextBox ? (RowStack.Children[7] as TextBox).Text : String.Empty;
                    // Width and Height that fail to parse become 0, and the preview then uses that
                    // as the element size.
                    int.TryParse(widthStr, out Int32 width);

                    String heightStr = RowStack.Children[8] is TextBox ? (RowStack.Children[8] as TextBox).Text : String.Empty;
                    int.TryParse(heightStr, out Int32 height);

                    String fontSizeStr = RowStack.Children[9] is TextBox ? (RowStack.Children[9] as TextBox).Text : String.Empty;
                    // A FontSize that fails int.TryParse keeps the line's previous size cast to
                    // Int32.
                    if (!int.TryParse(fontSizeStr, out Int32 fontSize))
                        fontSize = (Int32)pda.FontSize;

                    String fontWeightStr = RowStack.Children[10] is TextBox ? (RowStack.Children[10] as TextBox).Text : String.Empty;
                    String fontColorStr = RowStack.Children[11] is TextBox ? (RowStack.Children[11] as TextBox).Text : String.Empty;
                    String fontFamilyStr = RowStack.Children[12] is TextBox ? (RowStack.Children[12] as TextBox).Text : String.Empty;

                    pda.Key = keyStr;
                    pda.SortOrder = sortOrder;
                    // The LineType text is converted back to the enum by GetLineTypeFromString;
                    // the preview branches on that result.
                    pda.LineType = Utilities.Utilities.GetLineTypeFromString(lineTypeStr);
                    pda.RowNumber = rowNumberStr;
                    pda.Content = contentStr;
                    Double margin1 = 0, margin2 = 0, margin3 = 0, margin4 = 0;
                    // Margin must split on commas into exactly four parts: "5,0,5,10" gives left
                    // 5, top 0, right 5, bottom 10. Any other count, such as "5" or "5,5", gives a
                    // zero Thickness, and a part that fails to parse becomes 0.
                    List<String> marginStrings = marginStr.Split(new Char[] { ',' }).ToList();
                    if (marginStrings.Count == 4)
                    {
                        Double.TryParse(marginStrings[0], out margin1);
                        Double.TryParse(marginStrings[1], out margin2);
                        Double.TryParse(marginStrings[2], out margin3);
                        Double.TryParse(marginStrings[3], out margin4);
                        pda.Margin = new Thickness(margin1, margin2, margin3, margin4);
                    }
                    else
                        pda.Margin = new Thickness(0);

                    pda.Width = width;
                    pda.Height = height;
                    pda.FontSize = fontSize;
                    pda.FontWeight = Utilities.Utilities.GetFontWeightFromString(fontWeightStr);
                    pda.FontColor = Converter.GetBrushFromHexString(fontColorStr);
                    pda.FontFamily = Utilities.Utilities.GetFontFamilyFromString(fontFamilyStr);

                    // A non-empty ID marks an existing record and takes the update path; an empty
                    // ID takes the insert path.
                    if (pda.ID != String.Empty)
                    {
                        if (_UpdateDatabase)
                        {
                            // Twelve column updates, each keyed by the line's ID, one per editable
                            // box.
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "Key", keyStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "SortOrder", sortOrderStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "LineType", lineTypeStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "RowNumber", rowNumberStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "Content", contentStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "Margin", marginStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "Width", widthStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "Height", heightStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "FontSize", fontSizeStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "FontWeight", fontWeightStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "FontColor", fontColorStr, "ID", pda.ID);
                            SQL_Quavivan.UpdateTableField(_AnnouncementsSubTable, "FontFamily", fontFamilyStr, "ID", pda.ID);
                        }

                        // View mode first, then the preview is redrawn for the parent named by the
                        // line's Key.
                        SubUpdateLineItem(RowStack, false);

                        PreviewScroller.Background = Converter.GetBrushFromHexString("#FF7ED2F3");
                        // The preview is redrawn only when the typed Key names a loaded
                        // announcement.
                        if (_Announcements.ContainsKey(pda.Key))
                        {
                            PreviewScroller.Content = CreateAnnouncementsPreview(_Announcements[pda.Key]);
                        }
                    }
                    else
                    {
                        // Inserted without checking _UpdateDatabase; the ID the object carries
                        // afterwards depends on CreateSubAnnouncement.
                        SQL_Quavivan.CreateSubAnnouncement(_AnnouncementsSubTable, pda);

                        // The new line joins the in-memory list for its Key only if that list
                        // already exists; no list is created here.
                        if (_AnnouncementSubdata.ContainsKey(pda.Key))
                        {
                            _AnnouncementSubdata[pda.Key].Add(pda);
                        }

                        if (_AnnouncementSubdata.ContainsKey(pda.Key))
                        {
                            // The edit row is swapped for a fresh view-mode row built from the
                            // saved object, appended at the end of the panel rather than at its
                            // SortOrder position.
                            if (SubAnnouncementsScroller.Content != null && SubAnnouncementsScroller.Content is StackPanel)
                            {
                                StackPanel mainStack = SubAnnouncementsScroller.Content as StackPanel;
                                mainStack.Children.Remove(RowStack);
                                StackPanel asubSTack = CreateAnnouncmentSubDataStack(pda, false, false);
                                mainStack.Children.Add(asubSTack);
                                SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            // With no list for the Key the sub-data panel is emptied, while its
                            // buttons stay visible.
                            SubAnnouncementsScroller.Content = null;
                            SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                        }

                        // The parent's preview is redrawn so the new line can be seen in context.
                        if (_Announcements.ContainsKey(pda.Key))
                        {
                            PD_Announcement paka = _Announcements[pda.Key];
                            PreviewScroller.Background = Converter.GetBrushFromHexString("#FF7ED2F3");
                            PreviewScroller.Content = CreateAnnouncementsPreview(paka);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Leaves edit mode for a saved sub-data line or discards an unsaved row; the sub-data
        /// object is changed only by SubSaveBtn_Click.
        /// </summary>
        private void SubCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                Button btn = sender as Button;
                List<Object> senderData = btn.Tag as List<Object>;

                StackPanel RowStack = null;
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement_Subdata pda = null;
                if (senderData[1] is PD_Announcement_Subdata)
                    pda = senderData[1] as PD_Announcement_Subdata;

                if (RowStack != null && pda != null)
                {
                    // A saved line only returns to view mode, keeping whatever text its boxes
                    // hold; an unsaved line exists only on screen and is simply removed from the
                    // panel.
                    if (pda.ID != String.Empty)
                        SubUpdateLineItem(RowStack, false);
                    else
                    {
                        if (SubAnnouncementsScroller.Content != null && SubAnnouncementsScroller.Content is StackPanel)
                        {
                            StackPanel mainPanel = SubAnnouncementsScroller.Content as StackPanel;
                            mainPanel.Children.Remove(RowStack);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// After a Yes answer, drops the line from its Key's list and its row from the panel, then,
        /// with _UpdateDatabase set, inserts a copy into the sub-data archive table before deleting
        /// it from the live table.
        /// </summary>
        private void SubDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<Object>)
            {
                Button btn = sender as Button;
                List<Object> senderData = btn.Tag as List<Object>;

                StackPanel RowStack = null;
                if (senderData[0] is StackPanel)
                    RowStack = senderData[0] as StackPanel;

                PD_Announcement_Subdata pda = null;
                if (senderData[1] is PD_Announcement_Subdata)
                    pda = senderData[1] as PD_Announcement_Subdata;

                MessageBoxResult result = MessageBox.Show(String.Format("Delete the sub-announcement?\n[{0}] {1}", pda.ID, pda.Content), "Delete Sub-Announcement", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Memory and screen change only when a list exists for the line's Key; the
                    // archive and delete calls below run either way.
                    if (_AnnouncementSubdata.ContainsKey(pda.Key))
                    {
                        PD_Announcement_Subdata sp = null;
                        foreach (PD_Announcement_Subdata x in _AnnouncementSubdata[pda.Key])
                        {
                            if (x.ID == pda.ID)
                            {
                                sp = pda;
                                break;
                            }
                        }

                        _AnnouncementSubdata[pda.Key].Remove(sp);
                        if (SubAnnouncementsScroller.Content != null && SubAnnouncementsScroller.Content is StackPanel)
                        {
                            StackPanel mainPanel = SubAnnouncementsScroller.Content as StackPanel;
                            mainPanel.Children.Remove(RowStack);
                        }
                    }

                    // The archive insert runs before the live delete, so the copy is written
                    // before the line is removed.
                    if (_UpdateDatabase)
                    {
                        SQL_Quavivan.CreateSubAnnouncement(_AnnouncementsSubArchiveTable, pda);
                        SQL_Quavivan.DeleteSubAnnouncement(_AnnouncementsSubTable, pda);
                    }
                }
            }
        }
        /// <summary>
        /// Same view and edit toggle as UpdateLineItem, for sub-data rows, using the same glyph
        /// lists to choose which buttons show. Sub-data boxes are created without setting
        /// IsReadOnly, so this method is what makes them read-only in view mode.
        /// </summary>
        private void SubUpdateLineItem(StackPanel RowStack, Boolean EditMode)
        {
            if (EditMode == false)
            {
                foreach (UIElement ui in RowStack.Children)
                {
                    if (ui is TextBox)
                    {
                        TextBox tb = ui as TextBox;
                        tb.IsReadOnly = true;
                        tb.IsHitTestVisible = false;
                        tb.Background = Brushes.Transparent;
                    }

                    if (ui is Button)
                    {
                        Button btn = ui as Button;

                        List<String> editIcons = new List<String>() { "\uE10B", "\uE10E" };
                        if (editIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Collapsed;

                        List<String> saveIcons = new List<String>() { "\uE106", "\uE104" };
                        if (saveIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                TextBox firstRWTB = null;
                foreach (UIElement ui in RowStack.Children)
                {
                    // Every box except the one tagged "ID" becomes editable, Key included.
                    if (ui is TextBox && ((ui as TextBox).Tag == null || (ui as TextBox).Tag.ToString() != "ID"))
                    {
                        TextBox tb = ui as TextBox;
                        tb.IsReadOnly = false;
                        tb.IsHitTestVisible = true;
                        tb.Background = Brushes.White;
                        if (firstRWTB == null)
                            firstRWTB = tb;
                    }

                    if (ui is Button)
                    {
                        Button btn = ui as Button;

                        List<String> saveIcons = new List<String>() { "\uE106", "\uE104" };
                        if (saveIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Collapsed;

                        List<String> editIcons = new List<String>() { "\uE10B", "\uE10E" };
                        if (editIcons.Contains(btn.Content.ToString()))
                            btn.Visibility = Visibility.Visible;
                    }
                }
                // Focus goes to the first editable box, which in a sub-data row is the Key box at
                // child index 1.
                firstRWTB.Focus();
            }
        }
        private void SubRowStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                // Transparent rather than null keeps the row hit-testable after the pointer
                // leaves.
                sp.Background = Brushes.Transparent;
            }
        }
        private void SubRowStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                // Hover highlight only; sub-data rows have no selection behaviour.
                sp.Background = Brushes.SkyBlue;
            }
        }
        /// <summary>
        /// Passes the link's absolute URI to Process.Start and marks the event handled so no
        /// further handler acts on it.
        /// </summary>
        private void Hyperlink_RequestNavigate(Object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        /// <summary>
        /// Tag holds the address part of the BUTTON line's Content. It is parsed as a Uri, whose
        /// constructor throws for text that is not an absolute URI, and the result is passed to
        /// Process.Start.
        /// </summary>
        private void AnnouncementButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                Uri hpLink = new Uri(btn.Tag.ToString());
                Process.Start(new ProcessStartInfo(hpLink.AbsoluteUri));
                e.Handled = true;
            }
        }
        private void AddAnnouncmentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AnnouncementsScroller.Content != null && AnnouncementsScroller.Content is StackPanel)
            {
                StackPanel mainPanel = AnnouncementsScroller.Content as StackPanel;
                // The blank row is built with HitTestVisible true and, when its ID is empty, opens
                // in edit mode at once, ready for SaveBtn_Click to insert it.
                StackPanel newStk1 = CreateAnnouncementStack(new PD_Announcement(), true, false);
                mainPanel.Children.Add(newStk1);
            }
            else
            {
                StackPanel newPanel = new StackPanel();

                StackPanel Stk1 = CreateAnnouncementStack(null, false, true);
                newPanel.Children.Add(Stk1);

                StackPanel Stk2 = CreateAnnouncementStack(new PD_Announcement(), true, false);
                newPanel.Children.Add(Stk2);
            }
        }
        /// <summary>
        /// Appends a blank sub-data row, creating the panel with its title row when the scroller is
        /// empty. The new line gets its parent from the Key typed into its Key box, not from
        /// _ActiveAnnouncement.
        /// </summary>
        private void AddSubAnnouncmentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SubAnnouncementsScroller.Content != null && SubAnnouncementsScroller.Content is StackPanel)
            {
                StackPanel mainPanel = SubAnnouncementsScroller.Content as StackPanel;
                StackPanel newStk1 = CreateAnnouncmentSubDataStack(new PD_Announcement_Subdata(), true, false);
                mainPanel.Children.Add(newStk1);
                SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
            }
            else
            {
                StackPanel newPanel = new StackPanel();

                StackPanel Stk1 = CreateAnnouncmentSubDataStack(null, false, true);
                newPanel.Children.Add(Stk1);

                StackPanel Stk2 = CreateAnnouncmentSubDataStack(new PD_Announcement_Subdata(), true, false);
                newPanel.Children.Add(Stk2);

                // The new panel starts with the title row so the columns of the blank row have
                // headings.
                SubAnnouncementsScroller.Content = newPanel;
                SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// After confirmation, rebuilds the sub-data list and preview for the active announcement
        /// from the in-memory dictionary; GetData is not called, so changes made to the tables
        /// elsewhere do not appear. Nothing happens when the sub-data scroller is empty or no
        /// announcement is active.
        /// </summary>
        private void RefreshSubAnnouncementsBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(String.Format("Are you sure you want to refresh sub-announcements?"), "Refresh Sub-Announcements", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                if (SubAnnouncementsScroller.Content != null && _ActiveAnnouncement != null)
                {
                    if (_AnnouncementSubdata.ContainsKey(_ActiveAnnouncement.ID))
                    {
                        SubAnnouncementsScroller.Content = null;
                        StackPanel mainPanel = new StackPanel();

                        StackPanel aSubHeaderStack = CreateAnnouncmentSubDataStack(null, false, true);
                        mainPanel.Children.Add(aSubHeaderStack);

                        IOrderedEnumerable<PD_Announcement_Subdata> subdataSortOrder = _AnnouncementSubdata[_ActiveAnnouncement.ID].OrderBy(sd => sd.SortOrder);
                        foreach (PD_Announcement_Subdata asub in subdataSortOrder)
                        {
                            StackPanel aStack = CreateAnnouncmentSubDataStack(asub, false, false);
                            mainPanel.Children.Add(aStack);
                        }
                        SubAnnouncementsScroller.Content = mainPanel;
                        SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        SubAnnouncementsScroller.Content = null;
                        SubAnnouncementsBtnStack.Visibility = Visibility.Visible;
                    }

                    PreviewScroller.Background = Converter.GetBrushFromHexString("#FF7ED2F3");
                    PreviewScroller.Content = CreateAnnouncementsPreview(_ActiveAnnouncement);
                }
            }
        }
        /// <summary>
        /// After confirmation, reloads both dictionaries and resets the window to its opening
        /// state: no active announcement, empty labels, no sub-data panel or buttons, no preview,
        /// and a list rebuilt from the new data. GetData runs first because
        /// PopulateAnnouncementsScroller reads _Announcements.
        /// </summary>
        private void RefreshAnnouncementsBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(String.Format("Are you sure you want to refresh announcements?"), "Refresh Announcements", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                GetData();
                _ActiveAnnouncement = null;
                ActiveAnnouncementLbl1.Content = String.Empty;
                ActiveAnnouncementLbl2.Content = String.Empty;

                SubAnnouncementsScroller.Content = null;
                SubAnnouncementsBtnStack.Visibility = Visibility.Collapsed;

                PreviewScroller.Content = null;

                PopulateAnnouncementsScroller();
            }
        }
        /// <summary>
        /// Replaces the list content with a title row followed by one view-mode row per
        /// announcement; with no announcements only the title row appears.
        /// </summary>
        private void PopulateAnnouncementsScroller()
        {
            StackPanel mainPanel = new StackPanel();

            StackPanel aHeaderStack = CreateAnnouncementStack(null, false, true);
            mainPanel.Children.Add(aHeaderStack);

            // Ascending SortOrder, stable for ties: values 2, 1, 1 show the two 1s in dictionary
            // order, then the 2.
            IOrderedEnumerable<PD_Announcement> announcementsSortOrder = _Announcements.Values.OrderBy(sa => sa.SortOrder);
            foreach (PD_Announcement a in announcementsSortOrder)
            {
                StackPanel aStack = CreateAnnouncementStack(a, false, false);
                mainPanel.Children.Add(aStack);
            }

            AnnouncementsScroller.Content = mainPanel;
        }
        private void SaveAndExitBtn_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
