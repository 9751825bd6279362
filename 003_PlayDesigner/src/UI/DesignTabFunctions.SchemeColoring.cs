/*
 * Applies a design's color scheme and saved color overrides to the 3D models of its components,
 * and rebuilds the ground plane under them. Scheme recoloring gathers the color prefixes a
 * component's meshes carry through ColorManager, keeps the scheme's ColorSetting entries whose
 * Prefix matches, and hands each prefix and color to RecolorComponentByPrefix or
 * RecolorPreviewComponentByPrefix. Saved overrides are looked up first in the post entries of
 * dependent components, then in the 2D component's ColorOverrides, with the scheme color used
 * last. 2D and 3D components are paired by sharing one ID, so bulk methods for posts, attachments
 * and the whole viewport start from one side and look up the other. Components whose file name
 * contains "Berm_" bypass the scheme and follow the ground color; other helpers walk Model3DGroup
 * trees to swap diffuse brushes or opacity and report material values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;
using System.Net.WebSockets;
using System.Windows.Media.Effects;
namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {

        /// <summary>
        /// Colors a 3D component straight from the scheme through RecolorPreviewComponentByPrefix,
        /// ignoring every saved override and needing no 2D counterpart; components whose own
        /// FileName contains "Berm_" are left unchanged.
        /// </summary>
        public static void ColorComponentUsingScheme(DesignTab dt, PlayDesigner.Data_Structures.Component3D component3D, PlayDesignerData.COLOR.ColorScheme scheme)
        {
            try
            {
                if (component3D != null)
                {
                    if (!component3D.FileName.Contains("Berm_"))
                    {
                        // One prefix is listed per mesh that has one, so repeats are possible;
                        // with two meshes mapping to the same prefix, prefixList has 2 entries
                        // while the scheme may supply only 1 matching setting, and the early break
                        // below is then never reached.
                        List<string> prefixList = GetPrefixListForComponent(component3D);
                        List<ColorSetting> listcs = new List<ColorSetting>();
                        foreach (ColorSetting cs in scheme)
                        {
                            if (prefixList.Contains(cs.Prefix))
                                listcs.Add(cs);
                            // Stops scanning the scheme once as many settings as listed prefixes
                            // were collected; a scheme holding the same prefix twice adds both
                            // entries, and the later one is applied last.
                            if (listcs.Count == prefixList.Count)
                                break;
                        }

                        // Settings are applied in scheme order, not in mesh order.
                        foreach (ColorSetting cs in listcs)
                        {
                            RecolorPreviewComponentByPrefix(dt, component3D, cs.Prefix, cs.ColorName); //we want to override everything
                        }

                    }
                }
                
            }
            catch(Exception ex)
            {
                // The exception is only written to the console, so prefixes not yet applied keep
                // their previous color.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Needs the 2D component with the same ID; when none is found neither branch runs and the
        /// 3D model is left as it is. A berm sends the call to ColorAllBerms, which handles every
        /// berm rather than only this one.
        /// </summary>
        public static void RecolorComponentUsingScheme(DesignTab dt, PlayDesigner.Data_Structures.Component3D component3D, PlayDesignerData.COLOR.ColorScheme scheme)
        {
            try
            {
                
                if (component3D != null)
                {
                    // The berm check uses the 2D component's FileName, unlike
                    // ColorComponentUsingScheme, which checks the 3D one.
                    PlayDesigner.Data_Structures.Component2D comp2d = GetComponent2DFromID(dt, component3D.ID);
                    if(comp2d != null && !comp2d.FileName.Contains("Berm_"))
                    {
                        List<string> prefixList = GetPrefixListForComponent(component3D);
                        List<ColorSetting> listcs = new List<ColorSetting>();
                        foreach (ColorSetting cs in scheme)
                        {
                            if (prefixList.Contains(cs.Prefix))
                                listcs.Add(cs);
                            if (listcs.Count == prefixList.Count)
                                break;
                        }

                        foreach (ColorSetting cs in listcs)
                        {
                            // The lookup depends only on comp2d, not on the current prefix, so a
                            // post override found here is applied to every prefix of the
                            // component. Order of precedence: dependent post override, then
                            // ColorOverrides for the prefix, then the scheme color.
                            string savedcoloroverride = GetColorOverrideFromDependents(dt, comp2d);
                            if (savedcoloroverride == string.Empty)
                            {
                                if (comp2d.ColorOverrides.Count > 0 && comp2d.ColorOverrides.ContainsKey(cs.Prefix))
                                {
                                    savedcoloroverride = comp2d.ColorOverrides[cs.Prefix];
                                }
                                // Example: scheme gives "Posts_" color X and
                                // ColorOverrides["Posts_"] holds Y with no post override found, so
                                // Y is used; a prefix without an entry falls back to its scheme
                                // color.
                                RecolorComponentByPrefix(dt, component3D, cs.Prefix, savedcoloroverride == string.Empty ? cs.ColorName : savedcoloroverride); //use the saved override or the default color
                            }                                
                            else
                                RecolorComponentByPrefix(dt, component3D, cs.Prefix, savedcoloroverride); //override the default color
                        }
                        
                    }
                    else if(comp2d != null && comp2d.FileName.Contains("Berm_"))
                    {
                        // Reached only when the 2D component exists and is a berm.
                        ColorAllBerms(dt);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Walks the IDs in comp2d.DependentComponents in order, and for each one that resolves to
        /// a 2D component scans its PostLocations for an entry whose PostID matches comp2d.ID. The
        /// first match returns its PostOverrideColor; no dependents, no resolvable dependents or no
        /// matching entry all give string.Empty.
        /// </summary>
        public static string GetColorOverrideFromDependents(DesignTab dt, PlayDesigner.Data_Structures.Component2D comp2d)
        {
            string coloroverride = string.Empty;
            if(comp2d.DependentComponents.Count > 0)
            {
                
                foreach(Guid g in comp2d.DependentComponents)
                {

                    PlayDesigner.Data_Structures.Component2D depcomp2d = GetComponent2DFromID(dt, g);
                    if (depcomp2d != null)
                    {
                        if (depcomp2d.PostLocations.Count > 0)
                        {
                            foreach (PlayDesigner.Data_Structures.PostInformation pi in depcomp2d.PostLocations)
                            {
                                // IDs are compared by their text forms, so the match holds
                                // whenever PostID prints the same as the Guid.
                                if (comp2d.ID.ToString() == pi.PostID.ToString())
                                {
                                    coloroverride = pi.PostOverrideColor;
                                    return coloroverride;
                                }

                            }
                        }
                    }



                }

            }
            return string.Empty;
        }

        //This is used when holding down the color curtain buttons
        //postsToSwap is a list of posts affected by using the color curtain buttons
        public static void RecolorPosts(DesignTab dt, List<Guid> postsToSwap)
        {
           
            // One try wraps the whole loop, so an exception for one post ends the work for every
            // post after it in the list.
            try
            {
                foreach (Guid g in postsToSwap)
                {
                    // IDs with no 2D component are skipped; a post with a 2D component but no 3D
                    // model still has its accessories recolored.
                    if (GetComponent2DFromID(dt, g) != null)
                    {
                        PlayDesigner.Data_Structures.Component3D comp3d = GetComponent3DFromID(dt, g);
                        PlayDesigner.Data_Structures.Component2D comp2d = GetComponent2DFromID(dt, g);


                        if (comp3d != null)
                            RecolorComponentUsingScheme(dt, comp3d, dt.KCD_Data.ColorScheme);

                        // Accessories go through the full scheme recolor, which looks up their own
                        // overrides, unlike RecolorPost, which gives them the post's override.
                        foreach (PlayDesigner.Data_Structures.AccessoryInformation accInfo in comp2d.AccessoryLocations)
                        {

                            PlayDesigner.Data_Structures.Component3D accessory3D = GetComponent3DFromID(dt, accInfo.AccessoryID);
                            if (accessory3D != null)
                                RecolorComponentUsingScheme(dt, accessory3D, dt.KCD_Data.ColorScheme);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


        //This is used when holding down the color curtain buttons
        public static void RecolorPost(DesignTab dt, Guid postID)
        {

            var postsToSwap = true;
            if (postsToSwap)
            {
                // Without a 2D component nothing is recolored, but the layout update below still
                // runs.
                PlayDesigner.Data_Structures.Component2D comp2d = GetComponent2DFromID(dt, postID);
                if (comp2d != null)
                {
                    PlayDesigner.Data_Structures.Component3D post = GetComponent3DFromID(dt, postID);
                    if (post != null)
                        RecolorComponentUsingScheme(dt, post, dt.KCD_Data.ColorScheme);

                    foreach (PlayDesigner.Data_Structures.AccessoryInformation accInfo in comp2d.AccessoryLocations)
                    {

                        PlayDesigner.Data_Structures.Component3D accessory3D = GetComponent3DFromID(dt, accInfo.AccessoryID);
                        if (accessory3D != null)
                        {
                            // The override comes from the post's dependents, not the accessory's.
                            // When present, only the accessory meshes under the "Posts_" prefix
                            // take it and its other prefixes keep their colors; otherwise the
                            // accessory receives a full scheme recolor.
                            string savedcoloroverride = GetColorOverrideFromDependents(dt, comp2d);
                            if (savedcoloroverride == string.Empty)
                                RecolorComponentUsingScheme(dt, accessory3D, dt.KCD_Data.ColorScheme);
                            else
                                RecolorComponentByPrefix(dt, accessory3D, "Posts_", savedcoloroverride);
                        }
                            
                    }
                }
            }
            // No exception handling here, so any failure in the lookups or recolors reaches the
            // caller, including RecolorAllPosts.
            dt.UpdateLayout();
        }

        /// <summary>
        /// Selects the 2D components on the design panel whose Family, upper-cased, is "POSTS" or
        /// "POSTS - REVOLUTION", so the match ignores case. Each goes through RecolorPost, so the
        /// layout is updated once per post.
        /// </summary>
        public static void RecolorAllPosts(DesignTab dt)
        {
            
            List<string> posttypes = new List<string>() { "POSTS", "POSTS - REVOLUTION" };
            var posts = from pc in dt.DesignPanel.Children.Cast<UIElement>() where pc is PlayDesigner.Data_Structures.Component2D && posttypes.Contains((pc as PlayDesigner.Data_Structures.Component2D).Family.ToUpper()) select pc as PlayDesigner.Data_Structures.Component2D;
            foreach(PlayDesigner.Data_Structures.Component2D post in posts)
            {
                RecolorPost(dt, post.ID);
            }
        }

        /// <summary>
        /// Returns every mesh name in the component's Geometry map, sorted with the default string
        /// comparer and keeping repeats; a component without geometry gives an empty list.
        /// </summary>
        public static List<string> GetMeshListForComponent(PlayDesigner.Data_Structures.Component3D component3D)
        {
            List<string> meshlist = new List<string>();
            var meshStrings = component3D.Geometry.OrderBy(mesh => $"{mesh.Value}").Select(mesh => $"{mesh.Value}");
            if (meshStrings.Count() > 0)
                meshlist = meshStrings.ToList();
            return meshlist;
        }

        /// <summary>
        /// Produces one prefix per mesh, in the Geometry map's enumeration order, skipping meshes
        /// whose name ColorManager maps to no prefix and keeping repeats; ColorComponentUsingScheme
        /// and RecolorComponentUsingScheme rely on this list.
        /// </summary>
        public static List<string> GetPrefixListForComponent(PlayDesigner.Data_Structures.Component3D component3D)
        {
            List<string> prefixlist = new List<string>();
            foreach (KeyValuePair<MeshGeometry3D, string> entry in component3D.Geometry)
            {
                string meshName = $"{entry.Value}";
                if (ColorManager.Instance.GetPrefixFromMeshName(meshName) == null)
                {
                    continue;
                }
                prefixlist.Add(ColorManager.Instance.GetPrefixFromMeshName(meshName));
            }
            return prefixlist;
        }

        /// <summary>
        /// For each mesh name (sorted) that has a prefix, walks every top-level child of the
        /// component's Content and records that child's material values under the mesh's name and
        /// prefix. The values come from the children, not from the mesh, so 2 prefixed meshes over
        /// 3 qualifying child groups give 6 records. Content that is not a Model3DGroup gives an
        /// empty list.
        /// </summary>
        public static List<AdvPrefixColorData> GetPrefixColorListForComponent(PlayDesigner.Data_Structures.Component3D component3D)
        {
            List<AdvPrefixColorData> advprefixcolorlist = new List<AdvPrefixColorData>();
            var meshStrings = component3D.Geometry.OrderBy(mesh => $"{mesh.Value}");
            //get the group
            foreach (KeyValuePair<MeshGeometry3D, string> entry in meshStrings)
            {
                string meshName = $"{entry.Value}";
                
                string prefix = ColorManager.Instance.GetPrefixFromMeshName(meshName);
                if (ColorManager.Instance.GetPrefixFromMeshName(meshName) == null)
                {
                    continue;
                }
                
                if (( component3D.Content as Model3DGroup) != null && ((component3D.Content as Model3DGroup).Children) != null)
                {
                    Model3DCollection mc = ((component3D.Content as Model3DGroup).Children);
                    if (mc != null)
                    {
                        if (mc.Count() > 0)
                        {
                            foreach (Model3D d in mc)
                            {
                                string bv = string.Empty;
                                string cv = string.Empty;
                                string av = string.Empty;
                                string sv = string.Empty;
                                MaterialGroup mg = null;
                                DiffuseMaterial df = null;
                                SpecularMaterial sc = null;
                                // Only child groups with at least one child are read; other
                                // Model3D types at this level are skipped.
                                if ((d as Model3DGroup) != null && (d as Model3DGroup).Children.Count > 0)
                                {
                                    Model3DGroup modelgroup = (d as Model3DGroup);
                                    // When the first child is a geometry, only that first
                                    // geometry's material is read, and only when it is a
                                    // MaterialGroup.
                                    if (modelgroup.Children.First() is GeometryModel3D)
                                    {
                                        GeometryModel3D gm = (modelgroup.Children.First() as GeometryModel3D);
                                        if (gm.Material != null && (gm.Material as MaterialGroup) != null)
                                        {
                                            mg = (gm.Material as MaterialGroup);
                                            if (mg.Children.Count > 0)
                                            {
                                                // If a MaterialGroup holds several DiffuseMaterials
                                                // the last one's values are kept; brush, color and
                                                // ambient color are stored as their ToString text.
                                                foreach(Material m in mg.Children)
                                                {
                                                    if (m as DiffuseMaterial != null)
                                                    {
                                                        df = (m as DiffuseMaterial);
                                                        bv = $"{df.Brush.ToString()}";
                                                        cv = $"{df.Color.ToString()}";
                                                        av = $"{df.AmbientColor.ToString()}";
                                                    }
                                                    else if(m as SpecularMaterial != null)
                                                    {
                                                        sc = (m as SpecularMaterial);
                                                    }
                                                }
                                            }

                                            // A record is added even when the MaterialGroup has no
                                            // children, with empty strings and null materials.
                                            AdvPrefixColorData a = new AdvPrefixColorData()
                                            {
                                                Prefix = prefix,
                                                MeshName = $"{meshName}",
                                                BrushValue = bv,
                                                ColorValue = cv,
                                                AmbientValue = av,
                                                MaterialGroup = mg,
                                                DiffuseMaterial = df,
                                                SpecularMaterial = sc
                                            };

                                            advprefixcolorlist.Add(a);
                                        }

                                    }
                                    else if (modelgroup.Children.First() is Model3DGroup)
                                    {
                                        Model3DGroup mg1G = (d as Model3DGroup);
                                        //we are going to drill down to the individual geometric model 3ds that were combined since they had different entries

                                        if (mg1G.Children.Count > 0)
                                        {
                                            foreach (Model3D mm in mg1G.Children)
                                            {
                                                if (mm as Model3DGroup != null)
                                                {
                                                    Model3DGroup mg2G = (mm as Model3DGroup);
                                                    foreach(Model3D mgd in mg2G.Children)
                                                    {
                                                        if (mgd as GeometryModel3D != null)
                                                        {
                                                            GeometryModel3D gm = (mgd as GeometryModel3D);
                                                            if (gm.Material != null && (gm.Material as MaterialGroup) != null)
                                                            {
                                                                mg = (gm.Material as MaterialGroup);
                                                                if (mg.Children.Count > 0)
                                                                {
                                                                    foreach (Material m in mg.Children)
                                                                    {
                                                                        if (m as DiffuseMaterial != null)
                                                                        {
                                                                            df = (m as DiffuseMaterial);
                                                                            bv = $"{df.Brush.ToString()}";
                                                                            cv = $"{df.Color.ToString()}";
                                                                            av = $"{df.AmbientColor.ToString()}";
                                                                        }
                                                                        else if (m as SpecularMaterial != null)
                                                                        {
                                                                            sc = (m as SpecularMaterial);
                                                                        }
                                                                    }
                                                                }

                                                                // The mesh name gets "*" appended, which separates
                                                                // these nested records from the direct ones above.
                                                                AdvPrefixColorData a = new AdvPrefixColorData()
                                                                {
                                                                    Prefix = prefix,
                                                                    MeshName = $"{meshName}*",
                                                                    BrushValue = bv,
                                                                    ColorValue = cv,
                                                                    AmbientValue = av,
                                                                    MaterialGroup = mg,
                                                                    DiffuseMaterial = df,
                                                                    SpecularMaterial = sc
                                                                };

                                                                advprefixcolorlist.Add(a);
                                                            }  
                                                        }
                                                    }


                                                }
                                            }
                                        }

                                    }
                                    
                                }

                            }
                        }
                            
                    }
                }
            }
            return advprefixcolorlist;
        }



        /// <summary>
        /// Returns the first entry of ColorManager's ColorableItemsList whose Prefix is a leading,
        /// case-sensitive substring of meshname, or null if none is. List order decides between
        /// overlapping prefixes: with "Post" listed before "Posts_", "Posts_A" yields "Post". The
        /// length check keeps Substring from throwing on short names. The window argument is not
        /// read.
        /// </summary>
        public static string GetPrefixFromMeshName(MainWindow mw, string meshname)
        {
            var cs = ColorManager.Instance.ColorableItemsList.Where(mn => meshname.Length >= mn.Prefix.Length && meshname.Substring(0, mn.Prefix.Length) == mn.Prefix);
            if (cs.Count() > 0)
            {
                return cs.First().Prefix;
            }
            
            return null;
        }

        /// <summary>
        /// Same first-match prefix search as GetPrefixFromMeshName, without the window argument;
        /// null when nothing matches.
        /// </summary>
        public static string GetPrefixFromMesh(string mesh)
        {
            
            var cs = ColorManager.Instance.ColorableItemsList.Where(mn => mesh.Length >= mn.Prefix.Length && mesh.Substring(0, mn.Prefix.Length) == mn.Prefix);
            if (cs.Count() > 0)
            {
                return cs.First().Prefix;
            }

            return null;
        }

        /// <summary>
        /// Formats the overrides as a header line followed by one "key = value" line per entry,
        /// with no newline after the last. Example: {"Posts_": "Red", "Roof_": "Blue"} gives "Color
        /// Overrides:", "Posts_ = Red", "Roof_ = Blue" joined by Environment.NewLine. No overrides
        /// gives string.Empty.
        /// </summary>
        public static string GetColorOverridesForComponent2D(PlayDesigner.Data_Structures.Component2D comp2d)
        {
            string coloroverrides = string.Empty;
            if (comp2d.ColorOverrides.Count > 0)
            {
                coloroverrides = $"Color Overrides:{Environment.NewLine}";
                var count = 0;
                foreach(KeyValuePair<string, string> entry in comp2d.ColorOverrides)
                {
                    if(count < comp2d.ColorOverrides.Count - 1)
                        coloroverrides += $"{entry.Key} = {entry.Value}{Environment.NewLine}";
                    else
                        coloroverrides += $"{entry.Key} = {entry.Value}";
                    count++;
                }
            }

            return coloroverrides;
        }



        /// <summary>
        /// Linear scan for an exact, case-sensitive key match; string.Empty when the prefix has no
        /// override.
        /// </summary>
        private static string GetColorOverridesForComponent2DPrefix(PlayDesigner.Data_Structures.Component2D comp2d, string prefix)
        {
            foreach (KeyValuePair<string, string> entry in comp2d.ColorOverrides)
            {
                if (entry.Key == prefix)
                    return entry.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives the same result as GetColorOverridesForComponent2DPrefix: the override for an
        /// exact prefix key, or string.Empty.
        /// </summary>
        public static string GetOverrideColorForComponent2D(PlayDesigner.Data_Structures.Component2D comp2d, string prefix)
        {
            string overridecolor = string.Empty;
            foreach (KeyValuePair<string, string> entry in comp2d.ColorOverrides)
            {
                if (entry.Key == prefix)
                {
                    return entry.Value;
                }
            }
            return overridecolor;
        }

        /// <summary>
        /// Depth-first walk over the model tree: nested groups recurse, and each GeometryModel3D is
        /// passed on with the component's FileName, which the mesh-name lookup needs. Other Model3D
        /// types, such as lights, are ignored.
        /// </summary>
        public static void ColorSelectGroup(PlayDesigner.Data_Structures.Component3D component3D, Model3DGroup group, string prefix, Color color, double opacitySetting)
        {
            foreach (var child in group.Children)
            {
                if (child is Model3DGroup)
                {
                    ColorSelectGroup(component3D, child as Model3DGroup, prefix, color, opacitySetting);
                }
                else if (child is GeometryModel3D)
                {
                    ColorSelectGeometry(child as GeometryModel3D, component3D.FileName, prefix, color, opacitySetting);
                }
            }
        }


        /// <summary>
        /// Same walk as the overload above, but only opacity is changed and the existing brushes
        /// are kept.
        /// </summary>
        public static void ColorSelectGroup(PlayDesigner.Data_Structures.Component3D component3D, Model3DGroup group, string prefix, double opacitySetting)
        {
            foreach (var child in group.Children)
            {
                if (child is Model3DGroup)
                {
                    ColorSelectGroup(component3D, child as Model3DGroup, prefix, opacitySetting);
                }
                else if (child is GeometryModel3D)
                {
                    ColorSelectGeometry(child as GeometryModel3D, component3D.FileName, prefix, opacitySetting);
                }
            }
        }


        /// <summary>
        /// Resolves the mesh's name through MeshManager from the file name and mesh; only meshes
        /// whose name starts with prefix are changed. A Geometry that is not a MeshGeometry3D fails
        /// the cast, and the exception is written to the console.
        /// </summary>
        public static void ColorSelectGeometry(GeometryModel3D child, string filename, string prefix, Color color, double opacitySetting)
        {
            try
            {
                var geo = child;
                var mesh = (MeshGeometry3D)geo.Geometry;
                var meshName = $"{PlayDesigner.Data_Structures.MeshManager.Instance.GetMeshName(filename, mesh)}";
                if (meshName.StartsWith(prefix))
                {

                    if (geo.Material is MaterialGroup)
                    {
                        // The material is cloned and the clone assigned back, so the change works
                        // on a modifiable copy and leaves the original MaterialGroup unchanged for
                        // any other model using it.
                        MaterialGroup mg = (MaterialGroup)geo.Material.Clone();
                        foreach (var material in mg.Children)
                        {
                            var df = material as DiffuseMaterial;
                            if (df != null)
                            {
                                // A new SolidColorBrush starts at opacity 1, so the check below
                                // always passes here and every recolored diffuse brush takes
                                // opacitySetting.
                                df.Brush = new SolidColorBrush(color);
                                if (df.Brush.Opacity == 1 || df.Brush.Opacity == 0.4)
                                    df.Brush.Opacity = opacitySetting;
                            }

                        }
                        geo.Material = mg;
                    }
                }



            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


        /// <summary>
        /// Builds a 128 by 128 Grid holding a rectangle filled with backgroundcolor and given a
        /// noise shader effect with the given size and intensity; version 1 uses SimplexNoise,
        /// version 2 SimplexNoiseVer2, and any other version returns the Grid with no children.
        /// </summary>
        private static FrameworkElement CreateRectangleWithSimplexNoise(Color backgroundcolor, double size, double intensity, int version)
        {
            Grid container = new Grid() { Width = 128, Height = 128 };
            Rectangle rect = new Rectangle
            {
                Width = container.Width,
                Height = container.Height,
            };

            

            switch (version)
            {
                case 1:
                    SimplexNoise fullEffect = new SimplexNoise()
                    {
                        Size = size,
                        Intensity = intensity,};
                    // The DrawingBrush covers the rectangle from (0,0) to its full width and
                    // height, so the whole area carries the solid color under the effect.
                    rect.Fill = new DrawingBrush(new GeometryDrawing(new SolidColorBrush(backgroundcolor), null, new RectangleGeometry(new Rect(0, 0, rect.Width, rect.Height))));
                    rect.Stretch = Stretch.Uniform;
                    rect.Effect = fullEffect;
                    container.Children.Add(rect);
                    break;
                case 2:
                    SimplexNoiseVer2 fullEffect2 = new SimplexNoiseVer2()
                    {
                        Size = size,
                        Intensity = intensity,
                    };
                    rect.Fill = new DrawingBrush(new GeometryDrawing(new SolidColorBrush(backgroundcolor), null, new RectangleGeometry(new Rect(0, 0, rect.Width, rect.Height))));
                    rect.Stretch = Stretch.Uniform;
                    rect.Effect = fullEffect2;
                    container.Children.Add(rect);
                    break;
                default:
                    break;

            }
            
            return container;
        }

        /// <summary>
        /// Changes opacity only, on a cloned MaterialGroup as in the overload above. Only brushes
        /// whose opacity is exactly 1 or 0.4 are changed: 0.4 applied to a brush at 1 gives 0.4, a
        /// later call with 1 restores it, and a brush at 0.7 is never touched.
        /// </summary>
        public static void ColorSelectGeometry(GeometryModel3D child, string filename, string prefix, double opacitySetting)
        {
            try
            {
                var geo = child;
                var mesh = (MeshGeometry3D)geo.Geometry;
                var meshName = $"{PlayDesigner.Data_Structures.MeshManager.Instance.GetMeshName(filename, mesh)}";
                if (meshName.StartsWith(prefix))
                {

                    if (geo.Material is MaterialGroup)
                    {
                        MaterialGroup mg = (MaterialGroup)geo.Material.Clone();
                        foreach (var material in mg.Children)
                        {
                            var df = material as DiffuseMaterial;
                            if (df != null )
                            {
                                if (df.Brush.Opacity == 1 || df.Brush.Opacity == 0.4)
                                    df.Brush.Opacity = opacitySetting;
                            }

                        }
                        geo.Material = mg;
                    }
                }



            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        //This is used to create, or update, the terrain for the current design.
        public static void ClearAndCreateGroundPlane(DesignTab dt, double offset)
        {
            // Clearing first means repeated calls replace the terrain instead of stacking planes.
            dt._quavivanViewport3D.ClearGroundPlane();

            // With an empty scene the extents are empty, so the old plane is removed and no new
            // one is added.
            Rect3D extents = dt._quavivanViewport3D.Extents;
            if (extents != Rect3D.Empty)
            {
                // Only a ground color of exactly RGB(0,0,1) takes the textured branch; every other
                // color gets a plain colored plane.
                if (dt.GroundColor == Color.FromRgb(0, 0, 1))
                {
                    string serverpath = PlayDesigner.Data_Structures.PDU.Instance.Rep_ServerPath;
                    // Server path choice: Rep_ServerPath by default, Dev_ServerPath for an
                    // administrator with library "AUTO", Internal_ServerPath for internal or sold
                    // users with library "AUTO"; the comparisons ignore case through ToUpper.
                    if (PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PlayDesigner.Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        serverpath = PlayDesigner.Data_Structures.PDU.Instance.Dev_ServerPath;
                    }
                    else if ((PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() == "INTERNAL" || PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() == "SOLD") && PlayDesigner.Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        serverpath = PlayDesigner.Data_Structures.PDU.Instance.Internal_ServerPath;
                    }
                    // The plane spans from the extents' near corner to Location plus Size, the far
                    // corner, with its texture looked up from ColorManager by the ground color's
                    // name.
                    dt._quavivanViewport3D.AddTexturedGroundPlane(serverpath, extents.Location, extents.Location + (Vector3D)(extents.Size), offset, dt.GroundColor, PlayDesignerData.COLOR.ColorManager.Instance.GetGroundTexture(dt.GroundColorName));
                }
                else
                {
                    // Same span as the textured plane, filled with the plain ground color.
                    dt._quavivanViewport3D.AddGroundPlane(extents.Location, extents.Location + (Vector3D)(extents.Size), offset, dt.GroundColor, 0.0);
                }

            }
        }

        //This checks to see if we have any berms being displayed in the design, and if so will assign the color based on the current color scheme
        public static void MatchBermToGroundColor(DesignTab dt)
        {
            // Each berm component is handled in its own try, so one failing berm does not stop the
            // rest; berms without a 3D model are skipped.
            foreach (UIElement design_component in dt.DesignPanel.Children)
            {
                if (design_component is PlayDesigner.Data_Structures.Component2D && (design_component as PlayDesigner.Data_Structures.Component2D).FileName.Contains("Berm_"))
                {
                    try
                    {
                        PlayDesigner.Data_Structures.Component2D component2D = (design_component as PlayDesigner.Data_Structures.Component2D);
                        PlayDesigner.Data_Structures.Component3D component3D = GetComponent3DFromID(dt, component2D.ID);
                        if (component3D != null)
                        {
                            SolidColorBrush tempBrush = new SolidColorBrush(dt.GroundColor); //We have to deal with some rounding issues when the color is coming from the file, so we rebuild it and run it through color getter to get the actual currently
                                                                                            //stored value
                            RecolorComponentByPrefix(dt, component3D, "GroundColor_", ColorManager.Instance.GetColorNameFromColor("GroundColor_", dt.GroundColor));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        //This rebuilds the design colors based on the current color scheme
        public static void RecolorAllUsingScheme(DesignTab dt, PlayDesignerData.COLOR.ColorScheme scheme)
        {
            // Recolors every Component3D in the viewport through RecolorComponentUsingScheme;
            // exceptions per component are discarded without logging. Each berm found triggers
            // ColorAllBerms, so with 3 berms ColorAllBerms runs 3 times.
            var isrecolor = true;
            if (isrecolor)
            {


                // Visuals that are not Component3D, such as the ground plane, are skipped.
                foreach (Visual3D children in dt._quavivanViewport3D.Children)
                {
                    if (children is PlayDesigner.Data_Structures.Component3D)
                    {
                        try
                        {
                            PlayDesigner.Data_Structures.Component3D component3D = (children as PlayDesigner.Data_Structures.Component3D);

                            RecolorComponentUsingScheme(dt, component3D, scheme);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Collects the 2D components on the design panel flagged IsAttachment, maps them to their
        /// 3D models through GetListofComponent3DFrom2D, and recolors those with the design's
        /// current scheme; nothing runs when there are no attachments or none has a 3D model.
        /// </summary>
        public static void RecolorAllAttachments(DesignTab dt)
        {
            var comp2d = from comp in dt.DesignPanel.Children.Cast<UIElement>() where comp is PlayDesigner.Data_Structures.Component2D && (comp as PlayDesigner.Data_Structures.Component2D).IsAttachment select comp as PlayDesigner.Data_Structures.Component2D;
            if (comp2d.Count() > 0)
            {
                var comp3d = GetListofComponent3DFrom2D(dt, comp2d.ToList());
                if (comp3d.Count > 0)
                    RecolorComponentsByScheme(dt, comp3d, dt.KCD_Data.ColorScheme);
            }
        }
    }
}
