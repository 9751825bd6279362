/*
 * Replaces post components with ones loaded from the library, and tests how components on this
 * canvas connect to or reach one another. The connection tests map mate points into this canvas
 * and treat points within 0.5 on X and Y as the same spot, then compare design heights, shared
 * post GUIDs and family names. IsEventAccessibleByTransfer builds on ComponentsShareMatePoint and
 * PostMountedComponentIsAccessible, which in turn uses GetSharedPostCount and
 * GetSharedPostsInformation. EvaluateZones scans Children, sends components whose outline bounds
 * overlap to TestComponentIntersection, and adds an ExclamationPoint marker that carries the
 * messages. The methods share ParentTab, the canvas Children and the AccessibleDeckOverride
 * sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Control = System.Windows.Controls.Control;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using PlayDesigner.Data_Structures;
using static PlayDesigner.UI.DesignTabFunctions;
using UserControl = System.Windows.Controls.UserControl;

namespace PlayDesigner.UI
{
    public partial class PanelControl2D : Canvas
    {
        /// <summary>
        /// Replaces the given posts with the component loaded from fileName, keeping position, height, ID and dependents,
        /// and then adds a post cap matching the system type.
        /// </summary>
        public void SwapPosts(string fileName, IEnumerable<Guid> postsToReplace)
        {
            // The IDs are copied into a list first, so the deletions and additions the loop makes
            // in the tab cannot change which IDs get visited.
            List<Guid> cachedGuids = postsToReplace.ToList();
            foreach (Guid itemID in cachedGuids)
            {
                // The old post is read before anything is deleted, because its position, height,
                // ID, dependents and footing points are copied onto the replacement below.
                Component2D component = GetComponent2DFromID(ParentTab, itemID);
                // A new instance is loaded on every pass, so each replaced post gets its own
                // component. A null result means the load failed, and the code below checks for
                // it.
                Component2D newComponent = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);

                /// Check for accessories and delete them
                foreach (AccessoryInformation info in component.AccessoryLocations)
                {
                    Component2D accesory = GetComponent2DFromID(ParentTab, info.AccessoryID);
                    // Only the first accessory whose family is "POST CAPS" (any letter case) is
                    // deleted, and only when the replacement loaded. The break stops after that
                    // one cap.
                    if (newComponent != null && accesory.Family.ToUpper() == "POST CAPS")
                    {
                        DeleteComponentByGUID(ParentTab, info.AccessoryID, false, false);
                        break;
                    }
                }

                // The old post is deleted only after a successful load, so a failed load leaves
                // the original post in the layout.
                if (newComponent != null)
                    DeleteComponentByGUID(ParentTab, itemID, false, false);
                
                if (newComponent == null)
                {
                    // On a failed load the old post and its cap stay in the layout; the loop
                    // still goes on to the next ID.
                    Data_Structures.Errors.Instance.AddError($"Component {fileName} failed to load.  Please update your PlayDesigner Library.");
                }
                else
                {
                    // The replacement takes over the old post's place, height and ID, so anything
                    // that refers to the post by that GUID now finds the new component.
                    newComponent.Position = component.Position;
                    newComponent.DesignHeight = component.DesignHeight;
                    newComponent.ID = component.ID;
                    newComponent.DependentComponents.AddRange(component.DependentComponents);
                    newComponent.FootingPoints = component.FootingPoints;
                    component.DesignTab = ParentTab;
                    // The revision is read from ComponentDataDictionary under the new component's
                    // FileName.
                    newComponent.Revision = ComponentDataDictionary.Instance[newComponent.FileName].Revision;
                    // The mount comes from the file name: a name such as "Post-96-SM" contains
                    // "-SM" and becomes SurfaceMount; any other name becomes InGround.
                    if (newComponent.FileName.Contains("-SM"))
                        newComponent.ActiveMount = PlayDesignerData.ActiveMountEnum.SurfaceMount;
                    else
                        newComponent.ActiveMount = PlayDesignerData.ActiveMountEnum.InGround;
                    // After the post is added, AddDefaultPostCap gives it a "Dome" cap, and the
                    // loop below may then swap that cap for a flat one that matches the system
                    // type.
                    AddComponent(ParentTab, newComponent);

                    AddDefaultPostCap(newComponent, "Dome");

                    // We need to see if the post cap is designated as an accessory.  If so we need to change that immediately
                    foreach (AccessoryInformation info in newComponent.AccessoryLocations)
                    {
                        // Only an accessory of the "POST CAPS" family leads to a swap; other
                        // accessories on the new post are left as they are.
                        Component2D accesory = GetComponent2DFromID(ParentTab, info.AccessoryID);
                        if (accesory.Family.ToUpper() == "POST CAPS")
                        {
                            List<Guid> tmpReplacePost = new List<Guid>();
                            tmpReplacePost.Add(info.AccessoryID);

                            // Each system type maps to a cap file: R5 and RH5 use "FlatCap-R5",
                            // while R35 and RH3 use "FlatCap-R35". Any other type keeps the dome
                            // cap. The ifs are separate, but a single string matches at most one
                            // of them.
                            if (ParentTab.KCD_Data.SystemType.ToUpper() == "R5")
                                SwapComponents("FlatCap-R5", tmpReplacePost);

                            if (ParentTab.KCD_Data.SystemType.ToUpper() == "R35")
                                SwapComponents("FlatCap-R35", tmpReplacePost);

                            if (ParentTab.KCD_Data.SystemType.ToUpper() == "RH3")
                                SwapComponents("FlatCap-R35", tmpReplacePost);

                            if (ParentTab.KCD_Data.SystemType.ToUpper() == "RH5")
                                SwapComponents("FlatCap-R5", tmpReplacePost);

                            // Only the first post cap found is swapped.
                            break;
                        }
                    }

                    // Listeners are told only about posts that were actually replaced.
                    InvokeComponentModified(newComponent);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as SwapPosts, with these differences: the mount comes from the
        /// tab's MountingType, color overrides can carry over, the new post is tied to ParentTab,
        /// and AddCutPostCap adds a "Flat" cap with no swap based on system type.
        /// </summary>
        public void SwapCutPosts(string fileName, IEnumerable<Guid> postsToReplace)
        {
            List<Guid> cachedGuids = postsToReplace.ToList();
            foreach (Guid itemID in cachedGuids)
            {
                // The old post is read first so its fields can be copied after it is deleted.
                Component2D component = GetComponent2DFromID(ParentTab, itemID);
                Component2D newComponent = Utilities.Utilities.LoadComponent2D(fileName, ParentTab.LibraryPath);

                /// Check for accessories and delete them
                foreach (AccessoryInformation info in component.AccessoryLocations)
                {
                    Component2D accesory = GetComponent2DFromID(ParentTab, info.AccessoryID);
                    // The cap is deleted only when the replacement loaded, so a failed load keeps
                    // both the post and its cap.
                    if (newComponent != null && accesory.Family.ToUpper() == "POST CAPS")
                    {
                        DeleteComponentByGUID(ParentTab, info.AccessoryID, false, false);
                        break;
                    }
                }

                if (newComponent != null)
                    DeleteComponentByGUID(ParentTab, itemID, false, false);

                if (newComponent == null)
                {
                    Data_Structures.Errors.Instance.AddError($"Component {fileName} failed to load.  Please update your PlayDesigner Library.");
                }
                else
                {
                    newComponent.Position = component.Position;
                    newComponent.DesignHeight = component.DesignHeight;
                    // Reusing the old ID keeps GUID references to this post pointing at the new
                    // component.
                    newComponent.ID = component.ID;
                    newComponent.DependentComponents.AddRange(component.DependentComponents);
                    newComponent.FootingPoints = component.FootingPoints;
                    newComponent.Revision = ComponentDataDictionary.Instance[newComponent.FileName].Revision;
                    // The new component is tied to ParentTab before it is added to the layout.
                    newComponent.DesignTab = ParentTab;

                    // Color overrides carry over only when the old post's overrides have a
                    // "Posts_" key; otherwise the new post keeps whatever it loaded with.
                    if (component.ColorOverrides.ContainsKey("Posts_"))
                        newComponent.ColorOverrides = component.ColorOverrides;

                    // The mount follows the tab setting: "IN_GROUND" or "SURFACE_MOUNT" in any
                    // letter case. Any other value leaves ActiveMount as it was loaded.
                    switch (ParentTab.KCD_Data.MountingType.ToUpper())
                    {
                        case "IN_GROUND":
                            newComponent.ActiveMount = PlayDesignerData.ActiveMountEnum.InGround;
                            break;
                        case "SURFACE_MOUNT":
                            newComponent.ActiveMount = PlayDesignerData.ActiveMountEnum.SurfaceMount;
                            break;
                    }

                    AddComponent(ParentTab, newComponent);

                    AddCutPostCap(newComponent, "Flat");

                    InvokeComponentModified(newComponent);
                }
            }
        }

        /// <summary>
        /// Returns true on the first pair of mate points that sit at the same canvas spot (within
        /// 0.5 on X and Y) and meet one of two tests. Either component1's DesignHeight plus
        /// point1's Height exactly equals component2's DesignHeight, or both components are in the
        /// DECKS family and their design heights differ by at most 8. For example, decks at 48 and
        /// 54 that meet at a point give a difference of 6, so the result is true.
        /// </summary>
        private bool ComponentsAreAtAccessibleHeights(Component2D component1, Component2D component2)
        {
            string[] decks = { "DECKS" };
            // When debugMode is true, the comparison and any match are written to the console.
            bool debugMode = false;

            if (debugMode)
                Console.WriteLine("Comparing " + component1.ComponentName + " and " + component2.ComponentName);

            foreach (MatePoint point1 in component1.MatePoints)
            {
                foreach (MatePoint point2 in component2.MatePoints)
                {
                    // TranslatePoint moves each mate point from its own component's coordinates
                    // into this canvas, so points from different components are compared in one
                    // space.
                    Point point1Point = component1.TranslatePoint(point1.Point, this);
                    Point point2Point = component2.TranslatePoint(point2.Point, this);

                    // Coordinates are rounded to five decimals and then compared against the
                    // tolerance, not for exact equality.
                    double point1X = Math.Round(point1Point.X, 5);
                    double point2X = Math.Round(point2Point.X, 5);
                    double point1Y = Math.Round(point1Point.Y, 5);
                    double point2Y = Math.Round(point2Point.Y, 5);

                    double tolerance = 0.5; // Define your precision tolerance (0.5" to the nearest inch will be okay for our purposes)

                    if (AreNumbersClose(point1X, point2X, tolerance) && AreNumbersClose(point1Y, point2Y, tolerance))
                    {
                        double deltaHeight = Math.Abs(component1.DesignHeight - component2.DesignHeight);

                        // This is exact equality with only component1's mate point height added.
                        // For example, 36 + 12 matches a component2 at 48, but 36 + 12.01 does
                        // not.
                        if (component1.DesignHeight + point1.Height == component2.DesignHeight)
                        {
                            if (debugMode)
                            {
                                Console.WriteLine(
                                    string.Format("{0} DesignHeight = {1}", component1.ComponentName,
                                        component1.DesignHeight));
                                Console.WriteLine(string.Format("{0} DesignHeight = {1}", component2.ComponentName,
                                    component2.DesignHeight));
                                Console.WriteLine(string.Format("{0} + {1} = {2}", component1.DesignHeight,
                                    point1.Height, component2.DesignHeight));
                            }

                            return true;
                        }
                        else if (decks.Contains(component1.Family.ToUpper()) &&
                                 decks.Contains(component2.Family.ToUpper()))
                        {
                            // Decks may differ by up to 8 in height, whatever the height of the
                            // mate point.
                            if (deltaHeight <= 8)
                            {
                                if (debugMode) Console.WriteLine(string.Format("deltaHeight =  {0}", deltaHeight));
                                return true;
                            }
                        }
                    }
                }
            }

            /// If we have not return true yet, return false
            return false;
        }

        /// <summary>
        /// The bound is inclusive: 10.0 and 10.5 with a tolerance of 0.5 count as close.
        /// </summary>
        public bool AreNumbersClose(double num1, double num2, double tolerance)
        {
            return Math.Abs(num1 - num2) <= tolerance;
        }

        /// <summary>
        /// A stricter form of ComponentsAreAtAccessibleHeights. The rounded X and Y must be exactly
        /// equal rather than within a tolerance, and the deck fallback needs equal design heights,
        /// since the absolute difference must be 0 or less.
        /// </summary>
        private bool ComponentsAreAtRampAccessibleHeights(Component2D component1, Component2D component2)
        {
            string[] decks = { "DECKS" };
            foreach (MatePoint point1 in component1.MatePoints)
            {
                foreach (MatePoint point2 in component2.MatePoints)
                {
                    Point point1Point = component1.TranslatePoint(point1.Point, this);
                    Point point2Point = component2.TranslatePoint(point2.Point, this);

                    // Rounding to five decimals absorbs tiny floating-point drift from
                    // TranslatePoint while still asking for the same point.
                    if (Math.Round(point1Point.X, 5) == Math.Round(point2Point.X, 5) && Math.Round(point1Point.Y, 5) == Math.Round(point2Point.Y, 5))
                    {
                        double deltaHeight = Math.Abs(component1.DesignHeight - component2.DesignHeight);

                        // This uses the same rule as the looser check: component1's height plus
                        // point1's Height must equal component2's DesignHeight.
                        if (component1.DesignHeight + point1.Height == component2.DesignHeight)
                        {
                            return true;
                        }
                        else if (decks.Contains(component1.Family.ToUpper()) && decks.Contains(component2.Family.ToUpper()))
                        {
                            if (deltaHeight <= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            /// If we have not return true yet, return false
            return false;
        }

        /// <summary>
        /// Determines if a post mounted component is accessible from the given deck.  The component must be elevated and of a post mounted family,
        /// the deck must be among the accessible platforms, and the deck and component must share exactly two posts.
        /// </summary>
        /// <param name="deck"></param>
        /// <param name="component"></param>
        /// <param name="accessiblePlatforms"></param>
        /// <returns></returns>
        private bool PostMountedComponentIsAccessible(Component2D deck, Component2D component, IEnumerable<Component2D> accessiblePlatforms)
        {
            // Non-elevated components are rejected before any post is checked; the comparison
            // ignores letter case.
            if (component.EventType.ToUpper() != "ELEVATED")
                return false;

            // Unlike the list in IsEventAccessibleByTransfer, this list also accepts "TRAVERSES -
            // RH5".
            string[] postMountedFamilies = { "TRAVERSES",
                                             "BRIDGES AND LINKS - POST MOUNTED",
                                             "CRAWL TUBES - POST MOUNTED",
                                             "TRAVERSES - RH5" };
            if (!postMountedFamilies.Contains(component.Family.ToUpper()))
                return false;

            // The platforms are copied into a list so that membership can be tested with Contains;
            // the deck must be among them.
            List<Component2D> workingComponents = new List<Component2D>();
            foreach (Component2D comp in accessiblePlatforms)
                workingComponents.Add(comp);

            if (!workingComponents.Contains(deck))
                return false;

            List<PostInformation> sharedPosts = new List<PostInformation>();

            int postCount = 0;
            // The result depends on the number of shared posts: exactly two gives true, while 0, 1
            // or 3 and more give false. For example, a traverse that rests on two of the deck's
            // posts passes.
            postCount = GetSharedPostCount(deck, component);

            /// Return false if no posts are shared
            if (postCount == 0)
                return false;
            else if (postCount == 2)
            {
                /// We are going to return posts either way
                GetSharedPostsInformation(deck, component, out sharedPosts);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Counts component1's PostLocations whose PostID appears in component2's PostLocations.
        /// The break counts each entry of component1 at most once, even if component2 lists that ID
        /// twice. RVPostLocations are not checked here.
        /// </summary>
        private int GetSharedPostCount(Component2D component1, Component2D component2)
        {
            int sharedPosts = 0;
            foreach (PostInformation comp1Post in component1.PostLocations)
            {
                foreach (PostInformation comp2Post in component2.PostLocations)
                {
                    if (comp2Post.PostID == comp1Post.PostID)
                    {
                        sharedPosts++;
                        break;
                    }
                }
            }
            return sharedPosts;
        }

        /// <summary>
        /// The list used depends on system type. If neither component is RV5, the code matches
        /// PostLocations; if both are RV5, it matches RVPostLocations; if only one is RV5, the out
        /// list is empty. Each match adds component2's PostInformation entry, at most once per post
        /// of component1.
        /// </summary>
        private void GetSharedPostsInformation(Component2D component1, Component2D component2, out List<PostInformation> PostsInformation)
        {
            if (component1.SystemType.ToUpper() != "RV5" && component2.SystemType.ToUpper() != "RV5")
            {
                int sharedPosts = 0;
                List<PostInformation> sharedPostInformation = new List<PostInformation>();

                foreach (PostInformation comp1Post in component1.PostLocations)
                {
                    foreach (PostInformation comp2Post in component2.PostLocations)
                    {
                        if (comp2Post.PostID == comp1Post.PostID)
                        {
                            sharedPosts++;
                            sharedPostInformation.Add(comp2Post);
                            break;
                        }
                    }
                }
                PostsInformation = sharedPostInformation;
            }
            else if (component1.SystemType.ToUpper() == "RV5" && component2.SystemType.ToUpper() == "RV5")
            {
                int sharedPosts = 0;
                List<PostInformation> sharedPostInformation = new List<PostInformation>();

                foreach (PostInformation comp1Post in component1.RVPostLocations)
                {
                    foreach (PostInformation comp2Post in component2.RVPostLocations)
                    {
                        if (comp2Post.PostID == comp1Post.PostID)
                        {
                            sharedPosts++;
                            sharedPostInformation.Add(comp2Post);
                            break;
                        }
                    }
                }
                PostsInformation = sharedPostInformation;
            }
            else
                PostsInformation = new List<PostInformation>();
        }

        /// <summary>
        /// Matches when two mate points sit at the same canvas spot (within 0.5) and their absolute
        /// heights, meaning design height plus mate point height, are exactly equal. For example,
        /// 36 + 12 on one side and 48 + 0 on the other is a match.
        /// </summary>
        private bool AccessiblePostMounted(Component2D comp1, Component2D comp2)
        {
            foreach (MatePoint point1 in comp1.MatePoints)
            {
                foreach (MatePoint point2 in comp2.MatePoints)
                {
                    Point point1Point = comp1.TranslatePoint(point1.Point, this);
                    Point point2Point = comp2.TranslatePoint(point2.Point, this);

                    double tolerance = 0.5;

                    if (AreNumbersClose(point1Point.X, point2Point.X, tolerance) && AreNumbersClose(point1Point.Y, point2Point.Y, tolerance))
                    {
                        if (comp1.DesignHeight + point1.Height == comp2.DesignHeight + point2.Height)
                        {
                            return true;
                        }
                    }
                }
            }

            /// If we have not return true yet, return false
            return false;
        }

        /// <summary>
        /// Public form of the same absolute-height test. Unlike ComponentsAreAtAccessibleHeights,
        /// it does not round and it adds the mate point height on both sides.
        /// </summary>
        public bool ComponentsShareMatePoint(Component2D component1, Component2D component2)
        {
            foreach (MatePoint point1 in component1.MatePoints)
            {
                foreach (MatePoint point2 in component2.MatePoints)
                {
                    Point point1Point = component1.TranslatePoint(point1.Point, this);
                    Point point2Point = component2.TranslatePoint(point2.Point, this);

                    double tolerance = 0.5;

                    if (AreNumbersClose(point1Point.X, point2Point.X, tolerance) && AreNumbersClose(point1Point.Y, point2Point.Y, tolerance))
                    {
                        if (component1.DesignHeight + point1.Height == component2.DesignHeight + point2.Height)
                        {
                            return true;
                        }
                    }
                }
            }

            /// If we have not return true yet, return false
            return false;
        }

        /// <summary>
        /// Reports whether any other component on this canvas has a mate point at the same spot
        /// (within 0.5) and the same absolute height as targetMatePoint. The component itself is
        /// skipped so its own point does not count.
        /// </summary>
        public bool IsMatePointInUse1(Component2D component, MatePoint targetMatePoint)
        {
            foreach (UIElement elem in Children)
            {
                if (elem is Component2D comp && comp != component)
                {
                    foreach (MatePoint point1 in comp.MatePoints)
                    {
                        // The target point's canvas position does not depend on the loop
                        // variables, so every iteration computes the same value.
                        Point point1Point = component.TranslatePoint(targetMatePoint.Point, this);
                        Point point2Point = comp.TranslatePoint(point1.Point, this);

                        double tolerance = 0.5;

                        if (AreNumbersClose(point1Point.X, point2Point.X, tolerance) && AreNumbersClose(point1Point.Y, point2Point.Y, tolerance))
                        {
                            if (component.DesignHeight + targetMatePoint.Height == comp.DesignHeight + point1.Height)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            /// If we have not return true yet, return false
            return false;
        }

        /// <summary>
        /// Same test as IsMatePointInUse1, but it scans the Children of the given panel and
        /// compares positions in that panel's coordinates.
        /// </summary>
        public bool IsMatePointInUse(PanelControl2D source, Component2D component, MatePoint targetMatePoint)
        {
            foreach (UIElement elem in source.Children)
            {
                if (elem is Component2D comp && comp != component)
                {
                    foreach (MatePoint point1 in comp.MatePoints)
                    {
                        // Both points are translated into source rather than this canvas, so the
                        // result holds for the panel passed in.
                        Point point1Point = component.TranslatePoint(targetMatePoint.Point, source);
                        Point point2Point = comp.TranslatePoint(point1.Point, source);

                        double tolerance = 0.5;

                        if (AreNumbersClose(point1Point.X, point2Point.X, tolerance) && AreNumbersClose(point1Point.Y, point2Point.Y, tolerance))
                        {
                            if (component.DesignHeight + targetMatePoint.Height == comp.DesignHeight + point1.Height)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            /// If we have not return true yet, return false
            return false;
        }

        /// <summary>
        /// Returns true when the two components share any GUID in Posts, or any GUID in RVPosts. A
        /// GUID in one component's Posts is never compared against the other component's RVPosts.
        /// </summary>
        public bool ComponentsSharePost(Component2D component1, Component2D component2)
        {
            // The count guards let the code skip the nested loops when either list is empty.
            if (component1.Posts.Count() > 0 && component2.Posts.Count() > 0)
            {
                foreach (Guid post1 in component1.Posts)
                {
                    foreach (Guid post2 in component2.Posts)
                    {
                        if (post1 == post2)
                            return true;
                    }
                }
            }

            if (component1.RVPosts.Count() > 0 && component2.RVPosts.Count() > 0)
            {
                foreach (Guid post1 in component1.RVPosts)
                {
                    foreach (Guid post2 in component2.RVPosts)
                    {
                        if (post1 == post2)
                            return true;
                    }
                }
            }
            

            return false;
        }

        /// <summary>
        /// Used by IsEventAccessibleByRamp. It applies the same point and absolute-height test as
        /// ComponentsShareMatePoint.
        /// </summary>
        private bool ComponentsShareMatePointWithRamp(Component2D component1, Component2D component2)
        {
            foreach (MatePoint point1 in component1.MatePoints)
            {
                foreach (MatePoint point2 in component2.MatePoints)
                {
                    Point point1Point = component1.TranslatePoint(point1.Point, this);
                    Point point2Point = component2.TranslatePoint(point2.Point, this);

                    double tolerance = 0.5;

                    if (AreNumbersClose(point1Point.X, point2Point.X, tolerance) && AreNumbersClose(point1Point.Y, point2Point.Y, tolerance))
                    {
                        if (component1.DesignHeight + point1.Height == component2.DesignHeight + point2.Height)
                        {
                            return true;
                        }
                    }
                }
            }

            /// If we have not return true yet, return false
            return false;
        }

        /// <summary>
        /// Counts pairs of mate points that sit at the same spot (within 0.5 on X and Y) where
        /// component1's design height plus its mate height is within 0.1 of component2's
        /// DesignHeight. component2's own mate heights are not used. It returns that count together
        /// with the matched locations.
        /// </summary>
        private (int ConnectionCount, List<Point3D> ConnectionLocations) ComponentsAreAttached(Component2D component1, Component2D component2)
        {
            int connections = 0;
            List<Point3D> retVal = new List<Point3D>();

            List<string> usedPoints = new List<string>();
            string debugString = string.Empty;

            /// Let's say that someone places an event on top of a big rectangle (bridge)
            /// This event will be accessible, but we don't want it to be a mate point, because there are no surrounding events.  Let's see what height both components are and decide on that factor.
            ///
            foreach (MatePoint point1 in component1.MatePoints)
            {
                foreach (MatePoint point2 in component2.MatePoints)
                {
                    Point point1Point = component1.TranslatePoint(point1.Point, this);
                    Point point2Point = component2.TranslatePoint(point2.Point, this);

                    // Z on component1's side is its absolute mate height; on component2's side Z
                    // is only its DesignHeight.
                    var point3DComp1 = new Point3D(point1Point.X, point1Point.Y, component1.DesignHeight + point1.Height);
                    var point3DComp2 = new Point3D(point2Point.X, point2Point.Y, component2.DesignHeight);

                    double tolerance = 0.5;

                    if (AreNumbersClose(point3DComp1.X, point3DComp2.X, tolerance) && AreNumbersClose(point3DComp1.Y, point3DComp2.Y, tolerance))
                    {
                        double deltaZ = Math.Abs(point3DComp1.Z - point3DComp2.Z);
                        
                        // Heights are compared with a 0.1 window rather than exact equality; for
                        // example, 47.95 and 48 count as level.
                        if (deltaZ < 0.1) 
                        {
                            string tmpPoint = point3DComp1.ToString() + ", " + point3DComp2.ToString();
                            string tmpPoint2 = point3DComp2.ToString() + ", " + point3DComp1.ToString();

                            if (!usedPoints.Contains(tmpPoint) && !usedPoints.Contains(tmpPoint2))
                            {
                                // X and Y are truncated toward zero, so (120.7, -35.4) is stored
                                // as (120, -35), with Z set to component2's height.
                                Point truncPoint = new Point(Math.Truncate(point3DComp1.X), Math.Truncate(point3DComp1.Y));
                                Point3D retPoint = new Point3D(truncPoint.X, truncPoint.Y, component2.DesignHeight);
                                debugString += String.Format("{0}, {1}, {2}\n", retPoint.X, retPoint.Y, retPoint.Z);
                                retVal.Add(retPoint);
                            }
                            // connections counts every matching pair, even when its location was
                            // not added to the list.
                            connections++;
                        }
                    }
                }
            }

            if (connections > 0)
            {
                // The connection count and the locations are printed only when at least one
                // connection was found.
                Console.WriteLine(string.Format("Connections: {0}\n", connections) + "Mate Points:\n" + debugString);
            }
            
            return (connections, retVal);
        }

        /// <summary>
        /// An event counts as reachable by transfer when it shares a mate point with an accessible
        /// deck and their design heights differ by at most 8. An event that has posts can also be
        /// reached through PostMountedComponentIsAccessible, and in that case
        /// AccessibleDeckOverride may grow to include it.
        /// </summary>
        private bool IsEventAccessibleByTransfer(Component2D component2D, IEnumerable<Component2D> accessibleDecks)
        {
            string[] postMountedFamilies = { "TRAVERSES", "BRIDGES AND LINKS - POST MOUNTED", "CRAWL TUBES - POST MOUNTED" };

            List<Component2D> transferMatesUsed = new List<Component2D>();

            // Components with no post locations are checked only with the mate point and
            // height-difference test.
            if (component2D.PostLocations.Count == 0)
            {
                foreach (Component2D component in accessibleDecks)
                {
                    if (ComponentsShareMatePoint(component2D, component))
                    {
                        // For example, an event at 56 that mates with a deck at 48 differs by 8
                        // and passes; at 57 it fails.
                        if (Math.Abs(component2D.DesignHeight - component.DesignHeight) <= 8)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                foreach (Component2D component in accessibleDecks)
                {
                    if (ComponentsShareMatePoint(component2D, component))
                    {
                        if (Math.Abs(component2D.DesignHeight - component.DesignHeight) <= 8)
                        {
                            return true;
                        }
                    }

                    // The deck being checked comes from accessibleDecks, and the same sequence is
                    // passed as the platform list that the deck must belong to.
                    if (PostMountedComponentIsAccessible(component, component2D, accessibleDecks))
                    {
                        if (postMountedFamilies.Contains(component2D.Family.ToUpper()))
                        {
                            transferMatesUsed.Add(component2D);
                        }

                        // If an override sequence already exists, the event is appended whatever
                        // its family. Otherwise a new sequence is created only for the three
                        // families listed here, so an "TRAVERSES - RH5" component is accepted but
                        // does not start one.
                        if (AccessibleDeckOverride != null)
                            AccessibleDeckOverride = AccessibleDeckOverride.Concat(new Component2D[] { component2D });
                        else
                        {
                            if (postMountedFamilies.Contains(component2D.Family.ToUpper()))
                            {
                                // At this point transferMatesUsed holds only component2D; the
                                // Where call drops null entries.
                                AccessibleDeckOverride = transferMatesUsed.Cast<Component2D>().Where(item => item != null).Select(item => item);
                            }
                        }
                        // The method returns on the first deck that grants access, so at most one
                        // event is added to the override per call.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ramp access needs a mate point at the same spot and absolute height, plus equal design
        /// heights, because an absolute difference of 0 or less can only mean 0.
        /// </summary>
        private bool IsEventAccessibleByRamp(Component2D component2D, IEnumerable<Component2D> accessibleDecks)
        {
            foreach (Component2D component in accessibleDecks)
            {
                if (ComponentsShareMatePointWithRamp(component2D, component))
                {
                    if (Math.Abs(component2D.DesignHeight - component.DesignHeight) <= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void EvaluateZones()
        {
            // Posts, post inserts, caps and fillers are left out of the overlap checks, and so are
            // attachments below; family names are compared in upper case.
            List<string> excludeList = new List<string>() { "POSTS", "POST INSERTABLE", "POST CAPS", "FILLERS" };
            List<Component2D> checkableComponents = new List<Component2D>();

            foreach (var item in Children)
            {
                if (item is Component2D)
                {
                    Component2D component = item as Component2D;

                    if (!excludeList.Contains(component.Family.ToUpper()))
                    {
                        if (!component.IsAttachment)
                            checkableComponents.Add(component);
                    }
                }
            }

            // Every ordered pair (i, j) is tested, so two overlapping components are each checked
            // against the other and each can get its own marker.
            for (int i = 0; i < checkableComponents.Count; i++)
            {
                // Components with no outline geometry have no bounds and are skipped on both sides
                // of the pair.
                if (checkableComponents[i].Outline.Data == null)
                    continue;

                /// Check to see if the bounds intersect
                Point boundTL = checkableComponents[i].Outline.Data.Bounds.TopLeft;
                Point boundBR = checkableComponents[i].Outline.Data.Bounds.BottomRight;

                // The box is built from the outline geometry's Bounds corners.
                Rect boundsCheck = new Rect(boundTL, boundBR);

                List<string> tooltipText = new List<string>();

                for (int j = 0; j < checkableComponents.Count; j++)
                {
                    if (i == j)
                        continue;

                    if (checkableComponents[j].Outline.Data == null)
                        continue;

                    Point boundTL2 = checkableComponents[j].Outline.Data.Bounds.TopLeft;
                    Point boundBR2 = checkableComponents[j].Outline.Data.Bounds.BottomRight;

                    Rect boundsCheck2 = new Rect(boundTL2, boundBR2);

                    // Rect.Intersect gives Rect.Empty when the boxes do not overlap, so only
                    // overlapping boxes reach the slower TestComponentIntersection.
                    if (Rect.Intersect(boundsCheck, boundsCheck2) != Rect.Empty)
                    {
                        List<string> retValues = TestComponentIntersection(checkableComponents[i], checkableComponents[j]);
                        // Every message returned for the pair is collected, whether there is one
                        // or several.
                        if (retValues.Count == 1)
                            tooltipText.Add(retValues[0]);
                        else
                        {
                            foreach (string item in retValues)
                            {
                                tooltipText.Add(item);
                            }
                        }
                    }
                }

                if (tooltipText.Count > 0)
                {
                    // The marker sits at the component's insertion point in canvas coordinates,
                    // moved 5 up and 5 left, with a ZIndex of 5000 to place it above the
                    // components.
                    Point zoneInsertion = checkableComponents[i].TranslatePoint(checkableComponents[i].InsertionPoint, this);

                    ExclamationPoint point = new ExclamationPoint();
                    SetTop(point, zoneInsertion.Y - 5);
                    SetLeft(point, zoneInsertion.X - 5);
                    SetZIndex(point, 5000);

                    if (tooltipText.Count == 1)
                    {
                        // The first ten characters are removed before the text is cleaned for
                        // display, while Tag keeps the full message so it can be checked for
                        // "[CAUTION]".
                        string workingString = tooltipText[0].Remove(0,10);
                        point.ToolTip = CleanToolTip(workingString);
                        point.Tag = tooltipText[0];

                        // A message that contains "[CAUTION]" turns the marker's backdrop orange.
                        if (point.Tag.ToString().Contains("[CAUTION]"))
                        {
                            point.ErrorBackdrop.Fill = System.Windows.Media.Brushes.Orange;
                        }
                    }
                    else if (tooltipText.Count > 1)
                    {
                        // With several messages, each cleaned text is joined straight onto ToolTip
                        // and each raw message onto Tag, with no separator. The backdrop turns
                        // orange if any message has "[CAUTION]".
                        foreach (string item in tooltipText)
                        {
                            string workingString = item.Remove(0,10);
                            point.ToolTip += CleanToolTip(workingString);
                            point.Tag += item;

                            if (point.Tag.ToString().Contains("[CAUTION]"))
                            {
                                point.ErrorBackdrop.Fill = System.Windows.Media.Brushes.Orange;
                            }
                        }
                    }
                    
                    // The marker is added to Children only after the pass, and the loops walk the
                    // checkableComponents list rather than Children, so adding markers does not
                    // change what is being iterated.
                    Children.Add(point);
                }
            }
        }

        /// <summary>
        /// Splits on '[', ']' and '|' and joins the pieces back together, which removes those
        /// characters. For example, "[CAUTION] Overlap|Slide" becomes "CAUTION OverlapSlide".
        /// </summary>
        private string CleanToolTip(string tooltipText)
        {
            char[] brackets = { '[', ']', '|' };
            string[] splits = tooltipText.Split(brackets);

            string retVals = string.Empty;

            foreach (string item in splits)
            {
                retVals += item;
            }

            return retVals;
        }

        /// <summary>
        /// Only non-RV5 components are handled. For each post location that has a post, the code
        /// finds the post component and collects the GUIDs of its "POST CAPS" accessories, removing
        /// those entries from the post's AccessoryLocations.
        /// </summary>
        private void RemovePostCapsFromComponent(Component2D component2D)
        {
            if (component2D.SystemType.ToUpper() != "RV5")
            {
                List<Guid> postCaps = new List<Guid>();

                foreach (PostInformation post in component2D.PostLocations)
                {
                    if (post.HasPost)
                    {
                        // A post ID with no matching component is skipped.
                        Component2D workingPost = GetComponent2DFromID(ParentTab, post.PostID);

                        if (workingPost != null)
                        {
                            /// Find and remove the post cap accessory
                            if (workingPost.AccessoryLocations.Count > 0)
                            {
                                for (int i = 0; i < workingPost.AccessoryLocations.Count(); i++)
                                {
                                    if (GetComponent2DFromID(ParentTab, workingPost.AccessoryLocations[i].AccessoryID).Family.ToUpper() == "POST CAPS")
                                    {
                                        postCaps.Add(workingPost.AccessoryLocations[i].AccessoryID);
                                        workingPost.AccessoryLocations.RemoveAt(i);
                                    }
                                }

                            }
                        }
                    }
                }

                // The caps are deleted after all posts have been scanned, so the deletions do not
                // change the components and lists being walked above.
                foreach (Guid itemID in postCaps)
                {
                    DeleteComponentByGUID(ParentTab, itemID, false, false);
                }
            }
        }
    }
}
