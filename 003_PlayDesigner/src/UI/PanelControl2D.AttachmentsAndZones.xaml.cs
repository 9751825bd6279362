/*
 * Handles a 2D design canvas's attachments, pointer input, use-zone outlines, selection and height
 * steps. For each attachment point on a deck-mated component, both attachment routines resolve an
 * attachment file, load the attachment, and place and rotate it on this canvas. They also copy its
 * post locations back onto the parent. Mouse events go to the active tool, and the wheel goes to
 * whichever parent view is set. The use-zone routines union matching outline paths from every
 * child component, split the union into one dashed path per figure, and drop nested figures
 * through RemoveHoles. The height routine moves a component in 6-unit steps within the age range
 * and re-checks surface mounting and post heights.
 */
using MathHelper;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Concurrent;

namespace PlayDesigner.UI
{
    public partial class PanelControl2D
    {
        /// <summary>
        /// Rebuilds every attachment of a dependent component, first tearing down the attachments
        /// it already had when DeleteAttachments is set. Being async void, it returns to the caller
        /// at the first await, so later points finish afterwards and the caller cannot wait for
        /// them. Exceptions from the load are caught per point.
        /// </summary>
        public async void UpdateAttachments1(Data_Structures.Component2D dependent, bool DeleteAttachments)
        {
            if (DeleteAttachments)
            {
                // Teardown runs for every point before any rebuild, using the IDs the points still
                // hold from the last build.
                foreach (Data_Structures.AttachmentPoint ap in dependent.AttachmentPoints)
                {
                    // Both lookups use the point's stored attachment ID; either may return null if
                    // no such component exists.
                    Data_Structures.Component2D attachment = DesignTabFunctions.GetComponent2DFromID(ParentTab, ap.ID);
                    Data_Structures.Component3D attachment3D = DesignTabFunctions.GetComponent3DFromID(ParentTab, ap.ID);

                    // Drops the old 3D attachment from the color-override list so a rebuilt one
                    // can be added without a stale entry.
                    if (attachment3D != null && ParentTab.ComponentsWithColorOverrides.Contains(attachment3D))
                        ParentTab.ComponentsWithColorOverrides.Remove(attachment3D);

                    // The 2D attachment is removed from the parent tab's design panel, not from
                    // this control's Children.
                    ParentTab.DesignPanel.Children.Remove(attachment);
                    if (attachment3D != null)
                        ParentTab._quavivanViewport3D.DeleteComponent3D(attachment3D);//remove from viewport.


                    //update any other attachments that might have been using this attachment
                    IEnumerable<Data_Structures.Component2D> components_w_Attachments = from child in this.Children.Cast<UIElement>()
                                                                                        where child is Data_Structures.Component2D && (child as Data_Structures.Component2D).HasAttachments
                                                                                        select child as Data_Structures.Component2D;

                    // Matching IDs are collected first and reset in a second pass. This can
                    // include the dependent itself, since it is a child with attachments whose
                    // point holds ap.ID.
                    List<Guid> modifiedComponents = new List<Guid>();
                    foreach (Data_Structures.Component2D component in components_w_Attachments)
                    {
                        foreach (Data_Structures.AttachmentPoint Attachment in component.AttachmentPoints)
                        {
                            if (Attachment.ID == ap.ID)
                                modifiedComponents.Add(component.ID);
                        }
                    }

                    // Each component that pointed at the removed attachment gets the empty Guid.
                    // UpdateAttachments2's recolor pass skips that ID.
                    foreach (Guid dependentID in modifiedComponents)
                    {
                        Data_Structures.Component2D modifiedComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, dependentID);
                        foreach (Data_Structures.AttachmentPoint Attachment in modifiedComponent.AttachmentPoints)
                        {
                            if (Attachment.ID == ap.ID)
                                Attachment.ID = new Guid();
                        }
                    }
                }
            }

