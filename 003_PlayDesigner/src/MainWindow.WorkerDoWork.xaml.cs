/*
 * Loads a saved project file on a background thread and spreads its contents over the
 * application's singletons and this window's fields. It tells an encrypted file from a plain XML
 * file by its first five characters, loads the XDocument, and swaps in the document that
 * ReplaceGuidsInDesignTabs returns before anything else is read. The project header, global
 * settings, dealer, customer, shipping and install data come first, so that the distributor check
 * can compare the file's dealer against the current one. Underlays, site data, 3D views,
 * elevations and output settings follow in that order. The DesignTab elements to open are handed
 * back last, through e.Result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using MessageBox = System.Windows.MessageBox;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using Application = System.Windows.Application;

namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Private properties
        #endregion Private properties

        #region Private methods

        #region Background Worker DoWork Event
        // ------------------------------------------------------------
        // -------------Background Worker DoWork Event-----------------
        // ------------------------------------------------------------
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the BackgroundWorker thread. It fills the ProjectProperties, PDU,
            // TopViewSiteInformation and ProjectOutput singletons from the KCD file, and sets
            // e.Result to the list of DesignTab elements to open. The project header is read
            // inside a try block; if anything there throws, e.Result becomes "false" and no design
            // tab list replaces it.
            XElement underlay = null; ;
            // Resets FCLimit to MaxFCLimit before any file data is read, so a value left by the
            // project opened earlier does not carry into this load.
            FCLimit = MaxFCLimit;
            XDocument KCDDocumentFromMemory = null;
            // Only the first line of the file is inspected here. An empty file makes the [0] index
            // throw, and there is no try around this part, so the exception ends the worker.
            List<string> decryptionTesterList = PlayDesigner.Utilities.Utilities.ReadTxtListFromFile(_filename);
            // Substring(0, 5) needs a first line of at least five characters, or it throws. A
            // plain project whose first line begins "<?xml version=..." yields "<?xml" and skips
            // decryption. Any other start is treated as an encrypted file.
            string decryptionTester = decryptionTesterList[0].Substring(0, 5);
            if (decryptionTester != "<?xml")  // Open new encrypted method
            {
                // The AES key is not stored as plain text. It is produced at run time by running
                // Security.Decrypt over the fixed encoded string with the shared Salt value, and
                // it is passed straight to the decryptor.
                string combinedKey = Utilities.Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", SQL_Quavivan.Salt);
                // The decrypted XML is returned as an XDocument. If the call returns null,
                // KCDDocumentFromMemory stays null and the load below falls back to parsing the
                // file directly.
                KCDDocumentFromMemory = PlayDesigner.Utilities.AES.DecryptKCDToMemory(_filename, combinedKey); // Decrypt the KCD
            }

            // Both paths end with KCD_Document set. A plain file, or an encrypted file whose
            // in-memory decryption returned null, is parsed from disk with XDocument.Load. That
            // call throws on malformed XML, and nothing here catches it.
            KCD_Document = KCDDocumentFromMemory == null ? XDocument.Load(_filename) : KCDDocumentFromMemory;

            #region Replace Guids
            (XDocument KCD_Document, Dictionary<string, Dictionary<string, string>> GuidMapPerDesignTab) guids =
                ReplaceGuidsInDesignTabs(KCD_Document);
            KCD_Document = guids.KCD_Document;
            GuidMapPerDesignTab = guids.GuidMapPerDesignTab;
            #endregion
            // Everything from here to the matching catch reads the project header. The first
            // failure anywhere in this block skips the rest of the header and sets e.Result to
            // "false", but the loading that follows still runs.
            try
            {
                _OpeningFile = true;
                // Root attributes are handled one by one by local name. Names with no case in the
                // switch are ignored, and each case ends with continue, which moves on to the next
                // attribute of the foreach.
                IEnumerable<XAttribute> attributes = KCD_Document.Root.Attributes();
                if (attributes.Count() > 0)
                {
                    foreach (var attribute in attributes)
                    {
                        switch (attribute.Name.LocalName)
                        {
                            case "PurchaseID":
                                PlayDesigner.Data_Structures.ProjectProperties.Instance.PurchaseID =
                                    attribute.Value;
                                // The purchase record is fetched from the database with the
                                // PurchaseID just read. A null result is taken to mean the lookup
                                // has not succeeded yet.
                                Purchases po = SQL_Operations.GetPurchasesDataFromDatabase(
                                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PurchaseID, "Purchases");

                                // Polls with ThreadDelay until the lookup returns a record, so the
                                // worker blocks here for as long as the database keeps returning
                                // null. There is no retry limit and no timeout.
                                while (po == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    po = SQL_Operations.GetPurchasesDataFromDatabase(
                                        PlayDesigner.Data_Structures.ProjectProperties.Instance.PurchaseID,
                                        "Purchases");
                                }

                                if (po is not null)
                                {
                                    // The database name and number are stored here. Later reads of
                                    // ProjectName and ProjectNumber from the file are gated on an
                                    // empty PurchaseID, so for a project tied to a purchase these
                                    // values are the ones that stay.
                                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName =
                                        po.ProjectName;
                                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNumber =
                                        po.ProjectNumber;
                                }
                                continue;

                            case "Rev":
                                // An empty Rev stores 0 directly. A non-empty value that is not an
                                // integer, such as "3a", also ends as 0, because TryParse sets rev
                                // to 0 when it fails.
                                if (attribute.Value != string.Empty)
                                {
                                    int rev;
                                    int.TryParse(attribute.Value, out rev);
                                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Rev = rev;
                                }
                                else PlayDesigner.Data_Structures.ProjectProperties.Instance.Rev = 0;
                                continue;

                            case "RevDate":
                                PlayDesigner.Data_Structures.ProjectProperties.Instance.RevDate =
                                    attribute.Value;
                                continue;

                            case "RevBy":
                                PlayDesigner.Data_Structures.ProjectProperties.Instance.RevBy = attribute.Value;
                                continue;

                            case "RevNotes":
                                PlayDesigner.Data_Structures.ProjectProperties.Instance.RevNotes =
                                    attribute.Value;
                                continue;
                        }
                    }
                }


                // The ProjectProperties element is required. If it is missing, projectProperties
                // is null, the first Attribute call throws, and the catch marks the load as
                // failed.
                XElement projectProperties = KCD_Document.Root.Element("ProjectProperties");
                // The file's ProjectName is taken only when PurchaseID equals string.Empty, so a
                // name already fetched from the purchase database is not overwritten. The same
                // gate guards ProjectNumber here and both element-form reads further down.
                if (projectProperties.Attribute("ProjectName") != null &&
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PurchaseID == string.Empty)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName = projectProperties.Attribute("ProjectName").Value;

                if (projectProperties.Attribute("ProjectNumber") != null &&
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PurchaseID == string.Empty)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNumber = projectProperties.Attribute("ProjectNumber").Value;

                // Only the exact text "Yes" sets AgentsOfDiscovery to true. "yes", "True" or any
                // other value set it to false.
                if (projectProperties.Attribute("PlayGrndAdv") != null)
                    PlayDesigner.Data_Structures.PDU.Instance.AgentsOfDiscovery = projectProperties.Attribute("PlayGrndAdv").Value == "Yes" ? true : false;

                if (projectProperties.Attribute("Budget") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Budget = Convert.ToDouble(projectProperties.Attribute("Budget").Value);

                if (projectProperties.Attribute("CustomerName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerName = projectProperties.Attribute("CustomerName").Value;

                // Convert.ToBoolean accepts "True" or "false" in any letter case and throws on
                // anything else, "Yes" included. A throw ends the header read through the catch.
                if (projectProperties.Attribute("Zone") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone = Convert.ToBoolean(projectProperties.Attribute("Zone").Value);

                // Each count defaults to the text "0" when its attribute is absent. The element
                // pass further down uses these strings as its own fallback, so an attribute value
                // survives when no element is present.
                string sp_oec = projectProperties.Attribute("SP_OEC")?.Value ?? "0";

                string sp_oac = projectProperties.Attribute("SP_OAC")?.Value ?? "0";

                string sp_orc = projectProperties.Attribute("SP_ORC")?.Value ?? "0";

                string sp_ogc = projectProperties.Attribute("SP_OGC")?.Value ?? "0";

                string sp_otc = projectProperties.Attribute("SP_OTC")?.Value ?? "0";

                int oec;
                int oac;
                int orc;
                int ogc;
                int otc;
                // TryParse leaves 0 in the out variable on failure, so a value such as "two"
                // becomes a count of 0 rather than an error.
                int.TryParse(sp_oec, out oec);
                int.TryParse(sp_oac, out oac);
                int.TryParse(sp_orc, out orc);
                int.TryParse(sp_ogc, out ogc);
                int.TryParse(sp_otc, out otc);

                // The chained assignment stores the same parsed count in both the window's
                // SP_ADA_Counts and the ProjectProperties singleton's copy, keeping the two equal
                // after load.
                SP_ADA_Counts.OEC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OEC = oec;
                SP_ADA_Counts.OAC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OAC = oac;
                SP_ADA_Counts.ORC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.ORC = orc;
                SP_ADA_Counts.OGC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OGC = ogc;
                SP_ADA_Counts.OTC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OTC = otc;

                if (projectProperties.Attribute("AccountNum") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.AccountNum = projectProperties.Attribute("AccountNum").Value;

                if (projectProperties.Attribute("CustGroup") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustGroup = projectProperties.Attribute("CustGroup").Value;

                if (projectProperties.Attribute("ProjectNotes") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNotes = projectProperties.Attribute("ProjectNotes").Value;

                if (projectProperties.Attribute("ProjectType") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectType = projectProperties.Attribute("ProjectType").Value;

                if (projectProperties.Attribute("RequestedShipDate") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.RequestedShipDate = projectProperties.Attribute("RequestedShipDate").Value;

                if (projectProperties.Attribute("RequestedRecieptDate") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.RequestedRecieptDate = projectProperties.Attribute("RequestedRecieptDate").Value;

                if (projectProperties.Attribute("SalesOriginId") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesOriginId = projectProperties.Attribute("SalesOriginId").Value;

                if (projectProperties.Attribute("Contract") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Contract =
                        projectProperties.Attribute("Contract").Value;
                else
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Contract = "None";

                if (projectProperties.Attribute("DlvMode") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DlvMode = projectProperties.Attribute("DlvMode").Value;

                if (projectProperties.Attribute("DlvTerm") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DlvTerm = projectProperties.Attribute("DlvTerm").Value;

                if (projectProperties.Attribute("PaymentTerms") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PaymentTerms = projectProperties.Attribute("PaymentTerms").Value;

                if (projectProperties.Attribute("PayMode") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PayMode = projectProperties.Attribute("PayMode").Value;

                if (projectProperties.Attribute("SalesResponsibleFirstName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesResponsibleFirstName = projectProperties.Attribute("SalesResponsibleFirstName").Value;

                if (projectProperties.Attribute("SalesResponsibleLastName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesResponsibleLastName = projectProperties.Attribute("SalesResponsibleLastName").Value;

                if (projectProperties.Attribute("SalesTakerFirstName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesTakerFirstName = projectProperties.Attribute("SalesTakerFirstName").Value;

                if (projectProperties.Attribute("SalesTakerLastName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesTakerLastName = projectProperties.Attribute("SalesTakerLastName").Value;

                if (projectProperties.Attribute("Freight") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Freight = projectProperties.Attribute("Freight").Value;

                // The second pass reads the same settings as child elements. Because it runs after
                // the attribute pass, an element overrides an attribute of the same name. For
                // example, Budget="100" with <Budget>200</Budget> ends as 200.
                if (projectProperties.Element("ProjectName") != null &&
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PurchaseID == string.Empty)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName = projectProperties.Element("ProjectName").Value;

                if (projectProperties.Element("ProjectNumber") != null &&
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PurchaseID == string.Empty)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNumber = projectProperties.Element("ProjectNumber").Value;

                // As in the attribute pass, a Budget element holding non-numeric text throws, and
                // the catch below marks the load "false".
                if (projectProperties.Element("Budget") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Budget = Convert.ToDouble(projectProperties.Element("Budget").Value);

                if (projectProperties.Element("CustomerName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerName = projectProperties.Element("CustomerName").Value;

                if (projectProperties.Element("Zone") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone = Convert.ToBoolean(projectProperties.Element("Zone").Value);

                
                // When no element holds a count, the value read from the attribute above (or 0)
                // stands. An element that is present but empty resets the count to 0.
                sp_oec = projectProperties.Element("SP_OEC")?.Value ?? sp_oec;

                 sp_oac = projectProperties.Element("SP_OAC")?.Value ?? sp_oac;

                 sp_orc = projectProperties.Element("SP_ORC")?.Value ?? sp_orc;

                 sp_ogc = projectProperties.Element("SP_OGC")?.Value ?? sp_ogc;

                 sp_otc = projectProperties.Element("SP_OTC")?.Value ?? sp_otc;

                // The counts are parsed again from the merged strings. An attribute SP_OEC="4"
                // with an element <SP_OEC>6</SP_OEC> gives 6, and an attribute "4" with no element
                // keeps 4.
                int.TryParse(sp_oec, out oec);
                int.TryParse(sp_oac, out oac);
                int.TryParse(sp_orc, out orc);
                int.TryParse(sp_ogc, out ogc);
                int.TryParse(sp_otc, out otc);

                // Written again to both copies, so the element-based values replace the ones
                // stored after the attribute pass.
                SP_ADA_Counts.OEC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OEC = oec;
                SP_ADA_Counts.OAC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OAC = oac;
                SP_ADA_Counts.ORC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.ORC = orc;
                SP_ADA_Counts.OGC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OGC = ogc;
                SP_ADA_Counts.OTC = PlayDesigner.Data_Structures.ProjectProperties.Instance.SP_ADA_Counts.OTC = otc;

                if (projectProperties.Element("AccountNum") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.AccountNum = projectProperties.Element("AccountNum").Value;

                if (projectProperties.Element("CustGroup") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustGroup = projectProperties.Element("CustGroup").Value;

                if (projectProperties.Element("ProjectNotes") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNotes = projectProperties.Element("ProjectNotes").Value;

                if (projectProperties.Element("ProjectType") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectType = projectProperties.Element("ProjectType").Value;

                if (projectProperties.Element("RequestedShipDate") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.RequestedShipDate = projectProperties.Element("RequestedShipDate").Value;

                if (projectProperties.Element("RequestedRecieptDate") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.RequestedRecieptDate = projectProperties.Element("RequestedRecieptDate").Value;

                if (projectProperties.Element("SalesOriginId") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesOriginId = projectProperties.Element("SalesOriginId").Value;

                // As in the attribute pass, a Contract missing in both forms is stored as "None".
                // A Contract read from the attribute stands when the element form is absent.
                if (projectProperties.Element("Contract") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Contract =
                        projectProperties.Element("Contract").Value;
                else if (projectProperties.Attribute("Contract") == null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Contract = "None";

                if (projectProperties.Element("DlvMode") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DlvMode = projectProperties.Element("DlvMode").Value;

                if (projectProperties.Element("DlvTerm") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DlvTerm = projectProperties.Element("DlvTerm").Value;

                if (projectProperties.Element("PaymentTerms") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PaymentTerms = projectProperties.Element("PaymentTerms").Value;

                if (projectProperties.Element("PayMode") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.PayMode = projectProperties.Element("PayMode").Value;

                if (projectProperties.Element("SalesResponsibleFirstName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesResponsibleFirstName = projectProperties.Element("SalesResponsibleFirstName").Value;

                if (projectProperties.Element("SalesResponsibleLastName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesResponsibleLastName = projectProperties.Element("SalesResponsibleLastName").Value;

                if (projectProperties.Element("SalesTakerFirstName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesTakerFirstName = projectProperties.Element("SalesTakerFirstName").Value;

                if (projectProperties.Element("SalesTakerLastName") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.SalesTakerLastName = projectProperties.Element("SalesTakerLastName").Value;

                if (projectProperties.Element("Freight") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.Freight = projectProperties.Element("Freight").Value;


                // Attachment notes are read only in element form. Each child element of
                // AttachmentNotes, whatever its name, becomes one AttachmentNotes entry.
                if (projectProperties.Element("AttachmentNotes") != null)
                {
                    var attachmentNotesXml = projectProperties.Element("AttachmentNotes");
                    
                    foreach (var noteItem in attachmentNotesXml.Elements())
                    {
                        // LineNumber and NoteType are each set only when their attribute exists,
                        // so a missing attribute leaves whatever default AttachmentNotes gives
                        // that field.
                        AttachmentNotes attachmentNote = new AttachmentNotes();
                        if (noteItem.Attribute("LineNumber") != null)
                            attachmentNote.LineNumber = noteItem.Attribute("LineNumber").Value;
                        if (noteItem.Attribute("NoteType") != null)
                            attachmentNote.NoteType = noteItem.Attribute("NoteType").Value;
                        if (noteItem.Element("Note") != null)
                        {
                            // External note text is stored as it appears in the file. Internal
                            // text is stored encrypted and is decrypted on load. Any other
                            // NoteType, a missing one included, leaves Note unset.
                            if(attachmentNote.NoteType == "External")
                            {
                                attachmentNote.Note = noteItem.Element("Note").Value;
                            }
                            else if(attachmentNote.NoteType == "Internal")
                            {
                                // Internal notes and memos are decrypted with Security.Decrypt
                                // using the same fixed key string, the one passed again for the
                                // Memo below.
                                attachmentNote.Note = Utilities.Security.Decrypt(noteItem.Element("Note").Value, "<NOTE_DECRYPTION_KEY>");
                            }
                        }
                        if(noteItem.Element("Memo") != null)
                        {
                            if (attachmentNote.NoteType == "External")
                            {
                                attachmentNote.Memo = noteItem.Element("Memo").Value;
                            }
                            else if (attachmentNote.NoteType == "Internal")
                            {
                                attachmentNote.Memo = Utilities.Security.Decrypt(noteItem.Element("Memo").Value, "<NOTE_DECRYPTION_KEY>");
                            }
                        }
                        // The dictionary key is the line number. Convert.ToInt32 returns 0 for a
                        // null LineNumber and throws on non-numeric text. Add throws on a line
                        // number that is already present. Either throw goes to the header catch.
                        PlayDesigner.Data_Structures.ProjectProperties.Instance.AttachmentNotesDictionary.Add(Convert.ToInt32(attachmentNote.LineNumber), attachmentNote);
                    }
                }

                // GlobalSettings is optional. When it is missing, the else branch sets
                // AutoCalcSitePlanCounts to true and MetricUnits to false.
                XElement globalSettings = projectProperties.Element("GlobalSettings");
                if (globalSettings is not null)
                {
                    var autoCalc = globalSettings.Attribute("AutoCalc")?.Value ?? "true";
                    // AutoCalc defaults to "true" and MetricUnits to "false" when the attributes
                    // are absent. A present value that is not a boolean word makes
                    // Convert.ToBoolean throw into the header catch.
                    AutoCalcSitePlanCounts = Convert.ToBoolean(autoCalc);

                    var metricUnits = globalSettings.Attribute("MetricUnits")?.Value ?? "false";
                    MetricUnits = Convert.ToBoolean(metricUnits);

                    // "0,0" is used as the "not set" value, so an absent attribute and an explicit
                    // origin of (0,0) both leave UserOriginPoint as it was.
                    var userOrigPoint = globalSettings.Attribute("UserOriginPoint")?.Value ?? "0,0";
                    if (userOrigPoint != "0,0")
                    {
                        // The origin must split into exactly two parts. "12.5,40" gives
                        // Point(12.5, 40), "1,2,3" is ignored, and a part that does not parse
                        // becomes 0.
                        List<string> strings = userOrigPoint.Split(',').ToList();
                        if (strings.Count == 2)
                        {
                            Double x;
                            Double.TryParse(strings[0], out x);
                            Double y;
                            Double.TryParse(strings[1], out y);
                            TopViewSiteInformation.Instance.UserOriginPoint = new Point(x, y);
                        }
                    }

                    // Read with the same rules as UserOriginPoint: "0,0" is skipped, exactly two
                    // comma-separated parts are needed, and a part that fails to parse gives 0.
                    var userOrigPointXY = globalSettings.Attribute("UserOriginPointXY")?.Value ?? "0,0";
                    if (userOrigPointXY != "0,0")
                    {
                        List<string> strings = userOrigPointXY.Split(',').ToList();
                        if (strings.Count == 2)
                        {
                            Double x;
                            Double.TryParse(strings[0], out x);
                            Double y;
                            Double.TryParse(strings[1], out y);
                            TopViewSiteInformation.Instance.UserOriginPointXY = new Point(x, y);
                        }
                    }

                    // Always assigned when GlobalSettings exists. A missing attribute stores the
                    // empty string and clears any name left from an earlier project.
                    var origStructureName = globalSettings.Attribute("OriginStructureName")?.Value ?? "";
                    TopViewSiteInformation.Instance.OriginStructureName = origStructureName;

                    // A missing or non-integer RoofHeightOverride gives 0. The value is compared
                    // with the user's saved config. For example, a file with 6 and a config with 0
                    // triggers the prompt.
                    var roofHeightOverride = globalSettings.Attribute("RoofHeightOverride")?.Value ?? "0";
                    int roofHeightOverrideAmount;
                    int.TryParse(roofHeightOverride, out roofHeightOverrideAmount);
                    if (PlayDesignerConfigSettings.RoofHeightOverride != roofHeightOverrideAmount)
                    {
                        // The prompt is shown from the worker thread, and loading waits until the
                        // user answers.
                        MessageBoxResult result = MessageBox.Show(String.Format("This KCD has a Roof Height Override of {0}." +
                            "\nWould you like to update your Roof Height Override to match?", roofHeightOverrideAmount), "Update Roof Height Override", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Yes updates the window property, the config object and the saved
                            // config file together. No leaves all three unchanged, and the file's
                            // value is not applied anywhere.
                            RoofHeightOverride = roofHeightOverrideAmount;
                            PlayDesignerConfigSettings.RoofHeightOverride = roofHeightOverrideAmount;
                            SavePlayDesignerConfig();
                        }
                    }
                }
                else
                {
                    // Files without GlobalSettings get the same defaults the header catch applies:
                    // automatic site plan counts on and imperial units.
                    AutoCalcSitePlanCounts = true;
                    MetricUnits = false;
                }



                // DealerInformation and its CompanyName, RepAbbrev and SalesContactName attributes
                // are all required. Any of them missing throws a NullReferenceException into the
                // header catch. These three values feed the distributor comparison after the try.
                XElement dealerInfo = projectProperties.Element("DealerInformation");
                PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_CompanyName =
                    dealerInfo.Attribute("CompanyName").Value;
                PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_RepAbbrev =
                    dealerInfo.Attribute("RepAbbrev").Value;
                PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_SalesContactName =
                    dealerInfo.Attribute("SalesContactName").Value;


                // The CustomerAddress element itself must exist, or the first Attribute call
                // throws. Each of its attributes is optional and is copied only when present. The
                // same holds for the Shipping and Installation elements below.
                XElement customerinfo = projectProperties.Element("CustomerAddress");
                if (customerinfo.Attribute("Line1") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerAddressLine1 = customerinfo.Attribute("Line1").Value;
                if (customerinfo.Attribute("Line2") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerAddressLine2 = customerinfo.Attribute("Line2").Value;
                if (customerinfo.Attribute("City") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerAddressCity = customerinfo.Attribute("City").Value;
                if (customerinfo.Attribute("State") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerAddressState = customerinfo.Attribute("State").Value;
                if (customerinfo.Attribute("Zip") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerAddressZip = customerinfo.Attribute("Zip").Value;
                if (customerinfo.Attribute("Country") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerCountry = customerinfo.Attribute("Country").Value;
                if (customerinfo.Attribute("Phone") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerAddressPhone = customerinfo.Attribute("Phone").Value;
                if (customerinfo.Attribute("Contact") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.CustomerAddressContact = customerinfo.Attribute("Contact").Value;


                XElement shipinfo = projectProperties.Element("Shipping");
                if (shipinfo.Attribute("Name") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryLocationName = shipinfo.Attribute("Name").Value;
                if (shipinfo.Attribute("StreetAddress") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress = shipinfo.Attribute("StreetAddress").Value;
                if (shipinfo.Attribute("StreetAddress2") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress2 = shipinfo.Attribute("StreetAddress2").Value;
                if (shipinfo.Attribute("City") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryCity = shipinfo.Attribute("City").Value;
                if (shipinfo.Attribute("State") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryState = shipinfo.Attribute("State").Value;
                if (shipinfo.Attribute("Zip") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryZip = shipinfo.Attribute("Zip").Value;
                if (shipinfo.Attribute("Country") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryCountry = shipinfo.Attribute("Country").Value;
                if (shipinfo.Attribute("Contact") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryContact = shipinfo.Attribute("Contact").Value;
                if (shipinfo.Attribute("Phone") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.DeliveryContactPhone = shipinfo.Attribute("Phone").Value;


                // SameAsShipping and TBD go through Convert.ToBoolean, so values other than "true"
                // or "false" in any case throw into the header catch. The address fields that
                // follow are plain string copies.
                XElement installInfo = projectProperties.Element("Installation");
                if (installInfo.Attribute("SameAsShipping") != null)
                {
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallSameAsShipping = Convert.ToBoolean(installInfo.Attribute("SameAsShipping").Value);
                }
                if (installInfo.Attribute("TBD") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallToBeDetermined = Convert.ToBoolean(installInfo.Attribute("TBD").Value);
                if (installInfo.Attribute("Name") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallLocationName = installInfo.Attribute("Name").Value;
                if (installInfo.Attribute("StreetAddress") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallStreetAddress = installInfo.Attribute("StreetAddress").Value;
                if (installInfo.Attribute("StreetAddress2") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallStreetAddress2 = installInfo.Attribute("StreetAddress2").Value;
                if (installInfo.Attribute("City") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallCity = installInfo.Attribute("City").Value;
                if (installInfo.Attribute("State") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallState = installInfo.Attribute("State").Value;
                if (installInfo.Attribute("Zip") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallZip = installInfo.Attribute("Zip").Value;
                if (installInfo.Attribute("Country") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallCountry = installInfo.Attribute("Country").Value;
                if (installInfo.Attribute("Phone") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallContactPhone = installInfo.Attribute("Phone").Value;
                if (installInfo.Attribute("Contact") != null)
                    PlayDesigner.Data_Structures.ProjectProperties.Instance.InstallContact = installInfo.Attribute("Contact").Value;
            }
            catch
            {
                // Marks the load as failed for the design-tab step at the end. The defaults mirror
                // the no-GlobalSettings case. Header values stored before the throw are kept, and
                // the loading below continues.
                e.Result = "false";
                AutoCalcSitePlanCounts = true;
                MetricUnits = false;
            }

            #region Old KCD Information Update
            // These flags come from the signed-in user in the PDU singleton, not from the file.
            // isCraft is true when UserClass, compared in upper case, equals the fixed class name.
            bool isCraft = PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() == "QUAVIVAN";
            // A user counts as a rep here only when UserType is "REP" in any case and the user
            // name matches DevUser.
            bool userIsRep = (PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() == "REP" &&
                PlayDesigner.Data_Structures.PDU.Instance.User_Name == PlayDesigner.Data_Structures.PDU.Instance.DevUser);

            // The single & evaluates both sides, which gives the same result as && for these
            // bools. isRep needs the REP feature and the fixed user class together.
            bool isRep = PlayDesigner.Data_Structures.PDU.Instance.UserFeatures.ToUpper() == "REP" & isCraft;

            // Compares the dealer saved in the file, loaded in the header block above, with the
            // dealer currently set in the DealerInformation singleton. The same comparison is made
            // for the sales contact name.
            bool DealerInfoNotMatching = PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_CompanyName != PlayDesigner.Data_Structures.DealerInformation.Instance.CompanyName;
            bool repInfoNotMatching = PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_SalesContactName != PlayDesigner.Data_Structures.DealerInformation.Instance.SalesContactName;

            // Two specific company names are treated as the same distributor in either direction,
            // so switching between them raises no prompt. The first direction applies only when
            // isCraft is set, and the second applies to every user.
            if (isCraft && DealerInfoNotMatching && PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_CompanyName == "Belrerio Craft, Inc." && PlayDesigner.Data_Structures.DealerInformation.Instance.CompanyName == "Quavivan Systems")
                DealerInfoNotMatching = false;
            if (PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_CompanyName == "Quavivan Systems" && PlayDesigner.Data_Structures.DealerInformation.Instance.CompanyName == "Belrerio Craft, Inc.")
                DealerInfoNotMatching = false;

            // The prompt appears when any of the three user kinds sees a dealer or contact
            // mismatch. A user with none of the three flags is never asked, even when the dealer
            // information differs.
            if ((isRep && (DealerInfoNotMatching || repInfoNotMatching)) ||
                (userIsRep && (DealerInfoNotMatching || repInfoNotMatching)) ||
                (isCraft && !isRep && !userIsRep && (DealerInfoNotMatching || repInfoNotMatching)))
            {
                // The message shows the file's company name, its rep abbreviation in parentheses
                // and its sales contact, so the user can see what would be switched to.
                string message = string.Format("This KCD file was saved with the following Distributor Information:\nCompany Name: {0} ({1})\nSales Contact: {2}\n\n Would you like to switch the Distributor Information to match?",
                        PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_CompanyName,
                        PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_RepAbbrev,
                        PlayDesigner.Data_Structures.ProjectProperties.Instance.DealerInformation_SalesContactName);
                // ServiceNotification lets the box appear even though no owner window is passed,
                // which matters because this call runs on the worker thread. Yes is the default
                // button.
                MessageBoxResult result = System.Windows.MessageBox.Show(message, "Distributor Selection", MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.Yes, options: MessageBoxOptions.ServiceNotification);
                if (result == MessageBoxResult.Yes)
                {
                    // Accepting updates the config from the DealerInformation data and then looks
                    // up the price adjustment for the resulting company name.
                    PlayDesignerConfigSettings = GetDistributorInfoFromDealerInformation(PlayDesignerConfigSettings);

                    // Retries until the distributor company list is returned, blocking the worker
                    // while the database returns null.
                    Dictionary<string, DistributorCompany> distributorCompanyList = SQL_Quavivan.GetDistributorCompanies("DistributorCompanies");
                    while (distributorCompanyList == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        distributorCompanyList = SQL_Quavivan.GetDistributorCompanies("DistributorCompanies");
                    }
                    // The config's CompanyName must be a key in the returned dictionary, or the
                    // indexer throws KeyNotFoundException. No try is around this code, so that
                    // ends the worker.
                    PriceAdjustment = distributorCompanyList[PlayDesignerConfigSettings.CompanyName].PriceAdjustment;
                }
            }
            #endregion Old KCD Information Update
            #region Underlay

            // The single Underlay element is read only when no Underlays element exists. Any file
            // that has an Underlays element goes to the multi-underlay branch, even if it also
            // contains a single Underlay.
            if (KCD_Document.Root.Element("Underlays") == null && KCD_Document.Root.Element("Underlay") != null)
            {
                PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary.Clear();
                var underlayElement = KCD_Document.Root.Element("Underlay");
                UnderlayData underlayData = new UnderlayData();
                underlayData.UnderlayName = underlayElement.Element("UnderlayName")?.Value ?? "UnderlayImage";
                 underlayData.UnderlayImageValue = underlayElement.Element("ImageStream")?.Value ?? string.Empty;
                var scaleFactor = underlayElement.Element("ScaleFactor")?.Value ?? "1";
                underlayData.UnderlayScaleFactor = Convert.ToDouble(scaleFactor);
                var opacity = underlayElement.Element("Opacity")?.Value ?? "1";
                underlayData.UnderlayOpacity = Convert.ToDouble(opacity);
                // The margin needs exactly four comma-separated numbers in left, top, right,
                // bottom order. "10, 5, 10, 5" gives Thickness(10,5,10,5), and a part that fails
                // to parse becomes 0.
                if (underlayElement.Element("UnderlayMargin") != null && underlayElement.Element("UnderlayMargin").Value != String.Empty)
                {
                    string[] margincoords = underlayElement.Element("UnderlayMargin").Value.Split(',');
                    if (margincoords.Count() == 4)
                    {
                        double xa;
                        double.TryParse(margincoords[0].Trim(), out xa);
                        double ya;
                        double.TryParse(margincoords[1].Trim(), out ya);
                        double xb;
                        double.TryParse(margincoords[2].Trim(), out xb);
                        double yb;
                        double.TryParse(margincoords[3].Trim(), out yb);
                        underlayData.UnderlayMargin = new Thickness(xa, ya, xb, yb);
                    }

                }

                // The axis needs exactly two comma-separated numbers. "120,80" gives Point(120,
                // 80), and any other count of parts leaves UnderlayAxis unset.
                if (underlayElement.Element("UnderlayAxis") != null && underlayElement.Element("UnderlayAxis").Value != String.Empty)
                {
                    string[] underlayAxisCoords = underlayElement.Element("UnderlayAxis").Value.Split(',');
                    if (underlayAxisCoords.Count() == 2)
                    {
                        double xa;
                        double.TryParse(underlayAxisCoords[0].Trim(), out xa);
                        double ya;
                        double.TryParse(underlayAxisCoords[1].Trim(), out ya);
                        underlayData.UnderlayAxis = new Point(xa, ya);
                    }
                }

                // A missing or non-numeric rotation gives 0 degrees through TryParse.
                var rotationRaw = underlayElement.Element("UnderlayRotation")?.Value ?? "0";
                double rotation;
                double.TryParse(rotationRaw, out rotation);

                underlayData.UnderlayTransformValue = underlayElement.Element("UnderlayTransform")?.Value ?? string.Empty;


                // An empty ImageStream first clears both the image value and the image.
                if (underlayData.UnderlayImageValue == string.Empty) { underlayData.UnderlayImageValue = null; underlayData.UnderlayImage = null; }

                // ImageStream is read again here, so a missing or empty image ends as string.Empty
                // rather than null. The check below then keeps that underlay out of the
                // dictionary.
                underlayData.UnderlayImageValue = underlayElement.Element("ImageStream")?.Value ?? string.Empty;
                underlayData.UnderlayScaleFactor = Convert.ToDouble(scaleFactor);
                underlayData.UnderlayOpacity = Convert.ToDouble(opacity);
                underlayData.UnderlayTransformValue = underlayElement.Element("UnderlayTransform")?.Value ?? string.Empty;
                underlayData.UnderlayRotation = rotation;
                // Only an underlay with image data and a name not already present is stored. The
                // dictionary was just cleared, so the name check cannot fail for this single
                // entry.
                if (!PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary.ContainsKey(underlayData.UnderlayName) && underlayData.UnderlayImageValue != string.Empty)
                    PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary.Add(underlayData.UnderlayName, underlayData);
            }
            else
            {
                // The dictionary is cleared before loading, so underlays from the project open
                // before this one never carry over. If neither the Underlay nor the Underlays
                // element exists, underlaysElement is null and no underlays are loaded.
                PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary.Clear();
                var underlaysElement = KCD_Document.Root.Element("Underlays");
                IEnumerable<XElement> underlays = underlaysElement?.Descendants() ?? Enumerable.Empty<XElement>();
                if (underlays.Count() > 0)
                {
                    int count = 0;
                    // Descendants walks every nested element, children such as UnderlayName
                    // included. The Name check keeps only the Underlay elements themselves.
                    foreach (var underlaydata in underlays)
                    {
                        if (underlaydata != null && (underlay = underlaydata as XElement).Name == "Underlay")
                        {
                            UnderlayData newUnderlay = new UnderlayData();
                            // count rises only for matched Underlay elements, so unnamed underlays
                            // get the default names Underlay1, Underlay2 and so on, in file order.
                            count++;
                            newUnderlay.UnderlayName = underlay.Element("UnderlayName")?.Value ?? string.Format("Underlay{0}", count);
                            newUnderlay.UnderlayFilename = underlay.Element("UnderlayFilename")?.Value ?? string.Empty;
                            newUnderlay.UnderlayImagePath = underlay.Element("UnderlayImagePath")?.Value ?? string.Empty;
                            newUnderlay.UnderlayFileSize = underlay.Element("UnderlayFileSize")?.Value ?? string.Empty;
                            
                            // Filename, path, size and image data default to string.Empty when
                            // absent. An empty image is turned into null further down.
                            newUnderlay.UnderlayImageValue = underlay.Element("ImageStream")?.Value ?? string.Empty;

                            var sortOrder = underlay.Element("UnderlaySortOrder")?.Value ?? "0";
                            // Sort order, scale and opacity use Convert, so present but malformed
                            // values throw out of the worker. Width and height below use TryParse
                            // instead, and bad or missing values become 0.
                            newUnderlay.UnderlaySortOrder = Convert.ToInt32(sortOrder);
                            var scaleFactor = underlay.Element("ScaleFactor")?.Value ?? "1";
                            newUnderlay.UnderlayScaleFactor = Convert.ToDouble(scaleFactor);
                            var opacity = underlay.Element("Opacity")?.Value ?? "1";
                            newUnderlay.UnderlayOpacity = Convert.ToDouble(opacity);
                            var width = underlay.Element("UnderlayWidth")?.Value ?? string.Empty;
                            double underlayWidth;
                            double.TryParse(width, out underlayWidth);
                            newUnderlay.UnderlayWidth = underlayWidth;
                            var height = underlay.Element("UnderlayHeight")?.Value ?? string.Empty;
                            double underlayheight;
                            double.TryParse(height, out underlayheight);
                            newUnderlay.UnderlayHeight = underlayheight;
                            // Margin and axis follow the legacy rules: four comma-separated parts
                            // for the margin, two for the axis, and 0 for any part that fails to
                            // parse.
                            if (underlay.Element("UnderlayMargin") != null && underlay.Element("UnderlayMargin").Value != String.Empty)
                            {
                                string[] margincoords = underlay.Element("UnderlayMargin").Value.Split(',');
                                if (margincoords.Count() == 4)
                                {
                                    double xa;
                                    double.TryParse(margincoords[0].Trim(), out xa);
                                    double ya;
                                    double.TryParse(margincoords[1].Trim(), out ya);
                                    double xb;
                                    double.TryParse(margincoords[2].Trim(), out xb);
                                    double yb;
                                    double.TryParse(margincoords[3].Trim(), out yb);
                                    newUnderlay.UnderlayMargin = new Thickness(xa, ya, xb, yb);
                                }

                            }

                            if (underlay.Element("UnderlayAxis") != null && underlay.Element("UnderlayAxis").Value != String.Empty)
                            {
                                string[] underlayAxisCoords = underlay.Element("UnderlayAxis").Value.Split(',');
                                if (underlayAxisCoords.Count() == 2)
                                {
                                    double xa;
                                    double.TryParse(underlayAxisCoords[0].Trim(), out xa);
                                    double ya;
                                    double.TryParse(underlayAxisCoords[1].Trim(), out ya);
                                    newUnderlay.UnderlayAxis = new Point(xa, ya);
                                }
                            }

                            var rotationRaw = underlay.Element("UnderlayRotation")?.Value ?? "0";
                            double rotation;
                            double.TryParse(rotationRaw, out rotation);
                            newUnderlay.UnderlayRotation = rotation;
                            newUnderlay.UnderlayTransformValue = underlay.Element("UnderlayTransform")?.Value ?? string.Empty;

                            // An empty image becomes null. Because null is not equal to
                            // string.Empty, the check below admits underlays without image data
                            // here, unlike the legacy single-underlay path.
                            if (newUnderlay.UnderlayImageValue == string.Empty) { newUnderlay.UnderlayImageValue = null; newUnderlay.UnderlayImage = null; }

                            // The first underlay with a given name is stored under that name. A
                            // later one with the same name goes to the else branch.
                            if (!PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary.ContainsKey(newUnderlay.UnderlayName) && newUnderlay.UnderlayImageValue != string.Empty)
                                PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary.Add(newUnderlay.UnderlayName, newUnderlay);
                            else
                            {
                                // A clash is resolved by renaming to "Underlay" plus count, an
                                // underscore and a random number between 1000000 and 9999999, so a
                                // repeated name is kept under a new key instead of being dropped.
                                newUnderlay.UnderlayName = string.Format("Underlay{0}{1}", count, "_" + Utilities.Utilities.GetRandomNumber(1000000.0, 9999999.0).ToString());
                                PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary.Add(newUnderlay.UnderlayName, newUnderlay);
                            }
                        }
                    }
                }
            }
            #endregion Underlay
            #region Site Information

            // The Dimensions element is stored whole for TopViewSiteInformation to use. When the
            // element is absent, the value left from an earlier assignment is not touched.
            XElement topViewSiteElement = KCD_Document.Root.Element("Dimensions");
            if (topViewSiteElement != null)
            {
                PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.DimensionsXML = topViewSiteElement;
            }

            // Assigned unconditionally, so a file without DrawingCanvas sets _drawingcanvas to
            // null.
            _drawingcanvas = KCD_Document.Root.Element("DrawingCanvas");

            // The price quote fields are cleared on every load and none are read from the file
            // here, so quote data from the project open before this one never carries over.
            PlayDesigner.Data_Structures.PriceQuoteInformation.Instance.QuoteDate = string.Empty;
            PlayDesigner.Data_Structures.PriceQuoteInformation.Instance.Terms = string.Empty;
            PlayDesigner.Data_Structures.PriceQuoteInformation.Instance.ShipDate = string.Empty;
            PlayDesigner.Data_Structures.PriceQuoteInformation.Instance.ShipVia = string.Empty;
            PlayDesigner.Data_Structures.PriceQuoteInformation.Instance.Memo = string.Empty;

            try
            {
                // The client letter date defaults to the empty string when the Date attribute is
                // missing. Any exception here is swallowed, so it cannot stop the load.
                XElement clientLetter = KCD_Document.Root.Element("ClientLetter");
                if (clientLetter != null)
                    PlayDesigner.Data_Structures.ClientLetterInformation.Instance.Date = clientLetter.Attribute("Date")?.Value ?? string.Empty;
            }
            catch
            {

            }

            try
            {
                //if cover page elements exists and little bit more readable
                XElement coverPage = KCD_Document.Root.Element("ManualCoverPage");
                // Each cover page field is assigned only when its element exists. A field missing
                // from the file keeps whatever ProjectOutput held before.
                if (coverPage is not null)
                {
                    if (coverPage.Element("PurchaseID") is not null)
                        PlayDesigner.Data_Structures.ProjectOutput.Instance.PurchaseID = coverPage.Element("PurchaseID")?.Value ?? string.Empty;

                    if (coverPage.Element("SONumber") is not null)
                        PlayDesigner.Data_Structures.ProjectOutput.Instance.SONumber = coverPage.Element("SONumber")?.Value ?? string.Empty;

                    if (coverPage.Element("PONumber") is not null)
                        PlayDesigner.Data_Structures.ProjectOutput.Instance.PONumber = coverPage.Element("PONumber")?.Value ?? string.Empty;

                    if (coverPage.Element("OrderDate") is not null)
                        PlayDesigner.Data_Structures.ProjectOutput.Instance.OrderDate = coverPage.Element("OrderDate")?.Value ?? string.Empty;
                }
            }
            catch
            {

            }
            #endregion Site Information
            #region Version 3.5.11 PView3D Custom Views, Poster Views and Elevations

            #region PView3D Custom Views
            // CustomViewTabList is replaced only when Custom3DViews exists. Without it, the list
            // keeps its previous contents.
            XElement custom3DViewsXml = KCD_Document.Root.Element("Custom3DViews");
            if (custom3DViewsXml != null)
            {
                var col = custom3DViewsXml.Elements("Custom3DView");
                CustomViewTabList = new List<PrintedView3DInformation>();
                IEnumerable<XElement> geoXml = from element in col
                                               select element;
                foreach (var element in geoXml)
                {
                    // All six attributes are required. A missing one throws a
                    // NullReferenceException outside any try, which ends the worker.
                    PrintedView3DInformation printedView3DInformation = new PrintedView3DInformation()
                    {
                        DesignTab = element.Attribute("DesignTab").Value,
                        Title = element.Attribute("Title").Value,
                        StructureNumber = element.Attribute("StructureNumber").Value,
                        SystemType = element.Attribute("SystemType").Value,
                        AgeRange = element.Attribute("AgeRange").Value,
                        ImageFilename = element.Attribute("ImageFilename").Value
                    };
                    CustomViewTabList.Add(printedView3DInformation);
                }
            }
            #endregion PView3d Custom Views

            #region Poster Views
            // Poster views follow the same pattern as the custom views. The list is replaced only
            // when Poster3DViews exists, and all eight attributes, the three image filenames
            // included, must be present.
            XElement posterViews = KCD_Document.Root.Element("Poster3DViews");
            if (posterViews != null)
            {
                var col = posterViews.Elements("Poster3DView");
                PosterViewTabList = new List<PrintedView3DInformation>();
                IEnumerable<XElement> geoXml = from element in col
                                               select element;
                foreach (var element in geoXml)
                {
                    PrintedView3DInformation printedView3DInformation = new PrintedView3DInformation()
                    {
                        DesignTab = element.Attribute("DesignTab").Value,
                        Title = element.Attribute("Title").Value,
                        StructureNumber = element.Attribute("StructureNumber").Value,
                        SystemType = element.Attribute("SystemType").Value,
                        AgeRange = element.Attribute("AgeRange").Value,
                        FrontImageFilename = element.Attribute("FrontImageFilename").Value,
                        BackImageFilename = element.Attribute("BackImageFilename").Value,
                        TopViewImageFilename = element.Attribute("TopViewImageFilename").Value
                    };
                    PosterViewTabList.Add(printedView3DInformation);
                }
            }
            #endregion Poster 3D Views

            #region Elevation Views
            // TempElevationTabDictionary is cleared only when the file has Elevation3DViews.
            // Otherwise the elevations from an earlier load remain.
            XElement elevations = KCD_Document.Root.Element("Elevation3DViews");
            if (elevations != null)
            {
                var col = elevations.Elements("Elevation");
                TempElevationTabDictionary.Clear();
                IEnumerable<XElement> geoXml = from element in col
                                               select element;
                foreach (XElement element in geoXml)
                {
                    // StructureNumber, ElevationName and PaperSize are required child elements,
                    // and a missing one throws outside any try. SingleImageSize falls back to "",
                    // and ElevationsCbSelectedIndex starts at 0.
                    PlayDesigner.Data_Structures.ElevationViewInformation elevationview = new PlayDesigner.Data_Structures.ElevationViewInformation()
                    {
                        StructureNumber = element.Element("StructureNumber").Value,
                        ElevationName = element.Element("ElevationName").Value,
                        PaperSize = element.Element("PaperSize").Value,
                        SingleImageSize = element.Element("SingleImageSize") != null ? element.Element("SingleImageSize").Value : "",
                        ElevationsCbSelectedIndex = 0, // default
                    };
                    // ProductType is set only when the element holds non-empty text, so the
                    // object's own default stays otherwise.
                    if (element.Element("ProductType") != null && element.Element("ProductType").Value != string.Empty)
                        elevationview.ProductType = element.Element("ProductType").Value;

                    string elevation = element.Element("ElevationName") != null ? element.Element("ElevationName").Value : string.Empty;

                    if (elevation != string.Empty)
                    {
                        // The name is matched case-insensitively to a combo index: front 0, back
                        // 1, left 2 and right 3. Any other name leaves
                        // ElevationViewsCbSelectedIndex unchanged.
                        switch (elevation.ToUpper())
                        {
                            case "FRONT":
                                elevationview.ElevationViewsCbSelectedIndex = 0;
                                break;
                            case "BACK":
                                elevationview.ElevationViewsCbSelectedIndex = 1;
                                break;
                            case "LEFT":
                                elevationview.ElevationViewsCbSelectedIndex = 2;
                                break;
                            case "RIGHT":
                                elevationview.ElevationViewsCbSelectedIndex = 3;
                                break;
                        }
                    }

                    bool proceed = true;


                    // Stored dimensions replace the view's existing ones only when the Dimensions
                    // element has at least one child.
                    if (proceed && element.Element("Dimensions") != null && element.Element("Dimensions").Elements().Count() > 0)
                    {
                        elevationview.Dimensions.Clear();
                        var dims = element.Element("Dimensions").Elements();
                        var dimlist = dims.ToList();
                        int count = 1;
                        if (dimlist.Count > 0)
                        {
                            #region Token Dimensions

                            // Line and TextBox are WPF objects tied to the thread that creates
                            // them, so the dimension items are built on the UI thread. Invoke is
                            // synchronous, so the worker waits until the whole list is built.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                foreach (XElement dimelement in dimlist)
                                {
                                    Point pt1 = new Point(0, 0);
                                    if (dimelement.Element("Pt1") != null && dimelement.Element("Pt1").Value.Contains(",") &&
                                        dimelement.Element("Pt1").Value.Length > 3)
                                    {
                                        List<String> items = dimelement.Element("Pt1").Value.Split(',').ToList<String>();
                                        if (items.Count == 2)
                                        {
                                            double x = Convert.ToDouble(items[0].Trim());
                                            double y = Convert.ToDouble(items[1].Trim());
                                            pt1 = new Point(x, y);
                                        }
                                    }

                                    Point pt2 = new Point(0, 0);
                                    if (dimelement.Element("Pt2") != null && dimelement.Element("Pt2").Value.Contains(",") &&
                                        dimelement.Element("Pt2").Value.Length > 3)
                                    {
                                        List<String> items = dimelement.Element("Pt2").Value.Split(',').ToList<String>();
                                        if (items.Count == 2)
                                        {
                                            double x = Convert.ToDouble(items[0].Trim());
                                            double y = Convert.ToDouble(items[1].Trim());
                                            pt2 = new Point(x, y);
                                        }
                                    }

                                    String textValue = string.Empty;
                                    if (dimelement.Element("DimText") != null && dimelement.Element("DimText").Value.Length > 0)
                                    {
                                        textValue = dimelement.Element("DimText").Value;
                                    }
                                    // DimUnits is metric only when its text is "METRIC" in any
                                    // letter case. Every other value, and a missing element, gives
                                    // imperial.
                                    DimUnitType units = DimUnitType.Imperial;
                                    if (dimelement.Element("DimUnits") != null && dimelement.Element("DimUnits").Value.Length > 0)
                                    {
                                        units = dimelement.Element("DimUnits").Value.ToString().ToUpper() == "METRIC"
                                            ? DimUnitType.Metric
                                            : DimUnitType.Imperial;
                                    }
                                    string direction = string.Empty;
                                    if (dimelement.Element("Direction") != null && dimelement.Element("Direction").Value.Length > 0)
                                    {
                                        direction = dimelement.Element("Direction").Value;
                                    }
                                    // Defaults apply when the element is missing or empty: scale
                                    // factor 1.0, scale amount 0 and leader length 25. A present
                                    // but non-numeric value throws.
                                    double sf = 1.0;
                                    if (dimelement.Element("ScaleFactor") != null && dimelement.Element("ScaleFactor").Value.Length > 0)
                                    {
                                        sf = Convert.ToDouble(dimelement.Element("ScaleFactor").Value);
                                    }
                                    double sa = 0;
                                    if (dimelement.Element("ScaleAmount") != null && dimelement.Element("ScaleAmount").Value.Length > 0)
                                    {
                                        sa = Convert.ToDouble(dimelement.Element("ScaleAmount").Value);
                                    }
                                    double leaderLength = 25;
                                    if (dimelement.Element("LeaderLength") != null && dimelement.Element("LeaderLength").Value.Length > 0)
                                    {
                                        leaderLength = Convert.ToDouble(dimelement.Element("LeaderLength").Value);
                                    }
                                    string tag = string.Empty;
                                    if (dimelement.Element("Tag") != null && dimelement.Element("Tag").Value.Length > 0)
                                    {
                                        tag = dimelement.Element("Tag").Value;
                                    }
                                    // Both leader lines share the same look: a gray brush, round
                                    // caps, a 1.0 thickness and hit testing turned off, so the
                                    // lines never take mouse input.
                                    Brush brush = Brushes.Gray;
                                    PenLineCap cap = PenLineCap.Round;

                                    Line leaderLine1 = null;
                                    // A leader line is built only from exactly four
                                    // comma-separated numbers in X1,Y1,X2,Y2 order, for example
                                    // "0,0,0,25". Any other count leaves it null, and non-numeric
                                    // parts throw.
                                    if (dimelement.Element("LeaderLine1") != null && dimelement.Element("LeaderLine1").Value.ToString() != string.Empty)
                                    {
                                        List<String> items = dimelement.Element("LeaderLine1").Value.Split(',').ToList<String>();
                                        if (items.Count == 4)
                                        {
                                            double X1 = Convert.ToDouble(items[0].Trim());
                                            double Y1 = Convert.ToDouble(items[1].Trim());
                                            double X2 = Convert.ToDouble(items[2].Trim());
                                            double Y2 = Convert.ToDouble(items[3].Trim());
                                            leaderLine1 = new Line()
                                            {
                                                Stroke = brush,
                                                StrokeThickness = 1.0,
                                                StrokeStartLineCap = cap,
                                                StrokeEndLineCap = cap,
                                                IsHitTestVisible = false,
                                                Tag = tag,
                                                X1 = X1,
                                                Y1 = Y1,
                                                X2 = X2,
                                                Y2 = Y2
                                            };
                                        }
                                    }
                                    Line leaderLine2 = null;
                                    if (dimelement.Element("LeaderLine2") != null && dimelement.Element("LeaderLine2").Value.ToString() != string.Empty)
                                    {
                                        List<String> items = dimelement.Element("LeaderLine2").Value.Split(',').ToList<String>();
                                        if (items.Count == 4)
                                        {
                                            double X1 = Convert.ToDouble(items[0].Trim());
                                            double Y1 = Convert.ToDouble(items[1].Trim());
                                            double X2 = Convert.ToDouble(items[2].Trim());
                                            double Y2 = Convert.ToDouble(items[3].Trim());
                                            leaderLine2 = new Line()
                                            {
                                                Stroke = brush,
                                                StrokeThickness = 1.0,
                                                StrokeStartLineCap = cap,
                                                StrokeEndLineCap = cap,
                                                IsHitTestVisible = false,
                                                Tag = tag,
                                                X1 = X1,
                                                Y1 = Y1,
                                                X2 = X2,
                                                Y2 = Y2
                                            };
                                        }
                                    }

                                    // Each loaded dimension gets a fresh Guid, so the IDs differ
                                    // from one load to the next. The dimension text is carried by
                                    // a new TextBox.
                                    var item = new SketchCanvasItem()
                                    {
                                        ID = Guid.NewGuid(),
                                        Pt1 = pt1,
                                        Pt2 = pt2,
                                        DimTextBox = new TextBox() { Text = textValue },
                                        DimUnits = units,
                                        Direction = direction,
                                        ScaleFactor = sf,
                                        ScaleAmount = sa,
                                        LeaderLength = leaderLength,
                                        LeaderLine1 = leaderLine1,
                                        LeaderLine2 = leaderLine2,
                                        Tag = tag
                                    };

                                    elevationview.Dimensions.Add(item);
                                    count++;
                                }

                            }));
                            #endregion Token Dimensions
                        }
                    }
                    // The view is keyed by its ID. Add throws if two views share the same ID.
                    TempElevationTabDictionary.Add(elevationview.ID, elevationview);
                }
            }
            #endregion Elevation Views
            #endregion Version 3.5.11 PView3D Custom Views, Poster Views and Elevations

            #region Version 3.5.9.4 Output Settings
            // The site plan paper sizes start as "Letter" and are overwritten only by the site
            // plan output entries. The block after the output settings then copies them to
            // TopViewSiteInformation.
            String sitePlanPaperSize2D = "Letter";
            String sitePlanPaperSize3D = "Letter";
            String sitePlanFootingsPaperSize = "Letter";
            try
            {
                // GeneralOutput and its OutputReports child are required. A missing one throws a
                // NullReferenceException, and the catch at the end of this block skips every
                // remaining output setting.
                XElement generalOutput = KCD_Document.Root.Element("GeneralOutput").Element("OutputReports");
                // Each report flag defaults to false when its attribute is missing. A value that
                // is not a boolean word throws and skips the rest of the block.
                PlayDesigner.Data_Structures.ProjectOutput.Instance.BillOfMaterials = Convert.ToBoolean(generalOutput.Attribute("BOM")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.ClientLetter = Convert.ToBoolean(generalOutput.Attribute("ClientLetter")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.ComplianceListing = Convert.ToBoolean(generalOutput.Attribute("ComplianceListing")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.DesignSummaryDocument = Convert.ToBoolean(generalOutput.Attribute("DesignSummary")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.OrderForm = Convert.ToBoolean(generalOutput.Attribute("OrderForm")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.PlaygroundEquipmentManualCover = Convert.ToBoolean(generalOutput.Attribute("PEMCoverPage")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.PrintedView3D = Convert.ToBoolean(generalOutput.Attribute("PrintedView3D")?.Value ?? "false");

                string pv3dc = generalOutput.Attribute("PrintedView3DCustom")?.Value ?? "false";
                PlayDesigner.Data_Structures.ProjectOutput.Instance.PrintedView3DCustom = Convert.ToBoolean(pv3dc);

                PlayDesigner.Data_Structures.ProjectOutput.Instance.RepPriceQuoteDocument = Convert.ToBoolean(generalOutput.Attribute("RepPriceQuote")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.TopViewSite = Convert.ToBoolean(generalOutput.Attribute("TopViewSite")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.TopViewStructure = Convert.ToBoolean(generalOutput.Attribute("TopViewStructure")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.TopViewFooting = Convert.ToBoolean(generalOutput.Attribute("TopViewFooting")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.SitePlanFooting = Convert.ToBoolean(generalOutput.Attribute("SitePlanFooting")?.Value ?? "false");

                PlayDesigner.Data_Structures.ProjectOutput.Instance.TopViewSite3D = Convert.ToBoolean(generalOutput.Attribute("TopViewSite3D")?.Value ?? "false");

                //Version 3.5.10 Printed View 3D
                XElement printedView3d = generalOutput.Element("PrintedView3D");
                // The PrintedView3D element inside OutputReports must exist, or the Attribute call
                // throws and the site plan settings below are skipped.
                if (printedView3d.Attribute("SelectedView") != null)
                {
                    String selectionString = printedView3d.Attribute("SelectedView").Value;
                    // Views are separated by '|'. "Front|Back" gives a list with Front and Back,
                    // and a single name gives a list of one.
                    PlayDesigner.Data_Structures.ProjectOutput.Instance.Selected3DViews =
                        selectionString.Split('|').ToList<String>();
                }

                //Version 3.5.9.4 Site Plan Output Settings
                XElement topViewSite = KCD_Document.Root.Element("GeneralOutput").Element("TopViewSite");
                // TopViewSite must exist under GeneralOutput, or reading OutputInformation throws
                // and the rest of the block is skipped. OutputInformation and SitePlan3DViews
                // themselves are optional.
                XElement outputInformation = topViewSite.Element("OutputInformation");
                XElement sitePlan3DViews = topViewSite.Element("SitePlan3DViews") as XElement;

                if (sitePlan3DViews != null)
                {
                    // Only the exact lowercase "true" turns these flags on. "True" reads as false.
                    // A missing attribute leaves the flag as it was.
                    if (sitePlan3DViews.Attribute("ShowUseZone3D") != null)
                        PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DUZ =
                            sitePlan3DViews.Attribute("ShowUseZone3D").Value == "true" ? true : false;

                    if (sitePlan3DViews.Attribute("ShowDrawingCanvas3D") != null)
                        PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas =
                            sitePlan3DViews.Attribute("ShowDrawingCanvas3D").Value == "true" ? true : false;

                    if (sitePlan3DViews.Attribute("ShowSitePlan3DUnderlay") != null)
                        PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DUnderlay =
            sitePlan3DViews.Attribute("ShowSitePlan3DUnderlay").Value == "true" ? true : false;

                    // Views are rebuilt only when at least one AlternateView exists anywhere under
                    // SitePlan3DViews. Otherwise the view list, dictionary and XML from before
                    // this load remain.
                    var pre31Alternatives = sitePlan3DViews.Descendants("AlternateView");
                    if (pre31Alternatives.Count() != 0)
                    {
                        var col = sitePlan3DViews.Descendants("AlternateView");
                        List<PlayDesigner.Data_Structures.ViewInformation> views = new List<Data_Structures.ViewInformation>();
                        Dictionary<string, PlayDesigner.Data_Structures.ViewInformation> viewsDictionary = new Dictionary<string, Data_Structures.ViewInformation>();

                        IEnumerable<XElement> geoXml = from element in col
                                                       select element;

                        // Every view is added to the list, but only the first view with a given
                        // name is put into the dictionary. A later duplicate stays reachable only
                        // through the list.
                        foreach (XElement element in geoXml)
                        {
                            PlayDesigner.Data_Structures.ViewInformation view = new Data_Structures.ViewInformation();
                            view.Load(element);
                            views.Add(view);
                            if (!viewsDictionary.ContainsKey(view.Name))
                                viewsDictionary.Add(view.Name, view);
                        }
                        // The list, the dictionary and the raw SitePlan3DViews element are stored
                        // together, so the views and their source XML stay in step.
                        TopViewSiteInformation.Instance.SitePlan3DViews = views;
                        TopViewSiteInformation.Instance.SitePlan3DViewsDictionary = viewsDictionary;
                        TopViewSiteInformation.Instance.SitePlan3DViewsXML = sitePlan3DViews;
                    }
                    // The active view is taken only when its name exists in the dictionary. When
                    // no AlternateView was found, the dictionary checked is the one left from
                    // before this load.
                    if (sitePlan3DViews.Attribute("ActiveView") != null)
                    {
                        String activeView = sitePlan3DViews.Attribute("ActiveView").Value;
                        if (TopViewSiteInformation.Instance.SitePlan3DViewsDictionary.Count > 0)
                            if (TopViewSiteInformation.Instance.SitePlan3DViewsDictionary.ContainsKey(activeView))
                                TopViewSiteInformation.Instance.ViewInformation3D = TopViewSiteInformation.Instance.SitePlan3DViewsDictionary[activeView];
                    }
                }
                else
                {   //Site Plan 3D Views Not Found (Version 3.2.9.9)
                    // A file with no SitePlan3DViews is only logged when debugging. The 3D view
                    // state is left unchanged.
                    if (Debug)
                        Console.WriteLine("No SitePlan3D Views in KCD");
                }
                if (outputInformation != null)
                {
                    //Map the paper size and margin settings for the site plan view 
                    //and topview site plan view into the backing fields displayed and input
                    //in the output settings

                    IEnumerable<XElement> outputTabSet = topViewSite.Element("OutputInformation").Descendants();
                    // Descendants visits every nested element under OutputInformation, and each
                    // one gets its own OutputTabSettings. Only the two element names checked below
                    // receive site plan specific values.
                    foreach (var outputTab in outputTabSet)
                    {
                        var outputTabSettings = new OutputTabSettings();
                        

                        // A conversion failure here ends the header, paper size and print area
                        // reads for this entry only. Its margins are still read, and it can still
                        // be added.
                        try
                        {
                            // The element name is compared in upper case, so the two site plan
                            // print area names match in any letter case.
                            var objName = outputTab.Name.ToString();

                            //if this is a site plan print area information block load this way 
                             if (outputTab.Attribute("Header") is not null)
                                outputTabSettings.Header = outputTab.Attribute("Header").Value;
                            else
                                if (_Debug) Console.WriteLine("Header is null");

                            // A missing PaperSize sets PaperSize2D to "Letter". The site plan
                            // entry below may then replace it with its own PaperSize2D value.
                            if (outputTab.Attribute("PaperSize") is not null)
                                 outputTabSettings.PaperSize2D = outputTab.Attribute("PaperSize").Value;
                             else
                             {
                                 if (_Debug) Console.WriteLine("PaperSize is null setting it to Letter");
                                 outputTabSettings.PaperSize2D = "Letter";
                             }

                            // For the site plan entry, the 2D and 3D paper sizes are converted
                            // through ConvertPaperSize and also copied into the locals that
                            // TopViewSiteInformation receives later.
                            if (objName.ToUpper() == "SITEPLANPRINTAREAINFORMATION")
                            {
                                if (outputTab.Attribute("PaperSize2D") is not null)
                                {
                                    var ps2d = outputTab.Attribute("PaperSize2D").Value;
                                    outputTabSettings.PaperSize2D = ConvertPaperSize(ps2d);
                                    sitePlanPaperSize2D = outputTabSettings.PaperSize2D;
                                }
                                else
                                {
                                    if (_Debug) Console.WriteLine("PaperSize2D is null setting it to Letter");
                                    outputTabSettings.PaperSize2D = "Letter";
                                    sitePlanPaperSize2D = "Letter";
                                }

                                if (outputTab.Attribute("PaperSize3D") is not null)
                                {
                                    var ps3d = outputTab.Attribute("PaperSize3D").Value;
                                    outputTabSettings.PaperSize3D = ConvertPaperSize(ps3d);
                                    sitePlanPaperSize3D = outputTabSettings.PaperSize3D;
                                }
                                else
                                {
                                    if (_Debug) Console.WriteLine("PaperSize3D is null setting it to Letter");
                                    outputTabSettings.PaperSize3D = "Letter";
                                    sitePlanPaperSize3D = "Letter";
                                }



                                // The print area falls back to 973 by 664 when an attribute is
                                // missing. A present but non-numeric value throws into the
                                // per-entry catch.
                                if (outputTab.Attribute("PrintArea_Width") is not null) 
                                    outputTabSettings.PrintArea_Width = Convert.ToDouble(outputTab.Attribute("PrintArea_Width").Value);
                                else
                                {
                                    if (_Debug) Console.WriteLine("PrintArea_Width is null setting it to 973");
                                    outputTabSettings.PrintArea_Width = 973;
                                }


                                if (outputTab.Attribute("PrintArea_Height") is not null) 
                                    outputTabSettings.PrintArea_Height = Convert.ToDouble(outputTab.Attribute("PrintArea_Height").Value);
                                else
                                {
                                    if (_Debug) Console.WriteLine("PrintArea_Height is null setting it to 664");
                                    outputTabSettings.PrintArea_Height = 664;
                                }
                            }

                            // The footing print area follows the site plan rules, but its paper
                            // size comes from PaperSizeFooting and is copied into the footing
                            // local.
                            if (objName.ToUpper() == "SITEPLANMOTPRINTAREAINFORMATION")
                            {
                                if (outputTab.Attribute("PaperSizeFooting") is not null)
                                {
                                    var film = outputTab.Attribute("PaperSizeFooting").Value;
                                    outputTabSettings.PaperSizeFooting = ConvertPaperSize(film);
                                    sitePlanFootingsPaperSize = outputTabSettings.PaperSizeFooting;
                                }
                                else
                                {
                                    if (_Debug) Console.WriteLine("PaperSizeFooting is null setting it to Letter");
                                    outputTabSettings.PaperSizeFooting = "Letter";
                                    sitePlanFootingsPaperSize = "Letter";
                                }



                                if (outputTab.Attribute("PrintArea_Width") is not null) 
                                    outputTabSettings.PrintArea_Width = Convert.ToDouble(outputTab.Attribute("PrintArea_Width").Value);
                                else
                                {
                                    if (_Debug) Console.WriteLine("PrintArea_Width is null setting it to 973");
                                    outputTabSettings.PrintArea_Width = 973;
                                }


                                if (outputTab.Attribute("PrintArea_Height") is not null)
                                    outputTabSettings.PrintArea_Height = Convert.ToDouble(outputTab.Attribute("PrintArea_Height").Value);
                                else
                                {
                                    if (_Debug) Console.WriteLine("PrintArea_Height is null setting it to 664");
                                    outputTabSettings.PrintArea_Height = 664;
                                }
                            } 

                        }
                        catch
                        {

                        }

                        // Margins start at 0 for every entry and are read in left, top, right,
                        // bottom order.
                        double left = 0.00, top = 0.00, right = 0.00, bottom = 0.00;

                        // A failed conversion stops the remaining margin reads but keeps the sides
                        // already read. For example, left "5" with top "x" gives left 5 and top,
                        // right and bottom 0.
                        try
                        {
                            if (outputTab.Attribute("PrintArea_MarginLeft") is not null)
                                left = Convert.ToDouble(outputTab.Attribute("PrintArea_MarginLeft").Value);
                            else
                                if (_Debug) Console.WriteLine("PrintArea_MarginLeft is null setting it to 0");

                            if (outputTab.Attribute("PrintArea_MarginTop") is not null)
                                top = Convert.ToDouble(outputTab.Attribute("PrintArea_MarginTop").Value);
                            else
                                if (_Debug) Console.WriteLine("PrintArea_MarginTop is null setting it to 0");

                            if (outputTab.Attribute("PrintArea_MarginRight") is not null)
                                right = Convert.ToDouble(outputTab.Attribute("PrintArea_MarginRight").Value);
                            else
                                if (_Debug) Console.WriteLine("PrintArea_MarginRight is null setting it to 0");

                            if (outputTab.Attribute("PrintArea_MarginBottom") is not null)
                                bottom = Convert.ToDouble(outputTab.Attribute("PrintArea_MarginBottom").Value);
                            else
                                if (_Debug) Console.WriteLine("PrintArea_MarginBottom is null setting it to 0");
                        }
                        catch
                        {

                        }

                        // The margin is set even when the reads above failed, so every entry
                        // carries a Thickness.
                        outputTabSettings.PrintArea_Margin = new Thickness(left, top, right, bottom);

                        // An entry with an empty header is dropped. For a repeated header, the
                        // entry already in OutputSettings is kept and the later one is ignored.
                        if (outputTabSettings.Header == "")
                        {
                            //Don't add empty one
                        }
                        else if (!OutputSettings.ContainsKey(outputTabSettings.Header))
                            OutputSettings.Add(outputTabSettings.Header, outputTabSettings);
                    }
                }
            }
            catch
            {

            }


            #region newCode
            // This block has its own try, so the raw output XML is still stored when the settings
            // block above stopped early. In that case the paper sizes passed on are whatever the
            // locals held when it stopped, which may still be "Letter".
            try
            {
                XElement topViewSite = KCD_Document.Root.Element("GeneralOutput").Element("TopViewSite");
                if (topViewSite.Element("OutputInformation") is not null)
                {
                    // The whole OutputInformation element is kept, along with the resolved paper
                    // sizes. When it is missing, the previously stored values stay as they are.
                    PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.OutputKCDInformation = topViewSite.Element("OutputInformation");
                    
                    PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.PaperSize2D = sitePlanPaperSize2D;
                    
                    PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.PaperSize3D = sitePlanPaperSize3D;
                    
                    PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.PaperSizeFootings = sitePlanFootingsPaperSize;
                }
                else
                {
                    //no current saved preferences everything should load from default
                }
            }
            catch { }
            #endregion

            #endregion Version 3.5.9.4 Output Settings

            #region Open ALL Design Tabs
            try
            {
                // An empty _EditDesignTab opens every design tab. Otherwise only the tab whose
                // first attribute equals that name is opened. A "false" set by the header catch is
                // kept, so the caller reports the failed open.
                if (e.Result as string == "false")
                    return;
                if (_EditDesignTab == string.Empty)
                {
                    IEnumerable<XElement> designTabs =
                        from designtab in KCD_Document.Root.Elements("DesignTab")
                        select designtab;
                    // ToList evaluates the query here on the worker thread, so e.Result carries a
                    // finished list of DesignTab elements rather than a lazy query.
                    e.Result = designTabs.ToList();

                }
                else
                {
                    // The match uses the first attribute of each DesignTab, whatever that
                    // attribute is named. A DesignTab with no attributes makes FirstAttribute null
                    // and throws.
                    IEnumerable<XElement> designTab =
                            from designtab in KCD_Document.Root.Elements("DesignTab").Cast<XElement>()
                            where designtab.FirstAttribute.Value == _EditDesignTab
                            select designtab;

                    e.Result = designTab.ToList();
                }
            }
            catch (Exception ex)
            {
                // The exception is only written to the console. e.Result keeps whatever value it
                // held before the failing step.
                Console.WriteLine(ex.Message);
            }
            #endregion
        }

        #endregion Background Worker DoWork Event
        #endregion Private methods
    }
}
