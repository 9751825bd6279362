/*
 * Builds the miscellaneous bill-of-materials lines for a design tab, holds a few helpers used
 * around pricing and layout, and totals the cost of those lines. GetMiscPricingComponents reads
 * counts from dt.KCD_Data, dt.SurfaceMountDictionary and the design panel, and looks up prices and
 * discounts by model number. It turns them into OrderDetail lines and returns them with their
 * summed cost. When asked to recalculate, it first calls ReCalcPostSMCounts, which overwrites the
 * Qty of two-part surface-mount entries that the later SMC loop reads. Pricing also writes back
 * shared state: dt.PowdercoatFinishUpcharge, dt.KCD_Data collar counts and dt.KCD_Data.EHW_Count.
 * The other helpers read the ShowPricing flag from the per-user config file, strip 6-inch fillers
 * from decks, map a system type to an increment, and test whether two half-hex decks sit stacked
 * on each other.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using SQLTables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using MessageBox = System.Windows.MessageBox;
using ProgressBar = System.Windows.Controls.ProgressBar;
using UserControl = System.Windows.Controls.UserControl;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Container of static functions for use in DesignTab
    /// </summary>
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Return list of Order details for misc components
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="TotalPrice"></param>
        /// <returns></returns>
        public static (List<OrderDetail> miscItems, double TotalPrice) GetMiscPricingComponents(DesignTab dt, double TotalPrice, bool ReCalc)
        {
            // Each line carries its own Discount, but MiscTotal adds only price times quantity;
            // the discount is not taken out of the returned total.
            List<OrderDetail> miscitems = new List<OrderDetail>();
            double MiscTotal = 0d;
            // PriceAdjust scales only what the collar, R35 collar, DTD HW2, DTD HW3 and ETE HW
            // sections add to MiscTotal. The surface-mount, upcharge and extra hardware sections
            // add their raw price.
            double PriceAdjust = dt.MainWindow.PriceAdjustment;
            // Every per-part discount is this factor times the table discount, rounded to 2
            // places; e.g. 0.40 × 0.85 gives 0.34.
            double DiscountAdjustment = DealerInformation.Instance.DiscountAdjustment;
            bool TimerOn = false;

            // The stopwatch only runs when TimerOn is set. Its elapsed time is printed near the
            // end of the branch that prices a non-empty panel.
            System.Diagnostics.Stopwatch miscTestTimer = new System.Diagnostics.Stopwatch();
            if (TimerOn)
            {
                miscTestTimer.Start();
            }

            // Any exception that no inner catch handles is written to the console. The list and
            // total built up to that point are still returned.
            try
            {
                // With ReCalc set, quantities are refreshed from the surface-mount posts and the
                // 3D viewport before anything is priced. Without it, the counts already stored in
                // KCD_Data are used as they are.
                if (ReCalc)
                {
                    // ReCalcPostSMCounts must run before the SMC loop below, because that loop
                    // reads the Qty values it rewrites.
                    if (dt.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT") ReCalcPostSMCounts(dt);

                    //Update the counts of collars
                    dt.KCD_Data.CollarCount = dt._quavivanViewport3D.CollarCount;
                    // Both collar counts are copied from the viewport, so the collar sections
                    // below price what the viewport currently reports.
                    dt.KCD_Data.CollarCountR35 = dt._quavivanViewport3D.CollarCountR35;

                    //Update color quantities
                    if (dt.KCD_Data.CollarCount != 0 || dt.KCD_Data.CollarCountR35 != 0)
                    {
                        // The refresh is queued through dt.QueFunction under the name
                        // "UpdateColorCounts" with the window's FCLimit. UpdateColorCounts is also
                        // called directly later in this method, whatever ReCalc is.
                        Action action = new Action(() =>
                        {
                            UpdateColorCounts(dt);
                        });
                        dt.QueFunction("UpdateColorCounts", action, dt.MainWindow.FCLimit);
                    }
                }

                // An empty design panel skips every section, so the method returns an empty list
                // and a total of 0.
                if (dt.DesignPanel.Children.Count > 0)
                {
                    #region Collars
                    // The model number depends on the system type: R5 and RH5 use HS-1004-R, while
                    // R35 and RH3 use HS-1004-R35. Any other system type keeps HS-1004-R with
                    // price 0 and discount 0, yet still adds a line.
                    if (dt.KCD_Data.CollarCount > 0)
                    {
                        double collarPrice = 0d;
                        string collarModelNumber = "HS-1004-R";
                        double collarDiscount = 0d;

                        if (dt.KCD_Data.SystemType.ToUpper() == "R5" || dt.KCD_Data.SystemType.ToUpper() == "RH5")
                        {
                            collarPrice = GetPriceForPart(collarModelNumber);
                            if (ComponentPricing.ComponentDiscounts.ContainsKey(collarModelNumber))
                            {
                                // The discount stays 0 when the model number has no entry in
                                // ComponentDiscounts.
                                collarDiscount = Math.Round((ComponentPricing.ComponentDiscounts[collarModelNumber] * DiscountAdjustment), 2);
                            }
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "R35" || dt.KCD_Data.SystemType.ToUpper() == "RH3")
                        {
                            collarModelNumber = "HS-1004-R35";
                            collarPrice = GetPriceForPart(collarModelNumber);
                            if (ComponentPricing.ComponentDiscounts.ContainsKey(collarModelNumber))
                            {
                                collarDiscount = Math.Round((ComponentPricing.ComponentDiscounts[collarModelNumber] * DiscountAdjustment), 2);
                            }
                        }

                        // BasePrice and UnitPrice both take the looked-up price; the discount is
                        // stored separately on the line.
                        OrderDetail collarComponent = new OrderDetail
                        {
                            Description = "Collars",
                            ModelNumber = collarModelNumber,
                            BasePrice = collarPrice,
                            UnitPrice = collarPrice,
                            Qty = dt.KCD_Data.CollarCount,
                            Discount = collarDiscount
                        };

                        miscitems.Add(collarComponent);
                        // Example: price 12.50, 8 collars and PriceAdjust 1.1 add 110 to
                        // MiscTotal.
                        MiscTotal += collarPrice * dt.KCD_Data.CollarCount * PriceAdjust;
                    }
                    #endregion

                    #region CollarsR35
                    // R35 collars come from their own viewport count and are always priced as
                    // HS-1004-R35, whatever the design's system type.
                    if (dt.KCD_Data.CollarCountR35 > 0)
                    {
                        string r35CollarModelNumber = "HS-1004-R35";
                        double r35CollarDiscount = 0d;
                        if (ComponentPricing.ComponentDiscounts.ContainsKey(r35CollarModelNumber)) r35CollarDiscount = Math.Round((ComponentPricing.ComponentDiscounts[r35CollarModelNumber] * DiscountAdjustment), 2);
                        double r35CollarPrice = GetPriceForPart(r35CollarModelNumber);
                        OrderDetail collarR35Component = new OrderDetail
                        {
                            Description = "CollarR35",
                            ModelNumber = r35CollarModelNumber,
                            BasePrice = r35CollarPrice,
                            UnitPrice = r35CollarPrice,
                            Qty = dt.KCD_Data.CollarCountR35,
                            Discount = r35CollarDiscount
                        };

                        miscitems.Add(collarR35Component);
                        MiscTotal += r35CollarPrice * dt.KCD_Data.CollarCountR35 * PriceAdjust;
                    }
                    #endregion

                    #region DTD HW2
                    // DTD HW2 hardware is priced only when its count is positive, using the same
                    // lookup, discount and PriceAdjust pattern as the collars.
                    if (dt.KCD_Data.DTD_HW2_Count > 0)
                    {
                        string dtdHW2ModelNumber = "HS-1100-2";
                        double dtdHW2Discount = 0d;
                        if (ComponentPricing.ComponentDiscounts.ContainsKey(dtdHW2ModelNumber)) dtdHW2Discount = Math.Round((ComponentPricing.ComponentDiscounts[dtdHW2ModelNumber] * DiscountAdjustment), 2);
                        double dtdHW2Price = GetPriceForPart(dtdHW2ModelNumber);
                        OrderDetail dtdHW2Component = new OrderDetail
                        {
                            Description = "DTD_HW2",
                            ModelNumber = dtdHW2ModelNumber,
                            BasePrice = dtdHW2Price,
                            UnitPrice = dtdHW2Price,
                            Qty = dt.KCD_Data.DTD_HW2_Count,
                            Discount = dtdHW2Discount
                        };

                        miscitems.Add(dtdHW2Component);
                        MiscTotal += dtdHW2Price * dt.KCD_Data.DTD_HW2_Count * PriceAdjust;
                    }
                    #endregion

                    #region DTD HW3
                    // DTD HW3 follows the same pattern under model HS-1100-3.
                    if (dt.KCD_Data.DTD_HW3_Count > 0)
                    {
                        string dtdHW3ModelNumber = "HS-1100-3";
                        double dtdHW3Discount = 0d;
                        if (ComponentPricing.ComponentDiscounts.ContainsKey(dtdHW3ModelNumber)) dtdHW3Discount = Math.Round((ComponentPricing.ComponentDiscounts[dtdHW3ModelNumber] * DiscountAdjustment), 2);
                        double dtdHW3Price = GetPriceForPart(dtdHW3ModelNumber);
                        OrderDetail dtdHW3Component = new OrderDetail
                        {
                            Description = "DTD_HW3",
                            ModelNumber = dtdHW3ModelNumber,
                            BasePrice = dtdHW3Price,
                            UnitPrice = dtdHW3Price,
                            Qty = dt.KCD_Data.DTD_HW3_Count,
                            Discount = dtdHW3Discount
                        };

                        miscitems.Add(dtdHW3Component);
                        MiscTotal += dtdHW3Price * dt.KCD_Data.DTD_HW3_Count * PriceAdjust;
                    }
                    #endregion

                    #region SMC Parts
                    // These are the two-part surface mounts that get the universal coupling price
                    // added when their entry's system type is R5.
                    List<string> SurfaceMount2PartNumbers = new List<string>() { "AE-7190-R5", "AE-7046-R35", "AE-7046-RV" };
                    // Each dictionary entry becomes a line, with no check on Qty, so an entry
                    // whose Qty is 0 still appears with quantity 0.
                    foreach (KeyValuePair<string, SurfaceMountType> SurfaceMountData in dt.SurfaceMountDictionary)
                    {
                        string SM_ModelNumber = SurfaceMountData.Key;
                        // The price is looked up by the dictionary key, while the coupling test
                        // below checks the entry's own PartNumber.
                        double SM_Price = GetPriceForPart(SM_ModelNumber);
                        // The coupling price is fetched on every pass but only added when the R5
                        // two-part condition below holds.
                        double SM_UCPrice = GetPriceForPart("AE-7190-R5UC"); //Universal Coupling
                        double SM_Discount = 0d;
                        if (ComponentPricing.ComponentDiscounts.ContainsKey(SM_ModelNumber)) SM_Discount = Math.Round((ComponentPricing.ComponentDiscounts[SM_ModelNumber] * DiscountAdjustment), 2);

                        //Universal Coupling Data for R5 Post Brackets
                        if (SurfaceMountData.Value.SystemType.ToUpper() == "R5" && SurfaceMount2PartNumbers.Contains(SurfaceMountData.Value.PartNumber))
                            SM_Price += SM_UCPrice;

                        // Example: a mount priced at 40 plus a coupling at 15 gives a unit price
                        // of 55. A Qty of 6 then adds 330 to MiscTotal, without PriceAdjust.
                        OrderDetail smComponent = new OrderDetail
                        {
                            Description = SurfaceMountData.Value.Description,
                            ModelNumber = SM_ModelNumber,
                            BasePrice = SM_Price,
                            UnitPrice = SM_Price,
                            Qty = SurfaceMountData.Value.Qty,
                            Discount = SM_Discount
                        };

                        miscitems.Add(smComponent);
                        MiscTotal += SurfaceMountData.Value.Qty * SM_Price;
                    }
                    #endregion
                    //End SMC part 

                    #region ETE HW
                    if (dt.KCD_Data.ETE_HW_Count > 0)
                    {
                        // This inner try catches a failed lookup for 1236-H2 and shows a message
                        // box. Pricing then continues with the sections after it, rather than
                        // dropping to the outer catch.
                        try
                        {
                            string earth_HW_ModelNumber = "1236-H2";
                            double earth_HW_Discount = 0d;
                            if (ComponentPricing.ComponentDiscounts.ContainsKey(earth_HW_ModelNumber)) earth_HW_Discount = Math.Round((ComponentPricing.ComponentDiscounts[earth_HW_ModelNumber] * DiscountAdjustment), 2);
                            double earth_HW_Price = GetPriceForPart(earth_HW_ModelNumber);
                            OrderDetail earth_HW_Component = new OrderDetail
                            {
                                Description = "ETE_HW",
                                ModelNumber = earth_HW_ModelNumber,
                                BasePrice = earth_HW_Price,
                                UnitPrice = earth_HW_Price,
                                Qty = dt.KCD_Data.ETE_HW_Count,
                                Discount = earth_HW_Discount
                            };

                            miscitems.Add(earth_HW_Component);
                            MiscTotal += earth_HW_Price * dt.KCD_Data.ETE_HW_Count * PriceAdjust;
                        }
                        catch
                        {
                            MessageBox.Show("Error Loading 1236-H2 Price", "Bill of Materials Error");
                        }
                    }
                    #endregion

                    #region UpCharge Powdercoating
                    // Color counts are refreshed here on every call, before the powdercoat and
                    // PlayTuff color-set counts below are read.
                    UpdateColorCounts(dt);
                    // The query is deferred. Count() walks the panel children once to find how
                    // many 2D components there are.
                    IEnumerable<Component2D> components = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D).Select(child => (child as Component2D));
                    int ComponentCount = components.Count();

                    //Upcharge for more than 4 Color Sets
                    if (dt.ColorableItem_Powdercoat.Count > 4 && ComponentCount > 1)
                    {
                        // This is a flat one-time charge with Qty 1, added when there are more
                        // than four powdercoat color sets and more than one component. Five sets
                        // and nine sets both add a single ucPrice.
                        string ucModelNumber = "SC_Powdercoat";
                        double ucDiscount = 0d;
                        if (ComponentPricing.ComponentDiscounts.ContainsKey(ucModelNumber)) ucDiscount = Math.Round((ComponentPricing.ComponentDiscounts[ucModelNumber] * DiscountAdjustment), 2);
                        double ucPrice = GetPriceForPart(ucModelNumber);
                        OrderDetail ucComponent = new OrderDetail
                        {
                            Description = "Powdercoat Upcharge",
                            ModelNumber = ucModelNumber,
                            BasePrice = ucPrice,
                            UnitPrice = ucPrice,
                            Qty = 1,
                            Discount = ucDiscount
                        };

                        miscitems.Add(ucComponent);
                        MiscTotal += ucPrice;
                    }

                    //Upcharge for more than 2 Playtuff Color Sets
                    if (dt.ColorableItem_PlayTuff.Count > 2 && ComponentCount > 1)
                    {
                        // Same flat charge for PlayTuff, triggered by more than two PlayTuff color
                        // sets and more than one component.
                        string ucModelNumber = "SC_PlayTuff";
                        double ucDiscount = 0d;
                        if (ComponentPricing.ComponentDiscounts.ContainsKey(ucModelNumber)) ucDiscount = Math.Round((ComponentPricing.ComponentDiscounts[ucModelNumber] * DiscountAdjustment), 2);
                        double ucPrice = GetPriceForPart(ucModelNumber);
                        OrderDetail ucComponent = new OrderDetail
                        {
                            Description = "PlayTuff Upcharge",
                            ModelNumber = ucModelNumber,
                            BasePrice = ucPrice,
                            UnitPrice = ucPrice,
                            Qty = 1,
                            Discount = ucDiscount
                        };

                        miscitems.Add(ucComponent);
                        MiscTotal += ucPrice;
                    }

                    //Upcharge for Anodizing
                    bool PowdercoatAnodized = false;
                    // Each 2D component's 3D counterpart is scanned mesh by mesh. A mesh whose
                    // prefix maps to a color-scheme entry with a color in UpchargePowdercoatings
                    // sets the flag.
                    var children2 = dt.DesignPanel.Children.Cast<UIElement>().Where(elem => elem is Component2D);
                    foreach (var child in children2)
                    {
                        // Components with no 3D counterpart are skipped.
                        Component3D comp = GetComponent3DFromID(dt, (child as Component2D).ID);
                        if (comp != null)
                        {
                            // Meshes are read as pairs of mesh and name and visited in name order.
                            var items = comp.Geometry.Cast<KeyValuePair<MeshGeometry3D, string>>().OrderBy(geo => geo.Value);
                            foreach (var item in items)
                            {
                                // Meshes whose name gives no prefix are ignored.
                                string prefix = GetPrefixFromMeshName(dt.MainWindow, item.Value.ToString());
                                if (prefix == null) continue;
                                // The prefix is matched case-insensitively. When several scheme
                                // entries share a prefix, the first one's color is used.
                                var colorItem = dt.KCD_Data.ColorScheme.Where(cs => ((ColorableItem)cs).Prefix.ToUpper() == prefix.ToUpper());
                                if (colorItem.Count() <= 0) continue;
                                string color = colorItem.First().ColorName;
                                if (dt.MainWindow.UpchargePowdercoatings.Contains(color))
                                {
                                    PowdercoatAnodized = true;
                                    // The break only leaves this component's mesh loop; the outer
                                    // loop keeps visiting the remaining components.
                                    break;
                                }
                            }
                        }
                    }

                    //Upcharge for Color Override Anodizing
                    bool ColorOverride_Anodized = false;
                    // The same upcharge test runs over per-component color overrides. Each entry's
                    // ID is used to find its 2D component, and components that are not found are
                    // skipped.
                    if (dt.ComponentsWithColorOverrides.Count > 0)
                    {
                        foreach (var comp3d in dt.ComponentsWithColorOverrides)
                        {
                            Component2D comp2d = GetComponent2DFromID(dt, comp3d.ID);
                            if (comp2d != null)
                            {
                                foreach (string color_override in comp2d.ColorOverrides.Values)
                                {
                                    if (dt.MainWindow.UpchargePowdercoatings.Contains(color_override))
                                    {
                                        ColorOverride_Anodized = true;
                                        // The break ends the override scan for this component
                                        // only.
                                        break;
                                    }
                                }
                            }
                        }
                    }


                    //Upcharge for Metaluxe
                    if (PowdercoatAnodized || ColorOverride_Anodized)
                    {
                        // A total of zero or less matches no band, so PowdercoatFinishUpcharge
                        // stays 0.
                        dt.PowdercoatFinishUpcharge = 0;
                        //Upcharge for 0 - 5k
                        if (TotalPrice > 0 && TotalPrice <= 5000)
                        {
                            // A pre-discount total above 0 and up to 5000 inclusive falls in the
                            // lowest band and uses UC_Metaluxe5k.
                            string ucModelNumber = "UC_Metaluxe5k";
                            double ucDiscount = 0d;
                            if (ComponentPricing.ComponentDiscounts.ContainsKey(ucModelNumber)) ucDiscount = Math.Round((ComponentPricing.ComponentDiscounts[ucModelNumber] * DiscountAdjustment), 2);
                            double ucPrice = GetPriceForPart(ucModelNumber);
                            // In this band the finish upcharge kept on the tab equals one unit
                            // price.
                            dt.PowdercoatFinishUpcharge = ucPrice;
                            OrderDetail ucComponent = new OrderDetail
                            {
                                Description = "Metaluxe Upcharge 5k",
                                ModelNumber = ucModelNumber,
                                BasePrice = ucPrice,
                                UnitPrice = ucPrice,
                                Qty = 1,
                                Discount = ucDiscount
                            };

                            miscitems.Add(ucComponent);
                            MiscTotal += ucPrice;
                        }
                        //Upcharge for 5k - 10k
                        else if (TotalPrice > 0 && TotalPrice > 5000 && TotalPrice < 10000)
                        {
                            // Totals strictly between 5000 and 10000 use UC_Metaluxe10k once, both
                            // on the line and in dt.PowdercoatFinishUpcharge.
                            string ucModelNumber = "UC_Metaluxe10k";
                            double ucDiscount = 0d;
                            if (ComponentPricing.ComponentDiscounts.ContainsKey(ucModelNumber)) ucDiscount = Math.Round((ComponentPricing.ComponentDiscounts[ucModelNumber] * DiscountAdjustment), 2);
                            double ucPrice = GetPriceForPart(ucModelNumber);
                            dt.PowdercoatFinishUpcharge = ucPrice;
                            OrderDetail ucComponent = new OrderDetail
                            {
                                Description = "Metaluxe Upcharge 10k",
                                ModelNumber = ucModelNumber,
                                BasePrice = ucPrice,
                                UnitPrice = ucPrice,
                                Qty = 1,
                                Discount = ucDiscount
                            };

                            miscitems.Add(ucComponent);
                            MiscTotal += ucPrice;
                        }
                        //Upcharge for 10k+
                        else if (TotalPrice >= 10000)
                        {
                            // From 10000 upward the line still has Qty 1 and adds one ucPrice to
                            // MiscTotal. The upcharge stored on the tab is scaled separately.
                            string ucModelNumber = "UC_Metaluxe10k";
                            double ucDiscount = 0d;
                            if (ComponentPricing.ComponentDiscounts.ContainsKey(ucModelNumber)) ucDiscount = Math.Round((ComponentPricing.ComponentDiscounts[ucModelNumber] * DiscountAdjustment), 2);
                            double ucPrice = GetPriceForPart(ucModelNumber);
                            // The stored upcharge counts each started block of 10000: a total of
                            // 25000 gives Ceiling(2.5) = 3, so 3 × ucPrice. Exactly 10000 gives 1
                            // × ucPrice.
                            dt.PowdercoatFinishUpcharge = Math.Ceiling(TotalPrice / 10000) * ucPrice;
                            OrderDetail ucComponent = new OrderDetail
                            {
                                Description = "Metaluxe Upcharge 10k",
                                ModelNumber = ucModelNumber,
                                BasePrice = ucPrice,
                                UnitPrice = ucPrice,
                                Qty = 1,
                                Discount = ucDiscount
                            };

                            miscitems.Add(ucComponent);
                            MiscTotal += ucPrice;
                        }
                    }
                    else dt.PowdercoatFinishUpcharge = 0;
                    #endregion

                    #region Extra Hardware Kit 
                    // Extra hardware kits apply only to STRUCTURE products. The kit count comes
                    // from the incoming total: up to 10000 gives 0, above 10000 up to 50000 gives
                    // 1, and above 50000 gives 2. For example, 30000 gives 1 and 75000 gives 2.
                    if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                    {
                        if (TotalPrice <= 10000)
                            dt.KCD_Data.EHW_Count = 0;
                        if (TotalPrice > 10000 && TotalPrice <= 50000)
                            dt.KCD_Data.EHW_Count = 1;
                        if (TotalPrice > 50000)
                            dt.KCD_Data.EHW_Count = 2;

                        // The kit model follows the system type. A line is added even when
                        // EHW_Count plus the override is 0, and system types outside R5, R35, RH5,
                        // RH3 and RV5 add no kit line.
                        if (dt.KCD_Data.SystemType.ToUpper() == "R5")
                        {
                            try
                            {
                                string ehw_r5ModelNumber = "HS-1007-R5";
                                double ehw_r5Discount = 0d;
                                if (ComponentPricing.ComponentDiscounts.ContainsKey(ehw_r5ModelNumber)) ehw_r5Discount = Math.Round((ComponentPricing.ComponentDiscounts[ehw_r5ModelNumber] * DiscountAdjustment), 2);
                                double ehw_r5Price = GetPriceForPart(ehw_r5ModelNumber);
                                OrderDetail ehw_r5Component = new OrderDetail
                                {
                                    Description = ehw_r5ModelNumber,
                                    ModelNumber = ehw_r5ModelNumber,
                                    BasePrice = ehw_r5Price,
                                    UnitPrice = ehw_r5Price,
                                    Qty = dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override,
                                    Discount = ehw_r5Discount
                                };

                                miscitems.Add(ehw_r5Component);
                                // The cost uses the line's combined Qty, including
                                // EHW_Count_Override, and no PriceAdjust.
                                MiscTotal += ehw_r5Price * ehw_r5Component.Qty;
                            }
                            catch
                            {
                                MessageBox.Show("Error Loading R5 Extra Hardware Price", "Bill of Materials Error");
                            }
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "R35")
                        {
                            try
                            {
                                // R35 structures use HS-1007-R35 with the same quantity rule.
                                string ehw_r35ModelNumber = "HS-1007-R35";
                                double ehw_r35Discount = 0d;
                                if (ComponentPricing.ComponentDiscounts.ContainsKey(ehw_r35ModelNumber)) ehw_r35Discount = Math.Round((ComponentPricing.ComponentDiscounts[ehw_r35ModelNumber] * DiscountAdjustment), 2);
                                double ehw_r35Price = GetPriceForPart(ehw_r35ModelNumber);
                                OrderDetail ehw_r35Component = new OrderDetail
                                {
                                    Description = ehw_r35ModelNumber,
                                    ModelNumber = ehw_r35ModelNumber,
                                    BasePrice = ehw_r35Price,
                                    UnitPrice = ehw_r35Price,
                                    Qty = dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override,
                                    Discount = ehw_r35Discount
                                };

                                miscitems.Add(ehw_r35Component);
                                MiscTotal += ehw_r35Price * ehw_r35Component.Qty;
                            }
                            catch
                            {
                                MessageBox.Show("Error Loading R35 Extra Hardware Price", "Bill of Materials Error");
                            }
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "RH5" || dt.KCD_Data.SystemType.ToUpper() == "RH3")
                        {
                            try
                            {
                                // RH5 and RH3 share the one kit model HS-1007-RH.
                                string ehw_rhModelNumber = "HS-1007-RH";
                                double ehw_rhDiscount = 0d;
                                if (ComponentPricing.ComponentDiscounts.ContainsKey(ehw_rhModelNumber)) ehw_rhDiscount = Math.Round((ComponentPricing.ComponentDiscounts[ehw_rhModelNumber] * DiscountAdjustment), 2);
                                double ehw_rhPrice = GetPriceForPart(ehw_rhModelNumber);
                                OrderDetail ehw_rhComponent = new OrderDetail
                                {
                                    Description = ehw_rhModelNumber,
                                    ModelNumber = ehw_rhModelNumber,
                                    BasePrice = ehw_rhPrice,
                                    UnitPrice = ehw_rhPrice,
                                    Qty = dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override,
                                    Discount = ehw_rhDiscount
                                };

                                miscitems.Add(ehw_rhComponent);
                                MiscTotal += ehw_rhPrice * ehw_rhComponent.Qty;
                            }
                            catch
                            {
                                MessageBox.Show("Error Loading RH3/RH5 Extra Hardware Pricing", "Bill of Materials Error");
                            }
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "RV5")
                        {
                            try
                            {
                                // RV5 structures use HS-1007-RV.
                                string ehw_rvModelNumber = "HS-1007-RV";
                                double ehw_rvDiscount = 0d;
                                if (ComponentPricing.ComponentDiscounts.ContainsKey(ehw_rvModelNumber)) ehw_rvDiscount = Math.Round((ComponentPricing.ComponentDiscounts[ehw_rvModelNumber] * DiscountAdjustment), 2);
                                double ehw_rvPrice = GetPriceForPart(ehw_rvModelNumber);
                                OrderDetail ehw_rvComponent = new OrderDetail
                                {
                                    Description = ehw_rvModelNumber,
                                    ModelNumber = ehw_rvModelNumber,
                                    BasePrice = ehw_rvPrice,
                                    UnitPrice = ehw_rvPrice,
                                    Qty = dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override,
                                    Discount = ehw_rvDiscount
                                };

                                miscitems.Add(ehw_rvComponent);
                                MiscTotal += ehw_rvPrice * ehw_rvComponent.Qty;
                            }
                            catch
                            {
                                MessageBox.Show("Error Loading RV5 Extra Hardware Price", "Bill of Materials Error");
                            }
                        }
                    }
                    #endregion
                    // The timing report is reached only on the non-empty panel path.
                    if (TimerOn)
                    {
                        miscTestTimer.Stop();
                        double time_taken = Math.Round(miscTestTimer.Elapsed.TotalSeconds, 10);
                        System.Console.WriteLine($"GetMiscPricingComponents completed in {time_taken} seconds");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, so the caller cannot tell a partial result from a
                // complete one.
                System.Console.WriteLine(ex.Message);
            }

            // The total returned is MiscTotal. The incoming TotalPrice only picks the Metaluxe
            // band and the extra hardware count; it is not added in.
            return (miscitems, MiscTotal);
        }

        /// <summary>
        /// Reads the ShowPricing setting from the PlayDesigner config file.
        /// </summary>
        /// <returns></returns>
        public static bool GetShowPricingFromPlayDesignerConfig()
        {
            // Initialize the local variables.
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The path is formed as LocalApplicationData\PlayDesigner\PlayDesigner.config.
            string appName = "PlayDesigner";
            string slash = "\\";
            string initPath = slash + appName + slash + appName + ".config";
            string appConfigFilePath = appData + initPath;
            // Every failure below rethrows, so this false default is never what a failed read
            // returns.
            bool showPricing = false;

            try
            {
                // Find the value of the ShowPricing element using LINQ to XML.
                var document = XDocument.Load(appConfigFilePath);
                // The value is read from the first ShowPricing element under Misc, inside the
                // root's Settings child. Convert.ToBoolean accepts "True" or "false" in any case.
                // A missing element or any other text throws, and that exception is wrapped below.
                showPricing = Convert.ToBoolean((from descendants in document.Root.Element("Settings").Descendants("Misc").Descendants("ShowPricing")
                                                 select descendants).First().Value);
            }
            catch (Exception ex)
            {
                // Callers receive an exception naming the file path, with the original error kept
                // as the inner exception.
                throw new Exception("Error reading from " + appConfigFilePath, ex);
            }

            return showPricing;

        }

        /// <summary>
        /// Removes every filler whose file name is in the 6-inch swap group, after clearing the
        /// deck mate-point references to it. It does nothing unless the design lock is Normal.
        /// </summary>
        public static void RemoveAll6InchFillers(DesignTab dt)
        {
            if (dt.DesignLock == LockState.Normal)
            {
                // This query is deferred, so each Contains call re-runs it over the current panel
                // children and calls GetSwapGroupByHeight(6) again.
                var fillerIDs = dt.DesignPanel.Children.Cast<UIElement>()
                    .Where(child => child is Component2D
                                    && (child as Component2D).Family.ToUpper() == "FILLERS"
                                    && FillerManager.Instance.GetSwapGroupByHeight(6).Contains((child as Component2D).FileName))
                    .Select(child => (child as Component2D).ID);

                // Only DECKS components can hold top or bottom filler references here.
                var parents = dt.DesignPanel.Children.Cast<UIElement>()
                    .Where(child => child is Component2D
                                    && (child as Component2D).Family.ToUpper() == "DECKS")
                    .Select(child => (child as Component2D));

                // Each deck is paired with each of its mate points, and a deck is kept when any
                // point references a 6-inch filler. A deck can therefore appear more than once;
                // clearing its references again does no harm.
                var decksWithFillers = parents.SelectMany(
                         deck => deck.MatePoints,
                         (deck, matePoint) => new { deck, matePoint })
                     .Where(a => fillerIDs.Contains(a.matePoint.TopFillerID)
                                 || fillerIDs.Contains(a.matePoint.BottomFillerID))
                     .Select(a => a.deck.ID);

                // The deck IDs are materialized before mate points are changed, so the loop does
                // not depend on the deferred query while references are being cleared.
                foreach (var deckID in decksWithFillers.ToList())
                {
                    var deck = GetComponent2DFromID(dt, deckID);
                    for (int i = 0; i < deck.MatePoints.Count; i++)
                    {
                        if (fillerIDs.Contains(deck.MatePoints[i].TopFillerID))
                        {
                            // new Guid() is Guid.Empty, which clears the reference.
                            deck.MatePoints[i].TopFillerID = new Guid();
                        }
                        if (fillerIDs.Contains(deck.MatePoints[i].BottomFillerID))
                        {
                            deck.MatePoints[i].BottomFillerID = new Guid();
                        }
                    }
                }

                // The filler IDs are materialized before deleting. Otherwise removing panel
                // children would alter the collection the deferred query is enumerating.
                foreach (var deckID in fillerIDs.ToList())
                {
                    DeleteComponentByGUID(dt, deckID, false, true);
                }
            }
        }

        /// <summary>
        /// Return the increment value for a specific SystemType.
        /// </summary>
        /// <param name="systemType"></param>
        /// <returns></returns>
        public static int GetIncrementFromSystemType(string systemType)
        {
            // The match is case-sensitive: "r5" or a null type falls to the default and returns 0.
            // "None" shares RV5's 48.
            switch (systemType)
            {
                case "R5": return 45;
                case "R35": return 42;
                case "RH5": return 45;
                case "RH3": return 42;
                case "RV5": return 48;
                case "None": return 48;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns true when both components are decks with the same half-hex file name, either
        /// both R5 or both R35. Some pair of their mate points must coincide on screen, and
        /// component1's height plus that mate point's height must equal component2's height. The
        /// test is not symmetric: component1 must be the lower deck. Example: heights 30 and 42
        /// with mp1.Height 12 give true.
        /// </summary>
        public static bool IsComponentDTDHex(DesignTab dt, Component2D component1, Component2D component2)
        {
            if (component1.Family.ToUpper() == "DECKS" &&
                component2.Family.ToUpper() == "DECKS")
            {
                //Check File names of Hex Beams
                if ((component1.FileName == "S-1106-R5_DeckHalfHex4-R5" && component2.FileName == "S-1106-R5_DeckHalfHex4-R5") || //R5
                   (component1.FileName == @"S-1106-R35_DeckHalfHex4-R35" && component2.FileName == @"S-1106-R35_DeckHalfHex4-R35")) // R35
                {
                    foreach (MatePoint mp1 in component1.MatePoints)
                    {
                        foreach (MatePoint mp2 in component2.MatePoints)
                        {
                            //Find point on screen relative to dt
                            Point point1 = component1.TranslatePoint(mp1.Point, dt);
                            Point point2 = component2.TranslatePoint(mp2.Point, dt);

                            //Round to the appropriate decimal spot
                            //Should get the same decimal to a resolution of .00001
                            if (Math.Round(point1.X, 5) == Math.Round(point2.X, 5) &&
                                Math.Round(point1.Y, 5) == Math.Round(point2.Y, 5))
                            {
                                //Check for height relationship
                                if (component1.DesignHeight + mp1.Height == component2.DesignHeight)
                                {
                                    // Returns on the first matching pair; no matching pair gives
                                    // false.
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputes the quantity of each two-part surface mount already in the dictionary. It
        /// counts surface-mount posts per system type and adds every PostFooting quantity; a null
        /// tab changes nothing.
        /// </summary>
        internal static void ReCalcPostSMCounts(DesignTab designTab)
        {
            if (designTab != null)
            {
                // Only keys already present are updated, and no new entry is ever added.
                var SurfaceMount2PartNumbers = new List<string>() { "AE-7190-R5", "AE-7046-R35", "AE-7046-RV" }; //2 Part Surface Mounts
                var SurfaceMount2PartKeys = new List<string>();
                foreach (var kvp in designTab.SurfaceMountDictionary)
                {
                    if (SurfaceMount2PartNumbers.Contains(kvp.Key)) //if Dictionary's Part Number contains a 2PartNumber
                    {
                        SurfaceMount2PartKeys.Add(kvp.Key);
                    }
                }

                int r5postCount = 0;
                int r35postCount = 0;
                int rv5postCount = 0;
                int footingCount = 0;

                foreach (var child in designTab.DesignPanel.Children)
                {
                    if (child is Component2D)
                    {
                        Component2D comp = child as Component2D;
                        // The Posts family test is case-sensitive, unlike the upper-cased family
                        // checks elsewhere.
                        if (comp.Family.Contains("Posts")) //Look through all posts connected with FT's
                        {
                            // Only posts whose file name contains "-SM" are counted. Posts of
                            // system types other than R5, R35 and RV5 are ignored.
                            if (comp.FileName.Contains("-SM")) //We only care about S/M FT's
                            {
                                switch (comp.SystemType)
                                {
                                    case "R5":
                                        r5postCount++;
                                        break;
                                    case "R35":
                                        r35postCount++;
                                        break;
                                    case "RV5":
                                        rv5postCount++;
                                        break;
                                }
                            }
                        }
                        else //Any component that can have FT's on them
                        {
                            // Non-post components contribute the Qty of each footing point whose
                            // type is PostFooting, matched case-insensitively.
                            if (comp.FootingPoints.Count > 0) //if there are FTs
                            {
                                foreach (var fp in comp.FootingPoints)
                                {
                                    if (fp.FootingType.ToUpper() == "POSTFOOTING") //If the FT is a "PostFooting"
                                    {
                                        footingCount += fp.Qty; // Add to the count
                                    }
                                }
                            }
                        }
                    }
                }

                // The full footingCount is added to every present key. Example: 4 R5 surface-mount
                // posts, 0 R35 posts and 3 footings give AE-7190-R5 a Qty of 7 and AE-7046-R35 a
                // Qty of 3.
                foreach (string partNumberKey in SurfaceMount2PartKeys)
                {
                    if (partNumberKey == "AE-7190-R5")
                    {
                        designTab.SurfaceMountDictionary[partNumberKey].Qty = r5postCount + footingCount;
                    }
                    else if (partNumberKey == "AE-7046-R35")
                    {
                        designTab.SurfaceMountDictionary[partNumberKey].Qty = r35postCount + footingCount;
                    }
                    else if (partNumberKey == "AE-7046-RV")
                    {
                        designTab.SurfaceMountDictionary[partNumberKey].Qty = rv5postCount + footingCount;
                    }
                }
            }
        }
    }

}
