using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The members of Component2D that know the design tab it sits on: the tab itself and the
    /// lines the component writes into the ERP (AX) sales order export.
    /// </summary>
    public partial class Component2D
    {
        #region Design tab
        /// <summary>
        /// The design tab whose panel holds the component; set when the component is placed.
        /// </summary>
        public DesignTab DesignTab { get; set; }
        #endregion

        #region AX export
        /// <summary>
        /// The component as a Component element of a structure item's BOMComponents: part
        /// number, name (with comments), quantity, site, warehouse and the colour of each of its
        /// prefixes as configuration attributes. A component carrying an ExportPartNumber is a
        /// sub-part of a roto tube or twister and writes its export fields; a placed component
        /// writes its part number (a post its ERP post number) and adds its QtyOverride to qty.
        /// </summary>
        public XElement AX_Save(DesignTab dt, int qty, bool comments)
        {
            XElement component = new XElement("Component");
            component.Add(new XElement("PartNumber", AXPartNumber(dt)));
            if (comments)
                component.Add(new XElement("Name", ExportPartNumber != null ? ExportDescription : ComponentName));
            component.Add(AXConfigurationAttributes(dt));
            component.Add(new XElement("Qty", qty + QtyOverride));
            component.Add(new XElement("Site", "GP"));
            component.Add(new XElement("Warehouse", "Ship"));
            return component;
        }

        /// <summary>
        /// The component as a PCMItem of the PCMBlock: the line fields of the sales order (as the
        /// product and variant items write them), the given quantity, cost, price and line
        /// number, and the colour of each prefix as configuration attributes (always present,
        /// empty when the component has no coloured prefix).
        /// </summary>
        public XElement AX_PCMItem_Save(DesignTab dt, int qty, string salesCost, string salesPrice, int lineNumber, bool comments)
        {
            AXSalesOrderData bcc = new AXSalesOrderData(dt.MainWindow);
            XElement item = new XElement("PCMItem",
                new XElement("PartNumber", Name == "SUB_COMPONENT" ? ExportPartNumber : PartNumber));
            if (comments)
                item.Add(new XElement("Name", Name == "SUB_COMPONENT" ? ExportDescription : ComponentName));
            item.Add(new XElement("ExternalItemDescription", bcc.ExternalItemDescription.Trim()),
                new XElement("ReceiptDateRequested", bcc.ReceiptDateRequested.Trim()),
                new XElement("ShippingDateRequested", bcc.ShippingDateRequested.Trim()),
                new XElement("CostPrice", salesCost),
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
                new XElement("SalesPrice", salesPrice),
                new XElement("Qty", qty),
                new XElement("Site", "GP"),
                new XElement("Warehouse", "Ship"),
                new XElement("LineNumber", lineNumber),
                AXConfigurationAttributes(dt));
            return item;
        }

        /// <summary>
        /// ExportPartNumber for a sub-part; for a post the ERP post number when one is made;
        /// else the library part number.
        /// </summary>
        private string AXPartNumber(DesignTab dt)
        {
            if (ExportPartNumber != null)
                return ExportPartNumber;
            if (Family == "Posts")
            {
                string axPartNumber = DesignTabFunctions.GetAXPartNumber(dt, this);
                if (axPartNumber != string.Empty)
                    return axPartNumber;
            }
            return PartNumber;
        }

        /// <summary>
        /// One Attribute (name = prefix, value = colour) per prefix. A sub-part takes its
        /// ExportPrefix (several prefixes are comma separated) with ExportColorOverride, or the
        /// override given for the prefix. A placed component takes the prefixes of its 3D
        /// meshes, coloured by its own override or else by the design's colour scheme; prefixes
        /// missing from the scheme are left out. A colour name found in the powder-coat table is
        /// written as its colour value.
        /// </summary>
        private XElement AXConfigurationAttributes(DesignTab dt)
        {
            List<KeyValuePair<string, string>> prefixColors = new List<KeyValuePair<string, string>>();

            if (ExportPartNumber != null)
            {
                foreach (string p in (ExportPrefix ?? string.Empty).Split(','))
                {
                    string prefix = p.Trim();
                    if (prefix == string.Empty)
                        continue;
                    string colorName = ExportColorOverride ?? string.Empty;
                    if (ExportColorOverrides != null && ExportColorOverrides.ContainsKey(prefix))
                        colorName = ExportColorOverrides[prefix];
                    else if (ColorOverrides != null && ColorOverrides.ContainsKey(prefix))
                        colorName = ColorOverrides[prefix];
                    if (colorName != string.Empty)
                        prefixColors.Add(new KeyValuePair<string, string>(prefix, colorName));
                }
            }
            else
            {
                Component3D comp3D = DesignTabFunctions.GetComponent3DFromID(dt, ID);
                if (comp3D != null && comp3D.Geometry != null)
                {
                    List<string> processed = new List<string>();
                    foreach (string meshName in comp3D.Geometry.Values.OrderBy(v => v))
                    {
                        string prefix = DesignTabFunctions.GetPrefixFromMeshName(dt.MainWindow, meshName);
                        if (prefix == null || processed.Contains(prefix))
                            continue;

                        ColorSetting setting = dt.KCD_Data.ColorScheme.FirstOrDefault(cs => cs.Prefix.ToUpper() == prefix.ToUpper());
                        if (setting == null)
                            continue;

                        string colorName = ColorOverrides.ContainsKey(prefix) ? ColorOverrides[prefix] : setting.ColorName;
                        processed.Add(prefix);
                        prefixColors.Add(new KeyValuePair<string, string>(prefix, colorName));
                    }
                }
            }

            // The powder-coat table is read once when it is still empty, as the collar lines do.
            if (prefixColors.Count > 0 && dt.MainWindow.Powdercoat_Dictionary.Count == 0)
                dt.MainWindow.Powdercoat_Dictionary = SQL_Quavivan.GetColorsData("Colors.Powdercoat") ?? new Dictionary<string, ColorsType>();

            XElement attributes = new XElement("ConfigurationAttributes");
            foreach (KeyValuePair<string, string> pc in prefixColors)
            {
                string value = dt.MainWindow.Powdercoat_Dictionary.ContainsKey(pc.Value) ? dt.MainWindow.Powdercoat_Dictionary[pc.Value].Color_Value : pc.Value;
                attributes.Add(new XElement("Attribute", new XAttribute("name", pc.Key), new XAttribute("value", value)));
            }
            return attributes;
        }
        #endregion
    }
}
