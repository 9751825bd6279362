/*
 * Reads a sales-order XDocument into lookup tables and typed line-item lists, builds WPF panels
 * that show those items, and opens a modal export form with them. Header fields of the SalesOrder
 * element go into a keyed dictionary. The four item blocks under SalesOrderLine become lists
 * sorted by their LineNumber text, and Attachments become notes keyed by an integer line number.
 * Each list then feeds its own StackPanel through the shared row and stack builders. Parsing has
 * to finish before any panel is built, and the panels have to be complete before the form is
 * shown, because the form receives them all in one constructor call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Works in three fixed phases: parse the XML, build the panels, then show the form and
        /// return its OpenFolderLocation. Nothing is cached between calls, so each call reads the
        /// whole document again. MissingExportItems and OpenXML are not read here; they go to the
        /// form unchanged. Required child elements are read with .Value directly. A line item that
        /// lacks any of them makes the method throw NullReferenceException before any form appears,
        /// and nothing is shown in that case.
        /// </summary>
        private static bool CreateExportFormFromXDocument(MainWindow mw, System.Xml.Linq.XDocument document, List<string> MissingExportItems, bool OpenXML)
        {
            // There is one result list per item block. Each list is filled in the block's sorted
            // order, and that same order is used later when the panels are drawn. A list stays
            // empty when its block is absent or has no matching items.
            var AXStructureItems = new List<Data_Structures.AXStructureItem>();
            var AXPCMItems = new List<Data_Structures.AXPCMItem>();
            var AXPreDefinedVariantItems = new List<Data_Structures.AXPreDefinedVariantItem>();
            var AXProductItems = new List<Data_Structures.AXProductItem>();
            // Maps the integer value of an attachment's LineNumber text to its note. For example,
            // a note whose LineNumber is "3" is stored under key 3. Keys must be unique, because
            // entries are added with Add.
            Dictionary<int, Data_Structures.AttachmentNotes> AttachmentDictionary = new Dictionary<int, Data_Structures.AttachmentNotes>();

            // SalesOrder Block =============================
            var soBlock = document.Element("SalesOrder");

            // Header fields of the SalesOrder element. An absent child still gets its key, holding
            // a default-constructed XMLData, so all 29 keys exist and later code can index by name
            // without checking. A present child stores its text, its name as Key, and a reference
            // to the XElement inside document itself. If document has no SalesOrder root, soBlock
            // is null and the first Element call in this initialiser throws
            // NullReferenceException.
            Dictionary<string, Data_Structures.XMLData> SalesOrderDictionary = new Dictionary<string, Data_Structures.XMLData>
            {
                { "CustomerReference", (soBlock.Element("CustomerReference") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "CustomerReference",
                        Content = soBlock.Element("CustomerReference").Value, Object = soBlock.Element("CustomerReference")}) },

                { "Custaccount", (soBlock.Element("Custaccount") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "Custaccount",
                        Content = soBlock.Element("Custaccount").Value, Object = soBlock.Element("Custaccount")}) },


                { "CustGroup", (soBlock.Element("CustGroup") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "CustGroup",
                        Content = soBlock.Element("CustGroup").Value, Object = soBlock.Element("CustGroup")}) },

                { "DlvMode", (soBlock.Element("DlvMode") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DlvMode",
                        Content = soBlock.Element("DlvMode").Value, Object = soBlock.Element("DlvMode")}) },

                { "DlvTerm", (soBlock.Element("DlvTerm") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DlvTerm",
                        Content = soBlock.Element("DlvTerm").Value, Object = soBlock.Element("DlvTerm")}) },

                { "CurrencyCode", (soBlock.Element("CurrencyCode") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "CurrencyCode",
                        Content = soBlock.Element("CurrencyCode").Value, Object = soBlock.Element("CurrencyCode")}) },

                { "ProjectType", (soBlock.Element("ProjectType") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "ProjectType",
                        Content = soBlock.Element("ProjectType").Value, Object = soBlock.Element("ProjectType")}) },

                { "LanguageId", (soBlock.Element("LanguageId") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "LanguageId",
                        Content = soBlock.Element("LanguageId").Value, Object = soBlock.Element("LanguageId")}) },

                { "DlvReason", (soBlock.Element("DlvReason") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DlvReason",
                        Content = soBlock.Element("DlvReason").Value, Object = soBlock.Element("DlvReason")}) },

                { "SalesGroup", (soBlock.Element("SalesGroup") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "SalesGroup",
                        Content = soBlock.Element("SalesGroup").Value, Object = soBlock.Element("SalesGroup")}) },

                { "SalesUnitId", (soBlock.Element("SalesUnitId") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "SalesUnitId",
                        Content = soBlock.Element("SalesUnitId").Value, Object = soBlock.Element("SalesUnitId")}) },


                { "TaxGroup", (soBlock.Element("TaxGroup") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "TaxGroup",
                        Content = soBlock.Element("TaxGroup").Value, Object = soBlock.Element("TaxGroup")}) },

                { "URL", (soBlock.Element("URL") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "URL",
                        Content = soBlock.Element("URL").Value, Object = soBlock.Element("URL")}) },

                { "ReceiptDateRequested", (soBlock.Element("ReceiptDateRequested") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "ReceiptDateRequested",
                        Content = soBlock.Element("ReceiptDateRequested").Value, Object = soBlock.Element("ReceiptDateRequested")}) },

                { "ShippingDateRequested", (soBlock.Element("ShippingDateRequested") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "ShippingDateRequested",
                        Content = soBlock.Element("ShippingDateRequested").Value, Object = soBlock.Element("ShippingDateRequested")}) },

                { "CustomerRequisition", (soBlock.Element("CustomerRequisition") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "CustomerRequisition",
                        Content = soBlock.Element("CustomerRequisition").Value, Object = soBlock.Element("CustomerRequisition")}) },

                { "DeliveryName", (soBlock.Element("DeliveryName") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DeliveryName",
                        Content = soBlock.Element("DeliveryName").Value, Object = soBlock.Element("DeliveryName")}) },

                { "DeliveryStreet", (soBlock.Element("DeliveryStreet") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DeliveryStreet",
                        Content = soBlock.Element("DeliveryStreet").Value, Object = soBlock.Element("DeliveryStreet")}) },

                { "DeliveryZipCode", (soBlock.Element("DeliveryZipCode") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DeliveryZipCode",
                        Content = soBlock.Element("DeliveryZipCode").Value, Object = soBlock.Element("DeliveryZipCode")}) },

                { "DeliveryCity", (soBlock.Element("DeliveryCity") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DeliveryCity",
                        Content = soBlock.Element("DeliveryCity").Value, Object = soBlock.Element("DeliveryCity")}) },

                { "DeliveryCounty", (soBlock.Element("DeliveryCounty") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DeliveryCounty",
                        Content = soBlock.Element("DeliveryCounty").Value, Object = soBlock.Element("DeliveryCounty")}) },

                { "DeliveryState", (soBlock.Element("DeliveryState") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DeliveryState",
                        Content = soBlock.Element("DeliveryState").Value, Object = soBlock.Element("DeliveryState")}) },
                { "DeliveryCountryRegionId", (soBlock.Element("DeliveryCountryRegionId") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "DeliveryCountryRegionId",
                        Content = soBlock.Element("DeliveryCountryRegionId").Value, Object = soBlock.Element("DeliveryCountryRegionId")}) },

                { "PaymentTerms", (soBlock.Element("PaymentTerms") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "PaymentTerms",
                        Content = soBlock.Element("PaymentTerms").Value, Object = soBlock.Element("PaymentTerms")}) },

                { "SalesResponsibleFirstName", (soBlock.Element("SalesResponsibleFirstName") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "SalesResponsibleFirstName",
                        Content = soBlock.Element("SalesResponsibleFirstName").Value, Object = soBlock.Element("SalesResponsibleFirstName")}) },

                { "SalesResponsibleLastName", (soBlock.Element("SalesResponsibleLastName") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "SalesResponsibleLastName",
                        Content = soBlock.Element("SalesResponsibleLastName").Value, Object = soBlock.Element("SalesResponsibleLastName")}) },

                { "SalesTakerFirstName", (soBlock.Element("SalesTakerFirstName") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "SalesTakerFirstName",
                        Content = soBlock.Element("SalesTakerFirstName").Value, Object = soBlock.Element("SalesTakerFirstName")}) },

                { "SalesTakerLastName", (soBlock.Element("SalesTakerLastName") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "SalesTakerLastName",
                        Content = soBlock.Element("SalesTakerLastName").Value, Object = soBlock.Element("SalesTakerLastName")}) },

                { "Freight", (soBlock.Element("Freight") == null
                    ? new Data_Structures.XMLData() : new Data_Structures.XMLData(){Key = "Freight",
                        Content = soBlock.Element("Freight").Value, Object = soBlock.Element("Freight")}) } };

            // SalesOrderLine Block ======================

            var solBlock = soBlock.Element("SalesOrderLine") ?? new System.Xml.Linq.XElement("SalesOrderLine");

            // Each block falls back to an empty, detached element of the same name, so an absent
            // block produces zero items instead of a null reference. solBlock uses the same
            // fallback, so an order without SalesOrderLine simply yields four empty blocks and
            // four empty panels.
            var structureBlock = solBlock.Element("StructureBlock") ?? new System.Xml.Linq.XElement("StructureBlock");
            var pcmBlock = solBlock.Element("PCMBlock") ?? new System.Xml.Linq.XElement("PCMBlock");
            var predefinedBlock = solBlock.Element("PreDefinedVariantBlock") ?? new System.Xml.Linq.XElement("PreDefinedVariantBlock");
            var productBlock = solBlock.Element("ProductBlock") ?? new System.Xml.Linq.XElement("ProductBlock");

            if (structureBlock != null)
            {
                // Only StructureItem children that carry a LineNumber child are kept; all others
                // are dropped without notice. The sort compares LineNumber as text, not as a
                // number. For example, "10" sorts before "2", and "02" sorts before "1", so
                // padding and digit count decide the order.
                var structureItems = from si in structureBlock.Elements().Cast<System.Xml.Linq.XElement>().Where(si => si.Name == "StructureItem" && si.Element("LineNumber") != null)
                                     orderby si.Element("LineNumber").Value
                                     select si;

                // The query is evaluated lazily when this loop starts. Items are read in sorted
                // order and appended to AXStructureItems in that order.
                foreach (var item in structureItems)
                {
                    // Every field read in this initialiser is required. Element returns null for
                    // an absent child, and .Value on null throws NullReferenceException, so a
                    // StructureItem missing, for example, Site stops the whole method. Each field
                    // is stored twice: once as text and once as the node it came from.
                    var aXStructureItem = new Data_Structures.AXStructureItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        PartNumberObj = item.Element("PartNumber"),
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ExternalItemDescriptionObj = item.Element("ExternalItemDescription"),
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ReceiptDateRequestedObj = item.Element("ReceiptDateRequested"),
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        ShippingDateRequestedObj = item.Element("ShippingDateRequested"),
                        CostPrice = item.Element("CostPrice").Value,
                        CostPriceObj = item.Element("CostPrice"),
                        DlvMode = item.Element("DlvMode").Value,
                        DlvModeObj = item.Element("DlvMode"),
                        LineAmount = item.Element("LineAmount").Value,
                        LineAmountObj = item.Element("LineAmount"),
                        LineDisc = item.Element("LineDisc").Value,
                        LineDiscObj = item.Element("LineDisc"),
                        LinePercent = item.Element("LinePercent").Value,
                        LinePercentObj = item.Element("LinePercent"),
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryNameObj = item.Element("DeliveryName"),
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryAddressObj = item.Element("DeliveryAddress"),
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryStreetObj = item.Element("DeliveryStreet"),
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryZipCodeObj = item.Element("DeliveryZipCode"),
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCityObj = item.Element("DeliveryCity"),
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryCountyObj = item.Element("DeliveryCounty"),
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryStateObj = item.Element("DeliveryState"),
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        DeliveryCountryRegionIdObj = item.Element("DeliveryCountryRegionId"),
                        SalesPrice = item.Element("SalesPrice").Value,
                        SalesPriceObj = item.Element("SalesPrice"),
                        Qty = item.Element("Qty").Value,
                        QtyObj = item.Element("Qty"),
                        Site = item.Element("Site").Value,
                        SiteObj = item.Element("Site"),
                        Warehouse = item.Element("Warehouse").Value,
                        WarehouseObj = item.Element("Warehouse"),
                        LineNumber = item.Element("LineNumber").Value,
                        LineNumberObj = item.Element("LineNumber")
                    };

                    // A structure item may contain several BOMComponents children, each read
                    // separately. Children with any other name are not treated as components.
                    var BOMComponents = from bc in item.Elements().Cast<System.Xml.Linq.XElement>().Where(bc => bc.Name == "BOMComponents")
                                        select bc;

                    foreach (var bom in BOMComponents)
                    {
                        // Element returns only the first Component child, so any further Component
                        // siblings inside the same BOMComponents are not read. A BOMComponents
                        // element with no Component adds nothing to the item.
                        var compBlock = bom.Element("Component");
                        if (compBlock != null)
                        {
                            // PartNumber, Qty, Site and Warehouse are required for a component and
                            // throw when absent. The optional fields below are set only when
                            // present; otherwise they keep whatever AXBOMComponent starts with.
                            var component = new Data_Structures.AXBOMComponent
                            {
                                PartNumber = compBlock.Element("PartNumber").Value,
                                PartNumberObj = compBlock.Element("PartNumber"),
                                Qty = compBlock.Element("Qty").Value,
                                QtyObj = compBlock.Element("Qty"),
                                Site = compBlock.Element("Site").Value,
                                SiteObj = compBlock.Element("Site"),
                                Warehouse = compBlock.Element("Warehouse").Value,
                                WarehouseObj = compBlock.Element("Warehouse")
                            };

                            // Name, Description and ColorID are each optional and independent of
                            // one another. When one is missing, both its text property and its
                            // node property stay untouched.
                            if (compBlock.Element("Name") != null)
                            {
                                component.Name = compBlock.Element("Name").Value;
                                component.NameObj = compBlock.Element("Name");
                            }

                            if (compBlock.Element("Description") != null)
                            {
                                component.Description = compBlock.Element("Description").Value;
                                component.DescriptionObj = compBlock.Element("Description");
                            }

                            if (compBlock.Element("ColorID") != null)
                            {
                                component.ColorID = compBlock.Element("ColorID").Value;
                                component.ColorIDObj = compBlock.Element("ColorID");
                            }

                            // An empty ConfigurationAttributes element is handled the same as an
                            // absent one: no attributes are read. Count here walks all child
                            // elements, whatever their names.
                            if (compBlock.Element("ConfigurationAttributes") != null &&
                                compBlock.Element("ConfigurationAttributes").Elements().Count() > 0)
                            {
                                var ConfigurationAttributesBlock = compBlock.Element("ConfigurationAttributes");

                                // Only children named Attribute are turned into configuration
                                // attributes. Other child names inside ConfigurationAttributes are
                                // skipped.
                                var structureAttributeItems = from ca in ConfigurationAttributesBlock.Elements().Cast<System.Xml.Linq.XElement>().Where(ca => ca.Name == "Attribute")
                                                              select ca;

                                foreach (var structureAttItem in structureAttributeItems)
                                {
                                    // Each Attribute element must carry both a name and a value
                                    // XML attribute. Attribute returns null when one is absent,
                                    // and .Value on it then throws NullReferenceException. The
                                    // XAttribute nodes themselves are also kept alongside their
                                    // text.
                                    var att = new Data_Structures.AXConfigurationAttribute()
                                    {
                                        name = structureAttItem.Attribute("name").Value,
                                        nameObj = structureAttItem.Attribute("name"),
                                        value = structureAttItem.Attribute("value").Value,
                                        valueObj = structureAttItem.Attribute("value")

                                    };

                                    // Attributes are added in document order, one per Attribute
                                    // element.
                                    component.ConfigurationAttributes.Add(att);
                                }
                            }

                            // A component is attached to its structure item even when none of its
                            // optional parts were present.
                            aXStructureItem.BOMComponents.Add(component);
                        }
                    }
                    // The structure item is appended only after all of its BOM components have
                    // been read, whether or not it had any.
                    AXStructureItems.Add(aXStructureItem);
                }
            }

            if (pcmBlock != null)
            {
                // Unlike structure items, PCM items are not filtered for a LineNumber child. A
                // PCMItem without one makes the sort key throw NullReferenceException as soon as
                // the loop enumerates the query. The same text ordering applies here, so "10"
                // sorts before "2".
                var pcmItems = from pcmi in pcmBlock.Elements().Cast<System.Xml.Linq.XElement>().Where(pcmi => pcmi.Name == "PCMItem")
                               orderby pcmi.Element("LineNumber").Value
                               select pcmi;

                foreach (var item in pcmItems)
                {
                    // Requires the same set of line fields as a structure item. Any missing child
                    // throws NullReferenceException and stops the method.
                    var aXPCMItem = new Data_Structures.AXPCMItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        PartNumberObj = item.Element("PartNumber"),
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ExternalItemDescriptionObj = item.Element("ExternalItemDescription"),
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ReceiptDateRequestedObj = item.Element("ReceiptDateRequested"),
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        ShippingDateRequestedObj = item.Element("ShippingDateRequested"),
                        CostPrice = item.Element("CostPrice").Value,
                        CostPriceObj = item.Element("CostPrice"),
                        DlvMode = item.Element("DlvMode").Value,
                        DlvModeObj = item.Element("DlvMode"),
                        LineAmount = item.Element("LineAmount").Value,
                        LineAmountObj = item.Element("LineAmount"),
                        LineDisc = item.Element("LineDisc").Value,
                        LineDiscObj = item.Element("LineDisc"),
                        LinePercent = item.Element("LinePercent").Value,
                        LinePercentObj = item.Element("LinePercent"),
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryNameObj = item.Element("DeliveryName"),
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryAddressObj = item.Element("DeliveryAddress"),
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryStreetObj = item.Element("DeliveryStreet"),
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryZipCodeObj = item.Element("DeliveryZipCode"),
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCityObj = item.Element("DeliveryCity"),
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryCountyObj = item.Element("DeliveryCounty"),
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryStateObj = item.Element("DeliveryState"),
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        DeliveryCountryRegionIdObj = item.Element("DeliveryCountryRegionId"),
                        SalesPrice = item.Element("SalesPrice").Value,
                        SalesPriceObj = item.Element("SalesPrice"),
                        Qty = item.Element("Qty").Value,
                        QtyObj = item.Element("Qty"),
                        Site = item.Element("Site").Value,
                        SiteObj = item.Element("Site"),
                        Warehouse = item.Element("Warehouse").Value,
                        WarehouseObj = item.Element("Warehouse"),
                        LineNumber = item.Element("LineNumber").Value,
                        LineNumberObj = item.Element("LineNumber")
                    };

                    // Name and Description are optional and independent. A missing one leaves both
                    // its text and node properties unset.
                    if (item.Element("Name") != null)
                    {
                        aXPCMItem.Name = item.Element("Name").Value;
                        aXPCMItem.NameObj = item.Element("Name");
                    }

                    if (item.Element("Description") != null)
                    {
                        aXPCMItem.Description = item.Element("Description").Value;
                        aXPCMItem.DescriptionObj = item.Element("Description");
                    }

                    // ConfigurationAttributes is required on a PCM item. Without it, configAttribs
                    // is null and the Elements call below throws NullReferenceException. An empty
                    // element is allowed and simply yields no attributes.
                    var configAttribs = item.Element("ConfigurationAttributes");

                    // Only Attribute children are read; children with other names are skipped.
                    var structureAttributeItems = from ca in configAttribs.Elements().Cast<System.Xml.Linq.XElement>().Where(ca => ca.Name == "Attribute")
                                                  select ca;

                    foreach (var structureAttItem in structureAttributeItems)
                    {
                        // Both the name and the value XML attributes must exist on each Attribute
                        // element, or .Value throws NullReferenceException.
                        var att = new Data_Structures.AXConfigurationAttribute()
                        {
                            name = structureAttItem.Attribute("name").Value,
                            nameObj = structureAttItem.Attribute("name"),
                            value = structureAttItem.Attribute("value").Value,
                            valueObj = structureAttItem.Attribute("value")
                        };

                        aXPCMItem.ConfigurationAttributes.Add(att);
                    }
                    // The PCM item is added in sorted LineNumber order, after all of its
                    // attributes have been collected.
                    AXPCMItems.Add(aXPCMItem);
                }

            }
            if (predefinedBlock != null)
            {
                // As with PCM items, there is no LineNumber filter here, so a
                // PreDefinedVariantItem without one throws NullReferenceException during sorting.
                // Ordering is by LineNumber text.
                var predefinedItems = from pdvi in predefinedBlock.Elements().Cast<System.Xml.Linq.XElement>().Where(pdvi => pdvi.Name == "PreDefinedVariantItem")
                                      orderby pdvi.Element("LineNumber").Value
                                      select pdvi;

                foreach (var item in predefinedItems)
                {
                    // Besides the shared line fields, ColorID, ConfigID, Size and Style are
                    // required at this level. ColorID is mandatory for a predefined variant,
                    // although it is optional on a BOM component. A variant has no configuration
                    // attributes and no components.
                    var aXProdVariantItem = new Data_Structures.AXPreDefinedVariantItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        PartNumberObj = item.Element("PartNumber"),
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ExternalItemDescriptionObj = item.Element("ExternalItemDescription"),
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ReceiptDateRequestedObj = item.Element("ReceiptDateRequested"),
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        ShippingDateRequestedObj = item.Element("ShippingDateRequested"),
                        CostPrice = item.Element("CostPrice").Value,
                        CostPriceObj = item.Element("CostPrice"),
                        DlvMode = item.Element("DlvMode").Value,
                        DlvModeObj = item.Element("DlvMode"),
                        LineAmount = item.Element("LineAmount").Value,
                        LineAmountObj = item.Element("LineAmount"),
                        LineDisc = item.Element("LineDisc").Value,
                        LineDiscObj = item.Element("LineDisc"),
                        LinePercent = item.Element("LinePercent").Value,
                        LinePercentObj = item.Element("LinePercent"),
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryNameObj = item.Element("DeliveryName"),
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryAddressObj = item.Element("DeliveryAddress"),
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryStreetObj = item.Element("DeliveryStreet"),
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryZipCodeObj = item.Element("DeliveryZipCode"),
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCityObj = item.Element("DeliveryCity"),
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryCountyObj = item.Element("DeliveryCounty"),
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryStateObj = item.Element("DeliveryState"),
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        DeliveryCountryRegionIdObj = item.Element("DeliveryCountryRegionId"),
                        SalesPrice = item.Element("SalesPrice").Value,
                        SalesPriceObj = item.Element("SalesPrice"),
                        Qty = item.Element("Qty").Value,
                        QtyObj = item.Element("Qty"),
                        Site = item.Element("Site").Value,
                        SiteObj = item.Element("Site"),
                        Warehouse = item.Element("Warehouse").Value,
                        WarehouseObj = item.Element("Warehouse"),
                        ColorID = item.Element("ColorID").Value,
                        ColorIDObj = item.Element("ColorID"),
                        ConfigID = item.Element("ConfigID").Value,
                        ConfigIDObj = item.Element("ConfigID"),
                        Size = item.Element("Size").Value,
                        SizeObj = item.Element("Size"),
                        Style = item.Element("Style").Value,
                        StyleObj = item.Element("Style"),
                        LineNumber = item.Element("LineNumber").Value,
                        LineNumberObj = item.Element("LineNumber")
                    };
                    // Name and Description are optional here, each read only when its child
                    // exists.
                    if (item.Element("Name") != null)
                    {
                        aXProdVariantItem.Name = item.Element("Name").Value;
                        aXProdVariantItem.NameObj = item.Element("Name");
                    }


                    if (item.Element("Description") != null)
                    {
                        aXProdVariantItem.Description = item.Element("Description").Value;
                        aXProdVariantItem.DescriptionObj = item.Element("Description");
                    }
                    // The variant is added in sorted order, which is later the order of its
                    // 1-based display index.
                    AXPreDefinedVariantItems.Add(aXProdVariantItem);
                }
            }

            if (productBlock != null)
            {
                // Product items sort by LineNumber text without a filter, so a ProductItem lacking
                // LineNumber throws NullReferenceException during sorting.
                var productItems = from pi in productBlock.Elements().Cast<System.Xml.Linq.XElement>().Where(pi => pi.Name == "ProductItem")
                                   orderby pi.Element("LineNumber").Value
                                   select pi;

                foreach (var item in productItems)
                {
                    // Requires the same set of line fields as structure and PCM items, but reads
                    // no variant fields and no configuration attributes. Any missing child throws
                    // NullReferenceException.
                    var aXProdItem = new Data_Structures.AXProductItem
                    {
                        PartNumber = item.Element("PartNumber").Value,
                        PartNumberObj = item.Element("PartNumber"),
                        ExternalItemDescription = item.Element("ExternalItemDescription").Value,
                        ExternalItemDescriptionObj = item.Element("ExternalItemDescription"),
                        ReceiptDateRequested = item.Element("ReceiptDateRequested").Value,
                        ReceiptDateRequestedObj = item.Element("ReceiptDateRequested"),
                        ShippingDateRequested = item.Element("ShippingDateRequested").Value,
                        ShippingDateRequestedObj = item.Element("ShippingDateRequested"),
                        CostPrice = item.Element("CostPrice").Value,
                        CostPriceObj = item.Element("CostPrice"),
                        DlvMode = item.Element("DlvMode").Value,
                        DlvModeObj = item.Element("DlvMode"),
                        LineAmount = item.Element("LineAmount").Value,
                        LineAmountObj = item.Element("LineAmount"),
                        LineDisc = item.Element("LineDisc").Value,
                        LineDiscObj = item.Element("LineDisc"),
                        LinePercent = item.Element("LinePercent").Value,
                        LinePercentObj = item.Element("LinePercent"),
                        DeliveryName = item.Element("DeliveryName").Value,
                        DeliveryNameObj = item.Element("DeliveryName"),
                        DeliveryAddress = item.Element("DeliveryAddress").Value,
                        DeliveryAddressObj = item.Element("DeliveryAddress"),
                        DeliveryStreet = item.Element("DeliveryStreet").Value,
                        DeliveryStreetObj = item.Element("DeliveryStreet"),
                        DeliveryZipCode = item.Element("DeliveryZipCode").Value,
                        DeliveryZipCodeObj = item.Element("DeliveryZipCode"),
                        DeliveryCity = item.Element("DeliveryCity").Value,
                        DeliveryCityObj = item.Element("DeliveryCity"),
                        DeliveryCounty = item.Element("DeliveryCounty").Value,
                        DeliveryCountyObj = item.Element("DeliveryCounty"),
                        DeliveryState = item.Element("DeliveryState").Value,
                        DeliveryStateObj = item.Element("DeliveryState"),
                        DeliveryCountryRegionId = item.Element("DeliveryCountryRegionId").Value,
                        DeliveryCountryRegionIdObj = item.Element("DeliveryCountryRegionId"),
                        SalesPrice = item.Element("SalesPrice").Value,
                        SalesPriceObj = item.Element("SalesPrice"),
                        Qty = item.Element("Qty").Value,
                        QtyObj = item.Element("Qty"),
                        Site = item.Element("Site").Value,
                        SiteObj = item.Element("Site"),
                        Warehouse = item.Element("Warehouse").Value,
                        WarehouseObj = item.Element("Warehouse"),
                        LineNumber = item.Element("LineNumber").Value,
                        LineNumberObj = item.Element("LineNumber")
                    };

                    // Name and Description are optional. A missing one leaves both of its
                    // properties unset.
                    if (item.Element("Name") != null)
                    {
                        aXProdItem.Name = item.Element("Name").Value;
                        aXProdItem.NameObj = item.Element("Name");
                    }


                    if (item.Element("Description") != null)
                    {
                        aXProdItem.Description = item.Element("Description").Value;
                        aXProdItem.DescriptionObj = item.Element("Description");
                    }
                    // Product items are appended in sorted order for the drawing loop further
                    // down.
                    AXProductItems.Add(aXProdItem);
                }
            }

            // Attachments are direct children of SalesOrder, not of SalesOrderLine. There can be
            // any number of them, each read as one note.
            var attachments = from a in soBlock.Elements().Cast<System.Xml.Linq.XElement>().Where(a => a.Name == "Attachments")
                              select a;

            // With no Attachments elements, this block is skipped and AttachmentDictionary stays
            // empty.
            if (attachments.Count() > 0)
            {
                foreach (var attachment in attachments)
                {
                    // Every child element is scanned regardless of its name. Children whose names
                    // match none of the tests below are ignored.
                    var elems = from elem in attachment.Elements()
                                select elem;

                    // A new note is created for each Attachments element. Fields that are not
                    // found keep the values AttachmentNotes starts with.
                    var note = new Data_Structures.AttachmentNotes();

                    // Each child is checked against every name in turn. If a name occurs twice
                    // within one attachment, the later element overwrites the earlier one; for
                    // example, LineNumber children "1" then "4" leave "4".
                    foreach (var elem in elems)
                    {
                        if (elem.Name == "LineNumber")
                        {
                            note.LineNumber = elem.Value;
                            note.LineNumberObj = elem;
                        }

                        // The XML names and property names differ here: CustomerReference goes
                        // into Reference, AttachmentNoteRestriction into NoteType, AttachmentNotes
                        // into Note, and AttachmentNotesMemo into Memo.
                        if (elem.Name == "CustomerReference")
                        {
                            note.Reference = elem.Value;
                            note.ReferenceObj = elem;
                        }

                        if (elem.Name == "AttachmentNoteRestriction")
                        {
                            note.NoteType = elem.Value;
                            note.NoteTypeObj = elem;
                        }

                        if (elem.Name == "AttachmentNotes")
                        {
                            note.Note = elem.Value;
                            note.NoteObj = elem;
                        }

                        if (elem.Name == "AttachmentNotesMemo")
                        {
                            note.Memo = elem.Value;
                            note.MemoObj = elem;
                        }
                    }
                    // A note is stored only when its LineNumber is not the empty string.
                    // Convert.ToInt32 throws FormatException for text such as "1a" and
                    // OverflowException beyond the int range. Add throws ArgumentException when
                    // two attachments share a line number; for example, two notes both numbered
                    // "2" stop the method at the second one.
                    if (note.LineNumber != string.Empty)
                        AttachmentDictionary.Add(Convert.ToInt32(note.LineNumber), note);
                }
            }

            // One panel is built per item kind: ptr for structure items, pcm for PCM items, pdr
            // for predefined variants, and prd for products. Each panel starts empty and stays
            // empty when its list is empty. All four are handed to the form regardless of content.
            var ptrStackPanel = new StackPanel();
            var pcmStackPanel = new StackPanel();
            var pdrStackPanel = new StackPanel();
            var prdStackPanel = new StackPanel();

            // For each structure item, this block appends, in order, a heading label, six field
            // rows and, if the item has components, an expander that holds them. All of these
            // become direct children of ptrStackPanel, so items appear one after another in sorted
            // order.
            if (AXStructureItems.Count > 0)
            {
                foreach (var aXStructItem in AXStructureItems)
                {
                    // The expander is created before it is known whether the item has any
                    // components; it is added at the end only if its panel received children.
                    // IsExpanded makes the components visible without a click.
                    var compStackExpander = new System.Windows.Controls.Expander()
                    {
                        Header = "BOM Components",
                        FontWeight = System.Windows.FontWeights.Bold,
                        FontSize = 13,
                        Background = System.Windows.Media.Brushes.WhiteSmoke,
                        Margin = new System.Windows.Thickness(5, 5, 5, 0),
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
                        MinHeight = 26,
                        IsExpanded = true
                    };

                    // compStack is the expander's content panel, and it is where the BOM component
                    // stacks are drawn.
                    var compStack = new StackPanel();
                    compStackExpander.Content = compStack;

                    // A separate heading label is added for each structure item, placed just above
                    // that item's field rows.
                    Label lblStructInfo = new Label
                    {
                        Content = "Structure Information:",
                        FontWeight = System.Windows.FontWeights.Bold,
                        Height = 26,
                        Margin = new System.Windows.Thickness(0, 0, 0, 0),
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    };

                    ptrStackPanel.Children.Add(lblStructInfo);
                    // The first row holds four of the item's fields. Each key is the label text,
                    // including its trailing colon. Each value pairs the displayed text with its
                    // node, so CreateStructureItemRow receives both.
                    var labelContentDictionaryOne = new Dictionary<string, Data_Structures.XMLData>()
                    {
                        {"PartNumber:", new Data_Structures.XMLData(){Content=aXStructItem.PartNumber, Object=aXStructItem.PartNumberObj } },
                        {"ExternalItemDescription:", new Data_Structures.XMLData(){Content=aXStructItem.ExternalItemDescription, Object=aXStructItem.ExternalItemDescriptionObj } },
                        {"ReceiptDateRequested:", new Data_Structures.XMLData(){Content=aXStructItem.ReceiptDateRequested, Object=aXStructItem.ReceiptDateRequestedObj } },
                        {"ShippingDateRequested:", new Data_Structures.XMLData(){Content=aXStructItem.ShippingDateRequested, Object=aXStructItem.ShippingDateRequestedObj } }
                    };

                    // Each row is a horizontal panel with a 5-unit top margin. The same margin is
                    // used for all six rows, which keeps the gaps between them even.
                    var firstStructSubItemRow = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new System.Windows.Thickness(0, 5, 0, 0)
                    };

                    // All six rows pass the same 170 and 120 to CreateStructureItemRow, so the
                    // layout of one row matches the others.
                    CreateStructureItemRow(labelContentDictionaryOne, firstStructSubItemRow, 170, 120);
                    ptrStackPanel.Children.Add(firstStructSubItemRow);

                    // The second row holds the pricing and delivery-mode fields.
                    var labelContentDictionaryTwo = new Dictionary<string, Data_Structures.XMLData>()
                    {
                        {"CostPrice:", new Data_Structures.XMLData(){Content=aXStructItem.CostPrice, Object=aXStructItem.CostPriceObj } } ,
                        {"DlvMode:", new Data_Structures.XMLData(){Content=aXStructItem.DlvMode, Object=aXStructItem.DlvModeObj } },
                        {"LineAmount:", new Data_Structures.XMLData(){Content=aXStructItem.LineAmount, Object=aXStructItem.LineAmountObj } } ,
                        {"LineDisc:", new Data_Structures.XMLData(){Content=aXStructItem.LineDisc, Object=aXStructItem.LineDiscObj } }
                    };

                    var secondStructSubItemRow = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new System.Windows.Thickness(0, 5, 0, 0)
                    };

                    CreateStructureItemRow(labelContentDictionaryTwo, secondStructSubItemRow, 170, 120);
                    ptrStackPanel.Children.Add(secondStructSubItemRow);

                    // The third row holds the percent, price, quantity and site fields.
                    var labelContentDictionaryThree = new Dictionary<string, Data_Structures.XMLData>()
                    {
                        {"LinePercent:", new Data_Structures.XMLData(){Content=aXStructItem.LinePercent, Object=aXStructItem.LinePercentObj } },
                        {"SalesPrice:", new Data_Structures.XMLData(){Content=aXStructItem.SalesPrice, Object=aXStructItem.SalesPriceObj } },
                        {"Qty:", new Data_Structures.XMLData(){Content=aXStructItem.Qty, Object=aXStructItem.QtyObj } } ,
                        {"Site:", new Data_Structures.XMLData(){Content=aXStructItem.Site, Object=aXStructItem.SiteObj } }
                    };

                    var thirdStructSubItemRow = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new System.Windows.Thickness(0, 5, 0, 0)
                    };

                    CreateStructureItemRow(labelContentDictionaryThree, thirdStructSubItemRow, 170, 120);
                    ptrStackPanel.Children.Add(thirdStructSubItemRow);

                    // The fourth row holds only Warehouse and LineNumber.
                    var labelContentDictionaryFour = new Dictionary<string, Data_Structures.XMLData>()
                    {
                        {"Warehouse:", new Data_Structures.XMLData(){Content=aXStructItem.Warehouse, Object=aXStructItem.WarehouseObj } } ,
                        {"LineNumber:", new Data_Structures.XMLData(){Content=aXStructItem.LineNumber, Object=aXStructItem.LineNumberObj } }
                    };

                    var fourthStructSubItemRow = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new System.Windows.Thickness(0, 5, 0, 0)
                    };

                    CreateStructureItemRow(labelContentDictionaryFour, fourthStructSubItemRow, 170, 120);
                    ptrStackPanel.Children.Add(fourthStructSubItemRow);

                    // The fifth row holds the first four delivery address fields.
                    var labelContentDictionaryFive = new Dictionary<string, Data_Structures.XMLData>()
                    {
                        {"DeliveryName:", new Data_Structures.XMLData(){Content=aXStructItem.DeliveryName, Object=aXStructItem.DeliveryNameObj } },
                        {"DeliveryStreet:", new Data_Structures.XMLData(){Content=aXStructItem.DeliveryStreet, Object=aXStructItem.DeliveryStreetObj } },
                        {"DeliveryCity:", new Data_Structures.XMLData(){Content=aXStructItem.DeliveryCity, Object=aXStructItem.DeliveryCityObj } },
                        {"DeliveryState:", new Data_Structures.XMLData(){Content=aXStructItem.DeliveryState, Object=aXStructItem.DeliveryStateObj } }
                    };

                    var fifthStructSubItemRow = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new System.Windows.Thickness(0, 5, 0, 0)
                    };

                    CreateStructureItemRow(labelContentDictionaryFive, fifthStructSubItemRow, 170, 120);
                    ptrStackPanel.Children.Add(fifthStructSubItemRow);

                    // The sixth row holds the remaining three delivery fields.
                    var labelContentDictionarySix = new Dictionary<string, Data_Structures.XMLData>()
                    {
                        {"DeliveryCounty:", new Data_Structures.XMLData(){Content=aXStructItem.DeliveryCounty, Object=aXStructItem.DeliveryCountyObj } },
                        {"DeliveryZipCode:", new Data_Structures.XMLData(){Content=aXStructItem.DeliveryZipCode, Object=aXStructItem.DeliveryZipCodeObj } } ,
                        {"DeliveryCountryRegionId:", new Data_Structures.XMLData(){Content=aXStructItem.DeliveryCountryRegionId, Object=aXStructItem.DeliveryCountryRegionIdObj } }
                    };

                    var sixthStructSubItemRow = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new System.Windows.Thickness(0, 5, 0, 0)
                    };

                    CreateStructureItemRow(labelContentDictionarySix, sixthStructSubItemRow, 170, 120);
                    ptrStackPanel.Children.Add(sixthStructSubItemRow);

                    // Component numbering restarts at 1 for each structure item. For example, an
                    // item with three components passes indices 1, 2 and 3.
                    var bomIndex = 1;
                    foreach (var comp in aXStructItem.BOMComponents)
                    {
                        // Components are drawn into compStack, the expander's content panel, not
                        // into ptrStackPanel directly.
                        CreateBOMComponentStack(comp, compStack, 100, 150, bomIndex);
                        bomIndex++;
                    }

                    // The expander is appended only when at least one component produced a child,
                    // so an item without components shows no empty BOM section. It is added after
                    // the item's six rows, so it sits below them.
                    if (compStackExpander.Content is StackPanel && (compStackExpander.Content as StackPanel).Children.Count > 0)
                        ptrStackPanel.Children.Add(compStackExpander);
                }

            }

            // Each PCM item gets one stack in pcmStackPanel, with a 1-based index in sorted
            // LineNumber order. The 100 and 150 arguments are the same ones used for the BOM
            // component stacks.
            if (AXPCMItems.Count > 0)
            {
                var pcmIndex = 1;
                foreach (var pcmComp in AXPCMItems)
                {
                    CreatePCMComponentStack(pcmComp, pcmStackPanel, 100, 150, pcmIndex);
                    pcmIndex++;
                }
            }

            // Predefined variants are drawn into pdrStackPanel with their own index, starting at 1
            // and following sorted order.
            if (AXPreDefinedVariantItems.Count > 0)
            {
                var prdIndex = 1;
                foreach (var prodComp in AXPreDefinedVariantItems)
                {
                    CreatePreDefinedVariantStack(prodComp, pdrStackPanel, 100, 150, prdIndex);
                    prdIndex++;
                }
            }

            // Product items are drawn into prdStackPanel with an index that starts at 1,
            // independent of the other lists' numbering.
            if (AXProductItems.Count > 0)
            {
                var axStackIndex = 1;
                foreach (var prodComp in AXProductItems)
                {
                    CreateProductStack(prodComp, prdStackPanel, 100, 150, axStackIndex);
                    axStackIndex++;
                }
            }

            // The form receives the original document together with the dictionaries and panels.
            // The node references stored in those items point into that same document.
            // MissingExportItems and OpenXML are passed through unchanged.
            var sof = new PlayDesigner.UI.Forms.SalesOrderExportForm(mw, document, SalesOrderDictionary, AXItemsDictionary,
                AttachmentDictionary, ptrStackPanel, pcmStackPanel, pdrStackPanel, prdStackPanel, MissingExportItems, OpenXML);
            // ShowDialog blocks until the form closes, so the next line runs only after the user
            // has finished with the form.
            sof.ShowDialog();
            // The method's return value is decided entirely by the form, through the
            // OpenFolderLocation it holds when it closes.
            return sof.OpenFolderLocation;

        }

    }
}
