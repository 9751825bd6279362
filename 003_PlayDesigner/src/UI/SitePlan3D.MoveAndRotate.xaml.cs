/*
 * Handles the site plan window's move, rotate, pan and save commands, for both the selected
 * underlay image and the selected 2D components. The underlay is moved by rewriting the offsets of
 * its MatrixTransform, and a red crosshair of two Lines tagged "UnderlayAxis" on SitePlan2D marks
 * its axis point. Move and reset redraw that crosshair only when it is already on the canvas.
 * Component moves and rotations change each Component2D first, then rebuild the Transform3DGroup
 * of its Component3D children from the 2D position, insertion point, design height and rotations.
 * State is shared through SitePlan2D.Children, _UnderlayDictionary and the UnderlayData kept in
 * each underlay image's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Timers;

using TimersX = System.Timers;

using PlayDesigner.UI.Forms;
using PlayDesigner.Data_Structures;


using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Media3D;
using PlayDesigner.Business_Logic;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window
    {
        /// <summary>
        /// Puts the selected underlay back to a zero margin, a reset axis and a pure translation
        /// with no rotation, then copies the margin and axis into the dictionary entry and
        /// refreshes the crosshair.
        /// </summary>
        private void ResetUnderlayMarginBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Image underlayImage = SelectedUnderlayImage(false);
                if (underlayImage != null)
                {
                    UnderlayData data = new UnderlayData();
                    // When the image Tag holds no UnderlayData, a fresh instance is used, so the
                    // changes below then reach neither the image nor the dictionary through the
                    // Tag.
                    if (underlayImage.Tag is UnderlayData) data = underlayImage.Tag as UnderlayData;
                    underlayImage.Margin = new Thickness(0);
                    ResetUnderlayAxis();
                    underlayImage.UpdateLayout();
                    // Replaces any rotation or scale with the identity linear part plus a fixed
                    // translation of 5000 on both axes, the same base that the move buttons later
                    // change.
                    underlayImage.RenderTransform = new MatrixTransform(1, 0, 0, 1, 5000, 5000);
                    data.UnderlayRotation = 0;

                    // The dictionary is keyed by the image's Name; an image with no entry is reset
                    // on screen only.
                    if (_UnderlayDictionary.ContainsKey(underlayImage.Name))
                    {
                        _UnderlayDictionary[underlayImage.Name].UnderlayMargin = underlayImage.Margin;
                        _UnderlayDictionary[underlayImage.Name].UnderlayAxis = data.UnderlayAxis;
                    }

                    MatrixTransform matrixTransform = SelectedUnderlayImageTransform();

                    matrixTransform = (MatrixTransform)underlayImage.RenderTransform;

                // The crosshair is redrawn only when it is currently shown, so a reset never makes
                // a hidden crosshair appear.
                List<Line> lines = GetLines("UnderlayAxis");
                if (lines.Count > 0)
                {
                    RemoveLines("UnderlayAxis");
                    underlayImage.UpdateLayout();
                    DrawUnderlayAxisCrosshair(data.UnderlayAxis, _UnderlayCrosshairDiameter);
                }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private void SetUnderlayAxisBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the _SetUnderlayAxis flag; this click changes nothing on screen.
            _SetUnderlayAxis = true;
        }
        private void RemoveLines(string tag)
        {
            try
            {
                // GetLines returns a separate list, so removing children inside the loop does not
                // change the collection being enumerated.
                List<Line> lines = GetLines(tag);
                if (lines.Count > 0)
                {
                   foreach (Line line in lines)
                    {
                        SitePlan2D.Children.Remove(line);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Shifts the selected underlay one step per RepeatButton tick in the direction named by
        /// the button's Tag, and moves the stored axis point by the same amount so the crosshair
        /// stays on the image.
        /// </summary>
        private void BtnMoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Image underlayImage = SelectedUnderlayImage(false);
                if (underlayImage != null)
                {
                    // Plain buttons and RepeatButtons with no Tag fall through and do nothing.
                    if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
                    {
                        RepeatButton rb = sender as RepeatButton;
                        string direction = rb.Tag.ToString();

                        // Text that does not parse leaves moveDistance at 0, so a tick changes
                        // nothing but still redraws any visible crosshair.
                        double.TryParse(UnderlayMovAmtTb.Text.Trim(), out double moveDistance);

                        double hMove = 0;
                        double vMove = 0;

                        Thickness sliderMargin = underlayImage.Margin;
                        MatrixTransform matrixTransform = SelectedUnderlayImageTransform();

                        UnderlayData data;

                        bool recenter = false;
                        // Each case reads the current offsets and passes them back changed on one
                        // axis, for example offsets (5000, 5000) with Up and a distance of 10
                        // become (5000, 5010); Left adds to X and Right subtracts from it.
                        switch (direction)
                        {
                            case "Up":
                                Matrix originalMatrix = matrixTransform.Matrix;
                                double dy = originalMatrix.OffsetY + moveDistance;

                                MoveImageIncrementally(originalMatrix.OffsetX, dy);
                                vMove = moveDistance;
                                break;
                            case "Down":
                                Matrix originalMatrix2 = matrixTransform.Matrix;
                                double dy2 = originalMatrix2.OffsetY - moveDistance;

                                MoveImageIncrementally(originalMatrix2.OffsetX, dy2);
                                vMove = moveDistance * -1;
                                break;
                            case "Left":
                                Matrix originalMatrix3 = matrixTransform.Matrix;
                                double dx3 = originalMatrix3.OffsetX + moveDistance;
                                MoveImageIncrementally(dx3, originalMatrix3.OffsetY);
                                hMove = moveDistance;
                                break;
                            case "Right":
                                Matrix originalMatrix4 = matrixTransform.Matrix;
                                double dx4 = originalMatrix4.OffsetX - moveDistance;
                                MoveImageIncrementally(dx4, originalMatrix4.OffsetY);
                                hMove = moveDistance * -1;
                                break;
                        }

                        // The translation lives in RenderTransform, not in Margin, so this copies
                        // a margin that the move above leaves as it was.
                        _StructProperties.UnderlayMargin = underlayImage.Margin;

                        underlayImage.UpdateLayout();

                        data = new UnderlayData();

                        if (underlayImage != null)
                        {
                            if (underlayImage.Tag is UnderlayData)
                            {
                                data = underlayImage.Tag as UnderlayData;
                            }
                        }

                        // hMove and vMove carry the same sign as the offset change, so an axis at
                        // (200, 300) after Up by 10 becomes (200, 310), matching the image shift.
                        data.UnderlayAxis = new Point(data.UnderlayAxis.X + hMove,
                            data.UnderlayAxis.Y + vMove);

                        // An image with no Source, or a crosshair that is not shown, skips the
                        // redraw; the axis value above is still updated in the Tag's data.
                        if (underlayImage.Source != null)
                        {
                            List<Line> lines = GetLines("UnderlayAxis");
                            if (lines.Count > 0)
                            {
                                foreach (Line l in lines)
                                {
                                    SitePlan2D.Children.Remove(l);
                                }
                                underlayImage.UpdateLayout();
                                DrawUnderlayAxisCrosshair(data.UnderlayAxis, _UnderlayCrosshairDiameter);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Sets an absolute pure translation, which discards any rotation or scale held in the
        /// current matrix.
        /// </summary>
        public void MoveImageUsingMatrixTransform1(double xOffset, double yOffset)
        {
            Image underlayImage = SelectedUnderlayImage(false);
            if (underlayImage != null)
            {
                Matrix matrix = new Matrix(1, 0, 0, 1, xOffset, yOffset);

                MatrixTransform matrixTransform = SelectedUnderlayImageTransform();
                matrixTransform.Matrix = matrix;
            }
        }
        
        /// <summary>
        /// Despite the name, the arguments are absolute offsets, not deltas; callers add the step
        /// themselves. The linear part (rotation and scale) is kept, and only OffsetX and OffsetY
        /// are replaced.
        /// </summary>
        public void MoveImageIncrementally(double xOffset, double yOffset)
        {
            Image underlayImage = SelectedUnderlayImage(false);
            if (underlayImage != null)
            {
                MatrixTransform matrixTransform = SelectedUnderlayImageTransform();

                Matrix matrix = matrixTransform.Matrix;
                // Matrix.Identity also needs zero offsets, so this branch is taken only for an
                // untransformed image, which gets a new MatrixTransform assigned as its
                // RenderTransform.
                if (matrix == Matrix.Identity)
                {
                    // Create a new matrix if the original is the identity matrix
                    Matrix matrix2 = new Matrix(1, 0, 0, 1, 0, 0);

                    matrix2.Translate(xOffset, yOffset);
                    matrixTransform = new MatrixTransform(matrix2);
                    underlayImage.RenderTransform = matrixTransform;
                }
                else
                {
                    // Create a new matrix with the original values and mutate the offsets
                    double m11 = matrix.M11;
                    double m12 = matrix.M12;
                    double m21 = matrix.M21;
                    double m22 = matrix.M22;

                    // Keeps M11, M12, M21 and M22, so a rotated underlay stays rotated while it
                    // moves.
                    Matrix newMatrix = new Matrix(m11, m12, m21, m22, xOffset, yOffset);
                    matrixTransform.Matrix = newMatrix;
                    underlayImage.RenderTransform = matrixTransform;
                }
            }
        }

        /// <summary>
        /// Adds two red Lines tagged "UnderlayAxis" that cross at the given point. The tag is what
        /// lets GetLines and RemoveLines find and clear them later.
        /// </summary>
        private void DrawUnderlayAxisCrosshair(Point UnderlayRotationPoint, double diameter)
        {
            try
            {
                // A point at the origin triggers ResetUnderlayAxis; the lines below are still
                // built from the value that was passed in.
                if (UnderlayRotationPoint == new Point(0, 0)) ResetUnderlayAxis();

                // The horizontal stroke spans the diameter centred on the point, for example a
                // point at (100, 50) with diameter 20 runs from (90, 50) to (110, 50), and the
                // vertical stroke runs from (100, 40) to (100, 60).
                Line line = new Line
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
                SitePlan2D.Children.Add(line);

                Line line2 = new Line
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
                SitePlan2D.Children.Add(line2);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            
        }
        /// <summary>
        /// Get the line for the axis
        /// </summary>
        /// <returns></returns>
        private List<Line> GetLines(String tag)
        {
            // Returns a new list, empty when nothing matches, so callers can remove the found
            // lines from SitePlan2D without touching the collection they scan.
            List<Line> lines = new List<Line>();
            try
            {
                foreach (var child in SitePlan2D.Children)
                {
                    // Matching compares the Tag's string form exactly; a Line child with a null
                    // Tag throws, and the catch then returns the lines gathered up to that point.
                    if (child is Line && (child as Line).Tag.ToString() == tag) lines.Add(child as Line);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return lines;
        }
        /// <summary>
        /// Writes the selected underlay's image to a file chosen by the user, encoding it as PNG or
        /// JPEG depending on the name.
        /// </summary>
        private void SaveUnderlayToDiskBtn_Click(object sender, RoutedEventArgs e)
        {
            Image underlayImage = SelectedUnderlayImage(false);
            if (underlayImage != null && underlayImage.Source != null)
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Image Files|*.jpg;*.png";
                dialog.RestoreDirectory = true;
                dialog.FileName = string.Empty;

                try
                {
                    if (dialog.ShowDialog() == true)
                    {
                        // Any name containing ".png" in any letter case is saved as PNG; every
                        // other name, including one with no extension, is saved as JPEG.
                        if (dialog.FileName.ToUpper().Contains(".PNG"))
                        {
                            PngBitmapEncoder encoder = new PngBitmapEncoder();
                            System.IO.MemoryStream ms = new System.IO.MemoryStream();
                            // The source is cast with as BitmapImage, so a source of another
                            // bitmap type reaches BitmapFrame.Create as null and the error is
                            // reported by the catch.
                            encoder.Frames.Add(BitmapFrame.Create(underlayImage.Source as BitmapImage));
                            encoder.Save(ms);
                            File.WriteAllBytes(dialog.FileName, ms.ToArray());
                        }
                        else
                        {
                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            System.IO.MemoryStream ms = new System.IO.MemoryStream();
                            encoder.Frames.Add(BitmapFrame.Create(underlayImage.Source as BitmapImage));
                            encoder.Save(ms);
                            File.WriteAllBytes(dialog.FileName, ms.ToArray());
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // Unlike the other handlers here, which only log, a save failure is also shown
                    // to the user in a message box.
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Scrolls the 2D plan one line per RepeatButton tick; each direction scrolls the viewer
        /// the opposite way, so "Left" calls LineRight and "Up" calls LineDown.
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
                            SitePlan2DScroller.LineRight(); break;
                        case "Right":
                            SitePlan2DScroller.LineLeft(); break;
                        case "Up":
                            SitePlan2DScroller.LineDown(); break;
                        case "Down":
                            SitePlan2DScroller.LineUp(); break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Moves every selected component one step in the direction held in the RepeatButton's Tag,
        /// then refreshes the site dimensions once more after MoveSelectedComp has done so for each
        /// component.
        /// </summary>
        private void BtnMove_Click(object sender, RoutedEventArgs e)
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
                    UpdateSiteDimensions(true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Finds the selected components among SitePlan2D's direct children, shifts each one's
        /// Position by the amount typed in MovAmtTb, and rebuilds its 3D transforms.
        /// </summary>
        private void MoveSelectedComp(string direction)
        {
            try
            {
                double movementAmount = Convert.ToDouble(MovAmtTb.Text);
                List<Component2D> SelectedComponents = new List<Component2D>();
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Component2D)
                    {
                        Component2D comp2D = child as Component2D;
                        // A component counts as selected when its content Canvas has an Effect
                        // set; any non-null Effect qualifies.
                        if ((comp2D.Content as Canvas).Effect != null)
                        {
                            SelectedComponents.Add(comp2D);
                        }
                    }
                }

                foreach (var sc in SelectedComponents)
                {
                    switch (direction)
                    {
                        case "Left":
                            sc.Position = new Point(sc.Position.X - movementAmount, sc.Position.Y);
                            break;
                        case "Right":
                            sc.Position = new Point(sc.Position.X + movementAmount, sc.Position.Y);
                            break;
                        // Screen Y grows downward, so Up subtracts from Y and Down adds to it, for
                        // example (50, 80) moved Up by 5 becomes (50, 75).
                        case "Up":
                            sc.Position = new Point(sc.Position.X, sc.Position.Y - movementAmount);
                            break;
                        case "Down":
                            sc.Position = new Point(sc.Position.X, sc.Position.Y + movementAmount);
                            break;
                    }
                    // The 3D model is rebuilt after each position change, so what the 3D view
                    // shows follows the new 2D position.
                    this.Update3DComponent(sc);
                    UpdateSiteDimensions(true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Call to update the 3D object
        /// </summary>
        /// <param name="component2D"></param>
        public void Update3DComponent(Component2D component2D)
        {
            // Public entry point that other code uses to sync one structure's 3D children with its
            // 2D state.
            UpdateComponent3DPositions(component2D);
        }
        /// <summary>
        /// Rebuilds the Transform of each Component3D that belongs to a Component2D child of the
        /// structure's Canvas. Each transform is a translation to the child's world spot plus a
        /// turn by the structure's rotation, and a second pass adds the child's own rotation.
        /// </summary>
        private void UpdateComponent3DPositions(Component2D structure)
        {
            try
            {
                List<object> components2D = new List<object>();
                List<Component3D> components3D = new List<Component3D>();
                List<Component3D> rotateComps = new List<Component3D>();
                // A structure whose Content is not a Canvas, or has no children, yields no 3D
                // components and leaves every transform as it was.
                if (structure.Content is Canvas && (structure.Content as Canvas).Children.Count > 0)
                {
                    foreach (UIElement child in (structure.Content as Canvas).Children)
                    {
                        if (child is Component2D)
                        {
                            Component2D comp2D = child as Component2D;
                            // Children are matched to 3D objects by ID; a child with no 3D match
                            // is skipped, and a match is linked back to its Comp2D for the passes
                            // below.
                            Component3D comp3D = GetComponent3DFromID(comp2D.ID);
                            if (comp3D != null) comp3D.Comp2D = comp2D;

                            if (comp3D != null) components3D.Add(comp3D);
                        }
                        else
                        {
                            components2D.Add(child);
                        }
                    }
                }

                double structureRotation = structure.Rotation;

                Point structureCenterPoint = structure.Position;

                Point rotationPoint = new Point(structure.Position.X + structure.InsertionPoint.X,
                    structure.Position.Y + structure.InsertionPoint.Y);

                Point structureUpperLeftCornerCanvasPoint = structure.CanvasTopLeft;

                foreach (Component3D c3 in components3D)
                {
                    if (c3 != null)
                    {
                        Transform3DGroup transform3DGroup = new Transform3DGroup();

                        // The child's offset from the structure's insertion point, for example a
                        // child at (30, 50) with insertion point (10, 20) gives (20, 30).
                        Vector vector0 = new Vector(c3.Comp2D.Position.X - structure.InsertionPoint.X, 
                                                    c3.Comp2D.Position.Y - structure.InsertionPoint.Y);

                        // 2D X maps to 3D X, 2D Y maps to 3D Z, and DesignHeight becomes 3D Y;
                        // with a structure position of (100, 200) the example above lands at (120,
                        // height, 230).
                        Point3D position3D = new Point3D(structureCenterPoint.X + vector0.X,
                                                         c3.Comp2D.DesignHeight,
                                                         structureCenterPoint.Y + vector0.Y);

                        TranslateTransform3D translateTransform3D = new TranslateTransform3D(position3D.X, position3D.Y, position3D.Z);
                        transform3DGroup.Children.Add(translateTransform3D);


                        // The structure's rotation is applied with its sign flipped about a
                        // vertical axis through the structure's position at Y 0, after the
                        // translation, so children swing around the structure as a whole.
                        double deg = -structureRotation;
                        RotateTransform3D rotateTransform3D = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), deg),
                            new Point3D(structureCenterPoint.X, 0, structureCenterPoint.Y));

                        transform3DGroup.Children.Add(rotateTransform3D);

                        // Children with their own rotation are handled in a second pass, because
                        // their pivot has to be the position reached after the structure's
                        // rotation.
                        if (c3.Comp2D.Rotation != 0)
                        {
                            rotateComps.Add(c3);
                        }

                        c3.Transform = transform3DGroup;
                    }
                }

                // For each child with its own rotation, the group built above is wrapped and a
                // further turn about that child's final position is added, so the child spins in
                // place.
                if (rotateComps.Count > 0)
                {
                    foreach (Component3D c3 in rotateComps)
                    {
                        if (c3 != null)
                        {
                            Transform3DGroup transform3DGroup = new Transform3DGroup();
                            // The existing transform is the first child of the new group, so the
                            // turn added below is applied after the translation and the structure
                            // rotation.
                            transform3DGroup.Children.Add(c3.Transform);

                            //get x of 3d comp translate
                            Matrix3D matrix3D = c3.Transform.Value;
                            double x3d = matrix3D.OffsetX;
                            double y3d = matrix3D.OffsetY;
                            double z3d = matrix3D.OffsetZ;

                            // OffsetX and OffsetZ of the combined matrix are the child's world
                            // position on the ground plane, and they become the vertical pivot for
                            // its own rotation.
                            Point v0 = new Point(x3d, z3d);

                            Console.WriteLine(string.Format("Rotation: {0}", c3.Comp2D.Rotation));
                            Console.WriteLine(string.Format("Rotation Axis: {0}, {1}", Math.Round(v0.X, 0), Math.Round(v0.Y, 0)));
                            Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - "));

                            // Uses the child's rotation with the sign flipped, matching the sign
                            // convention used for the structure rotation.
                            RotateTransform3D rotateTransform3D2 = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), -c3.Comp2D.Rotation),
                                new System.Windows.Media.Media3D.Point3D(v0.X, 0, v0.Y));

                            transform3DGroup.Children.Add(rotateTransform3D2);

                            c3.Transform = transform3DGroup;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens RotationDegreesWindow with the current step value and writes the dialog's result
        /// back to both the _rotationDegrees field and the RotationDegrees box.
        /// </summary>
        private void BtnRotateComponentDegrees_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string direction = string.Empty;
                // Non-integer text in RotationDegrees throws here before the dialog opens, and the
                // catch only logs it.
                RotationDegreesWindow win = new RotationDegreesWindow(100, 300, direction, Convert.ToInt32(RotationDegrees.Text));
                win.ShowDialog();
                _rotationDegrees = win.Result;
                RotationDegrees.Text = win.Result.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rotates the given components by the step in RotationDegrees, then rebuilds each one's 3D
        /// transforms and re-applies the MLT/MOT highlighting.
        /// </summary>
        private void RotateComponentsByDirection(string direction, List<Component2D> SelectedComponents)
        {
            try
            {
                int deg = Convert.ToInt32(RotationDegrees.Text);

                // "Left" turns by the negative step and "Right" by the positive step; any other
                // direction rotates nothing, yet the 3D refresh and highlighting below still run.
                switch (direction)
                {
                    case "Left":
                        RotateComponents((deg * -1), SelectedComponents);
                        break;
                    case "Right":
                        RotateComponents(deg, SelectedComponents);
                        break;
                }
                // The window's layout pass runs before the 3D transforms are rebuilt from the
                // rotated 2D components.
                this.UpdateLayout();

                foreach (var comp in SelectedComponents) Update3DComponent(comp);

                HighlightMLT_MOT();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void BtnRotateComponent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button btn = sender as Button;
                    string direction = btn.Tag.ToString();
                    // Takes the rotation direction from the button's Tag and applies it to the
                    // current selection.
                    List<Component2D> selectedComponents = GetSelectedComponents();
                    RotateComponentsByDirection(direction, selectedComponents);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        public void RotateComponents(double degrees, List<Component2D> SelectedComponents)
        {
            try
            {
                // Hands the rotation to SitePlan2D's own RotateSelectedComponents, and a failure
                // there is only logged.
                SitePlan2D.RotateSelectedComponents(degrees, SelectedComponents);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Colours the MOT and MLT table canvases red, and in each table gives the first TextBox
        /// found inside a StackPanel a red background with white text.
        /// </summary>
        private void HighlightMLT_MOT()
        {
            try
            {
                Canvas MOT_0 = Get_MOT_TableCanvas(SitePlan2D);
                Canvas MLT_1 = Get_MLT_TableCanvas(SitePlan2D);
                // Nothing is coloured unless both table canvases are found.
                if (MOT_0 != null && MLT_1 != null)
                {
                    MOT_0.Background = Brushes.Red;
                    MLT_1.Background = Brushes.Red;
                    // A nested break only leaves the inner loop, so isBroken carries that exit out
                    // to the outer loop once one TextBox has been coloured.
                    bool isBroken = false;
                    foreach (var child in MOT_0.Children)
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
                                    isBroken = true;
                                    break;
                                }
                            }
                            if (isBroken)
                            {
                                break;
                            }
                        }
                    }

                    // The flag is cleared so that the scan of the second table is not cut short by
                    // the result of the first.
                    isBroken = false;
                    foreach (var child in MLT_1.Children)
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
                                    isBroken = true;
                                    break;
                                }
                            }
                            if (isBroken)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rounds the camera distance, angle, rotation and target to whole numbers, writes them
        /// back to the viewport so the view snaps to them, and shows them in the text boxes.
        /// </summary>
        private void UpdateInformation()
        {
            try
            {
                // Math.Round with no mode rounds halves to the nearest even number, so 123.6
                // becomes 124 but 122.5 becomes 122, and that rounded value becomes the new camera
                // distance.
                double distance0 = Math.Round(this.SitePlanViewport3D.CameraDistance, 0);
                this.SitePlanViewport3D.CameraDistance = distance0;
                this.CameraDistanceBox.Text = distance0.ToString();

                double angle0 = Math.Round(this.SitePlanViewport3D.CameraAngle, 0);
                this.SitePlanViewport3D.CameraAngle = angle0;
                this.CameraAngleBox.Text = angle0.ToString();

                double rotation0 = Math.Round(this.SitePlanViewport3D.RotationAngle, 0);
                this.SitePlanViewport3D.RotationAngle = rotation0;
                this.RotationAngleBox.Text = rotation0.ToString();

                this.CameraTypeBox.Text = this.SitePlanViewport3D.CameraType == CameraType.Perspective ? "Perspective" : "Orthographic";


                double targetX = Math.Round(SitePlanViewport3D.Target.X,0);
                this.TargetXBox.Text = targetX.ToString();
                
                double targetY = Math.Round(SitePlanViewport3D.Target.Y,0);
                this.TargetYBox.Text = targetY.ToString();
                
                double targetZ = Math.Round(SitePlanViewport3D.Target.Z, 0);
                this.TargetZBox.Text = targetZ.ToString();
                
                // The target is written back from the rounded X, Y and Z, so the view centre
                // matches the three boxes exactly.
                this.SitePlanViewport3D.Target = new Point3D(targetX, targetY, targetZ);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
