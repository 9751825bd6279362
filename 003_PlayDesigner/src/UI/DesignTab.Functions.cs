/*
 * Static helpers for the design tab that build mesh normals and texture coordinates, apply colours
 * to 3D model trees, tally and collect the colours the placed components use, pick a standard
 * attachment file and refresh pricing. The texture methods map each triangle onto a plane chosen
 * from its face normal or from its first corner, scaled by the mesh's bounding box. The
 * colour-count methods share state on the DesignTab: UpdateColorCounts replaces the
 * ColorableItem_Powdercoat and ColorableItem_PlayTuff dictionaries, then
 * UpdateColorCountsByComponent adds to them for each component, so it relies on those dictionaries
 * already existing. The server path and colour lookups read the PDU and ColorManager instances.
 */
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Computes smooth per-vertex normals and one texture coordinate per vertex in a single
        /// pass over the triangles. Indices are read in threes, so a count that is not a multiple
        /// of three makes the last partial triangle index past the list. Every index must be below
        /// positions.Count.
        /// </summary>
        private static (Vector3DCollection, PointCollection) GenerateNormalsAndTextureCoordinates3(List<int> triangleIndices, List<Point3D> positions)
        {
            // Both arrays are sized to the positions, so a vertex that no triangle uses keeps a
            // zero normal and a (0,0) texture coordinate.
            var normals = new Vector3D[positions.Count];
            var textureCoordinates = new Point[positions.Count];


            // Calculate the bounding box of the sculpture
            var boundingBox = CalculateBoundingBox(positions);
            Vector3D normal, triNormal;
            for (int i = 0; i < triangleIndices.Count; i += 3)
            {
                int i1 = triangleIndices[i];
                int i2 = triangleIndices[i + 1];
                int i3 = triangleIndices[i + 2];


                // These two hold the edges from the first corner to the other two, and their cross
                // product is the face normal. Its direction follows the winding order, so swapping
                // two indices of a triangle flips it.
                normal = positions[i2] - positions[i1];
                triNormal = positions[i3] - positions[i1];
                var crossProduct = Vector3D.CrossProduct(normal, triNormal);
                // A degenerate triangle with collinear corners gives a zero cross product.
                // That vector is left at zero, so it adds nothing to the normals of its vertices.
                if (crossProduct.LengthSquared > 0) crossProduct.Normalize();
                // Each face normal is added unweighted to its three corners, so a vertex shared by
                // four faces gets the sum of four unit vectors, which is normalised after the
                // loop. A vertex that no triangle but degenerate ones uses keeps a zero vector.
                normals[i1] += crossProduct;
                normals[i2] += crossProduct;
                normals[i3] += crossProduct;

                // Calculate the texture coordinate for the vertex
                var u0 = 0.0;
                var v0 = 0.0;
                var u1 = 0.0;
                var v1 = 0.0;
                var u2 = 0.0;
                var v2 = 0.0;

                // Rounding to two places lets nearly axis-aligned faces take the axis branches.
                // For example, (0.999, 0.004, 0) rounds to (1, 0, 0) and is treated as X-facing. A
                // degenerate triangle's zero vector rounds to (0, 0, 0), matches no axis test and
                // falls through to the oblique branch.
                var nX = Math.Round(crossProduct.X, 2);
                var nY = Math.Round(crossProduct.Y, 2);
                var nZ = Math.Round(crossProduct.Z, 2);

                // X-facing faces project onto the Y/Z plane, and Y-facing faces onto the X/Z
                // plane.
                if ((nX == 1 || nX == -1) && nY == 0 && nZ == 0)
                {
                    // The V axis is offset by boundingBox.Y but scaled by SizeZ, so the result
                    // spans 0..1 only when that Y origin matches the Z minimum. U runs 0..1 across
                    // the Y extent, e.g. Y=3 in a box from 1 with SizeY 4 gives u=0.5.
                    u0 = (positions[i1].Y - boundingBox.Y) / boundingBox.SizeY;
                    u1 = (positions[i2].Y - boundingBox.Y) / boundingBox.SizeY;
                    u2 = (positions[i3].Y - boundingBox.Y) / boundingBox.SizeY;
                    v0 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                    v1 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                    v2 = (positions[i3].Z - boundingBox.Y) / boundingBox.SizeZ;
                }
                else if (nX == 0 && (nY == 1 || nY == -1) && nZ == 0)
                {
                    // Y-facing faces use X for U and Z for V, with the same V offset as the
                    // X-facing case.
                    u0 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                    u1 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                    u2 = (positions[i3].X - boundingBox.X) / boundingBox.SizeX;
                    v0 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                    v1 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                    v2 = (positions[i3].Z - boundingBox.Y) / boundingBox.SizeZ;
                }
                else if (nX == 0 && nY == 0 && (nZ == 1 || nZ == -1))
                {
                    // Z-facing faces take U from X and V from the average of Y and Z. For example,
                    // Y=2 and Z=4 give 3 before the bounding-box offset and scale.
                    u0 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                    u1 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                    u2 = (positions[i3].X - boundingBox.X) / boundingBox.SizeX;
                    var yFactor = 0.5;
                    var zFactor = 0.5;
                    v0 = ((yFactor * positions[i1].Y) + (zFactor * positions[i1].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    v1 = ((yFactor * positions[i2].Y) + (zFactor * positions[i2].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    v2 = ((yFactor * positions[i3].Y) + (zFactor * positions[i3].Z) - boundingBox.Y) / boundingBox.SizeZ;
                }
                else
                {
                    // Oblique normals are sorted by the sign pattern of their components. X
                    // selects the X/Z projection and false selects the blended Y/Z one.
                    var X = false;

                    // Ceiling turns any positive component into 1. A component between -1 and 0
                    // becomes negative zero, which compares equal to 0, and only an exact -1 stays
                    // -1.
                    var nXO = (nX != 0) ? Math.Ceiling(nX) : 0;
                    var nYO = (nY != 0) ? Math.Ceiling(nY) : 0;
                    var nZO = (nZ != 0) ? Math.Ceiling(nZ) : 0;
                    // The tests run in order and the last one that matches wins, so the test that
                    // sets false can be overridden by the X-facing test below it.
                    if (nXO == 0 && (nYO == 1 || nYO == -1) && nZO == 0) X = true;
                    if (nXO == 0 && (nYO == 1 || nYO == -1) && nZO == 1) X = true;
                    if (nXO == 0 && (nYO == 1 || nYO == -1) && nZO == -1) X = true;
                    if (nXO == 0 && nYO == 0 && (nZO == 1 || nZO == -1)) X = false;
                    if ((nXO == 1 || nXO == -1) && nYO == 0 && nZO == 0) X = true;

                    // For example, a normal of (-0.6, 0.8, 0) gives signs (0, 1, 0) and matches
                    // the first test, so it uses X/Z. (0.6, 0.8, 0) gives (1, 1, 0), matches none,
                    // and keeps the blended mapping.
                    if (X)
                    {
                        // Each triangle that takes the X/Z path writes its rounded normal and sign
                        // pattern to the console.
                        Console.WriteLine(String.Format("{0}({1}), {2}({3}), {4}({5})", Math.Round(crossProduct.X, 2), nXO, Math.Round(crossProduct.Y, 2), nYO, Math.Round(crossProduct.Z, 2), nZO));

                        // Same projection as the Y-facing branch above.
                        u0 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i3].X - boundingBox.X) / boundingBox.SizeX;
                        v0 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = (positions[i3].Z - boundingBox.Y) / boundingBox.SizeZ;
                    }
                    else
                    {
                        // Same blended mapping as the Z-facing branch above.
                        u0 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i3].X - boundingBox.X) / boundingBox.SizeX;

                        var yFactor = 0.5;
                        var zFactor = 0.5;
                        v0 = ((yFactor * positions[i1].Y) + (zFactor * positions[i1].Z) - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = ((yFactor * positions[i2].Y) + (zFactor * positions[i2].Z) - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = ((yFactor * positions[i3].Y) + (zFactor * positions[i3].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    }
                }
                // Coordinates are stored per vertex, not per triangle corner. A vertex shared by
                // triangles that chose different projections keeps the values of whichever
                // triangle comes last in the index list.
                textureCoordinates[i1] = new Point(u0, v0);
                textureCoordinates[i2] = new Point(u1, v1);
                textureCoordinates[i3] = new Point(u2, v2);

            }

            // Turns the summed face normals into unit vectors. Zero sums are skipped, because
            // normalising them would give NaN components.
            for (int i = 0; i < normals.Length; i++)
            {
                if (normals[i].LengthSquared > 0) normals[i].Normalize();
            }

            // Both collections hold one entry per position, in position order, matching how a
            // MeshGeometry3D pairs them with its Positions.
            return (new Vector3DCollection(normals), new PointCollection(textureCoordinates));
        }

        /// <summary>
        /// Appends three points for every triangle, so the result has one entry per index rather
        /// than per position. A vertex shared by several triangles appears once for each of them.
        /// </summary>
        private static PointCollection GenerateTextureCoordinates(List<int> triangleIndices, List<Point3D> positions, Vector3DCollection normals)
        {
            var textureCoordinates = new PointCollection();

            // Calculate the bounding box of the sculpture
            var boundingBox = CalculateBoundingBox(positions);

            for (int i = 0; i < triangleIndices.Count; i += 3)
            {
                int i1 = triangleIndices[i];
                int i2 = triangleIndices[i + 1];
                int i3 = triangleIndices[i + 2];

                // Calculate the texture coordinate for the vertex

                //x,z mapping
                double dx = 0.5;
                double dz = 0.5;
                // The branch for the whole triangle is chosen from the first corner's position
                // inside the box, not from a normal. U of 1 means that corner sits at the box's
                // far X edge, and V of 0 means its Z equals the box's Y origin.
                var u = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                var v = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                var nX = Math.Round(u, 2);
                var nZ = Math.Round(v, 2);

                // x,z mapping
                if ((nX == 1 || nX == -1) && nZ == 0)
                {
                    // Because dx and dz are both 0.5, V reduces to (Z minus the box's Y origin)
                    // divided by SizeZ, and U uses the mean of X and Z. For example, X=2 and Z=4
                    // with both origins 0 and SizeZ 8 give u=(1+2)/8=0.375 and v=(2+2)/8=0.5.
                    var u0 = ((dx * positions[i1].X) + (dz * positions[i1].Z) - boundingBox.X) / boundingBox.SizeZ;
                    var v0 = ((dx * positions[i1].Z) + (dz * positions[i1].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u0, v0));
                    var u1 = ((dx * positions[i2].X) + (dz * positions[i2].Z) - boundingBox.X) / boundingBox.SizeZ;
                    var v1 = ((dx * positions[i2].Z) + (dz * positions[i2].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u1, v1));
                    var u2 = ((dx * positions[i3].X) + (dz * positions[i3].Z) - boundingBox.X) / boundingBox.SizeZ;
                    var v2 = ((dx * positions[i3].Z) + (dz * positions[i3].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u2, v2));
                }
                else if (nX == 0 && (nZ == 1 || nZ == -1))
                {
                    // Uses the same formulas as the previous branch.
                    var u0 = ((dx * positions[i1].X) + (dz * positions[i1].Z) - boundingBox.X) / boundingBox.SizeZ;
                    var v0 = ((dx * positions[i1].Z) + (dz * positions[i1].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u0, v0));
                    var u1 = ((dx * positions[i2].X) + (dz * positions[i2].Z) - boundingBox.X) / boundingBox.SizeZ;
                    var v1 = ((dx * positions[i2].Z) + (dz * positions[i2].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u1, v1));
                    var u2 = ((dx * positions[i3].X) + (dz * positions[i3].Z) - boundingBox.X) / boundingBox.SizeZ;
                    var v2 = ((dx * positions[i3].Z) + (dz * positions[i3].Z) - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u2, v2));
                }
                else
                {
                    // Every other triangle gets a plain X/Z projection, scaled by SizeX and SizeZ.
                    // A mesh with zero extent on an axis makes these double divisions give
                    // infinity or NaN.
                    var u0 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                    var v0 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u0, v0));
                    var u1 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                    var v1 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u1, v1));
                    var u2 = (positions[i3].X - boundingBox.X) / boundingBox.SizeX;
                    var v2 = (positions[i3].Z - boundingBox.Y) / boundingBox.SizeZ;
                    textureCoordinates.Add(new Point(u2, v2));
                }

            }

            return textureCoordinates;
        }
        /// <summary>
        /// Walks the model tree depth first and colours every GeometryModel3D at any depth.
        /// Children that are neither a group nor a geometry model, such as lights, are skipped.
        /// </summary>
        public static void ColorGroup(DesignTab dt, Component3D component3D, Model3DGroup group, string prefix, Color color)
        {
            foreach (var child in group.Children)
            {
                if (child is Model3DGroup)
                {
                    ColorGroup(dt, component3D, child as Model3DGroup, prefix, color);
                }
                else if (child is GeometryModel3D)
                {
                    // The server path is chosen for each geometry model from the user settings,
                    // compared without regard to case. An ADMINISTRATOR with library AUTO gets
                    // Dev_ServerPath. INTERNAL or SOLD with AUTO gets Internal_ServerPath, so
                    // "Sold" with "auto" picks the internal path. Every other combination keeps
                    // Rep_ServerPath.
                    var meshFileServerPath = PDU.Instance.Rep_ServerPath;
                    if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        meshFileServerPath = PDU.Instance.Dev_ServerPath;
                    }
                    else
                    {
                        if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        {
                            meshFileServerPath = PDU.Instance.Internal_ServerPath;
                        }
                    }
                    // The type test above ensures this cast is not null. The component's file name
                    // is passed along with the prefix and colour.
                    ColorGeometry(dt, meshFileServerPath, child as GeometryModel3D, component3D.FileName, prefix, color);
                }
            }
        }
        /// <summary>
        /// Follows the same recursive walk and server path choice as ColorGroup, but hands each
        /// geometry model to ColorPreviewGeometry instead.
        /// </summary>
        public static void ColorPreviewGroup(DesignTab dt, Component3D component3D, Model3DGroup group, string prefix, Color color)
        {
            foreach (var child in group.Children)
            {
                if (child is Model3DGroup)
                {
                    ColorPreviewGroup(dt, component3D, child as Model3DGroup, prefix, color);
                }
                else if (child is GeometryModel3D)
                {
                    var meshFileServerPath = PDU.Instance.Rep_ServerPath;
                    if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        meshFileServerPath = PDU.Instance.Dev_ServerPath;
                    }
                    else
                    {
                        if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        {
                            meshFileServerPath = PDU.Instance.Internal_ServerPath;
                        }
                    }

                    ColorPreviewGeometry(dt, meshFileServerPath, child as GeometryModel3D, component3D.FileName, prefix, color);
                }
            }
        }

        /// <summary>
        /// For each entry in the component's Geometry dictionary, passes the whole content tree to
        /// ColorSelectGroup in gray at the given opacity. A null component does nothing.
        /// </summary>
        private static void ChangeOpacity(Component3D component3d, double opacitySetting)
        {
            if (component3d != null)
            {
                foreach (var c2d in component3d.Geometry)
                {
                    ColorSelectGroup(component3d, component3d.Content as Model3DGroup, c2d.Value, Colors.Gray, opacitySetting);
                }
            }
        }

        /// <summary>
        /// Adds one component's colours to the design tab's per-material dictionaries, which are
        /// keyed by colour name. Explicit overrides are counted first, then the default scheme
        /// colours for mesh prefixes that no counted override already covers. Because the key is
        /// the colour name, two prefixes using the same colour produce a single entry, and the
        /// first item stored for that colour keeps it.
        /// </summary>
        public static void UpdateColorCountsByComponent(DesignTab dt, Component3D component3D)
        {
            var componentData = GetComponent2DFromID(dt, component3D.ID);

            //count explicit overrides
            List<string> prefixes = new List<string>();
            // These lists record the colour names this call adds during the default pass,
            // separately for each material.
            List<string> powderCoatCatAdded = new List<string>();
            List<string> playTuffCatAdded = new List<string>();
            if (componentData.ColorOverrides.Count > 0)
            {
                foreach (var overd in componentData.ColorOverrides)
                {
                    var prefix = overd.Key;
                    var CI = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                    if (CI != null)
                    {
                        if (CI.Material.ToUpper() == "POWDERCOAT")
                        {
                            // An override whose colour is already present adds nothing and does
                            // not record its prefix. The default pass then depends on
                            // HasOverrideForPrefix to skip that prefix.
                            if (!dt.ColorableItem_Powdercoat.ContainsKey(overd.Value))
                            {
                                dt.ColorableItem_Powdercoat.Add(overd.Value, CI);
                                if (!prefixes.Contains(CI.Prefix))
                                {
                                    // Sets Filename on the item returned by ColorManager, tagging
                                    // it with the component that first added the colour.
                                    CI.Filename = componentData.FileName;
                                    prefixes.Add(CI.Prefix);
                                }
                            }
                        }
                        // The material is tested twice, so an item whose material is neither
                        // POWDERCOAT nor PLAYTUFF is not counted.
                        if (CI.Material.ToUpper() == "PLAYTUFF")
                        {
                            if (!dt.ColorableItem_PlayTuff.ContainsKey(overd.Value))
                            {
                                dt.ColorableItem_PlayTuff.Add(overd.Value, CI);
                                if (!prefixes.Contains(CI.Prefix))
                                {
                                    CI.Filename = componentData.FileName;
                                    prefixes.Add(CI.Prefix);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each override with an unknown prefix shows its own modal message box,
                        // and counting goes on with the next override.
                        var ColorOverrideMessage = overd.Key;
                        MessageBox.Show(String.Format("Invalid Color Override for the prefix: {0}.\n", ColorOverrideMessage));
                    }
                }

            }
            //count default colors

            List<string> MeshList = GetMeshListForComponent(component3D);

            foreach (var MeshName in MeshList)
            {
                // Meshes whose names yield no prefix are ignored, and so are prefixes already
                // recorded from overrides.
                var prefix = ColorManager.Instance.GetPrefixFromMeshName(MeshName);
                if (prefix != null && !prefixes.Contains(prefix))
                {
                    var CI = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                    var y = "";
                    // Takes the colour name of the first scheme entry for this prefix. When the
                    // scheme has no such entry, y stays empty and that empty name becomes the key.
                    foreach (ColorSetting colorScheme in dt.KCD_Data.ColorScheme)
                    {
                        if (((ColorableItem)colorScheme).Prefix == prefix)
                        {
                            y = colorScheme.ColorName;
                            break;
                        }
                    }

                    if (CI.Material.ToUpper() == "POWDERCOAT")
                    {
                        // Skips colours already present, prefixes that have an override on this
                        // component, and colours this call has already added.
                        if (!dt.ColorableItem_Powdercoat.ContainsKey(y) && !componentData.HasOverrideForPrefix(prefix) && !powderCoatCatAdded.Contains(y))
                        {
                            CI.Filename = componentData.FileName;
                            dt.ColorableItem_Powdercoat.Add(y, CI);
                            powderCoatCatAdded.Add(y);
                        }
                    }

                    if (CI.Material.ToUpper() == "PLAYTUFF")
                    {
                        if (!dt.ColorableItem_PlayTuff.ContainsKey(y) && !componentData.HasOverrideForPrefix(prefix) && !playTuffCatAdded.Contains(y))
                        {
                            CI.Filename = componentData.FileName;
                            dt.ColorableItem_PlayTuff.Add(y, CI);
                            playTuffCatAdded.Add(y);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds both colour dictionaries from scratch for every Component2D on the design panel
        /// that has a matching 3D component. Timing is measured and printed only when TimeTest is
        /// set.
        /// </summary>
        public static void UpdateColorCounts(DesignTab dt)
        {
            Stopwatch stopwatch = new Stopwatch();
            if (TimeTest)
            {
                stopwatch.Start();
            }
            // Fresh dictionaries are needed because UpdateColorCountsByComponent only adds to
            // them, so counts from an earlier run would otherwise remain.
            dt.ColorableItem_Powdercoat = new Dictionary<string, ColorableItem>();
            dt.ColorableItem_PlayTuff = new Dictionary<string, ColorableItem>();
            // Panel children that are not Component2D are ignored, and a 2D component with no 3D
            // counterpart is skipped.
            var components = dt.DesignPanel.Children;
            foreach (var component in components)
            {
                var component2D = component as Component2D;
                if (component2D != null)
                {
                    var component3D = GetComponent3DFromID(dt, component2D.ID);
                    if (component3D != null) UpdateColorCountsByComponent(dt, component3D);
                }
            }
            if (TimeTest)
            {
                stopwatch.Stop();
                double seconds = Math.Round(stopwatch.Elapsed.TotalSeconds, 2);
                Console.WriteLine($"UpdateColorCounts completed in {seconds} seconds");
            }
        }
        /// <summary>
        /// Builds a colour map for each placed component that has a 3D model, keyed by the 2D
        /// component's ID. The elapsed time is always measured but printed only in Dev mode.
        /// </summary>
        public static void GetColorsForDesignTab(DesignTab dt)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            Dictionary<Guid, Dictionary<string, (string ColorName, string ColorCategory)>> ColorsByComponent
                = new Dictionary<Guid, Dictionary<string, (string, string)>>();
            var components = dt.DesignPanel.Children;
            foreach (var component in components)
            {
                var component2D = component as Component2D;
                if (component2D != null)
                {
                    var component3D = GetComponent3DFromID(dt, component2D.ID);
                    if (component3D != null)
                    {
                        var Colors = GetColorsByComponent(dt, component2D, component3D);
                        // When two panel children share an ID, the first one's colours are kept.
                        if (!ColorsByComponent.ContainsKey(component2D.ID)) ColorsByComponent.Add(component2D.ID, Colors);
                    }
                }
            }
            stopwatch.Stop();
            double seconds = Math.Round(stopwatch.Elapsed.TotalSeconds, 2);
            if (PDU.Instance.Dev) Console.WriteLine($"UpdateColorCounts completed in {seconds} seconds");
        }
        /// <summary>
        /// Works like GetColorsForDesignTab but keeps only components of the requested family and
        /// returns the map. Matching ignores case.
        /// </summary>
        public static Dictionary<Guid, Dictionary<string, (string ColorName, string ColorCategory)>> GetColorsForDesignTabByFamily(DesignTab dt, string Family, bool allowPartialFamilyName)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            Dictionary<Guid, Dictionary<string, (string ColorName, string ColorCategory)>> ColorsByComponent
                = new Dictionary<Guid, Dictionary<string, (string, string)>>();
            var components = dt.DesignPanel.Children;
            foreach (var component in components)
            {

                var component2D = component as Component2D;
                if (component2D != null)
                {
                    // For example, with Family "slide", a component family of "Tube Slide" passes
                    // only when allowPartialFamilyName is true, while "SLIDE" passes either way.
                    if (!allowPartialFamilyName && component2D.Family.ToUpper() != Family.ToUpper())
                    {
                        continue;
                    }
                    if (allowPartialFamilyName && !component2D.Family.ToUpper().Contains(Family.ToUpper()))
                    {
                        continue;
                    }
                    var component3D = GetComponent3DFromID(dt, component2D.ID);
                    if (component3D != null)
                    {
                        var Colors = GetColorsByComponent(dt, component2D, component3D);
                        if (!ColorsByComponent.ContainsKey(component2D.ID)) ColorsByComponent.Add(component2D.ID, Colors);
                    }
                }
            }
            stopwatch.Stop();
            double seconds = Math.Round(stopwatch.Elapsed.TotalSeconds, 2);
            if (PDU.Instance.Dev) Console.WriteLine($"UpdateColorCounts completed in {seconds} seconds");
            return ColorsByComponent;
        }
        /// <summary>
        /// Maps each colourable mesh prefix of the component to its scheme colour name and that
        /// colour's category. Prefixes with no scheme entry are left out, and several meshes with
        /// the same prefix produce one entry.
        /// </summary>
        public static Dictionary<string, (string ColorName, string ColorCategory)> GetColorsByComponent(DesignTab dt, Component2D component2D, Component3D component3D)
        {
            Dictionary<string, (string ColorName, string ColorCategory)> ColorsByPrefix = new Dictionary<string, (string, string)>();
            var MeshList = GetMeshListForComponent(component3D);
            foreach (var MeshName in MeshList)
            {
                var prefix = ColorManager.Instance.GetPrefixFromMeshName(MeshName);
                if (prefix != null)
                {
                    var CI = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                    string Name = string.Empty;
                    string Cat = string.Empty;
                    foreach (ColorSetting colorSetting in dt.KCD_Data.ColorScheme)
                    {
                        if (((ColorableItem)colorSetting).Prefix == prefix)
                        {
                            Name = colorSetting.ColorName;
                            // The category is filled only when the material and colour name both
                            // appear in MaterialColorDictionary. Otherwise it stays empty while
                            // the name is still recorded.
                            if (ColorManager.Instance.MaterialColorDictionary.ContainsKey(CI.Material) && ColorManager.Instance.MaterialColorDictionary[CI.Material].ContainsKey(Name)) Cat = ColorManager.Instance.MaterialColorDictionary[CI.Material][Name].Category;
                            break;
                        }
                    }
                    if (Name != string.Empty)
                    {
                        if (!ColorsByPrefix.ContainsKey(prefix)) ColorsByPrefix.Add(prefix, (Name, Cat));
                    }
                }
            }
            return ColorsByPrefix;
        }
        /// <summary>
        /// Returns the file name of the first catalogue entry that fits the design's system type,
        /// is allowed by the component and carries a standard-compatible theme. It returns an empty
        /// string when nothing fits or when any exception occurs, which is logged to the console.
        /// </summary>
        public static string GetStandardAttachmentFromAllowedAtachments(DesignTab dt, Component2D component)
        {
            string Filename = string.Empty;
            try
            {
                // Sets the passed component's AttachmentType to "Standard" before the search, so
                // the theme tests below see that value, and it stays on the component afterwards.
                component.AttachmentType = "Standard";
                //do not parse the theme dictionary
                var themeDictionaries = PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.CategoryDictionary.Where(cat => !cat.Key.Contains("Theme"));
                foreach (var themeDictionary in themeDictionaries)
                {
                    var dict = themeDictionary.Value;
                    foreach (var component_id in dict)
                    {
                        //filter for SystemType

                        bool systemTypeOk = false;
                        // An entry fits when its system type equals the design's or is "All". RH5
                        // designs also accept R5 entries, and RH3 designs accept R35 entries.
                        if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].SystemType == dt.KCD_Data.SystemType || PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].SystemType == "All") systemTypeOk = true;
                        // The else belongs to this if, so the RH3 test runs only when the RH5 test
                        // fails.
                        if (dt.KCD_Data.SystemType == "RH5" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].SystemType == "R5") systemTypeOk = true;
                        else
                        {
                            if (dt.KCD_Data.SystemType == "RH3" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].SystemType == "R35") systemTypeOk = true;
                        }
                        // The category key must also be one of the component's allowed
                        // attachments.
                        if (systemTypeOk && component.AllowedAttachments.Contains(themeDictionary.Key))
                        {
                            bool AllowStandardGateMatch = false;
                            if (component.AttachmentType == "Standard" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme == "None")
                                AllowStandardGateMatch = true;
                            if (component.AttachmentType == "Standard" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme == "Standard")
                                AllowStandardGateMatch = true;
                            if (component.AttachmentType == "None" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme == "None")
                                AllowStandardGateMatch = true;
                            if (component.AttachmentType == "None" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme == "Standard")
                                AllowStandardGateMatch = true;
                            //get Standard-Standard file out first
                            if (AllowStandardGateMatch && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme != "None" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme != "Standard")
                            {
                                continue;
                            }
                            // With AttachmentType "Standard", entries themed "None", "Standard",
                            // "Any" or "Custom" pass this check, and any other theme is skipped.
                            if (!AllowStandardGateMatch && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme != "Any" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme != "Custom" && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].Theme != component.AttachmentType)
                            {
                                continue;
                            }
                            // Returns on the first match, so the result depends on the enumeration
                            // order of the category dictionary and its entries.
                            Filename = PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[component_id].FileName;
                            return Filename;
                        }
                    }
                }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }

            return Filename;
        }
        /// <summary>
        /// Appends every Component3D in the viewport to dt.model3DList. The list is not cleared
        /// here, so a second call adds the same models again.
        /// </summary>
        public static void Fill3DList(DesignTab dt)
        {
            foreach (var itm in dt._quavivanViewport3D.Children)
            {
                if (itm is Data_Structures.Component3D)
                {
                    try
                    {
                        var c3d = (itm as Data_Structures.Component3D);
                        dt.model3DList.Add(c3d);
                    }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Reloads pricing from SQL only when pricing is shown and the caller asks for a database
        /// load. Otherwise it does nothing.
        /// </summary>
        public static void RefreshPricing(MainWindow mw, bool LoadPricingFromDatabase)
        {
            if (PDU.Instance.ShowPricing)
            {
                if (LoadPricingFromDatabase) mw.RefreshSQLPricing();

            }
        }
    }
}
