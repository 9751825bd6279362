/*
 * Sorts the canvas's Component2D children into groups such as events, decks, platforms, ramps and
 * roofs, and measures how they connect to each other. Most finders filter Children with deferred
 * LINQ queries, so each enumeration re-reads the children as they are at that moment. The
 * accessibility methods build lists instead. They seed a list from transfer points or from ramps,
 * then keep re-scanning the platform set while the list grows, and elevated events are tested
 * against the result. The deck-to-deck counters pair up decks and count each shared mate point
 * once. They can also place "TEMP"-tagged TextBox labels and dim deck shapes to show where the
 * connections are.
 */
using HelixToolkit.Wpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
namespace PlayDesigner.UI
{
    public partial class PanelControl2D : Canvas
    {
        //------------------------------

        public Component2D[] FindAccessibleEventsByRampArray()
        {
            // The ramp-reachable set decides which events are kept; the returned events stay in
            // canvas child order.
            IEnumerable<Component2D> rampAccessiblePlatforms = FindRampAccessiblePlatforms();
            IEnumerable<Component2D> accessibleDecks = FindAccessibleDecks();
            // Find all elevated events
            var allGroundLevelEvents = from child in this.Children.Cast<UIElement>()
                                       where child is Component2D && (child as Component2D).EventType.ToUpper() == "ELEVATED"
                                       select child as Component2D;

            // Only components whose EventType upper-cases to "ELEVATED" reach this loop, so
            // "Elevated" and "elevated" both match; a null EventType would throw in the query's
            // ToUpper call.
            List<Component2D> accessibleEvents = new List<Component2D>();

            foreach (var evt in allGroundLevelEvents)
            {
                // An event is kept when IsEventAccessibleByRamp returns true against the
                // ramp-reachable platforms computed above.
                if (IsEventAccessibleByRamp(evt, rampAccessiblePlatforms))
                {
                    accessibleEvents.Add(evt);
                }
            }

            // ToArray copies the result, so later changes to the canvas do not change what the
            // caller holds.
            return accessibleEvents.ToArray();
        }

        //------------------------------

        public IEnumerable<Component2D> FindAccessibleEvents()
        {
            // Reachability here starts from transfer points via FindAccessibleDecks, unlike the
            // ramp-based method above, which starts from ramps.
            IEnumerable<Component2D> accessibleDecks = FindAccessibleDecks();
            // Find all elevated events
            var allGroundLevelEvents = from child in this.Children.Cast<UIElement>()
                                       where child is Component2D && (child as Component2D).EventType.ToUpper() == "ELEVATED"
                                       select child as Component2D;

            List<Component2D> accessibleEvents = new List<Component2D>();

            foreach (var evt in allGroundLevelEvents)
            {
                // An event is kept when IsEventAccessibleByTransfer returns true for the reachable
                // deck set.
                if (IsEventAccessibleByTransfer(evt, accessibleDecks))
                {
                    accessibleEvents.Add(evt);
                }
            }

            // The list is already built, so unlike the deferred finders this result does not
            // follow later changes to Children.
            return accessibleEvents;

        }

        //------------------------------

        public (int GroundTypesCount, List<string> GroundTypes) FindGroundTypesCount()
        {
            // Collects distinct names in first-seen order; List.Contains scans linearly, so each
            // insert costs time proportional to the names already found.
            List<string> GroundTypes = new List<string>();
            var groundLevelEvents = FindGroundLevelEvents();
            foreach (Component2D component in groundLevelEvents)
            {
                // On this path GroundType is preferred and GroundTypeGetter is read only when
                // GroundType is null or empty; every non-null GT entry is then added too. Example:
                // GroundType "Sand" with GT {"Grass", null, "Sand"} yields "Sand", "Grass".
                if (component.GT.Count >= 0)
                {

                    if (component.GroundType != String.Empty && component.GroundType != null)
                    {
                        if (!GroundTypes.Contains(component.GroundType)) GroundTypes.Add(component.GroundType);
                    }
                    else if (component.GroundTypeGetter != String.Empty && component.GroundTypeGetter != null)
                    {
                        if (!GroundTypes.Contains(component.GroundTypeGetter)) GroundTypes.Add(component.GroundTypeGetter);
                    }

                    foreach (string groundtype in component.GT)
                    {
                        if (groundtype != null)
                        {
                            if (!GroundTypes.Contains(groundtype)) GroundTypes.Add(groundtype);
                        }
                    }
                }
                else
                {
                    // Here only the GT entries contribute, with nulls skipped and repeats dropped.
                    foreach (string groundtype in component.GT)
                    {
                        if (groundtype != null)
                        {
                            if (!GroundTypes.Contains(groundtype)) GroundTypes.Add(groundtype);
                        }
                    }
                }
            }
            // The first value always equals the list's Count; it is returned alongside for callers
            // that need only the number.
            return (GroundTypes.Count, GroundTypes);
        }
        //------------------------------

