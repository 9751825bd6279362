using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StringHelper
{
    /// <summary>
    /// Text helpers shared by LibraryManager and PlayDesigner: dates, measuring
    /// and cleaning user text.
    /// </summary>
    public static class Strings
    {
        #region Dates

        /// <summary>
        /// Reads a date in the current culture. Text that is not a date gives DateTime.MinValue and
        /// the error goes to the console.
        /// </summary>
        public static DateTime ConvertStringToDateTime(this string dateTime)
        {
            DateTime dt = new DateTime();

            try
            {
                dt = Convert.ToDateTime(dateTime);
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("ConvertStringToDateTime Error:\n\n{0}", ex.Message));
            }

            return dt;
        }

        #endregion

        #region Text

        /// <summary>
        /// Measures text on a throwaway 1×1 bitmap. The font size is rounded to a whole point size
        /// first; sizes of exactly 4, 5 and 6 get 4, 3 and 2 extra width.
        /// </summary>
        public static System.Drawing.SizeF GetStringLengthInPixels(this string text, string font, double fontSize)
        {
            System.Drawing.SizeF size = new System.Drawing.SizeF();
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1)))
            {
                size = graphics.MeasureString(text, new System.Drawing.Font(font, Convert.ToInt32(fontSize), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point));
                if (fontSize == 4) size.Width += 4;
                if (fontSize == 5) size.Width += 3;
                if (fontSize == 6) size.Width += 2;
            }

            return size;
        }

        /// <summary>
        /// True when the text holds only digits, '.' and '-'. Checks characters only, not format,
        /// so "1.2.3" or "--" pass.
        /// </summary>
        public static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Removes every character of the list from the text, e.g. the characters that are not
        /// allowed in a file name.
        /// </summary>
        public static string CleanCharacters(string text, IEnumerable<char> illegalCharacters)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            HashSet<char> illegal = new HashSet<char>(illegalCharacters);
            return new string(text.Where(c => !illegal.Contains(c)).ToArray());
        }

        /// <summary>
        /// Removes the given characters from the text, e.g. the spaces of a family name used as a
        /// file name.
        /// </summary>
        public static string ScrubString(string text, char[] charactersToRemove)
        {
            return CleanCharacters(text, charactersToRemove);
        }

        #endregion
    }
}
