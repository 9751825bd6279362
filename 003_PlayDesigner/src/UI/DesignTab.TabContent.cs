/*
 * Places global attachment components onto a design component's attachment points, and keeps post
 * positions and color overrides in step with them. It also drains the tab's queue of deferred
 * actions, nudges or places selected components, handles renaming of the tab header, and clears
 * fillers and lines from the panel. UpdateAttachments5 and UpdateAttachments6 share one route:
 * resolve a filename for each point, load its family if needed, await the attachment, convert the
 * point into design-panel coordinates, snap, rotate and add it, then re-base the attachment's
 * posts onto the dependent. MoveComponentXY adds actions to FunctionCalls through QueFunction, and
 * ExecuteFunctionCalls later posts them to the dispatcher and empties that dictionary. Header
 * renaming uses MainWindow.DesignTabHeaderList and _HeaderToRemove to keep tab names unique.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using MathHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        #region Global Attachments

        /// <summary>
        /// Async void, so callers cannot await it. The await inside the loop yields to the
        /// dispatcher, and other UI work can run before later points are handled. Points are only
        /// filled when the dependent is deck-mated and its AttachmentType is not "No Attachment".
        /// When they are, each point gets the dependent's height, layer and type, an angle taken
        /// from its vector, and a loaded attachment component.
        /// </summary>
        public async void UpdateAttachments5(DesignTab designTab, Component2D dependent)
        {
            // True when the component name contains "Ebb" or "Flow". It only affects the climber
            // branch below, where such components keep their post locations.
            bool EbbAndFlow = false;
            if (dependent.ComponentName.Contains("Ebb") || dependent.ComponentName.Contains("Flow")) EbbAndFlow = true;

            // Runs the deferred actions queued so far before any attachment is placed. They are
            // posted to the dispatcher, so they run after this method first yields.
            designTab.ExecuteFunctionCalls(designTab, 0);
            foreach (AttachmentPoint ap in dependent.AttachmentPoints )
            {
                // This test is the same on every pass of the loop. When it fails, the loop places
                // nothing and only the color override block at the end runs.
                if (Utilities.Utilities.IsDeckMated(dependent, this, true) && dependent.AttachmentType != "No Attachment")
                {
                    ap.SystemType = designTab.KCD_Data.SystemType;
                    ap.Height = dependent.DesignHeight;
                    ap.DependentComponent = dependent.ID;
                    // The attachment's angle comes from the point's direction vector and not from
                    // the dependent's rotation.
                    double VectorAngle = Trigonometry.VectorToAngle(ap.Vector);
                    ap.Angle = VectorAngle;
                    ap.Layer = dependent.Layer;
                    ap.Type = dependent.AttachmentType;

                    // An empty Filename makes the point take a default file for its type. A
                    // filename already set on the point is kept as is.
                    if (ap.Filename == string.Empty) 
                    {
                        //Check that the default attachment type does exist. Kludge if it doesn't.
                        ap.Filename = DesignTabFunctions.GetAttachmentFilename(designTab, ap, dependent);
                        // No file exists for the requested type, so the type is set to "Standard"
                        // and the lookup is repeated. If that also returns empty, the empty name
                        // flows on and is treated as a missing attachment further down.
                        if (ap.Filename == string.Empty)
                        {
                            ap.Type = "Standard";
                            ap.Filename = DesignTabFunctions.GetAttachmentFilename(designTab, ap, dependent);
                        }
                        dependent.AttachmentFilename = ap.Filename;
                    }
                    
                    // Records the last filename used, so the tab remembers which attachment file
                    // is active globally.
                    designTab.GlobalAttachmentFilename = ap.Filename;

                    // Any exception for this point is written to the console and the loop goes on
                    // to the next point.
                    try
                    {
                        //Add attachment family to the library and designtab(s) if it doesn't exist yet.
                        if (!ComponentDataDictionary.Instance.ContainsKey(ap.Filename))
                        {
                            string loadedFamily = ComponentDataDictionary.Instance.LoadComponentFamily(ap.Filename);
                            // Loading a family the library did not yet contain also adds it to the
                            // library tree, so it shows in the UI.
                            designTab.PopulateLibraryTreeItem(loadedFamily);
                        }

                        dependent.AttachmentType = ap.Type;                       

                        //Add attachment to the Design View for the active designtab.
                        Component2D attachment = await DesignTabFunctions.LoadOrDownloadAttachment(designTab, ap.Filename);
       
                        if (attachment != null)
                        {
                            attachment.Layer = dependent.Layer;
                            attachment.IsAttachment = true;
                            attachment.AttachmentType = dependent.AttachmentType;
                            attachment.DesignHeight = ap.Height;
                            // The attachment's ZIndex is one above the point's height, so it draws
                            // above items whose ZIndex equals that height.
                            attachment.ZIndex = ap.Height + 1;
                            // The attachment keeps the ID of the component it hangs on. This
                            // back-reference is how later post rebuilds find the components that
                            // share a post.
                            attachment.DependentComponents.Add(ap.DependentComponent);
                            // The revision comes from the dictionary entry for this filename,
                            // which the family load above makes sure is present.
                            attachment.Revision = ComponentDataDictionary.Instance[ap.Filename].Revision;
                            attachment.DesignTab = designTab;
                            if (designTab.GlobalAttachmentColorOverrides != null)
                            {
                                if (designTab.GlobalAttachmentColorOverrides.ContainsKey(dependent.ID))
                                {
                                    attachment.ColorOverrides = designTab.GlobalAttachmentColorOverrides[dependent.ID];
                                }
                            }

                            //Calculate proper attachment point to deck mated to component
                            Point newLocation = dependent.TransformToAncestor(DesignPanel).Transform(ap.Position);
                            // The point's position is in the dependent's local coordinates. It is
                            // converted to DesignPanel space before snapping, so a rotated or
                            // moved dependent still gets the attachment at the right spot.
                            DesignPanel.SetComponentsPositionWithSnapping(attachment, newLocation);
                            // The point now holds the ID of the placed attachment. The color
                            // override blocks use this to find it again.
                            ap.ID = attachment.ID;
                            attachment.DesignHeight = dependent.DesignHeight;

                            //Add completed attachment to the Design view
                            if (attachment != null && !double.IsNaN(attachment.Position.X) && !double.IsNaN(attachment.Position.Y))
                            {
                                // Snapping may leave a pending SnapAngle. It is applied once as a
                                // rotation and then zeroed, so a later pass does not rotate the
                                // attachment again.
                                DesignPanel.RotateComponent(attachment, attachment.SnapAngle);
                                attachment.SnapAngle = 0;
                                attachment.DesignHeight = dependent.DesignHeight;
                                DesignPanel.InvokeComponentAdded(attachment);
                                designTab.Colored3D = false;                                

                                //Handle Attachment Post Inheritance
                                bool processPosts = true;
                                // Components listed with fixed post locations never inherit posts
                                // from attachments. They are rebuilt on their own further down.
                                if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName)) processPosts = false;
                                if (processPosts && attachment.PostLocations.Count > 0)
                                {
                                    ap.HasPosts = true;
                                    dependent.InherittedPosts.Clear();
                                    // If the dependent already has posts, it reloads its own file
                                    // to restore the post set defined there. This stops posts from
                                    // earlier calls piling up before the attachment's posts are
                                    // added.
                                    if (dependent.PostLocations.Count() > 0)
                                    {
                                        Component2D temp2d = Utilities.Utilities.LoadComponent2D(dependent.FileName, _LibraryPath);
                                        dependent.PostLocations = temp2d.PostLocations;
                                    }

                                    foreach (PostInformation post in attachment.PostLocations)
                                    {
                                        if (!dependent.InherittedPosts.Contains(post))
                                        {
                                            dependent.InherittedPosts.Add(post);
                                            // Each post is moved by the gap between insertion
                                            // points. Example: attachment insertion (100,50) and
                                            // post at (130,50) give offset (30,0). With dependent
                                            // insertion (200,80), the post lands at (230,80).
                                            Point NewPosition = new Point(post.Position.X - attachment.InsertionPoint.X, post.Position.Y - attachment.InsertionPoint.Y);
                                            post.Position = new Point(dependent.InsertionPoint.X + NewPosition.X, dependent.InsertionPoint.Y + NewPosition.Y);
                                            dependent.PostLocations.Add(post);
                                        }
                                    }
                                }
                                else if (attachment.PostLocations.Count == 0 && dependent.InherittedPosts.Count > 0 &&
                                    !ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName))
                                {
                                    dependent.InherittedPosts.Clear();

                                    //Not applied to climbers because they keep their own post locations.
                                    if (dependent.Family == "Climbers" && !dependent.ComponentName.Contains("Traverse") && !EbbAndFlow)
                                    {
                                        if (!ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName))
                                        {
                                            dependent.PostLocations.Clear();
                                        }
                                    }

                                    if (Utilities.Utilities.IsDeckMated(dependent, this, true))
                                    {
                                        ExecuteFunctionCalls(this, 0);

                                        // A dictionary keyed by ID gathers each component whose
                                        // posts must be rebuilt, with no duplicates. It holds the
                                        // mated components plus every other component that hangs
                                        // on one of their posts, leaving out the current
                                        // dependent.
                                        Dictionary<Guid, Component2D> ComponentToRebuild = new Dictionary<Guid, Component2D>();
                                        List<Component2D> matedComponents = DesignTabFunctions.GetComponent2DsFromMatePoint(this, dependent);
                                        List<Component3D> postsList = new List<Component3D>();
                                                                                                                        
                                        foreach(Component2D item in matedComponents)
                                        {
                                            if (!ComponentToRebuild.ContainsKey(item.ID)) ComponentToRebuild.Add(item.ID, item);
                                            
                                            foreach(PostInformation pid in item.PostLocations)
                                            {
                                                Component2D post = DesignTabFunctions.GetComponent2DFromID(this, pid.PostID);
                                                Component3D post3d = DesignTabFunctions.GetComponent3DFromID(this, pid.PostID);
                                                postsList.Add(post3d);
                                                foreach (Guid did in post.DependentComponents)
                                                {
                                                    if(!ComponentToRebuild.ContainsKey(did) && dependent.ID != did) ComponentToRebuild.Add(did, DesignTabFunctions.GetComponent2DFromID(this, did));
                                                }
                                            }
                                            // Rebuild and recolor run inside the loop over mated
                                            // components, so they repeat with the set built so far
                                            // after each one.
                                            DesignTabFunctions.RebuildPosts(this, ComponentToRebuild.Values.ToList() , true);
                                            DesignTabFunctions.RecolorAllPosts(this);
                                            UpdateLayout();
                                        }
                                    }
                                }
                                
                                // Components with fixed post locations skipped inheritance above,
                                // so their own posts are rebuilt here with only themselves in the
                                // list.
                                if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName)) DesignTabFunctions.RebuildPosts(this, new List<Component2D> { dependent }, true);

                                DesignTabFunctions.UpdateGroundColorElements(designTab);
                                // If the height toggle is on, the height labels are shown again so
                                // the new attachment gets one too.
                                if (designTab.btnToggleHeight.IsChecked == true) designTab.ModifyToggleTextVisibility(Visibility.Visible);
                            }
                        }
                        else MessageBox.Show(string.Format("Cannot find the attachment {0}", ap.Filename), "Attachment Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            // Runs after the loop, whether or not any point was placed. Exceptions are written to
            // the console.
            try
            {
                //Color Overrides
                if (designTab.GlobalAttachmentColorOverrides.Count > 0)
                {
                    // For each dependent with an override, only the first prefix/color pair in its
                    // dictionary is used.
                    foreach (KeyValuePair<Guid, Dictionary<string, string>> item in designTab.GlobalAttachmentColorOverrides)
                    {
                        Guid dependentID = item.Key;
                        Component2D denendent2D = DesignTabFunctions.GetComponent2DFromID(designTab, item.Key);
                        Dictionary<string, string> colorsetting = item.Value;
                        string prefix = colorsetting.First().Key;
                        string color = colorsetting.First().Value;
                        if (denendent2D.HasAttachments)
                        {
                            foreach (AttachmentPoint attachment in denendent2D.AttachmentPoints)
                            {
                                // A default ID marks a point with no placed attachment, so there
                                // is nothing to recolor.
                                if (attachment.ID != default)
                                {
                                    Component2D Attachment2D = DesignTabFunctions.GetComponent2DFromID(designTab, attachment.ID);
                                    // The attachment's ColorOverrides is replaced outright with
                                    // that single pair. The 3D copy is then recolored to match.
                                    Attachment2D.ColorOverrides = new Dictionary<string, string> { { prefix, color } };

                                    Component3D attachment3D = DesignTabFunctions.GetComponent3DFromID(designTab, attachment.ID);
                                    DesignTabFunctions.RecolorComponentByPrefix(designTab, attachment3D, prefix, color);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no overrides recorded, the whole 3D scene is refreshed and the colors
                    // panel repopulated. This only happens when the dependent is found and has
                    // attachments.
                    Component2D dependent2D = DesignTabFunctions.GetComponent2DFromID(designTab, dependent.ID);
                    if (dependent2D != null && dependent2D.HasAttachments)
                    {
                        List<Component3D> attachments3DList = new List<Component3D>();
                        foreach (AttachmentPoint attachment in dependent2D.AttachmentPoints)
                        {
                            if (attachment.ID != default)
                            {
                                Component3D attachment3D = DesignTabFunctions.GetComponent3DFromID(designTab, attachment.ID);
                                if (attachment3D != null) attachments3DList.Add(attachment3D);
                            }
                        }
                        DesignTabFunctions.UpdateAll3DComponents(designTab);
                        PopulateColorsPanel(false, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// A variant of UpdateAttachments5 that checks IsMated instead of deck-mating. It takes the
        /// type from GlobalAttachmentType and keeps the filename stored on the dependent when it
        /// has one. It also removes a few inherited posts when the dependent is no longer mated.
        /// Once the points are filled, it merges the attachments' posts into the dependent, adds
        /// posts to the panel, and reapplies color overrides. It is async void, so callers cannot
        /// await it.
        /// </summary>
        public async void UpdateAttachments6(Component2D dependent, DesignTab dt, bool updatecolors)
        {
            PanelControl2D panelControl2D = dt.DesignPanel;
            // Starts out as the dependent and becomes the last attachment that brought posts. Its
            // file's PostCapsRequired setting is what AddPosts gets below.
            Component2D attachmentWithPosts = dependent;

            bool DependentMated = false;
            if (Utilities.Utilities.IsMated(dependent, dt) && dependent.AttachmentType != "No Attachment") DependentMated = true;

            // An unmated dependent that inherited one or two posts has those post components
            // deleted by GUID, and its inherited list is cleared.
            if (!DependentMated && dependent.InherittedPosts.Count > 0 && dependent.InherittedPosts.Count <= 2)
            {
                foreach (PostInformation post in dependent.InherittedPosts)
                {
                    DesignTabFunctions.DeleteComponentByGUID(dt, post.PostID, false, true);
                }
                // The flag is fixed at false, so the dependent's PostLocations and RVPostLocations
                // stay as they are here.
                bool clearpostslocations = false;
                if (clearpostslocations)
                {
                    if (!ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName))
                    {
                        dependent.PostLocations.Clear();
                        dependent.RVPostLocations.Clear();
                    }
                }
                dependent.InherittedPosts.Clear();
            }

            foreach (AttachmentPoint ap in dependent.AttachmentPoints)
            {
                if (DependentMated)
                {
                    ap.SystemType = dt.KCD_Data.SystemType;
                    // A fresh GUID is set first. Once the attachment loads, it is replaced by the
                    // attachment's own ID.
                    ap.ID = Guid.NewGuid();
                    ap.Height = dependent.DesignHeight;
                    ap.DependentComponent = dependent.ID;
                    double VectorAngle = Trigonometry.VectorToAngle(ap.Vector);
                    ap.Angle = VectorAngle;
                    ap.Layer = dependent.Layer;
                    ap.Type = dt.GlobalAttachmentType;
                    //We want to move towards the filename indefinitly, but need to maintain the type for 4 to 6 handling
                    if (ap.Filename == string.Empty && dependent.AttachmentFilename != string.Empty)
                    { 
                        ap.Filename = dependent.AttachmentFilename;
                        dependent.AttachmentFilename = ap.Filename;
                    }
                    else if (ap.Filename == string.Empty && dependent.AttachmentFilename == string.Empty)
                    {
                        ap.Filename = DesignTabFunctions.GetAttachmentFilename(dt, ap, dependent);
                        dependent.AttachmentFilename = ap.Filename;
                    }

                    dt.GlobalAttachmentFilename = ap.Filename;

                    try
                    {
                        //Add attachment family to the library and designtab(s) if it doesn't exist yet.
                        if (!ComponentDataDictionary.Instance.ContainsKey(ap.Filename))
                        {
                            string loadedFamily = ComponentDataDictionary.Instance.LoadComponentFamily(ap.Filename);
                            dt.PopulateLibraryTreeItem(loadedFamily);
                        }

                        // The await yields to the dispatcher, so other UI work can run before the
                        // rest of this point is handled.
                        Component2D attachment = await DesignTabFunctions.LoadOrDownloadAttachment(dt, ap.Filename);
                        if (attachment != null)
                        {
                            //Add any newly created atachments to the dt.ComponentsWithColorOverrides
                            if (dt.GlobalAttachmentColorOverrides.ContainsKey(dependent.ID))
                            {
                                //Add Attachment to the Color Overrides
                                Component3D Newattachment3D = DesignTabFunctions.GetComponent3DFromID(dt, attachment.ID);
                                // Done before the attachment is positioned or added to the panel.
                                // A 3D copy is only found if one already exists for this ID.
                                if (Newattachment3D != null && !dt.ComponentsWithColorOverrides.Contains(Newattachment3D)) dt.ComponentsWithColorOverrides.Add(Newattachment3D);                                
                            }

                            attachment.Layer = dependent.Layer;
                            attachment.IsAttachment = true;
                            attachment.AttachmentType = dependent.AttachmentType;
                            attachment.DesignHeight = ap.Height;
                            attachment.ZIndex = ap.Height + 1;
                            attachment.DependentComponents.Add(ap.DependentComponent);
                            attachment.Revision = ComponentDataDictionary.Instance[ap.Filename].Revision;
                            attachment.DesignTab = dt;

                            //Calculate proper attachment point to deck mated to component
                            Point newLocation = dependent.TransformToAncestor(dt.DesignPanel).Transform(ap.Position);
                            // Converts the point from the dependent's local space into DesignPanel
                            // space before snapping, the same way UpdateAttachments5 does.
                            panelControl2D.SetComponentsPositionWithSnapping(attachment, newLocation);
                            ap.ID = attachment.ID;
                            attachment.DesignHeight = dependent.DesignHeight;

                            //Add completed attachment to the Design view
                            if (attachment != null && !double.IsNaN(attachment.Position.X) && !double.IsNaN(attachment.Position.Y))
                            {
                                panelControl2D.RotateComponent(attachment, attachment.SnapAngle);
                                attachment.SnapAngle = 0;
                                attachment.DesignHeight = dependent.DesignHeight;
                                panelControl2D.InvokeComponentAdded(attachment);
                                // Updates only this attachment's 3D model rather than the whole
                                // scene.
                                DesignTabFunctions.UpdateSpecific3DComponent(dt, attachment.ID); //Only Part of the Fix for Global attachments not being updated in 3D but visible in the 2D canvas after being deselected.

                                // `&&` binds tighter than `||`, so this runs when ViewPortPopup is
                                // true, or when updatecolors is true and Mode2D is false.
                                if (updatecolors && !Mode2D || ViewPortPopup)
                                {
                                    PopulateColorsPanel(Loading, true, true);
                                    DesignTabFunctions.RecolorSpecificAttachment(dt, attachment.ID);
                                }

                                //Handle Attachment Post Inheritance
                                bool processPosts = true;
                                if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName)) processPosts = false;
                                
                                // Posts are only inherited when the dependent's file is not in the
                                // fixed-post list and the attachment has posts.
                                // attachmentWithPosts then points at this attachment.
                                if (processPosts && attachment.PostLocations.Count > 0)
                                {
                                    ap.HasPosts = true;
                                    attachmentWithPosts = attachment;
                                    dependent.InherittedPosts.Clear();

                                    foreach (PostInformation post in attachment.PostLocations)
                                    {
                                        if (!dependent.InherittedPosts.Contains(post))
                                        {
                                            dependent.InherittedPosts.Add(post);

                                            // A dependent that has its own posts still records the
                                            // attachment's posts as inherited. Their positions are
                                            // not moved and they are not added to its
                                            // PostLocations.
                                            if (!dependent.HasPosts)
                                            {
                                                Point NewPosition = new Point(post.Position.X - attachment.InsertionPoint.X, post.Position.Y - attachment.InsertionPoint.Y);
                                                post.Position = new Point(dependent.InsertionPoint.X + NewPosition.X, dependent.InsertionPoint.Y + NewPosition.Y);
                                                dependent.PostLocations.Add(post);
                                            }
                                        }
                                    }
                                }
                                DesignTabFunctions.UpdateGroundColorElements(dt);
                                if (dt.btnToggleHeight.IsChecked == true) dt.ModifyToggleTextVisibility(Visibility.Visible);
                            }
                        }
                        else MessageBox.Show(string.Format("Cannot find the required attachment\n(Filename: {0})\n\nPlease update your Barriers and/or Theme Barriers families using the Library Manager and try again. Contact the PlayDesigner team for assistance.", ap.Filename), "Attachment File Not Found", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    catch { }

                }
            }

            // After all points are handled, each placed attachment is looked up again by the ID on
            // its point. The attachment is stored with its post list for the two merge steps
            // below.
            bool attachmentsHavePosts = false;
            Dictionary<Component2D, List<PostInformation>> attachment_Posts = new Dictionary<Component2D, List<PostInformation>>();
            if (dependent.HasAttachments)
            {                
                foreach (AttachmentPoint ap in dependent.AttachmentPoints)
                {                    
                   if(ap.HasPosts) attachmentsHavePosts = true;
                    Component2D attachment = DesignTabFunctions.GetComponent2DFromID(dt, ap.ID);
                    if (attachment != null)
                    {
                        attachment_Posts.Add(attachment, attachment.PostLocations);
                    }
                }
                // Runs only when some point reported posts and the dependent has neither inherited
                // posts nor post locations. The attachments' posts are then re-based onto the
                // dependent's insertion point and added to both lists.
                if (attachmentsHavePosts && dependent.InherittedPosts.Count == 0 && dependent.PostLocations.Count == 0)
                {
                    foreach (KeyValuePair<Component2D, List<PostInformation>> attachmentPostInfo in attachment_Posts)
                    {
                        foreach (PostInformation post in attachmentPostInfo.Value)
                        {
                            if (!dependent.PostLocations.Contains(post))
                            {
                                Point NewPosition = new Point(post.Position.X - attachmentPostInfo.Key.InsertionPoint.X, post.Position.Y - attachmentPostInfo.Key.InsertionPoint.Y);
                                post.Position = new Point(dependent.InsertionPoint.X + NewPosition.X, dependent.InsertionPoint.Y + NewPosition.Y);
                                dependent.PostLocations.Add(post);
                                dependent.InherittedPosts.Add(post);
                            }
                        }
                    }
                }
            }

            // If the inherited list is still empty but attachments have posts, those posts are
            // added as inherited without moving them. This covers a dependent that already had
            // post locations, where the step above is skipped.
            if (attachmentsHavePosts && dependent.InherittedPosts.Count == 0)
            {
                foreach (KeyValuePair<Component2D, List<PostInformation>> attachmentPostInfo in attachment_Posts)
                {
                    if (attachmentPostInfo.Value.Count > 0)
                    {
                        foreach (PostInformation post in attachmentPostInfo.Value) dependent.InherittedPosts.Add(post);
                    }
                }
            }

            // Only mated dependents with post locations get posts added to the panel.
            if (DependentMated && dependent.PostLocations.Count > 0)
            {
                List<PostInformation> NewInherittedPosts = new List<PostInformation>();
                List<PostInformation> NewPostLocations = new List<PostInformation>();

                foreach (PostInformation post in dependent.PostLocations)
                {
                    // A default PostID means no post component exists yet for that location, so
                    // only posts already created are kept in the filtered lists.
                    if (post.PostID != default)
                    {
                        NewInherittedPosts.Add(post);
                        NewPostLocations.Add(post);
                    }
                }

                bool debug = false;
                if (debug)
                {
                    Console.WriteLine(string.Format("Post Locations = {0}, Inheritted Posts = {1}.",
                    dependent.PostLocations.Count, dependent.InherittedPosts.Count));
                }

                // The filter is only applied when the dependent has more locations than inherited
                // posts. Example: 4 locations, 2 inherited and 3 with IDs gives 3 locations. The
                // next check then compares 3 against 2 and replaces the inherited list too.
                if (dependent.PostLocations.Count > dependent.InherittedPosts.Count)
                {
                    dependent.PostLocations = NewPostLocations;
                }

                if(dependent.PostLocations.Count > dependent.InherittedPosts.Count) dependent.InherittedPosts = NewInherittedPosts;
                // The post-cap setting is read from the dictionary entry for attachmentWithPosts.
                // With no attachment that had posts, that is the dependent's own file.
                dt.DesignPanel.AddPosts(dependent, ComponentDataDictionary.Instance[attachmentWithPosts.FileName].PostCapsRequired);
            }

            //Color Overrides
            try
            {
                // Same override pass as in UpdateAttachments5: the first prefix/color pair of each
                // dependent replaces each placed attachment's overrides and recolors its 3D copy.
                // Dependents no longer on the tab are skipped, and exceptions are swallowed.
                if (dt.GlobalAttachmentColorOverrides.Count > 0)
                {
                    foreach (KeyValuePair<Guid, Dictionary<string, string>> item in dt.GlobalAttachmentColorOverrides)
                    {
                        Guid dependentID = item.Key;
                        Component2D dependent2D = DesignTabFunctions.GetComponent2DFromID(dt, item.Key);
                        if (dependent2D != null)
                        {
                            Dictionary<string, string> colorsetting = item.Value;
                            string prefix = colorsetting.First().Key;
                            string color = colorsetting.First().Value;
                            if (dependent2D.HasAttachments)
                            {
                                foreach (AttachmentPoint attachment in dependent2D.AttachmentPoints)
                                {
                                    if (attachment.ID != default)
                                    {
                                        Component2D Attachment2D = DesignTabFunctions.GetComponent2DFromID(dt, attachment.ID);
                                        Attachment2D.ColorOverrides = new Dictionary<string, string> { { prefix, color } };

                                        Component3D attachment3D = DesignTabFunctions.GetComponent3DFromID(dt, attachment.ID);
                                        DesignTabFunctions.RecolorComponentByPrefix(dt, attachment3D, prefix, color);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch{ }
        }

        #endregion

        /// <summary>
        /// Posts each queued action to the current thread's dispatcher in key order, then empties
        /// the queue so no action is posted twice. BeginInvoke returns at once, so the actions run
        /// later, one by one in that order, once the caller gives control back to the dispatcher.
        /// An empty queue does nothing.
        /// </summary>
        public void ExecuteFunctionCalls(DesignTab dt, int limit)
        {
            if (dt.FunctionCalls.Count > 0) {
                foreach (KeyValuePair<string, Action> c in dt.FunctionCalls.OrderBy(r => r.Key))
                {
                    Dispatcher d = Dispatcher.CurrentDispatcher;
                    d.BeginInvoke(c.Value);
                }
                
                dt.FunctionCalls.Clear(); 
            }
        }
        /// <summary>
        /// Works only while the design is unlocked. Components with attachments are skipped
        /// entirely. Post, post-cap and filler families are not moved, but their posts and fillers
        /// are still refreshed. Cleanup, post recolor and ground plane rebuild are queued rather
        /// than run here.
        /// </summary>
        public void MoveComponentXY(List<Component2D> SelectedComponent2DList, double X, double Y, string mode)
        {
            // Family names are matched after ToUpper, so any casing of these names is excluded
            // from movement.
            List<string> posts = new List<string> { "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP", "POSTS", "POST CAPS", "FILLERS" };
            if (DesignLock == LockState.Unlocked)
            {             
                List<Component2D> update = new List<Component2D>();
                foreach (Component2D component in SelectedComponent2DList)
                {
                    if (component.HasAttachments) continue;                    
                    if (!posts.Contains(component.Family.ToUpper()))
                    {
                        // "Normal" moves by an offset with Y negated, since screen Y grows
                        // downward. Example: X=10, Y=5 moves a component at (100,100) to (110,95).
                        // "Absolute" places it at (X,Y), and any other mode leaves its position
                        // alone.
                        if (mode == "Normal") component.Position = new Point(component.Position.X + X, component.Position.Y + Y * -1);
                        else if (mode == "Absolute") component.Position = new Point(X, Y);
                    }
                    update.Add(component);

                }
                foreach (Component2D component in update)
                {
                    // Layout is updated first, so the modified event and the post updates below
                    // see the new position.
                    component.UpdateLayout();
                    DesignPanel.InvokeComponentModified(component);
                    // A synchronous Invoke at ContextIdle priority waits for pending
                    // higher-priority work, such as layout, to finish before posts and post
                    // heights are recalculated.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        DesignPanel.UpdatePosts(component, true, 1);
                        DesignPanel.UpdatePostHeights(DesignPanel, component, string.Empty);
                    }), DispatcherPriority.ContextIdle);
                    // Post cap updates apply to the "POST INSERTABLE" family, except for the "RV5"
                    // system type.
                    if (component.Family.ToUpper() == "POST INSERTABLE")
                    {
                        if (component.SystemType != "RV5")
                        {
                            DesignPanel.UpdatePostCap(component);
                        }
                    }
                    if (DesignPanel.ShowFillers) DesignTabFunctions.UpdateFillersByDeck(this, component);
                }
                Action action1 = new Action(() =>
                {
                    DesignTabFunctions.CleanupOrphanPostCaps(this, true, true, false);
                });
                // These three actions are only queued under named keys. They run when
                // ExecuteFunctionCalls is next called, in key order, not in the order they are
                // queued.
                QueFunction("CleanupOrphanPostCaps(true, true, false)", action1, MainWindow.FCLimit);

                Action action2 = new Action(() =>
                {
                    DesignTabFunctions.RecolorAllPosts(this);
                });
                QueFunction("RecolorAllPosts", action2, MainWindow.FCLimit);

                Action action3 = new Action(() =>
                {
                    DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
                });
                QueFunction("ClearAndCreateGroundPlane", action3, MainWindow.FCLimit);

                // Post height markers are refreshed right away, not queued, when post markers are
                // turned on in the main window.
                if (MainWindow.ShowPostMarkers) DesignTabFunctions.RefreshAllPostHeightMarkers(this);
            }
        }

        #region Debug & Diagnostics

        /// <summary>
        /// Prints the title and the items, one per line, between separator lines. An empty list
        /// prints a blank line between the separators.
        /// </summary>
        private void ConsoleWriteLineListContents(string title, List<string> list)
        {
            string outputString = string.Empty;
            foreach (string listItem in list)
            {
                outputString += (listItem + Environment.NewLine);
            }
            Console.WriteLine("------------------------------");
            Console.WriteLine(string.Format("{0}", title));
            Console.WriteLine("------------------------------");
            Console.WriteLine(outputString);
            Console.WriteLine("------------------------------");
        }

        #endregion

        #region Utility Functions
        /// <summary>
        /// The TextBox's Tag holds the header name from before editing. It is put back in KCD_Data
        /// and re-registered in the global header list if missing. The sender must be a TextBox
        /// with a non-null Tag.
        /// </summary>
        private void RestoreDesignTabHeader(object sender)
        {
            KCD_Data.HeaderName = (sender as TextBox).Tag.ToString();
            if (!MainWindow.DesignTabHeaderList.Contains(KCD_Data.HeaderName))
            {
                MainWindow.DesignTabHeaderList.Add(KCD_Data.HeaderName);
            }
            UpdateDesignTabHeader(KCD_Data.HeaderName);
        }
        /// <summary>
        /// Called when header editing ends. Empty text puts back the old name. Text that matches
        /// another tab's header is rejected and the old name restored. Any other new text becomes
        /// the header and is registered in MainWindow.DesignTabHeaderList.
        /// </summary>
        private void ProcessHeaderText(object sender)
        {
            TextBox tb = sender as TextBox;
            bool debug = false;
            if (tb.Text == string.Empty)
            {
                RestoreDesignTabHeader(sender);
            }
            else
            {
                // _HeaderToRemove holds a name to drop from the global list. It is removed when
                // the new text differs from it, so the old name is free for other tabs.
                if (_HeaderToRemove != string.Empty && tb.Text != _HeaderToRemove)
                {
                    if (debug) Console.WriteLine("Removing " + _HeaderToRemove + " from MainWindow.DesignTabHeaderList");
                    MainWindow.DesignTabHeaderList.Remove(_HeaderToRemove);
                }

                // The Tag holds the name from before editing, so text equal to it means nothing
                // changed.
                if (tb.Text != tb.Tag.ToString())
                {
                    if (MainWindow.DesignTabHeaderList.Contains(tb.Text))
                    {
                        // The box flashes red while the blocking message shows, then goes back to
                        // normal colors before the old name is restored. Example: renaming to a
                        // name another tab already uses puts this tab's old name back.
                        tb.Background = new SolidColorBrush(Colors.Red);
                        tb.Foreground = new SolidColorBrush(Colors.White);
                        MessageBox.Show("Duplicate DesignTab Header detected. Please use a unique name for each DesignTab.", "Rename Design Tab", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        tb.Background = new SolidColorBrush(Colors.White);
                        tb.Foreground = new SolidColorBrush(Colors.Black);
                        RestoreDesignTabHeader(sender);
                        _HeaderToRemove = string.Empty;
                    }
                    else if (!MainWindow.DesignTabHeaderList.Contains(tb.Text))
                    {
                        UpdateDesignTabHeader(tb.Text);
                        // The list is checked for the stored header name, which has not been set
                        // to the new text yet. The new text itself is what gets added.
                        if (!MainWindow.DesignTabHeaderList.Contains(KCD_Data.HeaderName))
                        {
                            MainWindow.DesignTabHeaderList.Add(tb.Text);
                        }
                        KCD_Data.HeaderName = tb.Text;
                        _HeaderToRemove = string.Empty;
                        HeaderHasFocus = false;
                    }
                }
                else if (tb.Text == tb.Tag.ToString())
                {
                    if (debug)
                    {
                        Console.Write(string.Format("No changes to DesignTab Header were made\n" +
                            "_HeaderToRemove is now blank\n\n"));
                        ConsoleWriteLineListContents("DesignTab Header List", MainWindow.DesignTabHeaderList);
                    }
                    // Nothing was renamed, so the pending removal is cancelled and the current
                    // header is applied again.
                    _HeaderToRemove = string.Empty;
                    UpdateDesignTabHeader(tb.Text);
                    HeaderHasFocus = false;
                }
            }
        }
        
        /// <summary>
        /// Fillers are rebuilt from scratch: every filler is removed first, then added again for
        /// the current layout.
        /// </summary>
        public void RefreshFillers()
        {
            DesignTabFunctions.RemoveAllFillers(this);
            DesignTabFunctions.AddAllFillers(this);
        }

        /// <summary>
        /// Removes every Line from the DesignPanel and leaves other children alone. Exceptions are
        /// swallowed.
        /// </summary>
        public void RemoveLinesFromDesignPanel()
        {
            try
            {
                List<Line> linesList = new List<Line>();
                // The lines are collected first and removed in a second loop, because removing
                // from Children while enumerating it would break the enumeration.
                foreach (UIElement uie in DesignPanel.Children)
                {
                    Line line = uie as Line;
                    if (line != null) linesList.Add(line);
                }
                foreach (Line line in linesList)
                {
                    DesignPanel.Children.Remove(line);
                }
            }
            catch { }
        }
        #endregion
    }
}
