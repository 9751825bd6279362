/*
 * Draws and clears temporary markup on the 2D site plan, handles the camera and post-height helper
 * controls, and moves drawing objects to the top of the drawing canvas. Markup is found again
 * later by string tags: "TEMP" and "FOOTING_LABELS" elements are cleared by RemoveMarkings, and
 * "POSTMARKER" canvases by RemoveAllPostHeightMarkers. The post-height methods search each
 * Component2D child of SitePlan2D whose content is a non-empty Canvas, and add or remove one
 * marker canvas per post inside it. Creating markers does not clear old ones, so
 * RefreshAllPostHeightMarkers removes them first and then creates them again.
 */
using PlayDesigner.Builders;
using PlayDesigner.Data_Structures;
using PlayDesigner.Modeling.Structures;
using PlayDesigner.Properties;
using PlayDesigner.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region Visual Markup methods
        /// <summary>
        /// Adds a plus-shaped cross centred on origin: two 12-unit lines with round caps. For
        /// origin (100, 50), the horizontal line runs from x 94 to 106 and the vertical one from y
        /// 44 to 56. Both lines carry the given tag, so a tag of "TEMP" lets RemoveMarkings find
        /// and clear them later.
        /// </summary>
        private void CreateCrossInCanvas(Point origin, Canvas canvas, Brush color, string tag)
        {
            Line line1 = new Line()
            {
                X1 = origin.X - 6,
                Y1 = origin.Y,
                X2 = origin.X + 6,
                Y2 = origin.Y,
                Stroke = color,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Tag = tag
            };
            // The horizontal bar is added first and the vertical bar second, so the vertical one
            // is drawn over it where they cross.
            canvas.Children.Add(line1);
            Line line2 = new Line()
            {
                X1 = origin.X,
                Y1 = origin.Y - 6,
                X2 = origin.X,
                Y2 = origin.Y + 6,
                Stroke = color,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Tag = tag
            };
            canvas.Children.Add(line2);
        }
        /// <summary>
        /// Clears temporary markup from the canvas that is this component's content, and from the
        /// canvases of its direct Component2D children. It also clears every "TEMP" canvas that
        /// sits directly on SitePlan2D, whatever component is passed. Nested components are
        /// searched one level deep only.
        /// </summary>
        public void RemoveMarkings(Component2D component2D)
        {
            Canvas markingsCanvas = component2D.Content as Canvas;
            // Matches are gathered into these lists and removed after the loops end, because
            // removing from Children while a foreach runs over it throws
            // InvalidOperationException.
            List<UIElement> foundTempLines = new List<UIElement>();
            List<UIElement> fieldMarkings = new List<UIElement>();
            // A component whose content is not a Canvas skips its own markup, but the SitePlan2D
            // "TEMP" canvases below are still cleared.
            if (markingsCanvas != null)
            {
                foreach (UIElement element in markingsCanvas.Children)
                {
                    // Tags are upper-cased before the check, so "temp" and "Temp" match as well.
                    // Elements with a null tag are never removed. "FOOTING_LABELS" counts only on
                    // a Canvas; on other element types that tag is left alone.
                    if ((element is Ellipse && (element as Ellipse).Tag != null && (element as Ellipse).Tag.ToString().ToUpper() == "TEMP")
                        || (element is Line && (element as Line).Tag != null && (element as Line).Tag.ToString().ToUpper() == "TEMP")
                        ||
                           (element is Polygon && (element as Polygon).Tag != null && (element as Polygon).Tag.ToString().ToUpper() == "TEMP") ||
                        (element is RoundedCornersPolygon && (element as RoundedCornersPolygon).Tag != null && (element as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP") ||
                           (element is Canvas && (element as Canvas).Tag != null && ((element as Canvas).Tag.ToString().ToUpper() == "TEMP"))
                        ||
                           (element is Canvas && (element as Canvas).Tag != null && ((element as Canvas).Tag.ToString().ToUpper() == "FOOTING_LABELS"))
                        ||
                           (element is Label && (element as Label).Tag != null && (element as Label).Tag.ToString().ToUpper() == "TEMP") ||
                        (element is Path && (element as Path).Tag != null && ((element as Path).Tag.ToString().ToUpper() == "TEMP")) ||
                           (element is TextBlock && (element as TextBlock).Tag != null && ((element as TextBlock).Tag.ToString().ToUpper() == "TEMP")))
                    {
                        foundTempLines.Add(element);
                    }
                    // A tagged element can also be a Component2D, so this check runs for every
                    // element and not only for those that did not match above.
                    if (element is Component2D)
                    {
                        Component2D child = element as Component2D;
                        if (child.Content is Canvas childCanvas)
                        {
                            List<UIElement> childMarks = new List<UIElement>();
                            foreach (UIElement childElement in childCanvas.Children)
                            {
                                // Uses the same tag rules as the outer loop, applied to the child
                                // component's own canvas.
                                if ((childElement is Ellipse && (childElement as Ellipse).Tag != null && (childElement as Ellipse).Tag.ToString().ToUpper() == "TEMP")
                                    || (childElement is Line && (childElement as Line).Tag != null && (childElement as Line).Tag.ToString().ToUpper() == "TEMP")
                                    ||
                                       (childElement is Polygon && (childElement as Polygon).Tag != null && (childElement as Polygon).Tag.ToString().ToUpper() == "TEMP") ||
                                    (childElement is RoundedCornersPolygon && (childElement as RoundedCornersPolygon).Tag != null && (childElement as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP") ||
                                       (childElement is Canvas && (childElement as Canvas).Tag != null && ((childElement as Canvas).Tag.ToString().ToUpper() == "TEMP"))
                                    ||
                                       (childElement is Canvas && (childElement as Canvas).Tag != null && ((childElement as Canvas).Tag.ToString().ToUpper() == "FOOTING_LABELS"))
                                    ||
                                       (childElement is Label && (childElement as Label).Tag != null && (childElement as Label).Tag.ToString().ToUpper() == "TEMP") ||
                                    (childElement is Path && (childElement as Path).Tag != null && ((childElement as Path).Tag.ToString().ToUpper() == "TEMP")) ||
                                       (childElement is TextBlock && (childElement as TextBlock).Tag != null && ((childElement as TextBlock).Tag.ToString().ToUpper() == "TEMP")))
                                {
                                    childMarks.Add(childElement);
                                }
                            }
                            // Child marks are removed straight away, since this loop works on
                            // childCanvas and not on the collection the outer foreach is walking.
                            foreach (UIElement lineToRemove in childMarks)
                            {
                                childCanvas.Children.Remove(lineToRemove);
                            }
                        }
                    }
                }
                foreach (UIElement lineToRemove in foundTempLines)
                {
                    markingsCanvas.Children.Remove(lineToRemove);
                }
            }
            // Only direct children of SitePlan2D are checked here, and only Canvas elements tagged
            // "TEMP".
            foreach (UIElement component in SitePlan2D.Children)
            {
                if (component is Canvas && (component as Canvas).Tag != null && ((component as Canvas).Tag.ToString().ToUpper() == "TEMP"))
                {
                    fieldMarkings.Add(component);
                }
            }
            foreach (UIElement lineToRemove in foundTempLines)
            {
                markingsCanvas.Children.Remove(lineToRemove);
            }
            foreach (UIElement lineToRemove in fieldMarkings)
            {
                SitePlan2D.Children.Remove(lineToRemove);
            }
        }

        /// <summary>
        /// Draws markings for every component of every structure once. The _MarkingsShown flag
        /// makes later calls do nothing until RemoveAllMarkings resets it.
        /// </summary>
        public void ShowAllMarkings()
        {
            if (!_MarkingsShown)
            {
                Dictionary<Component2D, List<Component2D>> components = GetComponent2DFromStructures();
                // The counter is shared across all structures, so the numbers go on without
                // restarting. With two structures of three components each, CreateMarkings
                // receives 1 to 6.
                int i = 0;
                foreach (KeyValuePair<Component2D, List<Component2D>> pair in components)
                {
                    Component2D structure = pair.Key;
                    foreach (Component2D component2D in pair.Value)
                    {
                        // Families that contain "POSTS", or that equal "POST INSERTABLE" after
                        // upper-casing, get z-index 20000 so posts sit above other components in
                        // their panel.
                        if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                            Panel.SetZIndex(component2D, 20000);
                        i++;
                        CreateMarkings(structure, component2D, true, i);
                    }
                }
                _MarkingsShown = true;
            }
        }

        /// <summary>
        /// Raises posts to the same z-index as ShowAllMarkings, clears markup through
        /// RemoveMarkings on each structure, and resets the flag so ShowAllMarkings will draw
        /// again.
        /// </summary>
        public void RemoveAllMarkings()
        {
            Dictionary<Component2D, List<Component2D>> components = GetComponent2DFromStructures();
            foreach (KeyValuePair<Component2D, List<Component2D>> pair in components)
            {
                foreach (Component2D component2D in pair.Value)
                {
                    if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                        Panel.SetZIndex(component2D, 20000);
                    // RemoveMarkings takes the structure, not the component, so it runs once for
                    // each component in the structure. A structure with no components is never
                    // cleared here.
                    RemoveMarkings(pair.Key);
                }
            }
            _MarkingsShown = false;
        }

        /// <summary>
        /// For each structure canvas, places a labelled dot at every post. Standard posts ("POSTS"
        /// or "POST INSERTABLE" families) and revolution posts (family containing "POSTS -
        /// REVOLUTION") read their labels from different dash-separated fields of FileName. Each
        /// dot and label are wrapped in a canvas tagged "POSTMARKER", which
        /// RemoveAllPostHeightMarkers uses to find them.
        /// </summary>
        public void CreatePostHeightMarkers()
        {
            // These flags are declared once for the whole method and reset for each post in the
            // loops.
            bool isFooting = false;
            bool isSmooth = false;
            // showMarkings is set to false here and not changed in this method, so the else
            // branches below decide the dot's outline.
            bool showMarkings = false;
            List<Canvas> structures = new List<Canvas>();
            foreach (UIElement child in SitePlan2D.Children)
            {
                // Only Component2D children whose content is a Canvas with at least one child
                // count as structures.
                if (child is Component2D && ((child as Component2D).Content is Canvas canvas) && canvas.Children.Count > 0)
                {
                    Canvas structure = ((child as Component2D).Content as Canvas);
                    structures.Add(structure);
                }
            }
            foreach (Canvas structure in structures)
            {
                // The family must equal "POSTS" or "POST INSERTABLE" exactly, ignoring case.
                // "POSTS - REVOLUTION" is handled by the second query instead.
                IEnumerable<Component2D> componentsWithPosts = from child in structure.Children.Cast<UIElement>()
                                                               where child is Component2D && ((((child as Component2D).Family.ToUpper() == "POSTS")) || ((child as Component2D).Family.ToUpper() == "POST INSERTABLE"))
                                                               select child as Component2D;
                List<Component2D> postComponents = componentsWithPosts.ToList<Component2D>();

                IEnumerable<Component2D> componentsWithSmoothPosts = from child in structure.Children.Cast<UIElement>()
                                                                     where child is Component2D && (child as Component2D).Family.ToUpper().Contains("POSTS - REVOLUTION")
                                                                     select child as Component2D;
                List<Component2D> smoothPostComponents = componentsWithSmoothPosts.ToList<Component2D>();
                //Standard Posts
                foreach (Component2D component2D in postComponents)
                {
                    // "-SM" anywhere in the file name marks a smooth post, which gets the pale
                    // fill.
                    if (component2D.FileName.Contains("-SM"))
                        isSmooth = true;
                    else
                        isSmooth = false;
                    // Any uppercase F anywhere in the file name sets the footing case, not only an
                    // F in a given field. This switches the label to the sixth field and can turn
                    // the stroke red.
                    if (component2D.FileName.Contains("F"))
                        isFooting = true;
                    else
                        isFooting = false;

                    Point postLocation = new Point(component2D.Position.X, component2D.Position.Y);
                    int dotWidth = 12;
                    int dotHeight = 12;
                    // A 12x12 dot with a margin of -6 on left and top is centred on the marker
                    // canvas origin, which is the post position.
                    int dotCenterX = -dotWidth / 2;
                    int dotCenterY = -dotHeight / 2;

                    string name = component2D.FileName;
                    Ellipse ellipse = new Ellipse();
                    if (showMarkings)
                    {
                        ellipse = new Ellipse()
                        {
                            Width = dotWidth,
                            Height = dotHeight,
                            Stroke = isFooting ? Brushes.Red : (isSmooth ? ColorHelper.GetBrushFromHexString("#FFE0A06F") : (component2D.FileName.Substring(0, 1) == "S" ? Brushes.SkyBlue : Brushes.LightGreen)),
                            Fill = isSmooth ? ColorHelper.GetBrushFromHexString("#FFFFE49A") : Brushes.White,
                            Margin = new Thickness(dotCenterX, dotCenterY, 0, 0)
                        };
                    }
                    else
                    {
                        ellipse = new Ellipse()
                        {
                            Width = dotWidth,
                            Height = dotHeight,
                            Stroke = Brushes.Black,
                            Fill = isSmooth ? ColorHelper.GetBrushFromHexString("#FFFFE49A") : Brushes.White,
                            Margin = new Thickness(dotCenterX, dotCenterY, 0, 0)
                        };
                    }
                    // FileName is split on '-'. The footing label reads field index 5 and the
                    // other label reads index 1, so a name with fewer than six fields, or with a
                    // non-numeric field, throws here.
                    List<string> splitString = name.Split(new char[] { '-' }).ToList<string>();

                    int postLabel = System.Convert.ToInt32(splitString[5]);
                    // Field 1 minus 1000 gives the non-footing label. For a field "1012",
                    // fieldLabel is 12 and the label shows 12 followed by a single quote.
                    int fieldLabel = System.Convert.ToInt32(splitString[1]) - 1000;
                    Label label = new Label()
                    {
                        Content = isFooting ? postLabel.ToString() + "\"" : $"{fieldLabel.ToString()}'",
                        FontSize = isFooting ? (postLabel < 100 ? 5.5 : 5) : 6,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 26,
                        Width = 45,
                        Margin = new Thickness(isFooting ? dotCenterX - 16 : dotCenterX - 17, dotCenterY - 7, 0, 0)
                    };
                    // Positioned by Margin instead of Canvas.Left and Canvas.Top, so the post's X
                    // and Y become the top-left offset inside the structure canvas.
                    Canvas postCanvas = new Canvas()
                    {
                        Opacity = 1,
                        Margin = new Thickness(postLocation.X, postLocation.Y, 0, 0),
                        Tag = "POSTMARKER"
                    };
                    postCanvas.Children.Add(ellipse);
                    postCanvas.Children.Add(label);
                    // The very large z-index keeps markers above the posts, which ShowAllMarkings
                    // raises to 20000.
                    Panel.SetZIndex(postCanvas, 9999999);
                    structure.Children.Add(postCanvas);
                }
                //Smooth POSTS
                foreach (Component2D component2D in smoothPostComponents)
                {
                    // Smoothness here again comes from "-SM" in the file name; only the
                    // showMarkings branch uses it for the outline, and the else branch below
                    // always fills white.
                    if (component2D.FileName.Contains("-SM"))
                        isSmooth = true;
                    else
                        isSmooth = false;

                    Point postLocation = new Point(component2D.Position.X, component2D.Position.Y);
                    int dotWidth = 12;
                    int dotHeight = 12;
                    int dotCenterX = -dotWidth / 2;
                    int dotCenterY = -dotHeight / 2;

                    Ellipse ellipse = new Ellipse();
                    if (showMarkings)
                    {
                        ellipse = new Ellipse()
                        {
                            Width = dotWidth,
                            Height = dotHeight,
                            Stroke = isSmooth ? ColorHelper.GetBrushFromHexString("#FFE0A06F") : Brushes.DarkTurquoise,
                            Fill = isSmooth ? ColorHelper.GetBrushFromHexString("#FFFFE49A") : Brushes.White,
                            Margin = new Thickness(dotCenterX, dotCenterY, 0, 0)
                        };
                    }
                    else
                    {
                        ellipse = new Ellipse()
                        {
                            Width = dotWidth,
                            Height = dotHeight,
                            Stroke = Brushes.Black,
                            Fill = Brushes.White,
                            Margin = new Thickness(dotCenterX, dotCenterY, 0, 0)
                        };
                    }
                    string name = component2D.FileName;
                    // The revolution label reads field index 1 minus 10000. For "...-10036-..." it
                    // shows 36 followed by a double-quote mark, and a missing or non-numeric field
                    // throws here, outside the try below.
                    int postLabel = System.Convert.ToInt32(name.Split(new char[] { '-' })[1]) - 10000;
                    Label label = new Label()
                    {
                        FontSize = postLabel < 100 ? 5 : 4.5,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 26,
                        Width = 45,
                        Margin = new Thickness(postLabel < 90 ? dotCenterX - 17 : dotCenterX - 16, dotCenterY - 7, 0, 0)
                    };
                    // Only building the content string is guarded; a failure is written to the
                    // console and the label is left empty.
                    try
                    {
                        String labelContent = postLabel.ToString() + "\"";
                        label.Content = labelContent;
                    }
                    catch (Exception mainEx)
                    {
                        Console.WriteLine(mainEx.Message);
                    }
                    // Built the same way as the standard post marker, so
                    // RemoveAllPostHeightMarkers clears both kinds.
                    Canvas postCanvas = new Canvas()
                    {
                        Tag = "POSTMARKER",
                        Opacity = 1,
                        Margin = new Thickness(postLocation.X, postLocation.Y, 0, 0)
                    };
                    postCanvas.Children.Add(ellipse);
                    postCanvas.Children.Add(label);
                    Panel.SetZIndex(postCanvas, 9999999);
                    structure.Children.Add(postCanvas);
                }
            }
        }
        /// <summary>
        /// Removes every "POSTMARKER" canvas from each structure canvas found with the same rules
        /// as CreatePostHeightMarkers. The tag is compared case-sensitively, unlike the "TEMP"
        /// checks in RemoveMarkings.
        /// </summary>
        public void RemoveAllPostHeightMarkers()
        {
            List<Canvas> structures = new List<Canvas>();
            foreach (UIElement child in SitePlan2D.Children)
            {
                if (child is Component2D && ((child as Component2D).Content is Canvas canvas) && canvas.Children.Count > 0)
                {
                    Canvas structure = ((child as Component2D).Content as Canvas);
                    structures.Add(structure);
                }
            }
            foreach (Canvas structure in structures)
            {
                IEnumerable<Canvas> componentsWithPostMarkers = from child in structure.Children.Cast<UIElement>()
                                                                where child is Canvas && ((child as Canvas).Tag?.ToString() == "POSTMARKER")
                                                                select child as Canvas;
                // The query is deferred, so it is copied into a list before removal. Otherwise
                // Children would be changed while the query is still walking it.
                List<Canvas> postMarkerComponents = new List<Canvas>();
                foreach (Canvas canvas in componentsWithPostMarkers)
                {
                    postMarkerComponents.Add(canvas);
                }
                foreach (Canvas removeCanvas in postMarkerComponents)
                {
                    structure.Children.Remove(removeCanvas);
                }
            }
        }

        /// <summary>
        /// Removal comes first because CreatePostHeightMarkers only adds, and a second call without
        /// it would stack duplicate markers.
        /// </summary>
        public void RefreshAllPostHeightMarkers()
        {
            RemoveAllPostHeightMarkers();
            CreatePostHeightMarkers();
        }
        #endregion

        #region Helper Controls methods
        private void ShowPostHeightBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state (null) takes the removal
            // branch.
            if (ShowPostHeightBtn.IsChecked == true)
            {
                CreatePostHeightMarkers();
            }
            else
            {
                RemoveAllPostHeightMarkers();
            }
        }

        /// <summary>
        /// Applies one camera value, chosen by the button's Tag string, from its text box to
        /// SitePlanViewport3D, then calls UpdateInformation. A Tag that matches no case still
        /// reaches UpdateInformation without changing anything.
        /// </summary>
        private void SetCameraBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is string)
            {
                string option = (sender as Button).Tag.ToString();
                switch (option)
                {
                    case "Camera Distance":
                        {
                            // The TryParse result is ignored, so text that does not parse sets 0.
                            // For "abc", CameraDistance becomes 0.
                            double.TryParse(CameraDistanceBox.Text.Trim(), out double cameraDistance);
                            SitePlanViewport3D.CameraDistance = cameraDistance;
                            break;
                        }
                    case "Camera Angle":
                        {
                            double.TryParse(CameraAngleBox.Text.Trim(), out double cameraAngle);
                            SitePlanViewport3D.CameraAngle = cameraAngle;
                            break;
                        }
                    case "Camera Rotation":
                        {
                            double.TryParse(RotationAngleBox.Text.Trim(), out double rotationAngle);
                            SitePlanViewport3D.RotationAngle = rotationAngle;
                            break;
                        }
                    case "Target X":
                        {
                            double.TryParse(TargetXBox.Text.Trim(), out double targetValue);
                            // Point3D is a struct, so a new point is built from the current Target
                            // with only X replaced and then assigned back.
                            Point3D previousValue = SitePlanViewport3D.Target;
                            Point3D newTarget = new Point3D(targetValue, previousValue.Y, previousValue.Z);
                            SitePlanViewport3D.Target = newTarget;
                            break;
                        }
                    case "Target Y":
                        {
                            double.TryParse(TargetYBox.Text.Trim(), out double targetValue);
                            Point3D previousValue = SitePlanViewport3D.Target;
                            Point3D newTarget = new Point3D(previousValue.X, targetValue, previousValue.Z);
                            SitePlanViewport3D.Target = newTarget;
                            break;
                        }
                    case "Target Z":
                        {
                            double.TryParse(TargetZBox.Text.Trim(), out double targetValue);
                            Point3D previousValue = SitePlanViewport3D.Target;
                            Point3D newTarget = new Point3D(previousValue.X, previousValue.Y, targetValue);
                            SitePlanViewport3D.Target = newTarget;
                            break;
                        }
                }
                UpdateInformation();
            }
        }
        private void UpdateBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion 


        #region Canvas DrawingObjects/UIElement Z-Order Methods

        /// <summary>
        /// Moves the object the context menu was opened on to the end of DrawingCanvas.Children,
        /// which draws it above its siblings. Polygons, lines, ellipses and paths are handled in
        /// the same way; other tag types do nothing.
        /// </summary>
        private void SendToFront_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // First() throws InvalidOperationException when _SelectedItems is empty. When the
                // first selected item is not a polygon, nothing is moved.
                bool isPolygon = _SelectedItems.First() is Polygon;
                if (isPolygon)
                {
                    Polygon clickedPolygon = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;
                    Polygon foundPolygon = null;
                    foreach (Object item in DrawingCanvas.Children)
                    {
                        // Tag is compared with ==, which on object is a reference comparison. The
                        // first polygon whose Tag is the same object as the clicked one's is
                        // moved; it may be a different polygon instance.
                        if (item is Polygon && (item as Polygon).Tag == clickedPolygon.Tag)
                        {
                            foundPolygon = item as Polygon;
                            break;
                        }
                    }
                    if (foundPolygon != null)
                    {
                        DrawingCanvas.Children.Remove(foundPolygon);
                        // Remove followed by Insert at Count, taken after the removal, places the
                        // item last, which is the same as Add.
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundPolygon);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
            {
                // Same flow as the polygon branch: the first selected item must be a Line for the
                // move to happen.
                bool isLine = _SelectedItems.First() is Line;
                if (isLine)
                {
                    Line clickedLine = ((sender as MenuItem).Parent as ContextMenu).Tag as Line;
                    Line foundLine = null;
                    foreach (Object item in DrawingCanvas.Children)
                    {
                        // Lines are matched by Tag reference, as with polygons, so lines sharing
                        // one Tag object are told apart only by their order on the canvas.
                        if (item is Line && (item as Line).Tag == clickedLine.Tag)
                        {
                            foundLine = item as Line;
                            break;
                        }
                    }
                    if (foundLine != null)
                    {
                        DrawingCanvas.Children.Remove(foundLine);
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundLine);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                // Ellipses follow the polygon pattern, and the first selected item must itself be
                // an Ellipse.
                bool isEllipse = _SelectedItems.First() is Ellipse;
                if (isEllipse)
                {
                    Ellipse clickedEllipse = ((sender as MenuItem).Parent as ContextMenu).Tag as Ellipse;
                    Ellipse foundEllipse = null;
                    foreach (Object item in DrawingCanvas.Children)
                    {
                        // With several ellipses sharing a Tag object, only the first one in child
                        // order is moved.
                        if (item is Ellipse && (item as Ellipse).Tag == clickedEllipse.Tag)
                        {
                            foundEllipse = item as Ellipse;
                            break;
                        }
                    }
                    if (foundEllipse != null)
                    {
                        DrawingCanvas.Children.Remove(foundEllipse);
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundEllipse);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                // Paths follow the same pattern; the first selected item must be a Path for
                // anything to move.
                bool isPath = _SelectedItems.First() is Path;
                if (isPath)
                {
                    Path clickedPath = ((sender as MenuItem).Parent as ContextMenu).Tag as Path;
                    Path foundPath = null;
                    foreach (Object item in DrawingCanvas.Children)
                    {
                        if (item is Path && (item as Path).Tag == clickedPath.Tag)
                        {
                            foundPath = item as Path;
                            break;
                        }
                    }
                    if (foundPath != null)
                    {
                        DrawingCanvas.Children.Remove(foundPath);
                        // The found path is reinserted at the end, so it is drawn last and covers
                        // every other child of DrawingCanvas.
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundPath);
                    }
                }
            }
        }
        #endregion
    }
}
