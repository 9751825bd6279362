/*
 * Renders the 3D views the user picked into images for printed output and records title-block
 * details for each one in the shared PrintedViews3DInformation.Instance.Views list. Both capture
 * methods follow the same sequence. They maximize the window and remember the selected tab, then
 * handle each "tab - view" string in turn: find its design tab, select it, switch it to 3D, place
 * the camera, capture, fill a PrintedView3DInformation, and put the tab's mode back. Once all
 * views are done they restore the selected tab and window state, and AssembleString recovers tab
 * names that contain hyphens. DisplayCompositeUseZone separately puts use-zone outlines onto a
 * design panel and returns the rectangle enclosing all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using PlayDesigner.UI;

namespace PlayDesigner
{
    public partial class MainWindow
    {
        /// <summary>
        /// Adds every use zone's Path to the tab's design panel and returns the union of their
        /// geometry bounds. An empty list gives Rect(0,0,0,0), not Rect.Empty. Any exception
        /// returns Rect.Empty, because compositeRect is only assigned after the loop, and paths
        /// already added stay on the panel.
        /// </summary>
        public Rect DisplayCompositeUseZone(List<Data_Structures.UseZone> usezones, DesignTab dt)
        {
            Rect compositeRect = Rect.Empty;
            try
            {
                double left = 0;
                double top = 0;
                double right = 0;
                double bottom = 0;
                if (usezones.Count > 0)
                {
                    // Seeding the extremes from the first zone, rather than from zero, keeps the
                    // origin out of the union: zones spanning (5,5)-(10,10) give Rect(5,5,5,5),
                    // not a rectangle stretching back to 0,0.
                    Rect firstBounds = usezones[0].Path.Data.Bounds;
                    left = firstBounds.TopLeft.X;
                    top = firstBounds.TopLeft.Y;
                    right = firstBounds.BottomRight.X;
                    bottom = firstBounds.BottomRight.Y;
                }

                // The first zone is visited again here, which leaves the extremes unchanged but is
                // also the point where its path is added to the panel.
                foreach (Data_Structures.UseZone useZone in usezones)
                {
                    Rect bounds = useZone.Path.Data.Bounds;
                    if (left > bounds.TopLeft.X) left = bounds.TopLeft.X;
                    if (top > bounds.TopLeft.Y) top = bounds.TopLeft.Y;
                    if (right < bounds.BottomRight.X) right = bounds.BottomRight.X;
                    if (bottom < bounds.BottomRight.Y) bottom = bounds.BottomRight.Y;

                    // A z-index of -1 draws the zones beneath panel children that keep the default
                    // z-index of 0.
                    Panel.SetZIndex(useZone.Path, -1);
                    dt.DesignPanel.Children.Add(useZone.Path);
                }

                // Example: bounds (0,0)-(4,4) and (2,3)-(8,11) give left 0, top 0, right 8, bottom
                // 11, so the result is Rect(0,0,8,11).
                compositeRect = new Rect(left, top, right - left, bottom - top);
            }
            catch { }
            return compositeRect;
        }

        /// <summary>
        /// Joins every element except the last with "-" and drops the last, which holds the view
        /// name. For example {"Tab A ", " Sub ", " SW View"} gives "Tab A - Sub ", and callers trim
        /// that. One element, or none, gives an empty string.
        /// </summary>
        private string AssembleString(string[] splitStrings)
        {
            string assembled = string.Empty;
            int partCount = splitStrings.Count() - 1;
            for (int index = 0; index < partCount; index++)
            {
                assembled += splitStrings[index];
                if (index < partCount - 1) assembled += "-";
            }
            return assembled;
        }

        /// <summary>
        /// Walks ProjectOutput.Instance.Selected3DViews and captures a part image and a drawing
        /// image for each view it can resolve. Every resolved view is appended to the shared Views
        /// list. The part images are returned only when exportFiles is true, so otherwise the list
        /// comes back empty.
        /// </summary>
        List<RenderTargetBitmap> Create3DImagesForPrinting(bool exportFiles, int quality)
        {
            // Maximizing and then calling UpdateLayout forces an immediate layout pass, so the
            // viewport sizes read during capture reflect the maximized window. The original state
            // is restored after the loop.
            WindowState curWindowState = WindowState;
            this.WindowState = System.Windows.WindowState.Maximized;
            this.UpdateLayout();

            DesignTab curDesignWindow = null;
            int curTabIndex = tabControl.SelectedIndex;

            // Both capture methods clear this shared list first, so running either one replaces
            // whatever the other stored.
            Data_Structures.PrintedViews3DInformation.Instance.Views.Clear();

            List<RenderTargetBitmap> rtbImages = new List<RenderTargetBitmap>();

            // Nothing in this method changes this flag, so CaptureDrawingImage always receives
            // false for it here.
            bool needsToBeExported = false;

            foreach (string viewString in Data_Structures.ProjectOutput.Instance.Selected3DViews)
            {
                Data_Structures.PrintedView3DInformation printedView = new Data_Structures.PrintedView3DInformation();
                // A string with exactly one hyphen splits directly into tab and view. Otherwise
                // the last part is the view and the rest is rejoined as the tab name. With no
                // hyphen the tab name becomes empty, so the entry is skipped unless some tab's
                // header text is empty.
                string[] splitStrings = viewString.Split('-');
                string tabName;
                string viewName;
                if (splitStrings.Count() != 2)
                {
                    tabName = AssembleString(splitStrings).Trim();
                    Console.WriteLine(tabName);
                    viewName = splitStrings.Last().Trim();
                }
                else
                {
                    tabName = splitStrings[0];
                    tabName = splitStrings[0].Trim();
                    viewName = splitStrings[1].Trim();
                }

                //find the designwindow and viewinfo
                curDesignWindow = null;
                // Every tab is scanned and the last header match wins. The header text is compared
                // without trimming, so it must equal the trimmed tabName exactly. A tab whose
                // header is not a StackPanel whose first child is a TextBlock throws inside the
                // try and is passed over.
                foreach (TabItem curTab in tabControl.Items)
                {
                    try
                    {
                        if (curTab is DesignTab)
                        {
                            DesignTab curDW = curTab as DesignTab;
                            StackPanel curSP = curDW.Header as StackPanel;
                            if ((curSP.Children[0] as TextBlock).Text == tabName) curDesignWindow = curDW;
                        }
                    }
                    catch { }
                }

                if (curDesignWindow == null)
                {
                    continue;
                }
                else
                {
                    // Making the found tab the selected item puts its viewport on screen before
                    // the camera is moved and the image is captured.
                    this.tabControl.SelectedItem = curDesignWindow;
                }

                // viewData is a lazy query that re-runs on every First() call. When no view has
                // this name, the entry is skipped before any camera state is touched.
                IEnumerable<Data_Structures.ViewInformation> viewData = curDesignWindow.ViewList.Where(vInfo => vInfo.Name == viewName);
                if(viewData.Count() == 0)
                {
                    continue;
                }
                // The target, distance, angle, rotation and 2D mode are saved here and written
                // back after the capture. The viewport's Center is the value saved, and it is
                // later restored into Target.
                System.Windows.Media.Media3D.Point3D curTarget = curDesignWindow.ViewPort3d.Center;
                double curDistance = curDesignWindow.ViewPort3d.CameraDistance;
                double curAngle = curDesignWindow.ViewPort3d.CameraAngle;
                double curRotation = curDesignWindow.ViewPort3d.RotationAngle;
                curDesignWindow.ViewPort3d.UpdateLayout();
                bool curMode = curDesignWindow.Mode2D;
                curDesignWindow.Toggle2D3D(curDesignWindow, false, false, false);


                string[] cameraCoordinates = new string[2];
                // The use zone width and length fall back to 8 when they are 0. Index 0 of the
                // result holds a distance and index 1 holds a target point string. An empty entry
                // leaves that camera value as it is, and a malformed one makes Parse throw out of
                // this method.
                cameraCoordinates = curDesignWindow.CalculateCameraZoom(
                                curDesignWindow.KCD_Data.UseZoneWidth != 0 ? curDesignWindow.KCD_Data.UseZoneWidth : 8,
                                curDesignWindow.KCD_Data.UseZoneLength != 0 ? curDesignWindow.KCD_Data.UseZoneLength : 8,
                                viewData.First().CameraAngle,
                                viewData.First().RotationAngle);

                if (cameraCoordinates[1] != string.Empty) curDesignWindow.ViewPort3d.Target = Point3D.Parse(cameraCoordinates[1]);
                if (cameraCoordinates[0] != string.Empty) curDesignWindow.ViewPort3d.CameraDistance = double.Parse(cameraCoordinates[0]);
                curDesignWindow.ViewPort3d.RotationAngle = viewData.First().RotationAngle;

                curDesignWindow.ZoomToExtents3DForPrinting();
                curDesignWindow.ZoomToExtents3DForPrinting();


                // The four corner views keep the zoom computed above. Any other saved view
                // overwrites it with its own stored position, distance, angle, rotation and
                // target.
                List<string> defaultViewNames = new List<string>() { "SW View", "SE View", "NW View", "NE View" };
                if (!defaultViewNames.Contains(viewData.First().Name))
                {
                    curDesignWindow.ViewPort3d.CameraPosition = viewData.First().CameraPosition;
                    curDesignWindow.ViewPort3d.CameraDistance = viewData.First().CameraDistance;
                    curDesignWindow.ViewPort3d.CameraAngle = viewData.First().CameraAngle;
                    curDesignWindow.ViewPort3d.RotationAngle = viewData.First().RotationAngle;
                    curDesignWindow.ViewPort3d.Target = viewData.First().Target;
                }

                int part3dimagewidth = 96;
                double part3DImageWidth = Math.Round(curDesignWindow.ViewPort3d.ActualWidth, 0);
                double part3DImageHeight = Math.Round(curDesignWindow.ViewPort3d.ActualHeight, 0);
                RenderTargetBitmap part3DImage = CaptureViewport3D(curDesignWindow.ViewPort3d, part3dimagewidth, quality, false);

                printedView.PartImage = part3DImage;
                // The drawing image takes its quality from the shared RenderQuality setting, not
                // from the quality parameter, which only goes to the part image.
                printedView.DrawingImage = CaptureDrawingImage(curDesignWindow, Data_Structures.PrintedViews3DInformation.Instance.RenderQuality, 192, needsToBeExported, false, false);


                // Only part images are collected for the caller, while drawing images stay on the
                // printedView.
                if (exportFiles)
                {
                    rtbImages.Add(part3DImage);
                }

                printedView.Title = "3D VIEW";
                // The title comes from the rotation rounded to an integer: 124.6 rounds to 125 and
                // gives "SW VIEW". Math.Round rounds halves to even, so 124.5 becomes 124 and
                // falls to the default. Custom rotations such as 90 keep "3D VIEW".
                switch ((int)Math.Round(curDesignWindow.ViewPort3d.RotationAngle))
                { 
                    case (125):
                        printedView.Title = "SW VIEW";
                        break;

                    case (-125):
                        printedView.Title = "NW VIEW";
                        break;

                    case (55):
                        printedView.Title = "SE VIEW";
                        break;

                    case (-55):
                        printedView.Title = "NE VIEW";
                        break;

                    default:
                        break;
                }
                printedView.ProjectName = Data_Structures.ProjectProperties.Instance.ProjectName;
                printedView.ProjectNumber = Data_Structures.ProjectProperties.Instance.ProjectNumber;
                printedView.StructureNumber = curDesignWindow.KCD_Data.StructureNumber;
                string ageRange = Utilities.Utilities.ConvertAgeRange(curDesignWindow.KCD_Data.AgeRange);
                // An empty converted age range leaves AgeRange at the value the new
                // PrintedView3DInformation starts with.
                if (ageRange != string.Empty) printedView.AgeRange = ageRange;
                // System type codes are matched without regard to case through ToUpper. An
                // unrecognized code leaves SystemType unset, and a null SystemType throws.
                switch (curDesignWindow.KCD_Data.SystemType.ToUpper())
                {
                    case ("R5"):
                        printedView.SystemType = "R5";
                        break;
                    case ("R35"):
                        printedView.SystemType =  "R3.5";
                        break;
                    case ("RH3"):
                        printedView.SystemType = "RV Hybrid 3.5";
                        break;
                    case ("RH5"):
                        printedView.SystemType = "RV Hybrid 5";
                        break;
                    case ("RV5"):
                        printedView.SystemType = "Revolution";
                        break;
                }
                printedView.RepName = Data_Structures.DealerInformation.Instance.CompanyName;
                printedView.DrawnBy = string.Empty;
                printedView.ProductType = curDesignWindow.KCD_Data.ProductType; 

                Data_Structures.PrintedViews3DInformation.Instance.Views.Add(printedView);

                // Restores the saved target, distance, angle and rotation. CameraPosition was
                // overwritten for custom views and is not part of what was saved.
                curDesignWindow.ViewPort3d.Target = curTarget;
                curDesignWindow.ViewPort3d.CameraDistance = curDistance;
                curDesignWindow.ViewPort3d.CameraAngle = curAngle;
                curDesignWindow.ViewPort3d.RotationAngle = curRotation;
                curDesignWindow.ViewPort3d.UpdateLayout();
                curDesignWindow.Mode2D = curMode;
                // Returns the tab to the 2D or 3D mode it had before the capture.
                curDesignWindow.Toggle2D3D(curDesignWindow, curMode, !curMode, false);
            }

            // The selected tab and window state are restored only after every view, so an
            // exception thrown inside the loop leaves the window maximized.
            tabControl.SelectedIndex = curTabIndex;
        
            this.WindowState = curWindowState;
            this.UpdateLayout();
            return rtbImages;
        }

        /// <summary>
        /// Same walk as Create3DImagesForPrinting but over the caller's SelectedViews. It captures
        /// only drawing images, at the given quality and optionally transparent, and returns them
        /// in the order their views resolved. Elevation views get an orthographic camera and a flat
        /// angle.
        /// </summary>
        public List<System.Drawing.Image> CreateDrawingImagesForPrinting(int quality, List<string> SelectedViews, bool transparent)
        {
            string curPageSize = Data_Structures.PrintedViews3DInformation.Instance.PaperSize;
            WindowState curWindowState = WindowState;
            this.WindowState = System.Windows.WindowState.Maximized;
            this.UpdateLayout();

            int curTabIndex = tabControl.SelectedIndex;

            Data_Structures.PrintedViews3DInformation.Instance.Views.Clear();

            List<System.Drawing.Image> drawingImages = new List<System.Drawing.Image>();

            Dictionary<string, DesignTab> tabList = new Dictionary<string, DesignTab>();

            // Builds a map from trimmed header text to tab once, before the view loop. With
            // duplicate headers the first tab wins, the opposite of the last-match scan in
            // Create3DImagesForPrinting. PopulateColorsPanel runs on every design tab, whether or
            // not it is selected.
            foreach (TabItem curTab in tabControl.Items)
            {
                try
                {
                    if (curTab is DesignTab)
                    {
                        DesignTab curDW = curTab as DesignTab;
                        if (curDW != null)
                        {
                            curDW.PopulateColorsPanel(true, true, true);
                            //Header
                            StackPanel curSP = curDW.Header as StackPanel;
                            string curTabString = ((curSP.Children[0] as TextBlock).Text).Trim();

                            //Add tab to dictionary
                            if (!tabList.ContainsKey(curTabString)) tabList.Add(curTabString, curDW);
                        }
                    }
                }
                catch { }
            }

            foreach (string viewString in SelectedViews)
            {
                Data_Structures.PrintedView3DInformation printedView = new Data_Structures.PrintedView3DInformation();
                string[] splitStrings = viewString.Split('-');
                string tabName;
                string viewName;
                if (splitStrings.Count() != 2)
                {
                    tabName = AssembleString(splitStrings).Trim();
                    Console.WriteLine(tabName);
                    viewName = splitStrings.Last().Trim();
                }
                else
                {
                    tabName = splitStrings[0];
                    tabName = splitStrings[0].Trim();
                    viewName = splitStrings[1].Trim();
                }

                //find the designwindow and viewinfo
                DesignTab curDesignWindow = null;

                // A tab name that is not in the map, including the empty name produced by a string
                // with no hyphen, skips the entry.
                if (tabList.ContainsKey(tabName)) curDesignWindow = tabList[tabName];
                if (curDesignWindow == null)
                {
                    continue;
                }
                else
                {
                    this.tabControl.SelectedItem = curDesignWindow;
                }

                // The four exact elevation names switch the tab to an orthographic camera. This
                // happens before the view lookup, so the switch takes effect even when the entry
                // is then skipped, and nothing later in this method switches it back.
                List<string> elevationViewNames = new List<string>() { "Front Elevation", "Back Elevation", "Left Elevation", "Right Elevation" };
                if (elevationViewNames.Contains(viewName) && curDesignWindow.ViewPort3d.CameraType != Data_Structures.ViewInformation.CameraEnum.Orthographic)
                {
                    curDesignWindow.SwitchOrtho3DCamera(curDesignWindow);
                }

                IEnumerable<Data_Structures.ViewInformation> viewData = curDesignWindow.ViewList.Where(vInfo => vInfo.Name == viewName);
                if (viewData.Count() == 0)
                {
                    continue;
                }
                System.Windows.Media.Media3D.Point3D curTarget = curDesignWindow.ViewPort3d.Center;
                double curDistance = curDesignWindow.ViewPort3d.CameraDistance;
                double curAngle = curDesignWindow.ViewPort3d.CameraAngle;
                double curRotation = curDesignWindow.ViewPort3d.RotationAngle;
                curDesignWindow.ViewPort3d.UpdateLayout();
                bool curMode = curDesignWindow.Mode2D;
                curDesignWindow.Toggle2D3D(curDesignWindow, false, false, false);

                // A saved CameraPosition at the origin means the view carries no stored camera.
                // The view is then zoomed to extents, and a listed elevation gets angle 0.
                // Otherwise only the saved target is applied here.
                if (viewData.First().CameraPosition == new Point3D(0, 0, 0))
                {
                    curDesignWindow.ZoomToExtents3D(curDesignWindow, false, 0);
                    curDesignWindow.ZoomToExtents3D(curDesignWindow, false, 0);
                    if (elevationViewNames.Contains(viewData.First().Name))
                    {
                        curDesignWindow.ViewPort3d.CameraAngle = 0;
                    }
                }
                else
                {
                    curDesignWindow.ViewPort3d.Target = viewData.First().Target;
                }


                if (!viewData.First().Name.ToUpper().Contains("ELEVATION"))
                {
                    string[] cameraCoordinates = new string[2];
                    cameraCoordinates = curDesignWindow.CalculateCameraZoom(
                                    curDesignWindow.KCD_Data.UseZoneWidth != 0 ? curDesignWindow.KCD_Data.UseZoneWidth : 8,
                                    curDesignWindow.KCD_Data.UseZoneLength != 0 ? curDesignWindow.KCD_Data.UseZoneLength : 8,
                                    viewData.First().CameraAngle,
                                    viewData.First().RotationAngle);

                    if (cameraCoordinates[1] != string.Empty) curDesignWindow.ViewPort3d.Target = Point3D.Parse(cameraCoordinates[1]);
                    if (cameraCoordinates[0] != string.Empty) curDesignWindow.ViewPort3d.CameraDistance = double.Parse(cameraCoordinates[0]);
                    curDesignWindow.ViewPort3d.RotationAngle = viewData.First().RotationAngle;

                    curDesignWindow.ZoomToExtents3DForPrinting();
                    curDesignWindow.ZoomToExtents3DForPrinting();

                    List<string> defaultViewNames = new List<string>() { "SW View", "SE View", "NW View", "NE View" };
                    if (!defaultViewNames.Contains(viewData.First().Name))
                    {
                        curDesignWindow.ViewPort3d.CameraPosition = viewData.First().CameraPosition;
                        curDesignWindow.ViewPort3d.CameraDistance = viewData.First().CameraDistance;
                        curDesignWindow.ViewPort3d.CameraAngle = viewData.First().CameraAngle;
                        curDesignWindow.ViewPort3d.RotationAngle = viewData.First().RotationAngle;
                        curDesignWindow.ViewPort3d.Target = viewData.First().Target;
                    }

                    curDesignWindow.ViewPort3d.UpdateLights();
                }
                else
                {
                    curDesignWindow.ViewPort3d.CameraAngle = 0;
                    curDesignWindow.ViewPort3d.RotationAngle = viewData.First().RotationAngle;
                    curDesignWindow.ViewPort3d.CameraWidth = 500;
                    curDesignWindow.ZoomToExtents3D(curDesignWindow, false, 0);
                    curDesignWindow.ZoomToExtents3D(curDesignWindow, false, 0);
                }

                // The 192 and false arguments are fixed, while quality and transparent come from
                // the caller. Entries that were skipped add nothing to the returned list.
                printedView.DrawingImage = CaptureDrawingImage(curDesignWindow, quality, 192, false, transparent, false);

                drawingImages.Add(printedView.DrawingImage);

                printedView.Title = "3D VIEW";
                // The same rounding of the rotation angle decides the title as in
                // Create3DImagesForPrinting. Elevations keep "3D VIEW" unless their rotation
                // rounds to one of the four corner angles.
                switch ((int)Math.Round(curDesignWindow.ViewPort3d.RotationAngle))
                {
                    case (125):
                        printedView.Title = "SW VIEW";
                        break;

                    case (-125):
                        printedView.Title = "NW VIEW";
                        break;

                    case (55):
                        printedView.Title = "SE VIEW";
                        break;

                    case (-55):
                        printedView.Title = "NE VIEW";
                        break;

                    default:
                        break;
                }
                printedView.ProjectName = Data_Structures.ProjectProperties.Instance.ProjectName;
                printedView.ProjectNumber = Data_Structures.ProjectProperties.Instance.ProjectNumber;
                printedView.StructureNumber = curDesignWindow.KCD_Data.StructureNumber;
                string ageRange = Utilities.Utilities.ConvertAgeRange(curDesignWindow.KCD_Data.AgeRange);
                if (ageRange != string.Empty) printedView.AgeRange = ageRange;
                switch (curDesignWindow.KCD_Data.SystemType.ToUpper())
                {
                    case ("R5"):
                        printedView.SystemType = "R5";
                        break;
                    case ("R35"):
                        printedView.SystemType = "R3.5";
                        break;
                    case ("RH3"):
                        printedView.SystemType = "RV Hybrid 3.5";
                        break;
                    case ("RH5"):
                        printedView.SystemType = "RV Hybrid 5";
                        break;
                    case ("RV5"):
                        printedView.SystemType = "Revolution";
                        break;
                }
                printedView.RepName = Data_Structures.DealerInformation.Instance.CompanyName;
                printedView.DrawnBy = string.Empty;
                printedView.ProductType = curDesignWindow.KCD_Data.ProductType;

                Data_Structures.PrintedViews3DInformation.Instance.Views.Add(printedView);

                // Unlike Create3DImagesForPrinting, only the 2D mode is put back here. The target,
                // distance, angle and rotation saved above are not written back to the viewport.
                curDesignWindow.ViewPort3d.UpdateLayout();
                curDesignWindow.Mode2D = curMode;
                curDesignWindow.Toggle2D3D(curDesignWindow, curMode, !curMode, false);
            }

            // Restores the originally selected tab and then the window state, with a final layout
            // pass so the window redraws at its previous size.
            tabControl.SelectedIndex = curTabIndex;

            this.WindowState = curWindowState;
            this.UpdateLayout();
            return drawingImages;
        }
    }
}
