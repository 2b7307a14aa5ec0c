using System;
using System.Globalization;

namespace UBIK.Interface.Module.OSIPI
{
    public static class OSIPIFormatter
    {
        /// <summary>
        /// Non-negative digits give fixed decimals; negative digits give significant digits,
        /// counted as their absolute value.
        /// </summary>
        public static string FormatValue(this double value, int digits, string engineeringUnit = null, bool unitNoSpace = false, CultureInfo culture = null, bool trimLeadingZeros = false)
        {
            if (digits >= 0) // means DIGITS xxxx in OSI
            {
                // Example: 1234.5 with 2 gives "1,234.50" in invariant culture, with group
                // separators.
                var valueString = value.ToString(string.Format("N{0}", digits), culture);
                if (trimLeadingZeros)
                {
                    // Trims only leading '0' characters, so "0.50" becomes ".50"; a minus sign
                    // stops the trim.
                    valueString = valueString.TrimStart('0');
                }

                if (string.IsNullOrWhiteSpace(valueString))
                {
                    // When trimming left nothing, a bare separator plus 0 is returned, such as
                    // ".0".
                    valueString = (culture ?? CultureInfo.CurrentCulture).NumberFormat.NumberDecimalSeparator + "0";
                }

                return AppendUnit(valueString, engineeringUnit, unitNoSpace);
            }

            // else means SIGDIGITS xxxx in OSI
            var tenPowerTenthUnit = value == 0 ? 1 : Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))));
            // Power of ten of the leading digit: 345.6 gives 100 and exponent 2; 0 is taken as 1
            // and exponent 0.
            var exponent = Math.Log10(tenPowerTenthUnit);
            // With trimming, values from 0.1 up to below 1 also stay in plain notation.
            if (exponent >= (trimLeadingZeros ? -1 : 0) && exponent < Math.Abs(digits))
            {
                value = Math.Round(value, Math.Abs(digits)); // more than one integer digit (as allowed by digits), so regular display with reduced sigdigits ...
                // Decimals are digits minus integer digits: 345.6 with -4 gives exponent 2 and one
                // decimal, "345.6".
                var valueString = value.ToString(string.Format("N{0}", Math.Abs(exponent - Math.Abs(digits) + 1)), culture);

                return AppendUnit(trimLeadingZeros ? valueString.TrimStart('0') : valueString, engineeringUnit, unitNoSpace);
            }
            // less than one (zero integer) up to maxExponent+1 integer digits
            return AppendUnit($"{Math.Round(value / tenPowerTenthUnit, Math.Abs(digits) - 1).ToString(culture)}E{(exponent > 0 ? "+" : string.Empty)}{exponent.ToString("00", culture)}", engineeringUnit, unitNoSpace);
        }

        /// <summary>
        /// A null or blank unit adds nothing; otherwise a space is added unless unitNoSpace is set.
        /// </summary>
        private static string AppendUnit(string valueString, string engineeringUnit, bool unitNoSpace)
        {
            return $"{valueString}{(string.IsNullOrWhiteSpace(engineeringUnit) ? string.Empty : ((unitNoSpace ? string.Empty : " ") + engineeringUnit))}";
        }
    }
}