            // Rebuild pass: only deck-mated dependents whose attachment type is not "No
            // Attachment" get attachments; other points are left untouched.
            foreach (Data_Structures.AttachmentPoint ap in dependent.AttachmentPoints)
            {

                if (Utilities.Utilities.IsDeckMated(dependent, this.ParentTab, true) && dependent.AttachmentType != "No Attachment")
                {

                    // The point takes its system type, height, layer and type from the current
                    // design and dependent. The fresh Guid is a placeholder that the loaded
                    // attachment's ID replaces once loading succeeds.
                    ap.SystemType = ParentTab.KCD_Data.SystemType;
                    ap.ID = Guid.NewGuid();

                    ap.Height = dependent.DesignHeight;
                    ap.DependentComponent = dependent.ID;

                    // The point's direction vector becomes an angle stored on the point itself.
                    double VectorAngle = MathHelper.Trigonometry.VectorToAngle(ap.Vector);
                    ap.Angle = VectorAngle;
                    ap.Layer = dependent.Layer;
                    ap.Type = dependent.AttachmentType;

                    // A filename is only calculated when none is set. It is then written back to
                    // the dependent so later rebuilds reuse it.
                    if (ap.Filename == string.Empty)
                    {
                        ap.Filename = DesignTabFunctions.GetAttachmentFilename(ParentTab, ap, dependent);
                        dependent.AttachmentFilename = ap.Filename;
                    }
                    ParentTab.GlobalAttachmentFilename = ap.Filename;

                    try
                    {
                        // Loads the component family on first use and adds it to the library tree,
                        // so the dictionary lookup for Revision below finds an entry.
                        if (!Data_Structures.ComponentDataDictionary.Instance.ContainsKey(ap.Filename))
                        {
                            string loadedFamily = Data_Structures.ComponentDataDictionary.Instance.LoadComponentFamily(ap.Filename);
                            ParentTab.PopulateLibraryTreeItem(loadedFamily);
                        }

                        dependent.AttachmentType = ap.Type;    // If system calculates an attachment type, it must be backported into the dependent piece.
                                                               // Otherwise, the dependent piece may not know to remove a thru-bolted and process a screwed item.

                        Data_Structures.Component2D attachment = await DesignTabFunctions.LoadOrDownloadAttachment(ParentTab, ap.Filename);// in case an older specified attachment has been replaced (so we have the right one)

                        // Looks up the 3D counterpart by the new attachment's ID and registers it
                        // for color overrides once.
                        Data_Structures.Component3D Newattachment3D = DesignTabFunctions.GetComponent3DFromID(ParentTab, attachment.ID);

                        if (Newattachment3D != null && !ParentTab.ComponentsWithColorOverrides.Contains(Newattachment3D))
                            ParentTab.ComponentsWithColorOverrides.Add(Newattachment3D);

                        attachment.Layer = dependent.Layer;
                        attachment.IsAttachment = true;
                        attachment.AttachmentType = dependent.AttachmentType;
                        attachment.DesignHeight = ap.Height;
                        // ZIndex is one above the height so the attachment draws over the
                        // dependent at the same height.
                        attachment.ZIndex = ap.Height + 1;
                        attachment.DependentComponents.Add(ap.DependentComponent);
                        attachment.Revision = Data_Structures.ComponentDataDictionary.Instance[ap.Filename].Revision;

                        // ap.Position is in the dependent's own coordinates. Transforming to this
                        // panel gives the canvas point used for snapping.
                        Point newLocation = dependent.TransformToAncestor(this).Transform(ap.Position);
                        SetComponentsPositionWithSnapping(attachment, newLocation);

                        ap.ID = attachment.ID;  // attachment ID's seem to change - need to store the current attachments ID

                        // A NaN position means snapping produced no location. The attachment is
                        // then left unrotated and not announced as added.
                        if (attachment != null &&
                            !double.IsNaN(attachment.Position.X) &&
                            !double.IsNaN(attachment.Position.Y))
                        {
                            // The snap angle is applied once and then zeroed so a later pass does
                            // not rotate the attachment again.
                            RotateComponent(attachment, attachment.SnapAngle);
                            attachment.SnapAngle = 0;
                            attachment.DesignHeight = dependent.DesignHeight;

                            InvokeComponentAdded(attachment);

                            // Dependents listed in CompsWithFixedPostLocations keep their own
                            // posts and do not inherit the attachment's posts.
                            bool processPosts = true;
                            // force applicable attachments to be attached to parent posts rather than the attachents calculated posts
                            if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName))
                                processPosts = false;

                            if (processPosts && attachment.PostLocations.Count > 0) //  inherit any related post locations
                            {
                                ap.HasPosts = true;
                                // The clear happens once per point that has posts, so with several
                                // such points InherittedPosts ends up holding only the last one's
                                // posts. PostLocations keeps accumulating across points.
                                dependent.InherittedPosts.Clear();//clear out any previously set inherited posts

                                foreach (Data_Structures.PostInformation post in attachment.PostLocations)
                                {
                                    if (!dependent.InherittedPosts.Contains(post))
                                    {
                                        dependent.InherittedPosts.Add(post);

                                        if (!dependent.HasPosts)// if the parent has posts - do not add the inheritted posts to the parents post list - This caused duplicates which confused the panel when positions were adjusted for the parent.
                                        {
                                            // Re-bases the post from the attachment's insertion
                                            // point onto the dependent's. Example: post (50,20),
                                            // attachment insertion (40,10) gives offset (10,10);
                                            // dependent insertion (100,200) gives (110,210).
                                            Point NewPosition = new Point(post.Position.X - attachment.InsertionPoint.X, post.Position.Y - attachment.InsertionPoint.Y);
                                            post.Position = new Point(dependent.InsertionPoint.X + NewPosition.X, dependent.InsertionPoint.Y + NewPosition.Y);
                                            dependent.PostLocations.Add(post);
                                        }
                                    }
                                }
                            }

                            DesignTabFunctions.UpdateGroundColorElements(this.ParentTab);
                            if (ParentTab.btnToggleHeight.IsChecked == true)
                                ParentTab.ModifyToggleTextVisibility(Visibility.Visible);// preserve the toggle visibility size
                        }
                    }
                    catch
                    {
                        // If loading failed before ap.ID took a real component's ID, the
                        // placeholder points at nothing and is reset to the empty Guid.
                        Data_Structures.Errors.Instance.AddError($"Component {ap.Filename} failed to load.  Please update your PlayDesigner Library.");
                        if (DesignTabFunctions.GetComponent2DFromID(ParentTab, ap.ID) == null)
                            ap.ID = new Guid();
                    }
                }
            }
        }


        /// <summary>
        /// Places attachments for one dependent on a given design tab without tearing down old ones
        /// or issuing placeholder IDs. Afterwards it reapplies the tab's global attachment colors.
        /// Like UpdateAttachments1 it is async void, so the recolor pass at the end runs only after
        /// this dependent's awaited loads finish.
        /// </summary>
        public async void UpdateAttachments2(DesignTab designTab, Data_Structures.Component2D dependent)
        {
            // A dependent with no attachments skips both the placement loop and the recolor pass.
            if (!dependent.HasAttachments) return;

            foreach (Data_Structures.AttachmentPoint ap in dependent.AttachmentPoints)
            {
                // Deck-mating is re-evaluated for each point; a failure here skips that point
                // only.
                bool deckMated = Utilities.Utilities.IsDeckMated(dependent, designTab, true);

                if (deckMated && dependent.AttachmentType != "No Attachment")
                {
                    ap.SystemType = designTab.KCD_Data.SystemType;
                    ap.Height = dependent.DesignHeight;
                    ap.DependentComponent = dependent.ID;

                    double VectorAngle = MathHelper.Trigonometry.VectorToAngle(ap.Vector);
                    ap.Angle = VectorAngle;
                    ap.Layer = dependent.Layer;
                    ap.Type = dependent.AttachmentType;

                    // A filename is only calculated when none is set. If the dependent's
                    // attachment type yields no filename, the point falls back to type "Standard"
                    // and tries again.
                    if (ap.Filename == string.Empty)
                    {
                        ap.Filename = DesignTabFunctions.GetAttachmentFilename(designTab, ap, dependent);

                        if (ap.Filename == string.Empty)
                        {
                            ap.Type = "Standard";
                            ap.Filename = DesignTabFunctions.GetAttachmentFilename(designTab, ap, dependent);
                        }
                        dependent.AttachmentFilename = ap.Filename;
                    }
                    designTab.GlobalAttachmentFilename = ap.Filename;

                    try
                    {
                        if (!Data_Structures.ComponentDataDictionary.Instance.ContainsKey(ap.Filename))
                        {
                            string loadedFamily = Data_Structures.ComponentDataDictionary.Instance.LoadComponentFamily(ap.Filename);
                            designTab.PopulateLibraryTreeItem(loadedFamily);
                        }

                        // Runs after the fallback above, so a "Standard" choice becomes the
                        // dependent's attachment type too.
                        dependent.AttachmentType = ap.Type;    // If system calculates an attachment type, it must be backported into the dependent piece.
                                                               // Otherwise, the dependent piece may not know to remove a thru-bolted and process a screwed item.

                        Data_Structures.Component2D attachment = await DesignTabFunctions.LoadOrDownloadAttachment(designTab, ap.Filename);// in case an older specified attachment has been replaced (so we have the right one)

                        attachment.Layer = dependent.Layer;
                        attachment.IsAttachment = true;
                        attachment.AttachmentType = dependent.AttachmentType;
                        attachment.DesignHeight = ap.Height;
                        attachment.ZIndex = ap.Height + 1;
                        attachment.DependentComponents.Add(ap.DependentComponent);
                        attachment.Revision = Data_Structures.ComponentDataDictionary.Instance[ap.Filename].Revision;
                        attachment.DesignTab = designTab;

                        // A color override stored under the dependent's ID is handed to the new
                        // attachment before it is positioned and announced.
                        if ((designTab.GlobalAttachmentColorOverrides != null) && designTab.GlobalAttachmentColorOverrides.ContainsKey(dependent.ID))
                        {
                            attachment.ColorOverrides = designTab.GlobalAttachmentColorOverrides[dependent.ID];
                        }

                        Point newLocation = dependent.TransformToAncestor(this).Transform(ap.Position);
                        SetComponentsPositionWithSnapping(attachment, newLocation);

                        // From here on the point refers to the loaded attachment, so the recolor
                        // pass below can find it by ID.
                        ap.ID = attachment.ID;  // attachment ID's seem to change - need to store the current attachments ID

                        if (attachment != null &&
                            !double.IsNaN(attachment.Position.X) &&
                            !double.IsNaN(attachment.Position.Y))
                        {
                            // The snap angle is applied once and then zeroed so the rotation is
                            // not repeated on the next update.
                            RotateComponent(attachment, attachment.SnapAngle);
                            attachment.SnapAngle = 0;
                            attachment.DesignHeight = dependent.DesignHeight;

                            InvokeComponentAdded(attachment);
                            // Clearing Colored3D marks the tab's 3D coloring as needing to be
                            // applied again after a new attachment is added.
                            designTab.Colored3D = false;

                            bool processPosts = true;
                            // force applicable attachments to be attached to parent posts rather than the attachents calculated posts
                            if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName))
                                processPosts = false;

                            // Same inheritance as UpdateAttachments1. Posts are re-based from the
                            // attachment's insertion point to the dependent's, and are only added
                            // to PostLocations when the dependent has no posts of its own.
                            if (processPosts && attachment.PostLocations.Count > 0) //  inherit any related post locations
                            {
                                ap.HasPosts = true;
                                dependent.InherittedPosts.Clear();//clear out any previously set inherited posts

                                foreach (Data_Structures.PostInformation post in attachment.PostLocations)
                                {
                                    if (!dependent.InherittedPosts.Contains(post))
                                    {
                                        dependent.InherittedPosts.Add(post);

                                        if (!dependent.HasPosts)// if the parent has posts - do not add the inheritted posts to the parents post list - This caused duplicates which confused the panel when positions were adjusted for the parent.
                                        {
                                            Point NewPosition = new Point(post.Position.X - attachment.InsertionPoint.X, post.Position.Y - attachment.InsertionPoint.Y);
                                            post.Position = new Point(dependent.InsertionPoint.X + NewPosition.X, dependent.InsertionPoint.Y + NewPosition.Y);
                                            dependent.PostLocations.Add(post);
                                        }
                                    }
                                }
                            }

                            // Fixed-post dependents have their posts rebuilt right away, except
                            // while the tab is loading. This call passes the panel's _parentTab
                            // rather than the designTab argument.
                            if (!designTab.Loading && ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName))
                            {
                                DesignTabFunctions.RebuildPosts(_parentTab, new List<Component2D> { dependent }, true);
                            }

                            DesignTabFunctions.UpdateGroundColorElements(designTab);

                            if (designTab.btnToggleHeight.IsChecked == true)
                                designTab.ModifyToggleTextVisibility(Visibility.Visible);// preserve the toggle visibility size
                        }
                    }
                    catch
                    {
                        // On failure the point keeps whatever ID it had. Unlike
                        // UpdateAttachments1, nothing is reset here.
                        Data_Structures.Errors.Instance.AddError($"Component {ap.Filename} failed to load.  Please update your PlayDesigner Library.");
                    }
                }
            }

            //set the color overrides used globablly at this moment.
            try
            {
                // Recolor pass over every dependent in the tab's global overrides, not just this
                // one. A null dictionary, or an empty inner dictionary reaching First(), throws
                // into the empty catch and ends the pass.
                if (designTab.GlobalAttachmentColorOverrides.Count > 0)
                {
                    foreach (KeyValuePair<Guid, Dictionary<string, string>> item in designTab.GlobalAttachmentColorOverrides)
                    {
                        Guid dependentID = item.Key;
                        Data_Structures.Component2D denendent2D = DesignTabFunctions.GetComponent2DFromID(designTab, item.Key);

                        Dictionary<string, string> colorsetting = item.Value;

                        // Only the first prefix/color pair of each dependent's override is used.
                        string prefix = colorsetting.First().Key;
                        string color = colorsetting.First().Value;

                        if (denendent2D != null && denendent2D.HasAttachments)
                        {
                            foreach (Data_Structures.AttachmentPoint attachment in denendent2D.AttachmentPoints)
                            {
                                // Points holding the empty Guid have no live attachment and are
                                // skipped.
                                if (attachment.ID != new Guid())
                                {
                                    Data_Structures.Component2D Attachment2D = DesignTabFunctions.GetComponent2DFromID(designTab, attachment.ID);
                                    // Replaces the 2D attachment's overrides with the single pair
                                    // and recolors its 3D counterpart by the same prefix, keeping
                                    // both views in step.
                                    Attachment2D.ColorOverrides = new Dictionary<string, string> { { prefix, color } };

                                    Data_Structures.Component3D attachment3D = DesignTabFunctions.GetComponent3DFromID(designTab, attachment.ID);
                                    DesignTabFunctions.RecolorComponentByPrefix(designTab, attachment3D, prefix, color);
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }
  


        // Needed to add element safety
        void Panel2D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Exceptions thrown by the tool are swallowed here, so a failing tool does not stop
            // the click from being handled.
            try
            {
                if (CurrentTool != null)
                {
                    // Focus is taken before the tool runs so that keyboard input after the click
                    // reaches this panel.
                    this.Focus();
                    CurrentTool.OnMouseDown(this, e);
                }
            }
            catch
            {
            }
        }

        // Needed to add element safety
        void Panel2D_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (CurrentTool != null)
                {
                    CurrentTool.OnMouseUp(this, e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the button handlers, move events are not wrapped, so an exception from the tool's
        /// OnMouseMove reaches the caller.
        /// </summary>
        void Panel2D_MouseMove(object sender, MouseEventArgs e)
        {
            if (CurrentTool != null)
            {
                CurrentTool.OnMouseMove(this, e);
            }
        }

        /// <summary>
        /// Forwards the wheel to the first parent that is set, in the order shown; only one
        /// receives it.
        /// </summary>
        void Panel2D_MouseWheel(object sender, MouseWheelEventArgs e)
        {

            if (OT_ParentTab != null)
            {
                OT_ParentTab.PaperSpace_MouseWheel(sender, e);
            }
            else if (OSPT_ParentTab != null)
            {
                OSPT_ParentTab.OutputSitePlanTab_MouseWheel(sender, e);
            }
            else if (ParentTab != null)
            {
                ParentTab.DesignTab_MouseWheel(sender, e);
            }
            else if (this.SitePlan != null)
            {
                this.SitePlan.Window_MouseWheel(sender, e);
            }

            // Always marked handled, even when no parent is set, so the wheel event stops here.
            e.Handled = true;

        }

        /// <summary>
        /// Runs in the tunneling phase, before child elements see the press.
        /// </summary>
        private void Panel2D_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CurrentTool != null)
            {
                this.Focus();
                CurrentTool.PreviewMouseDown(this, e);
            }
        }

        // Gets our list of composite use zone paths and translates it to the parent - adds it to our canvas
        public void ShowCompositeZone(bool isChecked)
        {
            // Checked adds the merged use-zone outlines, and unchecked removes every child Path
            // tagged "UseZone".
            if (isChecked == true)
            {
                try
                {
                    List<UseZone> Outlines = new List<UseZone>();
                    // The project setting picks ASTM or CSA zones. Passing false for both flags
                    // takes the filtered path through the three-argument overload.
                    if (Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                        Outlines = GetSelectUseZones("ASTM", false, false);
                    else
                        Outlines = GetSelectUseZones("CSA", false, false);

                    foreach (Data_Structures.UseZone utility in Outlines)
                    {
                        // ZIndex -1 draws the outlines beneath the components.
                        Panel.SetZIndex(utility.Path, -1);
                        this.Children.Add(utility.Path);
                    }
                }
                catch (Exception) { }
            }
            else
            {
                try
                {
                    // Iterates from the end so each RemoveAt leaves the indices still to visit
                    // unchanged. A Path child with a null Tag throws here, and the catch ends the
                    // sweep early.
                    for (int index = (this.Children.Count - 1); index >= 0; index--)
                    {
                        if ((this.Children[index] is Path) && (((Path)(this.Children[index])).Tag.ToString() == "UseZone"))
                        {
                            this.Children.RemoveAt(index);
                        }
                    }
                }
                catch { }
            }

        }

        // Overloaded function gets the composite use zone paths for all components from the specified use zone
        // Merges any overlapping use zones and creates a path for each one for proper rendering
        public List<Data_Structures.UseZone> GetSelectUseZones(string useZone)
        {
            // Merges one zone type across all child components into dashed red outline paths,
            // skipping post-insertable families.
            List<Data_Structures.UseZone> finalUseZonePathsList = new List<Data_Structures.UseZone>();
            Path mergedUseZonePath = new Path();

            // Only consulted in the outline test below, which already requires the tag to equal
            // "OUTLINE".
            string[] ModificationZones = { "CZ_ASTM","CZ_CSA", "SLZ_CSA", "SLZ_ASTM", "SWZ_CSA" };

            foreach (UIElement child in this.Children)
            {
                try
                {
                    Data_Structures.Component2D component2D = child as Data_Structures.Component2D;
                    Canvas usc2D;

                    // The component's visual content must be a Canvas; its Path children carry the
                    // zone and outline geometry.
                    if (component2D != null && component2D.Family.ToUpper().Contains("POST INSERTABLE") == false && ((usc2D = component2D.Content as Canvas) != null))
                    {
                        foreach (UIElement usChild in usc2D.Children)
                        {
                            Path path = usChild as Path;

                            if (path != null)
                            {
                                // A path qualifies if its tag contains the zone name, or if its
                                // tag equals "OUTLINE" ignoring case.
                                if ((path.Tag != null) && ((path.Tag.ToString().Contains(useZone)) || ((path.Tag.ToString().ToUpper() == "OUTLINE") && !ModificationZones.Contains(path.Tag.ToString()))))
                                {
                                    // The clone keeps the component's own path geometry unchanged.
                                    // Its render transform is applied first and then the canvas
                                    // Left/Top offset, which puts the shape in panel coordinates.
                                    Geometry pathGeometry = path.Data.Clone();
                                    TranslateTransform translation = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                    pathGeometry.Transform = new MatrixTransform(component2D.RenderTransform.Value * translation.Value);

                                    // Each qualifying shape is unioned into the running geometry,
                                    // so overlapping zones become one region.
                                    CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, mergedUseZonePath.Data, pathGeometry);

                                    mergedUseZonePath.Data = combinedGeometry;
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            // No qualifying path anywhere leaves Data null, and the empty list is returned.
            if (mergedUseZonePath.Data == null)
                return finalUseZonePathsList;

            //creates outlined pathgeometry
            PathGeometry mergedSafetyZoneGeometry = mergedUseZonePath.Data.GetOutlinedPathGeometry();

            // Each closed figure of the outlined union becomes its own path, including inner hole
            // figures, which RemoveHoles then discards.
            foreach (PathFigure figure in mergedSafetyZoneGeometry.Figures)
            {
                Path path = new Path();

                PathGeometry g = new PathGeometry();
                g.Figures.Add(figure);

                path.Data = g;
                path.Tag = "UseZone";

                path.Stroke = System.Windows.Media.Brushes.Red;

                path.StrokeDashArray = new DoubleCollection(new[] { 10.0, 5.0 });
                path.StrokeThickness = 0.5;

                finalUseZonePathsList.Add(new Data_Structures.UseZone(path));
            }

            return RemoveHoles(finalUseZonePathsList);

        }

        // Overloaded function gets the composite use zone paths for all components from the specified use zone
        // Merges any overlapping use zones and creates a path for each one for proper rendering
        public List<Data_Structures.UseZone> GetSelectUseZones(string useZone, bool AllZones, bool CZoverride)
        {
            // Same merge as the one-argument overload with two switches. AllZones takes every
            // matching path from every component, and CZoverride empties the modification-zone
            // list. Strokes are black instead of red.
            List<Data_Structures.UseZone> finalUseZonePathsList = new List<Data_Structures.UseZone>();
            Path mergedUseZonePath = new Path();


            List<string> ModificationZones = new List<string>() { "CZ_ASTM", "CZ_CSA", "SLZ_CSA", "SLZ_ASTM", "SWZ_CSA" };

            if (CZoverride)
                ModificationZones.Clear();

            foreach (UIElement child in this.Children)
            {
                try
                {
                    Data_Structures.Component2D component2D = child as Data_Structures.Component2D;
                    Canvas usc2D;

                    if (component2D != null && ((usc2D = component2D.Content as Canvas) != null))
                    {
                        foreach (UIElement usChild in usc2D.Children)
                        {
                            Path path = usChild as Path;

                            if (path != null)
                            {
                                // The outline test here compares "OUTLINE" case-sensitively,
                                // unlike the one-argument overload.
                                if ((path.Tag != null) && ((path.Tag.ToString().Contains(useZone)) || ((path.Tag.ToString() == "OUTLINE") && !ModificationZones.Contains(path.Tag.ToString()))))
                                {
                                    if (AllZones)
                                    {
                                        Geometry pathGeometry = path.Data.Clone();
                                        TranslateTransform translation = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                        pathGeometry.Transform = new MatrixTransform(component2D.RenderTransform.Value * translation.Value);

                                        CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, mergedUseZonePath.Data, pathGeometry);

                                        mergedUseZonePath.Data = combinedGeometry;
                                    }
                                    else
                                    {
                                        // Filtered mode takes zone paths only from components that
                                        // are not roofs, canopies, post insertables, berms or
                                        // tools.
                                        if (path.Tag.ToString() != "OUTLINE" &&
                                            !component2D.Family.ToUpper().Contains("ROOFS") &&
                                            !component2D.Family.ToUpper().Contains("CANOPIES") &&
                                            !component2D.Family.ToUpper().Contains("POST INSERTABLE") &&
                                            !component2D.FileName.ToUpper().Contains("BERM_") &&
                                            !component2D.PartNumber.ToUpper().Contains("TOOL-")) //We only need the outline for this compoent type - This removes any unnecessary use zone printing from within the component
                                        {
                                            Geometry pathGeometry = path.Data.Clone();
                                            TranslateTransform translation = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                            pathGeometry.Transform = new MatrixTransform(component2D.RenderTransform.Value * translation.Value);

                                            CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, mergedUseZonePath.Data, pathGeometry);

                                            mergedUseZonePath.Data = combinedGeometry;
                                        }
                                        else if (path.Tag.ToString() == "OUTLINE" &&
                                            !component2D.Family.ToUpper().Contains("ROOFS") &&
                                            !component2D.Family.ToUpper().Contains("CANOPIES") &&
                                            ComponentDataDictionary.Instance.SiteFurnishingsFamilyNames.Contains(component2D.Family) &&
                                            !component2D.Family.ToUpper().Contains("POST INSERTABLE") &&
                                            !component2D.PartNumber.ToUpper().Contains("TOOL-") &&
                                            !component2D.FileName.ToUpper().Contains("BERM_")) //We only need the use zone from Site Furnishings
                                        {
                                            Geometry pathGeometry = path.Data.Clone();
                                            TranslateTransform translation = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                            pathGeometry.Transform = new MatrixTransform(component2D.RenderTransform.Value * translation.Value);

                                            CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, mergedUseZonePath.Data, pathGeometry);

                                            mergedUseZonePath.Data = combinedGeometry;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            // With nothing merged, the empty list is returned before any outline geometry is
            // built.
            if (mergedUseZonePath.Data == null)
                return finalUseZonePathsList;

            //creates outlined pathgeometry
            PathGeometry mergedSafetyZoneGeometry = mergedUseZonePath.Data.GetOutlinedPathGeometry();

            foreach (PathFigure figure in mergedSafetyZoneGeometry.Figures)
            {
                Path path = new Path();

                PathGeometry g = new PathGeometry();
                g.Figures.Add(figure);

                path.Data = g;
                path.Tag = "UseZone";

                path.Stroke = System.Windows.Media.Brushes.Black;

                path.StrokeDashArray = new DoubleCollection(new[] { 10.0, 5.0 });
                path.StrokeThickness = 0.5;

                finalUseZonePathsList.Add(new Data_Structures.UseZone(path));
            }

            return RemoveHoles(finalUseZonePathsList);

        }

        // Removes all overlapping paths in our use zone paths list
        public List<Data_Structures.UseZone> RemoveHoles(List<Data_Structures.UseZone> allMergedZones)
        {
            // Keeps only outermost figures. A new zone evicts kept zones it fully contains and is
            // itself skipped if a kept zone fully contains it. Example: outer ring A and inner
            // hole B leave only A, whichever comes first.
            List<Data_Structures.UseZone> cleanFigures = new List<Data_Structures.UseZone>();

            foreach (Data_Structures.UseZone useZone in allMergedZones)
            {
                bool addFigure = true;

                // Runs backwards so RemoveAt does not skip the next kept figure.
                for (int index = cleanFigures.Count - 1; index >= 0; index--)
                {
                    if (useZone.Path.Data.FillContains(cleanFigures[index].Path.Data))
                    {
                        cleanFigures.RemoveAt(index);
                    }
                }

                // The loop stops at the first kept figure that contains the new zone.
                for (int i = 0; i < cleanFigures.Count && addFigure; i++)
                {
                    if (cleanFigures[i].Path.Data.FillContains(useZone.Path.Data))
                    {
                        addFigure = false;
                    }
                }

                if (addFigure)
                {
                    cleanFigures.Add(useZone);
                }
            }

            return cleanFigures;
        }

        public void ClearSelected()
        {
            // Only components still on this panel are deselected; entries for removed components
            // are left alone.
            foreach (Data_Structures.Component2D componenet in SelectedComponent2DList)
            {
                if (this.Children.Contains(componenet))
                {
                    componenet.IsSelected = false;
                }
            }
        }

        public void SaveCurrentlySelected()
        {
            // Stores SelectedComponent2DList in _saveSelected before deselecting, so
            // RestoreCurrentlySelected can reselect the same components.
            this._saveSelected = this.SelectedComponent2DList;

            ClearSelected();
        }

        public void RestoreCurrentlySelected()
        {
            // Saved components that are no longer children of the panel are not reselected.
            ClearSelected();

            foreach (Data_Structures.Component2D comp in this._saveSelected)
                if (this.Children.Contains(comp)) comp.IsSelected = true;
        }

        /// <summary>
        /// Steps the design height by 6 units per increment and keeps it inside the age range's
        /// limits. Any exception, such as an unknown FileName, is swallowed and the height stays
        /// unchanged.
        /// </summary>
        public void AdjustComponentHeightByIncrement(Data_Structures.Component2D component2D, int increment)
        {
            try
            {
                // The limits stay 0 for tool families or when the age range has no entry, so only
                // a resulting height of exactly 0 is accepted then.
                int ageMax = 0;
                int ageMin = 0;

                if (!ComponentDataDictionary.Instance[component2D.FileName].Family.ToUpper().Contains("TOOL-"))
                {
                    ageMax = ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MaxDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) ? ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MaxDesignHeight[ParentTab.KCD_Data.AgeRange] : 0;
                    ageMin = ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MinDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) ? ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MinDesignHeight[ParentTab.KCD_Data.AgeRange] : 0;
                }

                // Example: height 24 with increment 1 gives 30, and increment -2 gives 12.
                int newHeight = component2D.DesignHeight + (increment * 6);

                // Out-of-range steps change nothing, and no modification is reported.
                if (newHeight >= ageMin && newHeight <= ageMax)
                {
                    component2D.DesignHeight = newHeight;
                    // The height also becomes the Z order, so higher components draw above lower
                    // ones.
                    Panel.SetZIndex(component2D, newHeight);

                    // Footed components at heights that are not multiples of 12 are taken out of
                    // the surface-mount dictionary and set OFF. Example: 30 % 12 = 6.
                    if ((component2D.FootingPoints.Count > 0) && ((component2D.DesignHeight % 12) != 0))
                    {
                        DesignTabFunctions.RemoveFromSurfaceMountDictionary(ParentTab, component2D);
                        component2D.ActiveMount = ActiveMountEnum.OFF;
                    }
                    else if ((component2D.FootingPoints.Count > 0) && (ParentTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT")) // is a ground mounted item
                    {
                        if (component2D.ActiveMount != ActiveMountEnum.ON)
                        {
                            DesignTabFunctions.AddToSurfaceMountDictionary(ParentTab, component2D);
                            component2D.ActiveMount = ActiveMountEnum.ON;
                        }
                    }

                    // Update post heights also if they exist - Height Change Handling
                    foreach (Data_Structures.PostInformation postInformation in component2D.PostLocations)
                    {
                        if (postInformation.HasPost)
                        {
                            UpdatePostHeight(postInformation, component2D.SystemType, string.Empty);
                        }
                    }

                    //Update RockValet Post Locations Also
                    foreach (Data_Structures.PostInformation postInformation in component2D.RVPostLocations)
                    {
                        if (postInformation.HasPost)
                        {
                            UpdatePostHeight(postInformation, "RV5", string.Empty);
                        }
                    }

                    // Errors collected while updating are shown before listeners hear of the
                    // modification.
                    PlayDesigner.Data_Structures.Errors.Instance.DisplayErrors();
                    InvokeComponentModified(component2D);
                }
            }
            catch (Exception) { }
        }
    }
}
