/*
 * Gives a popup's maximum height as the on-screen vertical distance from the top of the window's
 * content to the top of the combo box named PlatformsCb. It falls back to 200 when the value isn't
 * a double or the window or combo box can't be found.
 */
namespace PlayDesigner.Data_Structures
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class HeightToPopupMaxHeightConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double _y)
            {
                Window window = Window.GetWindow(parameter as DependencyObject);

                if (window != null && window.FindName("PlatformsCb") is ComboBox cb)
                {
                    // For example, a combo box at screen y 450 and a window origin at y 300 give
                    // 150; a negative gap becomes 0.
                    double dif = cb.PointToScreen(new System.Windows.Point(0, 0)).Y -
                        window.PointToScreen(new System.Windows.Point(0, 0)).Y;

                    return Math.Max(0, dif);

                }
            }
            return 200;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
    
}
