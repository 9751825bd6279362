/*
 * Turns an integer nesting level into a left-only Thickness of ten units per level; ConvertBack is
 * not supported.
 */
namespace PlayDesigner.Data_Structures
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class LevelToIndentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws if the value is null or not a boxed int. Level 3 gives a left margin
            // of 30.
            int level = (int)value;
            return new Thickness(level * 10, 0, 0, 0); // Adjust the multiplier to increase/decrease indentation
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
    
}
