/*
 * Recolors the meshes of 3D components, zooms and scrolls the 2D site plan, and sorts a design
 * tab's text box XML nodes. Recoloring runs from RecolorComponentUsingPrefix through ColorGroup,
 * which walks nested Model3DGroups, to ColorGeometry, which paints meshes whose name starts with
 * the prefix and then applies opacity overrides. Zooming shares two pieces of state: the
 * LayoutTransform on the scroller's content and CurrentZoomFactor, which the Zoom overloads update
 * together before scrolling. ZoomToExtents measures the content, resets to the minimum zoom, then
 * calls ZoomWindow, which steps the zoom up until a rectangle fits and centres it.
 */
using HelixToolkit.Wpf;
using PdfSharp.Pdf.Filters;
using PlanogramBuilder;
using PlayDesigner.COLOR;
using PlayDesigner.Data_Structures;
using PlayDesigner.EF.Entities;
using PlayDesigner.UI.Steps;
using PlayDesigner.UI.Theming;
using PlayDesigner.Utilities;
using PlayDesigner.Utilities.Math;
using PlayDesignerData.COLOR;
using PlayDesignerData.Data_Structures;
using PlayDesignerData.PropertyStore;
using SQLTables;
using StringHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Xml.Serialization;
using Table = SQLTables.Table;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Splits the design tab's UIElement nodes into two lists. One holds nodes whose
        /// ControlDescription contains "QuavivanTextBox". The other holds the remaining "TextBox"
        /// nodes that do not contain "LEGEND". No element lands in both lists, and the matching is
        /// case-sensitive.
        /// </summary>
        void AddRanges_PTB_TB(DesignTab dt, out List<XElement> quavivanTBElements, out List<XElement> textboxElements)
        {
            // Both lists are created before any work, so the out parameters are valid, possibly
            // empty, even when every query below throws.
            quavivanTBElements = new List<XElement>();
            textboxElements = new List<XElement>();

            try
            {
                // Each top-view element is searched through all descendants of its UIElements
                // child, so UIElement nodes nested at any depth are collected.
                foreach (XElement dte in dt.TopViewStructureTabElements)
                {
                    try
                    {
                        // The query is lazy: a missing UIElements child or ControlDescription
                        // attribute throws only when AddRange enumerates it. The empty catch then
                        // moves on to the next query rather than ending the whole loop.
                        IEnumerable<XElement> ptbElements =

                            from el in dte.Element("UIElements").Descendants()
                            where (el.Name == "UIElement")
                            && (el.Attribute("ControlDescription").Value.Contains("QuavivanTextBox"))
                            select el;

                        quavivanTBElements.AddRange(ptbElements);
                    }
                    catch { }
                    // A separate try means a failure in the Quavivan query does not stop this
                    // query from running for the same element.
                    try
                    {
                        // Quavivan text boxes also contain "TextBox", so they are excluded
                        // explicitly here to keep the two lists disjoint.
                        IEnumerable<XElement> tbElements =

                                    from el in dte.Element("UIElements").Descendants()
                                    where (el.Name == "UIElement")
                                    && (el.Attribute("ControlDescription").Value.Contains("TextBox")
                                    && (!el.Attribute("ControlDescription").Value.Contains("QuavivanTextBox")
                                        && (!el.Attribute("ControlDescription").Value.Contains("LEGEND"))))
                                    select el;

                        textboxElements.AddRange(tbElements);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        private void MoveAllComponents(List<Component3D> structure3DComponents, Point TL)
        {
            bool shouldMove = false;
            if (shouldMove == true)
            {
                Point3D position = new Point3D
                {
                    X = 0,
                    Y = 0,
                    Z = 0
                };

                Point3D P2 = new Point3D
                {
                    X = TL.X,
                    Y = 0,
                    Z = TL.Y
                };
                System.Windows.Media.Media3D.Vector3D moveVector = new System.Windows.Media.Media3D.Vector3D(P2.X - position.X, 0, P2.Y - position.Y);

                if (structure3DComponents.Count > 0)
                {
                    foreach (Component3D container in structure3DComponents)
                    {
                        MatrixTransform3D previousTransformation = container.Transform as MatrixTransform3D;
                        TranslateTransform3D fromTranslation = new TranslateTransform3D(moveVector);
                        MatrixTransform3D translateMatrix = new MatrixTransform3D(previousTransformation.Matrix * fromTranslation.Value);
                        container.Transform = translateMatrix;
                    }
                }
            }
        }
        /// <summary>
        /// Looks up the named colour under the prefix and, when both a colour and the component
        /// exist, recolours every prefixed mesh in the component's model tree. A lookup that
        /// returns the default Color value counts as no match, so nothing is changed. If Content is
        /// not a Model3DGroup, the null group makes ColorGroup's loop throw, and ColorGroup catches
        /// and logs it.
        /// </summary>
        public static void RecolorComponentUsingPrefix(Component3D component3D, string prefix, string colorName)
        {
            try
            {
                System.Windows.Media.Color color = ColorManager.Instance.GetColorFromColorName(prefix, colorName);
                if (component3D != null && color != default(System.Windows.Media.Color))
                {
                    ColorGroup(
                    component3D,
                    component3D.Content as Model3DGroup,
                    prefix,
                    color
                    );
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Walks the model tree depth first. Nested groups recurse with the same component, prefix
        /// and colour, and each GeometryModel3D leaf is passed to ColorGeometry together with the
        /// component's file name. Other Model3D kinds, such as lights, are passed over. An
        /// exception ends the walk of this group only, because each recursive call has its own
        /// catch, so parent groups continue with their remaining children.
        /// </summary>
        public static void ColorGroup(Component3D component3D, Model3DGroup group, string prefix, System.Windows.Media.Color color)
        {
            try
            {
                foreach (Model3D child in group.Children)
                {
                    if (child is Model3DGroup)
                    {
                        ColorGroup(component3D, child as Model3DGroup, prefix, color);
                    }
                    else if (child is GeometryModel3D)
                    {
                        // The support path is chosen per leaf from the current user. ADMINISTRATOR
                        // with library AUTO gets the IT path, INTERNAL or SOLD with AUTO gets the
                        // internal path, and every other combination keeps the reps path. Both
                        // values are upper-cased before comparing, so "Sold" and "auto" also
                        // match.
                        string supportPathX = _MainWindow.PlayDesignerConfigSettings.SupportPathReps;
                        if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        {
                            supportPathX = _MainWindow.PlayDesignerConfigSettings.SupportPathIT;
                        }
                        else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        {
                            supportPathX = _MainWindow.PlayDesignerConfigSettings.SupportPathInternal;
                        }
                        ColorGeometry(supportPathX, child as GeometryModel3D, component3D.FileName, prefix, color);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Recolours one mesh when its registered name starts with the prefix. It clones the
        /// model's MaterialGroup, gives each DiffuseMaterial in the copy a new solid brush, applies
        /// opacity overrides, and assigns the copy back. Models whose material is not a
        /// MaterialGroup are left unchanged.
        /// </summary>
        public static void ColorGeometry(string path, GeometryModel3D child, string filename, string prefix, System.Windows.Media.Color color)
        {
            try
            {
                bool showPrompt = false;
                string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, color);
                GeometryModel3D geometry3D = child as GeometryModel3D;
                // The explicit cast throws for geometry that is not a MeshGeometry3D; the catch
                // below logs it and the model keeps its material.
                MeshGeometry3D meshGeometry = (MeshGeometry3D)geometry3D.Geometry;
                // The mesh name is looked up by file name and mesh instance. StartsWith here is
                // case-sensitive, unlike the override matching below, so prefix "RAIL" does not
                // match a mesh named "rail_top".
                string MeshName = MeshManager.Instance.GetMeshName(filename, meshGeometry);
                if (MeshName.StartsWith(prefix))
                {
                    if (geometry3D.Material is MaterialGroup)
                    {
                        // Cloning gives a modifiable copy, so a frozen material, or one shared
                        // with other models, is not changed in place; only this model gets the new
                        // materials once the copy is assigned.
                        MaterialGroup materialgroup = (MaterialGroup)geometry3D.Material.Clone();

                        foreach (Material material in materialgroup.Children)
                        {
                            DiffuseMaterial diffuseMaterial = material as DiffuseMaterial;
                            if (diffuseMaterial != null)
                            {
                                // Non-diffuse children, such as specular or emissive materials,
                                // keep their original brushes.
                                diffuseMaterial.Brush = new System.Windows.Media.SolidColorBrush(color);

                                // Overrides are applied in list order, and each match overwrites
                                // the brush opacity, so the last matching entry wins. An entry
                                // with negative Opacity never applies. Whether Prefix and Filename
                                // are empty picks the test: exact prefix, exact prefix and file
                                // name, exact file name, or, when both are empty, the substring
                                // rules in PrefixContains and FilenameContains. Every comparison
                                // upper-cases both sides.
                                if (PDU.Instance.PrefixOpacityOverridesList.Count > 0)
                                {
                                    foreach (PrefixOpacityOverrides pox in PDU.Instance.PrefixOpacityOverridesList)
                                    {
                                        // A prefix-only entry matches any file whose prefix equals
                                        // Prefix, ignoring case.
                                        if (pox.Prefix != string.Empty && pox.Filename == string.Empty)
                                        {
                                            if (pox.Opacity >= 0)
                                            {
                                                if (prefix.ToUpper() == pox.Prefix.ToUpper())
                                                    diffuseMaterial.Brush.Opacity = pox.Opacity;
                                            }
                                        }
                                        else if (pox.Prefix != string.Empty && pox.Filename != string.Empty)
                                        {
                                            if (pox.Opacity >= 0)
                                            {
                                                if (prefix.ToUpper() == pox.Prefix.ToUpper() && filename.ToUpper() == pox.Filename.ToUpper())
                                                    diffuseMaterial.Brush.Opacity = pox.Opacity;
                                            }
                                        }
                                        else if (pox.Prefix == string.Empty && pox.Filename == string.Empty && pox.Opacity >= 0)
                                        {
                                            // In the substring rules, a "!" anywhere in the
                                            // pattern negates it, and every "!" is removed before
                                            // comparing. For example, PrefixContains "!GLASS" with
                                            // prefix "post" applies the opacity, because "POST"
                                            // does not contain "GLASS". When both patterns are
                                            // empty, the entry does nothing.
                                            if (pox.PrefixContains != string.Empty && pox.FilenameContains == string.Empty)
                                            {
                                                // Not Contains
                                                if (!pox.PrefixContains.Contains("!"))
                                                {
                                                    if (prefix.ToUpper().Contains(pox.PrefixContains.ToUpper()))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                                else
                                                {
                                                    if (!prefix.ToUpper().Contains(pox.PrefixContains.ToUpper().Replace("!", "")))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                            }
                                            else if (pox.PrefixContains == string.Empty && pox.FilenameContains != string.Empty)
                                            {
                                                if (!pox.FilenameContains.Contains("!"))
                                                {
                                                    if (filename.ToUpper().Contains(pox.FilenameContains.ToUpper()))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                                else if (pox.FilenameContains.Contains("!"))
                                                {
                                                    // Contains not
                                                    string FilenameContains = pox.FilenameContains.ToUpper().Replace("!", "");
                                                    if (!filename.ToUpper().Contains(FilenameContains))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                            }
                                            else if (pox.PrefixContains != string.Empty && pox.FilenameContains != string.Empty)
                                            {
                                                // With both patterns set, both tests must pass, and
                                                // each side is negated separately by its own "!".
                                                if (!pox.PrefixContains.Contains("!") && !pox.FilenameContains.Contains("!"))
                                                {
                                                    // positive
                                                    if (prefix.ToUpper().Contains(pox.PrefixContains.ToUpper()) && filename.ToUpper().Contains(pox.FilenameContains.ToUpper()))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                                else if (!pox.PrefixContains.Contains("!") && pox.FilenameContains.Contains("!"))
                                                {
                                                    string filename_not = pox.FilenameContains.ToUpper().Replace("!", "");
                                                    if (prefix.ToUpper().Contains(pox.PrefixContains.ToUpper()) && !filename.ToUpper().Contains(filename_not))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                                else if (pox.PrefixContains.Contains("!") && !pox.FilenameContains.Contains("!"))
                                                {
                                                    string prefix_not = pox.PrefixContains.ToUpper().Replace("!", "");
                                                    if (!prefix.ToUpper().Contains(prefix_not) && filename.ToUpper().Contains(pox.FilenameContains.ToUpper()))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                                else if (pox.PrefixContains.Contains("!") && pox.FilenameContains.Contains("!"))
                                                {
                                                    string prefix_not = pox.PrefixContains.ToUpper().Replace("!", "");
                                                    string filename_not = pox.FilenameContains.ToUpper().Replace("!", "");
                                                    if (!prefix.ToUpper().Contains(prefix_not) && !filename.ToUpper().Contains(filename_not))
                                                        diffuseMaterial.Brush.Opacity = pox.Opacity;
                                                }
                                            }
                                        }
                                        else if (pox.Prefix == string.Empty && pox.Filename != string.Empty)
                                        {
                                            // A file-name-only entry matches the exact file name,
                                            // ignoring case, for any prefix.
                                            if (pox.Opacity >= 0)
                                            {
                                                if (filename.ToUpper() == pox.Filename.ToUpper())
                                                    diffuseMaterial.Brush.Opacity = pox.Opacity;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (showPrompt)
                        {
                            var result = System.Windows.MessageBox.Show("Color Mesh " + MeshName + " (" + colorName + ") ?", "Override Color (" + MeshName + ")", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                geometry3D.Material = materialgroup;
                            }
                        }
                        else
                        {
                            // Assigning the cloned group makes the new colour and opacity visible;
                            // changes to the clone alone do not reach the model.
                            geometry3D.Material = materialgroup;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Scrolls so that a content point, given in unscaled content coordinates, ends up at a
        /// given position in the viewport. The point is multiplied by CurrentZoomFactor to find its
        /// place in the zoomed content, and the screen position is subtracted. For example, content
        /// point (400, 300) at zoom 2 with mouse position (300, 200) gives offsets 500 and 400.
        /// </summary>
        public void ScrollToPanelPositionCentered(System.Windows.Point centerPoint, System.Windows.Point CurrentMousePosition)
        {
            try
            {
                SitePlan2DScroller.ScrollToHorizontalOffset(centerPoint.X * CurrentZoomFactor - CurrentMousePosition.X);
                SitePlan2DScroller.ScrollToVerticalOffset(centerPoint.Y * CurrentZoomFactor - CurrentMousePosition.Y);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Works like the other overload, but the target is the viewport centre. With a 600×400
        /// viewport, zoom 2 and point (400, 300), the offsets are 800 − 300 = 500 and 600 − 200 =
        /// 400.
        /// </summary>
        public void ScrollToPanelPositionCentered(System.Windows.Point centerPoint)
        {
            try
            {
                SitePlan2DScroller.ScrollToHorizontalOffset(centerPoint.X * CurrentZoomFactor - (SitePlan2DScroller.ViewportWidth / 2d));
                SitePlan2DScroller.ScrollToVerticalOffset(centerPoint.Y * CurrentZoomFactor - (SitePlan2DScroller.ViewportHeight / 2d));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Zooms by a factor while keeping the content under screen position (X, Y) in place. The
        /// position is shifted by fixed amounts and rounded, then translated into SitePlan2D
        /// coordinates before the scale changes, so it still names the same content after zooming.
        /// </summary>
        public void Zoom(double factor, double X, double Y)
        {
            try
            {
                if (SitePlan2DScroller != null)
                {
                    X = Math.Round(X - 6);
                    Y = Math.Round(Y - 63);

                    System.Windows.Point point = new System.Windows.Point(X, Y);
                    System.Windows.Point pointToContent = SitePlan2DScroller.TranslatePoint(point, SitePlan2D);
                    // Matrix is a value type, so scaling this copy has no effect until a new
                    // MatrixTransform is assigned back.
                    System.Windows.Media.Matrix curMatrix3 = ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform.Value;

                    // The factor is clamped so the new zoom lands exactly on MaxZoomFactor or
                    // MinZoomFactor. For example, CurrentZoomFactor 4, MaxZoomFactor 5 and factor
                    // 2 give factor 1.25 and a new zoom of 5.
                    if ((CurrentZoomFactor * factor) > MaxZoomFactor)
                    {
                        factor = MaxZoomFactor / CurrentZoomFactor;
                    }
                    if ((CurrentZoomFactor * factor) < MinZoomFactor)
                    {
                        factor = MinZoomFactor / CurrentZoomFactor;
                    }

                    // The scale is applied only when the new zoom lies strictly between
                    // _minZoomFactor and _maxZoomFactor. Otherwise the transform and
                    // CurrentZoomFactor stay as they were, but the scroll below still runs.
                    if ((CurrentZoomFactor * factor) > _minZoomFactor && (CurrentZoomFactor * factor) < _maxZoomFactor)
                    {
                        curMatrix3.Scale(factor, factor);
                        ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform = new System.Windows.Media.MatrixTransform(curMatrix3);
                        // CurrentZoomFactor must change together with the transform, because the
                        // scroll methods and ZoomWindow compute offsets from it.
                        CurrentZoomFactor *= factor;
                    }

                    // Scrolling after the transform change puts the captured content point back
                    // under the original screen position.
                    ScrollToPanelPositionCentered(pointToContent, point);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Works like the coordinate overload, but reads the position from the mouse event relative
        /// to the window. The shifted point1, not the raw mouse position, is the scroll target.
        /// </summary>
        public void Zoom(double factor, MouseEventArgs e)
        {
            try
            {
                if (SitePlan2DScroller != null)
                {
                    System.Windows.Point point = e.GetPosition(this);

                    double X = Math.Round(point.X - 6);
                    double Y = Math.Round(point.Y - 63);

                    System.Windows.Point point1 = new System.Windows.Point(X, Y);
                    System.Windows.Point pointToContent = SitePlan2DScroller.TranslatePoint(point1, SitePlan2D);
                    System.Windows.Media.Matrix curMatrix3 = ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform.Value;

                    if ((CurrentZoomFactor * factor) > MaxZoomFactor)
                    {
                        factor = MaxZoomFactor / CurrentZoomFactor;
                    }
                    if ((CurrentZoomFactor * factor) < MinZoomFactor)
                    {
                        factor = MinZoomFactor / CurrentZoomFactor;
                    }

                    if ((CurrentZoomFactor * factor) > _minZoomFactor && (CurrentZoomFactor * factor) < _maxZoomFactor)
                    {
                        curMatrix3.Scale(factor, factor);
                        ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform = new System.Windows.Media.MatrixTransform(curMatrix3);
                        CurrentZoomFactor *= factor;
                    }

                    ScrollToPanelPositionCentered(pointToContent, point1);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Zooms about the viewport centre. Unlike the other overloads, there is no strict range
        /// check after clamping, so the clamped factor is always applied. ZoomToExtents calls this
        /// with MinZoomFactor / CurrentZoomFactor to bring the zoom to MinZoomFactor.
        /// </summary>
        public void Zoom(double factor)
        {
            try
            {
                if (SitePlan2DScroller != null)
                {
                    // The viewport centre is captured in content coordinates before scaling, so
                    // the same content stays centred afterwards.
                    System.Windows.Point pointToContent = SitePlan2DScroller.TranslatePoint(new System.Windows.Point(SitePlan2DScroller.ViewportWidth / 2d, SitePlan2DScroller.ViewportHeight / 2d), SitePlan2D);
                    System.Windows.Media.Matrix curMatrix3 = ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform.Value;

                    if ((CurrentZoomFactor * factor) > MaxZoomFactor)
                    {
                        factor = MaxZoomFactor / CurrentZoomFactor;
                    }
                    if ((CurrentZoomFactor * factor) < MinZoomFactor)
                    {
                        factor = MinZoomFactor / CurrentZoomFactor;
                    }

                    curMatrix3.Scale(factor, factor);
                    ((FrameworkElement)SitePlan2DScroller.Content).LayoutTransform = new System.Windows.Media.MatrixTransform(curMatrix3);
                    CurrentZoomFactor *= factor;

                    ScrollToPanelPositionCentered(pointToContent);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Fits a content rectangle into the view and centres it. A 0 for viewportWidth or
        /// viewportHeight falls back to the scroller's own viewport size. The method returns early
        /// only when both the scroller and the arguments have a zero dimension.
        /// </summary>
        public void ZoomWindow(System.Windows.Point upperLeft, System.Windows.Point lowerRight, double viewportWidth, double viewportHeight)
        {
            try
            {
                if ((SitePlan2DScroller.ViewportWidth == 0D || SitePlan2DScroller.ViewportHeight == 0D) && (viewportWidth == 0D || viewportHeight == 0D))
                    return;
                double zoomRectWidth = lowerRight.X - upperLeft.X; //in model coordinates
                double zoomRectHeight = lowerRight.Y - upperLeft.Y; //in model coordinates
                double viewWidth = viewportWidth != 0D ? viewportWidth : SitePlan2DScroller.ViewportWidth; //in screen coordinates
                double viewHeight = viewportHeight != 0D ? viewportHeight : SitePlan2DScroller.ViewportHeight; //in screenc coordinates
                double factorX = 1;
                double factorY = 1;
                double tmpZoom = CurrentZoomFactor;
                // Both loops end only if the rectangle has positive width and height and
                // ZoomFactor is greater than 1. Each counts the whole ZoomFactor steps for which that
                // side of the rectangle still fits in the viewport. For example, with CurrentZoomFactor 1,
                // ZoomFactor 2, a 100×50 rectangle and a 400×400 view, factorX is 4 and factorY is
                // 8. A rectangle already larger than the view gives 1, so this method never zooms
                // out by itself.
                while (zoomRectWidth * tmpZoom * ZoomFactor <= viewWidth) { factorX *= ZoomFactor; tmpZoom *= ZoomFactor; }
                tmpZoom = CurrentZoomFactor;
                while (zoomRectHeight * tmpZoom * ZoomFactor <= viewHeight) { factorY *= ZoomFactor; tmpZoom *= ZoomFactor; }

                // The smaller factor is used so that both sides fit. Zoom can still cap the result
                // at MaxZoomFactor, so the offsets below use the updated CurrentZoomFactor rather
                // than the requested factor.
                Zoom(Math.Min(factorX, factorY));

                // These offsets replace the centring done inside Zoom and put the rectangle's
                // centre in the middle of the view. In the example above, with upperLeft (100,
                // 100) and a resulting zoom of 4: offsetX = 150 × 4 − 200 = 400 and offsetY = 125
                // × 4 − 200 = 300.
                double offsetX = (upperLeft.X + zoomRectWidth / 2) * CurrentZoomFactor - viewWidth / 2;
                double offsetY = (upperLeft.Y + zoomRectHeight / 2) * CurrentZoomFactor - viewHeight / 2;

                SitePlan2DScroller.ScrollToHorizontalOffset(offsetX);
                SitePlan2DScroller.ScrollToVerticalOffset(offsetY);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Zooms to fit all 2D components, or the underlay image when ZoomToUnderlay is set, and
        /// returns the four corners of the measured box. With no children, or after an exception,
        /// the corners keep their starting value of (5000, 5000).
        /// </summary>
        public (Point, Point, Point, Point) ZoomToExtents(bool ZoomToUnderlay = false)
        {
            Point Z1 = new Point(5000, 5000), Z2 = new Point(5000, 5000), Z3 = new Point(5000, 5000), Z4 = new Point(5000, 5000);
            try
            {
                // Forcing a layout pass makes the ActualWidth and ActualHeight of the components
                // and the underlay current before they are measured.
                this.UpdateLayout();
                bool includeZE_Bounds_Indicator_Lines = false;

                if (SitePlan2D.Children.Count > 0)
                {
                    Image underlayImage = SelectedUnderlayImage(false);
                    double minX, minY, maxX, maxY;
                    minX = double.MaxValue;
                    minY = double.MaxValue;
                    // The maxima start at 0 rather than at a very small value, so the measured box
                    // always reaches at least 0 on each axis.
                    maxX = 0;
                    maxY = 0;
                    UnderlayData underlayData = new UnderlayData();
                    if (underlayImage != null && underlayImage.Tag is UnderlayData)
                    {
                        underlayData = underlayImage.Tag as UnderlayData;
                    }
                    // The underlay's size is its laid-out size times UnderlayScaleFactor; it stays
                    // 0 when there is no image or no source.
                    double underlayActualWidth = underlayImage != null && underlayImage.Source != null ? underlayImage.ActualWidth * underlayData.UnderlayScaleFactor : 0;
                    double underlayActualHeight = underlayImage != null && underlayImage.Source != null ? underlayImage.ActualHeight * underlayData.UnderlayScaleFactor : 0;

                    foreach (UIElement uie in SitePlan2D.Children)
                    {
                        if (uie is Component2D)
                        {
                            Component2D component2D = uie as Component2D;

                            // Builds the four corners relative to the insertion point, rotates
                            // them by the negative of Rotation in degrees, and takes their
                            // axis-aligned bounds. For example, a 40×20 component with insertion
                            // point (0, 0), Rotation 90 and Position (100, 100) has rotated
                            // corners (0, 0), (0, −40), (20, −40) and (20, 0), so it spans X 100
                            // to 120 and Y 60 to 100.
                            List<System.Windows.Vector> points = new List<System.Windows.Vector>();
                            System.Windows.Media.Matrix rotationMatrix = System.Windows.Media.Matrix.Identity;
                            rotationMatrix.Rotate(-component2D.Rotation);
                            points.Add(new System.Windows.Vector(-component2D.InsertionPoint.X, -component2D.InsertionPoint.Y));
                            points.Add(new System.Windows.Vector(component2D.ActualWidth - component2D.InsertionPoint.X, -component2D.InsertionPoint.Y));
                            points.Add(new System.Windows.Vector(component2D.ActualWidth - component2D.InsertionPoint.X, component2D.ActualHeight - component2D.InsertionPoint.Y));
                            points.Add(new System.Windows.Vector(-component2D.InsertionPoint.X, component2D.ActualHeight - component2D.InsertionPoint.Y));
                            points = points.Select(v => rotationMatrix.Transform(v)).ToList();
                            System.Windows.Point vectorMins = new System.Windows.Point(points.Min(v => v.X), points.Min(v => v.Y));
                            double width = points.Max(v => v.X) - points.Min(v => v.X);
                            double height = points.Max(v => v.Y) - points.Min(v => v.Y);
                            System.Windows.Vector minVector = new System.Windows.Vector(vectorMins.X, vectorMins.Y);
                            if (component2D.Position.Y + minVector.Y < minY) minY = component2D.Position.Y + minVector.Y;
                            if ((component2D.Position.Y + minVector.Y + height) > maxY) maxY = component2D.Position.Y + minVector.Y + height;

                            if (component2D.Position.X + minVector.X < minX) minX = component2D.Position.X + minVector.X;
                            if ((component2D.Position.X + minVector.X + width) > maxX) maxX = component2D.Position.X + minVector.X + width;
                        }
                    }

                    // The underlay rectangle replaces the component bounds entirely. It is taken
                    // from the image's left and top margins plus its scaled size, and its corners
                    // are then rotated by UnderlayRotation about UnderlayAxis.
                    if (ZoomToUnderlay && underlayImage.Source != null)
                    {
                        minX = underlayImage.Margin.Left;
                        minY = underlayImage.Margin.Top;
                        maxX = underlayImage.Margin.Left + underlayActualWidth;
                        maxY = underlayImage.Margin.Top + underlayActualHeight;

                        // ROTATING UNDERLAY IMAGES
                        underlayData = new UnderlayData();
                        if (underlayImage != null && underlayImage.Tag is UnderlayData)
                        {
                            underlayData = underlayImage.Tag as UnderlayData;
                        }
                        Z1 = RotatePoint(new Point(minX, minY), underlayData.UnderlayRotation, underlayData.UnderlayAxis);
                        Z2 = RotatePoint(new Point(maxX, minY), underlayData.UnderlayRotation, underlayData.UnderlayAxis);
                        Z3 = RotatePoint(new Point(minX, maxY), underlayData.UnderlayRotation, underlayData.UnderlayAxis);
                        Z4 = RotatePoint(new Point(maxX, maxY), underlayData.UnderlayRotation, underlayData.UnderlayAxis);

                        List<Point> ptsCheck = new List<Point> { Z1, Z2, Z3, Z4 };

                        // A result where both corners equal the default Point counts as a failure:
                        // the method beeps and returns the corners without zooming.
                        var (lowerLeft, upperRight) = CalculateBounds(ptsCheck);

                        if (lowerLeft == new Point() && upperRight == new Point())
                        {
                            System.Console.Beep(1000, 60);
                            return (Z1, Z2, Z3, Z4);
                        }

                        RemoveLines("Temp");
                        if (includeZE_Bounds_Indicator_Lines)
                        {
                            DrawZEBoundsToSitePlan2D(Z1, Z2, Z3, Z4, (lowerLeft, upperRight));
                        }

                        minX = lowerLeft.X;
                        minY = lowerLeft.Y;
                        maxX = upperRight.X;
                        maxY = upperRight.Y;

                        // ZoomWindow only zooms in, so the zoom is first reset to MinZoomFactor.
                        // ZoomWindow then steps up from there until the box, padded by 40 on each
                        // side, fits.
                        Zoom(MinZoomFactor / CurrentZoomFactor);
                        double offset = 40;
                        ZoomWindow(new Point(minX - offset, minY - offset), new Point(maxX + offset, maxY + offset), 0, 0);
                    }
                    else
                    {
                        // Component bounds get 160 of padding on each side before fitting,
                        // compared with 40 for the underlay.
                        double ZE_Bounds_Indicator_Line_Offset = 160;

                        double rotationAngle = 0; // In Degrees
                        System.Windows.Point rotationAxis = new System.Windows.Point(5000, 5000);

                        Z1 = RotatePoint(new System.Windows.Point(minX, minY), rotationAngle, rotationAxis);
                        Z2 = RotatePoint(new System.Windows.Point(maxX, minY), rotationAngle, rotationAxis);
                        Z3 = RotatePoint(new System.Windows.Point(minX, maxY), rotationAngle, rotationAxis);
                        Z4 = RotatePoint(new System.Windows.Point(maxX, maxY), rotationAngle, rotationAxis);

                        bool hasMOTsOrMLTs = false;
                        if (hasMOTsOrMLTs && MOT_Table_Canvas.Children.Count > 0 && MLT_Table_Canvas.Children.Count > 0
                            && MOT_Table_Canvas.Visibility == Visibility.Visible && MLT_Table_Canvas.Visibility == Visibility.Visible)
                        {
                        }

                        List<System.Windows.Point> ptsCheck = new List<Point> { Z1, Z2, Z3, Z4 };

                        // The same default-Point failure check as in the underlay branch applies
                        // here, before the padding is added.
                        var (lowerLeft, upperRight) = CalculateBounds(ptsCheck);

                        if (lowerLeft == new Point() && upperRight == new Point())
                        {
                            System.Console.Beep(1000, 60);
                            return (Z1, Z2, Z3, Z4);
                        }
                        lowerLeft = new Point(lowerLeft.X - ZE_Bounds_Indicator_Line_Offset, lowerLeft.Y - ZE_Bounds_Indicator_Line_Offset);
                        upperRight = new Point(upperRight.X + ZE_Bounds_Indicator_Line_Offset, upperRight.Y + ZE_Bounds_Indicator_Line_Offset);


                        RemoveLines("Temp");
                        if (includeZE_Bounds_Indicator_Lines)
                        {
                            DrawZEBoundsToSitePlan2D(Z1, Z2, Z3, Z4, (lowerLeft, upperRight));
                        }
                        // As in the underlay branch, the zoom is reset to the minimum first so
                        // that ZoomWindow can step up to fit the padded box.
                        Zoom(MinZoomFactor / CurrentZoomFactor);
                        ZoomWindow(lowerLeft, upperRight, 0, 0);
                        return (Z1, Z2, Z3, Z4);
                    }
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return (Z1, Z2, Z3, Z4);
            }
            // Reached when there are no children, or after the underlay branch, which does not
            // return by itself.
            return (Z1, Z2, Z3, Z4);
        }
    }
}
