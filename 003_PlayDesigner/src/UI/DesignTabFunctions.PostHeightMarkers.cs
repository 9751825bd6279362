/*
 * Provides post, seat and marker helpers that work on the Component2D children of dt.DesignPanel,
 * picking them out by Family and FileName strings. Components are linked by shared post IDs, or by
 * mate points that land on the same panel position once rounded. CutPostHeight takes the tallest
 * deck that depends on each selected post and derives a cut-post file name from it, then passes
 * that name to SwapCutPosts and RecolorPosts. Height markers are Canvas objects tagged
 * "POSTMARKER" and added to the same panel, and RefreshAllPostHeightMarkers removes them before
 * drawing new ones. The footing helpers turn FootingPoint fields into display text.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        #region "Post Functions / Height Functions"
        /// <summary>
        /// Collects the distinct post IDs of comp2d. It then scans every Component2D on the panel
        /// and returns each one whose PostLocations or RVPostLocations holds any of those IDs.
        /// comp2d itself is included when it is on the panel, because its own posts match. The
        /// result is empty when comp2d has no post locations or HasPosts is false. Results follow
        /// the order of the panel's children.
        /// </summary>
        public static List<Component2D> GetComponentsThatSharePosts(DesignTab dt, Component2D comp2d)
        {
            List<Component2D> components = new List<Component2D>();
            // depIds records components already returned, so a component that matches through
            // several posts, or through both location lists, is added only once.
            List<Guid> depIds = new List<Guid>();

            if (comp2d.PostLocations.Count > 0 && comp2d.HasPosts == true)
            {
                // Post IDs are deduplicated here because several post locations can share one
                // post.
                List<Guid> postGuids = new List<Guid>();
                foreach (PostInformation postInfo in comp2d.PostLocations)
                {
                    if (!postGuids.Contains(postInfo.PostID))
                        postGuids.Add(postInfo.PostID);
                }

                foreach (UIElement child in dt.DesignPanel.Children)
                {
                    if (child is Component2D)
                    {
                        Component2D depComp2d = (child as Component2D);
                        if (depComp2d.PostLocations.Count > 0)
                        {
                            foreach (PostInformation postInfo in depComp2d.PostLocations)
                            {
                                if (postGuids.Contains(postInfo.PostID))
                                {
                                    Guid compID = depComp2d.ID;

                                    if (!depIds.Contains(compID))
                                    {
                                        depIds.Add(compID);
                                        components.Add(depComp2d);
                                    }
                                }
                            }
                        }

                        // The RV post locations are checked separately but use the same depIds
                        // check, so a component found in both lists still appears once.
                        if (depComp2d.RVPostLocations.Count > 0)
                        {
                            foreach (PostInformation postInfo in depComp2d.RVPostLocations)
                            {
                                if (postGuids.Contains(postInfo.PostID))
                                {
                                    Guid compID = depComp2d.ID;

                                    if (!depIds.Contains(compID))
                                    {
                                        depIds.Add(compID);
                                        components.Add(depComp2d);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return components;
        }

        /// <summary>
        /// Returns the swing-family components whose FileName is not in ValidSeatFilenames and
        /// which have a mate point at the same panel position as comp2d's first mate point. comp2d
        /// must have at least one mate point, because First() throws on an empty collection. There
        /// is no duplicate check, so a swing with two coinciding mate points is added twice.
        /// </summary>
        public static List<Component2D> GetDependentsForComponent2D(DesignTab dt, Component2D comp2d)
        {
            List<Component2D> components = new List<Component2D>();

            // loop through each Swing and Compare Seat's Male Plugs to the current component's female plug
            var swings = from sc in dt.DesignPanel.Children.Cast<UIElement>().Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && !ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName))
                         select sc as Component2D;


            // ToList runs the LINQ query once, so the panel is filtered a single time before the
            // nested loops.
            List<Component2D> children = swings.ToList();

            foreach (Component2D sc in children)
            {
                foreach (MatePoint mp in sc.MatePoints)
                {
                    // Only mate points whose type is not Male, Female, SWB1 or SWB2 are compared.
                    // Mates of those four types never count as a match.
                    if (mp.MateType != "Male" && mp.MateType != "Female" && mp.MateType != "SWB1" && mp.MateType != "SWB2")
                    {
                        // check the distances between the two to see if they are mated
                        Point designerPoint = comp2d.TranslatePoint(comp2d.MatePoints.First().Point, dt.DesignPanel);
                        // Both points are translated into DesignPanel coordinates, so components
                        // with different local transforms can be compared.
                        Point canvasPoint = sc.TranslatePoint(mp.Point, dt.DesignPanel);

                        // Coordinates are rounded to two decimals before the exact comparison. For
                        // example, 100.004 and 99.996 both become 100.00 and count as mated.
                        double xPnt1 = Math.Round(designerPoint.X, 2);
                        double yPnt1 = Math.Round(designerPoint.Y, 2);

                        double xPnt2 = Math.Round(canvasPoint.X, 2);
                        double yPnt2 = Math.Round(canvasPoint.Y, 2);

                        if (xPnt1 == xPnt2 && yPnt1 == yPnt2)
                        {
                            components.Add(sc);
                        }
                    }
                }
            }
            return components;
        }

        /// <summary>
        /// Rounds comp2d.Position to whole units and looks it up among the translated mate points
        /// of the non-seat swing frames. If a frame owns that point, the method indexes that
        /// frame's mate points again. It then collects every seat component (FileName in
        /// ValidSeatFilenames) whose rounded Position hits one of those points. The frame is
        /// appended last, and only if at least one seat matched. Otherwise the list is empty.
        /// </summary>
        public static List<Component2D> GetSwingForSeatComponent2D(DesignTab dt, Component2D comp2d)
        {
            List<Component2D> swings = new List<Component2D>();

            // Zero decimals means positions are compared to the nearest whole unit. For example,
            // (120.4, 80.6) becomes (120, 81), and Math.Round's default to-even rule turns 80.5
            // into 80.
            int roundedDecimalPlaces = 0;

            Component2D point2ComponentFound = null;


            double xPnt1 = Math.Round(comp2d.Position.X, roundedDecimalPlaces);
            double yPnt1 = Math.Round(comp2d.Position.Y, roundedDecimalPlaces);
            Point designerPoint = new Point(xPnt1, yPnt1);


            Dictionary<Point, Component2D> pointDictionary = new Dictionary<Point, Component2D>();

            Dictionary<Guid, List<MatePoint>> mateDictionary = new Dictionary<Guid, List<MatePoint>>();

            var seats = from sc in dt.DesignPanel.Children.Cast<UIElement>().Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && !ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName))
                        select sc as Component2D;

            foreach (Component2D sc in seats)
            {
                foreach (MatePoint mp in sc.MatePoints)
                {
                    if (mp.MateType != "Male" && mp.MateType != "Female" && mp.MateType != "SWB1" && mp.MateType != "SWB2")
                    {
                        //get translated point for comparison
                        Point designerPoint1 = sc.TranslatePoint(mp.Point, dt.DesignPanel);
                        // The rounded panel point is written back onto the MatePoint itself, so
                        // each inspected mate point keeps this TranslatedPoint after the call.
                        mp.TranslatedPoint = new Point(Math.Round(designerPoint1.X, roundedDecimalPlaces), Math.Round(designerPoint1.Y, roundedDecimalPlaces));

                        // When two frames claim the same rounded point, the first frame in panel
                        // order wins and later ones are ignored.
                        if (!pointDictionary.ContainsKey(mp.TranslatedPoint))
                            pointDictionary.Add(mp.TranslatedPoint, sc);
                    }
                }
            }

            // build dictionary of males for comparison
            foreach (Component2D sc in seats)
            {
                if (!mateDictionary.ContainsKey(sc.ID))
                {
                    mateDictionary.Add(sc.ID, sc.MatePoints);
                }
            }

            // check point within Dictionary.  if key exists, then use that component to build dependencies
            if (pointDictionary.ContainsKey(designerPoint))
            {
                // This is the frame whose mate point sits where comp2d is positioned.
                point2ComponentFound = pointDictionary[designerPoint];

                // build normal dictionary for duplication within collection after finding comp2D
                Dictionary<Point, Component2D> pointFilteredDictionary = new Dictionary<Point, Component2D>();

                // filter comp2D's mates into dictionary for comparison
                foreach (MatePoint mp in point2ComponentFound.MatePoints)
                {
                    if (mp.MateType != "Male" && mp.MateType != "Female" && mp.MateType != "SWB1" && mp.MateType != "SWB2")
                    {
                        //get translated point for comparison
                        Point designerPt = point2ComponentFound.TranslatePoint(mp.Point, dt.DesignPanel);
                        // The found frame's points are translated again into a dictionary of their
                        // own. This way only seats hanging on this frame are matched, not seats at
                        // any other frame's points.
                        mp.TranslatedPoint = new Point(Math.Round(designerPt.X, roundedDecimalPlaces), Math.Round(designerPt.Y, roundedDecimalPlaces));

                        if (!pointFilteredDictionary.ContainsKey(mp.TranslatedPoint))
                            pointFilteredDictionary.Add(mp.TranslatedPoint, point2ComponentFound);
                    }
                }

                // The filter here is the reverse of the earlier one: only swing-family components
                // whose FileName is in ValidSeatFilenames are taken.
                var seatingComps = from sc in dt.DesignPanel.Children.Cast<UIElement>().Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName))
                                   select sc as Component2D;

                // for each seat component, find its translated point and create translated mate point
                foreach (Component2D sc in seatingComps)
                {
                    Dictionary<Point, Component2D> pointFilteredSeatDictionary = new Dictionary<Point, Component2D>();

                    double xPnt2 = Math.Round(sc.Position.X, roundedDecimalPlaces);
                    double yPnt2 = Math.Round(sc.Position.Y, roundedDecimalPlaces);

                    Point designerPoint1 = new Point(xPnt2, yPnt2);

                    // A seat matches when its rounded Position equals one of the frame's rounded
                    // mate points. comp2d itself is found this way if it is a seat.
                    if (pointFilteredDictionary.ContainsKey(designerPoint1))
                        swings.Add(sc);
                }

                // The frame goes at the end of the list, after its seats. It is left out when no
                // seat matched.
                if (swings.Count > 0)
                {
                    swings.Add(point2ComponentFound);
                }
            }


            return swings;
        }

        /// <summary>
        /// Handles each post selected in the 3D viewport. Posts whose upper-cased FileName contains
        /// "F-" are sent to RebuildPost. For the others, the post's tallest DECKS dependent sets
        /// the height, GetPostFileName supplies a base name, and for IN_GROUND or SURFACE_MOUNT
        /// with an R5 or R35 third segment the name is rebuilt in cut form. The post is then passed
        /// to SwapCutPosts and RecolorPosts. An empty name shows a message and returns, which also
        /// skips any posts still left in the loop.
        /// </summary>
        public static void CutPostHeight(DesignTab dt)
        {
            List<Guid> postGuids = GetPostListFromViewport3D(dt, dt._quavivanViewport3D.SelectedComponents.AsEnumerable());



            foreach (Guid id in postGuids)
            {
                // IDs that do not resolve to a component fall through both branches and are
                // skipped.
                Component2D component2D = GetComponent2DFromID(dt, id);

                if (component2D != null && !component2D.FileName.ToUpper().Contains("F-"))
                {
                    // The height stays 0 when no dependent has Family "DECKS". DesignHeight values
                    // are compared and the largest one is kept.
                    double originalFinalHeight = 0;
                    string baseUriString = component2D.FileName;

                    foreach (Guid guid in component2D.DependentComponents)
                    {
                        Component2D c2d = GetComponent2DFromID(dt, guid);

                        if (c2d.Family.ToUpper() == "DECKS")
                        {
                            if (c2d.DesignHeight > originalFinalHeight)
                            {
                                originalFinalHeight = c2d.DesignHeight;
                            }
                        }
                    }

                    // The height is converted to whole feet rounded up, plus 7. For example, 50
                    // gives Ceiling(4.17) = 5, so 12. A height of 0 gives 7.
                    int heightInFeet = (int)Math.Ceiling(originalFinalHeight / 12) + 7;
                    string cutBaseUri = QuavivanComponents.Instance.GetPostFileName(dt.DesignPanel.ParentTab.KCD_Data.SystemType, heightInFeet, dt.KCD_Data.MountingType);

                    // split2[2] is the third dash-separated segment of the looked-up name and
                    // chooses the R5 or R35 form. A non-empty name reaching those checks needs at
                    // least three segments.
                    string[] split2 = cutBaseUri.Split('-');
                    int baseLength = 39;

                    if (cutBaseUri != string.Empty && dt.KCD_Data.MountingType.ToUpper() == "IN_GROUND")
                    {
                        if (split2[2] == "R5")
                        {
                            // tenInchSwing is the amount that lifts height plus baseLength up to
                            // the next multiple of 12. For example, height 48 gives 87 % 12 = 3,
                            // so swing 9 and (87 + 9) / 12 = 8, producing "S-1008-R5F-9-048-087".
                            // An exact multiple such as 96 gives a swing of 12, not 0.
                            double tenInchSwing = 12 - ((originalFinalHeight + baseLength) % 12);
                            cutBaseUri = "S-1" + ((originalFinalHeight + baseLength + tenInchSwing) / 12).ToString("000") + "-R5F-" + tenInchSwing.ToString() + "-" + originalFinalHeight.ToString("000") + "-" + (originalFinalHeight + baseLength).ToString("000");
                        }
                        if (split2[2] == "R35")
                        {
                            double tenInchSwing = 12 - ((originalFinalHeight + baseLength) % 12);
                            cutBaseUri = "S-1" + ((originalFinalHeight + baseLength + tenInchSwing) / 12).ToString("000") + "-R35F-" + tenInchSwing.ToString() + "-" + originalFinalHeight.ToString("000") + "-" + (originalFinalHeight + baseLength).ToString("000");
                        }
                    }
                    else if (cutBaseUri != string.Empty && dt.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT")
                    {
                        // Surface mount subtracts 36 before the same arithmetic, but the fourth
                        // segment keeps the original height saved in tmpOriginalHeight. For
                        // example, height 48 becomes 12, 12 + 39 = 51, swing 9, 60 / 12 = 5,
                        // giving "S-1005-R5F-9-048-051-SM".
                        double tmpOriginalHeight = originalFinalHeight;
                        originalFinalHeight -= 36;
                        if (split2[2] == "R5")
                        {
                            double tenInchSwing = 12 - ((originalFinalHeight + baseLength) % 12);
                            cutBaseUri = "S-1" + ((originalFinalHeight + baseLength + tenInchSwing) / 12).ToString("000") + "-R5F-" + tenInchSwing.ToString() + "-" + tmpOriginalHeight.ToString("000") + "-" + (originalFinalHeight + baseLength).ToString("000") + "-SM";
                        }
                        if (split2[2] == "R35")
                        {
                            double tenInchSwing = 12 - ((originalFinalHeight + baseLength) % 12);
                            cutBaseUri = "S-1" + ((originalFinalHeight + baseLength + tenInchSwing) / 12).ToString("000") + "-R35F-" + tenInchSwing.ToString() + "-" + tmpOriginalHeight.ToString("000") + "-" + (originalFinalHeight + baseLength).ToString("000") + "-SM";
                        }
                    }

                    // An empty name returns from the whole method. Posts already swapped in
                    // earlier iterations stay swapped.
                    if (cutBaseUri == string.Empty)
                    {
                        MessageWindow msgWindow = new MessageWindow("PlayDesigner", $"Component not found for post height of {cutBaseUri}'.  Please update the XAML components.", 300, true);
                        msgWindow.ShowDialog();
                        return;
                    }
                    else
                    {
                        // For mountings other than surface mount, a post with no deck height (0)
                        // is left unchanged. Surface-mount posts are swapped whatever the height.
                        if (dt.KCD_Data.MountingType.ToUpper() != "SURFACE_MOUNT")
                        {
                            if (originalFinalHeight != 0)
                            {
                                // SwapCutPosts and RecolorPosts take lists, so each post is
                                // wrapped in a one-item list and handled on its own.
                                List<Guid> lstID = new List<Guid>() { id };
                                dt.DesignPanel.SwapCutPosts(cutBaseUri, lstID);

                                RecolorPosts(dt, lstID);
                            }
                        }
                        else
                        {
                            List<Guid> lstID = new List<Guid>() { id };
                            dt.DesignPanel.SwapCutPosts(cutBaseUri, lstID);

                            RecolorPosts(dt, lstID);
                        }
                    }
                }
                else if (component2D != null && component2D.FileName.ToUpper().Contains("F-"))
                {
                    // Names containing "F-" are rebuilt from their current state rather than
                    // recomputed from deck heights.
                    DesignTabFunctions.RebuildPost(dt, component2D);
                }
            }
        }

        /// <summary>
        /// Draws a marker for each post on the panel. A marker is a 12×12 ellipse plus a label
        /// inside a Canvas tagged "POSTMARKER", placed at the post's Position. It handles two
        /// groups: Family POSTS or POST INSERTABLE, and Family containing "POSTS - REVOLUTION".
        /// Colors and label text come from the FileName. Existing markers are not removed here, so
        /// calling this twice stacks them. RefreshAllPostHeightMarkers clears them first.
        /// </summary>
        public static void CreatePostHeightMarkers(DesignTab dt)
        {
            bool isSurfaceMount = false;
            bool isSpecialSurfaceMount = false;
            IEnumerable<Component2D> posts = from child in dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && ((child as Component2D).Family.ToUpper() == "POSTS" || (child as Component2D).Family.ToUpper() == "POST INSERTABLE"))
                                             select child as Component2D;

            List<Component2D> lstPosts = posts.ToList();

            IEnumerable<Component2D> revPosts = from child in dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && (child as Component2D).Family.ToUpper().Contains("POSTS - REVOLUTION"))
                                                select child as Component2D;

            List<Component2D> lstRevPosts = revPosts.ToList();

            foreach (Component2D comp2d in lstPosts)
            {
                // "-SM" in the name selects the orange stroke and yellow fill. Both flags are
                // reset on every iteration, so they never carry over from the previous post.
                if (comp2d.FileName.Contains("-SM"))
                    isSpecialSurfaceMount = true;
                else
                    isSpecialSurfaceMount = false;

                // This is a case-sensitive test for any "F" in the name. It turns the stroke red
                // and switches the label from feet to inches.
                if (comp2d.FileName.Contains("F"))
                    isSurfaceMount = true;
                else
                    isSurfaceMount = false;

                Point midPoint = new Point(comp2d.Position.X, comp2d.Position.Y);

                int xSize = 12;
                int ySize = 12;
                // A margin of -6 on each axis centers the 12×12 ellipse on the canvas origin, and
                // the canvas itself sits at the post's position.
                int xMargin = -xSize / 2;
                int yMargin = -ySize / 2;

                string modelName = comp2d.FileName;

                // For names without "-SM", the stroke is SkyBlue when the name starts with "S" and
                // LightGreen otherwise. The red override below replaces the stroke after this
                // initializer.
                var post = new Ellipse
                {
                    Width = xSize,
                    Height = ySize,
                    Stroke = !isSpecialSurfaceMount ? (comp2d.FileName.Substring(0, 1) != "S" ? System.Windows.Media.Brushes.LightGreen : System.Windows.Media.Brushes.SkyBlue) : ColorHelper.GetBrushFromHexString("#FFE0A06F"),
                    Fill = !isSpecialSurfaceMount ? System.Windows.Media.Brushes.White : ColorHelper.GetBrushFromHexString("#FFFFE49A"),
                    Margin = new Thickness(xMargin, yMargin, 0, 0)

                };

                if (isSurfaceMount)
                    post.Stroke = System.Windows.Media.Brushes.Red;

                // The name must have at least six dash segments, and segments 1 and 5 must parse
                // as integers, or Convert throws. For example, "S-1008-R5F-9-048-087" gives 87
                // inches and 1008 - 1000 = 8 feet. That name contains "F", so the label reads 87".
                List<string> filesplit = modelName.Split('-').ToList();
                int deckHtIn = Convert.ToInt32(filesplit[5]);



                int deckHeightFT = Convert.ToInt32(filesplit[1]) - 1000;

                // Inch labels use font 5.5 below 100 and 5 from 100 up, while feet labels use 6.
                // The label is shifted left by an extra 16 or 17 units to center its 45-wide box
                // on the ellipse.
                var lbl = new Label
                {
                    Content = isSurfaceMount ? deckHtIn.ToString() + "\"" : deckHeightFT.ToString() + "'",
                    FontSize = (isSurfaceMount ? (deckHtIn < 100 ? 5.5 : 5) : 6),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    Height = 26,
                    Width = 45,
                    Margin = new Thickness((isSurfaceMount ? xMargin - 16 : xMargin - 17), yMargin - 7, 0, 0)
                };

                Canvas canvas = new Canvas()
                {
                    Opacity = 1,
                    Margin = new Thickness(midPoint.X, midPoint.Y, 0, 0),
                    Tag = "POSTMARKER"
                };

                canvas.Children.Add(post);
                canvas.Children.Add(lbl);

                // The large Z index keeps markers drawn above the components they label.
                Panel.SetZIndex(canvas, 9999999);
                dt.DesignPanel.Children.Add(canvas);
            }

            // Revolution posts always use a DarkTurquoise stroke, or orange for "-SM". Their label
            // is always in inches.
            foreach (Component2D comp2d in lstRevPosts)
            {
                if (comp2d.FileName.Contains("-SM"))
                    isSpecialSurfaceMount = true;
                else
                    isSpecialSurfaceMount = false;

                Point midPoint = new Point(comp2d.Position.X, comp2d.Position.Y);

                int xSize = 12;
                int ySize = 12;
                int xMargin = -xSize / 2;
                int yMargin = -ySize / 2;

                string modelName = comp2d.FileName;

                var post = new Ellipse
                {
                    Width = xSize,
                    Height = ySize,
                    Stroke = isSpecialSurfaceMount ? ColorHelper.GetBrushFromHexString("#FFE0A06F") : System.Windows.Media.Brushes.DarkTurquoise,
                    Fill = isSpecialSurfaceMount ? ColorHelper.GetBrushFromHexString("#FFFFE49A") : System.Windows.Media.Brushes.White,
                    Margin = new Thickness(xMargin, yMargin, 0, 0)

                };

                // Inches come from segment 1 minus 10000, so 10048 gives 48. This conversion is
                // outside the try below, so a name that does not parse throws here.
                int deckHtIn = Convert.ToInt32(comp2d.FileName.Split('-')[1]) - 10000;

                // The font is 5 below 100 inches and 4.5 from 100 up. The label offset is -22 from
                // 90 up and -23 below.
                var lbl = new Label
                {
                    FontSize = (deckHtIn < 100 ? 5 : 4.5),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    Height = 26,
                    Width = 45,
                    Margin = new Thickness((deckHtIn >= 90 ? xMargin - 16 : xMargin - 17), yMargin - 7, 0, 0)
                };

                // Failures while setting the label text are written to the console, and the marker
                // is still added without text.
                try
                {
                    string lblContent = deckHtIn.ToString() + "\"";
                    lbl.Content = lblContent;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                Canvas canvas = new Canvas()
                {
                    Tag = "POSTMARKER",
                    Opacity = 1,
                    Margin = new Thickness(midPoint.X, midPoint.Y, 0, 0)
                };

                canvas.Children.Add(post);
                canvas.Children.Add(lbl);

                Panel.SetZIndex(canvas, 9999999);
                dt.DesignPanel.Children.Add(canvas);
            }
        }

        /// <summary>
        /// Markers are copied to a list before removal, because removing from Children while the
        /// LINQ query is still enumerating them would change the collection during iteration. The
        /// method also clears MeasureBox and turns off ShowSpecialMarkings.
        /// </summary>
        public static void RemoveAllPostHeightMarkers(DesignTab dt)
        {
            IEnumerable<System.Windows.Controls.Canvas> markers = from child in dt.DesignPanel.Children.Cast<UIElement>().Where(child => child is System.Windows.Controls.Canvas && (child as System.Windows.Controls.Canvas).Tag.ToString() == "POSTMARKER")
                                                                   select child as System.Windows.Controls.Canvas;

            List<System.Windows.Controls.Canvas> lstMarkers = new List<System.Windows.Controls.Canvas>();

            foreach (System.Windows.Controls.Canvas marker in markers)
            {
                lstMarkers.Add(marker);
            }

            foreach (System.Windows.Controls.Canvas marker in lstMarkers)
            {
                dt.DesignPanel.Children.Remove(marker);
            }

            dt.MainWindow.MeasureBox.Text = string.Empty;
            dt.MainWindow.ShowSpecialMarkings = false;

        }

        /// <summary>
        /// Removes and then recreates the markers so each post ends up with exactly one marker.
        /// This also resets MeasureBox and ShowSpecialMarkings through the remove step.
        /// </summary>
        public static void RefreshAllPostHeightMarkers(DesignTab dt)
        {
            RemoveAllPostHeightMarkers(dt);
            CreatePostHeightMarkers(dt);
        }

        #endregion "Post Functions"

        /// <summary>
        /// Concatenates text for every footing point of the component. For families containing
        /// POSTS or equal to POST INSERTABLE, each point gives only its type and size, with nothing
        /// between entries. Other families add the angle, an optional support length, and
        /// surface-mount part, description and quantity. Their points are separated by a blank
        /// line, which is left off after the last point.
        /// </summary>
        private static string GetAllFootingInformation(Component2D component2D)
        {
            string footing = string.Empty;

            List<FootingPoint> lstFootingPoints = component2D.FootingPoints;

            foreach (FootingPoint fp in lstFootingPoints)
            {
                string footingType = fp.FootingType;

                // The stored names EventFooting and EventFooting24 are shown as EF12 and EF24. All
                // other types are shown unchanged.
                if (footingType == "EventFooting")
                    footingType = "EF12";

                if (footingType == "EventFooting24")
                    footingType = "EF24";

                string SM_QTY = "0";
                // When a surface-mount part is set (not "None") but its quantity is "0", the
                // quantity is reported as 1. Otherwise the stored quantity is used.
                if (fp.SM_PartNumber != "None" && fp.SM_Qty == "0")
                    SM_QTY = "1";
                else
                    SM_QTY = fp.SM_Qty;

                if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                {

                    footing += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\")", footingType, fp.FootingWidth, fp.FootingLength, fp.FootingDepth);
                }
                else
                {
                    footing += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\"), Footing Angle: {4}", footingType, fp.FootingWidth, fp.FootingLength, fp.FootingDepth, fp.FootingAngle);

                    // A support length of "0" is omitted, but the line break is still added so the
                    // surface-mount text starts on a new line.
                    if (fp.SupportLength != "0")
                    {
                        footing += string.Format(", Support Length: {0}\"\n", fp.SupportLength);
                    }
                    else
                    {
                        footing += string.Format("\n");
                    }
                    footing += string.Format("SurfaceMount Part Number: {0}\nDescription: {1}  Qty: {2}", fp.SM_PartNumber, fp.SM_Description, SM_QTY);

                    if (fp != lstFootingPoints.Last())
                        footing += string.Format("\n\n");
                }
            }

            return footing;
        }

        /// <summary>
        /// Formats one footing point, choosing footing-size text or surface-mount text by
        /// activeMount. Family POSTS or a family containing "POSTS - REVOLUTION" gets size text
        /// without an angle. For those families, an activeMount other than FOOTING or SURFACEMOUNT
        /// returns an empty string. Any other family, including POST INSERTABLE, gets surface-mount
        /// text for every non-FOOTING value.
        /// </summary>
        public static string GetFootingInformation(FootingPoint fp, string Family, ActiveMountEnum activeMount)
        {
            string footing = string.Empty;

            string footingType = fp.FootingType;

            if (footingType == "EventFooting")
                footingType = "EF12";

            if (footingType == "EventFooting24")
                footingType = "EF24";

            string SM_QTY = "0";
            // The same quantity rule as in GetAllFootingInformation applies: a named part with
            // quantity "0" is shown as quantity 1.
            if (fp.SM_PartNumber != "None" && fp.SM_Qty == "0")
                SM_QTY = "1";
            else
                SM_QTY = fp.SM_Qty;

            if (Family.ToUpper() == "POSTS" || Family.ToUpper().Contains("POSTS - REVOLUTION"))
            {
                if (activeMount == ActiveMountEnum.FOOTING)
                    footing += string.Format("{0}, Size (W: {1}\" x L: {2}\" x D: {3}\")", footingType, fp.FootingWidth, fp.FootingLength, fp.FootingDepth);
                else if (activeMount == ActiveMountEnum.SURFACEMOUNT)
                {
                    footing += string.Format("Surface-Mount PN: {0}\nDescription: {1}  Qty: {2}", fp.SM_PartNumber, fp.SM_Description, SM_QTY);
                }
            }
            else
            {
                if (activeMount == ActiveMountEnum.FOOTING)
                {
                    footing += string.Format("{0}, Size (W: {1}\" x L: {2}\" x D: {3}\"), Footing Angle: {4}", footingType, fp.FootingWidth, fp.FootingLength, fp.FootingDepth, fp.FootingAngle);

                    // The support length is appended with a trailing newline only when it is not
                    // "0". Otherwise the text ends right after the angle.
                    if (fp.SupportLength != "0")
                    {
                        footing += string.Format(", Support Length: {0}\"\n", fp.SupportLength);
                    }
                }
                else
                {
                    footing += string.Format("Surface-Mount PN: {0}\nDescription: {1}  Qty: {2}", fp.SM_PartNumber, fp.SM_Description, SM_QTY);
                }
            }

            return footing;
        }
    }
}
