/*
 * Places a Component2D on the design panel from a mouse point. It goes either at that point plus
 * an offset kept in the component's Tag or, when snapping finds a nearby mate point, onto that
 * point, with the component's family deciding how rotation, position and design height follow from
 * the mate. Snapped placement starts with FindNearestMatePoints and, for most families, uses a WPF
 * rotate transform so that the chosen mate point lands on the snap point. Each placement ends with
 * UpdateLayout and, while the tab's ViewPortPopup is set, a recolor and ground plane rebuild. A
 * swing seat is then checked against the other seats on the swing pieces tied to it, and it is
 * deleted when a seat rule fails. SubstituteComponentByDeckHeight swaps a component's loaded
 * geometry for the member of its part group whose height range fits a mating piece, and IsInclined
 * compares mate point heights.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI {
    
    
    /// <summary>
    /// PanelControl2D
    /// </summary>
    public partial class PanelControl2D : System.Windows.Controls.Canvas, System.Windows.Markup.IComponentConnector
    {
        #region PAYLINE ONLY FUNCTIONS AND CLASSES
        /// <summary>
        /// The component goes to the mouse point plus its Tag offset, or, when SnapEnabled and a
        /// mate point is found, to that mate point by a per-family branch. autodesignheight turns
        /// on taking the design height from the mate and, for ground pieces, also turns on the snap
        /// rotation. The method returns true after every placement but one: a swing seat that
        /// breaks a seat rule is deleted and false is returned.
        /// </summary>
        public bool SnapComponentIntoPosition(Data_Structures.Component2D component2D, System.Windows.Point MousePtPosition, bool SnapEnabled, bool autodesignheight)
        {
            // This flag is set only in the swing seat checks; when it is true at the end of the
            // regular snap branch, the seat is deleted instead of kept.
            bool ShowPopup = false;
            // A component not yet attached to a tab is given this panel's tab before any
            // placement.
            if (component2D.DesignTab == null)
            {
                component2D.DesignTab = ParentTab;
            }
            #region SNAP COMPONENT INTO PLACE
            {
                //creates a default to indicate whether or not a snap point was found
                System.Windows.Point newPosition = new System.Windows.Point(0, 0);
                int newMatePostIndex;
                PlayDesigner.Data_Structures.Component2D matingComponent;
                // This offset is added to the raw mouse point in every branch that places by
                // mouse, and it is zero when Tag is null. Example: mouse (200,150) with a Tag of
                // (-20,-10) gives (180,140). The cast expects Tag to hold a boxed Vector.
                System.Windows.Vector CorrectedMousePosition = new System.Windows.Vector(0, 0);
                if (component2D.Tag != null)
                {
                    CorrectedMousePosition = (System.Windows.Vector)component2D.Tag;
                }
                // With snapping off, the component follows the corrected mouse point; see the last
                // branch.
                if (SnapEnabled)
                {
                    int matePointToDelete;
                    #region SNAP ENABLED
                    // The search runs at the offset-corrected point. On success, newMatePostIndex
                    // indexes component2D.MatePoints, matingComponent is the piece being snapped
                    // to, matePointToDelete indexes matingComponent.MatePoints, and newPosition is
                    // the panel point to snap to.
                    if (FindNearestMatePoints(component2D, MousePtPosition + CorrectedMousePosition, out newMatePostIndex, out matingComponent, out matePointToDelete, out newPosition))
                    {
                        
                        #region MATE POST TO MATE POINT
                        // This is an exact family match, unlike the Contains tests below. A post
                        // insertable component ignores the found snap point: it is placed at the
                        // corrected mouse point with its snap angle cleared, the same as when no
                        // snap is found.
                        if (component2D.Family.ToUpper() == "POST INSERTABLE")
                        {
                            if (component2D.SnapAngle != 0)
                                component2D.SnapAngle = 0;
                            component2D.Position = new System.Windows.Point(MousePtPosition.X, MousePtPosition.Y) + CorrectedMousePosition;
                            component2D.UpdateLayout();
                            if (ParentTab.ViewPortPopup)
                            {
                                // The recolor and ground plane rebuild recur at the end of every
                                // branch; they read the tab's ColorScheme and GroundPlaneOffset
                                // and run only while ViewPortPopup is set.
                                DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                            }
                            return true;
                        }
                        #endregion
                        //Determine if the new component is allowed to be placed in that spot
                        else
                        {
                            // isPost becomes true when any MatesWith key contains "POSTS" or the
                            // family is site furnishings; with no MatesWith keys it stays false.
                            // It steers the branches below: every non-post case is taken by the
                            // ground or non-ground branch, so the last two branches are reached
                            // only when isPost is true.
                            bool isPost = false;
                            foreach (string mw in component2D.MatesWith.Keys)
                            {
                                if (mw.ToUpper().Contains("POSTS") || component2D.Family.ToUpper().Contains("SITE FURNISHINGS"))
                                {
                                    isPost = true;
                                }
                            }

                            // Site furnishings keep the snap angle they already carry, only
                            // normalized. Nothing here derives that angle from the mate vectors,
                            // and the design height is left untouched.
                            if (component2D.Family.ToUpper().Contains("SITE FURNISHINGS"))
                            {
                                #region SITE FURNISHINGS
                                //snap and rotate mate point                          
                                System.Windows.Vector vectorToOrigin = (component2D.InsertionPoint - component2D.MatePoints[newMatePostIndex].Point);
                                // Both angles go through AngleChk before their difference feeds
                                // the rotate transform, as in the regular snap branch.
                                component2D.SnapAngle = MathHelper.Trigonometry.AngleChk(component2D.SnapAngle);
                                component2D.Rotation = MathHelper.Trigonometry.AngleChk(component2D.Rotation);
                                System.Windows.Media.RotateTransform transform = new System.Windows.Media.RotateTransform(component2D.SnapAngle - (component2D.Rotation));
                                System.Windows.Vector vectorRotated = transform.Value.Transform(vectorToOrigin);

                                // The rotated offset is added to the snap point so that the chosen
                                // mate point, not the insertion point, lands on the snap point.
                                double tempx = newPosition.X;
                                double tempy = newPosition.Y;
                                tempx += vectorRotated.X;
                                tempy += vectorRotated.Y;

                                component2D.Position = new System.Windows.Point(tempx, tempy);
                                component2D.UpdateLayout();
                                if (ParentTab.ViewPortPopup)
                                {
                                    DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                    DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                                }
                                return true;
                                #endregion
                            }
                            else if (!isPost && !component2D.Family.ToUpper().Contains("GROUND"))
                            {
                                #region CORRECT HEIGHT
                                
                                // The height is taken from the mate only when autodesignheight is
                                // set; the snapping and rotation below happen either way.
                                if (autodesignheight)
                                {
                                    #region CORRECT HEIGHT LOGIC
                                    // The new height is the mating piece's design height plus the
                                    // height of the mate point being snapped to. It is used only
                                    // if the component has both a min and a max for the tab's age
                                    // range and the value falls between them, ends included.
                                    // Example: mating height 48 plus mate point height 12 gives
                                    // 60; with min 24 and max 72 it is taken, but with max 54 the
                                    // component keeps its old height and z-order while still being
                                    // snapped.
                                    if (component2D.MaxDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MinDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MaxDesignHeight[ParentTab.KCD_Data.AgeRange] >= matingComponent.DesignHeight + matingComponent.MatePoints[matePointToDelete].Height && component2D.MinDesignHeight[ParentTab.KCD_Data.AgeRange] <= matingComponent.DesignHeight + matingComponent.MatePoints[matePointToDelete].Height)
                                    {

                                        component2D.DesignHeight = matingComponent.DesignHeight + matingComponent.MatePoints[matePointToDelete].Height;
                                        // Decks and components with attachments share the mating
                                        // piece's z-index; anything else sits one above it, so it
                                        // draws on top of the piece it mates to. Example: a mating
                                        // height of 48 gives ZIndex 49 for a plain part and 48 for
                                        // a deck.
                                        if (component2D.Family.ToUpper() != "DECKS" && !component2D.HasAttachments)
                                            component2D.ZIndex = matingComponent.DesignHeight + 1;
                                        else
                                            component2D.ZIndex = matingComponent.DesignHeight;
                                        // The stored ZIndex affects drawing only once it is pushed
                                        // into the Panel attached property.
                                        component2D.SetValue(System.Windows.Controls.Panel.ZIndexProperty, component2D.ZIndex);


                                    }
                                    #endregion
                                }
                                #endregion

                                // The snap angle is 180 minus the signed angle from the mating
                                // point's vector to this component's mate vector, minus the mating
                                // piece's rotation, plus this component's own rotation, then
                                // passed through AngleChk. Example: mating vector (1,0) and own
                                // vector (0,1) give AngleBetween 90, so with both rotations at 0
                                // the angle is 90; vectors facing each other give 180 and an angle
                                // of 0.
                                component2D.SnapAngle = MathHelper.Trigonometry.AngleChk(180 - System.Windows.Vector.AngleBetween(matingComponent.MatePoints[matePointToDelete].Vector, component2D.MatePoints[newMatePostIndex].Vector) - matingComponent.Rotation + (component2D.Rotation));

                                double newX = newPosition.X;
                                double newY = newPosition.Y;

                                // This is the offset from the mate point to the insertion point in
                                // the component's own coordinates. It is rotated by the snap angle
                                // minus the rotation, so Position, which is the insertion point,
                                // is set where the mate point lands on newPosition. Example:
                                // insertion (0,0) and mate point (10,0) give (-10,0); a 90 degree
                                // turn maps that to (0,-10), so a snap point of (100,50) yields
                                // Position (100,40).
                                System.Windows.Vector vectorToOrigin = (component2D.InsertionPoint - component2D.MatePoints[newMatePostIndex].Point);

                                // Rotation goes through AngleChk, as SnapAngle did, before the two
                                // are subtracted.
                                component2D.Rotation = MathHelper.Trigonometry.AngleChk(component2D.Rotation);
                                System.Windows.Media.RotateTransform transform = new System.Windows.Media.RotateTransform(component2D.SnapAngle - (component2D.Rotation));
                                System.Windows.Vector vectorRotated = transform.Value.Transform(vectorToOrigin);
                                newX += vectorRotated.X;
                                newY += vectorRotated.Y;

                                component2D.Position = new System.Windows.Point(newX, newY);
                                // MostRecentMate keeps the snapped position; only this branch and
                                // the ground branch set it.
                                component2D.MostRecentMate = component2D.Position;

                                component2D.UpdateLayout();


                                #region SWING SEAT ATTACHMENTS

                                // The seat checks run only for files listed in ValidSeatFilenames,
                                // and only after the seat is positioned and laid out, because the
                                // checks read panel positions through TranslatePoint.
                                if (ComponentDataDictionary.Instance.ValidSeatFilenames.Contains(component2D.FileName))
                                {
                                    List<Data_Structures.Component2D> DependentComponents = new List<Component2D>();
                                    // The seat's dependents and the swing pieces tied to it are
                                    // both fetched from the tab. The dependents feed the free-spot
                                    // scan; the swing pieces feed the seat lists below.
                                    List<Data_Structures.Component2D> MissedDependantComponents = DesignTabFunctions.GetDependentsForComponent2D(ParentTab, component2D);

                                    //these are the swings
                                    List<Data_Structures.Component2D> NotUsedSwings = DesignTabFunctions.GetSwingForSeatComponent2D(ParentTab, component2D);

                                    #region CHECK DEPENDENTS MATE POINTS
                                    if (MissedDependantComponents.Count > 0)
                                    {
                                        List<Data_Structures.MatePoint> MatePointsToPickup = new List<MatePoint>();
                                        // Every dependent point is compared with the same seat
                                        // point, component2D.MatePoints.First(), so the seat needs
                                        // at least one mate point.
                                        foreach (Data_Structures.Component2D missedComponents in MissedDependantComponents)
                                        {
                                            foreach (Data_Structures.MatePoint mp in missedComponents.MatePoints)
                                            {
                                                // Male, Female, SWB1 and SWB2 points are skipped;
                                                // every other point of each dependent is compared.
                                                if (mp.MateType == "Male" || mp.MateType == "Female" || mp.MateType == "SWB1" || mp.MateType == "SWB2") continue;
                                                // Both points are moved into DesignPanel coordinates
                                                // and rounded to two decimals, so points that match
                                                // up to rounding noise compare equal. Example:
                                                // 120.004 and 119.996 both round to 120.00.
                                                System.Windows.Point firstMp = component2D.TranslatePoint(component2D.MatePoints.First().Point, ParentTab.DesignPanel);
                                                System.Windows.Point missedMp = missedComponents.TranslatePoint(mp.Point, ParentTab.DesignPanel);
                                                double roundFirstMpX = Math.Round(firstMp.X, 2);
                                                double roundFirstMpY = Math.Round(firstMp.Y, 2);
                                                double roundMissedMpX = Math.Round(missedMp.X, 2);
                                                double roundMissedMpY = Math.Round(missedMp.Y, 2);

                                                // A point that differs from the seat's point in X or
                                                // Y is taken as a free spot. Its rounded panel
                                                // position is stored in TranslatedPoint and its
                                                // Parent is set to the seat, on the dependent's own
                                                // mate point object.
                                                if (roundFirstMpX != roundMissedMpX || roundFirstMpY != roundMissedMpY)
                                                {
                                                    mp.TranslatedPoint = new Point(roundMissedMpX, roundMissedMpY);
                                                    mp.Parent = component2D;
                                                    MatePointsToPickup.Add(mp);
                                                }
                                            }
                                        }

                                        // With no free spots nothing is checked and the seat
                                        // stays.
                                        if (MatePointsToPickup.Count > 0)
                                        {
                                            // Five lists split the swing pieces, and in each one
                                            // the is test drops nulls. The first two hold seats
                                            // whose file is a valid seat but is also named in
                                            // InvalidBeltSeats or InvalidFullBucketSeats. The next
                                            // two hold valid seats whose file name contains
                                            // FULL_BUCKET or BELT. OtherSwings holds swing family
                                            // pieces whose file is not a valid seat. A seat can
                                            // sit in more than one list.
                                            var InvalidBeltKeys = from sc in NotUsedSwings
                                                                  where sc is PlayDesigner.Data_Structures.Component2D
                                                                  && (sc as PlayDesigner.Data_Structures.Component2D).Family.ToUpper().Contains("SWINGS")
                                                                  && ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as PlayDesigner.Data_Structures.Component2D).FileName)
                                                                  && ComponentDataDictionary.Instance.InvalidBeltSeats.Contains((sc as PlayDesigner.Data_Structures.Component2D).FileName)
                                                                  select sc as PlayDesigner.Data_Structures.Component2D;

                                            // ToList runs each query once here, so the counts
                                            // below work on fixed lists.
                                            List<Component2D> InvalidBeltSeats = InvalidBeltKeys.ToList();


                                            var InvalidFullBucketKeys = from sc in NotUsedSwings
                                                                        where sc is PlayDesigner.Data_Structures.Component2D
                                                                        && (sc as PlayDesigner.Data_Structures.Component2D).Family.ToUpper().Contains("SWINGS")
                                                                        && ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as PlayDesigner.Data_Structures.Component2D).FileName)
                                                                        && ComponentDataDictionary.Instance.InvalidFullBucketSeats.Contains((sc as PlayDesigner.Data_Structures.Component2D).FileName)
                                                                        select sc as PlayDesigner.Data_Structures.Component2D;

                                            List<Component2D> InvalidFullBucketSeats = InvalidFullBucketKeys.ToList();

                                            var ValidFullBucketKeys = from sc in NotUsedSwings
                                                                      where sc is PlayDesigner.Data_Structures.Component2D
                                                                      && (sc as PlayDesigner.Data_Structures.Component2D).Family.ToUpper().Contains("SWINGS")
                                                                      && ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as PlayDesigner.Data_Structures.Component2D).FileName)
                                                                      && (sc as PlayDesigner.Data_Structures.Component2D).FileName.ToUpper().Contains("FULL_BUCKET")
                                                                      select sc as PlayDesigner.Data_Structures.Component2D;

                                            List<Component2D> ValidFullBucketSeats = ValidFullBucketKeys.ToList();


                                            var ValidBeltKeys = from sc in NotUsedSwings
                                                                where sc is PlayDesigner.Data_Structures.Component2D
                                                                && (sc as PlayDesigner.Data_Structures.Component2D).Family.ToUpper().Contains("SWINGS")
                                                                && ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as PlayDesigner.Data_Structures.Component2D).FileName)
                                                                && (sc as PlayDesigner.Data_Structures.Component2D).FileName.ToUpper().Contains("BELT")
                                                                select sc as PlayDesigner.Data_Structures.Component2D;

                                            List<Component2D> ValidBeltSeats = ValidBeltKeys.ToList();

                                            var OtherKeys = from sc in NotUsedSwings
                                                            where sc is PlayDesigner.Data_Structures.Component2D
                                                            && (sc as PlayDesigner.Data_Structures.Component2D).Family.ToUpper().Contains("SWINGS")
                                                            && !ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as PlayDesigner.Data_Structures.Component2D).FileName)
                                                            select sc as PlayDesigner.Data_Structures.Component2D;

                                            List<Component2D> OtherSwings = OtherKeys.ToList();


                                            // With one free spot, the seat is rejected when the
                                            // fetched swing pieces include both an invalid belt
                                            // seat and a valid belt seat. It is also rejected when
                                            // they include both an invalid full bucket seat and a
                                            // valid full bucket seat whose ComponentName contains
                                            // "FULL BUCKET".
                                            if (MatePointsToPickup.Count == 1)
                                            {
                                                if (InvalidBeltSeats.Count() > 0)
                                                {
                                                    if (ValidBeltSeats.Count() > 0)
                                                        ShowPopup = true;
                                                }

                                                if (InvalidFullBucketSeats.Count() > 0)
                                                {
                                                    bool HasFullBucket = false;
                                                    // Only a full bucket seat whose component name
                                                    // contains "FULL BUCKET", with a space, counts here.
                                                    // A FULL_BUCKET file whose component name lacks that
                                                    // text does not count.
                                                    foreach(var fullBucketSeat in ValidFullBucketSeats)
                                                    {
                                                        if(fullBucketSeat.ComponentName.ToUpper().Contains("FULL BUCKET"))
                                                        {
                                                            HasFullBucket = true;
                                                            break;
                                                        }
                                                    }
                                                    if(HasFullBucket)
                                                        ShowPopup = true;
                                                }
                                            }
                                            else if (MatePointsToPickup.Count > 1)
                                            {
                                                // With several free spots, the check runs only when
                                                // exactly one non-seat swing piece is found, and it
                                                // looks at the seats at the spot nearest this seat.
                                                if (OtherSwings.Count() == 1)
                                                {
                                                    // First() runs the OtherKeys query again and yields
                                                    // the same piece as OtherSwings[0] while the swing
                                                    // list is unchanged.
                                                    PlayDesigner.Data_Structures.Component2D OtherSwing = OtherKeys.First();

                                                    // The points are ordered by local X, so when two of
                                                    // them clash on rounded X in the dictionary, the one
                                                    // with the lower local X is kept.
                                                    var MatePointsOrdered = (from mp in OtherSwing.MatePoints
                                                                             orderby mp.Point.X ascending
                                                                             select mp);

                                                    // Keyed by unrounded X only to skip points that
                                                    // share an X; each point is then stored under its
                                                    // rounded panel X, and a second point with the same
                                                    // rounded X is skipped.
                                                    Dictionary<double, PlayDesigner.Data_Structures.MatePoint> OtherSwingMatePointsDict = new Dictionary<double, MatePoint>();

                                                    foreach (PlayDesigner.Data_Structures.MatePoint mp in MatePointsOrdered.ToList())
                                                    {
                                                        if (!OtherSwingMatePointsDict.ContainsKey(mp.Point.X))
                                                        {
                                                            // This uses the same two-decimal panel conversion as
                                                            // the dependent scan. TranslatedPoint and Parent are
                                                            // written for every point with a new local X, even
                                                            // when its rounded panel X is then skipped.
                                                            System.Windows.Point firstMp = component2D.TranslatePoint(component2D.MatePoints.First().Point, ParentTab.DesignPanel);
                                                            System.Windows.Point missedMp = OtherSwing.TranslatePoint(mp.Point, ParentTab.DesignPanel);
                                                            double roundFirstMpX = Math.Round(firstMp.X, 2);
                                                            double roundFirstMpY = Math.Round(firstMp.Y, 2);
                                                            double roundMissedMpX = Math.Round(missedMp.X, 2);
                                                            double roundMissedMpY = Math.Round(missedMp.Y, 2);
                                                            mp.TranslatedPoint = new Point(roundMissedMpX, roundMissedMpY);
                                                            mp.Parent = component2D;
                                                            if (!OtherSwingMatePointsDict.ContainsKey(roundMissedMpX))
                                                                OtherSwingMatePointsDict.Add(roundMissedMpX, mp);
                                                        }
                                                    }

                                                    // The seat's own X is its Position X, rounded, and
                                                    // that spot is left out so that the nearest other
                                                    // spot is chosen. Example: target 100 with keys 60,
                                                    // 100, 130 and 170 leaves 60, 130 and 170; their
                                                    // distances of 40, 30 and 70 pick 130.
                                                    double targetX = Math.Round(component2D.Position.X, 2);
                                                    List<double> keys = new List<double>();
                                                    foreach(double key in OtherSwingMatePointsDict.Keys.ToList())
                                                    {
                                                        if (key == targetX) continue;
                                                        keys.Add(key);
                                                    }
                                                    
                                                    // When keys is empty, that is when the swing piece
                                                    // has no mate point X other than this seat's, no
                                                    // spot is checked. On equal distance the later key
                                                    // is kept.
                                                    double closest = keys.Count > 0 ? keys.Aggregate((x, y) => Math.Abs(x - targetX) < Math.Abs(y - targetX) ? x : y) : targetX;

                                                    // ContainsKey holds for any key taken from the
                                                    // dictionary; the Count test is what rules out the
                                                    // targetX fallback.
                                                    if (keys.Count > 0 && OtherSwingMatePointsDict.ContainsKey(closest))
                                                    {
                                                        MatePoint mp = OtherSwingMatePointsDict[closest];

                                                        //check the first belt seat
                                                        List<Component2D> firstBeltSeats = new List<Component2D>();
                                                        // Belt seats, and below them full bucket seats,
                                                        // whose rounded X equals the chosen spot's X count
                                                        // as the seats at that neighbouring spot; only X is
                                                        // compared.
                                                        if (ValidBeltSeats.Count > 0)
                                                        {
                                                            
                                                            foreach (Data_Structures.Component2D bs in ValidBeltSeats)
                                                            {
                                                                if (Math.Round(bs.Position.X, 2) == mp.TranslatedPoint.X)
                                                                    firstBeltSeats.Add(bs);
                                                            }
                                                        }

                                                        //check the full bucket seat
                                                        List<Component2D> firstFullBucketSeats = new List<Component2D>();
                                                        if (ValidFullBucketSeats.Count > 0)
                                                        {
                                                            foreach (Data_Structures.Component2D bs in ValidFullBucketSeats)
                                                            {
                                                                if (Math.Round(bs.Position.X, 2) == mp.TranslatedPoint.X)
                                                                    firstFullBucketSeats.Add(bs);
                                                            }
                                                        }

                                                        // A full bucket seat placed beside a belt seat is
                                                        // rejected.
                                                        if (component2D.FileName.ToUpper().Contains("FULL_BUCKET"))
                                                        {
                                                            if (firstBeltSeats.Count() > 0)
                                                            {
                                                                ShowPopup = true;
                                                            }
                                                        }
                                                        // This full bucket test repeats the one-spot rule
                                                        // and does not look at the neighbouring spot.
                                                        if (InvalidFullBucketSeats.Count() > 0)
                                                        {
                                                            bool HasFullBucket = false;
                                                            foreach (var fullBucketSeat in ValidFullBucketSeats)
                                                            {
                                                                if (fullBucketSeat.ComponentName.ToUpper().Contains("FULL BUCKET"))
                                                                {
                                                                    HasFullBucket = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (HasFullBucket)
                                                                ShowPopup = true;
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                #endregion

                                // The 3D refresh runs before the seat rule is acted on.
                                if (ParentTab.ViewPortPopup)
                                {
                                    DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                    DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                                }
                                if (ShowPopup)
                                {
                                    // This is the method's only false return: the just-placed seat
                                    // is removed from the tab by its ID, with both flags set.
                                    DesignTabFunctions.DeleteComponentByGUID(ParentTab, component2D.ID, true, true);
                                    return false;
                                }
                                return true;
                            }
                            else if (!isPost && component2D.Family.ToUpper().Contains("GROUND"))
                            {
                                if (autodesignheight)
                                {
                                    component2D.SnapAngle = MathHelper.Trigonometry.AngleChk(180 - System.Windows.Vector.AngleBetween(matingComponent.MatePoints[matePointToDelete].Vector, component2D.MatePoints[newMatePostIndex].Vector) - matingComponent.Rotation + (component2D.Rotation));
                                }

                                // newPosition is the base in every snapped branch; only the
                                // rotated offset is optional here.
                                double newX = newPosition.X;
                                double newY = newPosition.Y;

                                #region ROTATION AND TRANSLATION
                                System.Windows.Vector vectorToOrigin = (component2D.InsertionPoint - component2D.MatePoints[newMatePostIndex].Point);
                                if (autodesignheight)
                                {
                                    component2D.Rotation = MathHelper.Trigonometry.AngleChk(component2D.Rotation);
                                    System.Windows.Media.RotateTransform transform = new System.Windows.Media.RotateTransform(component2D.SnapAngle - (component2D.Rotation));
                                    System.Windows.Vector vectorRotated = transform.Value.Transform(vectorToOrigin);

                                    newX += vectorRotated.X;
                                    newY += vectorRotated.Y;
                                }
                                #endregion

                                component2D.Position = new System.Windows.Point(newX, newY);
                                component2D.MostRecentMate = component2D.Position;

                                // This is the same height rule as in the non-ground branch, but
                                // the z-index always equals the mating piece's design height, with
                                // no +1.
                                if (autodesignheight)
                                {
                                    if (component2D.MaxDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MinDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && component2D.MaxDesignHeight[ParentTab.KCD_Data.AgeRange] >= matingComponent.DesignHeight + matingComponent.MatePoints[matePointToDelete].Height && component2D.MinDesignHeight[ParentTab.KCD_Data.AgeRange] <= matingComponent.DesignHeight + matingComponent.MatePoints[matePointToDelete].Height)
                                    {

                                        component2D.DesignHeight = matingComponent.DesignHeight + matingComponent.MatePoints[matePointToDelete].Height;
                                        component2D.ZIndex = matingComponent.DesignHeight;
                                        component2D.SetValue(System.Windows.Controls.Panel.ZIndexProperty, component2D.ZIndex);
                                    }
                                }
                                // Here layout runs after the height update, whereas the non-ground
                                // branch lays out before its seat checks.
                                component2D.UpdateLayout();
                                if (ParentTab.ViewPortPopup)
                                {
                                    DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                    DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                                }
                                return true;
                            }
                            else if ((component2D.Family.ToUpper().Contains("REVOLUTION") || component2D.Family.ToUpper().Contains("CONTOUR")) || component2D.Family.ToUpper().Contains("GROUND"))
                            {
                                System.Windows.Vector vectorToOrigin = (component2D.InsertionPoint - component2D.MatePoints[newMatePostIndex].Point);

                                System.Windows.Media.RotateTransform transform = new System.Windows.Media.RotateTransform(component2D.SnapAngle - (component2D.Rotation));
                                System.Windows.Vector vectorRotated = transform.Value.Transform(vectorToOrigin);

                                double tempx = newPosition.X;
                                double tempy = newPosition.Y;
                                tempx += vectorRotated.X;
                                tempy += vectorRotated.Y;

                                component2D.Position = new System.Windows.Point(tempx, tempy);

                                component2D.UpdateLayout();
                                if (ParentTab.ViewPortPopup)
                                {
                                    DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                    DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                                }
                                return true;
                            }
                            else
                            {
                                // The remaining post-mating pieces are placed with the insertion
                                // point on newPosition, with no rotated offset and no angle
                                // change.
                                double tempx = newPosition.X;
                                double tempy = newPosition.Y;

                                component2D.Position = new System.Windows.Point(tempx, tempy);

                                component2D.UpdateLayout();
                                if (ParentTab.ViewPortPopup)
                                {
                                    DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                                    DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                                }
                                return true;
                            }
                            
                        }
                    }
                    #endregion
                    #region SNAP ENABLED W/ NO TERMINATION POINTS FOUND
                    else
                    {
                        // With no mate point in range, the piece follows the corrected mouse point
                        // and its snap angle is cleared, so it does not keep a turn from an
                        // earlier snap.
                        if (component2D.SnapAngle != 0)
                            component2D.SnapAngle = 0;
                        component2D.Position = new System.Windows.Point(MousePtPosition.X, MousePtPosition.Y) + CorrectedMousePosition;
                        component2D.UpdateLayout();
                        if (ParentTab != null && ParentTab.ViewPortPopup)
                        {
                            DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                            DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                        }
                        return true;
                    }
                    #endregion
                }
                #region SNAP DISABLED
                else
                {
                    // This is the same free placement as when no mate point is found.
                    if (component2D.SnapAngle != 0)
                    {
                        component2D.SnapAngle = 0;
                    }
                    component2D.Position = new System.Windows.Point(MousePtPosition.X, MousePtPosition.Y) + CorrectedMousePosition;
                    component2D.UpdateLayout();
                    if (ParentTab != null && ParentTab.ViewPortPopup)
                    {
                        DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
                        DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
                    }
                    return true;
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Swaps the content and geometry of component2D for the member of its part group whose
        /// design-height range takes the mating piece's height. It keeps the same object, along
        /// with its position, rotation and any other state not copied below. The method returns
        /// component2D itself; the ID changes only when swapID is set.
        /// </summary>
        private Data_Structures.Component2D SubstituteComponentByDeckHeight(Data_Structures.Component2D matingComponent, Data_Structures.Component2D component2D, bool swapID)
        {
            #region CHANGES THICKER DECKS BASED ON DEPENDANTS REQUIREMENTS
            string newFileName = string.Empty;
            // An empty group number, or one not in ComponentGroupDictionary, leaves newFileName
            // empty and the component unchanged.
            string groupPartNum = DesignTabFunctions.GetGroupPartNumber(component2D.PartNumber, component2D.FileName);
            if (component2D.DesignTab == null)
            {
                component2D.DesignTab = ParentTab;
            }
            if (groupPartNum != string.Empty && ComponentDataDictionary.Instance.ComponentGroupDictionary.ContainsKey(groupPartNum))
            {
                // Each pass over the group rescans all of its values and stops at the first that
                // fits, so newFileName ends as the first fitting entry in the group's value order.
                foreach (KeyValuePair<string, ComponentData> keyPair in ComponentDataDictionary.Instance.ComponentGroupDictionary[groupPartNum])
                {
                    List<ComponentData> allComponentsInGroup = ComponentDataDictionary.Instance.ComponentGroupDictionary[groupPartNum].Values.ToList();
                    foreach (ComponentData foundData in allComponentsInGroup)
                    {
                        // Entries for another system type are skipped; an entry marked "All" fits
                        // any system type.
                        if (foundData.SystemType != "All" && foundData.SystemType != ParentTab.KCD_Data.SystemType)
                        {
                            continue;
                        }
                        // An entry fits when the mating height is at least its minimum and either
                        // equals its preferred height or does not pass its maximum, all for the
                        // tab's age range. Example: with min 24, pref 48 and max 72, a height of
                        // 60 fits and 80 does not.
                        if (matingComponent.DesignHeight >= foundData.AgeSettings.MinDesignHeight[ParentTab.KCD_Data.AgeRange] && (matingComponent.DesignHeight == foundData.AgeSettings.PrefDesignHeight[ParentTab.KCD_Data.AgeRange] || matingComponent.DesignHeight <= foundData.AgeSettings.MaxDesignHeight[ParentTab.KCD_Data.AgeRange]))
                        {
                            newFileName = foundData.FileName;
                            break;
                        }
                    }
                }
            }

            // An empty file name means no group member fits, and nothing is changed.
            if (newFileName != string.Empty)
            {
                // The library load runs only when the fitting file differs from the current one.
                if (component2D.FileName != newFileName)
                {
                    Data_Structures.Component2D foundComponent = Utilities.Utilities.LoadComponent2D(newFileName, ParentTab.LibraryPath);
                    // This writes a console trace of the swap: the old and new component names,
                    // each with its insertion point rounded to two decimals.
                    Console.WriteLine(string.Format("--------------------------"));
                    Console.WriteLine(string.Format("{0} [{1}, {2}] >\n{3} [{4}, {5}]", component2D.ComponentName, Math.Round(component2D.InsertionPoint.X, 2), Math.Round(component2D.InsertionPoint.Y, 2), foundComponent.ComponentName, Math.Round(foundComponent.InsertionPoint.X, 2), Math.Round(foundComponent.InsertionPoint.Y, 2)));
                    // Fields are taken from the loaded component one by one. Position, Rotation,
                    // SnapAngle, DesignHeight and DesignTab are not among them, so the piece stays
                    // where it was placed.
                    component2D.FileName = foundComponent.FileName;
                    component2D.InsertionPoint = foundComponent.InsertionPoint;
                    component2D.Content = foundComponent.Content;
                    component2D.AccessoryLocations = foundComponent.AccessoryLocations;
                    component2D.ActiveMount = foundComponent.ActiveMount;
                    component2D.AttachmentPoints = foundComponent.AttachmentPoints;
                    component2D.AttachmentType = foundComponent.AttachmentType;
                    component2D.AttachmentFilename = foundComponent.AttachmentFilename;
                    component2D.IsAttachment = foundComponent.IsAttachment;
                    component2D.Width = foundComponent.Width;
                    component2D.Height = foundComponent.Height;
                    component2D.InherittedPosts = foundComponent.InherittedPosts;
                    component2D.MatePoints = foundComponent.MatePoints;
                    component2D.EC = foundComponent.EC;
                    component2D.GC = foundComponent.GC;
                    component2D.GT = foundComponent.GT;
                    component2D.PostLocations = foundComponent.PostLocations;
                    component2D.RVPostLocations = foundComponent.RVPostLocations;
                    component2D.FootingPoints = foundComponent.FootingPoints;
                    // Without swapID the piece keeps its own ID.
                    if (swapID)
                        component2D.ID = foundComponent.ID;
                }
            }
            #endregion

            // The same instance is returned whether or not it was changed.
            return component2D;
        }
        /// <summary>
        /// Returns true only for a piece with exactly two mate points at different heights.
        /// Example: heights 24 and 48 give true, while 24 and 24, or a piece with three points,
        /// give false.
        /// </summary>
        public bool IsInclined(Data_Structures.Component2D comp)
        {
            if (comp.MatePoints.Count == 2 && comp.MatePoints[1].Height != comp.MatePoints[0].Height) return true;
            return false;
        }
        #endregion
    }
}
