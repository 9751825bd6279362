/*
 * Reads a sales-order XML document and shows its line items as a plain-text report in a scrolling
 * message box. It works in two passes. First it walks the StructureBlock, PCMBlock,
 * PreDefinedVariantBlock and ProductBlock under SalesOrder/SalesOrderLine, turning each item
 * element into a typed object in one of four lists. Then it appends a text section for each
 * non-empty list, in that fixed order, followed by the caller's list of missing items. The single
 * reportData string gathers every section and is shown once at the end. Required child elements
 * are read with Element(...).Value, so a missing required element throws instead of being skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Builds and displays the report in one call and returns nothing. The document must have a
        /// SalesOrder root containing a SalesOrderLine element, or the lookups below hit a null
        /// reference. MissingExportItems must not be null, because its Count is read
        /// unconditionally near the end. Its strings are copied into the report as given.
        /// </summary>
        public static void CreateExportReportFromXDocument(XDocument document, List<string> MissingExportItems)
        {
            //structure block data
            List<AXStructureItem> AXStructureBlockItems = new List<AXStructureItem>();

            //PCM block data
            List<AXPCMItem> AXPCMItems = new List<AXPCMItem>();

            //PreDefinedVariant block data
            List<AXPreDefinedVariantItem> AXPreDefinedVariantItems = new List<AXPreDefinedVariantItem>();

            //Product block data
            List<AXProductItem> AXProductItems = new List<AXProductItem>();

            // Get the SalesOrder element
            XElement salesOrder = document.Element("SalesOrder");

            // string.Format with no arguments returns its text unchanged, but any braces in these
            // literals would still be parsed as format items.
            string reportData = string.Format("Sales Order Information:\n\n");

            // This dashed line is the separator reused between sections and items throughout the
            // report.
            reportData += string.Format("----------------------------------------------------------------------------------------\n\n");


            bool IncludeExportDataInExportReport = false;
            if (IncludeExportDataInExportReport)
            {
                // get the data in the SalesOrder Element
                string CustomerReference = salesOrder.Element("CustomerReference").Value;
                reportData += string.Format("CustomerReference: {0}", CustomerReference);

                string CustAccount = salesOrder.Element("Custaccount").Value;
                reportData += string.Format("CustAccount: {0}", CustAccount);

                string CustGroup = salesOrder.Element("CustGroup").Value;
                reportData += string.Format("CustGroup: {0}", CustGroup);

                string DlvMode = salesOrder.Element("DlvMode").Value;
                reportData += string.Format("DlvMode: {0}", DlvMode);

                string DlvTerm = salesOrder.Element("DlvTerm").Value;
                reportData += string.Format("DlvTerm: {0}", DlvTerm);

                string CurrencyCode = salesOrder.Element("CurrencyCode").Value;
                reportData += string.Format("CurrencyCode: {0}", CurrencyCode);

                string ProjectType = salesOrder.Element("ProjectType").Value;
                reportData += string.Format("ProjectType: {0}", ProjectType);

                string LanguageId = salesOrder.Element("LanguageId").Value;
                reportData += string.Format("LanguageId: {0}", LanguageId);

                string DlvReason = salesOrder.Element("DlvReason").Value;
                reportData += string.Format("DlvReason: {0}", DlvReason);

                string SalesGroup = salesOrder.Element("SalesGroup").Value;
                reportData += string.Format("SalesGroup: {0}", SalesGroup);

                string SalesUnitId = salesOrder.Element("SalesUnitId").Value;
                reportData += string.Format("SalesUnitId: {0}", SalesUnitId);

                string TaxGroup = salesOrder.Element("TaxGroup").Value;
                reportData += string.Format("TaxGroup: {0}", TaxGroup);

                string URL = salesOrder.Element("URL").Value;
                reportData += string.Format("URL: {0}", URL);

                string ReceiptDateRequested = salesOrder.Element("ReceiptDateRequested").Value;
                reportData += string.Format("ReceiptDateRequested: {0}", ReceiptDateRequested);

                string ShippingDateRequested = salesOrder.Element("ShippingDateRequested").Value;
                reportData += string.Format("ShippingDateRequested: {0}", ShippingDateRequested);

                string CustomerRequisition = salesOrder.Element("CustomerRequisition").Value;
                reportData += string.Format("CustomerRequisition: {0}", CustomerRequisition);

                string DeliveryName = salesOrder.Element("DeliveryName").Value;
                reportData += string.Format("DeliveryName: {0}", DeliveryName);

                string DeliveryStreet = salesOrder.Element("DeliveryStreet").Value;
                reportData += string.Format("DeliveryStreet: {0}", DeliveryStreet);

                string DeliveryZipCode = salesOrder.Element("DeliveryZipCode").Value;
                reportData += string.Format("DeliveryZipCode: {0}", DeliveryZipCode);

                string DeliveryCity = salesOrder.Element("DeliveryCity").Value;
                reportData += string.Format("DeliveryCity: {0}", DeliveryCity);

                string DeliveryCounty = salesOrder.Element("DeliveryCounty").Value;
                reportData += string.Format("DeliveryCounty: {0}", DeliveryCounty);

                string DeliveryState = salesOrder.Element("DeliveryState").Value;
                reportData += string.Format("DeliveryState: {0}", DeliveryState);

                string DeliveryCountryRegionId = salesOrder.Element("DeliveryCountryRegionId").Value;
                reportData += string.Format("DeliveryCountryRegionId: {0}", DeliveryCountryRegionId);

                string PaymentTerms = salesOrder.Element("PaymentTerms").Value;
                reportData += string.Format("PaymentTerms: {0}", PaymentTerms);

                string SalesResponsibleFirstName = salesOrder.Element("SalesResponsibleFirstName").Value;
                reportData += string.Format("SalesResponsibleFirstName: {0}", SalesResponsibleFirstName);

                string SalesResponsibleLastName = salesOrder.Element("SalesResponsibleLastName").Value;
                reportData += string.Format("SalesResponsibleLastName: {0}", SalesResponsibleLastName);

                string SalesTakerFirstName = salesOrder.Element("SalesTakerFirstName").Value;
                reportData += string.Format("SalesTakerFirstName: {0}", SalesTakerFirstName);

                string SalesTakerLastName = salesOrder.Element("SalesTakerLastName").Value;
                reportData += string.Format("SalesTakerLastName: {0}", SalesTakerLastName);

                string Freight = salesOrder.Element("Freight").Value;
                reportData += string.Format("Freight: {0}", Freight);
            }

            // Get the SalesOrderLine element
            XElement salesOrderLine = salesOrder.Element("SalesOrderLine");

            //StructureBlock
            XElement structureBlock = salesOrderLine.Element("StructureBlock");

            //PCMBlock
            XElement pcmBlock = salesOrderLine.Element("PCMBlock");

            //PreDefinedVariantBlock
            XElement preDefinedVariantBlock = salesOrderLine.Element("PreDefinedVariantBlock");

            //ProductBlock
            XElement productBlock = salesOrderLine.Element("ProductBlock");

            // Each block is optional: a null block adds nothing to its list, and the matching
            // report section is skipped later. The item query just above sorts by the LineNumber
            // string, not by a parsed number.
            if (structureBlock != null)
            {
                // Get the StructureItem elements within the StructureBlock
                var structureItems = structureBlock.Elements().Cast<XElement>().Where(si => si.Name == "StructureItem").OrderBy(si => si.Element("LineNumber").Value);

                // The query is deferred, so the sort runs when this loop starts, and an item with
                // no LineNumber throws here. The values are compared as text, so line numbers 2
                // and 10 come out as 10 and then 2, because '1' sorts before '2'. Every child
                // named in the initializer below is required.
                foreach (var item in structureItems)
                {
                    // process the data in the StructureItem element here
                    AXStructureItem AXSI = new AXStructureItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        CostPrice = item.Element("CostPrice").Value,
                        DlvMode = item.Element("DlvMode").Value,
                        LineAmount = item.Element("LineAmount").Value,
                        LineDisc = item.Element("LineDisc").Value,
                        LinePercent = item.Element("LinePercent").Value,
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        SalesPrice = item.Element("SalesPrice").Value,
                        Qty = item.Element("Qty").Value,
                        Site = item.Element("Site").Value,
                        Warehouse = item.Element("Warehouse").Value,
                        LineNumber = item.Element("LineNumber").Value
                    };

                    //get the BOMComponents
                    var BOMComponents = item.Elements().Cast<XElement>().Where(bc => bc.Name == "BOMComponents");

                    // A StructureItem may carry any number of BOMComponents elements, and each is
                    // handled separately and appended in document order.
                    foreach (var component in BOMComponents)
                    {
                        // Element returns only the first Component child. If one BOMComponents
                        // element holds several Component elements, only the first is read.
                        XElement compChild = component.Element("Component");

                        // A BOMComponents element with no Component child adds nothing.
                        // PartNumber, Qty, Site and Warehouse are required on each component that
                        // is read.
                        if(compChild != null)
                        {
                            // process the data in the Component element here
                            AXBOMComponent AXBOM = new AXBOMComponent
                            {
                                PartNumber = compChild.Element("PartNumber").Value,
                                Qty = compChild.Element("Qty").Value,
                                Site = compChild.Element("Site").Value,
                                Warehouse = compChild.Element("Warehouse").Value
                            };

                            //optional fields
                            if (compChild.Element("Name") != null)
                                AXBOM.Name = compChild.Element("Name").Value;

                            if (compChild.Element("Description") != null)
                                AXBOM.Name = compChild.Element("Description").Value;

                            // ColorID is optional on a component. Later, a non-empty ColorID makes
                            // the report print the color instead of the configuration attributes.
                            if (compChild.Element("ColorID") != null)
                            {
                                AXBOM.ColorID = compChild.Element("ColorID").Value;
                            }

                            // Attributes are read only when the element exists and has at least
                            // one child. An empty or absent ConfigurationAttributes element leaves
                            // the component's list empty, and neither case throws.
                            if (compChild.Element("ConfigurationAttributes") != null && compChild.Element("ConfigurationAttributes").Elements().Count() > 0)
                            {
                                XElement configAttributes = compChild.Element("ConfigurationAttributes");

                                // Only children named Attribute are used, and any other child
                                // elements are ignored. The values come from XML attributes, not
                                // from child elements.
                                var configAttributeElement = configAttributes.Elements().Cast<XElement>().Where(ca => ca.Name == "Attribute");

                                // Each Attribute element must carry both a name and a value XML
                                // attribute, since Attribute(...).Value throws when either is
                                // missing.
                                foreach (var configAttribute in configAttributeElement)
                                {
                                    // process the data in the ConfigurationAttribute element here
                                    AXConfigurationAttribute AXCA = new AXConfigurationAttribute
                                    {
                                        name = configAttribute.Attribute("name").Value,
                                        value = configAttribute.Attribute("value").Value
                                    };

                                    // Attributes are appended in document order, and the report
                                    // prints them in this same order.
                                    AXBOM.ConfigurationAttributes.Add(AXCA);
                                }
                            }

                            // The component is attached to its parent item, so the report lists it
                            // under that StructureItem.
                            AXSI.BOMComponents.Add(AXBOM);
                        }
                    }
                    // The item is added after all its components are collected, so the list keeps
                    // the LineNumber text order from the query.
                    AXStructureBlockItems.Add(AXSI);
                }
            }


            // PCM items follow the same pattern and text sort as structure items but carry
            // configuration attributes directly, with no BOM components.
            if (pcmBlock != null)
            {
                // Get the PCMItem elements within the PCMBlock
                var pCMItems = pcmBlock.Elements().Cast<XElement>().Where(pcmi => pcmi.Name == "PCMItem").OrderBy(pcmi => pcmi.Element("LineNumber").Value);

                // Each PCMItem needs the same required children as a StructureItem, and a missing
                // LineNumber throws when the sort runs as the loop starts.
                foreach (var item in pCMItems)
                {
                    // The field set matches AXStructureItem's. Only Name and the configuration
                    // attributes are handled outside the initializer.
                    AXPCMItem AXPCMI = new AXPCMItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        CostPrice = item.Element("CostPrice").Value,
                        DlvMode = item.Element("DlvMode").Value,
                        LineAmount = item.Element("LineAmount").Value,
                        LineDisc = item.Element("LineDisc").Value,
                        LinePercent = item.Element("LinePercent").Value,
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        SalesPrice = item.Element("SalesPrice").Value,
                        Qty = item.Element("Qty").Value,
                        Site = item.Element("Site").Value,
                        Warehouse = item.Element("Warehouse").Value,
                        LineNumber = item.Element("LineNumber").Value
                    };

                    //optional fields
                    if (item.Element("Name") != null)
                        AXPCMI.Name = item.Element("Name").Value;

                    if (item.Element("Description") != null)
                        AXPCMI.Name = item.Element("Description").Value;

                    // Unlike the component case above, there is no null check here, so every
                    // PCMItem must contain a ConfigurationAttributes element. It may be empty, and
                    // then the loop simply adds nothing.
                    XElement configAttributes = item.Element("ConfigurationAttributes");

                    // As with components, only children named Attribute are taken, and each needs
                    // name and value XML attributes.
                    var configAttributeElement = configAttributes.Elements().Cast<XElement>().Where(ca => ca.Name == "Attribute");

                    foreach (var configAttribute in configAttributeElement)
                    {
                        // process the data in the ConfigurationAttribute element here
                        AXConfigurationAttribute AXCA = new AXConfigurationAttribute
                        {
                            name = configAttribute.Attribute("name").Value,
                            value = configAttribute.Attribute("value").Value
                        };

                        // Attributes are kept in document order on the PCM item, and the report
                        // prints them in that order.
                        AXPCMI.ConfigurationAttributes.Add(AXCA);
                    }

                    // The PCM list keeps the LineNumber text order produced by the query.
                    AXPCMItems.Add(AXPCMI);
                }
            }


            // Predefined-variant items use the same text sort on LineNumber. They carry no
            // configuration attributes or BOM components.
            if (preDefinedVariantBlock != null)
            {
                // Get the PreDefinedVariantItem elements within the PreDefinedVariantBlock
                var pDVItems = preDefinedVariantBlock.Elements().Cast<XElement>().Where(pdvi => pdvi.Name == "PreDefinedVariantItem").OrderBy(pdvi => pdvi.Element("LineNumber").Value);

                // Each item is read in sorted order, and the sort's deferred evaluation means a
                // missing LineNumber surfaces here.
                foreach (var item in pDVItems)
                {
                    // Besides the shared fields, ColorID, ConfigID, Size and Style are required
                    // here, so an item missing any of them throws.
                    AXPreDefinedVariantItem AXPDVI = new AXPreDefinedVariantItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        CostPrice = item.Element("CostPrice").Value,
                        DlvMode = item.Element("DlvMode").Value,
                        LineAmount = item.Element("LineAmount").Value,
                        LineDisc = item.Element("LineDisc").Value,
                        LinePercent = item.Element("LinePercent").Value,
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        SalesPrice = item.Element("SalesPrice").Value,
                        Qty = item.Element("Qty").Value,
                        Site = item.Element("Site").Value,
                        Warehouse = item.Element("Warehouse").Value,
                        ColorID = item.Element("ColorID").Value,
                        ConfigID = item.Element("ConfigID").Value,
                        Size = item.Element("Size").Value,
                        Style = item.Element("Style").Value,
                        LineNumber = item.Element("LineNumber").Value
                    };

                    //optional fields
                    if (item.Element("Name") != null)
                        AXPDVI.Name = item.Element("Name").Value;

                    if (item.Element("Description") != null)
                        AXPDVI.Name = item.Element("Description").Value;

                    // The report later prints only a subset of these fields: part number, name,
                    // description, prices, quantity, ColorID and line number.
                    AXPreDefinedVariantItems.Add(AXPDVI);
                }
            }

            // Product items use the same shape and text sort as PCM items but have no
            // configuration attributes.
            if (productBlock != null)
            {
                // Get the ProductItem elements within the ProductBlock
                var pItems = productBlock.Elements().Cast<XElement>().Where(pi => pi.Name == "ProductItem").OrderBy(pi => pi.Element("LineNumber").Value);

                // Each ProductItem must supply every child in the initializer below, or
                // Element(...).Value throws.
                foreach (var item in pItems)
                {
                    // The field set matches the structure and PCM items, without the variant-only
                    // fields.
                    AXProductItem AXPI = new AXProductItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        CostPrice = item.Element("CostPrice").Value,
                        DlvMode = item.Element("DlvMode").Value,
                        LineAmount = item.Element("LineAmount").Value,
                        LineDisc = item.Element("LineDisc").Value,
                        LinePercent = item.Element("LinePercent").Value,
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        SalesPrice = item.Element("SalesPrice").Value,
                        Qty = item.Element("Qty").Value,
                        Site = item.Element("Site").Value,
                        Warehouse = item.Element("Warehouse").Value,
                        LineNumber = item.Element("LineNumber").Value
                    };

                    //optional fields
                    if (item.Element("Name") != null)
                        AXPI.Name = item.Element("Name").Value;

                    if (item.Element("Description") != null)
                        AXPI.Name = item.Element("Description").Value;

                    // The product list keeps the LineNumber text order from the query.
                    AXProductItems.Add(AXPI);
                }
            }

            // A section appears only when its list has items. So an absent block and a block with
            // no matching item elements both produce no section and no heading.
            if (AXStructureBlockItems.Count > 0)
            {
                // The heading is written once, and each item below then begins with its own
                // separator and title line.
                reportData += string.Format("StructureBlock Data:\n\n");

                foreach (AXStructureItem item in AXStructureBlockItems)
                {
                    // Each structure item starts with a separator followed by its title on the
                    // next line.
                    reportData += string.Format("----------------------------------------------------------------------------------------\nStructureItem Data:\n");

                    // Structure items print every parsed field, unlike the other sections, which
                    // print a subset.
                    reportData += string.Format("PartNumber: {0}\n", item.PartNumber);
                    reportData += string.Format("ExternalItemDescription: {0}\n", item.ExternalItemDescription);
                    reportData += string.Format("ReceiptDateRequested: {0}\n", item.ReceiptDateRequested);
                    reportData += string.Format("ShippingDateRequested: {0}\n", item.ShippingDateRequested);
                    reportData += string.Format("CostPrice: {0}\n", item.CostPrice);
                    reportData += string.Format("DlvMode: {0}\n", item.DlvMode);
                    reportData += string.Format("LineAmount: {0}\n", item.LineAmount);
                    reportData += string.Format("LineDisc: {0}\n", item.LineDisc);
                    reportData += string.Format("LinePercent: {0}\n", item.LinePercent);
                    reportData += string.Format("DeliveryName: {0}\n", item.DeliveryName);
                    reportData += string.Format("DeliveryAddress: {0}\n", item.DeliveryAddress);
                    reportData += string.Format("DeliveryStreet: {0}\n", item.DeliveryStreet);
                    reportData += string.Format("DeliveryZipCode: {0}\n", item.DeliveryZipCode);
                    reportData += string.Format("DeliveryCity: {0}\n", item.DeliveryCity);
                    reportData += string.Format("DeliveryCounty: {0}\n", item.DeliveryCounty);
                    reportData += string.Format("DeliveryState: {0}\n", item.DeliveryState);
                    reportData += string.Format("DeliveryCountryRegionId: {0}\n", item.DeliveryCountryRegionId);
                    reportData += string.Format("SalesPrice: {0}\n", item.SalesPrice);
                    reportData += string.Format("Qty: {0}\n", item.Qty);
                    reportData += string.Format("Site: {0}\n", item.Site);
                    reportData += string.Format("Warehouse: {0}\n", item.Warehouse);
                    // The double newline after LineNumber leaves a blank line before the
                    // BOMComponents heading.
                    reportData += string.Format("LineNumber: {0}\n\n", item.LineNumber);
                    // The heading is printed even when the item has no components, in which case
                    // nothing follows it.
                    reportData += string.Format("BOMComponents:\n\n");

                    // Components are printed in the order they were attached during parsing.
                    foreach (var bom in item.BOMComponents)
                    {
                        // A Name line is added only when Name differs from the empty string. The
                        // part number and quantity line appears in both branches.
                        if (bom.Name != string.Empty)
                        {
                            reportData += string.Format("PartNumber: {0}  Qty: {1}\n", bom.PartNumber, bom.Qty);
                            reportData += string.Format("Name: {0}\n", bom.Name);
                        }
                        else
                            reportData += string.Format("PartNumber: {0}  Qty: {1}\n", bom.PartNumber, bom.Qty);

                        // ColorID takes precedence: when it is not the empty string, the
                        // component's configuration attributes are not printed even if some were
                        // parsed.
                        if (bom.ColorID != string.Empty)
                            reportData += string.Format("ColorID: {0}\n\n", bom.ColorID);
                        else if (bom.ConfigurationAttributes.Count > 0)
                        {
                            // Attributes are listed only when there is no ColorID and the list is
                            // non-empty. Each pair goes on its own tab-indented line.
                            reportData += string.Format("ConfigurationAttributes:\n");

                            foreach (var ca in bom.ConfigurationAttributes)
                            {
                                // Each pair prints as tab, name, two spaces, value. For example,
                                // name Width and value 40 print as "\tname: Width  value: 40".
                                reportData += string.Format("\tname: {0}  value: {1}\n", ca.name, ca.value);
                            }

                            // Every component branch ends with a blank line, keeping components
                            // visually separated.
                            reportData += string.Format("\n");
                        }
                        else
                            reportData += string.Format("\n");
                    }
                    // An extra blank line follows the last component of each structure item,
                    // before the next item's separator.
                    reportData += string.Format("\n");
                }

                // The closing separator ends the whole section and is written once, after all
                // items.
                reportData += string.Format("----------------------------------------------------------------------------------------\n\n");
            }

            // The PCM section prints a shorter summary per item, with configuration attributes
            // inline.
            if (AXPCMItems.Count > 0)
            {
                reportData += string.Format("PCMBlock Data:\n\n");

                foreach (AXPCMItem item in AXPCMItems)
                {
                    // The separator and title for each PCM item come as one appended string.
                    reportData += string.Format("----------------------------------------------------------------------------------------\nPCMItem Data:\n");

                    // As in the structure section, a Name line is printed only when Name is not
                    // the empty string.
                    if (item.Name != string.Empty)
                    {
                        reportData += string.Format("PartNumber: {0}\n", item.PartNumber);
                        reportData += string.Format("Name: {0}\n", item.Name);
                    }
                    else
                        reportData += string.Format("PartNumber: {0}\n", item.PartNumber);

                    // The double newline leaves a blank line between the description and the
                    // attribute list or price line.
                    reportData += string.Format("ExternalItemDescription: {0}\n\n", item.ExternalItemDescription);

                    // PCM attributes are printed with no ColorID check, since PCM items have no
                    // ColorID field set here.
                    if (item.ConfigurationAttributes.Count > 0)
                    {
                        reportData += string.Format("ConfigurationAttributes:\n");

                        foreach (var ca in item.ConfigurationAttributes)
                        {
                            reportData += string.Format("\tname: {0}  value: {1}\n", ca.name, ca.value);
                        }
                    }
                    
                    // Cost and sales price share one line, separated by two spaces.
                    reportData += string.Format("CostPrice: {0}  SalesPrice: {1}\n", item.CostPrice, item.SalesPrice);
                    reportData += string.Format("Qty: {0}\n", item.Qty);
                    // There is no trailing blank line here, so the next item's separator follows
                    // directly after this line.
                    reportData += string.Format("LineNumber: {0}\n", item.LineNumber);
                }

                // The section closes with a separator and a blank line.
                reportData += string.Format("----------------------------------------------------------------------------------------\n\n");
            }


            // Predefined-variant items print the same summary as PCM items plus ColorID, without
            // attributes.
            if (AXPreDefinedVariantItems.Count > 0)
            {
                reportData += string.Format("PreDefinedVariantBlock Data:\n\n");

                foreach (AXPreDefinedVariantItem item in AXPreDefinedVariantItems)
                {
                    reportData += string.Format("----------------------------------------------------------------------------------------\nPreDefinedVariantItem Data:\n");

                    // The Name line again depends on Name differing from the empty string.
                    if (item.Name != string.Empty)
                    {
                        reportData += string.Format("PartNumber: {0}\n", item.PartNumber);
                        reportData += string.Format("Name: {0}\n", item.Name);
                    }
                    else
                        reportData += string.Format("PartNumber: {0}\n", item.PartNumber);

                    // The description here ends with a single newline, unlike the PCM section.
                    reportData += string.Format("ExternalItemDescription: {0}\n", item.ExternalItemDescription);
                    reportData += string.Format("CostPrice: {0}  SalesPrice: {1}\n", item.CostPrice, item.SalesPrice);
                    reportData += string.Format("Qty: {0}\n", item.Qty);
                    // ColorID is followed by a blank line, so it is separated from LineNumber
                    // within the same item.
                    reportData += string.Format("ColorID: {0}\n\n", item.ColorID);
                    // LineNumber is the last line of each variant entry.
                    reportData += string.Format("LineNumber: {0}\n", item.LineNumber);
                }

                // The section closes with a separator and a blank line after the last variant
                // item.
                reportData += string.Format("----------------------------------------------------------------------------------------\n\n");
            }

            // Product items print the same summary as variant items, minus ColorID.
            if (AXProductItems.Count > 0)
            {
                reportData += string.Format("ProductBlock Data:\n\n");

                foreach (AXProductItem item in AXProductItems)
                {
                    reportData += string.Format("----------------------------------------------------------------------------------------\nProductItem Data:\n");

                    // The Name line is printed under the same empty-string check as the other
                    // sections.
                    if (item.Name != string.Empty)
                    {
                        reportData += string.Format("PartNumber: {0}\n", item.PartNumber);
                        reportData += string.Format("Name: {0}\n", item.Name);
                    }
                    else
                        reportData += string.Format("PartNumber: {0}\n", item.PartNumber);

                    // The description, price and quantity lines mirror the variant section.
                    reportData += string.Format("ExternalItemDescription: {0}\n", item.ExternalItemDescription);
                    reportData += string.Format("CostPrice: {0}  SalesPrice: {1}\n", item.CostPrice, item.SalesPrice);
                    reportData += string.Format("Qty: {0}\n", item.Qty);

                    // LineNumber ends each product entry with a single newline.
                    reportData += string.Format("LineNumber: {0}\n", item.LineNumber);
                }

                // The closing separator marks the end of the product section.
                reportData += string.Format("----------------------------------------------------------------------------------------\n\n");
            }

            // The missing-items section is appended last and only when the caller's list is
            // non-empty.
            if (MissingExportItems.Count > 0)
            {
                // The heading has no blank line after it, so the item strings follow directly.
                reportData += string.Format("Missing AX Items:\n");
                foreach (string item in MissingExportItems)
                {
                    // Each missing item is written verbatim on its own line, in the caller's
                    // order, and duplicates are kept.
                    reportData += string.Format("{0}\n", item);
                }

                // A closing separator follows the last missing item, matching the other sections.
                reportData += string.Format("----------------------------------------------------------------------------------------\n\n");
            }

            // The finished report is passed to ScrollerMsgBox with a title, a font name and a
            // brush built by ColorHelper from a hex string, plus two numbers and a flag. The
            // interpolated string holds the same text as reportData.
            ScrollerMsgBox ExportReportDataMsgBox = new ScrollerMsgBox(
                "AX Sales Order Export Report",
                $"{reportData}",
                "Courier New",
                ColorHelper.GetBrushFromHexString("#FFDBDBDB"),
                1024,
                768,
                true);

            // The box is shown only after the whole report is built, so any exception thrown while
            // parsing or formatting means nothing is displayed.
            ExportReportDataMsgBox.Show();
        }
    }
}
