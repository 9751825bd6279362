using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Quote jobs whose rules sit outside the windows: the freight codes the rep quote folds in
    /// before it asks for a rate.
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
    }
}
