/*
 * Recomputes a design tab's summary figures (weight, child capacity, collar counts, price,
 * accessibility event counts and requirements, and model and use-zone dimensions) and writes them
 * into KCD_Data and the tab's status-bar text. RefreshStructure is the entry point: it totals the
 * components on DesignPanel, optionally prices the design, calls CalculateADAcounts or
 * ClearADAcounts, then calls RefreshDimensions (which uses CalculateUseZoneDims and
 * CalculateChildCapacityandFallHeight) and UpdateLibraryLabel. Child capacity and fall height come
 * from MainWindow.CompExtDictionary, a table that is reloaded only when a caller passes
 * RefreshPricing true; RefreshStructure passes false. Accessibility requirements scale from the
 * elevated-event total through a band table that appears both in CalculateADAcounts, which
 * displays the figures, and in CalculateReqADAcounts, which returns them.
 * GetDesignTabHeadersFromKCD reads tab headers from a design XML document.
 */
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Rebuilds the tab's totals from the components currently on DesignPanel. calculateprice
        /// gates the hardware counts and the pricing work, and JustOpened is not read in this
        /// method. It ends by refreshing dimensions, without reloading the child-capacity table,
        /// and the library header.
        /// </summary>
        public static void RefreshStructure(DesignTab dt, bool JustOpened, bool calculateprice)
        {
            // The stopwatch is started and its elapsed time printed only when TimeTest is set.
            Stopwatch stopwatch = new Stopwatch();
            if (TimeTest)
            {
                stopwatch.Start();
            }
            // CHECK KCD_DESIGN WEIGHT
            double weight = 0;
            // Capacity is reset before summing, so repeated refreshes rebuild it from the panel
            // instead of adding to the previous total.
            dt.KCD_Data.Capacity = 0;
            dt.Weight = 0;
            // Only Component2D children contribute; any other UI element on the panel is skipped.
            foreach (UIElement element in dt.DesignPanel.Children)
            {
                if (element is Component2D)
                {
                    Component2D c2d = element as Component2D;
                    // If reading Weight or ChildCapacity throws, the component family is loaded
                    // into ComponentDataDictionary by FileName and the read is retried once. A
                    // second failure propagates out of RefreshStructure.
                    try
                    {
                        weight = weight + c2d.Weight;
                        dt.KCD_Data.Capacity += c2d.ChildCapacity;
                    }
                    catch
                    {
                        Console.WriteLine("component2D not found. Loading " + c2d.FileName);
                        ComponentDataDictionary.Instance.LoadComponentFamily(c2d.FileName);
                        weight = weight + c2d.Weight;
                        dt.KCD_Data.Capacity += c2d.ChildCapacity;
                    }
                }
            }
            // The sum is shown with two decimals, e.g. 1234.5 becomes "1234.50 lbs".
            dt.statusWeight.Text = weight.ToString("0.00") + " lbs";
            dt.statusCapacity.Text = Math.Round(dt.KCD_Data.Capacity).ToString() + " child";
            // Pluralisation follows the rounded capacity: 1.4 shows "1 child", while 0 shows "0
            // children" and 2.6 shows "3 children".
            if (Math.Round(dt.KCD_Data.Capacity) != 1)
                dt.statusCapacity.Text += "ren";

            // Collar counts are copied from the 3D viewport, so they are only as current as that
            // viewport's last rebuild.
            dt.KCD_Data.CollarCount = dt._quavivanViewport3D.CollarCount;
            dt.KCD_Data.CollarCountR35 = dt._quavivanViewport3D.CollarCountR35;
            // For R5/RH5 the two collar counts are shown separately, e.g. 4 and 2 give "[4] CR5,
            // [2] CR35". For R35/RH3 they are summed, giving "[6] Collars". Any other system type,
            // or zero collars, clears the text.
            if ((dt.KCD_Data.SystemType == "R5" || dt.KCD_Data.SystemType == "RH5") && (dt.KCD_Data.CollarCount > 0 || dt.KCD_Data.CollarCountR35 > 0))
            {
                if (dt.KCD_Data.CollarCount > 0 && dt.KCD_Data.CollarCountR35 == 0)
                    dt.statusCollarCount.Text = string.Format("[{0}] Collars", dt.KCD_Data.CollarCount);
                else if (dt.KCD_Data.CollarCount > 0 && dt.KCD_Data.CollarCountR35 > 0)
                    dt.statusCollarCount.Text = string.Format("[{0}] CR5, [{1}] CR35", dt.KCD_Data.CollarCount, dt.KCD_Data.CollarCountR35);
                else if (dt.KCD_Data.CollarCount == 0 && dt.KCD_Data.CollarCountR35 > 0)
                    dt.statusCollarCount.Text = string.Format("[{0}] CR35", dt.KCD_Data.CollarCountR35);
            }
            else if ((dt.KCD_Data.SystemType == "R35" || dt.KCD_Data.SystemType == "RH3") && (dt.KCD_Data.CollarCount > 0 || dt.KCD_Data.CollarCountR35 > 0))
            {
                dt.statusCollarCount.Text = string.Format("[{0}] Collars", dt.KCD_Data.CollarCount + dt.KCD_Data.CollarCountR35);
            }
            else
                dt.statusCollarCount.Text = "";


            if (calculateprice)
            {
                try
                {
                    // The hardware counts are stored on KCD_Data before the CalculatePricing calls
                    // below.
                    dt.KCD_Data.ETE_HW_Count = dt.DesignPanel.Find_ETE();
                    //Toggle the below line to calculate accurate DTD HW2 Count
                    dt.KCD_Data.DTD_HW2_Count = dt.DesignPanel.Find_DTD_Decks_Only(false);
                    dt.KCD_Data.DTD_HW3_Count = dt.DesignPanel.Find_DTD_Decks_Hex4(false);
                    // Pricing "1" with ShowPricing calls CalculatePricing(dt, true), and any other
                    // non-"0" value with ShowPricing passes false. "0" without ShowPricing sets
                    // the price to 0. The remaining combinations ("0" with ShowPricing, or a
                    // non-"0" value without it) leave dt.Price at its previous value.
                    if (PDU.Instance.Pricing == "1" && PDU.Instance.ShowPricing)
                        dt.Price = CalculatePricing(dt, true);
                    else if (PDU.Instance.Pricing != "0" && PDU.Instance.ShowPricing)
                        dt.Price = CalculatePricing(dt, false);
                    else if (PDU.Instance.Pricing == "0" && !PDU.Instance.ShowPricing)
                        dt.Price = 0;
                    // The overrides are summed only to choose the price colour: a positive total
                    // shows blue, and a zero or negative total shows black.
                    double totalOverride = 0;
                    foreach (PricingOverride p in dt.PricingOverrides)
                    {
                        totalOverride = totalOverride + p.Override;
                    }
                    // The "C" format uses the current culture's currency symbol and decimals.
                    dt.statusPrice.Text = dt.Price.ToString("C");
                    if (totalOverride > 0)
                        dt.statusPrice.Foreground = Brushes.Blue;
                    else
                        dt.statusPrice.Foreground = Brushes.Black;
                    // The inner try hides the over-budget marker if reading PriceExceedsBudget
                    // throws, so a failure there does not reach the outer pricing catch.
                    try
                    {
                        if (dt.MainWindow.PriceExceedsBudget)
                            dt.statusExceededBudget.Visibility = Visibility.Visible;
                        else
                            dt.statusExceededBudget.Visibility = Visibility.Hidden;
                    }
                    catch
                    {
                        dt.statusExceededBudget.Visibility = Visibility.Hidden;
                    }
                }
                catch
                {
                    // A failure in counting or pricing is only logged. The price text and colour
                    // keep whatever had been set before the failure.
                    Console.WriteLine("Error Calcualting Price");
                }
            }
            // Counts are computed only when access display is on and the tab is not loading.
            // Otherwise they are zeroed and the texts show "-" placeholders.
            if (dt.DesignPanel.ShowAccess && !dt.Loading)
            {
                CalculateADAcounts(dt);
            }
            else
            {
                ClearADAcounts(dt);
            }

            // These colour checks read the O-prefixed fields of ADA_Counts, which nothing in this
            // file assigns. They therefore run after either branch and can turn a label red even
            // when the counts are cleared.
            if (dt.KCD_Data.ADA_Counts.OEC > 0)
                dt.statusElevatedCount.Foreground = Brushes.Red;
            else
                dt.statusElevatedCount.Foreground = Brushes.Black;
            if (dt.KCD_Data.ADA_Counts.OAC > 0)
                dt.statusAccessibleCount.Foreground = Brushes.Red;
            else
                dt.statusAccessibleCount.Foreground = Brushes.Black;
            if (dt.KCD_Data.ADA_Counts.ORC > 0)
                dt.statusRampAccessibleCount.Foreground = Brushes.Red;
            else
                dt.statusRampAccessibleCount.Foreground = Brushes.Black;
            if (dt.KCD_Data.ADA_Counts.OGC > 0)
                dt.statusGroundCount.Foreground = Brushes.Red;
            else
                dt.statusGroundCount.Foreground = Brushes.Black;
            if (dt.KCD_Data.ADA_Counts.OTC > 0)
                dt.statusGroundTypes.Foreground = Brushes.Red;
            else
                dt.statusGroundTypes.Foreground = Brushes.Black;

            // Errors are recomputed only while the show-errors toggle is checked; a null IsChecked
            // counts as unchecked.
            if (dt.btnShowErrors.IsChecked.GetValueOrDefault())
                dt.DesignPanel.UpdateErrors();

            // Passing false means the child-capacity and fall-height lookup table on MainWindow is
            // used as it stands and is not reloaded from SQL.
            RefreshDimensions(dt, false);
            UpdateLibraryLabel(dt);

            if (TimeTest)
            {
                stopwatch.Stop();
                double time = Math.Round(stopwatch.Elapsed.TotalSeconds, 2);
                Console.WriteLine(string.Format("RefreshStructure completed in {0} seconds", time));
            }
        }

        /// <summary>
        /// For any product type other than "STRUCTURE" (compared in upper case), this hides the
        /// theme-parts tree and sets a fixed header for each of four known types; an unrecognised
        /// type leaves both the header and the tree unchanged. For structures the header names the
        /// system type, e.g. "R5 Components", and the tree visibility is not touched. ProductType
        /// must be non-null, or ToUpper throws.
        /// </summary>
        public static void UpdateLibraryLabel(DesignTab designTab)
        {
            if (designTab.KCD_Data.ProductType.ToUpper() != "STRUCTURE")
            {
                if (designTab.KCD_Data.ProductType.ToUpper() == "FREESTANDING")
                {
                    designTab.trvLibraryThemeParts.Visibility = Visibility.Collapsed;
                    designTab.LibraryHeader.Content = string.Format("Freestanding Items");
                }

                if (designTab.KCD_Data.ProductType.ToUpper() == "SWINGS")
                {
                    designTab.trvLibraryThemeParts.Visibility = Visibility.Collapsed;
                    designTab.LibraryHeader.Content = string.Format("Swings");
                }

                if (designTab.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT")
                {
                    designTab.trvLibraryThemeParts.Visibility = Visibility.Collapsed;
                    designTab.LibraryHeader.Content = string.Format("Fitness Equipment");
                }

                if (designTab.KCD_Data.ProductType.ToUpper() == "SITE_FURNISHINGS")
                {
                    designTab.trvLibraryThemeParts.Visibility = Visibility.Collapsed;
                    designTab.LibraryHeader.Content = string.Format("Site Furnishings");
                }
            }
            else
            {
                // A TreeViewMode other than the two handled cases leaves the header text
                // unchanged.
                switch (designTab.TreeViewMode)
                {
                    case LibraryMode.LibraryOnly:
                        designTab.LibraryHeader.Content = string.Format("{0} Components", designTab.KCD_Data.SystemType);
                        break;

                    case LibraryMode.LibraryAndThemeParts:
                        designTab.LibraryHeader.Content = string.Format("{0} Theme Components", designTab.KCD_Data.SystemType);
                        break;
                }
            }
        }
        /// <summary>
        /// This calculates the ADA counts
        /// </summary>
        public static void CalculateADAcounts(DesignTab dt)
        {
            // Counts the elevated, ground, accessible and ramp-accessible events and the ground
            // types on the panel. It then derives the required numbers from the elevated total and
            // writes "have (required)" strings to the status bar. The band table is repeated in
            // CalculateReqADAcounts, so a change to one table needs the same change in the other.
            double ReqElevatedEvents = 0; //Could be CC for CSA
            double ReqGroundLevelEvents = 0;
            double ReqGroundTypes = 0;
            double IncRampAccessEvents = 0;
            int NoSingleUniqueItems = 0;
            // UniqueItemList is rebuilt on each call. Its entries are file names with every digit
            // and hyphen stripped, so "Slide-12" and "Slide-14" both become "Slide" and count as
            // one item.
            dt.UniqueItemList.Clear();
            List<Component2D> Events = dt.DesignPanel.FindAllEvents().ToList();
            string name = string.Empty;
            foreach (Component2D element in Events)
            {
                //Remove version number
                if (!dt.UniqueItemList.Contains(Regex.Replace(element.FileName, @"[\d-]", string.Empty)))
                    dt.UniqueItemList.Add(Regex.Replace(element.FileName, @"[\d-]", string.Empty));
            }
            dt.KCD_Data.ADA_Counts.EC = 0;
            dt.KCD_Data.ADA_Counts.GC = 0;
            foreach (Component2D Comp in Events)
            {
                // Components with an empty EventType are ignored. An EC or GC other than -1 is an
                // explicit count and is added as given. A value of -1 falls back to adding 1 when
                // EventType is "ELEVATED" or "GROUND" respectively.
                if (Comp.EventType != string.Empty)
                {
                    if (Comp.EC != -1)
                        dt.KCD_Data.ADA_Counts.EC += Comp.EC;
                    else if (Comp.EventType.ToUpper() == "ELEVATED")
                    {
                        dt.KCD_Data.ADA_Counts.EC += 1;
                    }

                    if (Comp.GC != -1)
                        dt.KCD_Data.ADA_Counts.GC += Comp.GC;
                    else if (Comp.EventType.ToUpper() == "GROUND")
                    {
                        dt.KCD_Data.ADA_Counts.GC += 1;
                    }
                }
            }
            // Every requirement below derives from ReqElevatedEvents, which is the counted EC plus
            // OEC.
            ReqElevatedEvents = dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC;
            dt.statusElevatedCount.Text = (dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC) + " Elevated";
            // A quarter of the elevated total, rounded up, gives the ramp-accessible requirement;
            // e.g. 9 elevated gives ceil(2.25) = 3. This requirement is displayed only from 20
            // elevated events upward.
            IncRampAccessEvents = Math.Ceiling(ReqElevatedEvents * .25);
            // Bands of elevated events set the ground-level events and ground types. 2–4 gives 1
            // and 1, 5–7 gives 2 and 2, 8–10 gives 3 and 3, 11–19 gives 4 to 6 with 3 types, and
            // 20–25 gives 7 or 8 with 4 types. A total of 0 or 1 leaves both at 0. The checks use
            // exact equality, so only whole-number totals match a band.
            if (ReqElevatedEvents == 2 || ReqElevatedEvents == 3 || ReqElevatedEvents == 4)
            {
                ReqGroundLevelEvents = 1;
                ReqGroundTypes = 1;
            }
            if (ReqElevatedEvents == 5 || ReqElevatedEvents == 6 || ReqElevatedEvents == 7)
            {
                ReqGroundLevelEvents = 2;
                ReqGroundTypes = 2;
            }
            if (ReqElevatedEvents == 8 || ReqElevatedEvents == 9 || ReqElevatedEvents == 10)
            {
                ReqGroundLevelEvents = 3;
                ReqGroundTypes = 3;
            }

            if (ReqElevatedEvents == 11 || ReqElevatedEvents == 12 || ReqElevatedEvents == 13)
            {
                ReqGroundLevelEvents = 4;
                ReqGroundTypes = 3;
            }
            if (ReqElevatedEvents == 14 || ReqElevatedEvents == 15 || ReqElevatedEvents == 16)
            {
                ReqGroundLevelEvents = 5;
                ReqGroundTypes = 3;
            }
            if (ReqElevatedEvents == 17 || ReqElevatedEvents == 18 || ReqElevatedEvents == 19)
            {
                ReqGroundLevelEvents = 6;
                ReqGroundTypes = 3;
            }
            if (ReqElevatedEvents == 20 || ReqElevatedEvents == 21 || ReqElevatedEvents == 22)
            {
                ReqGroundLevelEvents = 7;
                ReqGroundTypes = 4;
            }
            if (ReqElevatedEvents == 23 || ReqElevatedEvents == 24 || ReqElevatedEvents == 25)
            {
                ReqGroundLevelEvents = 8;
                ReqGroundTypes = 4;
            }
            if (ReqElevatedEvents > 25)
            {
                // The overflow term uses ReqElevatedEvents (EC + OEC). Example: 31 gives
                // (31-25)/3 = 2, so 8 + 2 = 10 ground-level events; 26 gives ceil(0.33) = 1, so 9.
                double extra = (ReqElevatedEvents - 25) / 3.0;
                ReqGroundLevelEvents = 8 + Math.Ceiling(extra);
                // Above 25 elevated events the ground-type requirement is fixed at 5, however
                // large the design.
                ReqGroundTypes = 5;
            }

            // Each accessible event adds its EC when that is set, and 1 when EC is -1.
            dt.KCD_Data.ADA_Counts.AC = 0;
            var acc = dt.DesignPanel.FindAccessibleEvents();
            foreach (Component2D Comp in acc)
            {
                if (Comp.EC != -1)
                    dt.KCD_Data.ADA_Counts.AC += Comp.EC;
                else
                    dt.KCD_Data.ADA_Counts.AC += 1;
            }

            // The requirement is half the elevated total rounded up; e.g. 7 elevated needs
            // ceil(3.5) = 4. The text shows AC+OAC first, with the requirement in brackets.
            double ReqAccessibleEvents = Math.Ceiling(ReqElevatedEvents / 2);
            dt.statusAccessibleCount.Text = (dt.KCD_Data.ADA_Counts.AC + dt.KCD_Data.ADA_Counts.OAC) + " (" + ReqAccessibleEvents + ") Accessible";
            // RC is a plain count of ramp-accessible events, without the EC weighting used for AC.
            dt.KCD_Data.ADA_Counts.RC = dt.DesignPanel.FindRampAccessibleEvents().Count();
            // From 20 elevated events upward, a nonzero RRC replaces the computed ramp
            // requirement.
            if (ReqElevatedEvents >= 20)
            {
                if (dt.KCD_Data.ADA_Counts.RRC != 0)
                    IncRampAccessEvents = dt.KCD_Data.ADA_Counts.RRC;
                dt.statusRampAccessibleCount.Text = (dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC) + " (" + IncRampAccessEvents + ") Ramp Accessible";
            }
            else
            {
                dt.statusRampAccessibleCount.Text = (dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC) + " Ramp Accessible";
            }
            // The ground requirements drop to 0 when ramp-accessible events cover at least half of
            // the elevated total and there are 3 or more distinct stripped names. For example, 10
            // elevated events with 5 ramp-accessible events and 3 unique items qualify.
            var per50 = ReqElevatedEvents * 0.5;
            if (per50 <= dt.KCD_Data.ADA_Counts.RC)
            {
                if (dt.UniqueItemList.Count >= 3)
                {
                    ReqGroundLevelEvents = 0;
                    ReqGroundTypes = 0;
                }
            }
            (int, List<string>) GroundTypes = dt.DesignPanel.FindGroundTypesCount();
            int TC = GroundTypes.Item1;
            dt.KCD_Data.ADA_Counts.TC = TC + NoSingleUniqueItems;
            string FormattedGroundTypes = string.Format("Ground Types:\n------------------------\n");
            // Builds a tooltip that lists each non-null name under a header, separated by
            // newlines, with no newline after an entry equal to the list's last item. Contains is
            // a substring test, so a name already found inside the text built so far is not added
            // again. If the list's last item is null, no names are added and only the header
            // remains.
            foreach (string GT in GroundTypes.Item2)
            {
                if (GT == null)
                    continue;
                if (!FormattedGroundTypes.Contains(GT) && GroundTypes.Item2.Last() != null)
                    FormattedGroundTypes += GroundTypes.Item2.Last() != GT ? string.Format("{0}\n", GT) : string.Format("{0}", GT);
            }
            // An empty list sets the tooltip to null instead of showing a bare header.
            if (GroundTypes.Item2.Count == 0)
                FormattedGroundTypes = string.Empty;
            if (FormattedGroundTypes != string.Empty)
                dt.statusGroundTypes.ToolTip = FormattedGroundTypes;
            else
                dt.statusGroundTypes.ToolTip = null;

            // This test compares halves rounded up. With an elevated total of 6, RC 3 gives 2 >=
            // 3, which fails, and RC 5 gives 3 >= 3, which removes both ground requirements. When
            // the test fails, a nonzero RGC or RTC replaces the computed requirement.
            if (Math.Ceiling(Convert.ToDouble(dt.KCD_Data.ADA_Counts.RC) / 2) >= Math.Ceiling(Convert.ToDouble(dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC) / 2))
            {
                ReqGroundLevelEvents = 0;
                ReqGroundTypes = 0;
            }
            else
            {
                if (dt.KCD_Data.ADA_Counts.RGC != 0)
                    ReqGroundLevelEvents = dt.KCD_Data.ADA_Counts.RGC;
                if (dt.KCD_Data.ADA_Counts.RTC != 0)
                    ReqGroundTypes = dt.KCD_Data.ADA_Counts.RTC;
            }

            // Each ground label shows the count, including its O-prefixed part, then the
            // requirement, e.g. "3/(4) Ground".
            dt.statusGroundCount.Text = (dt.KCD_Data.ADA_Counts.GC + dt.KCD_Data.ADA_Counts.OGC) + "/(" + ReqGroundLevelEvents + ") Ground";
            dt.statusGroundTypes.Text = (dt.KCD_Data.ADA_Counts.TC + dt.KCD_Data.ADA_Counts.OTC) + "/(" + ReqGroundTypes + ") Ground Types";
        }

        /// <summary>
        /// Resets the five counted fields to 0 and shows "-" placeholders. The O-prefixed fields
        /// are not reset, so the colour checks in RefreshStructure still read them.
        /// </summary>
        public static void ClearADAcounts(DesignTab dt)
        {
            dt.KCD_Data.ADA_Counts.EC = 0;
            dt.statusElevatedCount.Text = "- Elevated";
            dt.KCD_Data.ADA_Counts.AC = 0;
            dt.statusAccessibleCount.Text = "- Accessible";
            dt.KCD_Data.ADA_Counts.RC = 0;
            dt.statusRampAccessibleCount.Text = "- Ramp Accessible";
            dt.KCD_Data.ADA_Counts.GC = 0;
            dt.statusGroundCount.Text = "- Ground";
            dt.KCD_Data.ADA_Counts.TC = 0;
            dt.statusGroundTypes.Text = "- Ground Types";
        }

        /// <summary>
        /// Takes the selected use zones, ASTM or CSA by project setting, unions their outlines, and
        /// divides the bounding box by 12 to get feet for ConvertFeetToArchitectural. For example,
        /// a union 300 high and 240 wide gives length 25 and width 20; length comes from the
        /// vertical extent.
        /// </summary>
        public static void CalculateUseZoneDims(DesignTab designTab, out double length, out double width)
        {
            List<UseZone> useZones = new List<UseZone>();
            if (ProjectProperties.Instance.ASTMUseZone)
                useZones = designTab.DesignPanel.GetSelectUseZones("ASTM", false, false);
            else
                useZones = designTab.DesignPanel.GetSelectUseZones("CSA", false, false);
            // The Path starts with null Data. The first union is taken against that null, and each
            // later zone is folded into the running CombinedGeometry. With no zones, Data stays
            // null and both outputs are 0.
            Path p = new Path();

            foreach (UseZone useZone in useZones)
            {
                Rect myRect1 = useZone.Path.Data.Bounds;
                CombinedGeometry combinedGeo = new CombinedGeometry(GeometryCombineMode.Union, p.Data, useZone.Path.Data);
                p.Data = combinedGeo;
            }

            // Both outputs are set before Bounds is read, so they are assigned on every path,
            // including when reading the bounds throws.
            try
            {
                length = 0;
                width = 0;
                if (p.Data != null)
                {
                    length = p.Data.Bounds.Height / 12;
                    width = p.Data.Bounds.Width / 12;
                }
            }
            catch (Exception)
            {
                length = 0;
                width = 0;
            }
        }

        /// <summary>
        /// Uses the same union and divide-by-12 steps as CalculateUseZoneDims; the only difference
        /// is passing true as the second GetSelectUseZones argument.
        /// </summary>
        public static void CalculateSiteDims(DesignTab dt, out double length, out double width)
        {
            List<UseZone> useZones = new List<UseZone>();
            if (ProjectProperties.Instance.ASTMUseZone)
                useZones = dt.DesignPanel.GetSelectUseZones("ASTM", true, false);
            else
                useZones = dt.DesignPanel.GetSelectUseZones("CSA", true, false);
            Path p = new Path();

            foreach (UseZone useZone in useZones)
            {
                Rect myRect1 = useZone.Path.Data.Bounds;
                CombinedGeometry combinedGeo = new CombinedGeometry(GeometryCombineMode.Union, p.Data, useZone.Path.Data);
                p.Data = combinedGeo;
            }

            try
            {
                length = 0;
                width = 0;
                if (p.Data != null)
                {
                    length = p.Data.Bounds.Height / 12;
                    width = p.Data.Bounds.Width / 12;
                }
            }
            catch (Exception)
            {
                length = 0;
                width = 0;
            }
        }

        /// <summary>
        /// Stores the use-zone length and width on KCD_Data, the 3D model extents as W, L and H,
        /// and the child capacity and maximum fall height. It then writes one status line, e.g. "CC
        /// 12  MFH 6 | W 120  L 240  H 96 | UZ: …". An exception is only logged, and the status
        /// text may be left cleared.
        /// </summary>
        public static void RefreshDimensions(DesignTab dt, bool RefreshPricing)
        {

            try
            {
                double correction = 1;
                CalculateUseZoneDims(dt, out double length, out double width);
                dt.KCD_Data.UseZoneLength = (length * correction);
                dt.KCD_Data.UseZoneWidth = (width * correction);

                dt.statusDims.Text = "";

                dt.statusDims.FontWeight = FontWeights.Normal;
                dt.statusDims.Foreground = Brushes.Black;

                string widthUZ = Utilities.Utilities.ConvertFeetToArchitectural(dt.KCD_Data.UseZoneWidth, isUseZone: true);
                string lengthUZ = Utilities.Utilities.ConvertFeetToArchitectural(dt.KCD_Data.UseZoneLength, isUseZone: true);

                // Height adds ExtentsModelsCorrection to the Y extent; width is the X extent and
                // length the Z extent.
                Size3D size = dt.ViewPort3d.ExtentsModels.Size;
                double h = size.Y +
                        dt.ViewPort3d.ExtentsModelsCorrection;

                dt.KCD_Data.W = size.X;
                dt.KCD_Data.L = size.Z;
                dt.KCD_Data.H = h;

                // CC and MFH appear unrounded in the text, while W, L and H are rounded to whole
                // numbers.
                CalculateChildCapacityandFallHeight(dt, RefreshPricing, out double CC, out double MFH);
                string textCCMFH = string.Format("CC {0}  MFH {1}", CC, MFH);
                string textWLH = String.Format("W {0}  L {1}  H {2}", Math.Round(size.X, 0), Math.Round(size.Z, 0), Math.Round(h, 0));
                dt.statusDims.Text = string.Format("{3} | {2} | UZ: {0} x {1}", widthUZ.Trim(), lengthUZ.Trim(), textWLH, textCCMFH);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Sums child capacity and finds the highest fall height over the components found by
        /// PartNumber in MainWindow.CompExtDictionary; components missing from it add nothing. Any
        /// exception is swallowed, leaving the outputs at their partial values and KCD_Data
        /// unchanged.
        /// </summary>
        public static void CalculateChildCapacityandFallHeight(DesignTab dt, bool RefreshPricing, out double CC, out double MFH)
        {
            CC = 0;
            MFH = 0;
            try
            {
                // With RefreshPricing set, the table is reloaded from the pricing table named in
                // PDU. Otherwise the dictionary already on MainWindow is used; if none is loaded,
                // the lookup throws into the silent catch and both results stay 0.
                if (RefreshPricing)
                {
                    dt.MainWindow.CompExtDictionary = SQL_Quavivan.GetChildCapFallHeight(PDU.Instance.PlayDesignerPricingTable);
                    // A null lookup is retried once; if it is still null, the dictionary is left
                    // empty.
                    if (dt.MainWindow.CompExtDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        dt.MainWindow.CompExtDictionary = SQL_Quavivan.GetChildCapFallHeight(PDU.Instance.PlayDesignerPricingTable) ?? new Dictionary<string, PlayDesignerPricingExt>();
                    }
                }
                foreach (object element in dt.DesignPanel.Children)
                {
                    if (element is Component2D)
                    {
                        Component2D c2d = element as Component2D;
                        if (dt.MainWindow.CompExtDictionary.TryGetValue(c2d.PartNumber, out var compExtDictionary))
                        {
                            string ChildCapStr = compExtDictionary.ChildCap;

                            // "0" and "NA" are skipped, and any other text that fails to parse
                            // adds 0. Each component counts once plus its QtyOverride, so ChildCap
                            // "5" with QtyOverride 2 adds 15.
                            if (ChildCapStr != "0" && ChildCapStr != "NA")
                            {
                                _ = double.TryParse(ChildCapStr, out var ChildCapVal);
                                CC += ChildCapVal * (1 + c2d.QtyOverride);
                            }

                            // These reads use the same dictionary entry that TryGetValue returned
                            // above.
                            string FallHeightStr = dt.MainWindow.CompExtDictionary[c2d.PartNumber].FallHeight;
                            string FallHeightAdjStr = dt.MainWindow.CompExtDictionary[c2d.PartNumber].FallHeightAdj;

                            // A numeric FallHeight gives a candidate of the value plus
                            // FallHeightAdj. "AUTO" uses the component's DesignHeight plus the
                            // adjustment, so DesignHeight 72 with adjustment "-6" gives 66. An
                            // adjustment that is null, empty, "0" or unparseable counts as 0. MFH
                            // keeps the largest candidate, starting from 0.
                            _ = double.TryParse(FallHeightStr, out var FallHeightVal);
                            if (FallHeightStr.ToUpper() != "AUTO")
                            {
                                double AdjustmentVal = 0;
                                if (FallHeightAdjStr != null && FallHeightAdjStr != string.Empty && FallHeightAdjStr != "0")
                                {
                                    _ = double.TryParse(FallHeightAdjStr, out AdjustmentVal);
                                }
                                if (MFH < FallHeightVal + AdjustmentVal)
                                    MFH = FallHeightVal + AdjustmentVal;
                            }
                            else
                            {
                                double AdjustmentVal = 0;
                                if (FallHeightAdjStr != null && FallHeightAdjStr != string.Empty && FallHeightAdjStr != "0")
                                {
                                    _ = double.TryParse(FallHeightAdjStr, out AdjustmentVal);
                                }
                                if (MFH < c2d.DesignHeight + AdjustmentVal)
                                    MFH = c2d.DesignHeight + AdjustmentVal;
                            }
                        }
                    }
                }
                dt.KCD_Data.CC = CC;
                dt.KCD_Data.MFH = MFH;

            }
            catch
            {
            }
        }

        /// <summary>
        /// Computes the same child-capacity sum as above, but keys the lookup by FileName instead
        /// of PartNumber. It does not reload the table or write KCD_Data, and exceptions leave CC
        /// at its partial value.
        /// </summary>
        public static void CalculateChildCapacity(DesignTab dt, out double CC)
        {
            CC = 0;
            try
            {
                foreach (object element in dt.DesignPanel.Children)
                {
                    if (element is Component2D)
                    {
                        Component2D c2d = element as Component2D;
                        if (dt.MainWindow.CompExtDictionary.ContainsKey(c2d.FileName))
                        {
                            string ChildCapStr = dt.MainWindow.CompExtDictionary[c2d.FileName].ChildCap;

                            if (ChildCapStr != "0" && ChildCapStr != "NA")
                            {
                                _ = double.TryParse(ChildCapStr, out var ChildCapVal);
                                CC += ChildCapVal * (1 + c2d.QtyOverride);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks components up by FileName. A numeric FallHeight is compared without FallHeightAdj,
        /// while "AUTO" uses DesignHeight plus the adjustment. The maximum is only returned, not
        /// stored on KCD_Data.
        /// </summary>
        public static void CalculateMaxFallHeight(DesignTab dt, out double MFH)
        {
            MFH = 0;
            try
            {
                foreach (object element in dt.DesignPanel.Children)
                {
                    if (element is Component2D)
                    {
                        Component2D c2d = element as Component2D;
                        if (dt.MainWindow.CompExtDictionary.ContainsKey(c2d.FileName))
                        {
                            string FallHeightStr = dt.MainWindow.CompExtDictionary[c2d.FileName].FallHeight;
                            string FallHeightAdjStr = dt.MainWindow.CompExtDictionary[c2d.FileName].FallHeightAdj;

                            _ = double.TryParse(FallHeightStr, out var FallHeightVal);
                            if (FallHeightStr.ToUpper() != "AUTO")
                            {
                                if (MFH < FallHeightVal)
                                    MFH = FallHeightVal;
                            }
                            else
                            {
                                double AdjustmentVal = 0;
                                if (FallHeightAdjStr != null && FallHeightAdjStr != string.Empty && FallHeightAdjStr != "0")
                                {
                                    _ = double.TryParse(FallHeightAdjStr, out AdjustmentVal);
                                }
                                if (MFH < c2d.DesignHeight + AdjustmentVal)
                                    MFH = c2d.DesignHeight + AdjustmentVal;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the required counts (REC, RAC, RRC, RGC, RTC) in a new ADACountsType, using the
        /// same band table as CalculateADAcounts. It also overwrites EC, AC, RC, GC and TC on
        /// KCD_Data with plain counts, without EC or GC weighting, and changes no status text.
        /// </summary>
        public static ADACountsType CalculateReqADAcounts(DesignTab dt)
        {
            double ReqElevatedEvents;//Could be CC for CSA
            double ReqGroundLevelEvents = 0;
            double ReqGroundTypes = 0;
            double IncRampAccessEvents;
            ADACountsType ACI = new ADACountsType();
            dt.UniqueItemList.Clear();
            List<Component2D> Events = dt.DesignPanel.FindAllEvents().ToList();
            Dictionary<string, int> IdenticalItems = new Dictionary<string, int>();
            foreach (Component2D element in Events)
            {
                if (IdenticalItems.ContainsKey(element.FileName))
                    IdenticalItems[element.FileName] = IdenticalItems[element.FileName] + 1;
                else
                    IdenticalItems.Add(element.FileName, 1);
            }
            foreach (Component2D element in Events)
            {
                //Remove version number
                if (!dt.UniqueItemList.Contains(Regex.Replace(element.FileName, @"[\d-]", string.Empty)))
                    dt.UniqueItemList.Add(Regex.Replace(element.FileName, @"[\d-]", string.Empty));
            }
            // Elevated events here are all events that are not ground-level; e.g. 12 events with 4
            // ground-level give EC 8.
            dt.KCD_Data.ADA_Counts.EC = Events.Count() - dt.DesignPanel.FindGroundLevelEvents().Count();
            ReqElevatedEvents = dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC;
            // REC and RAC are both half the elevated total rounded up, e.g. 8 gives 4 and 9 gives
            // 5.
            ACI.REC = Convert.ToInt32(Math.Ceiling(ReqElevatedEvents / 2));

            IncRampAccessEvents = Math.Ceiling(ReqElevatedEvents * .25);

            if (ReqElevatedEvents == 2 || ReqElevatedEvents == 3 || ReqElevatedEvents == 4)
            {
                ReqGroundLevelEvents = 1;
                ReqGroundTypes = 1;
            }
            if (ReqElevatedEvents == 5 || ReqElevatedEvents == 6 || ReqElevatedEvents == 7)
            {
                ReqGroundLevelEvents = 2;
                ReqGroundTypes = 2;
            }
            if (ReqElevatedEvents == 8 || ReqElevatedEvents == 9 || ReqElevatedEvents == 10)
            {
                ReqGroundLevelEvents = 3;
                ReqGroundTypes = 3;
            }

            if (ReqElevatedEvents == 11 || ReqElevatedEvents == 12 || ReqElevatedEvents == 13)
            {
                ReqGroundLevelEvents = 4;
                ReqGroundTypes = 3;
            }
            if (ReqElevatedEvents == 14 || ReqElevatedEvents == 15 || ReqElevatedEvents == 16)
            {
                ReqGroundLevelEvents = 5;
                ReqGroundTypes = 3;
            }
            if (ReqElevatedEvents == 17 || ReqElevatedEvents == 18 || ReqElevatedEvents == 19)
            {
                ReqGroundLevelEvents = 6;
                ReqGroundTypes = 3;
            }
            if (ReqElevatedEvents == 20 || ReqElevatedEvents == 21 || ReqElevatedEvents == 22)
            {
                ReqGroundLevelEvents = 7;
                ReqGroundTypes = 4;
            }
            if (ReqElevatedEvents == 23 || ReqElevatedEvents == 24 || ReqElevatedEvents == 25)
            {
                ReqGroundLevelEvents = 8;
                ReqGroundTypes = 4;
            }
            if (ReqElevatedEvents > 25)
            {
                double extra = (ReqElevatedEvents - 25) / 3.0;
                ReqGroundLevelEvents = 8 + Math.Ceiling(extra);
                ReqGroundTypes = 5;
            }

            dt.KCD_Data.ADA_Counts.AC = dt.DesignPanel.FindAccessibleEvents().Count();
            ACI.RAC = Convert.ToInt32(Math.Ceiling(ReqElevatedEvents / 2));
            dt.KCD_Data.ADA_Counts.RC = dt.DesignPanel.FindRampAccessibleEvents().Count();
            // update required ramp
            if (ReqElevatedEvents >= 20)
            {
                // RRC is a quarter of the elevated total rounded up, set only from 20 elevated
                // events upward; e.g. 22 gives ceil(5.5) = 6, and below 20 it is 0.
                ACI.RRC = Convert.ToInt32(IncRampAccessEvents);

            }
            else
            {
                ACI.RRC = 0;
            }
            // Only the half-ramp-accessible waiver with 3 or more unique names applies here. The
            // rounded-halves comparison and the RGC/RTC substitution from CalculateADAcounts are
            // not applied.
            var per50 = ReqElevatedEvents * 0.5;
            if (per50 <= dt.KCD_Data.ADA_Counts.RC)
            {
                if (dt.UniqueItemList.Count >= 3)
                {
                    ReqGroundLevelEvents = 0;
                    ReqGroundTypes = 0;
                }
            }
            dt.KCD_Data.ADA_Counts.GC = dt.DesignPanel.FindGroundLevelEvents().Count();
            ACI.RGC = Convert.ToInt32(ReqGroundLevelEvents);
            dt.KCD_Data.ADA_Counts.TC = (dt.DesignPanel.FindGroundTypesCount().Item1);
            ACI.RTC = Convert.ToInt32(ReqGroundTypes);
            return ACI;

        }

        /// <summary>
        /// Uses xdoc when it is non-null, and otherwise loads filename from disk. Returns the
        /// Header attribute of each DesignTab element directly under the root, in document order. A
        /// DesignTab without a Header attribute makes .Value throw.
        /// </summary>
        public static List<string> GetDesignTabHeadersFromKCD(string filename, XDocument xdoc)
        {
            XDocument xml_doc = (xdoc == null) ? XDocument.Load(filename) : xdoc;
            List<string> Headers = new List<string>();

            var tabElements = from element in xml_doc.Root.Elements("DesignTab")
                              select element;


            foreach (var tabElement in tabElements)
            {
                Headers.Add(tabElement.Attribute("Header").Value);
            }
            return Headers;
        }
    }
}
