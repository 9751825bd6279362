/*
 * Static helpers for a design tab: they restore the 3D camera, find and remove orphaned fillers,
 * post caps, posts and attachments, choose an attachment file for a component, recolor berms to
 * the ground color, and push a color scheme to every open design tab. The cleanup helpers scan
 * DesignPanel.Children, or the viewport's 3D children for post caps, and resolve IDs through
 * GetComponent2DFromID. They collect IDs first and delete them afterwards with
 * DeleteComponentByGUID. CleanupOrphanPostCaps can call DeleteOrphanedPosts and
 * DeleteOrphanedAttachments for unmated climbers and then rebuild the posts of the deck each
 * climber touches. Cleanup runs only while the tab's CleanFunctionsEnabled flag is set, or when
 * the BOM override is passed for post caps.
 */
using Ionic.Zip;

using PlayDesigner.Data_Structures;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

using System.Windows.Media.Media3D;
using System.Windows.Media;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using System.Diagnostics;
using System.Drawing.Printing;
using Renci.SshNet;
using HelixToolkit.Wpf;
using System.Windows.Input;
using GraphicsHelper;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        #region --- Fixed Code Buttons -----

        /// <summary>
        /// Copies target, distance, camera angle and rotation from the first stored view onto the
        /// viewport, so ViewList must hold at least one entry or the indexer throws.
        /// </summary>
        public static void ResetCamera(DesignTab dt)
        {
            ViewInformation newView = dt.ViewList[0];
            dt._quavivanViewport3D.Target = newView.Target;
            dt._quavivanViewport3D.CameraDistance = newView.CameraDistance;
            dt._quavivanViewport3D.CameraAngle = newView.CameraAngle;
            dt._quavivanViewport3D.RotationAngle = newView.RotationAngle;
        }
        /// <summary>
        /// Restores the camera from the tab's saved _Target, _CameraDistance, _CameraAngle and
        /// _RotationAngle fields rather than from a stored view, so it only brings back what was
        /// saved there earlier.
        /// </summary>
        public static void ResetPreviousCamera(DesignTab dt)
        {
            ViewInformation newView = dt.ViewList[0];
            Point3D newTarget = dt._Target;
            double newdistance = dt._CameraDistance;
            double newangle = dt._CameraAngle;
            double newrotationangle = dt._RotationAngle;
            dt._quavivanViewport3D.Target = newTarget;
            dt._quavivanViewport3D.CameraDistance = newdistance;
            dt._quavivanViewport3D.CameraAngle = newangle;
            dt._quavivanViewport3D.RotationAngle = newrotationangle;
        }
        /// <summary>
        /// Flags a filler as suspect when a deck listed among its dependents has no mate point that
        /// names the filler as its top or bottom filler, then offers to rebuild fillers. Family
        /// names are compared upper-cased, so "Decks" and "DECKS" both match.
        /// </summary>
        public static void DetectOrphanedFlillers(DesignTab dt)
        {
            var decks = from child in dt.DesignPanel.Children.Cast<UIElement>()
                        where child is Component2D && (child as Component2D).Family.ToUpper() == "DECKS"
                        select child as Component2D;
            // ToDictionary keys the decks by ID for the lookups below; two decks sharing an ID
            // would make it throw an ArgumentException.
            var decksDic = decks.ToDictionary(d => d.ID);
            var fillers = from child in dt.DesignPanel.Children.Cast<UIElement>()
                          where child is Component2D && (child as Component2D).Family.ToUpper() == "FILLERS"
                          select child as Component2D;
            var suspectedFillers = new Dictionary<Guid, Component2D>();
            foreach (var filler in fillers)
            {
                // A filler with no dependents is never examined, so it is never reported by this
                // check.
                if (filler.DependentComponents.Count > 0)
                {
                    // fillerFound is reset for each deck, so any deck that does not claim the
                    // filler can flag it.
                    bool fillerFound = true;
                    var diffDeckList = new List<Component2D>();
                    foreach (var guID in filler.DependentComponents)
                    {
                        // Dependents that are not decks on the panel are skipped; only a present
                        // deck that fails to reference the filler can flag it.
                        if (decksDic.ContainsKey(guID))
                        {
                            fillerFound = true;
                            // Scanning stops at the first mate point whose TopFillerID or
                            // BottomFillerID equals this filler, which clears the flag for this
                            // deck.
                            foreach (var mp in decksDic[guID].MatePoints)
                            {
                                if (mp.TopFillerID == filler.ID || mp.BottomFillerID == filler.ID)
                                {
                                    fillerFound = false;
                                    break;
                                }

                            }
                            if (fillerFound)
                            {
                                // The ContainsKey check keeps a filler listed once even when
                                // several of its decks fail to claim it.
                                if (!suspectedFillers.ContainsKey(filler.ID)) suspectedFillers.Add(filler.ID, filler);
                            }
                        }
                    }
                }

            }


            if (suspectedFillers.Count > 0)
            {
                string fillerNames = string.Empty;
                foreach (var filler in suspectedFillers)
                {
                    // Each suspect adds its GUID in brackets and its component name, each on its
                    // own line, to the prompt text.
                    fillerNames += $"[{filler.Key}]\n{filler.Value.ComponentName}\n";
                }
                string message = $"{fillerNames}\nRe-build all fillers?";
                MessageBoxResult answer = MessageBox.Show(message, "Orphaned Fillers Detected", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    // On Yes, fillers are made visible through both the toolbar toggle and the
                    // panel, then RemoveAllFillers and RefreshFillers run; these calls act on the
                    // whole tab, not on the filler of the current iteration.
                    foreach (var filler in suspectedFillers)
                    {
                        dt.btnShowFillers.IsChecked = true;
                        dt.DesignPanel.ShowFillers = true;
                        DesignTabFunctions.RemoveAllFillers(dt);
                        dt.RefreshFillers();
                    }
                }
            }

        }
        /// <summary>
        /// Returns true only when both components are decks and some mate point of the first lands
        /// on the same panel position as some mate point of the second. That first mate point's
        /// height added to the first deck's DesignHeight must also equal the second deck's
        /// DesignHeight.
        /// </summary>
        public static bool IsComponentDTD(DesignTab dt, Component2D component1, Component2D component2)
        {
            if (component1.Family.ToUpper() == "DECKS" && component2.Family.ToUpper() == "DECKS")
            {
                foreach (MatePoint mp1 in component1.MatePoints)
                {
                    foreach (MatePoint mp2 in component2.MatePoints)
                    {
                        // Mate points are in each component's own coordinates, so both are
                        // translated into the design tab's space before being compared.
                        Point mp1OffsetPoint = component1.TranslatePoint(mp1.Point, (UIElement)dt);
                        Point mp2OffsetPoint = component2.TranslatePoint(mp2.Point, (UIElement)dt);
                        // Rounding to five decimals absorbs small floating-point differences left
                        // over from the translation; 10.000001 and 10.0000012 both become 10.0.
                        if (Math.Round(mp1OffsetPoint.X, 5) == Math.Round(mp2OffsetPoint.X, 5) && Math.Round(mp1OffsetPoint.Y, 5) == Math.Round(mp2OffsetPoint.Y, 5))
                        {
                            // The test is one-directional: with heights 24 and 36 and a mate point
                            // height of 12, passing the 24 deck first gives 24 + 12 == 36 and
                            // returns true, while the reverse order fails.
                            if (component1.DesignHeight + mp1.Height == component2.DesignHeight)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes post caps that no post or insertable post lists among its accessory locations,
        /// and can rebuild posts for unmated climbers. Nothing runs unless CleanFunctionsEnabled or
        /// BOMOverride is true, and any exception stops the remaining steps and only prints its
        /// message.
        /// </summary>
        public static void CleanupOrphanPostCaps(DesignTab dt, bool update3D, bool ManageAttachments, bool BOMOverride)
        {
            bool system_test = true;
            if (system_test)
            {
                if (dt.CleanFunctionsEnabled | BOMOverride)
                {
                    try
                    {
                        var sw = new Stopwatch();
                        // TimeTest is a static switch; when set, the run is timed and the elapsed
                        // seconds are written to the console at the end.
                        if (TimeTest)
                        {
                            sw.Start();
                        }
                        // Starts from the 3D viewport, so a post is counted only when it has a
                        // Component3D there whose ID resolves to a 2D component of family POSTS or
                        // POST INSERTABLE. GetComponent2DFromID is called several times per
                        // visual.
                        var activePostsCaps =
                            from modelVisual3D in dt._quavivanViewport3D.Children.AsEnumerable<Visual3D>()
                            where modelVisual3D is Component3D &&
                                  GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID) != null &&
                                  (GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POSTS" ||
                                  GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POST INSERTABLE")
                            select GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID);

                        // Collects the IDs of every post cap in the viewport; like the query
                        // above, it is evaluated lazily when enumerated in the loop below.
                        var orphanPostCaps =
                            from modelVisual3D in dt._quavivanViewport3D.Children.AsEnumerable<Visual3D>()
                            where modelVisual3D is Component3D &&
                                  GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID) != null &&
                                   GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POST CAPS"
                            select (modelVisual3D as Component3D).ID;
                        List<Component2D> activePostsCapsList = activePostsCaps.ToList<Component2D>();
                        var dependentAccessoryList = new List<Guid>();
                        // Every accessory ID recorded on any active post counts as a claimed cap;
                        // caps absent from this list are orphans.
                        foreach (Component2D component2D in activePostsCapsList)
                        {
                            foreach (AccessoryInformation accLocation in component2D.AccessoryLocations)
                            {
                                dependentAccessoryList.Add(accLocation.AccessoryID);
                            }
                        }
                        var orphanedPostCaps = new List<Guid>();
                        foreach (var orphanPostCap in orphanPostCaps)
                        {
                            // With no posts, or posts without accessory locations, the list is
                            // empty and every post cap in the viewport is marked as orphaned.
                            if (!dependentAccessoryList.Contains(orphanPostCap) || dependentAccessoryList.Count() == 0)
                                orphanedPostCaps.Add(orphanPostCap);
                        }


                        bool acmPass = true;
                        // The orphan cap list is already fixed before this block, so caps freed by
                        // the post rebuilding here are not deleted in this call.
                        if (ManageAttachments && acmPass)
                        {
                            // Picks components that carry attachments but are not mated according
                            // to Utilities.IsMated, and materializes them so later deletions do
                            // not alter the list being walked.
                            var attachmentsWA =
                            from attWA in dt.DesignPanel.Children.Cast<UIElement>()
                            where attWA is Component2D && (attWA as Component2D).HasAttachments && !Utilities.Utilities.IsMated(attWA as Component2D, dt)
                            select attWA as Component2D;
                            List<Component2D> attWAList = attachmentsWA.ToList<Component2D>();
                            // range just holds the indices 0 to n-1 of attWAList, so the loop
                            // below visits each unmated component once, in list order.
                            List<int> range = new List<int>();
                            List<int> skyArch = new List<int>();
                            List<int> petalsList = new List<int>();
                            int i = 0;
                            foreach (var att in attWAList)
                            {
                                range.Add(i);
                                i++;
                            }

                            foreach (var j in range)
                            {
                                Component2D besSlide = attWAList[j];
                                // Only climbers whose name lacks "Traverse" are processed, and
                                // this family check is case-sensitive, unlike the upper-cased
                                // checks elsewhere.
                                if (besSlide.Family == "Climbers" && !besSlide.ComponentName.Contains("Traverse"))
                                {
                                    // Clearing PostLocations first matters because
                                    // DeleteOrphanedPosts treats a dependent that has attachments
                                    // but no post locations as bad. A post whose only dependent is
                                    // this climber is then deleted. Components listed in
                                    // CompsWithFixedPostLocations keep their locations and so keep
                                    // their posts.
                                    if (!ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(besSlide.FileName))
                                    {
                                        besSlide.PostLocations.Clear();
                                    }
                                    // Both cleanups receive dt.Loading and do nothing while the
                                    // tab is loading; they sweep the whole panel, not just this
                                    // climber.
                                    DesignTabFunctions.DeleteOrphanedPosts(dt, dt.Loading);
                                    DesignTabFunctions.DeleteOrphanedAttachments(dt, dt.Loading);
                                    DesignTabFunctions.DeleteAttachmentForComponent(dt, besSlide);
                                    // If the climber still resolves to a deck through its mate
                                    // point, that deck's posts are rebuilt, updated and
                                    // re-heightened so posts lost in the sweep come back where the
                                    // deck needs them.
                                    Component2D decK = DesignTabFunctions.GetComponent2DFromMatePoint(dt, besSlide);
                                    if (decK != null && decK.Family == "Decks")
                                    {
                                        DesignTabFunctions.RebuildPosts(dt, new List<Component2D>() { decK }, false);
                                        dt.DesignPanel.UpdatePosts(decK, true, 1);
                                        dt.DesignPanel.UpdatePostHeights(dt.DesignPanel, decK, string.Empty);
                                    }
                                }

                            }
                        }
                        // Caps are removed one by one, and the 3D view is refreshed once
                        // afterwards, only when update3D is set and at least one cap was removed.
                        if (orphanedPostCaps.Count() != 0)
                        {
                            foreach (var postCap in orphanedPostCaps)
                            {
                                DesignTabFunctions.DeleteComponentByGUID(dt, postCap, false, true);
                            }
                            if (update3D) UpdateAll3DComponents(dt);
                        }
                        if(TimeTest)
                        {
                            sw.Stop();
                            double time = Math.Round(sw.Elapsed.TotalSeconds, 10);
                            Console.WriteLine($"CleanupOrphanPostCaps completed in {time} seconds");
                        }
                    }
                    catch (Exception checkError)
                    {
                        // Any failure in the steps above ends the cleanup here with only the
                        // message printed, so some deletions may already have happened.
                        Console.WriteLine(checkError.Message);

                    }
                }
            }
        }
        /// <summary>
        /// A post is deleted when it has no dependents at all. It is also deleted when all of its
        /// dependents are missing, or have attachments but no post locations. Finally, it is
        /// deleted when any dependent has post locations that do not include this post. Nothing
        /// runs while loading.
        /// </summary>
        public static void DeleteOrphanedPosts(DesignTab dt, bool loading)
        {
            // The scan is done over a materialized list, and deletions are deferred to the end so
            // GetComponent2DFromID still finds every component while dependents are checked.
            if (!loading && dt.CleanFunctionsEnabled)
            {
                var results =
                from post in dt.DesignPanel.Children.Cast<UIElement>()
                where post is Component2D && (post as Component2D).Family.ToString().ToUpper() == "POSTS"
                select post as Component2D;
                List<Component2D> postsList = results.ToList<Component2D>();
                List<Guid> deleteList = new List<Guid>();
                List<Guid> removeList = new List<Guid>();
                foreach (Component2D post in postsList)
                {
                    // A post with no dependents is always queued for deletion and its remaining
                    // checks are skipped.
                    if (post.DependentComponents.Count == 0)
                    {
                        deleteList.Add(post.ID);
                        continue;
                    }
                    else
                    {
                        int deleteCount = 0;
                        foreach (Guid postGuid in post.DependentComponents)
                        {
                            Component2D attachment = GetComponent2DFromID(dt, postGuid);
                            // A dependent is bad when it no longer exists, or when it has
                            // attachments yet no post locations, as happens after
                            // CleanupOrphanPostCaps clears a climber's PostLocations.
                            if (attachment == null || (attachment.HasAttachments && attachment.PostLocations.Count == 0))
                            {
                                deleteCount++;
                                removeList.Add(postGuid);
                            }
                            else if (attachment.PostLocations.Count > 0)
                            {
                                // A valid dependent whose post locations do not name this post
                                // queues the post for deletion; one such dependent is enough, even
                                // if others still reference it.
                                var posts = new List<Guid>();
                                foreach (var pi in attachment.PostLocations)
                                {
                                    posts.Add(pi.PostID);
                                }
                                if (!posts.Contains(post.ID)) deleteList.Add(post.ID);
                            }
                        }
                        // When only some dependents are bad, the post is kept and only those
                        // references are stripped from it.
                        if (deleteCount == post.DependentComponents.Count) deleteList.Add(post.ID);
                        else {
                            foreach (Guid remGuid in removeList)
                            {
                                post.DependentComponents.Remove(remGuid);
                            }
                        }
                    }
                }
                // A post can be queued more than once, since it is added per offending dependent
                // as well as by the count test; each queued ID is passed to DeleteComponentByGUID.
                foreach (Guid g in deleteList)
                {
                    DeleteComponentByGUID(dt, g, false, true);
                }
            }
        }
        /// <summary>
        /// Deletes every attachment component that has no dependents, or whose dependents are all
        /// missing from the panel. Like DeleteOrphanedPosts, it does nothing while loading or when
        /// cleanup is disabled.
        /// </summary>
        public static void DeleteOrphanedAttachments(DesignTab dt, bool loading)
        {
            if (!loading && dt.CleanFunctionsEnabled)
            {
                Stopwatch sw21 = new Stopwatch();
                List<Guid> deleteList = new List<Guid>();
                List<Guid> removeList = new List<Guid>();
                var results =
                from att in dt.DesignPanel.Children.Cast<UIElement>()
                where att is Component2D && (att as Component2D).IsAttachment
                select att as Component2D;
                List<Component2D> attList = results.ToList<Component2D>();
                foreach (Component2D attComp in attList)
                {
                    bool forceDelete = false;
                    int deleteCount = 0;
                    // Only dependents that no longer resolve are counted here; a dependent that
                    // exists keeps the attachment regardless of its state.
                    if (attComp.DependentComponents.Count > 0)
                    {
                        foreach (Guid attGuid in attComp.DependentComponents)
                        {

                            if (GetComponent2DFromID(dt, attGuid) == null)
                            {
                                deleteCount++;
                            }

                        }
                        // Example: three dependents, all missing, force deletion; two of three
                        // missing leave the attachment in place, and unlike posts its stale
                        // references are not stripped.
                        if (deleteCount == attComp.DependentComponents.Count) forceDelete = true;
                    }
                    if (attComp.DependentComponents.Count == 0 | forceDelete)
                    {
                        deleteList.Add(attComp.ID);
                    }
                }
                // IDs are gathered first and deleted afterwards so the scan is not disturbed by
                // removals.
                foreach (Guid g in deleteList)
                {
                    DeleteComponentByGUID(dt, g, false, true);
                }
            }
        }

        /// <summary>
        /// Chooses the attachment file for dependent at point ap. A custom-only dependent returns
        /// its dictionary file name at once. Otherwise every file in the allowed categories is
        /// filtered by system type, theme and handedness, and one is picked by the rules at the
        /// end.
        /// </summary>
        public static string GetAttachmentFilename(DesignTab dt, AttachmentPoint ap, Component2D dependent)
        {
            var catDict = new Dictionary<string, List<string>>();

            string attachmentFileName = ComponentDataDictionary.Instance[dependent.FileName].AttachmentFilename;
            // The shortcut applies only when CUSTOM is the single allowed attachment and the
            // dictionary entry has a non-empty AttachmentFilename; any other case goes through the
            // category search.
            if (dependent.AllowedAttachments.Count == 1 && dependent.AllowedAttachments[0].ToString().ToUpper() == "CUSTOM" && attachmentFileName != null && attachmentFileName != string.Empty)
            {
                return attachmentFileName;
            }
            else
            {
                bool debug = false;
                int newPos = 0;
                int pos = 0;
                List<string> validFileNames = new List<string>();
                try
                {
                    // ReadFamilyFromXML runs for every family name before CategoryDictionary is
                    // queried, so each call of this method rereads all families.
                    foreach (var fn in ComponentDataDictionary.Instance.FamilyNames)
                    {
                        ComponentDataDictionary.Instance.ReadFamilyFromXML(fn);
                    }
                    // Keeps only the categories the dependent allows; each category maps to a list
                    // of component file names.
                    var catDataSet = from cat in ComponentDataDictionary.Instance.CategoryDictionary
                                     where dependent.AllowedAttachments.Contains(cat.Key)
                                     select cat;
                    foreach (var data in catDataSet)
                    {
                        // catDict remembers the matching categories for the fallback used when no
                        // file passes the filters.
                        if (!catDict.ContainsKey(data.Key)) catDict.Add(data.Key, data.Value);
                        var catList = data.Value;
                        foreach (string cat in catList)
                        {
                            bool matchingOverrideSystemType = false;
                            // A design of system type RH5 also accepts R5 parts, and RH3 accepts
                            // R35 parts. An exact match or a part typed "All" is accepted for any
                            // design; this comparison is case-sensitive.
                            if (dt.KCD_Data.SystemType == "RH5" && ComponentDataDictionary.Instance[cat].SystemType == "R5")
                                matchingOverrideSystemType = true;
                            else if (dt.KCD_Data.SystemType == "RH3" && ComponentDataDictionary.Instance[cat].SystemType == "R35")
                                matchingOverrideSystemType = true;
                            if (ComponentDataDictionary.Instance[cat].SystemType == dt.KCD_Data.SystemType || ComponentDataDictionary.Instance[cat].SystemType == "All")
                                matchingOverrideSystemType = true;
                            if (matchingOverrideSystemType && dependent.AllowedAttachments.Contains(data.Key))
                            {
                                bool themesMatch = false;
                                // themesMatch is set when the dependent's attachment type and the
                                // part's theme are each either STANDARD or NONE, in any pairing;
                                // for example a STANDARD dependent accepts a NONE-themed part.
                                if ((dependent.AttachmentType.ToUpper() == "STANDARD" && ComponentDataDictionary.Instance[cat].Theme.ToUpper() == "NONE") ||
                                    (dependent.AttachmentType.ToUpper() == "STANDARD" && ComponentDataDictionary.Instance[cat].Theme.ToUpper() == "STANDARD") ||
                                    (dependent.AttachmentType.ToUpper() == "NONE" && ComponentDataDictionary.Instance[cat].Theme.ToUpper() == "NONE") ||
                                    (dependent.AttachmentType.ToUpper() == "NONE" && ComponentDataDictionary.Instance[cat].Theme.ToUpper() == "STANDARD")
                                    ) themesMatch = true;
                                if (themesMatch && ComponentDataDictionary.Instance[cat].Theme.ToUpper() != "NONE" && ComponentDataDictionary.Instance[cat].Theme.ToUpper() != "STANDARD")
                                {
                                    continue;
                                }

                                // Side effect: a dependent without its own attachment file has its
                                // AttachmentType changed to the tab's GlobalAttachmentType before
                                // the theme check below.
                                if (dependent.AttachmentFilename == string.Empty && dependent.AttachmentType.ToUpper() != dt.GlobalAttachmentType.ToUpper()) dependent.AttachmentType = dt.GlobalAttachmentType;
                                // Without a standard/none match, a part is still kept when its
                                // theme is ANY or CUSTOM or equals the dependent's AttachmentType
                                // exactly, including case; otherwise it is skipped.
                                if (!themesMatch && ComponentDataDictionary.Instance[cat].Theme.ToUpper() != "ANY" &&
                                    ComponentDataDictionary.Instance[cat].Theme.ToUpper() != "CUSTOM" &&
                                    ComponentDataDictionary.Instance[cat].Theme != dependent.AttachmentType)
                                {
                                    continue;
                                }
                                if ((ComponentDataDictionary.Instance[cat].SystemType == dt.KCD_Data.SystemType || ComponentDataDictionary.Instance[cat].SystemType.ToUpper() == "ALL" || matchingOverrideSystemType) && dependent.AllowedAttachments.Contains(data.Key))
                                {
                                    if (debug) Console.WriteLine("Adding to valid filenames > " + cat);
                                    // A dependent whose name contains "(LEFT)" skips files whose
                                    // names contain "_LEFT"; the test ignores case on both sides.
                                    if (dependent.ComponentName.ToUpper().Contains("(LEFT)") && cat.ToUpper().Contains("_LEFT"))
                                    {
                                        continue;
                                    }
                                    validFileNames.Add(cat);
                                    // pos counts accepted files, so newPos ends as the index in
                                    // validFileNames of the attachment point's current file, or
                                    // stays 0 when it was not accepted.
                                    if (cat == ap.Filename)
                                    {
                                        if (debug) Console.WriteLine("Position = " + pos.ToString());
                                        newPos = pos;
                                    }
                                    pos++;
                                }
                            }
                        }
                    }
                }
                catch (Exception readXMLFileError)
                {
                    // A read or lookup failure prints its message and leaves selection to work
                    // with whatever files were accepted before it.
                    Console.WriteLine(readXMLFileError.Message);
                }
                string returnValue = string.Empty;
                if (validFileNames.Count > 0)
                {
                    // An attachment point typed STANDARD or ANY takes the first accepted file;
                    // with accepted files a, b and c it returns a.
                    if (ap.Type.ToUpper() == "STANDARD" || ap.Type.ToUpper() == "ANY")
                        returnValue = validFileNames[0];
                    else if (dependent.AttachmentType.ToUpper() == "CUSTOM")
                    {
                        // A custom dependent returns its own AttachmentFilename, which need not be
                        // one of the accepted files.
                        returnValue = dependent.AttachmentFilename;
                    }
                    else
                    {
                        // Allowed categories whose upper-cased name contains "THEME" are
                        // collected; the empty statement before else means non-theme categories
                        // are simply ignored.
                        List<string> allowedThemes = new List<string>();
                        foreach (var accType in dependent.AllowedAttachments)
                        {
                            if (!accType.ToUpper().Contains("THEME")) ;
                            else allowedThemes.Add(accType);
                        }
                        // Every accepted file whose category is one of the allowed themes
                        // overwrites the result, so the last match wins; with no match the result
                        // stays empty.
                        foreach (var comp in validFileNames)
                        {
                            foreach (var thm in allowedThemes)
                                if (ComponentDataDictionary.Instance[comp].Category == thm)
                                    returnValue = comp;


                        }
                    }
                }
                else
                {
                    if (validFileNames.Count() > 0)
                        returnValue = validFileNames[0];
                    else
                    {
                        // With no accepted file, the fallback uses the file list of the last
                        // allowed category whose key does not contain "Theme", compared
                        // case-sensitively.
                        List<string> allowedTypes = new List<string>();
                        foreach (var c in catDict)
                        {
                            if (c.Key.Contains("Theme")) continue;
                            else allowedTypes = c.Value;
                        }
                        string defAttach = string.Empty;
                        foreach (var attach in allowedTypes)
                        {
                            // The first file whose system type equals the design's, ignoring case,
                            // or fits the R5/RH5 or R35/RH3 pairing is taken; parts typed "All"
                            // are not accepted here.
                            if (
                                ComponentDataDictionary.Instance[attach].SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() ||
                                (ComponentDataDictionary.Instance[attach].SystemType.ToUpper() == "R5" && dt.KCD_Data.SystemType.ToUpper() == "RH5") ||
                                (ComponentDataDictionary.Instance[attach].SystemType.ToUpper() == "R35" && dt.KCD_Data.SystemType.ToUpper() == "RH3")
                                )
                            {
                                defAttach = attach;
                                break;
                            }
                        }
                        // The result is an empty string when no fallback file fits.
                        returnValue = defAttach;
                    }

                }
                return returnValue;
            }

        }

        /// <summary>
        /// Recolors the "GroundColor_" parts of every berm (a 2D component whose FileName contains
        /// "Berm_") through its 3D counterpart, using the color name ColorManager finds for the
        /// tab's GroundColor. A failure on one berm is printed and the loop moves on to the next.
        /// </summary>
        public static void UpdateGroundColorElements(DesignTab dt)
        {
            foreach (UIElement uie in dt.DesignPanel.Children)
            {
                if (uie is Component2D && (uie as Component2D).FileName.Contains("Berm_"))
                {
                    try
                    {
                        Component2D comp2d = (uie as Component2D);
                        Component3D comp3d = GetComponent3DFromID(dt, comp2d.ID);
                        if (comp3d != null)
                        {
                            // Berms without a 3D component are skipped, so this has no visible
                            // effect for them until a 3D model exists.
                            RecolorComponentByPrefix(dt, comp3d, "GroundColor_", ColorManager.Instance.GetColorNameFromColor("GroundColor_", dt.GroundColor));
                        }
                    }
                    catch (Exception compError)
                    {
                        Console.WriteLine($"Error: {compError.Message}");
                    }
                }
            }
        }
        /// <summary>
        /// Like the overload above, but the explicit color is passed to RecolorComponentByColor
        /// while the color name is still derived from dt.GroundColor, not from the color argument.
        /// </summary>
        public static void UpdateGroundColorElements(DesignTab dt, System.Windows.Media.Color color)
        {
            foreach (UIElement uie in dt.DesignPanel.Children)
            {
                if (uie is Component2D && (uie as Component2D).FileName.Contains("Berm_"))
                {
                    try
                    {
                        Component2D comp2d = (uie as Component2D);
                        Component3D comp3d = GetComponent3DFromID(dt, comp2d.ID);
                        if (comp3d != null)
                        {
                            string colorName = ColorManager.Instance.GetColorNameFromColor("GroundColor_", dt.GroundColor);
                            RecolorComponentByColor(dt, comp3d, "GroundColor_", colorName, color);
                        }
                    }
                    catch (Exception compError)
                    {
                        Console.WriteLine($"Error: {compError.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Applies a color scheme to every design tab in the main window. Tabs with color overrides
        /// change only when the user agrees to clear their overrides; a tab answered No keeps its
        /// current scheme.
        /// </summary>
        internal static void ApplySchemeToProject(ColorScheme colorScheme, string baseColorName, MainWindow mw)
        {
            // Store index of tabs with color overrides and without
            Dictionary<int, DesignTab> overRideTabs = new Dictionary<int, DesignTab>();
            Dictionary<int, DesignTab> defaultTabs = new Dictionary<int, DesignTab>();
            int currentIndex = 0;
            // currentIndex advances for every item, including non-DesignTab items, so the stored
            // key stays equal to the tab's position for SelectedIndex.
            foreach (var item in mw.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    var dt = item as DesignTab;
                    if (dt.ComponentsWithColorOverrides.Count != 0) overRideTabs.Add(currentIndex, dt);
                    else defaultTabs.Add(currentIndex, dt);
                }
                currentIndex++;
            }
            // Each tab with overrides is brought into view and the user is asked about it. When
            // the user answers yes, the overrides are cleared and the tab receives the new scheme.
            if (overRideTabs.Count > 0)
            {
                foreach (var item in overRideTabs)
                {
                    // Each override tab is selected and redrawn before its question is shown, so
                    // the user can see which tab the question is about.
                    mw.tabControl.SelectedIndex = item.Key;
                    item.Value.Toggle2D3D(item.Value, false, !item.Value.Mode2D, true);
                    MessageBoxResult answer = MessageBox.Show($"The DesignTab - {item.Value.KCD_Data.HeaderName} contains color overrides. Would you like to remove all color overrides from this DesignTab before changing your color scheme?", "Color Overrides", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (answer == MessageBoxResult.Yes)
                    {
                        item.Value.ClearDTColorOverrides(item.Value, false);
                        // Keys are tab positions and a tab sits in only one dictionary, so adding
                        // it to defaultTabs here cannot collide.
                        defaultTabs.Add(item.Key, item.Value);
                    }
                }
            }
            if (defaultTabs.Count > 0)
            {
                foreach (var item in defaultTabs)
                {
                    // MissingPrefixes starts empty before recoloring, so nothing recorded under
                    // the previous scheme is kept.
                    item.Value.MissingPrefixes = new Dictionary<string, string>();
                    // Each tab stores its own Clone() of the scheme rather than the shared
                    // instance, then is recolored, tagged with the base scheme name and has its
                    // colors panel rebuilt.
                    item.Value.KCD_Data.ColorScheme = colorScheme.Clone() as ColorScheme;
                    RecolorAllUsingScheme(item.Value, item.Value.KCD_Data.ColorScheme);
                    item.Value.KCD_Data.BaseColorScheme = baseColorName;
                    item.Value.PopulateColorsPanel(true, true, true);
                }
            }
        }

        /// <summary>
        /// Does the same per-berm recolor as the first UpdateGroundColorElements overload: each
        /// berm with a 3D component gets its "GroundColor_" parts set to the name matched to
        /// dt.GroundColor, and a failure on one berm is printed and skipped.
        /// </summary>
        public static void ColorAllBerms(DesignTab dt)
        {
            foreach (UIElement uie in dt.DesignPanel.Children)
            {
                if (uie is Component2D && (uie as Component2D).FileName.Contains("Berm_"))
                {
                    try
                    {
                        Component2D comp2d = (uie as Component2D);
                        Component3D comp3d = GetComponent3DFromID(dt, comp2d.ID);
                        if (comp3d != null)
                        {
                            SolidColorBrush cBrush = new SolidColorBrush(dt.GroundColor);
                            RecolorComponentByPrefix(dt, comp3d, "GroundColor_", ColorManager.Instance.GetColorNameFromColor("GroundColor_", dt.GroundColor));
                        }
                    }
                    catch (Exception compError)
                    {
                        Console.WriteLine(compError.Message);
                    }
                }
            }
        }
        #endregion
    }
}
