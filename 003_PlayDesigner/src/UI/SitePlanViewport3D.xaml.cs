/*
 * Fits the 3D site plan camera to the model shown in SitePlanViewport3D. Two zoom routines read
 * the viewport's bounding box and measure its X width, Z depth and Y height. From the longer and
 * shorter ground sides and the rotation angle they derive a view height, turn the larger of that
 * and the Y span into a camera distance, and write CameraDistance and Target back to the viewport.
 * ZoomToExtents3D2 uses the box with ground, shifts the target by a window-dependent correction,
 * logs a diagnostic block and ends with UpdateInformation. CalcCameraDistance is a standalone
 * formula from viewport and object sizes, and a text-change handler restores a textbox whose text
 * has characters other than digits, dots and minus signs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using System.Windows.Resources;
using System.Text.RegularExpressions;
using PlayDesigner.UI;

namespace PlayDesigner.UI
{
	/// <summary>
	/// Interaction logic for SitePlan.xaml
	/// </summary>
	public partial class SitePlan : Window, INotifyPropertyChanged
	{
        private void ZoomToExtents3D2()
        {
			Rect3D extents2 = SitePlanViewport3D.ExtentsWithGround;

			//Bottom face
			Point3D bottomRearLeft2 = extents2.Location;
			Point3D topFrontRight2 = extents2.Location + (Vector3D)extents2.Size;

			//Calculate center point
			double centerX2 = (bottomRearLeft2.X + topFrontRight2.X) / 2;
			double centerY2 = (bottomRearLeft2.Y + topFrontRight2.Y) / 2;
			double centerZ2 = (bottomRearLeft2.Z + topFrontRight2.Z) / 2;

			// The Y span is the baseline view height; it is compared below against the height
			// derived from the ground footprint.
			double heightViewportVerticalObject2 = Math.Abs(topFrontRight2.Y - bottomRearLeft2.Y);
			Point3D target2 = new Point3D(centerX2, centerY2 - 8, centerZ2);

			// Despite the names, tempObjHeight2 is the Z depth and tempObjWidth2 is the X width,
			// so both describe the ground footprint.
			double tempObjHeight2 = Math.Abs(topFrontRight2.Z - bottomRearLeft2.Z);
			double tempObjWidth2 = Math.Abs(topFrontRight2.X - bottomRearLeft2.X);

			bool WiderThanTall = false;
			double objLongestSide = 0;
			double objShortestSide = 0;
			double divideValue = 0;
			double headheight = 0;
			double heightViewportVerticalObject = 0;

			// If the truncated width and depth are equal, the else branch runs. Both sides then
			// take that value, WiderThanTall is true, and divideValue becomes 0.
			if (Math.Truncate(tempObjHeight2) > Math.Truncate(tempObjWidth2))
			{
				objLongestSide = Math.Truncate(tempObjHeight2);
				objShortestSide = Math.Truncate(tempObjWidth2);
				WiderThanTall = false;


			}
			else
			{
				objLongestSide = Math.Truncate(tempObjWidth2);
				objShortestSide = Math.Truncate(tempObjHeight2);
				WiderThanTall = true;
			}

			// Example: with truncated sides 60 and 24, (60 - 24) / 18 gives a divideValue of 2.
			divideValue = Math.Round((objLongestSide - objShortestSide) / 18, 2);
			// Gives 0 at ±90° and 18 at 0° or ±180°, so a rotation of 30° yields 12.
			headheight = Math.Abs(90 - Math.Abs(SitePlanViewport3D.RotationAngle)) / 5;

			double mw = _MainWindow.Width;
			double mh = _MainWindow.Height;

			double vpAspectRatioZoomToExtents = _MainWindow.Width / _MainWindow.Height;
			double correction3 = 0;
			double ratioBetweenW_H = objLongestSide - objShortestSide;

			// With sides 60 and 24 and rotation 30°, this gives 60 - 12 * 2 = 36. For an angle
			// outside -180..180 the value stays 0, so the Y-span branch below is taken.
			if (SitePlanViewport3D.RotationAngle >= 0 && SitePlanViewport3D.RotationAngle <= 180)
				heightViewportVerticalObject = Math.Round(objLongestSide - (headheight * divideValue), 2);

			if (SitePlanViewport3D.RotationAngle < 0 && SitePlanViewport3D.RotationAngle >= -180)
				heightViewportVerticalObject = Math.Round((objLongestSide - (headheight * divideValue)), 2);


			string isuser = "?";

			if (WiderThanTall) //rotated
			{
				// A correction applies only when the window's aspect is below 1.860 or it is
				// maximized. For example, 1600 by 900 gives 1.78. Otherwise correction3 stays 0
				// and the target sits at the box centre.
				if (vpAspectRatioZoomToExtents < 1.860 || _MainWindow.WindowState == WindowState.Maximized)
				{
					// ratioBetweenW_H is a difference of truncated sides, so it is a whole number
					// and never negative. A value of 0 gives -4, 1 to 19 gives -8, 20 to 43 gives
					// -15, 44 to 87 gives -15, and anything larger gives -38.
					if (ratioBetweenW_H == 0)
						correction3 = -4;
					else if (ratioBetweenW_H > 0 && ratioBetweenW_H <= 19)
						correction3 = -8;
					else if (ratioBetweenW_H > 0 && ratioBetweenW_H > 19 && ratioBetweenW_H <= 43)
						correction3 = -15;
					else if (ratioBetweenW_H > 0 && ratioBetweenW_H <= 87)
						correction3 = -15;
					else
						correction3 = -38;
				}
				isuser = "Wider than Tall";
			}
			else if (!WiderThanTall)//Normal
			{

				if (vpAspectRatioZoomToExtents < 1.860 || _MainWindow.WindowState == WindowState.Maximized)
				{
					if (ratioBetweenW_H == 0)
						correction3 = -4;
					else if (ratioBetweenW_H > 0 && ratioBetweenW_H <= 19)
						correction3 = -8;
					else if (ratioBetweenW_H > 0 && ratioBetweenW_H > 19 && ratioBetweenW_H <= 43)
						correction3 = -15;
					else if (ratioBetweenW_H > 0 && ratioBetweenW_H <= 87)
						correction3 = -20;
					else
						correction3 = -38;

				}
				isuser = "Taller than Wide";
			}

			// The negative correction lowers the target's Y below the box centre. For example, a
			// ratio of 36 moves it down by 15.
			target2 = new Point3D(centerX2, centerY2 + correction3, centerZ2);

			double cameraDistance1 = SitePlanViewport3D.CameraDistance;
			// The field of view is in radians, so the distance is height / (2 * tan 0.15), about
			// 3.31 times the height.
			double cameraFov = 0.3;


			try
			{

				// Example: a Y span of 10 against a derived height of 36 takes the else branch.
				// There 36 / 0.3023 is about 119.1, and subtracting 36 - 10 gives a distance of 93
				// when the camera angle exceeds 20.
				if (heightViewportVerticalObject2 >= heightViewportVerticalObject)
				{
					cameraDistance1 = heightViewportVerticalObject2 / (2 * Math.Tan(cameraFov / 2));
					SitePlanViewport3D.CameraDistance = Math.Round(cameraDistance1);
					SitePlanViewport3D.Target = target2;
				}
				else if (heightViewportVerticalObject2 < heightViewportVerticalObject)
				{
					cameraDistance1 = heightViewportVerticalObject / (2 * Math.Tan(cameraFov / 2));

					if (SitePlanViewport3D.CameraAngle > 20)
					{
						SitePlanViewport3D.CameraDistance = Math.Round(cameraDistance1 - (heightViewportVerticalObject - heightViewportVerticalObject2));

						SitePlanViewport3D.Target = target2;
					}
					else
					{
						// At camera angles of 20 or less, the subtraction uses 1.1 times the
						// derived height, which moves the camera closer still.
						SitePlanViewport3D.CameraDistance = Math.Round(cameraDistance1 - (heightViewportVerticalObject * 1.1 - heightViewportVerticalObject2));
						SitePlanViewport3D.Target = target2;
					}
				}
			}
			catch (Exception ex)
			{
				// Only the message is logged, and the diagnostic block and UpdateInformation still
				// run.
				Console.WriteLine(ex.Message);
			}
			Console.WriteLine(string.Format("Site Plan 3D"));
			Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - - - - - "));
			Console.WriteLine(string.Format("MainWindow\tWidth[{0}], Height[{1}], Ratio[{2}]", mw, mh, vpAspectRatioZoomToExtents));
			Console.WriteLine(string.Format("Structure\tWidth[{0}], Height[{1}]", Math.Truncate(tempObjWidth2), Math.Truncate(tempObjHeight2)));
			Console.WriteLine(string.Format("Center[{0}, {1}, {2}]", Math.Round(target2.X, 2), Math.Round(target2.Y, 2), Math.Round(target2.Z, 2)));
			Console.WriteLine(string.Format("{0}: Ratio[{1}] Correction[{2}]", isuser, (objLongestSide - objShortestSide), correction3));
			Console.WriteLine(string.Format("Rotation Angle[{0}] G[{1}] ad[{2}]", Math.Round(SitePlanViewport3D.RotationAngle, 0), heightViewportVerticalObject, cameraFov));
			Console.WriteLine(string.Format("Camera Angle[{0}]", Math.Round(SitePlanViewport3D.CameraAngle, 0)));
			Console.WriteLine(string.Format("Camera Distance[{0}], ZDistance[{1}]", cameraDistance1, heightViewportVerticalObject2));
			Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - - - - - "));

			// Runs after CameraDistance and Target have been written.
			UpdateInformation();

		}


		/// <summary>
		/// Follows the same scheme as ZoomToExtents3D2, but uses the model box without ground and
		/// untruncated sides. It applies no window correction, prints no diagnostic block and does
		/// not call UpdateInformation.
		/// </summary>
		public void ZoomToExtents3D1()
		{
			try
			{
				//Determine bounding box of model
				Rect3D extents1 = SitePlanViewport3D.Extents;

				//Bottom face
				Point3D bottomRearLeft1 = extents1.Location;
				Point3D topFrontRight1 = extents1.Location + (Vector3D)extents1.Size;


				//Calculate center point
				double centerX1 = (bottomRearLeft1.X + topFrontRight1.X) / 2;
				double centerY1 = (bottomRearLeft1.Y + topFrontRight1.Y) / 2;
				double centerZ1 = (bottomRearLeft1.Z + topFrontRight1.Z) / 2;
				double heightViewportVerticalObject = Math.Abs(topFrontRight1.Y - bottomRearLeft1.Y);
				Point3D target1 = new Point3D(centerX1, centerY1, centerZ1);

				double tempObjHeight1 = Math.Abs(topFrontRight1.Z - bottomRearLeft1.Z);
				double tempObjWidth1 = Math.Abs(topFrontRight1.X - bottomRearLeft1.X);


				bool WiderThanTall = false;
				
				double objLongestSide = 0;
				double objShortestSide = 0;
				double divideValue = 0;
				double headheight = 0;
				double heightViewportVerticalObject1 = 0;

				// Equal width and depth take the else branch. divideValue is then 0, and the
				// derived height equals the side length.
				if (tempObjHeight1 > tempObjWidth1)
				{
					objLongestSide = tempObjHeight1;
					objShortestSide = tempObjWidth1;
					WiderThanTall = false;


				}
				else
				{
					objLongestSide = tempObjWidth1;
					objShortestSide = tempObjHeight1;
					WiderThanTall = true;
				}

				divideValue = Math.Round((objLongestSide - objShortestSide) / 18, 2);
				headheight = Math.Abs(90 - Math.Abs(SitePlanViewport3D.RotationAngle)) / 5;


				//only for rotated
				if (WiderThanTall)
				{
					if (SitePlanViewport3D.RotationAngle >= 0 && SitePlanViewport3D.RotationAngle <= 180)
						heightViewportVerticalObject1 = Math.Round(objShortestSide + (headheight * divideValue), 2);

					if (SitePlanViewport3D.RotationAngle < 0 && SitePlanViewport3D.RotationAngle >= -180)
						heightViewportVerticalObject1 = Math.Round(objShortestSide + (headheight * divideValue), 2);
				}
				else
				{
					// For deeper footprints the height shrinks from the longer side as the
					// rotation moves away from 90°.
					if (SitePlanViewport3D.RotationAngle >= 0 && SitePlanViewport3D.RotationAngle <= 180)
						heightViewportVerticalObject1 = Math.Round((objLongestSide - (headheight * divideValue)), 2);

					if (SitePlanViewport3D.RotationAngle < 0 && SitePlanViewport3D.RotationAngle >= -180)
						heightViewportVerticalObject1 = Math.Round((objLongestSide - (headheight * divideValue)), 2);
				}

				// A field of view of 0.338638087 radians makes the distance about 2.92 times the
				// chosen height.
				double cameraFov = 0.338638087;
				double cameraDistance = SitePlanViewport3D.CameraDistance;

				#region
				//when calculate object size, height is change whether rotated or not
				//but when calculate camera distance height is the same , so we return to original height value

				if (heightViewportVerticalObject >= heightViewportVerticalObject1)
				{
					cameraDistance = heightViewportVerticalObject / (2 * Math.Tan(cameraFov / 2));
					SitePlanViewport3D.CameraDistance = Math.Round(cameraDistance);
					// The target is lowered by 5 when its centre Y is above 40 and up to 50, and
					// by 10 when it is above 70. Between 50 and 70, and at 40 or below, it is left
					// unchanged. All three branches apply the same rule.
					if (target1.Y > 40 && target1.Y <= 50)
						target1.Y -= 5;
					else if (target1.Y > 70)
						target1.Y -= 10;

					SitePlanViewport3D.Target = target1;
				}
				else if (heightViewportVerticalObject < heightViewportVerticalObject1)
				{
					cameraDistance = heightViewportVerticalObject1 / (2 * Math.Tan(cameraFov / 2));

					// As in ZoomToExtents3D2, steeper camera angles subtract the plain height gap,
					// and shallower ones subtract 1.1 times the derived height minus the Y span.
					if (SitePlanViewport3D.CameraAngle > 20)
					{
						SitePlanViewport3D.CameraDistance = Math.Round(cameraDistance - (heightViewportVerticalObject1 - heightViewportVerticalObject));
						if (target1.Y > 40 && target1.Y <= 50)
							target1.Y -= 5;
						else if (target1.Y > 70)
							target1.Y -= 10;

						SitePlanViewport3D.Target = target1;
					}
					else
					{
						SitePlanViewport3D.CameraDistance = Math.Round(cameraDistance - (heightViewportVerticalObject1 * 1.1 - heightViewportVerticalObject));
						if (target1.Y > 40 && target1.Y <= 50)
							target1.Y -= 5;
						else if (target1.Y > 70)
							target1.Y -= 10;

						SitePlanViewport3D.Target = target1;
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				// The message is prefixed with a fixed label so this routine's failures can be
				// told apart in the console.
				Console.WriteLine(string.Format("{0}\n{1}", "ZoomToExtents3DForThumbnail", ex.Message));
			}
		}


		//https://www.cs.cmu.edu/afs/cs.cmu.edu/academic/class/15462/web.f97/asst2/camera.html
		public double CalcCameraDistance(double vpWidth, double vpHeight, double objWidth, double objLength, double objHeight)
		{

			// Both aspects are rounded to three decimals before they are compared.
			double vpAspect = Math.Round(vpWidth / vpHeight, 3);
			double objectAspect = Math.Round(objWidth / objHeight, 3);
			// objectSize is the box diagonal rounded to a whole number. For example, 30 wide, 40
			// long and 20 high gives 54.
			double objectSize = Math.Round(Math.Sqrt(objWidth * objWidth + objHeight * objHeight + (objLength * objLength / 1.0000)), 0);

			double cameraTarget = 1000.0000;

			double objP = objHeight;
			// Example: 54 / (2 * 30 * 2.5) = 0.36, so the starting fov is 2 * atan(0.36), about
			// 0.691.
			double fov = 2 * Math.Atan(objectSize / (2 * Math.Max(objWidth, objP) * 2.5));

			// Example: a 1600 by 900 viewport has aspect 1.778 against an object aspect of 1.5, a
			// difference of 0.278. That sets multi to 2.4 and fov to 2.4 * atan(0.36 / 1.778),
			// about 0.48.
			if (vpAspect > objectAspect)
			{
				double diff = vpAspect - objectAspect;

				double multi = diff > 0.8 ? 2 : 2.4;
				// For differences between 0.1 and 0.25 on objects lower than 150, multi becomes 1
				// or 2. For example, 0.18 gives 1 and 0.25 gives 2.
				if (diff <= 0.25 && diff > 0.1 && objHeight < 150)
					multi = Math.Truncate(diff * 10);
				fov = multi * Math.Atan(Math.Tan(fov / 2) / (vpAspect));
			}
			else
			{
				double diff = objectAspect - vpAspect;

				// When the object is only slightly wider in aspect than the viewport, a 2.6
				// divisor narrows the fov and so lengthens the distance.
				if (diff < 0.04)
				{
					fov = 2 * Math.Atan(objectSize / (2 * Math.Max(objWidth, objP) * 2.6));
				}
			}
			double sizeDist = objectSize / (2.7 * Math.Tan(fov / 2));
			double widthDist = objWidth / (2.7 * Math.Tan(fov / 2));
			double lengthDist = objLength / (2.7 * Math.Tan(fov / 2));
			double heightDist = objHeight / (2.7 * Math.Tan(fov / 2));


			// The result is sizeDist plus 15. In the example, 54 / (2.7 * tan 0.24) is about 81.8,
			// which gives roughly 97.
			cameraTarget = sizeDist + 15;
			Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - -", 0));
			Console.WriteLine(string.Format("vpAspect = {0}", vpAspect));
			Console.WriteLine(string.Format("objectAspect = {0}", objectAspect));
			Console.WriteLine(string.Format("objectSize = {0}", objectSize));
			Console.WriteLine(string.Format("sizeDist = {0}", sizeDist));
			Console.WriteLine(string.Format("vpAspect > objectAspect = {0}", vpAspect > objectAspect));
			Console.WriteLine(string.Format("fov = {0} ({1})", fov, 2 * Math.Atan(objectSize / (2 * Math.Max(objWidth, objP) * 2.5))));

			double ret = cameraTarget * 1.00;

			return ret;
		}

		#region events
		private void MovAmtTb_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (sender is TextBox)
			{
				TextBox tb = sender as TextBox;
				// Only the character set is checked, so empty text or forms such as "1-2." pass.
				if (!IsTextAllowed(tb.Text.Trim()))
				{
					if (tb.Tag != null)
					{
						// Assigning Text raises TextChanged again, so the restored Tag value or
						// "10" goes through the same check.
						tb.Text = tb.Tag.ToString();
					}
					else tb.Text = "10";
					// Places the caret after the restored text.
					tb.SelectionStart = tb.Text.Length + 1;
				}
			}
		}

		private static bool IsTextAllowed(string text)
		{
			// Matches any run of characters other than digits, '.' and '-', so the text is allowed
			// only when nothing matches.
			var regex = new Regex("[^0-9.-]+");

			return !regex.IsMatch(text);
		}
		#endregion
	}
}
