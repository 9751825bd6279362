/*
 * Builds a small window in code whose two buttons open the announcements editor and a viewer for
 * KCD to DWG log entries. It is owned by and centred on the main window, which is also handed to
 * the editor.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The developer's toolbox (opened only for the developer user): the announcements editor
    /// and the KCD to DWG log viewer. The window builds its own content.
    /// </summary>
    public class ToolWindow : Window
    {
        private readonly MainWindow _MainWindow;

        public ToolWindow(MainWindow mw)
        {
            _MainWindow = mw;
            // Owner must be set before showing, so CenterOwner can place this window over the main
            // window.
            Owner = mw;
            Title = "PlayDesigner Toolbox";
            Width = 260;
            // Width stays fixed at 260, while the height grows to fit the two buttons.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel stack = new StackPanel { Margin = new Thickness(12) };
            Button announcements = new Button { Content = "Announcements Editor", Margin = new Thickness(0, 0, 0, 6) };
            // Each click creates a new editor, and ShowDialog blocks this window until that editor
            // closes.
            announcements.Click += (s, e) => new EditAnnouncementsWindow(_MainWindow).ShowDialog();
            Button kcdToDwgLog = new Button { Content = "KCD to DWG Log" };
            kcdToDwgLog.Click += KCDToDWGLog_Click;
            stack.Children.Add(announcements);
            stack.Children.Add(kcdToDwgLog);
            Content = stack;
        }

        /// <summary>
        /// Every company's KCD to DWG conversions, one line each, grouped by company.
        /// </summary>
        private void KCDToDWGLog_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, List<KCDDWGLog>> entries = SQL_Quavivan.GetKCDToDWGLogEntries("KCDToDWGLog", string.Empty);
            StringBuilder text = new StringBuilder();
            // Ordering by the company key lists the companies alphabetically, whatever order the
            // dictionary holds them in.
            foreach (KeyValuePair<string, List<KCDDWGLog>> company in entries.OrderBy(pair => pair.Key))
            {
                text.AppendLine(company.Key);
                foreach (KCDDWGLog entry in company.Value)
                    text.AppendLine(string.Format("  {0,-22} {1,-20} {2} ({3}) {4}", entry.Date, entry.UserName, entry.FileName, entry.FileSize, entry.SourceDirectory));
            }
            // A monospaced font is needed for the padded columns to stay aligned.
            ScrollerMsgBox msgBox = new ScrollerMsgBox("KCD to DWG Log", text.ToString(), "Courier New", Brushes.WhiteSmoke, 900, 500);
            msgBox.ShowDialog();
        }
    }
}
