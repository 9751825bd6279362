/*
 * Places a dragged 2D component on the design canvas after a move or drop. When snapping is on and
 * FindNearestMatePoints reports a mate, the component's Family picks how it is aligned: it is
 * either left at the mouse point, moved onto the target point, or also turned so its mate vector
 * faces the parent's. The position, snap angle, design height and z-order are written onto the
 * component itself. Seat components are then checked against the swings around them and are
 * deleted when certain seat and chain mixes clash. Every path ends by refreshing the viewport
 * colours and ground plane when ViewPortPopup is set, then reports whether the component moved.
 */
using PlayDesigner.Data_Structures;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;
using IC2D = PlayDesigner.Data_Structures.ComponentDataDictionary;

namespace PlayDesigner.UI
{
    public partial class PanelControl2D : Canvas, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Returns true when the final Position differs from CoordinatesOnClick, and false when it
        /// does not or when the component was deleted. MousePtPosition is the pointer in panel
        /// coordinates. With autodesignheight set, the component takes its design height and
        /// z-index from the mate it snaps to.
        /// </summary>
        public bool SnapComponentIntoPosition(Component2D component2D, Point MousePtPosition, Point CoordinatesOnClick, bool SnapEnabled, bool autodesignheight)
        {
            // Set only by the seat checks further down; when true the component is deleted and the
            // method returns false.
            bool AutoArrange = false;
            // A component dropped without a tab takes this panel's tab, so the later tab lookups
            // have one to use.
            if (component2D.DesignTab == null) component2D.DesignTab = this.ParentTab;
            Point originRedefined = new Point();
            int nearestMateIndex;
            Component2D nearestComponentParent;
            int nearestMateIndexParent;
            // When Tag holds a Vector, it is the grab offset between the pointer and the
            // component. It is added to the mouse point both for the mate search and for free
            // placement. A non-null Tag of any other type makes the cast throw.
            Vector vDifference = new Vector();
            if (component2D.Tag != null)
            {
                vDifference = (Vector)component2D.Tag;
            }
            // With snapping off, the outer else places the component freely at the mouse point.
            if (SnapEnabled)
            {
                // The point searched from is the mouse plus the grab offset. On success the outs
                // give the mate index on this component, the parent component with its mate index,
                // and originRedefined, the panel point where the mated point must land.
                if (FindNearestMatePoints(component2D, MousePtPosition + vDifference, out nearestMateIndex, out nearestComponentParent,
                out nearestMateIndexParent, out originRedefined))
                {
                    // POST INSERTABLE (ie surrounds) should NOT be mated in any way.  
                    if (component2D.Family.ToUpper() == "POST INSERTABLE")
                    {
                        // A free placement always clears any snap angle left from an earlier mate.
                        if (!(component2D.SnapAngle == 0)) component2D.SnapAngle = 0;

                        // Ignores originRedefined and places the component at the pointer plus the
                        // grab offset, as if no mate had been found.
                        component2D.Position = new Point(MousePtPosition.X, MousePtPosition.Y) + vDifference;
                        component2D.UpdateLayout();
                        if (ParentTab.ViewPortPopup)
                        {
                            DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                            DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                        }
                        // Same test as the other branches: true only if the component ended
                        // somewhere other than where the click began.
                        return (component2D.Position != CoordinatesOnClick);
                    }
                    else
                    {
                        // Look for posts... post mounts should not be attached via mate points,
                        // so this should keep them un-snapped
                        bool contains_post = false;

                        // The Family test inside the loop only runs per key, so a component with
                        // no MatesWith keys stays false even in the site-furnishings family. That
                        // family is handled by the next branch before contains_post is read.
                        foreach (string mateKey in component2D.MatesWith.Keys)
                        {
                            if (mateKey.ToUpper().Contains("POSTS") || component2D.Family.ToUpper().Contains("SITE FURNISHINGS"))
                            {
                                contains_post = true;
                            }
                        }

                        // Site furnishings need to rotate snapAngle
                        if (component2D.Family.ToUpper().Contains("SITE FURNISHINGS"))
                        {
                            // Site furnishings keep their current SnapAngle and are not re-aimed
                            // at the parent's mate vector. Only the offset from the mate point
                            // back to the insertion point is rotated, and the component is placed
                            // so its mate point lands on originRedefined.
                            Vector temporaryposition = new Vector();
                            // Vector from the chosen mate point to the insertion point, in the
                            // component's own unrotated frame.
                            temporaryposition = component2D.InsertionPoint - component2D.MatePoints[nearestMateIndex].Point;
                            component2D.SnapAngle = MathHelper.Trigonometry.AngleChk(component2D.SnapAngle);
                            component2D.Rotation = MathHelper.Trigonometry.AngleChk(component2D.Rotation);
                            // Turns the offset by the angle still missing between the current
                            // Rotation and the SnapAngle. For example, offset (-10,0) turned by 90
                            // gives (0,-10) under the WPF rotation matrix, so an originRedefined
                            // of (100,50) gives a Position of (100,40).
                            RotateTransform tRotate = new RotateTransform(component2D.SnapAngle - component2D.Rotation);
                            Vector temporaryrotation = tRotate.Value.Transform(temporaryposition);
                            double temporaryrotationx = originRedefined.X;
                            double temporaryrotationy = originRedefined.Y;
                            temporaryrotationx += temporaryrotation.X;
                            temporaryrotationy += temporaryrotation.Y;
                            // Position is the insertion point, so it is set to the target point
                            // plus the rotated offset.
                            component2D.Position = new Point(temporaryrotationx, temporaryrotationy);
                            component2D.UpdateLayout();
                            if (ParentTab.ViewPortPopup)
                            {
                                DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                            }
                            if (component2D.Position != CoordinatesOnClick) return true;
                            else return false;
                        }
                        else if (!contains_post && !component2D.Family.ToUpper().Contains("GROUND"))
                        {
                            // Design height is adopted before the snap angle is computed, and only
                            // within the age-range limits.
                            if (autodesignheight)
                            {
                                // The candidate height is the parent's DesignHeight plus the
                                // height of the parent's mate point. For example, 48 + 12 = 60 is
                                // accepted when the tab's age range has both limits and Min ≤ 60 ≤
                                // Max. A missing key or a value outside the limits leaves the
                                // height unchanged.
                                if (component2D.MaxDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MinDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MaxDesignHeight[ParentTab.KCD_Data.AgeRange] >= nearestComponentParent.DesignHeight + nearestComponentParent.MatePoints[nearestMateIndexParent].Height && !(component2D.MinDesignHeight[ParentTab.KCD_Data.AgeRange] > nearestComponentParent.DesignHeight + nearestComponentParent.MatePoints[nearestMateIndexParent].Height))
                                {
                                    component2D.DesignHeight = nearestComponentParent.DesignHeight + nearestComponentParent.MatePoints[nearestMateIndexParent].Height;
                                    // The z-index comes from the parent's DesignHeight, not from
                                    // the parent's z-index. Decks and components with attachments
                                    // sit level with the parent, and anything else sits one above
                                    // it.
                                    if (component2D.Family.ToUpper() != "DECKS" && !component2D.HasAttachments) component2D.ZIndex = nearestComponentParent.DesignHeight + 1;
                                    else component2D.ZIndex = nearestComponentParent.DesignHeight;
                                    component2D.SetValue(ZIndexProperty, component2D.ZIndex);
                                }
                            }
                            // The angle that makes the two mate vectors point at each other,
                            // corrected for both rotations. With a parent vector of (1,0) and a
                            // child vector of (-1,0), AngleBetween is 180. With both rotations at
                            // zero, the argument is therefore 0.
                            component2D.SnapAngle =
                                MathHelper.Trigonometry.AngleChk(180 -
                                                              Vector.AngleBetween(nearestComponentParent.MatePoints[nearestMateIndexParent].Vector,
                                                                                       component2D.MatePoints[nearestMateIndex].Vector)
                                                              - nearestComponentParent.Rotation + component2D.Rotation);
                            double temporaryx = originRedefined.X;
                            double temporaryy = originRedefined.Y;
                            Vector temporaryvector = new Vector();
                            // Same placement as for site furnishings, but with the freshly
                            // computed SnapAngle.
                            temporaryvector = component2D.InsertionPoint - component2D.MatePoints[nearestMateIndex].Point;
                            component2D.Rotation = MathHelper.Trigonometry.AngleChk(component2D.Rotation);
                            RotateTransform tnewrotation = new RotateTransform(component2D.SnapAngle - component2D.Rotation);
                            Vector temporaryVPrime = tnewrotation.Value.Transform(temporaryvector);
                            temporaryx += temporaryVPrime.X;
                            temporaryy += temporaryVPrime.Y;
                            component2D.Position = new Point(temporaryx, temporaryy);
                            // The snapped position is recorded separately from Position, on this
                            // branch and the ground branch only.
                            component2D.MostRecentMate = component2D.Position;
                            component2D.UpdateLayout();

                            // Only files listed as valid seats go through the swing checks. Every
                            // other component skips to the refresh.
                            if (ComponentDataDictionary.Instance.ValidSeatFilenames.Contains(component2D.FileName))
                            {
                                // Dependents are the components hanging from this seat, and swings
                                // are the swing parts around it. Both lists come from the tab.
                                List<Component2D> dependents = DesignTabFunctions.GetDependentsForComponent2D(ParentTab, component2D);
                                List<Component2D> swings = DesignTabFunctions.GetSwingForSeatComponent2D(ParentTab, component2D);

                                if (dependents.Count > 0)
                                {
                                    // Collects the dependent mate points that do not coincide with
                                    // this seat's first mate point.
                                    List<MatePoint> invalidDependents = new List<MatePoint>();
                                    foreach (Component2D child in dependents)
                                    {
                                        foreach (MatePoint mp in child.MatePoints)
                                        {
                                            // Male, Female, SWB1 and SWB2 points are never
                                            // compared. Only the other mate types take part in the
                                            // check.
                                            if (mp.MateType == "Male" || mp.MateType == "Female" || mp.MateType == "SWB1" || mp.MateType == "SWB2") continue;
                                            else
                                            {
                                                // Both points are converted into DesignPanel
                                                // coordinates so that points on different components
                                                // can be compared. This assumes the seat has at
                                                // least one mate point, which First requires.
                                                Point mom = component2D.TranslatePoint((component2D.MatePoints.First()).Point, ParentTab.DesignPanel);
                                                Point child_mp = child.TranslatePoint(mp.Point, ParentTab.DesignPanel);

                                                double adjust_parent_x = Math.Round(mom.X, 2);
                                                double adjust_parent_y = Math.Round(mom.Y, 2);
                                                double adjust_child_x = Math.Round(child_mp.X, 2);
                                                double adjust_child_y = Math.Round(child_mp.Y, 2);

                                                // The comparison uses coordinates rounded to two
                                                // decimals, so differences below 0.005 count as a
                                                // match.
                                                if (adjust_parent_x != adjust_child_x || adjust_parent_y != adjust_child_y)
                                                {
                                                    mp.TranslatedPoint = new Point(adjust_child_x, adjust_child_y);
                                                    mp.Parent = component2D;
                                                    invalidDependents.Add(mp);
                                                }
                                            }
                                        }
                                    }

                                    if (invalidDependents.Count > 0)
                                    {
                                        // The five queries below all filter the swings to the
                                        // SWINGS family. The first four also require a valid seat
                                        // file name, and split the swings by invalid-belt-seat
                                        // list, invalid-full-bucket-seat list, FULL_BUCKET in the
                                        // file name and BELT in the file name.
                                        IEnumerable<Component2D> beltSeats = from sc in swings.Cast<UIElement>()
                                                                             where sc is Component2D && ((sc as Component2D).Family.ToUpper().Contains("SWINGS") &&
                                                                             ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) &&
                                                                             ComponentDataDictionary.Instance.InvalidBeltSeats.Contains((sc as Component2D).FileName))
                                                                             select (sc as Component2D);
                                        List<Component2D> BeltSeats = beltSeats.ToList();


                                        IEnumerable<Component2D> FullBucketSeats = from sc in swings.Cast<UIElement>()
                                                                                   where sc is Component2D && ((sc as Component2D).Family.ToUpper().Contains("SWINGS") &&
                                                                                   ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) &&
                                                                                   ComponentDataDictionary.Instance.InvalidFullBucketSeats.Contains((sc as Component2D).FileName))
                                                                                   select (sc as Component2D);
                                        List<Component2D> FullBucketSeatsList = FullBucketSeats.ToList();


                                        IEnumerable<Component2D> FullBucketChains = from sc in swings.Cast<UIElement>()
                                                                                    where sc is Component2D && ((sc as Component2D).Family.ToUpper().Contains("SWINGS") &&
                                                                                    ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) &&
                                                                                    (sc as Component2D).FileName.ToUpper().Contains("FULL_BUCKET"))
                                                                                    select (sc as Component2D);
                                        List<Component2D> FullBucketChainsList = FullBucketChains.ToList();


                                        IEnumerable<Component2D> swingbelts = from sc in swings.Cast<UIElement>()
                                                                              where sc is Component2D && ((sc as Component2D).Family.ToUpper().Contains("SWINGS") &&
                                                                              ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) &&
                                                                              (sc as Component2D).FileName.ToUpper().Contains("BELT"))
                                                                              select (sc as Component2D);
                                        List<Component2D> SwingBelts = swingbelts.ToList();


                                        // Occlusions are swing-family parts whose file is not a
                                        // valid seat, such as the frame pieces the seats hang
                                        // from.
                                        IEnumerable<Component2D> occlusions = from sc in swings.Cast<UIElement>()
                                                                              where sc is Component2D && ((sc as Component2D).Family.ToUpper().Contains("SWINGS") &&
                                                                              !ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName))
                                                                              select (sc as Component2D);
                                        List<Component2D> Occlusions = occlusions.ToList();



                                        // A single mismatched point flags a clash over the whole
                                        // swing set, without any position test.
                                        if (invalidDependents.Count == 1)
                                        {
                                            // With a single invalid dependent, the seat is removed when both belt seats and belt chains are present.
                                            if (BeltSeats.Count() > 0)
                                            {
                                                if (SwingBelts.Count() > 0)
                                                {
                                                    AutoArrange = true;
                                                }
                                            }

                                            // With a single invalid dependent, the seat is removed when FULL BUCKET seats and FULL BUCKET chains are present.
                                            if (FullBucketSeats.Count() > 0)
                                            {
                                                // The FULL_BUCKET file filter is narrowed further by
                                                // a FULL BUCKET component name before the seat is
                                                // treated as clashing.
                                                bool test = false;
                                                foreach (Component2D FBS in FullBucketChains)
                                                {
                                                    if (FBS.ComponentName.ToUpper().Contains("FULL BUCKET"))
                                                    {
                                                        test = true;
                                                        break;
                                                    }
                                                }
                                                if (test)
                                                {
                                                    AutoArrange = true;
                                                }
                                            }
                                        }
                                        else if (invalidDependents.Count > 1)
                                        {
                                            // A list of Occlusions with a count of 1 is the only scenario to check, which is single StaticOcclusion sets which pull off when adding more than one post
                                            if (Occlusions.Count() == 1)
                                            {
                                                // Only the one occlusion set is searched, for the
                                                // mate point nearest to this seat along the panel X
                                                // axis.
                                                Component2D component = Occlusions.First();
                                                // Mate points are visited in ascending local X. The
                                                // outer check skips a point whose local X already
                                                // appears as a key.
                                                IEnumerable<MatePoint> MatePoints = from mp in component.MatePoints orderby mp.Point.X ascending select mp;
                                                Dictionary<double, MatePoint> swingCandidates = new Dictionary<double, MatePoint>();
                                                foreach (MatePoint mp in MatePoints.ToList())
                                                {
                                                    if (!swingCandidates.ContainsKey(mp.Point.X))
                                                    {
                                                        Point mom = component2D.TranslatePoint((component2D.MatePoints.First()).Point, ParentTab.DesignPanel);
                                                        Point child_mp = component.TranslatePoint(mp.Point, ParentTab.DesignPanel);

                                                        double adjust_parent_x = Math.Round(mom.X, 2);
                                                        double adjust_parent_y = Math.Round(mom.Y, 2);
                                                        double adjust_child_x = Math.Round(child_mp.X, 2);
                                                        double adjust_child_y = Math.Round(child_mp.Y, 2);

                                                        // Every visited point gets its rounded panel
                                                        // position and this seat as Parent, even if its X is
                                                        // already taken.
                                                        mp.TranslatedPoint = new Point(adjust_child_x, adjust_child_y);
                                                        mp.Parent = component2D;

                                                        // The key is the rounded panel X of the point, so
                                                        // only the first point at each rounded panel X
                                                        // is kept.
                                                        if (!swingCandidates.ContainsKey(adjust_child_x)) swingCandidates.Add(adjust_child_x, mp);

                                                    }
                                                }
                                                // Calculations above produce a unique, translated matepoint list, this product is added to a 
                                                // dictionary with a translated x value as the key. This dictionary ensures that only one
                                                // candidate point on the x axis will be inserted.
                                                double targetX = Math.Round(component2D.Position.X, 2);
                                                // Keys are gathered in list order, leaving out the
                                                // one equal to the seat's own rounded X.
                                                List<double> differences = new List<double>();
                                                foreach (double key in swingCandidates.Keys.ToList())
                                                {
                                                    if (key != targetX) differences.Add(key);
                                                    continue;
                                                }
                                                // Picks the key closest to the target position, excluding the target itself.
                                                double nearestPoint = differences.Count > 0 ? differences.Aggregate((x, y) => Math.Abs(x - targetX) < Math.Abs(y - targetX) ? x : y) : double.NaN;
                                                // The Aggregate keeps the key nearest targetX, and
                                                // on a tie the later one wins. For example, keys
                                                // 100, 150 and 200 with a target of 150 leave 100
                                                // and 200, both 50 away, so 200 is picked. With no
                                                // key left the value is NaN, and the lookup then
                                                // fails unless a key is itself NaN.
                                                if (swingCandidates.ContainsKey(nearestPoint))
                                                {
                                                    MatePoint candidate = swingCandidates[nearestPoint];

                                                    // Chains count as hanging at the candidate when
                                                    // their rounded Position.X equals the candidate's
                                                    // translated X exactly.
                                                    List<Component2D> fullBucketChains = new List<Component2D>();
                                                    if (FullBucketChainsList.Count > 0)
                                                    {
                                                        foreach (var chain in FullBucketChainsList)
                                                        {
                                                            if (Math.Round(chain.Position.X, 2) == candidate.TranslatedPoint.X) fullBucketChains.Add(chain);
                                                        }
                                                    }

                                                    List<Component2D> beltChains = new List<Component2D>();
                                                    if (SwingBelts.Count > 0)
                                                    {
                                                        foreach (Component2D chain in SwingBelts)
                                                        {
                                                            if (Math.Round(chain.Position.X, 2) == candidate.TranslatedPoint.X) beltChains.Add(chain);
                                                        }
                                                    }

                                                    // A full-bucket seat placed next to belt chains
                                                    // clashes.
                                                    if (component2D.FileName.ToUpper().Contains("FULL_BUCKET") && beltChains.Count() > 0)
                                                    {
                                                        AutoArrange = true;
                                                    }

                                                    // Full-bucket seats clash when a chain at the
                                                    // candidate X is named as a full bucket.
                                                    if (FullBucketSeatsList.Count() > 0)
                                                    {
                                                        bool test = false;
                                                        foreach (Component2D FBS in fullBucketChains)
                                                        {
                                                            if (FBS.ComponentName.ToUpper().Contains("FULL BUCKET"))
                                                            {
                                                                test = true;
                                                                break;
                                                            }
                                                        }
                                                        if (test)
                                                        {
                                                            AutoArrange = true;
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                            // The refresh runs before any deletion, so a seat that is about to be
                            // deleted is still included in it.
                            if (ParentTab.ViewPortPopup)
                            {
                                DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                            }
                            // A clashing seat is removed by its ID through the tab, and false is
                            // returned whether or not it moved.
                            if (AutoArrange)
                            {
                                DesignTabFunctions.DeleteComponentByGUID(this.ParentTab, component2D.ID, true, true);
                                return false;
                            }
                            else
                            {
                                if (component2D.Position != CoordinatesOnClick) return true;
                                else return false;
                            }

                        }
                        // else if if ground, snap to ground (correct height and angle of component)
                        else if (!contains_post && component2D.Family.ToUpper().Contains("GROUND"))
                        {
                            // Ground components only take a new snap angle and rotated offset when
                            // autodesignheight is set. Otherwise the insertion point is put
                            // directly on originRedefined.
                            if (autodesignheight)
                            {
                                component2D.SnapAngle = MathHelper.Trigonometry.AngleChk(180 - Vector.AngleBetween(nearestComponentParent.MatePoints[nearestMateIndexParent].Vector, component2D.MatePoints[nearestMateIndex].Vector) - nearestComponentParent.Rotation + component2D.Rotation);
                            }
                            // The offset vector is built even without autodesignheight, but it
                            // only changes the position inside the block below.
                            double temporaryx = originRedefined.X;
                            double temporaryy = originRedefined.Y;
                            Vector temporaryvector = new Vector();
                            temporaryvector = component2D.InsertionPoint - component2D.MatePoints[nearestMateIndex].Point;
                            if (autodesignheight)
                            {
                                component2D.Rotation = MathHelper.Trigonometry.AngleChk(component2D.Rotation);
                                RotateTransform tnewrotation = new RotateTransform(component2D.SnapAngle - component2D.Rotation);
                                Vector temporaryVPrime = tnewrotation.Value.Transform(temporaryvector);
                                temporaryx += temporaryVPrime.X;
                                temporaryy += temporaryVPrime.Y;
                            }
                            // On this branch the position is set before the design height, unlike
                            // the branch above.
                            component2D.Position = new Point(temporaryx, temporaryy);
                            component2D.MostRecentMate = component2D.Position;
                            if (autodesignheight)
                            {
                                // Same age-range limits as the non-ground branch, but ground
                                // components always sit level with the parent's DesignHeight,
                                // never one above.
                                if (component2D.MaxDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MinDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MaxDesignHeight[ParentTab.KCD_Data.AgeRange] >= nearestComponentParent.DesignHeight + nearestComponentParent.MatePoints[nearestMateIndexParent].Height && !(component2D.MinDesignHeight[ParentTab.KCD_Data.AgeRange] > nearestComponentParent.DesignHeight + nearestComponentParent.MatePoints[nearestMateIndexParent].Height))
                                {
                                    component2D.DesignHeight = nearestComponentParent.DesignHeight + nearestComponentParent.MatePoints[nearestMateIndexParent].Height;
                                    component2D.ZIndex = nearestComponentParent.DesignHeight;
                                    component2D.SetValue(ZIndexProperty, component2D.ZIndex);
                                }
                            }
                            component2D.UpdateLayout();
                            if (ParentTab.ViewPortPopup)
                            {
                                DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                            }
                            if (component2D.Position != CoordinatesOnClick) return true;
                            else return false;
                        }
                        else if (component2D.Family.ToUpper().Contains("REVOLUTION") || component2D.Family.ToUpper().Contains("CONTOUR") || component2D.Family.ToUpper().Contains("GROUND"))
                        {
                            // Reached only when contains_post is true. It reuses the SnapAngle
                            // already on the component, without recomputing it or passing Rotation
                            // through AngleChk, and applies the rotated offset.
                            Vector temporaryvector = new Vector();
                            temporaryvector = component2D.InsertionPoint - component2D.MatePoints[nearestMateIndex].Point;
                            RotateTransform tnewrotation = new RotateTransform(component2D.SnapAngle - component2D.Rotation);
                            Vector temporaryVPrime = tnewrotation.Value.Transform(temporaryvector);
                            double temporaryx = originRedefined.X;
                            double temporaryy = originRedefined.Y;
                            temporaryx += temporaryVPrime.X;
                            temporaryy += temporaryVPrime.Y;
                            component2D.Position = new Point(temporaryx, temporaryy);
                            component2D.UpdateLayout();
                            if (ParentTab.ViewPortPopup)
                            {
                                DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                            }
                            if (component2D.Position != CoordinatesOnClick) return true;
                            else return false;
                        }
                        else
                        {
                            // Post-mounted parts outside these families keep their angle and are
                            // moved so their insertion point sits on originRedefined.
                            double temporaryx = originRedefined.X;
                            double temporaryy = originRedefined.Y;
                            component2D.Position = new Point(temporaryx, temporaryy);
                            component2D.UpdateLayout();
                            if (ParentTab.ViewPortPopup)
                            {
                                DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                            }
                            if (component2D.Position != CoordinatesOnClick) return true;
                            else return false;
                        }
                    }
                }
                else
                {
                    // No mate was found near the offset point, so the component is placed freely
                    // and its snap angle is cleared. Unlike the mated branches, ParentTab is
                    // null-checked before the refresh.
                    if (!(component2D.SnapAngle == 0)) component2D.SnapAngle = 0;

                    component2D.Position = new Point(MousePtPosition.X, MousePtPosition.Y) + vDifference;
                    component2D.UpdateLayout();
                    if (ParentTab != null && ParentTab.ViewPortPopup)
                    {
                        DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                        DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                    }
                    if (component2D.Position != CoordinatesOnClick) return true;
                    else return false;
                }
            }
            else
            {
                // Snapping is switched off, so this is the same free placement at the pointer plus
                // the grab offset.
                if (!(component2D.SnapAngle == 0))
                {
                    component2D.SnapAngle = 0;
                }
                component2D.Position = new Point(MousePtPosition.X, MousePtPosition.Y) + vDifference;
                component2D.UpdateLayout();
                if (ParentTab != null && ParentTab.ViewPortPopup)
                {
                    DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                    DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                }
                if (component2D.Position != CoordinatesOnClick) return true;
                else return false;
            }
        }

    }

}
