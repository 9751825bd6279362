/*
 * Shows a color scheme as a grid of small swatches: the constructor stores the scheme, uses its
 * name as the window title and then fills the XAML stack panels SP1 to SP12. PreviewColorScheme
 * walks the settings in order and picks a panel for each one. CreateSwatchFromColorName then looks
 * up the setting's material and color name in the shared ColorManager and adds a bordered
 * rectangle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ColorDataTool.DataStructures;
using PlayDesignerData.COLOR;

namespace ColorDataTool.UI
{
    /// <summary>
    /// Interaction logic for ColorSchemePreviewWindow.xaml
    /// </summary>
    public partial class ColorSchemePreviewWindow : Window
    {
        private ColorScheme _ColorScheme = new ColorScheme();

        public ColorSchemePreviewWindow(ColorScheme colorscheme)
        {
            InitializeComponent();
            // PreviewColorScheme runs after InitializeComponent and after this assignment, since
            // it needs both the XAML panels and the caller's scheme.
            _ColorScheme = colorscheme;
            Title = _ColorScheme.Name;
            PreviewColorScheme();
        }

        private void CreateSwatchFromColorName(string name, string material, int width, int height, StackPanel SP)
        {
            try
            {
                Rectangle rect = new Rectangle();

                System.Windows.Media.Color c = new System.Windows.Media.Color();
                // Either indexer throws when the material or the color name is missing; the catch
                // then shows which pair failed, adds no swatch, and the loop goes on.
                c = ColorManager.Instance.MaterialColorLists[material][name];

                System.Windows.Media.Color col = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);

                rect.Fill = new SolidColorBrush(col);
                rect.Stroke = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                rect.StrokeThickness = 1;
                rect.Width = width;
                rect.Height = height;
                SP.Children.Add(rect);
            }
            catch
            {
                System.Windows.MessageBox.Show("Error found in ColorSetting > Material >" + material + " Name >" + name, "Color Scheme Error");
            }
        }


        private void PreviewColorScheme()
        {
            int count = _ColorScheme.Count;

            StackPanel sp = new StackPanel();

            // R and C are passed as swatch width and height, so each swatch is a 10 by 10 square.
            int R = 10;
            int C = 10;

            int itemsPerColumn = 26;

            int index = 0;

            foreach (ColorSetting cs in _ColorScheme)
            {
                // index is 1-based with 26 swatches per panel: settings 1 to 26 go to SP1, 27 to
                // 52 to SP2, 53 to 78 to SP3, and so on up to 287 to 312 in SP12.
                index++;

                if (index <= itemsPerColumn) sp = SP1;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 2) sp = SP2;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 3) sp = SP3;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 4) sp = SP4;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 5) sp = SP5;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 6) sp = SP6;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 7) sp = SP7;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 8) sp = SP8;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 9) sp = SP9;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 10) sp = SP10;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 11) sp = SP11;
                else if (index > itemsPerColumn && index <= itemsPerColumn * 12) sp = SP12;

                CreateSwatchFromColorName(cs.ColorName, cs.Material, R, C, sp);

            }
        }
    }
}
