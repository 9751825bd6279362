/*
 * Recolors the 3D components of a design tab. It reaches them through their 2D counterparts on the
 * design panel, which share the same ID. The attachment and scheme methods gather 2D components,
 * map them to 3D ones by ID and hand the list to a scheme-based recolor. The prefix methods turn a
 * color name, or a per-component override, into a Color for one prefix and pass it on for
 * group-level coloring. ColorGeometry does the per-mesh work: for a mesh whose name starts with
 * the prefix it edits a clone of its MaterialGroup (diffuse brush, configured opacity overrides,
 * specular settings, emissive removal) and assigns the clone back at the end. Failures are caught
 * per component or per mesh and reported to the console or a message box instead of being thrown.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using static GraphicsHelper.Converter;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Finds each design-panel child that is an attachment Component2D with the given ID, maps
        /// the matches to their 3D components and recolors them with the tab's current color
        /// scheme. If nothing matches, or no match has a 3D counterpart, nothing is recolored.
        /// </summary>
        public static void RecolorSpecificAttachment(DesignTab dt, Guid attID)
        {
            // The query is deferred, so Count() and ToList() below each scan the panel children
            // again; if several children share the ID, all of them are kept.
            var comp2DList = (from comp in dt.DesignPanel.Children.Cast<UIElement>() where comp is Component2D && (comp as Component2D).IsAttachment && (comp as Component2D).ID == attID select comp as Component2D);
            if (comp2DList.Count() > 0)
            {
                // Matches without a 3D counterpart are dropped here, which is why the resulting
                // count is checked again.
                var comp3DList = GetListofComponent3DFrom2D(dt, comp2DList.ToList());
                if (comp3DList.Count > 0)
                    RecolorComponentsByScheme(dt, comp3DList, dt.KCD_Data.ColorScheme);
            }
        }

        /// <summary>
        /// Recolors the attachments that hang off a dependent component. Each attachment point's ID
        /// is resolved to a 2D component, only those flagged as attachments are kept, and their 3D
        /// counterparts are recolored with the tab's current scheme.
        /// </summary>
        public static void RecolorSpecificAttachment(DesignTab dt, Component2D dependent)
        {
            if (dependent.HasAttachments && dependent.AttachmentPoints.Count > 0)
            {
                List<Component2D> attachmentComp2dList = new List<Component2D>();
                foreach (var att in dependent.AttachmentPoints)
                {
                    // An ID not found on the panel gives null and is skipped, as is a found
                    // component that is not marked as an attachment.
                    var attComp2D = GetComponent2DFromID(dt, att.ID);
                    if (attComp2D != null && attComp2D.IsAttachment)
                        attachmentComp2dList.Add(attComp2D);
                }
                if (attachmentComp2dList.Count() > 0)
                {
                    var comp3DList = GetListofComponent3DFrom2D(dt, attachmentComp2dList);
                    if (comp3DList.Count > 0)
                        RecolorComponentsByScheme(dt, comp3DList, dt.KCD_Data.ColorScheme);
                }
            }
        }

        /// <summary>
        /// Collects the color prefixes used by the structure components, looking each one up in 3D
        /// by ID and skipping those without a 3D model. The list keeps first-seen order and drops
        /// exact, case-sensitive duplicates; e.g. prefixes [A, B] then [B, C] give [A, B, C], while
        /// "a" and "A" would both stay.
        /// </summary>
        public static List<String> GetAllColorPrefixesFromDesignPanel(DesignTab dt)
        {
            List<String> allColorPrefixes = new List<String>();
            // Iterates StructureComponents2D rather than the panel children, so only components in
            // that collection contribute prefixes.
            foreach (var comp in dt.StructureComponents2D)
            {
                var comp3d = GetComponent3DFromID(dt, comp.ID);
                if (comp3d != null)
                {
                    // Prefixes from each component are merged one by one; Contains is a linear
                    // scan, so the cost grows with the total number of prefixes times the number
                    // of distinct ones.
                    var colorPrefixList = GetPrefixListForComponent(comp3d);
                    foreach (var colorPrefix in colorPrefixList)
                    {
                        if (!allColorPrefixes.Contains(colorPrefix))
                            allColorPrefixes.Add(colorPrefix);
                    }
                }
            }
            return allColorPrefixes;
        }

        /// <summary>
        /// Maps 2D components to 3D ones by ID in input order; entries without a 3D counterpart are
        /// left out, so the result may be shorter than the input or empty.
        /// </summary>
        public static List<Component3D> GetListofComponent3DFrom2D(DesignTab dt, List<Component2D> comp2dList)
        {
            List<Component3D> comp3DList = new List<Component3D>();
            foreach (var comp2d in comp2dList)
            {
                var comp3d = GetComponent3DFromID(dt, comp2d.ID);
                if (comp3d != null)
                    comp3DList.Add(comp3d);
            }
            return comp3DList;
        }

        /// <summary>
        /// Applies the scheme to each component separately; the try/catch inside the loop means a
        /// failing component only writes its message to the console and the remaining components
        /// are still recolored.
        /// </summary>
        public static void RecolorComponentsByScheme(DesignTab dt, List<Component3D> Components, PlayDesignerData.COLOR.ColorScheme scheme)
        {
            foreach (Component3D comp3d in Components)
            {
                try
                {
                    RecolorComponentUsingScheme(dt, comp3d, scheme);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }


        }

        /// <summary>
        /// Applies a named color for one prefix to Component3D children of the viewport. It skips
        /// components with no 2D counterpart and components whose 2D counterpart carries an
        /// override for that prefix. Exceptions for a component are swallowed silently and the loop
        /// moves on.
        /// </summary>
        public static void RecolorByPrefix(DesignTab dt, String prefix, String colorName)
        {
            bool old = true;
            if (old)
            {
                foreach (Visual3D v in dt._quavivanViewport3D.Children)
                {
                    // Only Component3D children are recolored; any other Visual3D in the viewport
                    // is passed over.
                    if (v is Component3D)
                    {
                        try
                        {
                            var comp3d = v as Component3D;
                            var comp2d = GetComponent2DFromID(dt, comp3d.ID);
                            if (comp2d != null)
                                if (!comp2d.HasOverrideForPrefix(prefix))
                                {
                                    RecolorComponentByPrefix(dt, comp3d, prefix, colorName);
                                }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the color for one prefix of one component and colors its model group. A color
        /// override stored on the matching 2D component for this prefix replaces the caller's color
        /// name; e.g. called with "Red" for prefix P while the component maps P to "Blue", Blue is
        /// used.
        /// </summary>
        public static void RecolorComponentByPrefix(DesignTab dt, Component3D component3D, String prefix, String colorName)
        {
            try
            {
                var comp2d = GetComponent2DFromID(dt, component3D.ID);
                if (comp2d != null)
                {
                    if (comp2d.ColorOverrides.Count > 0)
                    {
                        // The override only replaces the name; the actual Color is still looked up
                        // through ColorManager for this prefix below.
                        if (comp2d.ColorOverrides.ContainsKey(prefix))
                            colorName = comp2d.ColorOverrides[prefix];
                    }
                }

                Color c = ColorManager.Instance.GetColorFromColorName(prefix, colorName);

                // A lookup result equal to default(Color) is treated as no color, and the
                // component is left as it is.
                if (component3D != null && c != default(Color))
                {
                    // The model is passed as its Content cast to Model3DGroup; content of another
                    // type is passed as null.
                    ColorGroup(dt, component3D, component3D.Content as Model3DGroup, prefix, c);
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the caller sees no exception.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Preview counterpart of RecolorComponentByPrefix: it uses the caller's color name as
        /// given, without checking 2D overrides, and goes through ColorPreviewGroup instead of
        /// ColorGroup.
        /// </summary>
        public static void RecolorPreviewComponentByPrefix(DesignTab dt, Component3D component3D, String prefix, String colorName)
        {
            try
            {
                Color c = ColorManager.Instance.GetColorFromColorName(prefix, colorName);
                if (component3D != null && c != default(Color))
                {
                    ColorPreviewGroup(dt, component3D, component3D.Content as Model3DGroup, prefix, c);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Colors a component with an already resolved Color, skipping any name lookup or override;
        /// a color equal to default(Color) leaves the component unchanged.
        /// </summary>
        public static void RecolorComponentByColor(DesignTab dt, Component3D component3D, String prefix, String colorName, Color color)
        {
            try
            {
                if (component3D != null && color != default(Color))
                {
                    ColorGroup(dt, component3D, component3D.Content as Model3DGroup, prefix, color);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Recolors a single GeometryModel3D of a component loaded from filename. It acts only when
        /// the mesh's registered name starts with prefix and its material is a MaterialGroup; other
        /// meshes are left alone. Edits to the material are made on a clone of the group, which is
        /// assigned back to the child only near the end. If a step fails before that, the original
        /// material stays in place and the error is shown in a message box.
        /// </summary>
        public static void ColorGeometry(DesignTab dt, String path, System.Windows.Media.Media3D.GeometryModel3D child, String filename, String prefix, Color color)
        {
            var fileInfo = new FileInfo(filename);
            // Strips the directory and the "-3D.xaml" suffix, e.g. "C:\Models\Slide-3D.xaml" gives
            // "Slide"; Replace removes that text wherever it appears in the name.
            var name = fileInfo.Name.Replace("-3D.xaml", "");
            String texturePath = path + @"IMAGES\ColorManager.Instance.GetGroundTexture(_groundColorName)";
            int meshIndex = 1;

            try
            {
                bool emp = false;

                List<String> partIDList = new List<string>()
                {
                    "S-1702-6_DoubleSlide72R5_RevA_05-07-11",
                    "S-1228-3R_Bedrock_Climber_36_R5_RevC_11-05-10",
                };
                List<String> metallicScheme = new List<String>()
                {
                    "Sterling White",
                    "Alloy Tan"
                };
                List<string> granitePowderCoats = new List<string>()
                {
                    "Blue Granite",
                    "Green Granite",
                    "Gray Granite",
                    "Red Granite",
                    "Sand Granite"
                };
                List<String> upchargePowderCoats = new List<String>();
                upchargePowderCoats = dt.MainWindow.UpchargePowdercoatings;
                List<string> granite = new List<String>()
                {
                };
                // Reverse lookup of the color's name for this prefix; the name drives the upcharge
                // and "Red" checks on the specular material further down.
                String colorName = ColorManager.Instance.GetColorNameFromColor(prefix, color);
                bool useTexture = false;
                bool isGranite = false;
                GeometryModel3D newChild = child;
                // A Geometry that is not a MeshGeometry3D makes this cast throw, which lands in
                // the outer catch and its message box.
                MeshGeometry3D newMeshGeometry = (MeshGeometry3D)newChild.Geometry;

                // The mesh name comes from MeshManager, keyed by the source file and the geometry
                // instance.
                var currentMeshName = MeshManager.Instance.GetMeshName(filename, newMeshGeometry);

                // StartsWith here is case-sensitive, so prefix "FRAME" matches a mesh named
                // "FRAME_2" but not "frame_2".
                if (currentMeshName.StartsWith(prefix))
                {
                    // Materials of any other kind, such as a lone DiffuseMaterial, are not touched
                    // by this method.
                    if (newChild.Material is MaterialGroup)
                    {
                        var newMaterialGroup = (MaterialGroup)newChild.Material.Clone();
                        // Only DiffuseMaterial children get a new brush in this loop; other kinds
                        // in the group are handled after it or kept as they are.
                        foreach (var m in newMaterialGroup.Children)
                        {
                            if (m is DiffuseMaterial)
                            {
                                var am = (m as DiffuseMaterial).AmbientColor;
                                if (am.R == 0 && am.G == 0 && am.B == 0) //Check if the color defaults to black? (e.g. There's a problem)
                                {
                                    if (isGranite)
                                        am = GetColorFromHexString("3A3A3A");
                                    else
                                        am = GetColorFromHexString("#4C4C4C");
                                }

                                // The exact color R=0, G=0, B=1, whatever its alpha, is the blank
                                // marker. In that case the diffuse brush becomes the tab's ground
                                // texture tiled across the mesh instead of a solid color.
                                if (color.R == 0 && color.G == 0 && color.B == 1)//Blank
                                {
                                    double meshSizeX = child.Bounds.SizeX;
                                    double meshSizeZ = child.Bounds.SizeZ;
                                    var textureBrush = new ImageBrush();
                                    // path is concatenated directly, so it must end with a
                                    // directory separator for the IMAGES folder to resolve.
                                    texturePath = path + @"IMAGES\" + ColorManager.Instance.GetGroundTexture(dt.GroundColorName);
                                    if (File.Exists(texturePath))
                                    {
                                        // The Uri is built as absolute, so a relative texturePath
                                        // throws and ends in the outer catch.
                                        textureBrush.ImageSource = new BitmapImage(new Uri(texturePath, UriKind.Absolute));
                                        textureBrush.TileMode = TileMode.Tile;
                                        int texturePixelSize = 100;

                                        // Each tile spans texturePixelSize model units. A mesh 400
                                        // wide gives 1/(400/100) = 0.25 of the bounding box, so
                                        // four tiles across, and a depth of 200 gives 0.5, so two
                                        // tiles. Tiles therefore keep the same size in model space
                                        // whatever the mesh dimensions.
                                        textureBrush.Viewport = new Rect(0, 0, 1.0 / (meshSizeX / texturePixelSize), 1.0 / (meshSizeZ / texturePixelSize));
                                        textureBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                                        textureBrush.Stretch = Stretch.Uniform;

                                        (m as DiffuseMaterial).Brush = textureBrush;
                                    }
                                    else
                                    {
                                        // With no texture file the user is told, and the diffuse
                                        // brush keeps the value it had in the clone.
                                        MessageBox.Show("TexturePath Invalid:" + texturePath);
                                    }
                                }
                                else
                                {
                                    (m as DiffuseMaterial).Brush = new SolidColorBrush(color);

                                    bool allDefaultToGranite = false;
                                    String defaultGranite = "GrayGranite.jpg";
                                    if (allDefaultToGranite)
                                    {
                                        double meshSizeX = child.Bounds.SizeX;
                                        double meshSizeZ = child.Bounds.SizeZ;
                                        var textureBrush = new ImageBrush();
                                        texturePath = path + @"IMAGES\" + defaultGranite;
                                        if (File.Exists(texturePath))
                                        {
                                            textureBrush.ImageSource = new BitmapImage(new Uri(texturePath, UriKind.Absolute));
                                            textureBrush.TileMode = TileMode.Tile;

                                            double gTexturePixelSize = 1;
                                            double gViewportXScale = 1.0 / (meshSizeX / gTexturePixelSize);
                                            double gViewportYScale = 1.0 / (meshSizeZ / gTexturePixelSize);
                                            bool useOriginalGranite = true;
                                            if (!useOriginalGranite)
                                            {
                                                textureBrush.Viewport = new Rect(0, 0, gViewportXScale, gViewportYScale);
                                                textureBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                                                textureBrush.ViewboxUnits = BrushMappingMode.RelativeToBoundingBox;
                                                textureBrush.Stretch = Stretch.Uniform;
                                            }
                                            else
                                            {
                                                textureBrush.ViewportUnits = BrushMappingMode.Absolute;
                                                textureBrush.ViewboxUnits = BrushMappingMode.Absolute;
                                                textureBrush.Stretch = Stretch.None;
                                            }

                                            (m as DiffuseMaterial).Brush.Opacity = 1.0;
                                            (m as DiffuseMaterial).Brush = textureBrush;
                                        }
                                        else
                                        {
                                            MessageBox.Show("TexturePath Invalid:" + texturePath);
                                        }
                                    }

                                    // Opacity overrides are checked in list order, and each
                                    // matching entry sets the opacity, so a later match wins over
                                    // an earlier one. Entries with negative opacity never apply.
                                    // All comparisons upper-case both sides, so matching is
                                    // case-insensitive. The opacity is set on the brush just
                                    // assigned to this diffuse material.
                                    if (PDU.Instance.PrefixOpacityOverridesList.Count > 0)
                                    {
                                        foreach (var xItem in PDU.Instance.PrefixOpacityOverridesList)
                                        {
                                            // Prefix set, filename empty: the entry applies to
                                            // this prefix in any file.
                                            if (xItem.Prefix != "" && xItem.Filename == "")
                                            {
                                                if (xItem.Opacity >= 0)
                                                {
                                                    if (prefix.ToUpper() == xItem.Prefix.ToUpper())
                                                        (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                }
                                            }
                                            else if (xItem.Prefix != "" && xItem.Filename != "")
                                            {
                                                // Prefix and filename both set: both must equal the
                                                // current ones; filename is compared as the full
                                                // string passed in, directory included.
                                                if (xItem.Opacity >= 0)
                                                {
                                                    if (prefix.ToUpper() == xItem.Prefix.ToUpper() && (filename.ToUpper() == xItem.Filename.ToUpper()))
                                                        (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                }
                                            }
                                            else if (xItem.Prefix == "" && xItem.Filename == "")
                                            {
                                                // Neither exact field set: the entry uses substring
                                                // rules instead, and if both PrefixContains and
                                                // FilenameContains are empty it does nothing.
                                                if (xItem.Opacity >= 0)
                                                {
                                                    if (xItem.PrefixContains != "" && xItem.FilenameContains == "")
                                                    {
                                                        // A "!" anywhere in the pattern inverts the test and
                                                        // is removed before matching, e.g. "!LDPE" applies
                                                        // to each prefix that does not contain LDPE.
                                                        if (!xItem.PrefixContains.Contains("!"))
                                                        {
                                                            if (prefix.ToUpper().Contains(xItem.PrefixContains.ToUpper()))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }
                                                        else
                                                        {
                                                            String newPrefixContains = xItem.PrefixContains.ToUpper().Replace("!", "");
                                                            if (!prefix.ToUpper().Contains(newPrefixContains))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }
                                                    }
                                                    else if (xItem.PrefixContains == "" && xItem.FilenameContains != "")
                                                    {
                                                        // The same substring rule applied to the filename
                                                        // alone; "!" again negates it.
                                                        if (!xItem.FilenameContains.Contains("!"))
                                                        {
                                                            if (filename.ToUpper().Contains(xItem.FilenameContains.ToUpper()))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }
                                                        else if (xItem.FilenameContains.Contains("!"))
                                                        {
                                                            String newFilenameContains = xItem.FilenameContains.ToUpper().Replace("!", "");
                                                            if (!filename.ToUpper().Contains(newFilenameContains))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }

                                                    }
                                                    else if (xItem.PrefixContains != "" && xItem.FilenameContains != "")
                                                    {
                                                        // With both patterns set, both tests must pass, and
                                                        // each one can be negated on its own by its own "!".
                                                        if (!xItem.PrefixContains.Contains("!") && !xItem.FilenameContains.Contains("!"))
                                                        {
                                                            if (prefix.ToUpper().Contains(xItem.PrefixContains.ToUpper()) && filename.ToUpper().Contains(xItem.FilenameContains.ToUpper()))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }
                                                        else if (!xItem.PrefixContains.Contains("!") && xItem.FilenameContains.Contains("!"))
                                                        {
                                                            String newFilenameContains = xItem.FilenameContains.ToUpper().Replace("!", "");
                                                            if (prefix.ToUpper().Contains(xItem.PrefixContains.ToUpper()) && !filename.ToUpper().Contains(newFilenameContains))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }
                                                        else if (xItem.PrefixContains.Contains("!") && !xItem.FilenameContains.Contains("!"))
                                                        {
                                                            String newPrefixContains = xItem.PrefixContains.ToUpper().Replace("!", "");
                                                            if (!prefix.ToUpper().Contains(newPrefixContains) && filename.ToUpper().Contains(xItem.FilenameContains.ToUpper()))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }
                                                        else if (xItem.PrefixContains.Contains("!") && xItem.FilenameContains.Contains("!"))
                                                        {
                                                            String newPrefixContains = xItem.PrefixContains.ToUpper().Replace("!", "");
                                                            String newFilenameContains = xItem.FilenameContains.ToUpper().Replace("!", "");
                                                            if (!prefix.ToUpper().Contains(newPrefixContains) && !filename.ToUpper().Contains(newFilenameContains))
                                                                (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (xItem.Prefix == "" && xItem.Filename != "")
                                            {
                                                // Only the filename set: exact, case-insensitive
                                                // filename match for any prefix.
                                                if (xItem.Opacity >= 0)
                                                {
                                                    if (filename.ToUpper() == xItem.Filename.ToUpper())
                                                        (m as DiffuseMaterial).Brush.Opacity = xItem.Opacity;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //Add EmissiveMaterial Here
                        if (useTexture && ((isGranite || granite.Contains(colorName)) || upchargePowderCoats.Contains(colorName)))
                        {
                            var tList = newMeshGeometry.TriangleIndices.ToList<int>();
                            var pList = newMeshGeometry.Positions.ToList<System.Windows.Media.Media3D.Point3D>();
                            var nList = newMeshGeometry.Normals.ToList<System.Windows.Media.Media3D.Vector3D>();

                            if (granite.Contains(colorName))
                            {
                                if (!partIDList.Contains(name))
                                {
                                    var tupleGN = GenerateNormalsAndTextureCoordinates1(tList, pList);
                                    newMeshGeometry.Normals = tupleGN.Item1;
                                    newMeshGeometry.TextureCoordinates = tupleGN.Item2;
                                }
                            }
                            else if (upchargePowderCoats.Contains(colorName))
                            {
                                if (
                                      ((!partIDList.Contains(name) && newMeshGeometry.Normals.Count == 0))
                                      ||
                                    ((partIDList.Contains(name) && newMeshGeometry.Normals.Count == 0))
                                   )
                                {
                                    var tupleGN = GenerateNormalsAndTextureCoordinates3(tList, pList);
                                    newMeshGeometry.Normals = tupleGN.Item1;
                                    newMeshGeometry.TextureCoordinates = tupleGN.Item2;
                                }
                            }
                            else
                            {
                                if (!partIDList.Contains(name) || partIDList.Contains(name))
                                {
                                    var tupleCP3 = GenerateNormalsAndTextureCoordinates3(tList, pList);
                                    newMeshGeometry.Normals = tupleCP3.Item1;
                                    newMeshGeometry.TextureCoordinates = tupleCP3.Item2;
                                }
                            }

                            double sizeX = 400;

                            double offsetY = -1.50;
                            if (granite.Contains(colorName))
                            {
                                sizeX = 400;
                                offsetY = -0.5;
                            }
                            if (upchargePowderCoats.Contains(colorName))
                            {
                                sizeX = 600;
                                offsetY = -0.50;
                            }
                            if (metallicScheme.Contains(colorName))
                            {
                                meshIndex = 1;
                                offsetY = -2.0;
                            }

                            var imageBrush = new VisualBrush();
                            imageBrush.Visual = CreateRectangleWithSimplexNoise(color, sizeX, offsetY, meshIndex);//Create Rectangle with simplex noise

                            var dm = new EmissiveMaterial(imageBrush);

                            //Find existing EmissiveMaterial (Overwrites changes)
                            foreach (var sm in (from Material material in newMaterialGroup.Children.ToList() where material is EmissiveMaterial select material))
                            {
                                newMaterialGroup.Children.Remove(sm);
                            }

                            newMaterialGroup.Children.Add(dm);
                        }
                        else
                        {
                            //Find existing EmissiveMaterial (Overwrites changes)
                            foreach (var sm in (from Material material in newMaterialGroup.Children.ToList() where material is EmissiveMaterial select material))
                            {
                                // The query runs over a ToList snapshot, so removing from the live
                                // Children collection inside the loop does not break the
                                // enumeration; each EmissiveMaterial found is dropped from the
                                // clone.
                                newMaterialGroup.Children.Remove(sm);
                            }
                        }

                        if (emp) //to colorOverrides
                        {
                            MessageBoxResult mbr = System.Windows.MessageBox.Show("Color Mesh " + currentMeshName + " (" + colorName + ") ?", "Override Color (" + currentMeshName + ")", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                            if (mbr == MessageBoxResult.Yes)
                            {
                                newChild.Material = newMaterialGroup;
                            }
                        }
                        else
                        {
                            // Color names in the main window's upcharge list get a specular power
                            // of 200 on the first SpecularMaterial only, and its brush is left
                            // unchanged.
                            if (dt.MainWindow.UpchargePowdercoatings.Contains(colorName))
                            { //For Playtuff and LDPE/HDPE
                                foreach (var m in newMaterialGroup.Children)
                                {
                                    if (m is SpecularMaterial)
                                    {
                                        (m as SpecularMaterial).SpecularPower = 200;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                //Recolor (conditionally) the SpecularMaterial (differs from the above Colors)
                                foreach (var m in newMaterialGroup.Children)
                                {
                                    // For other colors, the first SpecularMaterial gets power 64
                                    // and a tinted brush when the prefix contains one of the three
                                    // tokens checked below (case-insensitive). Otherwise it gets
                                    // power 32.
                                    if (m is SpecularMaterial)
                                    {
                                        //Colored
                                        if (prefix.ToUpper().Contains("LDPE") || prefix.ToUpper().Contains("HDPE") || prefix.ToUpper().Contains("PLAYTUFF"))
                                        {
                                            (m as SpecularMaterial).SpecularPower = 64;

                                            byte colorBoost = 20;
                                            // The highlight brightens each channel by 20 unless
                                            // the brightest channel would pass 250. For example,
                                            // (200,100,50) becomes (220,120,70), while (240,10,10)
                                            // stays as is. Because of this check the sum never
                                            // exceeds 255, so the byte casts cannot wrap.
                                            if (Math.Max(color.R, Math.Max(color.G, color.B)) + colorBoost > 250)
                                                colorBoost = 0;
                                            Color newColor = Color.FromArgb(color.A, (byte)Math.Max(0, color.R + colorBoost), (byte)Math.Max(0, color.G + colorBoost), (byte)Math.Max(0, color.B + colorBoost));
                                            // A color named "Red" gets a fixed highlight of R=255,
                                            // G=100, B=100 with the original alpha instead of the
                                            // brightened one.
                                            if (colorName == "Red")
                                            {
                                                newColor = Color.FromArgb(color.A, (byte)Math.Max(0, 255), (byte)Math.Max(0, 100), (byte)Math.Max(0, 100));
                                            }
                                            (m as SpecularMaterial).Brush = GetBrushFromHexString(newColor.ToString());
                                        }
                                        else
                                        {
                                            (m as SpecularMaterial).SpecularPower = 32;
                                        }
                                        // The break limits the change to the first
                                        // SpecularMaterial in the group.
                                        break;
                                    }
                                }
                            }

                            // Only this assignment makes the edited clone visible on the mesh; the
                            // material edits above were made on the copy.
                            newChild.Material = newMaterialGroup;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while coloring this mesh is shown to the user; because the clone is
                // assigned last, the mesh keeps its previous material.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
