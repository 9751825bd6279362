using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Quote jobs whose rules sit outside the windows: the freight codes the rep quote folds in
    /// before it asks for a rate, the totals a stored quote is listed and reopened with, and the
    /// "Same as Shipping" install address.
    /// </summary>
    public class PlayDesignerQuoteTests
    {
        [Fact]
        public void FreightCodes_AddFlatAmounts_SendMoundsApart_AndTakeOverriddenPricesOutOfTheRatedTotal()
        {
            var plus = new PlayDesignerPricingExt { Name = "Bench", Price = 900, FreightOverride = "+25" };
            var mound = new PlayDesignerPricingExt { Name = "Mound", Price = 3000, FreightOverride = "M" };
            var flat = new PlayDesignerPricingExt { Name = "Shade", Price = 5000, FreightOverride = "400" };

            // The running totals are carried from line to line as RepQuoteSystem.CalculateFreight does.
            double freight = 0, mounds = 0, minus = 0;
            string items = string.Empty;
            (freight, mounds, minus, items) = DesignTabFunctions.FactorCustomFreight2(plus, "B-1", "AB", "", "OH", freight, mounds, items, minus);
            (freight, mounds, minus, items) = DesignTabFunctions.FactorCustomFreight2(mound, "M-1", "AB", "", "OH", freight, mounds, items, minus);
            (freight, mounds, minus, items) = DesignTabFunctions.FactorCustomFreight2(flat, "S-1", "AB", "", "OH", freight, mounds, items, minus);

            Assert.Equal(425, freight);
            Assert.Equal(3000, mounds);
            Assert.Equal(8000, minus);
            Assert.Equal("[B-1] Bench\n[M-1] Mound\n[S-1] Shade\n", items);
        }

        [Fact]
        public void StoredQuoteTotals_ReadAccountingNegatives_AndFreightTextThatIsNoAmountAsZero()
        {
            var quote = new PDQuotesType { TotalCost = "($1,200.00)", TotalRetail = "$2,500.50", Freight = "Call" };

            Assert.Equal(-1200, quote.TotalCostValue);
            Assert.Equal("-$1,200.00", quote.TotalCost);
            Assert.Equal(2500.5, quote.TotalRetailValue);
            Assert.Equal(0, quote.TotalFreightValue);
            quote.Freight = "$1,250.00";
            Assert.Equal(1250, quote.TotalFreightValue);
        }

        [Fact]
        public void SameAsShipping_CopiesTheDeliveryAddressIntoTheInstallAddress()
        {
            ProjectProperties p = ProjectProperties.Instance;
            p.ClearProperties();
            p.DeliveryLocationName = "North Park";
            p.DeliveryStreetAddress = "12 Elm St";
            p.DeliveryCity = "Dayton";
            p.DeliveryState = "OH";
            p.DeliveryZip = "45402";
            p.DeliveryContact = "J. Smith";

            p.InstallSameAsShipping = true;

            Assert.Equal("North Park", p.InstallLocationName);
            Assert.Equal("Dayton, OH 45402", p.InstallCityStateZip);
            Assert.Equal("J. Smith", p.InstallContact);
            p.ClearProperties();
            Assert.Equal(string.Empty, p.InstallLocationName);
        }
    }
}
