/*
 * Frames the 3D viewport around the model's bounding box and filters the component library trees.
 * The zoom methods read the box, blend its X and Z spans into one horizontal span that depends on
 * the viewport's rotation angle, and compare that with the vertical span. The larger span becomes
 * a camera distance through a half-angle tangent, and the target goes to the box center shifted
 * down in Y. The printing and thumbnail entry points call ZoomToExtents3D twice in a row, and so
 * does the view combo box when a saved view has no camera position; otherwise the combo box copies
 * the saved camera values and switches the four elevation views to an orthographic camera.
 * ToggleFilter and RemoveFilter act on whichever library tree the toggle button's content selects:
 * the first loads families on demand and collapses what fails the filters, the second restores
 * everything and resets the filter controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PlayDesigner.Data_Structures;
using SQLTables;

using HelixToolkit.Wpf;
using static PlayDesigner.Data_Structures.ViewInformation;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Frames the viewport's Extents box, not the ground-inclusive extents used by
        /// ZoomToExtents3D1, by setting CameraDistance and Target directly. Any exception is caught
        /// and written to the console with the method label, and camera values already set by then
        /// stay in place.
        /// </summary>
        public void ZoomToExtents3DForThumbnailPV() {
            try
            {
                var extents = _quavivanViewport3D.Extents;
                var startPoint = extents.Location;
                // The far corner is the box location plus its size, so each center below is the
                // midpoint of one axis and realY is the vertical span.
                var endPoint = extents.Location + (Vector3D)extents.Size;
                double realCenterX = (startPoint.X + endPoint.X) / 2.0;
                double realCenterY = (startPoint.Y + endPoint.Y) / 2.0;
                double realCenterZ = (startPoint.Z + endPoint.Z) / 2.0;
                double realY = Math.Abs(endPoint.Y - startPoint.Y);

                var point1 = new Point3D(realCenterX, realCenterY, realCenterZ);
                // distance is the span along Z and distance1 the span along X. The longer one
                // becomes tmpDistance and the shorter tmpDistance1, and flag is true when X is at
                // least as long as Z, so equal spans take the flag-true branch.
                var distance = Math.Abs(endPoint.Z - startPoint.Z);
                var distance1 = Math.Abs(endPoint.X - startPoint.X);
                var tmpDistance = 0.0;
                var tmpDistance1 = 0.0;
                var realZ = 0.0;
                var realX = 0.0;
                var flag = false;

                if (distance > distance1)
                {
                    tmpDistance = distance;
                    tmpDistance1 = distance1;
                    flag = false;
                }
                else
                {
                    tmpDistance = distance1;
                    tmpDistance1 = distance;
                    flag = true;
                }

                // The coefficient is one eighteenth of the span difference, and realX falls from
                // 18 at rotation 0 or ±180 to 0 at ±90, so realX * tmpCoeffecient ranges over the
                // whole difference. Example: an X span of 200 and a Z span of 100 give a
                // coefficient of 5.56 and, at rotation 0, a product of 100.08.
                var tmpCoeffecient = Math.Round((tmpDistance - tmpDistance1) / 18, 2);
                realX = Math.Abs(90 - Math.Abs(_quavivanViewport3D.RotationAngle)) / 5;
                // Both sign tests use the same formula, so only |RotationAngle| matters, and realZ
                // comes out near the X span at rotation 0 and near the Z span at ±90. With flag
                // true it starts from the shorter Z span and grows; with flag false it starts from
                // the longer Z span and shrinks. In the example it is 200.08 at 0 and 100 at 90.
                // Angles outside -180..180 pass neither test and leave realZ at 0.
                if (flag)
                {
                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        realZ = Math.Round(tmpDistance1 + realX * tmpCoeffecient, 2);

                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        realZ = Math.Round(tmpDistance1 + realX * tmpCoeffecient, 2);
                }
                else
                {
                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        realZ = Math.Round(tmpDistance - realX * tmpCoeffecient, 2);

                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        realZ = Math.Round(tmpDistance - realX * tmpCoeffecient, 2);
                }

                // Alfa enters only as tan(Alfa/2) in distance = span / (2 * tan(Alfa/2)). With
                // this constant the divisor is about 0.3419, so a span of 100 needs a distance of
                // about 292.
                var Alfa = 0.338638087;
                var CameraDistance = _quavivanViewport3D.CameraDistance;
                var viewHeight = _quavivanViewport3D.Height;

                // The larger of the vertical span realY and the blended horizontal span realZ sets
                // the distance. A NaN in either value fails both comparisons and leaves the camera
                // untouched.
                if (realY >= realZ)
                {
                    CameraDistance = (realY) / (2 * Math.Tan(Alfa / 2));
                    _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance);

                    // The target is lowered by 5 when the center height lies in (40, 50] and by 10
                    // when it is above 70; centers at or below 40, or between 50 and 70, keep
                    // their height. Example: a center Y of 75 becomes 65.
                    if (point1.Y > 40 && point1.Y <= 50)
                        point1.Y -= 5;
                    else if (point1.Y > 70)
                        point1.Y -= 10;

                    _quavivanViewport3D.Target = point1;
                }
                else if (realY < realZ)
                {
                    // When the horizontal span dominates, the distance taken from realZ is
                    // shortened by the gap realZ - realY; a CameraAngle of 20 or less removes 10%
                    // more of realZ. Example: realZ 200 and realY 100 give about 585 - 100 = 485
                    // here and 585 - 120 = 465 in the else branch.
                    if (_quavivanViewport3D.CameraAngle > 20)
                    {
                        CameraDistance = (realZ) / (2 * Math.Tan(Alfa / 2));
                        _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance - (realZ - realY));

                        if (point1.Y > 40 && point1.Y <= 50)
                            point1.Y -= 5;
                        else if (point1.Y > 70)
                            point1.Y -= 10;

                        _quavivanViewport3D.Target = point1;
                    }
                    else
                    {
                        CameraDistance = (realZ) / (2 * Math.Tan(Alfa / 2));
                        _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance - ((realZ * 1.1) - realY));

                        if (point1.Y > 40 && point1.Y <= 50)
                            point1.Y -= 5;
                        else if (point1.Y > 70)
                            point1.Y -= 10;

                        _quavivanViewport3D.Target = point1;
                    }
                }
            }
            catch (Exception exc) { Console.WriteLine(string.Format("{0}\n{1}", "ZoomToExtents3DForThumbnail", exc.Message)); }
        }

        /// <summary>
        /// Frames the ground-inclusive extents of dt's viewport by choosing a distance (and, for an
        /// orthographic camera, a width) and a target below the box center. It then passes a
        /// snapshot of the inputs and results to UpdateViewDataToConsole. Extents and camera type
        /// are read through dt, while every write and the rotation and camera angles go through
        /// this tab's viewport; these are the same viewport when dt is this tab.
        /// </summary>
        public void ZoomToExtents3D1(DesignTab dt)
        {
            var viewport = dt._quavivanViewport3D;
            var extents = viewport.ExtentsWithGround;
            var startPoint = extents.Location;
            var endPoint = extents.Location + (Vector3D)extents.Size;
            double realCenterX = (startPoint.X + endPoint.X) / 2.0;
            double realCenterY = (startPoint.Y + endPoint.Y) / 2.0;
            double realCenterZ = (startPoint.Z + endPoint.Z) / 2.0;
            // distanceX holds the Z span and distanceZ the X span. Both are truncated before
            // comparing, so spans of 100.9 and 100.2 tie at 100 and take the flag-true branch.
            double distanceX = Math.Abs(endPoint.Z - startPoint.Z);
            double distanceZ = Math.Abs(endPoint.X - startPoint.X);
            var flag = false;
            double tmpDistance = 0;
            double tmpDistance1 = 0;
            if (Math.Truncate(distanceX) > Math.Truncate(distanceZ))
            {
                tmpDistance = Math.Truncate(distanceX);
                tmpDistance1 = Math.Truncate(distanceZ);
                flag = false;
            }
            else
            {
                tmpDistance = Math.Truncate(distanceZ);
                tmpDistance1 = Math.Truncate(distanceX);
                flag = true;
            }

            double realY = Math.Abs(endPoint.Y - startPoint.Y);
            double realZ = 0.0;
            Point3D point1 = new Point3D(realCenterX, realCenterY - 40, realCenterZ);
            double distance = Math.Abs(endPoint.X - startPoint.X);
            double distance2 = Math.Abs(endPoint.Z - startPoint.Z);
            // The main window's size is rounded for the snapshot, and mCoeffecient is its
            // width-to-height ratio to four places. A zero height gives an infinite or NaN ratio
            // rather than an exception, because this is double division.
            double mW = Math.Round(_MainWindow.ActualWidth, 0);
            double mH = Math.Round(_MainWindow.ActualHeight, 0);
            double mCoeffecient = Math.Round((_MainWindow.ActualWidth) / (_MainWindow.ActualHeight), 4);
            double CameraDistance = 0;
            double ad = 0;

            // The viewport distance is preset to 1000. It is read back into CameraDistance further
            // down and then replaced by whichever distance branch runs.
            _quavivanViewport3D.CameraDistance = 1000.0f;
            // Only an orthographic camera gets a width: the larger of the X and Z sizes, rounded
            // with ties to even, plus 100. Example: sizes 240.6 and 180 give 241 + 100 = 341.
            if(dt.ViewPort3d.CameraType == ViewInformation.CameraEnum.Orthographic) {
                double biggerSide = extents.SizeX;
                if (extents.SizeX < extents.SizeZ) biggerSide = extents.SizeZ;
                _quavivanViewport3D.CameraWidth = Math.Round(biggerSide, 0) + 100; //50 on each side so the model doesn't touch the viewport border
            }
            var boxDebug = true;

            var overrideZDistance = true;
            var zDistance = string.Empty;
            var xCorrection = 0.0;
            var yCorrection = 0.0;
            var zCorrection = 0.0;

            if (boxDebug)
            {
                // The truncated spans are ordered again into tmpDistance (longer) and tmpDistance1
                // (shorter), so distance3 below is never negative.
                if (Math.Truncate(distanceX) > Math.Truncate(distanceZ))
                {
                    tmpDistance = Math.Truncate(distanceX);
                    tmpDistance1 = Math.Truncate(distanceZ);
                    flag = false;
                }
                else
                {
                    tmpDistance = Math.Truncate(distanceZ);
                    tmpDistance1 = Math.Truncate(distanceX);
                    flag = true;
                }

                // Here the angle term is divided by 6, so it peaks at 15 at rotation 0 or ±180 and
                // covers 15/18 of the span difference rather than all of it. Example: spans of 200
                // (X) and 100 (Z) give a coefficient of 5.56 and a term of 83.4 at rotation 0.
                var tmpCoeffecient = Math.Round((tmpDistance - tmpDistance1) / 18, 2);
                var derivedAngle = Math.Abs(90 - Math.Abs(_quavivanViewport3D.RotationAngle)) / 6;

                // With flag false the Z span is the longer one. The target stays at the center
                // when the spans are equal and drops by 15 for a difference up to 43, by 8 up to
                // 87 and by 40 beyond that. realZ starts from the shorter X span and grows with
                // the angle term.
                if (flag == false)
                {
                    double distance3 = (tmpDistance - tmpDistance1);

                    if (distance3 == 0)
                        point1 = new Point3D(realCenterX, realCenterY, realCenterZ);
                    else if (distance3 > 0 && distance3 <= 43)
                        point1 = new Point3D(realCenterX, realCenterY - 15.0, realCenterZ);
                    else if (distance3 <= 87)
                        point1 = new Point3D(realCenterX, realCenterY - 8.0, realCenterZ);
                    else
                        point1 = new Point3D(realCenterX, realCenterY - 40.0, realCenterZ);

                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        realZ = Math.Round(tmpDistance1 + (derivedAngle * tmpCoeffecient), 2);

                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        realZ = Math.Round(tmpDistance1 + (derivedAngle * tmpCoeffecient), 2);
                }
                else
                {
                    // With flag true the X span is at least as long, and the target offsets match
                    // the other branch except that differences above 87 lower it by 20. realZ
                    // starts from the longer X span and shrinks, so spans of 200 and 100 give 200
                    // - 83.4 = 116.6 at rotation 0 and 200 at ±90. Their difference of 100 lowers
                    // the target by 20.
                    double distance3 = (tmpDistance - tmpDistance1);

                    if (distance3 == 0)
                        point1 = new Point3D(realCenterX, realCenterY, realCenterZ);
                    else if (distance3 > 0 && distance3 <= 43)
                        point1 = new Point3D(realCenterX, realCenterY - 15.0, realCenterZ);
                    else if (distance3 <= 87)
                        point1 = new Point3D(realCenterX, realCenterY - 8.0, realCenterZ);
                    else
                        point1 = new Point3D(realCenterX, realCenterY - 20.0, realCenterZ);

                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        realZ = Math.Round(tmpDistance - (derivedAngle * tmpCoeffecient), 2);

                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        realZ = Math.Round(tmpDistance - (derivedAngle * tmpCoeffecient), 2);
                }

                ad = 0.338638087;
                CameraDistance = _quavivanViewport3D.CameraDistance;
                DisplayHWClass dispObj = GetDisplayData(this);
                double viewRatio1 = Math.Round(dispObj.Resolution.X / dispObj.Resolution.Y, 4);
                double viewRatio2 = Math.Round(dispObj.Resolution.Y / dispObj.Resolution.X, 4);
                double viewRatio3 = Math.Round((_MainWindow.ActualWidth) / (_MainWindow.ActualHeight), 4);
                double viewRatio4 = Math.Round((_MainWindow.ActualHeight) / (_MainWindow.ActualWidth), 4);

                // ad is the angle fed to the tangent: the main window's height-to-width ratio
                // minus 0.27, but never below 0.338638087. Example: a 1920 by 1080 window gives
                // 0.5625 - 0.27 = 0.2925, so the floor applies; a 1000 by 800 window gives 0.8 -
                // 0.27 = 0.53.
                ad = (viewRatio4 - .27) > 0.338638087 ? (viewRatio4 - .27) : 0.338638087;

                try
                {
                    // The distance rules match ZoomToExtents3DForThumbnailPV, with ad in place of
                    // the fixed angle. A taller window gives a larger ad and a shorter distance: a
                    // span of 100 needs about 292 at the floor value and about 184 at ad 0.53. The
                    // target is point1, with no adjustment by center height.
                    if (realY >= realZ)
                    {
                        CameraDistance = (realY) / (2 * Math.Tan(ad / 2));
                        _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance);
                        _quavivanViewport3D.Target = point1;
                    }
                    else if (realY < realZ)
                    {
                        if (_quavivanViewport3D.CameraAngle > 20)
                        {
                            CameraDistance = realZ / (2 * Math.Tan(ad / 2));
                            _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance - (realZ - realY));
                            _quavivanViewport3D.Target = point1;
                        }
                        else
                        {
                            CameraDistance = realZ / (2 * Math.Tan(ad / 2));
                            _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance - ((realZ * 1.1) - realY));
                            _quavivanViewport3D.Target = point1;
                        }
                    }

                    // A height-to-width ratio of about 0.73 or more pushes ad to 0.46 or above,
                    // and the target already set is then lowered by another 10. The 1000 by 800
                    // window qualifies.
                    if (ad >= 0.460)
                    {
                        var target = _quavivanViewport3D.Target;
                        _quavivanViewport3D.Target = new Point3D(target.X,
                            target.Y - 10,
                            target.Z
                        );
                    }
                }
                catch (Exception exc) { Console.WriteLine(exc.Message); }
            }
            else
            {
                _quavivanViewport3D.Target = new Point3D(overrideZDistance ? realCenterX + xCorrection : realCenterX,
                                                          overrideZDistance ? realCenterY + yCorrection : realCenterY,
                                                          overrideZDistance ? realCenterZ + zCorrection : realCenterZ
                                                          );

                var debugMode = PDU.Instance.User_Name == PDU.Instance.DevUser;

                if (debugMode == true)
                {
                    _quavivanViewport3D.DeleteTempLines();
                    _quavivanViewport3D.DrawTargetCrosshairs(_quavivanViewport3D.Target, Colors.Purple);
                    _quavivanViewport3D.DrawBounds(_quavivanViewport3D.ExtentsWithGround, Colors.SkyBlue);
                    var bound = _quavivanViewport3D.ExtentsWithGround;
                    var baseRect = new Rect { X = bound.X, Y = bound.Z, Width = bound.SizeX, Height = bound.SizeY };
                }
            }
                         
            // The snapshot holds the X span as modelWidth and the Z span as modelHeight, plus the
            // window figures and realY as ZDistance. r is the distance before rounding and before
            // any gap is subtracted, g is realZ, and the rest is the final camera state. Center
            // keeps point1, so it is 10 above Target in Y when the ad adjustment ran.
            var outputData = new DataViewPort3D
            {
                modelWidth = distance,
                modelHeight = distance2,
                mW = mW,
                mH = mH,
                mCoeffecient = mCoeffecient,
                ZDistance = realY,
                r = CameraDistance,
                g = realZ,
                ad = ad,
                ViewportRotationAngle = _quavivanViewport3D.RotationAngle,
                CameraPosition = _quavivanViewport3D.CameraPosition,
                CameraWidth = _quavivanViewport3D.CameraWidth,
                Target = _quavivanViewport3D.Target,
                Center = point1,
                CameraDistance = _quavivanViewport3D.CameraDistance,
                CameraAngle = _quavivanViewport3D.CameraAngle,
                ViewportWidth = _quavivanViewport3D.Width,
                ViewportHeight = _quavivanViewport3D.Height
            };

            UpdateViewDataToConsole(outputData, this, "ZoomToExtents3D", false);
        }


        /// <summary>
        /// Frames the model for printing by running ZoomToExtents3D twice in a row with the same
        /// arguments, false and 0. It adds no logic of its own.
        /// </summary>
        public void ZoomToExtents3DForPrinting()
        {
            ZoomToExtents3D(this, false, 0d);
            ZoomToExtents3D(this, false, 0d);
        }

        /// <summary>
        /// Frames the model for a thumbnail. With overrideZDistance set to false it runs
        /// ZoomToExtents3D twice with false and 0, just as ZoomToExtents3DForPrinting does.
        /// </summary>
        public void ZoomToExtents3DForThumbnail()
        {
            bool overrideZDistance = false;

            if (overrideZDistance) {
                var extents = _quavivanViewport3D.ExtentsWithGround;
                var startPoint = extents.Location;
                var endPoint = extents.Location + (Vector3D)extents.Size;
                double realCenterX = (startPoint.X + endPoint.X) / 2.0;
                double realCenterY = (startPoint.Y + endPoint.Y) / 2.0;
                double realCenterZ = (startPoint.Z + endPoint.Z) / 2.0;
                double realY = Math.Abs(endPoint.Y - startPoint.Y);

                Point3D point1 = new Point3D(realCenterX, realCenterY, realCenterZ);
                double distance = Math.Abs(endPoint.Z - startPoint.Z);
                double distance1 = Math.Abs(endPoint.X - startPoint.X);
                double tmpDistance = 0.0;
                double tmpDistance1 = 0.0;
                double realZ = 0.0;
                double realX = 0.0;
                var flag = false;

                if (Math.Truncate(distance) > Math.Truncate(distance1))
                {
                    tmpDistance = Math.Truncate(distance);
                    tmpDistance1 = Math.Truncate(distance1);
                    flag = false;
                }
                else
                {
                    tmpDistance = Math.Truncate(distance1);
                    tmpDistance1 = Math.Truncate(distance);
                    flag = true;
                }

                var tmpCoeffecient = Math.Round((tmpDistance - tmpDistance1) / 18, 2);
                realX = Math.Abs(90 - Math.Abs(_quavivanViewport3D.RotationAngle)) / 5;
                if (flag == false)
                {
                    double distance3 = (tmpDistance - tmpDistance1);

                    if (distance3 == 0)
                        point1 = new Point3D(realCenterX, realCenterY, realCenterZ);
                    else if (distance3 > 0 && distance3 <= 43)
                        point1 = new Point3D(realCenterX, realCenterY - 15.0, realCenterZ);
                    else if (distance3 <= 87)
                        point1 = new Point3D(realCenterX, realCenterY - 8.0, realCenterZ);
                    else
                        point1 = new Point3D(realCenterX, realCenterY - 40.0, realCenterZ);

                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        realZ = Math.Round(tmpDistance1 + (realX * tmpCoeffecient), 2);

                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        realZ = Math.Round(tmpDistance1 + (realX * tmpCoeffecient), 2);
                }
                else
                {
                    double distance3 = (tmpDistance - tmpDistance1);

                    if (distance3 == 0)
                        point1 = new Point3D(realCenterX, realCenterY, realCenterZ);
                    else if (distance3 > 0 && distance3 <= 43)
                        point1 = new Point3D(realCenterX, realCenterY - 15.0, realCenterZ);
                    else if (distance3 <= 87)
                        point1 = new Point3D(realCenterX, realCenterY - 8.0, realCenterZ);
                    else
                        point1 = new Point3D(realCenterX, realCenterY - 20.0, realCenterZ);

                    if (_quavivanViewport3D.RotationAngle >= 0 && _quavivanViewport3D.RotationAngle <= 180)
                        realZ = Math.Round(tmpDistance - (realX * tmpCoeffecient), 2);

                    if (_quavivanViewport3D.RotationAngle < 0 && _quavivanViewport3D.RotationAngle >= -180)
                        realZ = Math.Round(tmpDistance - (realX * tmpCoeffecient), 2);
                }

                var Alfa = 0.338638087;
                var CameraDistance = _quavivanViewport3D.CameraDistance;

                try
                {
                    if (realY >= realZ)
                    {
                        CameraDistance = (realY) / (2 * Math.Tan(Alfa / 2));
                        _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance);
                        _quavivanViewport3D.Target = point1;
                    }
                    else if (realY < realZ)
                    {
                        if (_quavivanViewport3D.CameraAngle > 20)
                        {
                            CameraDistance = realZ / (2 * Math.Tan(Alfa / 2));
                            _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance - (realZ - realY));
                            _quavivanViewport3D.Target = point1;
                        }
                        else
                        {
                            CameraDistance = realZ / (2 * Math.Tan(Alfa / 2));
                            _quavivanViewport3D.CameraDistance = Math.Round(CameraDistance - ((realZ * 1.1) - realY));
                            _quavivanViewport3D.Target = point1;
                        }
                    }
                }
                catch (Exception exc) { Console.WriteLine(exc.Message); }
            }
            else {
                ZoomToExtents3D(this, false, 0d);
                ZoomToExtents3D(this, false, 0d);
            }
        }

        #region EditorTabs
        /// <summary>
        /// Applies a saved view picked in cmbViews. It switches the elevation views to an
        /// orthographic camera, copies the saved distance, camera angle and rotation, then either
        /// reframes from the extents or restores the saved target, and logs the elapsed time. When
        /// the sender is cmbViews, clearing its selection below raises this event again, and the
        /// SelectedIndex check ends that second call early.
        /// </summary>
        private void Combobox_SelectedViewChanged(object sender, SelectionChangedEventArgs e)
        {
            List<string> orthoViews = new List<string> { "Front Elevation", "Back Elevation", "Left Elevation", "Right Elevation" };
            var cb = sender as ComboBox;
            if (cb != null && cb.SelectedIndex != -1)
            {
                var activitySw = new Stopwatch();
                activitySw.Start();
                var viewInformation = this.cmbViews.SelectedItem as ViewInformation;
                if (viewInformation != null)
                {
                    var debugMode = false;
                    // Elevation names match regardless of case here. The camera is switched and
                    // reset only when it is not already orthographic, and any other view name
                    // leaves the camera type as it is.
                    if (orthoViews.Exists(view => string.Equals(view, viewInformation.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        if (ViewPort3d.CameraType != CameraEnum.Orthographic)
                        {
                            ViewPort3d.SetBaseCameraOrtho();
                            ViewPort3d.CameraType = CameraEnum.Orthographic;
                            ViewPort3d.ResetCamera(false);
                        }
                    }
                    // These values are set before UpdateLights and before any reframing, so the
                    // zoom below works from the saved rotation and camera angle.
                    _quavivanViewport3D.CameraDistance = viewInformation.CameraDistance;
                    _quavivanViewport3D.CameraAngle = viewInformation.CameraAngle;
                    _quavivanViewport3D.RotationAngle = viewInformation.RotationAngle;
                    _quavivanViewport3D.UpdateLights();
                    if (debugMode)
                    {
                        Console.WriteLine(string.Format("Target: {0}", _quavivanViewport3D.Target.ToString()));
                        Console.WriteLine(string.Format("CameraPosition: {0}", _quavivanViewport3D.CameraPosition.ToString()));
                        Console.WriteLine(string.Format("CameraDistance: {0}", _quavivanViewport3D.CameraDistance.ToString()));
                        Console.WriteLine(string.Format("CameraAngle: {0}", _quavivanViewport3D.CameraAngle.ToString()));
                        Console.WriteLine(string.Format("RotationAngle: {0}", _quavivanViewport3D.RotationAngle.ToString()));
                        Console.WriteLine(string.Format("Camera Width: {0}", _quavivanViewport3D.CameraWidth.ToString()));
                        Console.WriteLine(string.Format("Camera Type: {0}", _quavivanViewport3D.CameraType.ToString()));
                    }
                    // The chosen item is already held in viewInformation, so clearing the
                    // selection here does not lose it.
                    this.cmbViews.SelectedIndex = -1;
                    // Point3D is a value type, so both tests compare with the origin. A saved
                    // position at the origin is treated as having no saved camera: the view is
                    // framed from the model's extents, and elevation views then get a camera angle
                    // of 0. Otherwise only the saved target is applied here, not the saved
                    // CameraPosition.
                    if (viewInformation.CameraPosition == new Point3D() || viewInformation.CameraPosition == new Point3D(0, 0, 0))
                    {
                        this.ZoomToExtents3D(this, false, 0d);
                        this.ZoomToExtents3D(this, false, 0d);
                        if (orthoViews.Contains(viewInformation.Name))
                        {
                            _quavivanViewport3D.CameraAngle = 0;
                        }
                    }
                    else
                    {
                        _quavivanViewport3D.Target = viewInformation.Target;
                    }
                }
                activitySw.Stop();
                // The elapsed time is printed in seconds rounded to three places, so 0.1234 s
                // shows as 0.123.
                var eval = string.Format("View changed in {0} seconds.", Math.Round(activitySw.Elapsed.TotalSeconds, 3));
                Console.WriteLine(eval);
            }
        }
        #endregion EditorTabs

        /// <summary>
        /// Narrows the library tree picked by ToggleLibraryBtn's content, "C" for trvLibraryParts
        /// and "T" for trvLibraryThemeParts, to the selected category and to components that pass
        /// LibraryFilterTest. It only ever collapses items, so repeated calls narrow further and
        /// only RemoveFilter makes items visible again. Any other button content changes nothing.
        /// </summary>
        private void ToggleFilter()
        {
            // Value filters
            var selectedCategory = cbLibraryCategory.Text;

            if (ToggleLibraryBtn.Content.ToString() == "C")
            {
                foreach (TreeViewItem componentFamily in trvLibraryParts.Items)
                {
                    // For a specific category, each family whose header name differs, compared
                    // case-insensitively through ToUpper, is collapsed and its components are left
                    // as they are.
                    if (selectedCategory.ToUpper() != "ALL")
                    {
                        var headerName = string.Empty;
                        // The family name is read from a header StackPanel whose first child is a
                        // StackPanel of exactly two children: a TextBox holding the name and a
                        // Border wrapping a Label. If that inner panel has any other shape the
                        // name stays empty. If the header has no StackPanel as its first child,
                        // the header's ToString() is used instead.
                        StackPanel familyHeader = componentFamily.Header as StackPanel;
                        StackPanel child1 = (familyHeader != null && familyHeader.Children.Count > 0) ? familyHeader.Children[0] as StackPanel : null;
                        if (child1 != null)
                        {
                            if (child1.Children.Count == 2)
                            {
                                TextBox familyName = child1.Children[0] as TextBox;
                                if (familyName != null)
                                {
                                    Border border = child1.Children[1] as Border;
                                    if (border != null)
                                    {
                                        Label label = border.Child as Label;
                                        if (label != null)
                                        {
                                            headerName = familyName.Text.Trim();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            headerName = componentFamily.Header.ToString();
                        }

                        if (headerName.ToUpper() != selectedCategory.ToUpper())
                            componentFamily.Visibility = Visibility.Collapsed;
                        else
                        {
                            // Families are loaded on demand: a family with no child items is read
                            // from XML and its tree item is populated before its components are
                            // tested.
                            if (componentFamily.Items.Count == 0)
                            {
                                ComponentDataDictionary.Instance.ReadFamilyFromXML(headerName);
                                PopulateLibraryTreeItem(headerName);
                            }
                            foreach (TreeViewItem component in componentFamily.Items)
                            {
                                var passFilters = LibraryFilterTest(component);
                                if (!passFilters)
                                    component.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    else if (selectedCategory.ToUpper() == "ALL")
                    {
                        // With "ALL" every family is kept, loaded on demand in the same way, and
                        // only its failing components are collapsed.
                        var headerName = string.Empty;
                        StackPanel familyHeader = componentFamily.Header as StackPanel;
                        StackPanel child1 = (familyHeader != null && familyHeader.Children.Count > 0) ? familyHeader.Children[0] as StackPanel : null;
                        if (child1 != null)
                        {
                            if (child1.Children.Count == 2)
                            {
                                TextBox familyName = child1.Children[0] as TextBox;
                                if (familyName != null)
                                {
                                    Border border = child1.Children[1] as Border;
                                    if (border != null)
                                    {
                                        Label label = border.Child as Label;
                                        if (label != null)
                                        {
                                            headerName = familyName.Text.Trim();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            headerName = componentFamily.Header.ToString();
                        }

                        if (componentFamily.Items.Count == 0)
                        {
                            ComponentDataDictionary.Instance.ReadFamilyFromXML(headerName);
                            PopulateLibraryTreeItem(headerName);
                        }
                        foreach (TreeViewItem component in componentFamily.Items)
                        {
                            var passFilters = LibraryFilterTest(component);
                            if (!passFilters)
                                component.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                //hide category if no component match the selected filters
                foreach (TreeViewItem componentFamily in trvLibraryParts.Items)
                {
                    // This pass runs after every family has been filtered. It collapses each
                    // family with no visible component, including one with no components at all.
                    var showCategory = false;
                    foreach (TreeViewItem component in componentFamily.Items)
                    {
                        if (component.Visibility == Visibility.Visible)
                            showCategory = true;
                    }
                    if (!showCategory)
                        componentFamily.Visibility = Visibility.Collapsed;
                }
                // After filtering, ClearComponentDetails runs and the remove-filter button becomes
                // fully opaque and clickable; RemoveFilter sets it back to 0.4 and turns off hit
                // testing.
                ClearComponentDetails();
                btnRemoveLibraryFilter.Opacity = 1;
                btnRemoveLibraryFilter.IsHitTestVisible = true;
            }
            else if (ToggleLibraryBtn.Content.ToString() == "T")
            {
                // The theme tree goes through the same steps, but populates unloaded families
                // through PopulateLibraryThemeTreeItem.
                foreach (TreeViewItem componentFamily in trvLibraryThemeParts.Items)
                {
                    if (selectedCategory.ToUpper() != "ALL")
                    {
                        var headerName = string.Empty;
                        StackPanel familyHeader = componentFamily.Header as StackPanel;
                        StackPanel child1 = (familyHeader != null && familyHeader.Children.Count > 0) ? familyHeader.Children[0] as StackPanel : null;
                        if (child1 != null)
                        {
                            if (child1.Children.Count == 2)
                            {
                                TextBox familyName = child1.Children[0] as TextBox;
                                if (familyName != null)
                                {
                                    Border border = child1.Children[1] as Border;
                                    if (border != null)
                                    {
                                        Label label = border.Child as Label;
                                        if (label != null)
                                        {
                                            headerName = familyName.Text.Trim();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            headerName = componentFamily.Header.ToString();
                        }

                        if (headerName.ToUpper() != selectedCategory.ToUpper())
                            componentFamily.Visibility = Visibility.Collapsed;
                        else
                        {
                            if (componentFamily.Items.Count == 0)
                            {
                                ComponentDataDictionary.Instance.ReadFamilyFromXML(headerName);
                                PopulateLibraryThemeTreeItem(headerName);
                            }
                            foreach (TreeViewItem component in componentFamily.Items)
                            {
                                var passFilters = LibraryFilterTest(component);
                                if (!passFilters)
                                    component.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    else
                    {
                        var headerName = string.Empty;
                        StackPanel familyHeader = componentFamily.Header as StackPanel;
                        StackPanel child1 = (familyHeader != null && familyHeader.Children.Count > 0) ? familyHeader.Children[0] as StackPanel : null;
                        if (child1 != null)
                        {
                            if (child1.Children.Count == 2)
                            {
                                TextBox familyName = child1.Children[0] as TextBox;
                                if (familyName != null)
                                {
                                    Border border = child1.Children[1] as Border;
                                    if (border != null)
                                    {
                                        Label label = border.Child as Label;
                                        if (label != null)
                                        {
                                            headerName = familyName.Text.Trim();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            headerName = componentFamily.Header.ToString();
                        }

                        if (componentFamily.Items.Count == 0)
                        {
                            ComponentDataDictionary.Instance.ReadFamilyFromXML(headerName);
                            PopulateLibraryThemeTreeItem(headerName);
                        }
                        foreach (TreeViewItem component in componentFamily.Items)
                        {
                            var passFilters = LibraryFilterTest(component);
                            if (!passFilters)
                                component.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                //hide category if no component match the selected filters
                foreach (TreeViewItem componentFamily in trvLibraryThemeParts.Items)
                {
                    var showCategory = false;
                    foreach (TreeViewItem component in componentFamily.Items)
                    {
                        if (component.Visibility == Visibility.Visible)
                            showCategory = true;
                    }
                    if (!showCategory)
                        componentFamily.Visibility = Visibility.Collapsed;
                }
                ClearComponentDetails();
                btnRemoveLibraryFilter.Opacity = 1;
                btnRemoveLibraryFilter.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Undoes ToggleFilter on the tree picked by the same "C" or "T" button content. Every
        /// family and component becomes visible, ClearComponentDetails runs, the filter text is
        /// emptied, and cbLibraryCategory, cbLibraryDeckHeight, cbCompOrg and cbCompStd return to
        /// index 0.
        /// </summary>
        private void RemoveFilter()
        {
            if (ToggleLibraryBtn.Content.ToString() == "C")
            {
                foreach (TreeViewItem componentFamily in trvLibraryParts.Items)
                {
                    componentFamily.Visibility = Visibility.Visible;
                    foreach (TreeViewItem component in componentFamily.Items)
                    {
                        component.Visibility = Visibility.Visible;
                    }
                }
                ClearComponentDetails();
                tbLibraryFilterText.Text = string.Empty;
                // Only the "C" path also empties PriceFilterTb.
                PriceFilterTb.Text = string.Empty;
                cbLibraryCategory.SelectedIndex = 0;
                cbLibraryDeckHeight.SelectedIndex = 0;
                cbCompOrg.SelectedIndex = 0;
                cbCompStd.SelectedIndex = 0;
                // The remove button is dimmed to 0.4 and stops taking mouse input until
                // ToggleFilter enables it again.
                btnRemoveLibraryFilter.Opacity = 0.4;
                btnRemoveLibraryFilter.IsHitTestVisible = false;
            }
            else if (ToggleLibraryBtn.Content.ToString() == "T")
            {
                foreach (TreeViewItem componentFamily in trvLibraryThemeParts.Items)
                {
                    componentFamily.Visibility = Visibility.Visible;
                    foreach (TreeViewItem component in componentFamily.Items)
                    {
                        component.Visibility = Visibility.Visible;
                    }
                }
                ClearComponentDetails();
                tbLibraryFilterText.Text = string.Empty;
                cbLibraryCategory.SelectedIndex = 0;
                cbLibraryDeckHeight.SelectedIndex = 0;
                cbCompOrg.SelectedIndex = 0;
                cbCompStd.SelectedIndex = 0;
                btnRemoveLibraryFilter.Opacity = 0.4;
                btnRemoveLibraryFilter.IsHitTestVisible = false;
            }
        }
        /// <summary>
        /// The family and theme-family key handlers both forward the sender to ProcessSelection and
        /// differ only in the boolean passed: false here, true for theme families.
        /// </summary>
        private void TVIFamily_KeyDown(object sender, RoutedEventArgs e)
        {
            ProcessSelection(sender, false);
        }

        private void TVIThemeFamily_KeyDown(object sender, RoutedEventArgs e)
        {
            ProcessSelection(sender, true);
        }
    }
}
