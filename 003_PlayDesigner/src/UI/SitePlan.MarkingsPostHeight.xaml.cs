/*
 * Draws and clears temporary drawing aids on the 2D site plan of the SitePlan window. The marking
 * methods walk the structures returned by GetComponent2DFromStructures and call CreateMarkings for
 * each child. They record in _MarkingsShown whether markings are on screen; ShowAllMarkings does
 * nothing while that flag is set, so markings must be removed before they can be drawn again.
 * Removal deletes children whose Tag is TEMP or FOOTING_LABELS from a structure's canvas and from
 * any Component2D nested one level inside it. Post-height markers are separate: each post inside a
 * top-level configuration canvas gets a small canvas tagged POSTMARKER holding a circle and a
 * label read from the post's FileName, and a toolbar toggle adds or removes them. The async
 * variants hand all work back to the UI dispatcher, because WPF elements may only be changed on
 * the thread that owns them.
 */
using Ionic.Zip;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using PlayDesigner.Interfaces;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Markings

        /// <summary>
        /// Draws a plus sign 12 units across, centred on origin, from two 1-unit-thick round-capped
        /// lines. Both lines carry the given tag so removal code can find them; a tag of TEMP, for
        /// example, matches the Line check in RemoveMarkings.
        /// </summary>
        private void CreateCrossInCanvas(Point origin, Canvas canvas, Brush color, string tag)
        {
            var horizontalLine = new Line
            {
                X1 = origin.X - 6, // horizontal coordinates
                Y1 = origin.Y,
                X2 = origin.X + 6,
                Y2 = origin.Y,
                Stroke = color,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Tag = tag
            };
            canvas.Children.Add(horizontalLine);

            var verticalLine = new Line
            {
                X1 = origin.X, // vertical coordinates
                Y1 = origin.Y - 6,
                X2 = origin.X,
                Y2 = origin.Y + 6,
                Stroke = color,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Tag = tag
            };
            canvas.Children.Add(verticalLine);
        }

        /// <summary>
        /// Performs the same removal as RemoveMarkings. Task.Run only moves to a pool thread, which
        /// then blocks on Dispatcher.Invoke while the whole body runs on the UI thread. Awaiting
        /// the returned task therefore completes only after the elements are gone.
        /// </summary>
        public async Task RemoveMarkingsAsync(Component2D component2D)
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Canvas componentCanvas = component2D.Content as Canvas;
                    // Matches are collected first and removed afterwards, because removing from
                    // Children while a foreach enumerates it throws InvalidOperationException.
                    List<UIElement> _childrenToremove = new List<UIElement>();
                    List<UIElement> toremove = new List<UIElement>();

                    if (componentCanvas != null)
                    {
                        foreach (UIElement child in componentCanvas.Children)
                        {
                            // Tag matching is case-insensitive through ToUpper, so "temp" also
                            // counts, and each type's Tag is tested for null before ToString is
                            // called. Of the listed types, only a Canvas may also match on
                            // FOOTING_LABELS.
                            if (child as Ellipse != null && (child as Ellipse).Tag != null && (child as Ellipse).Tag.ToString().ToUpper() == "TEMP" ||
                                child as Line != null && (child as Line).Tag != null && (child as Line).Tag.ToString().ToUpper() == "TEMP" ||
                                child as Polygon != null && (child as Polygon).Tag != null && (child as Polygon).Tag.ToString().ToUpper() == "TEMP" ||
                                child as RoundedCornersPolygon != null && (child as RoundedCornersPolygon).Tag != null && (child as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP" ||
                                child as Canvas != null && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "TEMP" ||
                                child as Canvas != null && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "FOOTING_LABELS" ||
                                child as Label != null && (child as Label).Tag != null && (child as Label).Tag.ToString().ToUpper() == "TEMP" ||
                                child as Path != null && (child as Path).Tag != null && (child as Path).Tag.ToString().ToUpper() == "TEMP" ||
                                child as TextBlock != null && (child as TextBlock).Tag != null && (child as TextBlock).Tag.ToString().ToUpper() == "TEMP")
                            {
                                _childrenToremove.Add(child);
                            }

                            // A Component2D inside the structure is cleaned with the same rule,
                            // but only one level deep; anything nested deeper is left in place.
                            if (child is Component2D)
                            {
                                var component2D2 = child as Component2D;
                                var componentCanvas2 = component2D2.Content as Canvas;
                                List<UIElement> _childrenToremove2 = new List<UIElement>();

                                if (componentCanvas2 != null)
                                {
                                    foreach (UIElement child2 in componentCanvas2.Children)
                                    {
                                        if (child2 as Ellipse != null && (child2 as Ellipse).Tag != null && (child2 as Ellipse).Tag.ToString().ToUpper() == "TEMP" ||
                                            child2 as Line != null && (child2 as Line).Tag != null && (child2 as Line).Tag.ToString().ToUpper() == "TEMP" ||
                                            child2 as Polygon != null && (child2 as Polygon).Tag != null && (child2 as Polygon).Tag.ToString().ToUpper() == "TEMP" ||
                                            child2 as RoundedCornersPolygon != null && (child2 as RoundedCornersPolygon).Tag != null && (child2 as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP" ||
                                            child2 as Canvas != null && (child2 as Canvas).Tag != null && (child2 as Canvas).Tag.ToString().ToUpper() == "TEMP" ||
                                            child2 as Canvas != null && (child2 as Canvas).Tag != null && (child2 as Canvas).Tag.ToString().ToUpper() == "FOOTING_LABELS" ||
                                            child2 as Label != null && (child2 as Label).Tag != null && (child2 as Label).Tag.ToString().ToUpper() == "TEMP" ||
                                            child2 as Path != null && (child2 as Path).Tag != null && (child2 as Path).Tag.ToString().ToUpper() == "TEMP" ||
                                            child2 as TextBlock != null && (child2 as TextBlock).Tag != null && (child2 as TextBlock).Tag.ToString().ToUpper() == "TEMP")
                                        {
                                            _childrenToremove2.Add(child2);
                                        }
                                    }

                                    // This inner removal runs while the outer loop is still
                                    // enumerating componentCanvas.Children. That is allowed
                                    // because only the nested canvas's collection changes.
                                    foreach (UIElement elementToRemove in _childrenToremove2)
                                    {
                                        componentCanvas2.Children.Remove(elementToRemove);
                                    }
                                }
                            }
                        }

                        foreach (UIElement elementToRemove in _childrenToremove)
                        {
                            componentCanvas.Children.Remove(elementToRemove);
                        }
                    }

                    // Independently of the component, top-level Canvas children of SitePlan2D
                    // tagged TEMP are removed too, so every call also clears plan-wide temporary
                    // overlays.
                    foreach (UIElement child in SitePlan2D.Children)
                    {
                        if ((child as Canvas) != null && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "TEMP")
                        {
                            toremove.Add(child);
                        }
                    }

                    foreach (UIElement elementToRemove in _childrenToremove)
                    {
                        componentCanvas.Children.Remove(elementToRemove);
                    }

                    foreach (UIElement elementToRemove in toremove)
                    {
                        SitePlan2D.Children.Remove(elementToRemove);
                    }
                });
            });
        }

        /// <summary>
        /// Synchronous twin of RemoveMarkingsAsync, so it must run on the UI thread, and
        /// component2D must not be null. If component2D's Content is not a Canvas, the component
        /// list stays empty and only the SitePlan2D sweep removes anything.
        /// </summary>
        public void RemoveMarkings(Component2D component2D)
        {
            Canvas componentCanvas = component2D.Content as Canvas;
            List<UIElement> _childrenToremove = new List<UIElement>();
            List<UIElement> toremove = new List<UIElement>();

            if (componentCanvas != null)
            {
                foreach (UIElement child in componentCanvas.Children)
                {
                    if (child as Ellipse != null && (child as Ellipse).Tag != null && (child as Ellipse).Tag.ToString().ToUpper() == "TEMP" ||
                        child as Line != null && (child as Line).Tag != null && (child as Line).Tag.ToString().ToUpper() == "TEMP" ||
                        child as Polygon != null && (child as Polygon).Tag != null && (child as Polygon).Tag.ToString().ToUpper() == "TEMP" ||
                        child as RoundedCornersPolygon != null && (child as RoundedCornersPolygon).Tag != null && (child as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP" ||
                        child as Canvas != null && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "TEMP" ||
                        child as Canvas != null && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "FOOTING_LABELS" ||
                        child as Label != null && (child as Label).Tag != null && (child as Label).Tag.ToString().ToUpper() == "TEMP" ||
                        child as Path != null && (child as Path).Tag != null && (child as Path).Tag.ToString().ToUpper() == "TEMP" ||
                        child as TextBlock != null && (child as TextBlock).Tag != null && (child as TextBlock).Tag.ToString().ToUpper() == "TEMP")
                    {
                        _childrenToremove.Add(child);
                    }

                    // Nested components get the same TEMP and FOOTING_LABELS rule, one level deep
                    // only, each with its own removal list.
                    if (child is Component2D)
                    {
                        var component2D2 = child as Component2D;
                        var componentCanvas2 = component2D2.Content as Canvas;
                        List<UIElement> _childrenToremove2 = new List<UIElement>();

                        if (componentCanvas2 != null)
                        {
                            foreach (UIElement child2 in componentCanvas2.Children)
                            {
                                if (child2 as Ellipse != null && (child2 as Ellipse).Tag != null && (child2 as Ellipse).Tag.ToString().ToUpper() == "TEMP" ||
                                    child2 as Line != null && (child2 as Line).Tag != null && (child2 as Line).Tag.ToString().ToUpper() == "TEMP" ||
                                    child2 as Polygon != null && (child2 as Polygon).Tag != null && (child2 as Polygon).Tag.ToString().ToUpper() == "TEMP" ||
                                    child2 as RoundedCornersPolygon != null && (child2 as RoundedCornersPolygon).Tag != null && (child2 as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP" ||
                                    child2 as Canvas != null && (child2 as Canvas).Tag != null && (child2 as Canvas).Tag.ToString().ToUpper() == "TEMP" ||
                                    child2 as Canvas != null && (child2 as Canvas).Tag != null && (child2 as Canvas).Tag.ToString().ToUpper() == "FOOTING_LABELS" ||
                                    child2 as Label != null && (child2 as Label).Tag != null && (child2 as Label).Tag.ToString().ToUpper() == "TEMP" ||
                                    child2 as Path != null && (child2 as Path).Tag != null && (child2 as Path).Tag.ToString().ToUpper() == "TEMP" ||
                                    child2 as TextBlock != null && (child2 as TextBlock).Tag != null && (child2 as TextBlock).Tag.ToString().ToUpper() == "TEMP")
                                {
                                    _childrenToremove2.Add(child2);
                                }
                            }

                            foreach (UIElement elementToRemove in _childrenToremove2)
                            {
                                componentCanvas2.Children.Remove(elementToRemove);
                            }
                        }
                    }
                }

                foreach (UIElement elementToRemove in _childrenToremove)
                {
                    componentCanvas.Children.Remove(elementToRemove);
                }
            }

            // Plan-level TEMP canvases go into a separate list because they belong to SitePlan2D
            // rather than to the component's canvas.
            foreach (UIElement child in SitePlan2D.Children)
            {
                if ((child as Canvas) != null && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "TEMP")
                {
                    toremove.Add(child);
                }
            }

            foreach (UIElement elementToRemove in _childrenToremove)
            {
                componentCanvas.Children.Remove(elementToRemove);
            }

            foreach (UIElement elementToRemove in toremove)
            {
                SitePlan2D.Children.Remove(elementToRemove);
            }
        }

        /// <summary>
        /// Removes only child Canvases tagged ORIGIN (in any casing) from the component's own
        /// canvas; nested components and SitePlan2D are not searched. RemoveMarkings does not match
        /// an ORIGIN tag, so such canvases survive a markings clear unless this method is called.
        /// </summary>
        public void RemoveOriginMarkings(Component2D component2D)
        {
            Canvas componentCanvas = component2D.Content as Canvas;
            List<UIElement> _childrenToremove = new List<UIElement>();

            if (componentCanvas != null)
            {
                foreach (UIElement child in componentCanvas.Children)
                {
                    var childCanvas = child as Canvas;

                    if (childCanvas != null && childCanvas.Tag != null && childCanvas.Tag.ToString().ToUpper() == "ORIGIN")
                    {
                        _childrenToremove.Add(child);
                    }
                }

                foreach (UIElement elementToRemove in _childrenToremove)
                {
                    componentCanvas.Children.Remove(elementToRemove);
                }
            }
        }

        /// <summary>
        /// Draws markings for every child of every structure once. While _MarkingsShown is true the
        /// call does nothing, so RemoveAllMarkings has to run before markings can be redrawn.
        /// </summary>
        public void ShowAllMarkings()
        {
            if (!_MarkingsShown)
            {
                Dictionary<Component2D, List<Component2D>> component2DList = GetComponent2DFromStructures();

                int index = 0;

                foreach (KeyValuePair<Component2D, List<Component2D>> structure in component2DList)
                {
                    Component2D structure2D = structure.Key;

                    foreach (Component2D child in structure.Value)
                    {
                        // Post families (any Family containing POSTS, or exactly POST INSERTABLE)
                        // are raised to Z index 20000 so they draw above siblings with lower
                        // indexes. Family must be non-null, because ToUpper is called on it.
                        if (child.Family.ToUpper().Contains("POSTS") || child.Family.ToUpper() == "POST INSERTABLE")
                            Panel.SetZIndex(child, 20000);

                        // index is a running count across all structures and is not reset per
                        // structure. With two structures of 3 and 2 children, CreateMarkings
                        // receives 1, 2, 3 and then 4, 5.
                        index++;
                        CreateMarkings(structure2D, child, true, index);
                    }
                }
                
                // The origin point is considered only when a user origin has been set away from
                // (0,0) and its footing records a structure.
                if(_UserOriginPoint != new Point(0,0) && UserOriginFootingPoint != null && UserOriginFootingPoint.Structure2D != null)
                {
                    Component2D structure2D = null;

                    // Only the first Component2D found among SitePlan2D's children is checked. The
                    // origin point is drawn only if that component's Name equals the footing
                    // structure's Name; otherwise nothing is drawn.
                    foreach (var obj in SitePlan2D.Children)
                    {
                        var item = obj as Component2D;

                        if(item != null)
                        {
                            structure2D = item;
                            break;
                        }
                    }
                    
                    if(structure2D != null && structure2D.Name == UserOriginFootingPoint.Structure2D.Name)
                        CreateOriginPoint(structure2D);
                }

                // The flag is set even when the dictionary was empty, so an empty plan also counts
                // as shown.
                _MarkingsShown = true;
            }
        }

        /// <summary>
        /// Dispatcher-wrapped version of ShowAllMarkings, with the same flag guard and index
        /// numbering. It has no origin-point step, so no origin point is drawn by this path.
        /// </summary>
        public async Task ShowAllMarkingsAsync()
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (!_MarkingsShown)
                    {
                        Dictionary<Component2D, List<Component2D>> component2DList = GetComponent2DFromStructures();

                        int index = 0;

                        foreach (KeyValuePair<Component2D, List<Component2D>> structure in component2DList)
                        {
                            Component2D structure2D = structure.Key;

                            foreach (Component2D child in structure.Value)
                            {
                                if (child.Family.ToUpper().Contains("POSTS") || child.Family.ToUpper() == "POST INSERTABLE")
                                    Panel.SetZIndex(child, 20000);

                                index++;
                                CreateMarkings(structure2D, child, true, index);
                            }
                        }

                        _MarkingsShown = true;
                    }
                });
            });
        }

        /// <summary>
        /// Clears markings from every structure and resets _MarkingsShown so ShowAllMarkings can
        /// draw again. RemoveMarkings is called on structure.Key once per child, so calls after the
        /// first find nothing left to remove, and a structure with an empty child list is not
        /// visited.
        /// </summary>
        public void RemoveAllMarkings()
        {
            Dictionary<Component2D, List<Component2D>> component2DList = GetComponent2DFromStructures();
            
            foreach (KeyValuePair<Component2D, List<Component2D>> structure in component2DList)
            {
                foreach (Component2D child in structure.Value)
                {
                    // Posts keep the same Z index of 20000 used when showing, so their raised
                    // drawing order survives the clear.
                    if (child.Family.ToUpper().Contains("POSTS") || child.Family.ToUpper() == "POST INSERTABLE")
                        Panel.SetZIndex(child, 20000);
                    
                    RemoveMarkings(structure.Key);
                }
            }

            _MarkingsShown = false;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it: it returns at its first await.
        /// _MarkingsShown turns false only after every RemoveMarkingsAsync call has completed in
        /// sequence, and an exception thrown inside does not reach the caller.
        /// </summary>
        public async void RemoveAllMarkingsAsync()
        {
            Dictionary<Component2D, List<Component2D>> component2DList = GetComponent2DFromStructures();
            
            foreach (KeyValuePair<Component2D, List<Component2D>> structure in component2DList)
            {
                foreach (Component2D child in structure.Value)
                {
                    if (child.Family.ToUpper().Contains("POSTS") || child.Family.ToUpper() == "POST INSERTABLE")
                        Panel.SetZIndex(child, 20000);

                    await RemoveMarkingsAsync(structure.Key);
                }
            }

            _MarkingsShown = false;
        }
        #endregion

        #region Post Height
        /// <summary>
        /// Adds a height badge over each post in every configuration. A configuration is the
        /// content Canvas of a top-level Component2D on SitePlan2D that has at least one child.
        /// Regular and converted posts are found among that canvas's direct children, and a
        /// POSTMARKER canvas is appended for each one. Calling this again adds a second set of
        /// badges, which is why RefreshAllPostHeightMarkers removes the old ones first.
        /// </summary>
        public void CreatePostHeightMarkers()
        {
            bool foundingrod=false;
            bool FT2_3_4ground_mount = false;
            bool isConversionKit = false;

            List<Canvas> fullConfigList = new List<Canvas>();

            // Only direct Component2D children of SitePlan2D are scanned, and all configurations
            // are gathered before any marker is added.
            foreach (UIElement child in SitePlan2D.Children)
            {
                Component2D child2D = child as Component2D;
                Canvas config = null;

                if (child2D is Component2D && child2D.Content is Canvas && (child2D.Content as Canvas).Children.Count > 0)
                {
                    config = child2D.Content as Canvas;
                    fullConfigList.Add(config);
                }
            }

            foreach (Canvas config in fullConfigList)
            {
                // Regular posts need a Family of exactly POSTS or POST INSERTABLE (any casing),
                // while converted posts need a Family containing POSTS - REVOLUTION. No Family
                // satisfies both tests, so no post is marked twice.
                var posts = from child in config.Children.Cast<UIElement>()
                            where child is Component2D && ((child as Component2D).Family.ToUpper() == "POSTS" || (child as Component2D).Family.ToUpper() == "POST INSERTABLE")
                            select child as Component2D;

                var convertedPosts = from child in config.Children.Cast<UIElement>()
                                     where child is Component2D && (child as Component2D).Family.ToUpper().Contains("POSTS - REVOLUTION")
                                     select child as Component2D;

                // The queries are turned into lists before the loops because each loop adds
                // canvases to config.Children, which the lazy queries read.
                List<Component2D> post_converted = convertedPosts.ToList();
                List<Component2D> post_regular =posts.ToList();

                foreach (Component2D configChild in post_regular)
                {
                    // Both flags are reset for every post, so no value carries over from the
                    // previous post. -SM marks a conversion kit; the F test is case-sensitive and
                    // matches an F anywhere in FileName.
                    if (configChild.FileName.Contains("-SM"))
                        isConversionKit = true;
                    else
                        isConversionKit = false;

                    if (configChild.FileName.Contains("F"))
                        foundingrod = true;
                    else
                        foundingrod = false;

                    Point c2dChild = new Point(configChild.Position.X, configChild.Position.Y);

                    // The 12 by 12 circle is shifted by -6, -6 so its centre sits on the marker
                    // canvas origin, and that canvas is placed at the post's position.
                    int ellipseWidth = Convert.ToInt32(12);
                    int ellipseHeight = Convert.ToInt32(12);
                    int widthOffset = -ellipseWidth / 2;
                    int heightOffset = -ellipseHeight / 2;

                    string fileName = configChild.FileName;

                    Ellipse el = new Ellipse();

                    if (FT2_3_4ground_mount)
                    {
                        el = new Ellipse
                        {
                            Width = ellipseWidth,
                            Height = ellipseHeight,
                            Stroke = isConversionKit ? ColorHelper.GetBrushFromHexString("#FFE0A06F") : (configChild.FileName.Substring(0, 1) == "S" ? Brushes.SkyBlue : Brushes.LightGreen),
                            Fill = isConversionKit ? ColorHelper.GetBrushFromHexString("#FFFFE49A") : (Brushes.White),
                            Margin = new Thickness(widthOffset, heightOffset, 0, 0),
                        };

                        if (foundingrod)
                            el.Stroke = Brushes.Red;
                    }
                    else
                    {
                        // Black outline; a conversion kit is filled pale yellow and any other post
                        // is filled white.
                        el = new Ellipse
                        {
                            Width = ellipseWidth,
                            Height = ellipseHeight,
                            Stroke = Brushes.Black,
                            Fill = isConversionKit ? ColorHelper.GetBrushFromHexString("#FFFFE49A") : (Brushes.White),
                            Margin = new Thickness(widthOffset, heightOffset, 0, 0),
                        };
                    }

                    // FileName must split on '-' into at least six parts whose second and sixth
                    // parts are numeric; otherwise indexing or Convert throws and markers stop at
                    // this post. For example, X-1010-A-B-C-42 gives postHeight 1010 - 1000 = 10,
                    // shown as 10'. For a name that also contains F, postHeightFlag 42 is shown as
                    // 42".
                    List<string> getValues = fileName.Split('-').ToList();

                    int postHeightFlag = Convert.ToInt32(getValues[5]);
                    int postHeight = Convert.ToInt32(getValues[1]) - 1000;

                    // The 45 by 26 label is centred on the post. Its top offset of -6 - 7 = -13 is
                    // half of 26, and its left offset of -6 - 17 = -23 roughly halves 45; F names
                    // use -22 instead. Feet labels use font size 6, and inch labels use 5.5 below
                    // 100 and 5 from 100 up.
                    Label label = new Label
                    {
                        Content = (foundingrod ? postHeightFlag.ToString() + "\"" : postHeight.ToString() + "'"),
                        FontSize = foundingrod ? (postHeightFlag < 100) ? 5.5 : 5 : 6,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 26,
                        Width = 45,
                        Margin = new Thickness(foundingrod ? widthOffset - 16 : widthOffset - 17, heightOffset - 7 , 0, 0)
                    };

                    // The marker canvas is placed by Margin at the post's Position.
                    Canvas can = new Canvas
                    {
                        Opacity = 1,
                        Margin = new Thickness(c2dChild.X, c2dChild.Y, 0, 0),
                        Tag = "POSTMARKER",
                    };

                    can.Children.Add(el);
                    can.Children.Add(label);
                    Panel.SetZIndex(can, 9999999);

                    config.Children.Add(can);
                }

                // Converted posts get the same circle-and-label badge, always labelled in inches.
                foreach (Component2D configChild in post_converted)
                {
                    if (configChild.FileName.Contains("-SM"))
                        isConversionKit = true;
                    else
                        isConversionKit = false;

                    Point c2dChild = new Point(configChild.Position.X, configChild.Position.Y);
                    int ellipseWidth = Convert.ToInt32(12);
                    int ellipseHeight = Convert.ToInt32(12);
                    int widthOffset = -ellipseWidth / 2;
                    int heightOffset = -ellipseHeight / 2;

                    string fileName = configChild.FileName;

                    Ellipse el = new Ellipse();

                    if (FT2_3_4ground_mount)
                    {
                        el = new Ellipse
                        {
                            Width = ellipseWidth,
                            Height = ellipseHeight,
                            Stroke = isConversionKit ? ColorHelper.GetBrushFromHexString("#FFE0A06F") : (Brushes.DarkTurquoise),
                            Fill = isConversionKit ? ColorHelper.GetBrushFromHexString("#FFFFE49A") : (Brushes.White),
                            Margin = new Thickness(widthOffset, heightOffset, 0, 0),
                        };
                    }
                    else
                    {
                        // Black outline and white fill whether or not the post is a conversion
                        // kit.
                        el = new Ellipse
                        {
                            Width = ellipseWidth,
                            Height = ellipseHeight,
                            Stroke = Brushes.Black,
                            Fill = Brushes.White,
                            Margin = new Thickness(widthOffset, heightOffset, 0, 0),
                        };
                    }

                    // Only the second dash-separated part is read here, minus 10000: a part of
                    // 10048 shows as 48". Values below 100 use font size 5, otherwise 4.5, and
                    // values of 90 and up shift left by 22 instead of 23.
                    int postHeightFlag = Convert.ToInt32(fileName.Split('-')[1]) - 10000;

                    Label label = new Label
                    {
                        FontSize = postHeightFlag < 100 ? 5 : 4.5,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 26,
                        Width = 45,
                        Margin = new Thickness(postHeightFlag >= 90 ? widthOffset - 16 : widthOffset - 17, heightOffset - 7, 0, 0)
                    };

                    try
                    {
                        string result = postHeightFlag.ToString() + "\"";
                        label.Content = result;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Canvas can = new Canvas
                    {
                        Tag = "POSTMARKER",
                        Opacity = 1,
                        Margin = new Thickness(c2dChild.X, c2dChild.Y, 0, 0)
                    };

                    can.Children.Add(el);
                    can.Children.Add(label);
                    Panel.SetZIndex(can, 9999999);

                    config.Children.Add(can);
                }
            }
        }

        /// <summary>
        /// Deletes every POSTMARKER canvas from each non-empty top-level configuration canvas,
        /// which is the same set of canvases CreatePostHeightMarkers writes to. Badges placed
        /// anywhere else are not searched.
        /// </summary>
        public void RemoveAllPostHeightMarkers()
        {
            List<Canvas> fullConfigList = new List<Canvas>();

            foreach (UIElement child in SitePlan2D.Children)
            {
                Component2D child2D = child as Component2D;
                Canvas config = null;

                if (child2D is Component2D && child2D.Content is Canvas && (child2D.Content as Canvas).Children.Count > 0)
                {
                    config = child2D.Content as Canvas;
                    fullConfigList.Add(config);
                }
            }

            foreach (Canvas config in fullConfigList)
            {
                // This tag comparison is exact and case-sensitive, unlike the TEMP checks used for
                // markings.
                var res = from child in config.Children.Cast<UIElement>()
                          where child is Canvas && (child as Canvas).Tag.ToString() == "POSTMARKER"
                          select child as Canvas;

                // The lazy query is copied into toremove before anything is removed, because
                // removing while the query enumerates config.Children would throw.
                List<Canvas> toremove = new List<Canvas>();

                foreach (var item in res)
                {
                    toremove.Add(item);
                }

                foreach (var item in toremove)
                {
                    config.Children.Remove(item);
                }
            }
        }

        /// <summary>
        /// Removing first stops the redraw from stacking a second badge set on top of the first.
        /// </summary>
        public void RefreshAllPostHeightMarkers()
        {
            RemoveAllPostHeightMarkers();

            CreatePostHeightMarkers();
        }

        #endregion

        #region Post Height Checked
        /// <summary>
        /// IsChecked is a nullable bool; a null (indeterminate) state is treated as unchecked, so
        /// it removes the markers.
        /// </summary>
        private void ShowPostHeightBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ShowPostHeightBtn.IsChecked.GetValueOrDefault())
            {
                CreatePostHeightMarkers();
            }
            else
            {
                RemoveAllPostHeightMarkers();
            }
        }
        #endregion
    }
}
