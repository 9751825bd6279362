/*
 * Manages the temporary overlays, post rebuilds and filler upkeep for the components on a design
 * tab's 2D panel. The marking routines copy every Component2D child of DesignPanel into a list,
 * then create or remove markings for each one. Markings are recognised by a Tag of "TEMP", matched
 * without regard to case. Mate-point buttons go on a separate panel named "InteractionLayer" that
 * is shown or collapsed as a whole, and MainWindow's ShowSpecialMarkings and ShowMateMarkers flags
 * record which overlays are up. The post and filler routines delete components by GUID and re-add
 * them from each dependent's post locations or deck mate points, and clear stale filler IDs from
 * mate points first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Helix3D = HelixToolkit.Wpf;
using Path = System.IO.Path;
using PlayDesigner.Data_Structures;
using MathHelper;
using PlayDesignerData;
using GraphicsHelper;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
	{
       /// <summary>
       /// Unlike CreateAllMarkings, this ignores and leaves unchanged
       /// MainWindow.ShowSpecialMarkings, and always passes FootingsOnly as false.
       /// </summary>
       public static void ShowAllMarkings(DesignTab dt)
        {
            // Children are copied to a list first so the loop stays valid if CreateMarkings adds
            // or removes DesignPanel children, since a collection can't change while a foreach
            // enumerates it.
            List<Component2D> components2D = new List<Component2D>();
            foreach (UIElement child in dt.DesignPanel.Children)
            {
                if (child is Component2D)
                {
                    Component2D component2D = child as Component2D;
                    components2D.Add(component2D);
                }
            }

            foreach (Component2D component2D in components2D)
            {
                // A post is any family containing "POSTS" or exactly "POST INSERTABLE", compared
                // in upper case; a z-index of 20000 draws it over panel children with a lower
                // z-index.
                if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                    Panel.SetZIndex(component2D, 20000);

                CreateMarkings(dt, component2D, false);
            }

        }

        /// <summary>
        /// Runs only while ShowSpecialMarkings is false and sets it true at the end, so repeated
        /// calls add no duplicate markings until RemoveAllMarkings clears the flag.
        /// </summary>
        public static void CreateAllMarkings(DesignTab dt, bool FootingsOnly)
        {
            if (!dt.MainWindow.ShowSpecialMarkings)
            {

                List<Component2D> components2D = new List<Component2D>();
                foreach (UIElement child in dt.DesignPanel.Children)
                {
                    if (child is Component2D)
                    {
                        Component2D component2D = child as Component2D;
                        components2D.Add(component2D);
                    }
                }

                foreach (Component2D component2D in components2D)
                {
                    if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                        Panel.SetZIndex(component2D, 20000);

                    CreateMarkings(dt, component2D, FootingsOnly);
                }


                dt.MainWindow.ShowSpecialMarkings = true;
            }
        }

        /// <summary>
        /// Clears TEMP-tagged overlays in two places: children of the component's own content
        /// canvas, and Canvas or TextBox children of DesignPanel itself. The panel sweep is not
        /// tied to the given component, so any call removes every panel-level TEMP canvas and text
        /// box.
        /// </summary>
        public static void RemoveMarkings(DesignTab dt, Component2D component2D)
        {
            Canvas canvas = component2D.Content as Canvas;
            List<UIElement> markingToRemove = new List<UIElement>();
            List<UIElement> canvasToRemove = new List<UIElement>();

            if (canvas != null)
            {           
                foreach (UIElement child in canvas.Children)
                {
                    // Only these nine element types are checked; another element type with a TEMP
                    // tag stays in place. The tag is compared through ToString().ToUpper(), so
                    // "temp" also matches.
                    if (child is Ellipse && (child as Ellipse).Tag != null && (child as Ellipse).Tag.ToString().ToUpper() == "TEMP"
                   || child is Line && (child as Line).Tag != null && (child as Line).Tag.ToString().ToUpper() == "TEMP"
                   || child is Polygon && (child as Polygon).Tag != null && (child as Polygon).Tag.ToString().ToUpper() == "TEMP"
                   || child is RoundedCornersPolygon && (child as RoundedCornersPolygon).Tag != null && (child as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP"
                   || child is Canvas && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "TEMP"
                   || child is Label && (child as Label).Tag != null && (child as Label).Tag.ToString().ToUpper() == "TEMP"
                   || child is System.Windows.Shapes.Path && (child as System.Windows.Shapes.Path).Tag != null && (child as System.Windows.Shapes.Path).Tag.ToString().ToUpper() == "TEMP"
                   || child is TextBlock && (child as TextBlock).Tag != null && (child as TextBlock).Tag.ToString().ToUpper() == "TEMP"
                   || child is TextBox && (child as TextBox).Tag != null && (child as TextBox).Tag.ToString().ToUpper() == "TEMP")
                    {
                        // Matches are collected and removed after the loop, because removing from
                        // canvas.Children while enumerating it would break the enumeration.
                        markingToRemove.Add(child);
                    }
                    
                }

                foreach (UIElement child in markingToRemove)
                {
                    canvas.Children.Remove(child);
                }
            }

            // DesignPanel.Children is only read here; removal waits for the loop at the end for
            // the same enumeration reason.
            foreach (UIElement child in dt.DesignPanel.Children)
            {
                if (child is Canvas && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "TEMP")
                {
                    canvasToRemove.Add(child);
                }
                if (child is TextBox && (child as TextBox).Tag != null && (child as TextBox).Tag.ToString().ToUpper() == "TEMP")
                {
                    canvasToRemove.Add(child);
                }
            }

            // markingToRemove is only filled when canvas is non-null, so this loop body never runs
            // with a null canvas.
            foreach (UIElement child in markingToRemove)
            {
                canvas.Children.Remove(child);
            }


            foreach (UIElement child in canvasToRemove)
            {
                dt.DesignPanel.Children.Remove(child);
            }
        }
        /// <summary>
        /// Does nothing when dt is null. Besides removing markings it resets post canvases to full
        /// opacity, clears the measure box and sets ShowSpecialMarkings to false so
        /// CreateAllMarkings will run again.
        /// </summary>
        public static void RemoveAllMarkings(DesignTab dt)
        {
            if (dt != null)
            {
                List<Component2D> components2D = new List<Component2D>();
                foreach (UIElement child in dt.DesignPanel.Children)
                {
                    if (child is Component2D)
                    {
                        components2D.Add(child as Component2D);
                    }
                }

                foreach (Component2D component2D in components2D)
                {
                    RemoveMarkings(dt, component2D);
                    // Uses the same post test as the marking creators; every child of a post's
                    // content canvas gets opacity 1.
                    if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                    {
                        Canvas c = component2D.Content as Canvas;
                        if (c != null)
                            foreach (UIElement child in c.Children)
                            {
                                child.Opacity = 1;
                            }
                    }
                }

                

                dt.MainWindow.MeasureBox.Text = string.Empty;
                dt.MainWindow.ShowSpecialMarkings = false;
            }
        }

        /// <summary>
        /// The order matters: RemoveAllMarkings sets ShowSpecialMarkings to false, and only then
        /// does CreateAllMarkings pass its guard and redraw.
        /// </summary>
        public static void RefreshAllMarkings(DesignTab dt)
        {
            if (dt != null)
            {
                RemoveAllMarkings(dt);
                CreateAllMarkings(dt, false);
            }
        }

        /// <summary>
        /// Unlike CreateAllMarkings, this runs only when ShowMateMarkers is already true, so the
        /// caller must set that flag first.
        /// </summary>
        public static void CreateAllMateMarkers(DesignTab dt, bool decksOnly)
        {
            if (dt.MainWindow.ShowMateMarkers)
            {
                List<Component2D> components2D = new List<Component2D>();
                foreach (UIElement child in dt.DesignPanel.Children)
                {
                    if (child is Component2D)
                    {
                        Component2D component2D = child as Component2D;
                        components2D.Add(component2D);
                    }
                }

                foreach (Component2D component2D in components2D)
                {
                    if (decksOnly)
                    {
                        // CreateMateMarkers applies the same exact "DECKS" check itself and
                        // returns without work for other families.
                        if (component2D.Family.ToUpper() == "DECKS")
                            CreateMateMarkers(dt, component2D);
                    }
                    else
                    {
                        CreateMateMarkers(dt, component2D);
                    }
                }
            }
        }


        /// <summary>
        /// For a deck, shows the interaction layer and adds one button per mate point that the
        /// layer reports as free. Any exception is caught and its message written to the console,
        /// so buttons added before the failure stay on the layer.
        /// </summary>
        public static void CreateMateMarkers(DesignTab dt, Component2D component2D)
        {
            try
            {
                if (component2D != null)
                {
                    if (component2D.Family.ToUpper() == "DECKS")
                    {
                        ToggleInteractionLayer(dt, true);

                        // Half of Dia is later subtracted from both coordinates to centre the
                        // button on the mate point.
                        double Dia = 5.0;
                        double CritDis = 5.8;
                        double Dims = 5.0;
                        double Opacity = 0.8;
                        double ArrowOffset = 6.0;
                        double ArrowWidth = 3.0;

                        Brush greenBrush = Converter.GetBrushFromHexString("#FF28A424");
                        Brush grayBrush = Converter.GetBrushFromHexString("#FF646464");
                        Brush arrowFillBrush = component2D.ActiveMount == ActiveMountEnum.UNDERDECK ? Brushes.Orange : grayBrush;
                        Brush blueBrush = Converter.GetBrushFromHexString("#FF00B7EB");

                        PanelControl2D IL = dt.FindName("InteractionLayer") as PanelControl2D;

                        // Canvas.GetLeft and GetTop return NaN when no position is set, so such a
                        // deck is treated as sitting at 0,0.
                        double left_IL = Canvas.GetLeft(component2D);
                        double top_IL = Canvas.GetTop(component2D);

                        left_IL = double.IsNaN(left_IL) ? 0 : left_IL;
                        top_IL = double.IsNaN(top_IL) ? 0 : top_IL;

                        if (IL != null)
                        {
                            int matePointCounter = 1;

                            if (component2D.MatePoints.Count > 0)
                            {
                                foreach (MatePoint matePoint in component2D.MatePoints)
                                {
                                    // Mate points already in use get no button; they are only
                                    // logged.
                                    if (IL.IsMatePointInUse(dt.DesignPanel, component2D, matePoint))
                                    {
                                        Console.WriteLine("MP is in use " + matePoint.Point.ToString());
                                    }
                                    else
                                    {
                                        Console.WriteLine("MP is not in use " + matePoint.Point.ToString());

                                        double angle = Trigonometry.VectorToAngle(matePoint.Vector);       // angle from vector so direction of insertion will be accounted for.

                                        // The mate point is local to the deck, so the deck's
                                        // offset is added: a deck at Left 100, Top 50 with a point
                                        // at (30, 10) gives (130, 60), and the button is moved to
                                        // (127.5, 57.5).
                                        double markingX_IL = matePoint.Point.X + left_IL;
                                        double markingY_IL = matePoint.Point.Y + top_IL;

                                        #region mate points

                                        // The Tag holds the deck and the mate point as a two-item
                                        // list, which click handlers read back from the sender to
                                        // know which point was pressed.
                                        Button matePointButton = new Button()
                                        {
                                            Style = IL.FindResource("MatePointButtonStyle") as Style,
                                            Tag = new List<object> { component2D, matePoint }

                                        };

                                        // The position is applied as a RenderTransform, not
                                        // through Canvas.Left and Canvas.Top.
                                        TranslateTransform translateTransform = new TranslateTransform() { X = markingX_IL - (Dia / 2), Y = markingY_IL - (Dia / 2) };
                                        matePointButton.RenderTransform = translateTransform;
                                        matePointButton.Click += (sender, e) =>
                                        {
                                            Button clickedButton = sender as Button;
                                            var tag = clickedButton.Tag as List<object>;
                                            if (tag != null && tag.Count == 2)
                                            {
                                            }
                                        };
                                        // Both handlers run on each click, the inline one first
                                        // because it was attached first.
                                        matePointButton.Click += dt.MatePointButton_Click;

                                        // Add the button to the InteractionLayer
                                        IL.Children.Add(matePointButton);

                                        #endregion 

                                        matePointCounter++;
                                    }


                                }
                            }

                            // The count covers buttons from every deck processed so far, so the
                            // layer is hidden and the flag cleared only when no deck has added any
                            // button.
                            if(IL.Children.Count == 0)
                            {
                                dt.MainWindow.ShowMateMarkers = false;
                                ToggleInteractionLayer(dt, false);
                            }
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            };
        }
        /// <summary>
        /// Collapsed rather than Hidden, so the layer takes no layout space; if no element is named
        /// "InteractionLayer", nothing changes.
        /// </summary>
        public static void ToggleInteractionLayer(DesignTab dt, bool isVisible)
        {
            PanelControl2D IL = dt.FindName("InteractionLayer") as PanelControl2D;

            if (IL != null)
            {
                IL.Visibility = isVisible  ? Visibility.Visible : Visibility.Collapsed;
            }    
        }
        /// <summary>
        /// Removes every child of the interaction layer, not only mate-point buttons, then restores
        /// post opacity, clears the measure box, sets ShowMateMarkers to false and collapses the
        /// layer. A null dt does nothing.
        /// </summary>
        public static void RemoveAllILMarkings(DesignTab dt)
        {
            if (dt != null)
            {

                PanelControl2D IL = dt.FindName("InteractionLayer") as PanelControl2D;
                if (IL != null)
                {
                    // Create a copy of the elements you want to remove
                    List<UIElement> elementsToRemove = new List<UIElement>();
                    // All children are copied first so removal doesn't change the collection being
                    // enumerated.
                    foreach (UIElement child in IL.Children)
                    {
                        elementsToRemove.Add(child);
                    }

                    // Now remove them
                    foreach (UIElement child in elementsToRemove)
                    {
                        IL.Children.Remove(child);
                    }
                }

                List<Component2D> components2D = new List<Component2D>();
                foreach (UIElement child in dt.DesignPanel.Children)
                {
                    if (child is Component2D)
                    {
                        components2D.Add(child as Component2D);
                    }
                }

                foreach (Component2D component2D in components2D)
                {                    
                    // Same post test as the marking routines; children of each post's content
                    // canvas are set back to opacity 1.
                    if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                    {
                        Canvas c = component2D.Content as Canvas;
                        if (c != null)
                        {
                            foreach (UIElement child in c.Children)
                            {
                                child.Opacity = 1;
                            }
                        }

                    }
                }

                dt.MainWindow.MeasureBox.Text = string.Empty;
                dt.MainWindow.ShowMateMarkers = false;
                ToggleInteractionLayer(dt, false);

            }
        }

        // need this one to put back in the post. 
        public static bool RebuildComponentPosts(DesignTab dt, Component2D dependent)
        {
            // if this component has posts, then each post location needs to be deleted and rebuilt.
            // this was added to handle instances of material deactivation of posts that occurs with the rtp or flat cap, ie post cap removal
            if (dependent.PostLocations.Count > 0)
            {
                // Each post listed for this dependent is deleted by its ID before anything is
                // rebuilt.
                foreach (PostInformation postInfo in dependent.PostLocations)
                {
                    Component2D post = GetComponent2DFromID(dt, postInfo.PostID);
                    DeleteComponentByGUID(dt, postInfo.PostID, false, false);
                }
                // With forceUpdate false, RebuildPosts re-adds a post only where its ID no longer
                // resolves, which after the deletions above covers every location, unless the
                // dependent's file has fixed post locations and is forced anyway.
                RebuildPosts(dt, new List<Component2D> { dependent }, false);
                // Heights and related parts are updated only after the posts exist again, and the
                // layout is refreshed last; the method returns false without changes when the
                // dependent has no post locations.
                dt.DesignPanel.UpdatePosts(dependent, true, 1); // rebuilds stanchions, homologates for other things, bearings, added for posts
                dt.DesignPanel.UpdatePostHeights(dt.DesignPanel, dependent, string.Empty);
                dt.DesignPanel.UpdateLayout();
                return true;
            }
            else
                return false;
        }

        // For old save files.  and wrong responses.  Put them back the way they should be for all post/bearing relationships.
        public static bool RebuildPosts(DesignTab dt, List<Component2D> dependents, bool forceUpdate)
        {
            // Returns false when dt is null or when any step throws; changes made before the
            // exception are kept.
            if(dt !=  null)
            {
                // forceUpdate is overwritten for each component in the loop below, so the caller's
                // value is kept here to fall back on.
                bool resetPostDependencies = forceUpdate;  // signal this to occur earlier, as required, in the procedure flow.                
            
                try
                {
                    // The forced pass first unlinks each dependent from every post that still
                    // exists, and calls DeleteOrphanedPosts only for dependents where at least one
                    // such post was found.
                    if(forceUpdate)
                    {
                        // this will wipe out postings without dependencies, that would otherwise not be deleted elsewhere, thus should always be done when updating                    
                        dt.ExecuteFunctionCalls(dt, 0);

                        foreach (var component in dependents)
                        {
                            bool foundlocations = false;
                            foreach (var location in component.PostLocations)
                            {
                                var post = DesignTabFunctions.GetComponent2DFromID(dt, location.PostID);
                                if (post != null)
                                {
                                    post.DependentComponents.Remove(component.ID);                  
                                    foundlocations = true;
                                }
                            }
                            if (foundlocations)
                                DeleteOrphanedPosts(dt, false); 
                        }
                    }

                    // this will either catch everything not previouslu taken care of when updating. or simply build posts ans stanchions etc. where missing.
                    foreach (var component in dependents)
                    {
                        // Files listed in CompsWithFixedPostLocations always take the forced path;
                        // other components use the caller's flag. With forceUpdate false, a listed
                        // component is forced and the next unlisted one is not.
                        if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(component.FileName))
                        {
                            forceUpdate = true;     //need to do this each pass through loop.
                        }
                        else
                            forceUpdate = resetPostDependencies;

                        // On the forced path each existing post gets the component's ID back in
                        // DependentComponents, skipped when already present to avoid duplicates.
                        if (forceUpdate)
                        {
                            foreach (var location in component.PostLocations)
                            {
                                var post = GetComponent2DFromID(dt, location.PostID);
                                if (post != null)
                                {
                                    if (!post.DependentComponents.Contains(component.ID))
                                    {
                                        post.DependentComponents.Add(component.ID);  // need this restored as well so the posts won't disappear on save again
                                    }
                                }
                            }
                        }

                        // A location gets AddPost when its post ID no longer resolves to a
                        // component, or on every location when forced, whether or not the post
                        // exists.
                        int i = 0;
                        if (component.PostLocations.Count() > 0)
                            while (i < component.PostLocations.Count()) // PostLocations will require AddDependentItem to be rerun, as required
                            {
                                var post = GetComponent2DFromID(dt, component.PostLocations[i].PostID);
                                if (post == null || forceUpdate)
                                {
                                    dt.DesignPanel.AddPost(component, component.PostLocations[i], component.PostCap, true);

                                }
                                i++;
                            }
                        i = 0;
                        // RV post locations go through the same rule but use AddRVPost, which
                        // takes no post cap.
                        if (component.RVPostLocations.Count() > 0)
                            while (i < component.RVPostLocations.Count()) // PostLocations will require AddDependentItem to be rerun, as required
                            {
                                var post = GetComponent2DFromID(dt, component.RVPostLocations[i].PostID);
                                if (post == null || forceUpdate)
                                {
                                    dt.DesignPanel.AddRVPost(component, component.RVPostLocations[i], true);
                                }
                                i++;
                            }
                    }

                    return true;
                }
                catch
                {
                    // Any exception here ends the rebuild and reports false; posts already added
                    // or deleted stay as they are.
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Deletes one post, then re-adds it once for each dependent that still lists its ID, and
        /// updates that location's post and height. Dependents are looked up by the post's ID after
        /// the post has been deleted.
        /// </summary>
        public static void RebuildPost(DesignTab dt, Component2D post)
        {       
            if (dt != null)
            {
                // this will delete it and its stanchion
                DeleteComponentByGUID(dt, post.ID, false, false);

                // this will reinsert it if it's dependent
                List<Component2D> dependents = GetDependentItemsForPostID(dt, post.ID);

                foreach (var dependent in dependents)
                {
                    // Dependents with no post locations are skipped.
                    if (dependent.PostLocations.Count < 1)
                    {
                        continue;
                    }

                    // If no location carries the post's ID, postInfo stays a newly constructed
                    // PostInformation and is still passed to AddPost and the updates.
                    PostInformation postInfo = new PostInformation();

                    foreach (var loc in dependent.PostLocations)
                    {
                        if (loc.PostID == post.ID)
                        {
                            postInfo = loc;
                            break;
                        }

                    }

                    dt.DesignPanel.AddPost(dependent, postInfo, dependent.PostCap, true);
                    dt.DesignPanel.UpdatePost(postInfo, dependent);
                    dt.DesignPanel.UpdatePostHeight(postInfo, dependent.SystemType, string.Empty);
                }

                

                dt.DesignPanel.UpdateLayout();
            }
        }

        /// <summary>
        /// Builds a placement matrix: rotation about the vertical Y axis by component2D.Rotation
        /// degrees, then a translation, since Translate is appended after Rotate. Panel X maps to
        /// 3D X, panel Y maps to 3D Z, and the height goes on Y.
        /// </summary>
        public static Matrix3D Get3DMatrixForComponent(int HeightModifier, Component2D component2D)
        {
            var InsertHeight = component2D.AlwaysInsertAtGroundLevel ? 0 : component2D.DesignHeight;
            Matrix3D matrix = new Matrix3D();
            matrix.Rotate(new Quaternion(new Vector3D(0, 1d, 0), component2D.Rotation));

            // For post families HeightModifier is recomputed from the '-'-separated file name, and
            // the caller's value is discarded. Segment index 5 is used for every third segment
            // except "R35F" and "RV5"; "RV5" uses index 4 and "R35F" gives 0. A segment value of
            // 40 gives 12 - (40 % 12) = 8, and a multiple of 12 gives 12, not 0. Too few segments
            // or a non-numeric segment throws.
            if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
            {
                string FileName = component2D.FileName;
                string[] sArray = FileName.Split('-');
                if (sArray[2] == "R5F" || (sArray[2] != "R35F" && sArray[2] != "RV5"))
                {
                    HeightModifier = 12 - (int.Parse(sArray[5]) % 12);
                }
                else if (sArray[2] == "RV5")
                {
                    HeightModifier = 12 - (int.Parse(sArray[4]) % 12);
                }
                else
                    HeightModifier = 0;

            }

            // The names are compared in upper case. The flat-cap branch uses DesignHeight even
            // when AlwaysInsertAtGroundLevel is set: DesignHeight 36 with HeightModifier 8 gives a
            // height of 28.
            if (component2D.FileName.ToUpper() == "FLATCAP-R5F" || component2D.FileName.ToUpper() == "FLATCAP-R35F")
            {
                // Only the two flat cap files are lowered by HeightModifier. Every other component
                // sits at InsertHeight (0 when flagged to insert at ground level, else DesignHeight).
                matrix.Translate(new Vector3D(component2D.Position.X, component2D.DesignHeight - (HeightModifier), component2D.Position.Y));
            }
            else
            {
                matrix.Translate(new Vector3D(component2D.Position.X, InsertHeight, component2D.Position.Y));
            }

            return matrix;
        }

        /// <summary>
        /// Matches the family "POSTS" exactly, unlike the marking routines' contains test, and
        /// calls UpdateFillers once for each such component.
        /// </summary>
        public static void AddAllFillers(DesignTab dt)
        {
            IEnumerable<Component2D> componentsPosts = dt.DesignPanel.Children.Cast<UIElement>()
                                                          .Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "POSTS")
                                                          .Select(child => child as Component2D);

            // The query is lazy over DesignPanel.Children, so it is materialised first, keeping
            // the loop stable if UpdateFillers changes the children.
            foreach (var deck in componentsPosts.ToList())
            {
                dt.DesignPanel.UpdateFillers(deck);
            }
        }

        /// <summary>
        /// The queries below are lazy and read DesignPanel.Children each time they are enumerated.
        /// Mate-point IDs must be cleared before the fillers are deleted, because after deletion
        /// fillerIDs would no longer contain them.
        /// </summary>
        public static void RemoveAllFillers(DesignTab dt)
        {
            IEnumerable<Guid> fillerIDs = dt.DesignPanel.Children.Cast<UIElement>()
                                                          .Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "FILLERS")
                                                          .Select(child => (child as Component2D).ID);


            IEnumerable<Component2D> componentsDecks = dt.DesignPanel.Children.Cast<UIElement>()
                                                          .Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "DECKS")
                                                          .Select(child => child as Component2D);


            // Pairs each deck with each of its mate points, so a deck appears once for every mate
            // point that names a filler; repeats only redo clearing that has already happened.
            IEnumerable<Guid> decksWithFillerIDs = componentsDecks.SelectMany(deck => deck.MatePoints, (deck, matePoint) => new { deck, matePoint })
                                                 .Where(a => fillerIDs.Contains(a.matePoint.TopFillerID) || fillerIDs.Contains(a.matePoint.BottomFillerID))
                                                 .Select(a => a.deck.ID);


            // Set the id's to default(Guid)
            foreach (var componentDeckGuid in decksWithFillerIDs.ToList())
            {
                // The IDs come from decks on the panel, so the lookup is expected to find them.
                Component2D deck = DesignTabFunctions.GetComponent2DFromID(dt, componentDeckGuid);
                for(int i = 0; i < deck.MatePoints.Count; i++)
                {
                    if (fillerIDs.Contains(deck.MatePoints[i].TopFillerID))
                    {
                        // default(Guid) is Guid.Empty, the value the filler code treats as no
                        // filler.
                        deck.MatePoints[i].TopFillerID = default(Guid);
                    }

                    if (fillerIDs.Contains(deck.MatePoints[i].BottomFillerID))
                    {
                        deck.MatePoints[i].BottomFillerID = default(Guid);
                    }

                }
            }


            // Remove the fillers
            foreach (var fillerID in fillerIDs.ToList())
            {
                DeleteComponentByGUID(dt, fillerID, false, true);
            }

            foreach(var deck in componentsDecks.ToList())
            {
                // Every deck's DependentComponents list is emptied entirely, including any entries
                // that are not fillers.
                deck.DependentComponents.Clear();
            }
            
        }

        /// <summary>
        /// Finds the posts shared by two or more decks, erases the fillers on the selected deck's
        /// mate points, clears those filler IDs from every deck's mate points, then rebuilds
        /// fillers only at the shared posts. With deck A holding posts {p1, p2} and deck B holding
        /// {p2, p3}, only p2 is updated.
        /// </summary>
        public static void UpdateFillersByDeck(DesignTab dt, Component2D SelectedDeck)
        {
         
           PanelControl2D panelControl2D = dt.DesignPanel;
           List<Guid> componentPostsToUpdate = new List<Guid>();

           // The query is lazy, so each nested loop and the later clearing pass enumerate the
           // panel's current decks again.
           IEnumerable<Component2D> components = panelControl2D.Children.Cast<UIElement>()
                                                     .Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "DECKS")
                                                     .Select(child => child as Component2D);

            foreach (Component2D component in components)
            {
                foreach (Guid post in component.Posts)
                {
                    foreach (Component2D deck in components)
                    {
                        if (deck.ID != component.ID)
                        {
                            foreach (Guid deckPost in deck.Posts)
                            {
                                // The Contains check keeps each shared post once even when it is
                                // found from both decks.
                                if (post == deckPost && !componentPostsToUpdate.Contains(deckPost))
                                    componentPostsToUpdate.Add(deckPost);
                            }
                        }
                    }
                }
            }
            
            // need to make sure nothing saved uses these Id's. 
           List<Guid> erasedFillers =  EraseFillers(SelectedDeck.MatePoints, panelControl2D);

            if (erasedFillers.Count > 0)
            {
                foreach (Component2D deck in components)
                {
                    foreach (MatePoint matePoint in deck.MatePoints)
                    {
                        // Mate points holding Guid.Empty have no filler and are skipped before the
                        // list lookup.
                        var topFiller = matePoint.TopFillerID != Guid.Empty && erasedFillers.Contains(matePoint.TopFillerID);
                        if (topFiller)
                        {
                            matePoint.TopFillerID = Guid.Empty;
                        }

                        var bottomFiller = matePoint.BottomFillerID != Guid.Empty && erasedFillers.Contains(matePoint.BottomFillerID);
                        if (bottomFiller)
                        {
                            matePoint.BottomFillerID = Guid.Empty;
                        }

                    }
                }
            }

            // Posts that belong to only one deck do not get their fillers rebuilt here.
            foreach (Guid postGuid in componentPostsToUpdate)
            {
                panelControl2D.UpdateFillers(GetComponent2DFromID(dt, postGuid));
            }
       
        }


    }
 }