        public IEnumerable<Component2D> FindAllEvents()
        {
            // An event is any Component2D whose EventType is not exactly the empty string; a null
            // EventType also passes this test.
            var allEvents = from child in this.Children.Cast<UIElement>()
                            where child is Component2D && (child as Component2D).EventType != string.Empty
                            select child as Component2D;

            return allEvents;
        }

        //------------------------------

        public IEnumerable<Component2D> FindAllDecksOnly(string filter)
        {
            // File names in this list count as decks by exact, case-sensitive match, even when
            // their family is not DECKS.
            List<string> ExceptionList = new List<string>() { "S-1101-R5_BridgeCurvedR5", "S-1101-R35_BridgeCurvedR35" };
            List<String> deckFamilies = new List<string>() { "DECKS" };

            // The filter is trimmed and both sides are upper-cased, so "deck " matches any
            // FileName containing "DECK", and an empty filter keeps every component; a null filter
            // or a null FileName throws here.
            var engineeringelements = from child in this.Children.Cast<UIElement>().Where(child => child is Component2D &&
                                                                                                    (child as Component2D).FileName.ToUpper().Contains(filter.ToUpper().Trim()))
                                      select child as Component2D;

            // Because && binds tighter than ||, the exception-list test applies even when Family
            // is null. The family test is an exact match after upper-casing, so "Decks" qualifies
            // but "DECKS-2" does not.
            var allDecks = from child in engineeringelements.Cast<UIElement>().Where(child => (child as Component2D).Family != null &&
                                                                                                 deckFamilies.Contains((child as Component2D).Family.ToUpper()) ||
                                                                                                 ExceptionList.Contains((child as Component2D).FileName))
                           select child as Component2D;

            return allDecks;
        }

        //------------------------------

        public IEnumerable<Component2D> FindAllDecksOnly()
        {
            // Applies the same deck rule as the filtered overload, but over every Component2D
            // child with no FileName step.
            List<string> ExceptionList = new List<string>() { "S-1101-R5_BridgeCurvedR5", "S-1101-R35_BridgeCurvedR35" };
            List<String> deckFamilies = new List<string>() { "DECKS" };

            var engineeringelements = from child in this.Children.Cast<UIElement>().Where(child => child is Component2D)
                                      select child as Component2D;

            var allDecks = from child in engineeringelements.Cast<UIElement>().Where(child => (child as Component2D).Family != null &&
                                                                                                 deckFamilies.Contains((child as Component2D).Family.ToUpper()) ||
                                                                                                 ExceptionList.Contains((child as Component2D).FileName))
                           select child as Component2D;

            return allDecks;
        }

        //------------------------------

        public IEnumerable<Component2D> FindAllPlatforms()
        {
            // IsPlatform decides membership; the query is deferred, so each enumeration runs
            // IsPlatform again on the current children.
            var platforms = from child in this.Children.Cast<UIElement>()
                            where (child is Component2D &&
                                   this.IsPlatform(child as Component2D))
                            select child as Component2D;

            return platforms;
        }

        //------------------------------

