/*
 * Builds the XML pieces of a sales order export and loads the pipe-delimited item and customer
 * lists the export draws on. The three block exporters share one pattern: each walks a dictionary
 * of Component2D keyed by line number and skips null entries. For each entry it looks up the
 * DesignTab under the same key, prices the part and appends one item element. The two loaders copy
 * a CSV from a support path into the user's local application data and parse it into
 * AXItemsDictionary or AXCustomersDictionary. They then move the working copy into an AX
 * subfolder. Callers must ensure that every key in a component dictionary also exists in the
 * DesignTab dictionary they pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using System.Windows.Threading;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Returns a new Component element on every call, built only from literal values: a part
        /// number, one configuration Attribute with name and value attributes, Qty 1, Site and
        /// Warehouse. It reads no design state, so callers can add the result to any parent without
        /// sharing nodes between documents.
        /// </summary>
        public static XElement CreatePASignXElement()
        {
            XElement component = new XElement("Component");
            component.Add(new XElement("PartNumber", "A2-1313-SUB"));
            XElement configurationAttributes = new XElement("ConfigurationAttributes");
            XElement attributeElement = new XElement("Attribute");
            XAttribute nameAttribute = new XAttribute("name", "PASign_Metal_");
            attributeElement.Add(nameAttribute);
            XAttribute valueAttribute = new XAttribute("value", "BLCK");
            attributeElement.Add(valueAttribute);
            configurationAttributes.Add(attributeElement);
            component.Add(configurationAttributes);
            component.Add(new XElement("Qty", 1));
            component.Add(new XElement("Site", "GP"));
            component.Add(new XElement("Warehouse", "Ship"));
            return component;
        }
        /// <summary>
        /// Builds a ProductBlock with one ProductItem per non-null component, ordered by Family. An
        /// exception at any entry shows a message box and returns the block with only the items
        /// added before it, so a partial block can reach the caller. One such case is a key missing
        /// from dtd or from the sub-component price table.
        /// </summary>
        private static XElement ExportSalesOrderProductBlock(Dictionary<int, DesignTab> dtd, Dictionary<int, Component2D> ProductDictionary, bool comments)
        {
            XElement productBlock = new XElement("ProductBlock");
            try
            {
                // Null values are dropped before ordering, so both the Family sort and the loop
                // body can dereference item.Value. Entries keep their dictionary key, which later
                // becomes LineNumber.
                var sortedProductDictionary = ProductDictionary.Cast<KeyValuePair<int, Component2D>>().Where(child => child.Value != null).OrderBy(child => child.Value.Family);
                foreach (var item in sortedProductDictionary)
                {
                    var designTab = dtd[item.Key];
                    int selectedIndex = designTab.MainWindow.tabControl.SelectedIndex;

                    // Sub-components take their price from the main window's sub-component table,
                    // keyed by ExportPartNumber, and every other part goes through
                    // GetPriceForPart. An ExportPartNumber missing from that table throws here and
                    // ends the whole block through the catch.
                    double price = item.Value.Name == "SUB_COMPONENT" ? designTab.MainWindow.PD_SubComponentsDictionary[item.Value.ExportPartNumber].Price : GetPriceForPart(designTab, item.Value);

                    double tempLineCost = 0;

                    // The price is rounded to two decimals here, and the SalesPrice element rounds
                    // it again. That second rounding changes nothing, so a raw 12.345 is written
                    // as 12.35, or as 12.34 under the default banker's rounding if the double sits
                    // just below the midpoint.
                    double priceAdjusted = Math.Round(price, 2);

                    string prefix = GetPrefixValuesForComponent2D(designTab, item.Value);

                    // With comments on, an XML comment goes directly before each item.
                    // Sub-components show their export description with a fixed tag, and other
                    // parts show component name and file name.
                    if (comments == true)
                    {
                        if (item.Value.Name == "SUB_COMPONENT")
                        {
                            productBlock.Add(new XComment(string.Format("{0} [{1}]", item.Value.ExportDescription, "SUB_COMPONENT")));
                        }
                        else
                            productBlock.Add(new XComment(string.Format("{0} [{1}]", item.Value.ComponentName, item.Value.FileName)));
                    }

                    // A fresh AXSalesOrderData is built from the tab's main window for every line.
                    // As a result, every item repeats the same order-level dates, delivery mode
                    // and delivery address, trimmed of surrounding whitespace.
                    var bcc = new AXSalesOrderData(designTab.MainWindow);
                    // PartNumber uses ExportPartNumber for sub-components and PartNumber
                    // otherwise. CostPrice is always 0 and the three line discount fields are
                    // written empty. Qty is one plus the override, so an override of 2 yields 3.
                    // LineNumber is the dictionary key, not the position in the sorted output.
                    XElement component = new XElement("ProductItem",
                                   new XElement("PartNumber", item.Value.Name == "SUB_COMPONENT" ? item.Value.ExportPartNumber : item.Value.PartNumber),
                                   new XElement("ExternalItemDescription", bcc.ExternalItemDescription.Trim()),
                                   new XElement("ReceiptDateRequested", bcc.ReceiptDateRequested.Trim()),
                                   new XElement("ShippingDateRequested", bcc.ShippingDateRequested.Trim()),
                                   new XElement("CostPrice", tempLineCost),
                                   new XElement("DlvMode", bcc.DlvMode.Trim()),
                                   new XElement("LineAmount", ""),
                                   new XElement("LineDisc", ""),
                                   new XElement("LinePercent", ""),
                                   new XElement("DeliveryName", bcc.DeliveryName.Trim()),
                                   new XElement("DeliveryAddress", bcc.DeliveryAddress.Trim()),
                                   new XElement("DeliveryStreet", bcc.DeliveryStreet.Trim()),
                                   new XElement("DeliveryZipCode", bcc.DeliveryZipCode.Trim()),
                                   new XElement("DeliveryCity", bcc.DeliveryCity.Trim()),
                                   new XElement("DeliveryCounty", bcc.DeliveryCounty.Trim()),
                                   new XElement("DeliveryState", bcc.DeliveryState.Trim()),
                                   new XElement("DeliveryCountryRegionId", bcc.DeliveryCountryRegionId.Trim()),
                                   new XElement("SalesPrice", Math.Round(priceAdjusted, 2)),
                                   new XElement("Qty", 1 + item.Value.QtyOverride),
                                   new XElement("Site", "GP"),
                                   new XElement("Warehouse", "Ship"),
                                   new XElement("LineNumber", item.Key)
                                   );
                    // Each item gets an empty AttachmentsLines child, so the element is present
                    // even when nothing is attached.
                    XElement attachmentsLines = new XElement("AttachmentsLines");
                    component.Add(attachmentsLines);
                    productBlock.Add(component);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}",
                    ex.Message, ex.InnerException), "ProductBlock Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return productBlock;
        }

        /// <summary>
        /// Builds a PreDefinedVariantBlock the same way ExportSalesOrderProductBlock builds its
        /// block, using identical filtering, Family ordering, pricing, comments and error handling.
        /// Each item is a PreDefinedVariantItem that also carries empty ColorID, ConfigID, Size and
        /// Style elements before LineNumber.
        /// </summary>
        private static XElement ExportSalesOrderPreDefinedVariantBlock(Dictionary<int, DesignTab> dtd, Dictionary<int, Component2D> VariantDictionary, bool comments)
        {
            XElement preDefinedVariantBlock = new XElement("PreDefinedVariantBlock");
            try
            {
                var sortedVariantDictionary = VariantDictionary.Cast<KeyValuePair<int, Component2D>>().Where(child => child.Value != null).OrderBy(child => child.Value.Family);
                foreach (var item in sortedVariantDictionary)
                {
                    var designTab = dtd[item.Key];
                    int selectedIndex = designTab.MainWindow.tabControl.SelectedIndex;

                    // A sub-component whose ExportPartNumber is not in the price table throws
                    // here. The catch then ends the block with only the items already added.
                    double price = item.Value.Name == "SUB_COMPONENT" ? designTab.MainWindow.PD_SubComponentsDictionary[item.Value.ExportPartNumber].Price : GetPriceForPart(designTab, item.Value);

                    double tempLineCost = 0;

                    double priceAdjusted = Math.Round(price, 2);

                    // Comment text matches the product block: export description with a fixed tag
                    // for sub-components, otherwise component name and file name.
                    if (comments == true)
                    {
                        if (item.Value.Name == "SUB_COMPONENT")
                        {
                            preDefinedVariantBlock.Add(new XComment(string.Format("{0} [{1}]", item.Value.ExportDescription, "SUB_COMPONENT")));
                        }
                        else
                            preDefinedVariantBlock.Add(new XComment(string.Format("{0} [{1}]", item.Value.ComponentName, item.Value.FileName)));
                    }

                    var bcc = new AXSalesOrderData(designTab.MainWindow);
                    // Field order and values are the same as a ProductItem up to Warehouse; the
                    // four variant fields are left empty for the importer to fill or ignore.
                    XElement component = new XElement("PreDefinedVariantItem",
                                   new XElement("PartNumber", item.Value.Name == "SUB_COMPONENT" ? item.Value.ExportPartNumber : item.Value.PartNumber),
                                   new XElement("ExternalItemDescription", bcc.ExternalItemDescription.Trim()),
                                   new XElement("ReceiptDateRequested", bcc.ReceiptDateRequested.Trim()),
                                   new XElement("ShippingDateRequested", bcc.ShippingDateRequested.Trim()),
                                   new XElement("CostPrice", tempLineCost),
                                   new XElement("DlvMode", bcc.DlvMode.Trim()),
                                   new XElement("LineAmount", ""),
                                   new XElement("LineDisc", ""),
                                   new XElement("LinePercent", ""),
                                   new XElement("DeliveryName", bcc.DeliveryName.Trim()),
                                   new XElement("DeliveryAddress", bcc.DeliveryAddress.Trim()),
                                   new XElement("DeliveryStreet", bcc.DeliveryStreet.Trim()),
                                   new XElement("DeliveryZipCode", bcc.DeliveryZipCode.Trim()),
                                   new XElement("DeliveryCity", bcc.DeliveryCity.Trim()),
                                   new XElement("DeliveryCounty", bcc.DeliveryCounty.Trim()),
                                   new XElement("DeliveryState", bcc.DeliveryState.Trim()),
                                   new XElement("DeliveryCountryRegionId", bcc.DeliveryCountryRegionId.Trim()),
                                   new XElement("SalesPrice", Math.Round(priceAdjusted, 2)),
                                   new XElement("Qty", 1 + item.Value.QtyOverride),
                                   new XElement("Site", "GP"),
                                   new XElement("Warehouse", "Ship"),
                                   new XElement("ColorID", ""),
                                   new XElement("ConfigID", ""),
                                   new XElement("Size", ""),
                                   new XElement("Style", ""),
                                   new XElement("LineNumber", item.Key)
                                   );
                    // An empty AttachmentsLines child is added to every item, as in the product
                    // block.
                    XElement attachmentsLines = new XElement("AttachmentsLines");
                    component.Add(attachmentsLines);
                    preDefinedVariantBlock.Add(component);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}",
                    ex.Message, ex.InnerException), "PreDefinedVariantBlock Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return preDefinedVariantBlock;
        }

        /// <summary>
        /// Builds a PCMBlock whose item elements come from the component's own AX_PCMItem_Save
        /// rather than being assembled here. Unlike the other blocks, a sub-component missing from
        /// the price table is silently skipped instead of aborting the block. Any other exception
        /// shows a message box and returns the items added so far.
        /// </summary>
        private static XElement ExportSalesOrderPCMBlock(Dictionary<int, DesignTab> dtd, Dictionary<int, Component2D> PCMDictionary, bool comments)
        {
            XElement pcmBlock = new XElement("PCMBlock");

            try
            {
                // Nulls are removed and entries ordered by Family, keeping the key so it can be
                // passed on as the line number.
                var sortedPCMDictionary = PCMDictionary.Cast<KeyValuePair<int, Component2D>>().Where(child => child.Value != null).OrderBy(child => child.Value.Family);
                foreach (var item in sortedPCMDictionary)
                {
                    var designTab = dtd[item.Key];
                    int selectedIndex = designTab.MainWindow.tabControl.SelectedIndex;

                    // Sub-components and ordinary parts differ only in where the price comes from
                    // and in the comment text. Both paths build the same count object and call
                    // AX_PCMItem_Save identically.
                    if (item.Value.Name == "SUB_COMPONENT")
                    {
                        // The ContainsKey guard means an unknown sub-component part number
                        // produces no element and no comment at all.
                        if (designTab.MainWindow.PD_SubComponentsDictionary.ContainsKey(item.Value.ExportPartNumber))
                        {
                            double salesPrice = designTab.MainWindow.PD_SubComponentsDictionary[item.Value.ExportPartNumber].Price;

                            // Sales cost is fixed at 0, and rounding it leaves 0. Only the price
                            // carries a real value, rounded to two decimals, so 7.456 becomes
                            // 7.46.
                            double salesCost = 0;

                            double salesCostAdjusted = Math.Round(salesCost, 2);
                            double salesPriceAdjusted = Math.Round(salesPrice, 2);

                            // The wrapper carries the file name, component, quantity override and
                            // both rounded values. The save call reads its Count, QtyOverride,
                            // SalesCost and SalesPrice members rather than the values set here.
                            Component2DCount cc = new Component2DCount()
                            {
                                Filename = item.Value.FileName,
                                Component2D = item.Value,
                                QtyOverride = item.Value.QtyOverride,
                                SalesCostValue = salesCostAdjusted,
                                SalesPriceValue = salesPriceAdjusted
                            };

                            // For sub-components the comment pairs the export description with the
                            // file name, unlike the fixed tag used in the other two blocks.
                            if (comments == true)
                                pcmBlock.Add(new XComment(string.Format("{0} [{1}]", item.Value.ExportDescription, item.Value.FileName)));
                            // The quantity passed is the wrapper's Count plus the override. The
                            // dictionary key is passed as the line number, and the comments flag
                            // goes along so the saved element can add its own comments.
                            XElement pcmBlockItem = cc.Component2D.AX_PCMItem_Save(designTab, cc.Count + cc.QtyOverride, cc.SalesCost, cc.SalesPrice, item.Key, comments);
                            pcmBlock.Add(pcmBlockItem);
                        }
                    }
                    else
                    {
                        // Ordinary parts are priced by GetPriceForPart, with no lookup in the
                        // sub-component table.
                        double salesPrice = GetPriceForPart(designTab, item.Value);

                        double salesCost = 0;

                        double salesCostAdjusted = Math.Round(salesCost, 2);
                        double salesPriceAdjusted = Math.Round(salesPrice, 2);

                        Component2DCount cc = new Component2DCount()
                        {
                            Filename = item.Value.FileName,
                            Component2D = item.Value,
                            QtyOverride = item.Value.QtyOverride,
                            SalesCostValue = salesCostAdjusted,
                            SalesPriceValue = salesPriceAdjusted
                        };

                        // The comment for an ordinary part shows component name and file name, as
                        // in the other blocks.
                        if (comments == true)
                            pcmBlock.Add(new XComment(string.Format("{0} [{1}]", item.Value.ComponentName, item.Value.FileName)));
                        XElement pcmBlockItem = cc.Component2D.AX_PCMItem_Save(designTab, cc.Count + cc.QtyOverride, cc.SalesCost, cc.SalesPrice, item.Key, comments);
                        pcmBlock.Add(pcmBlockItem);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}",
                    ex.Message, ex.InnerException), "PCMBlock Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return pcmBlock;
        }

        /// <summary>
        /// The loop runs from 0 up to and including spaces, so it appends one more space than the
        /// whole part of the argument. For example, 3 yields four spaces and 2.5 yields three. Zero
        /// yields one space, and a negative value yields an empty string.
        /// </summary>
        public static string GenSpaces(double spaces)
        {
            string s = string.Empty;
            for (int i = 0; i <= spaces; i++)
            {
                s += " ";
            }

            return s;
        }

        /// <summary>
        /// Pads text on the right only when it is shorter than length; longer text is returned
        /// unchanged and never cut. Because GenSpaces adds one extra space, "abc" with length 5
        /// gets three spaces and comes back six characters long.
        /// </summary>
        public static string GenerateFieldValue(string text, double length)
        {
            string result = text;
            if (text.Length < length)
                result += GenSpaces(length - text.Length);
            return result;
        }

        /// <summary>
        /// Returns false when the source file is missing, after showing a message box, or when
        /// anything inside the load throws. Otherwise it returns true after the load has run. Rows
        /// are added to AXItemsDictionary without clearing it first, so repeated calls only add
        /// ItemIds not seen before.
        /// </summary>
        public static bool ReadDataIntoAXItemsDictionary(string AXFN, string supportpath, string username)
        {
            try
            {
                // supportpath is joined to the file name without a separator, so it must already
                // end with one.
                string fpath = string.Format("{0}{1}", supportpath, AXFN);
                if (File.Exists(fpath))
                {
                    // All file work runs inside this action so that it can be dispatched as a
                    // whole, and exceptions thrown inside it surface from the Invoke call into the
                    // outer catch.
                    Action action = new Action(() =>
                    {
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        string applicationName = "PlayDesigner";
                        string SUPPORTFolderPathAppData = string.Format("\\{0}\\SUPPORT\\", applicationName);
                        if (!Directory.Exists(path + SUPPORTFolderPathAppData))
                            Directory.CreateDirectory(path + SUPPORTFolderPathAppData);
                        // The last four characters of the file name are dropped and the user name
                        // appended to form a per-user working copy. For example, Items.csv for
                        // user u1 becomes Items_u1.csv in the SUPPORT folder.
                        string AXCSVFilePathAppData = string.Format("\\{0}\\SUPPORT\\{1}", applicationName, string.Format("{0}_{1}.csv", AXFN.Substring(0, AXFN.Length - 4), username));
                        string filePathAppData = path + AXCSVFilePathAppData;

                        string AXSUPPORTFolderPathAppData = string.Format("\\{0}\\SUPPORT\\AX", applicationName);
                        if (!Directory.Exists(path + AXSUPPORTFolderPathAppData))
                            Directory.CreateDirectory(path + AXSUPPORTFolderPathAppData);
                        string filePathAppDataAXSUPPORT = path + string.Format("\\{0}\\SUPPORT\\AX\\{1}", applicationName, AXFN);

                        // Any earlier working copy is deleted first, because File.Copy without
                        // overwrite throws when the target exists.
                        if (File.Exists(filePathAppData))
                            File.Delete(filePathAppData);
                        File.Copy(fpath, filePathAppData);

                        if (File.Exists(filePathAppData))
                        {
                            #region TextReader
                            using (TextReader tr = File.OpenText(filePathAppData))
                            {
                                string file = string.Empty;
                                int counter = 1;
                                while ((file = tr.ReadLine()) != null)
                                {
                                    if (counter == 1)
                                    { counter++; continue; }
                                    // All double quotes are stripped before splitting on pipes, so
                                    // a quoted field containing a pipe would split into two
                                    // fields.
                                    file = file.Replace("\"", "");
                                    List<string> splitData = file.Split('|').ToList();

                                    // Exactly the first eight fields are read. A row with fewer
                                    // fields throws an index error that ends the whole load
                                    // through the outer catch; extra fields are ignored.
                                    AXItems ax = new AXItems()
                                    {
                                        LineNumber = counter.ToString(),
                                        ItemId = splitData[0],
                                        ItemName = splitData[1],
                                        SalesPrice = splitData[2],
                                        CostPrice = splitData[3],
                                        DateFileGenerated = splitData[4],
                                        ProductDimensionGroup = splitData[5],
                                        ConfigurationTechnology = splitData[6]
                                    };
                                    // The first row for an ItemId wins; later duplicates in the
                                    // file, or ItemIds already loaded by an earlier call, are
                                    // skipped.
                                    if (!AXItemsDictionary.ContainsKey(ax.ItemId))
                                        AXItemsDictionary.Add(ax.ItemId, ax);
                                    counter++;
                                }
                            }
                            #endregion

                            try
                            {
                                // Both halves of this condition require the working copy to exist,
                                // so it reduces to that single check. The AX copy is replaced
                                // whether or not it existed before.
                                if (File.Exists(filePathAppData) && File.Exists(filePathAppDataAXSUPPORT) ||
                                File.Exists(filePathAppData) && !File.Exists(filePathAppDataAXSUPPORT))
                                {
                                    if (File.Exists(filePathAppDataAXSUPPORT))
                                        File.Delete(filePathAppDataAXSUPPORT);
                                    File.Copy(filePathAppData, filePathAppDataAXSUPPORT);
                                }

                                // The per-user working copy is removed afterwards, leaving only
                                // the AX subfolder copy under the original file name.
                                if (File.Exists(filePathAppData))
                                    File.Delete(filePathAppData);

                            }
                            catch (Exception ex)
                            {
                                // A failure while moving the file is only written to the console,
                                // so the method still returns true with the dictionary already
                                // filled.
                                Console.WriteLine(ex.Message);
                            }
                        }
                        else
                        {
                            // This branch runs only if the copy just made is not present, and it
                            // reports the SUPPORT folder the file was expected in.
                            string filePath = new FileInfo(filePathAppData).DirectoryName.ToString();
                            System.Windows.MessageBox.Show(string.Format("Cannot find the file {0} in the path:\n{1}", AXFN, filePath),
                                "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    });

                    // CurrentDispatcher is the dispatcher of the calling thread, so Invoke runs
                    // the action synchronously before true is returned.
                    System.Windows.Threading.Dispatcher UIDispatcher = Dispatcher.CurrentDispatcher;
                    UIDispatcher.Invoke(action, DispatcherPriority.Normal);
                    return true;
                }
                else
                {
                    System.Windows.MessageBox.Show(string.Format("Cannot find or access the path:{0}", fpath),
                        "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("Message:\n{0}\n\nInner Exception:\n{1}",
                    ex.Message, ex.InnerException), "CSV Read Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Same copy, parse and move sequence as the item loader, but rows go into
        /// AXCustomersDictionary. A missing source file returns false without any message, unlike
        /// the item loader, and any exception shows a message box and returns false.
        /// </summary>
        public static bool ReadDataIntoAXCustomersDictionary(string AXFN, string supportpath, string username)
        {
            try
            {
                string fpath = string.Format("{0}{1}", supportpath, AXFN);
                if (File.Exists(fpath))
                {
                    Action action = new Action(() =>
                    {
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        // Both the SUPPORT folder and its AX subfolder are created up front,
                        // before any path is built from them.
                        if (!Directory.Exists(path + "\\PlayDesigner\\SUPPORT"))
                            Directory.CreateDirectory(path + "\\PlayDesigner\\SUPPORT");
                        if (!Directory.Exists(path + "\\PlayDesigner\\SUPPORT\\AX"))
                            Directory.CreateDirectory(path + "\\PlayDesigner\\SUPPORT\\AX");

                        string applicationName = "PlayDesigner";
                        // The working copy name again drops the last four characters of the file
                        // name and appends the user name, for example Customers.csv becoming
                        // Customers_u1.csv.
                        string AXCSVFilePathAppData = string.Format("\\{0}\\SUPPORT\\{1}", applicationName, string.Format("{0}_{1}.csv", AXFN.Substring(0, AXFN.Length - 4), username));
                        string filePathAppData = path + AXCSVFilePathAppData;

                        // Despite its name, this holds the full path of the file in the AX
                        // subfolder, which is the final destination of the copy.
                        string AXSUPPORTFolderPathAppData = path + string.Format("\\{0}\\SUPPORT\\AX\\{1}", applicationName, AXFN);

                        // Any earlier working copy is deleted because File.Copy would otherwise
                        // throw on an existing target.
                        if (File.Exists(filePathAppData))
                            File.Delete(filePathAppData);
                        File.Copy(fpath, filePathAppData);

                        if (File.Exists(filePathAppData))
                        {
                            using (TextReader tr = File.OpenText(filePathAppData))
                            {
                                string file = string.Empty;
                                int counter = 1;
                                while ((file = tr.ReadLine()) != null)
                                {
                                    // The header line is skipped, so LineNumber matches the row's
                                    // 1-based line in the file.
                                    if (counter == 1)
                                    { counter++; continue; }
                                    file = file.Replace("\"", "");
                                    List<string> splitData = file.Split('|').ToList();

                                    // A row without 78 fields is only logged, and mapping is still
                                    // attempted. With more fields the extras are dropped; with
                                    // fewer, the index read below throws and ends the whole load
                                    // through the outer catch.
                                    if (splitData.Count != 78)
                                        Console.WriteLine(string.Format("Parsing error: AccountNum: {0} (Columns: {1})", splitData[0], splitData.Count()));

                                    // Fields map by position, 0 to 77, onto the customer's
                                    // properties, so the column order of the export file must
                                    // match this list exactly.
                                    AXCustomer customer = new AXCustomer()
                                    {
                                        LineNumber = counter.ToString(),
                                        AccountNum = splitData[0],
                                        Name = splitData[1],
                                        Address = splitData[2],
                                        TeleFax = splitData[3],
                                        InvoiceAccount = splitData[4],
                                        CustGroup = splitData[5],
                                        LineDisc = splitData[6],
                                        PaymTermId = splitData[7],
                                        Currency = splitData[8],
                                        SalesGroup = splitData[9],
                                        Blocked = splitData[10],
                                        OneTimeCustomer = splitData[11],
                                        VendAccount = splitData[12],
                                        PriceGroup = splitData[13],
                                        MultiLineDisc = splitData[14],
                                        EndDisc = splitData[15],
                                        VATNum = splitData[16],
                                        ClearingPeriod = splitData[17],
                                        InventLocation = splitData[18],
                                        DlvTerm = splitData[19],
                                        DlvMode = splitData[20],
                                        MarkupGroup = splitData[21],
                                        CountryRegionId = splitData[22],
                                        ZipCode = splitData[23],
                                        State = splitData[24],
                                        County = splitData[25],
                                        URL = splitData[26],
                                        Email = splitData[27],
                                        PhoneLocal = splitData[28],
                                        FreightZone = splitData[29],
                                        CreditRating = splitData[30],
                                        TaxGroup = splitData[31],
                                        StatisticsGroup = splitData[32],
                                        PaymMode = splitData[33],
                                        CommissionGroup = splitData[34],
                                        BankAccount = splitData[35],
                                        ContactPersonId = splitData[36],
                                        InvoiceAddress = splitData[37],
                                        OurAccountNum = splitData[38],
                                        SalesPoolId = splitData[39],
                                        InclTax = splitData[40],
                                        CustItemGroupId = splitData[41],
                                        PaymDayId = splitData[42],
                                        LineOfBusinessId = splitData[43],
                                        DestinationCodeId = splitData[44],
                                        TaxLicenseNum = splitData[45],
                                        PaymSpec = splitData[46],
                                        City = splitData[47],
                                        Street = splitData[48],
                                        InterCompanyAllowIndirectCreation = splitData[49],
                                        PackMaterialFeeLicenseNum = splitData[50],
                                        TaxBorderNumber_FI = splitData[51],
                                        EinvoiceEANNum = splitData[52],
                                        FiscalCode = splitData[53],
                                        DlvReason = splitData[54],
                                        ForecastDMPInclude = splitData[55],
                                        GiroTypeCollectionletter = splitData[56],
                                        SalesCalenderId = splitData[57],
                                        CustClassificationId = splitData[58],
                                        InterCompanyDirectDelivery = splitData[59],
                                        EnterpriseNumber = splitData[60],
                                        ShipCarrierAccount = splitData[61],
                                        GiroTypeProjInvoice = splitData[62],
                                        InventSiteId = splitData[63],
                                        OrderEntryDeadlineGroupId = splitData[64],
                                        ShipCarrierId = splitData[65],
                                        ShipCarrierFuelSurcharge = splitData[66],
                                        ShipCarrierBlindShipment = splitData[67],
                                        Memo = splitData[68],
                                        SalesDistrictId = splitData[69],
                                        SegmentId = splitData[70],
                                        SubsegmentId = splitData[71],
                                        IdentificationNumber = splitData[72],
                                        PartyCountry = splitData[73],
                                        PartyState = splitData[74],
                                        OrgId = splitData[75],
                                        PaymIdType = splitData[76],
                                        ReferenceSite = splitData[77]
                                    };
                                    // Any occurrence of the single character in this literal
                                    // within the name is replaced by an uppercase E before the
                                    // customer is stored.
                                    if (customer.Name.Contains("�"))
                                    {
                                        string correctedName = customer.Name.Replace("�", "E");

                                        customer.Name = correctedName;
                                    }

                                    // The city gets the same single-character replacement as the
                                    // name.
                                    if (customer.City.Contains("�"))
                                    {
                                        string correctedCity = customer.City.Replace("�", "E");

                                        customer.City = correctedCity;
                                    }

                                    // A customer is added only if its AccountNum is new and its
                                    // name is not empty. The first row for an account wins, and
                                    // rows with a blank name never enter the dictionary.
                                    if (!AXCustomersDictionary.ContainsKey(customer.AccountNum) &&
                                        !string.IsNullOrEmpty(customer.Name))
                                        AXCustomersDictionary.Add(customer.AccountNum, customer);
                                    counter++;
                                }
                            }

                            if (File.Exists(filePathAppData))
                            {
                                try
                                {
                                    // As in the item loader, both halves need the working copy, so
                                    // this amounts to checking that it exists before replacing the
                                    // AX copy.
                                    if (File.Exists(filePathAppData) && File.Exists(AXSUPPORTFolderPathAppData) ||
                                        File.Exists(filePathAppData) && !File.Exists(AXSUPPORTFolderPathAppData))
                                    {
                                        if (File.Exists(AXSUPPORTFolderPathAppData))
                                            File.Delete(AXSUPPORTFolderPathAppData);
                                        File.Copy(filePathAppData, AXSUPPORTFolderPathAppData);
                                    }

                                    if (File.Exists(filePathAppData))
                                        File.Delete(filePathAppData);
                                }
                                catch (Exception ex)
                                {
                                    // A failure while moving or deleting files is only logged to
                                    // the console, and the parsed customers stay loaded.
                                    Console.WriteLine(ex.Message);
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the freshly copied working file is not found; it
                            // names the SUPPORT folder it was expected in.
                            string filePath = new FileInfo(filePathAppData).DirectoryName.ToString();
                            System.Windows.MessageBox.Show(string.Format("Cannot find the file {0} in the path:\n{1}", AXFN, filePath),
                                "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    });

                    // The action runs synchronously on the calling thread's dispatcher, so the
                    // dictionary is filled before true is returned.
                    System.Windows.Threading.Dispatcher UIDispatcher = Dispatcher.CurrentDispatcher;
                    UIDispatcher.Invoke(action, DispatcherPriority.Normal);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("Message:\n{0}\n\nInner Exception:\n{1}",
                    ex.Message, ex.InnerException), "CSV Read Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }
    }
}
