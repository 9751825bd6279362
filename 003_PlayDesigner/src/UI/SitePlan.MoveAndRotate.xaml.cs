/*
 * Handles the site plan window's buttons for moving and rotating the underlay image and the placed
 * components, and keeps the 3D view in step with the 2D plan. The underlay is moved by rewriting
 * the offsets of its MatrixTransform while its rotation and scale are kept, and its UnderlayData,
 * held in the image's Tag, is updated to match. The red crosshair tagged "UnderlayAxis" is found,
 * removed and redrawn through GetLines, RemoveLines and DrawUnderlayAxisCrosshair. Components are
 * moved or rotated in 2D first, then UpdateComponent3DPositions rebuilds each child model's
 * Transform3DGroup from the structure's 2D position and rotation. Most handlers catch every
 * exception and write only its message to the console, so steps that ran before a failure stay
 * applied.
 */
using HelixToolkit.Wpf;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PlayDesigner.UI.Forms;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Private Methods

        /// <summary>
        /// Puts the selected underlay back to its start: zero margin, a render matrix with no
        /// rotation or scale and offsets of 5000 on both axes, and rotation 0 in its UnderlayData.
        /// Nothing happens when no underlay is selected.
        /// </summary>
        private void ResetUnderlayMarginBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var image = SelectedUnderlayImage(false);
                if (image != null)
                {
                    UnderlayData underlayData = new UnderlayData();
                    // UnderlayData is a reference type (it is used with 'as'), so when the Tag
                    // holds one, the changes below land on the image's own data; otherwise they go
                    // to a fresh object that this method does not store.
                    if (image.Tag is UnderlayData) { underlayData = image.Tag as UnderlayData; }
                    image.Margin = new Thickness(0); // sets the underlay image's margin to 0
                    // Runs before the dictionary copy and the crosshair redraw below, which both
                    // read underlayData.UnderlayAxis.
                    ResetUnderlayAxis();
                    image.UpdateLayout();
                    // Replaces the transform object outright instead of editing the old matrix, so
                    // any rotation from earlier moves is dropped together with the offsets.
                    image.RenderTransform = new MatrixTransform(1, 0, 0, 1, 5000, 5000);
                    underlayData.UnderlayRotation = 0;

                    // Only an existing entry is updated; an image whose Name is not already a key
                    // is not added here.
                    if (_UnderlayDictionary.ContainsKey(image.Name))
                    {
                        _UnderlayDictionary[image.Name].UnderlayMargin = image.Margin;
                        _UnderlayDictionary[image.Name].UnderlayAxis = underlayData.UnderlayAxis;
                    }

                    MatrixTransform transform = this.SelectedUnderlayImageTransform();
                    transform = image.RenderTransform as MatrixTransform;


                    //redraw the underlay axis crosshair
                    var Lines = GetLines("UnderlayAxis");
                    // The crosshair is redrawn only when one is already on the canvas, so a hidden
                    // crosshair stays hidden after the reset.
                    if (Lines.Count > 0)
                    {
                        RemoveLines("UnderlayAxis");
                        image.UpdateLayout();
                        // Old lines are removed first because DrawUnderlayAxisCrosshair only adds
                        // lines; without the removal each reset would stack another crosshair on
                        // the canvas.
                        DrawUnderlayAxisCrosshair(underlayData.UnderlayAxis, _UnderlayCrosshairDiameter);

                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void SetUnderlayAxisBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the flag; nothing on the canvas changes in this handler.
            _SetUnderlayAxis = true; 
        }

        /// <summary>
        /// Removes every Line on SitePlan2D whose Tag text equals tag. GetLines returns a separate
        /// list, so removing from Children inside this loop does not alter the collection being
        /// enumerated.
        /// </summary>
        private void RemoveLines(string tag)
        {
            try
            {
                var Lines = GetLines(tag);
                if (Lines.Count > 0)
                {
                    foreach(var line in Lines) {
                        SitePlan2D.Children.Remove(line);
                    }
                }         
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Moves the selected underlay one step per RepeatButton tick in the direction named by the
        /// button's Tag, by the amount in UnderlayMovAmtTb, and shifts the stored axis point by the
        /// same amount so the crosshair follows the image.
        /// </summary>
        private void BtnMoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var image = SelectedUnderlayImage(false);
                if (image != null)
                {
                    // Any other sender, or a RepeatButton with no Tag, does nothing.
                    if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
                    {
                        RepeatButton rb = sender as RepeatButton;
                        string direction = rb.Tag.ToString();
                        double amtToMove;
                        // A blank or non-numeric amount fails to parse and leaves amtToMove at 0,
                        // so the image stays put but the crosshair is still redrawn.
                        double.TryParse(this.UnderlayMovAmtTb.Text.Trim(), out amtToMove);
                        double x = 0, y = 0;
                        Thickness margin = image.Margin;
                        MatrixTransform transform = this.SelectedUnderlayImageTransform();
                        // Each case reads the current offsets and passes absolute new ones to
                        // MoveImageIncrementally. Left and Up add to OffsetX or OffsetY, Right and
                        // Down subtract, and x and y get the same signed change. Example: OffsetY
                        // 5000 and amount 10 with "Up" give OffsetY 5010 and y = 10. A Tag outside
                        // these four leaves everything unchanged.
                        switch (direction)
                        {
                            case "Up":
                                var M = transform.Matrix;
                                var new_Y = M.OffsetY + amtToMove;
                                MoveImageIncrementally(M.OffsetX, new_Y);
                                y = amtToMove;
                                break;
                            case "Down":
                                var M2 = transform.Matrix;
                                var new_Y2 = M2.OffsetY - amtToMove;
                                MoveImageIncrementally(M2.OffsetX, new_Y2);                                
                                y = amtToMove * -1;
                                break;
                            case "Left":
                                var M3 = transform.Matrix;
                                var new_X3 = M3.OffsetX + amtToMove;
                                MoveImageIncrementally(new_X3, M3.OffsetY);                                
                                x = amtToMove;
                                break;
                            case "Right":
                                var M4 = transform.Matrix;
                                var new_X4 = M4.OffsetX - amtToMove;
                                MoveImageIncrementally(new_X4, M4.OffsetY);
                                x = amtToMove * -1;
                                break;
                        }

                        // The move lives in the render transform, not in the margin, so this
                        // copies the margin as it was.
                        _StructProperties.UnderlayMargin = image.Margin;
                        image.UpdateLayout();

                        var UnderlayData = new UnderlayData();
                        if (image != null)
                        {
                            if (image.Tag is UnderlayData) { UnderlayData = image.Tag as UnderlayData; }
                        }
                        // Shifts the axis point by the same signed x and y as the image offset.
                        // Example: axis (120, 80) and a "Left" step of 10 give (130, 80).
                        UnderlayData.UnderlayAxis = new Point(UnderlayData.UnderlayAxis.X + x, UnderlayData.UnderlayAxis.Y + y);

                        // An underlay with no Source gets no crosshair redraw, even though its
                        // axis point was shifted above.
                        if (image.Source != null)
                        {
                            //redraw the underlay axis crosshair
                            var Lines = GetLines("UnderlayAxis");
                            if (Lines.Count > 0)
                            {
                                // Removed from the separate list GetLines returned, the same way
                                // RemoveLines does it.
                                foreach (var line in Lines)
                                {
                                    SitePlan2D.Children.Remove(line);
                                }
                                image.UpdateLayout();
                                DrawUnderlayAxisCrosshair(UnderlayData.UnderlayAxis, _UnderlayCrosshairDiameter);

                            }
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
        /// Moves the underlay image the specified amount in the x direction and the specified amount in the y direction.
        /// </summary>
        /// <param name="xOffset">The amount to move the x direction</param>
        /// <param name="yOffset">The amount to move in the y direction</param>
        public void MoveImageUsingMatrixTransform1(double xOffset, double yOffset)
        {
            var image = SelectedUnderlayImage(false);
            if (image != null)
            {
                // Builds a pure translation, so unlike MoveImageIncrementally this discards any
                // rotation or scale already on the underlay; the offsets are absolute positions,
                // not deltas.
                System.Windows.Media.Matrix matrix = new System.Windows.Media.Matrix(1, 0, 0, 1, xOffset, yOffset);
                MatrixTransform transform = this.SelectedUnderlayImageTransform();
                transform.Matrix = matrix;
            }
        }

        /// <summary>
        /// Despite its name, it takes absolute offsets: callers pass the current offset plus or
        /// minus the step. The linear part of the matrix (rotation and scale) is kept and only
        /// OffsetX and OffsetY are replaced.
        /// </summary>
        public void MoveImageIncrementally(double xOffset, double yOffset)
        {
            var image = SelectedUnderlayImage(false);
            if (image != null)
            {
                // Get the current matrix transformation of the image
                MatrixTransform transform = this.SelectedUnderlayImageTransform();
                System.Windows.Media.Matrix currentMatrix = transform.Matrix;
                // Identity also means zero offsets; in that case a new MatrixTransform is created
                // and attached. A pure translation with nonzero offsets is not Identity and goes
                // to the else branch, which gives the same matrix by editing the existing
                // transform.
                if (currentMatrix == System.Windows.Media.Matrix.Identity)
                {
                    System.Windows.Media.Matrix newMatrix = new System.Windows.Media.Matrix(1, 0, 0, 1, xOffset, yOffset);
                    transform = new MatrixTransform(newMatrix);
                    image.RenderTransform = transform;
                }
                else
                {
                    // Maintain the current rotation and update only the offsets
                    double m11 = currentMatrix.M11; // Preserve the scaling and rotation part of the matrix
                    double m12 = currentMatrix.M12;
                    double m21 = currentMatrix.M21;
                    double m22 = currentMatrix.M22;

                    // Create a new matrix with the updated offsets
                    System.Windows.Media.Matrix newMatrix = new System.Windows.Media.Matrix(m11, m12, m21, m22, xOffset, yOffset);
                    transform.Matrix = newMatrix;
                    image.RenderTransform = transform;
                }
            }
        }

        /// <summary>
        /// Draws an axis (crosshair) on the underlay image's view for better alignment reference.
        /// </summary>
        /// <param name="UnderlayRotationPoint">Point at which the underlay image will rotate</param>
        /// <param name="diameter">Diameter of the circle around the image's axis</param>
        private void DrawUnderlayAxisCrosshair(Point UnderlayRotationPoint, double diameter)
        {
            try
            {
                // When the point is exactly the origin, ResetUnderlayAxis runs first; the two
                // lines below are still built from the UnderlayRotationPoint value passed in.
                if (UnderlayRotationPoint == new Point(0, 0)) ResetUnderlayAxis();  //reset the underlay axis to 0, if it needs it
                // Each line is diameter long and centred on the point. Example: point (100, 50)
                // and diameter 20 give a horizontal line from (90, 50) to (110, 50) and a vertical
                // one from (100, 40) to (100, 60).
                Line Horiz = new Line()
                {
                    X1 = UnderlayRotationPoint.X - (diameter / 2),
                    Y1 = UnderlayRotationPoint.Y,
                    X2 = UnderlayRotationPoint.X + (diameter / 2),
                    Y2 = UnderlayRotationPoint.Y,
                    Stroke = Brushes.Red,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "UnderlayAxis"
                };
                // The "UnderlayAxis" Tag is what GetLines and RemoveLines match on; a line drawn
                // without it could not be found and cleared later.
                SitePlan2D.Children.Add(Horiz);

                Line Vert = new Line()
                {
                    X1 = UnderlayRotationPoint.X,
                    Y1 = UnderlayRotationPoint.Y - (diameter / 2),
                    X2 = UnderlayRotationPoint.X,
                    Y2 = UnderlayRotationPoint.Y + (diameter / 2),
                    Stroke = Brushes.Red,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "UnderlayAxis"
                };
                SitePlan2D.Children.Add(Vert);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns the Line children of SitePlan2D whose Tag text equals tag, in child order. A
        /// Line with a null Tag makes ToString throw; the catch then returns only the lines found
        /// before it.
        /// </summary>
        private List<Line> GetLines(string tag)
        {
            List<Line> Lines = new List<Line>();
            try
            {
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Line && (child as Line).Tag.ToString() == tag) Lines.Add(child as Line);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return Lines;
        }

        /// <summary>
        /// Writes the selected underlay's bitmap to a file the user picks. PNG is used when ".PNG"
        /// appears anywhere in the chosen name, ignoring case, and JPEG for every other name,
        /// including other extensions.
        /// </summary>
        private void SaveUnderlayToDiskBtn_Click(object sender, RoutedEventArgs e)
        {
            var image = SelectedUnderlayImage(false);
            if (image != null && image.Source != null)
            {
                SaveFileDialog dlg = new SaveFileDialog { Filter = "Image Files|*.jpg;*.png", RestoreDirectory = true, FileName = string.Empty };

                try
                {
                    // A cancelled or closed dialog yields false here, so nothing is written.
                    if (dlg.ShowDialog().GetValueOrDefault())
                    {
                        if (dlg.FileName.ToUpper().Contains(".PNG"))
                        {
                            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                            MemoryStream memStream = new MemoryStream();
                            // Source is cast to BitmapImage; a Source of another image type gives
                            // null here and the save fails into the catch below, which also shows
                            // the message to the user.
                            pngEncoder.Frames.Add(BitmapFrame.Create(image.Source as BitmapImage));
                            // Encoding into memory first means the file is only created or
                            // overwritten once encoding has finished.
                            pngEncoder.Save(memStream);
                            File.WriteAllBytes(dlg.FileName, memStream.ToArray());
                        }
                        else
                        {
                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            MemoryStream memoryStream = new MemoryStream();
                            encoder.Frames.Add(BitmapFrame.Create(image.Source as BitmapImage));
                            encoder.Save(memoryStream);
                            File.WriteAllBytes(dlg.FileName, memoryStream.ToArray());
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    MessageBox.Show(ex.Message);
                }
            }
        }
         
        /// <summary>
        /// Scrolls the site plan viewer one line per tick. Each button scrolls the opposite way to
        /// its Tag ("Left" calls LineRight, "Up" calls LineDown), which shifts the content toward
        /// the named direction. A RepeatButton with no Tag throws at ToString and is only logged.
        /// </summary>
        private void BtnPan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton)
                {
                    RepeatButton rb = sender as RepeatButton;
                    string direction = rb.Tag.ToString();

                    switch (direction)
                    {
                        case "Left":
                            this.SitePlan2DScroller.LineRight();
                            break;
                        case "Right":
                            this.SitePlan2DScroller.LineLeft();
                            break;
                        case "Up":
                            this.SitePlan2DScroller.LineDown();
                            break;
                        case "Down":
                            this.SitePlan2DScroller.LineUp();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Moves the selected components by MovAmtTb's amount; any Tag other than the four
        /// directions moves nothing, but site dimensions are still recomputed afterwards.
        /// </summary>
        private void BtnMove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton)
                {
                    RepeatButton rb = sender as RepeatButton;
                    string direction = rb.Tag.ToString();

                    //Move Component in 2D Site Plan in the specified direction
                    switch (direction)
                    {
                        case "Left":
                            MoveSelectedComp("Left");
                            break;
                        case "Right":
                            MoveSelectedComp("Right");
                            break;
                        case "Up":
                            MoveSelectedComp("Up");
                            break;
                        case "Down":
                            MoveSelectedComp("Down");
                            break;
                    }
                    // MoveSelectedComp already calls this once per moved component; this call also
                    // runs when nothing was selected.
                    UpdateSiteDimensions(true, true);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Selection is read from the 2D plan itself: a Component2D counts as selected when its
        /// content Canvas has an Effect. All selected components move together by the same amount.
        /// </summary>
        private void MoveSelectedComp(string direction)
        {
            try
            {
                // A non-numeric MovAmtTb throws FormatException before any component is collected,
                // so nothing moves and the error only reaches the console.
                double amt = Convert.ToDouble(MovAmtTb.Text);

                List<Component2D> Selected = new List<Component2D>();
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Component2D)
                    {
                        Component2D component = child as Component2D;
                        // A Component2D whose Content is not a Canvas makes this check throw,
                        // which ends the whole move in the catch.
                        if ((component.Content as Canvas).Effect != null)   //isSelected
                        {
                            Selected.Add(component);
                        }
                    }
                }

                foreach (var comp in Selected)
                {
                    // WPF y grows downward, so "Up" subtracts from Y and "Down" adds. Example:
                    // amount 10 and Position (100, 50) give (100, 40) for "Up" and (90, 50) for
                    // "Left".
                    switch (direction)
                    {
                        case "Left":
                            comp.Position = new Point(comp.Position.X - amt, comp.Position.Y);
                            break;
                        case "Right":
                            comp.Position = new Point(comp.Position.X + amt, comp.Position.Y);
                            break;
                        case "Up":
                             comp.Position = new Point(comp.Position.X, comp.Position.Y - amt);
                            break;
                        case "Down":
                            comp.Position = new Point(comp.Position.X, comp.Position.Y + amt);
                            break;
                    }

                    // The 3D models are rebuilt right after each component moves, so the 3D view
                    // follows every step of the 2D Position.
                    Update3DComponent(comp);
                    UpdateSiteDimensions(true, true);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        
        /// <summary>
        /// Public entry point that rebuilds the 3D models for one structure from its current 2D
        /// state.
        /// </summary>
        public void Update3DComponent(Component2D component2D)
        {
            UpdateComponent3DPositions(component2D);
        }
                
        /// <summary>
        /// Treats structure as a parent whose Content canvas holds child Component2Ds; each child
        /// is matched to its Component3D by ID and given a fresh Transform3DGroup built from the
        /// parent's 2D Position and Rotation. Children whose own Rotation is not zero get a second
        /// rotation about their placed origin in a later pass.
        /// </summary>
        private void UpdateComponent3DPositions(Component2D structure)
        {
            try
            {
                // Visual Elements that are not Component 2Ds. 
                //    -- Canvas has a Grey background and no Children.
                //    -- Textboxes displaying the Dimensions for distances
                List<object> VisualElements = new List<object>();

                List<Component3D> components3D = new List<Component3D>();
                List<Component3D> Updated_MOT_MLT = new List<Component3D>(); //List of Component3Ds that were a MOT or MLT, that have been rotated


                // A structure whose Content is not a Canvas, or is an empty one, yields no 3D
                // components and the method changes nothing.
                if (structure.Content is Canvas && (structure.Content as Canvas).Children.Count > 0)
                {
                    foreach (UIElement child in (structure.Content as Canvas).Children)
                    {
                        if (child is Component2D)
                        {
                            Component2D child2D = child as Component2D;
                            // Setting Comp2D links the model to this child, which the loops below
                            // read for position, height and rotation.
                            Component3D component3D = GetComponent3DFromID(child2D.ID);
                            // A child with no matching 3D model is skipped.
                            if (component3D != null) component3D.Comp2D = child2D;

                            if (component3D is Component3D) components3D.Add(component3D);
                        }
                        else
                        {
                            VisualElements.Add(child);
                        }
                    }
                }

                double ComponentRotation = structure.Rotation;
                Point ComponentPosition = structure.Position;
                Point ComponentRotationAxis = new Point(structure.Position.X + structure.InsertionPoint.X, structure.Position.Y + structure.InsertionPoint.Y);
                Point CanvasTopLeft = structure.CanvasTopLeft;

                // itterate all 3D Components in a Structure
                foreach (Component3D component3D in components3D)
                {
                    if (component3D is Component3D)
                    {
                        Transform3DGroup transform = new Transform3DGroup();

                        //Determine the 3D component's X and Y offset from the structure position in 2D
                        Vector v_3D = new Vector(component3D.Comp2D.Position.X - structure.InsertionPoint.X,  //to get the Vector X and Y value, subtract the insertion point from the component position
                                        component3D.Comp2D.Position.Y - structure.InsertionPoint.Y);
                        // The plan is mapped onto the 3D ground: 2D X goes to 3D X, 2D Y goes to
                        // 3D Z, and DesignHeight becomes 3D Y. Example: structure Position (1000,
                        // 500), InsertionPoint (50, 20), child Position (80, 20) and DesignHeight
                        // 30 give (1030, 30, 500).
                        Point3D _3dPosition = new Point3D(
                                        (ComponentPosition.X + v_3D.X),                             //X - add the vector X to the component's Position X value
                                        (double)(component3D.Comp2D.DesignHeight),                  //Y - do not change the Design Height
                                        (ComponentPosition.Y + v_3D.Y));                            //Z - add the vector Y to the component's Position Y value.
                        TranslateTransform3D _3DTranslation = new TranslateTransform3D(_3dPosition.X, _3dPosition.Y, _3dPosition.Z);
                        transform.Children.Add(_3DTranslation);

                        //Create a rotation transformation on the 3D Component
                        double degrees = -ComponentRotation;
                        // The angle is negated because 2D y maps to 3D Z: under that mapping a
                        // positive WPF 2D rotation, clockwise on screen, matches a negative turn
                        // about +Y. The pivot, at height 0, is the structure's Position, not its
                        // InsertionPoint.
                        RotateTransform3D rt_3D = new RotateTransform3D(
                                                                            new AxisAngleRotation3D(
                                                                                new Vector3D(0, 1, 0),
                                                                                degrees
                                                                            ),
                                                                            new Point3D(ComponentPosition.X, 0, ComponentPosition.Y)
                                                                        );
                        // Transform3DGroup applies its children in order, so the model is first
                        // placed and then turned about the structure's position.
                        transform.Children.Add(rt_3D);

                        //Update 3D Component
                        if (component3D.Comp2D.Rotation != 0) // Track all Component3Ds that are MOTS and MLTS, that happen to be in the 'Rotated Position'
                        {
                            // These are turned again in the second pass below, after every model
                            // has its base transform.
                            Updated_MOT_MLT.Add(component3D);
                        }
                        
                        component3D.Transform = transform;
                    }
                }

                //If there are Rotated MLT & MOT (all remaining)
                if (Updated_MOT_MLT.Count > 0)
                {
                    foreach (Component3D comp in Updated_MOT_MLT)
                    {
                        if (comp is Component3D)
                        {
                            // The existing group becomes the first child of a new group, so the
                            // extra turn is applied after the placement and structure rotation,
                            // not instead of them.
                            Transform3DGroup transform = new Transform3DGroup();

                            //Add the exsisting transformation to the cube
                            transform.Children.Add(comp.Transform);

                            //Determine the Rotation Axis of the 3D Component, subtract the 2D Component's Rotation
                            List<string> v3DArray = comp.Transform.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Split(',').ToList();
                            double x;
                            // A value that fails to parse is left at 0.
                            double.TryParse(v3DArray[12].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x);
                            double y;
                            double.TryParse(v3DArray[13].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y);
                            double z;
                            double.TryParse(v3DArray[14].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out z);
                            // Matrix3D.ToString lists M11..M14, M21..M24, M31..M34, then OffsetX,
                            // OffsetY, OffsetZ, M44, so indexes 12, 13 and 14 are the translation.
                            // The invariant culture is used for both formatting and parsing, so
                            // numbers use '.' and values are separated with ',' on any machine.
                            Point _rotationPoint = new Point(x, z);
                            // The pivot is where the child's origin landed after placement, taken
                            // from the composite matrix's X and Z offsets, so the child turns
                            // about that point on the ground plane. These Console lines only log
                            // the angle and pivot.
                            Console.WriteLine(string.Format("Rotation: {0}", comp.Comp2D.Rotation));
                            Console.WriteLine(string.Format("Rotation Axis: {0}, {1}", Math.Round(_rotationPoint.X,0), Math.Round(_rotationPoint.Y, 0)));
                            Console.WriteLine(string.Format($"- - - - - - - - - - - - - - - - - - - - - - - - - ", Array.Empty<object>()));

                            //Add Rotate Transform 3D
                            RotateTransform3D rt_3D = new RotateTransform3D(
                                                                                new AxisAngleRotation3D(
                                                                                    new Vector3D(0, 1, 0),
                                                                                    -comp.Comp2D.Rotation
                                                                                ),
                                                                                new Point3D(_rotationPoint.X, 0, _rotationPoint.Y)
                                                                            );
                            // The child's own angle is negated for the same 2D-to-3D reason as in
                            // the first pass.
                            transform.Children.Add(rt_3D);

                            //Update 3D Component
                            comp.Transform = transform;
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
        /// Lets the user enter the rotation step in RotationDegreesWindow, seeded with the current
        /// RotationDegrees text, and stores the dialog's Result in both _rotationDegrees and the
        /// text box.
        /// </summary>
        private void BtnRotateComponentDegrees_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Enter Degrees To Rotate
                string name = String.Empty;
                // Convert.ToInt32 throws on text that is not a whole number, so the dialog never
                // opens and the step stays as it was.
                RotationDegreesWindow Rotation = new RotationDegreesWindow(100, 300, name, Convert.ToInt32(RotationDegrees.Text));
                Rotation.ShowDialog();
                // Result is copied however the dialog was closed.
                _rotationDegrees = Rotation.Result;
                RotationDegrees.Text = Rotation.Result.ToString();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Reads the step from the RotationDegrees text, not from _rotationDegrees; "Left" rotates
        /// by the negative step and "Right" by the positive. Example: step 15 with "Left" passes
        /// -15 to RotateComponents.
        /// </summary>
        private void RotateComponentsByDirection(string direction, List<Component2D> SelectedComponents)
        {
            try
            {
                int degrees = Convert.ToInt32(RotationDegrees.Text);

                //Rotate Component in 2D Site Plan in the specified direction

                switch (direction)
                {
                    case "Left":
                        RotateComponents(-degrees, SelectedComponents);
                        break;
                    case "Right":
                        RotateComponents(degrees, SelectedComponents);
                        break;
                }

                // A layout pass runs after the 2D rotation and before the 3D models are rebuilt
                // from the components, then the MOT and MLT tables are highlighted. Any other
                // direction rotates nothing but still runs the 3D update and highlighting.
                this.UpdateLayout();

                foreach(var comp in SelectedComponents) Update3DComponent(comp); 

                HighlightMLT_MOT();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Reads the direction from the clicked Button's Tag and hands it, with the components
        /// GetSelectedComponents returns, to RotateComponentsByDirection.
        /// </summary>
        private void BtnRotateComponent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button rb = sender as Button;
                    string direction = rb.Tag.ToString();

                    List<Component2D> SelectedComponents = GetSelectedComponents();

                    //Rotate Component

                    RotateComponentsByDirection(direction, SelectedComponents);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Only rotates the 2D components; a caller that also needs the 3D view updated must call
        /// Update3DComponent afterwards, as RotateComponentsByDirection does.
        /// </summary>
        public void RotateComponents(double degrees, List<Component2D> SelectedComponents)
        {
            try
            {
                //Rotate Component in 2D Site Plan in the specified direction
                SitePlan2D.RotateSelectedComponents(degrees, SelectedComponents);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Resets the structure the context menu is tagged with: its RenderTransform becomes
        /// identity and its Rotation 0. A menu item outside a ContextMenu whose Tag is a
        /// Component2D does nothing. Only the 2D element changes here.
        /// </summary>
        private void ResetStructureRotationBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Component2D)
            {
                Component2D comp = ((sender as MenuItem).Parent as ContextMenu).Tag as Component2D;
                System.Windows.Media.Matrix matrix = System.Windows.Media.Matrix.Identity;

                comp.RenderTransform = new MatrixTransform(matrix);
                comp.Rotation = 0;

                comp.UpdateLayout();
            }
        }

        /// <summary>
        /// Paints the MOT and MLT table canvases red, then in each one colours the first TextBox
        /// found inside its StackPanels red with white text. Nothing changes unless both canvases
        /// are found.
        /// </summary>
        private void HighlightMLT_MOT()
        {
            try
            {
                var MOT = Get_MOT_TableCanvas(SitePlan2D);
                var MLT = Get_MLT_TableCanvas(SitePlan2D);

                if (MOT != null && MLT != null)
                {
                    MOT.Background = Brushes.Red;
                    MLT.Background = Brushes.Red;

                    // found breaks out of both the inner and outer loops after the first TextBox,
                    // so only one box per table is recoloured.
                    bool found = false;
                    foreach (var child in MOT.Children)
                    {
                        if (child is StackPanel)
                        {
                            StackPanel sp = child as StackPanel;
                            foreach (var child2 in sp.Children)
                            {
                                if (child2 is TextBox)
                                {
                                    TextBox tb = child2 as TextBox;
                                    tb.Background = Brushes.Red;
                                    tb.Foreground = Brushes.White;
                                    found = true;
                                    break;
                                }
                            }
                            if (found) { break; }
                        }
                    }

                    // Cleared so the MLT search is not cut short after its first StackPanel.
                    found = false;
                    foreach (var child in MLT.Children)
                    {
                        if (child is StackPanel)
                        {
                            StackPanel sp = child as StackPanel;
                            foreach (var child2 in sp.Children)
                            {
                                if (child2 is TextBox)
                                {
                                    TextBox tb = child2 as TextBox;
                                    tb.Background = Brushes.Red;
                                    tb.Foreground = Brushes.White;
                                    found = true;
                                    break;
                                }
                            }
                            if (found) { break; }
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
        /// Rounds the camera distance, camera angle, rotation angle and target coordinates to whole
        /// numbers, writes the rounded values back into SitePlanViewport3D and shows them in the
        /// text boxes, so the view and the displayed numbers agree.
        /// </summary>
        private void UpdateInformation()
        {
            try
            {
                // Math.Round with no mode rounds halves to the nearest even number: 1234.6 becomes
                // 1235 but 12.5 becomes 12.
                double camera_distance = Math.Round(this.SitePlanViewport3D.CameraDistance, 0);
                this.SitePlanViewport3D.CameraDistance = camera_distance;
                this.CameraDistanceBox.Text = camera_distance.ToString();

                double camera_angle = Math.Round(this.SitePlanViewport3D.CameraAngle, 0);
                this.SitePlanViewport3D.CameraAngle = camera_angle;
                this.CameraAngleBox.Text = camera_angle.ToString();

                double rotation_angle = Math.Round(this.SitePlanViewport3D.RotationAngle, 0);
                this.SitePlanViewport3D.RotationAngle = rotation_angle;
                this.RotationAngleBox.Text = rotation_angle.ToString();

                // Any camera type other than Perspective is shown as "Orthographic".
                this.CameraTypeBox.Text = this.SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Perspective ? "Perspective" : "Orthographic";

                double target_x = Math.Round(this.SitePlanViewport3D.Target.X, 0);
                this.TargetXBox.Text = target_x.ToString();
                double target_y = Math.Round(this.SitePlanViewport3D.Target.Y, 0);
                this.TargetYBox.Text = target_y.ToString();
                double target_z = Math.Round(this.SitePlanViewport3D.Target.Z, 0);
                this.TargetZBox.Text = target_z.ToString();

                // The target is written back in one assignment, after all three axes are rounded.
                this.SitePlanViewport3D.Target = new Point3D(target_x, target_y, target_z);

            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        #endregion
    }
}
