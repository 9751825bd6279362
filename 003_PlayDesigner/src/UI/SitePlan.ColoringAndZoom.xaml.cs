/*
 * Clears the SitePlan window's 3D viewport, collects text box elements from tab XML, recolors 3D
 * components and zooms the 2D plan. Recoloring passes from RecolorComponentUsingPrefix through the
 * recursive ColorGroup to ColorGeometry, which replaces the materials of meshes whose names start
 * with a prefix and applies opacity overrides from PDU.Instance. The Zoom overloads scale the
 * LayoutTransform of the SitePlan2DScroller content and multiply CurrentZoomFactor by each scale
 * they apply. The ScrollToPanelPositionCentered overloads rely on that value to turn plan
 * coordinates into scroll offsets. ZoomWindow and ZoomToExtents build on Zoom(factor). Most
 * methods catch exceptions and write the message to the console instead of throwing.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Removes every ModelVisual3D child of SitePlanViewport3D except those whose Content is an
        /// AmbientLight or DirectionalLight, and leaves children of other Visual3D types alone.
        /// Targets are gathered first and removed in a second loop, because changing Children while
        /// the foreach enumerates it would invalidate the enumerator.
        /// </summary>
        private void ClearModelVisual3DElements()
        {
            List<ModelVisual3D> removeList = new List<ModelVisual3D>();
            foreach (Visual3D child in SitePlanViewport3D.Children)
            {
                // Only the Content's own type is checked, so a ModelVisual3D whose Content is a
                // Model3DGroup is removed even if that group holds lights.
                if (child is ModelVisual3D model3D && (model3D.Content is AmbientLight || model3D.Content is DirectionalLight))
                {
                    continue;
                }
                else if (child is ModelVisual3D)
                    removeList.Add(child as ModelVisual3D);
            }

            // Remove all visuals of type ModelVisual3D from the viewport
            foreach (ModelVisual3D child in removeList)
            {
                SitePlanViewport3D.Children.Remove(child);
            }
        }

        /// <summary>
        /// Scans each tab element in dt.TopViewStructureTabElements and sorts the UIElement
        /// descendants under its UIElements node into two lists by their ControlDescription
        /// attribute. Both out lists are created before any work, so callers always get non-null
        /// lists, possibly empty, even when scanning fails.
        /// </summary>
        private void AddRanges_PTB_TB(DesignTab dt, out List<XElement> quavivanTBElements, out List<XElement> textboxElements)
        {
            quavivanTBElements = new List<XElement>();
            textboxElements = new List<XElement>();

            try
            {
                foreach (XElement tabElement in dt.TopViewStructureTabElements)
                {
                    // Each query sits in its own try. A tab without a UIElements child throws, and
                    // so does a UIElement without a ControlDescription attribute, because the
                    // Where runs lazily inside AddRange. The exception is swallowed and scanning
                    // goes on with the next query or tab.
                    try
                    {
                        // Find Quavivan text box elements
                        var groups_ptbs = tabElement
                        .Element("UIElements")
                            .Descendants()
                            .Where(elm => elm.Name == "UIElement" &&
                                        elm.Attribute("ControlDescription").Value.Contains("QuavivanTextBox"));

                        quavivanTBElements.AddRange(groups_ptbs);
                    }
                    catch { }

                    // "QuavivanTextBox" also contains "TextBox", so it is excluded explicitly to
                    // keep the two lists disjoint; descriptions containing "LEGEND" are left out
                    // as well.
                    try
                    {
                        // Find plain text box elements, excluding legends
                        var groups_tb = tabElement
                        .Element("UIElements")
                            .Descendants()
                            .Where(elm => elm.Name == "UIElement" &&
                                        elm.Attribute("ControlDescription").Value.Contains("TextBox")
                                        && !elm.Attribute("ControlDescription").Value.Contains("QuavivanTextBox") &&
                                        !elm.Attribute("ControlDescription").Value.Contains("LEGEND"));

                        textboxElements.AddRange(groups_tb);
                    }
                    catch { };
                }
            }
            catch (Exception ex)
            {
                // This outer catch only sees failures outside the per-tab tries, such as
                // enumerating TopViewStructureTabElements itself. The lists keep whatever was
                // added before the failure.
                Console.WriteLine(ex.Message);
            }
        }

        private void MoveAllComponents(List<Component3D> structure3DComponents, Point TL)
        {
            bool test = false;
            if (test)
            {
                Point3D TransPrevious3D = new Point3D(0, 0, 0);
                Point3D TransCurrent3D = new Point3D(TL.X, 0, TL.Y);
                Vector3D TransVec3D = new Vector3D(TransCurrent3D.X - TransPrevious3D.X, 0, TransCurrent3D.Y - TransPrevious3D.Y);
                if (structure3DComponents.Count > 0)
                {
                    foreach (Component3D component in structure3DComponents)
                    {
                        MatrixTransform3D transform = (component.Transform as MatrixTransform3D);
                        TranslateTransform3D TeestTransSpot3D = new TranslateTransform3D(TransVec3D);
                        MatrixTransform3D ResultingTrasForm = new MatrixTransform3D(transform.Matrix * TeestTransSpot3D.Value);
                        component.Transform = ResultingTrasForm;
                    }
                }
            }
        }
        #region Coloring

        // Static method using singleton for color retrieval
        public static void RecolorComponentUsingPrefix(Component3D component3D, string prefix, string colorName)
        {
            // Looks up colorName under prefix in ColorManager and, if a color comes back, walks
            // the component's Content tree through ColorGroup. A result equal to default(Color)
            // counts as no match, so nothing is recolored in that case. A null component3D is
            // skipped the same way.
            try
            {
                Color color = ColorManager.Instance.GetColorFromColorName(prefix, colorName);

                if (component3D != null && color != new Color())
                {
                    // Content is passed with an as cast. If it is not a Model3DGroup, ColorGroup
                    // receives null, its foreach throws, and ColorGroup's catch writes the
                    // message, so the component is left unchanged.
                    ColorGroup(component3D, component3D.Content as Model3DGroup, prefix, color);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        // Color Group method updated to use singleton pattern for color retrieval
        public static void ColorGroup(Component3D component3D, Model3DGroup group, string prefix, Color color)
        {
            // Walks the Model3DGroup tree depth-first, recursing into nested groups and handing
            // each GeometryModel3D leaf to ColorGeometry with the same prefix and color. Other
            // Model3D kinds, such as lights, are passed over. Each recursive call has its own try,
            // so a failure inside a nested group stops only that group's loop, and the parent
            // continues with its next child.
            try
            {
                foreach (var child in group.Children)
                {
                    if (child is Model3DGroup)
                    {
                        ColorGroup(component3D, child as Model3DGroup, prefix, color);
                    }
                    else if (child is GeometryModel3D)
                    {
                        // The server path is chosen again for each leaf from the PDU.Instance
                        // settings, compared in upper case. UserLibrary AUTO with UserType
                        // ADMINISTRATOR gives Dev_ServerPath. UserLibrary AUTO with INTERNAL or
                        // SOLD gives Internal_ServerPath. Every other combination keeps
                        // Rep_ServerPath.
                        string path = PDU.Instance.Rep_ServerPath;
                        if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        {
                            path = PDU.Instance.Dev_ServerPath;
                        }
                        else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        {
                            path = PDU.Instance.Internal_ServerPath;
                        }

                        ColorGeometry(path, child as GeometryModel3D, component3D.FileName, prefix, color);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        // Method to color geometry using singleton for color name retrieval
        public static void ColorGeometry(string path, GeometryModel3D child, string filename, string prefix, Color color)
        {
            // Recolors one GeometryModel3D when the name MeshManager gives its mesh for filename
            // starts with prefix. Only a MaterialGroup material is handled. A model with any other
            // material type is left as is. A Geometry that is not a MeshGeometry3D throws on the
            // cast below, and the catch leaves the model untouched.
            try
            {
                bool popup = false;
                string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, color);

                GeometryModel3D model3D = child;
                MeshGeometry3D meshGeometry3D = (MeshGeometry3D)model3D.Geometry;

                string meshName = MeshManager.Instance.GetMeshName(filename, meshGeometry3D);

                // StartsWith with a string argument is case-sensitive and culture-sensitive, so
                // prefix must match the case of the mesh name.
                if (meshName.StartsWith(prefix))
                {
                    if (model3D.Material is MaterialGroup)
                    {
                        // Cloning gives an unfrozen deep copy, so its children can be changed even
                        // when the live material is frozen. The change only becomes visible when
                        // the clone is assigned to model3D.Material. Non-diffuse children such as
                        // specular or emissive materials keep their original brushes.
                        MaterialGroup newMaterialGroup = (MaterialGroup)model3D.Material.Clone();
                        foreach (Material material in newMaterialGroup.Children)
                        {
                            DiffuseMaterial diffuseMaterial = material as DiffuseMaterial;
                            if (diffuseMaterial != null)
                            {
                                diffuseMaterial.Brush = new SolidColorBrush(color);

                                // Each entry in PrefixOpacityOverridesList is tested in order, and
                                // each match sets the brush opacity, so when several entries
                                // match, the last one wins. With no match, the new brush keeps its
                                // default opacity of 1. Which test an entry uses depends on which
                                // of its Prefix and Filename fields are empty. An entry with a
                                // negative Opacity never applies.
                                if (PDU.Instance.PrefixOpacityOverridesList.Count > 0)
                                {
                                    foreach (PrefixOpacityOverrides pPrefix in PDU.Instance.PrefixOpacityOverridesList)
                                    {
                                        //both filled out
                                        if (pPrefix.Prefix != string.Empty && pPrefix.Filename == string.Empty)
                                        {
                                            // When Prefix is set and Filename is empty, the entry
                                            // matches when prefix equals Prefix ignoring case, for
                                            // any file.
                                            if (pPrefix.Opacity >= 0)
                                            {
                                                if (prefix.ToUpper() == pPrefix.Prefix.ToUpper())
                                                    diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                            }
                                        }
                                        else if (pPrefix.Prefix != string.Empty && pPrefix.Filename != string.Empty)
                                        {
                                            // When both Prefix and Filename are set, both must
                                            // equal the arguments, ignoring case.
                                            if (pPrefix.Opacity >= 0)
                                            {
                                                if (prefix.ToUpper() == pPrefix.Prefix.ToUpper() && filename.ToUpper() == pPrefix.Filename.ToUpper())
                                                    diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                            }
                                        }
                                        //Prefix and/or Filename Contains
                                        else if (pPrefix.Prefix == string.Empty && pPrefix.Filename == string.Empty)
                                        {
                                            // When Prefix and Filename are both empty, the
                                            // Contains fields decide. The substring tests ignore
                                            // case through ToUpper. A "!" anywhere in a field
                                            // inverts that field's test once every "!" is removed.
                                            // For example, PrefixContains "!WALL" matches prefix
                                            // "ROOF1" because "WALL" is absent. If both Contains
                                            // fields are empty, the entry does nothing.
                                            if (pPrefix.Opacity >= 0)
                                            {
                                                if (pPrefix.PrefixContains != string.Empty && pPrefix.FilenameContains == string.Empty)
                                                {
                                                    if (!pPrefix.PrefixContains.Contains("!"))
                                                    {
                                                        if (prefix.ToUpper().Contains(pPrefix.PrefixContains.ToUpper()))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                    else
                                                    {
                                                        // A PrefixContains of just "!" leaves an empty
                                                        // search string, which every prefix contains, so
                                                        // this inverted test never matches.
                                                        if (!prefix.ToUpper().Contains(pPrefix.PrefixContains.ToUpper().Replace("!", "")))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                }
                                                else if (pPrefix.PrefixContains == string.Empty && pPrefix.FilenameContains != string.Empty)
                                                {
                                                    if (!pPrefix.FilenameContains.Contains("!"))
                                                    {
                                                        if (filename.ToUpper().Contains(pPrefix.FilenameContains.ToUpper()))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                    else if (pPrefix.FilenameContains.Contains("!"))
                                                    {
                                                        string replacement = pPrefix.FilenameContains.ToUpper().Replace("!", "");
                                                        if (!filename.ToUpper().Contains(replacement))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                }
                                                else if (pPrefix.PrefixContains != string.Empty && pPrefix.FilenameContains != string.Empty)
                                                {
                                                    // When both Contains fields are set, both tests must
                                                    // pass, each inverted on its own. For example,
                                                    // PrefixContains "ROOF" with FilenameContains "!OLD"
                                                    // matches prefix "ROOF2" in file "new.obj" but not
                                                    // in "old.obj".
                                                    if (!pPrefix.PrefixContains.Contains("!") && !pPrefix.FilenameContains.Contains("!"))
                                                    {
                                                        if (prefix.ToUpper().Contains(pPrefix.PrefixContains.ToUpper()) && filename.ToUpper().Contains(pPrefix.FilenameContains.ToUpper()))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                    else if (!pPrefix.PrefixContains.Contains("!") && pPrefix.FilenameContains.Contains("!"))
                                                    {
                                                        string filenameReplacement = pPrefix.FilenameContains.ToUpper().Replace("!", "");
                                                        if (prefix.ToUpper().Contains(pPrefix.PrefixContains.ToUpper()) && !filename.ToUpper().Contains(filenameReplacement))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                    else if (pPrefix.PrefixContains.Contains("!") && !pPrefix.FilenameContains.Contains("!"))
                                                    {
                                                        string prefixReplacement = pPrefix.PrefixContains.ToUpper().Replace("!", "");
                                                        if (!prefix.ToUpper().Contains(prefixReplacement) && filename.ToUpper().Contains(pPrefix.FilenameContains.ToUpper()))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                    else if (pPrefix.PrefixContains.Contains("!") && pPrefix.FilenameContains.Contains("!"))
                                                    {
                                                        string prefixReplacement = pPrefix.PrefixContains.ToUpper().Replace("!", "");
                                                        string filenameReplacement = pPrefix.FilenameContains.ToUpper().Replace("!", "");
                                                        if (!prefix.ToUpper().Contains(prefixReplacement) && !filename.ToUpper().Contains(filenameReplacement))
                                                            diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                                    }
                                                }
                                            }
                                        }
                                        else if (pPrefix.Prefix == string.Empty && pPrefix.Filename != string.Empty)
                                        {
                                            // When only Filename is set, the entry matches when
                                            // filename equals it ignoring case, whatever the
                                            // prefix.
                                            if (pPrefix.Opacity >= 0)
                                            {
                                                if (filename.ToUpper() == pPrefix.Filename.ToUpper())
                                                    diffuseMaterial.Brush.Opacity = pPrefix.Opacity;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (popup)
                        {
                            Window wind = new Window
                            {
                                Width = 0,
                                Height = 0,
                                WindowStyle = WindowStyle.None,
                                ShowInTaskbar = false,
                                Topmost = true,
                                Visibility = Visibility.Hidden
                            };
                            wind.Show();
                            var result = MessageBox.Show(wind, $"Color Mesh {meshName} ({colorName}) ?", $"Override Color ({meshName})", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            wind.Close();
                            if (result == MessageBoxResult.Yes)
                            {
                                model3D.Material = newMaterialGroup;
                            }
                        }
                        else
                        {
                            model3D.Material = newMaterialGroup;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region Zoom Methods
        public void ScrollToPanelPositionCentered(Point centerPoint, Point CurrentMousePosition)
        {
            try
            {
                // Treats centerPoint, in unscaled SitePlan2D coordinates, times CurrentZoomFactor
                // as its position in the scaled content, then subtracts the mouse position so that
                // point lands under the pointer. For example, centerPoint (400, 300) at zoom 2
                // with the mouse at (300, 200) gives offsets 500 and 400. CurrentZoomFactor must
                // already hold the new zoom when this runs.
                SitePlan2DScroller.ScrollToHorizontalOffset(centerPoint.X * CurrentZoomFactor - CurrentMousePosition.X);
                SitePlan2DScroller.ScrollToVerticalOffset(centerPoint.Y * CurrentZoomFactor - CurrentMousePosition.Y);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        public void ScrollToPanelPositionCentered(Point centerPoint)
        {
            try
            {
                // Does the same calculation with the middle of the viewport in place of a mouse
                // position, so centerPoint ends up centered. For example, (400, 300) at zoom 2 in
                // an 800 by 600 viewport gives offsets 400 and 300.
                SitePlan2DScroller.ScrollToHorizontalOffset(centerPoint.X * CurrentZoomFactor - SitePlan2DScroller.ViewportWidth / 2);
                SitePlan2DScroller.ScrollToVerticalOffset(centerPoint.Y * CurrentZoomFactor - SitePlan2DScroller.ViewportHeight / 2);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void Zoom(double factor, double X, double Y)
        {
            try
            {
                if (SitePlan2DScroller != null)
                {
                    // X and Y get the same fixed shifts and rounding as e.GetPosition(this) gets
                    // in the MouseEventArgs overload, so callers pass coordinates in that same
                    // frame.
                    X = Math.Round(X - 6, 0);
                    Y = Math.Round(Y - 63, 0);

                    Point ptMouse = new Point(X, Y);
                    // Converting before the transform changes gives the point in SitePlan2D's own
                    // unscaled space. ScrollToPanelPositionCentered later scales that point by the
                    // new zoom to keep it under the pointer.
                    Point ptCenter = SitePlan2DScroller.TranslatePoint(ptMouse, SitePlan2D);

                    // The scale is applied on top of the current LayoutTransform matrix, so
                    // successive zooms multiply and CurrentZoomFactor has to track the product.
                    // Matrix is a struct, so Scale changes only this local copy until a new
                    // MatrixTransform is assigned.
                    Matrix matrix = ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform.Value;

                    // The factor is clamped so the product stays within MinZoomFactor and
                    // MaxZoomFactor. For example, zoom 2 with factor 3 and MaxZoomFactor 4 becomes
                    // factor 2, for a new zoom of 4.
                    if (CurrentZoomFactor * factor > MaxZoomFactor)
                    {
                        factor = MaxZoomFactor / CurrentZoomFactor;
                    }
                    if (CurrentZoomFactor * factor < MinZoomFactor)
                    {
                        factor = MinZoomFactor / CurrentZoomFactor;
                    }

                    // The scale is applied only when the clamped product lies strictly between
                    // _minZoomFactor and _maxZoomFactor. Otherwise the transform and
                    // CurrentZoomFactor stay as they were, but the scroll below still runs.
                    if (CurrentZoomFactor * factor > _minZoomFactor && CurrentZoomFactor * factor < _maxZoomFactor)
                    {
                        // LayoutTransform, unlike RenderTransform, takes part in layout, so the
                        // ScrollViewer's extent grows and shrinks with the zoom.
                        matrix.Scale(factor, factor);

                        ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform = new MatrixTransform(matrix);
                        CurrentZoomFactor *= factor;
                    }

                    ScrollToPanelPositionCentered(ptCenter, ptMouse);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void Zoom(double factor, MouseEventArgs e)
        {
            try
            {
                if (SitePlan2DScroller != null)
                {
                    // Follows the same steps as the X, Y overload, with the position read from e
                    // relative to this window, shifted by 6 and 63, and rounded.
                    Point position = e.GetPosition(this);
                    double X = Math.Round(position.X - 6, 0);
                    double Y = Math.Round(position.Y - 63, 0);
                    Point ptMouse = new Point(X, Y);

                    Point ptCenter = SitePlan2DScroller.TranslatePoint(ptMouse, SitePlan2D);

                    Matrix matrix = ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform.Value;

                    if (CurrentZoomFactor * factor > MaxZoomFactor)
                    {
                        factor = MaxZoomFactor / CurrentZoomFactor;
                    }
                    if (CurrentZoomFactor * factor < MinZoomFactor)
                    {
                        factor = MinZoomFactor / CurrentZoomFactor;
                    }

                    if (CurrentZoomFactor * factor > _minZoomFactor && CurrentZoomFactor * factor < _maxZoomFactor)
                    {
                        matrix.Scale(factor, factor);

                        ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform = new MatrixTransform(matrix);
                        CurrentZoomFactor *= factor;
                    }

                    ScrollToPanelPositionCentered(ptCenter, ptMouse);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void Zoom(double factor)
        {
            try
            {
                if (SitePlan2DScroller != null)
                {
                    // Zooms about the middle of the viewport: the viewport center is converted to
                    // SitePlan2D coordinates first and scrolled back to the middle afterwards. No
                    // strict range test follows the clamping here, so the clamped factor is always
                    // applied. For example, zoom 0.5 with factor 0.25 and MinZoomFactor 0.25
                    // becomes factor 0.5.
                    Point ptCenter = SitePlan2DScroller.TranslatePoint(new Point(SitePlan2DScroller.ViewportWidth / 2, SitePlan2DScroller.ViewportHeight / 2), SitePlan2D);
                    Matrix matrix = ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform.Value;

                    // Clamp the factor to the zoom limits before applying transformations
                    if (CurrentZoomFactor * factor > MaxZoomFactor)
                    {
                        factor = MaxZoomFactor / CurrentZoomFactor;
                    }
                    if (CurrentZoomFactor * factor < MinZoomFactor)
                    {
                        factor = MinZoomFactor / CurrentZoomFactor;
                    }

                    matrix.Scale(factor, factor);
                    ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform = new MatrixTransform(matrix);
                    CurrentZoomFactor *= factor;
                    ScrollToPanelPositionCentered(ptCenter);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        // Method to zoom into a specific area
        public void ZoomWindow(Point upperLeft, Point lowerRight, double viewportWidth, double viewportHeight)
        {
            try
            {
                // Work is done only when the scroller has a non-zero viewport, or the caller
                // passed both sizes as non-zero. Each passed size that is zero is replaced by the
                // scroller's own size independently. The resulting zoom is CurrentZoomFactor times
                // a power of ZoomFactor, so the rectangle may not fill the viewport exactly.
                if (!(SitePlan2DScroller.ViewportWidth == 0 || SitePlan2DScroller.ViewportHeight == 0) || (viewportWidth != 0 && viewportHeight != 0))
                {
                    //Calcular Width y Height de la ventana                
                    double windowWidth = lowerRight.X - upperLeft.X;
                    double windowHeight = lowerRight.Y - upperLeft.Y;

                    //Si viewPortWidth y viewPortHeight = 0 toman los valores de ViewportWidth y ViewportHeight pero si llegan valores point2.X-point1.X y point2.Y-point1.Y
                    double viewPortWidthLocal = viewportWidth != 0 ? viewportWidth : SitePlan2DScroller.ViewportWidth;
                    double viewPortHeightLocal = viewportHeight != 0 ? viewportHeight : SitePlan2DScroller.ViewportHeight;

                    //Calcula los CurrentZoomFactor que se aplicarán para caber lo más zoom posible
                    double viewportXZoomIn = 1;
                    double viewportYZoomIn = 1;

                    // Counts how many ZoomFactor steps from the current zoom still keep the window
                    // within the viewport. Example: width 200, viewport 800, zoom 1,
                    // ZoomFactor 2: 400 and 800 fit, 1600 does not, so viewportXZoomIn is 4. If
                    // ZoomFactor were 1 or less, this loop would never end.
                    for (double localZoomFactorX = CurrentZoomFactor; windowWidth * localZoomFactorX * ZoomFactor <= viewPortWidthLocal; localZoomFactorX *= ZoomFactor)
                    {
                        viewportXZoomIn *= ZoomFactor;
                    }
                    for (double localZoomFactorY = CurrentZoomFactor; windowHeight * localZoomFactorY * ZoomFactor <= viewPortHeightLocal; localZoomFactorY *= ZoomFactor)
                    {
                        viewportYZoomIn *= ZoomFactor;
                    }

                    //Aplica el zoom
                    Zoom(Math.Min(viewportXZoomIn, viewportYZoomIn));

                    //Centro de la ventana vista en CurrentZoomFactor
                    double centerX = (upperLeft.X + (windowWidth / 2)) * CurrentZoomFactor;
                    double centerY = (upperLeft.Y + (windowHeight / 2)) * CurrentZoomFactor;

                    //Desplaza a el centro de la ventana
                    SitePlan2DScroller.ScrollToHorizontalOffset(centerX - viewPortWidthLocal / 2);
                    SitePlan2DScroller.ScrollToVerticalOffset(centerY - viewPortHeightLocal / 2);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        // Method to zoom to extents of all components
        public (Point BL, Point BR, Point TL, Point TR) ZoomToExtents(bool ZoomToUnderlay = false)
        {
            bool test = false;
            // Finds the region to show, either the bounds of all Component2D children or, with
            // ZoomToUnderlay, the rotated underlay image, then zooms to it through ZoomWindow. The
            // four corners start at (5000, 5000) and come back unchanged when SitePlan2D has no
            // children or an exception occurs early.
            Point BL = new Point(5000, 5000);
            Point BR = new Point(5000, 5000);
            Point TL = new Point(5000, 5000);
            Point TR = new Point(5000, 5000);

            try
            {
                // UpdateLayout runs first so the ActualWidth and ActualHeight of the components
                // and the underlay are current before they are measured.
                UpdateLayout();
                if (SitePlan2D.Children.Count == 0)
                {
                    return (BL, BR, TL, TR);
                }

                Image underlayImage = SelectedUnderlayImage(false);
                // minX and minY start at double.MaxValue and maxX and maxY at 0, so the first
                // component sets them. If no child is a Component2D, they reach the bounding step
                // unchanged.
                double minX = double.MaxValue, minY = double.MaxValue, maxX = 0, maxY = 0, maxXMinX = 0, maxYMinY = 0;
                var underlayTag = new UnderlayData();

                // Check if underlayImage is valid and get its data
                if (underlayImage != null && underlayImage.Tag is UnderlayData)
                {
                    underlayTag = underlayImage.Tag as UnderlayData;
                    // The underlay's width and height are its rendered size times
                    // UnderlayScaleFactor. Without UnderlayData in Tag they stay 0.
                    maxXMinX = underlayImage != null && underlayImage.Source != null ? underlayImage.ActualWidth * underlayTag.UnderlayScaleFactor : 0;
                    maxYMinY = underlayImage != null && underlayImage.Source != null ? underlayImage.ActualHeight * underlayTag.UnderlayScaleFactor : 0;
                }

                // Loop through components to determine bounds
                foreach (var uiElement in SitePlan2D.Children)
                {
                    if (uiElement is Component2D)
                    {
                        // Calculate the minimum and maximum extents of the component
                        var c2D = uiElement as Component2D;
                        // Each component's corners are taken relative to its InsertionPoint,
                        // rotated by -Rotation degrees, and their axis-aligned box is added to
                        // Position. For example, a 100 by 50 component with InsertionPoint (0, 0)
                        // and Rotation 90 gives corners (0, 0), (0, -100), (50, -100) and (50, 0).
                        // Its box starts at (0, -100) and is 50 wide and 100 high, so at Position
                        // (200, 300) it spans X 200 to 250 and Y 200 to 300.
                        var points = new List<Vector>();

                        var transform = Matrix.Identity;
                        transform.Rotate(-c2D.Rotation);

                        points.Add(new Vector(-c2D.InsertionPoint.X, -c2D.InsertionPoint.Y));
                        points.Add(new Vector(c2D.ActualWidth - c2D.InsertionPoint.X, -c2D.InsertionPoint.Y));
                        points.Add(new Vector(c2D.ActualWidth - c2D.InsertionPoint.X, c2D.ActualHeight - c2D.InsertionPoint.Y));
                        points.Add(new Vector(-c2D.InsertionPoint.X, c2D.ActualHeight - c2D.InsertionPoint.Y));

                        points = points.Select(v => transform.Transform(v)).ToList();
                        var c2DMin = new Point(points.Min(v => v.X), points.Min(v => v.Y));
                        var c2DWidth = points.Max(v => v.X) - points.Min(v => v.X);
                        var c2DHeight = points.Max(v => v.Y) - points.Min(v => v.Y);

                        var vc2DMin = new Vector(c2DMin.X, c2DMin.Y);

                        var pct = c2D.Position;
                        if (pct.Y + vc2DMin.Y < minY)
                            minY = pct.Y + vc2DMin.Y;
                        if (pct.Y + vc2DMin.Y + c2DHeight > maxY)
                            maxY = (pct.Y + vc2DMin.Y) + c2DHeight;
                        if (pct.X + vc2DMin.X < minX)
                            minX = pct.X + vc2DMin.X;
                        if (pct.X + vc2DMin.X + c2DWidth > maxX)
                            maxX = (pct.X + vc2DMin.X) + c2DWidth;
                    }
                }

                // Update bounds based on underlay image if needed
                if (ZoomToUnderlay && underlayImage != null && underlayImage.Source != null)
                {
                    // With ZoomToUnderlay and a loaded image, the component bounds are replaced by
                    // the image's rectangle: its Margin Left and Top plus the scaled size.
                    minX = underlayImage.Margin.Left;
                    minY = underlayImage.Margin.Top;
                    maxX = underlayImage.Margin.Left + maxXMinX;
                    maxY = underlayImage.Margin.Top + maxYMinY;

                    underlayTag = new UnderlayData();
                    if (underlayImage != null && underlayImage.Tag is UnderlayData)
                    {
                        underlayTag = underlayImage.Tag as UnderlayData;
                    }

                    // Rotate the points according to underlay data
                    BL = RotatePoint(new Point(minX, minY), underlayTag.UnderlayRotation, underlayTag.UnderlayAxis);
                    // The corners are rotated by UnderlayRotation about UnderlayAxis, and
                    // CalculateBounds turns them into the upperLeft and lowerRight pair that is
                    // zoomed to. BL pairs minX with minY, and TL pairs minX with maxY.
                    BR = RotatePoint(new Point(maxX, minY), underlayTag.UnderlayRotation, underlayTag.UnderlayAxis);
                    TL = RotatePoint(new Point(minX, maxY), underlayTag.UnderlayRotation, underlayTag.UnderlayAxis);
                    TR = RotatePoint(new Point(maxX, maxY), underlayTag.UnderlayRotation, underlayTag.UnderlayAxis);

                    List<Point> ZoomInAndExtents = new List<Point>() { BL, BR, TL, TR };
                    (Point upperLeft, Point lowerRight) = CalculateBounds(ZoomInAndExtents);
                    if (upperLeft == new Point() && lowerRight == new Point())
                    {
                        // When CalculateBounds returns two default (0, 0) points, the method beeps
                        // and returns the corners without zooming.
                        Console.Beep(1000, 60);
                        return (BL, BR, TL, TR);
                    }
                    else
                    {
                        RemoveLines("Temp");
                        if (test)
                        {
                            DrawZEBoundsToSitePlan2D(BL, BR, TL, TR, (upperLeft, lowerRight));
                        }
                        minX = upperLeft.X;
                        minY = upperLeft.Y;
                        maxX = lowerRight.X;
                        maxY = lowerRight.Y;

                        // Perform the zoom to window
                        Zoom(MinZoomFactor / CurrentZoomFactor);

                        // The underlay rectangle is padded by 40 unscaled plan units on every side
                        // before zooming to it.
                        double padding = 40;
                        ZoomWindow(new Point(minX - padding, minY - padding), new Point(maxX + padding, maxY + padding), 0, 0);
                        return (BL, BR, TL, TR);
                    }
                }
                else
                {
                    // Without the underlay, the component bounds go through RotatePoint with angle
                    // 0 about (5000, 5000) and then CalculateBounds. The result is widened by 160
                    // on every side before the same reset and ZoomWindow call.
                    double additionalMargins = 160;
                    int angle = 0;
                    Point orgenPoint = new Point(5000, 5000);
                    BL = RotatePoint(new Point(minX, minY), angle, orgenPoint);
                    BR = RotatePoint(new Point(maxX, minY), angle, orgenPoint);
                    TL = RotatePoint(new Point(minX, maxY), angle, orgenPoint);
                    TR = RotatePoint(new Point(maxX, maxY), angle, orgenPoint);

                    List<Point> zoomInandExtents = new List<Point>() { BL, BR, TL, TR };
                    (Point upperLeft, Point lowerRight) = CalculateBounds(zoomInandExtents);
                    if (upperLeft == new Point() && lowerRight == new Point())
                    {
                        Console.Beep(1000, 60);
                        return (BL, BR, TL, TR);
                    }
                    else
                    {
                        upperLeft = new Point(upperLeft.X - additionalMargins, upperLeft.Y - additionalMargins);
                        lowerRight = new Point(lowerRight.X + additionalMargins, lowerRight.Y + additionalMargins);
                        RemoveLines("Temp");
                        if (test)
                        {
                            DrawZEBoundsToSitePlan2D(BL, BR, TL, TR, (upperLeft, lowerRight));
                        }

                        // Perform the zoom to window
                        Zoom(MinZoomFactor / CurrentZoomFactor);
                        ZoomWindow(upperLeft, lowerRight, 0, 0);
                        return (BL, BR, TL, TR);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the method and returns the corners as far as they were
                // computed.
                Console.WriteLine(ex.Message);
                return (BL, BR, TL, TR);
            }
        }

        #endregion
        #endregion
    }
}
