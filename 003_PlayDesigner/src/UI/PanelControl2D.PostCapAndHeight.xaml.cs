/*
 * Works out and applies the post parts a post needs on this canvas: its cap and its height.
 * UpdatePostHeight resolves the post from a PostInformation and uses TestPost to decide whether to
 * go on. It picks the dependent whose top sits highest and gets the needed height from
 * GetRequiredPostHeight. For an uncut post within the height limit, it removes the old post from
 * the 2D canvas and the 3D viewport and loads a replacement file. The replacement keeps the old
 * post's ID, dependents and position and takes over its colour override through
 * InheritColorOverride. It is then added back and passed to UpdatePostCap, the fillers and the
 * recolouring, which all look the post up again by that ID.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Windows.Media.Media3D;
using System.Linq;
using Point = System.Windows.Point;
using System.Security.Cryptography.X509Certificates;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class PanelControl2D : Canvas
    {
        /// <summary>
        /// Adds a post cap to the post.
        /// </summary>
        /// <param name="post">Post to add the post cap to</param>
        /// <remarks>
        /// A dome post cap is added unless a dependent component does not require post caps
        /// or the post is a Revolution post.
        /// </remarks>
        public void UpdatePostCap(Component2D post)
        {
            // The design tab is filled in before the family check, so a post of any family leaves
            // with a tab set.
            if (post != null && post.DesignTab == null)
            {
                post.DesignTab = ParentTab;
            }

            #region PostMustBeRightType

            //return if the post is not one of these types
            var goodFamilies = new List<string>() { "POSTS", "POSTS - REVOLUTION", "POST INSERTABLE" };
            // Any exception thrown in the block below is caught, written to the console and
            // ignored, so the method returns normally and may have done only part of its work.
            try
            {
                var IfPostDoesNotKeepCap = true;
                // Family names are upper-cased before the lookup, so the match ignores case. A
                // null post, or a post of any other family, returns with nothing changed.
                if (post == null || !goodFamilies.Contains(post.Family.ToUpper())) return;

                bool removeInvalidSwap = false;

                //Check if Post is Insertable, if it is we are working with a smaller family of posts.
                if (post.Family.ToUpper() != "POST INSERTABLE")
                {
                    // Dependents are checked in list order. The first ID that no longer resolves
                    // marks the post for deletion and stops the scan. A resolvable dependent whose
                    // data says it needs no post caps has its caps removed, and the method returns
                    // without adding a cap or queuing any cleanup. So a missing dependent that
                    // comes earlier in the list wins over a cap-free one that comes later.
                    foreach (var dID in post.DependentComponents)
                    {
                        if (DesignTabFunctions.GetComponent2DFromID(ParentTab, dID) == null)
                        {
                            removeInvalidSwap = true;
                            break;
                        }
                        Component2D component = DesignTabFunctions.GetComponent2DFromID(ParentTab, dID);
                        if (!ComponentDataDictionary.Instance[component.FileName].PostCapsRequired)
                        {
                            IfPostDoesNotKeepCap = false;
                            RemovePostCapsFromComponent(component);
                            return;
                        }
                    }
                    // A post that still lists a dependent which cannot be found is deleted by its
                    // GUID. Orphaned posts and attachments are then swept, passing the tab's
                    // Loading flag. The cap cleanup is not run here but queued on the tab under a
                    // name string, with the main window's FCLimit.
                    if (removeInvalidSwap)
                    {
                        DesignTabFunctions.DeleteComponentByGUID(ParentTab, post.ID, false, true);
                        DesignTabFunctions.DeleteOrphanedPosts(ParentTab, loading: ParentTab.Loading);
                        DesignTabFunctions.DeleteOrphanedAttachments(ParentTab, loading: ParentTab.Loading);
                        Action action = () => { DesignTabFunctions.CleanupOrphanPostCaps(ParentTab, true, false, false); };
                        ParentTab.QueFunction("CleanupOrphanPostCaps(true, false, false)", action, ParentTab.MainWindow.FCLimit);

                        //Prevent Deeper Orphan Post Removals
                        return;
                    }

                    // Revolution (RV5) posts never get the Dome cap from this path. The system
                    // type is upper-cased before the compare.
                    if (IfPostDoesNotKeepCap && post.SystemType.ToUpper() != "RV5")
                        AddDefaultPostCap(post, "Dome");

                    // The orphan-cap cleanup is queued for every non-insertable post that gets
                    // this far, whether or not a cap was just added.
                    Action action2 = () => { DesignTabFunctions.CleanupOrphanPostCaps(ParentTab, true, false, false); };
                    ParentTab.QueFunction("CleanupOrphanPostCaps(true, false, false)", action2, ParentTab.MainWindow.FCLimit);
                }
                else
                {
                    // An insertable post skips the dependent checks and always asks for a Dome
                    // cap. When a cap component comes back, its 3D twin is found by the same ID
                    // and recoloured with the tab's colour scheme. No cleanup is queued on this
                    // path.
                    Component2D component2d = AddDefaultPostCap(post, "Dome");

                    if (component2d != null)
                    {
                        Component3D postCap3d = DesignTabFunctions.GetComponent3DFromID(ParentTab, component2d.ID);
                        DesignTabFunctions.RecolorComponentUsingScheme(ParentTab, postCap3d, ParentTab.KCD_Data.ColorScheme);
                    }
                }
            }
            catch
            {
                Console.WriteLine("Error detected while updating post cap");
            }

            #endregion PostMustBeRightType
        }

        /// <summary>
        /// Scans every dependent of the post and returns the largest height any of them requires.
        /// That running peak is kept in TrussHeight, which only ever rises. An empty dependent list
        /// returns 0, and so does any dependent ID that fails to resolve, even if heights were
        /// already found for earlier ones.
        /// </summary>
        public double GetRequiredPostHeight(Component2D component2d, List<Guid> DependentComponents, Guid PostID, string SystemType)
        {
            double maxHeight = 0;
            bool TrussRequired = false;
            bool inGroundHasten = false;
            double TrussHeight = 0;

            // For each item attached to this post, find the height requirement.
            foreach (Guid dID in DependentComponents)
            {
                Component2D childComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, dID);
                // One unresolved dependent aborts the whole scan with 0 and discards any heights
                // already gathered.
                if (childComponent == null) return 0;

                //This post item has extra post height requirement
                if (ComponentDataDictionary.Instance.ContainsKey(childComponent.FileName) && ComponentDataDictionary.Instance[childComponent.FileName].RequiredPostHeight > 0)
                {
                    // The child's fixed required height is skipped if any dependent's file name
                    // appears in the child's exclusion list. The list of dependents checked
                    // includes the child itself.
                    bool contained = false;
                    foreach (Guid ID in DependentComponents)
                    {
                        string fn = DesignTabFunctions.GetComponent2DFromID(_parentTab, ID).FileName;
                        if (fn != null)
                        {
                            if (ComponentDataDictionary.Instance[childComponent.FileName].ReqPostHeightExclude.Contains(fn))
                            {
                                contained = true;
                                break;
                            }
                        }
                    }
                    if (!contained)
                    {
                        // The cast to int truncates the larger value. For example, a required
                        // height of 30.7 against a current maximum of 24 gives 30.
                        maxHeight = (int)Math.Max(maxHeight, ComponentDataDictionary.Instance[childComponent.FileName].RequiredPostHeight);
                    }

                    // TrussHeight follows maxHeight upward only, so a later, lower value never
                    // reduces the result.
                    if (TrussHeight < maxHeight) TrussHeight = maxHeight;
                }
                else
                {
                    double postHeight = 0;
                    // This flag is rebuilt for each child. It is set when any dependent's name
                    // contains ORBITAL, in any case, and it changes the added amounts in the
                    // branches below.
                    var DeckPlaygroundOrBackStop = false;
                    foreach (Guid ID in DependentComponents)
                    {
                        Component2D c2d = DesignTabFunctions.GetComponent2DFromID(ParentTab, ID);
                        if (c2d != null)
                        {
                            if(c2d.ComponentName.ToUpper().Contains("ORBITAL"))
                            {
                                DeckPlaygroundOrBackStop = true;
                                break;
                            }
                        }
                    }
                    // For an inclined child, whole twelves of DesignHeight are taken with Floor,
                    // then 8 is added, or 4 for a roof or shade. Offsets are added for every
                    // location entry that names this post, read from RVPostLocations for an RV5
                    // child and PostLocations otherwise. Example: DesignHeight 66 gives Floor(5.5)
                    // = 5, so 13, or 9 for a roof, before offsets.
                    if (IsInclined(childComponent) && !DeckPlaygroundOrBackStop)
                    {
                        double ceiling = (int)Math.Ceiling(childComponent.DesignHeight / 12.0);
                        double floor = (int)Math.Floor(childComponent.DesignHeight / 12.0);
                        postHeight = floor + 8;
                        if (IsRoofOrShade(childComponent.Family))
                        {
                            postHeight -= 4;

                        }

                        if (childComponent.SystemType.ToUpper() == "RV5")
                        {
                            foreach (PostInformation pi in childComponent.RVPostLocations)
                            {
                                if (pi.PostID == PostID) postHeight += pi.HeightOffset;
                            }
                        }
                        else
                        {
                            foreach (PostInformation pi in childComponent.PostLocations)
                            {
                                if (pi.PostID == PostID) postHeight += pi.HeightOffset;
                            }
                        }

                        // Convert.ToInt32 rounds to the nearest whole number, with halves going to
                        // the even one, so 12.5 becomes 12.
                        maxHeight = Convert.ToInt32(Math.Max(maxHeight, postHeight));

                        if (TrussHeight < maxHeight) TrussHeight = maxHeight;
                    }
                    else
                    {
                        // This test uses the SystemType argument passed in for the post, not the
                        // child's own system type, unlike the inclined branch above.
                        if (SystemType.ToUpper() == "RV5")
                        {
                            if (childComponent.DesignHeight != 0)
                            {
                                // With increment 6 or 12, 48 divided by the increment and
                                // multiplied back gives 48, so the height is DesignHeight + 48.
                                // With increment 15, DesignHeight 60 (a multiple of 6) gives 108,
                                // and 45 gives 96. Any other increment leaves postHeight at 0
                                // before the roof and offset changes.
                                if (childComponent.Increment == 6 || childComponent.Increment == 12)
                                {
                                    double remainder = (48 / childComponent.Increment);
                                    postHeight = childComponent.DesignHeight + (childComponent.Increment * remainder);
                                }
                                else if (childComponent.Increment == 15)
                                {
                                    if (childComponent.DesignHeight % 6 == 0) postHeight = childComponent.DesignHeight + 48;
                                    else postHeight = childComponent.DesignHeight + 51;
                                }

                                if (IsRoofOrShade(childComponent.Family))
                                {
                                    postHeight -= 48;
                                }

                                foreach (PostInformation pi in childComponent.RVPostLocations)
                                {
                                    if (pi.PostID == PostID) postHeight += pi.HeightOffset;
                                }
                            }
                            else if (childComponent.DesignHeight == 0)
                            {
                                // A child with no design height starts from 90. Only the first
                                // matching RV offset is added, and no roof or shade reduction is
                                // made.
                                postHeight = 90;
                                foreach (var j in childComponent.RVPostLocations)
                                {
                                    if (PostID == j.PostID)
                                    {
                                        postHeight += j.HeightOffset;
                                        break;
                                    }
                                }
                            }
                        }
                        else//REGULAR-POST
                        {
                            // Non-RV5 heights work in twelves rounded up. DeckPlaygroundBool is
                            // fixed at true, so the orbital flag alone picks +6/-3 or +7/-4.
                            // Example: DesignHeight 180 gives Ceiling(15) + 7 = 22, or 18 for a
                            // roof, before offsets.
                            double ceiling = Math.Ceiling(childComponent.DesignHeight / 12.0);

                            bool DeckPlaygroundBool = true;

                            if(DeckPlaygroundOrBackStop && DeckPlaygroundBool)
                            {
                                postHeight = ceiling + 6;
                                if (IsRoofOrShade(childComponent.Family))
                                {
                                    postHeight -= 3;
                                }
                            }
                            else
                            {
                                postHeight = ceiling + 7;
                                if (IsRoofOrShade(childComponent.Family))
                                {
                                    postHeight -= 4;
                                }
                            }

                            foreach (PostInformation pi in childComponent.PostLocations)
                            {
                                if (pi.PostID == PostID) postHeight += pi.HeightOffset;
                            }
                        }

                        // Both flags are set if any dependent's data has the matching property.
                        // They are never reset between children, so once true they stay true for
                        // the rest of the scan.
                        foreach (Guid ID in DependentComponents)
                        {
                            Component2D dependantComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, ID);
                            if (dependantComponent != null)
                            {
                                ComponentData currentComponent = ComponentDataDictionary.Instance.ContainsKey(dependantComponent.FileName) ? ComponentDataDictionary.Instance[dependantComponent.FileName] : null;
                                if (currentComponent != null)
                                {
                                    if (currentComponent.CanBeModified) TrussRequired = true;
                                    if (currentComponent.CanModify) inGroundHasten = true;
                                }
                            }
                        }

                        // When both flags are set, maxHeight takes this child's height even if
                        // that is lower. The returned TrussHeight still keeps the highest value
                        // seen, because it is only raised below.
                        if (TrussRequired && inGroundHasten) maxHeight = postHeight;
                        else
                            maxHeight = Math.Max(maxHeight, postHeight);

                        if (TrussHeight < maxHeight) TrussHeight = maxHeight;
                    }
                }
            }
            // The result is the highest per-child height seen, or 0 when there are no dependents.
            return TrussHeight;
        }

        /// <summary>
        /// Get the dependent objects from a component2d
        /// </summary>
        /// <param name="component">the component2d to get the dependent objects from</param>
        /// <returns>List<Component2D> containing objects dependent on the component passed in</returns>
        private List<Component2D> GetDependentsFromComponent2D(Component2D component)
        {
            List<Component2D> dependents = new List<Component2D>();

            // Each ID is looked up and added without a null check, so the list holds one entry per
            // dependent ID, in the same order.
            if (component.DependentComponents.Count > 0)
            {
                foreach (Guid x in component.DependentComponents)
                {
                    dependents.Add(DesignTabFunctions.GetComponent2DFromID(ParentTab, x));
                }
            }

            return dependents;
        }

        private Dictionary<Guid, Component2D> GetItemsThatAffectInheritance(Component2D post2D)
        {
            // A new dictionary is built on each call, so the caller owns the instance it receives.
            Dictionary<Guid, Component2D> ItemsThatAffectInheritance = new Dictionary<Guid, Component2D>();

            return ItemsThatAffectInheritance;

        }



        private string TestPost(Component2D post2D)
        {
            // The result is a three-way string. "false" stops UpdatePostHeight with false, "true"
            // stops it with true and no swap, and the empty string lets it carry on.
            string CompatibilityStatus = string.Empty;
            try
            {
                // A missing post, a post with no dependents, or an exception while reading them
                // all give "false".
                if (post2D == null) return "false";
                if (post2D != null && post2D.DependentComponents.Count() == 0) return "false";

            }catch
            {
                return "false";
            }
            // Non-RV5 posts only carry on when their family is POSTS or POST INSERTABLE. RV5 posts
            // only carry on for POSTS - REVOLUTION or POSTS - REVOLUTION - NO CAP. Any other
            // family gives "true".
            if(post2D.SystemType.ToUpper() != "RV5")
            {
                if (post2D != null && post2D.Family.ToUpper() != "POSTS" && post2D.Family.ToUpper() != "POST INSERTABLE") return "true";
            }
            else
            {
                if (post2D != null && post2D.Family.ToUpper() != "POSTS - REVOLUTION" && post2D.Family.ToUpper() != "POSTS - REVOLUTION - NO CAP") return "true";
            }

            return CompatibilityStatus;
        }

        /// <summary>
        /// Looks through the given items for the first location entry that names post2D and carries
        /// an override colour, and copies that colour onto TargetPost. If the post has a dependent
        /// roof with castings, no colour is carried over. Instead, the override is blanked on every
        /// dependent's entry for that post. The same TargetPost instance is returned.
        /// </summary>
        private Component2D InheritColorOverride(Component2D TargetPost, Component2D post2D, Dictionary<Guid, Component2D> ItemsThatAffectInheritance)
        {
            string overrideColor = string.Empty;

            foreach(KeyValuePair<Guid, Component2D> kvp in ItemsThatAffectInheritance)
            {
                foreach(PostInformation pi in kvp.Value.PostLocations)
                {
                    // Only the first matching entry in each item is used, because of the break
                    // below. A blanked colour lets the outer loop move on to the next item.
                    if(pi.PostID == post2D.ID && pi.PostOverrideColor != string.Empty)
                    {
                        bool DependentRoofWithGroundHasten = DesignTabFunctions.HasDependentsRoofWithCastings(_parentTab, post2D);

                        if(!DependentRoofWithGroundHasten)
                            overrideColor = pi.PostOverrideColor;
                        else
                        {
                            overrideColor = string.Empty;
                            List<Component2D> items = DesignTabFunctions.GetDependentItemsForPostID(_parentTab, pi.PostID);
                            foreach(Component2D item in items)
                            {
                                foreach(PostInformation pi2 in item.PostLocations)
                                {
                                    if(pi2.PostID == post2D.ID)
                                    {
                                        pi2.PostOverrideColor = string.Empty;
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
                if(overrideColor != string.Empty)
                {
                    break;
                }
            }
            
            // The target's existing overrides are cleared only when a colour was found, so without
            // one they stay as they were.
            if(overrideColor != string.Empty)
            {
                TargetPost.ColorOverrides.Clear();
                if (overrideColor != string.Empty)
                {
                    // The colour is stored under the Posts_ key. It is also written into the
                    // matching location entry of every dependent of the target post, so they agree
                    // with the post.
                    TargetPost.ColorOverrides.Add("Posts_", overrideColor);

                    List<Component2D> dependents = DesignTabFunctions.GetDependentItemsForPostID(_parentTab, TargetPost.ID);
                    foreach(Component2D item in dependents)
                    {
                        // Items whose family is exactly Decks, compared with case, are left
                        // without the override.
                        if(item.Family == "Decks")
                        {
                            continue;
                        }
                        foreach(PostInformation pi in item.PostLocations)
                        {
                            if(pi.PostID == TargetPost.ID)
                            {
                                pi.PostOverrideColor = overrideColor;
                            }
                        }
                    }
                }
            }

            return TargetPost;
        }

        /// <summary>
        /// Attempt to swap out the post depending on the various heights of the dependent components.
        /// </summary>
        /// <param name="postInformation">the object representation of the post information</param>
        /// <param name="SystemType">What system type are we running?</param>
        /// <param name="forceMountingType">If there is a need to force the mounting type</param>
        /// <returns>true/false to see if the post height was update, anything in the string for the mounting type prevents the mounting type from being forced</returns>
        public bool UpdatePostHeight(PostInformation postInformation, String SystemType, String forceMountingType)
        {
            // This holds the height needed by the dependents. It decides whether a swap happens
            // and which post file is asked for.
            double maxHeight = 0;
            // The flag is fixed at false, so the debug writes below never print. A post found to
            // be cut therefore falls through to the final return false.
            bool IsDebugVersion = false;
            bool inGroundHasten = false;
            //vars used for ground hastening.
            Dictionary<Guid, Component2D> ItemsThatAffectInheritance = new Dictionary<Guid, Component2D>();

            // The post is found by the ID in the PostInformation. TestPost then handles a null
            // result.
            Component2D post = DesignTabFunctions.GetComponent2DFromID(ParentTab, postInformation.PostID);

            #region faraway

            Component2D droppedOn;

            // In the default case, the first dependent is the starting guess for the component the
            // post was dropped on. If that ID no longer resolves, the method gives up with false.
            switch (TestPost(post))
            {
                case "false": return false;
                case "true": return true;
                default:
                    droppedOn = DesignTabFunctions.GetComponent2DFromID(ParentTab, post.DependentComponents[0]);
                    if (droppedOn == null) return false;
                    break;
            }

            // This is the top offset of the current droppedOn. It starts at 0 for the first
            // dependent even when that dependent has offsets.
            int offsetHeight = 0;
            // With several dependents, the one whose DesignHeight plus its largest positive offset
            // beats droppedOn's height plus offsetHeight takes over. Example: the first dependent
            // has height 60, so the mark is 60. A second at 54 with offsets +12 and -6 gives 66,
            // becomes droppedOn and sets offsetHeight to 12.
            if (post.DependentComponents.Count > 1)
            {
                List<Guid> guidsToBeRemoved = new List<Guid>();
                List<Component2D> DependentComponentsList = new List<Component2D>();

                foreach (Guid dM in post.DependentComponents)
                {
                    Component2D c2d = DesignTabFunctions.GetComponent2DFromID(_parentTab, dM);
                    if (c2d != null)
                        DependentComponentsList.Add(c2d);
                }
                // Dependents that do not resolve are left out before sorting by descending
                // DesignHeight. Because the compare below is strict, a tie keeps the earlier one.
                var orderedDependentsList = DependentComponentsList.OrderByDescending(dc => dc.DesignHeight);

                foreach (Component2D item in orderedDependentsList)
                {
                    // An in-ground dependent forces an in-ground post when its file is on the
                    // restricted list, or when it is RV5 with an HDG mount.
                    if (item.MountingType.ToUpper() == "IN_GROUND")
                    {
                        if (ComponentDataDictionary.Instance.InGroundPostRestricted.Contains(item.FileName) || (item.SystemType == "RV5" && item.ActiveMount == ActiveMountEnum.HDG))
                            inGroundHasten = true;
                    }

                    if (item == null)
                    {
                        guidsToBeRemoved.Add(item.ID);
                        continue;
                    }
                    // Zero offsets are skipped, so topoffset only rises above 0 and botoffset only
                    // falls below 0. The offsets come from every location the item holds, in both
                    // lists, not only the entry for this post.
                    int topoffset = 0;
                    int botoffset = 0;
                    foreach (PostInformation pi in item.PostLocations)
                    {
                        if (pi.HeightOffset != 0)
                        {
                            if (topoffset < pi.HeightOffset) topoffset = pi.HeightOffset;
                            if (botoffset > pi.HeightOffset) botoffset = pi.HeightOffset;
                        }
                    }

                    foreach (PostInformation pi in item.RVPostLocations)
                    {
                        if (pi.HeightOffset != 0)
                        {
                            if (topoffset < pi.HeightOffset) topoffset = pi.HeightOffset;
                            if (botoffset > pi.HeightOffset) botoffset = pi.HeightOffset;
                        }
                    }

                    int tmp = item.DesignHeight + topoffset;

                    if (tmp > droppedOn.DesignHeight + offsetHeight)
                    {
                        droppedOn = item;
                        offsetHeight = topoffset;
                    }
                }

                foreach (Guid d in guidsToBeRemoved)
                {
                    post.DependentComponents.Remove(d);
                }
            }
            else
            {
                // The single-dependent path checks the restricted list and the RV5/HDG case
                // without first requiring the IN_GROUND mounting type.
                droppedOn = DesignTabFunctions.GetComponent2DFromID(ParentTab, post.DependentComponents[0]);

                if (ComponentDataDictionary.Instance.InGroundPostRestricted.Contains(droppedOn.FileName) || (droppedOn.SystemType == "RV5" && droppedOn.ActiveMount == ActiveMountEnum.HDG))
                    inGroundHasten = true;
            }

            // The inheritance items are gathered here, before the old post is taken off the
            // canvas.
            ItemsThatAffectInheritance = GetItemsThatAffectInheritance(post);

            #endregion faraway

            // Any exception from here to the end makes the method return false, which can happen
            // after the old post has already been removed.
            try
            {
                double floorHeight = 0;

                //Store the current Post Height in floorHeight, in case this returns a height lower than the attached height to the post.
                if (post.Family.ToUpper() == "POST INSERTABLE")
                {
                    floorHeight = Utilities.Utilities.GetAbsPostHeightfromFile(post.FileName, post.SystemType);
                }

                // The required height is worked out from the post's dependent list as it stands
                // after the removals above.
                maxHeight = GetRequiredPostHeight(new Component2D(), post.DependentComponents, post.ID, SystemType);

                if (floorHeight > maxHeight) maxHeight = floorHeight;

                // The file name is split on dashes, and an F anywhere in the second part marks the
                // post as cut. For example, X-48F-A is treated as cut. A name with no dash throws
                // here and ends in false.
                string[] fileNameParts = post.FileName.Split('-');
                bool HasModified = fileNameParts[1].Contains('F');
                string FileName = string.Empty;
                string mounttype = "In_Ground";

                //in-ground restricted components force an in_ground mount.
                if (inGroundHasten) forceMountingType = "In_Ground";

                // ANY takes the mount from droppedOn's active mount. An HDG mount gives In_Ground,
                // a surface mount gives Surface_Mount, and anything else keeps the In_Ground
                // default. NONE uses the tab's mounting type, and any other value is used as it
                // stands.
                if (droppedOn.MountingType.ToUpper() == "ANY")
                {
                    if (droppedOn.ActiveMount == ActiveMountEnum.HDG) mounttype = "In_Ground";
                    else if (droppedOn.ActiveMount == ActiveMountEnum.SurfaceMount) mounttype = "Surface_Mount";
                }
                else if (droppedOn.MountingType.ToUpper() == "NONE")
                {
                    mounttype = ParentTab.KCD_Data.MountingType;
                }
                else mounttype = droppedOn.MountingType;

                // Besides working out a file name for the debug message, this block can set
                // forceMountingType to In_Ground. That steers the swap below into its forced
                // branch.
                if (SystemType.ToUpper() == "RV5")
                {
                    if (forceMountingType == string.Empty && droppedOn.ActiveMount != ActiveMountEnum.HDG)
                        FileName = QuavivanComponents.Instance.GetRVPostFileName(droppedOn, postInformation, mounttype);
                    else if (forceMountingType != string.Empty || droppedOn.ActiveMount == ActiveMountEnum.HDG)
                    {
                        forceMountingType = "In_Ground";
                        FileName = QuavivanComponents.Instance.GetRVPostFileName(droppedOn, postInformation, forceMountingType);
                    }
                    if (IsDebugVersion) Console.Write(string.Format("Updating Revolution post to {0}.\n", FileName));
                }
                else
                {
                    if (forceMountingType == string.Empty && !ComponentDataDictionary.Instance.InGroundPostRestricted.Contains(droppedOn.FileName))
                        FileName = QuavivanComponents.Instance.GetPostFileName(droppedOn, maxHeight,
                        ParentTab.KCD_Data.AgeRange, ParentTab.KCD_Data.SystemType, ParentTab.KCD_Data.ActiveMount);
                    else
                    {
                        ActiveMountEnum targetPostMount = ActiveMountEnum.SAG;
                        // Here an empty or In_Ground value maps to HDG, Surface_Mount maps to the
                        // surface mount, and any other string stays SAG. The forced type is then
                        // set to In_Ground.
                        switch (forceMountingType)
                        {
                            case "":
                            case "In_Ground":
                                targetPostMount = ActiveMountEnum.HDG;
                                break;

                            case "Surface_Mount":
                                targetPostMount = ActiveMountEnum.SurfaceMount;
                                break;
                        }
                        FileName = QuavivanComponents.Instance.GetPostFileName(droppedOn, maxHeight,
                        ParentTab.KCD_Data.AgeRange, ParentTab.KCD_Data.SystemType,
                        targetPostMount, IG: "In_Ground");
                        forceMountingType = "In_Ground";
                    }
                    if (IsDebugVersion) Console.Write(string.Format("Updating post to {0}.\n", FileName));
                }

                // A cut post is never swapped. With debugging off, it reaches the final return
                // false.
                if (HasModified)
                {
                    if (IsDebugVersion)
                    {
                        Console.WriteLine(string.Format("Cannot swap post, Cut Post Detected."));
                        return false;
                    }
                }
                else if (!HasModified)
                {
                    // Non-RV5 posts are swapped only when the needed height is at most 23, against
                    // 228 for RV5. Example: DesignHeight 180 needs 22 and is swapped, while 204
                    // needs 17 + 7 = 24 and falls through to return false with no filler update.
                    if (SystemType.ToUpper() != "RV5" && maxHeight <= 23.0)
                    {
                        //try remove from surface mount dict
                        try
                        {
                            // The post leaves the surface-mount dictionary only when both the tab
                            // and the post are surface-mounted. An exception there also skips the
                            // canvas removal, because both steps share one try.
                            if (ParentTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT" && post.ActiveMount == ActiveMountEnum.SurfaceMount)
                            {
                                DesignTabFunctions.RemoveFromSurfaceMountDictionary(ParentTab, post);
                            }
                            this.Children.Remove(post);
                        }
                        catch
                        {

                        }

                        try
                        {
                            // The 3D removal has its own try, so a failed 2D removal does not keep
                            // the 3D post in the viewport.
                            Component3D OldComponent3D = DesignTabFunctions.GetComponent3DFromID(_parentTab, post.ID);
                            _parentTab.ViewPort3d.DeleteComponent3D(OldComponent3D);
                        }
                        catch
                        {
                            Console.WriteLine("Cannot delete 3D post");
                        }
                        string swappost = String.Empty;

                        if (forceMountingType == String.Empty)
                        {
                            // The new file name is worked out from the post itself, not droppedOn.
                            // For an insertable post, the first character is replaced with P, so
                            // X1234 becomes P1234.
                            swappost = QuavivanComponents.Instance.GetPostFileName(post, maxHeight,
                                _parentTab.KCD_Data.AgeRange, _parentTab.KCD_Data.SystemType, _parentTab.KCD_Data.ActiveMount);
                            if (post.Family.ToUpper() == "POST INSERTABLE")
                            {
                                swappost = "P" + swappost.Substring(1, swappost.Length - 1);
                            }
                        }
                        else
                        {
                            // There is no empty-string case here because this branch only runs
                            // with a forced type. A value other than the two named ones asks for
                            // SAG.
                            ActiveMountEnum targetMountType = ActiveMountEnum.SAG;
                            switch (forceMountingType)
                            {
                                case "In_Ground":
                                    targetMountType = ActiveMountEnum.HDG;
                                    break;

                                case "Surface_Mount":
                                    targetMountType = ActiveMountEnum.SurfaceMount;
                                    break;
                            }
                            swappost = QuavivanComponents.Instance.GetPostFileName(post, maxHeight,
                                ParentTab.KCD_Data.AgeRange, ParentTab.KCD_Data.SystemType, targetMountType);
                            if (post.Family.ToUpper() == "POST INSERTABLE")
                            {
                                swappost = "P" + swappost.Substring(1, swappost.Length - 1);
                            }
                        }

                        // The replacement is loaded from the tab's library path. If it cannot be
                        // loaded, the method returns false after the old post was already removed
                        // from both views.
                        Component2D newPost = Utilities.Utilities.LoadComponent2D(swappost, _parentTab.LibraryPath);
                        if (newPost == null) return false; // error
                        // Reusing the old ID keeps the location entries, accessories and
                        // dependents that refer to this post pointing at the replacement.
                        newPost.ID = post.ID;
                        newPost.DependentComponents.AddRange(post.DependentComponents);
                        newPost.Position = post.Position;
                        newPost.RenderTransform = post.RenderTransform;
                        // A ZIndex of 1000 draws the new post above canvas children with a lower
                        // ZIndex.
                        newPost.SetValue(Canvas.ZIndexProperty, 1000);
                        newPost.AccessoryLocations.AddRange(post.AccessoryLocations);
                        newPost.ActiveMount = post.ActiveMount;
                        newPost.FootingPoints = post.FootingPoints;
                        // The layer comes from the component the post was dropped on, not from the
                        // old post.
                        newPost.Layer = droppedOn.Layer;
                        newPost.Revision = ComponentDataDictionary.Instance[newPost.FileName].Revision;
                        newPost.DesignTab = ParentTab;

                        // The mount is read again from the new file name, so the active mount
                        // copied from the old post just above is always replaced.
                        if (newPost.FileName.Contains("-SM")) newPost.ActiveMount = ActiveMountEnum.SurfaceMount;
                        else newPost.ActiveMount = ActiveMountEnum.HDG;

                        // For non-RV5 posts, each accessory gets the height parsed from the new
                        // file name and raises ComponentModified. Accessory IDs are not
                        // null-checked, and a failure drops to the outer catch.
                        if (newPost.SystemType != "RV5")
                        {
                            foreach (AccessoryInformation ai in newPost.AccessoryLocations)
                            {
                                Component2D c2d = DesignTabFunctions.GetComponent2DFromID(_parentTab, ai.AccessoryID);
                                c2d.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(newPost.FileName, false);
                                InvokeComponentModified(c2d);
                            }
                        }

                        //Always the last thin done before invoking
                        newPost = InheritColorOverride(newPost, post, ItemsThatAffectInheritance);

                        // The post is added before its cap and fillers are updated. Recolouring by
                        // ID runs last, once the post and its cap exist.
                        InvokeComponentAdded(newPost);
                        UpdatePostCap(newPost);

                        if (ShowFillers) UpdateFillers(newPost);

                        //Force the post to be recolored
                        bool force = true;
                        if (force) DesignTabFunctions.RecolorPost(_parentTab, newPost.ID);
                        return true;
                    }
                    else if (SystemType.ToUpper() == "RV5" && maxHeight <= 228.0)
                    {
                        //try remove from surface mount dict
                        try
                        {
                            if (ParentTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT" && post.ActiveMount == ActiveMountEnum.SurfaceMount)
                            {
                                DesignTabFunctions.RemoveFromSurfaceMountDictionary(ParentTab, post);
                            }
                            this.Children.Remove(post);
                        }
                        catch
                        {

                        }

                        // Unlike the non-RV5 path, the 3D lookup is outside the inner try, so a
                        // failure there ends the method through the outer catch.
                        Component3D oldComponent3D = DesignTabFunctions.GetComponent3DFromID(_parentTab, post.ID);
                        try
                        {
                            _parentTab.ViewPort3d.DeleteComponent3D(oldComponent3D);
                        }
                        catch
                        {
                            Console.WriteLine("Cannot delete 3D post");
                        }

                        string swapPost = String.Empty;

                        // The list has one entry per dependent ID. With any dependents, the name
                        // comes from droppedOn; with none, it comes from the post itself and the
                        // tab's mounting type.
                        List<Component2D> DependentsList = GetDependentsFromComponent2D(post);

                        if (DependentsList.Count >= 1)
                        {
                            if (forceMountingType == String.Empty)
                                swapPost = QuavivanComponents.Instance.GetRVPostFileName(droppedOn, postInformation, mounttype);
                            else
                                swapPost = QuavivanComponents.Instance.GetRVPostFileName(droppedOn, postInformation, forceMountingType);
                        }
                        else if (DependentsList.Count == 0)
                        {
                            if (forceMountingType == String.Empty)
                                swapPost = QuavivanComponents.Instance.GetRVPostFileName(post, postInformation, _parentTab.KCD_Data.MountingType);
                            else
                                swapPost = QuavivanComponents.Instance.GetRVPostFileName(post, postInformation, forceMountingType);
                        }

                        // This placeholder is replaced right away by the loaded component or null.
                        Component2D newPost = new Component2D();

                        newPost = Utilities.Utilities.LoadComponent2D(swapPost, _parentTab.LibraryPath);
                        if (newPost == null)
                        {
                            // The removed post is put back when its replacement cannot be loaded.
                            InvokeComponentAdded(post);
                            return false;
                        }
                        if (newPost != null)
                        {
                            newPost.ID = post.ID;
                            newPost.DependentComponents.AddRange(post.DependentComponents);
                            newPost.Position = post.Position;
                            newPost.RenderTransform = post.RenderTransform;
                            newPost.Layer = droppedOn.Layer;
                            newPost.SetValue(Canvas.ZIndexProperty, 1000);
                            newPost.AccessoryLocations.AddRange(post.AccessoryLocations);
                            newPost.ActiveMount = post.ActiveMount;
                            newPost.FootingPoints = post.FootingPoints;
                            newPost.Revision = ComponentDataDictionary.Instance[newPost.FileName].Revision;
                            newPost.DesignTab = ParentTab;
                        }

                        // Only an unforced swap reads the mount from the file name. A forced swap
                        // keeps the active mount copied from the old post.
                        if (newPost != null && forceMountingType == string.Empty)
                        {
                            if (newPost.FileName.Contains("-SM")) newPost.ActiveMount = ActiveMountEnum.SurfaceMount;
                            else newPost.ActiveMount = ActiveMountEnum.HDG;
                        }

                        // The accessory heights are updated only when the loaded file turns out
                        // not to be RV5.
                        if (newPost != null && newPost.SystemType != "RV5")
                        {
                            foreach (AccessoryInformation ai in newPost.AccessoryLocations)
                            {
                                Component2D c2d = DesignTabFunctions.GetComponent2DFromID(_parentTab, ai.AccessoryID);
                                c2d.DesignHeight = Utilities.Utilities.GetPostHeightfromFilename(newPost.FileName, false);

                                if (IsDebugVersion) Console.WriteLine(String.Format(String.Format("The new post is not a Revolution post. Invoking ComponentModified for {0} [{1}]", c2d.ComponentName, c2d.ID), Array.Empty<object>()));

                                InvokeComponentModified(c2d);
                            }
                        }

                        // A failed load has already returned above, with the old post put back.
                        if (newPost != null)
                            InvokeComponentAdded(newPost);

                        // RV5 replacements get no cap from here, which matches UpdatePostCap
                        // skipping RV5 posts.
                        if (newPost != null && newPost.SystemType != "RV5")
                        {
                            UpdatePostCap(newPost);
                        }

                        if (newPost != null && ShowFillers)
                        {
                            UpdateFillers(newPost);
                        }

                        if (newPost != null) DesignTabFunctions.RecolorPost(_parentTab, newPost.ID);
                        return true;
                    }
                    else if (SystemType.ToUpper() == "RV5")
                    {
                        // A post that needs more than 228 is left in place. Only its fillers are
                        // updated, when fillers are shown, and the method reports false.
                        if (IsDebugVersion && maxHeight > 228.0)
                        {
                            Console.WriteLine(string.Format("Revolution component height is greater than 228 inches ({0})", maxHeight));
                        }
                        if (ShowFillers)
                        {
                            if (IsDebugVersion) Console.WriteLine(string.Format("Updating dependent component fillers", Array.Empty<object>()));
                            UpdateFillers(post);
                        }
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            // Cut posts and non-RV5 posts needing more than 23 end here without any change.
            return false;
        }
    }
}
