/*
 * Shows a wait message: the constructor puts the bold and normal text into two labels and paints
 * the border with the given brush.
 */
using System.Windows;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for WaitWindow.xaml
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow(string BoldText, string NormalText, Brush BackgroundColor)
        {
            InitializeComponent();
            BoldTextLbl.Content = BoldText;
            NormalTextLbl.Content = NormalText;
            WaitWindowBorder.Background = BackgroundColor;
        }

    }
}
