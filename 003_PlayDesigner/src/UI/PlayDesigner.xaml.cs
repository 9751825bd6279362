/*
 * Computes where the 3D design camera should sit and what it should aim at, based on the model's
 * bounding box, the viewport and window sizes, and the current camera angles. ZoomToExtents3D is
 * the main path, and it runs in order. It reads the model extents from the tab's viewport and
 * picks a field-of-view angle from the viewport's aspect ratio. It pads the model dimensions,
 * turns them into a distance using AdjustDiagonal and a tangent, and writes the distance and
 * target back to the viewport. It then sizes an orthographic camera, optionally draws guide lines,
 * and logs a snapshot. CalculateCameraDistance_new, CalculateCameraDistance and
 * CalculateCameraZoom return results without writing to the viewport, while CenterCameraOnObject
 * and ZoomToExtents3DForScreen set camera state directly. ReduceDimensions and GCD turn sizes into
 * small integer ratios that feed a target test and the diagnostic output.
 */
namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : System.Windows.Controls.TabItem, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Returns a distance that fits half of the angle-adjusted model diagonal inside a vertical
        /// angle picked from the viewport's height-to-width ratio. It also returns a target point:
        /// t comes back unchanged unless CorrectTarget is set, in which case it is rebuilt from cx,
        /// cy and cz with a downward Y offset.
        /// </summary>
        public (double cameraDistance, System.Windows.Media.Media3D.Point3D target) CalculateCameraDistance_new(double vpWidth, double vpHeight, double modelWidth, double modelLength, double modelHeight, double cameraRotation, double cameraVerticalAngle, double dpi, double mainWindowWidth, double mainWindowHeight, bool CorrectTarget, double cx, double cy, double cz, Data_Structures.DisplayHWClass activeDisp, System.Windows.Media.Media3D.Point3D t)
        {
            // Placeholder only; the tangent calculation below always replaces it.
            double cameraDistance = 1000.0;
            // Multiplier on cameraVerticalAngle used when the target is corrected. It stays 1.5
            // unless a shape test below picks 0.5, 1 or 2.
            double num2 = 1.5;
            double VertAngle = 25;
            double ModelMaxRatio = modelHeight / System.Math.Max(modelWidth, modelLength);

            double num11 = System.Math.Round(modelWidth / System.Math.Cos(System.Math.Round(cameraRotation, 0)), 0);
            double num13 = System.Math.Round(modelLength / System.Math.Cos(System.Math.Round(cameraRotation, 0)), 0);
            double num15 = System.Math.Round(modelHeight / System.Math.Cos(System.Math.Round(cameraRotation, 0)), 0);

            // Height over width, rounded to two places; a 1280 by 540 viewport gives 0.42. This
            // ratio drives the angle selection below.
            double arView = System.Math.Round(vpHeight / vpWidth, 2);
            double arWindow = System.Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);
            double arWindowReversed = System.Math.Round(_MainWindow.ActualHeight / _MainWindow.ActualWidth, 4);
            double arScreen = System.Math.Round(activeDisp.Resolution.X / activeDisp.Resolution.Y, 4);
            double arScreenReversed = System.Math.Round(activeDisp.Resolution.Y / activeDisp.Resolution.X, 4);

            // The diagonal is taken with the height stretched by one over the cosine of the
            // vertical camera angle, so a steeper view reserves more room for tall models.
            double num10 = AdjustDiagonal(modelWidth, modelHeight, modelLength, cameraVerticalAngle);

            bool New_WorkingCameraSettingsOnly = true;

            if (New_WorkingCameraSettingsOnly)
            {
                // The starting angle grows with the ratio: 0.5 gives 32.5 degrees. The range table
                // below replaces it for every ratio from 0.1 up to just under 1, so this scaled
                // value and the 5-degree reductions survive only below 0.1 or at 1 and above.
                VertAngle = arView * 65;

                // Together with the next test, a model taller than its longer footprint side loses
                // 10 degrees, since both tests then pass.
                if (System.Math.Max(modelWidth, modelLength) < modelHeight)
                    VertAngle -= 5;

                if (modelHeight / System.Math.Max(modelWidth, modelLength) > 0.6)
                    VertAngle -= 5;

                // The ranges meet without gaps: 0.1 to under 0.2 gives 6, 0.2 to 0.41 gives 18,
                // and anything above 0.41 and under 1 gives 25. For example, arView 0.3 ends at 18
                // degrees.
                if (arView < 0.2 && arView >= 0.1)
                    VertAngle = 6;
                else
                if (arView <= 0.41 && arView >= 0.2)
                    VertAngle = 18;
                else
                if (arView <= 0.61 && arView > 0.41)
                    VertAngle = 25;
                else if (arView < 1 && arView > 0.61)
                    VertAngle = 25;
            }

            // ModelDiagonal = Model Diagonal
            double halfModelDiagonal = System.Math.Round(num10 / 2, 2);
            // Multiplying by pi and dividing by 360 gives the half-angle in radians, with each
            // step rounded to two places. For 25 degrees: fovPI is 78.54, degreePI is 0.22, and
            // tan is 0.22. A half diagonal of 100 then gives 454.55, which rounds to a distance of
            // 455.
            double fovPI = System.Math.Round(VertAngle * System.Math.PI, 2);
            double degreePI = System.Math.Round(fovPI / 360, 2);
            double tan = System.Math.Round(System.Math.Tan(degreePI), 2);
            double tanDiv = System.Math.Round(halfModelDiagonal / tan, 2);
            // The distance at which half the diagonal spans the half-angle, rounded to a whole
            // unit.
            cameraDistance = System.Math.Round(tanDiv, 0);


            // Diagnostic trace of each intermediate value, written on every call.
            System.Console.WriteLine("----------------------------------");
            System.Console.WriteLine($"halfModelDiagonal = {halfModelDiagonal}\n" +
                                     $"fov = {VertAngle}  fovPI = {fovPI}\n" +
                                     $"degreePI = {degreePI}\n" +
                                     $"Tangent of degreePI = {tan}\n" +
                                     $"Half Tangent / Tan of degreePI = {tanDiv}\n" +
                                     $"Camera Distance = {cameraDistance}\n");

            if (CorrectTarget)
            {
                // Default target 12 units below the given centre. It is kept only when the
                // field-of-view test below does not produce a larger offset.
                t = new System.Windows.Media.Media3D.Point3D(cx, cy - 12.0, cz);


                bool New_WorkingCameraSettingsOnly2 = true;
                if (New_WorkingCameraSettingsOnly2)
                {
                    double Diag = System.Math.Sqrt(System.Math.Pow(modelWidth, 2) + System.Math.Pow(modelHeight, 2) + System.Math.Pow(modelLength, 2));
                    double ModelDiagonal = AdjustDiagonal(modelWidth, modelHeight, modelLength, cameraVerticalAngle);
                    num10 = ModelDiagonal - Diag;

                    // Tall models, meaning height at least width plus 2 and not below length, get
                    // 0.5 when every side is 20 or less or when height is more than double both
                    // footprint sides, and 1 otherwise.
                    if (modelHeight >= modelWidth + 2 && modelHeight >= modelLength)
                    {
                        if (modelWidth <= 20 && modelLength <= 20 && modelHeight <= 20)
                            num2 = 0.5;
                        else if (modelHeight > modelWidth * 2 && modelHeight > modelLength * 2)
                        {
                            num2 = 0.5;
                        }
                        else
                            num2 = 1;
                    }
                    else if (modelWidth == modelLength && modelWidth >= modelHeight * 1.6)
                        num2 = 2;
                    else if (modelWidth > modelLength * 9 ||
                        (modelWidth > modelLength && modelWidth > modelHeight * 5))
                    {
                        // Very wide, flat footprints get 2 only when height is under half the
                        // width; otherwise the 1.5 default remains.
                        if (modelHeight * 2 < modelWidth)
                            num2 = 2;
                    }
                    else
                    {
                        // Remaining shapes switch to 2 in either of two cases. The first is a
                        // large, moderately tall model. The second is a length greater than width
                        // with a height that reaches half the longer side minus a third of the
                        // height. Example: width 100, length 150, height 60 gives 75 minus 20,
                        // which is 55, and 60 is at least 55, so num2 becomes 2.
                        double maxWidthLength = System.Math.Max(modelLength, modelWidth) / 2;
                        double mlAfterHeightAdjustment = System.Math.Round(maxWidthLength - modelHeight / 3, 0);
                        double averageWidthHeight = (modelWidth + modelLength) / 2;

                        // below is to handle exceptions
                        if (modelHeight > averageWidthHeight / 2 && modelWidth > 200 && modelLength > 300 ||
                            modelLength > modelWidth && modelHeight >= mlAfterHeightAdjustment)
                            num2 = 2;

                    }

                    // The camera's vertical angle scaled by num2, converted to radians.
                    double Fov = System.Math.PI * (cameraVerticalAngle * num2) / 180;
                    // Example: an angle of 20 with num2 at 1.5 gives 30 degrees. A height of 100
                    // then gives 115.47, so the target drops to cy minus 15.
                    double FovDist = modelHeight / System.Math.Cos(Fov);

                    // This only holds when the cosine lies strictly between 0 and 1. A zero angle
                    // product gives a cosine of 1, and then the 12-unit default stays.
                    if (FovDist > modelHeight)
                    {
                        double camVertDiff = System.Math.Round(FovDist - modelHeight, 0);
                        t = new System.Windows.Media.Media3D.Point3D(cx, cy - camVertDiff, cz);
                    }
                }
                else
                {
                    if (modelHeight > modelWidth)
                    {
                        t = new System.Windows.Media.Media3D.Point3D(cx, cy - 5, cz);
                        if (cameraVerticalAngle > 3)
                        {
                            double top = System.Math.Round(cameraVerticalAngle / 4, 0);
                            if (modelHeight > modelWidth * 2)
                                t = new System.Windows.Media.Media3D.Point3D(cx, cy - top + System.Math.Floor(modelHeight / modelWidth), cz);
                            else
                                t = new System.Windows.Media.Media3D.Point3D(cx, cy - top, cz);
                        }
                    }
                    else
                    {
                        if (cameraVerticalAngle > 3)
                        {
                            double sub = 0;

                            if (modelWidth > 130 && modelWidth < 175)
                                sub = cameraVerticalAngle * 1.1;
                            else if (modelWidth > 180 && modelHeight < 170)
                                sub = cameraVerticalAngle * 1;
                            else
                                sub = 5;

                            // adjust sub if window ar > screen ar and vice versa
                            double arAdjust = 0;
                            if (arWindow > arScreen && modelHeight > 150)
                            {
                                double arDelta = System.Math.Round(arWindow - arScreen, 4);
                                if (arDelta > 0 && arDelta < 0.06)
                                    arAdjust = arDelta * 332 * -1;
                                else
                                if (arDelta > 0.06 && arDelta < 0.29)
                                    arAdjust = -1 * arDelta * 90;
                            }
                            else
                            if (arWindow < arScreen && modelHeight > 150)
                            {
                                double arDelta = System.Math.Round(arWindow - arScreen, 4);
                                if (arDelta < -0.50)
                                    arAdjust = arDelta * 90;
                                else
                                    arAdjust = arDelta * 200;
                            }

                            t = new System.Windows.Media.Media3D.Point3D(cx, cy - sub + arAdjust, cz);
                        }
                    }
                }
            }


            // The returned target is either the caller's t or the corrected point built above.
            return (cameraDistance, t);
        }

        /// <summary>
        /// Picks an angle from the height-to-width and length-to-width ratios, then returns half
        /// the 3D diagonal divided by the tangent of half that angle. The viewport arguments do not
        /// affect the result. The tests run in order, so height-to-width ratios from 1 to 1.2 take
        /// the 0.7 to 1.2 branch. Ratios that match no branch, such as 0.3 or below, over 0.38 up
        /// to 0.5, exactly 0.7, or exactly 3, keep 35 degrees.
        /// </summary>
        public double CalculateCameraDistance(double vpWidth, double vpHeight, double objectWidth, double objectLength, double objectHeight)
        {
            double CamDistance = 1000;
            double fov = 35.0;//is the default tiled camera FOV


            double SquareHtoWidth = objectHeight / objectWidth;

            double SquareLtoWidth = objectLength / objectWidth;

            // Inside this range only a square footprint, where length equals width, changes the
            // angle; any other length keeps 35.
            if (SquareHtoWidth > 0.3 && SquareHtoWidth <= 0.38)
            {
                if (SquareLtoWidth == 1)
                    fov = 30.0;
            }
            else
            if (SquareHtoWidth > 0.5 && SquareHtoWidth <= 0.6)
            {
                // A length-to-width ratio of 0.5 to 0.54 gives 34, 0.7 to 0.85 gives 29, and
                // anything else in this height band gives 30.
                if (SquareLtoWidth > 0.5 && SquareLtoWidth < 0.54)
                    fov = 34.0;
                else
                if (SquareLtoWidth > 0.7 && SquareLtoWidth < 0.85)
                    fov = 29.0;
                else
                    fov = 30;
            }
            else

            if (SquareHtoWidth > 0.6 && SquareHtoWidth < 0.7)
            {
                // Length between 1.5 and 2 times the width gives 33; otherwise 30.
                if (SquareLtoWidth > 1.5 && SquareLtoWidth < 2)
                    fov = 33.0;
                else
                    fov = 30.0;
            }
            else

            if (SquareHtoWidth > 0.7 && SquareHtoWidth < 1.2)
            {
                // Reached for height-to-width above 0.7 and below 1.2. A footprint longer than it
                // is wide gives 30; otherwise 25.
                if (SquareLtoWidth > 1)
                    fov = 30.0;
                else
                    fov = 25.0;
            }
            else
            if (SquareHtoWidth > 1 && SquareHtoWidth < 3)
            {
                // Only reached for ratios from 1.2 up to 3, because the band before it catches
                // anything lower.
                if (SquareLtoWidth >= 5)
                    fov = 25;
                else
                    fov = 20.0;
            }
            else if (SquareHtoWidth > 3)
            {
                fov = 19;
            }

            // Factor in the object's overall bounding size .. its diagonal dimension
            // and adjust the distance given the camera's FOV
            double diagonal = System.Math.Sqrt(System.Math.Pow(objectWidth, 2) + System.Math.Pow(objectHeight, 2) + System.Math.Pow(objectLength, 2));
            // Example: a 100 by 100 by 100 model has a ratio of 1 and picks 25 degrees. Its
            // diagonal is 173.2, and 86.6 divided by tan(12.5°), which is 0.2217, gives about
            // 390.6.
            CamDistance = diagonal / 2.0 / System.Math.Tan(fov * System.Math.PI / 360.0);

            return CamDistance;
        }

        /// <summary>
        /// Returns two strings: the distance and the target point, both taken from the viewport's
        /// Extents. The branch depends on whether the model's height reaches the diagonal of its
        /// X-Z footprint. On an exception, the message goes to the console and the array is
        /// returned with whatever had been written, which is two empty strings if the failure came
        /// before any branch ran.
        /// </summary>
        public string[] CalculateCameraZoom(double Width, double Length, double CameraAngle, double RotationAngle)
        {
            string[] cameraDistance = new string[2];
            try
            {
                double distance = 0.0;
                cameraDistance[0] = "";
                cameraDistance[1] = "";
                System.Windows.Media.Media3D.Point3D target;
                // The bounding box location is the minimum corner, and adding the size as a vector
                // gives the opposite corner.
                System.Windows.Media.Media3D.Rect3D bounds = _quavivanViewport3D.Extents;
                System.Windows.Media.Media3D.Point3D min = bounds.Location;
                System.Windows.Media.Media3D.Point3D max = bounds.Location + (System.Windows.Media.Media3D.Vector3D)bounds.Size;
                double xCenter = (min.X + max.X) / 2.0;
                double yCenter = (min.Y + max.Y) / 2.0;
                double zCenter = (min.Z + max.Z) / 2.0;
                System.Windows.Media.Media3D.Point3D center = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter, zCenter);
                //// take width and length to get max
                double Max = Width;
                double Max2 = Length;
                Max = System.Math.Max(Max, Max2);
                double modelHeight = System.Math.Abs((max.Y - min.Y));
                double ActualWidth = System.Math.Max(Max, modelHeight);
                double difZ = System.Math.Abs((max.Z - min.Z));
                double difX = System.Math.Abs((max.X - min.X));
                // Diagonal of the footprint in the X-Z plane, which is compared with the vertical
                // extent.
                double hypotenuse = System.Math.Sqrt((difZ * difZ) + (difX * difX));
                double theta = 0.338638087; //19.4 deg
                double opposite = 0;
                if ((modelHeight >= hypotenuse))//use when height >= width and height >= length
                {
                    // A span fills the angle theta when the distance equals the span divided by
                    // twice the tangent of half of theta. tan(9.7°) is about 0.171, so a height of
                    // 100 gives about 292.5.
                    opposite = modelHeight / (2 * System.Math.Tan(theta / 2));
                    distance = opposite;
                    // ToString uses the current culture, so the decimal separator in both strings
                    // follows the system settings.
                    cameraDistance[0] = distance.ToString();
                    target = center;
                    cameraDistance[1] = target.ToString();
                }
                // Exclusive with the test above. If either value is NaN, neither branch runs and
                // both strings stay empty.
                if ((modelHeight < hypotenuse))
                {
                    if (CameraAngle > 20)
                    {
                        //use when width + length > height or height < width and height < length
                        opposite = hypotenuse / (2 * System.Math.Tan(theta / 2));
                        distance = opposite;
                        cameraDistance[0] = distance.ToString();
                        target = center;
                        cameraDistance[1] = target.ToString();
                    }
                    else
                    {
                        opposite = hypotenuse / (2 * System.Math.Tan(theta / 2));
                        // At 20 degrees or less the distance is shortened by 1.1 times the
                        // diagonal minus the height. Example: a diagonal of 100 and a height of 40
                        // give 292.5 minus 70, which is 222.5.
                        distance = opposite - ((hypotenuse * 1.1) - modelHeight);
                        cameraDistance[0] = distance.ToString();
                        target = center;
                        cameraDistance[1] = target.ToString();
                    }
                }

            }
            catch (System.Exception err)
            {
                // Failures are reported to the console rather than thrown, so callers must handle
                // empty strings.
                System.Console.WriteLine($"{"CalculateCameraZoom"}\n{err.Message}");
            }
            return cameraDistance;
        }


        /// <summary>
        /// Places the camera on a sphere around the box centre, using the viewport's current
        /// distance, pitch (CameraAngle) and yaw (RotationAngle) in degrees, and aims it at the
        /// centre. The cast throws InvalidCastException when the viewport camera is not a
        /// PerspectiveCamera.
        /// </summary>
        public void CenterCameraOnObject(SiteViewport3D viewport, System.Windows.Media.Media3D.Rect3D bounds)
        {
            // Define the camera's distance from the object to be viewed, 
            // its angle, and its direction (in degrees)
            double cameraDistance = viewport.CameraDistance;
            double cameraAngle = viewport.CameraAngle;
            double cameraDirection = viewport.RotationAngle;

            // Define the object's center point
            var objectCenter = new System.Windows.Media.Media3D.Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);

            // Calculate the camera's position and direction given the object's bounding box size
            double theta = cameraDirection * System.Math.PI / 180;
            // Example: a distance of 100, pitch 30 and yaw 90 put the camera 86.6 along X, 50 up,
            // and about 0 along Z from the centre.
            double cameraX = objectCenter.X + cameraDistance * System.Math.Cos(cameraAngle * System.Math.PI / 180) * System.Math.Sin(theta);
            // Y takes the sine of the pitch, while X and Z scale the yaw by the cosine of the
            // pitch. With pitch 0 and yaw 0, the camera sits straight along +Z from the centre.
            double cameraY = objectCenter.Y + cameraDistance * System.Math.Sin(cameraAngle * System.Math.PI / 180);
            double cameraZ = objectCenter.Z + cameraDistance * System.Math.Cos(cameraAngle * System.Math.PI / 180) * System.Math.Cos(theta);
            var cameraPosition = new System.Windows.Media.Media3D.Point3D(cameraX, cameraY, cameraZ);
            var cameraDirectionPoint = objectCenter;

            // Update the viewport's camera            
            var camera = (System.Windows.Media.Media3D.PerspectiveCamera)viewport.Camera;
            camera.Position = cameraPosition;
            // The look vector runs from the new position to the centre, and its length equals the
            // camera distance.
            camera.LookDirection = cameraDirectionPoint - cameraPosition;
            camera.UpDirection = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);

        }


        /// <summary>
        /// Fits the tab's viewport camera to the model extents and writes CameraDistance and Target
        /// back to it. The field of view is chosen from the viewport's shape, and the model box is
        /// padded before the distance is taken. It also sets the orthographic width when the tab's
        /// camera is orthographic, optionally draws the target and box, and sends a snapshot to the
        /// console logger. A nonzero camWidth is applied as given, and only in the orthographic
        /// case.
        /// </summary>
        public void ZoomToExtents3D(DesignTab dt, bool DrawBounds, double camWidth)
        {
            var vp = dt._quavivanViewport3D;
            // Counting from a zeroed counter, SaidIt is false on calls 1, 3, 5 and so on, and true
            // on every second call. Developer output below appears only while SaidIt is false.
            ZoomedTimes++;
            if (ZoomedTimes == 2)
            {
                SaidIt = true;
                ZoomedTimes = 0;
            }
            else
            {
                SaidIt = false;
            }

            // A NaN camera angle means the viewport state is unusable, so the first saved view is
            // restored before measuring. This needs ViewList to hold at least one entry.
            if (double.IsNaN(vp.CameraAngle))
            {
                var savedView = dt.ViewList[0];
                dt._quavivanViewport3D.Target = savedView.Target;
                dt._quavivanViewport3D.CameraPosition = savedView.CameraPosition;
                dt._quavivanViewport3D.CameraDistance = savedView.CameraDistance;
                dt._quavivanViewport3D.CameraAngle = savedView.CameraAngle;
                dt._quavivanViewport3D.RotationAngle = savedView.RotationAngle;
            }

            // True for a perspective camera; only then is the target offset applied below.
            var cameraType = vp.CameraType == Data_Structures.ViewInformation.CameraEnum.Perspective;
            var RectModels = vp.ExtentsModels;
            var Rect = vp.Extents;
            var RectWithGround = vp.ExtentsWithGround;
            var min = RectModels.Location;
            var max = RectModels.Location + (System.Windows.Media.Media3D.Vector3D)RectModels.Size;
            var size = PlayDesigner.Utilities.Utilities.Get3DDistanceFrom(min, max);
            var xCenter = (min.X + max.X) / 2.0;
            var yCenter = (min.Y + max.Y) / 2.0;
            var zCenter = (min.Z + max.Z) / 2.0;
            var difZ = System.Math.Abs((max.Z - min.Z));
            var difX = System.Math.Abs((max.X - min.X));
            var difY = System.Math.Abs((max.Y - min.Y));
            var center = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter, zCenter);
            // use Extents to get distance
            // USE Models (no light or ground)
            var iWidth = System.Math.Round(RectModels.SizeX, 0);//x
            var iLength = System.Math.Round(RectModels.SizeZ, 0);//z
            var iHeight = System.Math.Round(RectModels.SizeY + vp.ExtentsModelsCorrection, 0);//y
            var ModelWidth = iWidth;
            var ModelLength = iLength;
            var ModelHeight = iHeight;
            // Window size and ratio are used only in the logged snapshot at the end.
            double MainWindowWidth = System.Math.Round(_MainWindow.ActualWidth, 0);
            double MainWindowHeight = System.Math.Round(_MainWindow.ActualHeight, 0);
            double arWindow = System.Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);
            //  get display data
            var activeDisp = GetDisplayData(this);

            // Correct cropping from height
            var HWindowAdj = vp.ActualWidth + 5.0;
            var WWindowAdj = vp.ActualHeight;
            // Model height over width, used to scale the model's height to the viewport width
            // below.
            double WidthHeightRatio = (iHeight) / (iWidth);
            double HWWindowAdjRatio = WWindowAdj / HWindowAdj;


            // The box centre is the target unless the perspective offset below moves it.
            vp.Target = center;
            var mTarget = center;

            var cameraRotation = vp.CameraAngle;
            // The rounded camera angle feeds the diagonal adjustment and the size of the target
            // offset.
            var deg = System.Math.Round(cameraRotation, 0);
            var CameraRotationRadians = System.Math.PI * deg / 180 * 2;

            var New_WorkingCameraSettingsOnly = false;

            if (New_WorkingCameraSettingsOnly)
            {
                var Distance = CalculateCameraDistance(HWindowAdj, WWindowAdj, iWidth, iLength, iHeight);
            }
            else
            {
                // old method
                var camDistance = 1000.0;
                // The tests below are separate ifs in falling ratio order, so where ranges meet, a
                // later match overwrites an earlier one. For example, a ratio of 0.125 matches the
                // 0.12 to 0.24 test and then the below-0.13 test, and ends at 8. num2 always
                // mirrors num1 and is the angle used for the distance.
                var num1 = 35.0;//is the default tiled camera FOV
                var num2 = num1;

                // Viewport height over padded width, rounded to two places. For example, 450 over
                // 805 gives 0.56, which selects 32 or 35 degrees below.
                var arView = System.Math.Round(WWindowAdj / HWindowAdj, 2);
                if (arView > 0.6)
                {
                    num1 = 45;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.42, 0.6))
                {
                    // Within this band, a box centre lower than the model's Z depth picks the
                    // slightly narrower 32 degrees.
                    if (yCenter < RectModels.SizeZ)
                        num1 = 32;
                    else
                        num1 = 35;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.32, 0.42))
                {
                    num1 = 27;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.30, 0.32))
                {
                    num1 = 26;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.29, 0.30))
                {
                    num1 = 24;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.28, 0.29))
                {
                    num1 = 20;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.27, 0.28))
                {
                    num1 = 20;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.24, 0.27))
                {
                    num1 = 15;
                    num2 = num1;
                }
                if (Utilities.Utilities.IsBetween(arView, 0.12, 0.24))
                {
                    num1 = 10;
                    num2 = num1;
                }
                if (arView < 0.13)
                {
                    num1 = 8;
                    num2 = num1;
                }

                // Passing zero as the third value makes GCD return the second, so only width and
                // height are reduced. Example: 805 by 450 has a GCD of 5 and gives 161:90:0. These
                // ratios feed the target test and the developer output.
                var reducedDimensions = ReduceDimensions(HWindowAdj, WWindowAdj, 0, false);

                // Correct cropping from height
                var VP_Width_reduced = reducedDimensions.w;
                var VP_Height_reduced = reducedDimensions.l;

                // Example: a 120 by 80 by 60 model has a GCD of 20 and gives 6:4:3.
                var reducedDimensionsModel = ReduceDimensions(iWidth, iLength, iHeight, false);
                var mW_reduced = reducedDimensionsModel.w;
                var mL_reduced = reducedDimensionsModel.l;
                var mH_reduced = reducedDimensionsModel.h;

                // vs modelDiag
                var modelDiag_reduced = AdjustDiagonal(iWidth, iHeight, iLength, deg);
                // vs viewDiag
                var viewDiag = System.Math.Sqrt(System.Math.Pow(HWindowAdj, 2) + System.Math.Pow(WWindowAdj, 2) + System.Math.Pow(System.Math.Min(HWindowAdj, WWindowAdj), 2));
                string maxed = string.Empty;

                // The model's height expressed at the viewport's width scale. A width of 805 with
                // a 120-wide, 60-tall model gives 402.5.
                var num3_mW = HWindowAdj * WidthHeightRatio; // multiplied by width / height ratio
                var modelW_modelH = iWidth / iHeight;
                var mH_Balanced = System.Math.Round(num3_mW * modelW_modelH, 0);
                var mW_Balanced = System.Math.Round(HWindowAdj, 0) - System.Math.Round(mH_Balanced, 0);
                var mH_Delta = System.Math.Round(WWindowAdj - num3_mW, 3);

                // True when the viewport height exceeds that scaled height by at least 20. In the
                // example, 450 is at least 422.5, so no extra padding comes from the next step.
                var mH_isLarger = WWindowAdj >= (num3_mW + 20);
                var mH_compensateHeight = WWindowAdj - num3_mW;
                // Padding starts from the longer footprint side, so both footprint sides are
                // treated as at least that long.
                var mH_mW_Balanced = System.Math.Max(iWidth, iLength);
                var mH_mW_DynamicBalance = 0.0;

                if (!mH_isLarger)
                {
                    // When the viewport height is tight, padding of ten times the fill fraction is
                    // added, rounded up. For example, 440 over 450 gives 9.78, which becomes 10.
                    mH_mW_DynamicBalance = System.Math.Ceiling(num3_mW / WWindowAdj * 10.0);
                }

                // That padding only survives for square footprints.
                if (iWidth != iLength)
                    mH_mW_DynamicBalance = 0;

                // For models taller than their longer footprint side, this replaces any earlier
                // padding with the excess height plus 5. For example, 50 by 50 by 120 gives 75.
                if (iHeight > mH_mW_Balanced)
                    mH_mW_DynamicBalance = iHeight - mH_mW_Balanced + 5;

                ModelWidth = mH_mW_Balanced + mH_mW_DynamicBalance;

                // The padded box starts with a square footprint.
                ModelLength = ModelWidth;

                // A length raised by more than 43 is pulled back halfway. For example, width 200
                // and length 100 first give 200, and then 150. A raise of 43 or less is kept in
                // full.
                if (ModelLength > iLength)
                {
                    var diff_wHeight_lengh = ModelLength - iLength;
                    if (diff_wHeight_lengh > 43)
                    {
                        ModelLength = iLength + (diff_wHeight_lengh / 2);
                    }
                }

                // Adds 15 to the height when the length was padded or the model is longer than it
                // is wide, and this is what later allows the larger target offset.
                ModelHeight = (iLength < ModelLength || iLength > iWidth) ? iHeight + 15 : iHeight;
                if (PlayDesigner.Data_Structures.PDU.Instance.Dev && !SaidIt)
                {
                    var speechOK = false;
                    if (speechOK)
                    {
                        Utilities.SpeechFunctions.Speech.Say($"{System.Math.Ceiling(mH_mW_DynamicBalance)}", 1);
                    }
                }

                // ModelDiagonal = Model Diagonal
                modelDiag_reduced = AdjustDiagonal(ModelWidth, ModelHeight, ModelLength, deg);
                double halfModelDiagonal = System.Math.Round(modelDiag_reduced / 2, 2);

                // display data
                var fovPI = System.Math.Round(num2 * System.Math.PI, 2);
                var degreePI = System.Math.Round(fovPI / 360, 2);
                var tan = System.Math.Round(System.Math.Tan(degreePI), 2);
                var tanDiv = System.Math.Round(halfModelDiagonal / tan, 2);
                camDistance = System.Math.Round(tanDiv, 0);

                // Developer trace, limited to calls where SaidIt is false.
                if (PlayDesigner.Data_Structures.PDU.Instance.Dev && !SaidIt)
                {
                    System.Console.WriteLine("----------------------------------");
                    System.Console.WriteLine($"Model Dims: {iWidth}x" +
                            $"{iLength}x" +
                            $"{iHeight} ({mW_reduced}:" +
                            $"{mL_reduced}:" +
                            $"{mH_reduced})\n" +
                            $"V/P Dims: {System.Math.Round(HWindowAdj, 0)}x{System.Math.Round(WWindowAdj, 0)} ({VP_Width_reduced}:" +
                            $"{VP_Height_reduced})\nModelDiagonal = {modelDiag_reduced}\n" +
                            $"halfModelDiagonal = {halfModelDiagonal}\n" +
                            $"VP Diagonal = {viewDiag}\n" +
                            $"fov = {num2} (fovPI {fovPI})\n" +
                            $"VP Aspect Ratio = {arView}\n" +
                            $"degreePI = {degreePI}\n" +
                            $"Tangent of degreePI = {tan}\n" +
                            $"Half Tangent / Tan of degreePI = {tanDiv}\n" +
                            $"Camera Distance = {camDistance}\n" +
                            $"Delta Distance = {size}");
                }
                if (cameraType)
                {
                    // The base target drop is half the rounded camera angle. For example, 30
                    // degrees gives 15.
                    var average = deg / 2;
                    // Models with every side 20 or less, or with a length of 3 or less, keep the
                    // box centre as target.
                    var allowTargetModification = (iWidth > 20 || iLength > 20 || iHeight > 20) && iLength > 3;
                    if (allowTargetModification)
                    {
                        // True when the padded height was raised, so the model is lowered by the
                        // full half-angle.
                        if (iHeight < ModelHeight)
                        {
                            var smallOffset = average;
                            // The drop is cancelled when the reduced model height exceeds the
                            // reduced viewport height by 21 to 39, or trails it by 2 to 4.
                            if (VP_Height_reduced < mH_reduced && mH_reduced - VP_Height_reduced > 20 && mH_reduced - VP_Height_reduced < 40 ||
                                VP_Height_reduced > mH_reduced && VP_Height_reduced - mH_reduced > 1 && VP_Height_reduced - mH_reduced < 5)
                            {
                                smallOffset = 0;
                            }

                            mTarget = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter - smallOffset, zCenter);
                        }
                        else
                        {
                            // Unpadded heights drop by a quarter of the angle. For example, 30
                            // degrees gives 7.5.
                            mTarget = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter - average / 2, zCenter);
                        }
                    }
                }
                // A fixed margin of 60 is added on top of the fitted distance.
                vp.CameraDistance = camDistance + 60;
                vp.Target = mTarget;

            }


            if (New_WorkingCameraSettingsOnly && cameraType)
            {
                var activeDiag = System.Math.Round(activeDisp.Resolution.X / activeDisp.Resolution.Y, 4);
                var activeDiagReversed = System.Math.Round(activeDisp.Resolution.Y / activeDisp.Resolution.X, 4);


                var arScreenActual = System.Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);
                var arWindowActual = System.Math.Round(_MainWindow.ActualHeight / _MainWindow.ActualWidth, 4);

                mTarget = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter - 12.0, zCenter);

                if (iHeight > iWidth)
                {
                    mTarget = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter - 5, zCenter);
                    if (vp.CameraAngle > 3)
                    {
                        double subModelAngle = System.Math.Round(vp.CameraAngle / 4, 0);
                        mTarget = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter - subModelAngle, zCenter);
                    }
                }
                else
                {
                    if (vp.CameraAngle > 3)
                    {
                        double subModelAngle = 0;

                        if (iWidth > 130 && iWidth < 175)
                            subModelAngle = vp.CameraAngle * 1.1;
                        else if (iWidth > 180 && iHeight < 170)
                            subModelAngle = vp.CameraAngle * 1;
                        else
                            subModelAngle = 5;

                        // adjust sub if window ar > screen ar and vice versa
                        double arWindowProfile = 0;
                        if (arScreenActual > activeDiag && iHeight > 150)
                        {
                            double arDelta = System.Math.Round(arScreenActual - activeDiag, 4);
                            if (arDelta > 0 && arDelta < 0.06)
                                arWindowProfile = arDelta * 332 * -1;
                            else
                            if (arDelta > 0.06 && arDelta < 0.29)
                                arWindowProfile = -1 * arDelta * 90;
                        }
                        else
                        if (arScreenActual < activeDiag && iHeight > 150)
                        {
                            double arDelta = System.Math.Round(arScreenActual - activeDiag, 4);
                            if (arDelta < -0.50)
                                arWindowProfile = arDelta * 90;
                            else
                                arWindowProfile = arDelta * 200;
                        }

                        mTarget = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter - subModelAngle + arWindowProfile, zCenter);
                    }
                }

                vp.Target = mTarget;

            }

            // The orthographic check reads the tab's ViewPort3d setting, while the width is
            // written to the viewport held in vp.
            if (dt.ViewPort3d.CameraType == Data_Structures.ViewInformation.CameraEnum.Orthographic)
            {
                if (camWidth != 0)
                {
                    vp.CameraWidth = camWidth;
                }
                else
                {
                    // Without a supplied width, it is derived from the camera distance just set,
                    // plus a base of 200, or 100 for models whose largest side is under 100.
                    var reference = vp.ExtentsModels;
                    var Width = System.Math.Round(reference.SizeX, 0);
                    var Length = System.Math.Round(reference.SizeZ, 0);
                    var Height = System.Math.Round(reference.SizeY, 0);
                    var Max = Width;
                    if (Length > Max)
                        Max = Length;
                    if (Height > Max)
                        Max = Height;

                    var cameraWidth = 200.0;

                    if (Max < 100)
                        cameraWidth = 100;

                    // Example: a distance of 900 with a largest side of 150 gives 450 plus 200,
                    // which is 650.
                    vp.CameraWidth = System.Math.Round(vp.CameraDistance / 2 + cameraWidth, 0);

                    // Widths over 1000 get another 100. For example, a distance of 1700 gives 1050
                    // and then 1150.
                    if (vp.CameraWidth > 1000)
                    {
                        vp.CameraWidth = vp.CameraWidth + 100;
                    }
                }
            }

            // Runs on every call, before the optional drawing.
            vp.DeleteTempLines();
            if (DrawBounds)
            {
                // The crosshairs mark the final target, including any offset applied above.
                vp.DrawTargetCrosshairs(vp.Target, System.Windows.Media.Colors.Purple);

                // When padding changed the box, an orange box is drawn at the padded size around
                // the same centre. Otherwise the real extents are drawn in gray.
                if (iWidth != ModelWidth || iLength != ModelLength || iHeight != ModelHeight)
                {
                    // Rect3D is a value type, so resizing this copy leaves the extents themselves
                    // unchanged.
                    var bounds = RectModels;
                    bounds.SizeX = ModelWidth;
                    // Each axis moves its origin back by half its growth to keep the centre. A
                    // width going from 120 to 150 moves X by minus 15.
                    bounds.X -= (ModelWidth - iWidth) / 2;
                    bounds.SizeZ = ModelLength;
                    bounds.Z -= (ModelLength - RectModels.SizeZ) / 2;
                    bounds.SizeY = ModelHeight;
                    bounds.Y -= (ModelHeight - iHeight) / 2;
                    vp.DrawBounds(bounds, System.Windows.Media.Colors.Orange);
                }
                else
                    vp.DrawBounds(RectModels, System.Windows.Media.Colors.Gray);
            }


            // Update Data for temp console log
            var pt = new PlayDesigner.Data_Structures.DataViewPort3D();
            pt.modelWidth = iWidth;
            pt.modelHeight = iHeight;
            pt.mW = MainWindowWidth;
            pt.mH = MainWindowHeight;
            pt.mCoeffecient = arWindow;
            pt.ZDistance = difY;
            pt.r = 0;
            pt.g = 0;
            pt.ad = 0;
            pt.ViewportRotationAngle = vp.RotationAngle;
            pt.CameraPosition = vp.CameraPosition;

            pt.CameraWidth = vp.CameraWidth;
            pt.Target = vp.Target;
            pt.Center = center;
            pt.CameraDistance = vp.CameraDistance;
            pt.CameraAngle = vp.CameraAngle;
            pt.ViewportWidth = vp.Width;
            pt.ViewportHeight = vp.Height;
            UpdateViewDataToConsole(pt, this, "ZoomToExtents3D", false);

        }

        /// <summary>
        /// Returns the 3D diagonal with the height divided by the cosine of the camera angle.
        /// Example: 100, 50 and 80 at 60 degrees raise the height to 100 and give about 162.5. Near
        /// 90 degrees the cosine nears zero and the result grows without bound. If anything throws,
        /// the larger footprint side is returned instead.
        /// </summary>
        static double AdjustDiagonal(double modelWidth, double modelHeight, double modelLength, double cameraAngleDegrees)
        {
            try
            {
                // calculate the camera angle in radians
                double angleBetweenRadians = (System.Math.PI * cameraAngleDegrees) / 180;
                double newSize1 = modelWidth;

                // adjust the size of the model to fit within the camera's view plane
                double newSize2 = modelHeight / System.Math.Cos(angleBetweenRadians);
                double newSize3 = modelLength;

                var diagonal = System.Math.Sqrt(System.Math.Pow(newSize1, 2) + System.Math.Pow(newSize2, 2) + System.Math.Pow(newSize3, 2));
                return diagonal;
            }
            catch
            {
                return System.Math.Max(modelWidth, modelLength);
            }
        }

        /// <summary>
        /// Rounds each value to an int and divides by their common GCD, giving the smallest
        /// whole-number ratio. Convert.ToInt32 rounds halves to the nearest even number and throws
        /// for NaN or out-of-range values. All three values rounding to zero makes the GCD zero and
        /// the division throw. Any failure returns (0, 0, 0).
        /// </summary>
        static (int w, int l, int h) ReduceDimensions(double w, double l, double h, bool reduce)
        {
            try
            {
                var WW = System.Convert.ToInt32(w);
                var LL = System.Convert.ToInt32(l);
                var HH = System.Convert.ToInt32(h);
                var gcdValue = GCD(WW, GCD(LL, HH));
                int reducedW = WW / gcdValue;
                int reducedL = LL / gcdValue;
                int reducedH = HH / gcdValue;

                if (reduce && reducedW > 99 || reducedL > 99 || reducedH > 99)
                {
                    // Shrinks every part by the same integer factor so the largest drops to 99 or
                    // below. For example, 257 gives a factor of 3 and becomes 85, and 108 becomes
                    // 36.
                    int scaleFactor = System.Math.Max(System.Math.Max(reducedW, reducedL), reducedH) / 99 + 1;
                    reducedW /= scaleFactor;
                    reducedL /= scaleFactor;
                    reducedH /= scaleFactor;
                }
                return (reducedW, reducedL, reducedH);
            }
            catch
            {
                return (0, 0, 0);
            }

        }

        // helper method to calculate greatest common divisor (GCD)
        static int GCD(int a, int b)
        {
            // Euclid's algorithm. For example, GCD(12, 18) passes through (18, 12) and (12, 6)
            // before returning 6. A second argument of zero returns the first unchanged.
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }



        // FOV calc methods

        static double CalculateHorizontalFOV(double viewportWidth, double viewportHeight)
        {
            // Angle in radians subtended by the width when the eye sits one viewport height away.
            // For example, 800 by 600 gives about 1.18, or 67.4 degrees.
            return 2 * System.Math.Atan(viewportWidth / (2 * viewportHeight));
        }

        static double CalculateVerticalFOV(double viewportWidth, double viewportHeight)
        {
            // Same formula with the axes swapped, so the eye is one viewport width away.
            return 2 * System.Math.Atan(viewportHeight / (2 * viewportWidth));
        }

        static double CalculateDiagonalFOV(double viewportWidth, double viewportHeight)
        {
            double hFOV = CalculateHorizontalFOV(viewportWidth, viewportHeight);
            double vFOV = CalculateVerticalFOV(viewportWidth, viewportHeight);
            // Combines the two angles as the root of the sum of their squares.
            return System.Math.Sqrt(System.Math.Pow(hFOV, 2) + System.Math.Pow(vFOV, 2));
        }

        /// <summary>
        /// The field of view is in radians. The three-argument signature separates this static
        /// overload from the five-argument instance method. Example: π/2 with a 100 by 100 model
        /// gives 50 over tan(π/4), divided by sin(π/4), which is about 70.7.
        /// </summary>
        static double CalculateCameraDistance(double desiredFOV, double modelWidth, double modelHeight)
        {
            double halfModelWidth = modelWidth / 2;
            double halfModelHeight = modelHeight / 2;
            double cameraDistance = (halfModelWidth / System.Math.Tan(desiredFOV / 2)) / System.Math.Sin(System.Math.Atan(halfModelHeight / halfModelWidth));
            return cameraDistance;
        }



        /// <summary>
        /// Sets the viewport's CameraDistance and Target directly from the full Extents. The width
        /// it fits is blended between the two footprint sides according to RotationAngle. That
        /// width is compared with the model height, the matching distance is scaled by the
        /// viewport's width-to-height ratio, and the target is lowered for higher centres.
        /// Exceptions are written to the console.
        /// </summary>
        public void ZoomToExtents3DForScreen()
        {
            try
            {

                var RectModels = _quavivanViewport3D.Extents;
                var min = RectModels.Location;
                var max = RectModels.Location + (System.Windows.Media.Media3D.Vector3D)RectModels.Size;
                var xCenter = (min.X + max.X) / 2.0;
                var yCenter = (min.Y + max.Y) / 2.0;
                var zCenter = (min.Z + max.Z) / 2.0;
                var modelHeight = System.Math.Abs((max.Y - min.Y));
                var center = new System.Windows.Media.Media3D.Point3D(xCenter, yCenter, zCenter);
                //get distance
                var difZ = System.Math.Abs((max.Z - min.Z));
                var difX = System.Math.Abs((max.X - min.X));
                var Max = 0.0;
                var Min = 0.0;
                var DiagSet = false;
                var ActualWidth = 0.0;
                // DiagSet is true when the X extent is at least the Z extent.
                if (difZ > difX)
                {
                    Max = difZ;
                    Min = difX;
                    DiagSet = false;
                }
                else
                {
                    Max = difX;
                    Min = difZ;
                    DiagSet = true;
                }
                // One step of the blend. Eighteen steps cover the gap between the two sides.
                var Sqr = System.Math.Round((Max - Min) / 18, 2);
                // The step count is 18 at rotation 0 or ±180 and 0 at ±90. Rotations beyond ±180
                // leave ActualWidth at 0.
                var _Rotation = System.Math.Abs(90.0 - System.Math.Abs(_quavivanViewport3D.RotationAngle)) / 5;
                if (DiagSet == true)
                {
                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        ActualWidth = System.Math.Round(Min + (_Rotation * Sqr), 2);
                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        ActualWidth = System.Math.Round(Min + (_Rotation * Sqr), 2);
                }
                else
                {
                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        ActualWidth = System.Math.Round(Max - (_Rotation * Sqr), 2);
                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        ActualWidth = System.Math.Round(Max - (_Rotation * Sqr), 2);
                }
                double Theta = 0.338638087; //19.4 deg
                var opposite = _quavivanViewport3D.CameraDistance;
                var Height = _quavivanViewport3D.Height;
                var Width = System.Math.Round(_quavivanViewport3D.Width, 0);
                var Height1 = System.Math.Round(_quavivanViewport3D.Height, 0);
                // Half the viewport's width-to-height ratio plus 0.1. For example, 1600 by 900
                // gives 0.99.
                var Ratio = System.Math.Round(Width / Height1 / 2 + 0.1, 2);
                if (modelHeight >= ActualWidth) //use when height >= width and height >= length
                {
                    // Same fit as in CalculateCameraZoom, with a fixed angle of about 19.4
                    // degrees, scaled by Ratio and rounded.
                    opposite = modelHeight / (2 * System.Math.Tan(Theta / 2));
                    _quavivanViewport3D.CameraDistance = System.Math.Round(opposite * Ratio);
                    // Center is a local copy, so lowering Y changes only the target set next.
                    // Centres from 40 to 50 drop 5, and centres above 70 drop 10; values from 50
                    // to 70 are unchanged.
                    if (center.Y > 40 && center.Y <= 50)
                        center.Y -= 5;
                    else if (center.Y > 70)
                        center.Y -= 10;
                    _quavivanViewport3D.Target = center;
                }
                else if ((modelHeight < ActualWidth))
                {
                    if (_quavivanViewport3D.CameraAngle > 20)
                    {
                        //use when width + length > height or height < width and height < length
                        opposite = ActualWidth / (2 * System.Math.Tan(Theta / 2));
                        // Steep views shorten the distance by how much wider than tall the model
                        // appears.
                        _quavivanViewport3D.CameraDistance = System.Math.Round((opposite - (ActualWidth - modelHeight)) * Ratio);
                        if (center.Y > 40 && center.Y <= 50)
                            center.Y -= 5;
                        else if (center.Y > 70)
                            center.Y -= 10;
                        _quavivanViewport3D.Target = center;
                    }
                    else
                    {
                        opposite = ActualWidth / (2 * System.Math.Tan(Theta / 2));
                        // Shallow views subtract 1.1 times the width minus the height instead,
                        // which brings the camera closer.
                        _quavivanViewport3D.CameraDistance = System.Math.Round((opposite - ((ActualWidth * 1.1) - modelHeight)) * Ratio);
                        if (center.Y > 40 && center.Y <= 50)
                            center.Y -= 5;
                        else if (center.Y > 70)
                            center.Y -= 10;
                        _quavivanViewport3D.Target = center;
                    }
                }

            }
            catch (System.Exception err)
            {
                System.Console.WriteLine($"{"ZoomToExtents3DForScreen"}\n{err.Message}");
            }
        }


    }


 }
