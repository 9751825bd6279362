/*
 * Opens a window that shows a given string in a borderless text box inside a scroll viewer sized
 * from the window's width and height.
 */
using System.Windows;

namespace PlayDesigner.UI.Helpers
{
    /// <summary>
    /// Interaction logic for ScrollBox.xaml
    /// </summary>
    public partial class ScrollBox : Window
    {
        public ScrollBox(string title, int width, int height, string content)
        {
            InitializeComponent();

            this.Width = width;
            this.Height = height;

            this.Title = title;
            System.Windows.Controls.TextBox txtBox=new System.Windows.Controls.TextBox();
            txtBox.Text = content;
            txtBox.BorderThickness=new Thickness(0);
            // The viewer is 20 narrower and 40 shorter than the window, so 500 by 300 gives 480 by
            // 260.
            ScrollBoxViewer.Width = width - 20;
            ScrollBoxViewer.Height = height - 40;
            ScrollBoxViewerStack.Children.Add(txtBox);

            ScrollBoxViewer.ScrollToTop();
        }
    }
}
