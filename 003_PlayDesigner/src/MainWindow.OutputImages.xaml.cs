/*
 * Produces printable output from the project's design tabs. Two capture routines walk a list of
 * "system - view" names, select the matching design tab, pose its 3D camera for that view, capture
 * an image and record a PrintedView3DInformation with project, structure and system details in the
 * shared PrintedViews3DInformation list. One returns System.Drawing images from
 * CaptureCroppedDrawingImage; the other renders PNG streams through HelixToolkit's BitmapExporter.
 * Both maximize the window while they work, then restore the selected tab, the window state and
 * each tab's 2D/3D mode, so they must run on the UI thread. CreateOutput builds a PdfSharp
 * document from the output options, saves it under a name made from the project and the server
 * time, and opens it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using Image = System.Drawing.Image;

namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region IPrintDocument

        /// <summary>
        /// Captures one image for each entry in SelectedViews that names an open design tab and one
        /// of that tab's saved views. The returned list and the shared Views list follow
        /// SelectedViews order, and skipped entries leave no gap. quality, scalefactor and
        /// transparent are passed straight to CaptureCroppedDrawingImage.
        /// </summary>
        public List<Image> CreateElevationImagesForPrinting(int quality, double scalefactor, List<string> SelectedViews, bool transparent)
        {
            // The process is:
            // 1) Store the current values for the displays and 2D mode
            // 2) Switch to 3D View
            // 3) Change the view angle to the proper elevation
            // 4) Capture the Screen
            // 5) Restore view values

            WindowState savedState = WindowState; // save size

            // Maximizing gives the viewports more room before capture. UpdateLayout forces a WPF
            // layout pass so the new size is in place before any camera work starts.
            WindowState = WindowState.Maximized;

            UpdateLayout();

            List<Image> imageList = new List<Image>();

            int selectedTabIndex = 0;

            // The tab the user had open is kept so it can be reselected once the loop has switched
            // tabs for each view.
            selectedTabIndex = tabControl.SelectedIndex;

            // The shared singleton list is emptied first, so after this call it holds only the
            // views captured in this run.
            PrintedViews3DInformation.Instance.Views.Clear();

            // find the tabs by system name - cant just assume tab with same index because if user created drawings in a different order
            // the tab index will be off.
            Dictionary<string, DesignTab> designTabs = new Dictionary<string, DesignTab>();
            // Builds a lookup from trimmed header text to design tab. Any tab whose header is not
            // a StackPanel with a TextBlock first child throws inside the try and is left out
            // silently.
            foreach (TabItem ti in tabControl.Items)
            {
                try
                {
                    if (ti is DesignTab)
                    {
                        DesignTab dt = ti as DesignTab;

                        if (dt != null)
                        {
                            // Called on every design tab before any view is captured.
                            dt.PopulateColorsPanel(true, true, true);

                            StackPanel dtHeaderPanel = dt.Header as StackPanel;

                            string headerStr = (dtHeaderPanel.Children[0] as TextBlock).Text.Trim();

                            // When two tabs share a header, the first one stays in the lookup.
                            if (!designTabs.ContainsKey(headerStr)) designTabs.Add(headerStr, dt);
                        }
                    }
                }
                catch { }
            }

            foreach (string str in SelectedViews)
            {
                string Elevationname;

                PrintedView3DInformation ThreeDView = new PrintedView3DInformation();

                // Splitting "110 Structure Name1 - Front Elevation" on '-' gives "110 Structure
                // Name1 " and " Front Elevation", which are trimmed into the system key and the
                // view name. If the system name holds more hyphens, the pieces go through
                // AssembleString to form the key, and the last piece is the view name.
                string[] splitStr = str.Split('-');
                string systemStr;

                if (splitStr.Count() == 2)
                {
                    systemStr = splitStr[0].Trim();
                    Elevationname = splitStr[1].Trim();
                }
                else // must contain system number eg "110 Structure Name1 - Front Elevation"
                {
                    systemStr = AssembleString(splitStr).Trim();
                    Console.WriteLine(systemStr);
                    Elevationname = splitStr.Last().Trim();
                }

                DesignTab dt = null;
                // Entries whose system key matches no open design tab are skipped without any
                // message.
                if (designTabs.ContainsKey(systemStr)) dt = designTabs[systemStr];

                if (dt == null)
                {
                    continue;
                }

                // found a displayed tab item we want to look for the selected 3D Views in
                tabControl.SelectedItem = dt;

                // The four straight-on elevations are captured with an orthographic camera. The
                // tab is switched only when it is not already orthographic.
                List<string> NeedOrthoCameraList = new List<string>() { "Front Elevation", "Back Elevation", "Left Elevation", "Right Elevation" };
                if (NeedOrthoCameraList.Contains(Elevationname))
                {
                    if (dt.ViewPort3d.CameraType != ViewInformation.CameraEnum.Orthographic)
                    {
                        dt.SwitchDesignTabToOrthoCam(dt);
                    }
                }

                // filteredList is a lazy LINQ query, so each First() call below runs the name
                // match again over ViewList. An entry with no matching saved view is skipped.
                IEnumerable<ViewInformation> filteredList = dt.ViewList.Where(vInfo => vInfo.Name == Elevationname);

                if (filteredList.Count() == 0)
                {
                    continue;
                }

                Point3D oldCenter = dt.ViewPort3d.Center;
                double prevCameraDistance = dt.ViewPort3d.CameraDistance;
                double prevCameraAngle = dt.ViewPort3d.CameraAngle;
                double prevRotationAngle = dt.ViewPort3d.RotationAngle;

                dt.ViewPort3d.UpdateLayout();

                // The tab's 2D flag is kept so the Toggle2D3D call after capture can put the tab
                // back in the mode it was in.
                bool prevMode = dt.Mode2D;

                dt.Toggle2D3D(dt, false, false, false);

                // this weird combo of things finally created the Rear Elevation correctly
                // first set the SW View to the desired system zoom and orientation
                // then call the ZoomToExtents
                if (filteredList.First().CameraPosition == new Point3D(0, 0, 0) ||
                    filteredList.First().CameraPosition == new Point3D())
                {
                    // this gets around a bizarro error where the Camera is djusted to Orthographic and the position
                    // is not in the xml because xml gets saved adding the saveState. The side() overrides are not perfect
                    dt.ZoomToExtents3D(dt, false, 0);

                    // since we are now in Ortho mode we need to override the angle
                    if (NeedOrthoCameraList.Contains(filteredList.First().Name))
                    {
                        //Elevation
                        dt.ViewPort3d.CameraAngle = 0;
                    }//end if

                }
                else
                {
                    // A saved view with a real camera position gives its saved target as the
                    // look-at point.
                    dt.ViewPort3d.Target = filteredList.First().Target;
                }

                // Views whose name lacks "ELEVATION", such as "SW View", are framed from the use
                // zone. A zone width or length of 0 falls back to 8.0, so a 0 by 12 zone is passed
                // as 8.0 by 12.0.
                if (!filteredList.First().Name.ToUpper().Contains("ELEVATION"))
                {
                    string[] retStr = new string[2];
                    retStr = dt.CalculateCameraZoom(dt.KCD_Data.UseZoneWidth == 0.0 ? 8.0 : dt.KCD_Data.UseZoneWidth,
                    dt.KCD_Data.UseZoneLength == 0.0 ? 8.0 : dt.KCD_Data.UseZoneLength,
                        filteredList.First().CameraAngle, filteredList.First().RotationAngle);

                    // CalculateCameraZoom returns the distance in slot 0 and the target as text in
                    // slot 1. An empty slot leaves the current value as it is.
                    if (retStr[1] != string.Empty)  dt.ViewPort3d.Target = Point3D.Parse(retStr[1]);
                    if (retStr[0] != string.Empty)  dt.ViewPort3d.CameraDistance = double.Parse(retStr[0]);

                    dt.ViewPort3d.RotationAngle = filteredList.First().RotationAngle;

                    // the first ZoomToExtents3D was not taking into account changes from previous
                    // renders and was using existing values which resulted in off-size images.
                    dt.ZoomToExtents3DForPrinting();

                    dt.ZoomToExtents3DForPrinting();

                    // The four corner views keep the framing the zoom calls produced. Any other
                    // non-elevation view has its saved camera values applied on top.
                    List<string> NotSides = new List<string>() { "SW View", "SE View", "NW View", "NE View" };
                    if (!NotSides.Contains(filteredList.First().Name))
                    {
                        // need to do this AFTER the last call or else the CameraPosition results will be off for the respective view
                        dt.ViewPort3d.CameraPosition = filteredList.First().CameraPosition;
                        dt.ViewPort3d.CameraDistance = filteredList.First().CameraDistance;
                        dt.ViewPort3d.CameraAngle = filteredList.First().CameraAngle;
                        dt.ViewPort3d.RotationAngle = filteredList.First().RotationAngle;
                        dt.ViewPort3d.Target = filteredList.First().Target;
                    }

                    // Lights are updated after the camera is posed, so the lighting matches the
                    // final position.
                    dt.ViewPort3d.UpdateLights();
                    
                }
                else
                {
                    // Elevations use a level camera (angle 0) at the saved rotation, then are
                    // zoomed to extents twice, the same as the printing zoom above.
                    dt.ViewPort3d.CameraAngle = 0;
                    dt.ViewPort3d.RotationAngle = filteredList.First().RotationAngle;

                    dt.ZoomToExtents3D(dt, false, 0);
                    dt.ZoomToExtents3D(dt, false, 0);
                }

                // The same image object is stored on the view record and added to the returned
                // list.
                ThreeDView.DrawingImage = CaptureCroppedDrawingImage(dt, quality, scalefactor, false, transparent, false);

                imageList.Add(ThreeDView.DrawingImage);

                ThreeDView.Title = "3D VIEW";
                // The title comes from the rounded rotation angle. For example, 54.6 rounds to 55
                // and gives "SE VIEW"; any angle other than ±55 or ±125 keeps "3D VIEW".
                switch (Math.Round(dt.ViewPort3d.RotationAngle))
                {
                    case 55:
                        ThreeDView.Title = "SE VIEW";
                        break;
                    case -55:
                        ThreeDView.Title = "NE VIEW";
                        break;
                    case 125:
                        ThreeDView.Title = "SW VIEW";
                        break;
                    case -125:
                        ThreeDView.Title = "NW VIEW";
                        break;
                }

                ThreeDView.ProjectName = ProjectProperties.Instance.ProjectName;
                ThreeDView.ProjectNumber = ProjectProperties.Instance.ProjectNumber;
                ThreeDView.StructureNumber = dt.KCD_Data.StructureNumber;
                string AgeRange = Utilities.Utilities.ConvertAgeRange(dt.KCD_Data.AgeRange);
                // The age range is set only when the converted text is not empty, so otherwise the
                // record keeps its default.
                if (AgeRange != string.Empty) ThreeDView.AgeRange = AgeRange;
                // Short system codes are mapped to their display names. An unknown code leaves
                // SystemType unset.
                switch (dt.KCD_Data.SystemType.ToUpper())
                {
                    case "R5":
                        ThreeDView.SystemType = "R5";
                        break;
                    case "R35":
                        ThreeDView.SystemType = "R3.5";
                        break;
                    case "RH3":
                        ThreeDView.SystemType = "RV Hybrid 3.5";
                        break;
                    case "RH5":
                        ThreeDView.SystemType = "RV Hybrid 5";
                        break;
                    case "RV5":
                        ThreeDView.SystemType = "Revolution";
                        break;
                }

                // The rep name comes from the dealer's company name, and DrawnBy is always left
                // blank for these records.
                ThreeDView.RepName = DealerInformation.Instance.CompanyName;
                ThreeDView.DrawnBy = string.Empty;
                ThreeDView.ProductType = dt.KCD_Data.ProductType;

                PrintedViews3DInformation.Instance.Views.Add(ThreeDView);

                dt.ViewPort3d.UpdateLayout();

                // Mode2D is set back before Toggle2D3D is called with the saved mode and its
                // opposite, so the tab returns to the mode it had before capture.
                dt.Mode2D = prevMode;
                dt.Toggle2D3D(dt, prevMode, !prevMode, false);

            }

            // Reselects the tab the user had open, then restores the window size and runs a layout
            // pass so the UI shows the restored state.
            tabControl.SelectedIndex = selectedTabIndex;

            WindowState = savedState; // resture size

            UpdateLayout();

            return imageList;
        }

        /// <summary>
        /// Creates a PrintedView3DInformation with an imageStream instead of a
        /// Bitmap because the Render produced a System.StackOverflowException when the Bitmap and the 
        /// exportFiles flag are true.
        /// </summary>
        /// <param name="exportFiles">WHether the Dll will export the file or not</param>
        /// <returns>a list of Stream objects</returns>
        private List<Stream> CreateHelix3DImagesForPrinting(bool exportFiles)
        {
            // Follows the same capture flow as CreateElevationImagesForPrinting, but reads the
            // view list from ProjectOutput.Instance.Selected3DViews and renders with
            // BitmapExporter. Unlike that method, it puts each tab's camera back after capture.
            var savedState = WindowState; // save size

            WindowState = WindowState.Maximized;

            UpdateLayout();

            int selectedTabIndex = tabControl.SelectedIndex;

            PrintedViews3DInformation.Instance.Views.Clear();

            List<Stream> imageList = new List<Stream>();


            // Each entry has the same "system - view" form used above and is split the same way.
            foreach (var str in ProjectOutput.Instance.Selected3DViews)
            {
                string viewName;

                var threeDView = new PrintedView3DInformation();
                string[] splitStr = str.Split('-');
                string systemStr;

                if (splitStr.Count() == 2)
                {
                    systemStr = splitStr[0];
                    systemStr = splitStr[0].Trim();
                    viewName = splitStr[1].Trim();
                }
                else // must contain system number eg "110 Structure Name1 - Front Elevation"
                {
                    systemStr = AssembleString(splitStr).Trim();
                    Console.WriteLine(systemStr);
                    viewName = splitStr.Last().Trim();
                }

                DesignTab targetDT = null;
                // The header is matched exactly, without trimming, against the trimmed system key.
                // When several tabs match, the last one wins. Tabs whose header has a different
                // shape throw inside the try and are ignored.
                foreach (TabItem ti in tabControl.Items)
                {
                    try
                    {
                        if (ti is DesignTab)
                        {
                            var dt = ti as DesignTab;
                            var dtHeaderPanel = (StackPanel) dt.Header;
                            if (((TextBlock) dtHeaderPanel.Children[0]).Text == systemStr)
                                targetDT = dt;
                        }
                    }
                    catch (Exception) { }
                }

                // if desgin tab not found skip it, this can happen if the user tries to load an older
                // project
                if (targetDT == null)
                {
                    continue;
                }
                tabControl.SelectedItem = targetDT;

                IEnumerable<ViewInformation> filteredList = targetDT.ViewList.Where(vInfo => vInfo.Name == viewName);

                if (filteredList.Count() == 0)
                {
                    continue;
                }

                // These camera values are restored once the view has been rendered, so the tab
                // looks as it did before output.
                Point3D oldCenter = targetDT.ViewPort3d.Center;
                double prevCameraDistance = targetDT.ViewPort3d.CameraDistance;
                double prevCameraAngle = targetDT.ViewPort3d.CameraAngle;
                double prevRotationAngle = targetDT.ViewPort3d.RotationAngle;

                targetDT.ViewPort3d.UpdateLayout();

                var prevMode = targetDT.Mode2D;

                // Unlike the elevation capture, every view here is framed from the use zone,
                // elevations included, with 8.0 standing in for a zero width or length.
                targetDT.Toggle2D3D(targetDT, false, false, false);

                string[] retStr = new string[2];
                retStr = targetDT.CalculateCameraZoom(targetDT.KCD_Data.UseZoneWidth == 0.0 ? 8.0 : targetDT.KCD_Data.UseZoneWidth,
                    targetDT.KCD_Data.UseZoneLength == 0.0 ? 8.0 : targetDT.KCD_Data.UseZoneLength,
                    filteredList.First().CameraAngle, filteredList.First().RotationAngle);

                if (retStr[1] != string.Empty) targetDT.ViewPort3d.Target = Point3D.Parse(retStr[1]);
                if (retStr[0] != string.Empty) targetDT.ViewPort3d.CameraDistance = double.Parse(retStr[0]);

                // The saved view's angles are applied after the zoom result, then the printing
                // zoom runs twice, as in the method above.
                targetDT.ViewPort3d.CameraAngle = filteredList.First().CameraAngle;
                targetDT.ViewPort3d.RotationAngle = filteredList.First().RotationAngle;

                // the first ZoomToExtents3D was not taking into account changes from previous
                // renders and was using existing values which resulted in off-size images.
                targetDT.ZoomToExtents3DForPrinting();

                targetDT.ZoomToExtents3DForPrinting();

                int quality = 96; // 96 was fairly small
                // The configured multiplier is normalised. The codes 11, 22, 33 and 44 become 1 to
                // 4, and anything else is clamped to the range 1 to 5. For example, 33 gives 3, 0
                // gives 1, and 7 is clamped to 5.
                int outputMultiplier = PlayDesignerConfigSettings.Output3DMultiplier;
                // enough users are setting this to the wrong thing so lets just override it to default values so we at 
                // least have SOMETHING that is reasonable
                switch (outputMultiplier)
                {
                    case 11:
                        outputMultiplier = 1;
                        break;
                    case 22:
                        outputMultiplier = 2;
                        break;
                    case 33:
                        outputMultiplier = 3;
                        break;
                    case 44:
                        outputMultiplier = 4;
                        break;
                }

                if (outputMultiplier > 5) outputMultiplier = 5; // scalefactor cannot exceed +5
                if (outputMultiplier < 1) outputMultiplier = 1; // scalefactor cannot be less than 1
                // A multiplier of 5, whether configured or clamped, is reduced by 4 to 1.
                if (outputMultiplier == 5)
                {
                    if (!((outputMultiplier - 4) < 1)) outputMultiplier = outputMultiplier - 4; // make it 1 for a normal drawing size
                }

                // The viewport's pixel size and the scaled size are written to the console for
                // diagnostics.
                double actualWidth = Math.Round(targetDT.ViewPort3d.ActualWidth, 0);
                double actualHeight = Math.Round(targetDT.ViewPort3d.ActualHeight, 0);
                Console.WriteLine(
                    $"[Create3DImagesForPrinting] Output Resolution: {actualWidth} x {actualHeight} ({actualWidth * outputMultiplier} x {actualHeight * outputMultiplier}) Multiplier: {outputMultiplier}");

                if (outputMultiplier == 5)
                {
                    // very wide viewports fall back to normal scaling
                    if (targetDT.ViewPort3d.ActualWidth > 2000) outputMultiplier = 1;

                }

                // The exporter writes a PNG with a transparent background at an oversampling of 3.
                BitmapExporter exporter = new BitmapExporter();
                exporter.Format = BitmapExporter.OutputFormat.Png;
                exporter.Background = Brushes.Transparent;
                exporter.OversamplingMultiplier = 3; // 3 is max - the larger the number the fuzzier the render
                Stream renderStream = null;

                // HelixToolkit BitmapExporter works better with filestreams than MemoryStreams
                // images come out transparent and off center with MemoryStreams
                string tempSpot =
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                    "\\tempRender.png";
                using (FileStream intermediateStream = File.Create(tempSpot))
                {
                    renderStream = intermediateStream;
                    exporter.Export(targetDT.ViewPort3d, renderStream);
                }

                // The view record always gets the stream. The returned list collects streams only
                // when exportFiles is true, so otherwise it comes back empty while the Views list
                // is still filled.
                threeDView.ImageStream = renderStream;
                if (exportFiles) imageList.Add(renderStream);

                threeDView.Title = "3D VIEW";
                // The title is chosen from the rounded rotation angle, the same way as in the
                // elevation capture.
                switch (Math.Round(targetDT.ViewPort3d.RotationAngle))
                {
                    case 55:
                        threeDView.Title = "SE VIEW";
                        break;
                    case -55:
                        threeDView.Title = "NE VIEW";
                        break;
                    case 125:
                        threeDView.Title = "SW VIEW";
                        break;
                    case -125:
                        threeDView.Title = "NW VIEW";
                        break;
                }

                threeDView.ProjectName = ProjectProperties.Instance.ProjectName;
                threeDView.ProjectNumber = ProjectProperties.Instance.ProjectNumber;
                threeDView.StructureNumber = targetDT.KCD_Data.StructureNumber;
                string AgeRange = Utilities.Utilities.ConvertAgeRange(targetDT.KCD_Data.AgeRange);
                if (AgeRange != string.Empty) threeDView.AgeRange = AgeRange;
                // Uses the same code-to-display-name mapping as the elevation capture.
                switch (targetDT.KCD_Data.SystemType.ToUpper())
                {
                    case "R5":
                        threeDView.SystemType = "R5";
                        break;
                    case "R35":
                        threeDView.SystemType = "R3.5";
                        break;
                    case "RH3":
                        threeDView.SystemType = "RV Hybrid 3.5";
                        break;
                    case "RH5":
                        threeDView.SystemType = "RV Hybrid 5";
                        break;
                    case "RV5":
                        threeDView.SystemType = "Revolution";
                        break;
                }
                threeDView.RepName = DealerInformation.Instance.CompanyName;
                threeDView.DrawnBy = string.Empty;
                threeDView.ProductType = targetDT.KCD_Data.ProductType;

                PrintedViews3DInformation.Instance.Views.Add(threeDView);

                // The camera is put back to the values saved before framing, and the target goes
                // back to the old center.
                targetDT.ViewPort3d.Target = oldCenter;
                targetDT.ViewPort3d.CameraDistance = prevCameraDistance;
                targetDT.ViewPort3d.CameraAngle = prevCameraAngle;
                targetDT.ViewPort3d.RotationAngle = prevRotationAngle;

                targetDT.ViewPort3d.UpdateLayout();

                // The tab's 2D/3D mode is restored the same way as in the elevation capture.
                targetDT.Mode2D = prevMode;
                targetDT.Toggle2D3D(targetDT, prevMode, !prevMode, false);
            }

            // The user's tab and the window size are restored once every view has been handled.
            tabControl.SelectedIndex = selectedTabIndex;

            WindowState = savedState; // resture size

            UpdateLayout();

            return imageList;
        }

        /// <summary>
        /// Asks the user for a custom 3D rendering image file.
        /// </summary>
        /// <returns>the selected file name or an empty string</returns>
        public string GetCustom3DImagesForPrinting()
        {
            // The window is maximized only while the dialog is open, then put back to its earlier
            // state.
            WindowState savedState = WindowState;

            WindowState = WindowState.Maximized;

            UpdateLayout();

            // Lets the user pick a JPG or PNG file, and RestoreDirectory returns the working
            // directory to where it was after the dialog closes.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog {Title = "Load Custom 3D Rendering", Filter = "Image Files|*.jpg;*.png", RestoreDirectory = true};
            dlg.ShowDialog();

            WindowState = savedState;

            UpdateLayout();

            // If the dialog is cancelled, FileName stays empty, so the method returns an empty
            // string.
            if (dlg.FileName != "")
            {
                return dlg.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the project's PDF from the ProjectOutput flags. outputTabs, CustomViewTabList and
        /// ElevationTabList are passed on to the page builders that need them, and any exception is
        /// shown to the user instead of being thrown.
        /// </summary>
        public void CreateOutput(List<object> outputTabs, List<PrintedView3DInformation> CustomViewTabList, Dictionary<Guid, ElevationViewInformation> ElevationTabList)
        {
            try
            {
                string PDFname = string.Empty;
                PdfDocument PDF = new PdfDocument();
                PDF.Info.Title = "PlayDesigner Output";
                bool NoSitePlanForDesignSummary = false;
                List<PdfPage> documentPages = new List<PdfPage>();
                // The shared output document is cleared before any pages are built, so pages from
                // an earlier run are not carried over.
                Output.Instance.ClearOutputDocument();
                // The time is read once from the SQL server and used for every page builder and
                // for the timestamp in the file name.
                DateTime ServerTime = SQL_Operations.GetSQLServerTime();

                // check if we need to export the render files
                bool ExportFiles = false;
                // Multiplier codes 11 to 55 mean the rendered 3D images should also be written to
                // files. Plain values such as 1 to 5 do not.
                switch (PlayDesignerConfigSettings.Output3DMultiplier)
                {
                    case 11:
                    case 22:
                    case 33:
                    case 44:
                    case 55:
                        ExportFiles = true;
                        break;
                }
                // The wait overlay is shown before the work starts and hidden on every exit path,
                // including the catch.
                WaitBorder.Visibility = Visibility.Visible;
                bool waitWithOutputDocs = false;
                // When this flag is true, the pages are built inline below. Otherwise the same
                // inputs are handed to CreateSyncOutput.
                if (waitWithOutputDocs)
                {
                    // Dispatcher.Invoke runs the lambda on the UI thread at ContextIdle priority,
                    // after pending work with higher priority, and does not return until the
                    // lambda has finished.
                    Dispatcher.Invoke(() =>
                    {
                        Image img = null;
                        // Each builder below receives the same PdfDocument. documentPages is
                        // overwritten by each call, so the final page count is read from PDF
                        // itself.
                        if (ProjectOutput.Instance.TitlePageDocument)
                        {
                            img = PlayDesignerGraphics.CreateTitleDrawingImageForPrinting(this, 1);
                            documentPages = Output.Instance.TitlePageDocument(this, ServerTime, img, PDF);
                        }

                        if (ProjectOutput.Instance.PlaygroundEquipmentManualCover)
                        {
                            // The title image is made again only when the title page did not
                            // already make it.
                            if (!ProjectOutput.Instance.TitlePageDocument)
                                img = PlayDesignerGraphics.CreateTitleDrawingImageForPrinting(this, 1);
                            documentPages = Output.Instance.CreatePEMCoverPage(this, ServerTime, PDF, img);
                        }

                        if (ProjectOutput.Instance.ClientLetter)
                        {
                            documentPages = Output.Instance.CreateClientLetterDocument(this, ServerTime, PDF);
                        }
                        // The design summary needs the site plan. Without it, a flag is set and a
                        // message is shown only if no pages were produced at all.
                        if (ProjectOutput.Instance.TopViewSite && ProjectOutput.Instance.DesignSummaryDocument)
                            documentPages = Output.Instance.CreateDesignSummaryDocument(this, ServerTime, PDF);
                        else if (!ProjectOutput.Instance.TopViewSite && ProjectOutput.Instance.DesignSummaryDocument)
                            NoSitePlanForDesignSummary = true;

                        if (ProjectOutput.Instance.TopViewStructure)
                        {
                            documentPages = Output.Instance.CreateTopView(this, outputTabs, ServerTime, PDF);
                        }

                        if (ProjectOutput.Instance.TopViewFooting)
                        {
                            documentPages = Output.Instance.CreateTopViewFootings(this, outputTabs, ServerTime, PDF);
                        }

                        if (ProjectOutput.Instance.TopViewSite)
                        {
                            // ADA counts are worked out again from every design tab before each
                            // site plan variant, and the result is kept in the window's fields.
                            DT_ADA_Counts_Dictionary = this.GetAllDesignTabCountsDictionary();
                            _SP_ADA_Counts = OverridesWindow.Instance.Calc_SP_ADA_Counts(_AutoCalcSitePlanCounts, false, _SP_ADA_Counts, DT_ADA_Counts_Dictionary);
                            documentPages = Output.Instance.CreateSitePlan(this, ServerTime, PDF, _SP_ADA_Counts, false);
                        } 
                        
                        if (ProjectOutput.Instance.SitePlanFooting)
                        {
                            DT_ADA_Counts_Dictionary = this.GetAllDesignTabCountsDictionary();
                            _SP_ADA_Counts = OverridesWindow.Instance.Calc_SP_ADA_Counts(_AutoCalcSitePlanCounts, false, _SP_ADA_Counts, DT_ADA_Counts_Dictionary);
                            documentPages = Output.Instance.CreateSitePlan(this, ServerTime, PDF, _SP_ADA_Counts, true);
                        }

                        if (ProjectOutput.Instance.TopViewSite3D)
                        {
                            DT_ADA_Counts_Dictionary = this.GetAllDesignTabCountsDictionary();
                            _SP_ADA_Counts = OverridesWindow.Instance.Calc_SP_ADA_Counts(_AutoCalcSitePlanCounts, false, _SP_ADA_Counts, DT_ADA_Counts_Dictionary);
                            documentPages = Output.Instance.CreateSitePlan3DPrintedView(this, ServerTime, PDF, _SP_ADA_Counts);
                        }

                        if (ProjectOutput.Instance.PrintedView3D)
                        {
                            // Render selected 3D Drawings
                            int quality = PrintedViews3DInformation.Instance.RenderQuality;
                            // The rendered drawings feed the optional image export. The PDF pages
                            // come from Create3DPrintedView below.
                            List<Image> renderedDrawings =
                                CreateDrawingImagesForPrinting(quality, ProjectOutput.Instance.Selected3DViews, false);

                            // Export drawings to image files if option is selected
                            string renderPath = string.Empty;
                            if (ExportFiles && renderedDrawings.Count > 0)
                            {
                                System.Windows.Forms.DialogResult fbDialogResult = System.Windows.Forms.DialogResult.None;
                                // When no output folder is set yet, the user picks one and the
                                // choice is kept in OutputDir. A folder that is already set is
                                // used without asking.
                                if (OutputDir == string.Empty)
                                {
                                    System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog
                                    {
                                        Description =
                                            "Select the directory where you want to save your render files.",
                                        ShowNewFolderButton = false,
                                        RootFolder = Environment.SpecialFolder.MyComputer,
                                        SelectedPath = OutputDir
                                    };
                                    fbDialogResult = fb.ShowDialog();
                                    OutputDir = fb.SelectedPath;
                                }
                                else
                                {
                                    fbDialogResult = System.Windows.Forms.DialogResult.OK;
                                    renderPath = OutputDir;
                                }

                                if (fbDialogResult == System.Windows.Forms.DialogResult.OK)
                                {
                                    foreach (var renderedImage in renderedDrawings)
                                    {
                                        // Each exported image is saved as Render_ followed by a
                                        // random number and .png.
                                        string bitmapFilename = renderPath +
                                                                $"\\Render_{Utilities.Utilities.GenerateRandomNumber()}.png";

                                        SaveImage(renderedImage, bitmapFilename, false);
                                    }
                                }
                            }

                            // Export Drawings to PDF file
                            documentPages = Output.Instance.Create3DPrintedView(this, ServerTime, PDF);
                        }

                        if (ProjectOutput.Instance.PrintedView3DCustom)
                        {
                            documentPages = Output.Instance.CreateCustom3DPrintedView(this, ServerTime, CustomViewTabList, PDF);
                        }

                        if (ProjectOutput.Instance.ElevationRenders)
                        {
                            documentPages = Output.Instance.CreateElevations(this, ServerTime, ElevationTabList, PDF);
                        }

                        if (ProjectOutput.Instance.RenderImages)
                        {
                            PlayDesignerGraphics.CreateRenderImage(this, "SW View");
                        }

                        if (ProjectOutput.Instance.BillOfMaterials)
                        {
                            documentPages = Output.Instance.CreateBOMDocument(this, tabControl.Items, ServerTime, PDF);
                        }

                        // Saving happens only if some builder added pages. Otherwise only the
                        // design-summary message can appear.
                        if (PDF.PageCount > 0)
                        {
                            this.WaitBorder.Visibility = Visibility.Collapsed;

                            // The timestamp is month, day, hour, minute and second joined without
                            // padding. For example, 5 March at 09:07:03 gives "35973".
                            string prefix = $"{ServerTime.Month}{ServerTime.Day}{ServerTime.Hour}{ServerTime.Minute}{ServerTime.Second}";
                            // The default file name is the project number with its spaces removed.
                            string defaultFilename = $"{ProjectProperties.Instance.ProjectNumber.Replace(" ", "")}";

                            // for a Quavivan user we want to include the Structure number on the file name if a structure
                            // and we have more than 1 tab open
                            if (PDU.Instance.UserClass == "Quavivan")
                            {
                                // For this user class with two or more tabs open, the structure
                                // number of each structure tab is appended. For example, "P 100"
                                // with structures 110 and 120 becomes "P100_110_120".
                                if (tabControl.Items.Count >= 2)
                                {
                                    foreach (var ti in tabControl.Items)
                                    {
                                        if (ti is DesignTab)
                                        {
                                            DesignTab dt = ti as DesignTab;
                                            if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                                                defaultFilename += $"_{dt.KCD_Data.StructureNumber}";
                                        }
                                    }
                                }
                            }

                            // A PDF is offered only when the project file already exists on disk.
                            // Otherwise the user is asked to save first.
                            if (File.Exists(SaveFilename))
                            {
                                FileInfo info = new FileInfo(SaveFilename);
                                // Drops the last four characters, taken to be the extension, and
                                // swaps spaces and hyphens for underscores while removing dots,
                                // commas and colons. If nothing is left, the project name is used.
                                // For example, "My Park.kcd" becomes "My_Park".
                                string saveAsName = info.Name.Substring(0, info.Name.Length - 4).Replace(" ", "_").Replace(".", "").Replace(",", "").Replace(":", "").Replace("-", "_");
                                if (saveAsName == string.Empty) saveAsName = ProjectProperties.Instance.ProjectName.Replace(" ", "_").Replace(".", "").Replace(",", "").Replace(":", "").Replace("-", "_");

                                saveAsName = $"{saveAsName}_{prefix}.pdf";

                                Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
                                saveDialog.Filter = "PDF Files|*.pdf";
                                saveDialog.FileName = defaultFilename;

                                // Cancelling the save dialog leaves the lambda with no file
                                // written. The overlay was already hidden above.
                                if (saveDialog.ShowDialog() != true)
                                    return;

                                PDFname = saveDialog.FileName;
                                // An existing file is not overwritten. The timestamp is added
                                // instead, so "P100.pdf" becomes "P100_35973.pdf" in the same
                                // folder.
                                if (File.Exists(PDFname))
                                {
                                    FileInfo fileInfo = new FileInfo(PDFname);
                                    PDFname = fileInfo.Directory + @"\" + fileInfo.Name.Substring(0, fileInfo.Name.Length - 4) + @"_" + prefix + ".pdf";
                                }

                                // If the name does not end in "pdf" in any letter case, its last
                                // three characters are replaced. For example, "plan.pfd" becomes
                                // "plan.pdf", and the user is told.
                                if (PDFname.Substring(PDFname.Length - 3, 3).ToUpper() != @"PDF")
                                {
                                    string newPDFname = PDFname.Substring(0, PDFname.Length - 3) + "pdf";
                                    MessageBox.Show(
                                        $"The PDF filename has been corrected from:\n{PDFname}\nto:\n{newPDFname}",
                                        "Filename Correction",
                                        MessageBoxButton.OK, MessageBoxImage.Warning);

                                    PDFname = newPDFname;
                                }

                                PDF.Save(PDFname);

                                // The saved PDF path is passed to Utilities.Run straight after
                                // saving.
                                Utilities.Utilities.Run(PDFname, string.Empty, false);
                            }
                            else
                            {
                                MessageBox.Show("Please save your KCD file before creating any output documents.", "Save Warning",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else
                        {

                            if (NoSitePlanForDesignSummary)
                            {
                                MessageBox.Show("Could not create Design Summary because the required drawing, the Site Plan, was not found.",
                                    "Print Failed", MessageBoxButton.OK, MessageBoxImage.None);
                            }

                        }
                    }, DispatcherPriority.ContextIdle);

                    WaitBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Runs CreateSyncOutput on the UI thread at ContextIdle priority with the
                    // still-empty page list and the caller's tab collections.
                    Dispatcher.Invoke(() =>
                    {
                        CreateSyncOutput(documentPages, outputTabs, CustomViewTabList, ElevationTabList);
                    
                    }, DispatcherPriority.ContextIdle );
                    
                    WaitBorder.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                WaitBorder.Visibility = Visibility.Collapsed;
                MessageBox.Show($"Error Creating Output.\n\nMessage: {e.Message}", "Error");
            }

          
        }


        #endregion
    }
}
