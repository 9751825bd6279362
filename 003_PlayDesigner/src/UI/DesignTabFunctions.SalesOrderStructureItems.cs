/*
 * Builds the sales-order XML for a structure design: a StructureItem with header fields from the
 * sales-order data and the tab's price, followed by BOMComponents groups. Collar and hardware
 * groups come straight from counts on the tab's KCD data. The rest come from walking the 2D
 * components on the design panel: roto sub-assemblies such as twisters and tubes are expanded one
 * part per line, and other components are grouped by file, prefix values and AX part number and
 * counted. The walk also writes post colors into each component's ColorOverrides and prunes post
 * dependents with attachments, so the design itself changes.
 */
using GraphicsHelper;
using MathHelper;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using PlayDesignerData.ROTO;
using SQLTables;
using StringHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Application = System.Windows.Application;
using Path = System.Windows.Shapes.Path;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Returns a filled StructureItem only when ProductType is "Structure" in any letter case.
        /// For any other product type, and after any caught exception, it falls through to the
        /// empty StructureItem at the end. LineNumber is written unchanged into the item's
        /// LineNumber element. The comments flag adds XComment labels and Name elements to the
        /// components; with it off, Name elements are left out entirely.
        /// </summary>
        private static XElement ExportSalesOrderStructureItems(DesignTab dt, int LineNumber, bool comments) // HW3
        {
            // Holds the part number or file key of the step last reached, so the outer catch can
            // name it in its message. It is overwritten as sub-assemblies, plain components and
            // crawl-tube items are processed.
            string DEBUG_PartNumber = string.Empty;
            // Takes the color value of the first "Collar" entry in the color scheme. That value
            // becomes the ColorID of both the collar line and the extra-hardware line. It stays
            // "Unknown" when there are no collars or no Collar entry, so extra hardware then gets
            // ColorID "Unknown".
            string White_Default_PN = "Unknown";
            // Groups panel components that export as one counted line. The key is FileName|prefix
            // values|AX part number. Two posts from the same file but with different colors or AX
            // numbers become separate lines, while identical ones add 1 to the existing entry's
            // Count.
            Dictionary<string, Component2DCount> List_2DComponentCounts = new Dictionary<string, Component2DCount>();
            // Holds the expanded twister parts for each component. Each key is the file name, a
            // '|' and a random number; the output loops split on '|' to get the file name back.
            Dictionary<string, List<PlayDesignerSubComponents>> Rotor_Components = new Dictionary<string, List<PlayDesignerSubComponents>>();
            // Holds the expanded tube parts, keyed the same way as Rotor_Components. These are
            // emitted after the rotor parts and can take their description and prefix from the
            // sub-component table.
            Dictionary<string, List<PlayDesignerSubComponents>> Crawltube_Components = new Dictionary<string, List<PlayDesignerSubComponents>>();
            try
            {
                // Sets the tab's view name from the KCD header name before any export work. It
                // stays set even when the product type is not a structure or the export later
                // fails.
                dt.DesignTabViewName = dt.KCD_Data.HeaderName;
                // Reads the sales-order header values (delivery address, dates, delivery mode,
                // description) for the item header below. Each is trimmed when used, so a null
                // value throws and ends in the outer catch.
                var Dictionary_SalesOrderPlatformInformation = new AXSalesOrderData(dt.MainWindow);
                if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                {
                    // Writes the item header. CostPrice, Qty, Site and Warehouse are fixed, the
                    // three line-amount fields are empty, and PartNumber is "PR-" plus the trimmed
                    // system type, so system "R5" gives "PR-R5". SalesPrice is the tab price
                    // rounded to two decimals; 1249.996 becomes 1250.
                    XElement XML_StructureItem = new XElement("StructureItem", new XElement("PartNumber", $"PR-{dt.KCD_Data.SystemType.Trim()}"), new XElement("ExternalItemDescription", Dictionary_SalesOrderPlatformInformation.ExternalItemDescription.Trim()), new XElement("ReceiptDateRequested", Dictionary_SalesOrderPlatformInformation.ReceiptDateRequested.Trim()), new XElement("ShippingDateRequested", Dictionary_SalesOrderPlatformInformation.ShippingDateRequested.Trim()), new XElement("CostPrice", "0"), new XElement("DlvMode", Dictionary_SalesOrderPlatformInformation.DlvMode.Trim()), new XElement("LineAmount", ""), new XElement("LineDisc", ""), new XElement("LinePercent", ""), new XElement("DeliveryName", Dictionary_SalesOrderPlatformInformation.DeliveryName.Trim()), new XElement("DeliveryAddress", Dictionary_SalesOrderPlatformInformation.DeliveryAddress.Trim()), new XElement("DeliveryStreet", Dictionary_SalesOrderPlatformInformation.DeliveryStreet.Trim()), new XElement("DeliveryZipCode", Dictionary_SalesOrderPlatformInformation.DeliveryZipCode.Trim()), new XElement("DeliveryCity", Dictionary_SalesOrderPlatformInformation.DeliveryCity.Trim()), new XElement("DeliveryCounty", Dictionary_SalesOrderPlatformInformation.DeliveryCounty.Trim()), new XElement("DeliveryState", Dictionary_SalesOrderPlatformInformation.DeliveryState.Trim()), new XElement("DeliveryCountryRegionId", Dictionary_SalesOrderPlatformInformation.DeliveryCountryRegionId.Trim()), new XElement("SalesPrice", Math.Round(dt.Price, 2)), new XElement("Qty", "1"), new XElement("Site", "GP"), new XElement("Warehouse", "Ship"), new XElement("LineNumber", LineNumber));
                    // Collects every BOMComponents group here and attaches them to the item only
                    // at the end, so the comment-mode pass can move each group's leading comment
                    // in front of its group.
                    var ListXML_ComponentGroups = new List<XElement>();
                    if (dt.KCD_Data.CollarCount > 0) // Structure Collars
                    {
                        var XML_StructureCollarCounts = new XElement("BOMComponents");
                        if (comments) XML_StructureCollarCounts.Add(new XComment("Collars"));
                        XElement XML_Component = new XElement("Component");
                        string str_PartNumber = string.Empty;
                        // Picks the collar part by system type. R5 and RH5 share HS-1004-R, and
                        // R35 and RH3 share HS-1004-R35. Any other system type, RV5 for one, keeps
                        // an empty PartNumber element.
                        switch (dt.KCD_Data.SystemType)
                        {
                            case "R5":
                            case "RH5":
                                str_PartNumber = "HS-1004-R"; break;
                            case "R35":
                            case "RH3":
                                str_PartNumber = "HS-1004-R35"; break;
                            default: break;
                        }
                        // Uses only the first color-scheme entry whose Prefix is "Collar"; the
                        // break ends the search there. Each entry is cast to ColorableItem to read
                        // Prefix, so an entry of any other type throws an InvalidCastException.
                        foreach (var kvp in dt.KCD_Data.ColorScheme)
                            if (((ColorableItem)kvp).Prefix == "Collar")
                            {
                                // Loads the powder-coat table on first use. A null lookup is
                                // retried once; if it is still null, the table is left empty and
                                // color names pass through unchanged.
                                if (dt.MainWindow.Powdercoat_Dictionary.Count == 0)
                                {
                                    Console.Beep(2000, 40);
                                    dt.MainWindow.Powdercoat_Dictionary = SQL_Quavivan.GetColorsData("Colors.Powdercoat");
                                    if (dt.MainWindow.Powdercoat_Dictionary == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        dt.MainWindow.Powdercoat_Dictionary = SQL_Quavivan.GetColorsData("Colors.Powdercoat") ?? new Dictionary<string, ColorsType>();
                                    }
                                }

                                // Maps the scheme's color name to its powder-coat Color_Value when
                                // the table has it. Otherwise the name itself becomes the ColorID.
                                var str_ColorValue = kvp.ColorName;
                                if (dt.MainWindow.Powdercoat_Dictionary.ContainsKey(kvp.ColorName)) str_ColorValue = dt.MainWindow.Powdercoat_Dictionary[kvp.ColorName].Color_Value;
                                White_Default_PN = str_ColorValue;
                                break;
                            }

                        XML_Component.Add(new XElement("PartNumber", str_PartNumber));
                        if (comments) XML_Component.Add(new XElement("Name", $"Collar - {dt.KCD_Data.SystemType}"));
                        int int_Collar_Count = 0;
                        // Only for SystemType "R35" are the R35 collars added into this line. For
                        // example, 10 + 4 gives Qty 14. The separate CollarsR35 block below then
                        // adds no line of its own.
                        if (dt.KCD_Data.CollarCountR35 > 0 && dt.KCD_Data.SystemType == "R35") int_Collar_Count = dt.KCD_Data.CollarCount + dt.KCD_Data.CollarCountR35;
                        else int_Collar_Count = dt.KCD_Data.CollarCount;
                        XML_Component.Add(new XElement("Qty", int_Collar_Count));
                        XML_Component.Add(new XElement("Site", "GP"));
                        XML_Component.Add(new XElement("Warehouse", "Ship"));
                        XML_Component.Add(new XElement("ColorID", White_Default_PN));
                        XML_StructureCollarCounts.Add(XML_Component);
                        ListXML_ComponentGroups.Add(XML_StructureCollarCounts);
                    }
                    // Skipped when the block above has already summed the R35 collars into its
                    // line, so they are ordered once.
                    if (dt.KCD_Data.CollarCountR35 > 0 && !(dt.KCD_Data.CollarCount > 0 && dt.KCD_Data.SystemType == "R35"))
                    {
                        // Adds a separate line for R35 collars when there are no base collars or
                        // the system is not R35. Its color comes from the first scheme entry with
                        // prefix "KCR35_" and stays "Unknown" when there is none.
                        var XML_StructureCollarCounts = new XElement("BOMComponents");
                        if (comments) XML_StructureCollarCounts.Add(new XComment("CollarsR35"));
                        XElement XML_Component = new XElement("Component");
                        string str_PartNumber = "HS-1004-R35";
                        string str_ColorValue = "Unknown";
                        foreach (var kvp in dt.KCD_Data.ColorScheme)
                            if (((ColorableItem)kvp).Prefix == "KCR35_")
                            {
                                // Repeats the powder-coat load from the collar block. The table
                                // lives on the main window and is shared, so whichever block runs
                                // first fills it and later lookups reuse it.
                                if (dt.MainWindow.Powdercoat_Dictionary.Count == 0)
                                {
                                    Console.Beep(2000, 40);
                                    dt.MainWindow.Powdercoat_Dictionary = SQL_Quavivan.GetColorsData("Colors.Powdercoat");
                                    if (dt.MainWindow.Powdercoat_Dictionary == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        dt.MainWindow.Powdercoat_Dictionary = SQL_Quavivan.GetColorsData("Colors.Powdercoat") ?? new Dictionary<string, ColorsType>();
                                    }
                                }
                                var str_ColorValue_Main = kvp.ColorName;
                                if (dt.MainWindow.Powdercoat_Dictionary.ContainsKey(kvp.ColorName)) str_ColorValue_Main = dt.MainWindow.Powdercoat_Dictionary[kvp.ColorName].Color_Value;
                                str_ColorValue = str_ColorValue_Main;
                                break;
                            }
                        XML_Component.Add(new XElement("PartNumber", str_PartNumber));
                        if (comments) XML_Component.Add(new XElement("Name", $"Collar - [R35]"));
                        // Takes the R35 count on its own here. For example, 0 base collars and 4
                        // R35 collars give a single line with Qty 4.
                        XML_Component.Add(new XElement("Qty", dt.KCD_Data.CollarCountR35));
                        XML_Component.Add(new XElement("Site", "GP"));
                        XML_Component.Add(new XElement("Warehouse", "Ship"));
                        XML_Component.Add(new XElement("ColorID", str_ColorValue)); // Colored Collars
                        XML_StructureCollarCounts.Add(XML_Component);
                        ListXML_ComponentGroups.Add(XML_StructureCollarCounts);
                    }
                    // Adds deck-to-deck hardware with a fixed part number, HS-1100-2 for HW2. The
                    // count comes straight from the KCD data, and the line has no ColorID element.
                    if (dt.KCD_Data.DTD_HW2_Count > 0) // Deck to Deck Hardware HW2
                    {
                        var XML_Hardware = new XElement("BOMComponents");
                        if (comments) XML_Hardware.Add(new XComment("Deck-to-Deck Hardware (HW2)"));
                        if (dt.KCD_Data.DTD_HW2_Count > 0)
                        {
                            var XML_Component = new XElement("Component");
                            XML_Component.Add(new XElement("PartNumber", "HS-1100-2"));
                            if (comments) XML_Component.Add(new XElement("Name", $"Deck-to-Deck Hardware (HW2)"));
                            XML_Component.Add(new XElement("Qty", dt.KCD_Data.DTD_HW2_Count));
                            XML_Component.Add(new XElement("Site", "GP"));
                            XML_Component.Add(new XElement("Warehouse", "Ship"));
                            XML_Hardware.Add(XML_Component);
                            ListXML_ComponentGroups.Add(XML_Hardware);
                        }
                    }
                    // Adds the HW3 group in the same way with HS-1100-3. The two groups are
                    // independent, so a design with both counts gets two groups.
                    if (dt.KCD_Data.DTD_HW3_Count > 0) // Deck to Deck Hardware HW3
                    {
                        var XML_Hardware = new XElement("BOMComponents");
                        if (comments) XML_Hardware.Add(new XComment("Deck-to-Deck Hardware (HW3)"));
                        if (dt.KCD_Data.DTD_HW3_Count > 0)
                        {
                            var XML_Component = new XElement("Component");
                            XML_Component.Add(new XElement("PartNumber", "HS-1100-3"));
                            if (comments) XML_Component.Add(new XElement("Name", $"Deck-to-Deck Hardware (HW3)"));
                            XML_Component.Add(new XElement("Qty", dt.KCD_Data.DTD_HW3_Count));
                            XML_Component.Add(new XElement("Site", "GP"));
                            XML_Component.Add(new XElement("Warehouse", "Ship"));
                            XML_Hardware.Add(XML_Component);
                            ListXML_ComponentGroups.Add(XML_Hardware);
                        }
                    }
                    // Needs ProductType to be exactly "Structure", unlike the case-insensitive
                    // outer check, so a type spelled "STRUCTURE" gets no extra-hardware line. The
                    // line's color is the collar color held in White_Default_PN, which is why this
                    // block has to run after the collar block.
                    if (dt.KCD_Data.ProductType == "Structure" && dt.KCD_Data.EHW_Count > 0) // Extra Hardware
                    {
                        var XML_Hardware = new XElement("BOMComponents");
                        if (comments) XML_Hardware.Add(new XComment("Extra Hardware"));
                        var XML_Component = new XElement("Component");
                        var str_PartNumber = string.Empty;
                        // Picks the extra-hardware part. RH5 and RH3 share HS-1007-RH, and RV5 has
                        // its own part. Any other system type leaves PartNumber empty.
                        switch (dt.KCD_Data.SystemType)
                        {
                            case "R5":  str_PartNumber = "HS-1007-R5"; break;
                            case "R35": str_PartNumber = "HS-1007-R35"; break;
                            case "RH5":
                            case "RH3": str_PartNumber = "HS-1007-RH"; break;
                            case "RV5": str_PartNumber = "HS-1007-RV"; break;
                            default: break;
                        }

                        XML_Component.Add(new XElement("PartNumber", str_PartNumber));
                        if (comments) XML_Component.Add(new XElement("Name", $"Extra Hardware"));
                        // Sets the quantity to the counted extra hardware plus the manual
                        // override. For example, 6 counted and 2 override give Qty 8.
                        XML_Component.Add(new XElement("Qty", dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override));
                        XML_Component.Add(new XElement("Site", "GP"));
                        XML_Component.Add(new XElement("Warehouse", "Ship"));
                        XML_Component.Add(new XElement("ColorID", White_Default_PN));
                        XML_Hardware.Add(XML_Component);
                        ListXML_ComponentGroups.Add(XML_Hardware);
                    }
                    // Part Number: 1236-H2 | Name: ErectorRock-to-ErectorRock Hardware
                    if (dt.KCD_Data.ETE_HW_Count > 0)
                    {
                        var XML_Hardware = new XElement("BOMComponents");
                        if (comments) XML_Hardware.Add(new XComment("ErectorRock-to-ErectorRock Hardware"));
                        var XML_Component = new XElement("Component");
                        XML_Component.Add(new XElement("PartNumber", "1236-H2"));
                        if (comments)
                            XML_Component.Add(new XElement("Name", $"ErectorRock-to-ErectorRock Hardware"));
                        XML_Component.Add(new XElement("Qty", dt.KCD_Data.ETE_HW_Count));
                        XML_Component.Add(new XElement("Site", "GP"));
                        XML_Component.Add(new XElement("Warehouse", "Ship"));
                        XML_Hardware.Add(XML_Component);
                        ListXML_ComponentGroups.Add(XML_Hardware);
                    }

                    // Generate a List of 2D Obejcts
                    var DesignPanelComponent2Ds = from child in dt.DesignPanel.Children.Cast<UIElement>() where child is Component2D orderby (child as Component2D).Family orderby (child as Component2D).Family.ToString().ToUpper() == "DECKS" ? -10000 : (child as Component2D).Family.ToString().ToUpper() == "POSTS" ? -9999 : (child as Component2D).Family.ToString().ToUpper() == "POST INSERTABLE" ? -9999 : (child as Component2D).Family.ToString().ToUpper() == "POST CAPS" ? -9997 : -1 select child as Component2D;
                    // Materializes the copy that the main loop walks. The Mini Neutron pruning
                    // below removes items from this list only, not from the panel.
                    var List_2Ds = DesignPanelComponent2Ds.ToList();
                    // Make sure we're removing Element Posts for the Mini Neutrons.
                    var List_2Ds_MiniNeutron = from child in DesignPanelComponent2Ds.Cast<Component2D>() where child.FileName == "S-1934-R5_Neutron_Mini" select child;
                    if (List_2Ds_MiniNeutron.Count() > 0)
                        foreach (var Component2D_MiniNeutron in List_2Ds_MiniNeutron)
                        {
                            // Drops each Mini Neutron's first post, and that post's first
                            // accessory, from the export list. First() throws on an empty
                            // sequence, and that ends in the outer catch.
                            var Component2D_Post = GetComponent2DFromID(dt, Component2D_MiniNeutron.Posts.First());
                            var Component2D_AllElement = GetComponent2DFromID(dt, Component2D_Post.AccessoryLocations.First().AccessoryID);
                            List_2Ds.Remove(Component2D_Post);
                            List_2Ds.Remove(Component2D_AllElement);
                        }
                    // Keys tab-separated text rows by file name: quantity, part number, prefix and
                    // color, with "---" for an empty prefix or color. The XML below is built only
                    // from the count, rotor and crawl-tube collections, not from these rows.
                    var Dictionary_Data = new Dictionary<string, List<string>>();
                    // Stores, for each component ID, the override color chosen for its "Posts_"
                    // prefix. That is the only key ever stored in the inner dictionary.
                    var Dictionary_PostOverrideColors = new Dictionary<Guid, Dictionary<string, string>>();
                    // Sends each component down one of three routes. A sub-assembly of a
                    // qualifying family is expanded part by part into the rotor or crawl-tube
                    // collections, except a steel crawl tube, which is counted as one line. Any
                    // other sub-assembly, and any component with no sub-assembly entry, is also
                    // counted as one line.
                    foreach (Component2D C2D in List_2Ds)
                    {
                        if (C2D.Family.ToString().ToUpper() == "POST CAPS") continue; // Have to add this here because PostCaps need their Dependents added to the List; But shouldn't have the popup displayed.
                        if (C2D != null)
                        {
                            // Looks up the 3D counterpart, which the post color pass below needs.
                            // Without one, the component skips that pass and goes straight to
                            // routing and counting.
                            Component3D C3D = GetComponent3DFromID(dt, C2D.ID);
                            if (C3D != null)
                            {
                                var Post_Color_Set = new List<AdvColorData>();
                                if ((C2D.Family.ToUpper() == "POSTS") || (C2D.Family.ToUpper() == "POST CAPS"))
                                {
                                    // Looks for dependents whose PostLocations point back at this
                                    // post with a non-empty override color. The break leaves only
                                    // the PostLocations loop, so at most one match is taken per
                                    // dependent and Post_Color_Set holds one entry per connected
                                    // dependent that sets a color.
                                    foreach (var dep in C2D.DependentComponents)
                                    {
                                        var Dependent2D = GetComponent2DFromID(dt, dep);
                                        if (Dependent2D != null)
                                        {
                                            if (Dependent2D.PostLocations.Count > 0)
                                            {
                                                foreach (var PostLocation in Dependent2D.PostLocations)
                                                {
                                                    if ((C2D.ID.ToString() == PostLocation.PostID.ToString()) && (PostLocation.PostOverrideColor != string.Empty))
                                                    {
                                                        var APCD_Object = new AdvColorData
                                                        {
                                                            PostOverrideColor = PostLocation.PostOverrideColor, Post2D = C2D, Dependent2D = Dependent2D
                                                        };
                                                        if (APCD_Object.Post2D != null)
                                                        {
                                                            var Post3D = GetComponent3DFromID(dt, APCD_Object.Post2D.ID);
                                                            if (Post3D != null)
                                                            {
                                                                APCD_Object.Post3D = Post3D;
                                                                // Gets the post's 3D prefix list, which supplies the
                                                                // brush used below to turn the stored override into
                                                                // a named color.
                                                                APCD_Object.PostPrefixes = GetPrefixColorListForComponent(Post3D);
                                                            }
                                                            Post_Color_Set.Add(APCD_Object);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (Post_Color_Set.Count > 0)
                                {
                                    if (!Dictionary_PostOverrideColors.ContainsKey(C2D.ID)) { Dictionary_PostOverrideColors.Add(C2D.ID, new Dictionary<string, string>()); }
                                    if (!Dictionary_PostOverrideColors[C2D.ID].ContainsKey("Posts_")) // If there are no 'Posts_' for the 2D Object's color dictionary - We're going to Add the Color Override for the Post (dependent on the double count for this current Post)
                                    {
                                        // Handles a post with one connected dependent. The first
                                        // prefix's brush hex is converted to a color and looked up
                                        // as a "Posts_" color name. A found name replaces the
                                        // dependent's stored override; an empty result keeps the
                                        // stored one.
                                        if (Post_Color_Set.Count == 1)
                                        {
                                            var APCD_Object = Post_Color_Set.First();
                                            if (APCD_Object.Post3D != null)
                                            {
                                                // Get the Prefix
                                                string str_UnknownPrefix = "Posts_";
                                                string str_Prefix = APCD_Object.PostPrefixes.First().Prefix;
                                                string str_BrushValue = APCD_Object.PostPrefixes.First().BrushValue;
                                                if ((str_Prefix != string.Empty) && (str_BrushValue != string.Empty))
                                                {
                                                    string str_Color_Name = ColorManager.Instance.GetColorNameFromColor(str_UnknownPrefix, Converter.GetColorFromHexString(str_BrushValue));
                                                    if (str_Color_Name != string.Empty) { APCD_Object.PostOverrideColor = str_Color_Name; }
                                                }
                                            }
                                            Dictionary_PostOverrideColors[C2D.ID].Add("Posts_", APCD_Object.PostOverrideColor);
                                        }
                                        else if (Post_Color_Set.Count > 1) // There's more than one Post connected
                                        {
                                            string str_PostOverrideColor = Post_Color_Set.Last().PostOverrideColor;
                                            // With several dependents, the last matching color
                                            // wins. If none resolves, the last dependent's stored
                                            // override color is kept.
                                            foreach (var APCD_Object in Post_Color_Set)
                                            {
                                                if (APCD_Object.Post3D != null)
                                                {
                                                    // Get the Prefix
                                                    string str_UnknownPrefix = "Posts_";
                                                    if (APCD_Object.PostPrefixes.Count > 0)
                                                    {
                                                        string str_Prefix = APCD_Object.PostPrefixes.First().Prefix;
                                                        string str_BrushValue = APCD_Object.PostPrefixes.First().BrushValue;
                                                        if ((str_Prefix != string.Empty) && (str_BrushValue != string.Empty))
                                                        {
                                                            var str_Color_Name = ColorManager.Instance.GetColorNameFromColor(str_UnknownPrefix, Converter.GetColorFromHexString(str_BrushValue));
                                                            if (str_Color_Name != string.Empty) str_PostOverrideColor = str_Color_Name;
                                                        }
                                                    }
                                                }
                                            }
                                            Dictionary_PostOverrideColors[C2D.ID].Add("Posts_", str_PostOverrideColor);
                                        }
                                    }
                                }
                            }
                        }
                        // Writes the chosen color into the live component's own ColorOverrides,
                        // replacing an existing "Posts_" entry or adding one, so the change stays
                        // on the design after the export. Components with no chosen color are left
                        // as they were.
                        if (C2D.ColorOverrides.ContainsKey("Posts_") && Dictionary_PostOverrideColors.ContainsKey(C2D.ID)) // Set the Color Overrides
                            C2D.ColorOverrides["Posts_"] = Dictionary_PostOverrideColors[C2D.ID]["Posts_"];
                        else if (Dictionary_PostOverrideColors.ContainsKey(C2D.ID))
                            C2D.ColorOverrides.Add("Posts_", Dictionary_PostOverrideColors[C2D.ID]["Posts_"]);

                        // Gives every component's file an entry, even when the later branches add
                        // no rows to it.
                        if (!Dictionary_Data.ContainsKey(C2D.FileName)) { Dictionary_Data.Add(C2D.FileName, new List<string>()); }
                        // Creates fresh lists for each component. They gather the expanded parts
                        // of this component's sub-components and are registered in the shared
                        // dictionaries only when non-empty.
                        var List_Rotor_Components = new List<PlayDesignerSubComponents>(); // For the Rotor_Components List
                        var List_Crawltube_Components = new List<PlayDesignerSubComponents>(); // For the Crawl_Tube_Components List
                        // Checks whether the component's PartNumber is a key in the main window's
                        // sub-assembly table. Only such components can be exported as individual
                        // parts instead of as one line.
                        if (dt.MainWindow.PD_SubAssembliesDictionary.ContainsKey(C2D.PartNumber)) // Process the Sub-Assemblies instead
                        {
                            DEBUG_PartNumber = C2D.PartNumber;
                            var SubAssembly = dt.MainWindow.PD_SubAssembliesDictionary[C2D.PartNumber];
                            var SubAssembly_Subs = SubAssembly.SubComponentList;
                            // Decides which sub-assemblies are expanded: a "- Slides" family whose
                            // name contains Twister or Tube, when the sub-assembly has
                            // sub-components; "Slides - Plastic" with Twister or Tube, even with
                            // none; every "Slides - Portal", "Crawl Tubes" and "Crawl Tubes - Post
                            // Mounted" item; and "Climbers" whose name contains Tube. Other
                            // sub-assemblies go to the else branch and are counted as one line.
                            if ((SubAssembly_Subs.Count > 0 && C2D.Family.Contains("- Slides") && (C2D.ComponentName.Contains("Twister") || C2D.ComponentName.Contains("Tube")))
                                || (C2D.Family == "Slides - Plastic" && (C2D.ComponentName.Contains("Twister") || C2D.ComponentName.Contains("Tube")))
                                || (C2D.Family == "Slides - Portal" || C2D.Family == "Crawl Tubes" || C2D.Family == "Crawl Tubes - Post Mounted")
                                || (C2D.Family == "Climbers" && C2D.ComponentName.Contains("Tube"))
                               )
                            {
                                foreach (var subcomponent in SubAssembly_Subs)
                                {
                                    // Prefers the AX part number when it is set. This value is
                                    // compared with the roto name-to-number maps, so a
                                    // sub-component matches roto parts only through it.
                                    var str_FirstPartNumber = subcomponent.PartNumber;
                                    if (subcomponent.AX_PartNumber != string.Empty) str_FirstPartNumber = subcomponent.AX_PartNumber;
                                    // Assign Default Values
                                    string strRotoPrefix = string.Empty;
                                    string strRotoValue = string.Empty;
                                    string str_Override_ColorValue = string.Empty;

                                    // Variables for Twister components
                                    if (RotoData.RotoTwisterDictionary.ContainsKey(C2D.FileName)) //Look up all roto parts for this twister
                                    {
                                        var Twisters = RotoData.RotoTwisterDictionary[C2D.FileName].Values.ToList();
                                        List<TwisterDataClass> List_Twister = new List<TwisterDataClass>();
                                        bool blnFoundTwister = false;
                                        List<string> List_Twister_Tags = new List<string>();
                                        foreach (var innerPart in Twisters)
                                        {
                                            var tempRotoPN = RotoData.TwisterPNFromName.ContainsKey(innerPart.Name) ? RotoData.TwisterPNFromName[innerPart.Name] : string.Empty;
                                            // Skips a Tag that is already taken. Two roto entries
                                            // with the same part number and Tag yield one part,
                                            // while the same part number under two Tags yields
                                            // two.
                                            if (tempRotoPN == str_FirstPartNumber && !List_Twister_Tags.Contains(innerPart.Tag.ToString()))
                                            {
                                                strRotoPrefix = innerPart.Prefix;
                                                str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix); // Get the Color Value
                                                var TwisterClassObject = new TwisterDataClass
                                                {
                                                    Filename = innerPart.Filename, Name = innerPart.Name, Prefix = innerPart.Prefix, ColorValue = str_Override_ColorValue, Tag = innerPart.Tag
                                                };
                                                List_Twister.Add(TwisterClassObject);
                                                List_Twister_Tags.Add(innerPart.Tag.ToString());
                                                blnFoundTwister = true;
                                            }
                                        }
                                        //  Make sure there's no applicable color options for this Sub-Component, so we can simply just apply the Color Value from the Sub-Assembly
                                        if (!blnFoundTwister)
                                        {
                                            if (strRotoPrefix == string.Empty && str_Override_ColorValue == string.Empty)
                                                if ((subcomponent.Description.ToUpper().Contains("TUBESUPPORT")) || (subcomponent.Description.ToUpper().Contains("SUBASSEMBLYSINGLE")) || (subcomponent.Description.ToUpper().Contains("MIDSUPPORT"))) //Mid Support
                                                {
                                                    strRotoPrefix = "Wall_Metal_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper().Contains("TWISTER") || subcomponent.Description.ToUpper().Contains("WALLSITDOWN"))
                                                {
                                                    strRotoPrefix = "Wall_HDPE_Solid_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper().Contains("PANELROUND"))
                                                {
                                                    strRotoPrefix = "Panel_LDPE_";
                                                    str_Override_ColorValue =
                                                        $"{GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix)}";
                                                }
                                                else if (subcomponent.Description.ToUpper() == "CRAWLTUBE24SKYLIGHT")
                                                {
                                                    strRotoPrefix = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper() == "CRAWLTUBE32SKYLIGHT")
                                                {
                                                    strRotoPrefix = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                            // Unlike the tube branch, this overwrites any Prefix
                                            // or ColorValue on its copy of the sub-component. The
                                            // ColorOverrides dictionary is shared with C2D, not
                                            // copied.
                                            var rotor_subcomponent = new PlayDesignerSubComponents(subcomponent)
                                            {
                                                Prefix = strRotoPrefix,
                                                ColorValue = str_Override_ColorValue
                                            };
                                            // Builds the object whether or not a keyword matched;
                                            // with no match its Prefix and ColorValue are empty.
                                            // The component's own ColorOverrides entry for the
                                            // prefix then takes precedence over the computed
                                            // color, so an entry under Wall_Metal_ becomes the
                                            // ColorValue.
                                            if (C2D.ColorOverrides.ContainsKey(strRotoPrefix)) rotor_subcomponent.ColorValue = C2D.ColorOverrides[strRotoPrefix];
                                            rotor_subcomponent.ColorOverrides = C2D.ColorOverrides;
                                            // Keeps sub-components without a part number out of
                                            // the XML. The text row below is still added for them.
                                            if (rotor_subcomponent.PartNumber != string.Empty) List_Rotor_Components.Add(rotor_subcomponent);
                                            // Adds a row of quantity, part number with any "(CLR)"
                                            // marker removed and trimmed, prefix, and color. For
                                            // example, part "P (CLR)" with no prefix or color
                                            // gives quantity, then "P", "---", "---".
                                            Dictionary_Data[C2D.FileName].Add($"{subcomponent.Qty}\t{(str_FirstPartNumber.Contains("(CLR)") ? str_FirstPartNumber.Replace("(CLR)", "").Trim() : str_FirstPartNumber.Trim())}\t{((strRotoPrefix == string.Empty) ? "---" : strRotoPrefix)}\t{((str_Override_ColorValue == string.Empty) ? "---" : str_Override_ColorValue)}");
                                            strRotoPrefix = string.Empty;
                                            str_Override_ColorValue = string.Empty;
                                        }
                                        // Turns each matched twister part into its own copy of the
                                        // sub-component, with that part's prefix and color. Its
                                        // text row always shows quantity 1.
                                        foreach (var tdc in List_Twister) // Now we Add the Multi-Part Twister Components
                                        {
                                            var new_psdc_obj = new PlayDesignerSubComponents(subcomponent)
                                            {
                                                Prefix = tdc.Prefix,
                                                ColorValue = tdc.ColorValue
                                            };
                                            subcomponent.ColorOverrides = C2D.ColorOverrides;
                                            if (C2D.ColorOverrides.ContainsKey(strRotoPrefix)) subcomponent.ColorValue = C2D.ColorOverrides[strRotoPrefix];
                                            List_Rotor_Components.Add(new_psdc_obj);
                                            Dictionary_Data[C2D.FileName].Add($"{1}\t{(str_FirstPartNumber.Contains("(CLR)") ? str_FirstPartNumber.Replace("(CLR)", "").Trim() : str_FirstPartNumber.Trim())}\t{((tdc.Prefix == string.Empty) ? "---" : tdc.Prefix)}\t{((tdc.ColorValue == string.Empty) ? "---" : tdc.ColorValue)}");
                                            strRotoPrefix = string.Empty;
                                            str_Override_ColorValue = string.Empty;
                                        }
                                    }
                                    else if (RotoData.RotoTubeDictionary.ContainsKey(C2D.FileName))
                                    {
                                        var Tubes = RotoData.RotoTubeDictionary[C2D.FileName].Values.ToList();
                                        var list_TubeDataClass = new List<TubeDataClass>();
                                        var blnFoundTube = false;
                                        List<string> List_Tube_Tags = new List<string>();
                                        foreach (var innerPart in Tubes)
                                        {
                                            var tempRotoPN = RotoData.TubePNFromName.ContainsKey(innerPart.Name) ? RotoData.TubePNFromName[innerPart.Name] : string.Empty;
                                            if (tempRotoPN == str_FirstPartNumber && !List_Tube_Tags.Contains(innerPart.Tag.ToString()))
                                            {
                                                strRotoPrefix = innerPart.Prefix;
                                                str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                var TubeClassObject = new TubeDataClass
                                                {
                                                    Filename = innerPart.Filename,
                                                    Name = innerPart.Name,
                                                    Prefix = innerPart.Prefix,
                                                    ColorValue = str_Override_ColorValue,
                                                    TrimDrill = innerPart.TrimDrill,
                                                    Tag = innerPart.Tag
                                                };
                                                list_TubeDataClass.Add(TubeClassObject);
                                                List_Tube_Tags.Add(innerPart.Tag.ToString());
                                                blnFoundTube = true;
                                            }
                                        }
                                        // Make sure there's no applicable color options for this Sub-Component, so we can simply just apply the Color Value from the Sub-Assembly
                                        if (!blnFoundTube)
                                        {
                                            if (strRotoPrefix == string.Empty && str_Override_ColorValue == string.Empty)
                                                if ((subcomponent.Description.ToUpper().Contains("TUBESUPPORT")) || (subcomponent.Description.ToUpper().Contains("SUBASSEMBLYSINGLE")) || (subcomponent.Description.ToUpper().Contains("MIDSUPPORT"))) //Mid Support
                                                {
                                                    strRotoPrefix = "Wall_Metal_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper().Contains("TWISTER") || subcomponent.Description.ToUpper().Contains("WALLSITDOWN"))
                                                {
                                                    strRotoPrefix = "Wall_HDPE_Solid_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper().Contains("PANELROUND") && (C2D.SystemType == "R5" || C2D.SystemType == "RH5"))
                                                {
                                                    strRotoPrefix = "Panel_LDPE_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper().Contains("PANELROUND") && (C2D.SystemType == "R35" || C2D.SystemType == "RH3"))
                                                {
                                                    strRotoPrefix = "Panel_HDPE_Solid_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper() == "CRAWLTUBE24SKYLIGHT")
                                                {
                                                    strRotoPrefix = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                                else if (subcomponent.Description.ToUpper() == "CRAWLTUBE32SKYLIGHT")
                                                {
                                                    strRotoPrefix = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";
                                                    str_Override_ColorValue = GetTrueColorForDTPrefix(dt, C2D, strRotoPrefix);
                                                }
                                            // The copy starts with no prefix or color, so it
                                            // takes the ones found above.
                                            var tube_subcomponent = new PlayDesignerSubComponents(subcomponent);
                                            if (tube_subcomponent.Prefix == string.Empty) tube_subcomponent.Prefix = strRotoPrefix;
                                            if (tube_subcomponent.ColorValue == string.Empty) tube_subcomponent.ColorValue = str_Override_ColorValue;
                                            tube_subcomponent.ColorOverrides = C2D.ColorOverrides;
                                            List_Crawltube_Components.Add(tube_subcomponent);
                                            // Appends the file's tube suffix for this prefix to a
                                            // known roto tube part number; part P with suffix 2
                                            // becomes P-2. Only the text row changes, because
                                            // tube_subcomponent was already added with the
                                            // unsuffixed data.
                                            if (RotoData.TubeNameFromPN.ContainsKey(str_FirstPartNumber) && dt.MainWindow.RotoTubePrefixDictionary.ContainsKey(C2D.FileName))
                                            {
                                                var DictPrefixForTube = dt.MainWindow.RotoTubePrefixDictionary[C2D.FileName];
                                                if (DictPrefixForTube.ContainsKey(strRotoPrefix))
                                                {
                                                    str_FirstPartNumber = $"{str_FirstPartNumber}-{DictPrefixForTube[strRotoPrefix]}";
                                                }
                                            }
                                            Dictionary_Data[C2D.FileName].Add($"{subcomponent.Qty}\t{(str_FirstPartNumber.Contains("(CLR)") ? str_FirstPartNumber.Replace("(CLR)", "").Trim() : str_FirstPartNumber.Trim())}\t{((strRotoPrefix == string.Empty) ? "---" : strRotoPrefix)}\t{((str_Override_ColorValue == string.Empty) ? "---" : str_Override_ColorValue)}");
                                            strRotoPrefix = string.Empty;
                                            str_Override_ColorValue = string.Empty;
                                        }
                                        //Tubes
                                        foreach (var tdc in list_TubeDataClass) // Now we Add the Multi-Part Tube Components
                                        {
                                            // Puts each matched tube part into the crawl-tube
                                            // collection with the component's ColorOverrides, the
                                            // part's prefix and the color found for it.
                                            var new_psdc_obj = new PlayDesignerSubComponents(subcomponent)
                                            {
                                                ColorOverrides = C2D.ColorOverrides,
                                                Prefix = tdc.Prefix,
                                                ColorValue = tdc.ColorValue
                                            };
                                            if (C2D.ColorOverrides.ContainsKey(strRotoPrefix)) subcomponent.ColorValue = C2D.ColorOverrides[strRotoPrefix];
                                            List_Crawltube_Components.Add(new_psdc_obj);
                                            if (RotoData.TubeNameFromPN.ContainsKey(str_FirstPartNumber) && dt.MainWindow.RotoTubePrefixDictionary.ContainsKey(C2D.FileName))
                                            {
                                                var DictPrefixForTube = dt.MainWindow.RotoTubePrefixDictionary[C2D.FileName];
                                                if (DictPrefixForTube.ContainsKey(tdc.Prefix))
                                                {
                                                    // Leaves the part number unchanged when the suffix
                                                    // is empty, instead of ending it with a bare hyphen.
                                                    if (DictPrefixForTube[tdc.Prefix] != string.Empty)
                                                        str_FirstPartNumber = $"{str_FirstPartNumber}-{DictPrefixForTube[tdc.Prefix]}";
                                                }
                                            }
                                            Dictionary_Data[C2D.FileName].Add($"{1}\t{(str_FirstPartNumber.Contains("(CLR)") ? str_FirstPartNumber.Replace("(CLR)", "").Trim() : str_FirstPartNumber.Trim())}\t{((tdc.Prefix == string.Empty) ? "---" : tdc.Prefix)}\t{((tdc.ColorValue == string.Empty) ? "---" : tdc.ColorValue)}");
                                            strRotoPrefix = string.Empty;
                                            str_Override_ColorValue = string.Empty;
                                        }
                                    }
                                    else if (C2D.FileName.ToUpper().Contains("STEELCRAWLTUBE"))
                                    {
                                        //If it has attachments must not be an actual Post.
                                        if (C2D.Family.ToString().ToUpper() == "POSTS")
                                        {
                                            // Removes a post's dependents that have attachments
                                            // from the live component's DependentComponents,
                                            // before its prefix values are read. The change stays
                                            // on the design after the export.
                                            var tempC2Ds = new List<Guid>();
                                            foreach (Guid guid in C2D.DependentComponents) { if (GetComponent2DFromID(dt, guid).HasAttachments) tempC2Ds.Add(guid); }
                                            foreach (Guid guid in tempC2Ds) { C2D.DependentComponents.Remove(guid); }
                                        }
                                        var str_CrawlTubePrefixValues = GetPrefixValuesForComponent2D(dt, C2D);
                                        var str_CrawlTubeAXPartNumber = string.Empty;
                                        // Gives an AX part number only to a Family of exactly
                                        // "Posts". For other families that part of the key is
                                        // empty, as in "File|prefixes|".
                                        if (C2D.Family == "Posts") str_CrawlTubeAXPartNumber = GetAXPartNumber(dt, C2D);
                                        var strKey = $"{C2D.FileName}|{str_CrawlTubePrefixValues}|{str_CrawlTubeAXPartNumber}";
                                        // Stores the component itself on the first sighting of a
                                        // key, and it is exported for all its copies. Later
                                        // matches only add 1 to Count.
                                        if (!List_2DComponentCounts.ContainsKey(strKey))
                                        {
                                            var var2DComponentCounts = new Component2DCount
                                            {
                                                Filename = C2D.FileName, Component2D = C2D, QtyOverride = C2D.QtyOverride
                                            };
                                            var2DComponentCounts.AXPartNumber = str_CrawlTubeAXPartNumber;
                                            if (!Dictionary_Data.ContainsKey(C2D.FileName))
                                                // Means Dictionary_Data doesn't contain the Key value, so add it and then add the String to the List
                                                Dictionary_Data.Add(C2D.FileName, new List<string> { $"{""}\t{var2DComponentCounts.AXPartNumber}\t{str_CrawlTubePrefixValues}\t{""}" });
                                            else Dictionary_Data[C2D.FileName].Add($"{""}\t{var2DComponentCounts.AXPartNumber}\t{str_CrawlTubePrefixValues}\t{""}");
                                            List_2DComponentCounts.Add(strKey, var2DComponentCounts);
                                        }
                                        else if (List_2DComponentCounts.ContainsKey(strKey)) List_2DComponentCounts[strKey].Count += 1;
                                    }
                                    if (List_Rotor_Components.Count > 0)
                                    {
                                        // Registers the list under the file name plus a number
                                        // from GenerateRandomNumber. Only the part before '|' is
                                        // read back when the XML is written.
                                        var str_Component2DKey = $"{C2D.FileName}|{PlayDesigner.Utilities.Utilities.GenerateRandomNumber()}";
                                        if (!Rotor_Components.ContainsKey(str_Component2DKey)) { Rotor_Components.Add(str_Component2DKey, List_Rotor_Components); }
                                    }
                                    if (List_Crawltube_Components.Count > 0)
                                    {
                                        var str_Component2DKey = $"{C2D.FileName}|{PlayDesigner.Utilities.Utilities.GenerateRandomNumber()}";
                                        if (!Crawltube_Components.ContainsKey(str_Component2DKey)) { Crawltube_Components.Add(str_Component2DKey, List_Crawltube_Components); }
                                    }
                                }
                            }
                            else
                            {
                                // Counts a sub-assembly outside the expanded families as one line,
                                // the same way as a plain component.
                                if (C2D.Family.ToString().ToUpper() == "POSTS")
                                {
                                    var tempC2Ds = new List<Guid>();
                                    foreach (var guid in C2D.DependentComponents)
                                        if (GetComponent2DFromID(dt, guid).HasAttachments) tempC2Ds.Add(guid);
                                    foreach (var guid in tempC2Ds)
                                        C2D.DependentComponents.Remove(guid);
                                }
                                var str_Component2DPrefixValues = GetPrefixValuesForComponent2D(dt, C2D);
                                var str_Component2DAXPartNumber = string.Empty;
                                if (C2D.Family == "Posts") str_Component2DAXPartNumber = GetAXPartNumber(dt, C2D);
                                var strKey = $"{C2D.FileName}|{str_Component2DPrefixValues}|{str_Component2DAXPartNumber}";
                                if (!List_2DComponentCounts.ContainsKey(strKey))
                                {
                                    var var2DComponentCounts = new Component2DCount
                                    {
                                        Filename = C2D.FileName, Component2D = C2D, QtyOverride = C2D.QtyOverride
                                    };
                                    var2DComponentCounts.AXPartNumber = str_Component2DAXPartNumber;
                                    if (!Dictionary_Data.ContainsKey(C2D.FileName)) // Means Dictionary_Data doesn't contain the Key value, so add it and then add the String to the List
                                        Dictionary_Data.Add(C2D.FileName, new List<string> { $"{""}\t{var2DComponentCounts.AXPartNumber}\t{str_Component2DPrefixValues}\t{""}" });
                                    else Dictionary_Data[C2D.FileName].Add($"{""}\t{var2DComponentCounts.AXPartNumber}\t{str_Component2DPrefixValues}\t{""}");
                                    List_2DComponentCounts.Add(strKey, var2DComponentCounts);
                                }
                                else if (List_2DComponentCounts.ContainsKey(strKey)) List_2DComponentCounts[strKey].Count += 1;
                            }
                        }
                        else
                        {
                            // Counts a component with no sub-assembly entry as one line, after the
                            // same post dependent pruning.
                            DEBUG_PartNumber = C2D.PartNumber;
                            if (C2D.Family.ToString().ToUpper() == "POSTS")
                            {
                                var tempC2Ds = new List<Guid>();
                                foreach (var guid in C2D.DependentComponents)
                                    if (GetComponent2DFromID(dt, guid).HasAttachments) tempC2Ds.Add(guid);
                                foreach (var guid in tempC2Ds)
                                    C2D.DependentComponents.Remove(guid);
                            }
                            var str_Component2DPrefixValues = GetPrefixValuesForComponent2D(dt, C2D);
                            var str_Component2DAXPartNumber = string.Empty;
                            if (C2D.Family == "Posts") str_Component2DAXPartNumber = GetAXPartNumber(dt, C2D);
                            var strKey = $"{C2D.FileName}|{str_Component2DPrefixValues}|{str_Component2DAXPartNumber}";
                            if (!List_2DComponentCounts.ContainsKey(strKey))
                            {
                                var var2DComponentCounts = new Component2DCount
                                {
                                    Filename = C2D.FileName, Component2D = C2D, QtyOverride = C2D.QtyOverride
                                };
                                var2DComponentCounts.AXPartNumber = str_Component2DAXPartNumber;
                                // Writes a text row only when the file has no rows yet and an AX
                                // part number exists. The row holds quantity 1 plus QtyOverride
                                // and the full key.
                                if (!Dictionary_Data.ContainsKey(C2D.FileName) && (var2DComponentCounts.AXPartNumber != string.Empty)) // Means Dictionary_Data doesn't contain the Key value, so add it and then add the String to the List
                                    Dictionary_Data.Add(C2D.FileName, new List<string> { $"{1 + C2D.QtyOverride}\t{var2DComponentCounts.AXPartNumber}\t{strKey}\t{""}" });
                                List_2DComponentCounts.Add(strKey, var2DComponentCounts);
                            }
                            else if (List_2DComponentCounts.ContainsKey(strKey)) List_2DComponentCounts[strKey].Count += 1;
                        }
                    }
                    // Emits one group per counted key, passing Count to AX_Save. Components with
                    // ExportPartNumber set are skipped; in this method only the temporary
                    // components built for rotor and tube parts set that field.
                    foreach (var kvp in List_2DComponentCounts)
                    {
                        if (kvp.Value.Component2D.ExportPartNumber == null)
                        {
                            var XML_2D_BOMComponents = new XElement("BOMComponents");
                            if (comments) XML_2D_BOMComponents.Add(new XComment($"{kvp.Value.Component2D.ComponentName} [{kvp.Value.Component2D.FileName}]"));
                            XML_2D_BOMComponents.Add(kvp.Value.Component2D.AX_Save(dt, kvp.Value.Count, comments));
                            ListXML_ComponentGroups.Add(XML_2D_BOMComponents);
                        }
                    }
                    // Adds the PA sign group only when the price in the status Tag converts to
                    // more than zero, ProductType is exactly "Structure" and
                    // PDU.Instance.AgentsOfDiscovery is true. A Tag that does not convert throws
                    // and ends in the outer catch. The group has no leading comment.
                    if (dt.statusPrice.Tag != null && Convert.ToDouble(dt.statusPrice.Tag) > 0.00d && dt.KCD_Data.ProductType == "Structure" && PDU.Instance.AgentsOfDiscovery)
                    {
                        var XML_PASign = CreatePASignXElement();
                        var XML_Structure_PASign = new XElement("BOMComponents");
                        XML_Structure_PASign.Add(XML_PASign);
                        ListXML_ComponentGroups.Add(XML_Structure_PASign);
                    }
                    // Turns each expanded twister part into its own group with quantity 1. Its
                    // comment shows the newer part number from the tube map or, failing that, the
                    // twister map, then the description and the file name taken from the key.
                    foreach (var kvp_RotorComponents in Rotor_Components)
                        foreach (var rotor_item in kvp_RotorComponents.Value)
                        {
                            var CrawlTubeComponents = new XElement("BOMComponents");
                            if (comments)
                                CrawlTubeComponents.Add(
                                    new XComment(
                                        $"{(RotoData.NewTubePNFromOldPN.ContainsKey(rotor_item.AX_PartNumber) ? RotoData.NewTubePNFromOldPN[rotor_item.AX_PartNumber] : RotoData.NewTwisterPNFromOldPN.ContainsKey(rotor_item.AX_PartNumber) ? RotoData.NewTwisterPNFromOldPN[rotor_item.AX_PartNumber] : rotor_item.AX_PartNumber)} - {rotor_item.Description} [{kvp_RotorComponents.Key.Split('|')[0].Trim()}]"));
                            var str_Component_Description = dt.MainWindow.PD_SubComponentsDictionary.ContainsKey(rotor_item.PartNumber) ? dt.MainWindow.PD_SubComponentsDictionary[rotor_item.PartNumber].Description : "";
                            Component2D Temp_Component2D;
                            // Builds a temporary Component2D that carries the export fields so
                            // AX_Save can write the line. Its description comes from the
                            // sub-component table by PartNumber and is empty when absent.
                            var C2D = new Component2D
                            {
                                FileName = kvp_RotorComponents.Key.Split('|')[0].Trim(),
                                ExportPartNumber = rotor_item.AX_PartNumber,
                                ExportPrefix = rotor_item.Prefix,
                                ExportDescription = str_Component_Description,
                                ExportColorOverride = rotor_item.ColorValue,
                                ExportColorOverrides = rotor_item.ColorOverrides
                            };
                            Temp_Component2D = C2D;
                            CrawlTubeComponents.Add(Temp_Component2D.AX_Save(dt, 1, comments));
                            ListXML_ComponentGroups.Add(CrawlTubeComponents);
                        }
                    foreach (var kvp_RotorComponents in Crawltube_Components)
                        foreach (var rotor_item in kvp_RotorComponents.Value)
                        {
                            // Writes the tube parts. Unlike the twister output, the comment checks
                            // the twister map after the tube map, so a number found in both maps
                            // shows the twister mapping.
                            var CrawlTubeComponents = new XElement("BOMComponents");
                            var str_Key = kvp_RotorComponents.Key.Split('|')[0].Trim();
                            DEBUG_PartNumber = str_Key;
                            if (comments)
                            {
                                var str_CrawlTubeComment = $"{rotor_item.AX_PartNumber} - {rotor_item.Description} [{str_Key}]";
                                if (RotoData.NewTubePNFromOldPN.ContainsKey(rotor_item.AX_PartNumber))
                                    str_CrawlTubeComment = $"{RotoData.NewTubePNFromOldPN[rotor_item.AX_PartNumber]} - {rotor_item.Description} [{str_Key}]";
                                if (RotoData.NewTwisterPNFromOldPN.ContainsKey(rotor_item.AX_PartNumber))
                                    str_CrawlTubeComment = $"{RotoData.NewTwisterPNFromOldPN[rotor_item.AX_PartNumber]} - {rotor_item.Description} [{str_Key}]";
                                CrawlTubeComponents.Add(new XComment(str_CrawlTubeComment));
                            }
                            // Takes the description and export part number from the AX number when
                            // the sub-component table has it, otherwise from PartNumber when that
                            // is there. When neither is found, the AX number stays and the
                            // description is empty.
                            var str_Component_Description =
                                dt.MainWindow.PD_SubComponentsDictionary.ContainsKey(rotor_item.AX_PartNumber)
                                    ? dt.MainWindow.PD_SubComponentsDictionary[rotor_item.AX_PartNumber].Description
                                    : string.Empty;
                            string str_01DEBUG_PartNumber = rotor_item.AX_PartNumber;
                            if (!dt.MainWindow.PD_SubComponentsDictionary.ContainsKey(rotor_item.AX_PartNumber) && dt.MainWindow.PD_SubComponentsDictionary.ContainsKey(rotor_item.PartNumber))
                            {
                                str_Component_Description = dt.MainWindow.PD_SubComponentsDictionary[rotor_item.PartNumber].Description;
                                str_01DEBUG_PartNumber = rotor_item.PartNumber;
                            }
                            // If the subcomponent does not have any prefixes and it uses TubePrefix (In the Database) take its prefix list.
                            if (rotor_item.Prefix == string.Empty)
                            {
                                if (dt.MainWindow.PD_SubComponentsDictionary.ContainsKey(str_01DEBUG_PartNumber))
                                    if (dt.MainWindow.PD_SubComponentsDictionary[str_01DEBUG_PartNumber].PrefixList != string.Empty)
                                    {
                                        var str_PD_SubComponent_PrefixList = dt.MainWindow.PD_SubComponentsDictionary[str_01DEBUG_PartNumber].PrefixList;
                                        if (!str_PD_SubComponent_PrefixList.Contains(","))
                                            rotor_item.Prefix = str_PD_SubComponent_PrefixList;
                                        else
                                        {
                                            rotor_item.Prefix = str_PD_SubComponent_PrefixList;
                                        }
                                    }
                            }
                            var temp_C2d = new Component2D
                            {
                                FileName = str_Key,
                                ExportPartNumber = str_01DEBUG_PartNumber,
                                ExportPrefix = rotor_item.Prefix,
                                ExportDescription = str_Component_Description,
                                ExportColorOverride = rotor_item.ColorValue,
                                ColorOverrides = rotor_item.ColorOverrides
                            };
                            DEBUG_PartNumber = str_01DEBUG_PartNumber;
                            if (!RotoData.TubeNameFromPN.ContainsKey(rotor_item.AX_PartNumber)) // Roto Tubes are Quantity:1 - because the Roto is 22Ft Long and the Crawltubes are 2-3 Ft Long
                                CrawlTubeComponents.Add(temp_C2d.AX_Save(dt, Convert.ToInt32(rotor_item.Qty), comments));
                            else
                                CrawlTubeComponents.Add(temp_C2d.AX_Save(dt, 1, comments));
                            ListXML_ComponentGroups.Add(CrawlTubeComponents);
                        }
                    if (comments)
                    {
                        // In comment mode a group's leading comment is moved in front of it.
                        // Groups without a leading comment, such as the PA sign group, are added
                        // as they are.
                        foreach (var xe_comp_group in ListXML_ComponentGroups) if (xe_comp_group.FirstNode is XComment) // If the first node is a comment - We want to take the comment out of component element, so that the comment appears before the element.
                            {
                                // Copies the comment text, removes the comment from the group and
                                // adds it back as a sibling just before the group.
                                var str_C2D_Name = (xe_comp_group.FirstNode as XComment).Value;
                                xe_comp_group.FirstNode.Remove();
                                XML_StructureItem.Add(new XComment(str_C2D_Name));
                                XML_StructureItem.Add(xe_comp_group);
                            }
                            else XML_StructureItem.Add(xe_comp_group);
                    }
                    else
                    {
                        // Attaches each group on its own when comments are off. A group that fails
                        // shows a message box, and the remaining groups are still added.
                        foreach (var xe_comp_group in ListXML_ComponentGroups)
                            try
                            {
                                XML_StructureItem.Add(xe_comp_group);
                            }
                            catch (Exception e9)
                            {
                                MessageBox.Show($"{e9.Message}", "Exception Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                    }
                    // Returns the header fields followed by all groups in the order they were
                    // collected: collars, R35 collars, HW2, HW3, extra hardware, erector-rock
                    // hardware, counted components, PA sign, twister parts, tube parts.
                    return XML_StructureItem;
                }
            }
            catch (Exception e)
            {
                // Catches any failure in the structure path. The message names the last part
                // number reached, then the method returns the empty element below.
                MessageBox.Show($"Exception adding StructureItems:\n\n{DEBUG_PartNumber}\n\n{e.Message}", "StructureItems Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Returns an empty StructureItem for non-structure products and after a failure, so
            // callers get an element either way.
            return new XElement("StructureItem");
        }
    }
}
