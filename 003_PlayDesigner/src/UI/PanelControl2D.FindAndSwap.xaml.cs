/*
 * Finds components on the 2D design canvas and swaps them for other library parts. The query
 * methods filter the canvas Children down to Component2D parts by upper-cased Family, FileName and
 * SystemType strings. The mate-point helpers map each part's mate points into canvas coordinates
 * with TranslatePoint to decide whether two parts meet and at what height. Every swap method
 * follows one pattern: look up the old part by GUID, delete it, load the replacement from the
 * tab's library, copy position, height, ID and footing points across, add it to the tab, then
 * raise InvokeComponentModified. Deletion always comes before loading, so a failed load leaves the
 * old part gone and only an error recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using System.Speech.Synthesis;
using System.Speech.Recognition;
using PlayDesigner;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Windows.Media.Imaging;
using System.Net.Mail;

using PlayDesignerData;
using System.Collections;


using System.ComponentModel;



namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for PanelControl2D.xaml
    /// </summary>
    public partial class PanelControl2D : Canvas
    {
        #region enherst functions

        /// <summary>
        /// Builds a text key by snapping each coordinate to the nearest multiple of tolerance, so
        /// nearby points share a key. For example, with tolerance 0.5, X = 3.3 gives 3.3 / 0.5 =
        /// 6.6, which rounds to 7, so the key holds 3.5. Math.Round uses banker's rounding, so an
        /// exact half such as 2.5 goes to 2. Tolerance must be positive for the snapping to mean
        /// anything.
        /// </summary>
        private string CreateConnectionKey(Point3D mate, double tolerance)
        {
            // Compute key for the coordinates by rounding to a tolerance
            double roundedX = Math.Round(mate.X / tolerance) * tolerance;
            double roundedY = Math.Round(mate.Y / tolerance) * tolerance;
            double roundedZ = Math.Round(mate.Z / tolerance) * tolerance;
            return String.Format("{0},{1},{2}", roundedX, roundedY, roundedZ);
        }

        /// <summary>
        /// Returns, in canvas coordinates, each mate point of deck1 that lies within tolerance of
        /// some mate point of deck2. Z is each deck's DesignHeight rather than the mate's own
        /// height. A deck1 point is added once per deck2 point it matches, so it can appear more
        /// than once.
        /// </summary>
        private List<Point3D> FindMatchingMates(Component2D deck1, Component2D deck2, double tolerance, bool Hex4)
        {
            List<Point3D> matchingMates = new List<Point3D>();
            // The mate type comes from GetMateType, which only counts pairs whose heights stack
            // exactly. When Hex4 is false and that type is "heX-deck4", the pair is excluded
            // entirely.
            string MateType = GetMateType(deck1, deck2);

            if (!Hex4 && MateType == "heX-deck4")
            {
                return new List<Point3D>();
            }

            // TranslatePoint maps each mate from the deck's own local space, which includes its
            // position and rotation, into this canvas. Points from different decks can then be
            // compared directly.
            foreach (MatePoint mate1 in deck1.MatePoints)
            {
                Point transformedMate1 = deck1.TranslatePoint(mate1.Point, this);
                Point3D p1 = new Point3D(transformedMate1.X, transformedMate1.Y, (double)deck1.DesignHeight);

                foreach (MatePoint mate2 in deck2.MatePoints)
                {
                    // In Hex4 mode, only deck2 mates tagged "heX-deck4" are candidates. Deck1
                    // mates are not filtered by type.
                    if (Hex4 && mate2.MateType != "heX-deck4")
                    {
                        continue;
                    }

                    Point transformedMate2 = deck2.TranslatePoint(mate2.Point, this);
                    Point3D p2 = new Point3D(transformedMate2.X, transformedMate2.Y, (double)deck2.DesignHeight);

                    // All three axes must pass AreNumbersClose with the same tolerance. Decks at
                    // different design heights therefore do not match even when their plan
                    // positions coincide.
                    if (AreNumbersClose(p1.X, p2.X, tolerance) && AreNumbersClose(p1.Y, p2.Y, tolerance) && AreNumbersClose(p1.Z, p2.Z, tolerance))
                    {
                        matchingMates.Add(p1);
                    }
                }
            }
            return matchingMates;
        }

        /// <summary>
        /// Selects Access Components that are either transfer stations, or half walls at design
        /// height 12 or 18 whose file name contains "_1R" or "_1L". Family and FileName are
        /// upper-cased before comparing, so case in the library data does not matter.
        /// </summary>
        public IEnumerable<Component2D> FindAllTransferPoints()
        {
            var transferpoint = (from child in Children.Cast<UIElement>()
                                 where child is Component2D && ((Component2D)child).Family.ToUpper() == "ACCESS COMPONENTS" &&
                                 (((Component2D)child).FileName.ToUpper().Contains("TRANSFER_STATION") || ((((Component2D)child).FileName.ToUpper().Contains("HALF_WALLS") &&
                                 (((Component2D)child).DesignHeight == 12 || ((Component2D)child).DesignHeight == 18) &&
                                 (((Component2D)child).FileName.ToUpper().Contains("_1R") || ((Component2D)child).FileName.ToUpper().Contains("_1L")))))
                                 select child as Component2D);

            // The query is deferred. It re-reads Children each time the caller enumerates it, so
            // the result reflects the canvas at enumeration time, not at call time.
            return transferpoint;
        }

        /// <summary>
        /// Berms and ramps split the RAMPS family by whether the upper-cased file name contains
        /// "BERM_". Every RAMPS part lands in exactly one of the two results.
        /// </summary>
        public IEnumerable<Component2D> FindAllBerms()
        {
            var allberms = (from child in Children.Cast<UIElement>()
                            where child is Component2D && ((Component2D)child).Family.ToUpper() == "RAMPS" &&
                            ((Component2D)child).FileName.ToUpper().Contains("BERM_")
                            select child as Component2D);
            return allberms;

        }

        /// <summary>
        /// This is the complement of FindAllBerms within the RAMPS family. Like the other Find-all
        /// queries, it is deferred.
        /// </summary>
        public IEnumerable<Component2D> FindAllRamps()
        {
            var allramps = (from child in Children.Cast<UIElement>()
                            where child is Component2D && ((Component2D)child).Family.ToUpper() == "RAMPS" &&
                            !((Component2D)child).FileName.ToUpper().Contains("BERM_")
                            select child as Component2D);
            return allramps;
        }

        /// <summary>
        /// Revolution posts are matched on the "POSTS - REVOLUTION" family plus system type RV5.
        /// The "NO CAP" revolution family is not included here.
        /// </summary>
        public IEnumerable<Component2D> FindAllPostsRV5()
        {
            var postsrv5 = (from child in Children.Cast<UIElement>()
                            where child is Component2D &&
                            ((Component2D)child).Family.ToUpper() == "POSTS - REVOLUTION" &&
                            ((Component2D)child).SystemType.ToUpper() == "RV5"
                            select child as Component2D);
            return postsrv5;
        }

        /// <summary>
        /// Standard posts are matched on either the POSTS or POST INSERTABLE family, then narrowed
        /// by system type. FindAllPostsR35 below differs only in requiring R35 instead of R5.
        /// </summary>
        public IEnumerable<Component2D> FindAllPostsR5()
        {
            var postsR5 = (from child in Children.Cast<UIElement>()
                           where child is Component2D &&
                           (((Component2D)child).Family.ToUpper() == "POSTS" || ((Component2D)child).Family.ToUpper() == "POST INSERTABLE") &&
                           ((Component2D)child).SystemType.ToUpper() == "R5"
                           select child as Component2D);
            return postsR5;
        }

        public IEnumerable<Component2D> FindAllPostsR35()
        {
            var postsr35 = (from child in Children.Cast<UIElement>()
                            where child is Component2D &&
                            (((Component2D)child).Family.ToUpper() == "POSTS" || ((Component2D)child).Family.ToUpper() == "POST INSERTABLE") &&
                            ((Component2D)child).SystemType.ToUpper() == "R35"
                            select child as Component2D);
            return postsr35;
        }

        /// <summary>
        /// Gathers every post of any of the three post families whose Position is within 1.0 of the
        /// point. ToList takes a snapshot, so later changes to the canvas do not alter the returned
        /// list.
        /// </summary>
        private List<Component2D> FindAllPostsAtPoint(Point point)
        {
            var poststopoint = (from child in Children.Cast<UIElement>()
                                where child is Component2D &&
                                (((Component2D)child).Family.ToUpper() == "POSTS" ||
                                ((Component2D)child).Family.ToUpper() == "POST INSERTABLE" ||
                                ((Component2D)child).Family.ToUpper() == "POSTS - REVOLUTION") &&
                                Utilities.Utilities.ComparePointsWithTolerance(point, ((Component2D)child).Position, 1.0)
                                select child as Component2D);
            return poststopoint.ToList();
        }

        /// <summary>
        /// Same as the revolution-inclusive search, but limited to POSTS and POST INSERTABLE with a
        /// fixed tolerance of 1.0. It is equivalent to the overload below called with bias 1.0.
        /// </summary>
        public List<Component2D> FindStandardPostsAtPoint(Point point)
        {
            var poststopoint = (from child in Children.Cast<UIElement>()
                                where child is Component2D &&
                                (((Component2D)child).Family.ToUpper() == "POSTS" ||
                                ((Component2D)child).Family.ToUpper() == "POST INSERTABLE") &&
                                Utilities.Utilities.ComparePointsWithTolerance(point, ((Component2D)child).Position, 1.0)
                                select child as Component2D);
            return poststopoint.ToList();
        }

        /// <summary>
        /// The bias argument is passed straight through as the comparison tolerance. A larger bias
        /// catches posts placed further from the point.
        /// </summary>
        public List<Component2D> FindStandardPostsAtPoint(Point point, double bias)
        {
            var poststopoint = (from child in Children.Cast<UIElement>()
                                where child is Component2D &&
                                (((Component2D)child).Family.ToUpper() == "POSTS" ||
                                ((Component2D)child).Family.ToUpper() == "POST INSERTABLE") &&
                                Utilities.Utilities.ComparePointsWithTolerance(point, ((Component2D)child).Position, bias)
                                select child as Component2D);
            return poststopoint.ToList();
        }


        /// <summary>
        /// Matches revolution posts both with and without caps, within 1.0 of the point. The result
        /// is a materialised list.
        /// </summary>
        private List<Component2D> FindRVPostsAtPoint(Point point)
        {
            var posts = (from child in Children.Cast<UIElement>()
                         where child is Component2D &&
                         (((Component2D)child).Family.ToUpper() == "POSTS - REVOLUTION" ||
                         ((Component2D)child).Family.ToUpper() == "POSTS - REVOLUTION - NO CAP") &&
                         Utilities.Utilities.ComparePointsWithTolerance(point, ((Component2D)child).Position, 1.0)

                         select child as Component2D);
            return posts.ToList();
        }

        /// <summary>
        /// Counts attachment locations between Erector Rock wall sections. A file name must match
        /// one of the three listed names exactly and case-sensitively, while Family is compared
        /// upper-cased. A Family that is null is skipped before ToUpper is reached.
        /// </summary>
        public int Find_ETE()
        {
            int etacount = 0;

            // List of Erector Rock Wall File Names
            List<string> ErectorRockWalls = new List<string>
            {"S-1236-1_SlopedErectorRock", "S-1236-2_ErectorRock-w-Hole", "S-1236-3_ErectorRockCurved"};

            // Find all components that are Component2D
            var allComponents = Children.Cast<UIElement>()
                                        .Where(child => child is Component2D)
                                        .Select(child => child as Component2D);

            // Filter components that belong to "Erector Rocks" family and are in the ErectorRockWalls list
            var matingPointDeck = allComponents.Where(child => child.Family != null && child.Family.ToUpper() == "ERECTOR ROCKS" && ErectorRockWalls.Contains(child.FileName))
                                               .Select(child => child as Component2D);

            // This is a alternate List to compare with the MatingPointDeck
            List<Guid> componentList = new List<Guid>();

            // For each Erector Rock Wall Section

            foreach (var component1 in matingPointDeck)
            {

                // Compare against all other components
                foreach (var component2 in matingPointDeck)
                {

                    // The nested loops visit ordered pairs, so each attached pair (A, B) is also
                    // seen again as (B, A). The ID check only drops a component paired with
                    // itself.
                    if (component1.ID != component2.ID)

                    {
                        // Find a common mating point between the pair of Erector Rock Wall Sections

                        int checkConnection = ComponentsAreAttached(component1, component2).Item1;

                        // Only the first item of the tuple from ComponentsAreAttached is used, and
                        // only a value of exactly 1 counts as attached.
                        if (checkConnection == 1)
                        {
                            etacount = etacount + 1;
                        }
                    }
                }
            }

            //Divide count by 2 as there are 2 plates at every attachment location
            int totaletacount = etacount / 2;

            // For example, walls A, B and C in a chain give the attached pairs A-B, B-A, B-C and
            // C-B. That makes etacount 4, which returns 2. Integer division drops any odd
            // remainder.
            return totaletacount;

        }

        /// <summary>
        /// Returns the MateType of a component1 mate that sits on a component2 mate in plan and
        /// whose height lifts component1 exactly to component2's design height. Returns an empty
        /// string when no pair qualifies.
        /// </summary>
        private string GetMateType(Component2D component1, Component2D component2)
        {
            string t = "";

            foreach (var mate1 in component1.MatePoints)
            {
                foreach (var mate2 in component2.MatePoints)
                {
                    // Transform the mate points based on the component's current Position and Rotation
                    Point transformedMate1 = component1.TranslatePoint(mate1.Point, this);
                    Point transformedMate2 = component2.TranslatePoint(mate2.Point, this);

                    // Compare the transformed points
                    if (Math.Round(transformedMate1.X, 5) == Math.Round(transformedMate2.X, 5) && Math.Round(transformedMate1.Y, 5) == Math.Round(transformedMate2.Y, 5))
                    {
                        // The height rule is exact. For example, a deck at 24 with a mate height
                        // of 12 qualifies against a deck at 36, but not against one at 35.
                        if (component1.DesignHeight + mate1.Height == component2.DesignHeight)
                        {
                            // The loops do not stop at a match, so when several pairs qualify, the
                            // last one found decides the returned type.
                            t = mate1.MateType;
                        }
                    }
                }
            }

            return t;
        }

        /// <summary>
        /// Finds a component1 mate that coincides in plan with a component2 mate, using designPanel
        /// as the shared coordinate space. When CheckHeight is true, the mate must also satisfy the
        /// exact stacking-height rule. Returns null if nothing matches, and the last match if
        /// several do.
        /// </summary>
        public MatePoint GetCommonMatePoint(Component2D component1, Component2D component2, PanelControl2D designPanel, bool CheckHeight)
        {
            MatePoint commonMate = null;

            // Compare the mate points of both components
            foreach (var mate1 in component1.MatePoints)
            {
                foreach (var mate2 in component2.MatePoints)
                {
                    // Transform the mate points based on the component's current Position and Rotation
                    Point transformedMate1 = component1.TranslatePoint(mate1.Point, designPanel);
                    Point transformedMate2 = component2.TranslatePoint(mate2.Point, designPanel);


                    // We Need to round to the whole number because the mate point values on certain refab comp have coordinates out of step by a tiny fraction
                    double rounded1 = Math.Round(transformedMate1.X, 0);
                    double rounded2 = Math.Round(transformedMate1.Y, 0);
                    double floored1 = Math.Floor(transformedMate1.X);
                    double floored2 = Math.Floor(transformedMate1.Y);
                    double ceilinged1 = Math.Ceiling(transformedMate1.X);
                    double ceilinged2 = Math.Ceiling(transformedMate1.Y);
                    double rounded3 = Math.Round(transformedMate2.X, 0);
                    double rounded4 = Math.Round(transformedMate2.Y, 0);
                    double floored3 = Math.Floor(transformedMate2.X);
                    double floored4 = Math.Floor(transformedMate2.Y);
                    double ceilinged3 = Math.Ceiling(transformedMate2.X);
                    double ceilinged4 = Math.Ceiling(transformedMate2.Y);


                    // A pair matches if X and Y agree together under any one of ceiling, floor or
                    // whole-number rounding. For example, 99.9 and 100.1 match by rounding, both
                    // giving 100. Values 100.4 and 100.6 fail rounding, giving 100 and 101, but
                    // match by floor. Points closer than one unit can still miss when they
                    // straddle both a whole number and a half.
                    if ((ceilinged1 == ceilinged3 && ceilinged2 == ceilinged4) || (floored1 == floored3 && floored2 == floored4) || (rounded1 == rounded3 && rounded2 == rounded4))
                    {
                        //Check to see if we only need the X and Y coordinates or all 3
                        if (!CheckHeight)
                            commonMate = mate1;
                        else
                        {
                            // This is the same stacking rule as GetMateType: component1's design
                            // height plus the mate's height must equal component2's design height
                            // exactly.
                            if (component1.DesignHeight + mate1.Height == component2.DesignHeight)
                            {
                                commonMate = mate1;
                            }
                        }
                    }
                }
            }

            return commonMate;
        }

        #endregion

        #region events

        /// <summary>
        /// Replaces one component, keeping its ID, position, height and footing points. An empty
        /// fileName turns the call into a plain delete.
        /// </summary>
        public void SwapComponent(string fileName, Guid componentToReplace)
        {
            // Debug is a local flag, so the console tracing below only runs if this line is edited
            // to true.
            bool Debug = false;
            Component2D oldComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, componentToReplace);

            // The old part is removed before the new one is loaded. oldComponent is still held and
            // used as the source of the values copied across.
            DesignTabFunctions.DeleteComponentByGUID(ParentTab, componentToReplace, false, false);

            if (fileName != string.Empty)
            {
                // Any exception from loading or setting up the new part is caught and turned into
                // a single library-update error. The caller is never told the swap failed.
                try
                {
                    // Any failure in loading or setting up the new part is recorded as an error. The
                    // old part is already deleted at that point, so it is gone.
                    Component2D newComponent = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);
                    newComponent.Position = oldComponent.Position;
                    newComponent.DesignHeight = oldComponent.DesignHeight;
                    // Reusing the old GUID lets lookups by ID, such as
                    // DesignTabFunctions.GetComponent2DFromID, find the replacement in the old
                    // part's place.
                    newComponent.ID = oldComponent.ID;
                    newComponent.FootingPoints = oldComponent.FootingPoints;
                    // Revision is read from the shared component dictionary by the new part's
                    // FileName. A missing entry throws here and ends in the catch below.
                    newComponent.Revision = ComponentDataDictionary.Instance[newComponent.FileName].Revision;
                    newComponent.DesignTab = this.ParentTab;
                    // Only "IN_GROUND" and "SURFACE_MOUNT", compared upper-cased, set ActiveMount.
                    // Any other mounting type leaves the value that came with the loaded part.
                    switch (ParentTab.KCD_Data.MountingType.ToUpper())
                    {
                        case "IN_GROUND":
                            newComponent.ActiveMount = ActiveMountEnum.In_Ground;
                            break;

                        case "SURFACE_MOUNT":
                            newComponent.ActiveMount = ActiveMountEnum.Surface;
                            break;
                    }

                    if (Debug)
                    {
                        Console.Write("\nNew swap component information:\nID: " + newComponent.ID + "\nName: " + newComponent.ComponentName + "\nFilename: " + newComponent.FileName +
                            "\nSystem Type: " + newComponent.SystemType + "\nActive Mount: " + newComponent.ActiveMount + "\n");
                    }

                    if (Debug)
                        Console.Write("ParentTab.AddComponent(" + newComponent.ComponentName + " - " + newComponent.ID + ")\n\n");

                    // The part is added to the tab before InvokeComponentModified runs, so
                    // listeners see it already present in the design.
                    DesignTabFunctions.AddComponent(this.ParentTab, newComponent);

                    if (Debug)
                        Console.Write("InvokeComponentModified (" + newComponent.ComponentName + " - " + newComponent.ID + ")\n\n");

                    InvokeComponentModified(newComponent);
                }
                catch
                {
                    Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", fileName));
                }
            }
        }

        /// <summary>
        /// Batch version of SwapComponent with the same copying rules. Instead of catching
        /// exceptions, it checks for a null load result and skips to the next ID.
        /// </summary>
        public void SwapComponents(string fileName, IEnumerable<Guid> componentsToReplace)
        {
            // The IDs are copied up front, so the loop runs over a fixed list while components are
            // being deleted from the tab.
            List<Guid> IDSToSwap = componentsToReplace.ToList();
            foreach (Guid componentID in IDSToSwap)
            {
                // An ID that no longer resolves to a component is skipped silently. Nothing is
                // deleted or loaded for it.
                if (DesignTabFunctions.GetComponent2DFromID(ParentTab, componentID) == null)
                    continue;

                Component2D oldComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, componentID);

                // Delete All The Selected Components.
                DesignTabFunctions.DeleteComponentByGUID(ParentTab, componentID, false, false);

                // With an empty fileName, each selected component is only deleted.
                if (fileName == string.Empty) continue;

                // Just incase of corrupt files
                Component2D newComponent = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);
                // A null load records an error and moves on. The old component has already been
                // deleted, so it stays removed.
                if (newComponent == null)
                {
                    Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", fileName));
                    continue;
                }

                // Rotation is not copied in this overload. The replacement keeps whatever rotation
                // it was loaded with.
                newComponent.Position = oldComponent.Position;
                newComponent.DesignHeight = oldComponent.DesignHeight;
                newComponent.ID = oldComponent.ID;
                newComponent.FootingPoints = oldComponent.FootingPoints;
                newComponent.Revision = ComponentDataDictionary.Instance[newComponent.FileName].Revision;
                newComponent.DesignTab = this.ParentTab;

                switch (ParentTab.KCD_Data.MountingType.ToUpper())
                {
                    case "IN_GROUND":
                        newComponent.ActiveMount = ActiveMountEnum.In_Ground;
                        break;

                    case "SURFACE_MOUNT":
                        newComponent.ActiveMount = ActiveMountEnum.Surface;
                        break;
                }

                DesignTabFunctions.AddComponent(this.ParentTab, newComponent);     

                InvokeComponentModified(newComponent);
            }         
        }

        /// <summary>
        /// Same as the overload above, but every replacement gets the same rotation value and the
        /// same Transform instance, whatever each old part had.
        /// </summary>
        public void SwapComponents(string fileName, IEnumerable<Guid> componentsToReplace, System.Windows.Media.Transform transform, double rotation)
        {
            List<Guid> IDSToSwap = componentsToReplace.ToList();
            foreach (Guid componentID in IDSToSwap)
            {
                if (DesignTabFunctions.GetComponent2DFromID(ParentTab, componentID) == null)
                    continue;

                Component2D oldComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, componentID);

                // Delete All The Selected Components.
                DesignTabFunctions.DeleteComponentByGUID(ParentTab, componentID, false, false);

                if (fileName == string.Empty) continue;

                // Just incase of corrupt files
                Component2D newComponent = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);
                if (newComponent == null)
                {
                    Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", fileName));
                    continue;
                }

                newComponent.Position = oldComponent.Position;
                newComponent.DesignHeight = oldComponent.DesignHeight;
                newComponent.ID = oldComponent.ID;
                newComponent.FootingPoints = oldComponent.FootingPoints;
                // Rotation is set before AddComponent, so the part enters the tab already rotated.
                newComponent.Rotation = rotation;
                newComponent.Revision = ComponentDataDictionary.Instance[newComponent.FileName].Revision;
                newComponent.DesignTab = this.ParentTab;

                switch (ParentTab.KCD_Data.MountingType.ToUpper())
                {
                    case "IN_GROUND":
                        newComponent.ActiveMount = ActiveMountEnum.In_Ground;
                        break;

                    case "SURFACE_MOUNT":
                        newComponent.ActiveMount = ActiveMountEnum.Surface;
                        break;
                }

                DesignTabFunctions.AddComponent(this.ParentTab, newComponent);

                InvokeComponentModified(newComponent);

                // RenderTransform is assigned only after the part is added and the modified event
                // is raised, so listeners run before the transform is applied.
                newComponent.RenderTransform = transform;
            }
        }

        /// <summary>
        /// Replaces parts and attaches a post list instead of copying Revision, DesignTab and
        /// ActiveMount. Unlike SwapComponents, there is no check that the ID resolves before
        /// oldComponent is used.
        /// </summary>
        public void SwapComponentsWithPosts(string fileName, IEnumerable<Guid> componentsToReplace, List<PostInformation> postinfoList)
        {
            List<Guid> IDSToSwap = componentsToReplace.ToList();
            foreach (Guid componentID in IDSToSwap)
            {
                Component2D oldComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, componentID);

                // Delete All The Selected Components.
                DesignTabFunctions.DeleteComponentByGUID(ParentTab, componentID, false, false);

                if (fileName == string.Empty) continue;

                // Just incase of corrupt files
                Component2D newComponent = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);
                if (newComponent == null)
                {
                    Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", fileName));
                    continue;
                }

                newComponent.Position = oldComponent.Position;
                newComponent.DesignHeight = oldComponent.DesignHeight;
                newComponent.ID = oldComponent.ID;
                // RV5 parts keep their posts in RVPostLocations, and every other system type uses
                // PostLocations. The same list instance is given to every part swapped in this
                // call.
                if (newComponent.SystemType.ToUpper() != "RV5")
                    newComponent.PostLocations = postinfoList;
                else
                    newComponent.RVPostLocations = postinfoList;
                newComponent.FootingPoints = oldComponent.FootingPoints;

                // Revision, DesignTab and ActiveMount are not set in this method. They stay as the
                // loader left them.
                DesignTabFunctions.AddComponent(this.ParentTab, newComponent);

                InvokeComponentModified(newComponent);
            }
        }

        /// <summary>
        /// Combines the post-list swap with a shared rotation and Transform. As in the other
        /// transform overload, the transform is applied after AddComponent and
        /// InvokeComponentModified.
        /// </summary>
        public void SwapComponentsWithPosts(string fileName, IEnumerable<Guid> componentsToReplace, List<PostInformation> postinfoList, System.Windows.Media.Transform transform, double rotation)
        {
            List<Guid> IDSToSwap = componentsToReplace.ToList();
            foreach (Guid componentID in IDSToSwap)
            {
                Component2D oldComponent = DesignTabFunctions.GetComponent2DFromID(ParentTab, componentID);

                // Delete All The Selected Components.
                DesignTabFunctions.DeleteComponentByGUID(ParentTab, componentID, false, false);

                if (fileName == string.Empty) continue;

                // Just incase of corrupt files
                Component2D newComponent = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);
                if (newComponent == null)
                {
                    Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", fileName));
                    continue;
                }

                newComponent.Position = oldComponent.Position;
                newComponent.DesignHeight = oldComponent.DesignHeight;
                newComponent.ID = oldComponent.ID;
                newComponent.Rotation = rotation;
                if (newComponent.SystemType.ToUpper() != "RV5")
                    newComponent.PostLocations = postinfoList;
                else
                    newComponent.RVPostLocations = postinfoList;
                newComponent.FootingPoints = oldComponent.FootingPoints;

                DesignTabFunctions.AddComponent(this.ParentTab, newComponent);

                InvokeComponentModified(newComponent);

                newComponent.RenderTransform = transform;
            }
        }

        /// <summary>
        /// Replaces posts by GUID and fits each new post with a "Dome" cap through
        /// AddDefaultPostCap. Unlike the other swaps, there is no empty-fileName check, so an empty
        /// name still deletes the post and then tries to load.
        /// </summary>
        public void SwapPostsKeepCap(string fileName, IEnumerable<Guid> postsToReplace)
        {
            List<Guid> IDSToSwap = postsToReplace.ToList();
            foreach (Guid postID in IDSToSwap)
            {
                Component2D oldPost = DesignTabFunctions.GetComponent2DFromID(ParentTab, postID);

                //Remove Cap First
                foreach (AccessoryInformation ai in oldPost.AccessoryLocations)
                {
                    Component2D cmp2d = DesignTabFunctions.GetComponent2DFromID(ParentTab, ai.AccessoryID);
                    // Only the first accessory in the POST CAPS family is deleted. The break stops
                    // the loop there, so any later caps on the same post remain.
                    if (cmp2d.Family.ToUpper() == "POST CAPS")
                    {
                        DesignTabFunctions.DeleteComponentByGUID(ParentTab, ai.AccessoryID, false, false);
                        // Breaking right after the delete also means the loop never continues over
                        // AccessoryLocations after one of its accessories has been removed.
                        break;
                    }
                }

                // Delete All The Selected Components.
                DesignTabFunctions.DeleteComponentByGUID(ParentTab, postID, false, false);

                // Just incase of corrupt files
                Component2D newPost = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);
                // If loading fails, the post and its cap are both already deleted, and only an
                // error is recorded.
                if (newPost == null)
                {
                    Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", fileName));
                    continue;
                }

                newPost.Position = oldPost.Position;
                newPost.DesignHeight = oldPost.DesignHeight;
                newPost.ID = oldPost.ID;

                // Dependent components are appended, not replaced, onto whatever list the loaded
                // post already holds.
                newPost.DependentComponents.AddRange(oldPost.DependentComponents);

                newPost.FootingPoints = oldPost.FootingPoints;

                oldPost.DesignTab = ParentTab;
                newPost.Revision = ComponentDataDictionary.Instance[newPost.FileName].Revision;

                // The old colour overrides are carried over only when they include a "Posts_"
                // entry. Otherwise the new post keeps its own overrides.
                if (oldPost.ColorOverrides.ContainsKey("Posts_"))
                    newPost.ColorOverrides = oldPost.ColorOverrides;



                switch (ParentTab.KCD_Data.MountingType.ToUpper())
                {
                    case "IN_GROUND":
                        newPost.ActiveMount = ActiveMountEnum.In_Ground;
                        break;

                    case "SURFACE_MOUNT":
                        newPost.ActiveMount = ActiveMountEnum.Surface;
                        break;
                }

                DesignTabFunctions.AddComponent(this.ParentTab, newPost);
                // The cap is added after the post is in the tab. This call runs before
                // InvokeComponentModified.
                AddDefaultPostCap(newPost, "Dome");

                InvokeComponentModified(newPost);

                // The lookups use postID, which resolves to the replacement because newPost took
                // the old post's ID.
                var newPost2d = DesignTabFunctions.GetComponent2DFromID(ParentTab, postID);
                var cmp3d = DesignTabFunctions.GetComponent3DFromID(ParentTab, postID);

                // The 3D viewport is told that the replacement's 3D counterpart is selected, then
                // BoxModel is called on the same object.
                ParentTab._quavivanViewport3D.InvokeUpdateComponentSelected(ParentTab._quavivanViewport3D, cmp3d);
                ParentTab._quavivanViewport3D.BoxModel(cmp3d);
            }
        }

        #endregion
    }
}
