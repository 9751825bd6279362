/*
 * Handles the site plan window's 3D overlays, its saved camera views and the rebuilding of text
 * boxes from stored XAML. The 3D handlers draw extents outlines, use-zone outlines, the drawing
 * canvas and the underlay image into SitePlanViewport3D under tag strings ("EXTENTS", "USEZONE",
 * "DRAWINGCANVAS", "UNDERLAY3D"). ClearSpecialMarkings takes the same strings, and flags such as
 * ShowingUseZone and ShowingUnderlay3D record what each toggle last did. Views are captured from
 * the camera into _viewList, which the cmbViews selection applies through Set3DView. Open parses
 * text boxes out of a design tab element, and it reads StructureDictionary through
 * ExistsComponent, so that dictionary must already be filled before it decides how each annotation
 * box is rebuilt.
 */
#pragma warning disable 0168

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.Linq;
using GraphicsHelper;
using PlayDesigner.Data_Structures;
using PlayDesigner.Controls;
using PlayDesigner.Utilities;
using static PlayDesigner.Utilities.Utilities;
using Path = System.Windows.Shapes.Path;


namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged

    {
        #region -Methods

        #region -3D Options

        /// <summary>
        /// Outlines the model extents as four ground-level lines (Y = 0), optionally using the
        /// offset extents the user picks in a Yes/No prompt.
        /// </summary>
        private void ShowExtents3DBtn_Click(object sender, RoutedEventArgs e)
        {
            // Earlier extents lines are removed first so repeated clicks do not stack outlines.
            SitePlanViewport3D.ClearSpecialMarkings("EXTENTS");
            Color color = GraphicsHelper.Converter.GetColorFromHexString("#FF26D1F9");
            Rect3D rect = SitePlanViewport3D.ExtentsModels;

            // A hidden, zero-size, topmost window acts as the message box owner so the prompt
            // opens above the site plan; it is closed right after the answer is read.
            Window tempWindow = new Window()
            {
                Width = 0,
                Height = 0,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Topmost = true,
                Visibility = Visibility.Hidden
            };
            tempWindow.Show();
            MessageBoxResult result = MessageBox.Show(tempWindow, "Use Extents with 72in Offset?", "Extents with Offset", MessageBoxButton.YesNo, MessageBoxImage.Question);
            tempWindow.Close();
            if (result == MessageBoxResult.Yes)
            {
                rect = SitePlanViewport3D.ExtentsWithOffset;
            }

            // Despite the max/min names, each pair is just the two ends of one rectangle edge;
            // rect.Y and SizeY are ignored, so the outline lies flat. For X=0, Z=0, SizeX=10,
            // SizeZ=5 this first edge runs (0,0,0) to (10,0,0).
            double maxX = rect.X;
            double maxY = 0;
            double maxZ = rect.Z;

            double minX = rect.X + rect.SizeX;
            double minY = 0;
            double minZ = rect.Z;

            Point3D p1 = new Point3D { X = maxX, Y = maxY, Z = maxZ };

            Point3D p2 = new Point3D { X = minX, Y = minY, Z = minZ };
            SitePlanViewport3D.CreateWireline(p1, p2, color, 1.5, "EXTENTS");

            // Far edge along X at Z + SizeZ; with the example numbers it runs (0,0,5) to (10,0,5).
            maxX = rect.X;
            maxY = 0;
            maxZ = rect.Z + rect.SizeZ;

            minX = rect.X + rect.SizeX;
            minY = 0;
            minZ = rect.Z + rect.SizeZ;

            p1 = new Point3D { X = maxX, Y = maxY, Z = maxZ };

            p2 = new Point3D { X = minX, Y = minY, Z = minZ };
            SitePlanViewport3D.CreateWireline(p1, p2, color, 1.5, "EXTENTS");

            // Edge along Z at the rectangle's X; in the example (0,0,0) to (0,0,5).
            maxX = rect.X;
            maxY = 0;
            maxZ = rect.Z;

            minX = rect.X;
            minY = 0;
            minZ = rect.Z + rect.SizeZ;

            p1 = new Point3D { X = maxX, Y = maxY, Z = maxZ };

            p2 = new Point3D { X = minX, Y = minY, Z = minZ };
            SitePlanViewport3D.CreateWireline(p1, p2, color, 1.5, "EXTENTS");

            // Last edge along Z at X + SizeX; in the example (10,0,0) to (10,0,5), closing the
            // rectangle.
            maxX = rect.X + rect.SizeX;
            maxY = 0;
            maxZ = rect.Z;

            minX = rect.X + rect.SizeX;
            minY = 0;
            minZ = rect.Z + rect.SizeZ;

            p1 = new Point3D { X = maxX, Y = maxY, Z = maxZ };

            p2 = new Point3D { X = minX, Y = minY, Z = minZ };
            SitePlanViewport3D.CreateWireline(p1, p2, color, 1.5, "EXTENTS");

        }

        /// <summary>
        /// Toggles the drawing canvas outline in the 3D view; both branches first remove the
        /// existing "DRAWINGCANVAS" lines.
        /// </summary>
        private void ShowDrawingCanvas3DBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!ShowingDC3D)
            {
                SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                ShowingDC3D = false;
                ShowDrawingCanvasin3D();
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                ShowingDC3D = false;
            }
            // If the underlay is shown, its polygon is drawn again after the canvas change.
            if (ShowingUnderlay3D)
            {
                ShowUnderlay3DPoly();
            }
        }

        /// <summary>
        /// Empties the rectangle width and length inputs.
        /// </summary>
        private void BtnResetRect_Click(object sender, RoutedEventArgs e)
        {
            RectWidthTb.Text = string.Empty;
            RectLengthTb.Text = string.Empty;
        }

        /// <summary>
        /// Draws use-zone outlines only for the components behind the current 3D selection; with no
        /// selection nothing is drawn.
        /// </summary>
        private void ShowUZ3DBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!ShowingUseZone)
            {
                if (SitePlanViewport3D.SelectedComponents.Count() > 0)
                {
                    SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                    ShowingUseZone = false;

                    List<Component2D> selList = new List<Component2D>();
                    // Each selected Component3D is matched to its 2D sub-component by ID, then
                    // walked up Parent to the holding Canvas and on to the Component2D that owns
                    // that canvas.
                    foreach (ModelVisual3D m3d in SitePlanViewport3D.SelectedComponents)
                    {
                        if (m3d is Component3D)
                        {
                            var v = m3d as Component3D;
                            if (v != null)
                            {
                                var sc2D = GetSubComponent2DFromID(v.ID);
                                if (sc2D != null && sc2D.Parent is Canvas && (sc2D.Parent as Canvas).Parent is Component2D)
                                {
                                    var mc = sc2D.Parent as Canvas;
                                    var c = mc.Parent as Component2D;
                                    // selList makes sure a parent component is outlined once, even
                                    // when several of its sub-components are selected.
                                    if (!selList.Contains(c))
                                    {

                                        selList.Add(c);
                                        foreach (var obj in mc.Children)
                                        {
                                            // Only the first Path child of the canvas is turned
                                            // into gray wire lines; the break stops at that one.
                                            if (obj is Path)
                                            {
                                                var path = obj as Path;
                                                List<WireLines> plist = SitePlanViewport3D.CreateLinesFromPath(c, path, Colors.Gray, 1);
                                                SitePlanViewport3D.CreateWirelines(plist, "USEZONE");
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                ShowingUseZone = false;
            }
        }


        /// <summary>
        /// Toggles use-zone outlines for all components, setting ShowingUseZone to match what is
        /// now drawn.
        /// </summary>
        private void ShowAllUZ3DBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!ShowingUseZone)
            {
                ShowAllUZ3D();
                ShowingUseZone = true;
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                ShowingUseZone = false;
            }

            // With the underlay on, its polygon is drawn again after the use-zone change.
            if (ShowingUnderlay3D)
            {
                ShowUnderlay3DPoly();
            }
        }


        /// <summary>
        /// Toggles every overlay at once. Turning on clears each tag before redrawing, and turning
        /// off clears with the single "ALL" tag; either way the camera is then zoomed to extents.
        /// </summary>
        private void ShowAllMarkings_Click(object sender, RoutedEventArgs e)
        {
            if (!ShowingAllMarkings)
            {
                ShowingAllMarkings = true;

                // Each overlay is cleared before its flag is set, so the redraw below does not add
                // a second copy.
                SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                ShowingUseZone = true;

                SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                ShowingDC3D = true;

                SitePlanViewport3D.ClearSpecialMarkings("UNDERLAY3D");
                ShowingUnderlay3D = true;

                ShowAllUZ3D();
                ShowDrawingCanvasin3D();
            }
            else
            {
                ShowingAllMarkings = false;

                ShowingUseZone = false;
                ShowingDC3D = false;
                ShowingUnderlay3D = false;

                SitePlanViewport3D.ClearSpecialMarkings("ALL");
            }

            // Runs in both branches, so the view is refit to what remains after the markings
            // change.
            ZoomExtents3DWithLights();

        }

        /// <summary>
        /// Builds a flat 3D rectangle for each underlay image on UnderlayCanvas, textured with the
        /// image, plus invisible edge lines around it.
        /// </summary>
        void ShowUnderlay3DPoly()
        {
            foreach (object obj in UnderlayCanvas.Children)
            {
                Image image = obj as Image;
                if (image != null)
                {
                    // An Image whose Tag is not UnderlayData keeps the default UnderlayData, so
                    // its scale factor and opacity come from that type's defaults.
                    if (image != null && image.Source != null)
                    {
                        UnderlayData underlayData = new UnderlayData();
                        if (image.Tag is UnderlayData)
                        {
                            underlayData = image.Tag as UnderlayData;
                        }

                        // The image position is read from the translation of its MatrixTransform,
                        // so the render transform has to be a MatrixTransform here.
                        Matrix transformationMatrix = (image.RenderTransform as MatrixTransform).Matrix;
                        BitmapImage bmp = image.Source as BitmapImage;

                        //  Start point is upper left corner of image
                        double newWidth = image.ActualWidth * underlayData.UnderlayScaleFactor;
                        // Example: a 200 x 100 image with scale factor 0.5 at offset (10, 20)
                        // gives sp (10, 20) and ep (110, 70).
                        double newHeight = image.ActualHeight * underlayData.UnderlayScaleFactor;
                        Point sp = new Point(transformationMatrix.OffsetX, transformationMatrix.OffsetY);

                        //  End point is lower right corner of image
                        Point ep = new Point(sp.X + newWidth, sp.Y + newHeight);

                        //  Define a rectangular polygon so it can be converted to 3d ModelVisual3D
                        var polygon = CreateRectangle(sp, ep, 1, 1, "UNDERLAY3D", Brushes.Transparent, true);

                        //  Create construction lines along the polygon edges
                        Point3D pos = new Point3D(0, 0, 0);
                        // Walks the polygon corners, joining each to the previous one; 2D X maps
                        // to 3D X, 2D Y maps to 3D Z, and every point is placed at height 0. The
                        // origin value of pos marks that no previous corner exists yet.
                        foreach (Point pt in polygon.Points)
                        {
                            if (pos == new Point3D(0, 0, 0))
                            {
                                pos = new Point3D(pt.X, 0, pt.Y);
                            }
                            else
                            {
                                double x1 = pos.X;
                                double y1 = pos.Y;
                                double z1 = pos.Z;

                                double x2 = pt.X;
                                double y2 = 0;
                                double z2 = pt.Y;

                                pos = new Point3D(x2, y2, z2);
                                // Repeated consecutive corners are skipped so no zero-length line
                                // is made.
                                bool isSame = (x1 == x2 && y1 == y2 && z1 == z2) ? true : false;
                                if (!isSame)
                                {
                                    Point3D p1 = new Point3D { X = x1, Y = y1, Z = z1 };
                                    Point3D p2 = new Point3D { X = x2, Y = y2, Z = z2 };
                                    // These edges are transparent with zero thickness; they share
                                    // the "UNDERLAY3D" tag that the toggle handlers pass to
                                    // ClearSpecialMarkings.
                                    SitePlanViewport3D.CreateWireline(p1, p2, Colors.Transparent, 0.0, "UNDERLAY3D");
                                }
                            }
                        }

                        //  Convert the polygon to a 3D model
                        var modelVisual3D = Create3DUZPoly(polygon, bmp, underlayData.UnderlayOpacity);
                        // _Underlay3D keeps the last created underlay model; with several images
                        // it ends up holding the last one.
                        _Underlay3D = modelVisual3D;

                        SitePlanViewport3D.CreateModelVisual3D(modelVisual3D);
                    }
                }
            }
        }

        /// <summary>
        /// Composes three 4x4 matrices into one: a matrix built from the negated point, a rotation,
        /// and a matrix built from the point. The angle is in radians because Math.Cos and Math.Sin
        /// take radians.
        /// </summary>
        public Matrix3D RotateAroundPoint(Point3D pointOfRotation, double angle)
        {
            Matrix3D trans2Origin = new Matrix3D(
                   1,
                   0,
                   0,
                  -pointOfRotation.X,
                   0,
                   1,
                   0,
                  -pointOfRotation.Z,
                   0,
                   0,
                  1,
                  -pointOfRotation.Y,
                  0,
                  0,
                  0,
                   1);

            double cosine = Math.Cos(angle);
            double sine = Math.Sin(angle);

            // The cosine and sine fill the top-left 2x2 block, so only the first two axes are
            // rotated and the third is left as is.
            var rotY = new Matrix3D(cosine, -sine, 0, 0, sine, cosine, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

            Matrix3D trans2Origin2 = new Matrix3D(
                  1,
                  0,
                  0,
                  pointOfRotation.X,
                  0,
                  1,
                  0,
                  pointOfRotation.Y,
                  0,
                  0,
                 1,
                 pointOfRotation.Z,
                 0,
                 0,
                 0,
                  1);

            // WPF Matrix3D multiplies row vectors, so in this product the left-hand matrix acts on
            // a point first.
            Matrix3D temp = trans2Origin2 * rotY * trans2Origin;
            return temp;
        }

        /// <summary>
        /// Toggles the underlay image in 3D and keeps ShowingUnderlay3D in step.
        /// </summary>
        private void ShowUnderlay3DBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!ShowingUnderlay3D)
            {
                ShowUnderlay3DPoly();
                ShowingUnderlay3D = true;
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("UNDERLAY3D");
                ShowingUnderlay3D = false;
            }
        }
        #endregion

        /// <summary>
        /// Opens the view manager as a modal dialog and takes its view list back as the window's
        /// list.
        /// </summary>
        public void BtnViewManager(object sender, RoutedEventArgs e)
        {
            ViewManager viewManager = new ViewManager(_viewList, false);
            viewManager.ShowDialog();
            _viewList = viewManager.ViewList;

            // Clearing ItemsSource first makes the combo box rebuild its items even if ViewList
            // returns the same list object.
            cmbViews.ItemsSource = null;
            cmbViews.ItemsSource = _viewList;
        }

        /// <summary>
        /// Captures the current camera state and, after the user names it, adds it to _viewList as
        /// a new view.
        /// </summary>
        public void Btn_SaveCurrentViewClick(object sender, RoutedEventArgs e)
        {
            Point3D t = SitePlanViewport3D.Target;
            Point3D cp = SitePlanViewport3D.CameraPosition;
            double cd = SitePlanViewport3D.CameraDistance;
            double ca = SitePlanViewport3D.CameraAngle;
            double ra = SitePlanViewport3D.RotationAngle;
            double cw = SitePlanViewport3D.CameraWidth;
            var ct = SitePlanViewport3D.CameraType;

            // The "temp" view gives the naming dialog the captured camera values before a name
            // exists; the stored view is rebuilt with the chosen name.
            var testView = new ViewInformation("temp", false, t, cp, cd, ca, ra, cw, ct, true);

            ViewNameWindow viewNameWindow = new ViewNameWindow(_viewList, testView);
            viewNameWindow.ShowDialog();
            if (viewNameWindow.Result)
            {
                string name = viewNameWindow.NewViewName();
                ViewInformation viewInformation = new ViewInformation(name, false, t, cp, cd, ca, ra, cw, ct, true);
                _viewList.Add(viewInformation);

                // An audible confirmation plays only when a view was actually saved.
                TripleBeep(1400, 1200, 1300);
            }
        }

        /// <summary>
        /// Applies a stored view: camera distance and angles are set and the lights are updated
        /// before the target, and the time taken is written to the console.
        /// </summary>
        void Set3DView(ViewInformation viewInformation)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            SitePlanViewport3D.CameraDistance = viewInformation.CameraDistance;
            SitePlanViewport3D.CameraAngle = viewInformation.CameraAngle;
            SitePlanViewport3D.RotationAngle = viewInformation.RotationAngle;
            SitePlanViewport3D.UpdateLights();

            // Deselecting the combo box lets the same view be picked again; the selection handler
            // ignores index -1, so this does not re-enter Set3DView.
            cmbViews.SelectedIndex = -1;

            var testPos = viewInformation.CameraPosition;
            // A view with no camera position and a target at the origin is treated as no stored
            // position, and it falls back to zoom-to-extents.
            if ((testPos == new Point3D() || viewInformation.CameraPosition == new Point3D(0, 0, 0)) && viewInformation.Target == new Point3D(0, 0, 0))
            {
                ZoomToExtents3D();
                // The zoom runs twice in a row rather than once.
                ZoomToExtents3D();
            }
            else
            {
                // Of the stored positions, only Target is applied to the viewport here.
                SitePlanViewport3D.Target = viewInformation.Target;
            }

            _CurrentViewInformation = viewInformation;

            stopwatch.Stop();
            var string1 = string.Format("View changed in {0} seconds.", Math.Round(stopwatch.Elapsed.TotalSeconds, 3));
            Console.WriteLine(string1);
        }

        #endregion

        #region -Controls

        /// <summary>
        /// Applies the chosen view and records it in TopViewSiteInformation.Instance as the current
        /// 3D view.
        /// </summary>
        private void Combobox_SelectedViewChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb != null)
            {
                if (cb.SelectedIndex != -1)
                {
                    var viewly = cmbViews.SelectedItem as ViewInformation;

                    if (viewly != null)
                    {
                        ViewInformation vi = cmbViews.SelectedItem as ViewInformation;
                        TopViewSiteInformation.Instance.ViewInformation3D = vi;
                        Set3DView(vi);
                    }
                }
            }
        }
        #endregion



        #region --UpdateDesign--
        /// <summary>
        /// Rebuilds a QuavivanTextBox from the XAML in the element's ControlDescription attribute,
        /// then restores what XAML cannot hold from child elements. OriginalBasePoint and
        /// LeaderPoints are optional, while DependentComponent and TextBoxSize must be present.
        /// </summary>
        public QuavivanTextBox ReadQuavivanTextbox(XElement quavivanTBElement, string bubbleText)
            {
                QuavivanTextBox quavivanTextbox = null;

                try
                {
                    if (quavivanTBElement.Name == "UIElement")
                    {
                        StringReader stringReaderRenranoTextbox = new StringReader(quavivanTBElement.Attribute("ControlDescription").Value.ToString());
                        XmlReader xmlReaderQuavivanTextbox = XmlReader.Create(stringReaderRenranoTextbox);
                        // XamlReader.Load creates a new control from the stored markup, so each
                        // call returns a separate instance.
                        UIElement uiElementQuavivanTextbox = (UIElement)System.Windows.Markup.XamlReader.Load(xmlReaderQuavivanTextbox);
                        if (uiElementQuavivanTextbox is QuavivanTextBox)
                        {
                            quavivanTextbox = uiElementQuavivanTextbox as QuavivanTextBox;

                            XElement xoriginalBasePoint = quavivanTBElement.Element("OriginalBasePoint");
                            if (xoriginalBasePoint != null)
                            {
                                quavivanTextbox.OriginalBasePoint = new Point(Convert.ToDouble(xoriginalBasePoint.Attribute("X").Value), Convert.ToDouble(xoriginalBasePoint.Attribute("Y").Value));
                            }

                            XElement xDependentComponent = quavivanTBElement.Element("DependentComponent");
                            // A missing DependentComponent or an invalid GUID throws here, and the
                            // catch turns that into a null result.
                            quavivanTextbox.DependentComponent = new Guid(xDependentComponent.Value);

                            XElement xTextBoxSize = quavivanTBElement.Element("TextBoxSize");
                            quavivanTextbox.TextBoxSize = new Rect(Convert.ToDouble(xTextBoxSize.Attribute("Left").Value), Convert.ToDouble(xTextBoxSize.Attribute("Top").Value), Convert.ToDouble(xTextBoxSize.Attribute("Width").Value), Convert.ToDouble(xTextBoxSize.Attribute("Height").Value));

                            XElement xLeaderPoints = quavivanTBElement.Element("LeaderPoints");
                            if (xLeaderPoints != null)
                            {
                                quavivanTextbox.Leader.BasePoint = new Point(Convert.ToDouble(xLeaderPoints.Attribute("BasePointX").Value), Convert.ToDouble(xLeaderPoints.Attribute("BasePointY").Value));
                                quavivanTextbox.Leader.ArrowPoint = new Point(Convert.ToDouble(xLeaderPoints.Attribute("ArrowPointX").Value), Convert.ToDouble(xLeaderPoints.Attribute("ArrowPointY").Value));
                            }

                        //Set all the items that cannot be retrieved in the xaml block
                        quavivanTextbox.BubbleText = bubbleText;
                        // The context menu from the markup is dropped and replaced by the one
                        // CreateQuavivanContextMenu builds for this instance.
                        quavivanTextbox.ContextMenu = null;
                        quavivanTextbox.IsReadOnly = false;

                        CreateQuavivanContextMenu(quavivanTextbox);


                        // Toggling off and back on leaves DisplayBubble true but forces two
                        // assignments instead of one same-value assignment.
                        if (quavivanTextbox.DisplayBubble)
                            {
                                quavivanTextbox.DisplayBubble = false;
                                quavivanTextbox.DisplayBubble = true;
                            }

                            quavivanTextbox.BorderBrush = Brushes.Transparent;
                            quavivanTextbox.BorderVisible = false;
                        }
                    }

                    // When the element is not a UIElement or the control is not a QuavivanTextBox,
                    // quavivanTextbox is still null here, so this throws and the caller gets null
                    // from the catch.
                    quavivanTextbox.Visibility = System.Windows.Visibility.Visible;


                    return quavivanTextbox;
                }
                catch
                {
                    return null;
                }
            }

        /// <summary>
        /// Rebuilds a plain TextBox from the stored XAML and sets its Tag from the TBDATA Layer
        /// attribute.
        /// </summary>
        public System.Windows.Controls.TextBox ReadTextbox(XElement textBoxElement)
        {
            TextBox textBox = null;
            try
            {
                if (textBoxElement.Name == "UIElement")
                {
                    StringReader stringReaderRenranoTextbox = new StringReader(textBoxElement.Attribute("ControlDescription").Value.ToString());
                    XmlReader xmlReaderQuavivanTextbox = XmlReader.Create(stringReaderRenranoTextbox);
                    UIElement uiElementTextbox = (UIElement)System.Windows.Markup.XamlReader.Load(xmlReaderQuavivanTextbox);
                    if (uiElementTextbox is TextBox)
                    {
                        textBox = uiElementTextbox as TextBox;
                        XElement xpcTB = textBoxElement.Element("TBDATA");
                        if (xpcTB != null)
                        {
                            // TBDATA without a Layer attribute gives layer "0"; with no TBDATA at
                            // all, Tag keeps whatever the markup set.
                            if (xpcTB.Attribute("Layer") != null)
                            {
                                textBox.Tag = xpcTB.Attribute("Layer").Value;
                            }
                            else
                                textBox.Tag = "0";
                        }

                        textBox.ContextMenu = null;
                        CreateTextBoxContextMenu(textBox);


                        textBox.BorderBrush = Brushes.Transparent;

                    }


                }
                // Returns null without an exception when the element is not a UIElement or the
                // control is not a TextBox; parse errors also end in null.
                return textBox;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Returns the Value of the first element in the list whose name equals descendant, or an
        /// empty string when none match or the list is empty.
        /// </summary>
        private string GetXElementValue(string descendant, List<XElement> XElementList)
        {
            foreach (XElement xe in XElementList)
            {
                if (xe.Name == descendant) return xe.Value;
            }

            return "";
        }

        /// <summary>
        /// Reports whether any structure's 2D components include one with the given ID. Components
        /// whose family contains "POSTS" or "POST CAPS", compared in upper case, are skipped, so
        /// their IDs always report false.
        /// </summary>
        bool ExistsComponent(Guid id)
        {
            bool exists = false;
            foreach (var site3dstructure in StructureDictionary.Values)
            {
                foreach (var c2d in site3dstructure.Structure2DComponents)
                {
                    if (c2d != null)
                    {
                        var cp = c2d as Component2D;
                        if (cp.Family.ToUpper().Contains("POSTS") || cp.Family.ToUpper().Contains("POST CAPS"))
                        {
                            continue;
                        }

                        string myStructureNumber = site3dstructure.DesignTab.KCD_Data.StructureNumber;

                        if (cp.ID == id)
                        {
                            exists = true;
                            // The break ends only the inner loop; the remaining structures are
                            // still scanned, but the result stays true.
                            break;
                        }
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Adds the text boxes stored under the design tab's UIElements to SitePlan2D. Each
        /// element's XAML is parsed once to find its type, and QuavivanTextBox entries are parsed
        /// again through ReadQuavivanTextbox.
        /// </summary>
        public void Open(XElement designTabElement, bool skipQuavivanTextboxes)
        {
            try
            {
                var uiElements = designTabElement.Elements("UIElements").Descendants().ToList();
              
                // The tab element itself is processed only when its own name is "UIElement";
                // otherwise the loop adds nothing.
                if (uiElements.Count() == 0) uiElements.Add(designTabElement); //Just write these parameters if we have no children
            

                foreach (XElement xe in uiElements)
                {
                    if (xe.Name == "UIElement")
                    {
                        StringReader stringReaderTextbox = new StringReader(xe.Attribute("ControlDescription").Value.ToString());
                        XmlReader xmlReaderTextbox = XmlReader.Create(stringReaderTextbox);
                        UIElement uiElementTextbox = (UIElement)System.Windows.Markup.XamlReader.Load(xmlReaderTextbox);
                        // The QuavivanTextBox test comes first, so an element of that type never
                        // reaches the plain TextBox branch below.
                        if (uiElementTextbox is QuavivanTextBox)
                        {
                            if (skipQuavivanTextboxes) continue;
                            var p3dTextBox = ReadQuavivanTextbox(xe, "0");
                            // Entries that ReadQuavivanTextbox cannot rebuild are skipped and do
                            // not end the loop.
                            if (p3dTextBox == null) continue;
                            bool exists = ExistsComponent(p3dTextBox.DependentComponent);

                            // When the linked component is not found (or is a post), the
                            // annotation is rebuilt as a plain, unlinked TextBox that copies its
                            // position, text, size, alignment and font size; the font comes from
                            // the default output font.
                            if (!exists)
                            {
                                TextBox tb = new System.Windows.Controls.TextBox();
                                tb.SetValue(Canvas.TopProperty, p3dTextBox.GetValue(Canvas.TopProperty));
                                tb.SetValue(Canvas.LeftProperty, p3dTextBox.GetValue(Canvas.LeftProperty));
                                tb.Text = p3dTextBox.Text;
                                tb.Height = p3dTextBox.Height;
                                tb.Width = p3dTextBox.Width;
                                tb.BorderThickness = new Thickness(0.5);
                                tb.BorderBrush = Brushes.Transparent;
                                tb.TextWrapping = TextWrapping.Wrap;
                                tb.Background = Brushes.Transparent;
                                // Z-index 9999 keeps these boxes above the leader arrows, which
                                // are placed at 9002.
                                tb.SetValue(Panel.ZIndexProperty, 9999);
                                tb.LostFocus += tb_LostFocus;
                                tb.HorizontalContentAlignment = p3dTextBox.HorizontalContentAlignment;
                                tb.VerticalContentAlignment = p3dTextBox.VerticalContentAlignment;

                                tb.FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                                tb.FontSize = p3dTextBox.FontSize;
                                tb.AcceptsReturn = true;
                                tb.AcceptsTab = true;
                                tb.Tag = "0";
                                //Context Menu
                                tb.ContextMenu = null;
                                CreateTextBoxContextMenu(tb);

                            tb.Visibility = System.Windows.Visibility.Visible;
                            // _addedElementIndex ends up holding the canvas index of the last
                            // element added.
                            _addedElementIndex = SitePlan2D.Children.Add(tb);
                            }
                        else
                            {

                                (uiElementTextbox as TextBox).BorderBrush = Brushes.Transparent;
                                _addedElementIndex = SitePlan2D.Children.Add(p3dTextBox);
                                if (p3dTextBox.Leader != null && p3dTextBox.Leader.Arrow != null)
                                {
                                    // Leader arrow paths are separate canvas children, so each one
                                    // is added beside its text box.
                                    foreach (Path path in p3dTextBox.Leader.Arrow)
                                    {
                                        path.SetValue(Panel.ZIndexProperty, 9002);
                                        SitePlan2D.Children.Add(path);
                                    }
                                }
                            }

                        }
                        else if (uiElementTextbox is System.Windows.Controls.TextBox)
                        {
                            // A plain TextBox uses the instance from the first parse directly,
                            // with the same layer rule as ReadTextbox.
                            var tb = uiElementTextbox as System.Windows.Controls.TextBox;
                            XElement xpcTB = xe.Element("TBDATA");
                            if (xpcTB != null)
                            {
                                if (xpcTB.Attribute("Layer") != null)
                                {
                                    tb.Tag = xpcTB.Attribute("Layer").Value;
                                }
                                else
                                    tb.Tag = "0";
                            }

                            tb.ContextMenu = null;
                            CreateTextBoxContextMenu(tb);

                            tb.BorderBrush = Brushes.Transparent;
                            tb.Visibility = System.Windows.Visibility.Visible;
                            _addedElementIndex = SitePlan2D.Children.Add(tb);
                        }

                    }
                }

                // Forces a layout pass so the new children are measured and arranged before the
                // method returns.
                this.UpdateLayout();

            }
            catch (Exception ex)
            {
                // Boxes added before an exception stay on the canvas; the loop stops and only the
                // error message is shown.
                MessageBox.Show("Opening the site plan failed: " + ex.Message, "Site Plan", MessageBoxButton.OK, MessageBoxImage.Error);

            }


        }

    }
}
