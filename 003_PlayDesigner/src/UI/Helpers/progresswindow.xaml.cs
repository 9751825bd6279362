/*
 * Shows a fixed-size window with a text prompt and a progress bar, both of which can be updated
 * from threads other than the UI thread.
 */
using System.Windows;

namespace PlayDesigner.UI.Helpers
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow(string title, double Width, double Height)
        {
            InitializeComponent();

            this.Title = title;
            this.Width = Width;
            // Setting the minimum and maximum to the requested size keeps the user from resizing
            // the window.
            this.MinWidth = Width;
            this.MaxWidth = Width;
            this.Height = Height;
            this.MinHeight = Height;
            this.MaxHeight = Height;

            // Both controls are 70 units narrower than the window, so a width of 400 gives 330.
            TextPrompt.Width = Width - 70;
            ZipProgressBar.Width = Width-70 ;
        }
        public void UpdateProgress(int progress)
        {
            if(ZipProgressBar.Dispatcher.CheckAccess())
            {
                ZipProgressBar.Value = progress;
            } else
            {
                // Off the UI thread, Invoke blocks the caller until the dispatcher has set the
                // value.
                ZipProgressBar.Dispatcher.Invoke(() => ZipProgressBar.Value = progress);
            }
        }
        public void UpdateText(string text)
        {
            TextPrompt.Dispatcher.Invoke(() => TextPrompt.Content = text);
        }
    }
}
