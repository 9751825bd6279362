/*
 * Maintains filler parts between decks that meet at different heights around a post. It also
 * provides error-marker handling and selection and query helpers over the Component2D children of
 * this canvas. UpdateFillers gathers a post's deck dependents and pairs them from highest to
 * lowest. For each pair it uses FindSharedMatePoints to find the mate points that coincide, then
 * deletes, keeps, resizes, swaps or adds the filler whose ID those mate points hold. For a filler
 * it places or swaps, the upper deck's mate point holds the filler as BottomFillerID and the lower
 * deck's matching mate point holds it as TopFillerID. The Select* methods mostly call
 * ClearSelected first and then flag whatever the matching Find* query returns; the Find* queries
 * filter Children lazily.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for PanelControl2D.xaml
    /// </summary>
    public partial class PanelControl2D : Canvas
    {
        /// <summary>
        /// Re-evaluates fillers for every pair of decks hanging off the given post. Failures for a
        /// single mate point are caught and the loop moves on. An exception anywhere else ends the
        /// whole pass and is only written to the console.
        /// </summary>
        public void UpdateFillers(Component2D post)
        {
            try
            {
                // Holds the post's dependents that can take fillers, either by DECKS family or by
                // one of the file names below.
                List<Component2D> list = new List<Component2D>();
                // These file names are matched exactly and case-sensitively against FileName,
                // unlike the family test, which upper-cases.
                List<string> commonFillerComponents = new List<string>()
        {
          "S-1101-R5_BridgeCurvedR5",
          "S-1101-R35_BridgeCurvedR35"
        };
                foreach (Guid dependentComponent in post.DependentComponents)
                {
                    // Dependent IDs that do not resolve to a component on the tab are skipped by
                    // the null check.
                    Component2D component = DesignTabFunctions.GetComponent2DFromID(ParentTab, dependentComponent);
                    if (component != null && (component.Family.ToUpper() == "DECKS" || commonFillerComponents.Contains(component.FileName)))
                    {
                        list.Add(component);
                    }
                }
                // Sorting ascending and then reversing leaves the list highest first. For example,
                // heights 36, 48, 42 become 48, 42, 36, so heightDiff below is never negative.
                list = list.OrderBy<Component2D, int>((Func<Component2D, int>)(comp => comp.DesignHeight)).ToList<Component2D>();
                list.Reverse();
                // Each unordered pair is visited once, with index1 always the higher or equal
                // deck. For 48, 42, 36 the pairs are (48,42) diff 6, (48,36) diff 12 and (42,36)
                // diff 6.
                for (int index1 = 0; index1 < list.Count - 1; ++index1)
                {
                    int index2 = index1 + 1;
                    while (index2 < list.Count)
                    {
                        int heightDiff = list[index1].DesignHeight - list[index2].DesignHeight;
                        // Only pairs for which GetSharedPostCount returns at least 2 are
                        // considered for fillers.
                        if (GetSharedPostCount(list[index1], list[index2]) >= 2)
                        {
                            List<MatePoint> matePoints1;
                            List<MatePoint> matePoints2;
                            // The two lists are index-aligned: matePoints1[k] on the upper deck
                            // coincides with matePoints2[k] on the lower deck.
                            if (FindSharedMatePoints(list[index1], list[index2], out matePoints1, out matePoints2))
                            {
                                for (int index3 = 0; index3 < matePoints1.Count; ++index3)
                                {
                                    // && binds tighter than ||, so this reads diff == 0 or (diff
                                    // == 6 and 6-inch fillers are off). In the 48/42/36 example
                                    // with the setting off, both 6-inch pairs lose their fillers,
                                    // while the 12-inch pair keeps or gets one.
                                    if (heightDiff == 0 || heightDiff == 6 && !FillerManager.Instance.Use6InchFillers)
                                    {
                                        // Every filler ID on both mate points is deleted, and new
                                        // Guid() (equal to Guid.Empty) marks the mate point as
                                        // having no filler.
                                        if (matePoints1[index3].BottomFillerID != Guid.Empty)
                                        {
                                            DesignTabFunctions.DeleteComponentByGUID(ParentTab, matePoints1[index3].BottomFillerID, false, true);
                                            matePoints1[index3].BottomFillerID = new Guid();
                                        }
                                        if (matePoints1[index3].TopFillerID != Guid.Empty)
                                        {
                                            DesignTabFunctions.DeleteComponentByGUID(ParentTab, matePoints1[index3].TopFillerID, false, true);
                                            matePoints1[index3].TopFillerID = new Guid();
                                        }
                                        if (matePoints2[index3].BottomFillerID != Guid.Empty)
                                        {
                                            DesignTabFunctions.DeleteComponentByGUID(ParentTab, matePoints2[index3].BottomFillerID, false, true);
                                            matePoints2[index3].BottomFillerID = new Guid();
                                        }
                                        if (matePoints2[index3].TopFillerID != Guid.Empty)
                                        {
                                            DesignTabFunctions.DeleteComponentByGUID(ParentTab, matePoints2[index3].TopFillerID, false, true);
                                            matePoints2[index3].TopFillerID = new Guid();
                                        }
                                    }
                                    else if (matePoints1[index3].BottomFillerID != Guid.Empty)
                                    {
                                        try
                                        {
                                            // A missing filler falls back to a blank Component2D
                                            // so the code below can continue.
                                            Component2D component2D = DesignTabFunctions.GetComponent2DFromID(ParentTab, matePoints1[index3].BottomFillerID) ?? new Component2D();
                                            // The existing filler is kept when its catalogue
                                            // height matches the height difference to within
                                            // 0.001.
                                            if (component2D != new Component2D() && Math.Abs(QuavivanComponents.Instance.GetFillerHeight(component2D.FileName) - heightDiff) < 0.001)
                                            {
                                                // A kept filler takes the upper deck's design
                                                // height.
                                                component2D.DesignHeight = list[index1].DesignHeight;
                                                InvokeComponentModified(component2D);
                                            }
                                            else
                                            {
                                                // The filler file is chosen by mate point length:
                                                // Long and Normal ask for a long or normal filler
                                                // for this system type and gap. nOne means no
                                                // filler, and any other length leaves the name
                                                // empty.
                                                string fillerFileName = string.Empty;
                                                if (matePoints1[index3].Length == MatePoint.MatePointLength.Long)
                                                    fillerFileName = QuavivanComponents.Instance.GetFillerFileName(ParentTab.KCD_Data.SystemType.ToUpper(), heightDiff, true);
                                                else if (matePoints1[index3].Length == MatePoint.MatePointLength.Normal)
                                                    fillerFileName = QuavivanComponents.Instance.GetFillerFileName(ParentTab.KCD_Data.SystemType.ToUpper(), heightDiff, false);
                                                else if (matePoints1[index3].Length == MatePoint.MatePointLength.nOne)
                                                    fillerFileName = "NO_FILLER";
                                                // When the length is nOne nothing is swapped or
                                                // cleared, so the existing filler ID stays on the
                                                // mate points.
                                                if (fillerFileName != "NO_FILLER")
                                                {
                                                    List<Guid> guidList = new List<Guid>();
                                                    guidList.Add(matePoints1[index3].BottomFillerID);
                                                    try
                                                    {
                                                        // The existing filler's ID is passed to
                                                        // SwapComponents with the new file name, and the
                                                        // code below looks the filler up again by that same
                                                        // ID.
                                                        SwapComponents(fillerFileName, guidList);
                                                        // The swap is treated as successful only when a file
                                                        // name was chosen and the old ID still resolves to a
                                                        // component afterwards.
                                                        if (fillerFileName != string.Empty && DesignTabFunctions.GetComponent2DFromID(ParentTab, matePoints1[index3].BottomFillerID) != null)
                                                        {
                                                            Component2D component2D1 = DesignTabFunctions.GetComponent2DFromID(ParentTab, matePoints1[index3].BottomFillerID);
                                                            component2D1.DesignHeight = list[index1].DesignHeight;
                                                            // The rotation is copied from the filler as it was
                                                            // before the swap, so the swapped part keeps its
                                                            // orientation.
                                                            component2D1.Rotation = component2D.Rotation;
                                                            // Both decks are recorded as dependents, and each is
                                                            // added only if not already present.
                                                            if (!component2D1.DependentComponents.Contains(list[index1].ID))
                                                                component2D1.DependentComponents.Add(list[index1].ID);
                                                            if (!component2D1.DependentComponents.Contains(list[index2].ID))
                                                                component2D1.DependentComponents.Add(list[index2].ID);
                                                            InvokeComponentModified(component2D1);
                                                        }
                                                        else
                                                        {
                                                            // When the swap left nothing under that ID, or no
                                                            // name was chosen, both mate points forget the
                                                            // filler.
                                                            matePoints1[index3].BottomFillerID = new Guid();
                                                            matePoints2[index3].TopFillerID = new Guid();
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // A failed swap also clears both mate points' filler
                                                        // references.
                                                        matePoints1[index3].BottomFillerID = new Guid();
                                                        matePoints2[index3].TopFillerID = new Guid();
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // Errors in this branch are only logged, and the loop
                                            // continues with the next mate point.
                                            Console.WriteLine("Filler Error");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            string fillerFileName = string.Empty;
                                            if (matePoints1[index3].Length == MatePoint.MatePointLength.Long)
                                                fillerFileName = QuavivanComponents.Instance.GetFillerFileName(ParentTab.KCD_Data.SystemType.ToUpper(), heightDiff, true);
                                            else if (matePoints1[index3].Length == MatePoint.MatePointLength.Normal)
                                                fillerFileName = QuavivanComponents.Instance.GetFillerFileName(ParentTab.KCD_Data.SystemType.ToUpper(), heightDiff, false);
                                            else if (matePoints1[index3].Length == MatePoint.MatePointLength.nOne)
                                                fillerFileName = "NO_FILLER";
                                            if (fillerFileName != "NO_FILLER")
                                            {
                                                // No filler exists for this length and height, so
                                                // the loop skips to the next mate point.
                                                if (fillerFileName == string.Empty)
                                                    continue;
                                                // A new filler is loaded from the tab's library
                                                // folder.
                                                Component2D component = Utilities.Utilities.LoadComponent2D(fillerFileName, ParentTab.LibraryPath);
                                                // The mate point is in the upper deck's own
                                                // coordinates and is translated into this canvas's
                                                // coordinates.
                                                component.Position = list[index1].TranslatePoint(matePoints1[index3].Point, (UIElement)this);
                                                // Vector.AngleBetween is signed. For a mate vector
                                                // (1,0) it gives -90 degrees, so a deck at rotation
                                                // 30 yields a filler rotation of 120.
                                                component.Rotation = list[index1].Rotation - Vector.AngleBetween(new Vector(0.0, 1.0), matePoints1[index3].Vector);
                                                component.DesignHeight = list[index1].DesignHeight;
                                                if (!component.DependentComponents.Contains(list[index1].ID))
                                                    component.DependentComponents.Add(list[index1].ID);
                                                if (!component.DependentComponents.Contains(list[index2].ID))
                                                    component.DependentComponents.Add(list[index2].ID);
                                                // Both mate points are given the new filler's ID
                                                // before the duplicate check, so they reference it
                                                // even when it is not added below.
                                                matePoints1[index3].BottomFillerID = component.ID;
                                                matePoints2[index3].TopFillerID = component.ID;
                                                List<Component2D> component2DList = new List<Component2D>();
                                                // Existing fillers are collected from the tab's
                                                // DesignPanel children, matched by family
                                                // case-insensitively.
                                                foreach (UIElement child in ParentTab.DesignPanel.Children)
                                                {
                                                    if (child is Component2D && (child as Component2D).Family.ToUpper() == "FILLERS")
                                                        component2DList.Add(child as Component2D);
                                                }
                                                bool addComponent = true;
                                                foreach (Component2D component2D in component2DList)
                                                {
                                                    // Positions are compared after rounding to 3 decimal
                                                    // places, so a filler already sitting on this spot
                                                    // blocks the new one.
                                                    if (Math.Round(component2D.Position.X, 3) == Math.Round(component.Position.X, 3) && Math.Round(component2D.Position.Y, 3) == Math.Round(component.Position.Y, 3))
                                                        addComponent = false;
                                                }
                                                if (addComponent)
                                                {
                                                    // The filler only enters the design through
                                                    // InvokeComponentAdded when no filler occupies the
                                                    // same position.
                                                    InvokeComponentAdded(component);
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        ++index2;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception's InnerException is written, not its own message.
                Console.WriteLine(string.Format("An error occured when updating fillers.\n{0}", (object)ex.InnerException));
            }
        }

        /// <summary>
        /// This method takes two Component2Ds and determines if they share a mate point. If they do
        /// the mate point is returned in the out paramaters.
        /// </summary>
        public bool FindSharedMatePoint(Component2D component1, Component2D component2, out MatePoint matePoint1, out MatePoint matePoint2)
        {
            // Every mate point pair is compared in this canvas's coordinates after
            // MathHelper.Trigonometry.RoundPoint with 5. Component1's points are tried in list
            // order, each against component2's points, and the first coinciding pair is returned.
            foreach (MatePoint mp1 in component1.MatePoints)
            {
                Point p1 = component1.TranslatePoint(mp1.Point, this);
                foreach (MatePoint mp2 in component2.MatePoints)
                {
                    Point p2 = component2.TranslatePoint(mp2.Point, this);
                    if (MathHelper.Trigonometry.RoundPoint(p1, 5) == MathHelper.Trigonometry.RoundPoint(p2, 5))
                    {
                        matePoint1 = mp1;
                        matePoint2 = mp2;
                        return true;
                    }
                }
            }
            // Both out values are null when no pair coincides.
            matePoint1 = null;
            matePoint2 = null;
            return false;
        }

        /// <summary>
        /// Unlike FindSharedMatePoint, this collects every coinciding pair into two index-aligned
        /// lists. A mate point that coincides with several points on the other component appears
        /// once per match.
        /// </summary>
        public bool FindSharedMatePoints(Component2D component1, Component2D component2, out List<MatePoint> matePoints1, out List<MatePoint> matePoints2)
        {
            matePoints1 = new List<MatePoint>();
            matePoints2 = new List<MatePoint>();
            foreach (MatePoint mp1 in component1.MatePoints)
            {
                Point p1 = component1.TranslatePoint(mp1.Point, this);
                foreach (MatePoint mp2 in component2.MatePoints)
                {
                    Point p2 = component2.TranslatePoint(mp2.Point, this);
                    if (MathHelper.Trigonometry.RoundPoint(p1, 5) == MathHelper.Trigonometry.RoundPoint(p2, 5))
                    {
                        matePoints1.Add(mp1);
                        matePoints2.Add(mp2);
                    }
                }
            }
            // Both lists grow together, so this is true exactly when at least one pair coincided.
            if (matePoints1.Count > 0 && matePoints2.Count > 0)
                return true;
            return false;
        }

        public void UpdateErrors()
        {
            // When error display is off, existing markers are left untouched.
            if (!this.ShowErrors)
                return;
            // Old markers are removed before re-evaluation so repeated calls do not stack
            // duplicate exclamation points.
            this.ClearErrors();
            this.EvaluateStructure();
        }

        public void ClearErrors()
        {
            // The markers are copied with ToArray before removal, because removing from Children
            // while enumerating it would throw.
            foreach (ExclamationPoint child in this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is ExclamationPoint)).ToArray<UIElement>())
                this.Children.Remove((UIElement)child);
        }

        public IEnumerable<string> GetVisibleErrors()
        {
            // The result is lazy, so it reflects the markers present when it is enumerated and
            // yields each marker's Tag as text.
            return this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is ExclamationPoint)).Select<UIElement, string>((Func<UIElement, string>)(child => (child as ExclamationPoint).Tag.ToString()));
        }

        public void EvaluateStructure()
        {
            // Mating rules, attachments and zones are evaluated in that order.
            this.EvaluateMatingRules();
            this.EvaluateAttachments();
            this.EvaluateZones();
        }


        /// <summary>
        /// The current selection is cleared first, so an unrecognised selection string leaves
        /// nothing selected.
        /// </summary>
        public void SelectPlatforms(string selection)
        {
            this.ClearSelected();
            switch (selection)
            {
                case "All":
                    foreach (Component2D platform in this.FindAllPlatforms())
                        platform.IsSelected = true;
                    break;
                case "Accessible":
                    // Transfer-accessible decks and ramp-accessible platforms are combined, and
                    // Component2DComparer removes components found by both.
                    foreach (Component2D allAccessibleDeck in this.FindAccessibleDecks().Union<Component2D>(this.FindRampAccessiblePlatforms(), (IEqualityComparer<Component2D>)new Component2DComparer()))
                        allAccessibleDeck.IsSelected = true;
                    break;
                case "Transfer":
                    foreach (Component2D accessibleDeck in this.FindAccessibleDecks())
                        accessibleDeck.IsSelected = true;
                    break;
                case "Ramps":
                    foreach (Component2D rampAccessiblePlatform in this.FindRampAccessiblePlatforms())
                        rampAccessiblePlatform.IsSelected = true;
                    break;
            }
        }

        public void SelectAllButPlatforms()
        {
            this.ClearSelected();
            foreach (Component2D allNonPlatform in this.FindAllNonPlatforms())
                allNonPlatform.IsSelected = true;
        }

        public void SelectRoofs()
        {
            this.ClearSelected();
            foreach (Component2D allRoof in this.FindAllRoofs())
                allRoof.IsSelected = true;
        }

        public void SelectGroundEvents()
        {
            this.ClearSelected();
            foreach (Component2D groundLevelEvent in this.FindGroundLevelEvents())
                groundLevelEvent.IsSelected = true;
        }

        public void SelectElevatedEvents()
        {
            this.ClearSelected();
            foreach (Component2D elevatedEvent in this.FindElevatedEvents())
                elevatedEvent.IsSelected = true;
        }

        /// <summary>
        /// This sets IsObsolete rather than IsSelected. The current selection is kept unless
        /// clearSelected is true.
        /// </summary>
        public void SelectObsoleteEvents(bool clearSelected)
        {
            if (clearSelected)
                this.ClearSelected();
            foreach (Component2D obsoleteEvent in this.FindObsoleteEvents())
                obsoleteEvent.IsObsolete = true;
        }

        /// <summary>
        /// This marks matches with IsRevised, not IsSelected, and clears the selection only on
        /// request.
        /// </summary>
        public void SelectRevisedEvents(bool clearSelected)
        {
            if (clearSelected)
                this.ClearSelected();
            foreach (Component2D revisedEvent in this.FindRevisedEvents())
                revisedEvent.IsRevised = true;
        }

        public void SelectAccessibleEvents()
        {
            this.ClearSelected();
            foreach (Component2D accessibleEvent in this.FindAccessibleEvents())
                accessibleEvent.IsSelected = true;
        }

        public void SelectSpecificComponents(List<Component2D> Component2DList)
        {
            // Only the listed components end up selected. An empty list leaves nothing selected.
            this.ClearSelected();
            foreach (Component2D Component2D in Component2DList)
                Component2D.IsSelected = true;
        }

        public void SelectRampAccessibleEvents()
        {
            this.ClearSelected();
            foreach (Component2D accessibleEvent in this.FindRampAccessibleEvents())
                accessibleEvent.IsSelected = true;
        }

        public List<Component2D> GetEventsByGroundType(string groundType)
        {
            // GroundType is compared exactly and case-sensitively.
            return this.FindAllEvents().Cast<Component2D>().Where<Component2D>((Func<Component2D, bool>)(child => child.GroundType == groundType)).ToList<Component2D>();
        }

        public string GetPostFilenameForID(DesignTab designTab, Guid id)
        {
            // The component's file name is read directly from whatever the lookup returns for the
            // ID.
            return DesignTabFunctions.GetComponent2DFromID(designTab, id).FileName;
        }

        public List<Component2D> GetPostsForComponent2D(Component2D component, bool Revolution)
        {
            List<Component2D> component2DList = new List<Component2D>();
            // Revolution chooses RVPosts instead of Posts. The result holds one lookup per ID, in
            // the collection's order, and is empty when there are none.
            bool flag = component.Posts.Count<Guid>() > 0;
            if (Revolution)
                flag = component.RVPosts.Count<Guid>() > 0;
            if (flag)
            {
                if (Revolution)
                {
                    foreach (Guid rVpost in component.RVPosts)
                        component2DList.Add(DesignTabFunctions.GetComponent2DFromID(this.ParentTab, rVpost));
                }
                else
                {
                    foreach (Guid post in component.Posts)
                        component2DList.Add(DesignTabFunctions.GetComponent2DFromID(this.ParentTab, post));
                }
            }
            return component2DList;
        }

        public bool IsPostMounted(Component2D component)
        {
            // A component counts as post-mounted when its MatesWith map has a "Posts" key.
            return component.MatesWith.ContainsKey("Posts");
        }

        public bool IsPlatform(Component2D item)
        {
            // The family is upper-cased before comparison, so membership in these five families is
            // case-insensitive.
            string[] platformArr = new string[5]
            {
        "DECKS",
        "BRIDGES AND LINKS",
        "ACCESS COMPONENTS - ELEVATED",
        "CRAWL TUBES",
        "RAMPS"
            };
            if (((IEnumerable<string>)platformArr).Contains<string>(item.Family.ToString().ToUpper()))
                return true;
            return false;
        }

        private bool IsDeckHex4(string FileName)
        {
            // These two file names are matched exactly and case-sensitively.
            string[] strArray = new string[2]
            {
        "S-1106-R5_DeckHalfHex4-R5",
        "S-1106-R35_DeckHalfHex4-R35"
            };
            if (((IEnumerable<string>)strArray).Contains<string>(FileName))
                return true;
            return false;
        }

        public List<ComponentType> GetComponentsThatSharePostsWith(ComponentType selectedComponent, List<ComponentType> componentsList)
        {
            List<ComponentType> componentTypeList = new List<ComponentType>();
            // Matches are kept in the order of componentsList, and an entry already collected is
            // not added again.
            foreach (ComponentType components in componentsList)
            {
                if (ComponentsSharePost(selectedComponent.Component2D, components.Component2D) && !componentTypeList.Contains(components))
                    componentTypeList.Add(components);
            }
            return componentTypeList;
        }

        public List<ComponentType> GetComponentsThatSharePostsWith(ComponentType selectedComponent, DesignTab dt)
        {
            List<ComponentType> componentTypeList = new List<ComponentType>();
            // This overload scans the given tab's DesignPanel rather than this canvas, and wraps
            // each match in a new ComponentType.
            foreach (object child in dt.DesignPanel.Children)
            {
                if (child is Component2D && this.ComponentsSharePost(selectedComponent.Component2D, child as Component2D) && !((IEnumerable<object>)componentTypeList).Contains<object>(child))
                    componentTypeList.Add(new ComponentType(child as Component2D));
            }
            return componentTypeList;
        }

        public Dictionary<Guid, Component2D> GetComponentsThatShareMatesWith(
          ComponentType selectedComponent,
          bool ExcludeAttachments)
        {
            System.Collections.Generic.Dictionary<Guid, Component2D> dictionary = new Dictionary<Guid, Component2D>();
            foreach (UIElement child1 in this.Children)
            {
                if (child1 is Component2D)
                {
                    Component2D child2 = child1 as Component2D;
                    // With ExcludeAttachments set, attachments are skipped.
                    if (!ExcludeAttachments || !child2.IsAttachment)
                    {
                        // The selected component itself is excluded by ID, and the ID key means
                        // each component appears once.
                        if (selectedComponent.Component2D.ID != child2.ID &&
                            this.ComponentsShareMatePoint(selectedComponent.Component2D, child2) && !
                            dictionary.ContainsKey(child2.ID))
                            dictionary.Add(child2.ID, child2);
                    }
                }
            }
            return dictionary;
        }

        public int GetObsoleteItemCount()
        {
            // Components whose Obsolete value is "YES", in any letter case, are counted.
            return this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is Component2D && (child as Component2D).Obsolete.ToUpper() == "YES")).Select<UIElement, Component2D>((Func<UIElement, Component2D>)(child => child as Component2D)).Count<Component2D>();
        }

        public IEnumerable<Component2D> FindRampAccessibleEvents()
        {
            // The ramp-accessible platforms are obtained once and passed to each accessibility
            // check.
            IEnumerable<Component2D> rampAccessibleDecks = this.FindRampAccessiblePlatforms();
            // An event qualifies by an ELEVATED event type or a positive EC, and it must also be
            // reachable by ramp.
            return this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is Component2D && ((child as Component2D).EventType.ToUpper() == "ELEVATED" || (child as Component2D).EC > 0) && this.IsEventAccessibleByRamp(child as Component2D, rampAccessibleDecks))).Select<UIElement, Component2D>((Func<UIElement, Component2D>)(child => child as Component2D));
        }

        public IEnumerable<Component2D> FindObsoleteEvents()
        {
            return this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is Component2D && (child as Component2D).Obsolete.ToUpper() == "YES")).Select<UIElement, Component2D>((Func<UIElement, Component2D>)(child => child as Component2D));
        }

        public IEnumerable<Component2D> FindRevisedEvents()
        {
            // Families in OmitFamilies are skipped, and a revision counts as revised when it
            // contains '('.
            return this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is Component2D && !OmitFamilies.Contains((child as Component2D).Family) && (child as Component2D).Revision.Contains<char>('('))).Select<UIElement, Component2D>((Func<UIElement, Component2D>)(child => child as Component2D));
        }

        public IEnumerable<Component2D> FindGroundLevelEvents()
        {
            // && binds tighter than ||, so a component matches when its EventType is non-null and
            // equals GROUND in any case, or when its GC is positive.
            return this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is Component2D && child is Component2D && (child as Component2D).EventType != null && (child as Component2D).EventType.ToUpper() == "GROUND" || child is Component2D && child is Component2D && (child as Component2D).GC > 0)).Select<UIElement, Component2D>((Func<UIElement, Component2D>)(child => child as Component2D));
        }

        public IEnumerable<Component2D> FindElevatedEvents()
        {
            // A component matches when its EventType is neither GROUND nor empty, or when its EC
            // is positive.
            return this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is Component2D && (child as Component2D).EventType.ToUpper() != "GROUND" && (child as Component2D).EventType != string.Empty || child is Component2D && (child as Component2D).EC > 0)).Select<UIElement, Component2D>((Func<UIElement, Component2D>)(child => child as Component2D));
        }

        public Component2D[] FindAccessibleEventsArray()
        {
            IEnumerable<Component2D> accessibleDecks = this.FindAccessibleDecks();
            // Only the ELEVATED event type is considered here, with no EC test, unlike
            // FindRampAccessibleEvents.
            IEnumerable<Component2D> source = this.Children.Cast<UIElement>().Where<UIElement>((Func<UIElement, bool>)(child => child is Component2D && (child as Component2D).EventType.ToUpper() == "ELEVATED")).Select<UIElement, Component2D>((Func<UIElement, Component2D>)(child => child as Component2D));
            List<Component2D> accessibleEvents = new List<Component2D>();
            foreach (Component2D Component2D in source)
            {
                if (this.IsEventAccessibleByTransfer(Component2D, accessibleDecks))
                    accessibleEvents.Add(Component2D);
            }
            // The result is materialised into an array, so later changes to Children do not alter
            // it.
            return accessibleEvents.ToArray();
        }
    }
}
