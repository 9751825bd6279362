using System.Globalization;
using System.Threading;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using StringHelper;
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
            // The rows as GALMELIN_Quavivan reads them from the quotes table, summed and shown as
            // the quote search list's totals (QuotesRepWindow.3) on a US machine.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                PDQuotesType[] quotes =
                {
                    new PDQuotesType { TotalCost = "($1,200.50)", TotalRetail = "$2,500", Freight = "$1,250.00" },
                    new PDQuotesType { TotalCost = "¥300.00", TotalRetail = "(¥500.00)", Freight = "¥150.00" }
                };
                double totalRetail = 0.0, totalCost = 0.0, totalFreight = 0.0;
                foreach (PDQuotesType lineitem in quotes)
                {
                    totalRetail = totalRetail + lineitem.TotalRetailValue;
                    totalCost = totalCost + lineitem.TotalCostValue;
                    totalFreight = totalFreight + lineitem.TotalFreightValue;
                }

                Assert.Equal("($900.50)", totalCost.ConvertToCurrencyText());
                Assert.Equal("$2,000", totalRetail.ConvertToCurrencyText());
                Assert.Equal("$1,400", totalFreight.ConvertToCurrencyText());
                // A bracketed total is kept in the minus form once it has been read.
                Assert.Equal("-$1,200.50", quotes[0].TotalCost);
                Assert.Equal("-¥500.00", quotes[1].TotalRetail);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