        public IEnumerable<Component2D> FindAllNonPlatforms()
        {
            // Returns exactly the Component2D children that FindAllPlatforms leaves out.
            var platforms = from child in this.Children.Cast<UIElement>()
                            where (child is Component2D &&
                                   !this.IsPlatform(child as Component2D))
                            select child as Component2D;

            return platforms;
        }

        //------------------------------

        public IEnumerable<Component2D> FindAllHex4Decks()
        {
            // The entries are upper case and are compared with the upper-cased FileName, so the
            // stored name's case is ignored, but the whole name must match.
            List<string> HexDecks = new List<string>
                        {
                        "S-1106-R5_DECKHALFHEX4-R5",
                        "S-1106-R35_DECKHALFHEX4-R35"
                        };

            var platforms = from child in this.Children.Cast<UIElement>()
                            where (child is Component2D &&
                                   HexDecks.Contains((child as Component2D).FileName.ToUpper()))
                            select child as Component2D;

            return platforms;
        }

        //------------------------------

        public IEnumerable<Component2D> FindAccessibleDecks()
        {
            // Get transfer points and platforms
            var transferPoints = this.FindAllTransferPoints();
            // platforms is deferred and is re-enumerated for every transfer point and again for
            // every entry processed in the expansion loop.
            var platforms = this.FindAllPlatforms();

            var acessiblePlatforms = new List<Component2D>();
            // Iterate over transfer points and platforms to check heights and mates
            foreach (var tp in transferPoints)
            {
                // Seed step: a platform counts as reached only when it is both at an accessible
                // height from a transfer point and shares a mate point with it. A platform that
                // matches two transfer points is appended once for each.
                foreach (var p in platforms)
                {
                    bool acc = ComponentsAreAtAccessibleHeights(tp, p);
                    bool mates = ComponentsShareMatePoint(tp, p);
                    if (acc && mates)
                    {
                        acessiblePlatforms.Add(p);
                    }
                }
            }
            // if additional decks are added recursively find their condidate list
            for (int i = 0; i < acessiblePlatforms.Count; i++)
            {
                // The outer loop reads Count on every pass, so platforms appended during the scan
                // are expanded in turn, and the search ends once the last entry adds nothing new.
                // Expansion needs only one of the two tests. Example: transfer point T mates deck
                // A, A mates B, and C is at an accessible height from B, giving [A, B, C].
                foreach (var p in platforms)
                {
                    // Skipping platforms that are already reached stops them being appended again,
                    // which keeps the expansion finite.
                    if (acessiblePlatforms.Contains(p)) continue;
                    bool acc = ComponentsAreAtAccessibleHeights(acessiblePlatforms[i], p);
                    bool mates = ComponentsShareMatePoint(acessiblePlatforms[i], p);
                    if (acc || mates)
                    {
                        acessiblePlatforms.Add(p);
                    }
                }
            }

            // Union returns distinct items, merging AccessibleDeckOverride and dropping repeats;
            // without an override, the list is returned as built, including any repeats from the
            // seed step.
            if (AccessibleDeckOverride != null) return acessiblePlatforms.Union(AccessibleDeckOverride);
            else return acessiblePlatforms;
        }

        //------------------------------

