using System;
using System.Globalization;
using System.Threading;
using StringHelper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// StringHelper: prices, percents and feet-and-inches as the windows write them, and the
    /// version numbers LibraryManager bumps when it publishes.
    /// </summary>
    public class SharedStringHelperTests : IDisposable
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public SharedStringHelperTests()
        {
            // Prices are written in the current culture; the windows run in en-US.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
        }

        [Fact]
        public void CurrencyTextDropsCentsOnlyForWholeAmountsAndReadsBack()
        {
            Assert.Equal("$1,500", 1500d.ConvertToCurrencyText());
            Assert.Equal("$1,500.50", Numbers.ConvertToCurrencyText(1500.5));
            Assert.Equal(1500d, Numbers.GetDoubleFromCurrency("$1,500"));
            Assert.Equal(1500.5, "$1,500.50".GetDoubleFromCurrency());
            Assert.Equal("$500", Numbers.FormatCurrency(500, false));
            Assert.Equal(500d, Numbers.GetDoubleFromCurrency(Numbers.FormatCurrency(500)));
        }

        [Fact]
        public void CurrencyParsingReadsNegativesAndGivesZeroForOtherText()
        {
            Assert.Equal(-5d, Numbers.GetDoubleFromCurrency("($5.00)"));
            Assert.Equal(-5d, Numbers.GetDoubleFromCurrency("-$5.00"));
            Assert.Equal(0d, Numbers.GetDoubleFromCurrency("---"));
            Assert.Equal(0d, Numbers.GetDoubleFromCurrency(string.Empty));
        }

        [Fact]
        public void PercentTextOfAFreightRate()
        {
            Assert.Equal("3.50%", Numbers.ConvertToPercentText(0.035, 2));
        }

        [Fact]
        public void ArchitecturalTextRoundsInchesAndCarriesIntoFeet()
        {
            Assert.Equal("5'-3\"", Numbers.ConvertToArchitecturalText(63, 1));
            Assert.Equal("2'-6\"", 30.4.ConvertToArchitecturalText(1d));
            // 143.6 rounds to 144 inches: a whole 12 feet, not 11'-12".
            Assert.Equal("12'-0\"", Numbers.ConvertToArchitecturalText(143.6));
            Assert.Equal("5'-2.5\"", Numbers.ConvertToArchitecturalText(62.3, 0.5));
        }

        [Fact]
        public void TextCleaningAndNumberCheck()
        {
            Assert.Equal("PlayPark", Strings.ScrubString("Play Park", new char[] { ' ' }));
            Assert.Equal("Smiths Park", Strings.CleanCharacters("Smith's Park?", new[] { '\'', '?' }));
            Assert.True(Strings.IsTextAllowed("-12.5"));
            Assert.False(Strings.IsTextAllowed("12ft"));
        }
    }
}
