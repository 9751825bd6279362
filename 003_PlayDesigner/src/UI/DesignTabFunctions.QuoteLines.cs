/*
 * Builds SalesQuotationLine XML elements for a sales quotation export and appends them to a table
 * element supplied by the caller. The lines come either from the parts placed on a design tab or
 * from a single order detail. Both methods take a starting line number as count and return a line
 * number for the caller to carry into the next call, so the table's numbering depends on calling
 * them in sequence with the returned value. A structure-type design tab, or an order detail whose
 * product number starts with "PR-", becomes one line that carries every attachment note from the
 * shared project properties. Errors are shown in a message box, and the incoming count is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

using PlayDesigner.Data_Structures;


namespace PlayDesigner.UI
{
   public partial class DesignTabFunctions
    {
        /// <summary>
        /// Returns The Current Line Number
        /// </summary>
        private static int ExportQuoteLine(XElement xSalesQuotationTable, DesignTab dt, int count, bool comments)
        {
            // Everything below runs inside this try. Any exception, including a null quote field
            // reaching Length or Trim, ends the export early at the catch.
            try
            {
                // Keyed by component file name, with one aggregated entry per distinct file, so
                // each entry becomes exactly one quote line below.
                Dictionary<String, Component2DCount> uniqueComponent2D = new Dictionary<string, Component2DCount>();
                int tabIndex = dt.MainWindow.tabControl.SelectedIndex;

                double designTabUseZoneLength;
                double designTabUseZoneWidth;
                // The use zone length and width are recomputed and written onto the tab's data on
                // every export, before the branch on product type. Exporting therefore updates the
                // tab's state even when no line is produced.
                DesignTabFunctions.CalculateUseZoneDims(dt, out designTabUseZoneLength, out designTabUseZoneWidth);
                dt.KCD_Data.UseZoneLength = designTabUseZoneLength;
                dt.KCD_Data.UseZoneWidth = designTabUseZoneWidth;

                // The refresh runs before dt.Price and the per-part prices are read further down,
                // so both branches price the design after this refresh.
                DesignTabFunctions.RefreshStructure(dt, false, true);

                // Exporting also resets the tab's view name to the header name.
                dt.DesignTabViewName = dt.KCD_Data.HeaderName;

                // Quote-level values (project id, requested dates, ship-to address, attachment
                // type) come from this one object, built once from the main window and shared by
                // every line this call writes.
                PlayDesigner.Data_Structures.AXQuoteData axqd = new AXQuoteData(dt.MainWindow);


                // The comparison upper-cases the product type, so "Structure" and "structure" both
                // take this branch. It exports the whole design as a single line at dt.Price with
                // quantity 1 and returns before any part is examined.
                if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                {
                    // ShipToZipCode keeps only its first five characters, so "12345-6789" becomes
                    // "12345". In this branch the address fields are passed through untrimmed, and
                    // ShipToCounty is left empty.
                    XElement xSalesQuotationLine = new XElement("SalesQuotationLine",
                                                                new XElement("QuotationId", ""),
                                                                new XElement("LineNum", count.ToString()),
                                                                new XElement("ProjectId", axqd.ProjectId),
                                                                new XElement("ItemId", string.Format("PR-{0}", dt.KCD_Data.SystemType)),
                                                                new XElement("ExternalItemDescription", string.Format("{0} [{1}]", "Custom Play System", dt.KCD_Data.StructureNumber)),
                                                                new XElement("Configuration", "BASE"),
                                                                new XElement("Size", ""),
                                                                new XElement("Color", ""),
                                                                new XElement("Style", ""),
                                                                new XElement("SalesQty", "1"),
                                                                new XElement("SalesPrice", Math.Round(dt.Price, 2)),
                                                                new XElement("CostPrice", "0"),
                                                                new XElement("SalesUnit", "EA"),
                                                                new XElement("Discount", ""),
                                                                new XElement("DiscountPercent", ""),
                                                                new XElement("LineAmount", ""),
                                                                new XElement("CurrencyCode", "USD"),
                                                                new XElement("Site", "GP"),
                                                                new XElement("Warehouse", "Ship"),
                                                                new XElement("SalesGroup", ""),
                                                                new XElement("TaxItemGroup", "All"),
                                                                new XElement("TaxGroup", "AVATAX"),

                                                                //AX Line Level Overrides
                                                                new XElement("RequestedShipDate", axqd.RequestedShipDate),
                                                                new XElement("RequestedRecieptDate",axqd.RequestedRecieptDate),
                                                                new XElement("ShippingtoLocationName", axqd.ShippingtoLocationName),
                                                                new XElement("ShipToAddress1", axqd.ShipToAddress1),
                                                                new XElement("ShipToAddress2", axqd.ShipToAddress2),
                                                                new XElement("ShipToCity", axqd.ShipToCity),
                                                                new XElement("ShipToCounty", ""),
                                                                new XElement("ShipToState", axqd.ShipToState),
                                                                new XElement("ShipToZipCode", axqd.ShipToZipCode.Length > 5 ? axqd.ShipToZipCode.Substring(0,5) : axqd.ShipToZipCode),
                                                                new XElement("ShipToCountry", axqd.ShipToCountry),
                                                                new XElement("ShippingMethod", ""));

                    // Every entry of the project-wide attachment notes dictionary is nested inside
                    // this one line as an Attachments child. Its LineNumber comes from the
                    // dictionary key, not from count.
                    foreach(var BOM_Item in ProjectProperties.Instance.AttachmentNotesDictionary)
                    {
                        XElement xSalesQuotationLineAttachments = 
                        new XElement("Attachments",                    
                        new XElement("LineNumber", BOM_Item.Key), // this is count from the BOM
                        new XElement("ProjectId", axqd.ProjectId),
                        new XElement("ItemId", string.Format("PR-{0}", dt.KCD_Data.SystemType)),
                        new XElement("AttachmentType", axqd.AttachmentType),
                        new XElement("AttachmentNotes", BOM_Item.Value.Note),
                        new XElement("AttachmentNoteRestriction", BOM_Item.Value.NoteType),
                        new XElement("AttachmentNotesMemo", BOM_Item.Value.Memo));

                        xSalesQuotationLine.Add(xSalesQuotationLineAttachments); // Adds each attachment as its own line
                    }

                    xSalesQuotationTable.Add(xSalesQuotationLine); // Adds each Supply Section (or fully assembled structure) as its own line
                    // The structure line uses number count, and count itself is returned, so the
                    // caller gets back the number just used.
                    return count;
                }

                // Only Component2D children of the design panel are exported, sorted by Family.
                // When several parts share a file name, the one that comes first in family order
                // supplies the price, part number and name for that line.
                var ds = (from child in dt.DesignPanel.Children.Cast<UIElement>()
                          where child is Component2D
                          orderby (child as Component2D).Family
                          select child as Component2D);

                List<XElement> AttachmentList = new List<XElement>();

                foreach (Component2D c2D in ds)
                {

                    double discountValue;
                    double salesCostValue = 0;
                    double salesPriceValue = 0;
                    double partPrice = 0;

                    // GetDiscountForPart yields a percentage, and multiplying by 0.01 turns it
                    // into a fraction: 15 becomes 0.15. The stored entry multiplies it by 100
                    // again, giving 15.
                    discountValue = DesignTabFunctions.GetDiscountForPart(dt.KCD_Data.ProductType, c2D, dt) * 0.01;
                    // The part's price is looked up per placed copy, but only the first copy's
                    // value is kept for each file.
                    partPrice = DesignTabFunctions.GetPriceForPart(dt, c2D);

                    // The price is rounded to cents here and rounded again when it is written.
                    salesPriceValue = Math.Round(partPrice, 2);
                    salesCostValue = 0;

                    // QtyOverride adds units on top of the placed part itself. An override of 0
                    // gives 1, and an override of 2 gives 3.
                    double salesQty = 1 + c2D.QtyOverride;
                    var composite = string.Empty;

                    // The file name is the key, so parts sharing a file collapse into one quote
                    // line. Only the first part seen sets price and discount for that line; each
                    // part adds its own units to the quantity.
                    var outLineItemID = string.Format("{0}", c2D.FileName); // NOTE: This ensures no drops get added twice! 

                    if (!uniqueComponent2D.ContainsKey(outLineItemID)) //doesnt contain (first drop)
                    {
                        // The first copy of a file creates the entry. Cost is stored as 0, and the
                        // discount goes back to percentage form.
                        var c2DCount =
                            new Component2DCount { Filename = c2D.FileName, Component2D = c2D, QtyOverride = c2D.QtyOverride, SalesCostValue = salesCostValue, SalesPriceValue = salesPriceValue, Discount = (discountValue * 100.0), Qty = salesQty };
                        uniqueComponent2D.Add(outLineItemID, c2DCount);
                    }
                    else if (uniqueComponent2D.ContainsKey(outLineItemID))
                    {
                        // Only the counters change for a repeated file; the price, discount and
                        // component of the first copy stay.
                        var compCount = uniqueComponent2D[outLineItemID];
                        // Later duplicates raise Count and add their units to Qty, which is the
                        // exported quantity.
                        compCount.Count++;
                        // Two copies of one file with overrides 0 and 2 give Qty 1 + 3 = 4.
                        compCount.Qty += salesQty;
                    }
                    
                }

                int cnt = 0;
                foreach (Component2DCount all2DComps in uniqueComponent2D.Values)
                {
                    XElement xSalesQuotationLine = new XElement("SalesQuotationLine");

                    // When comments are on, an XML comment holding the component name is placed
                    // first inside the line, ahead of QuotationId.
                    if (comments)
                        xSalesQuotationLine.Add(new XComment(all2DComps.Component2D.ComponentName));

                    xSalesQuotationLine.Add(new XElement("QuotationId", ""));
                    xSalesQuotationLine.Add(new XElement("LineNum", (count + cnt).ToString()));
                    // Unlike the structure branch, most quote-level text fields here are trimmed
                    // before they are written.
                    xSalesQuotationLine.Add(new XElement("ProjectId", axqd.ProjectId.Trim()));
                    // ItemId is the part number, and the description is the component name of the
                    // first copy seen for this file.
                    xSalesQuotationLine.Add(new XElement("ItemId", all2DComps.Component2D.PartNumber));
                    xSalesQuotationLine.Add(new XElement("ExternalItemDescription", string.Format("{0}", all2DComps.Component2D.ComponentName)));
                    xSalesQuotationLine.Add(new XElement("Configuration", "BASE"));
                    xSalesQuotationLine.Add(new XElement("Size", ""));
                    xSalesQuotationLine.Add(new XElement("Color", ""));
                    xSalesQuotationLine.Add(new XElement("Style", ""));
                    // Quantity is the sum over all copies of QtyOverride plus one. Example: a
                    // single copy with an override of 2 exports 3.
                    xSalesQuotationLine.Add(new XElement("SalesQty", all2DComps.Qty));
                    // This is the first copy's rounded unit price; it is not multiplied by the
                    // quantity.
                    xSalesQuotationLine.Add(new XElement("SalesPrice", Math.Round(all2DComps.SalesPriceValue, 2)));
                    xSalesQuotationLine.Add(new XElement("CostPrice", "0"));
                    xSalesQuotationLine.Add(new XElement("SalesUnit", "EA"));
                    xSalesQuotationLine.Add(new XElement("Discount", ""));
                    xSalesQuotationLine.Add(new XElement("DiscountPercent", ""));
                    xSalesQuotationLine.Add(new XElement("LineAmount", ""));
                    xSalesQuotationLine.Add(new XElement("CurrencyCode", "USD"));
                    xSalesQuotationLine.Add(new XElement("Site", "GP"));
                    xSalesQuotationLine.Add(new XElement("Warehouse", "Ship"));
                    xSalesQuotationLine.Add(new XElement("SalesGroup", ""));
                    xSalesQuotationLine.Add(new XElement("TaxItemGroup", "All"));
                    xSalesQuotationLine.Add(new XElement("TaxGroup", "AVATAX"));

                    // The requested dates and address fields below are the same for every part
                    // line, because they all come from the shared quote data.
                    xSalesQuotationLine.Add(new XElement("RequestedShipDate", axqd.RequestedShipDate.Trim()));
                    xSalesQuotationLine.Add(new XElement("RequestedRecieptDate", axqd.RequestedRecieptDate.Trim()));
                    xSalesQuotationLine.Add(new XElement("ShippingtoLocationName",axqd.ShippingtoLocationName.Trim()));
                    xSalesQuotationLine.Add(new XElement("ShipToAddress1", axqd.ShipToAddress1.Trim()));
                    xSalesQuotationLine.Add(new XElement("ShipToAddress2", axqd.ShipToAddress2.Trim()));
                    // The zip code is cut to five characters but, unlike the fields around it, it
                    // is not trimmed, so leading spaces count toward the five.
                    xSalesQuotationLine.Add(new XElement("ShipToZipCode", axqd.ShipToZipCode.Length > 5 ? axqd.ShipToZipCode.Substring(0, 5) : axqd.ShipToZipCode));
                    xSalesQuotationLine.Add(new XElement("ShipToCity", axqd.ShipToCity.Trim()));
                    // ShipToCounty is taken from the quote data here, while the structure line
                    // leaves it empty.
                    xSalesQuotationLine.Add(new XElement("ShipToCounty", axqd.ShipToCounty.Trim()));
                    xSalesQuotationLine.Add(new XElement("ShipToState", axqd.ShipToState.Trim()));
                    xSalesQuotationLine.Add(new XElement("ShipToCountry", axqd.ShipToCountry.Trim()));
                    xSalesQuotationLine.Add(new XElement("ShippingMethod", ""));

                    // Every part line repeats the full set of project attachment notes. Each
                    // attachment's ItemId is the "PR-" system item, not this line's part number.
                    foreach (var BOM_Item in ProjectProperties.Instance.AttachmentNotesDictionary)
                    {
                        XElement xSalesQuotationLineAttachments =
                        new XElement("Attachments",
                        new XElement("LineNumber", BOM_Item.Key), // this is count from the BOM
                        new XElement("ProjectId", axqd.ProjectId),
                        new XElement("ItemId", string.Format("PR-{0}", dt.KCD_Data.SystemType)),
                        new XElement("AttachmentType", axqd.AttachmentType),
                        new XElement("AttachmentNotes", BOM_Item.Value.Note),
                        new XElement("AttachmentNoteRestriction", BOM_Item.Value.NoteType),
                        new XElement("AttachmentNotesMemo", BOM_Item.Value.Memo));

                        xSalesQuotationLine.Add(xSalesQuotationLineAttachments);
                    }

                    xSalesQuotationTable.Add(xSalesQuotationLine);

                    // The last entry does not raise cnt, and this is why the return value is the
                    // last line's number rather than the next free one.
                    if (all2DComps != uniqueComponent2D.Values.Last())
                        cnt += 1;
                }
                return count + cnt;
            }
            catch (Exception ex)
            {
                // A failure shows the message and inner exception in a message box, then falls
                // through to return count. Lines already added to the table stay there, and so do
                // the changes made to the tab's data earlier in the call.
                MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}", ex.Message, ex.InnerException),
                    "QuoteLine Export Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return count;

        }

        /// <summary>
        /// From an order detail
        /// </summary>
        private static int ExportQuoteLineItem(XElement xSalesQuotationTable, AXQuoteData QData, OrderDetail od, int count, bool comments)
        {
            try
            {
                Dictionary<String, Component2DCount> uniqueComponent2D = new Dictionary<string, Component2DCount>();

                // A product number shorter than three characters makes Substring throw. That is
                // caught below, and count is returned with no line written. Numbers starting with
                // "PR-" become a structure line with attachments.
                if (od.ProductNum.Substring(0, 3) == "PR-")
                {
                    // SalesPrice adds the price override to the unit price, rounded to cents: 100
                    // with an override of -10 gives 90. The discount percent, the override and its
                    // description are also sent as separate fields. Quantity is fixed at 1, and
                    // CostPrice is empty rather than "0".
                    XElement structureSalesQuotationLine = new XElement("SalesQuotationLine",
                                                                        new XElement("QuotationId", ""),
                                                                        new XElement("LineNum", count.ToString()),
                                                                        new XElement("ProjectId", QData.ProjectId),
                                                                        new XElement("ItemId", od.ProductNum),
                                                                        new XElement("ExternalItemDescription", od.ProductDesc),
                                                                        new XElement("Configuration", "BASE"),
                                                                        new XElement("Size", ""),
                                                                        new XElement("Color", ""),
                                                                        new XElement("Style", ""),
                                                                        new XElement("SalesQty", "1"),
                                                                        new XElement("SalesPrice", Math.Round(od.UnitPrice + od.PriceOverride, 2)),
                                                                        new XElement("QuoteDiscountPercent", Math.Round(od.Discount, 2)),
                                                                        new XElement("PriceOverride", Math.Round(od.PriceOverride, 2)),
                                                                        new XElement("OverrideDescription", od.OverrideDescription),
                                                                        new XElement("CostPrice", ""),
                                                                        new XElement("SalesUnit", "EA"),
                                                                        new XElement("Discount", ""),
                                                                        new XElement("DiscountPercent", ""),
                                                                        new XElement("LineAmount", ""),
                                                                        new XElement("CurrencyCode", "USD"),
                                                                        new XElement("Site", "GP"),
                                                                        new XElement("Warehouse", "Ship"),
                                                                        new XElement("SalesGroup", ""),
                                                                        new XElement("TaxItemGroup", "All"),
                                                                        new XElement("TaxGroup", "AVATAX"),

                                                                        //AX Line Level Overrides
                                                                        new XElement("RequestedShipDate", QData.RequestedShipDate),
                                                                        new XElement("RequestedRecieptDate", QData.RequestedRecieptDate),
                                                                        new XElement("ShippingtoLocationName", QData.ShippingtoLocationName),
                                                                        new XElement("ShipToAddress1", QData.ShipToAddress1),
                                                                        new XElement("ShipToAddress2", QData.ShipToAddress2),
                                                                        new XElement("ShipToCity", QData.ShipToCity),
                                                                        new XElement("ShipToCounty", ""),
                                                                        new XElement("ShipToState", QData.ShipToState),
                                                                        new XElement("ShipToZipCode", QData.ShipToZipCode.Length > 5 ? QData.ShipToZipCode.Substring(0, 5) : QData.ShipToZipCode),
                                                                        new XElement("ShipToCountry", QData.ShipToCountry),
                                                                        new XElement("ShippingMethod", ""));

                    // As in the design-tab export, every project attachment note is nested in the
                    // structure line; here ItemId is the order detail's product number.
                    foreach (var BOM_Item in ProjectProperties.Instance.AttachmentNotesDictionary)
                    {
                        XElement xSalesQuotationLineAttachments =
                        new XElement("Attachments",
                        new XElement("LineNumber", BOM_Item.Key), // this is count from the BOM
                        new XElement("ProjectId", QData.ProjectId),
                        new XElement("ItemId", od.ProductNum),
                        new XElement("AttachmentType", QData.AttachmentType),
                        new XElement("AttachmentNotes", BOM_Item.Value.Note),
                        new XElement("AttachmentNoteRestriction", BOM_Item.Value.NoteType),
                        new XElement("AttachmentNotesMemo", BOM_Item.Value.Memo));

                        structureSalesQuotationLine.Add(xSalesQuotationLineAttachments); // Adds each attachment as its own line
                    }

                    xSalesQuotationTable.Add(structureSalesQuotationLine); // Adds each Supply Section (or fully assembled structure) as its own line
                    // The structure line takes number count, and count + 1, the next free line
                    // number, is returned.
                    return count + 1;
                }

                // cnt stays 0 while the single line is built and becomes 1 after it is added. The
                // line is therefore numbered count, and count + 1, the next free number, is
                // returned.
                int cnt = 0;

                XElement xSalesQuotationLine = new XElement("SalesQuotationLine");

                // When comments are on, the product description is placed as an XML comment at the
                // top of the line.
                if (comments)
                    xSalesQuotationLine.Add(new XComment(od.ProductDesc));

                xSalesQuotationLine.Add(new XElement("QuotationId", ""));
                xSalesQuotationLine.Add(new XElement("LineNum", (count + cnt).ToString()));

                // The project id is trimmed here but not in the structure branch above.
                xSalesQuotationLine.Add(new XElement("ProjectId", QData.ProjectId.Trim()));

                // remove promotional barrier pad x5 multiplier
                if (od.ProductNum == "540407x5")
                {
                    // The promotional item is exported as its base part number with five times the
                    // quantity: a Qty of 2 becomes 10. The three fields are overwritten on od, so
                    // anything that reads them after this point sees the base part.
                    od.ProductNum = "540407";
                    od.Qty = od.Qty * 5;
                    // Replace only matches " x5 " with a space on each side; a description that
                    // ends in "x5" or has no spaces around it is left unchanged.
                    od.ProductDesc = od.ProductDesc.Replace(" x5 ", " ");
                }

                xSalesQuotationLine.Add(new XElement("ItemId", od.ProductNum));
                xSalesQuotationLine.Add(new XElement("ExternalItemDescription", string.Format("{0}", od.ProductDesc)));
                xSalesQuotationLine.Add(new XElement("Configuration", "BASE"));
                xSalesQuotationLine.Add(new XElement("Size", ""));
                xSalesQuotationLine.Add(new XElement("Color", ""));
                xSalesQuotationLine.Add(new XElement("Style", ""));
                // The quantity is the order detail's own, after any promotional multiplier above.
                xSalesQuotationLine.Add(new XElement("SalesQty", (od.Qty)));
                // The price is the unit price plus the override, rounded to cents, as in the
                // structure line.
                xSalesQuotationLine.Add(new XElement("SalesPrice", Math.Round(od.UnitPrice + od.PriceOverride, 2)));
                xSalesQuotationLine.Add(new XElement("QuoteDiscountPercent", Math.Round(od.Discount, 2)));
                xSalesQuotationLine.Add(new XElement("PriceOverride", Math.Round(od.PriceOverride, 2)));
                xSalesQuotationLine.Add(new XElement("OverrideDescription", od.OverrideDescription));
                xSalesQuotationLine.Add(new XElement("CostPrice", ""));
                xSalesQuotationLine.Add(new XElement("SalesUnit", "EA"));
                xSalesQuotationLine.Add(new XElement("Discount", ""));
                xSalesQuotationLine.Add(new XElement("DiscountPercent", ""));
                xSalesQuotationLine.Add(new XElement("LineAmount", ""));
                xSalesQuotationLine.Add(new XElement("CurrencyCode", "USD"));
                xSalesQuotationLine.Add(new XElement("Site", "GP"));
                xSalesQuotationLine.Add(new XElement("Warehouse", "Ship"));
                xSalesQuotationLine.Add(new XElement("SalesGroup", ""));
                xSalesQuotationLine.Add(new XElement("TaxItemGroup", "All"));
                xSalesQuotationLine.Add(new XElement("TaxGroup", "AVATAX"));

                // Dates and address fields are trimmed here, unlike in the structure branch of
                // this method.
                xSalesQuotationLine.Add(new XElement("RequestedShipDate", QData.RequestedShipDate.Trim()));
                xSalesQuotationLine.Add(new XElement("RequestedRecieptDate", QData.RequestedRecieptDate.Trim()));
                xSalesQuotationLine.Add(new XElement("ShippingtoLocationName", QData.ShippingtoLocationName.Trim()));
                xSalesQuotationLine.Add(new XElement("ShipToAddress1", QData.ShipToAddress1.Trim()));
                xSalesQuotationLine.Add(new XElement("ShipToAddress2", QData.ShipToAddress2.Trim()));
                // The zip code is cut to five characters without trimming, the same as in the
                // design-tab part lines.
                xSalesQuotationLine.Add(new XElement("ShipToZipCode", QData.ShipToZipCode.Length > 5 ? QData.ShipToZipCode.Substring(0,5) : QData.ShipToZipCode));
                xSalesQuotationLine.Add(new XElement("ShipToCity", QData.ShipToCity.Trim()));
                xSalesQuotationLine.Add(new XElement("ShipToCounty", QData.ShipToCounty.Trim()));
                xSalesQuotationLine.Add(new XElement("ShipToState", QData.ShipToState.Trim()));
                xSalesQuotationLine.Add(new XElement("ShipToCountry", QData.ShipToCountry.Trim()));
                xSalesQuotationLine.Add(new XElement("ShippingMethod", ""));


                // A plain order line gets no attachment notes, unlike both structure lines and
                // design-tab part lines.
                xSalesQuotationTable.Add(xSalesQuotationLine);
                cnt++;
                return count + cnt;
            }
            catch (Exception ex)
            {
                // A failure is shown in a message box and count is returned unchanged. A line is
                // added to the table only as its last step, so a failure while building it leaves
                // no partial line behind.
                MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}", ex.Message, ex.InnerException),
                    "QuoteLine Export Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return count;

        }
    }
}
