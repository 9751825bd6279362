/*
 * Builds the window's whole content in code as a vertical stack: a bold line joining the main
 * window's name, version and build suffix, a line with the user and company from the PDU instance,
 * a website link when the config has one, and a Close button.
 */
using PlayDesigner.Data_Structures;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PlayDesigner.UI.Help
{
    /// <summary>
    /// The Help menu's window: the program, its version and the signed-in user, and a link to
    /// the website the config names. The window builds its own content.
    /// </summary>
    public class HelpWindow : Window
    {
        public HelpWindow(MainWindow mw)
        {
            Owner = mw;
            Title = "PlayDesigner Help";
            Width = 420;
            // The width stays at 420 while the height follows the content, so the window is taller
            // when the link line is shown.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel stack = new StackPanel { Margin = new Thickness(12) };
            stack.Children.Add(new TextBlock { Text = $"{mw.PlayDesignerName} {mw.AppVersion}{mw.AlphaBuild}", FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 6) });
            stack.Children.Add(new TextBlock { Text = $"User: {PDU.Instance.User_Name} ({PDU.Instance.Company_Name})" });

            string website = mw.PlayDesignerConfigSettings.DefaultWebsite;
            // When the configured website is null or empty, the link line is left out.
            if (!string.IsNullOrEmpty(website))
            {
                Hyperlink link = new Hyperlink(new Run(website));
                link.Click += (s, e) => Process.Start(website);
                stack.Children.Add(new TextBlock(link) { Margin = new Thickness(0, 6, 0, 0) });
            }

            // IsCancel makes Escape activate this button, so Escape also runs the Close handler.
            Button close = new Button { Content = "Close", Width = 80, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            close.Click += (s, e) => Close();
            stack.Children.Add(close);
            Content = stack;
        }
    }
}
