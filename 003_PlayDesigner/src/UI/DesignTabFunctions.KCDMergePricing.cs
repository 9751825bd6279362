/*
 * Loads DesignTabs from KCD files so they can be merged or added to a sales order, and works out
 * part prices, discounts and lead times from the shared ComponentPricing tables.
 * AddKCDToSalesOrder gets the chosen headers from MergeWindow. For each header,
 * LoadSalesOrderDesignTab reads the file, plain or decrypted, and GetDesignTabData turns the
 * matching DesignTab element into a DesignTabDataExt, checking its encrypted price and date locks
 * against the structure number. A structure that lacks either lock yields null, which the caller
 * reports and skips. The part price lookups fall back to 99999 when a part has no table price or
 * pricing is hidden, apart from the tool and fixed zero-price cases each one checks.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Settings;
using PlayDesigner.Utilities;
using PlayDesignerData;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions 
    {
        /// <summary>
        /// Returns the headers the user picked in MergeWindow. That is the whole MergeList when it
        /// has entries, otherwise a one-item list holding Selection, so the caller always gets at
        /// least one entry even when Selection is empty or null.
        /// </summary>
        public static List<string> AskUserWhichDesignTabsToMerge(List<string> DesignTabHeaders, string filename)
        {
            List<string> returnList = new List<string>();

            MergeWindow MergeWin = new MergeWindow(DesignTabHeaders, filename, "MERGE");
            MergeWin.ShowDialog();

            if (MergeWin.MergeList.Count > 0) return MergeWin.MergeList;
            else
            {
                returnList.Add(MergeWin.Selection);
                return returnList;
            }
        }

        /// <summary>
        /// Builds a map from each chosen DesignTab header to its loaded data, taking headers from
        /// MergeList or, when that is empty, from Selection alone. A header whose tab loads as null
        /// gets a stop message and is left out. Any exception, including a duplicate header in
        /// MergeList reaching Dictionary.Add, is written to the console and that header is skipped,
        /// so the result may be empty.
        /// </summary>
        public static Dictionary<string, DesignTabData> AddKCDToSalesOrder(MainWindow mw, List<string> DesignTabHeaders, string filename)
        {
            Dictionary<string, DesignTabData> returnDict = new Dictionary<string, DesignTabData>();

            MergeWindow MergeWin = new MergeWindow(DesignTabHeaders, filename, "ADDKCD");
            MergeWin.ShowDialog();

            if (MergeWin.MergeList.Count > 0)
            {
                foreach (string item in MergeWin.MergeList)
                {
                    try
                    {
                        // Null here covers both an unlocked structure and a header that no
                        // DesignTab in the file carries.
                        DesignTabData dtd = LoadSalesOrderDesignTab(mw, filename, item);
                        if (dtd != null)
                            returnDict.Add(item, dtd);
                        else
                            System.Windows.MessageBox.Show($"The selected DesignTab cannot be added to this Sales Order because the structure is unlocked. Only locked structures can be added to a Sales Order. Please send the KCD file containing structures you wish to lock to the Quavivan Design Department for Audit and Lock.", "Structure Unlocked", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error: {ex.Message}\n\n{ex.InnerException}");
                    }
                }
            }
            else
            {
                try
                {
                    // Same handling as the loop above, applied to the single selected header.
                    DesignTabData dtd = LoadSalesOrderDesignTab(mw, filename, MergeWin.Selection);
                    if (dtd != null)
                        returnDict.Add(MergeWin.Selection, dtd);
                    else
                        System.Windows.MessageBox.Show($"The selected DesignTab cannot be added to this Sales Order because the structure is unlocked. Only locked structures can be added to a Sales Order. Please send the KCD file containing structures you wish to lock to the Quavivan Design Department for Audit and Lock.", "Structure Unlocked", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error: {ex.Message}\n\n{ex.InnerException}");
                }
            }

            return returnDict;
        }

        /// <summary>
        /// Returns the data of the first top-level DesignTab whose Header attribute equals
        /// designtabname. It returns null when no DesignTab matches or when GetDesignTabData
        /// rejects the match. A DesignTab without a Header attribute throws while searching, and
        /// AddKCDToSalesOrder catches that.
        /// </summary>
        private static DesignTabData LoadSalesOrderDesignTab(MainWindow mw, string filename, string designtabname)
        {
            XDocument xdoc = null;

            List<string> Lines = PlayDesigner.Utilities.Utilities.ReadTxtListFromFile(filename);
            // The null check covers an empty file, and PadRight(5) keeps Substring from throwing
            // on a first line shorter than five characters.
            string firstSub = (Lines.FirstOrDefault() ?? string.Empty).PadRight(5).Substring(0, 5);
            // Files are told apart by their first five characters: only one whose first line
            // starts with "<?xml" is loaded as plain XML; anything else, an empty file or a first
            // line shorter than five characters as well, is treated as encrypted and decrypted
            // into memory, and loaded as plain XML when it does not decrypt.
            if (firstSub != "<?xml")
            {
                // The key for an encrypted file is itself stored encrypted and is decrypted with
                // the shared salt on every call.
                var pw = PlayDesigner.Utilities.Security.Decrypt("ENCRYPTED_KCD_PASSWORD_PLACEHOLDER", PlayDesigner.Utilities.SQL_Quavivan.Salt);
                xdoc = PlayDesigner.Utilities.AES.DecryptKCDToMemory(filename, pw) ?? XDocument.Load(filename);
            }
            else
                xdoc = XDocument.Load(filename);

            var root = xdoc.Root;

            // Only direct children of the root named DesignTab are searched, and the header must
            // match exactly, including case.
            var nativeXElements = from element in root.Elements("DesignTab") select element;
            foreach (var element in nativeXElements)
            {
                if (element.Attribute("Header").Value == designtabname)
                {
                    return GetDesignTabData(element);
                }
            }

            return null;
        }

        /// <summary>
        /// Converts one DesignTab element into a DesignTabDataExt in three passes: structure
        /// properties, then lock checks that compare against the StructureNumber read in the first
        /// pass, then header and thumbnail. A missing StructureProperties or DesignLock child, or a
        /// malformed count or price, throws to the caller. A Structure product without both locks
        /// returns null.
        /// </summary>
        public static DesignTabData GetDesignTabData(XElement designTabElement)
        {
            var returnData = new DesignTabDataExt();
            string LockState = string.Empty;
            string LockPrice = string.Empty;
            string LockDate = string.Empty;
            List<string> tmpLockPricing = new List<string>();
            Dictionary<string, string> tmpLockDate = new Dictionary<string, string>();
            string strModelLocked = string.Empty;
            string strProductType = string.Empty;

            Stopwatch stopwatch = new Stopwatch();
            // Timing runs only when the class-wide TimeTest flag is set, and the elapsed time is
            // printed just before returning.
            if (TimeTest)
            {
                stopwatch.Start();
            }

            string pw = "";

            var structures = designTabElement.Elements("StructureProperties");

            // First() throws InvalidOperationException when there is no StructureProperties child.
            // Only the first child's attributes are read, and attribute names not listed below are
            // ignored.
            foreach (var attribute in structures.First().Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "AgeRange":
                        returnData.AgeRange = attribute.Value;
                        break;
                    // ModelNumber and StructureNumber both fill StructureNumber, so when both are
                    // present the one later in attribute order wins.
                    case "ModelNumber":
                        returnData.StructureNumber = attribute.Value;
                        break;
                    case "StructureNumber":
                        returnData.StructureNumber = attribute.Value;
                        break;
                    case "SystemType":
                        returnData.SystemType = attribute.Value;
                        // The comparison ignores case, so "Round5" becomes "R5" and "round305"
                        // becomes "R35"; any other value keeps its original text.
                        if (returnData.SystemType.ToUpper() == "ROUND5") returnData.SystemType = "R5";
                        if (returnData.SystemType.ToUpper() == "ROUND305") returnData.SystemType = "R35";
                        break;
                    case "ProductType":
                        returnData.ProductType = attribute.Value;
                        break;
                    case "MountingType":
                        // The four exact spellings keep their name with a trailing underscore
                        // removed, e.g. "Surface_Mount_" becomes "Surface_Mount".
                        if (attribute.Value.ToString() == "In_Ground" || attribute.Value.ToString() == "In_Ground_"
                            || attribute.Value.ToString() == "Surface_Mount" || attribute.Value.ToString() == "Surface_Mount_")
                        {
                            if (attribute.Value.ToString().Substring(attribute.Value.ToString().Length - 1) == "_")
                                returnData.MountingType = attribute.Value.ToString().Substring(0, attribute.Value.ToString().Length - 1);
                            else
                                returnData.MountingType = attribute.Value.ToString();
                        }
                        else
                        {
                            // Any other value is classified by its first letter, ignoring case:
                            // "inground" gives In_Ground, "surface" gives Surface_Mount, and
                            // anything else, such as "Pole", gives In_Ground. An empty value makes
                            // Substring throw out of this method.
                            if (attribute.Value.ToString().Substring(0, 1).ToUpper() == "I")
                            {
                                returnData.MountingType = "In_Ground";
                            }
                            else if (attribute.Value.ToString().Substring(0, 1).ToUpper() == "S")
                            {
                                returnData.MountingType = "Surface_Mount";
                            }
                            else
                            {
                                returnData.MountingType = "In_Ground";
                            }
                        }
                        break;
                    case "UseZoneLength":
                        returnData.UseZoneLength = attribute.Value.ToString();
                        break;
                    case "UseZoneWidth":
                        returnData.UseZoneWidth = attribute.Value.ToString();
                        break;
                    case "ElevatedCount":
                        // Counts go through Convert.ToInt32, so a non-integer value throws
                        // FormatException out of this method; an absent attribute leaves the
                        // default count.
                        returnData.ADA_Counts.EC = Convert.ToInt32(attribute.Value);
                        break;
                    case "AccessibleCount":
                        returnData.ADA_Counts.AC = Convert.ToInt32(attribute.Value);
                        break;
                    case "RampAccessibleCount":
                        returnData.ADA_Counts.RC = Convert.ToInt32(attribute.Value);
                        break;
                    case "GroundCount":
                        returnData.ADA_Counts.GC = Convert.ToInt32(attribute.Value);
                        break;
                    case "TypeCount":
                        returnData.ADA_Counts.TC = Convert.ToInt32(attribute.Value);
                        break;
                    case "EC":  //OVERRIDES
                        returnData.ADA_Counts.OEC = Convert.ToInt32(attribute.Value);
                        break;
                    case "AC":
                        returnData.ADA_Counts.OAC = Convert.ToInt32(attribute.Value);
                        break;
                    case "RC":
                        returnData.ADA_Counts.ORC = Convert.ToInt32(attribute.Value);
                        break;
                    case "GC":
                        returnData.ADA_Counts.OGC = Convert.ToInt32(attribute.Value);
                        break;
                    case "TC":
                        returnData.ADA_Counts.OTC = Convert.ToInt32(attribute.Value);
                        break;
                    case "CollarCount":
                        returnData.CollarCount = Convert.ToInt32(attribute.Value);
                        break;
                    case "CollarCountR35":
                        returnData.CollarCountR35 = Convert.ToInt32(attribute.Value);
                        break;
                    case "DTD_HW2_Count":
                        returnData.DTD_HW2 = Convert.ToInt32(attribute.Value);
                        break;
                    case "DTD_HW3_Count":
                        returnData.DTD_HW3 = Convert.ToInt32(attribute.Value);
                        break;
                    case "EHW":
                        returnData.EHW_Count = Convert.ToInt32(attribute.Value);
                        break;
                    case "EHW_Override":
                        returnData.EHW_Count_Override = Convert.ToInt32(attribute.Value);
                        break;
                    case "PostMaterial":
                        returnData.PostMaterial = attribute.Value.ToString();
                        break;
                }
            }

            // First() requires a DesignLock child and only the first one is read. The price lock
            // and the date lock are judged independently of each other.
            var locks = designTabElement.Elements("DesignLock");
            bool valuefound = false;
            bool datefound = false;
            //Checks to see if Structure Number is in a Price Lock and Date Lock value.
            foreach (var attribute in locks.First().Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "LockValue":
                        string tmp = attribute.Value;
                        // Reset to "---" before decoding, so a blank, malformed or non-matching
                        // lock still leaves placeholder text.
                        returnData.LockPrice = "---";
                        tmpLockPricing = new List<string>();
                        if(tmp != string.Empty)
                        {
                            // The decrypted text must split on '~' into exactly five fields, price
                            // and model followed by three more; any other count is ignored. For
                            // example, "1250~ABC-1~a~b~c" with StructureNumber ABC-1 sets
                            // LockPrice from 1250 and marks the price lock as found.
                            tmpLockPricing = PlayDesigner.Utilities.Security.Decrypt(tmp, _Salt).Split('~').ToList();
                            if (tmpLockPricing.Count == 5)  //Added 29.07.2009 This skips locks that were blank.
                            {
                                double price;
                                if (tmpLockPricing[0] == null) price = 0;
                                else price = Convert.ToDouble(tmpLockPricing[0]);

                                string Model;
                                if (tmpLockPricing[1] == null) Model = "---";
                                else Model = tmpLockPricing[1];

                                string desc;
                                if (tmpLockPricing[2] == null) desc = "---";
                                else desc = tmpLockPricing[2];

                                string dept;
                                if (tmpLockPricing[3] == null) dept = "---";
                                else dept = tmpLockPricing[3];

                                string checkMM;
                                if (tmpLockPricing[4] == null) checkMM = "---";
                                else checkMM = tmpLockPricing[4];
                                // The lock counts only when its model field equals the structure
                                // number exactly.
                                if (Model == returnData.StructureNumber)
                                {
                                    returnData.LockPrice = price.ConvertToCurrencyText();
                                    valuefound = true;
                                }
                            }
                        }
                        break;
                    case "LockDate":
                        var tmp2 = attribute.Value;
                        returnData.LockDate = "---";
                        var tmpLockDate2 = new List<string>();
                        if (tmp2 != string.Empty)
                        {
                            // Same five-field layout as LockValue, except that the first field
                            // holds a date and time.
                            tmpLockDate2 = PlayDesigner.Utilities.Security.Decrypt(attribute.Value, _Salt).Split('~').ToList();
                            if (tmpLockDate2.Count == 5)  //Added 29.07.2009 This skips locks that were blank.
                            {
                                string date;
                                if (tmpLockDate2[0] == null) date = "---";
                                else date = tmpLockDate2[0].Split(' ')[0];

                                string Model;
                                if (tmpLockDate2[1] == null) Model = "---";
                                else Model = tmpLockDate2[1];

                                string desc;
                                if (tmpLockDate2[2] == null) desc = "---";
                                else desc = tmpLockDate2[2];

                                string dept;
                                if (tmpLockDate2[3] == null) dept = "---";
                                else dept = tmpLockDate2[3];

                                string checkMM;
                                if (tmpLockDate2[4] == null) checkMM = "---";
                                else checkMM = tmpLockDate2[4];

                                if (Model == returnData.StructureNumber)
                                {
                                    returnData.LockDate = date;
                                    datefound = true;
                                }
                            }
                        }
                        break;
                }
            }

            // A Structure needs both a matching price lock and a matching date lock, or null is
            // returned and the caller reports it as unlocked. Other product types are returned
            // either way, with LockState set accordingly.
            if (returnData.ProductType == "Structure")
            {
                if (valuefound & datefound)
                    returnData.LockState = "Locked";
                else
                {
                    returnData.LockState = "Unlocked";
                    return null;
                }
            }
            else
            {
                //Not A Structure Just A PathStructure or Site_Furnishings
                if (valuefound & datefound)
                    returnData.LockState = "Locked";
                else
                    returnData.LockState = "Unlocked";
            }


            string t = "DesignTab";
            try
            {
                // FirstAttribute is whichever attribute comes first on the element, not
                // necessarily Header. With no attributes it throws, the error is logged and Header
                // keeps its default.
                t = designTabElement.FirstAttribute.Value;
                returnData.Header = t;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            try
            {
                // Thumbnail problems, such as no ByteArray descendant or bad Base64, are logged
                // and leave ThumbnailByteArray unset without failing the load.
                var thumbnails = designTabElement.Elements("ThumbnailImage");
                if (thumbnails != null && thumbnails.Count() > 0)
                {
                    foreach (var attribute in thumbnails.First().Attributes())
                    {
                        switch (attribute.Name.LocalName)
                        {
                            case "ViewName":
                                LockDate = attribute.Value;
                                break;
                        }
                    }

                    // Takes the first attribute of the first ByteArray element under any
                    // ThumbnailImage and decodes its value from Base64.
                    var bytes = from barray in thumbnails.Descendants("ByteArray").Attributes() select barray;
                    returnData.ThumbnailByteArray = Convert.FromBase64String(bytes.First().Value);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            if (TimeTest)
            {
                stopwatch.Stop();
                // Seconds are rounded to two decimals, so 1.2345 s prints as 1.23.
                var time = Math.Round(stopwatch.Elapsed.TotalSeconds, 2);
                Console.WriteLine($"DesignTab Loaded in {time} seconds");
            }

            return returnData;
        }

        /// <summary>
        /// Returns every pricing override log entry whose CostCode equals costCode exactly, or an
        /// empty list when none match; the full log is fetched on each call.
        /// </summary>
        public static List<PricingOverride> GetMatchingRecordsFor(string costCode)
        {
            var master = SQL_Quavivan.GetPricingOverrideLog();
            var query = from item in master where item.CostCode == costCode select item;
            var returnList = new List<PricingOverride>();
            if (query.Count() > 0) returnList = query.ToList();
            return returnList;
        }

        #region Added In Order To Have Only One Function For Calculating Project Pricing

        /// <summary>
        /// Shows or hides the tab's price display, then returns the tab's price. That is zero when
        /// ShowPricing is off; otherwise it is the project price entry for the tab's structure
        /// number, or the tab's own computed price when the project has no such entry. Hidden keeps
        /// the controls' layout space, unlike Collapsed.
        /// </summary>
        public static double CalculatePricing(DesignTab dt, bool pricingVisible)
        {
            if (pricingVisible)
            {
                dt.PDPricingHStack.Visibility = Visibility.Visible;
                dt.statusPrice.Visibility = Visibility.Visible;
            }
            else
            {
                dt.PDPricingHStack.Visibility = Visibility.Hidden;
                dt.statusPrice.Visibility = Visibility.Hidden;
            }

            if (PDU.Instance.ShowPricing)
            {
                // The whole project price is recalculated from the main window on each call, with
                // entries keyed by structure number.
                var code = CalculateProjectPrice(dt.MainWindow);
                if (code.ContainsKey(dt.KCD_Data.StructureNumber))
                {
                    try
                    {
                        // A price in the entry's text box wins over the computed one: if the box
                        // converts to 1050 while price is 1000, 1050 is returned. Text that fails
                        // to convert is ignored and the computed price is used.
                        double testitem = StringHelper.Numbers.GetDoubleFromCurrency(code[dt.KCD_Data.StructureNumber].tb.Text);
                        if (testitem != code[dt.KCD_Data.StructureNumber].price)
                        {
                            return testitem;
                        }
                    }
                    catch { }

                    return code[dt.KCD_Data.StructureNumber].price;
                }
                else
                    return DesignTabFunctions.CalcualteDesignTabPrice(dt);
            }
            else
                return 0.00;
        }

        #endregion

        /// <summary>
        /// Looks up a part's list price. Part numbers containing "TOOL-" (case-sensitive) or either
        /// UC_METALUXE code (any case) cost zero. Otherwise the table price is used while
        /// ShowPricing is on, and 99999 comes back when the part is missing, pricing is hidden or
        /// an exception such as a null part number occurs.
        /// </summary>
        public static double GetPriceForPart(string partnumber)  
        {
            
            double price = 99999;
            try
            {
                if (partnumber.Contains("TOOL-")) return 0.00;
                if (partnumber.ToUpper().Contains("UC_METALUXE5K") || partnumber.ToUpper().Contains("UC_METALUXE10K")) return 0.00;
                if(ComponentPricing.ComponentPrices.ContainsKey(partnumber) && PDU.Instance.ShowPricing)
                    price = ComponentPricing.ComponentPrices[partnumber];
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetPriceForPart (Part Number) Error: {ex.Message}");
            }

            return price;
        }

        /// <summary>
        /// Same lookup for a placed component: the TOOLS family (any case) or a "TOOL-" part number
        /// costs zero. A missing price is logged, and 99999 is returned when no price is found,
        /// pricing is hidden or the component's fields are null.
        /// </summary>
        public static double GetPriceForPart(DesignTab dt, Component2D comp2d) 
        {
            double price = 99999;
            try
            {
                if (comp2d.Family.ToUpper() == "TOOLS" || comp2d.PartNumber.Contains("TOOL-")) return 0.00;

                if (ComponentPricing.ComponentPrices.ContainsKey(comp2d.PartNumber) && PDU.Instance.ShowPricing)
                {
                    price = ComponentPricing.ComponentPrices[comp2d.PartNumber];
                }
                else
                    Console.WriteLine($"Price not found for Part # {comp2d.PartNumber}");
                    
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetPriceForPart (Component2D) Error: {ex.Message}");
            }
            
            return price;
        }

        /// <summary>
        /// Returns the component's entry from the lead time table, or a new LeadTimes for tools,
        /// unknown parts and any exception. Lead times do not depend on ShowPricing.
        /// </summary>
        public static LeadTimes GetLeadTimeForPart(Component2D part)
        {
            try
            {
                if (part.Family.ToUpper() == "TOOLS" || part.PartNumber.Contains("TOOL-")) return new LeadTimes();
                if (ComponentPricing.ComponentLeadTimes.ContainsKey(part.PartNumber))
                    return ComponentPricing.ComponentLeadTimes[part.PartNumber];
                return new LeadTimes();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetLeadTimeForPart (Component2D) Error: {ex.Message}");
                return new LeadTimes();
            }
        }

        /// <summary>
        /// Works out a part's discount as its table discount times the dealer's adjustment, rounded
        /// to two decimals: 0.4 with an adjustment of 0.9 gives 0.36. Site furnishings (any case)
        /// use SFDiscountAdjustment and everything else uses DiscountAdjustment. The TOOLS family,
        /// parts with no table discount, hidden pricing and any exception all give 0.
        /// </summary>
        public static double GetDiscountForPart(string productType, Component2D comp2d, DesignTab dt)
        {
            double discount = 0D;
            try
            {
                if (comp2d.Family.ToUpper() == "TOOLS") discount = 0D;
                else
                {
                    if (ComponentPricing.ComponentDiscounts.ContainsKey(comp2d.PartNumber) && PDU.Instance.ShowPricing)
                    {
                        // When the dealer's company is listed in DistributorSettings, both
                        // adjustments are copied onto the shared DealerInformation instance before
                        // use, so this lookup also changes that state. An unlisted company keeps
                        // whatever adjustments it already had.
                        if (DistributorSettings.DistributorCompanies.ContainsKey(DealerInformation.Instance.CompanyName))
                        {
                            DealerInformation.Instance.DiscountAdjustment = DistributorSettings.DistributorCompanies[DealerInformation.Instance.CompanyName].DiscountAdjustment;
                            DealerInformation.Instance.SFDiscountAdjustment = DistributorSettings.DistributorCompanies[DealerInformation.Instance.CompanyName].SFDiscountAdjustment;
                        }
        
                        if (productType.ToUpper() != "SITE_FURNISHINGS")
                        {
                            discount = ComponentPricing.ComponentDiscounts[comp2d.PartNumber] * DealerInformation.Instance.DiscountAdjustment;
                            discount = Math.Round(discount, 2);
                        }
                        else
                        {
                            discount = ComponentPricing.ComponentDiscounts[comp2d.PartNumber] * DealerInformation.Instance.SFDiscountAdjustment;
                            discount = Math.Round(discount, 2);
                        }
                    }
                    else
                        Console.WriteLine($"Discount not found for part number {comp2d.PartNumber}");
                        
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetDiscountForPart (Component2D) Error: {ex.Message}");
            }
            return discount;
        }

        /// <summary>
        /// Same calculation as the Component2D overload, taking a family and part number instead; a
        /// null family throws inside the try and yields 0.
        /// </summary>
        public static double GetDiscountForPart(string productType, string family, string partNumber)
        {
            double discount = 0D;
            try
            {
                if (family.ToUpper() == "TOOLS") discount = 0D;
                else
                {
                    if (ComponentPricing.ComponentDiscounts.ContainsKey(partNumber) && PDU.Instance.ShowPricing)
                    {
                        if (DistributorSettings.DistributorCompanies.ContainsKey(DealerInformation.Instance.CompanyName))
                        {
                            DealerInformation.Instance.DiscountAdjustment = DistributorSettings.DistributorCompanies[DealerInformation.Instance.CompanyName].DiscountAdjustment;
                            DealerInformation.Instance.SFDiscountAdjustment = DistributorSettings.DistributorCompanies[DealerInformation.Instance.CompanyName].SFDiscountAdjustment;
                        }
        
                        if (productType.ToUpper() != "SITE_FURNISHINGS")
                        {
                            discount = ComponentPricing.ComponentDiscounts[partNumber] * DealerInformation.Instance.DiscountAdjustment;
                            discount = Math.Round(discount, 2);
                        }
                        else
                        {
                            discount = ComponentPricing.ComponentDiscounts[partNumber] * DealerInformation.Instance.SFDiscountAdjustment;
                            discount = Math.Round(discount, 2);
                        }
                    }
                    else
                        Console.WriteLine($"Discount not found for part number {partNumber}");
                        
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetDiscountForPart (Part Number) Error: {ex.Message}");
            }
            return discount;
        }

        /// <summary>
        /// While ShowPricing is on, returns the table price times a fixed adjustment of 1.0,
        /// rounded to five decimals. The table is checked before the tool test, so a "TOOL-" part
        /// (any case) costs zero only when it is missing from the table or pricing is hidden; other
        /// parts give 99999 in those cases.
        /// </summary>
        private static double GetPDAdjPrice(string partNumber, string RepAbbrev)
        {
            double adjustment = 1.0;

            if (ComponentPricing.ComponentPrices.ContainsKey(partNumber) && PDU.Instance.ShowPricing)
            {
                var temp = ComponentPricing.ComponentPrices[partNumber];
                return Math.Round(temp * adjustment, 5);
            }
            else if (partNumber.ToUpper().Contains("TOOL-"))
                return 0.00;
            else
                return 99999.00;
        }
    }
}