        public IEnumerable<Component2D> FindRampAccessiblePlatforms()
        {

            // ramps is deferred and is enumerated again by the berm check, the ground filter and
            // the union below.
            var ramps = this.FindAllRamps();
            // Only ramps whose DesignHeight is exactly zero start from the ground; other ramps
            // must start from a berm.
            var groundLevelRamps = ramps.Where(r => r.DesignHeight == 0);
            var berms = this.FindAllBerms();
            // Ramps are added to the candidates so that a ramp reached from a platform can itself
            // lead further.
            var platforms = this.FindAllPlatforms().Union(ramps);

            List<Component2D> acessiblePlatforms = new List<Component2D>();
            List<Component2D> berm_accRamps = new List<Component2D>();
            List<Component2D> _ramps = new List<Component2D>();

            foreach (var bm in berms)
            {
                foreach (var r in ramps)
                {
                    // A ramp becomes a starting point when it mates a berm; a ramp mating two
                    // berms is listed twice.
                    if (this.ComponentsShareMatePointWithRamp(r, bm)) berm_accRamps.Add(r);
                }
            }

            foreach (var gl in groundLevelRamps)
            {
                // Ground-level ramps go in first, then berm-mated ramps; a ground ramp that also
                // mates a berm appears in both groups.
                _ramps.Add(gl);
            }

            foreach (var re in berm_accRamps)
            {
                _ramps.Add(re);
            }

            // check for platforms that are accessible by the ramps
            foreach (var r in _ramps)
            {
                foreach (var p in platforms)
                {
                    // Seed step: any candidate that shares a ramp mate point with a starting ramp
                    // is reached.
                    if (this.ComponentsShareMatePointWithRamp(r, p))
                    {
                        acessiblePlatforms.Add(p);
                    }
                }
            }

            // if additional decks are added recursively find their condidate list
            for (int i = 0; i < acessiblePlatforms.Count; i++)
            {
                foreach (var p in platforms)
                {
                    if (acessiblePlatforms.Contains(p)) continue;

                    // This is the same growing-list search as in FindAccessibleDecks, using the
                    // ramp-specific height and mate tests, and either one is enough.
                    if (this.ComponentsAreAtRampAccessibleHeights(acessiblePlatforms[i], p) ||
                        this.ComponentsShareMatePointWithRamp(acessiblePlatforms[i], p))
                    {
                        acessiblePlatforms.Add(p);
                    }
                }
            }

            // Berms are appended only after the expansion, so they never lead to further
            // platforms; each berm is appended once for every ramp it mates.
            if (berm_accRamps.Count > 0)
            {
                foreach (var bm in berms)
                {
                    foreach (var r in ramps)
                    {
                        if (this.ComponentsShareMatePointWithRamp(r, bm))
                        {
                            acessiblePlatforms.Add(bm);
                        }
                    }
                }
                // Both branches return the same list, and repeats are not removed.
                return acessiblePlatforms;
            }
            else { return acessiblePlatforms; }
        }

        //------------------------------

        public IEnumerable<Component2D> FindAllRoofs()
        {
            // Uses a case-insensitive substring match, so families such as "Roofs" or "Small
            // Canopies" qualify; components with a null Family are left out.
            var result = from child in this.Children.Cast<UIElement>()
                         where (child is Component2D &&
                         (child as Component2D).Family != null && ((child as Component2D).Family.ToUpper().Contains("ROOFS") || (child as Component2D).Family.ToUpper().Contains("CANOPIES")))
                         select child as Component2D;
            return result;
        }

        //------------------------------

