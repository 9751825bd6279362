/*
 * Keeps three shared tables keyed by part number for price, discount and lead time, rebuilt
 * together by AddList from a list of pricing records.
 */
using System.Collections.Generic;
using PlayDesignerData;

namespace PlayDesigner.Data_Structures
{
   public static class ComponentPricing
    {
        public static Dictionary<string, double> ComponentPrices = new Dictionary<string, double>();
        public static Dictionary<string, double> ComponentDiscounts = new Dictionary<string, double> ();
        public static Dictionary<string, LeadTimes > ComponentLeadTimes  = new Dictionary<string, LeadTimes>  ();

        /// <summary>
        /// Prices, discounts and lead times are all cleared here, so data from an earlier call
        /// is replaced.
        /// </summary>
        public static void AddList( List<PlayDesignerPricingExt> prices)
        {
            // Clearing before the loop means an empty list leaves all three tables empty.
            ComponentPrices.Clear ();
            ComponentDiscounts.Clear ();
            ComponentLeadTimes.Clear ();

            foreach (var p in prices)
            {
                // The first record per part number wins: when two records share a part number, the
                // second one's price, discount and lead time are all skipped.
                if  ( !ComponentPrices.ContainsKey (p.Part_Number))
                    ComponentPrices.Add(p.Part_Number, p.Price);

                if (!ComponentDiscounts.ContainsKey(p.Part_Number))
                    ComponentDiscounts.Add(p.Part_Number, p.Discount);

                if (!ComponentLeadTimes.ContainsKey(p.Part_Number))
                {
                    LeadTimes L= new LeadTimes() {LeadTime  = p.LeadTime };
                    ComponentLeadTimes.Add(p.Part_Number, L);
                }
            }
        }

    }
}
