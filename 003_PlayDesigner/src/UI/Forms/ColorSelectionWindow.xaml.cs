/*
 * Shows a small topmost palette of named background colors and records the one the user clicks.
 * The constructor builds one button per entry of the name-to-brush table. Each button copies its
 * size, margin and style from two hidden template buttons in the XAML: the first template gives
 * the resting style and the second the hover style. Hovering over a button shows its name.
 * Clicking stores the name and brush in ColorChoice and closes the window, so callers read
 * ColorChoice once the window has closed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for ColorSelectionWindow.xaml
    /// </summary>
    public partial class ColorSelectionWindow : Window
    {
        private MainWindow _MainWindow;

        /// <summary>
        /// Holds the picked (name, brush) pair. If the window closes without a click, it keeps its
        /// default of ("Transparent", Brushes.Transparent). The setter copies both items into the
        /// backing tuple field.
        /// </summary>
        public (string,Brush) ColorChoice
        {
            get => _ColorChoice;
            set
            {
                _ColorChoice.Item1 = value.Item1;
                _ColorChoice.Item2 = value.Item2;
            }
        }
        private (string, Brush) _ColorChoice = ("Transparent", Brushes.Transparent);

        /// <summary>
        /// Each key is both the text shown on hover and the button's Tag. The click handler looks
        /// the brush up by that key, so keys must be unique; the collection initializer throws on a
        /// duplicate.
        /// </summary>
        Dictionary<string, Brush> BackgroundColorDictionary = new Dictionary<string, Brush>()
        {
            {"White", Brushes.White},
            {"LightGray", Brushes.LightGray},
            {"Yellow", Brushes.Yellow},
            {"Light Orange", GraphicsHelper.Converter.GetBrushFromHexString("#FFEDBC17")},
            {"Orange", Brushes.Orange},
            {"LightSalmon", Brushes.LightSalmon},
            {"Salmon", Brushes.Salmon},
            {"LightBlue", Brushes.LightBlue},
            {"SkyBlue", Brushes.SkyBlue},
            {"PaleGreen", GraphicsHelper.Converter.GetBrushFromHexString("#FFBBEE90")},
            {"LightGreen", Brushes.LightGreen},
            {"Lavender", GraphicsHelper.Converter.GetBrushFromHexString("#FFD6D8F2")},
            {"LightPurple", GraphicsHelper.Converter.GetBrushFromHexString("#FFC4ACDB")},
            {"Transparent", Brushes.Transparent},
        };

        public ColorSelectionWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            this.Topmost = true;
            PopulateTextureWP();
        }

        private void PopulateTextureWP()
        {
            // The templates only supply layout and styles for the generated buttons, so they are
            // hidden instead of appearing as extra swatches.
            ColorButtonTemplate1.Visibility = Visibility.Hidden;
            ColorButtonTemplate2.Visibility = Visibility.Hidden;
            
            // Adds one button per dictionary entry to ColorWP, in the dictionary's enumeration
            // order. Tag carries the key that the hover and click handlers read back.
            foreach(KeyValuePair<string,Brush> kv in BackgroundColorDictionary)
            {
                string colorname = kv.Key;
                Brush background = kv.Value;
                Button button = new Button()
                {
                    Margin = ColorButtonTemplate1.Margin,
                    Width = ColorButtonTemplate1.Width,
                    Height = ColorButtonTemplate1.Height,
                    Background = background,
                    BorderThickness = ColorButtonTemplate1.BorderThickness,
                    Style = ColorButtonTemplate1.Style,
                    Tag = colorname
                };
                button.MouseEnter += ColorButton_MouseEnter;
                button.MouseLeave += ColorButton_MouseLeave;
                button.Click += ColorButton_Click;
                
                ColorWP.Children.Add(button);
            }
        }

        private void ColorButton_MouseLeave(object sender, MouseEventArgs e)
        {
            // Resets the caption and restores the resting style taken from the first template.
            SelectedTextureTb.Text = "---";
            if (sender is Button)
            {
                Button b = sender as Button;
                b.Style = ColorButtonTemplate1.Style;
            }
        }

        private void ColorButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;
                b.Style = ColorButtonTemplate2.Style;
                SelectedTextureTb.Text = b.Tag.ToString();
            }
        }

        /// <summary>
        /// Buttons without a Tag are ignored. Otherwise the tag's string is the dictionary key: a
        /// click on the "Salmon" swatch stores ("Salmon", Brushes.Salmon) and closes the window.
        /// </summary>
        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && ((Button)sender).Tag != null)
            {
                Button button = sender as Button;
                ColorChoice = (button.Tag.ToString(), BackgroundColorDictionary[button.Tag.ToString()]);
                this.Close();
            }
        }
    }
}
