using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Quote jobs whose rules sit outside the windows: the freight codes the rep quote folds in
    /// before it asks for a rate, and the totals the quote search list sums from the stored quotes.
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
        public void StoredQuoteTotals_ReadAccountingBracketsAsNegative_AndTheYenSignAsDollars()
        {
            // The totals as SQL_Quavivan reads them from the quotes table, which the quote
            // search list (QuotesRepWindow.SearchAndOpenQuote) sums.
            PDQuotesType dollars = new PDQuotesType { TotalCost = "($1,200.50)", TotalRetail = "$2,500", Freight = "$1,250.00" };
            PDQuotesType yen = new PDQuotesType { TotalCost = "¥300.00", TotalRetail = "(¥500.00)", Freight = "¥150.00" };

            Assert.Equal(new[] { -1200.5, 2500, 1250 }, new[] { dollars.TotalCostValue, dollars.TotalRetailValue, dollars.TotalFreightValue });
            Assert.Equal(new[] { 300.0, -500, 150 }, new[] { yen.TotalCostValue, yen.TotalRetailValue, yen.TotalFreightValue });
            // A bracketed total is kept in the minus form once it has been read.
            Assert.Equal("-$1,200.50", dollars.TotalCost);
            Assert.Equal("-¥500.00", yen.TotalRetail);
        }
    }
}
