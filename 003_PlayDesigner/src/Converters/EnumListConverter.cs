/*
 * Exposes an enum's member names, skipping any named None in any letter case, as a bindable list
 * of humanized strings, and converts between a value's text and its position in that list. The
 * constructor fills the collection once. Convert and ConvertBack apply the same None filter to
 * Enum.GetValues, so an index means the same position in both directions.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PlayDesigner.Converters
{
    public class EnumListConverter<TEnumType> : ObservableCollection<string>, IValueConverter
    {
        /// <summary>
        /// Names go through HumanizeConverter.Humanize, so the list holds display text rather than
        /// raw identifiers.
        /// </summary>
        public EnumListConverter()
        {
            HumanizeConverter hc = new HumanizeConverter();
            var names = System.Enum.GetNames(typeof(TEnumType)).ToList();

            foreach (var name in names)
            {
                if (name.ToUpper() == "NONE") continue;

                this.Add(hc.Humanize(name));
            }
        }
        
        /// <summary>
        /// Returns the position, in Enum.GetValues order with values named None left out, of the
        /// value whose name matches the bound value's text, or 0 if none matches.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {       
            // A value that is not a string gives null here, which is not empty, so it still
            // reaches the loop and is matched through its ToString.
            if ((value as string) != string.Empty)
            {                
                // Example: for an enum {None, Red, Blue}, the array is [Red, Blue], so the text
                // "Blue" gives 1. The match is case-sensitive, so "blue" falls through to 0.
                System.Array names = System.Enum.GetValues(typeof(TEnumType)).Cast<object>().Where(v => v.ToString().ToUpper() != "NONE").ToArray();
                for (int i = 0; i < names.Length; i++)
                {
                    if (names.GetValue(i).ToString() == value.ToString())
                        return i;
                }
            }
         
            return 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, or this cast throws.
            int valueAsInt = (int)value;

            System.Array names = System.Enum.GetValues(typeof(TEnumType)).Cast<object>().Where(v => v.ToString().ToUpper() != "NONE").ToArray();
            // An index out of range falls back to the first entry. With [Red, Blue], 5 or -1
            // returns Red.
            if (valueAsInt < 0 || valueAsInt >= names.Length) valueAsInt = 0;

            TEnumType returnValue = (TEnumType)names.GetValue(valueAsInt);            
            return returnValue;
        }
    }
}
