/*
 * Exports the project's design tabs to an AX quote XML file and provides lookups that find 2D and
 * 3D components on a design tab by ID, by shared mate points or through shared posts. The export
 * asks for a target file, writes a header from AXQuoteData and ProjectProperties, and appends one
 * Attachments element per note. It then numbers each DesignTab as a quote line, first running the
 * orphan cleanup on tabs whose CleanFunctionsEnabled is false. The post helpers build dependency
 * dictionaries keyed by component ID, and the color-override clearing methods walk those
 * dictionaries to blank override colors on matching post entries. CallLayerManager shows the layer
 * dialog and pushes the current layer down from the selected components to their posts and
 * accessories.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Xml.XPath;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Creates an AX Quote Output to populate an AX Quote
        /// </summary>
        public static bool GenerateAXQuoteOutput(MainWindow mw, bool comments)
        {
            // result stays false unless a dialog returns true, so a cancelled dialog or any other
            // outcome ends at the final return false.
            bool? result = false;
            bool hasErrors = true;

            // The suggested file name is the project number with spaces removed, so "PN 104 A" is
            // offered as "PN104A", and the filter limits the choices to .xml files.
            SaveFileDialog filedilog = new SaveFileDialog()
            {
                Filter = "XML Files |*.xml",
                RestoreDirectory = true,
                FileName = ProjectProperties.Instance.ProjectNumber.Replace(" ", "")
            };

            try
            {
                result = filedilog.ShowDialog();
            }
            catch
            {
                // If the dialog throws, it is shown again with an empty file name. Its result is
                // stored, so a file picked there is exported.
                filedilog.FileName = string.Empty;
                result = filedilog.ShowDialog();
            }

            string filepath = string.Empty;
            // The selection is captured before the export so that the tab the user was on can be
            // reselected once the file is saved.
            int currentTabIndex = mw.tabControl.SelectedIndex;

            if (result == true)
            {
                filepath = filedilog.FileName;
                try
                {
                    // An empty file name skips the export entirely and falls through to return
                    // false without showing a message.
                    if (filedilog.FileName != "")
                    {
                        // The root element ends up holding a single SalesQuotationTable, which is
                        // built below and added only after all attachments and lines are attached
                        // to it.
                        XDocument doc = new XDocument(
                            new XElement("PCSQuote") //This denotes the Quote Header
                            );

                        // AXQuoteData is built from the main window and supplies the header values
                        // written below, each of which is trimmed before it is written.
                        AXQuoteData headervalues = new AXQuoteData(mw);
                        List<string> headerErrors = new List<string>();
                        if (ProjectProperties.Instance.PurchaseID == string.Empty) headerErrors.Add("PurchaseID");
                        if (ProjectProperties.Instance.ProjectName == string.Empty) headerErrors.Add("Project Name");
                        if (ProjectProperties.Instance.ProjectType == string.Empty) headerErrors.Add("Project Type");
                        if (ProjectProperties.Instance.DealerInformation_RepAbbrev == string.Empty) headerErrors.Add("Rep Abbrreviation");

                        // The child elements are written in this fixed order. ShipToZipCode is the
                        // only value cut to its first five characters instead of being trimmed, so
                        // "12345-6789" is written as "12345" and "9021" stays "9021".
                        XElement quote =
                            new XElement("SalesQuotationTable",
                            new XElement("QuotationId", headervalues.QuotationId.Trim()), new XElement("ProjectId", headervalues.ProjectId.Trim()), new XElement("ProjectName", headervalues.ProjectName.Trim()), new XElement("CustAccount", headervalues.CustAccount.Trim()), new XElement("InvoiceAccount", headervalues.InvoiceAccount.Trim()),
                            new XElement("CurrencyCode", headervalues.CurrencyCode.Trim()), new XElement("QuotationStatus", headervalues.QuotationStatus.Trim()), new XElement("ProjectType", headervalues.ProjectType.Trim()), new XElement("RequestedRecieptDate", headervalues.RequestedRecieptDate.Trim()), new XElement("RequestedShipDate", headervalues.RequestedShipDate.Trim()),
                            new XElement("LanguageId", headervalues.LanguageId.Trim()), new XElement("ShippingtoLocationName", headervalues.ShippingtoLocationName.Trim()), new XElement("ShipToAddress1", headervalues.ShipToAddress1.Trim()), new XElement("ShipToAddress2", headervalues.ShipToAddress2.Trim()), new XElement("ShipToZipCode", headervalues.ShipToZipCode.Length > 5 ? headervalues.ShipToZipCode.Substring(0, 5) : headervalues.ShipToZipCode),
                            new XElement("ShipToCity", headervalues.ShipToCity.Trim()), new XElement("ShipToCounty", headervalues.ShipToCounty.Trim()), new XElement("ShipToState", headervalues.ShipToState.Trim()), new XElement("ShipToCountry", headervalues.ShipToCountry.Trim()),
                            new XElement("ShippingMethod", headervalues.ShippingMethod.Trim()), new XElement("InventSiteId", headervalues.InventSiteId.Trim()), new XElement("InventLocationId", headervalues.InventLocationId.Trim()), new XElement("SalesOriginId", headervalues.SalesOriginId.Trim()),
                            new XElement("ContactPersonFirstName", headervalues.ContactPersonFirstName.Trim()), new XElement("ContactPersonLastName", headervalues.ContactPersonLastName.Trim()), new XElement("DlvMode", headervalues.DlvMode.Trim()), new XElement("DlvTerm", headervalues.DlvTerm.Trim()), new XElement("SalesGroup", headervalues.SalesGroup.Trim()),
                            new XElement("TaxGroup", headervalues.TaxGroup.Trim()), new XElement("VATNum", headervalues.VATNum.Trim()), new XElement("PaymentTerms", headervalues.PaymentTerms.Trim()), new XElement("PaymMode", headervalues.PaymMode.Trim()), new XElement("SalesResponsibleFirstName", headervalues.SalesResponsibleFirstName.Trim()),
                            new XElement("SalesResponsibleLastName", headervalues.SalesResponsibleLastName.Trim()), new XElement("SalesTakerFirstName", headervalues.SalesTakerFirstName.Trim()), new XElement("SalesTakerLastName", headervalues.SalesTakerLastName.Trim()), new XElement("Freight", headervalues.Freight.Trim()));

                        // One Attachments element is added per AttachmentNotesDictionary entry,
                        // with the dictionary key as LineNumber and the note text and restriction
                        // taken from the entry. ProjectId, AttachmentType and the memo are the
                        // same header values for every entry.
                        foreach (KeyValuePair<int, AttachmentNotes> item in ProjectProperties.Instance.AttachmentNotesDictionary)
                        {
                            XElement tempelt =
                            new XElement("Attachments",
                            new XElement("LineNumber", item.Key), new XElement("ProjectId", headervalues.ProjectId.Trim()), new XElement("AttachmentType", headervalues.AttachmentType.Trim()),
                            new XElement("AttachmentNotes", item.Value.Note.Trim()), new XElement("AttachmentNoteRestriction", item.Value.NoteType.Trim()), new XElement("AttachmentNotesMemo", headervalues.AttachmentNotesMemo.Trim()));
                            quote.Add(tempelt);
                        }

                        //Order Lines should be in the order that the components were added. This can be accomplished using an index on the Order based on a sequential count.
                        int Count = 0;
                        foreach (TabItem item in mw.tabControl.Items) //This accesses each TAB which corresponds to a LINE Number
                        {
                            if (item is DesignTab)
                            {
                                Count++;
                                DesignTab temp = item as DesignTab;
                                // Tabs whose CleanFunctionsEnabled is false go through the
                                // post-cap, post and attachment cleanup calls before
                                // ExportQuoteLine reads them. The order matters because the export
                                // sees the tab as the cleanup leaves it, and the cleanup acts on
                                // the design itself rather than only on the output.
                                if (temp.CleanFunctionsEnabled == false)
                                {
                                    CleanupOrphanPostCaps(temp, false, true, true);
                                    DeleteOrphanedPosts(temp, false);
                                    DeleteOrphanedAttachments(temp, false);
                                }
                                ExportQuoteLine(quote, temp, Count, comments);
                            }
                        }


                        // The quote is attached to the root only after every attachment and line
                        // has been added to it.
                        doc.Root.Add(quote);

                        if (hasErrors)
                        {
                            // XDocument.Save replaces any existing file at the chosen path, and
                            // the tab selected before the export is then restored.
                            doc.Save(filepath);
                            mw.tabControl.SelectedIndex = currentTabIndex;
                            return true;
                        }
                        else
                        {
                            MessageBox.Show("PlayDesigner cannot produce the AX Quote output file due to an error. ", "Cannot Produce AX Output File", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised while building or saving is shown with its message and
                    // inner exception, and the method then returns false. The file is only written
                    // in the final step.
                    MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}", ex.Message, ex.InnerException), "Quote Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            return false;
        }

        public static bool GenerateAXQuoteOutputFromOrder(MainWindow mw, Order order, bool comments)
        {
            return false;
        }

        public static void CallLayerManager(DesignTab dt)
        {
            try
            {
                //Launch Layer Manager
                Settings.LayerManagerWindow layerManagerWindow = new Settings.LayerManagerWindow(dt.MainWindow.WindowState)
                {
                    DataContext = LayerManager.Instance
                };
                // ShowDialog blocks until the layer window closes, so CurrentLayer is read only
                // after that window has been dismissed.
                layerManagerWindow.ShowDialog();

                //Assign a Layer to the selected components as well as their posts and accessories
                foreach (Guid selectedComponentGuid in dt.DesignPanel.SelectedComponentGuids)
                {
                    // Each selected component gets CurrentLayer, and its posts, the accessories at
                    // those posts and its RV posts then get the same layer. If an ID has no
                    // matching component, GetComponent2DFromID returns null and the next access
                    // throws. The catch below only logs that exception, so later components keep
                    // their old layer.
                    Component2D dependentComponent = GetComponent2DFromID(dt, selectedComponentGuid);
                    dependentComponent.Layer = LayerManager.Instance.CurrentLayer;

                    //Check if posts are linked
                    if (dependentComponent.Posts.Count() > 0)
                    {
                        foreach (Guid postID in dependentComponent.Posts)
                        {
                            Component2D postComponent = GetComponent2DFromID(dt, postID);
                            postComponent.Layer = dependentComponent.Layer;

                            //Check if there are accessories linked
                            foreach (AccessoryInformation location in postComponent.AccessoryLocations)
                            {
                                Component2D accessoryComponent = GetComponent2DFromID(dt, location.AccessoryID);
                                accessoryComponent.Layer = dependentComponent.Layer;
                            }
                        }
                    }

                    //Check if RV posts are linked
                    if (dependentComponent.RVPosts.Count() > 0)
                    {
                        foreach (Guid postID in dependentComponent.RVPosts)
                        {
                            // RV posts receive the layer too, but their accessory locations are
                            // not visited here.
                            Component2D postComponent = GetComponent2DFromID(dt, postID);
                            postComponent.Layer = dependentComponent.Layer;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #region 2D Dictionary Data Access
        /// <summary>
        /// Returns the first match from GetComponent2DsFromMatePoint in panel child order, or null
        /// when the tab is null, the panel is empty or nothing matches.
        /// </summary>
        public static Component2D GetComponent2DFromMatePoint(DesignTab dt, Component2D compItem)
        {
            if (dt != null && dt.DesignPanel.Children.Count > 0)
            {
                List<Component2D> results = GetComponent2DsFromMatePoint(dt, compItem);
                if (results.Count > 0) return results.First();
            }
            return null;
        }

        public static List<Component2D> GetComponent2DsFromMatePoint(DesignTab dt, Component2D compItem)
        {
            List<Component2D> results = new List<Component2D>();
            List<Guid> visitedComponents = new List<Guid>();

            if (dt != null && dt.DesignPanel.Children.Count > 0)
            {
                //Use the MatePoints to find the item.
                IEnumerable<Component2D> Children = dt.DesignPanel.Children.Cast<UIElement>().Where(comp => comp is Component2D && (comp as Component2D).Family == "Decks").Select(comp => comp as Component2D);

                foreach (Component2D child in Children)
                {
                    if (child.MatePoints.Count > 0)
                    {
                        foreach (MatePoint item in child.MatePoints)
                        {
                            //get mp px coordinates
                            var p1 = GetRelativeMatePoint(dt, child, item);

                            //if relative point cannot be determined
                            if (p1.X == -1 && p1.Y == -1)
                            {
                                // A deck mate point at the panel origin comes back as the (-1,-1)
                                // marker from GetRelativeMatePoint. Reaching that marker beeps and
                                // abandons the whole search with an empty list, even when earlier
                                // decks had already matched.
                                Console.Beep();
                                return new List<Component2D>();
                            }

                            //compare to the MatePoints of the compItem, if there exists a Component2D with an equal MatePoint within then return that Component2D
                            foreach (MatePoint mp in compItem.MatePoints)
                            {
                                // Points are compared after truncation to whole panel units, so
                                // 120.7 and 120.2 both become 120 and match, while 119.9 and 120.1
                                // become 119 and 120 and do not. A compItem point at the origin
                                // becomes (-1,-1) and can never equal p1 here. If compItem is
                                // itself a deck on the panel, its own points match and it appears
                                // in the results.
                                var p2 = GetRelativeMatePoint(dt, compItem, mp);

                                if (p1 == p2)
                                {
                                    //Only add the component to the list if it is not already in the list.
                                    if (!visitedComponents.Contains(child.ID))
                                    {
                                        // visitedComponents keeps a deck from being added twice
                                        // when several of its mate points coincide with
                                        // compItem's.
                                        visitedComponents.Add(child.ID);
                                        results.Add(child);
                                    }
                                }
                            }
                        }
                    } //end if decks have mates
                }
            }
            return results;
        }

        /// <summary>
        /// Each mate point is converted in order, so the returned list lines up index for index
        /// with matepoints, including any (-1,-1) markers.
        /// </summary>
        public static List<Point> GetRelativeMatePointLocations(DesignTab dt, Component2D comp2d, List<MatePoint> matepoints)
        {
            List<Point> mpLocations = new List<Point>();
            foreach (MatePoint item in matepoints)
            {
                Point temp = GetRelativeMatePoint(dt, comp2d, item);
                mpLocations.Add(temp);
            }
            return mpLocations;
        }

        public static Point GetRelativeMatePoint(DesignTab dt, Component2D comp2d, MatePoint mp)
        {
            Point temp = new Point();

            try
            {
                //Get the real world location of the respective mate points - using xy coordinates
                Point fragPoint = comp2d.TranslatePoint(mp.Point, dt.DesignPanel);
                // TranslatePoint maps the mate point from the component's own coordinates into
                // DesignPanel coordinates. Truncation then drops the fraction toward zero, so
                // (45.9, 12.3) becomes (45, 12).
                Point truncPoint = new Point(Math.Truncate(fragPoint.X), Math.Truncate(fragPoint.Y));
                temp = truncPoint;
 
                // A result of exactly (0,0) is reported as (-1,-1) so callers can treat it as
                // undetermined. This includes any point within one unit of the origin on both
                // axes, such as (0.4, 0.8).
                if (temp == new Point())
                {
                    return new Point(-1, -1);
                }
            }
            catch (Exception ex)
            {
                // If the translation throws, the exception is logged and the default (0,0) is
                // returned rather than the (-1,-1) marker.
                Console.WriteLine(string.Format("GetRelativeMatePoint\n{0}", ex.Message));
            }
            return temp;
        }

        public static bool HasDependentsRoofWithCastings(DesignTab dt, Component2D post)
        {
            bool result = false;
            // Candidates are panel components whose Family contains CANOPIES or ROOFS in any
            // letter case and whose FileName is not listed in RoofsWithPostHoles.
            IEnumerable<Component2D> Children = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).Family.ToUpper().Contains("CANOPIES") || (child as Component2D).Family.ToUpper().Contains("ROOFS")) && !ComponentDataDictionary.Instance.RoofsWithPostHoles.Contains((child as Component2D).FileName)).Select(child => child as Component2D);

            foreach (Component2D child in Children)
            {
                // A candidate is checked through PostLocations only when it has no RV post
                // locations, and through RVPostLocations only when it has no regular ones. A
                // component with both lists non-empty is never matched. The method returns true at
                // the first entry whose PostID equals the post's ID.
                if (child.PostLocations.Count > 0 && child.RVPostLocations.Count == 0)
                {
                    foreach (PostInformation pi in child.PostLocations)
                    {
                        if (pi.PostID == post.ID) return true;
                    }
                }
                if (child.PostLocations.Count == 0 && child.RVPostLocations.Count > 0)
                {
                    foreach (PostInformation pi in child.RVPostLocations)
                    {
                        if (pi.PostID == post.ID) return true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Collects the distinct post IDs of ItemWithPosts into PostList in first-seen order. It
        /// then merges the dependents of each post from GetDependentItemsForPostID into one
        /// dictionary keyed by component ID, so a component that shares two posts appears only
        /// once.
        /// </summary>
        public static Dictionary<Guid, Component2D> GetAllDependentsForPosts(DesignTab dt, Component2D ItemWithPosts, out List<Guid> PostList)
        {
            Dictionary<Guid, Component2D> result = new Dictionary<Guid, Component2D>();
            PostList = new List<Guid>();

            //Gets the Relative Post Locations as determined by the DesignTab's Panel.
            foreach (PostInformation item in ItemWithPosts.PostLocations)
            {
                if (!PostList.Contains(item.PostID)) PostList.Add(item.PostID);
            }

            foreach (Guid id in PostList)
            {
                List<Component2D> copi = GetDependentItemsForPostID(dt, id);
                foreach (Component2D item in copi)
                {
                    if (!result.ContainsKey(item.ID)) result.Add(item.ID, item);
                }
            }

            return result;
        }

        /// <summary>
        /// This overload fills and returns the caller's depsDictionary itself, because result
        /// refers to the same object, so entries accumulate across calls. ItemWithPosts is skipped
        /// so that it is never listed as its own dependent.
        /// </summary>
        public static Dictionary<Guid, Component2D> GetAllDependentsForPosts(DesignTab dt, Component2D ItemWithPosts, Dictionary<Guid, Component2D> depsDictionary, out bool SharesPostWithRoofWithPostHoles)
        {
            Dictionary<Guid, Component2D> result = depsDictionary;
            List<Guid> guids;
            SharesPostWithRoofWithPostHoles = false;
            guids = new List<Guid>();

            //Gets the Relative Post Locations as determined by the DesignTab's Panel.
            foreach (PostInformation item in ItemWithPosts.PostLocations)
            {
                if (!guids.Contains(item.PostID)) guids.Add(item.PostID);
            }

            foreach (Guid id in guids)
            {
                List<Component2D> dependentItems = GetDependentItemsForPostID(dt, id);

                foreach (Component2D item in dependentItems)
                {
                    if (item.ID == ItemWithPosts.ID) continue;

                    //Check if the Item is a Cantilevered Roof or Canopy and if the RoofsWithPostHoles list does not contain the Component2D
                    Component2D depRoof = GetComponent2DFromID(dt, item.ID);
                    // The flag turns true when any dependent other than ItemWithPosts has a Family
                    // containing CANOPIES or ROOFS and a FileName absent from RoofsWithPostHoles.
                    // Once true, it stays true for the rest of the call.
                    bool isCantilever = depRoof.Family.ToUpper().Contains("CANOPIES") ? true : false;
                    bool isRoof = depRoof.Family.ToUpper().Contains("ROOFS") ? true : false;
                    if ((isCantilever || isRoof) && !ComponentDataDictionary.Instance.RoofsWithPostHoles.Contains(item.FileName)) SharesPostWithRoofWithPostHoles = true;

                    // IDs that are already present are left as they are, so entries passed in by
                    // the caller are never replaced.
                    if (!result.ContainsKey(item.ID)) result.Add(item.ID, item);
                }
            }

            return result;
        }

        /// <summary>
        /// Blanks PostOverrideColor on every post entry in the given components that refers to
        /// post2D. Other post entries and the post's own ColorOverrides are left unchanged.
        /// </summary>
        public static void ClearPostColorOverride(Component2D post2D, Dictionary<Guid, Component2D> ComponentList)
        {
            foreach (KeyValuePair<Guid, Component2D> kvp in ComponentList)
            {
                foreach (PostInformation item in kvp.Value.PostLocations)
                {
                    if (item.PostID == post2D.ID) item.PostOverrideColor = string.Empty;
                }
            }
        }

        public static void ClearPostColorOverride(DesignTab dt, List<Guid> postIDs, Dictionary<Guid, Component2D> ComponentList)
        {
            // Unlike the other overloads, this one also clears each post component's own
            // ColorOverrides, skipping IDs that have no component on the panel.
            foreach (Guid iD in postIDs)
            {
                Component2D temp = GetComponent2DFromID(dt, iD);
                if (temp != null) temp.ColorOverrides.Clear();
            }

            foreach (KeyValuePair<Guid, Component2D> kvp in ComponentList)
            {
                foreach (var item in kvp.Value.PostLocations)
                {
                    if (postIDs.Contains(item.PostID)) item.PostOverrideColor = string.Empty;
                }
            }
        }

        public static void ClearPostColorOverride(DesignTab dt, Component2D dependentcomponent)
        {
            List<Guid> postLocations = new List<Guid>();
            // Dependents come from the first GetAllDependentsForPosts overload. Only post entries
            // that point at one of dependentcomponent's own posts are cleared, so a dependent's
            // other posts keep their colors.
            Dictionary<Guid, Component2D> completeList = GetAllDependentsForPosts(dt, dependentcomponent, out postLocations);
            foreach (KeyValuePair<Guid, Component2D> item in completeList)
            {
                foreach (PostInformation post in item.Value.PostLocations)
                {
                    if (postLocations.Contains(post.PostID)) post.PostOverrideColor = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the Component2D from the Given Panel with the corresponding ID
        /// </summary>
        /// <param name="DesignPanel"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Component2D GetComponent2DFromID(PanelControl2D DesignPanel, Guid id)
        {
            if (DesignPanel != null && DesignPanel.Children.Count > 0)
            {
                IEnumerable<Component2D> Components = DesignPanel.Children.Cast<UIElement>().Where(comp => comp is Component2D && (comp as Component2D).ID == id).Select(comp => comp as Component2D);
                // DefaultIfEmpty turns an empty match into a single null element, so First never
                // throws on an unknown ID and null means no component has that ID. With duplicate
                // IDs, the first child in panel order wins.
                Components = Components.DefaultIfEmpty();

                if (Components.First() != null)
                {
                    return Components.First();
                }
                else return null;
            }
            else return null;
        }

        /// <summary>
        /// Performs the same lookup as the PanelControl2D overload, reached through the tab's
        /// DesignPanel, and returns null for a null tab or an empty panel.
        /// </summary>
        public static Component2D GetComponent2DFromID(DesignTab dt, Guid id)
        {
            if (dt != null && dt.DesignPanel.Children.Count > 0)
            {
                IEnumerable<Component2D> Components = dt.DesignPanel.Children.Cast<UIElement>().Where(comp => comp is Component2D && (comp as Component2D).ID == id).Select(comp => comp as Component2D);
                Components = Components.DefaultIfEmpty();

                if (Components.First() != null)
                {
                    return Components.First();
                }
                else return null;
            }
            else return null;
        }
        #endregion
        public static Component3D GetComponent3DFromID(DesignTab dt, Guid id)
        {
            // Searches the tab's 3D viewport children the same way, returning null when the
            // viewport is empty or holds no Component3D with that ID.
            if (dt._quavivanViewport3D.Children.Count > 0)
            {
                IEnumerable<Component3D> Components = dt._quavivanViewport3D.Children.Where(comp => comp is Component3D && (comp as Component3D).ID == id).Select(comp => comp as Component3D);
                Components = Components.DefaultIfEmpty();

                if (Components.First() != null)
                {
                    return Components.First();
                }
                else return null;
            }
            else return null;
        }
    }
}
