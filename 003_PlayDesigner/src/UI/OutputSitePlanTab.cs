/*
 * Shows or hides small height badges on post and deck components in the site plan. The toggle
 * handler walks each top-level Component2D on DesignPanel and works on the components nested in
 * its Canvas content. For those it either clears and redraws post markers or only clears them.
 * Each marker is a Canvas tagged "POSTMARKER" or "DECKMARKER" that holds a shape and a label. It
 * is placed at the component's InsertionPoint inside that component's own content Canvas, and
 * removal finds markers again by that tag. Post labels come from dash-separated parts of FileName,
 * and deck labels come from DesignHeight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    public partial class OutputSitePlanTab : TabItem
    {
        #region Post Height Markers


        /// <summary>
        /// Runs on every click of the post-height toggle and reads the button's new IsChecked state
        /// to decide whether markers are drawn or only removed.
        /// </summary>
        private void TogglePostHeightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Whatever the post toggle's new state, a checked markings toggle is unchecked and
            // ToggleMarkings is run before any post markers are touched.
            if (ToggleMarkingsBtn.IsChecked == true)
            {
                ToggleMarkingsBtn.IsChecked = false;
                ToggleMarkings();
            }

            List<Component2D> postCapsComponents = new List<Component2D>();

            // Only direct children of DesignPanel are scanned here; the components that get badges
            // are the ones nested one level down, inside each of these components' Canvas content.
            IEnumerable<Component2D> component2DEnumerable = from dp_child in DesignPanel.Children.Cast<UIElement>()
                                                             where dp_child is Component2D
                                                             select dp_child as Component2D;

            foreach (Component2D c2d in component2DEnumerable)
            {
                // Components whose Content is not a Canvas have no nested components and are
                // skipped.
                var container = c2d.Content as Canvas;
                if (container == null) continue;

                // Two orderby clauses become OrderBy(Family) then OrderBy(rank). Because
                // Enumerable.OrderBy is stable, the rank decides the order and Family only breaks
                // ties. So "POST CAPS" (-10000) comes first, then the other named families up to
                // "DECKS" (-9995), then every other family at -1 in Family order.
                IEnumerable<Component2D> n_Component2Ds = (from component in container.Children.Cast<UIElement>()
                                                           where component is Component2D
                                                           orderby (component as Component2D).Family
                                                           orderby (component as Component2D).Family.ToString().ToUpper() == "POST CAPS" ? -10000 :
                                                               (component as Component2D).Family.ToString().ToUpper() == "POSTS" ? -9999 :
                                                               (component as Component2D).Family.ToString().ToUpper() == "POST INSERTABLE" ? -9998 :
                                                               (component as Component2D).Family.ToString().ToUpper() == "POSTS - REVOLUTION" ? -9997 :
                                                               (component as Component2D).Family.ToString().ToUpper() == "POSTS - REVOLUTION - NO CAP" ? -9996 :
                                                               (component as Component2D).Family.ToString().ToUpper() == "DECKS" ? -9995 :
                                                               -1

                                                           select component as Component2D);

                List<Component2D> n_Component2Ds_list = n_Component2Ds.ToList();


                // postCapsComponents is replaced for each container rather than added to, so each
                // pass works only on the current container's nested components.
                if (n_Component2Ds_list.Count() > 0)
                {
                    postCapsComponents = n_Component2Ds_list;
                    if (TogglePostHeightBtn.IsChecked == true)
                    {
                        // Existing markers are removed before new ones are created, so repeated
                        // clicks while checked do not stack duplicate badges.
                        RemoveAllPostHeightMarkers(postCapsComponents);
                        CreatePostHeightMarkers(postCapsComponents);

                        var Posts_Only = new List<Component2D>();

                        // Posts are collected into a separate list first, because removing and
                        // re-adding items while enumerating container.Children would throw
                        // InvalidOperationException.
                        foreach (var child in container.Children)
                        {
                            if (child is Component2D &&
                                 ((child as Component2D).Family.ToUpper() == "POSTS"
                                 || (child as Component2D).Family.ToUpper() == "POST INSERTABLE"
                                 || (child as Component2D).Family.ToUpper() == "POSTS - REVOLUTION"
                                 || (child as Component2D).Family.ToUpper() == "POSTS - REVOLUTION - NO CAP"))
                            {
                                var post = child as Component2D;
                                // Posts get ZIndex 99999999, which puts them above other siblings
                                // but still below the marker canvases at 999999999, so the badges
                                // stay on top.
                                Panel.SetZIndex(post, 99999999);
                                Posts_Only.Add(post);
                            }
                        }

                        foreach (var post in Posts_Only)
                        {
                            // Removing and re-adding each post moves it to the end of Children, so
                            // it is drawn after any sibling that has the same ZIndex.
                            container.Children.Remove(post);
                            container.Children.Add(post);
                        }

                    }
                    else
                    {
                        // When unchecked, markers are only removed; post ZIndex values and child
                        // order set by earlier clicks are left as they are.
                        RemoveAllPostHeightMarkers(postCapsComponents);
                    }
                }

            }
        }

        /// <summary>
        /// Draws a badge for each component whose Family is "DECKS" (ignoring case) and whose
        /// FileName is not "---"; each badge is added inside that component's own Canvas.
        /// </summary>
        public void CreateDeckHeightMarkers(List<Component2D> component2Ds)
        {
            IEnumerable<Component2D> r = from Component2D child
                                         in component2Ds.Cast<Component2D>()
                                         where child.FileName.ToUpper()!="---" &&
                                        child.Family.ToUpper()=="DECKS"
                                         select child as Component2D;

            foreach (var n in r)
            {
                CreateDeckHeightMarker(n);
            }
        }

        /// <summary>
        /// Does nothing for null or for any family other than "DECKS"; the Family check is repeated
        /// here because the method is public and can be called directly.
        /// </summary>
        public void CreateDeckHeightMarker(Component2D deck)
        {
            if (deck != null)
            {
                if (deck.Family.ToUpper() == "DECKS")
                {
                    var postPoint = new Point(deck.InsertionPoint.X, deck.InsertionPoint.Y);

                    // Halving the size into negative margins centers the 16x12 rectangle on the
                    // insertion point: left = -8 and top = -6.
                    int width = 16;
                    int height = 12;
                    var left = -width / 2;
                    var top = -height / 2;

                    var shape = new Rectangle()
                    {
                        Width = width,
                        Height = height,
                        Stroke = Brushes.Black,
                        Fill = Brushes.White,
                        Margin = new Thickness(left, top, 0, 0),
                    };

                    // The label box is centered on the same point: its left is -8 - 15 = -23, so
                    // its center is -23 + 45/2 = -0.5, and its top is -6 - 7 = -13, so its center
                    // is -13 + 26/2 = 0.
                    Label numLbl = new Label()
                    {
                        FontSize = 6,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 26,
                        Width = 45,
                        Margin = new Thickness(left - 15, top - 7, 0, 0),
                    };

                    try
                    {
                        // Shows the height with an inch mark, so a DesignHeight of 48 reads 48".
                        // If formatting throws, the catch leaves the label empty and the marker is
                        // still drawn.
                        numLbl.Content = $"{deck.DesignHeight}\"";
                    }
                    catch { }

                    // Content must be a Canvas at this point; unlike in the toggle handler, a null
                    // result is not checked, and the next line would throw.
                    var container = deck.Content as Canvas;
                    container.Opacity = 1;

                    var shapeCanvas = new Canvas();
                    // RemoveDeckHeightMarkings matches this tag with a case-insensitive
                    // comparison.
                    shapeCanvas.Tag = "DECKMARKER";
                    shapeCanvas.Children.Add(shape);
                    shapeCanvas.Children.Add(numLbl);

                    Panel.SetZIndex(shapeCanvas, 999999999);

                    shapeCanvas.Opacity = 1;
                    // The outer Margin moves the marker canvas to the insertion point in the
                    // container's coordinates, and the children's negative margins center the
                    // shapes on it.
                    shapeCanvas.Margin = new Thickness(postPoint.X, postPoint.Y, 0, 0);
                    container.Children.Add(shapeCanvas);
                }
            }
        }

        /// <summary>
        /// Removes "DECKMARKER"-tagged elements of several shape and text types from the
        /// component's Canvas. It also removes every tagged Canvas sitting directly on DesignPanel,
        /// whichever component was passed in.
        /// </summary>
        public void RemoveDeckHeightMarkings(Component2D component2D)
        {
            var container = component2D.Content as Canvas;
            var removables = new List<UIElement>();
            var removables2 = new List<UIElement>();

            if (container != null)
            {
                // Matches are gathered into a list and removed afterwards, because changing
                // Children during this foreach would throw.
                foreach (UIElement ui in container.Children)
                {
                    if (ui is Ellipse && ((Ellipse)ui).Tag != null && ((Ellipse)ui).Tag.ToString().ToUpper() == "DECKMARKER" ||
                        ui is Line && ((Line)ui).Tag != null && ((Line)ui).Tag.ToString().ToUpper() == "DECKMARKER" ||
                        ui is Polygon && ((Polygon)ui).Tag != null && ((Polygon)ui).Tag.ToString().ToUpper() == "DECKMARKER" ||
                        ui is RoundedCornersPolygon && ((RoundedCornersPolygon)ui).Tag != null && ((RoundedCornersPolygon)ui).Tag.ToString().ToUpper() == "DECKMARKER" ||
                        ui is Canvas && ((Canvas)ui).Tag != null && ((Canvas)ui).Tag.ToString().ToUpper() == "DECKMARKER" ||
                        ui is Label && ((Label)ui).Tag != null && ((Label)ui).Tag.ToString().ToUpper() == "DECKMARKER" ||
                        ui is Path && ((Path)ui).Tag != null && ((Path)ui).Tag.ToString().ToUpper() == "DECKMARKER" ||
                        ui is TextBlock && ((TextBlock)ui).Tag != null && ((TextBlock)ui).Tag.ToString().ToUpper() == "DECKMARKER")
                    {
                        removables.Add(ui);
                    }
                }
                foreach (UIElement ui in removables)
                {
                    container.Children.Remove(ui);
                }

            }

            // DesignPanel is searched even when the component's Content is not a Canvas, so
            // markers at the panel level are cleared in every case.
            foreach (UIElement ui in DesignPanel.Children)
            {
                if (ui is Canvas && ((Canvas)ui).Tag != null && ((Canvas)ui).Tag.ToString().ToUpper() == "DECKMARKER")
                {
                    removables2.Add(ui);
                }
            }
            foreach (UIElement ui in removables)
            {
                container.Children.Remove(ui);
            }
            foreach (UIElement ui in removables2)
            {
                DesignPanel.Children.Remove(ui);
            }
        }

        /// <summary>
        /// Calls RemoveDeckHeightMarkings for each component; the DesignPanel search inside it is
        /// repeated on every call.
        /// </summary>
        public void RemoveAllDeckHeightMarkers(List<Component2D> component2Ds)
        {
            foreach (Component2D c in component2Ds)
            {
                RemoveDeckHeightMarkings(c);
            }
        }

        /// <summary>
        /// Handles two independent family groups. "POSTS" and "POST INSERTABLE" read their label
        /// from FileName with a 1000 offset and can be flipped. Any family containing "POSTS -
        /// REVOLUTION" uses a 10000 offset and a smaller font. Null and all other families are
        /// ignored.
        /// </summary>
        public void CreatePostHeightMarker(Component2D post)
        {
            if (post != null)
            {
                if (post.Family.ToUpper() == "POSTS" || post.Family.ToUpper() == "POST INSERTABLE")
                {
                    var postPoint = new Point(post.InsertionPoint.X, post.InsertionPoint.Y);

                    // The 12x12 ellipse is centered with margins of -6, and the label's left of -6
                    // - 17 = -23 and top of -13 center its 45x26 box on the same point.
                    int width = 12;
                    int height = 12;
                    var left = -width / 2;
                    var top = -height / 2;

                    var shape = new Ellipse()
                    {
                        Width = width,
                        Height = height,
                        Stroke = post.Family.ToUpper() == "POST INSERTABLE" ? Brushes.Black : Brushes.Black,
                        Fill = Brushes.White,
                        Margin = new Thickness(left, top, 0, 0),
                    };



                    Label numLbl = new Label()
                    {
                        FontSize = 6,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 26,
                        Width = 45,
                        Margin = new Thickness(left - 17, top - 7, 0, 0),
                    };

                    bool IsFlipped = false;

                    // FileName is split on '-'. For example, "P-1048-S" gives parts [P, 1048, S],
                    // so the label is 1048 - 1000 = 48. If part 2 contains "F", the label becomes
                    // part 5 read as an integer instead, and IsFlipped is set.
                    try
                    {
                        var s = post.FileName;
                        var ss = s.Split('-').ToList();
                        var v = (Convert.ToInt32(ss[1]) - 1000).ToString();
                        if (ss[2].Contains("F"))
                        {
                            // IsFlipped is set before part 5 is parsed. If that parse throws, the
                            // catch leaves the label empty but the outline still turns gray.
                            IsFlipped = true;
                            v = Convert.ToInt32(ss[5]).ToString();
                        }
                        else
                            IsFlipped = false;
                        numLbl.Content = v;
                    }
                    catch
                    {
                    }

                    var container = post.Content as Canvas;
                    container.Opacity = 1;

                    var shapeCanvas = new Canvas();
                    shapeCanvas.Tag = "POSTMARKER";
                    // A gray outline marks flipped posts; all others keep the black stroke set
                    // above.
                    if (IsFlipped)
                        shape.Stroke = Brushes.Gray;
                    shapeCanvas.Children.Add(shape);
                    shapeCanvas.Children.Add(numLbl);

                    Panel.SetZIndex(shapeCanvas, 999999999);

                    shapeCanvas.Opacity = 1;
                    shapeCanvas.Margin = new Thickness(postPoint.X, postPoint.Y, 0, 0);
                    container.Children.Add(shapeCanvas);
                }

                // The Contains test already matches "POSTS - REVOLUTION - NO CAP", so the second
                // condition never changes the result.
                if (post.Family.ToUpper().Contains("POSTS - REVOLUTION") || post.Family.ToUpper() == "POSTS - REVOLUTION - NO CAP")
                {
                    var postPoint = new Point(post.InsertionPoint.X, post.InsertionPoint.Y);

                    int width = 12;
                    int height = 12;
                    var left = -width / 2;
                    var top = -height / 2;

                    var shape = new Ellipse()
                    {
                        Width = width,
                        Height = height,
                        Stroke = Brushes.Black,
                        Fill = Brushes.White,
                        Margin = new Thickness(left, top, 0, 0),
                    };

                    Label numLbl = new Label()
                    {
                        FontSize = 5,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 26,
                        Width = 45,
                        Margin = new Thickness(left - 17, top - 7, 0, 0),
                    };

                    try
                    {
                        // For example, "R-10036" gives 10036 - 10000 = 36. The flip check is not
                        // done here, and a failed parse leaves the label empty.
                        var s = post.FileName;
                        var ss = s.Split('-');
                        var v = (Convert.ToInt32(ss[1]) - 10000).ToString();
                        numLbl.Content = v;
                    }
                    catch
                    {
                    }

                    // Same as for decks: Content must be a Canvas, or the next line throws.
                    var container = post.Content as Canvas;
                    container.Opacity = 1;

                    var shapeCanvas = new Canvas();
                    shapeCanvas.Tag = "POSTMARKER";
                    shapeCanvas.Children.Add(shape);
                    shapeCanvas.Children.Add(numLbl);

                    Panel.SetZIndex(shapeCanvas, 999999999);

                    shapeCanvas.Opacity = 1;
                    shapeCanvas.Margin = new Thickness(postPoint.X, postPoint.Y, 0, 0);
                    container.Children.Add(shapeCanvas);
                }
            }
        }

        /// <summary>
        /// Picks the same four post families that the toggle handler moves to the front, skips
        /// FileName "---", and leaves any other filtering by family to CreatePostHeightMarker.
        /// </summary>
        public void CreatePostHeightMarkers(List<Component2D> component2Ds)
        {
            IEnumerable<Component2D> postCaps = from Component2D child
                                                in component2Ds.Cast<Component2D>()
                                                where child.FileName.ToUpper() != "---" &&
                                               (child.Family.ToUpper() == "POSTS" ||
                                               child.Family.ToUpper() == "POST INSERTABLE" ||
                                               child.Family.ToUpper() == "POSTS - REVOLUTION" ||
                                               child.Family.ToUpper() == "POSTS - REVOLUTION - NO CAP")
                                                select child as Component2D;

            foreach (var postCap in postCaps)
            {
                CreatePostHeightMarker(postCap);
            }
        }

        /// <summary>
        /// Mirrors RemoveDeckHeightMarkings for the "POSTMARKER" tag. Tagged elements inside the
        /// component's Canvas are removed, along with every tagged Canvas directly on DesignPanel.
        /// </summary>
        public void RemovePostHeightMarkings(Component2D component2D)
        {
            var container = component2D.Content as Canvas;
            var removables = new List<UIElement>();
            var removables2 = new List<UIElement>();

            if (container != null)
            {
                // Matches are collected before removal, because Children cannot be changed while
                // it is being enumerated.
                foreach (UIElement ui in container.Children)
                {
                    if (ui is Ellipse && ((Ellipse)ui).Tag != null && ((Ellipse)ui).Tag.ToString().ToUpper() == "POSTMARKER" ||
                        ui is Line && ((Line)ui).Tag != null && ((Line)ui).Tag.ToString().ToUpper() == "POSTMARKER" ||
                        ui is Polygon && ((Polygon)ui).Tag != null && ((Polygon)ui).Tag.ToString().ToUpper() == "POSTMARKER" ||
                        ui is RoundedCornersPolygon && ((RoundedCornersPolygon)ui).Tag != null && ((RoundedCornersPolygon)ui).Tag.ToString().ToUpper() == "POSTMARKER" ||
                        ui is Canvas && ((Canvas)ui).Tag != null && ((Canvas)ui).Tag.ToString().ToUpper() == "POSTMARKER" ||
                        ui is Label && ((Label)ui).Tag != null && ((Label)ui).Tag.ToString().ToUpper() == "POSTMARKER" ||
                        ui is Path && ((Path)ui).Tag != null && ((Path)ui).Tag.ToString().ToUpper() == "POSTMARKER" ||
                        ui is TextBlock && ((TextBlock)ui).Tag != null && ((TextBlock)ui).Tag.ToString().ToUpper() == "POSTMARKER")
                    {
                        removables.Add(ui);
                    }
                }
                foreach (UIElement ui in removables)
                {
                    container.Children.Remove(ui);
                }

            }

            // This panel-level search does not depend on the component passed in, so every call
            // clears all such canvases.
            foreach (UIElement ui in DesignPanel.Children)
            {
                if (ui is Canvas && ((Canvas)ui).Tag != null && ((Canvas)ui).Tag.ToString().ToUpper() == "POSTMARKER")
                {
                    removables2.Add(ui);
                }
            }
            foreach (UIElement ui in removables)
            {
                container.Children.Remove(ui);
            }
            foreach (UIElement ui in removables2)
            {
                DesignPanel.Children.Remove(ui);
            }
        }

        /// <summary>
        /// Called by the toggle handler before drawing and when unchecked; each element of the list
        /// is handed to RemovePostHeightMarkings.
        /// </summary>
        public void RemoveAllPostHeightMarkers(List<Component2D> component2Ds)
        {
            foreach (Component2D c in component2Ds)
            {
                RemovePostHeightMarkings(c);
            }
        }

        #endregion
    }
}
