/*
 * Drives the SitePlan3D window's 3D site view and rebuilds its 2D site plan: it toggles an
 * underlay, manages saved camera views, reloads text boxes from stored XAML, turns drawing-canvas
 * shapes and use zones into wirelines, measures sketch bounds and sizes the footing table. Camera
 * views move from _viewList into cmbViews. Picking one stores it on the TopViewSiteInformation
 * singleton and applies it through Set3DView, which records _CurrentViewInformation. Open parses
 * each stored UIElement and keeps a quavivan text box only when ExistsComponent finds its
 * dependent component, adding results to SitePlan2D. The 3D overlays map a 2D point (x, y) to (x,
 * 0, y) and tag their wirelines USEZONE, DRAWINGCANVAS or UNDERLAY3D so each group can be cleared
 * by tag, as ClearSpecialMarkings does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PlayDesigner.Controls;
using PlayDesigner.CustomMessageBox;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Construction_Tab;
using PlayDesigner.UI.DesignTab;
using PlayDesigner.UI.DesignTab.DesignPlay;
using PlayDesigner.UI.DesignTab.EditText;
using PlayDesigner.Utilities;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Ellipse = System.Windows.Shapes.Ellipse;
using IDesignProject = PlayDesigner.Data_Structures.IDesignProject;
using Line = System.Windows.Shapes.Line;
using MessageBox = System.Windows.MessageBox;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using Polygon = System.Windows.Shapes.Polygon;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Media.Media3D;
using Vector = System.Windows.Vector;
using System.Xml.Linq;
using PlayDesigner.UI.DesignTab.XAMLed;
using PlayDesigner.UI.DesignTab.DesignToolbox;
using PlayDesignerData.COLOR;


namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {

        #region Underlay 3D

        /// <summary>
        /// Toggles the underlay outline in the 3D view. Showing goes through ShowUnderlay3DPoly and
        /// the ShowingUnderlay3D property, while hiding clears the markings tagged UNDERLAY3D and
        /// resets the _ShowUnderlay3D field directly.
        /// </summary>
        private void ShowUnderlay3DBtn_Click(object sender, RoutedEventArgs e)
        {

            if (!_ShowUnderlay3D)
            {
                ShowUnderlay3DPoly();
                ShowingUnderlay3D = true;
            }
            else
            {
                SitePlanViewport3D.ClearSpecialMarkings("UNDERLAY3D");
                _ShowUnderlay3D = false;
            }
            // Runs after either branch, so the camera is refit to whatever the scene now holds.
            ZoomExtents3DWithLights();
        }
        #endregion



        #region View button methods
        /// <summary>
        /// Brings up the standard view menu to select between either axon and Perspective views
        /// </summary>
        /// <param name="sender">button that calls the method</param>
        /// <param name="e"></param>
        public void BtnViewManager(object sender, RoutedEventArgs e)
        {
            ViewManager temp = new ViewManager(_viewList, false); // Shows the manager without the required note as our default options can't be changed

            // ShowDialog blocks until the manager closes, so the view list read back on the next
            // line already holds the user's edits.
            temp.ShowDialog();
            _viewList = temp.ViewList;
            // Setting ItemsSource to null first makes the combo box rebuild its items even when
            // the manager hands back the same list instance; assigning the same reference again
            // would not refresh the displayed entries.
            cmbViews.ItemsSource = null;
            cmbViews.ItemsSource = _viewList;
        }

        /// <summary>
        /// Saves the current camera as a named view. All camera values are read before any dialog
        /// opens, so the saved view is the one on screen when the button was pressed. The instance
        /// named temp is passed only to ViewNameWindow. When the dialog reports success, a second
        /// ViewInformation with the chosen name and the same values is appended to _viewList.
        /// </summary>
        public void Btn_SaveCurrentViewClick(object sender, RoutedEventArgs e)
        {
            Point3D target = this.SitePlanViewport3D.Target;
            Point3D cameraPosition = this.SitePlanViewport3D.CameraPosition;
            double cameraDistance = this.SitePlanViewport3D.CameraDistance;
            double rotationAngle = this.SitePlanViewport3D.RotationAngle;
            double cameraAngle = this.SitePlanViewport3D.CameraAngle;
            double cameraWidth = this.SitePlanViewport3D.CameraWidth;
            ViewInformation.CameraEnum cameraType = this.SitePlanViewport3D.CameraType;

            ViewInformation viewInformation = new ViewInformation("temp", false, target, cameraPosition, cameraDistance, cameraAngle, rotationAngle, cameraWidth, cameraType, true);


            // Allows the user to name the new camera view. Also returns the cancelled variable to determine if the add transaction is still valid
            ViewNameWindow temp1 = new ViewNameWindow(_viewList, viewInformation);
            temp1.ShowDialog();
            if (temp1.Result)
            {
                string viewName = temp1.NewViewName();
                ViewInformation viewInformationNamed = new ViewInformation(viewName, false, target, cameraPosition, cameraDistance, cameraAngle, rotationAngle, cameraWidth, cameraType, true);
                _viewList.Add(viewInformationNamed);
                // Plays the confirmation beep only on a successful save; a cancelled dialog adds
                // nothing and stays silent.
                Utilities.Utilities.TripleBeep(1400, 1200, 1300);

            }

        }

        // Sets the camera to that of the imported file. When the camera does not exist, zoom extents is used instead.

        private void Set3DView(ViewInformation viewInformation)
        {
            // Applies a stored view in this order: distance, camera angle and rotation first, then
            // lights reset, combo selection cleared, and finally either the target is moved or,
            // for a view with no stored camera, the scene is zoomed to extents. The time taken is
            // written to the console.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            bool debugViewCoordinates = false;
            // Changes camera position to the preset view defined below
            SitePlanViewport3D.CameraDistance = viewInformation.CameraDistance;
            SitePlanViewport3D.CameraAngle = viewInformation.CameraAngle;
            SitePlanViewport3D.RotationAngle = viewInformation.RotationAngle;

            // Allows us to reset lights to their default
            SitePlanViewport3D.UpdateLights();

            if (debugViewCoordinates == true)
            {
                // Used to help find the preset view coordinates
                Console.WriteLine("Target: {0}", this.SitePlanViewport3D.Target.ToString());
                Console.WriteLine("CameraPosition: {0}", this.SitePlanViewport3D.CameraPosition.ToString());
                Console.WriteLine("CameraDistance: {0}", this.SitePlanViewport3D.CameraDistance.ToString());
                Console.WriteLine("CameraAngle: {0}", this.SitePlanViewport3D.CameraAngle.ToString());
                Console.WriteLine("RotationAngle: {0}", this.SitePlanViewport3D.RotationAngle.ToString());
                Console.WriteLine("Camera Width: {0}", this.SitePlanViewport3D.CameraWidth.ToString());
                Console.WriteLine("Camera Type: {0}", this.SitePlanViewport3D.CameraType.ToString());
            }

            // Clearing the selection raises SelectionChanged again, and
            // Combobox_SelectedViewChanged returns early on index -1, so this does not re-enter
            // Set3DView. It also lets the same saved view be picked again later, because
            // re-selecting an unselected item counts as a change.
            cmbViews.SelectedIndex = -1;

            // A view whose camera position and target both sit at the origin is treated as having
            // no stored camera. A ViewInformation built with zero points therefore falls into the
            // zoom-extents branch instead of moving the target to (0, 0, 0).
            if ((viewInformation.CameraPosition == new Point3D(0, 0, 0) || viewInformation.CameraPosition == new Point3D(0, 0, 0)) && viewInformation.Target == new Point3D(0, 0, 0))
            {
                // If the camera doesn't exist we call zoom extents instead. Test cases would be loading a saved CAD file
                ZoomToExtents3D();
                ZoomToExtents3D();
            }
            else
            {
                // Of the two stored points, only Target is written back; CameraPosition is used
                // above just to detect a view without a camera.
                this.SitePlanViewport3D.Target = viewInformation.Target;
            }

            // Lets other buttons know what the last set view is
            _CurrentViewInformation = viewInformation;
            stopwatch.Stop();
            string debugdisplay = $"View changed in {Math.Round(stopwatch.Elapsed.TotalSeconds, 3)} seconds.";
            Console.WriteLine(debugdisplay);
        }

        /// <summary>
        /// Runs when the user picks a view and ignores a null sender or a cleared selection,
        /// including the one Set3DView itself makes. The chosen view is saved on the
        /// TopViewSiteInformation singleton before it is applied.
        /// </summary>
        private void Combobox_SelectedViewChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hack that checks against InitializeComponent()
            ComboBox cb = sender as ComboBox;
            if (cb == null)
                return;

            // To stop the auto selectchange in InitializeComponent in this window
            if (cb.SelectedIndex == -1)
                return;

            //Sets view to the value in the combo box
            ViewInformation currentSelectedViewInformation = cmbViews.SelectedItem as ViewInformation;
            if (currentSelectedViewInformation != null)
            {
                ViewInformation viewInformation = cmbViews.SelectedItem as ViewInformation;
                // Sets the TopView viewInformation so we can remember the last set camera position
                PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ViewInformation3D = viewInformation;
                Set3DView(viewInformation);
            }
            
        }

        #endregion


        #region Quavivan Bubble and Quavivan Textbox Methods######################################

        
        /// <summary>
        /// Rebuilds a QuavivanTextBox from a saved UIElement node. The ControlDescription attribute
        /// holds the control's XAML, which XamlReader turns back into a live object, and child
        /// nodes restore the base point, dependent component, size and leader. Any exception yields
        /// null, such as a missing DependentComponent or TextBoxSize node or a number that fails to
        /// parse. A node not named UIElement, or one that does not load as a QuavivanTextBox,
        /// leaves ptb null, so the Visibility assignment also ends in the catch and returns null.
        /// </summary>
        public QuavivanTextBox ReadQuavivanTextbox(XElement quavivanTBElement, string bubbleText)
        {
            try
            {
                QuavivanTextBox ptb = null;
                if (quavivanTBElement.Name == "UIElement")
                {
                    UIElement e;
                    System.IO.StringReader stringReader = new System.IO.StringReader(quavivanTBElement.Attribute("ControlDescription").Value.ToString());
                    System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader);
                    // XamlReader creates a new element on every call, so each read produces an
                    // independent control.
                    e = (UIElement)XamlReader.Load(xmlReader);
                    if (e is QuavivanTextBox)
                    {
                        ptb = e as QuavivanTextBox;

                        XElement x = quavivanTBElement.Element("OriginalBasePoint");
                        if (x != null)
                        {
                            ptb.OriginalBasePoint = new Point(Convert.ToDouble(x.Attribute("X").Value), Convert.ToDouble(x.Attribute("Y").Value));

                        }

                        // Unlike OriginalBasePoint and LeaderPoints, DependentComponent and
                        // TextBoxSize are required: a missing node makes the dereference throw and
                        // the whole read return null.
                        XElement xdependentComp = quavivanTBElement.Element("DependentComponent");
                        // Text that is not a valid Guid throws here, and the read returns null.
                        ptb.DependentComponent = new Guid(xdependentComp.Value);


                        XElement x1 = quavivanTBElement.Element("TextBoxSize");
                        ptb.TextBoxSize = new Rect(Convert.ToDouble(x1.Attribute("Left").Value), Convert.ToDouble(x1.Attribute("Top").Value),
                            Convert.ToDouble(x1.Attribute("Width").Value), Convert.ToDouble(x1.Attribute("Height").Value));

                        // Optional; without this node the leader keeps the points it had after
                        // loading.
                        XElement xLeaderPoints = quavivanTBElement.Element("LeaderPoints");
                        if (xLeaderPoints != null)
                        {
                            ptb.Leader.BasePoint = new Point(Convert.ToDouble(xLeaderPoints.Attribute("BasePointX").Value), Convert.ToDouble(xLeaderPoints.Attribute("BasePointY").Value));
                            ptb.Leader.ArrowPoint = new Point(Convert.ToDouble(xLeaderPoints.Attribute("ArrowPointX").Value), Convert.ToDouble(xLeaderPoints.Attribute("ArrowPointY").Value));
                        }

                        // Open calls this method with "0" as the bubble text.
                        ptb.BubbleText = bubbleText;
                        // The loaded context menu is dropped and CreateQuavivanContextMenu builds
                        // a new one, so the menu comes from this window rather than from the saved
                        // XAML.
                        ptb.ContextMenu = null;
                        ptb.IsReadOnly = false;
                        this.CreateQuavivanContextMenu(ptb);
                        // Written off and back on so the bubble setting is applied again once the
                        // text, size and leader above are restored; a box saved without the bubble
                        // is left untouched.
                        if (ptb.DisplayBubble)
                        {
                            ptb.DisplayBubble = false;
                            ptb.DisplayBubble = true;
                        }
                        // Loaded boxes have their borders hidden, as Open also does for plain text
                        // boxes.
                        ptb.BorderBrush = Brushes.Transparent;
                        ptb.BorderVisible = false;

                    }
                }
                ptb.Visibility = System.Windows.Visibility.Visible;
                return ptb;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same XAML round-trip as ReadQuavivanTextbox, but for a plain TextBox. The layer
        /// name from TBDATA's Layer attribute is kept in Tag, defaulting to "0" when TBDATA exists
        /// without it; with no TBDATA node, the Tag from the XAML is left as is. A node that is not
        /// a UIElement or does not load as a TextBox returns null without throwing, and any parse
        /// failure is caught and also returns null.
        /// </summary>
        public System.Windows.Controls.TextBox ReadTextbox(XElement textBoxElement)
        {
            try
            {
                System.Windows.Controls.TextBox tb = null;
                if (textBoxElement.Name == "UIElement")
                {
                    UIElement e;
                    System.IO.StringReader stringReader = new System.IO.StringReader(textBoxElement.Attribute("ControlDescription").Value.ToString());
                    System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader);
                    e = (UIElement)XamlReader.Load(xmlReader);
                    if (e is System.Windows.Controls.TextBox)
                    {
                        tb = e as System.Windows.Controls.TextBox;

                        XElement x = textBoxElement.Element("TBDATA");
                        if (x != null)
                        {
                            if (x.Attribute("Layer") != null)
                            {
                                tb.Tag = x.Attribute("Layer").Value;
                            }
                            else
                                tb.Tag = "0";
                        }

                        tb.ContextMenu = null;
                        CreateTextBoxContextMenu(tb);
                        tb.BorderBrush = Brushes.Transparent;
                    }
                }
                return tb;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Scans the list in order and returns the value of the first element whose name matches
        /// descendant, with names compared as XNames without a namespace. Only the listed elements
        /// are checked, not their children. An empty string means no match, which callers can't
        /// tell apart from a matching element whose value is empty.
        /// </summary>
        private string GetXElementValue(string descendant, List<XElement> XElementList)
        {
            foreach (XElement element in XElementList)
            {
                if (element.Name == descendant)
                    return element.Value;
            }
            return ""; // not found
        }


        /// <summary>
        /// Checks whether any 2D component of any structure in StructureDictionary carries the
        /// given ID. Null entries are skipped, and components whose family contains POSTS or POST
        /// CAPS are never matched. A text box tied to a post therefore reports false here, and Open
        /// replaces it with a plain TextBox.
        /// </summary>
        private bool ExistsComponent(Guid id)
        {
            bool bExists = false;
            List<Site3DStructure> Structure3DList = StructureDictionary.Values.ToList();
            foreach (Site3DStructure structure in Structure3DList)
            {
                foreach (Component2D component in structure.Structure2DComponents)
                {
                    if (component != null)
                    {
                        Component2D subComponent = component as Component2D;

                        // The upper-cased Contains check means a family such as "Steel Posts" or
                        // "post caps" is skipped before its ID is compared.
                        if (subComponent.Family.ToUpper().Contains("POSTS") || subComponent.Family.ToUpper().Contains("POST CAPS"))
                        {
                            continue;
                        }

                        string StructureNumber = structure.DesignTab.KCD_Data.StructureNumber;
                        if (subComponent.ID == id)
                        {
                            bExists = true;
                            // break leaves only the inner loop; the outer loop goes on through the
                            // remaining structures, but bExists stays true.
                            break;
                        }
                    }
                }
            }

            return bExists;
        }

        /// <summary>
        /// Restores the 2D site plan's text boxes from a design tab node. Every UIElement found
        /// under UIElements, or the node itself when there are none, is parsed from its XAML.
        /// Quavivan boxes are re-read through ReadQuavivanTextbox and kept only if their dependent
        /// component still exists; otherwise a plain TextBox copying their text, position and size
        /// takes their place. Plain TextBoxes get their layer and a new context menu, and other
        /// element types are parsed but not added. A failure stops the loop and shows an error, and
        /// elements already added stay on SitePlan2D.
        /// </summary>
        public void Open(XElement designTabElement, bool skipQuavivanTextboxes)
        {
            try
            {

                // Descendants() also returns each UIElement's child data nodes, such as
                // OriginalBasePoint or TBDATA; the name check in the loop skips them.
                List<XElement> elementList = designTabElement.Elements("UIElements").Descendants().ToList();
                if (elementList.Count() == 0)
                {
                    // IF RUNNING QUAVIVAN USE DESIGNTABELEMENT AS IT'S ELEMENT DOESN'T HAVE A UIElements!
                    elementList.Add(designTabElement);
                }

                foreach (XElement element in elementList)
                {

                    if (element.Name == "UIElement")
                    {
                        UIElement e;
                        System.IO.StringReader stringReader = new System.IO.StringReader(element.Attribute("ControlDescription").Value.ToString());
                        System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader);
                        // This first parse only decides the element type. For quavivan boxes,
                        // ReadQuavivanTextbox parses the XAML again, and that second instance is
                        // the one placed on the canvas.
                        e = (UIElement)XamlReader.Load(xmlReader);
                        if (e is QuavivanTextBox)
                        {
                            if (skipQuavivanTextboxes)
                            {
                                // Don't do anything, this is a user-created QuavivanTextBox and they are displayed in the context of a component
                                continue;
                            }

                            // A null result from an unreadable node skips that element without
                            // stopping the load.
                            QuavivanTextBox ptb = ReadQuavivanTextbox(element, "0");
                            if (ptb == null)
                            {
                                continue;
                            }
                            // A box whose component has gone from StructureDictionary is not
                            // dropped; it is kept as editable plain text in the branch below.
                            bool bExists = ExistsComponent(ptb.DependentComponent);
                            if (!bExists)
                            {
                                // The replacement keeps the text, Canvas position, size, alignment
                                // and font size, but not the bubble, leader or dependent link. It
                                // gets layer "0", Arial, and Z index 9999, which puts it above the
                                // 9002 used for leader arrows below.
                                System.Windows.Controls.TextBox tb = new System.Windows.Controls.TextBox();
                                tb.SetValue(Canvas.TopProperty, ptb.GetValue(Canvas.TopProperty));
                                tb.SetValue(Canvas.LeftProperty, ptb.GetValue(Canvas.LeftProperty));
                                tb.Text = ptb.Text;
                                tb.Height = ptb.Height;
                                tb.Width = ptb.Width;
                                tb.BorderThickness = new Thickness(0.5);
                                tb.BorderBrush = Brushes.Transparent;
                                tb.TextWrapping = TextWrapping.Wrap;
                                tb.Background = Brushes.Transparent;
                                tb.SetValue(Panel.ZIndexProperty, 9999);
                                tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
                                tb.HorizontalContentAlignment = ptb.HorizontalContentAlignment;
                                tb.VerticalContentAlignment = ptb.VerticalContentAlignment;
                                tb.FontFamily = new FontFamily("Arial");
                                tb.FontSize = ptb.FontSize;
                                tb.AcceptsReturn = true;
                                tb.AcceptsTab = true;
                                tb.Tag = "0";
                                tb.ContextMenu = null;
                                CreateTextBoxContextMenu(tb);

                                tb.Visibility = System.Windows.Visibility.Visible;
                                // _addedElementIndex ends up holding the index of the last element
                                // Open added.
                                _addedElementIndex = SitePlan2D.Children.Add(tb);
                            }
                            else
                            {
                                (e as System.Windows.Controls.TextBox).BorderBrush = Brushes.Transparent;
                                _addedElementIndex = SitePlan2D.Children.Add(ptb);
                                // Arrow heads are separate Path shapes, so each must be added to
                                // SitePlan2D itself to be drawn.
                                if (ptb.Leader != null && ptb.Leader.Arrow != null)
                                {
                                    foreach (System.Windows.Shapes.Path arrowHead in ptb.Leader.Arrow)
                                    {
                                        arrowHead.SetValue(Panel.ZIndexProperty, 9002);
                                        SitePlan2D.Children.Add(arrowHead);
                                    }
                                }
                            }
                        }
                        else if (e is System.Windows.Controls.TextBox)
                        {
                            // Applies the same layer and context-menu handling as ReadTextbox,
                            // done inline on the element already parsed.
                            System.Windows.Controls.TextBox tb = e as System.Windows.Controls.TextBox;
                            XElement x = element.Element("TBDATA");
                            if (x != null)
                            {
                                if (x.Attribute("Layer") != null)
                                {
                                    tb.Tag = x.Attribute("Layer").Value;
                                }
                                else
                                    tb.Tag = "0";
                            }

                            tb.ContextMenu = null;
                            CreateTextBoxContextMenu(tb);
                            (e as System.Windows.Controls.TextBox).BorderBrush = Brushes.Transparent;
                            tb.Visibility = System.Windows.Visibility.Visible;
                            _addedElementIndex = SitePlan2D.Children.Add(tb);
                        }
                    }
                }
                // Forces a layout pass so newly added elements have measured sizes, such as the
                // RenderSize that GetImageBounds reads.
                this.UpdateLayout();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Opening the site plan failed: " + ex.Message, "Site Plan", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Drawing Canvas methods



        // Builds wirelines off the polygons, lines, ellipses and paths utilized in Drawing Canvas.
        private void ShowDrawingCanvasin3D()
        {

            // Each shape is laid on the ground plane by mapping a 2D point (x, y) to (x, 0, y),
            // and every wireline is tagged DRAWINGCANVAS. _ShowingDC3D is set only when the canvas
            // had children, so an empty canvas leaves the flag as it was.
            if (DrawingCanvas.Children.Count > 0)
            {
                foreach (UIElement element in DrawingCanvas.Children)
                {
                    if (element is Polygon)
                    {
                        Polygon poly = element as Polygon;
                        // The origin marks that no previous vertex exists yet: the first vertex
                        // only seeds it, and each later vertex draws a segment from the one
                        // before. For points (10,20), (30,20), (30,40), this draws
                        // (10,0,20)-(30,0,20) and then (30,0,20)-(30,0,40).
                        Point3D tempPoint3D = new Point3D(0, 0, 0);
                        foreach (Point point in poly.Points)
                        {
                            if (tempPoint3D == new Point3D(0, 0, 0))
                            {
                                tempPoint3D = new Point3D(point.X, 0, point.Y);
                            }
                            else
                            {
                                double tempX = tempPoint3D.X;
                                double tempY = 0;
                                double tempZ = tempPoint3D.Z;

                                double currentPointX = point.X;
                                double currentPointY = 0;
                                double currentPointZ = point.Y;
                                tempPoint3D = new Point3D(currentPointX, currentPointY, currentPointZ);

                                // A repeated vertex would give a zero-length segment, so it is
                                // skipped; tempPoint3D has already advanced, so the next segment
                                // still starts from it.
                                if (tempX == currentPointX && tempY == currentPointY && tempZ == currentPointZ) continue;

                                {
                                    Point3D p1 = new Point3D() { X = tempX, Y = tempY, Z = tempZ };
                                    Point3D p2 = new Point3D() { X = currentPointX, Y = currentPointY, Z = currentPointZ };
                                    SitePlanViewport3D.CreateWireline(p1, p2, System.Windows.Media.Colors.Black, 1.5, "DRAWINGCANVAS");
                                }
                            }
                        }


                        // Closes the outline when the polygon has three or more points and is not
                        // already closed; for the example above this adds (30,0,40)-(10,0,20). A
                        // two-point polygon stays a single segment.
                        if (poly.Points.Count > 2 && poly.Points[0] != poly.Points[poly.Points.Count - 1])
                        {
                            Point3D firstPoint3D = new Point3D(poly.Points[0].X, 0, poly.Points[0].Y);
                            Point3D lastPoint3D = new Point3D(poly.Points[poly.Points.Count - 1].X, 0, poly.Points[poly.Points.Count - 1].Y);
                            SitePlanViewport3D.CreateWireline(lastPoint3D, firstPoint3D, System.Windows.Media.Colors.Black, 1.5, "DRAWINGCANVAS");
                        }

                        // A tag like "GROUNDTEXTURE|name" also fills the polygon with a textured
                        // surface. The text after the first bar is trimmed and looked up by
                        // ColorManager, and an empty result means nothing is drawn. Split('|')[1]
                        // always exists here because the tag contains the bar.
                        if (poly.Tag is string && poly.Tag.ToString().Contains("GROUNDTEXTURE|"))
                        {
                            //if the data contains a ground texture reference create the model visual 3d
                            string groundTexturePath = poly.Tag.ToString();
                            string filePath = string.Empty;

                            filePath = ColorManager.Instance.GetGroundTexture(groundTexturePath.Split('|')[1].Trim());

                            if (filePath != string.Empty)
                            {
                                System.Windows.Media.Media3D.ModelVisual3D modelVisual = Create3DPoly(poly, filePath, 0.25);
                                SitePlanViewport3D.CreateModelVisual3D(modelVisual);
                            }
                        }

                    }
                    else if (element is Ellipse)
                    {
                        Ellipse circle = element as Ellipse;


                        // Use margins in place of X and Y as they mirror it.
                        Path path = new Path();
                        // RenderedGeometry is in the ellipse's own coordinates, which is why the
                        // offset has to be supplied separately as the margin.
                        path.Data = circle.RenderedGeometry;
                        path.Fill = circle.Fill;
                        path.Stroke = circle.Stroke;

                        List<WireLines> wireLineList = SitePlanViewport3D.CreateLinesFromPath(circle.Margin, path, Colors.Black, 1);

                        // Makes sure that all lines have a tag for removal later
                        SitePlanViewport3D.CreateWirelines(wireLineList, "DRAWINGCANVAS");


                    }
                    else if (element is Line)
                    {
                        Line line = element as Line;

                        double tempX = line.X1;
                        double tempY = 0;
                        double tempZ = line.Y1;

                        double currentPointX = line.X2;
                        double currentPointY = 0;
                        double currentPointZ = line.Y2;

                        // A zero-length line is skipped; otherwise both ends are shifted by the
                        // margin, so X1=5, Y1=5 with Margin.Left=100 and Margin.Top=50 gives (105,
                        // 0, 55).
                        if (tempX == currentPointX && tempY == currentPointY && tempZ == currentPointZ) continue;

                        {
                            Point3D p1 = new Point3D() { X = tempX + line.Margin.Left, Y = tempY, Z = tempZ + line.Margin.Top };
                            Point3D p2 = new Point3D() { X = currentPointX + line.Margin.Left, Y = currentPointY, Z = currentPointZ + line.Margin.Top };
                            SitePlanViewport3D.CreateWireline(p1, p2, System.Windows.Media.Colors.Black, 1.5, "DRAWINGCANVAS");
                        }

                    }
                    else if (element is Path)
                    {
                        Path path = element as Path;

                        // Paths are offset by their Margin in the same way as ellipses.
                        List<WireLines> wireLineList = SitePlanViewport3D.CreateLinesFromPath(path.Margin, path, Colors.Black, 1);

                        // Makes sure that all lines have a tag for removal later
                        SitePlanViewport3D.CreateWirelines(wireLineList, "DRAWINGCANVAS");
                    }


                }
                _ShowingDC3D = true;
            }
        }


        #endregion
        #region UseZone Methods
        /// <summary>
        /// Creates wirelines from the useZone polygon. Childs off of USEZONE tag for later alteration.
        /// </summary>
        private void ShowAllUZ3D()
        {
            // Clears the existing use zone wirelines before they are recreated
            SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
            // The flag is cleared together with the old lines and set again at the end, whichever
            // branch ran.
            _ShowingUseZone = false;

            List<Component2D> regionUZList = new List<Component2D>();
            // Site-level use zones are Paths on SitePlan2D tagged USEZONE in any letter case. When
            // any exist, they are drawn in gray and the per-component search below is skipped.
            var paths = from temp in SitePlan2D.Children.Cast<System.Windows.UIElement>()
                        where temp is System.Windows.Shapes.Path && (temp as System.Windows.Shapes.Path).Tag != null && (temp as System.Windows.Shapes.Path).Tag.ToString().ToUpper() == "USEZONE"
                        select (temp as System.Windows.Shapes.Path);
            List<System.Windows.Shapes.Path> UZPaths = paths.ToList();
            if (UZPaths.Count > 0)
            {
                //if we have a list of paths, ignore the rest and find the top level and create a line from it. Skips Individual Component UseZones, as they aren't true UseZones.
                foreach (System.Windows.Shapes.Path path in UZPaths)
                {
                    // An empty Thickness means no offset, so the path geometry is used in
                    // SitePlan2D coordinates as is.
                    List<WireLines> wireLineList = SitePlanViewport3D.CreateLinesFromPath(new System.Windows.Thickness(), path, Colors.Gray, 1);

                    // Makes sure that all lines have a tag for removal later
                    SitePlanViewport3D.CreateWirelines(wireLineList, "USEZONE");
                }
            }
            else
            {
                // Fallback path: each Component3D in the scene is mapped back to its 2D
                // sub-component by ID, and the code climbs two parents, from sub-component to
                // Canvas and from Canvas to the top-level Component2D. regionUZList keeps a
                // top-level component from being drawn twice when several of its parts appear in
                // 3D.
                for (int i = 0; i < SitePlanViewport3D.Children.Count; i++)
                {
                    List<Visual3D> listOfVisual3D = SitePlanViewport3D.Children.ToList();

                    if (listOfVisual3D[i] is Component3D)
                    {
                        Visual3D currentVisual3D = listOfVisual3D[i];
                        if (currentVisual3D is Component3D)
                        {
                            Component3D cur3DComponent = currentVisual3D as Component3D;
                            if (cur3DComponent != null)
                            {

                                Component2D parentComponent = GetSubComponent2DFromID(cur3DComponent.ID);
                                if (parentComponent != null)
                                {
                                    if (parentComponent.Parent is System.Windows.Controls.Canvas)
                                    {
                                        System.Windows.Controls.Canvas parentCanvas = parentComponent.Parent as System.Windows.Controls.Canvas;
                                        if (parentCanvas.Parent is Component2D)
                                        {
                                            Component2D topLevelComponent = parentCanvas.Parent as Component2D;
                                            if (!regionUZList.Contains(topLevelComponent))
                                            {
                                                regionUZList.Add(topLevelComponent);
                                                List<Line> tempLines = new List<Line>();
                                                List<WireLines> tempWireLines = new List<WireLines>();
                                                foreach (UIElement element in parentCanvas.Children)
                                                {
                                                    if (element is Path)
                                                    {
                                                        Path path = element as Path;

                                                        // This overload takes the top-level component
                                                        // instead of a Margin, so placement comes from that
                                                        // component.
                                                        tempWireLines = SitePlanViewport3D.CreateLinesFromPath(topLevelComponent, path, Colors.Gray, 1);
                                                        // Only the first Path in the canvas becomes the
                                                        // outline; any later paths are ignored.
                                                        break;
                                                    }
                                                }
                                                // Makes sure that all lines have a tag for removal later

                                                if (tempWireLines.Count > 0) SitePlanViewport3D.CreateWirelines(tempWireLines, "USEZONE");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            _ShowingUseZone = true;
        }



        /// <summary>
        /// Gets overall sketch bounds
        /// </summary>
        /// <param name="includeUseZone"></param>
        /// <returns></returns>
        public Rect GetImageBounds(bool includeUseZone)
        {
            // Returns the bounding rectangle of SitePlan2D's children, optionally seeded with the
            // composite use zone. The minimum starts at 10000, and a zero seed coordinate is
            // replaced by it. With includeUseZone false, an image at Left 100, Top 50 sized
            // 200x100 plus a Path with bounds (300, 400, 50, 50) give a minimum of (100, 50) and a
            // maximum of (350, 450), so the result is Rect(100, 50, 250, 400). With no children, a
            // minimum that never dropped below 10000, or any exception, the fixed rectangle at the
            // end is returned.
            double maxDistance = 0;
            try
            {

                // With includeUseZone false, the seed is a zero-size Rect at (0,0), so the maxima
                // start at 0 and the minima at 10000.
                Rect topLeft = includeUseZone ? ComputeCompositeUseZone(true) : new System.Windows.Rect();
                double positionX = topLeft.TopLeft.X;
                if (positionX == 0) positionX = 10000;

                double positionY = topLeft.TopLeft.Y;
                if (positionY == 0) positionY = 10000;

                double maxX = topLeft.BottomRight.X;
                double maxY = topLeft.BottomRight.Y;

                foreach (UIElement kid in SitePlan2D.Children)
                {
                    Size size = new Size();
                    try
                    {
                        size = kid.RenderSize;
                    }
                    catch { }
                    // bounding

                    Point origin = new Point();
                    Point bounds = new Point();

                    // A child canvas is measured from its own children: Paths by geometry bounds,
                    // TextBoxes not at all, and anything else by Width, Height, Canvas.Left and
                    // Canvas.Top.
                    if (kid is Canvas)
                    {
                        Rect location = new Rect();
                        double positionThisCanvasX = topLeft.TopLeft.X;
                        if (positionThisCanvasX == 0) positionThisCanvasX = 10000;

                        double positionThisCanvasY = topLeft.TopLeft.Y;
                        if (positionThisCanvasY == 0) positionThisCanvasY = 10000;

                        double maxThisCanvasX = location.BottomRight.X;
                        double maxThisCanvasY = location.BottomRight.Y;

                        foreach (UIElement child in (kid as Canvas).Children)
                        {

                            Size s = child.RenderSize;

                            Point compTopLeft = new Point();
                            Point compBottomRight = new Point();

                            if (child is System.Windows.Shapes.Path)
                            {
                                System.Windows.Shapes.Path path = child as System.Windows.Shapes.Path;
                                Rect r = path.Data.Bounds;
                                compTopLeft = new Point(r.Left, r.Top);
                                compBottomRight = new Point(r.Left + r.Width, r.Top + r.Height);


                            }
                            else if (child is System.Windows.Controls.TextBox)
                            {
                                string strDb = String.Empty;
                                continue;
                            }
                            else
                            {

                                // An unset Width or Canvas.Left reads as NaN rather than throwing;
                                // NaN never compares as smaller or larger, so such a child leaves
                                // the extents unchanged.
                                s = new Size((double)child.GetValue(WidthProperty), (double)child.GetValue(HeightProperty));
                                double compX = (double)child.GetValue(Canvas.LeftProperty);
                                double compY = (double)child.GetValue(Canvas.TopProperty);

                                compTopLeft = new Point(compX, compY);
                                compBottomRight = new Point(compX + s.Width, compY + s.Height);
                            }

                            // Extents only grow: the minimum only moves down and the maximum only
                            // moves up.
                            if (positionThisCanvasX > compTopLeft.X) positionThisCanvasX = compTopLeft.X;
                            if (positionThisCanvasY > compTopLeft.Y) positionThisCanvasY = compTopLeft.Y;
                            if (maxThisCanvasX < compBottomRight.X) maxThisCanvasX = compBottomRight.X;
                            if (maxThisCanvasY < compBottomRight.Y) maxThisCanvasY = compBottomRight.Y;
                            var distance = GetDistance(positionThisCanvasX, positionThisCanvasY, maxThisCanvasX, maxThisCanvasY, _SketchScale);
                            if (maxDistance < distance) maxDistance = distance;

                        }

                        origin = new Point(positionThisCanvasX, positionThisCanvasY);
                        bounds = new Point(maxThisCanvasX, maxThisCanvasY);

                    }
                    else if (kid is Path || kid is Ellipse)
                    {
                        Rect rect;

                        // Ellipses are placed from Canvas.Left and Canvas.Top, while Paths use
                        // their geometry bounds in their own coordinates.
                        if (kid is Ellipse)
                        {
                            Ellipse ell = kid as Ellipse;

                            double posY = (double)ell.GetValue(Canvas.TopProperty);
                            double posX = (double)ell.GetValue(Canvas.LeftProperty);
                            double height = ell.Height;
                            double width = ell.Width;


                            rect = new Rect(posX, posY, width, height);
                        }
                        else rect = (kid as Path).Data.Bounds;

                        origin = new Point(rect.Left, rect.Top);
                        bounds = new Point(rect.Left + rect.Width, rect.Top + rect.Height);


                    }
                    else if (kid is TextBox)
                    {
                        TextBox text = kid as TextBox;
                        // A hidden LEGEND text box is left out of the bounds; a visible one counts
                        // like any other text box.
                        if (text.Tag != null && text.Tag.ToString() == "LEGEND" && text.Visibility == Visibility.Hidden)
                        {
                            continue;
                        }
                        origin = new Point((double)text.GetValue(Canvas.LeftProperty), (double)text.GetValue(Canvas.TopProperty));
                        bounds = new Point(origin.X + text.Width, origin.Y + text.Height);
                    }

                    else
                    {
                        // generic (images, canvases)

                        size = new Size((double)kid.GetValue(WidthProperty), (double)kid.GetValue(HeightProperty));

                        double x = (double)kid.GetValue(Canvas.LeftProperty);

                        double y = (double)kid.GetValue(Canvas.TopProperty);


                        origin = new Point(x, y);
                        bounds = new Point(x + size.Width, y + size.Height);
                    }


                    double tempBoundx = GetDistance(origin.X, origin.Y, bounds.X, origin.Y, _SketchScale);
                    double tempBoundy = GetDistance(origin.X, origin.Y, origin.X, bounds.Y, _SketchScale);


                    // Only the overall extents are rounded to whole units. Math.Round rounds
                    // halves to even, so 100.5 becomes 100.
                    if (positionX > origin.X) positionX = Math.Round(origin.X, 0);
                    if (positionY > origin.Y) positionY = Math.Round(origin.Y, 0);
                    if (maxX < bounds.X) maxX = Math.Round(bounds.X, 0);
                    if (maxY < bounds.Y) maxY = Math.Round(bounds.Y, 0);
                }

                // A result needs at least one child and both minima moved below the 10000 start.
                if (SitePlan2D.Children.Count > 0 && positionX != 10000 && positionY != 10000)
                    return new Rect(positionX, positionY, maxX - positionX, maxY - positionY);
            }
            catch
            {

            }
            // Fixed rectangle returned whenever the bounds could not be measured.
            return new Rect(4510, 4673, 973, 649);


        }




        #endregion


        #region footing table methods



        /// <summary>
        /// Offsets a component position by a canvas's top-left corner, so (5, 7) inside a canvas at
        /// (100, 200) becomes (105, 207).
        /// </summary>
        private static Point GetRelativePosition(Point canvasTopLeft, Point componentPosition)
        {
            Point p1 = new Point(componentPosition.X, componentPosition.Y);
            Point p2 = new Point(p1.X + canvasTopLeft.X, p1.Y + canvasTopLeft.Y);
            return p2;
        }

        /// <summary>
        /// Rotates relativePosition about componentPosition by the negated angle, which matches a
        /// WPF RotateTransform of -rotationAngleDegrees around that centre. Example:
        /// relativePosition (10, 0), componentPosition (0, 0) and 90 degrees give radians of -π/2,
        /// cos 0 and sin -1, so the result is (0, -10), straight up from the centre on a Y-down
        /// canvas.
        /// </summary>
        private static Point GetRelativePosition(Point relativePosition, Point componentPosition, double rotationAngleDegrees)
        {
            // Calculate the vector from point A to point B
            Vector relativeVector = new Vector(relativePosition.X - componentPosition.X, relativePosition.Y - componentPosition.Y);

            // Convert rotation angle from degrees to radians
            double rotationAngleRadians = -rotationAngleDegrees * (Math.PI / 180.0); // - Rotates to the correct angle

            // Calculate the rotated relative position
            Vector rotatedRelativeVector = new Vector(
                relativeVector.X * Math.Cos(rotationAngleRadians) - relativeVector.Y * Math.Sin(rotationAngleRadians),
                relativeVector.X * Math.Sin(rotationAngleRadians) + relativeVector.Y * Math.Cos(rotationAngleRadians));

            // Convert the rotated relative position back to a Point
            Point relativePositionRadians = new Point(componentPosition.X + rotatedRelativeVector.X, componentPosition.Y + rotatedRelativeVector.Y);
            return relativePositionRadians;
        }


        /// <summary>
        /// Reads the footing table's column and row counts from their text boxes, where text that
        /// does not parse counts as 0. A single column switches to one row per footing point: with
        /// three components holding 4, 2 and 5 points, rows becomes 11 and the rows box is
        /// overwritten to show it. Any other column count is written back in its parsed form, so
        /// "abc" shows as 0, and rows keeps its parsed value.
        /// </summary>
        private void GetTableRowsAndColumns(out int columns, out int rows)
        {
            int.TryParse(MOT_ColumnsTb.Text, out columns);
            int.TryParse(MOT_RowsTb.Text, out rows);

            if (columns == 1) // if single column, ignore whatever they entered for rows and replace with number of rows necessary to hold footing points
            {
                int newRows = 0;
                foreach (KeyValuePair<Component2D, List<FootingPoint>> kvp in _FootingPointsDictionary)
                {
                    newRows += kvp.Value.Count();
                } // for

                MOT_RowsTb.Text = newRows.ToString();
                rows = newRows;
            }
            else // if multiple columns, replace whatever they entered for columns as appropriate
            {
                MOT_ColumnsTb.Text = columns.ToString();
            }
        }
        #endregion

    }
}
