/*
 * Keeps each post on the 2D canvas sized, mounted and shared correctly after a component that
 * rests on posts is placed or moved. UpdatePosts and UpdatePost turn each post location into
 * canvas coordinates. At each location they either merge with a post already standing there, move
 * the post, or detach it and add a new one. UpdatePostHeight then works out the height and
 * mounting a shared post needs and swaps in a different post file when the name changes. A
 * replacement post keeps the old post's ID, dependents and accessories. A counter guards
 * UpdatePosts against a nested call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using MathHelper;
using PlayDesigner;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using Button = System.Windows.Controls.Button;
using Point = System.Windows.Point;
using HtmlAgilityPack;
using SQLTables;
using System.Linq.Expressions;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for PanelControl2D.xaml
    /// </summary>
    public partial class PanelControl2D : Canvas
    {
        /// <summary>
        /// Returns true only when the post was replaced, or when TestPost returns "true". Every
        /// other path returns false, including any exception thrown inside the try block. The
        /// tallest dependent decides the mounting and the file name, and minHeight from
        /// GetRequiredPostHeight decides which swap branch runs.
        /// </summary>
        public bool UpdatePostHeight(Component2D component2D, PostInformation postInformation, string SystemType, string forceMountingType)
        {
            double minHeight = 0;
            bool debug = false;
            bool FoundRestriced = false;
            string origName = component2D.ComponentName;

            // Built from the old post before any swap so InheritColorOverride can later copy the
            // old post's colors onto the replacement.
            Dictionary<Guid, Component2D> inheritItems = new Dictionary<Guid, Component2D>();
            Component2D foundPost = ParentTab.GetComponent2DFromID(postInformation.PostID);

            // TestPost returns the strings "false" or "true" to end the method early; any other
            // string means the post needs full processing below.
            string Test = TestPost(foundPost);
            Component2D tallest;
            switch (Test)
            {
                case "false":
                    return false;
                case "true":
                    return true;
                default:
                    // DependentComponents must hold at least one ID here, because index 0 is read
                    // before the try block starts. A null result is allowed and is replaced in the
                    // loop below.
                    tallest = ParentTab.GetComponent2DFromID(foundPost.DependentComponents[0]);
                    int totaldependents = foundPost.DependentComponents.Count;
                    int totalheight = 0;
                    // With a single dependent the scan is skipped, and that dependent is taken as
                    // the tallest even if it can no longer be found.
                    if (totaldependents > 1)
                    {
                        // IDs of dependents that no longer exist are gathered first and removed
                        // after the loop, since removing them from the list being enumerated would
                        // throw.
                        List<Guid> missingdependents = new List<Guid>();
                        foreach (Guid g in foundPost.DependentComponents)
                        {
                            Component2D dependent = ParentTab.GetComponent2DFromID(g);
                            // Any in-ground dependent whose file is on the restricted list sets
                            // FoundRestriced, which later forces an in-ground post.
                            if (dependent != null && dependent.MountingType.ToUpper() == "IN_GROUND")
                            {
                                if (ComponentDataDictionary.Instance.InGroundPostRestricted.Contains(dependent.FileName)) FoundRestriced = true;
                            }
                            if (dependent == null)
                            {
                                missingdependents.Add(g);
                                continue;
                            }
                            else
                            {
                                int OffsetHeight = 0;
                                int OffsetLow = 0;

                                // Finds the largest nonzero height offset over the dependent's
                                // standard and RV post locations; OffsetHeight starts at 0, so
                                // negative offsets never raise it.
                                foreach (PostInformation post in dependent.PostLocations)
                                {


                                    if (post.HeightOffset != 0)
                                    {
                                        if (OffsetHeight < post.HeightOffset) OffsetHeight = post.HeightOffset;
                                        if (OffsetLow > post.HeightOffset) OffsetLow = post.HeightOffset;
                                    }
                                }

                                foreach (PostInformation post in dependent.RVPostLocations)
                                {


                                    if (post.HeightOffset != 0)
                                    {
                                        if (OffsetHeight < post.HeightOffset) OffsetHeight = post.HeightOffset;
                                        if (OffsetLow > post.HeightOffset) OffsetLow = post.HeightOffset;
                                    }
                                }

                                // Example: the first dependent is 48 high with no offset, so it
                                // stays tallest with totalheight 0. A second dependent 40 high
                                // with a 12 offset gives 52, which beats 48 + 0, so it becomes
                                // tallest with totalheight 12.
                                int newTotalHeight = dependent.DesignHeight + OffsetHeight;
                                if (tallest == null || newTotalHeight > tallest.DesignHeight + totalheight) // Finds the tallest dependent component
                                {
                                    tallest = dependent;
                                    totalheight = OffsetHeight;
                                }
                            }
                        }

                        // Removes dead IDs so later passes and GetRequiredPostHeight no longer see
                        // them.
                        foreach (Guid g in missingdependents)
                        {
                            foundPost.DependentComponents.Remove(g);
                        }
                    }
                    else
                    {
                        tallest = ParentTab.GetComponent2DFromID(foundPost.DependentComponents[0]);
                    }
                    break;
            }

            // GetItemsThatAffectInheritance is read from the old post before it is removed from
            // the canvas.
            inheritItems = GetItemsThatAffectInheritance(foundPost);

            

            try
            {
                #region Check Post Heights

                double HeightFromRestricedPost = 0;

                // This is used to ensure things like a 3' 10" upper deck (4'post) w/ a 15" leg (12" post) doesn't end up requiring a 3'10" post
                if (foundPost.Family.ToUpper() == "POST INSERTABLE")
                {
                    // For a post-insertable family the absolute height read from the post's own
                    // file acts as a floor on minHeight. The comparison with the required height
                    // follows below.
                    HeightFromRestricedPost = Utilities.Utilities.GetAbsPostHeightfromFile(foundPost.FileName, foundPost.SystemType);
                }

                // Sets the working height from all current dependents. It is compared against the
                // thresholds below and passed into the standard post lookup.
                minHeight = GetRequiredPostHeight(component2D, foundPost.DependentComponents, foundPost.ID, SystemType);

                if (HeightFromRestricedPost > minHeight) minHeight = HeightFromRestricedPost;

                // The second hyphen-separated segment of the file name marks a cut post when it
                // contains 'F'. A name with no hyphen throws, and the catch returns false.
                string[] splitName = foundPost.FileName.Split('-');
                bool replaceCutPost = splitName[1].Contains('F');
                string name = string.Empty;

                string mountType = "In_Ground";

                // The restricted flag is turned into a forced mount here.
                if (FoundRestriced)
                {
                    // Overwrites the caller's argument, so the restricted case wins over any
                    // mounting the caller asked for.
                    forceMountingType = "In_Ground";
                }


                // With no forced mount, the tallest dependent decides. ANY follows its ActiveMount
                // and stays In_Ground if that is neither value. NONE uses the design's mounting
                // type, and any other value is used as written.
                if (forceMountingType == string.Empty)
                {
                    if (tallest.MountingType.ToUpper() == "ANY")
                    {
                        if (tallest.ActiveMount == ActiveMountEnum.InGround) mountType = "In_Ground";
                        else if (tallest.ActiveMount == ActiveMountEnum.SurfaceMount) mountType = "Surface_Mount";
                    } 
                    else if(tallest.MountingType.ToUpper() == "NONE")
                    {
                        mountType = ParentTab.KCD_Data.MountingType;
                    }
                    else mountType = tallest.MountingType;
                } else mountType = forceMountingType;

                // RV5 names come from the post location and mount type. Other systems use
                // minHeight, age range and system type. The restricted in-ground case passes an
                // explicit in-ground mount, and the rest use the design's ActiveMount.
                if (SystemType.ToUpper() == "RV5")
                {
                    name = QuavivanComponents.Instance.GetRVPostFileName(tallest, postInformation, mountType);
                }
                else { 
                    if (FoundRestriced && mountType == "In_Ground")
                    {
                        name = QuavivanComponents.Instance.GetPostFileName(tallest, minHeight, ParentTab.KCD_Data.AgeRange, ParentTab.KCD_Data.SystemType, ActiveMountEnum.InGround, "In_Ground");
                    }
                    else name = QuavivanComponents.Instance.GetPostFileName(tallest, minHeight, ParentTab.KCD_Data.AgeRange, ParentTab.KCD_Data.SystemType, ParentTab.KCD_Data.ActiveMount);
                }
                #endregion

                
                #region Post Swap/Revision
                // A cut post is never swapped. With debug off this branch does nothing and control
                // reaches the final return false.
                if (replaceCutPost) // if post is already a cut post, don't try to trim it more
                {
                    if (debug)
                    {
                        Console.WriteLine(string.Format("Cannot swap post, Cut Post Detected.", origName));
                        return false;
                    }
                }
                else if (!replaceCutPost && foundPost.FileName != name)     // if post isn't a cut post, and the name is not the same
                {

                    // Non-RV5 posts are swapped only when minHeight is at most 23, and RV5 posts
                    // only at most 228. A non-RV5 post above 23 matches no branch and returns
                    // false at the end.
                    if (SystemType.ToUpper() != "RV5" && minHeight <= 23)
                    {
    #region Swap In Standard (Non-Revolution) Post
                        try
                        {
                            // The surface-mount entry is removed while the old post is still
                            // known, before it leaves the canvas children. Failures in this step
                            // are ignored so the swap can continue.
                            if (ParentTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT" && foundPost.ActiveMount == ActiveMountEnum.SurfaceMount)
                            {
                                DesignTabFunctions.RemoveFromSurfaceMountDictionary(ParentTab, foundPost);
                            }
                            Children.Remove(foundPost);                                 // Removes the post
                        }
                        catch { }
                        try
                        {
                            // Removal from the 3D viewport is separate from the 2D removal, so a
                            // missing 3D counterpart only logs and does not stop the swap.
                            Component3D world3d = ParentTab.GetComponent3DFromID(foundPost.ID);
                            ParentTab.ViewPort3d.DeleteComponent3D(world3d);            // Removes it from the 3d world.
                        }
                        catch
                        {
                            Console.WriteLine("Cannot delete 3D post");
                        }

                        // Inserts the new post of appropriate height
                        string postName = string.Empty;

                        // In the restricted case the name already worked out from the tallest
                        // dependent is reused. Otherwise the file name is looked up again from the
                        // old post with the design's settings.
                        if (FoundRestriced && mountType == "In_Ground")
                        {
                            postName = name;
                        }
                        else postName = QuavivanComponents.Instance.GetPostFileName(foundPost, minHeight, ParentTab.KCD_Data.AgeRange, ParentTab.KCD_Data.SystemType, ParentTab.KCD_Data.ActiveMount);
                        Component2D newPost = new Component2D();
                        // The object created above is discarded; LoadComponent2D supplies the
                        // instance actually used.
                        newPost = Utilities.Utilities.LoadComponent2D(postName, ParentTab.LibraryPath);

                        // assigns it the same ID, so it replaces the appropriate post info
                        newPost.ID = foundPost.ID;
                        // Copying the dependents, position, transform, accessories and footing
                        // points lets the new post take the old one's place without any
                        // PostInformation needing to change.
                        newPost.DependentComponents.AddRange(foundPost.DependentComponents);
                        newPost.Position = foundPost.Position;
                        newPost.RenderTransform = foundPost.RenderTransform;
                        // A Z index of 1000 keeps the post drawn above ordinary canvas items.
                        newPost.SetValue(Canvas.ZIndexProperty, 1000);
                        newPost.Layer = tallest.Layer;
                        newPost.AccessoryLocations.AddRange(foundPost.AccessoryLocations);
                        // The old mount is copied first so that an unmatched design mounting type
                        // in the switch below leaves it unchanged.
                        newPost.ActiveMount = foundPost.ActiveMount;
                        newPost.FootingPoints = foundPost.FootingPoints;
                        // The revision comes from the component dictionary entry for the loaded
                        // file name, so that file must exist in ComponentDataDictionary.
                        newPost.Revision = ComponentDataDictionary.Instance[newPost.FileName].Revision;
                        newPost.DesignTab = ParentTab;

                        if (FoundRestriced && mountType == "In_Ground")
                        {
                            newPost.ActiveMount = ActiveMountEnum.InGround;
                        }
                        else
                        {

                            // Only IN_GROUND and SURFACE_MOUNT change the mount; any other design
                            // mounting type keeps the value copied from the old post.
                            switch(ParentTab.KCD_Data.MountingType.ToUpper())
                            {
                                case "IN_GROUND":
                                    newPost.ActiveMount = ActiveMountEnum.InGround;
                                    break;

                                case "SURFACE_MOUNT":
                                    newPost.ActiveMount = ActiveMountEnum.SurfaceMount;
                                    break;


                                default: { }break;
                            }

                            


                        }

                        // Invoke changes on POST ACCESSORIES ONLY
                        if (newPost.SystemType != "RV5")
                        {
                            // Each accessory that still exists takes its height from the new
                            // post's file name so it sits on top of the resized post; missing
                            // accessories are skipped.
                            foreach (AccessoryInformation accessory in newPost.AccessoryLocations)
                            {
                                Component2D foundAccessory = ParentTab.GetComponent2DFromID(accessory.AccessoryID);

                                if(foundAccessory != null)
                                {
                                    foundAccessory.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(newPost.FileName, false);
                                    InvokeComponentModified(foundAccessory);
                                } 
                            }
                        }

                        // InheritColorOverride returns the post to use, so its result replaces
                        // newPost before the post is announced.
                        newPost = InheritColorOverride(newPost, foundPost, inheritItems);   // sets the color of the new post to the color of the old one

                        // The add event fires only after ID, dependents and mount are all set, so
                        // listeners see the finished replacement.
                        InvokeComponentAdded(newPost);

                        // Cap and fillers are refreshed for the new height, and RecolorPost is
                        // then called with the post's ID.
                        UpdatePostCap(newPost);

                        if (ShowFillers) UpdateFillers(newPost);                            // updates fillers
                        
                        DesignTabFunctions.RecolorPost(ParentTab, newPost.ID);
                        return true;
                    #endregion

    }
                    else if (SystemType.ToUpper() == "RV5" && minHeight <= 228)
    {
    #region Swap In Revolution Post
                        // Same removal order as the standard swap: surface-mount dictionary entry,
                        // then canvas child, each failure ignored.
                        try
                        {
                            if (ParentTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT" && foundPost.ActiveMount == ActiveMountEnum.SurfaceMount)
                            {
                                DesignTabFunctions.RemoveFromSurfaceMountDictionary(ParentTab, foundPost);
                            }
                            Children.Remove(foundPost);                                 // Removes the post

                        }
                        catch { }

                        // removes the post from the 3d world
                        Component3D world3d = ParentTab.GetComponent3DFromID(foundPost.ID);

                        // The 3D lookup runs outside the try block; only the delete itself is
                        // guarded.
                        try
                        {
                            ParentTab.ViewPort3d.DeleteComponent3D(world3d);            // Removes it from the 3d world.
                        }
                        catch
                        {
                            Console.WriteLine("Cannot delete 3D post");
                        }

                        // Inserts the new post of appropriate height
                        string revolutionPostFilename = string.Empty;

                        // With at least one dependent the tallest one picks the RV post file. With
                        // none, the old post itself and the design's mounting type are used.
                        List<Component2D> dependents = GetDependentsFromComponent2D(foundPost);

                        if(dependents.Count >= 1)
                        {
                            revolutionPostFilename = QuavivanComponents.Instance.GetRVPostFileName(tallest, postInformation, mountType);
                        }
                        else if (dependents.Count == 0)
                        {
                            revolutionPostFilename = QuavivanComponents.Instance.GetRVPostFileName(foundPost, postInformation, ParentTab.KCD_Data.MountingType);
                        }
                        Component2D newPost = new Component2D();
                        // As in the standard swap, the loaded component replaces the empty one
                        // created above.
                        newPost = Utilities.Utilities.LoadComponent2D(revolutionPostFilename, ParentTab.LibraryPath);

                        // assigns it the same ID, so it replaces the appropriate post info
                        newPost.ID = foundPost.ID;
                        newPost.DependentComponents.AddRange(foundPost.DependentComponents);
                        newPost.Position = foundPost.Position;
                        newPost.RenderTransform = foundPost.RenderTransform;
                        newPost.SetValue(Canvas.ZIndexProperty, 1000);
                        newPost.Layer = tallest.Layer;
                        newPost.AccessoryLocations.AddRange(foundPost.AccessoryLocations);
                        newPost.ActiveMount = foundPost.ActiveMount;
                        newPost.FootingPoints = foundPost.FootingPoints;
                        newPost.Revision = ComponentDataDictionary.Instance[newPost.FileName].Revision;
                        newPost.DesignTab = ParentTab;

                        // For RV posts the mount follows the file name: a name containing "-SM" is
                        // surface mount and any other is in-ground.
                        if (newPost.FileName.Contains("-SM"))newPost.ActiveMount = ActiveMountEnum.SurfaceMount;
                        else newPost.ActiveMount = ActiveMountEnum.InGround;

                        // Diagnostic output only runs when the local debug flag is turned on.
                        if(debug)
                        {
                            Console.WriteLine();
                            Console.WriteLine(string.Format("The new post information:\nID: {0}\nName: {1}\nFilename: {2}\nSystem Type: {3}\nActive Mount: {4}", newPost.ID, newPost.ComponentName, newPost.FileName, newPost.SystemType, newPost.ActiveMount));
                        }    

                        // Invoke changes on POST ACCESSORIES ONLY
                        if (newPost.SystemType != "RV5")
                        {
                            // Accessory heights are updated only when the loaded post's system
                            // type is not RV5.
                            foreach (AccessoryInformation accessory in newPost.AccessoryLocations)
                            {
                                Component2D foundAccessory = ParentTab.GetComponent2DFromID(accessory.AccessoryID);

                                foundAccessory.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(newPost.FileName, false);
                                if (debug) Console.WriteLine(string.Format(string.Format("The new post is not a Revolution post. Invoking ComponentModified for {0} [{1}]", foundAccessory.ComponentName, foundAccessory.ID)));
                                InvokeComponentModified(foundAccessory);
                            }
                        }

                        if (debug) Console.WriteLine(string.Format("Invoking ComponentAdded for {0} [{1}]", newPost.ComponentName, newPost.ID));
                        InvokeComponentAdded(newPost);

                        // Post caps are refreshed only for non-RV5 posts; fillers and recoloring
                        // run for every RV swap.
                        if(newPost.SystemType != "RV5")
                        {
                            if(debug)Console.WriteLine(string.Format("Updating post cap for {0}", newPost.ComponentName));
                            UpdatePostCap(newPost);
                        }

                        if (ShowFillers)
                        {
                            if(debug)Console.WriteLine(string.Format("Updating dependent component fillers (if any exist)"));
                            UpdateFillers(newPost);                            // updates fillers
                        }

                        DesignTabFunctions.RecolorPost(ParentTab, newPost.ID);
                        return true;
                        #endregion
                    }
                    else if(SystemType.ToUpper() == "RV5") 
                    {
                        // RV5 posts above the limit, or in the 22–23 range edge not reached here,
                        // are left in place; only their fillers are refreshed and false is
                        // returned.
                        if(debug && minHeight > 228) Console.WriteLine(string.Format("Revolution component height is greater than 228 inches ({0})", minHeight));

                        if(ShowFillers)
                        {
                            if (debug) Console.WriteLine(string.Format("Updating dependent component fillers"));
                            UpdateFillers(foundPost);                        // Update fillers
                        }
                        return false;
                    }
                }
                else if (!replaceCutPost && foundPost.FileName == name)        
                {
                    // When the computed name equals the current file name no swap is needed, but
                    // fillers still follow the dependents' new shape.
                    if (ShowFillers)
                    { 
                        if (debug) Console.WriteLine(string.Format("Updating dependent component fillers"));
                        UpdateFillers(foundPost);                        // Update fillers
                    }

                    if (debug) Console.WriteLine(string.Format("Post Swap Not Needed - {0} [{1}]", foundPost.ComponentName, foundPost.ID));
                    return false;
                }
                #endregion
            }
            catch { return false; }
            // Reached when no branch returned, for example for a cut post with debug off or a
            // non-RV5 height above 23.
            return false;
        }

        /// <summary>
        /// Runs the PostInformation-only UpdatePostHeight overload for every location that has a
        /// post. Standard locations are used for non-RV5 components and RV locations for RV5 ones,
        /// which always pass the literal "RV5".
        /// </summary>
        public void UpdatePostHeights(PanelControl2D panelControl2D, Component2D component2d, string forceMountingType)
        {
            bool debug = false;

            // && binds tighter than ||, so this reads as non-RV5 with standard locations, or RV5
            // with RV locations.
            if (component2d.SystemType.ToUpper() != "RV5" && component2d.PostLocations.Count > 0 ||
                (component2d.SystemType.ToUpper() == "RV5" && component2d.RVPostLocations.Count > 0))
            {
                try
                {
                    // An exception on one post ends the loop, so later posts on the same component
                    // are not updated.
                    if(component2d.SystemType.ToUpper() != "RV5")
                    {
                        foreach (PostInformation post in component2d.PostLocations)
                        {
                            if (post.HasPost)
                            {
                                // Updates the post height
                                UpdatePostHeight(post, component2d.SystemType, forceMountingType);
                            }
                        }
                    } else
                    {
                        foreach (PostInformation post in component2d.RVPostLocations)
                        {
                            if (post.HasPost)
                            {
                                // Updates the post height
                                UpdatePostHeight(post, "RV5", forceMountingType);
                            }
                        }
                    }
                }
                catch
                {
                    if (debug) Console.WriteLine("Error updating post heights");
                }
            }
        }

        // Updates the posts connected to a component
        public void UpdatePosts(Component2D component2D, bool Execute, string forceMountingType)
        {
            // pcount works as a re-entry guard. A call made while another is running moves it from
            // 1 to 2, resets it to 1 and returns at once. The running call's final decrement then
            // brings it back to 0. When Execute is false the counter goes up and down with no
            // other effect.
            try
            {
                pcount++;
                if (pcount > 1)
                {
                    pcount = 1;
                    return;
                }
                // Each located post goes one of three ways. It merges into a post already at its
                // new point, or moves there, or is detached from a shared post and replaced by a
                // new one.
                if (Execute)
                {
                    foreach (PostInformation post in component2D.PostLocations)
                    {
                        if (!post.HasPost) { continue; }

                        // TransformToAncestor requires the component to be a descendant of this
                        // canvas; otherwise it throws and the catch only restores pcount.
                        Point postNewPos = component2D.TransformToAncestor(this).Transform(post.Position);     // Figures out its new position to check where to reassign the post

                        // Locations whose post no longer exists are skipped.
                        Component2D postAtNewPos = ParentTab.GetComponent2DFromID(post.PostID);

                        if (postAtNewPos == null)
                        {
                            continue;
                        }

                        // When the post has exactly one color override and the location has none
                        // recorded yet, that color is stored on the location so a replacement can
                        // keep it.
                        if (postAtNewPos.ColorOverrides.Count == 1 && post.PostOverrideColor == string.Empty) post.PostOverrideColor = postAtNewPos.ColorOverrides.First().Value;

                        if (postAtNewPos.DependentComponents.Count == 1)        // if there's only ever been 1 dependent component
                        {
                            // The post's own entry is removed from the search result so only other
                            // posts at the new point count.
                            List<Component2D> posts = FindStandardPostsAtPoint(postNewPos);
                            if (posts.Count > 0 && posts.Contains(postAtNewPos)) { posts.Remove(postAtNewPos); }

                            // Exactly one other post triggers a merge. The old post is deleted,
                            // the location is pointed at the other post's ID, and the component is
                            // added as one more of its dependents. The other post's height is then
                            // recomputed.
                            if (posts.Count == 1)       // if there is a post where it connects, collapse them
                            {
                                InvokeComponentDeleted(postAtNewPos); // makes sure we don't have any stray post references left (which is a bug that hasn't been discovered yet).

                                post.PostID = posts[0].ID;
                                posts[0].DependentComponents.Add(component2D.ID);
                                UpdatePostHeight(component2D, post, postAtNewPos.SystemType, forceMountingType);
                            }
                            else
                            {
                                // With no other post, or more than one, the lone post simply moves
                                // to the new point and its accessories move with it.
                                postAtNewPos.Position = postNewPos;
                                if (postAtNewPos.AccessoryLocations.Count > 0)
                                {
                                    foreach (AccessoryInformation info in postAtNewPos.AccessoryLocations)
                                    {
                                        Component2D foundAccessory = ParentTab.GetComponent2DFromID(info.AccessoryID);
                                        if (foundAccessory != null)
                                        {
                                            // Accessories copy the post's position and, when it
                                            // has any, its color overrides.
                                            foundAccessory.Position = postAtNewPos.Position;
                                            if (postAtNewPos.ColorOverrides.Count > 0) { foundAccessory.ColorOverrides = postAtNewPos.ColorOverrides; }

                                            // fixes an issue where accessories were hanging off of cut posts.

                                            string[] fileName = postAtNewPos.FileName.Split('-');

                                            // The third hyphen-separated part of the post's file
                                            // name decides accessory height. R5 or R35 takes the
                                            // full height from the file name, and any other value
                                            // takes 2 less, e.g. 48 becomes 46. The name needs at
                                            // least three parts.
                                            if (fileName[2] == "R5" || fileName[2] == "R35") foundAccessory.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(postAtNewPos.FileName, false);
                                            else foundAccessory.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(postAtNewPos.FileName, false) - 2;

                                            foundAccessory.UpdateLayout();
                                            InvokeComponentModified(foundAccessory);
                                        }
                                    }
                                }
                            }
                        }
                        else if (postAtNewPos.DependentComponents.Count > 1)    // if there are multiple dependecnt components
                        {
                            // A post shared by several components stays in place; only this
                            // component is detached before the post's height is recomputed for the
                            // rest.
                            postAtNewPos.DependentComponents.Remove(component2D.ID);    // remove the dependent and leave the post there
                            UpdatePostHeight(post, postAtNewPos.SystemType, forceMountingType);       // update the post height

                            // The location is cleared and the color is reapplied from the kept
                            // post before AddPost creates a new post for this component.
                            post.ClearPost();           // reset the post
                            if (postAtNewPos.ColorOverrides.Count == 1 && post.PostOverrideColor == string.Empty) post.PostOverrideColor = postAtNewPos.ColorOverrides.First().Value;
                            AddPost(component2D, post, true, true);     // add a new one
                        }

                        // Fires for the post found at the start of this pass, whether it was
                        // moved, kept for others or deleted in a merge.
                        InvokeComponentModified(postAtNewPos);
                    }

                    // RV locations follow the same three cases, but without accessory or color
                    // handling. A merged post is recomputed with no forced mount, and a detached
                    // location gets its new post from AddRVPost.
                    foreach (PostInformation rvpost in component2D.RVPostLocations)
                    {
                        if (!rvpost.HasPost) { continue; }

                        Point postNewPos = component2D.TransformToAncestor(this).Transform(rvpost.Position);     // Figures out its new position to check where to reassign the post

                        Component2D postAtNewPos = ParentTab.GetComponent2DFromID(rvpost.PostID);

                        if (postAtNewPos == null)
                        {
                            continue;
                        }


                        if (postAtNewPos.DependentComponents.Count == 1)        // if there's only ever been 1 dependent component
                        {
                            List<Component2D> posts = FindRVPostsAtPoint(postNewPos);
                            if(posts.Count > 0) posts.Remove(postAtNewPos);

                            if (posts.Count == 1)       // if there is a post where it connects, collapse them
                            {
                                InvokeComponentDeleted(postAtNewPos); // makes sure we don't have any stray post references left (which is a bug that hasn't been discovered yet).

                                rvpost.PostID = posts[0].ID;
                                posts[0].DependentComponents.Add(component2D.ID);
                                UpdatePostHeight(rvpost, "RV5", string.Empty);
                            }
                            else
                            {
                                postAtNewPos.Position = postNewPos;
                            }
                        }
                        else
                        {
                            postAtNewPos.DependentComponents.Remove(component2D.ID);    // remove the dependent and leave the post there
                            UpdatePostHeight(rvpost, "RV5", forceMountingType);       // update the post height

                            rvpost.ClearPost();           // reset the post
                            AddRVPost(component2D, rvpost, false);     // add a new one
                        }

                        InvokeComponentModified(postAtNewPos);
                    }

                    // Errors gathered while processing both kinds of location are shown once,
                    // after all posts are handled.
                    Errors.Instance.DisplayErrors();
                }
                // Undoes this call's increment on normal exit; the catch does the same on failure.
                pcount--;
            }
            catch { pcount--; }
        }
        // Add multiple version so it updates the post twice, which avoids issues where the datagrid doesn't properly update the height value for the shorter post.
        public void UpdatePosts(Component2D component2D, bool Execute, int multiple)
        {
            // Runs the full update multiple times with no forced mount; zero or a negative count
            // does nothing. Each pass goes through the pcount guard on its own, because the
            // counter is back at 0 between passes.
            for (int i = 1; i <= multiple; i++) UpdatePosts(component2D, Execute, string.Empty);
        }
        public void UpdatePosts(Component2D component2D, bool Execute, int multiple, string forceMountingType)
        {
            // Same repetition, passing the forced mounting type on every pass.
            for (int i = 1; i <= multiple; i++)
            {
                UpdatePosts(component2D, Execute, forceMountingType);
            }
        }

        /// <summary>
        /// Handles one standard post location using the same merge, move or detach logic as the
        /// UpdatePosts loop. This version has no pcount guard and copies no color from the post
        /// first. It always passes an empty forced mount.
        /// </summary>
        public void UpdatePost(PostInformation postInformation, Component2D dependent)
        {
            Point postNewPos = dependent.TransformToAncestor(this).Transform(postInformation.Position);     // Figures out its new position to check where to reassign the post

            Component2D postAtNewPos = ParentTab.GetComponent2DFromID(postInformation.PostID);
            if (postAtNewPos == null) return; // in here because it throws an error

            if (postAtNewPos.DependentComponents.Count == 1)        // if there's only ever been 1 dependent component
            {
                List<Component2D> posts = FindStandardPostsAtPoint(postNewPos);
                if (posts.Count > 0 && posts.Contains(postAtNewPos)) { posts.Remove(postAtNewPos); }

                if (posts.Count == 1)       // if there is a post where it connects, collapse them
                {
                    InvokeComponentDeleted(postAtNewPos); // makes sure we don't have any stray post references left (which is a bug that hasn't been discovered yet).

                    postInformation.PostID = posts[0].ID;
                    posts[0].DependentComponents.Add(dependent.ID);
                    UpdatePostHeight(dependent, postInformation, postAtNewPos.SystemType, string.Empty);
                }
                else
                {
                    // The move path drags accessories along and sets their heights exactly as
                    // UpdatePosts does, including the R5/R35 rule and the 2-unit reduction.
                    postAtNewPos.Position = postNewPos;
                    if (postAtNewPos.AccessoryLocations.Count > 0)
                    {
                        foreach (AccessoryInformation information in postAtNewPos.AccessoryLocations)
                        {
                            Component2D foundAccessory = ParentTab.GetComponent2DFromID(information.AccessoryID);
                            if (foundAccessory != null)
                            {
                                foundAccessory.Position = postAtNewPos.Position;
                                if (postAtNewPos.ColorOverrides.Count > 0) { foundAccessory.ColorOverrides = postAtNewPos.ColorOverrides; }

                                // fixes an issue where accessories were hanging off of cut posts.

                                string[] fileName = postAtNewPos.FileName.Split('-');

                                if (fileName[2] == "R5" || fileName[2] == "R35") foundAccessory.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(postAtNewPos.FileName, false);
                                else foundAccessory.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(postAtNewPos.FileName, false) - 2;

                                foundAccessory.UpdateLayout();
                                InvokeComponentModified(foundAccessory);
                            }
                        }
                    }
                }
            }
            else if (postAtNewPos.DependentComponents.Count > 1)    // if there are multiple dependecnt components
            {
                // The shared post keeps its other dependents and has its height recomputed before
                // this dependent gets its own new post.
                postAtNewPos.DependentComponents.Remove(dependent.ID);    // remove the dependent and leave the post there
                UpdatePostHeight(postInformation, postAtNewPos.SystemType, string.Empty);       // update the post height

                postInformation.ClearPost();           // reset the post
                AddPost(dependent, postInformation, true, true);     // add a new one
            }

            // The modified event is raised for the original post in every path that got past the
            // null check.
            InvokeComponentModified(postAtNewPos);
        }
    }
}
