/*
 * Shows a fixed-size progress dialog. The constructor locks the window to the given size and fits
 * the prompt label and progress bar inside it. UpdateProgress and UpdateText can then be called
 * from any thread, because each routes its change through the control's dispatcher.
 */
using System.Windows;
using System.Windows.Controls;

namespace LibraryManager.Helpers
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// The parameters hide the window's Width and Height properties, so "this." is needed.
        /// Setting Min and Max equal to the same value stops the user from resizing.
        /// </summary>
        public ProgressWindow(string title, double Width, double Height)
        {
            InitializeComponent();
            Title = title;
            this.Width = Width;
            this.MinWidth = Width;
            this.MaxWidth = Width;

            this.Height = Height;
            this.MinHeight = Height;
            this.MaxHeight = Height;
            // Both controls are 70 narrower than the window, e.g. a 400-wide window gives 330-wide
            // controls.
            TextPrompt.Width = Width - 70;
            ZipProgressBar.Width = Width - 70;

        }

        public void UpdateProgress(int progress)
        {
            // CheckAccess avoids a dispatcher round trip when the caller is already on the UI
            // thread.
            if (this.ZipProgressBar.Dispatcher.CheckAccess())
            {
                // called on ui thread 
                this.ZipProgressBar.Value = progress;
            }
            else
            {
                // called not on the ui thread 
                this.ZipProgressBar.Dispatcher.Invoke(() => this.ZipProgressBar.Value = progress);
            }
        }
        public void UpdateText(string text)
        {
            // Always goes through Invoke, which also works when the caller is on the UI thread.
            TextPrompt.Dispatcher.Invoke(() => TextPrompt.Content = text);

        }
    }
}
