/*
 * Adds components to a design tab and deletes them, keeping the 2D design panel, the 3D viewport,
 * deck filler links, post dependency lists and the tab's surface-mount hardware tally in step.
 * DeleteComponentByGUID is the core: it removes one component's 2D element and 3D model, then
 * cascades to deck fillers, attachments and posts left with no dependents by calling itself again.
 * The selection, batch, filler and all-posts deletions all route through it. AddComponent picks
 * the active mount, adds footing hardware to the tally, places the element in the panel, loads its
 * 3D file and queues color-count and structure refreshes. The rest reads custom component data
 * from XML and manages filler recoloring and the filler swap box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Deletes the top and bottom filler of every mate point in the given deck list and strips
        /// each filler ID from the dependent lists of all decks. The IDs are returned in visiting
        /// order, top before bottom per mate point. Deletion passes userReqDeletion false, so the
        /// user-deletable and post guards for user requests are skipped. A repeated ID is listed
        /// twice, but its second delete finds no 2D component and returns at once.
        /// </summary>
        public static List<Guid> EraseFillers(List<MatePoint> SelectedDeck, PanelControl2D panelControl2D)
        {
            List<Guid> FillerList = new();
            DesignTab dt = panelControl2D.ParentTab;
            foreach (MatePoint mp in SelectedDeck)
            {
                if (mp.TopFillerID != default(Guid))
                {
                    FillerList.Add(mp.TopFillerID);
                    DeleteComponentByGUID(dt, mp.TopFillerID, false, true);
                    List<Guid> TempList = new() { mp.TopFillerID };
                    // Only decks with a non-empty dependent list are touched, so decks that never
                    // referenced this filler are skipped.
                    DeleteSpecificFillers(dt, TempList);
                }
                if (mp.BottomFillerID != default(Guid))
                {
                    FillerList.Add(mp.BottomFillerID);
                    DeleteComponentByGUID(dt, mp.BottomFillerID, false, true);
                    List<Guid> TempList = new() { mp.BottomFillerID };
                    DeleteSpecificFillers(dt, TempList);
                }
            }
            return FillerList;
        }//End EraseFillers
        /// <summary>
        /// Recolors each listed filler's 3D model with the tab's current color scheme. Unlike
        /// RecolorFiller, it does not first check that the filler is still in the panel.
        /// </summary>
        public static void RecolorFillers(DesignTab dt, List<Guid> FillersToSwap)
        {
            foreach (Guid guid in FillersToSwap)
            {
                Component3D c = GetComponent3DFromID(dt, guid);
                Component2D c2 = GetComponent2DFromID(dt, guid);
                RecolorComponentUsingScheme(dt, c, dt.KCD_Data.ColorScheme);
            }
        }//End RecolorFillers

        /// <summary>
        /// Recolors the filler's 3D model only when its 2D element is found, so an ID for a part
        /// not on the panel does nothing.
        /// </summary>
        public static void RecolorFiller(DesignTab dt, Guid fillerID)
        {
            //if 2D exists then it is in panel...else nothing
            if (GetComponent2DFromID(dt, fillerID) != null)
            {
                Component3D c = GetComponent3DFromID(dt, fillerID);
                Component2D c2 = GetComponent2DFromID(dt, fillerID);
                RecolorComponentUsingScheme(dt, c, dt.KCD_Data.ColorScheme);
            }
        }//End RecolorFiller

        /// <summary>
        /// Enables the filler swap combo box only when exactly one item is selected in the 3D
        /// viewport, that item is a Component3D, and its 2D counterpart's family is FILLERS,
        /// compared case-insensitively. In that case the box is refilled with the swap options
        /// FillerManager gives for the part's file name and the tab's system type. In every other
        /// case the box is disabled, but its old items are not cleared.
        /// </summary>
        public static void UpdateSwitchFiller(DesignTab dt)
        {
            bool enabled = false;
            if (dt._quavivanViewport3D.SelectedComponents.Count() == 1)
            {
                if (dt._quavivanViewport3D.SelectedComponents.First() is Component3D)
                {
                    Component3D c = dt._quavivanViewport3D.SelectedComponents.First() as Component3D;
                    // The 2D counterpart is used without a null check, so the selected 3D item
                    // must have a matching 2D element on the panel.
                    Component2D c2 = GetComponent2DFromID(dt, c.ID);
                    if (c2.Family.ToUpper() == "FILLERS")
                    {
                        enabled = true;
                        dt.cbSwitchFiller.Items.Clear();
                        var Swaps = FillerManager.Instance.GetSwapsForComponent(c2.FileName, dt.KCD_Data.SystemType);
                        foreach (string s in Swaps)
                        {
                            dt.cbSwitchFiller.Items.Add(s);
                        }
                    }
                }
            }
            dt.cbSwitchFiller.IsEnabled = enabled;
        }//End UpdateSwitchFiller

        /// <summary>
        /// Collapses every Expander child of the override panel and leaves other child types as
        /// they are. Nothing here makes an Expander visible again.
        /// </summary>
        public static void FilterColorOverridePanel(DesignTab dt)
        {
            foreach (UIElement e in dt.OverridePanel.Children)
            {
                if (e is Expander)
                {
                    (e as Expander).Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Builds a map of custom component data keyed by Filename from CustomData.xml under the
        /// window's support path, one entry per child of the root element. When a Filename repeats,
        /// the first entry is kept and the repeat is only written to the console. A missing file
        /// gives an empty map. Any exception gives back what was parsed up to that point; for
        /// example, a missing Sides attribute makes the int cast throw, and a missing Filename
        /// makes the key lookup throw.
        /// </summary>
        public static Dictionary<string, PlayDesignerData.CustomComponentData> GetCustomDataFromXML(MainWindow mw, bool timeresults)
        {
            // The path is plain concatenation, so SupportPath must already end with a path
            // separator.
            var FileName = $"{mw.SupportPath}CustomData.xml";
            Dictionary<string, PlayDesignerData.CustomComponentData> dct = new();
            if (System.IO.File.Exists(FileName))
            {
                try
                {
                    XDocument doc = XDocument.Load(FileName);
                    foreach (XElement element in doc.Root.Elements())
                    {
                        PlayDesignerData.CustomComponentData custComp = new()
                        {
                            Filename = (string)element.Attribute("Filename"),
                            Name = (string)element.Attribute("Name"),
                            Sides = (int)element.Attribute("Sides"),
                            Open = (bool)element.Attribute("Open")
                        };
                        if (!dct.ContainsKey(custComp.Filename)) dct.Add(custComp.Filename, custComp); else Console.WriteLine($"The key {custComp.Filename} is already in the Custom Item Dictionary.");
                    }
                    return dct;
                }
                catch
                {
                    return dct;
                }
            }
            else
                return dct;
        }

        /// <summary>
        /// Deletes the panel's current selection only while the design lock is Open; otherwise it
        /// does nothing. After the deletes, the colors, structure and color warning are refreshed.
        /// </summary>
        public static void DeleteSelectedComponents(DesignTab dt, bool userRequestedDeletion)
        {
            if (dt.DesignLock == PlayDesignerData.LockState.Open)
            {
                List<Guid> IDs = dt.DesignPanel.SelectedComponentGuids;
                DeleteComponentsByGUID(dt, IDs, userRequestedDeletion, false);
                // The 3D rebuild runs only when the 2D-mode button is shown. The colors panel is
                // repopulated only when the tab is not in 2D mode.
                if (dt.btn2DMode.Visibility != Visibility.Collapsed)
                {
                    ClearAndCreateGroundPlane(dt, dt.GroundPlaneOffset);
                    UpdateAll3DComponents(dt);
                    if (!dt.Mode2D) dt.PopulateColorsPanel(dt.KCDOpen, true, true);
                }
                UpdateColorCounts(dt);
                RefreshStructure(dt, false, true);
                dt.ColorWarning(dt, false, true);
            }
        }

        /// <summary>
        /// Removes each given filler ID from the DependentComponents list of every deck on the
        /// panel. Family is matched case-insensitively, and decks with empty lists are skipped.
        /// </summary>
        public static void DeleteSpecificFillers(DesignTab dt, List<Guid> fillersToDelete)
        {
            var stuff = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).DependentComponents.Count > 0) && (child as Component2D).Family.ToUpper() == "DECKS").Select(child => child as Component2D);
            foreach (Component2D decks in stuff)
            {
                foreach (Guid id in fillersToDelete)
                {
                    decks.DependentComponents.Remove(id);
                }
            }
        }

        /// <summary>
        /// Deletes one component by ID. The default Guid, an ID not on the panel and attachment
        /// components are ignored. Deletion then cascades to deck fillers, attachments and posts by
        /// calling this method again with userReqDeletion false, and the shared refresh steps at
        /// the end run once per call, nested calls included. The updateStructure argument is not
        /// read here.
        /// </summary>
        public static void DeleteComponentByGUID(DesignTab dt, Guid guid, bool userReqDeletion, bool updateStructure)
        {
            if (guid!=default)
            {
                List<string> PostReview = new() { "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP" };
                Component2D component2D = GetComponent2DFromID(dt, guid);
                if (component2D == null || component2D.IsAttachment) return;
                // For user requests only, a part flagged as not user-deletable is kept.
                if (userReqDeletion && !component2D.IsUserDeletable) return;
                bool dependentPostsExist = DependentPostsForGuid(dt, guid);
                // For user requests, a revolution post, matched exactly in either listed family,
                // is kept while dependent posts exist.
                if (userReqDeletion && PostReview.Contains(component2D.Family.ToUpper())&dependentPostsExist) return;
                // This guard applies to every request, user or not. Contains is case-sensitive
                // here, so only a family holding uppercase "POST" is matched.
                if (dependentPostsExist && component2D.Family.Contains("POST")) return;
                // Post caps are never tallied in the surface mount hardware, so they are not
                // removed from it either. Every other part is removed from the tally when it is
                // surface mount itself, as only such parts were added to it.
                if (component2D.Family.ToUpper()!="POST CAPS" && component2D.ActiveMount == PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT)
                {
                    RemoveFromSurfaceMountDictionary(dt, component2D);
                }
                // The component leaves the selection list before the panel, so no selection entry
                // points to a removed element.
                if (dt.DesignPanel.SelectedComponent2DList.Contains(component2D))
                {
                    dt.DesignPanel.SelectedComponent2DList.Remove(component2D);
                }
                dt.DesignPanel.Children.Remove(component2D);
                Component3D component3D = GetComponent3DFromID(dt, guid);
                dt._quavivanViewport3D.DeleteComponent3D(component3D);
                //Reset the colors count
                RefreshDesignTabColorOverrideCount(dt);
                if (dt.IsComponentObsoleteFromFilename(component2D.FileName))
                {
                    dt.MainWindow.obsoleteCount--;
                }
                // A null Revision is filled from the component data dictionary before use. Any
                // revision containing '(' counts as revised, so the window's revised counter drops
                // by one.
                component2D.Revision = component2D.Revision ?? ComponentDataDictionary.Instance[component2D.FileName].Revision;
                if (component2D.Revision.Contains('('))
                {
                    dt.MainWindow.revisedCount--;
                }
                // Deleting a deck also deletes the bottom and then the top filler of each of its
                // mate points. Those fillers are then cleared from the mate points of every deck
                // still on the panel. The deleted deck has already left Children, so only the
                // remaining decks are scanned.
                if (component2D.Family.ToUpper() == "DECKS")
                {
                    List<Guid> fillersToDelete = new();
                    foreach (MatePoint mp in component2D.MatePoints)
                    {
                        if (mp.BottomFillerID != default(Guid))
                        {
                            fillersToDelete.Add(mp.BottomFillerID);
                            DeleteComponentByGUID(dt, mp.BottomFillerID, false, true);
                            List<Guid> TempList = new() { mp.BottomFillerID };
                            DeleteSpecificFillers(dt, TempList);
                        }
                        if (mp.TopFillerID != default(Guid))
                        {
                            fillersToDelete.Add(mp.TopFillerID);
                            DeleteComponentByGUID(dt, mp.TopFillerID, false, true);
                            List<Guid> TempList = new() { mp.TopFillerID };
                            DeleteSpecificFillers(dt, TempList);
                        }
                    }
                    if (fillersToDelete.Count > 0)
                    {
                        var stuff = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).Family.ToUpper() == "DECKS")).Select(child => child as Component2D);
                        foreach (Component2D decks in stuff)
                        {
                            foreach (MatePoint mp in decks.MatePoints)
                            {
                                // A filler shared by two decks is cleared on both, so no deck
                                // keeps a link to a deleted filler.
                                if (mp.TopFillerID != default(Guid) && fillersToDelete.Contains(mp.TopFillerID)) mp.TopFillerID = default(Guid);
                                if (mp.BottomFillerID != default(Guid) && fillersToDelete.Contains(mp.BottomFillerID)) mp.BottomFillerID = default(Guid);
                            }
                        }
                    }
                }
                // Each attachment is removed in 2D and 3D. Every remaining component's attachment
                // point that held the same ID is reset to the default Guid.
                if (component2D.HasAttachments)
                {
                    foreach (AttachmentPoint ap in component2D.AttachmentPoints)
                    {
                        Component2D attachmentComponent = GetComponent2DFromID(dt, ap.ID);
                        dt.DesignPanel.Children.Remove(attachmentComponent);
                        dt._quavivanViewport3D.DeleteComponent3D(GetComponent3DFromID(dt, ap.ID));
                        // A component with two points holding this ID is added to the list twice.
                        // Resetting the ID twice has no further effect.
                        var stuff = dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).HasAttachments)).Select(child => child as Component2D);
                        List<Guid> IDs = new();
                        foreach (Component2D decks in stuff)
                        {
                            foreach (AttachmentPoint apt in decks.AttachmentPoints)
                            {
                                if (apt.ID == ap.ID) IDs.Add(decks.ID);
                            }
                        }
                        foreach (Guid g in IDs)
                        {
                            Component2D c2d = GetComponent2DFromID(dt, g);
                            foreach (AttachmentPoint crec in c2d.AttachmentPoints)
                            {
                                if (crec.ID == ap.ID)
                                {
                                    crec.ID = default;
                                }
                            }
                        }
                    }
                    // Posts under this component lose it as a dependent. A post with exactly one
                    // dependent has its list emptied outright.
                    if (component2D.PostLocations.Count>0)
                    {
                        foreach (PostInformation p in component2D.PostLocations)
                        {
                            if (p.PostID != default(Guid))
                            {
                                Component2D c2d = GetComponent2DFromID(dt, p.PostID);
                                if (c2d != null)
                                {
                                    if (c2d.DependentComponents.Count == 1) c2d.DependentComponents.Clear();
                                    else
                                    {
                                        if (c2d.DependentComponents.Contains(component2D.ID)) c2d.DependentComponents.Remove(component2D.ID);
                                    }
                                }
                            }
                        }
                    }
                }
                if (!component2D.IsAttachment)
                {
                    // Each post this component stood on loses it as a dependent. A post left with
                    // no dependents is deleted through this same method, except for the POST
                    // INSERTABLE family. A post that still has dependents gets its height
                    // recomputed for its own system type.
                    foreach (PostInformation p in component2D.PostLocations)
                    {
                        if (p.HasPost)
                        {
                            try
                            {
                                Component2D c2D = GetComponent2DFromID(dt, p.PostID);
                                if (c2D != null)
                                {
                                    c2D.DependentComponents.Remove(component2D.ID);
                                    if (c2D.DependentComponents.Count == 0)
                                    {
                                        // userReqDeletion is false here, so only the guards for
                                        // non-user requests apply; the post guard above can still
                                        // keep the post.
                                        if (c2D.Family.ToUpper() != "POST INSERTABLE") DeleteComponentByGUID(dt, c2D.ID, false, false);
                                    }
                                    else
                                    {
                                        {
                                            dt.DesignPanel.UpdatePostHeight(p, c2D.SystemType, string.Empty);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // Any exception while handling one post is logged, and the loop
                                // goes on with the next post location.
                                Console.WriteLine("One of the dependent component's posts cannot be found.");
                            }
                        }
                    }
                }
                // Handles revolution post locations the same way, but the height is always updated
                // with the "RV5" system type. Posts left without dependents are deleted with no
                // family exemption.
                foreach (PostInformation p in component2D.RVPostLocations)
                {
                    if (p.HasPost)
                    {
                        try
                        {
                            Component2D c2D = GetComponent2DFromID(dt, p.PostID);
                            if (c2D != null)
                            {
                                c2D.DependentComponents.Remove(component2D.ID);
                                if (c2D.DependentComponents.Count == 0)
                                {
                                    DeleteComponentByGUID(dt, c2D.ID, false, false);
                                }
                                else
                                {
                                    {
                                        dt.DesignPanel.UpdatePostHeight(p, "RV5", string.Empty);
                                    }
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            Console.WriteLine(x.Message);
                        }
                    }
                }
                Errors.Instance.DisplayErrors();
                CleanupOrphanPostCaps(dt, true, false, false);
                if (dt.MainWindow.ShowPostMarkers) RefreshAllPostHeightMarkers(dt);
                // Once the panel is empty, the remembered camera is dropped, so the next view is
                // not restored from an empty design.
                if (dt.DesignPanel.Children.Count == 0) dt.RememberMyCamera = false;
                // With the viewport popup open, all parts are recolored and the ground plane is
                // rebuilt to match the smaller design.
                if (dt.ViewPortPopup)
                {
                    RecolorAllUsingScheme(dt, dt.KCD_Data.ColorScheme);
                    ClearAndCreateGroundPlane(dt, dt.GroundPlaneOffset);
                }
            }
        }

        public static void DeleteComponentsByGUID(DesignTab dt, IEnumerable<Guid> guids, bool userRequestedDeletion, bool updateStructure)
        {
            // The IDs are copied first, so the loop runs over a fixed list even when the deletes
            // change the collection the IDs came from.
            List<Guid> fillerList = guids.ToList();
            foreach (Guid guid in fillerList)
            {
                DeleteComponentByGUID(dt, guid, userRequestedDeletion, updateStructure);
            }
        }

        /// <summary>
        /// Deletes every post whose family is exactly POSTS and every post whose family contains
        /// "POSTS - REVOLUTION", both matched case-insensitively. Each post's surface-mount tally
        /// entry is removed before its delete call.
        /// </summary>
        public static void DeleteAllPosts(DesignTab dt)
        {
            List<Component2D> PostsToDelete = new();
            List<Component2D> ComponentsToDelete = new();
            foreach (UIElement element in dt.DesignPanel.Children)
            {
                if (element is Component2D)
                {
                    Component2D component = element as Component2D;
                    if (component.Family.ToUpper() == "POSTS") PostsToDelete.Add(component);
                    else if (component.Family.ToUpper().Contains("POSTS - REVOLUTION")) ComponentsToDelete.Add(component);
                }
            }
            // The ID lists are copied with ToList before any delete, because each delete removes
            // elements from Children, the collection these queries read.
            IEnumerable<Guid> postGuids = dt.DesignPanel.Children.Cast<UIElement>().Where(element => element is Component2D && (element as Component2D).Family.ToUpper() == "POSTS").Select(element => (element as Component2D).ID);
            List<Guid> postGuidList = postGuids.ToList();
            IEnumerable<Guid> revPostGuids = dt.DesignPanel.Children.Cast<UIElement>().Where(element => element is Component2D && (element as Component2D).Family.ToUpper().Contains("POSTS - REVOLUTION")).Select(element => (element as Component2D).ID);
            List<Guid> revpostGuidList = revPostGuids.ToList();
            foreach (Guid guid in postGuidList)
            {
                Component2D component2D = GetComponent2DFromID(dt, guid);
                RemoveFromSurfaceMountDictionary(dt, component2D);
                DeleteComponentByGUID(dt, guid, false, false);
            }
            foreach (Guid guid in revpostGuidList)
            {
                Component2D component2D = GetComponent2DFromID(dt, guid);
                RemoveFromSurfaceMountDictionary(dt, component2D);
                DeleteComponentByGUID(dt, guid, false, false);
            }
        }

        /// <summary>
        /// Rebuilds the override list from scratch: for each 2D component with at least one color
        /// override, its 3D counterpart is added.
        /// </summary>
        public static void RefreshDesignTabColorOverrideCount(DesignTab dt) //Recount color overrides
        {
            dt.ComponentsWithColorOverrides.Clear();
            foreach (var child in dt.DesignPanel.Children)
            {
                if (child is Component2D)
                {
                    Component2D c = child as Component2D;
                    if (c.ColorOverrides.Count > 0) dt.ComponentsWithColorOverrides.Add(GetComponent3DFromID(dt, c.ID));
                }
            }//End foreach
        }

        /// <summary>
        /// Adds the component on the layer that LayerManager reports as current.
        /// </summary>
        public static bool AddComponent(DesignTab dt, Component2D component2D)
        {
            return AddComponent(dt, component2D, LayerManager.Instance.CurrentLayer);
        }

        /// <summary>
        /// Adds a component to the panel and the 3D viewport. It returns false only when the 3D
        /// load path throws; the 2D element stays on the panel in that case. While the tab is
        /// loading, both mount passes are skipped, so the component keeps the ActiveMount it
        /// already had.
        /// </summary>
        public static bool AddComponent(DesignTab dt, Component2D component2D, int layer)
        {
            #region Proof Of Concept
            string family = component2D.Family.ToUpper();
            if (!dt.Loading)
            {
                // A part gets surface mount only when its design height is a whole multiple of 12.
                // For example, 48 qualifies and 54 does not. A part made for one mount only always
                // gets that mount, as below and in the right-click toggle, so the tally matches it.
                if (dt.KCD_Data.MountingType.ToUpper()=="SURFACE_MOUNT" && (component2D.MountingType.ToUpper()=="ANY" || component2D.MountingType.ToUpper() =="SURFACE_MOUNT") && (component2D.DesignHeight % 12==0))
                {
                    component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                }
                else if ((dt.KCD_Data.MountingType.ToUpper() == "IN_GROUND" && component2D.MountingType.ToUpper() == "ANY") || component2D.MountingType.ToUpper() == "IN_GROUND")
                {
                    // When no branch matches, ActiveMount is left as it was. For example, with a
                    // SURFACE_MOUNT tab, an ANY part and a height of 54, the first test fails on
                    // 54 % 12 = 6, and the other two fail on the mounting types.
                    component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                }
                else if (component2D.MountingType.ToUpper() == "SURFACE_MOUNT")
                {
                    component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                }
            }
            #endregion
            // Builds a per-component tally of footing hardware keyed by part number and merges it
            // into the tab's SurfaceMountDictionary, recording this component as a dependent of
            // each part.
            if (component2D.ActiveMount == PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT)
            {
                Dictionary<string, SurfaceMountType> dct = new();
                foreach (FootingPoint fp in component2D.FootingPoints)
                {
                    SurfaceMountType type = new()
                    {
                        PartNumber = fp.SM_PartNumber,
                        SystemType = component2D.SystemType,
                        Description = fp.SM_Description,
                        Dependents = new Dictionary<Guid, string> { { component2D.ID, component2D.ComponentName } }
                    };
                    type.Quantity = Convert.ToInt32(fp.SM_Qty);
                    // Qty is copied from the quantity only for EFO footings. For other footings,
                    // the first entry's Qty is whatever SurfaceMountType starts with, and only
                    // later duplicates add to it.
                    if (fp.FootingType=="EFO") type.Qty = (double)type.Quantity;
                    // A real part with zero quantity counts as one; the "None" part number keeps
                    // zero and is skipped below.
                    if (type.Quantity == 0 && type.PartNumber != "None") type.Quantity = 1;

                    if (!dct.ContainsKey(type.PartNumber)) dct.Add(fp.SM_PartNumber, type);
                    else
                    {
                        // A repeated part number adds its quantity to the existing Qty. For
                        // example, two EFO footings of one part with quantities 2 and 3 give Qty
                        // 5, and Quantity becomes 5 in the merge below.
                        dct[fp.SM_PartNumber].Qty += type.Quantity;
                        if (!dct[fp.SM_PartNumber].Dependents.ContainsKey(component2D.ID)) dct[fp.SM_PartNumber].Dependents.Add(component2D.ID, component2D.ComponentName);
                    }
                }
                foreach (KeyValuePair<string, SurfaceMountType> kvp in dct)
                {
                    if (kvp.Key.ToString() == "None") continue;
                    // Quantity is reset from the summed Qty, and the cast truncates any fraction.
                    kvp.Value.Quantity = (int)kvp.Value.Qty;
                    // A new part number stores this same object, whose Dependents already holds
                    // the component, so the dependent checks add nothing then. For an existing
                    // part, only Qty grows and this component is added as a dependent.
                    if (!dt.SurfaceMountDictionary.ContainsKey(kvp.Key))
                    {
                        dt.SurfaceMountDictionary.Add(kvp.Key, kvp.Value);
                        if (!dt.SurfaceMountDictionary[kvp.Key].Dependents.ContainsKey(kvp.Value.Dependents.First().Key)) dt.SurfaceMountDictionary[kvp.Key].Dependents.Add(kvp.Value.Dependents.First().Key, kvp.Value.Dependents.First().Value);
                    }
                    else dt.SurfaceMountDictionary[kvp.Key].Qty += kvp.Value.Qty;
                    if (!dt.SurfaceMountDictionary[kvp.Key].Dependents.ContainsKey(kvp.Value.Dependents.First().Key)) dt.SurfaceMountDictionary[kvp.Key].Dependents.Add(kvp.Value.Dependents.First().Key, kvp.Value.Dependents.First().Value);
                }
            }
            #region Proof Of Concept
            component2D.Layer = layer;
            // Second mount pass; it runs after the tally, so it cannot change the hardware added
            // above. For a tab mounting type other than the two cases, the switch leaves the first
            // pass's choice.
            if (!dt.Loading)
            {
                switch (dt.KCD_Data.MountingType.ToUpper())
                {
                    case "SURFACE_MOUNT":
                        if ((component2D.MountingType.ToUpper() == "ANY" || component2D.MountingType.ToUpper() == "SURFACE_MOUNT") && component2D.DesignHeight % 12 == 0) component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                        else
                        {
                            if (component2D.MountingType.ToUpper() == "IN_GROUND") component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                            else if (component2D.MountingType.ToUpper() == "SURFACE_MOUNT") component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                        }
                        break;
                    case "IN_GROUND":
                        if (component2D.MountingType.ToUpper() == "ANY" || component2D.MountingType.ToUpper() == "IN_GROUND") component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                        else
                        {
                            if (component2D.MountingType.ToUpper() == "IN_GROUND") component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                            else if (component2D.MountingType.ToUpper() == "SURFACE_MOUNT") component2D.ActiveMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                        }
                        break;
                }
            }
            #endregion
            //check if panel contains it first...contains by reference.
            if (!dt.DesignPanel.Children.Contains(component2D))
            {
                // DesignTab is set only on first insertion; the reference test keeps a re-added
                // component from being inserted twice.
                component2D.DesignTab = dt;

                dt.DesignPanel.Children.Add(component2D);

                // The design height is used as Z order, so a taller part draws over a lower one
                // where they overlap.
                Panel.SetZIndex(component2D, component2D.DesignHeight);
            }
            try
            {
                // The 3D file sits at Family\FileName\FileName-3D.xaml under the library path. For
                // example, family DECKS and file D1 give LibraryPath + "DECKS\D1\D1-3D.xaml".
                string FileName = dt.LibraryPath + $@"{component2D.Family}\{component2D.FileName}\{component2D.FileName}" + "-3D.xaml";
                if (System.IO.File.Exists(FileName))
                {
                    dt._quavivanViewport3D.Load3DComponent(component2D.ID, FileName, Get3DMatrixForComponent(dt.HeightModifier, component2D));
                }
                else
                {
                    CheckUpdateComponent(dt, component2D, component2D.Family, component2D.FileName);
                }
                // Fillers are recolored once their 3D model exists, so they follow the tab's
                // scheme.
                if (family == "FILLERS") RecolorFiller(dt, component2D.ID);
                component2D.UpdateLayout();
                // The color count and structure refreshes are handed to QueFunction under fixed
                // names with the window's FCLimit, rather than run inline.
                var QedFunction1 = (new Action(() =>
                {
                    UpdateColorCounts(dt);
                }));
                dt.QueFunction("UpdateColorCounts", QedFunction1, dt.MainWindow.FCLimit);
                var QedFunction2 = (new Action(() =>
                {
                    RefreshStructure(dt, false, true);
                }));
                dt.QueFunction("RefreshStructure(false, true)", QedFunction2, dt.MainWindow.FCLimit);
            }
            catch
            {
                string path = dt.LibraryPath + component2D.Family + @"\" + component2D.FileName + @"\";
                int bulk = path.Length * 7;
                MessageWindow mw = new("PlayDesigner XAML 3D Error - File Not Found",
                    $"Part No: {component2D.PartNumber}\r\nID: {component2D.ID}\r\nFilename: {component2D.FileName + "-3D.xaml"}\r\nLocation: {path}", bulk, true);
                mw.ShowDialog();
                UpdateColorCounts(dt);
                RefreshStructure(dt, false, true);
                return false;
            }
            return true;
        }
    }
}
