using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using SQLTables;

using System.ComponentModel;
using System.Windows.Shapes;
using System.Linq.Expressions;

using HelixToolkit.Wpf;
using System.Windows.Media.TextFormatting;
using PlayDesigner.UI.Forms;

using Polygon = System.Windows.Shapes.Polygon;
using ToolTip = System.Windows.Controls.ToolTip;
using Application = System.Windows.Application;
using Path = System.IO.Path;
using Size = System.Windows.Size;
using ComboBox = System.Windows.Controls.ComboBox;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the XML representation of this design tab
        /// </summary>
        public XElement Save(bool SWViews)
        {

            ExecuteFunctionCalls(this, 0);

            double useZoneLength, useZoneWidth;
            // Use-zone dimensions are recomputed and stored before export, so UseZoneLength and
            // UseZoneWidth below reflect the current layout.
            DesignTabFunctions.CalculateUseZoneDims(this, out useZoneLength, out useZoneWidth);
            KCD_Data.UseZoneLength = useZoneLength;
            KCD_Data.UseZoneWidth = useZoneWidth;

            // The structure is refreshed before HeaderName is read. DesignTabViewName is later
            // written as the thumbnail's ViewName.
            DesignTabFunctions.RefreshStructure(this, false, true);
            this.DesignTabViewName = KCD_Data.HeaderName;
            var dt = new XElement("DesignTab");
            // The header must be a StackPanel whose first child is a TextBlock; anything else
            // throws when the header text is read.
            StackPanel stackpanel = this.Header as StackPanel;

            // KCD Export
            var structureInformation = new XElement("StructureProperties");

            structureInformation.SetAttributeValue("AgeRange", KCD_Data.AgeRange);

            structureInformation.SetAttributeValue("StructureNumber", KCD_Data.StructureNumber);
            structureInformation.SetAttributeValue("Price", KCD_Data.Price);
            structureInformation.SetAttributeValue("DiscountPercent", DiscountPercent);
            structureInformation.SetAttributeValue("SystemType", KCD_Data.SystemType);
            structureInformation.SetAttributeValue("ProductType", KCD_Data.ProductType);

            // PlayGrndAdv is written only for a positive double in the Tag. Zero or negative
            // values omit the attribute entirely.
            if (PlayDesigner.Data_Structures.PDU.Instance.AgentsOfDiscovery && statusPrice.Tag != null
                && statusPrice.Tag is double)
            {
                double playGroundMatsAdv = 0;

                double.TryParse(statusPrice.Tag.ToString(), out playGroundMatsAdv);
                if (playGroundMatsAdv > 0) structureInformation.SetAttributeValue("PlayGrndAdv", playGroundMatsAdv);

               
            }

            structureInformation.SetAttributeValue("MountingType", KCD_Data.MountingType);
            
            // The in-ground check ignores case. For in-ground mounting the four surfacing
            // attributes are omitted rather than written empty. A null MountingType throws here.
            if (KCD_Data.MountingType.ToUpper() != "IN_GROUND")
            {
                structureInformation.SetAttributeValue("SurfacingType", KCD_Data.SurfacingType);
                structureInformation.SetAttributeValue("SurfacingDepth", KCD_Data.SurfacingDepth);
                structureInformation.SetAttributeValue("SurfacingDepthLF", KCD_Data.SurfacingDepthLF);
                structureInformation.SetAttributeValue("CompressedDepth", KCD_Data.CompressedDepth);
            }
             
            structureInformation.SetAttributeValue("UseZoneLength", KCD_Data.UseZoneLength);
            structureInformation.SetAttributeValue("UseZoneWidth", KCD_Data.UseZoneWidth);
            structureInformation.SetAttributeValue("ElevatedCount", KCD_Data.ADA_Counts.EC);
            structureInformation.SetAttributeValue("AccessibleCount", KCD_Data.ADA_Counts.AC);
            structureInformation.SetAttributeValue("RampAccessibleCount", KCD_Data.ADA_Counts.RC);
            structureInformation.SetAttributeValue("GroundCount", KCD_Data.ADA_Counts.GC);
            structureInformation.SetAttributeValue("TypeCount", KCD_Data.ADA_Counts.TC);
            // The short names EC, AC, RC, GC and TC carry the O-prefixed counts. These are
            // different fields from the long-named attributes above, so the two sets must not be
            // swapped.
            structureInformation.SetAttributeValue("EC", KCD_Data.ADA_Counts.OEC);
            structureInformation.SetAttributeValue("AC", KCD_Data.ADA_Counts.OAC);
            structureInformation.SetAttributeValue("RC", KCD_Data.ADA_Counts.ORC);
            structureInformation.SetAttributeValue("GC", KCD_Data.ADA_Counts.OGC);
            structureInformation.SetAttributeValue("TC", KCD_Data.ADA_Counts.OTC);
            structureInformation.SetAttributeValue("AutoSetFillers", DesignPanel.ShowFillers.ToString());
            structureInformation.SetAttributeValue("CollarCount", KCD_Data.CollarCount);
            structureInformation.SetAttributeValue("CollarCountR35", KCD_Data.CollarCountR35);
            structureInformation.SetAttributeValue("DTD_HW2_Count", KCD_Data.DTD_HW2_Count);
            structureInformation.SetAttributeValue("DTD_HW3_Count", KCD_Data.DTD_HW3_Count);            
            structureInformation.SetAttributeValue("ETE_HW_Count", KCD_Data.ETE_HW_Count);
            // This comparison is case-sensitive, unlike the MountingType check. Any product type
            // other than exactly "Structure" writes 0 for both EHW attributes, whatever counts are
            // stored.
            if (KCD_Data.ProductType == "Structure")
            {
                structureInformation.SetAttributeValue("EHW", KCD_Data.EHW_Count);
                structureInformation.SetAttributeValue("EHW_Override", KCD_Data.EHW_Count_Override);
            }
            else
            {
                structureInformation.SetAttributeValue("EHW", 0);
                structureInformation.SetAttributeValue("EHW_Override", 0);
            }

            structureInformation.SetAttributeValue("PostMaterial", KCD_Data.PostMaterial);
            

            dt.Add(structureInformation);
            
            dt.SetAttributeValue("Header", ((stackpanel.Children[0] as TextBlock).Text));

            // Design Locks
            var designLock = new XElement("DesignLock");
            // The lock plaintext is
            // LockPrice~StructureNumber~SystemType~ProjectName~ProjectNumber, and LockDate~
            // followed by the same four fields. Changing any of those properties changes both
            // encrypted values. Substring(0, 11) throws ArgumentOutOfRangeException if Salt has
            // fewer than 11 characters. When unlocked, both attributes are still written as empty
            // strings.
            if (DesignLock == LockState.Locked)
            {
                var ProjectName = PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName;
                var ProjectNumber = PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNumber;
                var header1 = KCD_Data.StructureNumber + "~" + KCD_Data.SystemType + "~" + ProjectName + "~" + ProjectNumber;
                var lockValue = Utilities.Security.Encrypt(LockPrice.ToString() + "~" + header1, MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                var lockDate = Utilities.Security.Encrypt(LockDate + "~" + header1, MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                designLock.SetAttributeValue("LockValue", lockValue);
                designLock.SetAttributeValue("LockDate", lockDate);
            }
            else
            {
                designLock.SetAttributeValue("LockValue", string.Empty);
                designLock.SetAttributeValue("LockDate", string.Empty);
            }
            dt.Add(designLock);

            // Overrides
            var overrides = new XElement("Overrides");
            double total = 0;

            // PriceOverrides
            var priceoverrides = new XElement("PriceOverrides");

            var percentValue = "0";
            var costCode = string.Empty;
            var ProjectName1 = ProjectProperties.Instance.ProjectName;
            // Despite its name, this holds KCD_Data.HeaderName, not KCD_Data.SystemType. The
            // override records are keyed to the header name.
            var systemType = KCD_Data.HeaderName;
            // Override data is encrypted in two layers. Each field is encrypted on its own, the
            // five results are joined with "|", and the joined string is encrypted again. A reader
            // must decrypt the outer layer, split into five parts, then decrypt each part.
            var encryptedProjName = Utilities.Security.Encrypt(ProjectName1, "quavivan");
            var encryptedSystemType = Utilities.Security.Encrypt(systemType, "quavivan");
            string encryptedData = string.Empty;

            if (PricingOverrides.Count > 0)
            {
                // The summary's percent and cost code come only from the first override. Each line
                // item's own Percent is kept in its LineItem, but other CostPercent and CostCode
                // values are not stored.
                percentValue = PricingOverrides[0].CostPercent.ToString();
                costCode = PricingOverrides[0].CostCode.ToString();
                foreach (var pricingOverride in PricingOverrides)
                {
                    var encryptedLineItem = Utilities.Security.Encrypt(pricingOverride.Description, "quavivan");
                    var encryptedPrice = Utilities.Security.Encrypt(pricingOverride.Override.ToString(), "quavivan");
                    var encryptedPercent = Utilities.Security.Encrypt(pricingOverride.Percent.ToString(), "quavivan");
                    var po = new XElement("LineItem");
                    var inputString = string.Format("{0}|{1}|{2}|{3}|{4}", encryptedProjName, encryptedSystemType, encryptedLineItem, encryptedPrice, encryptedPercent);
                    var encDataString = Utilities.Security.Encrypt(inputString, "quavivan");
                    po.SetAttributeValue("Data", encDataString);
                    priceoverrides.Add(po);
                    total += (double)pricingOverride.Override;
                }
                var encryptedTotal = Utilities.Security.Encrypt(total.ToString(), "quavivan");
                var encryptedPercentValue = Utilities.Security.Encrypt(percentValue.ToString(), "quavivan");
                var encryptedCostCode = Utilities.Security.Encrypt(costCode.ToString(), "quavivan");
                var dataString = string.Format("{0}|{1}|{2}|{3}|{4}", encryptedProjName, encryptedSystemType, encryptedTotal, encryptedPercentValue, encryptedCostCode);
                encryptedData = Utilities.Security.Encrypt(dataString, "quavivan");
            }


            // The Data attribute is always written. It is an empty string when there are no
            // overrides, and total stays 0 in that case.
            priceoverrides.SetAttributeValue("Data", encryptedData); // override support
            dt.Add(priceoverrides);


            // Pricing override logging
            try
            {
                // Every exception in this block is swallowed, so logging can never abort the save.
                // This includes a null UserClass.
                if (PricingOverrides.Count() > 0 && PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                {
                    List<PricingOverride> result = DesignTabFunctions.GetMatchingRecordsFor(PricingOverrides.First().CostCode);
                    string fileName = System.IO.Path.GetFileName(this.MainWindow.SaveFilename);
                    if (result.Count() == 0)
                    {
                        bool SendToQuavivan = false;
                        if (SendToQuavivan) Utilities.SQL_Quavivan.CreatePricingOverrideLogEntry(PlayDesigner.Data_Structures.PDU.Instance.HardwareID, PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName, fileName, KCD_Data.HeaderName, PricingOverrides);
                    }
                    else
                    {
                        try
                        {
                            string pname = DesignTabFunctions.GetMatchingRecordsFor(PricingOverrides.First().CostCode)[0].ProjectName;
                            var hardwareID = PlayDesigner.Data_Structures.PDU.Instance.HardwareID;
                            bool SendToQuavivan = false;
                            if (SendToQuavivan) Utilities.SQL_Quavivan.UpdatePricingOverrideLogEntry(ProjectProperties.Instance.ProjectName, hardwareID, fileName, KCD_Data.HeaderName, PricingOverrides);

                        }
                        catch { }
                    }
                }
            }
            catch { }

            // Overrides is written with no content; the override data lives in PriceOverrides.
            dt.Add(overrides);

            // ColorableItem Counts
            var colorCounts = new XElement("ColorCounts");

            colorCounts.SetAttributeValue("Powdercoat_Colors", ColorableItem_Powdercoat.Count);
            colorCounts.SetAttributeValue("PlayTuff_Colors", ColorableItem_PlayTuff.Count);

            dt.Add(colorCounts);

            // Surface Mounts
            var surfaceMounts = new XElement("SurfaceMounts");
            foreach (var surfaceMountType in SurfaceMountDictionary.Values)
            {
                var sm = new XElement("SurfaceMount");
                sm.SetAttributeValue("PartNumber", surfaceMountType.PartNumber);
                sm.SetAttributeValue("Description", surfaceMountType.Description);
                sm.SetAttributeValue("Qty", surfaceMountType.Qty);

                surfaceMounts.Add(sm);
            }
            dt.Add(surfaceMounts);

            // Thumbnail
            string base64String = string.Empty;
            // A ThumbnailImage element is always written. Base64String is empty when the panel has
            // no children or when rendering throws.
            if (DesignPanel.Children.Count > 0)
            {
                try
                {
                    bool restore3d = false;

                    // Setup for 3D Render
                    ViewInformation viold = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SWView);
                    System.Windows.Media.Media3D.Point3D cntr = ViewPort3d.Center;
                    ViewPort3d.CameraAngle = viold.CameraAngle;
                    ViewPort3d.RotationAngle = viold.RotationAngle;
                    // The thumbnail is rendered in 3D. A 2D tab is switched over first, and
                    // restore3d records that it must be switched back.
                    if (Mode2D) { Toggle2D3D(this, false, true, true); restore3d = true; }

                    // The rendered bytes are also kept in _byteArray.
                    _byteArray = PlayDesigner.Utilities.PlayDesignerGraphics.GetThumbnailImage(this, 263, 197, 2, 0.4, SWViews);
                    base64String = Convert.ToBase64String(_byteArray);



                    var thumbnailElement = new XElement("ThumbnailImage");
                    // ViewName is set only on this path; the fallback elements carry no ViewName.
                    thumbnailElement.SetAttributeValue("ViewName", DesignTabViewName);

                    var xels1 = new XElement("ByteArray");
                    xels1.Add(new XAttribute("Base64String", string.Format("{0}", base64String)));

                    thumbnailElement.Add(xels1);

                    dt.Add(thumbnailElement);

                    // Cleanup from 3D Render
                    if (restore3d) Toggle2D3D(this, true, false, true);

                }
                catch
                {
                    var thumbnailElement = new XElement("ThumbnailImage");

                    var xels1 = new XElement("ByteArray");
                    xels1.Add(new XAttribute("Base64String", string.Format("{0}", base64String)));
                    thumbnailElement.Add(xels1);

                    dt.Add(thumbnailElement);
                }
            }
            else
            {
                var thumbnailElement = new XElement("ThumbnailImage");

                var xels1 = new XElement("ByteArray");
                xels1.Add(new XAttribute("Base64String", string.Format("{0}", base64String)));
                thumbnailElement.Add(xels1);

                dt.Add(thumbnailElement);
            }

            bool newcolors = true;
            if (newcolors)
            {
                var Colors = DesignTabFunctions.GetDesignPanelColors(this);
                if (Colors.Count > 0)
                {

                    // The first ColorName seen for a prefix wins; later entries with the same
                    // prefix are ignored.
                    var usedcolors = new Dictionary<string, string>();


                    foreach (var ns in Colors)
                    {
                        
                        foreach (var item in ns.Value)
                        {
                            if (!usedcolors.ContainsKey(item.Key)) usedcolors.Add(item.Key, item.Value.ColorName);
                        }
                    }


                    var colorScheme = new XElement("ColorScheme");
                    colorScheme.Add(new XAttribute("BaseColorScheme", KCD_Data.BaseColorScheme));

                    foreach (KeyValuePair<string, string> csetting in usedcolors)
                    {
                        var cs = new XElement("ColorSetting");
                        cs.Add(new XAttribute("Prefix", csetting.Key));
                        cs.Add(new XAttribute("Color", csetting.Value));
                        colorScheme.Add(cs);
                        
                    }
                   
                    dt.Add(colorScheme);
                    string groundColorStr = ColorManager.Instance.GetGroundColorName(_groundColor);

                    // RGB (0,0,1) acts as a marker. When the ground color equals it, the saved
                    // name comes from _groundColorName instead of the ColorManager lookup.
                    if (_groundColor == Color.FromRgb(0, 0, 1))
                    {
                        groundColorStr = _groundColorName;
                    }
                    var groundColor = new XElement("GroundColor", groundColorStr);
                    dt.Add(groundColor);

                }
                else
                {
                    var colorScheme = new XElement("ColorScheme");
                    colorScheme.Add(new XAttribute("BaseColorScheme", KCD_Data.BaseColorScheme));
                    dt.Add(colorScheme);
                    string groundColorStr = ColorManager.Instance.GetGroundColorName(_groundColor);

                    if (_groundColor == Color.FromRgb(0, 0, 1))
                    {
                        groundColorStr = _groundColorName;
                    }
                    var groundColor = new XElement("GroundColor", groundColorStr);
                    dt.Add(groundColor);
                }
            }
            else 
            {
                var colorScheme = new XElement("ColorScheme");

                foreach (var csetting in KCD_Data.ColorScheme)
                {
                    var cs = new XElement("ColorSetting");
                    cs.Add(new XAttribute("Prefix", csetting.Prefix));
                    cs.Add(new XAttribute("Color", csetting.ColorName));
                    colorScheme.Add(cs);
                }
                dt.Add(colorScheme);
                string groundColorStr = ColorManager.Instance.GetGroundColorName(_groundColor);

                if (_groundColor == Color.FromRgb(0, 0, 1))
                {
                    groundColorStr = _groundColorName;
                }
                var groundColor = new XElement("GroundColor", groundColorStr);
                dt.Add(groundColor);
            }





            // Order Items
            Component2D orderItems = new Component2D();
            

            // Sort by family, with decks, posts and post caps placed first

            DesignTabFunctions.CleanupOrphanPostCaps(this, true, false, true);
            DesignTabFunctions.DeleteOrphanedPosts(this, false);
            DesignTabFunctions.DeleteOrphanedAttachments(this, false);


            // The second OrderBy becomes the primary key, and because LINQ ordering is stable,
            // ties keep the family-name order from the first OrderBy. The result is Decks
            // (-10000), then Posts (-9999), then Post Caps (-9998), then every other family (-1)
            // sorted by name. The query is deferred, so it enumerates DesignPanel.Children only in
            // the loop below, after the orphan cleanup calls above have run.
            IEnumerable<Component2D> components = DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D)
                                                                       .OrderBy<UIElement, String>(child => ((child as Component2D).Family))
                                                                       .OrderBy<UIElement, Int32>(child => ((child as Component2D).Family.ToString().ToUpper() == "DECKS" ? -10000 :
                                                                                                               (child as Component2D).Family.ToString().ToUpper() == "POSTS" ? -9999 :
                                                                                                               (child as Component2D).Family.ToString().ToUpper() == "POST CAPS" ? -9998 : -1))
                                                                       .Select<UIElement, Component2D>(child => (child as Component2D));


            var compFamily = string.Empty;
            foreach (var comp in components)
            {
                var c = comp;
                // Family comparison here is case-sensitive, while the ranking above upper-cases.
                // Families that differ only in case therefore get separate XML comments. Because
                // the list is sorted, each family normally gets exactly one comment.
                if (compFamily != c.Family)
                {
                    compFamily = c.Family;
                    var comment = new XComment(compFamily);
                    dt.Add(comment);
                }
                // The panel's attached ZIndex is copied onto the component just before its Save,
                // so the written value matches the current stacking.
                c.ZIndex = System.Windows.Controls.Panel.GetZIndex(c);

                if (c.Family.ToString().ToUpper() == "POSTS")
                {
                    // Guids are collected first and removed in a second pass, because removing
                    // from DependentComponents while enumerating it would invalidate the
                    // enumerator. This edits the live component's DependentComponents, not a copy,
                    // so the change persists after the save.
                    List<Guid> removePosts = new List<Guid>();

                    foreach (Guid guid in c.DependentComponents)
                    { 
                        var orphanComp = DesignTabFunctions.GetComponent2DFromID(this, guid);
                        var comphasFixedPostLocations = orphanComp != null && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(orphanComp.FileName);
                        if (orphanComp != null && orphanComp.HasAttachments && !comphasFixedPostLocations) removePosts.Add(guid);
                    }

                    foreach (Guid guid in removePosts)
                    {
                        Component2D orphanComp = DesignTabFunctions.GetComponent2DFromID(this, guid);
                        // Only non-null components were added to removePosts, so orphanComp is not
                        // null here. Components with more than two PostLocations keep their
                        // dependency link.
                        if (orphanComp.PostLocations.Count > 2) continue;
                        c.DependentComponents.Remove(guid);                       
                    }
                }


                dt.Add(c.Save());
            }


            // Order of components is important.
            var compComment = new XComment("Components");
            dt.Add(compComment);
                                                   
            // Alternate Views
            var altviews = new XElement("AlternateViews");
            foreach (var item in cmbViews.Items)
            {
                var viewinfo = item as ViewInformation;
                // Fixed views and items that are not ViewInformation are skipped, so only
                // user-defined views are saved.
                if (viewinfo != null && !viewinfo.IsFixedView) altviews.Add(viewinfo.Save());
            }
            dt.Add(altviews);

            // Render Views
            var renderviews = new XElement("RenderViews");
            renderviews.Add(new XElement("PaperSize", PrintedViews3DInformation.Instance.PaperSize));
            renderviews.Add(new XElement("RenderQuality", PrintedViews3DInformation.Instance.RenderQuality));
            dt.Add(renderviews);

            // Save Top View Representation
            var topview = new XElement("TopViewStructure");
            // TopViewStructure and TopViewFooting are always written, and stay empty when their
            // lists are null or empty.
            if (TopViewStructureTabElements != null && TopViewStructureTabElements.Count > 0)
            {
                foreach (var structureElement in TopViewStructureTabElements)
                {
                    topview.Add(structureElement);
                }
            }
            dt.Add(topview);

            var topviewfooting = new XElement("TopViewFooting");
            if (TopViewFootingElements != null && TopViewFootingElements.Count > 0)
            {
                foreach (var footingElement in TopViewFootingElements)
                {
                    topviewfooting.Add(footingElement);
                }
            }
            dt.Add(topviewfooting);

            var topviewsite = new XElement("TopViewSite");            
            // XContainer.Add ignores null, so TopViewSite is written empty when there is no site
            // element.
            topviewsite.Add(TopViewSiteComponentElement);
            dt.Add(topviewsite);


            return dt;
        }

        #region UIStuff

        public static double GetRandomNumber(double minimum, double maximum)
        {
            var random = new Random();
            // NextDouble is in [0, 1), and rounding to 0 decimals can still reach maximum. For
            // example, 999998.7 rounds to 999999.
            return Math.Round( random.NextDouble() * (maximum - minimum) + minimum, 0);
        }

        private string GenerateRandomNumber()
        {
            // The value is returned as uppercase hex. 100000 gives "186A0" and 999999 gives
            // "F423F", so the result is always five characters.
            int randomNumberDecValue = Convert.ToInt32(GetRandomNumber(100000, 999999));
            string CWord = randomNumberDecValue.ToString();
            string CWord1 = randomNumberDecValue.ToString("X");

            return CWord1.ToString();
        }

        public void AdjustSelectedComponentsHeightByIncrement(int increment)
        {
            DesignPanel.AdjustSelectedComponentsHeightByIncrement(increment);
            DesignTabFunctions.RefreshStructure(this, false, true);
            if (btnToggleHeight.IsChecked.GetValueOrDefault()) ModifyToggleTextVisibility(System.Windows.Visibility.Visible);
        }

        public void AdjustSelectedCompHeightByIncrement(Component2D[] ComponentsToModify, int[] NewCompHeights)
        {
            DesignPanel.AdjustHeightForSelectedComponentList(ComponentsToModify, NewCompHeights);
            DesignTabFunctions.RefreshStructure(this, false, true);
            if (btnToggleHeight.IsChecked.GetValueOrDefault()) ModifyToggleTextVisibility(System.Windows.Visibility.Visible);
        }

        public void RCAdjustSelectedComponentsHeightByIncrement(int increment)
        {
            DesignPanel.RightClickAdjustComponentsHeight(increment);
            DesignTabFunctions.RefreshStructure(this, false, true);
            if (btnToggleHeight.IsChecked.GetValueOrDefault()) ModifyToggleTextVisibility(System.Windows.Visibility.Visible);
        }

        public void PromptForPostHeight()
        {
            var postGuids = DesignTabFunctions.GetPostListFromViewport3D(this, _quavivanViewport3D.SelectedComponents.AsEnumerable());
            var postInsGuids = DesignTabFunctions.GetPostInsListFromViewport3D(this, _quavivanViewport3D.SelectedComponents.AsEnumerable());

            // Union drops guids that appear in both lists. When only insert guids exist, they are
            // used as-is.
            if (postInsGuids.Count > 0 && postGuids.Count > 0) postGuids = postGuids.Union(postInsGuids).ToList();
            else if (postInsGuids.Count > 0 && postGuids.Count == 0)
            {
                postGuids = postInsGuids;
            }

            var rvpostGuids = DesignTabFunctions.GetRVPostListFromViewport3D(this, _quavivanViewport3D.SelectedComponents.AsEnumerable());

            bool previousResult = false;

            if (postGuids.Count > 0)
            {
                foreach (Guid postGuid in postGuids)
                {
                    var currentPost = DesignTabFunctions.GetComponent2DFromID(this, postGuid);

                    // Integer division truncates. A filename height of 55 gives (55 + 41) / 12 =
                    // 8, and 60 gives 101 / 12 = 8 too.
                    int currentPostHeight = (Utilities.Utilities.GetPostHeightfromFilename(currentPost.FileName, false) + 41) / 12;

                    var postWindow = new PromptForPostHeightWindow("Modify Post Height", currentPostHeight, currentPost.FileName, false);

                    // The dialog is shown only until some post gets a non-zero result.
                    // previousResult is shared with the RV loop, so an accepted post height also
                    // suppresses the RV dialogs.
                    if (!previousResult) postWindow.ShowDialog();
                    int result = postWindow.Result;

                    // A result of 0 leaves the height unchanged.
                    if (result != 0)
                    {
                        previousResult = true;
                        DesignTabFunctions.ModifyPostHeight(this, result);
                        // The ground plane is rebuilt only in the popup viewport case.
                        if (ViewPortPopup)
                        {
                            DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
                            DesignTabFunctions.UpdateGroundColorElements(this);
                        }                        
                    }
                }
            }

            if (rvpostGuids.Count > 0)
            {
                foreach (Guid rvpostGuid in rvpostGuids)
                {
                    var currentrvPost = DesignTabFunctions.GetComponent2DFromID(this, rvpostGuid);
                    // RV post heights are read with the RV flag and used without the offset and
                    // division applied to regular posts.
                    int currentPostHeight = Utilities.Utilities.GetPostHeightfromFilename(currentrvPost.FileName, true);

                    var rvPostWindow = new PromptForRVPostHeight("Modify RV Post Height", currentPostHeight, currentrvPost.FileName, false);

                    if (!previousResult) rvPostWindow.ShowDialog();
                    int result = rvPostWindow.Result;

                    if (result != 0)
                    {
                        previousResult = true;
                        DesignTabFunctions.ModifyPostHeight(this, result);
                    }
                }
            }
        }

        public void RotateComponents(double degrees, List<Component2D> SelectedComponents)
        {
            DesignPanel.RotateSelectedComponents(degrees, SelectedComponents);
            // In 3D, orphans are pruned and the ground plane and structure are rebuilt. In 2D only
            // the markers that are switched on are refreshed.
            if (!Mode2D)
            {
                DesignTabFunctions.DeleteOrphanedPosts(this, _Loading);
                DesignTabFunctions.DeleteOrphanedAttachments(this, _Loading);
                DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
                DesignTabFunctions.RefreshStructure(this, false, true);
            }
            else
            {
                if (MainWindow.ShowPostMarkers) DesignTabFunctions.RefreshAllPostHeightMarkers(this);
                if (MainWindow.ShowSpecialMarkings) DesignTabFunctions.RefreshAllMarkings(this);
            }
        }

        public void RotateStructure(double degrees)
        {
        }

        public List<MatePoint> ReplaceMateTypes(Component2D component2D, string SystemType)
        {
            var newMatePointList = new List<MatePoint>();

            foreach (var mp in component2D.MatePoints)
            {
                // The MatePoint objects are modified in place, so the returned list holds the same
                // instances. R5 becomes R35 for R35 or RH3 systems, and R35 becomes R5 for R5 or
                // RH5 systems. The match ignores case, but the new value is written uppercase.
                // Other mate types are unchanged, and a null SystemType throws.
                if (mp.MateType.ToUpper() == "R5" && (SystemType.ToUpper() == "R35" || SystemType.ToUpper() == "RH3")) mp.MateType = "R35";
                else if (mp.MateType.ToUpper() == "R35" && (SystemType.ToUpper() == "R5" || SystemType.ToUpper() == "RH5")) mp.MateType = "R5";
                newMatePointList.Add(mp);
            }

            return newMatePointList;
        }
        #endregion

        private void LibraryQuickRefresh()
        {
            PopulateLibraryTreeViewFamilyNames(false);
            PopulateLibraryTreeViewFamilyNames(true);
        }
        #region Misc

        public bool Colored3D
        {
            get
            {
                return _Colored3D;
            }
            set
            {
                _Colored3D = value;
            }
        }
        #endregion
    }
}
