/*
 * Computes the price of one design tab by adding hardware, surface-mount parts, service charges,
 * finish upcharges, per-component prices and PIP box prices, each looked up by part number through
 * GetPriceForPart. CalcualteDesignTabPrice drives the whole pass: it refreshes collar and color
 * counts on the tab, adds hardware and upcharges, then calls GetComponentPricing and
 * GetPIPBoxPricing, and finally sizes extra hardware from the running total. Most amounts are
 * scaled by the main window's PriceAdjustment, but the service and finish upcharges are added as
 * looked up. The pass also writes results back onto the tab and its KCD_Data, such as collar
 * counts, upcharge fields and EHW_Count, so readers of those values depend on it having run.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Media3D;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Returns the tab's total price, or 99999 when PDU.Instance.ShowPricing is false. When the
        /// design panel has no children, nothing is added and the result is 0 (or 99999). Any
        /// exception inside the main block is written to the console and the partial total gathered
        /// so far is returned.
        /// </summary>
        public static double CalcualteDesignTabPrice(DesignTab dt)
        {
            Stopwatch priceStopWatch = new Stopwatch();
            // Timing only runs when this local flag is true. The elapsed time is printed at the
            // end of the non-empty-panel branch.
            bool bShowPriceCalcTime = false;
            if (bShowPriceCalcTime) { priceStopWatch.Start();}

            string _AbbrevOverride = ProjectProperties.Instance.DealerInformation_RepAbbrev;

            // eacAscTotal gets the same hardware and upcharge amounts as totalPrice, but it leaves
            // out component and PIP box prices.
            double totalPrice = 0.0, componentPrice = 0.0, eacAscTotal = 0.0;
            // Multiplier applied to most part prices below. For example, a part at 200 with an
            // adjustment of 1.1 contributes 220 per unit.
            double priceAdjustment = dt.MainWindow.PriceAdjustment;

            try
            {
                // Surface-mount post counts are recalculated before any counts are read, so the
                // hardware totals below see current values.
                if (dt.KCD_Data.MountingType == "Surface_Mount") ReCalcPostSMCounts(dt);

                // Collar counts are copied from the 3D viewport into KCD_Data before any pricing,
                // because the collar pricing below reads only the KCD_Data copies.
                dt.KCD_Data.CollarCount = dt._quavivanViewport3D.CollarCount;
                dt.KCD_Data.CollarCountR35 = dt._quavivanViewport3D.CollarCountR35;

                // The color-count refresh is queued only when collars exist. UpdateColorCounts is
                // also called directly further down whenever the panel has children.
                if (dt.KCD_Data.CollarCount != 0 || dt.KCD_Data.CollarCountR35 != 0)
                {
                    Action action = new Action(() =>
                    {
                        UpdateColorCounts(dt);
                    });
                    dt.QueFunction("UpdateColorCounts", action, dt.MainWindow.FCLimit);
                }

                // iterate through all items on the dt and pull their modules and active colors.
                if (dt.DesignPanel.Children.Count > 0)
                {
                    // CollarCount is priced by system type: R5 and RH5 use HS-1004-R, and R35 and
                    // RH3 use HS-1004-R35. Any other system type adds nothing for these collars.
                    // For example, 4 collars at price p with adjustment 1.1 add 4.4p.
                    if (dt.KCD_Data.CollarCount > 0)
                    {
                        double hsPricePost = 0.0;
                        if (dt.KCD_Data.SystemType.ToUpper() == "R5" || dt.KCD_Data.SystemType.ToUpper() == "RH5")
                        {
                            hsPricePost = GetPriceForPart("HS-1004-R");
                            double tmp = (hsPricePost * dt.KCD_Data.CollarCount) * priceAdjustment;
                            totalPrice += tmp;
                            eacAscTotal += tmp;
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "R35" || dt.KCD_Data.SystemType.ToUpper() == "RH3")
                        {
                            hsPricePost = GetPriceForPart("HS-1004-R35");
                            double tmp = (hsPricePost * dt.KCD_Data.CollarCount) * priceAdjustment;
                            totalPrice += tmp;
                            eacAscTotal += tmp;
                        }
                    }

                    // R35 collars are priced separately with HS-1004-R35, whatever the tab's
                    // system type, so a tab can carry both collar kinds.
                    if (dt.KCD_Data.CollarCountR35 > 0)
                    {
                        double hsPriceR35Post = GetPriceForPart("HS-1004-R35");
                        double tmp = (hsPriceR35Post * dt.KCD_Data.CollarCountR35) * priceAdjustment;
                        totalPrice += tmp;
                        eacAscTotal += tmp;
                    }

                    // Two-part and three-part hardware counts each multiply their own part price
                    // by the count and the adjustment, and only when the count is positive.
                    if (dt.KCD_Data.DTD_HW2_Count > 0)
                    {
                        double hwPrice = GetPriceForPart("HS-1100-2");
                        double tmp = (hwPrice * dt.KCD_Data.DTD_HW2_Count) * priceAdjustment;
                        totalPrice += tmp;
                        eacAscTotal += tmp;
                    }
                    if (dt.KCD_Data.DTD_HW3_Count > 0)
                    {
                        double hwPrice = GetPriceForPart("HS-1100-3");
                        double tmp = (hwPrice * dt.KCD_Data.DTD_HW3_Count) * priceAdjustment;
                        totalPrice += tmp;
                        eacAscTotal += tmp;
                    }

                    // Surface Mount hardware.
                    List<string> angleSoldPartNumbers = new List<string> { "AE-7190-R5", "AE-7046-R35", "AE-7046-RV" };
                    // Each dictionary key is the part number that gets priced, and each value
                    // carries the quantity, system type and part number. For an R5 entry whose
                    // PartNumber is one of the three listed angle parts, the AE-7190-R5UC upcharge
                    // is added to the unit price before scaling. For example, a unit at 50, an
                    // upcharge of 10, Qty 2 and adjustment 1.0 add 120.
                    foreach (KeyValuePair<string, SurfaceMountType> kvp in dt.SurfaceMountDictionary)
                    {
                        double hwPrice = GetPriceForPart(kvp.Key);
                        double angleUCPrice = GetPriceForPart("AE-7190-R5UC"); //Upcharge for R5 angle parts
                        if (kvp.Value.SystemType.ToUpper() == "R5" && angleSoldPartNumbers.Contains(kvp.Value.PartNumber)) hwPrice += angleUCPrice;
                        double hwPriceAdjusted = hwPrice * priceAdjustment;
                        double total = kvp.Value.Qty * hwPriceAdjusted;
                        // EAC/ASC
                        totalPrice += total;
                        eacAscTotal += total;
                    }

                    if (dt.KCD_Data.ETE_HW_Count > 0)
                    {
                        // If this lookup or the arithmetic throws, a message box is shown and this
                        // hardware is skipped, while pricing continues with the rest.
                        try
                        {
                            double extHWPrice = GetPriceForPart("1236-H2");
                            double tmp = (extHWPrice * dt.KCD_Data.ETE_HW_Count) * priceAdjustment;
                            totalPrice += tmp;
                            eacAscTotal += tmp;
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Error Loading 1236-H2 Price", "Bill of Materials Error");
                        }
                    }

                    UpdateColorCounts(dt);

                    // The query is lazy, so Count enumerates the panel's children. itemCount is
                    // the number of Component2D children.
                    IEnumerable<Component2D> _2DComps = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D).Select(child => child as Component2D);
                    //Check for Powdercoating
                    int itemCount = _2DComps.Count();

                    // The powdercoat service charge applies once, as a flat amount that is not
                    // scaled, when more than four powdercoat colorable items exist and the design
                    // has at least two components. Otherwise the stored upcharge is reset to 0 so
                    // an earlier value does not linger.
                    if (dt.ColorableItem_Powdercoat.Count > 4 && itemCount > 1)
                    {
                        double pcAdjPrice = GetPriceForPart("SC_Powdercoat");
                        dt.PowdercoatUpcharge = pcAdjPrice;
                        totalPrice += pcAdjPrice;
                        eacAscTotal += pcAdjPrice;
                    }
                    else
                    {
                        dt.PowdercoatUpcharge = 0.0;
                    }

                    // Same rule as the powdercoat charge, but the threshold is more than two
                    // PlayTuff colorable items.
                    if (dt.ColorableItem_PlayTuff.Count > 2 && itemCount > 1)
                    {
                        double paAdjPrice = GetPriceForPart("SC_PlayTuff");
                        dt.PlayTuffUpcharge = paAdjPrice;
                        totalPrice += paAdjPrice;
                        eacAscTotal += paAdjPrice;
                    }
                    else
                    {
                        dt.PlayTuffUpcharge = 0.0;
                    }

                    // Powdercoat Upcharge - check design items for premium color usage and add upcharge price if qualified.
                    bool bUpcharge_Powder = false;
                    IEnumerable<UIElement> elems = dt.DesignPanel.Children.Cast<UIElement>().Where(elem => elem is Component2D);

                    // A component is flagged when any of its meshes resolves to a prefix whose
                    // first color-scheme entry (prefix compared case-insensitively) is in the
                    // upcharge color list. The break leaves only the mesh loop, so the remaining
                    // components are still scanned after the flag is set.
                    foreach (UIElement elem in elems)
                    {
                        Component3D comp = GetComponent3DFromID(dt, (elem as Component2D).ID);
                        if (comp != null)
                        {
                            IOrderedEnumerable<KeyValuePair<MeshGeometry3D, string>> orderedMeshList;

                            // Meshes are visited in order of their mesh-name string. Meshes whose
                            // prefix cannot be resolved are skipped.
                            orderedMeshList = comp.Geometry.Cast<KeyValuePair<MeshGeometry3D, string>>().OrderBy((geo) => geo.Value);

                            foreach (KeyValuePair<MeshGeometry3D, string> kvp in orderedMeshList)
                            {
                                string prefix = GetPrefixFromMeshName(dt.MainWindow, kvp.Value.ToString());
                                if (prefix == null) { continue; }

                                IEnumerable<ColorSetting> csList;

                                csList = dt.KCD_Data.ColorScheme.Where((cs) => cs.Prefix.ToUpper() == prefix.ToUpper());

                                if (csList.Count() > 0)
                                {
                                    string assignedColorName = csList.First().ColorName;
                                    if (dt.MainWindow.UpchargePowdercoatings.Contains(assignedColorName))
                                    {
                                        bUpcharge_Powder = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Powdercoat Upcharge - check design items for color overrides for presence of premium color usage and add upcharge price if qualified.
                    bool bUpcharge_Override = false;
                    if (dt.ComponentsWithColorOverrides.Count > 0)
                    {
                        // Checks per-component color overrides against the same upcharge list. The
                        // break exits only the color loop for the current component.
                        foreach (Component3D comp in dt.ComponentsWithColorOverrides)
                        {
                            Component2D comp2D = GetComponent2DFromID(dt, comp.ID);
                            if (comp2D != null)
                            {
                                foreach (string colorName in comp2D.ColorOverrides.Values)
                                {
                                    if (dt.MainWindow.UpchargePowdercoatings.Contains(colorName))
                                    {
                                        bUpcharge_Override = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // The finish upcharge band is chosen from totalPrice at this point, which
                    // holds hardware and service charges only, because component and PIP box
                    // prices are added afterwards. Bands: above 0 and up to 5000 uses
                    // UC_Metaluxe5k; above 5000 and below 10000 uses one UC_Metaluxe10k; 10000 or
                    // more uses UC_Metaluxe10k times the ceiling of total/10000. For example, a
                    // total of 23,000 gives 3 × UC_Metaluxe10k, and exactly 10,000 gives 1 ×.
                    if (bUpcharge_Powder || bUpcharge_Override)
                    {
                        // A total of zero or less matches no band, so PowdercoatFinishUpcharge
                        // stays 0.
                        dt.PowdercoatFinishUpcharge = 0.0;
                        if (totalPrice > 0 && totalPrice <= 5000)
                        {
                            double newPrice = GetPriceForPart("UC_Metaluxe5k");
                            dt.PowdercoatFinishUpcharge = newPrice;
                        }
                        else if (totalPrice > 0 && totalPrice > 5000 && totalPrice < 10000)
                        {
                            double newPrice = GetPriceForPart("UC_Metaluxe10k");
                            dt.PowdercoatFinishUpcharge = newPrice;
                        }
                        else if (totalPrice >= 10000)
                        {
                            double newPrice = GetPriceForPart("UC_Metaluxe10k");
                            dt.PowdercoatFinishUpcharge = Math.Ceiling(totalPrice / 10000) * newPrice;
                        }

                        // The finish upcharge is added as looked up, without PriceAdjustment.
                        totalPrice += dt.PowdercoatFinishUpcharge;
                        eacAscTotal += dt.PowdercoatFinishUpcharge;
                    }
                    else
                        dt.PowdercoatFinishUpcharge = 0.0;

                    // Component and PIP box prices already have the adjustment applied inside
                    // their helpers. They go into totalPrice but not into eacAscTotal.
                    componentPrice = GetComponentPricing(dt, priceAdjustment);
                    double PIPBOXPrice = GetPIPBoxPricing(dt, priceAdjustment);
                    totalPrice += (componentPrice + PIPBOXPrice);

                    //EHW for play structures
                    if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                    {
                        // 10K or less = 0 EHW
                        // Over 10K but less than 50K = 1 EHW
                        // Over 50K = 2 EHW
                        if (totalPrice <= 10000) dt.KCD_Data.EHW_Count = 0;
                        // The extra hardware count is sized from the full total, which now
                        // includes components. Examples: 10,000 gives 0, 10,000.01 gives 1, 50,000
                        // gives 1, and 50,001 gives 2. EHW_Count is set even when the system type
                        // below matches no branch, in which case no extra hardware is priced.
                        if (totalPrice > 10000 && totalPrice <= 50000) dt.KCD_Data.EHW_Count = 1;
                        if (totalPrice > 50000) dt.KCD_Data.EHW_Count = 2;

                        if (dt.KCD_Data.SystemType.ToUpper() == "R5")
                        {
                            try
                            {
                                double hwPrice = GetPriceForPart("HS-1007-R5");
                                // Both the computed EHW_Count and the separate EHW_Count_Override
                                // are charged at the same part price, so the charged quantity is
                                // their sum.
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;

                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;
                            }
                            catch
                            {
                                System.Windows.MessageBox.Show("Error Loading R5 Extra Hardware Price", "Bill of Materials Error");
                            }
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "R35")
                        {
                            try
                            {
                                // Same two-count charge as the R5 branch, using the HS-1007-R35
                                // part.
                                double hwPrice = GetPriceForPart("HS-1007-R35");
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;

                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;
                            }
                            catch {
                                System.Windows.MessageBox.Show("Error Loading R35 Extra Hardware Price", "Bill of Materials Error");
                            }
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "RH5" || dt.KCD_Data.SystemType.ToUpper() == "RH3")
                        {
                            try
                            {
                                // RH5 and RH3 share one extra hardware part, HS-1007-RH.
                                double hwPrice = GetPriceForPart("HS-1007-RH");
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;

                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;
                            }
                            catch
                            {
                                System.Windows.MessageBox.Show("Error Loading RH3/RH5 Extra Hardware Pricing", "Bill of Materials Error");
                            }
                        }
                        else if (dt.KCD_Data.SystemType.ToUpper() == "RV5")
                        {
                            try
                            {
                                // Only the exact system type RV5 (case-insensitive) reaches this
                                // branch.
                                double hwPrice = GetPriceForPart("HS-1007-RV");
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                totalPrice += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;

                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count) * priceAdjustment;
                                eacAscTotal += (hwPrice * dt.KCD_Data.EHW_Count_Override) * priceAdjustment;
                            }
                            catch
                            {
                                System.Windows.MessageBox.Show("Error Loading RV5 Extra Hardware Price", "Bill of Materials Error");
                            }
                        }
                    }
                    if (bShowPriceCalcTime)
                    {
                        priceStopWatch.Stop();
                        double elapsedSeconds = Math.Round(priceStopWatch.Elapsed.TotalSeconds, 10);
                        Console.WriteLine($"CalculateDesignTabPrice completed in {elapsedSeconds} seconds");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // When pricing is hidden, the fixed value 99999 is returned instead of the computed
            // total.
            if (PDU.Instance.ShowPricing)
                return totalPrice;
            else
                return 99999;

        }
        /// <summary>
        /// Sums adjusted prices for each distinct non-tool, non-berm component. Part numbers are
        /// matched for "TOOL-" case-sensitively, while file names are upper-cased before the
        /// "BERM_" check. Duplicates are removed by Component2D's own equality.
        /// </summary>
        private static double GetComponentPricing(DesignTab dt, double PriceAdjustment)
        {
            double totalPrice = 0.0;

            // Only design items that are not tools or berms.
            IEnumerable<Component2D> components = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && (child as Component2D).PartNumber.Contains("TOOL-") == false && (child as Component2D).FileName.ToUpper().Contains("BERM_") == false).OrderBy(child => (child as Component2D).PartNumber).Select(child => child as Component2D);

            IEnumerable<Component2D> distinctComponents = components.Distinct();
            //Collect the file names of components without a qty override.
            var orderedList = distinctComponents.Cast<Component2D>().Where(comp => comp.QtyOverride == 0).OrderBy(comp => comp.PartNumber);

            // Holds the file names of components whose QtyOverride is 0. A file name in this list
            // means at least one plain copy of that item exists.
            List<string> qtyOverrideList = new List<string>();
            foreach (Component2D component2D in orderedList)
            {
                if (!qtyOverrideList.Contains(component2D.FileName)) qtyOverrideList.Add(component2D.FileName);
            }

            //Calculate component prices.
            foreach (Component2D comp2D in distinctComponents) //For each unique part in the design...
            {
                // For shade-family parts, the base price is replaced by the "-PR" variant's
                // adjusted price when any of the component's color override entries is marked
                // PREMIUM (case-insensitive). That replacement happens before any quantity
                // override is applied.
                double price = GetPriceForPart(dt, comp2D) * PriceAdjustment;

                //Hardcoded Shade List Premium Upcharge Override!
                if (comp2D.Family.ToUpper().Contains("SHADE"))
                {
                    Dictionary<Guid, Dictionary<string, (string, string)>> componentsWithColorOverridesByFamily = GetColorsForDesignTabByFamily(dt, comp2D.Family, true);
                    if (componentsWithColorOverridesByFamily.ContainsKey(comp2D.ID))
                    {
                        Dictionary<string, (string, string)> colorOverrideDictionary = componentsWithColorOverridesByFamily[comp2D.ID];
                        if (colorOverrideDictionary.Any(kvp => kvp.Value.Item2.ToUpper() == "PREMIUM"))
                        {
                            price = GetPriceForPart(comp2D.PartNumber + "-PR") * PriceAdjustment;
                        }
                    }
                }
                // A positive override with no plain copy of the same file charges price × (1 +
                // QtyOverride). For example, a price of 100 with an override of 3 adds 400.
                if (comp2D.QtyOverride > 0 && !qtyOverrideList.Contains(comp2D.FileName))
                {
                    //NOTE: THE ORDER OF THESE OPERATIONS MATTER!
                    price += (price * comp2D.QtyOverride);
                    totalPrice += price;
                }
                else if (comp2D.QtyOverride >= 0 && qtyOverrideList.Contains(comp2D.FileName))
                {
                    // When a plain copy of the same file exists, a positive override on this
                    // component is cleared to 0 on the component itself, and it is charged once. A
                    // negative override whose file name is not in the list matches neither branch
                    // and adds nothing.
                    if (comp2D.QtyOverride > 0) comp2D.QtyOverride = 0;

                    totalPrice += price;
                }

                //Determine what "Prefix Colors" each component has, so we know where they are in the list.
                //Using GetComponent3DFromID will give us access to the 3D Model data via the "Geometry" Property, which stores data directly off of COLOR.CSV as KVP's.
                Component3D comp3D = GetComponent3DFromID(dt, comp2D.ID);

                if(comp3D != null)
                {
                    List<string> prefixes = GetPrefixListForComponent(comp3D);
                    if (prefixes.Count > 0)
                    {
                        List<(string, string)> prefixData = GetPrefixDataForComponent2D(dt, comp2D, comp3D);
                    }
                }                   
            }

            return totalPrice;
        }
        /// <summary>
        /// Adds one adjusted PIP box price for each distinct non-tool, non-berm component. A
        /// component flagged only NEPIPBOX4 adds NE-PIP-Box4, and one flagged only NEPIPBOX6 adds
        /// NE-PIP-Box6. A component with both flags or neither adds nothing, and quantity overrides
        /// are not applied here.
        /// </summary>
        public static double GetPIPBoxPricing(DesignTab dt, double PriceAdjustment)
        {
            double totalPrice = 0.0;
            // Only design items that are not tools or berms.
            IEnumerable<Component2D> components = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && (child as Component2D).PartNumber.Contains("TOOL-") == false && (child as Component2D).FileName.ToUpper().Contains("BERM_") == false).OrderBy(child => (child as Component2D).PartNumber).Select(child => child as Component2D);

            // Uses the same filtering and de-duplication as GetComponentPricing, so both helpers
            // price the same set of components.
            IEnumerable<Component2D> distinctComponents = components.Distinct();
            //Collect the file names of components without a qty override.
            var orderedList = distinctComponents.Cast<Component2D>().Where(comp => comp.QtyOverride == 0).OrderBy(comp => comp.PartNumber);

            List<string> qtyOverrideList = new List<string>();
            foreach (Component2D component2D in orderedList)
            {
                if (!qtyOverrideList.Contains(component2D.FileName)) qtyOverrideList.Add(component2D.FileName);
            }

            //Calculate component prices.
            foreach (Component2D comp2D in distinctComponents) //For each unique part in the design...
            {
                if (comp2D.NEPIPBOX4 && !comp2D.NEPIPBOX6)
                {
                    totalPrice += GetPriceForPart("NE-PIP-Box4") * PriceAdjustment;
                }
                else if (!comp2D.NEPIPBOX4 && comp2D.NEPIPBOX6)
                {
                    totalPrice += GetPriceForPart("NE-PIP-Box6") * PriceAdjustment;
                }
            }
            return totalPrice;
        }
    }
}
