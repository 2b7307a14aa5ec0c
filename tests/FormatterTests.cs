/*
 * Checks the FormatValue extension with the invariant culture. Positive digits give fixed decimals
 * with group separators, and negative digits count significant digits, switching to exponent form
 * for 0.0123456 and 123456 at three digits. A unit follows after a space unless unitNoSpace is
 * set, and trim drops the leading zero.
 */
using System.Globalization;
using UBIK.Interface.Module.OSIPI;
using Xunit;

public class FormatterTests
{
    [Theory]
    [InlineData(1234.5, 2, null, false, false, "1,234.50")]
    [InlineData(1234.5, 2, "bar", true, false, "1,234.50bar")]
    [InlineData(0.5, 2, "bar", false, true, ".50 bar")]
    [InlineData(0.0, 0, null, false, true, ".0")]
    [InlineData(345.6, -4, "m", false, false, "345.6 m")]
    [InlineData(0.5, -2, null, false, true, ".50")]
    [InlineData(0.0123456, -3, null, false, false, "1.23E-02")]
    [InlineData(0.0, -3, null, false, false, "0.00")]
    [InlineData(123456.0, -3, "l", false, false, "1.23E+05 l")]
    public void FormatValue(double value, int digits, string unit, bool unitNoSpace, bool trim, string expected)
    {
        Assert.Equal(expected, value.FormatValue(digits, unit, unitNoSpace, CultureInfo.InvariantCulture, trim));
    }
}
