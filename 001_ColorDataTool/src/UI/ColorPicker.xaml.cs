/*
 * A hex-colour dialog: each edit that parses updates the preview, and OK stores the parsed brush
 * in HexColorValue and sets DialogResult true. Text that does not parse brings a warning on OK and
 * leaves HexColorValue as it was.
 */
using System.Windows;
using System.Windows.Media;

namespace ColorDataTool.UI
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml: the colour is typed as #RRGGBB or #AARRGGBB.
    /// HexColorValue keeps the brush it was opened with unless OK is clicked with a valid colour.
    /// </summary>
    public partial class ColorPicker : Window
    {
        #region Variables/Properties
        private Brush _HexColorValue;
        public Brush HexColorValue
        {
            get { return _HexColorValue; }
            set { _HexColorValue = value; }
        }
        #endregion

        public ColorPicker(Brush brush)
        {
            InitializeComponent();
            _HexColorValue = brush;
            PreviewRect.Fill = brush;
            // A SolidColorBrush prints as its colour text, e.g. "#FF8B4513", so the box opens with
            // a value ParseBrush can read back.
            HexTb.Text = brush.ToString();
        }

        /// <summary>
        /// Turns any conversion failure into null, so callers test for null instead of catching.
        /// </summary>
        private Brush ParseBrush()
        {
            try
            {
                return (Brush)new BrushConverter().ConvertFromString(HexTb.Text.Trim());
            }
            catch
            {
                return null;
            }
        }

        private void HexTb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            Brush brush = ParseBrush();
            // Half-typed text that does not parse keeps the last good preview.
            if (brush != null) PreviewRect.Fill = brush;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Brush brush = ParseBrush();
            if (brush == null)
            {
                MessageBox.Show("Enter the color as #RRGGBB or #AARRGGBB.", "Color Picker", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            _HexColorValue = brush;
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
