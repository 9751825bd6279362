/*
 * Loads site components from XAML model files into a WPF 3D viewport and draws helper wirelines
 * over them. The loaders read each file, rewrite the markup, parse it into a Viewport3D, and
 * register the result with MeshManager. Each loader then wraps the model's content in a
 * Component3D that carries the file's named MeshGeometry3D resources and is added to Children.
 * Helper lines are WireLines children told apart only by their Tag string: the draw methods set
 * tags such as TEMP, CROSSHAIR, BOUNDS or a caller-chosen one, and DeleteTempLines and
 * ClearSpecialMarkings later find and remove lines by those tags. Selection state lives in the
 * inherited _selectedComponents, so any method that moves or removes a component must unbox it
 * first and re-box it afterwards to keep the selection outline in place. The remaining members
 * measure components, count collar meshes, recolor or texture the ground plane and turn the
 * directional light.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;

using PlayDesigner.Controls;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

using HelixToolkit.Wpf;
using System.IO;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Several members used here come from CustomSite3DViewport rather than this class:
    /// _selectedComponents, the overload of BoxModel that takes a color, ExtentsModels,
    /// TransformBounds, CameraAngle and RotationAngle.
    /// </summary>
    public class SiteViewport3D : CustomSite3DViewport
    {
        // Private Fields
        private string _ViewName = string.Empty;
        private ViewInformation.CameraEnum _CameraType = ViewInformation.CameraEnum.Perspective;

        // Public Properties
        public string ViewName
        {
            get
            {
                return _ViewName;
            }

            set
            {
                _ViewName = value;
            }
        }
        public ViewInformation.CameraEnum CameraType
        {
            get
            {
                return _CameraType;
            }

            set
            {
                _CameraType = value;
            }
        }

        /// <summary>
        /// Reloads one component from its XAML file. The old instance is removed first, then a new
        /// Component3D with the same id is built the same way as in Load3DComponent, but without
        /// the Mirrored and YOffset checks.
        /// </summary>
        public Rect3D Refresh3DComponent(Component3D component3D, Guid id, string fileName, Matrix3D transformationMatrix)
        {
            // Removes the old visual and, if it was selected, its selection box, so the old and
            // new instances never show together.
            DeleteComponent3D(component3D);

            // Nothing is unioned into this value, so callers get Rect3D.Empty back.
            Rect3D extents = Rect3D.Empty;

            using(StreamReader xamlFile = new StreamReader(fileName))
            {
                // The whole file is read into memory. Every DynamicResource reference is then
                // turned into a StaticResource one, so resource lookups resolve once while
                // XamlReader parses the markup.
                string xamlContent = xamlFile.ReadToEnd();

                //PD1-108 Platform Block shows transparent when selecting that block
                xamlContent = xamlContent.Replace("DynamicResource", "StaticResource");

                xamlFile.Close();
                // The markup's root must be a Viewport3D and its first child a ModelVisual3D. Any
                // other shape makes these casts or the index throw, and the exception leaves the
                // method before anything is added.
                Viewport3D model3D = (Viewport3D)System.Windows.Markup.XamlReader.Parse(xamlContent);

                ModelVisual3D model = (ModelVisual3D)model3D.Children[0];

                // The whole parsed viewport is registered with MeshManager under the file path.
                MeshManager.Instance.AddMesh(fileName, model3D);

                // Only the local parameter is reassigned. The caller's variable still refers to
                // the instance that was just removed, so callers must use the component they find
                // by id in Children afterwards.
                component3D = new Component3D(id);
                component3D.Content = model.Content;
		        component3D.FileName = fileName;

                // The given matrix replaces any transform, so the placement comes entirely from
                // the caller, not from the file.
                component3D.Transform = new MatrixTransform3D(transformationMatrix);

                // Each MeshGeometry3D resource is stored with its resource key as the name;
                // CollarCount and CollarCountR35 later match on those names. A key that is not a
                // string makes the cast throw.
                foreach(DictionaryEntry entry in model3D.Resources)
                {
                    if(entry.Value is MeshGeometry3D)
                    {
                        component3D.Geometry.Add((MeshGeometry3D)entry.Value, (string)entry.Key);
                    }
                }

                // The component becomes visible only here, after its content, transform and
                // geometry names are all set.
                Children.Add(component3D);
            }

            return extents;
        }

        /// <summary>
        /// Loads a component from a XAML file and adds it to Children without removing anything
        /// first. The markup is read as-is apart from the resource rewrite. It also sets Mirrored
        /// and YOffset, and it returns Rect3D.Empty as its extents.
        /// </summary>
        public Rect3D Load3DComponent(Guid id, string fileName, Matrix3D transformationMatrix)
        {
            Rect3D extents = Rect3D.Empty;

            using(StreamReader xamlFile = new StreamReader(fileName))
            {
                string xamlContent = xamlFile.ReadToEnd();

                //PD1-108 Platform Block shows transparent when selecting that block
                xamlContent = xamlContent.Replace("DynamicResource", "StaticResource");

                xamlFile.Close();
                Viewport3D model3D = (Viewport3D)System.Windows.Markup.XamlReader.Parse(xamlContent);

                ModelVisual3D model = (ModelVisual3D)model3D.Children[0];

                MeshManager.Instance.AddMesh(fileName, model3D);

                Component3D component3D = new Component3D(id);
                component3D.Content = model.Content;

                // Both flags are set only when the content is a Model3DGroup whose first child has
                // a Transform3DGroup; otherwise they keep their Component3D defaults.
                if(model.Content is Model3DGroup)
                {
                    Model3DGroup model3Dgroup = model.Content as Model3DGroup;
                    if(model3Dgroup.Children.Count > 0)
                    {
                        if(model3Dgroup.Children[0].Transform is Transform3DGroup)
                        {
                            Transform3DGroup tg3d = model3Dgroup.Children[0].Transform as Transform3DGroup;
                            // Mirrored comes from an exact text match on the raw markup, so a
                            // scale element written with other spacing, attribute order or closing
                            // syntax is not detected.
                            if(xamlContent.Contains("<ScaleTransform3D ScaleX=\"-1\" ScaleY=\"-1\" ScaleZ=\"-1\" />"))
                                component3D.Mirrored = true;
                            // YOffset is the Y translation of the whole composed transform group
                            // of the first child, not of any single transform inside it.
                            component3D.YOffset = tg3d.Value.OffsetY;
                        }
                    }
                }

                component3D.FileName = fileName;

                component3D.Transform = new MatrixTransform3D(transformationMatrix);

                foreach(DictionaryEntry entry in model3D.Resources)
                {
                    if(entry.Value is MeshGeometry3D)
                    {
                        component3D.Geometry.Add((MeshGeometry3D)entry.Value, (string)entry.Key);
                    }
                }

                Children.Add(component3D);
            }

            return extents;
        }

    
        /// <summary>
        /// Same loading path as Load3DComponent, with one extra step: when the markup names any
        /// opacity keyword, the matching groups are moved to the end of their parents before
        /// parsing. The single new component is returned in a list.
        /// </summary>
        public List<Object> LoadSite3DComponent(Guid id, string fileName, Matrix3D transformationMatrix)
        {
            Component3D component3D = new Component3D(id);

            using(var xamlFileStream = new StreamReader(fileName))
            {
                string xamlContent = xamlFileStream.ReadToEnd();
                xamlContent = xamlContent.Replace("DynamicResource", "StaticResource");
                xamlFileStream.Close();

                //PD1-131 check for files containing Opacity elements and move them to the end of the Model3DGroup
                bool hasKeywords = PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords.Any(keyword => xamlContent?.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
                // The keyword test is a plain case-insensitive substring search over the whole
                // text, so a hit anywhere in the file triggers the XML rewrite.
                // ReorderModel3DGroups then moves only groups whose x:Name contains a keyword.
                if(hasKeywords) xamlContent = ReorderModel3DGroups(xamlContent, PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords);

                // From here on xamlContent may be the output of XDocument.ToString, so the
                // Mirrored text match below runs against that output rather than the file's own
                // text.
                Viewport3D model3D = (Viewport3D)System.Windows.Markup.XamlReader.Parse(xamlContent);

                ModelVisual3D model = (ModelVisual3D)model3D.Children[0];
                MeshManager.Instance.AddMesh(fileName, model3D);

                component3D.Content = model.Content;

                if(model.Content is Model3DGroup)
                {
                    Model3DGroup model3Dgroup = model.Content as Model3DGroup;
                    if(model3Dgroup.Children.Count > 0)
                    {
                        if(model3Dgroup.Children[0].Transform is Transform3DGroup)
                        {
                            Transform3DGroup tg3d = model3Dgroup.Children[0].Transform as Transform3DGroup;
                            if(xamlContent.Contains("<ScaleTransform3D ScaleX=\"-1\" ScaleY=\"-1\" ScaleZ=\"-1\" />"))
                                component3D.Mirrored = true;
                            component3D.YOffset = tg3d.Value.OffsetY;
                        }
                    }
                }

                component3D.FileName = fileName;
                component3D.Transform = new MatrixTransform3D(transformationMatrix);

                foreach(DictionaryEntry entry in model3D.Resources)
                {
                    if(entry.Value is MeshGeometry3D)
                    {
                        component3D.Geometry.Add((MeshGeometry3D)entry.Value, (string)entry.Key);
                    }
                }

                Children.Add(component3D);
            }

            // The returned list always holds exactly one element, the component just added to
            // Children.
            List<Object> returnList = new List<Object>
            {
                component3D
            };

            return returnList;
        }

        //PD1-131 move opacities to the end of their parent group so the render order is correct
        public static string ReorderModel3DGroups(string xamlContent, List<string> keywords)
        {
            // Parses the markup as XML and, for every element that directly contains Model3DGroup
            // elements, moves the groups whose x:Name contains any keyword, ignoring case, to the
            // end of that element. It returns the rewritten document as a string.
            XDocument doc = XDocument.Parse(xamlContent);
            XNamespace presentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            XNamespace xamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";

            var allGroups = doc.Descendants(presentationNs + "Model3DGroup");

            // Each parent is visited once, even when it contains several groups. A group with no
            // parent, meaning the document root, is skipped.
            foreach(var parent in allGroups.Where(g => g.Parent != null).Select(g => g.Parent).Distinct())
            {
                var children = parent.Elements(presentationNs + "Model3DGroup").ToList();

                // A group without an x:Name attribute yields a null name, the comparison with 0 is
                // false, and the group stays where it is.
                var matchedGroups = children.Where(group =>
                    keywords.Any(keyword =>
                        ((string)group.Attribute(xamlNs + "Name"))?.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();

                // Remove them from their current position
                foreach(var group in matchedGroups)
                {
                    // All matches are detached first and then appended in their original order.
                    // For example, children A, GlassB, C, GlassD with keyword "glass" become A, C,
                    // GlassB, GlassD.
                    group.Remove();
                }

                // Reinsert them at the end of the parent group
                foreach(var group in matchedGroups)
                {
                    // XElement.Add appends after every existing child of the parent, including
                    // elements that are not Model3DGroup, so moved groups end up last overall.
                    parent.Add(group);
                }
            }

            return doc.ToString();
        }

        /// <summary>
        /// Unions the world-space bounds of every Component3D child whose ID is in the list. With
        /// no matches the result stays Rect3D.Empty.
        /// </summary>
        public Rect3D ExtentsOfComponents(List<Guid> components)
        {
            Rect3D extents = Rect3D.Empty;

            foreach(Visual3D child in Children)
            {
                if(child is Component3D)
                {
                    Component3D component3D = child as Component3D;
                    if(components.Contains(component3D.ID))
                    {
                        // Rect3D is a struct and Union changes extents in place. Each component's
                        // local content bounds are first mapped through its current transform
                        // matrix.
                        extents.Union(TransformBounds(component3D.Content.Bounds, component3D.Transform.Value));
                    }
                }
            }

            return extents;
        }

        /// <summary>
        /// Projects the 3D extents of the given components onto the ground as a 2D rectangle, with
        /// 3D X as 2D X and 3D Z as 2D Y.
        /// </summary>
        private Rect GetExtentsRect(DesignTab dt, List<Guid> components)
        {
            Rect3D extents = dt._quavivanViewport3D.ExtentsOfComponents(components);
            // Location is the minimum corner, not the centre. For example, Location (10, 0, 20)
            // with SizeX 30 and SizeZ 40 gives a rectangle from (10, 20) to (40, 60).
            Point centerPoint = new Point(extents.Location.X, extents.Location.Z);
            Point end = new Point(centerPoint.X + extents.SizeX, centerPoint.Y + extents.SizeZ);
            Rect bbox = new Rect(centerPoint, end);
            return bbox;
        }

        /// <summary>
        /// Replaces a component's transform with the given matrix; a null component is ignored.
        /// </summary>
        public void UpdateComponent(Component3D component3D, Matrix3D transformationMatrix)
        {
            if(component3D != null)
            {
                component3D.Transform = new MatrixTransform3D(transformationMatrix);

                // The selection box is drawn from the component's bounds at the time of boxing, so
                // a selected component is unboxed and boxed again to make the outline follow the
                // move.
                if(_selectedComponents.ContainsKey(component3D))
                {
                    UnboxModel(component3D);
                    BoxModel(component3D);
                }
            }
        }

        /// <summary>
        /// Same as the other overload, but the new transform is built from a parent and a child
        /// matrix.
        /// </summary>
        public void UpdateComponent(Component3D component3D, Matrix3D matrixParent, Matrix3D childMatrix3D)
        {
            if(component3D != null)
            {
                // Under WPF's row-vector convention, points go through matrixParent first and then
                // through childMatrix3D.
                Matrix3D newMatrix3D = Matrix3D.Multiply(matrixParent, childMatrix3D);
                component3D.Transform = new MatrixTransform3D(newMatrix3D);

                if(_selectedComponents.ContainsKey(component3D))
                {
                    UnboxModel(component3D);
                    BoxModel(component3D);
                }
            }
        }

        /// <summary>
        /// Removes a component from the viewport. A null argument does nothing.
        /// </summary>
        public void DeleteComponent3D(Component3D component3D)
        {
            if(component3D == null)
                return;

            // The selection box and the selection entry are cleared before removal, so
            // _selectedComponents never keeps a component that is no longer in Children.
            if(_selectedComponents.ContainsKey(component3D))
            {
                UnboxModel(component3D);
                _selectedComponents.Remove(component3D);
            }

            Children.Remove(component3D);
        }

        /// <summary>
        /// Forwards to the base class so callers of this type reach the base implementation.
        /// </summary>
        public void UnboxModel(ModelVisual3D modelVisual3D)
        {
            base.UnboxModel(modelVisual3D);
        }

        /// <summary>
        /// Boxes a model using the default selection color.
        /// </summary>
        public void BoxModel(ModelVisual3D modelVisual3D)
        {
            BoxModel(modelVisual3D, Colors.DeepSkyBlue);
        }

        /// <summary>
        /// Removes every WireLines child tagged TEMP, CROSSHAIR or BOUNDS, which are the tags set
        /// by DrawBounds2DRect, DrawTargetCrosshairs and DrawBounds. Returns whether anything was
        /// removed.
        /// </summary>
        public bool DeleteTempLines()
        {
            List<WireLines> temp = new List<WireLines>();

            foreach(Visual3D child in Children)
            {
                if(child is Controls.WireLines && (child as WireLines).Tag != null &&
                    ((child as WireLines).Tag.ToString() == "TEMP" ||
                    (child as WireLines).Tag.ToString() == "CROSSHAIR" ||
                    (child as WireLines).Tag.ToString() == "BOUNDS"))
                {
                    temp.Add(child as Controls.WireLines);
                }
            }

            // Matches are collected first and removed afterwards, so Children is not changed while
            // it is being enumerated.
            bool deleted = (temp.Count > 0);

            foreach(WireLines child in temp)
                Children.Remove(child);

            return deleted;
        }

        /// <summary>
        /// Draws three 20-unit segments centred on CC along X, Z and Y, each as its own WireLines
        /// tagged CROSSHAIR. For example, CC (100, 0, 50) gives an X segment from (90, 0, 50) to
        /// (110, 0, 50).
        /// </summary>
        public void DrawTargetCrosshairs(Point3D CC, Color color)
        {
            string tagString = "CROSSHAIR";

            Point3DCollection collCrosshair1 = new Point3DCollection
            {
                new Point3D(CC.X - 10, CC.Y, CC.Z),
                new Point3D(CC.X + 10, CC.Y, CC.Z)
            };

            PlayDesigner.Controls.WireLines CrosshairX = new PlayDesigner.Controls.WireLines
            {
                Lines = collCrosshair1,
                Color = color,
                Thickness = 1.5,
                Tag = tagString
            };

            Children.Add(CrosshairX);

            Point3DCollection collCrosshair2 = new Point3DCollection
            {
                new Point3D(CC.X, CC.Y, CC.Z - 10),
                new Point3D(CC.X, CC.Y, CC.Z + 10)
            };

            PlayDesigner.Controls.WireLines CrosshairZ = new PlayDesigner.Controls.WireLines
            {
                Lines = collCrosshair2,
                Color = color,
                Thickness = 1.5,
                Tag = tagString
            };


            Children.Add(CrosshairZ);

            Point3DCollection collCrosshair3 = new Point3DCollection
            {
                new Point3D(CC.X, CC.Y - 10, CC.Z),
                new Point3D(CC.X, CC.Y + 10, CC.Z)
            };

            PlayDesigner.Controls.WireLines CrosshairY = new PlayDesigner.Controls.WireLines
            {
                Lines = collCrosshair3,
                Color = color,
                Thickness = 1.5,
                Tag = tagString
            };

            Children.Add(CrosshairY);
        }

        /// <summary>
        /// Adds one segment from start to end with the given color, thickness and tag. The tag
        /// decides which of the clearing methods will later remove it.
        /// </summary>
        public void CreateWireline(Point3D start, Point3D end, Color color, double strokeThickness, string tagString)
        {
            Point3DCollection collWireline = new Point3DCollection
            {
                new Point3D(start.X, start.Y, start.Z),
                new Point3D(end.X, end.Y, end.Z)
            };

            PlayDesigner.Controls.WireLines mark = new PlayDesigner.Controls.WireLines
            {
                Lines = collWireline,
                Color = color,
                Thickness = strokeThickness,
                Tag = tagString
            };

            Children.Add(mark);
        }

        /// <summary>
        /// Adds prebuilt lines under one tag. Each line's existing Tag is overwritten, and lines
        /// with no points are not added.
        /// </summary>
        public void CreateWirelines(List<WireLines> lines, string tagString)
        {
            // Create all of the child mod visuals within the viewport3d
            foreach(WireLines wireline in lines)
            {
                wireline.Tag = tagString;
                if(wireline.Lines.Count > 0)
                    Children.Add(wireline);
            }
        }

        /// <summary>
        /// Turns 2D lines into black ground-level segments of thickness 1.5, one WireLines per
        /// line.
        /// </summary>
        public void CreateWirelines(List<Line> lines, string tagString)
        {
            // Create all of the child mod visuals within the viewport3d
            foreach(Line line in lines)
            {
                // 2D X maps to 3D X and 2D Y to 3D Z, with height 0. For example, a line from (5,
                // 8) to (20, 8) becomes (5, 0, 8) to (20, 0, 8).
                Point3DCollection collMarker = new Point3DCollection()
                {
                    new Point3D(line.X1, 0, line.Y1),
                    new Point3D(line.X2, 0, line.Y2)
                };

                PlayDesigner.Controls.WireLines mark = new PlayDesigner.Controls.WireLines
                {
                    Lines = collMarker,
                    Color = Colors.Black,
                    Thickness = 1.5,
                    Tag = tagString
                };

                Children.Add(mark);
            }
        }

        /// <summary>
        /// Model extents grown by 72 inches on every side of the ground (X and Z); the height is
        /// left as it is. Empty when there are no models.
        /// </summary>
        public Rect3D ExtentsWithOffset
        {
            get
            {
                Rect3D extents = ExtentsModels;
                if (extents.IsEmpty)
                    return extents;

                // For example, extents at X 0, Z 0 with SizeX 100 and SizeZ 50 become X -72, Z -72
                // with SizeX 244 and SizeZ 194.
                double offset = 72.0;
                return new Rect3D(extents.X - offset, extents.Y, extents.Z - offset,
                    extents.SizeX + 2 * offset, extents.SizeY, extents.SizeZ + 2 * offset);
            }
        }

        /// <summary>
        /// Removes the marking lines drawn with the given tag (EXTENTS, DRAWINGCANVAS, USEZONE,
        /// UNDERLAY3D); "ALL" removes the lines of all four. Lines with other tags stay.
        /// </summary>
        public void ClearSpecialMarkings(string tagString)
        {
            // These are the tags that "ALL" clears.
            string[] markings = { "EXTENTS", "DRAWINGCANVAS", "USEZONE", "UNDERLAY3D" };
            List<WireLines> temp = new List<WireLines>();

            foreach (Visual3D child in Children)
            {
                if (child is WireLines && (child as WireLines).Tag != null)
                {
                    string tag = (child as WireLines).Tag.ToString();
                    // Any tag equal to the argument is removed even when it is not one of the
                    // four, so passing "TEMP" removes TEMP lines too. With "ALL", lines tagged
                    // literally "ALL" are removed as well.
                    if (tag == tagString || (tagString == "ALL" && markings.Contains(tag)))
                        temp.Add(child as WireLines);
                }
            }

            foreach (WireLines child in temp)
                Children.Remove(child);
        }

        /// <summary>
        /// Lines of a path that sits in a component's canvas, placed where the component puts
        /// them on the site canvas. 2D X maps to X and Y to Z, on the ground at y = 0.
        /// </summary>
        public List<WireLines> CreateLinesFromPath(Component2D component, System.Windows.Shapes.Path path, Color color, double strokeThickness)
        {
            GeneralTransform toSite;
            // When the path is laid out inside the component's parent, TransformToAncestor
            // includes every transform between the path and that parent.
            if (component.Parent is Visual site && site.IsAncestorOf(path))
            {
                toSite = path.TransformToAncestor(site);
            }
            else
            {
                // Not laid out yet: the component's own transform, then its place on the canvas.
                double left = Canvas.GetLeft(component);
                double top = Canvas.GetTop(component);
                TransformGroup group = new TransformGroup();
                // TransformGroup applies its children in order, so the render transform acts first
                // and the canvas offset second. A Left or Top that was never set is NaN and counts
                // as 0.
                group.Children.Add(component.RenderTransform);
                group.Children.Add(new TranslateTransform(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top));
                toSite = group;
            }

            // The lines returned here have no Tag and are not added to Children. A caller can add
            // them with CreateWirelines, which also sets the tag.
            return CreateLinesFromGeometry(path.Data, toSite, color, strokeThickness);
        }

        /// <summary>
        /// Lines of a path whose geometry is local to it; the margin's left and top place it on the
        /// canvas. 2D X maps to X and Y to Z, on the ground at y = 0.
        /// </summary>
        public List<WireLines> CreateLinesFromPath(Thickness margin, System.Windows.Shapes.Path path, Color color, double strokeThickness)
        {
            return CreateLinesFromGeometry(path.Data, new TranslateTransform(margin.Left, margin.Top), color, strokeThickness);
        }

        /// <summary>
        /// Converts a 2D geometry into ground-level line pairs, one WireLines per figure. Points
        /// are mapped through toSite and then 2D (x, y) becomes 3D (x, 0, y). A null geometry gives
        /// an empty list.
        /// </summary>
        private static List<WireLines> CreateLinesFromGeometry(Geometry geometry, GeneralTransform toSite, Color color, double strokeThickness)
        {
            List<WireLines> lines = new List<WireLines>();
            if (geometry == null)
                return lines;

            // Arcs and curves are flattened to straight segments; one WireLines per figure.
            foreach (PathFigure figure in geometry.GetFlattenedPathGeometry().Figures)
            {
                Point3DCollection points = new Point3DCollection();
                Point start = toSite.Transform(figure.StartPoint);
                Point last = start;

                foreach (PathSegment segment in figure.Segments)
                {
                    // After flattening, only PolyLineSegment and LineSegment are read; any other
                    // segment type contributes no points.
                    IEnumerable<Point> segmentPoints = segment is PolyLineSegment
                        ? (segment as PolyLineSegment).Points
                        : segment is LineSegment ? new[] { (segment as LineSegment).Point } : Enumerable.Empty<Point>();

                    foreach (Point pt in segmentPoints)
                    {
                        Point next = toSite.Transform(pt);
                        // Points are added two per segment, start then end, the same pairing
                        // CreateBox uses. For example, start (0, 0) with polyline points (10, 0),
                        // (10, 5), (0, 5) gives three pairs, (0,0)-(10,0), (10,0)-(10,5) and
                        // (10,5)-(0,5), which is six points so far.
                        points.Add(new Point3D(last.X, 0, last.Y));
                        points.Add(new Point3D(next.X, 0, next.Y));
                        last = next;
                    }
                }

                // A closed figure gets a final segment back to its start unless it already ends
                // there. In the example above this adds (0,5)-(0,0), for eight points in all.
                if (figure.IsClosed && last != start)
                {
                    points.Add(new Point3D(last.X, 0, last.Y));
                    points.Add(new Point3D(start.X, 0, start.Y));
                }

                // A figure that produced no segments is dropped rather than returned as an empty
                // WireLines.
                if (points.Count > 0)
                    lines.Add(new WireLines { Lines = points, Color = color, Thickness = strokeThickness });
            }

            return lines;
        }

        /// <summary>
        /// Adds an arbitrary visual to the viewport with no tag or selection handling.
        /// </summary>
        public void CreateModelVisual3D(ModelVisual3D model)
        {
            Children.Add(model);
        }

        /// <summary>
        /// Shifts a visual on the ground plane: xOffset goes to 3D X and yOffset to 3D Z. Y is
        /// never changed.
        /// </summary>
        public static void MoveObject(Visual3D visualObject, double xOffset, double yOffset)
        {
            // Check if there's already a Transform3DGroup, create one if necessary
            Transform3DGroup transformGroup = visualObject.Transform as Transform3DGroup;
            if(transformGroup != null)
            {
                bool translateFoundX = false;
                bool translateFoundZ = false;
                // Look for the existing translate transform
                foreach(Transform3D transform in transformGroup.Children)
                {
                    TranslateTransform3D translate = transform as TranslateTransform3D;
                    // The first TranslateTransform3D in the group takes both offsets, because both
                    // flags are set on that first hit; any later translates are left unchanged.
                    if(translate != null)
                    {
                        // Update the offsets
                        if(!translateFoundX)
                        {
                            translate.OffsetX += xOffset;
                            translateFoundX = true;
                        }
                        if(!translateFoundZ)
                        {
                            translate.OffsetZ += yOffset;
                            translateFoundZ = true;
                        }
                    }
                }
                
                // When the group has no translate at all, both flags are still false, so two
                // separate translates are appended, one for X and one for Z.
                if(!translateFoundX)
                {
                    // No translate transform found, create and add one
                    TranslateTransform3D newTranslate = new TranslateTransform3D(xOffset, 0, 0);
                    transformGroup.Children.Add(newTranslate);
                }
                if(!translateFoundZ)
                {
                    // No translate transform found, create and add one
                    TranslateTransform3D newTranslate = new TranslateTransform3D(0, 0, yOffset);
                    transformGroup.Children.Add(newTranslate);
                }
            }
            else
            {
                // No transform group, create and set one
                Transform3DGroup newTransformGroup = new Transform3DGroup();
                // Any transform that is not a Transform3DGroup, such as the MatrixTransform3D the
                // loaders set, is replaced by this group, and the previous placement is not kept.
                newTransformGroup.Children.Add(new TranslateTransform3D(xOffset, 0, yOffset));
                visualObject.Transform = newTransformGroup;
            }
        }

        /// <summary>
        /// Draws a 12-edge wireframe box around the bounds, tagged BOUNDS so DeleteTempLines
        /// removes it.
        /// </summary>
        public void DrawBounds(Rect3D bounds, Color color)
        {
            // The integer goes to CreateBox as the line thickness: 2 normally, and 0 when the
            // color is Transparent.
            int colorEncoding = 2;
            if(color == Colors.Transparent)
                colorEncoding = 0;

            Controls.WireLines lineBox = CreateBox(bounds, colorEncoding, color);
            lineBox.Tag = "BOUNDS";

            Children.Add(lineBox);
        }

        /// <summary>
        /// Draws a rectangle of four TEMP-tagged segments, each a different color, centred on CC in
        /// the vertical XY plane and then turned about the Y axis through CC.
        /// </summary>
        public void DrawBounds2DRect(Point3D CC, Rect bounds)
        {
            double XBoundsOffset = 0;
            double YBoundsOffset = 0;

            // Above 5, the height grows by CameraAngle times 5, rounded; for example, an angle of
            // 12 adds 60. The width offset stays 0.
            if(CameraAngle > 5)
            {
                YBoundsOffset = Math.Round(CameraAngle * 5.0, 0);
            }

            double RectWidth = bounds.Width + XBoundsOffset;
            double RectHeight = bounds.Height + YBoundsOffset;
            // The sign of RotationAngle is dropped. For example, 30 or -30 both give a turn of
            // -120 degrees about Y.
            double Angle = RotationAngle;

            //Rotate the Lines before placing them
            RotateTransform3D RotateCollar = new RotateTransform3D(
               new AxisAngleRotation3D(new Vector3D(0, 1, 0), Math.Abs(Angle) * -1 - 90), CC);

            // Bottom edge from left to right at CC.Y minus half the height; the following three
            // segments are the right, top and left edges.
            PlayDesigner.Controls.WireLines lines0 = new PlayDesigner.Controls.WireLines
            {
                Lines = new Point3DCollection() { new Point3D(CC.X - RectWidth / 2.0, CC.Y - RectHeight / 2.0, CC.Z), new Point3D(CC.X + RectWidth / 2.0, CC.Y - RectHeight / 2.0, CC.Z) },
                Color = Colors.Green,
                Thickness = 1.5,
                Tag = "TEMP"
            };

            // Add the new Wireline
            lines0.Transform = RotateCollar;
            // All four sides share the one RotateTransform3D instance, so they turn as a single
            // rectangle.
            Children.Add(lines0);

            PlayDesigner.Controls.WireLines lines1 = new PlayDesigner.Controls.WireLines
            {
                Lines = new Point3DCollection() { new Point3D(CC.X + RectWidth / 2.0, CC.Y - RectHeight / 2.0, CC.Z), new Point3D(CC.X + RectWidth / 2.0, CC.Y + RectHeight / 2.0, CC.Z) },
                Color = Colors.Cyan,
                Thickness = 1.5,
                Tag = "TEMP"
            };

            lines1.Transform = RotateCollar;
            Children.Add(lines1);

            PlayDesigner.Controls.WireLines lines2 = new PlayDesigner.Controls.WireLines
            {
                Lines = new Point3DCollection() { new Point3D(CC.X - RectWidth / 2.0, CC.Y + RectHeight / 2.0, CC.Z), new Point3D(CC.X + RectWidth / 2.0, CC.Y + RectHeight / 2.0, CC.Z) },
                Color = Colors.Violet,
                Thickness = 1.5,
                Tag = "TEMP"
            };

            lines2.Transform = RotateCollar;
            Children.Add(lines2);

            PlayDesigner.Controls.WireLines lines3 = new PlayDesigner.Controls.WireLines
            {
                Lines = new Point3DCollection() { new Point3D(CC.X - RectWidth / 2.0, CC.Y + RectHeight / 2.0, CC.Z), new Point3D(CC.X - RectWidth / 2.0, CC.Y - RectHeight / 2.0, CC.Z) },
                Color = Colors.Orange,
                Thickness = 1.5,
                Tag = "TEMP"
            };

            lines3.Transform = RotateCollar;
            Children.Add(lines3);
        }

        /// <summary>
        /// Builds a wireframe box as 24 points forming 12 segments: four bottom edges, four top
        /// edges and four verticals.
        /// </summary>
        private static WireLines CreateBox(Rect3D bounds, int thickness, Color BoxColor)
        {
            Point3DCollection points = new Point3DCollection();
            // The bottom edges never sit below y = 0.01. A box whose Y is 0 or negative draws its
            // bottom at 0.01 while its top stays at Y plus SizeY.
            points.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z));

            // The top edges use Y plus SizeY without clamping.
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));

            // Verticals join each bottom corner to the top corner directly above it, starting at
            // the same clamped height as the bottom edges.
            points.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));

            points.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));

            points.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));

            points.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));

            WireLines boundingBox = new WireLines();
            boundingBox.Lines = points;
            boundingBox.Color = BoxColor;
            // The int is widened to double; with 0 the box has zero thickness.
            boundingBox.Thickness = thickness;

            return boundingBox;
        }
        #region collar count
        /// <summary>
        /// Counts collar meshes across components, treating overlapping collar boxes as one.
        /// Returns 0 when the viewport has no children.
        /// </summary>
        public int CollarCount
        {
            get
            {
                if(this.Children.Count > 0)
                {
                    List<Rect3D> collarList = new List<Rect3D>();
                    Dictionary<Rect3D, string> newRecord = new Dictionary<Rect3D, string>();
                    for(int j = 0; j < Children.Count; j++)
                    {
                        if(Children[j] is Component3D)
                        {
                            Component3D component3D = Children[j] as Component3D;
                            // The DesignTab is looked up for each component. When none is found,
                            // no component is skipped by product type.
                            DesignTab _dt = Utilities.Utilities.FindParent<DesignTab>(this);
                            if(_dt != null)
                            {
                                Component2D pc = DesignTabFunctions.GetComponent2DFromID(_dt, component3D.ID);
                                // For freestanding and swing products every component is skipped,
                                // and for fitness equipment every component whose family is not
                                // traverses is skipped, so these products count only what passes
                                // the test.
                                if(_dt.KCD_Data.ProductType.ToUpper() == "FREESTANDING"
                                    || _dt.KCD_Data.ProductType.ToUpper() == "SWINGS"
                                    || (_dt.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT" && pc.Family.ToUpper() != "TRAVERSES"))
                                    continue;
                            }

                            foreach(KeyValuePair<MeshGeometry3D, string> geometryPair in component3D.Geometry)
                            {
                                // A mesh counts when its resource key, in upper case, starts with
                                // COLLAR_; the keys come from the loaders' resource loops.
                                if(geometryPair.Value.ToUpper().StartsWith("COLLAR_"))
                                {
                                    MeshGeometry3D modelMesh = geometryPair.Key;
                                    // Each mesh's local bounds are mapped into world space through
                                    // its component's transform before comparison.
                                    Rect3D modelBounds = component3D.Transform.TransformBounds(modelMesh.Bounds);

                                    if(!newRecord.ContainsKey(modelBounds))
                                        newRecord.Add(modelBounds, geometryPair.Value);

                                    collarList.Add(modelBounds);
                                }
                            }
                        }
                    }

                    // Greedy merge: each remaining box removes every later box that intersects it,
                    // and the result depends on order. For boxes A, B, C where A meets B and B
                    // meets C but A does not meet C, B goes when j = 0 and C survives, giving 2.
                    for(int j = 0; j < collarList.Count; j++)
                    {
                        Rect3D check0 = collarList[j];
                        for(int k = collarList.Count - 1; k > j; k--)
                        {
                            if(check0.IntersectsWith(collarList[k]))
                            {
                                collarList.RemoveAt(k);
                            }
                        }
                    }
                    return collarList.Count;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Same counting and overlap merge as CollarCount, but for meshes whose key starts with
        /// KCR35_.
        /// </summary>
        public int CollarCountR35
        {
            get
            {
                if(this.Children.Count > 0)
                {
                    List<Rect3D> collarList = new List<Rect3D>();
                    Dictionary<Rect3D, string> newRecord = new Dictionary<Rect3D, string>();
                    for(int j = 0; j < Children.Count; j++)
                    {
                        if(Children[j] is Component3D)
                        {
                            Component3D component3D = Children[j] as Component3D;
                            DesignTab _dt = Utilities.Utilities.FindParent<DesignTab>(this);
                            if(_dt != null)
                            {
                                Component2D pc = DesignTabFunctions.GetComponent2DFromID(_dt, component3D.ID);
                                if(_dt.KCD_Data.ProductType.ToUpper() == "FREESTANDING"
                                    || _dt.KCD_Data.ProductType.ToUpper() == "SWINGS"
                                    || (_dt.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT" && pc.Family.ToUpper() != "TRAVERSES"))
                                    continue;
                            }

                            foreach(KeyValuePair<MeshGeometry3D, string> geometryPair in component3D.Geometry)
                            {
                                if(geometryPair.Value.ToUpper().StartsWith("KCR35_"))
                                {
                                    MeshGeometry3D modelMesh = geometryPair.Key;
                                    Rect3D modelBounds = component3D.Transform.TransformBounds(modelMesh.Bounds);

                                    if(!newRecord.ContainsKey(modelBounds))
                                        newRecord.Add(modelBounds, geometryPair.Value);

                                    collarList.Add(modelBounds);
                                }
                            }
                        }
                    }

                    for(int j = 0; j < collarList.Count; j++)
                    {
                        Rect3D check0 = collarList[j];
                        for(int k = collarList.Count - 1; k > j; k--)
                        {
                            if(check0.IntersectsWith(collarList[k]))
                            {
                                collarList.RemoveAt(k);
                            }
                        }
                    }
                    return collarList.Count;
                }
                else return 0;
            }
        }
        #endregion

        #region site export options
        /// <summary>
        /// Gives every GroundPlane child a solid diffuse material of the given color.
        /// </summary>
        public void ColorGroundPlane(Color color)
        {
            for(int i = 0; i < Children.Count; i++)
            {
                if(Children[i] is GroundPlane)
                {
                    try
                    {
                        GroundPlane gPlane = Children[i] as GroundPlane;
                        SolidColorBrush brush = new SolidColorBrush(color);
                        (gPlane.Content as GeometryModel3D).Material = new DiffuseMaterial(brush);
                    }
                    catch(Exception)
                    { } //the straight model would throw an exception because it doesnt have the required data

                    // The loop keeps going after a match, so every ground plane is recolored, not
                    // only the first.
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns the first GroundPlane child, or null when there is none.
        /// </summary>
        public GroundPlane GetGroundPlane()
        {
            for(int i = 0; i < Children.Count; i++)
            {
                if(Children[i] is GroundPlane)
                {
                    try
                    {
                        return Children[i] as GroundPlane;
                    }
                    catch(Exception)
                    { return null; } //the straight model would throw an exception because it doesnt have the required data
                }
            }
            return null;
        }

        /// <summary>
        /// Tiles an image over every GroundPlane child. The file path is TexturePath and
        /// textureName joined with no separator, and it must be absolute to form the Uri.
        /// </summary>
        public void TextureGroundPlane(string TexturePath, string textureName)
        {
            string textureFullPath = string.Empty;
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is GroundPlane)
                {
                    try
                    {
                        GroundPlane gPlane = Children[i] as GroundPlane;
                        double Xsize = gPlane.Content.Bounds.SizeX;
                        double Zsize = gPlane.Content.Bounds.SizeZ;

                        DiffuseMaterial imageMaterial = new DiffuseMaterial();
                        ImageBrush imageBrush = new ImageBrush();

                        // string.Format with no arguments returns textureName as it is, unless it
                        // contains braces.
                        textureFullPath = TexturePath + string.Format(textureName);
                        if (File.Exists(textureFullPath))
                        {
                            imageBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(textureFullPath, UriKind.Absolute));
                            imageBrush.TileMode = TileMode.Tile;
                            int tile = 100;
                            // Each tile covers 100 units of the plane. For example, a plane 1000
                            // units wide gives a relative width of 0.1, so the image repeats 10
                            // times across X.
                            imageBrush.Viewport = new Rect(0.0, 0.0, 1.0 / (Xsize / tile), 1.0 / (Zsize / tile));
                            imageBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                            imageMaterial.Brush = imageBrush;
                            (gPlane.Content as GeometryModel3D).Material = imageMaterial;
                        }
                        else
                        {
                            // A missing file leaves that plane's material unchanged and shows the
                            // full path to the user.
                            MessageBox.Show(string.Format("Path Error: {0}", textureFullPath));
                        }
                    }
                    catch (Exception)
                    { } //the straight model would throw an exception because it doesnt have the required data

                    continue;
                }
            }
        }

        /// <summary>
        /// Turns the directional light by shifting one component of its direction by 10, with the
        /// direction name matched case-insensitively. The method expects Children[0] to hold the
        /// ambient light and Children[1] the directional light; the casts throw if those first two
        /// children are not ModelVisual3D.
        /// </summary>
        public void MoveDirectionalLight(string direction)
        {
            AmbientLight AL = (((ModelVisual3D)Children[0]).Content) as AmbientLight;
            DirectionalLight DL = (((ModelVisual3D)Children[1]).Content) as DirectionalLight;
            Vector3D dLDirection = DL.Direction;

            // UP subtracts 10 from Y and DOWN adds 10; LEFT adds 10 to X and RIGHT subtracts 10.
            // Any other string leaves the light as it is.
            switch(direction.ToUpper())
            {
                // For example, (0, -10, 0) becomes (0, -20, 0). The vector is not normalized, so
                // each step of 10 turns the light less as the vector grows longer.
                case "UP":
                    {
                        double x = dLDirection.X;
                        double y = dLDirection.Y - 10;
                        double z = dLDirection.Z;
                        Vector3D v1 = new Vector3D(x, y, z);
                        DL.Direction = v1;
                        break;
                    }
                case "DOWN":
                    {
                        double x = dLDirection.X;
                        double y = dLDirection.Y + 10;
                        double z = dLDirection.Z;
                        Vector3D v1 = new Vector3D(x, y, z);
                        DL.Direction = v1;
                        break;
                    }
                case "LEFT":
                    {
                        double x = dLDirection.X + 10;
                        double y = dLDirection.Y;
                        double z = dLDirection.Z;
                        Vector3D v1 = new Vector3D(x, y, z);
                        DL.Direction = v1;
                        break;
                    }
                case "RIGHT":
                    {
                        double x = dLDirection.X - 10;
                        double y = dLDirection.Y;
                        double z = dLDirection.Z;
                        Vector3D v1 = new Vector3D(x, y, z);
                        DL.Direction = v1;
                        break;
                    }
            }
        }
        #endregion



    }
}
