/*
 * Builds the pages of a PDF project package and the priced bill of materials window from the open
 * design tabs. Most page builders read shared singletons such as TopViewStructures,
 * TopViewSiteInformation and PrintedViews3DInformation. They choose a PDFFunctions method by paper
 * size or by an index and return a List<PdfPage>, so a caller can join the lists in any order.
 * CreateBOMDocument flattens the parts of every DesignTab into one master list and slices it into
 * BOMPage tables for the PDF. CreateBOMDocumentForDisplay first refreshes each tab, then prices
 * its parts into BOMData and can show them in a modal BOMWindow. The remaining helpers count
 * components, compute event requirements and copy components for top-view output.
 */
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Utilities
{
    public class Output
    {
        public string ErrorMessage { get; set; }
        private FixedDocument _outputDocument = new FixedDocument();
        
        private readonly ObservableCollection<ViewInformation> _viewList = new ObservableCollection<ViewInformation>();
        
        private enum ExecutableType
        {
            Template,
            Image,
            Library
        }
        private ExecutableType _ExeType = ExecutableType.Library;

        private static PlayDesignerData.GlobalPlayDesignerConfigSettings _Global = new PlayDesignerData.GlobalPlayDesignerConfigSettings();
        /// <summary>
        /// Created once when the type is initialized. Because the constructor is private, Instance
        /// always hands out this same object, so every caller shares its instance fields.
        /// </summary>
        private static readonly Output _Instance = new Output();
        private static string ApplicationDataLocalPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private Output()
        {

        }

        public static Output Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Replaces the FixedDocument with a new empty one. A caller still holding the old
        /// reference keeps the old document and its pages.
        /// </summary>
        public void ClearOutputDocument()
        {
            _outputDocument = null;
            _outputDocument = new FixedDocument();
        }

        /// <summary>
        /// Wraps the single title page from PDFFunctions in a list, so this builder returns the
        /// same List&lt;PdfPage&gt; shape as the multi-page builders below.
        /// </summary>
        public List<PdfPage> TitlePageDocument(MainWindow _MainWindow, DateTime ServerTime, System.Drawing.Image image, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();
            outputPages.Add(PDFFunctions.CreateTitlePage(_MainWindow, ServerTime, image, document));
            return outputPages;
        }

        /// <summary>
        /// Returns one client letter page in a list, matching the List&lt;PdfPage&gt; shape of the
        /// other builders.
        /// </summary>
        public List<PdfPage> CreateClientLetterDocument(MainWindow _MainWindow, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();
            outputPages.Add(PDFFunctions.CreateClientLetter(_MainWindow, ServerTime, document));
            return outputPages;
        }

        /// <summary>
        /// Adds one cover page for each entry in ProjectOutput.Instance.CoverPageImages, passing
        /// the entry to the builder as key. An empty collection gives an empty list.
        /// </summary>
        public List<PdfPage> CreatePEMCoverPage(MainWindow _MainWindow, DateTime ServerTime, PdfDocument document, System.Drawing.Image image)
        {
            List<PdfPage> outputPages = new List<PdfPage>();
            foreach (var key in ProjectOutput.Instance.CoverPageImages)
            {
                outputPages.Add(PDFFunctions.CreateManualCoverPage(_MainWindow, ServerTime, key, document));
            }

            return outputPages;
        }

        /// <summary>
        /// Returns the design summary page from PDFFunctions as a one-page list.
        /// </summary>
        public List<PdfPage> CreateDesignSummaryDocument(MainWindow _MainWindow, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();
            outputPages.Add(PDFFunctions.CreateDesignSummary(_MainWindow, ServerTime, document));
            return outputPages;
        }

        /// <summary>
        /// Builds the paged bill of materials for the PDF. Any exception is shown in a message box,
        /// and the caller then gets whatever pages were added before the failure, which may be none.
        /// </summary>
        public List<PdfPage> CreateBOMDocument(MainWindow mw, ItemCollection designTabs, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();
            bool print = false;
            bool usePDFOutput = true;
            List<string> UniqueItems = new List<string>();

            try
            {
                // Create component list for view
                BOMInformation information = new BOMInformation();

                information.ProjectName = ProjectProperties.Instance.ProjectName;
                information.CustomerName = ProjectProperties.Instance.CustomerName;
                information.CustomerAddress = ProjectProperties.Instance.CustomerAddressLine1;

                // The city, state and zip line is filled only when none of the three equals
                // string.Empty; it is then formatted as "{city}, {state} {zip}". A null value
                // passes this test because null is not equal to string.Empty.
                if (ProjectProperties.Instance.CustomerAddressCity != string.Empty && ProjectProperties.Instance.CustomerAddressState != string.Empty && ProjectProperties.Instance.CustomerAddressZip != string.Empty)
                {
                    information.CustomerCityStateZip = string.Format("{0}, {1} {2}", ProjectProperties.Instance.CustomerAddressCity, ProjectProperties.Instance.CustomerAddressState, ProjectProperties.Instance.CustomerAddressZip);
                }
                else information.CustomerCityStateZip = String.Empty;

                information.CustomerPhone = ProjectProperties.Instance.CustomerAddressPhone;
                // Uses the local DateTime.Today and the current culture's short-date pattern, not
                // the ServerTime argument.
                information.CurrentDate = DateTime.Today.ToString("d");
                information.ProposalNumber = string.Format("Project# {0}", ProjectProperties.Instance.ProjectNumber);
                information.Year = DateTime.Today.Year.ToString();

                information.HeaderVisibility = "Visible";

                // Only DesignTab items contribute rows; any other kind of TabItem in designTabs is
                // passed over. For each tab the master list gets a header row, then collar rows,
                // then the tab's other parts.
                foreach (TabItem tabItem in designTabs)
                {
                    string header = string.Empty;
                    if (tabItem is DesignTab)
                    {
                        #region Header

                        BOMPart part = new global::PlayDesigner.Data_Structures.BOMPart();

                        DesignTab designTab = tabItem as DesignTab;
                        // Runs before the panel children are read, so orphaned post caps removed
                        // here are not counted below.
                        DesignTabFunctions.CleanupOrphanPostCaps(designTab, true, false, true);

                        // Parts is reset for every tab, so the copy loop at the end of this block
                        // moves only this tab's parts, while MasterPartsList keeps growing across
                        // all tabs.
                        information.Parts = new List<BOMPart>();

                        StackPanel headerStack = designTab.Header as StackPanel;
                        BOMPart headerPart = new BOMPart();
                        // Needs the tab header to be a StackPanel whose first child is a
                        // TextBlock. Any other header throws, and the catch below then ends the
                        // whole BOM.
                        header = ((headerStack.Children[0] as TextBlock).Text);
                        UniqueItems.Add(header);
                        headerPart.Item = header;
                        headerPart.Description = string.Empty;
                        // Count 0 and a blank description make this row a section title for the
                        // tab in the master list, not an orderable part.
                        headerPart.Count = 0;
                        information.MasterPartsList.Add(headerPart);
                        if (print) Console.WriteLine(string.Format("Adding part {0}", headerPart.Item));


                        // ComponentList keeps every Component2D except those with "TOOL-" in the
                        // part number or with "BERM_" or "BORDERTIMBER" in the upper-cased file
                        // name, sorted by part number. BorderItems keeps only the BORDERTIMBER
                        // ones. The "TOOL-" test is case-sensitive, while the file name tests are
                        // not.
                        var ComponentList = from child in designTab.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && !((child as Component2D).PartNumber.Contains("TOOL-")) && !((child as Component2D).FileName.ToUpper().Contains("BERM_")) && !((child as Component2D).FileName.ToUpper().Contains("BORDERTIMBER"))).OrderBy(child => (child as Component2D).PartNumber) select (child as Component2D);
                        var BorderItems = from child in designTab.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && !((child as Component2D).PartNumber.Contains("TOOL-")) && !((child as Component2D).FileName.ToUpper().Contains("BERM_")) && ((child as Component2D).FileName.ToUpper().Contains("BORDERTIMBER"))).OrderBy(child => (child as Component2D).PartNumber) select (child as Component2D);

                        foreach (Component2D element in ComponentList)
                        {
                            part = new BOMPart();
                            part.Count = 1;
                            // Item and Description come from the ComponentDataDictionary entry for
                            // the file name, not from the component's own PartNumber, so two
                            // variants that share one file name appear with the same item.
                            part.Description = ComponentDataDictionary.Instance[element.FileName].Name;
                            part.Item = ComponentDataDictionary.Instance[element.FileName].Partnumber;
                            part.Filename = element.FileName;
                            part.Price = 0;

                            if (designTab.KCD_Data.ProductType.ToUpper() == "SITE_FURNISHINGS")
                            {
                                // Price is set to 0 just above, so Math.Ceiling(0 × multiplier)
                                // gives 0 Points here for any multiplier. Product types other than
                                // the listed ones leave Points at its default.
                                part.Points = Math.Ceiling(part.Price * mw.PlayDesignerVersion.SiteFurnishings_Multiplier);
                            }
                            else if (designTab.KCD_Data.ProductType.ToUpper() == "FREESTANDING" || designTab.KCD_Data.ProductType.ToUpper() == "SWINGS" || designTab.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT")
                            {
                                part.Points = Math.Ceiling(part.Price * mw.PlayDesignerVersion.Freestanding_Multiplier);
                            }

                            information.AddPart(part);
                        }

                        // Every border timber maps to the fixed item 540407, whatever its own file
                        // name is.
                        foreach (Component2D child in BorderItems)
                        {
                            part = new BOMPart();
                            part.Count = 1;
                            part.Description = "Border Timber w/ Stake";
                            part.Item = "540407";
                            part.Filename = "540400-BorderTimber_FemalePivot";
                            part.Price = 0;

                            if (designTab.KCD_Data.ProductType.ToUpper() == "SITE_FURNISHINGS")
                            {
                                part.Points = Math.Ceiling(part.Price * mw.PlayDesignerVersion.SiteFurnishings_Multiplier);
                            }
                            else if (designTab.KCD_Data.ProductType.ToUpper() == "FREESTANDING" || designTab.KCD_Data.ProductType.ToUpper() == "SWINGS" || designTab.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT")
                            {
                                part.Points = Math.Ceiling(part.Price * mw.PlayDesignerVersion.Freestanding_Multiplier);
                            }

                            // For the X5 file names, the same BOMPart instance is passed to
                            // AddPart five times rather than as five separate objects. The
                            // pagination below relies on matching references.
                            if (child.FileName == "540400X5-BorderTimber_FemalePivot" || child.FileName == "540400X5-BorderTimber_MalePivot")
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    information.AddPart(part);
                                }
                            }
                            else information.AddPart(part);
                        }

                        BOMPart addPart;
                        // The block runs when either collar count is positive, and the line starts
                        // with CollarCount. R5 and RH5 map to HS-1004-R, and R35 and RH3 map to
                        // HS-1004-R35. Any other SystemType, such as RV5, leaves Item unset.
                        if ((designTab.KCD_Data.CollarCount > 0 || designTab.KCD_Data.CollarCountR35 > 0))
                        {
                            addPart = new BOMPart()
                            {
                                Count = designTab.KCD_Data.CollarCount
                            };

                            if (designTab.KCD_Data.SystemType.ToUpper() == "R5")
                            {
                                addPart.Item = "HS-1004-R";
                            }
                            else if (designTab.KCD_Data.SystemType.ToUpper() == "R35")
                            {
                                addPart.Item = "HS-1004-R35";
                            }
                            else if (designTab.KCD_Data.SystemType.ToUpper() == "RH3")
                            {
                                addPart.Item = "HS-1004-R35";
                            }
                            else if (designTab.KCD_Data.SystemType.ToUpper() == "RH5")
                            {
                                addPart.Item = "HS-1004-R";
                            }

                            // Only an exact, case-sensitive SystemType of "R35" adds the R35
                            // collars into this line. For example, CollarCount 12 and
                            // CollarCountR35 4 on an R35 system give one "Collars" line of 16.
                            if (designTab.KCD_Data.CollarCountR35 > 0)
                            {
                                if (addPart.Item == "HS-1004-R35" && designTab.KCD_Data.SystemType == "R35")
                                {
                                    addPart.Count += designTab.KCD_Data.CollarCountR35;
                                }
                            }

                            // A zero total is skipped. For example, an R5 system with CollarCount
                            // 0 and CollarCountR35 3 gets no "Collars" line, only the "Collars
                            // R35" line below.
                            if (addPart.Count > 0)
                            {
                                addPart.Description = "Collars";
                                addPart.Filename = string.Empty;
                                // Collars go into MasterPartsList directly here, which places them
                                // right after the tab header. The copy loop below skips the
                                // "Collars" and "Collars R35" descriptions, so they are not listed
                                // twice.
                                information.AddPart(addPart);
                                information.MasterPartsList.Add(addPart);
                                if (print) Console.WriteLine(string.Format("Adding part {0} - {1}", addPart.Item, addPart.Description));
                            }

                            // On an R35 system the R35 collars are already counted in the collar
                            // line above, so they get no line of their own.
                            if (designTab.KCD_Data.CollarCountR35 > 0 && designTab.KCD_Data.SystemType != "R35")
                            {
                                BOMPart r35Part = new BOMPart() { Item = "HS-1004-R35", Count = designTab.KCD_Data.CollarCountR35, Description = "Collars R35", Filename = string.Empty };
                                information.AddPart(r35Part);
                                information.MasterPartsList.Add(r35Part);
                                if (print) Console.WriteLine(string.Format("Adding part {0} - {1}", r35Part.Item, r35Part.Description));
                            }
                        }

                        // The hardware lines below go only through AddPart, so they reach
                        // MasterPartsList through the copy loop at the end of the tab.
                        if (designTab.KCD_Data.DTD_HW2_Count > 0)
                        {
                            BOMPart DTDHW2Part = new BOMPart() { Item = "HS-1100-2", Count = designTab.KCD_Data.DTD_HW2_Count, Description = "Deck to Deck Hardware" };
                            information.AddPart(DTDHW2Part);
                        }

                        if (designTab.KCD_Data.DTD_HW3_Count > 0)
                        {
                            BOMPart DTDHW3Part = new BOMPart() { Item = "HS-1100-3", Count = designTab.KCD_Data.DTD_HW3_Count, Description = "Deck to Deck Hardware" };
                            information.AddPart(DTDHW3Part);
                        }

                        // The block is entered only when EHW_Count is positive, so an override
                        // alone adds no line. A SystemType outside the switch leaves the line with
                        // no Item.
                        if (designTab.KCD_Data.EHW_Count > 0)
                        {
                            BOMPart EHWPart = new BOMPart() { Description = "Extra Hardware", Count = designTab.KCD_Data.EHW_Count + designTab.KCD_Data.EHW_Count_Override };
                            switch (designTab.KCD_Data.SystemType.ToUpper())
                            {
                                case "R5":
                                    EHWPart.Item = "HS-1007-R5";
                                    break;

                                case "R35":
                                    EHWPart.Item = "HS-1007-R35";
                                    break;

                                case "RH5":
                                case "RH3":
                                    EHWPart.Item = "HS-1007-RH";
                                    break;

                                case "RV5":
                                    EHWPart.Item = "HS-1007-RV";
                                    break;
                            }
                            information.AddPart(EHWPart);
                        }

                        if (designTab.KCD_Data.ETE_HW_Count > 0)
                        {
                            BOMPart ETEHWPart = new BOMPart() { Item = "1236-H2", Count = designTab.KCD_Data.ETE_HW_Count, Description = "Erector Rock Hardware" };
                            information.AddPart(ETEHWPart);
                        }

                        // Adds one line per surface mount key, with the quantity passed through
                        // Convert.ToInt32 and a price of 0.
                        if (designTab.SurfaceMountDictionary.Count > 0)
                        {
                            foreach (var SMKey in designTab.SurfaceMountDictionary)
                            {
                                BOMPart part1 = new BOMPart() { Item = SMKey.Key, Filename = string.Empty, Count = Convert.ToInt32(SMKey.Value.Qty), Price = 0, Description = SMKey.Value.Description };
                                Console.WriteLine(string.Format("Adding part {0} - {1}", part1.Item, part1.Description));
                                information.AddPart(part1);
                            }
                        }

                        // Copies this tab's parts after its header and collars, skipping collar
                        // lines and any part whose Item equals the tab header text.
                        foreach (BOMPart item in information.Parts)
                        {
                            if (item.Description != "Collars" && item.Description != "Collars R35" && item.Item != header)
                            {
                                information.MasterPartsList.Add(item);
                                if (print) Console.WriteLine(string.Format("Adding part {0} - {1}", item.Item, item.Description));
                            }
                        }

                        #endregion
                    }
                }

                // The first page holds 37 slice slots and each later page 40. With 50 distinct
                // master entries, page 1 takes indices 0–36 and page 2 takes 37–49, after which
                // index 50 is past the end and sets completed. That gives 2 pages. An empty master
                // list completes on the first pass and adds no page.
                int startPage = 1;
                int totalPages = 1;
                int numRows1 = 37;
                int numRows2 = 40;
                int numRows = numRows1;
                bool completed = false;
                int lastEnd = 0;
                information.BOMPages.Clear();
                int totalParts = 0;
                #region Identify Tables

                // Each page consumes a fixed slice of MasterPartsList by index. A reference seen
                // again on the same or an earlier page raises that row's count instead of adding a
                // row, so one page can show fewer rows than it consumed.
                do
                {
                    BOMPage bomPage = new BOMPage();
                    for (int i = 0; i < numRows; i++)
                    {
                        // An index past the end only sets completed; the for loop still runs its
                        // remaining iterations without adding anything.
                        if (i + lastEnd < information.MasterPartsList.Count)
                        {
                            var item = information.MasterPartsList[i + lastEnd];

                            // Contains and == compare the BOMPart instances, so only the same
                            // object is merged. Two separate BOMPart objects with equal Item stay
                            // as two rows. A part whose references run past a page break keeps its
                            // one row on the page where it first appears.
                            if (bomPage.Parts.Contains(item) || information.BOMPages.Any(p => p.Parts.Contains(item)))
                            {
                                foreach (var part in information.BOMPages.SelectMany(p => p.Parts).Concat(bomPage.Parts))
                                {
                                    if (part == item)
                                    {
                                        part.Count++;
                                        part.DisplayCount = part.Count.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bomPage.Parts.Add(item);
                                totalParts++;
                            }
                        }
                        else
                            completed = true;
                    }
                    // totalParts counts only new rows. If any reference was merged, this equality
                    // is never met, and completion comes instead from the slice running past the
                    // end of the list.
                    if (totalParts == information.MasterPartsList.Count)
                        completed = true;
                    lastEnd = lastEnd + numRows;
                    bomPage.PageNumber = startPage;
                    // TotalPages is static, so it is shared by all BOMPage objects. It is set
                    // before totalPages grows on this pass, so after the last pass it holds the
                    // final total for every page.
                    BOMPage.TotalPages = totalPages;

                    // A slice whose references all went to rows already placed adds no page.
                    if (bomPage.Parts.Count > 0) information.BOMPages.Add(bomPage);

                    startPage++;
                    if (!completed)
                    {
                        totalPages++;
                    }
                    // Every pass after the first uses the 40-row page size.
                    numRows = numRows2;

                } while (!(completed));

                if (print)
                {
                    string testString = string.Empty;
                    string testSeperator = Environment.NewLine;
                    Console.WriteLine("----------------------------------");
                    Console.WriteLine("Total Pages = " + totalPages.ToString());

                    foreach (var page in information.BOMPages)
                    {
                        Console.WriteLine("Page " + page.PageNumber + " = " + page.Parts.Count + " items");
                    }
                    Console.WriteLine("----------------------------------");

                    testString += ("----------------------------------------------------------------") + testSeperator;
                    testString += ("Total Pages = " + totalPages.ToString()) + testSeperator;
                    foreach (var page in information.BOMPages)
                    {
                        testString += "Page " + page.PageNumber + " = " + page.Parts.Count + " items" + testSeperator;
                        int index = 1;
                        foreach (var item in page.Parts)
                        {
                            testString += (index) + ".   " + item.Item + ",  " + item.Description + ",   Qty: " + item.Count + testSeperator;
                            index++;
                        }
                    }

                    testString += ("----------------------------------------------------------------") + testSeperator;

                    Clipboard.SetData(DataFormats.Text, testString);
                }
                #endregion

                if (usePDFOutput)
                {
                    // PDFFunctions turns the paged information into PdfPages. A failure here goes
                    // to the catch, and then no BOM page is returned.
                    List<PdfPage> pages = PDFFunctions.CreateBOMPage(information, mw, ServerTime, document);
                    foreach (PdfPage page in pages)
                        outputPages.Add(page);
                }
            }
            catch
            {
                MessageBox.Show("Error generating the BOM", "Bill of Materials Error");
            }

            return outputPages;
        }

        /// <summary>
        /// For each DesignTab, runs the cleanup and refresh steps, copies the collar counts from
        /// the 3D view and builds a priced BOMData. It then shows the BOMWindow when ShowBOMWindow
        /// is set. Most looked-up prices are multiplied by PriceAdj. The cleanup steps and the
        /// collar counts written to KCD_Data change the tabs even when no window is shown. An
        /// exception outside the inner try blocks shows one message, and no window appears.
        /// </summary>
        public void CreateBOMDocumentForDisplay(MainWindow mw, ItemCollection designTabs, double PriceAdj, bool ShowBOMWindow, bool downloadSpecLinks)
        {
            bool displayPricing = PDU.Instance.ShowPricing;

            string newline = string.Format("\n");

            List<PlayDesignerData.SpecLookupData> PDSpecList = new List<PlayDesignerData.SpecLookupData>();
            // When downloadSpecLinks is false, PDSpecList stays empty and no specification links
            // are fetched for the parts.
            if (downloadSpecLinks)
            {
                try
                {
                    PDSpecList = SQL_Quavivan.GetPlayDesignerSpecLinks("PlayDesigner.SpecLinks");

                    // A null list is retried once; if it is still null, PDSpecList is left as an
                    // empty list, as an exception leaves it.
                    if (PDSpecList == null)
                    {
                        Utilities.ThreadDelay();
                        PDSpecList = SQL_Quavivan.GetPlayDesignerSpecLinks("PlayDesigner.SpecLinks") ?? new List<PlayDesignerData.SpecLookupData>();
                    }
                }
                catch
                {

                }
            }



            List<BOMData> BOMDataInformation = new List<BOMData>();
            bool containsErrorPrice = false;

            bool ShowDesignPoints = PDU.Instance.ShowPoints;
            try
            {

                foreach (TabItem tab in designTabs)
                {
                    // UniqueItems is created per tab, so a part placed on two tabs gets its own
                    // line on each tab.
                    List<string> UniqueItems = new List<string>();

                    if (tab is DesignTab)
                    {
                        DesignTab designTab = tab as DesignTab;

                        BOMData tabBOMData = new BOMData() { DesignTab = designTab };

                        // Only the exact string "1" turns pricing display on for the tab.
                        if (PDU.Instance.Pricing == "1")
                            tabBOMData.displayPricing = true;

                        // Each step is skipped when FunctionCalls already holds a key with exactly
                        // that text, and is left to ExecuteFunctionCalls below. The key strings
                        // must match character for character, or the step runs here as well.
                        if (!designTab.FunctionCalls.Keys.ToList().Contains("CleanupOrphanPostCaps(true, false, true)"))
                            DesignTabFunctions.CleanupOrphanPostCaps(designTab, true, false, true);
                        if (!designTab.FunctionCalls.Keys.ToList().Contains("DeleteOrphanedPosts(false)"))
                            DesignTabFunctions.DeleteOrphanedPosts(designTab, false);
                        if (!designTab.FunctionCalls.Keys.ToList().Contains("DeleteOrphanedAttachments(false)"))
                            DesignTabFunctions.DeleteOrphanedAttachments(designTab, false);
                        // This recalculation has no FunctionCalls guard. It runs for a
                        // "Surface_Mount" tab (compared case-sensitively) or for any product type
                        // other than STRUCTURE.
                        if (designTab.KCD_Data.MountingType == "Surface_Mount" || designTab.KCD_Data.ProductType.ToUpper() != "STRUCTURE")
                            DesignTabFunctions.ReCalcPostSMCounts(designTab);
                        if (!designTab.FunctionCalls.Keys.ToList().Contains("UpdateColorCounts"))
                            DesignTabFunctions.UpdateColorCounts(designTab);
                        if (!designTab.FunctionCalls.Keys.ToList().Contains("RefreshStructure(false, true)"))
                            DesignTabFunctions.RefreshStructure(designTab, false, true);

                        designTab.UpdateAllComponentsWithAttachments(designTab, false);
                        designTab.ExecuteFunctionCalls(designTab, 0);

                        // The collar counts are read from the 3D viewport after the refresh steps
                        // and stored in KCD_Data, where the collar lines below and
                        // CreateBOMDocument read them.
                        designTab.KCD_Data.CollarCount = designTab._quavivanViewport3D.CollarCount;
                        designTab.KCD_Data.CollarCountR35 = designTab._quavivanViewport3D.CollarCountR35;

                        tabBOMData.LockPrice = designTab.LockPrice;
                        tabBOMData.LockDate = designTab.LockDate;

                        if (designTab.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                            tabBOMData.CalcPoints = true;
                        tabBOMData.StructureNumber = designTab.KCD_Data.HeaderName;
                        tabBOMData.SystemType = designTab.KCD_Data.SystemType;
                        tabBOMData.ProductType = designTab.KCD_Data.ProductType;

                        // Sums every override on the tab. A positive total becomes a "Price
                        // Override" line after the parts.
                        foreach (PlayDesignerData.PricingOverride overrideItem in designTab.PricingOverrides)
                        {
                            tabBOMData.PriceOverrides += overrideItem.Override;
                        }

                        // The first OrderBy sorts by Family, and the second re-sorts the whole
                        // sequence by rank. Because LINQ ordering is stable, family order survives
                        // within equal ranks. Posts, post insertables, post caps, Revolution
                        // posts, Revolution posts with no cap and decks rank from -10000 to -9995,
                        // and everything else ranks -1. Files listed in NEPIPBOX4 rank 1000 and
                        // those in NEPIPBOX6 rank 1001, which puts them last. Empty file names,
                        // "TOOL-" part numbers and "BERM_" files are left out.
                        var componentList = from child in designTab.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && !((child as Component2D).PartNumber.Contains("TOOL-")) && ((child as Component2D).FileName != string.Empty) && !((child as Component2D).FileName.ToUpper().Contains("BERM_"))).OrderBy(child => (child as Component2D).Family).OrderBy(child => (child as Component2D).Family.ToString().ToUpper() == "POSTS" ? -10000 : (child as Component2D).Family.ToString().ToUpper() == "POST INSERTABLE" ? -9999 : (child as Component2D).Family.ToString().ToUpper() == "POST CAPS" ? -9998 : (child as Component2D).Family.ToString().ToUpper() == "POSTS - REVOLUTION" ? -9997 : (child as Component2D).Family.ToString().ToUpper() == "POSTS - REVOLUTION - NO CAP" ? -9996 : (child as Component2D).Family.ToString().ToUpper() == "DECKS" ? -9995 : (ComponentDataDictionary.Instance.NEPIPBOX4.Contains((child as Component2D).FileName.ToString())) ? 1000 : (ComponentDataDictionary.Instance.NEPIPBOX6.Contains((child as Component2D).FileName.ToString())) ? 1001 : -1) select (child as Component2D);
                        List<Component2D> OrderedDifferentComponentsList = componentList.ToList();

                        if (designTab.KCD_Data.CollarCount > 0 || designTab.KCD_Data.CollarCountR35 > 0)
                        {
                            // The condition parses as (CollarCount > 0 and R5) or RH5, so any RH5
                            // tab enters even with CollarCount 0. For example, an R5 system with
                            // CollarCount 10 and CollarCountR35 3 gets two lines: 10 R5 collars
                            // and 3 R35 collars.
                            if ((designTab.KCD_Data.CollarCount > 0 && designTab.KCD_Data.SystemType.ToUpper() == "R5") || designTab.KCD_Data.SystemType.ToUpper() == "RH5")
                            {
                                string R5CollarPartNumber = "HS-1004-R";
                                double R5CollarPrice = DesignTabFunctions.GetPriceForPart(R5CollarPartNumber) * PriceAdj;
                                double R5CollarPartDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, R5CollarPartNumber);

                                BOMPart R5CollarPart = new BOMPart()
                                {
                                    Item = R5CollarPartNumber,
                                    Description = "Collars (R5)",
                                    Count = designTab.KCD_Data.CollarCount,
                                    Price = R5CollarPrice,
                                    Discount = R5CollarPartDiscount,
                                    Points = 0
                                };

                                tabBOMData.BOMPartsList.Add(R5CollarPart);
                                double R5CollarPartTotaling = (R5CollarPart.Price * R5CollarPart.Count);
                                tabBOMData.TotalPrice += R5CollarPartTotaling;

                                if (designTab.KCD_Data.CollarCountR35 > 0) //If there is an R35 Collar count show that too even if the system type is R5
                                {
                                    R5CollarPartNumber = "HS-1004-R35";
                                    R5CollarPrice = DesignTabFunctions.GetPriceForPart(R5CollarPartNumber) * PriceAdj;
                                    R5CollarPartDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, R5CollarPartNumber);

                                    BOMPart R35CollarPart = new BOMPart()
                                    {
                                        Item = R5CollarPartNumber,
                                        Description = "Collars (R35)",
                                        Count = designTab.KCD_Data.CollarCountR35,
                                        Price = R5CollarPrice,
                                        Discount = R5CollarPartDiscount,
                                        Points = 0
                                    };

                                    tabBOMData.BOMPartsList.Add(R35CollarPart);
                                    double R35CollarPartTotaling = (R35CollarPart.Price * R35CollarPart.Count);
                                    tabBOMData.TotalPrice += R35CollarPartTotaling;
                                }
                            }
                            else if ((designTab.KCD_Data.CollarCount > 0 && designTab.KCD_Data.SystemType.ToUpper() == "R35") || designTab.KCD_Data.SystemType.ToUpper() == "RH3")
                            {
                                // This branch is entered for R35 with a positive CollarCount, or
                                // for any RH3. R35 collars are folded into this line, so 12 and 4
                                // give a single line of 16.
                                string R35CollarPartNumber = "HS-1004-R35";
                                double R35CollarPrice = DesignTabFunctions.GetPriceForPart(R35CollarPartNumber) * PriceAdj;
                                double R35CollarPartDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, R35CollarPartNumber);

                                BOMPart R35CollarPart = new BOMPart()
                                {
                                    Item = R35CollarPartNumber,
                                    Description = "Collars (R35)",
                                    Count = designTab.KCD_Data.CollarCount,
                                    Price = R35CollarPrice,
                                    Discount = R35CollarPartDiscount,
                                    Points = 0
                                };
                                if (designTab.KCD_Data.CollarCountR35 > 0)
                                    R35CollarPart.Count += designTab.KCD_Data.CollarCountR35;

                                tabBOMData.BOMPartsList.Add(R35CollarPart);
                                double R35CollarPartTotaling = (R35CollarPart.Price * R35CollarPart.Count);
                                tabBOMData.TotalPrice += R35CollarPartTotaling;
                            }
                            else if (designTab.KCD_Data.CollarCount == 0 && designTab.KCD_Data.CollarCountR35 > 0)
                            {
                                // This branch is reached when CollarCount is 0 and no earlier
                                // branch matched, for example an R35 system with CollarCount 0 and
                                // CollarCountR35 4, which gets one R35 line of 4.
                                if (designTab.KCD_Data.CollarCountR35 > 0) //If there is an R35 Collar count show that too even if the system type is R5
                                {
                                    string R5CollarPartNumber = "HS-1004-R35";
                                    double R5CollarPrice = DesignTabFunctions.GetPriceForPart(R5CollarPartNumber) * PriceAdj;
                                    double R5CollarPartDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, R5CollarPartNumber);

                                    BOMPart R35CollarPart = new BOMPart()
                                    {
                                        Item = R5CollarPartNumber,
                                        Description = "Collars (R35)",
                                        Count = designTab.KCD_Data.CollarCountR35,
                                        Price = R5CollarPrice,
                                        Discount = R5CollarPartDiscount,
                                        Points = 0
                                    };

                                    tabBOMData.BOMPartsList.Add(R35CollarPart);
                                    double R35CollarPartTotaling = (R35CollarPart.Price * R35CollarPart.Count);
                                    tabBOMData.TotalPrice += R35CollarPartTotaling;
                                }
                            }
                        }

                        //Powdercoat upcharge here
                        if (designTab.PowdercoatFinishUpcharge > 0)
                        {
                            string UC_PowdercoatPartNumber = "UC_Powdercoat";
                            double UC_Powdercoatprice = designTab.PowdercoatFinishUpcharge;
                            double UC_PowdercoatDiscount = DesignTabFunctions.GetDiscountForPart("Structure", String.Empty, UC_PowdercoatPartNumber);

                            BOMPart UC_PowdercoatPart = new BOMPart() { Item = UC_PowdercoatPartNumber, Description = "Powdercoat " + "Finish Upcharge", Count = 1, Price = UC_Powdercoatprice, Discount = UC_PowdercoatDiscount, Points = 0 };
                            tabBOMData.BOMPartsList.Add(UC_PowdercoatPart);
                            tabBOMData.TotalPrice += designTab.PowdercoatFinishUpcharge;
                        }

                        //First 4 colors are free of charge for powdercoat
                        if (designTab.ColorableItem_Powdercoat.Count() > 4)
                        {
                            string SC_PowdercoatPartNumber = "SC_Powdercoat";
                            double SC_Powdercoatprice = DesignTabFunctions.GetPriceForPart(SC_PowdercoatPartNumber);
                            double SC_PowdercoatDiscount = DesignTabFunctions.GetDiscountForPart("Structure", String.Empty, SC_PowdercoatPartNumber);
                            BOMPart SC_PowdercoatPart = new BOMPart() { Item = SC_PowdercoatPartNumber, Description = "Powdercoat Surcharge", Count = 1, Price = SC_Powdercoatprice, Discount = SC_PowdercoatDiscount, Points = 0 };
                            tabBOMData.BOMPartsList.Add(SC_PowdercoatPart);
                            tabBOMData.TotalPrice += SC_Powdercoatprice;
                        }

                        //First 2 colors are free of charge for PlayTuff
                        if (designTab.ColorableItem_PlayTuff.Count() > 2)
                        {
                            string SC_PlayTuffPartNumber = "SC_PlayTuff";
                            double SC_PlayTuffprice = DesignTabFunctions.GetPriceForPart(SC_PlayTuffPartNumber);
                            double SC_PlayTuffDiscount = DesignTabFunctions.GetDiscountForPart("Structure", String.Empty, SC_PlayTuffPartNumber);
                            BOMPart SC_PlayTuffPart = new BOMPart() { Item = SC_PlayTuffPartNumber, Description = "PlayTuff Surcharge", Count = 1, Price = SC_PlayTuffprice, Discount = SC_PlayTuffDiscount, Points = 0 };
                            tabBOMData.BOMPartsList.Add(SC_PlayTuffPart);
                            tabBOMData.TotalPrice += SC_PlayTuffprice;
                        }

                        // Each hardware line is priced as the looked-up price × PriceAdj, and
                        // Price × Count is added to TotalPrice. For example, 8 kits at 12.5 with
                        // PriceAdj 1 add 100.
                        if (designTab.KCD_Data.DTD_HW2_Count > 0)
                        {
                            string DTDHW2PartNumber = "HS-1100-2";
                            double DTDHW2Price = DesignTabFunctions.GetPriceForPart(DTDHW2PartNumber) * PriceAdj;
                            double DTDHW2Discount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, DTDHW2PartNumber);
                            BOMPart DTDHW2Part = new BOMPart() { Item = DTDHW2PartNumber, Description = "Deck to Deck Hardware", Count = designTab.KCD_Data.DTD_HW2_Count, Price = DTDHW2Price, Discount = DTDHW2Discount, Points = 0 };
                            tabBOMData.BOMPartsList.Add(DTDHW2Part);
                            double DTDHW2PartTotaling = (DTDHW2Part.Price * DTDHW2Part.Count);
                            tabBOMData.TotalPrice += DTDHW2PartTotaling;
                        }

                        if (designTab.KCD_Data.DTD_HW3_Count > 0)
                        {
                            string DTDHW3PartNumber = "HS-1100-3";
                            double DTDHW3Price = DesignTabFunctions.GetPriceForPart(DTDHW3PartNumber) * PriceAdj;
                            double DTDHW3Discount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, DTDHW3PartNumber);
                            BOMPart DTDHW3Part = new BOMPart() { Item = DTDHW3PartNumber, Description = "Deck to Deck Hardware", Count = designTab.KCD_Data.DTD_HW3_Count, Price = DTDHW3Price, Discount = DTDHW3Discount, Points = 0 };
                            tabBOMData.BOMPartsList.Add(DTDHW3Part);
                            double DTDHW3PartTotaling = (DTDHW3Part.Price * DTDHW3Part.Count);
                            tabBOMData.TotalPrice += DTDHW3PartTotaling;
                        }

                        if (designTab.KCD_Data.ETE_HW_Count > 0)
                        {
                            string ETEHWPartNumber = "1236-H2";
                            double ETEHWPrice = DesignTabFunctions.GetPriceForPart(ETEHWPartNumber) * PriceAdj;
                            double ETEHWDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, ETEHWPartNumber);

                            BOMPart ETEHWPart = new BOMPart()
                            {
                                Item = ETEHWPartNumber,
                                Description = "Erector Rock Hardware",
                                Count = designTab.KCD_Data.ETE_HW_Count,
                                Price = ETEHWPrice,
                                Discount = ETEHWDiscount,
                                Points = 0
                            };

                            tabBOMData.BOMPartsList.Add(ETEHWPart);
                            double ETEHWPartTotaling = (ETEHWPart.Price * ETEHWPart.Count);
                            tabBOMData.TotalPrice += ETEHWPartTotaling;
                        }

                        // Each system type has its own try block, so a failed price lookup shows a
                        // message and drops only that line. The build then goes on. System types
                        // other than R5, R35, RH5, RH3 and RV5 get no extra hardware line.
                        if (designTab.KCD_Data.EHW_Count > 0)
                        {
                            if (designTab.KCD_Data.SystemType.ToUpper() == "R5")
                            {
                                try
                                {
                                    string EHWPartNumber = "HS-1007-R5";
                                    double EHWPrice = DesignTabFunctions.GetPriceForPart(EHWPartNumber) * PriceAdj;
                                    double EHWDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, EHWPartNumber);
                                    BOMPart EHWPart = new BOMPart() { Item = EHWPartNumber, Description = "Extra Hardware - R5", Count = designTab.KCD_Data.EHW_Count + designTab.KCD_Data.EHW_Count_Override, Price = EHWPrice, Discount = EHWDiscount, Points = 0 };
                                    tabBOMData.BOMPartsList.Add(EHWPart);
                                    double EHWPartTotaling = (EHWPart.Price * EHWPart.Count);
                                    tabBOMData.TotalPrice += EHWPartTotaling;
                                }
                                catch
                                {
                                    MessageBox.Show("Error Loading R5 Extra Hardware Price", "Bill of Materials Error");
                                }
                            }
                            else if (designTab.KCD_Data.SystemType.ToUpper() == "R35")
                            {
                                try
                                {
                                    string EHWPartNumber = "HS-1007-R35";
                                    double EHWPrice = DesignTabFunctions.GetPriceForPart(EHWPartNumber) * PriceAdj;
                                    double EHWDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, EHWPartNumber);
                                    BOMPart EHWPart = new BOMPart() { Item = EHWPartNumber, Description = "Extra Hardware - R35", Count = designTab.KCD_Data.EHW_Count + designTab.KCD_Data.EHW_Count_Override, Price = EHWPrice, Discount = EHWDiscount, Points = 0 };
                                    tabBOMData.BOMPartsList.Add(EHWPart);
                                    double EHWPartTotaling = (EHWPart.Price * EHWPart.Count);
                                    tabBOMData.TotalPrice += EHWPartTotaling;
                                }
                                catch
                                {
                                    MessageBox.Show("Error Loading R35 Extra Hardware Price", "Bill of Materials Error");
                                }
                            }
                            else if (designTab.KCD_Data.SystemType.ToUpper() == "RH5" || designTab.KCD_Data.SystemType.ToUpper() == "RH3")
                            {
                                try
                                {
                                    string EHWPartNumber = "HS-1007-RH";
                                    double EHWPrice = DesignTabFunctions.GetPriceForPart(EHWPartNumber) * PriceAdj;
                                    double EHWDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, EHWPartNumber);
                                    BOMPart EHWPart = new BOMPart() { Item = EHWPartNumber, Description = "Extra Hardware - RH", Count = designTab.KCD_Data.EHW_Count + designTab.KCD_Data.EHW_Count_Override, Price = EHWPrice, Discount = EHWDiscount, Points = 0 };
                                    tabBOMData.BOMPartsList.Add(EHWPart);
                                    double EHWPartTotaling = (EHWPart.Price * EHWPart.Count);
                                    tabBOMData.TotalPrice += EHWPartTotaling;
                                }
                                catch
                                {
                                    MessageBox.Show("Error Loading RH3/RH5 Extra Hardware Pricing", "Bill of Materials Error");
                                }
                            }
                            else if (designTab.KCD_Data.SystemType.ToUpper() == "RV5")
                            {
                                try
                                {
                                    string EHWPartNumber = "HS-1007-RV";
                                    double EHWPrice = DesignTabFunctions.GetPriceForPart(EHWPartNumber) * PriceAdj;
                                    double EHWDiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, EHWPartNumber);
                                    BOMPart EHWPart = new BOMPart() { Item = EHWPartNumber, Description = "Extra Hardware - RV", Count = designTab.KCD_Data.EHW_Count + designTab.KCD_Data.EHW_Count_Override, Price = EHWPrice, Discount = EHWDiscount, Points = 0 };
                                    tabBOMData.BOMPartsList.Add(EHWPart);
                                    double EHWPartTotaling = (EHWPart.Price * EHWPart.Count);
                                    tabBOMData.TotalPrice += EHWPartTotaling;
                                }
                                catch
                                {
                                    MessageBox.Show("Error Loading RV5 Extra Hardware Price", "Bill of Materials Error");
                                }
                            }
                        }
                        bool SaveErrorShowing = true;
                        // For these keys on an R5 surface mount entry, the unit price includes the
                        // AE-7190-R5UC add-on. For example, a part price of 200 with an add-on of
                        // 50 and PriceAdj 1.1 gives 275.
                        List<string> CheckForUCParts = new List<string>()
                        {
                            "AE-7190-R5",
                            "AE-7046-R35",
                            "AE-7046-RV",
                        };
                        foreach (var sm in designTab.SurfaceMountDictionary)
                        {
                            // 99999 marks a price that could not be found. If the lookup throws,
                            // it stays 99999 scaled by PriceAdj, and the description below gets a
                            // trailing " *".
                            double smkeyprice = 99999 * PriceAdj;
                            try
                            {
                                // The add-on price is looked up for every key inside this try, so
                                // a failing add-on lookup also leaves the 99999 marker price, even
                                // for keys that do not use the add-on.
                                double partprice = DesignTabFunctions.GetPriceForPart(sm.Key);
                                double addonprice = DesignTabFunctions.GetPriceForPart("AE-7190-R5UC");
                                if (CheckForUCParts.Contains(sm.Key) && sm.Value.SystemType.ToUpper() == "R5")
                                {
                                    partprice += addonprice;
                                }
                                smkeyprice = partprice * PriceAdj;
                            }
                            catch
                            {

                            }

                            string dependentsList = string.Empty;
                            if (SaveErrorShowing)
                            {
                                // Builds one text line per dependent ID that resolves to a
                                // component on the tab. Dependents that cannot be found are left
                                // out.
                                foreach (var dep in sm.Value.Dependents)
                                {
                                    var foundObject = DesignTabFunctions.GetComponent2DFromID(designTab, dep.Key);
                                    if (foundObject != null)
                                    {
                                        double quantity = 0;
                                        foreach (FootingPoint fp in foundObject.FootingPoints)
                                        {
                                            // Footing points count only on non-post components, or
                                            // on post components whose ComponentName contains
                                            // "SM". A point counts only if its SM_PartNumber is
                                            // this key and the component's ActiveMount is
                                            // SurfaceMount.
                                            if ((!foundObject.Family.ToUpper().Contains("POSTS")) || (foundObject.Family.ToUpper().Contains("POSTS") && foundObject.ComponentName.Contains("SM")))
                                            {
                                                if (fp.SM_PartNumber == sm.Key && foundObject.ActiveMount == PlayDesignerData.ActiveMountEnum.SurfaceMount)
                                                    quantity += Convert.ToDouble(fp.SM_Qty);
                                            }
                                        }
                                        if ((!foundObject.Family.ToUpper().Contains("POSTS")) || (foundObject.Family.ToUpper().Contains("POSTS") && foundObject.ComponentName.Contains("SM")))
                                        {
                                            // For example, a bench with two matching footing
                                            // points of SM_Qty 2 adds the line "[4] Bench". A post
                                            // without "SM" in its name gets no line at all.
                                            dependentsList += string.Format("[{0}] {1}{2}", quantity, dep.Value, '\n');
                                        }

                                    }
                                }
                            }

                            // This lookup sits outside any inner try, so an exception here reaches
                            // the outer catch and ends the whole BOM for every tab.
                            double smdiscount = DesignTabFunctions.GetDiscountForPart("Structure", string.Empty, sm.Key);
                            BOMPart smpart = new BOMPart() { Item = sm.Key, Count = Convert.ToInt32(sm.Value.Qty), Price = smkeyprice, Discount = smdiscount, Points = 0, Dependents = dependentsList };

                            double smparttotaling = (smpart.Price * smpart.Count);
                            tabBOMData.TotalPrice += smparttotaling;
                            // The comparison is against the scaled marker because smkeyprice was
                            // multiplied by PriceAdj. With PriceAdj 1.1, a part with no price and a
                            // lookup that threw both leave 109998.9, so both get the " *".
                            if (smkeyprice == (99999 * PriceAdj))
                            {
                                smpart.Description = string.Format("{0} *", sm.Value.Description);
                            }
                            else smpart.Description = string.Format("{0}", sm.Value.Description);
                            tabBOMData.BOMPartsList.Add(smpart);
                        }

                        List<Component2D> differentComponentsList2 = new List<Component2D>();
                        int counter = 0;
                        foreach (Component2D child in OrderedDifferentComponentsList)
                        {
                            if (child.FileName == "540400-BorderTimber_FemalePivot" || child.FileName == "540400-BorderTimber_MalePivot")
                            {
                                Component2D child2 = new Component2D() { FileName = "540400-BorderTimber_FemalePivot", PartNumber = "540407" };
                                counter++;
                                differentComponentsList2.Add(child2);
                            }
                            else if (child.FileName == "540400X5-BorderTimber_FemalePivot" || child.FileName == "540400X5-BorderTimber_MalePivot")
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    Component2D child2 = new Component2D() { FileName = "540400-BorderTimber_FemalePivot", PartNumber = "540407" };
                                    counter++;
                                    differentComponentsList2.Add(child2);
                                }
                            }
                            else
                            {
                                differentComponentsList2.Add(child);
                            }
                        }
                        //Now add up all the value to have a total cost
                        foreach (Component2D child in differentComponentsList2)
                        {

                            double ChildPrice = 0;

                            BOMPart bompart = new global::PlayDesigner.Data_Structures.BOMPart();

                            // The display price is the looked-up price × PriceAdj. The discount is
                            // looked up by the tab's product type.
                            ChildPrice = DesignTabFunctions.GetPriceForPart(designTab, child) * PriceAdj;

                            double ChildPartDiscount = DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, child, designTab);

                            // Count comes from GetQty, which counts the panel children with the
                            // same FileName and PartNumber as this child.
                            bompart = new BOMPart()
                            {
                                Item = child.PartNumber,
                                Filename = child.FileName,
                                Family = child.Family,
                                Description = ComponentDataDictionary.Instance[child.FileName].Name,
                                Obsolete = ComponentDataDictionary.Instance[child.FileName].Obsolete,
                                Count = GetQty(designTab, child),
                                Insertable = child.Insertable,
                                Price = ChildPrice,
                                Discount = ChildPartDiscount
                            };

                            // NEPIPBOX4 wins if both flags are set.
                            if (child.NEPIPBOX4)
                                bompart.PIPBox = "4";
                            else if (child.NEPIPBOX6)
                                bompart.PIPBox = "6";

                            // When the component's part number differs from the library part
                            // number for its file, the description is taken from the pricing
                            // dictionary entry for that part number, if one exists.
                            if (bompart.Item != ComponentDataDictionary.Instance[child.FileName].Partnumber)
                            {
                                if (mw.PlayDesignerPricingDictionary.ContainsKey(bompart.Item))
                                    bompart.Description = mw.PlayDesignerPricingDictionary[bompart.Item].Name;
                            }

                            if (downloadSpecLinks)
                            {
                                try
                                {
                                    // A null result is retried after Utilities.ThreadDelay until a
                                    // non-null list comes back. An exception leaves whatever value
                                    // was last assigned.
                                    bompart.SpecificationLinks = SQL_Quavivan.GetSpecLinksForPartNumber(child.PartNumber, PDSpecList);

                                    while (bompart.SpecificationLinks == null)
                                    {
                                        Utilities.ThreadDelay();
                                        bompart.SpecificationLinks = SQL_Quavivan.GetSpecLinksForPartNumber(child.PartNumber, PDSpecList);
                                    }
                                }
                                catch
                                {
                                }

                            }


                            // component2Ds starts with this child. Later children with the same
                            // file name are appended to it in the else branch below.
                            bompart.component2Ds.Add(child);

                            if (child.FileName == "540400-BorderTimber_FemalePivot")
                            {
                                bompart.Count = counter;
                                bompart.Description = "Border Timber w/ Stake";
                            }

                            // Points are Ceiling(price × multiplier) × Count. For example, price
                            // 123.4, multiplier 0.5 and Count 3 give Ceiling(61.7) = 62, then 186.
                            // STRUCTURE tabs keep their default Points and set CalcPoints instead.
                            if (designTab.KCD_Data.ProductType.ToUpper() == "SITE_FURNISHINGS")
                            {
                                bompart.Points = Math.Ceiling(bompart.Price * mw.PlayDesignerVersion.SiteFurnishings_Multiplier) * bompart.Count;
                            }
                            else if (designTab.KCD_Data.ProductType.ToUpper() == "FREESTANDING" || designTab.KCD_Data.ProductType.ToUpper() == "SWINGS" || designTab.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT")
                            {
                                bompart.Points = Math.Ceiling(bompart.Price * mw.PlayDesignerVersion.Freestanding_Multiplier) * bompart.Count;
                            }

                            // The key is file name plus part number, so the first child with a
                            // given pair makes the priced line and the others only attach to it.
                            string concat = child.FileName + "|" + child.PartNumber;
                            if (!UniqueItems.Contains(concat))
                            {
                                UniqueItems.Add(concat);
                                // The flag compares the unscaled price exactly with 99999, so the
                                // marker is caught whatever PriceAdj is.
                                double tmpChildPrice = DesignTabFunctions.GetPriceForPart(designTab, child);
                                if (tmpChildPrice == 99999) //error price of 99999 was set. This will add a flag to the Footnotes section at the bottom of the BOM
                                {
                                    containsErrorPrice = true;
                                }

                                // The override quantity of the only component in component2Ds so
                                // far is priced on top of Count. For example, price 100, Count 3
                                // and QtyOverride 1 add 400.
                                double bomTotal = (bompart.Price * bompart.Count) + (bompart.Price * bompart.component2Ds[0].QtyOverride);

                                if (bompart.SpecificationLinks != null && bompart.SpecificationLinks.Count > 0)
                                {
                                    // If the same item appears again, the links of its first line
                                    // are kept.
                                    if (!tabBOMData.BOMColumnLinksDictionary.ContainsKey(bompart.Item))
                                        tabBOMData.BOMColumnLinksDictionary.Add(bompart.Item, bompart.SpecificationLinks);
                                }

                                tabBOMData.TotalPrice += bomTotal;
                                tabBOMData.BOMPartsList.Add(bompart);
                            }
                            else
                            {
                                // Repeats are matched to an existing line by Filename alone, and
                                // the child is attached to the first such line. Count and
                                // TotalPrice are not changed here.
                                IEnumerable<BOMPart> parts = tabBOMData.BOMPartsList.Where(Part => Part != null && Part.Filename == bompart.Filename);
                                if (parts.Count() > 0)
                                {
                                    BOMPart part = parts.First<BOMPart>();
                                    part.component2Ds.Add(child);
                                }
                            }
                        }

                        // The tab's BOMData is added to the list before the override line, but
                        // since it is the same object, the override line still appears in the
                        // window.
                        BOMDataInformation.Add(tabBOMData);

                        try
                        {
                            // The override line has Count 1 and Discount 0. Its amount is carried
                            // on the line only, and TotalPrice is not changed here.
                            if (tabBOMData.PriceOverrides > 0)
                            {
                                string PricePartNumber = "---";
                                double Priceprice = tabBOMData.PriceOverrides;
                                double PriceDiscount = 0;

                                global::PlayDesigner.Data_Structures.BOMPart pricepart = new global::PlayDesigner.Data_Structures.BOMPart() { Item = PricePartNumber, Description = "Price Override", Count = 1, Price = Priceprice, Discount = PriceDiscount, Points = 0 };
                                tabBOMData.BOMPartsList.Add(pricepart);
                            }
                        }
                        catch
                        {
                            MessageBox.Show("Error adding price override", "Bill of Materials Error");
                        }
                    }
                }

                // ShowDialog blocks until the window closes. containsErrorPrice is true if any tab
                // had a part priced at the 99999 marker.
                if (ShowBOMWindow)
                {
                    global::PlayDesigner.UI.BOMWindow view = new PlayDesigner.UI.BOMWindow("Bill of Materials", mw, BOMDataInformation, containsErrorPrice);
                    view.ShowDialog();
                }
            }
            catch
            {
                MessageBox.Show("Error generating the BOM", "Bill of Materials Error");
            }
        }

        /// <summary>
        /// FootingPlan also selects the page header and is passed to the builder.
        /// </summary>
        public List<PdfPage> CreateSitePlan(MainWindow _MainWindow, DateTime ServerTime, PdfDocument document, PlayDesigner.Data_Structures.ADACountsType SP_ADA_Counts, bool FootingPlan)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            // A footing plan uses PaperSizeFootings and the plain site plan uses PaperSize2D.
            var SelectedSitePlanPaperSize = FootingPlan ? TopViewSiteInformation.Instance.PaperSizeFootings : TopViewSiteInformation.Instance.PaperSize2D;

            var headerText = FootingPlan ? "SITE PLAN (FOOTINGS)" : "SITE PLAN";

            // Only "Letter", "Legal", "Ledger" and "Arch D" are matched, case-sensitively. Any
            // other size string returns an empty list.
            switch (SelectedSitePlanPaperSize)
            {
                #region 11 x 8.5

                case "Letter":
                    outputPages.Add(PDFFunctions.CreateSitePlan11x85(headerText, TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document, FootingPlan));
                    break;

                #endregion

                #region 14 x 8.5

                case "Legal":
                    outputPages.Add(PDFFunctions.CreateSitePlan14x85(headerText, TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document, FootingPlan));
                    break;

                #endregion

                #region 17 x 11

                case "Ledger":
                    outputPages.Add(PDFFunctions.CreateSitePlan17x11(headerText, TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document, FootingPlan));
                    break;

                #endregion

                #region 36 x 24

                case "Arch D":
                    outputPages.Add(PDFFunctions.CreateSitePlan36x24(headerText, TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document, FootingPlan));
                    break;

                #endregion
            }
            return outputPages;
        }

        /// <summary>
        /// Always titled "SITE PLAN" and sized by PaperSize3D. An unmatched size string gives no
        /// page.
        /// </summary>
        public List<PdfPage> CreateSitePlan3DPrintedView(MainWindow _MainWindow, DateTime ServerTime, PdfDocument document, PlayDesigner.Data_Structures.ADACountsType SP_ADA_Counts)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            // Only the four named paper sizes produce a page.
            switch (TopViewSiteInformation.Instance.PaperSize3D)
            {
                #region 11 x 8.5

                case "Letter":
                    outputPages.Add(PDFFunctions.CreateSitePlan3D11x85("SITE PLAN", TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document));
                    break;

                #endregion

                #region 14 x 8.5

                case "Legal":
                    outputPages.Add(PDFFunctions.CreateSitePlan3D14x85("SITE PLAN", TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document));
                    break;

                #endregion

                #region 17 x 11

                case "Ledger":
                    outputPages.Add(PDFFunctions.CreateSitePlan3D17x11("SITE PLAN", TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document));
                    break;

                #endregion

                #region 36 x 24

                case "Arch D":
                    outputPages.Add(PDFFunctions.CreateSitePlan3D36x24("SITE PLAN", TopViewSiteInformation.Instance, SP_ADA_Counts, _MainWindow, ServerTime, document));
                    break;

                    #endregion
            }
            return outputPages;
        }

        /// <summary>
        /// Builds one page per stored footing entry, using each entry's own paper size. An
        /// unmatched size skips that entry.
        /// </summary>
        public List<PdfPage> CreateTopViewFooting1(MainWindow _MainWindow, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            foreach (TopViewStructureInformation information in TopViewFootingStructures.Instance.FootingInformation)
            {
                switch (information.PaperSize)
                {
                    case "Letter":
                        outputPages.Add(PDFFunctions.CreateTopView11x85("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;

                    case "Legal":
                        outputPages.Add(PDFFunctions.CreateTopView14x85("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;

                    case "Ledger":
                        outputPages.Add(PDFFunctions.CreateTopView17x11("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;

                    case "Arch D":
                        outputPages.Add(PDFFunctions.CreateTopView36x24("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;
                }
            }

            return outputPages;
        }

        /// <summary>
        /// Uses each stored StructureInformation entry as it is, one page per entry with the "TOP
        /// VIEW" header.
        /// </summary>
        public List<PdfPage> CreateTopView1(MainWindow _MainWindow, List<object> outputTabs, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            foreach (TopViewStructureInformation information in TopViewStructures.Instance.StructureInformation)
            {
                switch (information.PaperSize)
                {
                    case "Letter":
                        outputPages.Add(PDFFunctions.CreateTopView11x85("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;

                    case "Legal":
                        outputPages.Add(PDFFunctions.CreateTopView14x85("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;

                    case "Ledger":
                        outputPages.Add(PDFFunctions.CreateTopView17x11("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;

                    case "Arch D":
                        outputPages.Add(PDFFunctions.CreateTopView36x24("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;
                }
            }

            return outputPages;
        }

        /// <summary>
        /// Builds one page per structure from what CopyWithNewViewCanvas returns, given the panel
        /// of the OutputTab whose DesignTab matches the structure.
        /// </summary>
        public List<PdfPage> CreateTopView(MainWindow _MainWindow, List<object> outputTabs, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            foreach (TopViewStructureInformation tvsi in TopViewStructures.Instance.StructureInformation)
            {
                // When no OutputTab matches, ot is null. A null panel and a null SelectionBorder
                // then reach the copy.
                OutputTab ot = outputTabs.OfType<OutputTab>().FirstOrDefault(tab => tab.DesignTab == tvsi.AssociatedDesignTab);
                TopViewStructureInformation information = tvsi.CopyWithNewViewCanvas(ot?.OT_DesignPanel, null);
                information.SelectionBorder = ot?.SelectionBorder;

                // Without a canvas, a blank PanelControl2D sized to the live design panel is used
                // instead. ActualWidth and ActualHeight are 0 if that panel has never been laid
                // out.
                if(information.TopViewCanvas == null)
                {
                    information.TopViewCanvas = new PanelControl2D
                    {
                        Width = tvsi.AssociatedDesignTab.DesignPanel.ActualWidth,
                        Height = tvsi.AssociatedDesignTab.DesignPanel.ActualHeight,
                    };
                }

                switch (information.PaperSize)
                {
                    case "Letter":
                        outputPages.Add(PDFFunctions.CreateTopView11x85("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;

                    case "Legal":
                        outputPages.Add(PDFFunctions.CreateTopView14x85("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;

                    case "Ledger":
                        outputPages.Add(PDFFunctions.CreateTopView17x11("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;

                    case "Arch D":
                        outputPages.Add(PDFFunctions.CreateTopView36x24("TOP VIEW", information, _MainWindow, ServerTime, document));
                        break;
                }
            }

            return outputPages;
        }

        /// <summary>
        /// The footing variant passes the OutputTab panel as the second argument and fills
        /// TopViewFootingCanvas instead of TopViewCanvas.
        /// </summary>
        public List<PdfPage> CreateTopViewFootings(MainWindow _MainWindow, List<object> outputTabs, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            foreach (TopViewStructureInformation tvsi in TopViewFootingStructures.Instance.FootingInformation)
            {
                OutputTab ot = outputTabs.OfType<OutputTab>().FirstOrDefault(tab => tab.DesignTab == tvsi.AssociatedDesignTab);
                // Unlike CreateTopView, no SelectionBorder is copied here.
                TopViewStructureInformation information = tvsi.CopyWithNewViewCanvas(null, ot?.OT_DesignPanel);

                if(information.TopViewFootingCanvas == null)
                {
                    information.TopViewFootingCanvas = new PanelControl2D
                    {
                        Width = tvsi.AssociatedDesignTab.DesignPanel.ActualWidth,
                        Height = tvsi.AssociatedDesignTab.DesignPanel.ActualHeight,
                    };
                }

                switch (information.PaperSize)
                {
                    case "Letter":
                        outputPages.Add(PDFFunctions.CreateTopView11x85("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;

                    case "Legal":
                        outputPages.Add(PDFFunctions.CreateTopView14x85("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;

                    case "Ledger":
                        outputPages.Add(PDFFunctions.CreateTopView17x11("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;

                    case "Arch D":
                        outputPages.Add(PDFFunctions.CreateTopView36x24("TOP VIEW (Footings)", information, _MainWindow, ServerTime, document));
                        break;
                }
            }

            return outputPages;
        }

        /// <summary>
        /// Every view uses the one shared PaperSize. Views with a null DrawingImage are skipped,
        /// and a size string that matches no case gives no page.
        /// </summary>
        public List<PdfPage> Create3DPrintedView(MainWindow _MainWindow, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            foreach (PrintedView3DInformation view3D in PrintedViews3DInformation.Instance.Views)
            {
                switch (PrintedViews3DInformation.Instance.PaperSize)
                {
                    // An empty size string is treated the same as "Letter".
                    case "":      
                    case "Letter":
                        if (view3D.DrawingImage != null)  outputPages.Add(PDFFunctions.Create3DView11x85(view3D, _MainWindow, ServerTime, document));
                        break;

                    case "Legal":
                        if (view3D.DrawingImage != null) outputPages.Add(PDFFunctions.Create3DView14x85(view3D, _MainWindow, ServerTime, document));
                        break;

                    case "Ledger":
                        if (view3D.DrawingImage != null) outputPages.Add(PDFFunctions.Create3DView17x11(view3D, _MainWindow, ServerTime, document));
                        break;

                    case "Arch D":
                        if (view3D.DrawingImage != null) outputPages.Add(PDFFunctions.Create3DView36x24(view3D, _MainWindow, ServerTime, document));
                        break;
                }
            }

            return outputPages;
        }

        /// <summary>
        /// The views come from the caller, but the paper size still comes from the shared
        /// PrintedViews3DInformation instance.
        /// </summary>
        public List<PdfPage> CreateCustom3DPrintedView(MainWindow _MainWindow, DateTime ServerTime, List<PrintedView3DInformation> printedViews, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            foreach (PrintedView3DInformation view3D in printedViews)
            {
                switch (PrintedViews3DInformation.Instance.PaperSize)
                {
                    case "":
                    case "Letter":
                        // A view qualifies with a DrawingImage, or with a non-empty ImageFilename
                        // that exists on disk.
                        if (view3D.DrawingImage != null || (view3D.ImageFilename != string.Empty && File.Exists(view3D.ImageFilename))) outputPages.Add(PDFFunctions.Create3DView11x85(view3D, _MainWindow, ServerTime, document));
                        break;

                    case "Legal":
                        if (view3D.DrawingImage != null || (view3D.ImageFilename != string.Empty && File.Exists(view3D.ImageFilename))) outputPages.Add(PDFFunctions.Create3DView14x85(view3D, _MainWindow, ServerTime, document));
                        break;

                    case "Ledger":
                        if (view3D.DrawingImage != null || (view3D.ImageFilename != string.Empty && File.Exists(view3D.ImageFilename))) outputPages.Add(PDFFunctions.Create3DView17x11(view3D, _MainWindow, ServerTime, document));
                        break;

                    case "Arch D":
                        if (view3D.DrawingImage != null || (view3D.ImageFilename != string.Empty && File.Exists(view3D.ImageFilename))) outputPages.Add(PDFFunctions.Create3DView36x24(view3D, _MainWindow, ServerTime, document));
                        break;
                }
            }

            return outputPages;
        }

        /// <summary>
        /// Index 0 selects the 11x85 builders, 1 the 14x85, 2 the 17x11 and 3 the 36x24. Views with
        /// 1, 2 or 4 images get a page, and any other image count, including 0 and 3, gets none.
        /// </summary>
        public List<PdfPage> CreateElevations(MainWindow _MainWindow, DateTime ServerTime, Dictionary<Guid, ElevationViewInformation> ElevationTabList, PdfDocument document)
        {
            List<PdfPage> outputPages = new List<PdfPage>();

            foreach (ElevationViewInformation view in ElevationTabList.Values)
            {
                

                //Fix bug with the combo box not loading the default value
                if (view.PaperSizeCbSelectedIndex == -1) view.PaperSizeCbSelectedIndex = 0;

                // The -1 index reset above is written back to the view object, so it persists
                // after this call.
                if (view.ElevationImages.Count == 1)
                {
                    switch (view.PaperSizeCbSelectedIndex)
                    {
                        case 0:
                            if (view.ElevationImages.Count > 0) outputPages.Add(PDFFunctions.CreateElevation11x85(view, _MainWindow, ServerTime, document));
                            break;

                        case 1:
                            if (view.ElevationImages.Count > 0) outputPages.Add(PDFFunctions.CreateElevation14x85(view, _MainWindow, ServerTime, document));
                            break;

                        case 2:
                            if (view.ElevationImages.Count > 0) outputPages.Add(PDFFunctions.CreateElevation17x11(view, _MainWindow, ServerTime, document));
                            break;

                        case 3:
                            if (view.ElevationImages.Count > 0) outputPages.Add(PDFFunctions.CreateElevation36x24(view, _MainWindow, ServerTime, document));
                            break;
                    }
                }
                else if (view.ElevationImages.Count == 2)
                {
                    switch (view.PaperSizeCbSelectedIndex)
                    {
                        case 0:
                            outputPages.Add(PDFFunctions.Create2Elevation11x85(view, _MainWindow, ServerTime, document));
                            break;

                        case 1:
                            outputPages.Add(PDFFunctions.Create2Elevation14x85(view, _MainWindow, ServerTime, document));
                            break;

                        case 2:
                            outputPages.Add(PDFFunctions.Create2Elevation17x11(view, _MainWindow, ServerTime, document));
                            break;

                        case 3:
                            outputPages.Add(PDFFunctions.Create2Elevation36x24(view, _MainWindow, ServerTime, document));
                            break;
                    }
                }
                else if (view.ElevationImages.Count == 4)
                {
                    switch (view.PaperSizeCbSelectedIndex)
                    {
                        case 0:
                            outputPages.Add(PDFFunctions.Create4Elevation11x85(view, _MainWindow, ServerTime, document));
                            break;

                        case 1:
                            outputPages.Add(PDFFunctions.Create4Elevation14x85(view, _MainWindow, ServerTime, document));
                            break;

                        case 2:
                            outputPages.Add(PDFFunctions.Create4Elevation17x11(view, _MainWindow, ServerTime, document));
                            break;

                        case 3:
                            outputPages.Add(PDFFunctions.Create4Elevation36x24(view, _MainWindow, ServerTime, document));
                            break;
                    }
                }
            }

            return outputPages;
        }

        /// <summary>
        /// Counts the children on the design panel with both the same FileName and the same
        /// PartNumber as part, including part itself if it is on the panel.
        /// </summary>
        public int GetQty(DesignTab dt, Component2D part)
        {
            var res = from child in dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).FileName == part.FileName) && ((child as Component2D).PartNumber == part.PartNumber)).OrderBy(child => (child as Component2D).FileName) select (child as Component2D);
            return res.Count();
        }
        
        /// <summary>
        /// Counts by FileName only, then adds the QtyOverride of the first match. First throws when
        /// no child matches, so part's file name must be present on the panel.
        /// </summary>
        public int GetOverrideQty(DesignTab dt, Component2D part)
        {
            var res = from child in dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).FileName == part.FileName)).OrderBy(child => (child as Component2D).FileName) select (child as Component2D);
            return Convert.ToInt32(res.Count() + res.First().QtyOverride);
        }

        /// <summary>
        /// The first test uses integer division, so with 7 elevated events the threshold is 3.
        /// Otherwise the result is Ceiling((elevated − 1) / 3). For example, 10 elevated events and
        /// 4 ramp events give 4 &gt; 5 false, so Ceiling(9 / 3) = 3. With 0 elevated events the
        /// result is 0.
        /// </summary>
        public int GetRequiredNumberOfGroundLevelEvents(int numberOfElevatedEvents, int numberOfRampAccessibleEvents, int UniqueItemsListCount)
        {
            // The zero result needs both more ramp events than half the elevated events and a
            // UniqueItemsListCount of at least 3.
            if (numberOfRampAccessibleEvents > numberOfElevatedEvents / 2 && !(UniqueItemsListCount < 3)) return 0;

            return (int)Math.Ceiling((double)(numberOfElevatedEvents - 1) / 3.0);
        }

        /// <summary>
        /// Below 20 the result is half the count, rounded up at .5, so 7 gives Floor(4.0) = 4. From
        /// 20 up, Math.Round uses banker's rounding by default, so 22 / 4 = 5.5 gives 6 and 26 / 4
        /// = 6.5 also gives 6.
        /// </summary>
        public int GetRequiredNumberOfAccessibleEvents(int numberOfElevatedEvents)
        {
            if (numberOfElevatedEvents < 20)
                return (int)Math.Floor((double)numberOfElevatedEvents / 2.0 + 0.5);

            return (int)Math.Round((double)numberOfElevatedEvents / 4.0);
        }

        /// <summary>
        /// Uses the same zero test as GetRequiredNumberOfGroundLevelEvents. Otherwise the count is
        /// looked up by range.
        /// </summary>
        public int GetRequiredNumberOfGroundTypes(int numberOfElevatedEvents, int numberOfRampAccessibleEvents, int UniqueItemsListCount)
        {
            if (numberOfRampAccessibleEvents > numberOfElevatedEvents / 2 && !(UniqueItemsListCount < 3)) return 0;
            else
            {
                // The ranges are: 0–1 gives 0, 2–4 gives 1, 5–7 gives 2, 8–19 gives 3, 20–25 gives
                // 4, and 26 or more gives 5. Negative counts fall into the first range.
                if (numberOfElevatedEvents <= 1) return 0;
                else if (numberOfElevatedEvents <= 4) return 1;
                else if (numberOfElevatedEvents <= 7) return 2;
                else if (numberOfElevatedEvents <= 19) return 3;
                else if (numberOfElevatedEvents <= 25) return 4;
                else return 5;
            }
        }

        /// <summary>
        /// Below 20 the result is always 0. From 20 up it is the count / 4 with banker's rounding,
        /// so 30 gives 7.5, which rounds to 8.
        /// </summary>
        public int GetRequiredNumberOfRampAccessibleEvents(int numberOfElevatedEvents)
        {
            if (numberOfElevatedEvents < 20)
                return 0;

            return (int)Math.Round((double)numberOfElevatedEvents / 4.0);
        }

        /// <summary>
        /// Groups the IDs of non-post components by layer, with keys in the order of
        /// LayerManager.Instance.Layers. Layers that have no such component are left out.
        /// </summary>
        public Dictionary<int, List<Guid>> GetTopViewStructureLevels(UIElementCollection uiElements)
        {
            Dictionary<int, List<Guid>> structureList = new Dictionary<int, List<Guid>>();

            List<int> TopLayers = new List<int>();
            List<Component2D> Structure = new List<Component2D>();

            foreach (System.Windows.UIElement element in uiElements)
            {
                if (element is Component2D)
                {
                    Component2D child = element as Component2D;
                    // Any family whose upper-cased name contains "POSTS" is excluded, which covers
                    // the Revolution post families too.
                    if (!child.Family.ToUpper().Contains("POSTS"))
                    {
                        if (!TopLayers.Contains(child.Layer)) TopLayers.Add(child.Layer);
                        Structure.Add(child);
                    }
                }
            }

            // A component whose layer is not in LayerManager.Instance.Layers is dropped. A layer
            // listed twice there would make Dictionary.Add throw.
            foreach (int layer in LayerManager.Instance.Layers)
            {
                List<Guid> layerList = Structure.Where(c => c.Layer == layer).Select(id => id.ID).ToList();
                if (layerList.Count > 0)
                {
                    structureList.Add(layer, layerList);
                }
            }

            return structureList;
        }

        /// <summary>
        /// Makes a locked, non-hit-testable top-view copy of every Component2D on the tab, loaded
        /// from LibraryPath by file name. Position, size, rotation, ID and the dependency and
        /// location data are carried over from the design component.
        /// </summary>
        public List<UIElement> GetOutputComponentsFromDesignTab(string LibraryPath, DesignTab dt, TranslateTransform translateTrans, bool topViewStructure)
        {
            UIElementCollection uiElements = dt.DesignPanel.Children;
            List<UIElement> outputComponents = new List<UIElement>();

            foreach (System.Windows.UIElement element in uiElements)
            {
                if (element is Component2D)
                {
                    Component2D comp = element as Component2D;

                    // Exact "POSTS" and "POSTS - REVOLUTION" families take this branch. Unlike the
                    // other branch, it sets neither ZIndex nor DesignTab.
                    if (comp.Family.ToUpper() == "POSTS" || comp.Family.ToUpper() == "POSTS - REVOLUTION")
                    {

                        double x = (double)comp.GetValue(Canvas.LeftProperty) + comp.DesiredSize.Width / 2;
                        double y = (double)comp.GetValue(Canvas.TopProperty) + comp.DesiredSize.Height / 2;
                        Point location = new Point(x, y);
                        location = translateTrans.Transform(location);
                        Component2D child = Utilities.GetComponent2DTopView(comp.FileName, LibraryPath);
                        child.Position = new Point(comp.Position.X, comp.Position.Y);
                        child.Name = comp.Name;
                        // The rotation is negated for the top view.
                        child.Rotation = -comp.Rotation;
                        child.Height = comp.ActualHeight;
                        child.Width = comp.ActualWidth;
                        child.ID = comp.ID;
                        child.InsertionPoint = comp.InsertionPoint;
                        child.DependentComponents = comp.DependentComponents;
                        child.PostLocations = comp.PostLocations;
                        child.AccessoryLocations = comp.AccessoryLocations;
                        child.DesignHeight = comp.DesignHeight;
                        child.IsHitTestVisible = false;
                        child.Locked = true;
                        // The design position copied above is replaced by its translated value.
                        // For example, (100, 50) with a translation of (20, −10) becomes (120,
                        // 40).
                        child.Position = translateTrans.Transform(child.Position);
                        child.ColorOverrides = comp.ColorOverrides;
                        child.ActiveMount = comp.ActiveMount;
                        
                        outputComponents.Add(child);
                    }
                    else
                    {
                        Component2D child = Utilities.GetComponent2DTopView(comp.FileName, LibraryPath);
                        child.Position = new Point(comp.Position.X, comp.Position.Y);
                        child.Name = comp.Name;
                        child.Rotation = -comp.Rotation;
                        child.Height = comp.ActualHeight;
                        child.Width = comp.ActualWidth;
                        child.ID = comp.ID;
                        // Non-post components keep their panel z-order in the output, and they
                        // also get DesignTab set below.
                        child.ZIndex = Panel.GetZIndex(comp);
                        child.InsertionPoint = comp.InsertionPoint;
                        child.DependentComponents = comp.DependentComponents;
                        child.PostLocations = comp.PostLocations;
                        child.AccessoryLocations = comp.AccessoryLocations;
                        child.DesignHeight = comp.DesignHeight;
                        child.IsHitTestVisible = false;
                        child.Locked = true;
                        child.Position = translateTrans.Transform(child.Position);
                        child.ColorOverrides = comp.ColorOverrides;
                        child.ActiveMount = comp.ActiveMount;
                        child.DesignTab = dt;
                        outputComponents.Add(child);
                    }
                }
            }

            return outputComponents;
        }

        /// <summary>
        /// Returns the original deck components in panel order, not copies. The family test is
        /// exact after upper-casing.
        /// </summary>
        public List<Component2D> GetDecksFromDesignTab(string LibraryPath, UIElementCollection children)
        {
            List<Component2D> decks = new List<Component2D>();

            foreach (System.Windows.UIElement element in children)
            {
                if (element is Component2D && (element as Component2D).Family.ToUpper() == "DECKS")
                {
                    Component2D deckComponent = element as Component2D;
                    decks.Add(deckComponent);
                }
            }

            return decks;
        }

        /// <summary>
        /// Returns the deck children as UIElements, using the same exact "DECKS" family test.
        /// </summary>
        private List<UIElement> GetDecks(UIElementCollection uiElements)
        {
            var res = from child in uiElements.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).Family.ToUpper() == "DECKS")) select child;

            return res.ToList();
        }

        /// <summary>
        /// Returns the IDs of decks whose DesignHeight equals height exactly. No match gives an
        /// empty list.
        /// </summary>
        private List<Guid> GetAllDecksAtHeight(int height, UIElementCollection uiElements)
        {
            var deckComponents = GetDecks(uiElements);

            var res = from element in deckComponents.Where(element => ((element as Component2D).DesignHeight == height)) select ((element as Component2D).ID);

            return res.ToList();
        }

        /// <summary>
        /// Maps the five display names to short system codes, case-sensitively. Any other text,
        /// including null, returns an empty string.
        /// </summary>
        private string ConvertSystemType(string systype)
        {
            switch (systype)
            {
                case "Round 3.5":
                    return "R35";
                case "Round 5":
                    return "R5";
                case "Revolution":
                    return "RV5";
                case "Revolution Hybrid 3":
                    return "RH3";
                case "Revolution Hybrid 5":
                    return "RH5";
            }

            return "";
        }
        
        /// <summary>
        /// Every branch assigns all three out values. An unmatched type, including an empty string,
        /// falls back to black with height 42 and size 15.
        /// </summary>
        private void SetOutputText(string systemType, out string fontBackColor, out int fontHeight, out int fontSize)
        {
            if (systemType == "R5")
            {
                fontBackColor = "DodgerBlue";
                fontHeight = 53;
                fontSize = 35;
            }
            else if (systemType == "R35")
            {
                fontBackColor = "Red";
                fontHeight = 45;
                fontSize = 30;
            }
            else if (systemType == "RV5" || systemType == "RH5" || systemType == "RH3")
            {
                fontBackColor = "Teal";
                fontHeight = 45;
                fontSize = 30;
            }
            else if (systemType == "Mixed Types")
            {
                fontBackColor = "Gray";
                fontHeight = 42;
                fontSize = 15;
            }
            else
            {
                fontBackColor = "Black";
                fontHeight = 42;
                fontSize = 15;
            }
        }
    }
}