        public int Find_DTD_Decks_Only1()
        {
            var AllDecks = this.FindAllDecksOnly();
            // A lone deck has no partner, so zero is returned at once; with no decks the loops
            // below do not run and the result is also zero.
            if (AllDecks.Count() == 1) return 0;

            List<string> markedPoints = new List<string>();

            // Check DTD decks
            int count = 1;
            foreach (Component2D a in AllDecks)
            {
                foreach (Component2D b in AllDecks)
                {
                    // Same-ID pairs are skipped, and every other unordered pair is visited twice,
                    // as (a, b) and (b, a).
                    if (a.ID == b.ID) continue;

                    var connect = ComponentsAreAttached(a, b);
                    int amountOfMates = connect.ConnectionCount;
                    List<Point3D> p = connect.ConnectionLocations;
                    string mateType = GetMateType(a, b);
                    if (amountOfMates > 0)
                    {
                        // The four alternatives reduce to one rule: a pair is skipped only when
                        // both decks are Hex4 and their mate type is "heX-deck4". Those joins are
                        // the ones that Find_DTD_Decks_Hex4_1 counts.
                        if ((this.IsDeckHex4(a.FileName) && !this.IsDeckHex4(b.FileName))
                    || (!this.IsDeckHex4(a.FileName) && this.IsDeckHex4(b.FileName))
                    || (!this.IsDeckHex4(a.FileName) && !this.IsDeckHex4(b.FileName))
                    || (this.IsDeckHex4(a.FileName) && this.IsDeckHex4(b.FileName) && (mateType != "heX-deck4")))
                        {
                            foreach (var point in p)
                            {
                                // Each entry ties a point to both ID orders. On the reverse visit,
                                // BEntry equals the entry stored earlier, so each point of a pair
                                // is counted once. Example: at point (1, 2, 0) between IDs 7 and
                                // 9, the visit (7, 9) stores "1, 2, 0 - 7 + 9", and the visit (9,
                                // 7) finds that entry as its BEntry and adds nothing.
                                string AEntry = $"{point.X}, {point.Y}, {point.Z} - {a.ID} + {b.ID}";
                                string BEntry = $"{point.X}, {point.Y}, {point.Z} - {b.ID} + {a.ID}";

                                if (!markedPoints.Contains(AEntry) && !markedPoints.Contains(BEntry))
                                {
                                    markedPoints.Add(AEntry);
                                    // Only in Dev mode, a numbered label is placed on each deck's
                                    // content canvas at the point mapped through
                                    // GetPointRelativeTo. count advances only inside this block,
                                    // so it numbers labels and does not affect the return value.
                                    if (PDU.Instance.Dev)
                                    {
                                        Point p1 = new Point(point.X, point.Y);
                                        Point canvasPosition1;
                                        canvasPosition1 = Utilities.Utilities.GetPointRelativeTo(a, p1, a.DesignTab.DesignPanel);
                                        TextBox addText1 = new TextBox
                                        {
                                            Text = $"{count}",
                                            FontSize = 3,
                                            FontFamily = new FontFamily(PlayDesignerUserExt.DefaultPromptFont),
                                            Margin = new Thickness(canvasPosition1.X, canvasPosition1.Y, 0, 0),
                                            Background = System.Windows.Media.Brushes.DeepSkyBlue,
                                            BorderThickness = new Thickness(0),
                                            Tag = "TEMP"
                                        };
                                        double rotation = a.Rotation;
                                        // Only a deck whose rotation is exactly 180 gets its label
                                        // rotated to match; at other angles the label keeps its
                                        // default orientation.
                                        if (rotation == 180)
                                        {
                                            RotateTransform rotateTransform = new RotateTransform(rotation);
                                            addText1.RenderTransform = rotateTransform;
                                        }

                                        (a.Content as System.Windows.Controls.Canvas).Children.Add(addText1);

                                        Point p2 = new Point(point.X, point.Y);
                                        Point canvasPosition2;
                                        canvasPosition2 = Utilities.Utilities.GetPointRelativeTo(b, p2, b.DesignTab.DesignPanel);
                                        TextBox addText2 = new TextBox
                                        {
                                            Text = $"{count}",
                                            FontSize = 3,
                                            FontFamily = new FontFamily(PlayDesignerUserExt.DefaultPromptFont),
                                            Margin = new Thickness(canvasPosition2.X, canvasPosition2.Y, 0, 0),
                                            Background = System.Windows.Media.Brushes.DeepSkyBlue,
                                            BorderThickness = new Thickness(0),
                                            Tag = "TEMP"
                                        };
                                        rotation = b.Rotation;
                                        if (rotation == 180)
                                        {
                                            RotateTransform rotateTransform = new RotateTransform(rotation);
                                            addText2.RenderTransform = rotateTransform;
                                        }
                                        (b.Content as System.Windows.Controls.Canvas).Children.Add(addText2);
                                        count++;
                                        // Labels stay fully opaque while the deck's Path shapes
                                        // drop to half opacity so the numbers stand out; this
                                        // assumes Content is a Canvas.
                                        foreach (var child in (a.Content as System.Windows.Controls.Canvas).Children)
                                        {
                                            if (child is TextBox) (child as TextBox).Opacity = 1;
                                            else if (child is System.Windows.Shapes.Path) (child as System.Windows.Shapes.Path).Opacity = 0.5;
                                        }

                                        foreach (var child in (b.Content as System.Windows.Controls.Canvas).Children)
                                        {
                                            if (child is TextBox) (child as TextBox).Opacity = 1;
                                            else if (child is System.Windows.Shapes.Path) (child as System.Windows.Shapes.Path).Opacity = 0.5;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The result counts distinct point-and-pair entries, not deck pairs; two decks that
            // meet at three points add three.
            return markedPoints.Count;

        }

        //------------------------------

        public int Find_DTD_Decks_Only(bool showMarkings)
        {
            // Uses the tolerance-based matcher with Hex4 false over all decks, with no FileName
            // filter.
            var allDecks = FindAllDecksOnly();
            var result = FindConnectedDecks(0.1, allDecks, false);

            // Highlight the Results
            if (showMarkings)
            {
                int counter = 1;
                foreach (var a in result.ConnectionsDictionary)
                {
                    var component = a.Key;
                    var points = a.Value;
                    foreach (var point in points)
                    {
                        // The label shows a running number and the coordinates rounded to five
                        // decimals.
                        string label = $"{counter} - {Math.Round(point.X, 5)}, {Math.Round(point.Y, 5)}, {Math.Round(point.Z, 5)}";
                        TextBox connectionMark = new TextBox
                        {
                            Text = label,
                            FontSize = 3,
                            Background = System.Windows.Media.Brushes.DeepSkyBlue,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(point.X, point.Y, 0, 0),
                            Opacity = 1,
                            Tag = "TEMP"
                        };
                        // The Margin places the label at the point's raw X and Y on the deck's
                        // design panel, not on the deck's own canvas.
                        component.DesignTab.DesignPanel.Children.Add(connectionMark);
                        counter++;
                    }

                    // Shapes are dimmed to exactly 0.3, which is the value the reset branch looks
                    // for.
                    if (component != null)
                    {
                        foreach (var child in (component.Content as System.Windows.Controls.Canvas).Children)
                        {
                            if (child is TextBox) (child as TextBox).Opacity = 1;
                            else if (child is System.Windows.Shapes.Path) (child as System.Windows.Shapes.Path).Opacity = 0.3;
                        }
                    }
                }
            }
            else // reset the visibility of the decks to full visible
            {
                // Only Paths at exactly 0.3 are restored to 1, so shapes left at 0.5 by
                // Find_DTD_Decks_Only1 keep that opacity; "TEMP" labels are not removed here.
                foreach (var child in this.Children)
                {
                    if (child is Component2D && child is Component2D)
                    {
                        if ((child as Component2D).Content != null)
                        {
                            var component = (child as Component2D);

                            foreach (var item in (component.Content as System.Windows.Controls.Canvas).Children)
                            {
                                if (item is System.Windows.Shapes.Path && (item as System.Windows.Shapes.Path).Opacity == 0.3)
                                {
                                    (item as System.Windows.Shapes.Path).Opacity = 1;
                                }
                            }
                        }
                    }
                }

            }

            // The count comes from FindConnectedDecks whether or not markings were drawn.
            return result.TotalConnections;
        }

        //------------------------------

        public int Find_DTD_Decks_Hex4_1()
        {
            var AllHex4Decks = this.FindAllHex4Decks();
            // A lone Hex4 deck has no partner, so zero is returned.
            if (AllHex4Decks.Count() == 1) return 0;

            List<Component2D> DTD_Hex4_Decks = new List<Component2D>();

            // Check Hex4 decks
            foreach (Component2D a in AllHex4Decks)
            {
                foreach (Component2D b in AllHex4Decks)
                {
                    if (a.ID == b.ID) continue;
                    // A pair counts only with exactly one attachment point and the mate type
                    // "heX-deck4".
                    if (this.ComponentsAreAttached(a, b).ConnectionCount == 1 && this.GetMateType(a, b) == "heX-deck4")
                    {
                        // b is added on both visits of each unordered pair, so the list holds two
                        // entries for each joined pair.
                        DTD_Hex4_Decks.Add(b);
                    }
                }
            }
            // Halving turns ordered hits into pairs. For example, two joined Hex4 decks add B and
            // then A and give 1; integer division drops any odd remainder.
            return DTD_Hex4_Decks.Count / 2;
        }

        //------------------------------

        public int Find_DTD_Decks_Hex4(bool showMarkings)
        {
            var allChildren = FindAllHex4Decks();
            if (allChildren.Count() == 1) return 0;
            // Passing Hex4 as true switches FindMatchingMates into its Hex4 mode; the tolerance of
            // 0.1 matches the general deck count.
            var result = FindConnectedDecks(0.1, allChildren, true);

            // Highlight the Results
            if (showMarkings)
            {
                int counter = 1;
                foreach (var a in result.ConnectionsDictionary)
                {
                    var component = a.Key;
                    var points = a.Value;
                    foreach (var point in points)
                    {
                        string label = $"{counter} - {Math.Round(point.X, 5)}, {Math.Round(point.Y, 5)}, {Math.Round(point.Z, 5)}";
                        TextBox connectionMark = new TextBox
                        {
                            Text = label,
                            FontSize = 3,
                            Background = System.Windows.Media.Brushes.Green,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(point.X, point.Y, 0, 0),
                            Opacity = 1,
                            Tag = "TEMP"
                        };
                        component.DesignTab.DesignPanel.Children.Add(connectionMark);
                        counter++;
                    }

                    if (component != null)
                    {
                        foreach (var child in (component.Content as System.Windows.Controls.Canvas).Children)
                        {
                            if (child is TextBox) (child as TextBox).Opacity = 1;
                            else if (child is System.Windows.Shapes.Path) (child as System.Windows.Shapes.Path).Opacity = 0.3;
                        }
                    }
                }
            }
            // The count comes from FindConnectedDecks; unlike Find_DTD_Decks_Only, this method has
            // no branch that restores opacity.
            return result.TotalConnections;
        }

        //------------------------------

        public (int TotalConnections, Dictionary<Component2D, List<Point3D>> ConnectionsDictionary) FindConnectedDecks(double tolerance, IEnumerable<Component2D> decks, bool Hex4)
        {
            // Every deck gets a key even if it has no connections, so callers can see empty lists.
            Dictionary<Component2D, List<Point3D>> _connectionsDictionary = new Dictionary<Component2D, List<Point3D>>();
            HashSet<string> uniqueConnections = new HashSet<string>();
            int _totalConnections = 0;
            // Decks are copied into a list once so that the nested loops index a fixed sequence.
            var deckList = decks.ToList();
            for (int i = 0; i < deckList.Count; i++)
            {
                Component2D currentComponent = deckList[i];
                // Initialize dictionary entry for the current component
                if (!_connectionsDictionary.ContainsKey(currentComponent))
                {
                    _connectionsDictionary[currentComponent] = new List<Point3D>();
                }

                for (int j = 0; j < deckList.Count; j++)
                {
                    Component2D connectedComponent = deckList[j];
                    if (currentComponent.ID == connectedComponent.ID) continue;
                    // Only decks with identical DesignHeight are compared. Each ordered pair is
                    // examined, so both directions can find the same mate points.
                    if (currentComponent.DesignHeight != connectedComponent.DesignHeight) continue; // deck at differing heights can not connect
                 
                    // Find connections using the current component's mates
                    var connections = FindMatchingMates(currentComponent, connectedComponent, tolerance, Hex4);

                    foreach (var connection in connections)
                    {
                        // CreateConnectionKey builds the key from the point and the tolerance. The
                        // set of keys is shared across all pairs, so a point found first from deck
                        // A is stored under A and skipped when B finds it again.
                        string connectionKey = CreateConnectionKey(connection, tolerance);

                        // Only count unique new connections
                        if (!uniqueConnections.Contains(connectionKey))
                        {
                            uniqueConnections.Add(connectionKey);
                            _totalConnections++;

                            // Store connection in the dictionary
                            _connectionsDictionary[currentComponent].Add(connection);
                        }
                    }
                }
            }
            // The total always equals the sum of the list lengths in the dictionary, because a
            // point is counted only when it is stored.
            return (_totalConnections, _connectionsDictionary);
        }
    }
}
