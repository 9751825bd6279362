/*
 * Builds a sales order XML document from the open design tabs, writes it to a user-chosen file,
 * and turns saved sales order files into export forms or reports. GenerateAXSalesOrderOutput
 * writes the order header and attachment notes first. It then walks every DesignTab, checking
 * material colors and sorting components into numbered dictionaries, and passes those dictionaries
 * to the block exporters to build the line section. The export is saved only when no tab reported
 * a missing color. The two report entry points ask for an existing XML file, accept it only if its
 * root element is SalesOrder, and hand it to the form or text report builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Speech.Synthesis;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using System.Security.Cryptography;
using GraphicsHelper;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using System.Windows.Media;

namespace PlayDesigner.UI
{
	public partial class DesignTabFunctions
	{
        /// <summary>
        /// Returns true only when the file was saved. It returns false on a cancelled dialog, an
        /// empty customer account, missing material colors or any caught exception. Exporting has
        /// side effects on the design: tabs without clean functions have orphaned caps, posts and
        /// attachments removed, and post components get their "Posts_" color override rewritten.
        /// When comments is true, XComment nodes are added for readability and the flag is passed
        /// on to each block exporter.
        /// </summary>
        public static bool GenerateAXSalesOrderOutput(MainWindow mw, bool comments)
        {
            try
            {
                // Nullable because the Win32 dialog returns null, false or true. Only an explicit
                // true proceeds, so cancel and null both fall through to return false.
                Nullable<bool> selectedFormat = false;
                // Cleared as soon as any design tab has a colorable mesh with an empty color
                // value. That blocks saving even though the XML has already been built.
                bool allItemsHaveColors = true;
                // The default file name is the project's purchase ID, so the user normally only
                // confirms the folder.
                SaveFileDialog dlg = new SaveFileDialog()
                {
                    Filter = "XML Files |*.xml",
                    RestoreDirectory = true,
                    FileName = ProjectProperties.Instance.PurchaseID
                };

                // ShowDialog can throw when the preset FileName is not usable as a file name. The
                // catch clears it and shows the dialog again with no suggestion. A second failure
                // reaches the outer catch and its error box.
                try
                {
                    selectedFormat = dlg.ShowDialog();
                }
                catch
                {
                    dlg.FileName = string.Empty;
                    selectedFormat = dlg.ShowDialog();
                }

                string filename = string.Empty;
                // Remembered so the active tab can be put back after export, since the export work
                // can change which tab is selected.
                int index = mw.tabControl.SelectedIndex;
                if (selectedFormat == true)
                {
                    filename = dlg.FileName;
                    // Gathers the header values from the main window. Every field is later
                    // trimmed, so each is expected to be a non-null string.
                    AXSalesOrderData axData = new AXSalesOrderData(mw);
                    // An empty customer account leaves nothing useful to send, so the method stops
                    // before building any XML or touching the design tabs.
                    if (axData.CustAccount == string.Empty) return false; // Can't produce anything

                    try
                    {
                        // Guards the case where the dialog confirmed with no file name. Nothing is
                        // written and the method returns false at the end.
                        if (dlg.FileName != "")
                        {
                            XDocument doc = new XDocument();
                            // Header fields are written in this fixed order, each trimmed of
                            // surrounding whitespace. Element names keep their exact casing, for
                            // example "Custaccount".
                            XElement salesOrderElement = new XElement("SalesOrder",
                                new XElement("CustomerReference", axData.CustomerReference.Trim()),
                                new XElement("Custaccount", axData.CustAccount.Trim()),
                                new XElement("CustGroup", axData.CustGroup.Trim()),
                                new XElement("DlvMode", axData.DlvMode.Trim()),
                                new XElement("DlvTerm", axData.DlvTerm.Trim()),
                                new XElement("CurrencyCode", axData.CurrencyCode.Trim()),
                                new XElement("ProjectType", axData.ProjectType.Trim()),
                                new XElement("LanguageId", axData.LanguageId.Trim()),
                                new XElement("DlvReason", axData.DlvReason.Trim()),
                                new XElement("SalesGroup", axData.SalesGroup.Trim()),
                                new XElement("SalesUnitId", axData.SalesUnitId.Trim()),
                                new XElement("TaxGroup", axData.TaxGroup.Trim()),
                                new XElement("URL", axData.URL.Trim()),
                                new XElement("ReceiptDateRequested", axData.ReceiptDateRequested.Trim()),
                                new XElement("ShippingDateRequested", axData.ShippingDateRequested.Trim()),
                                new XElement("CustomerRequisition", axData.CustomerRequisition.Trim()),
                                new XElement("DeliveryName", axData.DeliveryName.Trim()),
                                new XElement("DeliveryAddress", axData.DeliveryAddress.Trim()),
                                new XElement("DeliveryStreet", axData.DeliveryStreet.Trim()),
                                new XElement("DeliveryZipCode", axData.DeliveryZipCode.Trim()),
                                new XElement("DeliveryCity", axData.DeliveryCity.Trim()),
                                new XElement("DeliveryCounty", axData.DeliveryCounty.Trim()),
                                new XElement("DeliveryState", axData.DeliveryState.Trim()),
                                new XElement("DeliveryCountryRegionId", axData.DeliveryCountryRegionId.Trim()),
                                new XElement("PaymentTerms", axData.PaymentTerms.Trim()),
                                new XElement("SalesResponsibleFirstName", axData.SalesResponsibleFirstName.Trim()),
                                new XElement("SalesResponsibleLastName", axData.SalesResponsibleLastName.Trim()),
                                new XElement("SalesTakerFirstName", axData.SalesTakerFirstName.Trim()),
                                new XElement("SalesTakerLastName", axData.SalesTakerLastName.Trim()),
                                new XElement("Freight", axData.Freight.Trim()));

                            if (comments) // If comments are requested, then comments are generated to make the file easier to read
                            {
                                salesOrderElement.Add(new XComment("Notes"));
                            }

                            // Adds one Attachments element per project note, directly under
                            // SalesOrder, with the dictionary key as its LineNumber. These come
                            // before the SalesOrderLine element, which is appended last.
                            foreach (KeyValuePair<int, AttachmentNotes> nKvp in ProjectProperties.Instance.AttachmentNotesDictionary)
                            {
                                string nType = axData.AttachmentType.Trim();
                                // The only case that changes the attachment type: an external note
                                // whose text is exactly "Installation Address" becomes "ShipNote".
                                // Every other note uses the order's default attachment type.
                                if (nKvp.Value.Note.Trim() == "Installation Address" && nKvp.Value.NoteType.Trim() == "External")
                                    nType = "ShipNote";
                                XElement attachmentsElement = new XElement("Attachments",
                                    new XElement("LineNumber", nKvp.Key),
                                    new XElement("CustomerReference", axData.AttachmentCustomerReference.Trim()),
                                    new XElement("AttachmentType", nType),
                                    new XElement("AttachmentNotes", nKvp.Value.Note.Trim()),
                                    new XElement("AttachmentNoteRestriction", nKvp.Value.NoteType.Trim()),
                                    new XElement("AttachmentNotesMemo", nKvp.Value.Memo.Trim()));

                                salesOrderElement.Add(attachmentsElement);
                            }

                            // A single running line number shared by all block dictionaries,
                            // starting at 1. Structure tabs and individual components take numbers
                            // from the same sequence, so keys never collide across blocks. For
                            // example, a structure tab takes 1 and the next tab's two components
                            // take 2 and 3.
                            int j = 1;
                            // Keyed by line number. Structure tabs contribute one ready-built
                            // element each rather than individual components.
                            Dictionary<int, XElement> salesOrderStructures = new Dictionary<int, XElement>();
                            Dictionary<int, Component2D> salesOrderPCMDictionary = new Dictionary<int, Component2D>();
                            Dictionary<int, Component2D> salesOrderProductDictionary = new Dictionary<int, Component2D>();
                            Dictionary<int, Component2D> salesOrderPreDefinedVariantDictionary = new Dictionary<int, Component2D>();
                            // Maps each PCM or product line number back to the tab its component
                            // came from, so the block exporters can look up tab-level data.
                            // Structure lines are not entered here.
                            Dictionary<int, DesignTab> salesOrderTabDictionary = new Dictionary<int, DesignTab>();

                            // Collects the StructureBlock, PCM, product and predefined variant
                            // blocks in that order, when each is non-empty.
                            XElement salesOrderLineElement = new XElement("SalesOrderLine");

                            // Parse through every DesignTab
                            foreach (TabItem tabItem in mw.tabControl.Items)
                            {
                                if (tabItem is DesignTab)
                                {
                                    DesignTab dTab = tabItem as DesignTab;
                                    // When a tab's own clean functions are off, the export runs
                                    // the orphan cleanup itself, so exported lines do not include
                                    // unattached caps, posts or attachments.
                                    if (!dTab.CleanFunctionsEnabled)
                                    {
                                        DesignTabFunctions.CleanupOrphanPostCaps(dTab, false, true, true);
                                        DesignTabFunctions.DeleteOrphanedPosts(dTab, false);
                                        DesignTabFunctions.DeleteOrphanedAttachments(dTab, false);
                                    }

                                    // Materials check

                                    List<string> unknownPrefixes = new List<string>();
                                    // Despite its name, this becomes true when a colorable mesh on
                                    // the tab has no color value. A true value skips export of the
                                    // tab and stops the whole tab loop.
                                    bool validDesignTab = false;
                                    foreach (object obj in dTab.DesignPanel.Children)
                                    {
                                        if (obj is Component3D)
                                        {
                                            Component3D c3D = obj as Component3D;
                                            Component2D c2D = GetComponent2DFromID(dTab, c3D.ID);
                                            if (c3D != null && c2D != null)
                                            {
                                                List<ColorableItem> colorableMeshList = GetMeshPrefixesForComponent3D(dTab, c2D, c3D);
                                                foreach (ColorableItem ciItem in colorableMeshList)
                                                {
                                                    // Each prefix with an empty color is recorded once.
                                                    // Any empty color sets the flag, so a single
                                                    // uncolored mesh is enough to block the export.
                                                    if (ciItem.ColorValue == string.Empty && !unknownPrefixes.Contains(ciItem.Prefix))
                                                    {
                                                        unknownPrefixes.Add(ciItem.Prefix);
                                                        validDesignTab = true;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Tabs pass this point only when every colorable mesh has a
                                    // color.
                                    if (!validDesignTab)
                                    {
                                        // Compared in upper case, so any casing of "Structure"
                                        // exports the whole tab as one structure element instead
                                        // of per-component lines.
                                        if (dTab.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                                        {
                                            // Export the Structure items
                                            XElement structureLineElement = DesignTabFunctions.ExportSalesOrderStructureItems(dTab, j, comments);
                                            // The structure element is built with the current line
                                            // number before it is stored, so its internal
                                            // numbering matches its dictionary key.
                                            salesOrderStructures.Add(j, structureLineElement);
                                            j++;
                                        }
                                        else
                                        {
                                            // Per tab, maps a post component's ID to category keys
                                            // and color names. Only the "Posts_" key is filled
                                            // here.
                                            Dictionary<Guid, Dictionary<string, string>> colorOverrides = new Dictionary<Guid, Dictionary<string, string>>();
                                            foreach (object obj in dTab.DesignPanel.Children)
                                            {
                                                if (obj is Component2D)
                                                {
                                                    Component2D comp2D = obj as Component2D;
                                                    Component3D comp3D = GetComponent3DFromID(dTab, comp2D.ID);
                                                    if (comp2D != null)
                                                    {
                                                        // Posts see if main post has override
                                                        List<AdvColorData> postOverrideData = new List<AdvColorData>();
                                                        // Only posts and post caps are checked for
                                                        // overrides. Other families skip straight to the
                                                        // override merge and classification below.
                                                        if (comp2D.Family.ToUpper() == "POSTS" || comp2D.Family.ToUpper() == "POST CAPS")
                                                        {
                                                            foreach (Guid depID in comp2D.DependentComponents)
                                                            {
                                                                Component2D dependentComp2D = GetComponent2DFromID(dTab, depID);
                                                                if (dependentComp2D != null)
                                                                {
                                                                    // A dependent (for example a panel hosting posts)
                                                                    // lists the posts it places. The override is stored
                                                                    // on the placement entry whose PostID matches this
                                                                    // post's ID.
                                                                    if (dependentComp2D.PostLocations.Count > 0)
                                                                    {
                                                                        foreach (PostInformation pi in dependentComp2D.PostLocations)
                                                                        {
                                                                            if (comp2D.ID.ToString() == pi.PostID.ToString())
                                                                            {
                                                                                // An empty override color means none was set for
                                                                                // this placement, so nothing is recorded for it.
                                                                                if (pi.PostOverrideColor != string.Empty)
                                                                                {
                                                                                    AdvColorData acde = new AdvColorData()
                                                                                    {
                                                                                        PostOverrideColor = pi.PostOverrideColor,
                                                                                        Post2D = comp2D,
                                                                                        Dependent2D = dependentComp2D
                                                                                    };

                                                                                    if (acde.Post2D != null)
                                                                                    {
                                                                                        Component3D post3D = DesignTabFunctions.GetComponent3DFromID(dTab, acde.Post2D.ID);
                                                                                        if (post3D != null)
                                                                                        {
                                                                                            acde.Post3D = post3D;
                                                                                            // Captures the post's current prefix and brush
                                                                                            // colors. Below, the first entry's brush color is
                                                                                            // turned back into a named "Posts_" color.
                                                                                            acde.PostPrefixes = DesignTabFunctions.GetPrefixColorListForComponent(post3D);
                                                                                        }
                                                                                        postOverrideData.Add(acde);
                                                                                        // Stops scanning this dependent's placements after
                                                                                        // the first matching override. At most one entry is
                                                                                        // recorded per dependent, but several dependents can
                                                                                        // each add one.
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // The ID is added to the dictionary before the
                                                        // "Posts_" check, and that key is only added once
                                                        // per ID, so a component seen again keeps its first
                                                        // result.
                                                        if (postOverrideData.Count > 0)
                                                        {
                                                            if (!colorOverrides.ContainsKey(comp2D.ID))
                                                            {
                                                                colorOverrides.Add(comp2D.ID, new Dictionary<string, string>());
                                                            }
                                                            if (!colorOverrides[comp2D.ID].ContainsKey("Posts_"))
                                                            {
                                                                // With exactly one override entry, the post's actual
                                                                // first mesh color wins when it maps to a named
                                                                // "Posts_" color. Otherwise the stored override
                                                                // string is used unchanged.
                                                                if (postOverrideData.Count == 1)
                                                                {
                                                                    AdvColorData advData = postOverrideData.First();
                                                                    if (advData.Post3D != null)
                                                                    {
                                                                        string postsCategory = "Posts_";
                                                                        // First() assumes the post mesh reports at least one
                                                                        // prefix whenever its 3D component was found.
                                                                        string prefix1 = advData.PostPrefixes.First().Prefix;
                                                                        string hex1 = advData.PostPrefixes.First().BrushValue;
                                                                        if (prefix1 != string.Empty && hex1 != string.Empty)
                                                                        {
                                                                            // Converts the hex brush value into a color and asks
                                                                            // the color manager for its name within the "Posts_"
                                                                            // category. An empty result means no named color
                                                                            // matches.
                                                                            string colorName = ColorManager.Instance.GetColorNameFromColor(postsCategory, Converter.GetColorFromHexString(hex1));
                                                                            if (colorName != string.Empty)
                                                                            {
                                                                                advData.PostOverrideColor = colorName;
                                                                            }
                                                                        }
                                                                    }
                                                                    // Records the chosen value even if the lookup
                                                                    // failed, so a post with an override always ends up
                                                                    // with a "Posts_" entry.
                                                                    colorOverrides[comp2D.ID].Add("Posts_", advData.PostOverrideColor);
                                                                }
                                                                else
                                                                {
                                                                    // With several override entries, the last entry
                                                                    // whose first prefix maps to a color name decides
                                                                    // the value. If none maps, the last entry's stored
                                                                    // override color is kept.
                                                                    string postOverride = postOverrideData.Last().PostOverrideColor;
                                                                    foreach (AdvColorData advData in postOverrideData)
                                                                    {
                                                                        if (advData.Post3D != null)
                                                                        {
                                                                            string postsCategory = "Posts_";
                                                                            string prefix1 = advData.PostPrefixes.First().Prefix;
                                                                            string hex1 = advData.PostPrefixes.First().BrushValue;
                                                                            if (prefix1 != string.Empty && hex1 != string.Empty)
                                                                            {
                                                                                string colorName = ColorManager.Instance.GetColorNameFromColor(postsCategory, Converter.GetColorFromHexString(hex1));
                                                                                if (colorName != string.Empty)
                                                                                {
                                                                                    postOverride = colorName;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    colorOverrides[comp2D.ID].Add("Posts_", postOverride);
                                                                }

                                                            }
                                                        }
                                                    }

                                                    // Copies the computed override onto the component
                                                    // itself. An existing "Posts_" entry is overwritten
                                                    // and a missing one is added, so the block exporters
                                                    // read the value from the component.
                                                    if (comp2D.ColorOverrides.ContainsKey("Posts_") && colorOverrides.ContainsKey(comp2D.ID))
                                                    {
                                                        comp2D.ColorOverrides["Posts_"] = colorOverrides[comp2D.ID]["Posts_"];
                                                    }
                                                    else if (colorOverrides.ContainsKey(comp2D.ID))
                                                    {
                                                        comp2D.ColorOverrides.Add("Posts_", colorOverrides[comp2D.ID]["Posts_"]);
                                                    }

                                                    // A component whose 3D model has no colorable
                                                    // prefixes is exported as a plain product line.
                                                    // Components with at least one prefix go to the PCM
                                                    // block, each taking the next line number and
                                                    // recording its tab.
                                                    if (GetPrefixListForComponent(comp3D).Count == 0)
                                                    {
                                                        salesOrderProductDictionary.Add(j, comp2D);
                                                        salesOrderTabDictionary.Add(j, dTab);
                                                        j++;
                                                    }
                                                    else
                                                    {
                                                        if (comp2D.PartNumber.Substring(0, 2) == "S-" || DesignTabFunctions.GetPrefixListForComponent(comp3D).Count > 0)
                                                        {
                                                            salesOrderPCMDictionary.Add(j, comp2D);
                                                            salesOrderTabDictionary.Add(j, dTab);
                                                            j++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The first tab with a missing color stops processing of
                                        // all later tabs. The XML built so far is discarded
                                        // because the save branch below is skipped.
                                        allItemsHaveColors = false;
                                        break;
                                    }
                                }
                            }

                            // Structure elements are wrapped in one StructureBlock in insertion
                            // order, which follows ascending line numbers.
                            if (salesOrderStructures.Count > 0)
                            {
                                XElement structureBlockElement = new XElement("StructureBlock");
                                foreach (XElement xe in salesOrderStructures.Values)
                                {
                                    structureBlockElement.Add(xe);
                                }
                                salesOrderLineElement.Add(structureBlockElement);
                            }

                            // Write PCM Lines
                            if (salesOrderPCMDictionary.Count > 0)
                            {
                                // The PCM and product exporters receive the shared tab dictionary
                                // and pick out the entries for their own line numbers.
                                XElement sopcmElement = DesignTabFunctions.ExportSalesOrderPCMBlock(salesOrderTabDictionary, salesOrderPCMDictionary, comments);
                                salesOrderLineElement.Add(sopcmElement);
                            }
                            // Write ProductBlock Lines
                            if (salesOrderProductDictionary.Count > 0)
                            {
                                XElement soProductElement = DesignTabFunctions.ExportSalesOrderProductBlock(salesOrderTabDictionary, salesOrderProductDictionary, comments);
                                salesOrderLineElement.Add(soProductElement);
                            }
                            // Write Predefined Variant Lines
                            if (salesOrderPreDefinedVariantDictionary.Count > 0)
                            {
                                XElement soPreElement = DesignTabFunctions.ExportSalesOrderPreDefinedVariantBlock(salesOrderTabDictionary, salesOrderPreDefinedVariantDictionary, comments);
                                salesOrderLineElement.Add(soPreElement);
                            }

                            // The line section goes after the header fields and all Attachments
                            // elements, making it the last child of SalesOrder.
                            salesOrderElement.Add(salesOrderLineElement);
                            doc.Add(salesOrderElement);
                            if (allItemsHaveColors)
                            {
                                // The missing items list is reset only when the items dictionary
                                // is empty, so entries gathered against a loaded dictionary carry
                                // over between exports.
                                if (AXItemsDictionary.Count == 0)
                                    mw.MissingExportItems.Clear(); // The AX Items Dictionary only needs to be read ONE time unless is resets.

                                // Builds the export form from the in-memory document before saving
                                // it. Its result only decides whether the folder is opened, and
                                // the file is saved either way.
                                bool success = CreateExportFormFromXDocument(mw, doc, mw.MissingExportItems, false);
                                // An exception while saving is caught by the inner handler, so the
                                // method then returns false with no dialog shown to the user.
                                doc.Save(filename);
                                if (success)
                                {
                                    // Open the file location
                                    try
                                    {
                                        FileInfo fi = new FileInfo(filename);
                                        // Opens the folder that holds the saved file. A failure
                                        // here is only logged and does not change the true result.
                                        Utilities.Utilities.Run(fi.DirectoryName, "", false);
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(ex.Message);
                                    }
                                }
                                // Restores the tab that was active before export, since the export
                                // process may have changed the selection.
                                mw.tabControl.SelectedIndex = index; // Failsafe
                                return true;
                            }
                            else
                            {
                                // Shown only after a full tab walk found a missing color. The
                                // message points the user to the red color expanders in 3D mode.
                                MessageBox.Show("PlayDesigner cannot produce the AX output file because your KCD file contains missing material colors in your DesignTab(s). In 3D Mode, please select a color swatch from the color expanders marked red in the Colors Panel. When all missing material colors are eliminated, you will be able to produce the AX output normally.", "Cannot Produce AX Output File", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // Errors while building or saving the document are only written to the
                        // console. Execution then falls through to return false with no message
                        // box.
                        Console.WriteLine(exp.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the save dialog retry or from gathering the header data,
                // and shows the message with any inner exception.
                MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}", ex.Message, ex.InnerException), "SalesOrder Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Reached on cancel, an empty file name, or an error logged by the inner handler.
            return false;
        }

        /// <summary>
        /// Loads a previously saved sales order file and rebuilds its export form with the last
        /// flag true, unlike the generator, which passes false. The form builder's result is
        /// ignored here.
        /// </summary>
        public static void CreateExportReport(MainWindow mw)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Filter = "XML Files|*.xml;",
                    RestoreDirectory = true
                };
                // The dialog result is not checked. Because no file name is preset, cancelling
                // leaves FileName empty and the next check ends the method.
                openFileDialog.ShowDialog();

                if (openFileDialog.FileName != "")
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        // Parse the XML File to determine extents
                        XDocument d = XDocument.Load(openFileDialog.FileName);
                        // XDocument.Element looks only at the root, so the file is accepted only
                        // if its root element is SalesOrder, the element the generator writes as
                        // the root.
                        if (d.Element("SalesOrder") != null)
                        {
                            // Passes the main window's shared missing items list, so entries found
                            // here are added to the same list the generator uses.
                            CreateExportFormFromXDocument(mw, d, mw.MissingExportItems, true);
                        }
                        else MessageBox.Show(string.Format("The XML file {0}\ndoes not contain Sales Order Export Data.", openFileDialog.FileName), "Invalid XML File", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else MessageBox.Show(string.Format("Cannot find the file:\n{0}", openFileDialog.FileName));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Generating Export Report", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same file selection as the form report, but the caller supplies the missing items list
        /// and the work is handed to the XML-path helper.
        /// </summary>
        public static void CreateExportTextReport(List<string> MissingExportItems)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Filter = "XML Files|*.xml;",
                    RestoreDirectory = true
                };
                openFileDialog.ShowDialog();

                if (openFileDialog.FileName != "")
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        // The helper repeats the existence check, so it stays correct when given a
                        // path that did not come from this dialog.
                        CreateExportReportFromXML(openFileDialog.FileName, MissingExportItems);
                    }
                    else MessageBox.Show(string.Format("Cannot find the file:\n{0}", openFileDialog.FileName));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Generating Export Report", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Validates a path and root element before building the text report. Every failure becomes
        /// a message box, so callers never see an exception.
        /// </summary>
        private static void CreateExportReportFromXML(string filename, List<string> MissingExportItems)
        {
            try
            {
                // The file can disappear between selection and this check, so a missing file gets
                // its own message instead of a load exception.
                if (File.Exists(filename))
                {
                    // Parse the XML File to determine extents
                    XDocument d = XDocument.Load(filename);
                    if (d.Element("SalesOrder") != null)
                    {
                        // Only documents whose root is SalesOrder reach the report builder, which
                        // receives the caller's missing items list.
                        CreateExportReportFromXDocument(d, MissingExportItems);
                    }
                    else MessageBox.Show(string.Format("The XML file {0}\ndoes not contain Sales Order Export Data.", filename), "Invalid XML File", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else MessageBox.Show(string.Format("Cannot find the file:\n{0}", filename));
            }
            catch (Exception ex)
            {
                // Load or parse errors, such as malformed XML, end up here and are shown with the
                // same title as the other report errors.
                MessageBox.Show(ex.Message, "Error Generating Export Report", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
