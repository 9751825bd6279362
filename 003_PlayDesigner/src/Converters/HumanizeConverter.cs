/*
 * Turns an identifier-style value into display text with a fixed chain of regex replacements, run
 * in order by Humanize. It works as a one-way binding converter and is also called directly by
 * EnumListConverter.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace PlayDesigner.Converters
{
    public class HumanizeConverter : IValueConverter
    {
        private Regex reUnderscore = new Regex("_", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex rePeriod = new Regex("0", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Matches one letter and one digit side by side, in either order. Matches do not overlap,
        /// so "a1b" becomes "a 1b": the 1 is used by the first match.
        /// </summary>
        private Regex reCamel = new Regex("[a-z][0-9]|[A-Z][0-9]|[0-9][a-z]|[0-9][A-Z]", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex reSysR5 = new Regex("R5", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex reSysR35 = new Regex("R35", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex reSysRH3 = new Regex("RH3", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex reSysRH5 = new Regex("RH5", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex reSysRV5 = new Regex("RV5", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex reAR13PL = new Regex(@"Age13plus", RegexOptions.Multiline | RegexOptions.CultureInvariant);
        private Regex reAR14PL = new Regex(@"Age14plus", RegexOptions.Multiline | RegexOptions.CultureInvariant);

        /// <summary>
        /// Each reCamel match is exactly two characters, so this puts a space between them.
        /// </summary>
        public static string SplitCamel(Match m)
        {
            var str = m.ToString();
            return str[0] + " " + str.Substring(1, str.Length - 1);
        }

        public string Humanize(object value)
        {
            // A null value stays null; it is not turned into an empty string.
            string returnStr = null;

            if (value != null)
            {
                returnStr = value.ToString();
                returnStr = reUnderscore.Replace(returnStr, "-");
                // Each digit zero becomes a period. Example: "Size1_05" becomes "Size1-05", then
                // "Size1-.5", and the last step makes it "Size 1-.5".
                returnStr = rePeriod.Replace(returnStr, ".");
                // R5 cannot match inside R35, RH5 or RV5, because another character always sits
                // between the R and the 5.
                returnStr = reSysR5.Replace(returnStr, "Round 5");
                returnStr = reSysR35.Replace(returnStr, "Round 3.5");
                returnStr = reSysRH3.Replace(returnStr, "Revolution Hybrid 3");
                returnStr = reSysRH5.Replace(returnStr, "Revolution Hybrid 5");
                returnStr = reSysRV5.Replace(returnStr, "Revolution");
                returnStr = reAR13PL.Replace(returnStr, "Age 13+");
                returnStr = reAR14PL.Replace(returnStr, "Age 14+");
                // This runs last so it sees the inserted text. Phrases like "Age 13+" already have
                // a space before the digits, so they are left as they are.
                returnStr = reCamel.Replace(returnStr, new MatchEvaluator(SplitCamel));
            }

            return returnStr;
        }
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return Humanize(value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Throwing here makes any two-way binding that uses this converter fail on the write
            // back.
            throw new NotSupportedException("unexpected Convertback");
        }


    }
}
