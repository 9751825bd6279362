/*
 * Recolors one 3D preview model and supplies the mesh helpers that this recoloring can call on.
 * ColorPreviewGeometry acts only when the mesh name starts with the given prefix and the model's
 * material is a MaterialGroup, and it edits a clone of that group. Each diffuse layer gets either
 * a tiled ground texture or a solid brush, and solid layers may have their opacity changed by
 * entries in the shared PDU override list. Emissive noise layers are then rebuilt or stripped, the
 * first specular layer is tuned by color name and prefix, and the clone is assigned back to the
 * model (after a Yes/No prompt in debug mode). The generators walk a triangle list, average face
 * normals per vertex and project vertices through a bounding box to make texture coordinates. They
 * return new collections that the caller assigns to the mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;
using GraphicsHelper;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        // ********************************************************************************
        // Color 3D meshes
        // ********************************************************************************
        public static void ColorPreviewGeometry(DesignTab dt, string path, GeometryModel3D child, string filename, string prefix, Color color)
        {
          
                // FileInfo throws for a null or empty filename, and because these lines sit before
                // the try, that exception reaches the caller instead of the message box shown in
                // the catch.
                FileInfo fi = new FileInfo(filename);
                // Strips the "-3D.xaml" suffix so the bare name can be matched against
                // noiseScale3_meshFilenames; a name without that suffix is used unchanged.
                string simple_filename = fi.Name.Replace("-3D.xaml", "");
                // This starting value is overwritten before any use: both texture branches rebuild
                // texturepath from path, the IMAGES folder and a file name before checking or
                // loading it.
                string texturepath = path + @"IMAGES\ColorManager.Instance.GetGroundTexture(_groundColorName)";
                // Octave count passed to the noise rectangle; the only later assignment sets it to
                // 1 again.
                int noiseOctaves = 1;
            try
            {

                // When true, the user is asked Yes/No before the recolored material is assigned,
                // and the specular tuning in the other branch does not run.
                bool debug = false;
                // Bare file names, with the suffix already removed, whose meshes keep or
                // regenerate their normals and texture coordinates differently in the noise block.
                List<string> noiseScale3_meshFilenames = new List<string>()
                {
                    "S-1702-6_DoubleSlide72R5_RevA_05-07-11",
                    "S-1228-3R_Bedrock_Climber_36_R5_RevC_11-05-10",
                };
                // Color names that get smoother noise (smoothness -2.0, one octave) when the noise
                // overlay is built.
                List<string> noiseScale2_ColorsForSolid = new List<string>()
                {
                    "Sterling White",
                    "Alloy Tan",
                };
                List<string> noiseScale5_ColorsForSolid = new List<string>()
                {
                    "Blue Granite",
                    "Green Granite",
                    "Gray Granite",
                    "Red Granite",
                    "Sand Granite",
                };


                List<string> UpchargePowdercoatings = new List<string>();
                // The main window's list replaces the empty list made on the line above; its color
                // names select the powder-coat branches for noise settings and specular power.
                UpchargePowdercoatings = dt.MainWindow.UpchargePowdercoatings;

                List<string> Changeable_meshes = new List<string>();
                // The display name of color under this prefix drives every list lookup below, the
                // "Red" specular case and the debug prompt text.
                string current_color_name = PlayDesignerData.COLOR.ColorManager.Instance.GetColorNameFromColor(prefix, color);
                bool allowOverrideColors_drive = false;
                bool processingIxviviaModels = false;


                GeometryModel3D pipe_3d = child;
                // The explicit cast throws InvalidCastException when the model's geometry is not a
                // MeshGeometry3D; the catch at the end reports it in a message box.
                MeshGeometry3D pipe_mesh3d = (MeshGeometry3D)pipe_3d.Geometry;

                // The mesh name, not the file name, decides whether this model belongs to the part
                // being colored; StartsWith here is case-sensitive, so "hdpe" does not match a
                // prefix of "HDPE".
                string mesh_name = MeshManager.Instance.GetMeshName(filename, pipe_mesh3d); // Use a method to get unique mesh name
                if (mesh_name.StartsWith(prefix))
                {
                    if (pipe_3d.Material is MaterialGroup) // Check if the material is a MaterialGroup
                    {
                        // All edits go to this clone, which becomes the model's material only at
                        // the end, so an early exception or a No in debug mode leaves the current
                        // material as it was.
                        MaterialGroup clonedMaterialGroup = (MaterialGroup)pipe_3d.Material.Clone();

                        foreach (Material mat in clonedMaterialGroup.Children)
                        {
                            // Only diffuse layers get the new brush and opacity; specular and
                            // emissive layers are handled after this loop.
                            if (mat is DiffuseMaterial dm) // Process only DiffuseMaterials
                            {
                                // Check if the Ambient Color is black
                                Color ambientColor = (mat as DiffuseMaterial).AmbientColor;
                                if (ambientColor.R == 0 && ambientColor.G == 0 && ambientColor.B == 0)
                                {
                                    // Reset to a shade of gray if not set to a specific color
                                    if (processingIxviviaModels)
                                        ambientColor = Converter.GetColorFromHexString("3A3A3A");
                                    else
                                        ambientColor = Converter.GetColorFromHexString("#4C4C4C");
                                }

                                    // Color 0,0,1 (blue channel 1, not 255) is a marker for the
                                    // ground texture rather than a literal color; alpha is
                                    // ignored, and any other color, including 0,0,255, takes the
                                    // solid-brush branch.
                                    if (color.R == 0 && color.G == 0 && color.B == 1) // Apply ground texture
                                    {
                                        // The model's full X and Z extents, in model units, set
                                        // how many times the texture repeats across it.
                                        double width = child.Bounds.SizeX;
                                        double depth = child.Bounds.SizeZ;

                                        // Dynamically adjust the texture scaling based on the current plant width
                                        ImageBrush textureBrush = new ImageBrush();
                                        // The texture file comes from the tab's current ground
                                        // color, so the same mesh shows a different texture after
                                        // GroundColorName changes.
                                        string textureName = ColorManager.Instance.GetGroundTexture(dt.GroundColorName);
                                    texturepath = path + @"IMAGES\" + textureName;
                                    // If the file is missing, this layer keeps the brush it
                                    // already had in the cloned group, and a message box shows the
                                    // path that was tried.
                                    if (System.IO.File.Exists(texturepath))
                                        {
                                            // The image is loaded from an absolute file Uri, and
                                            // Tile mode repeats it across the viewport grid.
                                            textureBrush.ImageSource = new BitmapImage(new Uri(texturepath, UriKind.Absolute));
                                            textureBrush.TileMode = System.Windows.Media.TileMode.Tile;

                                            // Dynamically adjust viewport size based on plant width/depth
                                            double baseTextureScale = 100.0; // Base viewport scale for textures
                                            // Each viewport side is the base scale divided by the
                                            // extent, so one tile covers 100 units: a model 400
                                            // wide and 250 deep gets a 0.25 by 0.4 viewport, i.e.
                                            // 4 tiles across and 2.5 deep. A zero extent gives an
                                            // infinite viewport side.
                                            textureBrush.Viewport = new Rect(0, 0, 1.0 / (width / baseTextureScale), 1.0 / (depth / baseTextureScale));
                                            // Relative units make the fractions above parts of the
                                            // brush's bounding box, which is what lets the tile
                                            // count follow the model size.
                                            textureBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                                            textureBrush.Stretch = Stretch.Uniform;

                                            dm.Brush = textureBrush;
                                        }
                                    else
                                    {
                                        System.Windows.MessageBox.Show("TexturePath Invalid:" + texturepath);
                                    }
                                    }
                                else
                                {
                                    // The solid brush is created fresh for each layer, so the
                                    // opacity overrides below change only this layer.
                                    dm.Brush = new SolidColorBrush(color);

                                    // With this flag false, the gray granite texture block below
                                    // is skipped and the solid color brush stays on the layer.
                                    bool apply_groundtexture_to_solids = false;
                                    string texturefilename = "GrayGranite.jpg";
                                    if (apply_groundtexture_to_solids)
                                    {
                                    double width = child.Bounds.SizeX;
                                    double depth = child.Bounds.SizeZ;

                                    // Dynamically adjust the texture scaling based on the current plant width
                                    ImageBrush textureBrush = new ImageBrush();
                                    // Same file check and message as the ground branch, but with
                                    // the fixed granite file name instead of the ground color's
                                    // texture.
                                    texturepath = path + @"IMAGES\" + texturefilename;
                                    if (System.IO.File.Exists(texturepath))
                                    {
                                        textureBrush.ImageSource = new BitmapImage(new Uri(texturepath, UriKind.Absolute));
                                        textureBrush.TileMode = System.Windows.Media.TileMode.Tile;

                                        // Dynamically adjust viewport size based on plant width/depth
                                        double baseTextureScale = 1.0; // Base viewport scale for textures
                                        // Same inverse-extent scale as the ground texture but with
                                        // a base of 1, so one tile per model unit.
                                        double viewporWidth = (1.0 / (width / baseTextureScale));
                                        double viewportHeight = (1.0 / (depth / baseTextureScale));

                                        // Viewport voodoo
                                        bool correctUV = true;
                                        if (!correctUV)
                                        {
                                            textureBrush.Viewport = new Rect(0, 0, viewporWidth, viewportHeight);
                                            textureBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                                            textureBrush.ViewboxUnits = BrushMappingMode.RelativeToBoundingBox;
                                            textureBrush.Stretch = Stretch.Uniform;
                                        }
                                        else
                                        {
                                            // In this branch the viewport and viewbox are taken as
                                            // absolute values and the image is not stretched;
                                            // viewporWidth and viewportHeight are not applied
                                            // here.
                                            textureBrush.ViewportUnits = BrushMappingMode.Absolute;
                                            textureBrush.ViewboxUnits = BrushMappingMode.Absolute;
                                            textureBrush.Stretch = Stretch.None;
                                        }

                                        dm.Brush.Opacity = 1.0;
                                        dm.Brush = textureBrush;
                                    }
                                    else
                                    {
                                        System.Windows.MessageBox.Show("TexturePath Invalid:" + texturepath);
                                    }
                                    }

                                    // Overrides apply only to solid-colored layers; the
                                    // ground-texture branch never reaches this code. Entries are
                                    // tested in list order and each match overwrites the previous
                                    // one, so the last matching entry decides the opacity. A
                                    // negative Opacity makes an entry do nothing.
                                    if (PDU.Instance.PrefixOpacityOverridesList.Count > 0)
                                    {
                                        // Each entry is classified by which of Prefix and Filename
                                        // are empty. If both are set, both must match exactly. If
                                        // one is set, that one must match exactly. If neither is
                                        // set, the substring rules in PrefixContains and
                                        // FilenameContains decide. Every comparison uppercases
                                        // both sides, so case never matters.
                                        foreach (PrefixOpacityOverrides popo in PDU.Instance.PrefixOpacityOverridesList)
                                        {
                                            // Example: Prefix "hdpe" with an empty Filename
                                            // matches prefix "HDPE" for every file.
                                            if ((popo.Prefix != string.Empty) &&
                                                (popo.Filename == string.Empty))
                                            {
                                                // Override opacity by Prefix if its >= 0
                                                if (popo.Opacity >= 0)
                                                    if (prefix.ToUpper() == popo.Prefix.ToUpper())
                                                        dm.Brush.Opacity = popo.Opacity;
                                            }
                                            else
                                            if ((popo.Prefix != string.Empty) &&
                                                (popo.Filename != string.Empty))
                                            {
                                                // Override opacity by Prefix and Filename if its >= 0
                                                if (popo.Opacity >= 0)
                                                    if (prefix.ToUpper() == popo.Prefix.ToUpper() &&
                                                        filename.ToUpper() == popo.Filename.ToUpper())
                                                        dm.Brush.Opacity = popo.Opacity;
                                            }
                                            else
                                            if ((popo.Prefix == string.Empty) &&
                                                (popo.Filename == string.Empty))
                                            {
                                                // For the substring rules, a "!" in the pattern
                                                // inverts the test: the rule matches when the text
                                                // without the "!" is absent. For example,
                                                // PrefixContains "!HDPE" matches prefix "STEEL" but
                                                // not "HDPE_RED". An entry with all four fields
                                                // empty changes nothing.
                                                if (popo.Opacity >= 0)
                                                {
                                                    if ((popo.PrefixContains != string.Empty) &&
                                                        (popo.FilenameContains == string.Empty))
                                                    {
                                                        // Override opacity by PrefixContains
                                                        if (popo.PrefixContains.Contains("!") == false)
                                                        {
                                                            if (prefix.ToUpper().Contains(popo.PrefixContains.ToUpper()))
                                                            {
                                                                dm.Brush.Opacity = popo.Opacity;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Every "!" is removed, not only a leading one, so
                                                            // "A!B" tests whether "AB" is absent from the
                                                            // prefix.
                                                            string temp = popo.PrefixContains.ToUpper().Replace("!", "");
                                                            if (!(prefix.ToUpper().Contains(temp.ToUpper())))
                                                            {
                                                                dm.Brush.Opacity = popo.Opacity;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    if ((popo.PrefixContains == string.Empty) &&
                                                        (popo.FilenameContains != string.Empty))
                                                    {
                                                        // Override opacity by FilenameContains
                                                        if (popo.FilenameContains.Contains("!") == false)
                                                        {
                                                            // Plain substring test on the full filename
                                                            // argument, for example FilenameContains "tube"
                                                            // matches any path containing "TUBE" in any case.
                                                            if (filename.ToUpper().Contains(popo.FilenameContains.ToUpper()))
                                                                dm.Brush.Opacity = popo.Opacity;
                                                        }
                                                        else
                                                        if (popo.FilenameContains.Contains("!") == true)
                                                        {
                                                            string temp = popo.FilenameContains.ToUpper().Replace("!", "");
                                                            if (!(filename.ToUpper().Contains(temp)))
                                                                dm.Brush.Opacity = popo.Opacity;
                                                        }
                                                    }
                                                    else
                                                    if ((popo.PrefixContains != string.Empty) &&
                                                        (popo.FilenameContains != string.Empty))
                                                    {
                                                        // Override opacity by PrefixContains and FilenameContains
                                                        if (popo.PrefixContains.Contains("!") == false &&
                                                            popo.FilenameContains.Contains("!") == false)
                                                        {
                                                            // Both substrings must be present; in the mixed
                                                            // branches below, the negated part must be absent
                                                            // and the other present.
                                                            if (prefix.ToUpper().Contains(popo.PrefixContains.ToUpper()) &&
                                                                filename.ToUpper().Contains(popo.FilenameContains.ToUpper()))
                                                            {
                                                                dm.Brush.Opacity = popo.Opacity;
                                                            }
                                                        }
                                                        else
                                                        if (popo.PrefixContains.Contains("!") == false &&
                                                            popo.FilenameContains.Contains("!") == true)
                                                        {
                                                            string temp = popo.FilenameContains.ToUpper().Replace("!", "");

                                                            if (prefix.ToUpper().Contains(popo.PrefixContains.ToUpper()) &&
                                                                !(filename.ToUpper().Contains(temp)))
                                                            {
                                                                dm.Brush.Opacity = popo.Opacity;
                                                            }
                                                        }
                                                        else
                                                        if (popo.PrefixContains.Contains("!") == true &&
                                                            popo.FilenameContains.Contains("!") == false)
                                                        {
                                                            string temp = popo.PrefixContains.ToUpper().Replace("!", "");

                                                            if (!(prefix.ToUpper().Contains(temp)) &&
                                                                filename.ToUpper().Contains(popo.FilenameContains.ToUpper()))
                                                            {
                                                                dm.Brush.Opacity = popo.Opacity;
                                                            }
                                                        }
                                                        else
                                                        if (popo.PrefixContains.Contains("!") == true &&
                                                            popo.FilenameContains.Contains("!") == true)
                                                        {
                                                            // With both patterns negated, the entry matches only
                                                            // when neither substring occurs.
                                                            string temp1 = popo.PrefixContains.ToUpper().Replace("!", "");
                                                            string temp2 = popo.FilenameContains.ToUpper().Replace("!", "");

                                                            if (!(prefix.ToUpper().Contains(temp1)) &&
                                                                !(filename.ToUpper().Contains(temp2)))
                                                            {
                                                                dm.Brush.Opacity = popo.Opacity;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            if ((popo.Prefix == string.Empty) &&
                                                (popo.Filename != string.Empty))
                                            {
                                                // Override opacity by Filename if its >= 0
                                                {
                                                    // This exact match is made against the full filename
                                                    // argument, not simple_filename, so the entry must
                                                    // hold the same full text apart from case.
                                                    if (popo.Opacity >= 0)
                                                        if (filename.ToUpper() == popo.Filename.ToUpper())
                                                            dm.Brush.Opacity = popo.Opacity;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The noise overlay is built only when allowOverrideColors_drive is set
                        // and the color is in one of the named lists (or processingIxviviaModels
                        // is set). In every other case, the else branch strips any existing
                        // emissive layer.
                        if (allowOverrideColors_drive && (processingIxviviaModels || Changeable_meshes.Contains(current_color_name) || UpchargePowdercoatings.Contains(current_color_name)))
                        {
                            // Copies of the mesh data as lists for the generators; what they
                            // return replaces the mesh's Normals and TextureCoordinates outright.
                            var triangleIndices = pipe_mesh3d.TriangleIndices.ToList();
                            var positions = pipe_mesh3d.Positions.ToList();
                            var normals = pipe_mesh3d.Normals.ToList();

                            // Generate normals and texture coordinates based on geometry
                            if (Changeable_meshes.Contains(current_color_name) == true)
                            {
                                // Changeable colors regenerate with the plain XZ projection of
                                // GenerateNormalsAndTextureCoordinates1, except meshes named in
                                // noiseScale3_meshFilenames, which keep their current normals and
                                // coordinates.
                                if (noiseScale3_meshFilenames.Contains(simple_filename) == false)
                                {
                                    var (newNormals, newTextureCoordinates) = GenerateNormalsAndTextureCoordinates1(triangleIndices, positions);
                                    pipe_mesh3d.Normals = newNormals;
                                    pipe_mesh3d.TextureCoordinates = newTextureCoordinates;
                                }
                            }
                            else
                            if (UpchargePowdercoatings.Contains(current_color_name) == true)
                            {
                                // Process for upchange color metal/plastic
                                if ((noiseScale3_meshFilenames.Contains(simple_filename) == false && pipe_mesh3d.Normals.Count == 0) ||
                                    (noiseScale3_meshFilenames.Contains(simple_filename) == true && pipe_mesh3d.Normals.Count == 0))
                                {
                                    // For powder-coat colors, new data is generated only when the
                                    // mesh has no normals yet; the two halves of the test cover
                                    // every file name, so only the normal count decides.
                                    var (newNormals, newTextureCoordinates) = GenerateNormalsAndTextureCoordinates3(triangleIndices, positions);
                                    pipe_mesh3d.Normals = newNormals;
                                    pipe_mesh3d.TextureCoordinates = newTextureCoordinates;
                                }
                            }
                            else
                            {
                                if ((noiseScale3_meshFilenames.Contains(simple_filename) == false) ||
                                    (noiseScale3_meshFilenames.Contains(simple_filename) == true))
                                {
                                    // The remaining case, reached only through
                                    // processingIxviviaModels, regenerates on every call.
                                    var (newNormals, newTextureCoordinates) = GenerateNormalsAndTextureCoordinates3(triangleIndices, positions);
                                    pipe_mesh3d.Normals = newNormals;
                                    pipe_mesh3d.TextureCoordinates = newTextureCoordinates;
                                }
                            }

                            // Create VisualBrush with Simplex noise
                            VisualBrush visualBrush = new VisualBrush();
                            // These are the defaults used by processingIxviviaModels or by colors
                            // that only reach this block through that flag.
                            double pixelSize = 400; // Adjusted pixel size for finer granularity
                            double smoothness = -1.5; // Adjusted smoothness for expected results default:-1.5

                            // Later checks override earlier ones. A color in both the changeable
                            // and powder-coat lists ends with pixelSize 600 and smoothness -0.5. A
                            // color in noiseScale2_ColorsForSolid keeps its pixelSize but gets
                            // smoothness -2.0.
                            if (Changeable_meshes.Contains(current_color_name))
                            {
                                pixelSize = 400;
                                smoothness = -0.5;
                            }
                            if (UpchargePowdercoatings.Contains(current_color_name))
                            {
                                pixelSize = 600;
                                smoothness = -0.5;
                            }
                            if (noiseScale2_ColorsForSolid.Contains(current_color_name))
                            {
                                noiseOctaves = 1; // Reduce complexity of noise
                                smoothness = -2.0; // Increase smoothness
                            }

                            // The noise rectangle becomes the content of a VisualBrush, so the
                            // pattern is drawn onto the mesh through its texture coordinates; this
                            // is why the coordinates are regenerated above.
                            visualBrush.Visual = CreateRectangleWithSimplexNoise(color, pixelSize, smoothness, noiseOctaves);
                            // An emissive layer adds its color without needing scene light, so the
                            // noise stays visible on faces turned away from the lights.
                            EmissiveMaterial emissiveMaterial = new EmissiveMaterial(visualBrush);


                            // Important!! reset all processed materials
                            foreach (var m in clonedMaterialGroup.Children.ToList())
                            {
                                // Iterating over a ToList snapshot allows removal from Children
                                // during the loop. Dropping every existing EmissiveMaterial before
                                // adding the new one keeps repeated recoloring from stacking noise
                                // layers.
                                if (m is EmissiveMaterial)
                                {
                                    // Remove existing EmissiveMaterial
                                    clonedMaterialGroup.Children.Remove(m);
                                }
                            }

                            // Add the EmissiveMaterial to the cloned MaterialGroup
                            clonedMaterialGroup.Children.Add(emissiveMaterial);
                        }
                        else
                        {
                            // Important to remove noise for processed materials
                            foreach (var m in clonedMaterialGroup.Children.ToList())
                            {
                                // Runs whenever noise is not rebuilt, so recoloring away from a
                                // noise color also removes an overlay left by an earlier call.
                                if (m is EmissiveMaterial)
                                {
                                    // Remove existing EmissiveMaterial
                                    clonedMaterialGroup.Children.Remove(m);
                                }
                            }
                        }

                        if (debug)
                        {
                            // Only Yes assigns the clone; No leaves the model's previous material
                            // in place, and no specular settings change in this mode.
                            MessageBoxResult changeColorResult = System.Windows.MessageBox.Show("Color Mesh " + mesh_name + " (" + current_color_name + ") ?", "Override Color (" + mesh_name + ")", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (changeColorResult == MessageBoxResult.Yes)
                            {
                                pipe_3d.Material = clonedMaterialGroup;
                            }
                        }
                        else
                        {
                            // Powder-coat colors get a tight highlight, SpecularPower 200, on the
                            // first specular layer; the brush of that layer is left as it was.
                            if (dt.MainWindow.UpchargePowdercoatings.Contains(current_color_name))
                            {
                                foreach (Material m in clonedMaterialGroup.Children)
                                {
                                    if (m is SpecularMaterial)
                                    {
                                        (m as SpecularMaterial).SpecularPower = 200;
                                        // Stops at the first SpecularMaterial, so any later
                                        // specular layers in the group keep their settings.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (Material m in clonedMaterialGroup.Children)
                                {
                                    if (m is SpecularMaterial)
                                    {
                                        // Set specular power
                                        if ((prefix.ToUpper().Contains("LDPE") || prefix.ToUpper().Contains("HDPE") || prefix.ToUpper().Contains("PLAYTUFF")))
                                        {
                                            (m as SpecularMaterial).SpecularPower = 64;

                                            // Set specular color to a lighter version of the selected color
                                            byte lightFactor = 20; // Adjust this factor to make the color lighter or darker
                                            // Plastic prefixes (LDPE, HDPE or PLAYTUFF anywhere in
                                            // the prefix, any case) get power 64 and a specular
                                            // brush 20 lighter per channel. If red plus 20 would
                                            // exceed 250, lightFactor drops to 0 for all channels,
                                            // so red never needs an upper clamp; green and blue
                                            // are capped at 255. Example: (100,150,240) gives
                                            // (120,170,255); (240,10,10) stays (240,10,10).
                                            if (color.R + lightFactor > 250) lightFactor = 0;
                                            Color specularColor = Color.FromArgb(
                                                color.A,
                                                (byte)Math.Max(0, color.R + lightFactor),
                                                (byte)Math.Min(255, Math.Max(0, color.G + lightFactor)),
                                                (byte)Math.Min(255, Math.Max(0, color.B + lightFactor))
                                            );
                                            // Change color to red brick color
                                            if (current_color_name == "Red")
                                            {
                                                // The color named "Red" instead gets a fixed
                                                // specular of 255,100,100 with the color's own
                                                // alpha. The chosen color is then turned into a
                                                // brush through its #AARRGGBB string.
                                                specularColor = Color.FromArgb(
                                                    color.A,
                                                    (byte)Math.Max(0, 255),
                                                    (byte)Math.Max(0, 100),
                                                    (byte)Math.Max(0, 100)
                                                );
                                            }

                                            (m as SpecularMaterial).Brush = Converter.GetBrushFromHexString(specularColor.ToString());
                                        }
                                        else
                                        {
                                            (m as SpecularMaterial).SpecularPower = 32;
                                        }
                                        // Every other prefix gets power 32 with its specular brush
                                        // unchanged; the break applies to both cases, so only the
                                        // first specular layer is touched.
                                        break;
                                    }
                                }
                            }

                            // The cloned group, with every change above, becomes the model's
                            // material; if the prefix or MaterialGroup check failed earlier, this
                            // line never runs and the model keeps its material.
                            pipe_3d.Material = clonedMaterialGroup;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception inside the try, such as a failed cast, is shown as its message and
                // not rethrown, so the caller goes on with the model unchanged.
                System.Windows.MessageBox.Show(e.Message);
            }
        }




        // Helper method to calculate bounding box
        private static Rect3D CalculateBoundingBox1(List<Point3D> points)
        {
            // Axis-aligned box over all points in plain X, Y, Z order, built with six passes over
            // the list. Enumerable.Min throws InvalidOperationException on an empty list, so
            // callers must pass at least one point.
            double minX = points.Min(p => p.X);
            double minY = points.Min(p => p.Y);
            double minZ = points.Min(p => p.Z);
            double maxX = points.Max(p => p.X);
            double maxY = points.Max(p => p.Y);
            double maxZ = points.Max(p => p.Z);
            return new Rect3D(new Point3D(minX, minY, minZ), new Size3D(maxX - minX, maxY - minY, maxZ - minZ));
        }

        // Helper method to calculate bounding box with Y and Z swapped
        private static Rect3D CalculateBoundingBox(List<Point3D> points)
        {
            // Same extents as CalculateBoundingBox1, but Y and Z are exchanged in the result:
            // Rect3D.Y and SizeY hold the Z range, and Rect3D.Z and SizeZ hold the Y range.
            // Example: points spanning X 0..10, Y 0..4 and Z 0..2 give location (0,0,0) and size
            // (10,2,4).
            double minX = points.Min(p => p.X);
            double minZ = points.Min(p => p.Z);
            double minY = points.Min(p => p.Y);
            double maxX = points.Max(p => p.X);
            double maxZ = points.Max(p => p.Z);
            double maxY = points.Max(p => p.Y);
            return new Rect3D(new Point3D(minX, minZ, minY), new Size3D(maxX - minX, maxZ - minZ, maxY - minY));
        }

        // First function for generating normals and texture coordinates improved
        private static (Vector3DCollection normals, PointCollection textureCoordinates) GenerateNormalsAndTextureCoordinates(List<int> triangleIndices, List<Point3D> positions)
        {
            // Both arrays are sized to the vertex count and filled per triangle corner; a vertex
            // no triangle references keeps a zero normal and the point (0,0).
            Vector3D[] normals = new Vector3D[positions.Count];
            Point[] textureCoordinates = new Point[positions.Count];

            // Calculate the bounding box of the model
            Rect3D boundingBox = CalculateBoundingBox(positions);

            // Indices are read in groups of three; a count not divisible by three makes the last
            // group read past the end of the list and throw ArgumentOutOfRangeException.
            for (int i = 0; i < triangleIndices.Count; i += 3)
            {
                int i0 = triangleIndices[i];
                int i1 = triangleIndices[i + 1];
                int i2 = triangleIndices[i + 2];

                Vector3D edge1 = positions[i1] - positions[i0];
                Vector3D edge2 = positions[i2] - positions[i0];
                // The cross product of the two edges gives the face normal in the direction set by
                // the winding order (right-hand rule). A degenerate triangle gives a zero vector,
                // which is left as is and adds nothing to its corners.
                Vector3D normal = Vector3D.CrossProduct(edge1, edge2);
                if (normal.LengthSquared > 0) normal.Normalize();

                // Adding unit face normals at each corner weights every adjacent face equally,
                // whatever its size; the sums are normalized after the loop.
                normals[i0] += normal;
                normals[i1] += normal;
                normals[i2] += normal;

                double u0 = 0, v0 = 0, u1 = 0, v1 = 0, u2 = 0, v2 = 0;
                // Use round() to allow for a tolerance in normals calc to prevent flicking artifacts.
                double normalX = Math.Round(normal.X, 2);
                double normalY = Math.Round(normal.Y, 2);
                double normalZ = Math.Round(normal.Z, 2);
                double normalX_alt = Math.Round(normal.X, 5);
                double normalY_alt = Math.Round(normal.Y, 5);
                double normalZ_alt = Math.Round(normal.Z, 5);

                // Texture unit mapping approach on x axis, rotate +90 on X,Y,Z axis
                if ((normalX > 0 || normalX < -1) && normalY == 0 && normalZ == 0)
                {
                    bool useXZ = true;
                    if (useXZ)
                    {
                        // u is (X - minX) / X extent, and v is (Z - minZ) / Y extent because of
                        // the swapped box. With the box X 0..10, Y 0..4, Z 0..2, vertex (5,3,1)
                        // maps to u 0.5 and v 0.25.
                        u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        v0 = (positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ; // good
                    }
                    else
                    {
                        u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        double a = 
                            0.50;
                        double b = 
                            0.50;
                        v0 = (a*positions[i0].Y+b*positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = (a*positions[i1].Y+b*positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = (a*positions[i2].Y+b*positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                    }
                }

                // Texture unit mapping approach on y axis, flat on ground rotation
                else if (normalX == 0 && (normalY > 0 || normalY < 0) && normalZ == 0)
                {
                    bool useXZ = true;
                    if (useXZ)
                    {
                        u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        v0 = (positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ; // good
                    }
                    else
                    {
                        u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        double a =
                            0.50;
                        double b =
                            0.50;
                        v0 = (a * positions[i0].Y + b * positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = (a * positions[i1].Y + b * positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = (a * positions[i2].Y + b * positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                    }
                }

                // Texture unit mapping approach on z axis, rotate 180 on X axis
                else if (normalX == 0 && normalY == 0 && (normalZ > 0 || normalZ < 0))
                {
                    // Faces along Z take the blended branch, where v averages Y and Z before
                    // subtracting the offset.
                    bool useXZ = false;
                    if (useXZ)
                    {
                        u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        v0 = (positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ; // good
                    }
                    else
                    {
                        u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                        u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                        u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                        double a =
                            0.50;
                        double b =
                            0.50;
                        // With the same box, vertex (5,3,1) gives v = (0.5 * 3 + 0.5 * 1 - 0) / 4
                        // = 0.5, with u 0.5.
                        v0 = (a * positions[i0].Y + b * positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v1 = (a * positions[i1].Y + b * positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                        v2 = (a * positions[i2].Y + b * positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                    }
                }
                // Texture unit mapping approach on y axis, curved model except plates
                else if ((normalY > normalX && normalY > normalZ) ||
                    (normalY < normalX && normalY < normalZ))
                {
                    // A tilted face whose rounded Y component is the largest or the smallest of
                    // the three gets (0,0) at all three corners, so a texture shows one flat
                    // sample there. Examples are (0.6, 0.8, 0), where Y is largest, and (0.8,
                    // -0.6, 0), where Y is smallest.
                    u0 = 0;
                    u1 = 0;
                    u2 = 0;
                    v0 = 0;
                    v1 = 0;
                    v2 = 0;
                }
                else
                {
                    // The remaining faces, where Y lies between X and Z, such as (-0.6, 0, 0.8),
                    // use the blended projection.
                    u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                    u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                    u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                    double a =
                        0.50;
                    double b =
                        0.50;
                    v0 = (a * positions[i0].Y + b * positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                    v1 = (a * positions[i1].Y + b * positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                    v2 = (a * positions[i2].Y + b * positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;
                }

                // A vertex shared by triangles of different cases keeps the coordinates written by
                // the last triangle that touches it.
                textureCoordinates[i0] = new Point(u0, v0);
                textureCoordinates[i1] = new Point(u1, v1);
                textureCoordinates[i2] = new Point(u2, v2);
            }

            // Normalize all normals
            for (int i = 0; i < normals.Length; i++)
            {
                // Sums of zero length, at unused vertices or ones touched only by degenerate
                // faces, stay zero.
                if (normals[i].LengthSquared > 0) normals[i].Normalize();
            }

            // Fresh collections for the caller to assign to the mesh's Normals and
            // TextureCoordinates.
            return (new Vector3DCollection(normals), new PointCollection(textureCoordinates));
        }

        // Second function for generating normals and texture coordinates
        private static (Vector3DCollection normals, PointCollection textureCoordinates) GenerateNormalsAndTextureCoordinates1(List<int> triangleIndices, List<Point3D> positions)
        {
            // Normals are built exactly as in GenerateNormalsAndTextureCoordinates, but every
            // triangle uses the XZ projection, with no split by face direction.
            Vector3D[] normals = new Vector3D[positions.Count];
            Point[] textureCoordinates = new Point[positions.Count];

            // Calculate the bounding box of the model
            Rect3D boundingBox = CalculateBoundingBox(positions);

            for (int i = 0; i < triangleIndices.Count; i += 3)
            {
                int i0 = triangleIndices[i];
                int i1 = triangleIndices[i + 1];
                int i2 = triangleIndices[i + 2];

                Vector3D edge1 = positions[i1] - positions[i0];
                Vector3D edge2 = positions[i2] - positions[i0];
                Vector3D normal = Vector3D.CrossProduct(edge1, edge2);
                if (normal.LengthSquared > 0) normal.Normalize();

                normals[i0] += normal;
                normals[i1] += normal;
                normals[i2] += normal;

                // The swapped box gives u = (X - minX) / X extent and v = (Z - minZ) / Y extent. A
                // model with no X or Y extent gets infinite or NaN coordinates, since double
                // division does not throw.
                double u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                double v0 = (positions[i0].Z - boundingBox.Y) / boundingBox.SizeZ;
                double u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                double v1 = (positions[i1].Z - boundingBox.Y) / boundingBox.SizeZ;
                double u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                double v2 = (positions[i2].Z - boundingBox.Y) / boundingBox.SizeZ;

                textureCoordinates[i0] = new Point(u0, v0);
                textureCoordinates[i1] = new Point(u1, v1);
                textureCoordinates[i2] = new Point(u2, v2);
            }

            // Normalize all normals
            for (int i = 0; i < normals.Length; i++)
            {
                if (normals[i].LengthSquared > 0) normals[i].Normalize();
            }

            return (new Vector3DCollection(normals), new PointCollection(textureCoordinates));
        }

        // Third function for generating normals and texture coordinates
        private static (Vector3DCollection normals, PointCollection textureCoordinates) GenerateNormalsAndTextureCoordinates2(List<int> triangleIndices, List<Point3D> positions)
        {
            // Same normals again, with vertices projected onto X and Y for every triangle.
            Vector3D[] normals = new Vector3D[positions.Count];
            Point[] textureCoordinates = new Point[positions.Count];

            // Calculate the bounding box of the model
            Rect3D boundingBox = CalculateBoundingBox(positions);

            for (int i = 0; i < triangleIndices.Count; i += 3)
            {
                int i0 = triangleIndices[i];
                int i1 = triangleIndices[i + 1];
                int i2 = triangleIndices[i + 2];

                Vector3D edge1 = positions[i1] - positions[i0];
                Vector3D edge2 = positions[i2] - positions[i0];
                Vector3D normal = Vector3D.CrossProduct(edge1, edge2);
                if (normal.LengthSquared > 0) normal.Normalize();

                normals[i0] += normal;
                normals[i1] += normal;
                normals[i2] += normal;

                double u0 = (positions[i0].X - boundingBox.X) / boundingBox.SizeX;
                // With the swapped box, boundingBox.Z is the minimum Y and SizeY is the Z extent,
                // so v = (Y - minY) / Z extent. With the box X 0..10, Y 0..4, Z 0..2, vertex
                // (5,3,1) gives v = 3 / 2 = 1.5.
                double v0 = (positions[i0].Y - boundingBox.Z) / boundingBox.SizeY;
                double u1 = (positions[i1].X - boundingBox.X) / boundingBox.SizeX;
                double v1 = (positions[i1].Y - boundingBox.Z) / boundingBox.SizeY;
                double u2 = (positions[i2].X - boundingBox.X) / boundingBox.SizeX;
                double v2 = (positions[i2].Y - boundingBox.Z) / boundingBox.SizeY;

                textureCoordinates[i0] = new Point(u0, v0);
                textureCoordinates[i1] = new Point(u1, v1);
                textureCoordinates[i2] = new Point(u2, v2);
            }

            // Normalize all normals
            for (int i = 0; i < normals.Length; i++)
            {
                if (normals[i].LengthSquared > 0) normals[i].Normalize();
            }

            return (new Vector3DCollection(normals), new PointCollection(textureCoordinates));
        }
    }
}
