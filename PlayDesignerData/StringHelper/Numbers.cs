using System;
using System.Globalization;

namespace StringHelper
{
    /// <summary>
    /// Number text for prices, percents and architectural (feet and inches) lengths.
    /// </summary>
    public static class Numbers
    {
        #region Currency

        /// <summary>
        /// Whole amounts show no decimal places, others the standard two, in the current culture,
        /// e.g. 1500 gives "$1,500" and 1500.5 gives "$1,500.50".
        /// </summary>
        public static string ConvertToCurrencyText(this double amount)
        {
            return amount % 1 == 0
                ? string.Format("{0:C0}", amount)  // No decimal places for whole numbers
                : string.Format("{0:C}", amount);	// Standard two decimal places for non-whole numbers
        }

        /// <summary>
        /// Always shows the cents unless showCents is false, then the amount is rounded to whole
        /// units, e.g. 500 gives "$500.00", or "$500" without cents.
        /// </summary>
        public static string FormatCurrency(double amount, bool showCents = true)
        {
            return showCents ? string.Format("{0:C2}", amount) : string.Format("{0:C0}", amount);
        }

        /// <summary>
        /// Reads back a price written by ConvertToCurrencyText or FormatCurrency. Callers swap a
        /// "¥" for "$" first, so "$" text is read with the US format ("$1,234.50", "($5.00)" or
        /// "-$5.00"); other text is read in the current culture. Text that is no amount gives 0.
        /// </summary>
        public static double GetDoubleFromCurrency(this string currency)
        {
            double value = 0;
            if (string.IsNullOrWhiteSpace(currency))
                return value;

            string text = currency.Trim();
            if (double.TryParse(text, NumberStyles.Currency, CultureInfo.GetCultureInfo("en-US"), out value))
                return value;
            if (double.TryParse(text, NumberStyles.Currency, CultureInfo.CurrentCulture, out value))
                return value;

            return 0;
        }

        #endregion

        #region Percent

        /// <summary>
        /// A fraction as a percent with the given decimal places, e.g. 0.035 with 2 gives "3.50%".
        /// </summary>
        public static string ConvertToPercentText(this double fraction, int decimalPlaces)
        {
            return (fraction * 100).ToString("F" + decimalPlaces) + "%";
        }

        #endregion

        #region Architectural

        /// <summary>
        /// Inches as feet and inches, e.g. 63 gives 5'-3". The inches are first rounded to the
        /// nearest multiple of precision (1 rounds to whole inches, 0.5 to half inches).
        /// </summary>
        public static string ConvertToArchitecturalText(this double inches, double precision = 1)
        {
            double rounded = precision > 0 ? Math.Round(inches / precision) * precision : inches;
            string sign = rounded < 0 ? "-" : string.Empty;
            rounded = Math.Abs(rounded);

            double wholeFeet = Math.Truncate(rounded / 12);
            double remainingInches = Math.Round(rounded - wholeFeet * 12, 4);

            return sign + wholeFeet.ToString() + "'-" + remainingInches.ToString() + "\"";
        }

        #endregion
    }
}
