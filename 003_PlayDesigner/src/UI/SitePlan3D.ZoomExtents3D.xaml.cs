/*
 * Fits the 3D site-plan camera to the scene's bounding box. It reads the box from
 * SitePlanViewport3D and the viewport's RotationAngle and CameraAngle, then writes a new
 * CameraDistance and Target back to the same control. ZoomToExtents3D2 also shifts the target
 * according to the main window's shape and ends by calling UpdateInformation. ZoomToExtents3D1
 * applies the same distance rule with a different G formula, field of view and target offset.
 * CalcCameraDistance computes a distance from the dimensions it is given and changes no viewport
 * state. A text-changed handler rejects characters other than digits, '.' and '-'.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PDE = PlayDesigner.Extensions;
using PDMf = PlayDesigner.MathFunctions;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PlayDesigner.ThirdParties;


using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using PlayDesigner.UI;
using PlayRoomDesigner.UI;
using System.Windows.Threading;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region Event Listeners
        #region Site Plan 3D Viewport
        /// <summary>
        /// Uses ExtentsWithGround, so the ground counts toward the box. Dimensions are truncated to
        /// whole units before they are compared, and every computed value is written to the console
        /// before UpdateInformation runs.
        /// </summary>
        private void ZoomToExtents3D2()      
        {
            // Obtain the rectangle of the zoom extents
            Rect3D rect = SitePlanViewport3D.ExtentsWithGround;

            // Calculate the position of the camera
            Point3D position = rect.Location;
            // Adding the size to the location gives the opposite corner, so the three midpoints
            // below are the centre of the box.
            Point3D point2 = rect.Location + (Vector3D)rect.Size;

            double midX = (position.X + point2.X) / 2;
            double midY = (position.Y + point2.Y) / 2;
            double midZ = (position.Z + point2.Z) / 2;

            //Target y Details
            double baseY = Math.Abs(point2.Y - position.Y);
            Point3D newTargetY = new Point3D(midX, midY - 8, midZ);

            // Length is the extent along Z and width the extent along X; baseY above is the
            // vertical extent along Y that the distance formula fits.
            double lengthStructure = Math.Abs(point2.Z - position.Z);
            double widthStructure = Math.Abs(point2.X - position.X);

            bool isVertical = false;

            double maxLengthOrWidth = 0;
            double minLengthOrWidth = 0;
            double baseYAdj = 0;
            double G = 0;


            //Compare Length and Width
            if (Math.Truncate(lengthStructure) > Math.Truncate(widthStructure))
            {
                maxLengthOrWidth = Math.Truncate(lengthStructure);
                minLengthOrWidth = Math.Truncate(widthStructure);
                isVertical = false;
            }
            else if (Math.Truncate(widthStructure) >= Math.Truncate(lengthStructure))
            {
                maxLengthOrWidth = Math.Truncate(widthStructure);
                minLengthOrWidth = Math.Truncate(lengthStructure);
                isVertical = true;
            }

            // Calculate Difference between Max and Min
            double DiffLengthOrWidth = Math.Round((maxLengthOrWidth - minLengthOrWidth) / 18, 2);


            // baseYAdj is 0 at a rotation of ±90° and 18 at 0° or ±180°. Because DiffLengthOrWidth
            // is (max − min)/18, G below runs from about min at 0° (max − 18 × (max − min)/18) up
            // to max at 90°. Example: max 60, min 24 gives a diff of 2, so G is 24 at 0° and 60 at
            // 90°.
            baseYAdj = Math.Abs(90 - Math.Abs(SitePlanViewport3D.RotationAngle)) / 5;


            //Calculate G
            if (SitePlanViewport3D.RotationAngle >= 0 && SitePlanViewport3D.RotationAngle <= 180)
            {
                G = Math.Round(maxLengthOrWidth - (baseYAdj * DiffLengthOrWidth), 2);
            }
            // The two ranges share one formula. If RotationAngle is outside −180..180, neither
            // branch runs, G stays 0, and the baseY >= G branch below is taken.
            if (SitePlanViewport3D.RotationAngle < 0 && SitePlanViewport3D.RotationAngle >= -180)
            {
                G = Math.Round(maxLengthOrWidth - (baseYAdj * DiffLengthOrWidth), 2);
            }

            double widerThanTallCorrection = 0;
            string orientation = "?";

            // The difference between the truncated sizes, in whole units, picks the target
            // correction below.
            double widerThanTallOffset = (maxLengthOrWidth - minLengthOrWidth);


            if (isVertical)
            {
                // The correction applies only when the main window's width/height ratio is below
                // 1.86 or the window is maximized; otherwise it stays 0. The table maps an offset
                // of 0 to −4, (0,19] to −8, (19,87] to −15 and anything above 87 to −38. Example:
                // 50 × 20 gives an offset of 30 and a correction of −15.
                if (((double)_MainWindow.Width / (double)_MainWindow.Height) < 1.86 || _MainWindow.WindowState == WindowState.Maximized)
                {
                    if (widerThanTallOffset == 0) { widerThanTallCorrection = -4; }
                    else if (widerThanTallOffset > 0 && widerThanTallOffset <= 19) { widerThanTallCorrection = -8; }
                    else if (widerThanTallOffset > 0 && widerThanTallOffset > 19 && widerThanTallOffset <= 43) { widerThanTallCorrection = -15; }
                    else if (widerThanTallOffset > 0 && widerThanTallOffset <= 87) { widerThanTallCorrection = -15; }
                    else { widerThanTallCorrection = -38; }
                }

                orientation = "Wider than Tall";
            }
            else if (!isVertical)
            {
                // This is the same table as the isVertical case except that offsets in (43,87] get
                // −20 instead of −15.
                if (((double)_MainWindow.Width / (double)_MainWindow.Height) < 1.86 || _MainWindow.WindowState == WindowState.Maximized)
                {
                    if (widerThanTallOffset == 0) { widerThanTallCorrection = -4; }
                    else if (widerThanTallOffset > 0 && widerThanTallOffset <= 19) { widerThanTallCorrection = -8; }
                    else if (widerThanTallOffset > 0 && widerThanTallOffset > 19 && widerThanTallOffset <= 43) { widerThanTallCorrection = -15; }
                    else if (widerThanTallOffset > 0 && widerThanTallOffset <= 87) { widerThanTallCorrection = -20; }
                    else { widerThanTallCorrection = -38; }
                }

                orientation = "Taller than Wide";
            }
            // The correction is never positive, so the target is the box centre lowered along Y by
            // that amount.
            newTargetY = new Point3D(midX, midY + widerThanTallCorrection, midZ);
            double CameraDistance = SitePlanViewport3D.CameraDistance;

            // With a FOV of 0.3 rad, 2·tan(0.15) ≈ 0.302, so each distance below is about 3.31 ×
            // the size being fitted. Example: baseY 30 gives 99.2, which rounds to 99.
            double FOV = 0.3;
            //             Distance = CenterY / [2 * tan(FOV / 2)]

            try
            {
                // If it's possible to see the entire structure with the
                // current camera distance and FOV
                if (baseY >= G)
                {
                    // When the vertical extent is at least G, the camera distance is fitted to the
                    // height alone.
                    CameraDistance = (baseY / (2 * Math.Tan(FOV / 2)));
                    SitePlanViewport3D.CameraDistance = Math.Round(CameraDistance);
                    SitePlanViewport3D.Target = newTargetY;
                }
                // Else use trigonometry and zoom out as far as necessary.
                else if (baseY < G)
                {
                    if (SitePlanViewport3D.CameraAngle > 20)
                    {
                        CameraDistance = (G / (2 * Math.Tan(FOV / 2)));
                        // Fits G, then pulls the camera in by the gap G − baseY. Example: G 40 and
                        // baseY 30 give 132.3 − 10, which rounds to 122.
                        SitePlanViewport3D.CameraDistance = Math.Round(CameraDistance - (G - baseY));
                        SitePlanViewport3D.Target = newTargetY;
                    }
                    else
                    {
                        CameraDistance = (G / (2 * Math.Tan(FOV / 2)));
                        // At camera angles of 20° or less, the gap is taken against 1.1 × G. With
                        // the same numbers: 132.3 − (44 − 30) = 118.3, which rounds to 118.
                        SitePlanViewport3D.CameraDistance = Math.Round(CameraDistance - ((G * 1.1) - baseY));
                        SitePlanViewport3D.Target = newTargetY;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Execution continues to the diagnostics and
                // UpdateInformation with whatever camera values were already assigned.
                Console.WriteLine(ex.Message);
            }


            // The logged CameraDistance is the unrounded local value, not the rounded one stored
            // on the viewport.
            Console.WriteLine(string.Format($"Site Plan 3D"));
            Console.WriteLine(string.Format($"- - - - - - - - - - - - - - - - - - - - - - "));
            Console.WriteLine(string.Format($"MainWindow\tWidth[{_MainWindow.Width}], Height[{_MainWindow.Height}], Ratio[{((double)_MainWindow.Width / (double)_MainWindow.Height)}]"));
            Console.WriteLine(string.Format($"Structure\tWidth[{Math.Truncate(widthStructure)}], Height[{Math.Truncate(lengthStructure)}]"));
            Console.WriteLine(string.Format($"Center[{Math.Round(newTargetY.X, 2)}, {Math.Round(newTargetY.Y, 2)}, {Math.Round(newTargetY.Z, 2)}]"));
            Console.WriteLine(string.Format($"{orientation}: Ratio[{widerThanTallOffset}] Correction[{widerThanTallCorrection}]"));
            Console.WriteLine(string.Format($"Rotation Angle[{Math.Round(SitePlanViewport3D.RotationAngle, 0)}] G[{G}] FOV[{FOV}]"));
            Console.WriteLine(string.Format($"Camera Angle[{Math.Round(SitePlanViewport3D.CameraAngle, 0)}]"));
            Console.WriteLine(string.Format($"Camera Distance[{CameraDistance}], ZDistance[{baseY}]"));
            Console.WriteLine(string.Format($"- - - - - - - - - - - - - - - - - - - - - - "));

            // Called only after the camera distance and target have been assigned.
            UpdateInformation();
        }

        /// <summary>
        /// Uses Extents without the ground and compares untruncated sizes. G depends on
        /// orientation, and the target is lowered in fixed steps instead of by the window-shape
        /// correction. The whole body is inside the try, so any failure skips the camera update and
        /// is logged under the label "ZoomToExtents3DForThumbnail".
        /// </summary>
        public void ZoomToExtents3D1()
        {
            try
            {
                // Get the rectangle of the zoom extents
                Rect3D rect = SitePlanViewport3D.Extents;

                // Calculate the position of the camera
                Point3D position = rect.Location;
                Point3D point2 = rect.Location + (Vector3D)rect.Size;

                double midX = (position.X + point2.X) / 2;
                double midY = (position.Y + point2.Y) / 2;
                double midZ = (position.Z + point2.Z) / 2;
                Point3D target = new Point3D(midX, midY, midZ);

                //Target-y
                double baseY = Math.Abs(point2.Y - position.Y);

                double lengthStructure = Math.Abs(point2.Z - position.Z);
                double widthStructure = Math.Abs(point2.X - position.X);

                bool isVertical = false;

                double maxLengthOrWidth = 0;
                double minLengthOrWidth = 0;
                double baseYAdj = 0;
                double G = 0;


                //Compare Length and Width
                if (lengthStructure > widthStructure)
                {
                    maxLengthOrWidth = lengthStructure;
                    minLengthOrWidth = widthStructure;
                    isVertical = false;
                }
                else
                {
                    maxLengthOrWidth = widthStructure;
                    minLengthOrWidth = lengthStructure;
                    isVertical = true;
                }

                // Calculate Difference between Max and Min
                double DiffLengthOrWidth = Math.Round((maxLengthOrWidth - minLengthOrWidth) / 18, 2);


                baseYAdj = Math.Abs(90 - Math.Abs(SitePlanViewport3D.RotationAngle)) / 5;


                //Calculate G
                if (SitePlanViewport3D.RotationAngle >= 0 && SitePlanViewport3D.RotationAngle <= 180)
                {
                    if (isVertical)
                    {
                        // When width ≥ length, G grows from min at ±90° to about max at 0°/180°,
                        // the reverse of the other branch. Example: width 60, length 24 give G =
                        // 24 + 18 × 2 = 60 at 0° and 24 at 90°.
                        G = Math.Round(minLengthOrWidth + (baseYAdj * DiffLengthOrWidth), 2);
                    }
                    else
                    {
                        G = Math.Round(maxLengthOrWidth - (baseYAdj * DiffLengthOrWidth), 2);
                    }
                }
                if (SitePlanViewport3D.RotationAngle < 0 && SitePlanViewport3D.RotationAngle >= -180)
                {
                    if (isVertical)
                    {
                        G = Math.Round(minLengthOrWidth + (baseYAdj * DiffLengthOrWidth), 2);
                    }
                    else
                    {
                        G = Math.Round(maxLengthOrWidth - (baseYAdj * DiffLengthOrWidth), 2);
                    }
                }

                // 2·tan(FOV/2) ≈ 0.342, so each fitted distance here is about 2.92 × the fitted
                // size.
                double FOV = 0.338638087;

                double distance = SitePlanViewport3D.CameraDistance;
                double height = SitePlanViewport3D.Height;
                //             Distance = CenterY / [2 * tan(FOV / 2)]

                if (baseY >= G)
                {
                    distance = (baseY / (2 * Math.Tan(FOV / 2)));
                    SitePlanViewport3D.CameraDistance = Math.Round(distance);

                    //Correct Camera Center

                    if (target.Y > 40 && target.Y <= 50)
                        target.Y -= 5;
                    else if (target.Y > 70)
                        target.Y -= 10;
                    // The centre height was just lowered by 5 when it lies in (40,50] and by 10
                    // when it is above 70. Other heights pass unchanged: 45 becomes 40, 60 stays
                    // 60 and 80 becomes 70. All three branches repeat this step.
                    SitePlanViewport3D.Target = target;
                }
                else if (baseY < G)
                {
                    if (SitePlanViewport3D.CameraAngle > 20)
                    {
                        distance = (G / (2 * Math.Tan(FOV / 2)));
                        // Same gap subtraction as in ZoomToExtents3D2, but with the wider FOV and
                        // the orientation-dependent G.
                        SitePlanViewport3D.CameraDistance = Math.Round(distance - (G - baseY));
                        if (target.Y > 40 && target.Y <= 50)
                            target.Y -= 5;
                        else if (target.Y > 70)
                            target.Y -= 10;
                        SitePlanViewport3D.Target = target;
                    }
                    else
                    {
                        distance = (G / (2 * Math.Tan(FOV / 2)));
                        SitePlanViewport3D.CameraDistance = Math.Round(distance - ((G * 1.1) - baseY));
                        if (target.Y > 40 && target.Y <= 50)
                            target.Y -= 5;
                        else if (target.Y > 70)
                            target.Y -= 10;
                        SitePlanViewport3D.Target = target;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format($"{"ZoomToExtents3DForThumbnail"}\n{ex.Message}"));
            }
        }

        /// <summary>
        /// The result is the distance at which the bounding-box diagonal fits a FOV derived from
        /// the object's proportions and the viewport aspect, plus 15. Only console output happens
        /// besides the calculation.
        /// </summary>
        public double CalcCameraDistance(double vpWidth, double vpHeight, double objWidth, double objLength, double objHeight)
        {
            // getting the aspect of the viewport
            double vpAspect = Math.Round(vpWidth / vpHeight, 3);

            // getting the aspect of the object
            double objectAspect = Math.Round(objWidth / objHeight, 3);

            // getting the size of the object
            // this calculates the diagonal size of the bounding box of the object
            double objectSize = Math.Round(Math.Sqrt((objWidth * objWidth) + (objHeight * objHeight) + ((objLength * objLength) / 1f)), 0);

            double constant = 1000.0f;

            // Depth is taken from the height, so the starting FOV is 2·atan(diagonal / (5 ×
            // max(width, height))).
            double objectDepth = objHeight;

            // field of view in radians
            double FOV = 2 * Math.Atan(objectSize / (2f * Math.Max(objWidth, objectDepth) * 2.5f));

            double sizeDistance;
            double widthDistance;
            double lengthDistance;
            double heightDistance;
            double distance;

            // now we take into account vertical vs horizontal fit.
            if (vpAspect > objectAspect)
            {
                double aspectDiff = vpAspect - objectAspect;
                // A viewport aspect more than 0.8 above the object's gives factor 2; smaller gaps
                // give 2.4. For gaps in (0.1, 0.25] with height under 150, the factor becomes
                // trunc(gap × 10): 1 for gaps below 0.2 and 2 from 0.2 up. Example: 0.15 gives 1.
                double fovFactor = (aspectDiff > 0.8) ? 2 : 2.4;
                if (aspectDiff <= 0.25 && aspectDiff > 0.1 && objHeight < 150)
                    fovFactor = Math.Truncate(aspectDiff * 10);

                // Divides the half-angle tangent by the viewport aspect, so a wider viewport gives
                // a narrower FOV and a larger distance.
                FOV = fovFactor * Math.Atan(Math.Tan(FOV / 2) / vpAspect);
            }
            else
            {
                // When the object's aspect is at least the viewport's, the FOV is recomputed only
                // if the two differ by less than 0.04. The divisor changes from 2.5 to 2.6, which
                // narrows the FOV slightly.
                double TvHwD = objectAspect - vpAspect;
                if (TvHwD < 0.04)
                {
                    FOV = 2 * Math.Atan(objectSize / (2f * Math.Max(objWidth, objectDepth) * 2.6));
                }
            }

            // this gives you the distance where the object fits inside of the view.
            sizeDistance = objectSize / (2.7 * Math.Tan(FOV / 2));
            widthDistance = objWidth / (2.7 * Math.Tan(FOV / 2));
            lengthDistance = objLength / (2.7 * Math.Tan(FOV / 2));
            heightDistance = objHeight / (2.7 * Math.Tan(FOV / 2));

            // Only sizeDistance feeds the result. Example: a diagonal of 13 with a FOV of 1.0 rad
            // gives 13 / (2.7 × 0.546) ≈ 8.8, so the method returns about 23.8.
            constant = sizeDistance + 15;

            Console.WriteLine(string.Format($"- - - - - - - - - - - - - - - - - - -"));
            Console.WriteLine(string.Format($"vpAspect = {vpAspect}"));
            Console.WriteLine(string.Format($"objectAspect = {objectAspect}"));
            Console.WriteLine(string.Format($"objectSize = {objectSize}"));
            Console.WriteLine(string.Format($"sizeDist = {sizeDistance}"));
            Console.WriteLine(string.Format($"vpAspect > objectAspect = {(vpAspect > objectAspect)}"));
            // The bracketed value logs the starting FOV before any aspect adjustment, for
            // comparison with the final FOV.
            Console.WriteLine(string.Format($"fov = {FOV} ({(2 * Math.Atan(objectSize / (2 * Math.Max(objWidth, objectDepth) * 2.5)))})"));

            distance = constant * 1;
            return distance;
        }

        /// <summary>
        /// Runs after every edit. If the trimmed text contains a rejected character, the whole text
        /// is replaced by the box's Tag as a string, or by "10" when Tag is null. Assigning Text
        /// raises this handler again for the replacement text.
        /// </summary>
        private void MovAmtTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (!IsTextAllowed(tb.Text.Trim()))
                {
                    if (tb.Tag != null)
                    {
                        tb.Text = tb.Tag.ToString();
                    }
                    else tb.Text = "10";
                    // Moves the caret to the end of the replaced text.
                    tb.SelectionStart = tb.Text.Length + 1;
                }
            }
        }

        private static bool IsTextAllowed(string text)
        {
            // Matches any run of characters other than digits, '.' and '-'. Empty text has no
            // match and is allowed, and only the characters are checked, not whether they form a
            // number.
            var tests = new System.Text.RegularExpressions.Regex("[^0-9.-]+");
            return !tests.IsMatch(text);
        }
        #endregion
        #endregion
    }
}
