/*
 * Window-level event handlers and helpers for the main editor window, together with static image
 * utilities that resize, stack and capture viewport images of a DesignTab. Startup runs from
 * MainWindow_Loaded into LoadMain, which fetches the published version row once, loads each
 * configured XML file, resolves the user's pricing rights and builds the library tree. Most of the
 * shutdown paths end in KillApp, which does nothing unless the shared _CanClose flag is set, so
 * the closing handlers, save commands and error paths coordinate through _CanClose and
 * IsProjectOpen. The size, location, state and mouse handlers mirror window and viewport
 * measurements into the selected DesignTab whenever it is in 3D mode.
 */
using HelixToolkit.Wpf;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesigner.Utilities.SpeechFunctions;
using PlayDesignerData;
using SQLTables;
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Threading;


namespace PlayDesigner
{
    // The class, not the Security namespace of the shared library.
    using Security = PlayDesigner.Utilities.Security;
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Main Methods
        /// <summary>
        /// Returns a new bitmap of exactly width by height that keeps the source DPI, so the aspect
        /// ratio is not preserved when the proportions differ. The caller owns the returned bitmap
        /// and must dispose it.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height, int quality)
        {
            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new System.Drawing.Bitmap(width, height);

            // Quality is clamped into 1..3 before the switch, so 0 becomes 1 and 5 becomes 3, and
            // the default branch is never taken.
            if (quality < 1 || quality > 3)
            {
                if (quality < 1) quality = 1;
                if (quality > 3) quality = 3;
            }

            // Copying the source resolution keeps the printed size consistent with the original
            // image when the result is saved or placed in a document.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                switch (quality)
                {
                    // Quality 1 favours speed: low interpolation and half-pixel offset.
                    case 1:
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

                        using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                        {
                            // TileFlipXY mirrors the edge pixels when the interpolator samples
                            // past the border, which keeps a faint dark or transparent fringe off
                            // the edges of the resized image.
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                        }
                        break;
                    // Quality 2 switches to high-quality bicubic resampling and high-quality
                    // compositing.
                    case 2:
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                        {
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                        }
                        break;
                    // Quality 3 matches quality 2 except that smoothing is AntiAlias instead of
                    // HighQuality.
                    case 3:
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                        {
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                        }
                        break;
                    default:
                        break;
                }
            }

            return destImage;
        }

        /// <summary>
        /// Draw all bitmaps on top of each other at the origin of a canvas sized to the largest width and height.
        /// </summary>
        /// <param name="sources"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap Combine(List<System.Drawing.Bitmap> sources)
        {
            List<int> heights = new List<int>();
            List<int> widths = new List<int>();

            foreach (System.Drawing.Bitmap bmp in sources)
            {
                heights.Add(bmp.Height);
                widths.Add(bmp.Width);
            }

            // The canvas takes the largest width and the largest height separately, so a 100x300
            // and a 200x50 bitmap give a 200x300 result. An empty list makes Max throw
            // InvalidOperationException.
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(widths.Max(), heights.Max());

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
            {
                // Later bitmaps are drawn over earlier ones, so list order sets the stacking.
                foreach (System.Drawing.Bitmap bmp in sources)
                    g.DrawImage(bmp, System.Drawing.Point.Empty);
            }

            return result;
        }

        /// <summary>
        /// Like the other Combine overload, but each bitmap is drawn at the point with the same
        /// index in points, so points needs at least as many entries as sources.
        /// </summary>
        public static System.Drawing.Bitmap Combine(List<System.Drawing.Bitmap> sources, List<System.Drawing.Point> points)
        {
            List<int> heights = new List<int>();
            List<int> widths = new List<int>();

            foreach (System.Drawing.Bitmap bmp in sources)
            {
                heights.Add(bmp.Height);
                widths.Add(bmp.Width);
            }

            // The canvas is sized from the bitmap sizes alone and ignores the offsets, so a bitmap
            // drawn at a nonzero point is cut off at the canvas edge.
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(widths.Max(), heights.Max());

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
            {
                int i = 0;

                foreach (System.Drawing.Bitmap bmp in sources)
                {
                    g.DrawImage(bmp, points[i]);
                    i++;
                }
                    
            }

            return result;
        }

        /// <summary>
        /// Captures the DesignTab viewport at the given DPI and quality. When transparent is set,
        /// the ground plane is recoloured transparent only for the capture and then restored from
        /// the colour saved at entry.
        /// </summary>
        public static System.Drawing.Image CaptureDrawingImage(DesignTab dt, int quality, int dpi, bool refreshColors, bool transparent, bool updateLights)
        {
            /* Save current ground plane */
            Color cColor = dt.GroundColor;

            System.Drawing.Image CapturedImage = null;

            // The optional colour-panel refresh and light update run before any capture, so the
            // image reflects the current colours and lighting.
            if (refreshColors) dt.PopulateColorsPanel(true, true, true);
            if (updateLights) dt.ViewPort3d.UpdateLights();

            if (transparent)
            {
                Color newcolor = Colors.Transparent;
                // Both the viewport ground plane and the related ground colour elements are
                // switched, so that nothing on screen shows the old ground colour in the captured
                // frame.
                dt.ViewPort3d.ColorGroundPlane(newcolor);
                DesignTabFunctions.UpdateGroundColorElements(dt, newcolor);
            }

            CapturedImage = CaptureViewport3DImage(dt.ViewPort3d, dpi, quality, transparent);

            if (transparent)
            {
                // Restoring uses cColor, which was read before any change, so the tab returns to
                // the colour it had when this method was called.
                dt.ViewPort3d.ColorGroundPlane(cColor);
                DesignTabFunctions.UpdateGroundColorElements(dt, cColor);
            }

            return CapturedImage;
        }

        /// <summary>
        /// Cropped variant that always renders at 96 DPI and scales by scalefactor. Unlike
        /// CaptureDrawingImage it does not touch the ground plane; transparent is passed straight
        /// to the capture.
        /// </summary>
        public static System.Drawing.Image CaptureCroppedDrawingImage(DesignTab dt, int quality, double scalefactor, bool refreshColors, bool transparent, bool updateLights)
        {
            System.Drawing.Image CapturedImage = null;
            int dpi = 96;

            string color = dt.viewport3DHostingGrid.Background.ToString();
            if (refreshColors) dt.PopulateColorsPanel(true, true, true);
            if (updateLights) dt.ViewPort3d.UpdateLights();
            CapturedImage = CaptureCropped3DImage(dt.ViewPort3d, dpi, scalefactor, quality, transparent);

            return CapturedImage;
        }
        #endregion

        #region Events
        /// <summary>
        /// Resets every DesignTab in the tab control to the same default view. Items that are not
        /// DesignTabs are skipped.
        /// </summary>
        private void ResetCameras_Click(object sender, RoutedEventArgs e)
        {
            foreach (var ti in tabControl.Items)
            {
                if (ti is DesignTab)
                {
                    DesignTab dt = ti as DesignTab;

                    if (dt != null)
                    {
                        // The viewport cameras are reset first, then the tab camera, then extents
                        // are zoomed, and only afterwards are the fixed view values applied, so
                        // those values are the final camera state.
                        dt.ViewPort3d.ResetAllCameras();
                        DesignTabFunctions.ResetCamera(dt);
                        dt.ZoomToExtents3D(dt, false, 0);
                        dt.ZoomToExtents3D(dt, false, 0);

                        // The view is built from a fixed semicolon-separated description; only its
                        // distance, camera angle and rotation angle are copied onto the viewport.
                        ViewInformation camValues = ViewInformation.Parse("SW View;0,0,0;1000;20;125");
                        dt.ViewPort3d.CameraDistance = camValues.CameraDistance;
                        dt.ViewPort3d.CameraAngle = camValues.CameraAngle;
                        dt.ViewPort3d.RotationAngle = camValues.RotationAngle;
                    }
                }
            }
        }
        #endregion

        private void MissingGroundTypeReport_Click(object sender, RoutedEventArgs e)
        {
            // The report is shown only when component data has been loaded and at least one item
            // lacks a ground type; otherwise a plain "No data available." box appears.
            if (ComponentDataDictionary.Instance.Count > 0 && ComponentDataDictionary.Instance.MissingGroundTypes.Count > 0)
            {
                string text = "ComponentData items Missing Ground Types:\n\n";

                foreach (string s in ComponentDataDictionary.Instance.MissingGroundTypes)
                {
                    // Each missing entry goes on its own line below the heading, in the monospaced
                    // scroller box.
                    text += string.Format("{0}\n", s);
                }

                ScrollerMsgBox smb = new ScrollerMsgBox("ComponentData items Missing Ground Types", text, "Courier New", System.Windows.Media.Brushes.WhiteSmoke, 640, 480);
                smb.ShowDialog();
            }
            else MessageBox.Show("No data available.");
        }

        private void ForcePDUpdate()
        {
            // The path is formed by plain concatenation, so BinariesPath has to end with a
            // directory separator for the executable to be found.
            string ForcePDUpdatePath = PDU.Instance.BinariesPath + @"PDU\PDForceUpdate.exe";

            if (File.Exists(ForcePDUpdatePath))
            {
                // The updater is started with -SILENT, then KillApp is asked to end this process.
                // KillApp only acts when _CanClose is already true.
                Utilities.Utilities.Run(ForcePDUpdatePath, "-SILENT", false);
                KillApp("Force Update");
            }
            else
            {
                MessageBox.Show("PlayDesigner Update Software not found. Please contact Quavivan IT for assistance.", "Update Software Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ForceUpdateCmd_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation before the forced update, because ForcePDUpdate may terminate
            // the application.
            MessageBoxResult mbqResult = MessageBox.Show(string.Format("Close PlayDesigner and Force Update?", Array.Empty<object>()), "Force Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (mbqResult == MessageBoxResult.Yes)
            {
                ForcePDUpdate();
            }
        }

        /// <summary>
        /// Saves the open project through CommandSave(false, true, false) after clearing _CanClose,
        /// so the save does not lead to the window closing.
        /// </summary>
        private void MenuItemSaveDecrypt_Click(object sender, RoutedEventArgs e)
        {
            if (IsProjectOpen)
            {
                _CanClose = false;

                // A count above one is treated as the project holding at least one DesignTab; with
                // one or fewer items a warning is shown and nothing is saved.
                if (tabControl.Items.Count > 1)
                {
                    //Save Revision
                    _SaveRevision = false;
                    CommandSave(false, true, false);
                }
                else MessageBox.Show("You cannot save this project because it does not contain any DesignTabs. Please create at least one DesignTab before attempting to Save.", "Save", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Appends status text to the loading box on the UI thread; Dispatcher.Invoke blocks the
        /// caller until the update has run at ContextIdle priority.
        /// </summary>
        public void WriteToMainWindow(string text, System.Windows.Media.Brush background)
        {
            bool onwork = true;
            if (onwork)
            {
                Dispatcher.Invoke(() =>
                {
                    loadingbox.Background = background;

                    // The text is interpreted in three ways. A bare "\n\n" is appended as is,
                    // giving a blank gap. The marker "|CLR|" empties the box. Any other text is
                    // placed on a new line, so "A" followed by "B" gives "A\nB".
                    if (text == string.Format("\n\n"))
                    {
                        LoadingBox += text;
                    }
                    else if (text == "|CLR|")
                    {
                        LoadingBox = string.Empty;
                    }
                    else
                    {
                        LoadingBox += string.Format("\n{0}", text);
                    }

                    // Scrolling after each write keeps the newest line visible.
                    loadingboxstack.ScrollToEnd();
                }, DispatcherPriority.ContextIdle);
            }
        }

        /* PlayDesigner Main Methods */
        private void ClearProject()
        {
            // Returns every project-level singleton and window field to an empty state so that
            // another project can be loaded without leftovers from the previous one.
            _SaveRevision = false;
            _outputWindow = null;
            _drawingcanvas = null;

            /* Clear Project Properties */
            ProjectProperties.Instance.ClearProperties();

            /* Clear the Selected Outputs */
            ProjectOutput.Instance.SelectedTopViews.Clear();
            ProjectOutput.Instance.SelectedCoverTopViews.Clear();
            ProjectOutput.Instance.Selected3DViews.Clear();

            /* Clear the Telemetry */
            Telemetry.Text = string.Empty;

            MeasureBox.Text = string.Empty;

            /* Clear Structures */
            TopViewStructures.Instance.ClearXElements();
            // The structure lists are replaced with new empty lists rather than cleared, so any
            // code still holding the old list keeps its contents.
            TopViewStructures.Instance.StructureInformation = new List<TopViewStructureInformation>();

            TopViewFootingStructures.Instance.ClearXElements();
            TopViewFootingStructures.Instance.FootingInformation = new List<TopViewStructureInformation>();

            /* Clear the Output Document */
            Output.Instance.ClearOutputDocument();

            /* Clear Counts and Site Information */
            TopViewSiteInformation.Instance.ClearCounts();
            TopViewSiteInformation.Instance.ClearData();
            TopViewSiteInformation.Instance.Dimensions.Clear();
            TopViewSiteInformation.Instance.DimensionsXML = null;
            TopViewSiteInformation.Instance.TopViewSiteComponents.Clear();

            TopViewSiteInformation.Instance.OutputKCDInformation = null;

            /* Clear Underlays, MOT */
            PDU.Instance.UnderlayDictionary.Clear();

            // MOT font sizes go back to 7 and 6.5, and the column, row and footing counts go back
            // to zero.
            TopViewSiteInformation.Instance.MOTFontSize = 7;
            TopViewSiteInformation.Instance.MOTLabelFontSize = 6.5;
            TopViewSiteInformation.Instance.MOTColumns = 0;
            TopViewSiteInformation.Instance.MOTRows = 0;
            TopViewSiteInformation.Instance.FootingCount = 0;

            /* Clear Hide Enabled Tabs and ADA */
            this.HideEnabledTabs.Clear();

            // The ADA counts and output settings dictionaries are recreated rather than cleared.
            this._DT_ADA_Counts_Dictionary = new Dictionary<string, ADACountsType>();
            this._OutputSettings = new Dictionary<string, OutputTabSettings>();

            // The KCD document and the edit tab and filename fields are reset only when a document
            // with a root is loaded; an empty document is left as it is.
            if (this.KCD_Document.Root != null)
            {
                /* Reset document related properties */
                _EditDesignTab = string.Empty;
                _filename = string.Empty;

                this.KCD_Document = new XDocument();
            }
            Elevations = null;
            ElevationTabDictionary.Clear();
            TempElevationTabDictionary.Clear();
            CustomViewTabList = new List<PrintedView3DInformation>();
            PosterViewTabList = new List<PrintedView3DInformation>();

            // Forces a collection after the large object graphs of the old project have been
            // released.
            GC.Collect();
        }

        /// <summary>
        /// Offers to save before a forced close. With KillSwitch false, the application keeps
        /// running as long as IsInternetAvailable is true when the user declines to save.
        /// </summary>
        public void SaveWorkAndKillApp(bool KillSwitch)
        {
            // The save prompt only appears when the tab control holds more than one item;
            // otherwise the method goes straight to the internet and KillSwitch check.
            if (tabControl.Items.Count > 1)
            {
                MessageBoxResult result = MessageBox.Show("PlayDesigner must close. Would you like to save the current project?", "Save Project", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    //Save the KCD, Output
                    CommandSave(true, true, true);

                    if (KillSwitch) KillApp("Save and Close");
                }
                else
                {
                    // Declining the save closes the application if there is no internet or
                    // KillSwitch is set; otherwise the user is told that the connection is back
                    // and work continues.
                    if (!IsInternetAvailable || KillSwitch)
                    {
                        KillApp("No Internet Close");
                    }
                    else
                    { 
                        MessageBox.Show(string.Format("Internet connection restored. PlayDesigner will now continue."));
                    }
                }
            }
            else
            {
                if (!IsInternetAvailable || KillSwitch)
                {
                    KillApp("No Internet Close");
                }
                else
                {
                    MessageBox.Show(string.Format("Internet connection restored. PlayDesigner will now continue."));
                }
            }
        }

        /// <summary>
        /// Decides whether the window may close and what is saved first. Setting e.Cancel keeps the
        /// window open, and _CanClose plus IsProjectOpen tell MainWindow_Closed whether to end the
        /// process.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With fewer than two items or no open project there is nothing to save, so closing is
            // allowed at once.
            if (tabControl.Items.Count >= 2 && IsProjectOpen)
            {
                //Create the dialog to ask if want to save
                bool CheckedOut = false;

                string msg = string.Format("Would you like to save the current project before closing?");

                //Check if the Purchase ID is CheckedOut
                PurchaseVault pv = new PurchaseVault();
                // The vault entry is looked up only when a PurchaseID is set; otherwise a new
                // PurchaseVault is used for the status check.
                if (ProjectProperties.Instance.PurchaseID != string.Empty) pv = PlayDesigner.Utilities.SQL_Operations.GetPurchaseVaultEntryByPurchaseID(ProjectProperties.Instance.PurchaseID, PDU.Instance.VaultTableName);

                //If it's checked out, add to dialog
                if (pv.Status.ToUpper() == "CHECKED-OUT")
                {
                    CheckedOut = true;
                    msg += string.Format("\n(Warning: The current KCD file is Checked-Out)");
                }


                MessageBoxResult result = MessageBox.Show(msg, "Exit PlayDesigner", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {

                    // On Yes with a checked-out file, a second Yes saves a revision through
                    // CommandSave. Any other answer saves through CommandSave_Executed and marks
                    // the project closed. These paths do not set _CanClose here.
                    if (CheckedOut)
                    {
                        msg = string.Format("Check-In KCD?");
                        MessageBoxResult resultCheckIn = MessageBox.Show(msg, "Exit PlayDesigner", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                        if (resultCheckIn == MessageBoxResult.Yes)
                        {
                            _SaveRevision = true;
                            CommandSave(false, true, true);
                        }
                        else
                        {
                            CommandSave_Executed(sender, null);
                            IsProjectOpen = false;
                        }
                    }
                    else
                    {
                        CommandSave_Executed(sender, null);
                        IsProjectOpen = false;
                    }
                }
                else if (result == MessageBoxResult.No)
                {
                    // On No with a checked-out file, the user can still check in (save a
                    // revision), close without saving, or cancel the close entirely.
                    if (CheckedOut)
                    {
                        msg = string.Format("Check-In KCD?");
                        MessageBoxResult resultCheckIn = MessageBox.Show(msg, "PDM Reminder", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                        if (resultCheckIn == MessageBoxResult.Yes)
                        {
                            _SaveRevision = true;
                            CommandSave(false, true, true);
                        }
                        else if (resultCheckIn == MessageBoxResult.No)
                        {
                            _CanClose = true;
                            IsProjectOpen = false;
                        }
                        else if (resultCheckIn == MessageBoxResult.Cancel)
                        {
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        _CanClose = true;
                        IsProjectOpen = false;
                    }
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
            else
            {
                // Nothing to ask about, so the window is marked closable and the project closed.
                _CanClose = true;
                IsProjectOpen = false;
            }
        }

        /// <summary>
        /// Ends the process only when closing was approved and no project is still marked open,
        /// which is the state set by the direct-close paths in MainWindow_Closing.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            if (_CanClose && !IsProjectOpen)
            {
                /* Close */
                KillApp("Closing");
            }
        }

        /// <summary>
        /// The published version row (application and support XML versions). It is fetched only
        /// while it still holds a default VersionType's version, so the start's XML download and
        /// every later LoadMain compare with the values already loaded.
        /// </summary>
        private void GetPlayDesignerVersion()
        {
            if (PlayDesignerVersion.Application_Version == new VersionType().Application_Version)
            {
                // The encrypted argument is decrypted with the configured salt and passed to the
                // application-data query.
                string encryptedversion = "PLKHQ+0hOgvaV3nuNRlooqfm90wn5/xC9+Huma6z+Zg=";
                string decryptedversion = Security.Decrypt(encryptedversion, PlayDesignerConfigSettings.Salt);
                PlayDesignerVersion = SQL_Quavivan.GetPlayDesignerApplicationData(decryptedversion);

                // This loop retries with a delay until version data arrives; each time no answer
                // comes, the user chooses whether to keep waiting or close PlayDesigner.
                while (PlayDesignerVersion == null)
                {
                    // Declining a retry sets _CanClose so that KillApp actually terminates. Return
                    // stops the loop in case it does not.
                    if (MessageBox.Show("Unable to get PlayDesigner version data. Try again?", "Version Data", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    {
                        _CanClose = true;
                        KillApp("Version Data Close");
                        return;
                    }
                    Utilities.Utilities.ThreadDelay();
                    PlayDesignerVersion = SQL_Quavivan.GetPlayDesignerApplicationData(decryptedversion);
                }
            }
        }

        /// <summary>
        /// Runs the data loading of startup. When loadfile is true it then opens a file through
        /// LoadFilenameFile. Errors in the XML, pricing or library steps lead to KillApp.
        /// </summary>
        public void LoadMain(bool loadfile)
        {
            Mouse.SetCursor(Cursors.AppStarting);

            List<string> errorlist = new List<string>();
            List<string> extrainfo = new List<string>();

            // LocalVersions is cleared before loading, so repeated calls start from an empty local
            // version set.
            LocalVersions.Clear();

            GetPlayDesignerVersion();

            // The remote versions are copied from the published row before the XML files are
            // loaded.
            RemoteVersions.ComponentData = PlayDesignerVersion.ComponentDataVersion;
            RemoteVersions.FillerData = PlayDesignerVersion.FillerDataVersion;
            RemoteVersions.ColorData = PlayDesignerVersion.ColorDataVersion;
            RemoteVersions.MateTypeRules = PlayDesignerVersion.MateTypeRulesVersion;
            RemoteVersions.RevisionNotes = PlayDesignerVersion.RevisionNotesVersion;
            RemoteVersions.ReplacementLog = PlayDesignerVersion.ReplacementLogVersion;
            RemoteVersions.RotoData = PlayDesignerVersion.RotoDataITVersion;
            RemoteVersions.AXData = PlayDesignerVersion.AXDataVersion;
            RemoteVersions.CustomData = PlayDesignerVersion.CustomDataVersion;

            List<string> tempErrorList;
            List<string> msgList;
            foreach (var kv in PDU.Instance.XMLFilenames)
            {
                // Every XML file is loaded in dictionary order, and its messages and errors are
                // gathered into two combined lists that are kept in _runtimeLog and _errorList.
                LoadXML(kv.Key, out msgList, out tempErrorList);
                foreach (var s in msgList) extrainfo.Add(s);
                foreach (var s in tempErrorList) errorlist.Add(s);
            }

            _errorList = errorlist;
            _runtimeLog = extrainfo;

            if (errorlist.Count > 0)
            {
                string errors = string.Empty;

                // Messages are joined with a blank line between them, so ["a", "b"] becomes
                // "a\n\nb". The test compares text, so an earlier message equal to the last one
                // also gets no separator.
                foreach (var s in errorlist)
                {
                    if (s != errorlist.Last())
                    {
                        errors += string.Format("{0}\n\n", s);
                    }
                    else errors += string.Format("{0}", s);
                }

                ScrollerMsgBox ecky = new ScrollerMsgBox(string.Format("Error Messages: {0}", errorlist.Count()), errors, "Due to these errors, PlayDesigner must now close.", 350, 300, MessageBoxButton.OK);
                ecky.ShowDialog();
                // KillApp only ends the process when _CanClose is true; otherwise loading
                // continues past this point.
                KillApp("Error Close");
            }

            /* Get the pricing information for the user */
            try
            {
                // Pricing is withheld when the lookup fails or pricing display is switched off.
                // The user is then marked "Unauthorized" and KCD submission is no longer required.
                if (!GetUserPricingInformation() || !PDU.Instance.ShowPricing)
                {
                    _authorizedID = "Unauthorized";
                    _requireKCDSubmit = false;
                }
            }
            catch (Exception)
            {
                // The failure is announced by speech rather than a dialog before KillApp is
                // called.
                string speak = string.Format("Unable to get pricing information. PlayDesigner will now close.");
                Speech.Say(speak, 1);
                KillApp("Pricing Error");
            }

            try
            {
                // The library tree is built only after all XML data has been loaded, because it is
                // populated from that data.
                PopulateLibraryTreeView();
            }
            catch (Exception)
            {
                string speak = string.Format("There was an error populating the library tree. PlayDesigner will now close.");
                Speech.Say(speak, 1);
                KillApp("Library Error");
            }

            //Must be last thing after all data elements have been opened and created
            Mouse.SetCursor(Cursors.Arrow);

            // The file is loaded only after the cursor is restored and all data is ready.
            if (loadfile) LoadFilenameFile();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadMain(true);
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Uses the selected tab; display data is refreshed only for DesignTabs that are not in
            // 2D mode.
            DesignTab dt = tabControl.Items[tabControl.SelectedIndex] as DesignTab;

            if (dt != null)
            {
                if (!dt.Mode2D)
                {
                    //Update the Design Tab display information
                    Point mp = GetMousePosition();
                    DisplayHWClass displayhw = Utilities.Utilities.GetDisplayData(this, mp);
                    UpdateDisplayDT(dt, displayhw);
                }
            }
        }

        private void MainWindow_DpiChanged(object sender, DpiChangedEventArgs e)
        {
            // Only the horizontal DPI scale is kept; MainWindow_MouseMove divides both mouse
            // coordinates by it.
            _MainDPI = e.NewDpi.DpiScaleX;
        }

        /// <summary>
        /// Updates the selected 3D DesignTab's displayed window and viewport sizes and stores the
        /// viewport size in its KCD data.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var dt = tabControl.Items[tabControl.SelectedIndex] as DesignTab;

            if (dt != null)
            {
                if (!dt.Mode2D)
                {
                    //Update the Design Tab display information
                    Point mp = GetMousePosition();
                    DisplayHWClass displayhw = Utilities.Utilities.GetDisplayData(this, mp);

                    if (displayhw != null)
                    {
                        double width = 0;
                        double height = 0;

                        // In normal state the window size minus 20 is shown, so 1280x720 appears
                        // as 1260x700. When maximized, the screen resolution is shown with 100
                        // taken off the height, so 1920x1080 appears as 1920x980. A minimized
                        // window leaves both text boxes unchanged.
                        if (this.WindowState == WindowState.Normal)
                        {
                            width = Math.Round(dt.MainWindow.Width - 20, 0);
                            height = Math.Round(dt.MainWindow.Height - 20, 0);

                            dt.mWidthTb.Text = width.ToString();
                            dt.mHeightTb.Text = height.ToString();
                        }
                        else if (this.WindowState == WindowState.Maximized)
                        {
                            width = Math.Round(displayhw.Resolution.X, 0);
                            height = Math.Round(displayhw.Resolution.Y - 100, 0); //100 is estimated height loss for taskbar

                            dt.mWidthTb.Text = width.ToString();
                            dt.mHeightTb.Text = height.ToString();
                        }

                        double vphostx = Math.Round(dt._quavivanViewport3D.ActualWidth, 0);
                        double vphosty = Math.Round(dt._quavivanViewport3D.ActualHeight, 0);
                        dt.vWidthTb.Text = vphostx.ToString();
                        dt.vHeightTb.Text = vphosty.ToString();

                        // The rounded actual viewport size is saved in the tab's KCD data (VW,
                        // VH), not the window size.
                        dt.KCD_Data.VW = vphostx;
                        dt.KCD_Data.VH = vphosty;

                        // In dev mode the title also shows the window and viewport sizes for
                        // checking layouts.
                        if (PDU.Instance.Dev)
                            this.Title = string.Format("{0} ({1}) - {2} [{3}x{4} / VP {5}x{6}]", _PlayDesignerName, PlayDesignerConfigSettings.CompanyName, ProjectProperties.Instance.ProjectName, width, height, vphostx, vphosty);
                    }
                }
            }
        }

        private void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            DesignTab dt = tabControl.Items[tabControl.SelectedIndex] as DesignTab;

            if (dt != null)
            {
                if (!dt.Mode2D)
                {
                    //Update the Design Tab display information
                    Point mp = GetMousePosition();
                    DisplayHWClass displayhw = Utilities.Utilities.GetDisplayData(this, mp);

                    if (displayhw != null)
                    {
                        // The position is divided by the DPI scale and rounded, so at a scale of
                        // 1.5 a position of 300 is shown as 200.
                        dt.mouseXTb.Text = string.Format("{0}", Math.Round(mp.X / _MainDPI, 0));
                        dt.mouseYTb.Text = string.Format("{0}", Math.Round(mp.Y / _MainDPI, 0));
                    }
                }
            }
        }
       
        /// <summary>
        /// Moving the window can place it on another display, so the selected 3D DesignTab's
        /// display information is refreshed from the current mouse position.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            DesignTab dt = tabControl.Items[tabControl.SelectedIndex] as DesignTab;

            if (dt != null)
            {
                if (!dt.Mode2D)
                {
                    //Update the Design Tab display information
                    Point mp = GetMousePosition();
                    DisplayHWClass displayhw = Utilities.Utilities.GetDisplayData(this, mp);
                    UpdateDisplayDT(dt, displayhw);
                }
            }
        }

        /// <summary>
        /// Ends the process only when _CanClose is true; otherwise the call does nothing, which
        /// lets callers request a close without first checking whether closing is allowed.
        /// </summary>
        public void KillApp(string statusMessage)
        {
            if (_CanClose)
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                GC.Collect();
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Opens the KCD to DWG conversion window modally with this window as its owner.
        /// </summary>
        private void ConvertKCDtoDWG_Click(object sender, RoutedEventArgs e)
        {
            KCDtoDWGWindow kcdwindow = new KCDtoDWGWindow(this);
            kcdwindow.ShowDialog();
        }

        /// <summary>
        /// Builds a text report of the opacity keywords and the prefix opacity overrides and shows
        /// it in a modeless scroller box.
        /// </summary>
        private void ColorDataCommand_Click(object sender, RoutedEventArgs e)
        {
            string ColorData = string.Empty;

            //Add Opacity Keywords
            ColorData += "Opacity Keywords:\n";
            ColorData += "---------------------------------------------------------------------------------------------------\n";
            foreach (string s in PDU.Instance.OpacityKeywords)
            {
                ColorData += s + "\n";
            }

            ColorData += "\nPrefix Opacity Overrides List:\n";
            ColorData += "---------------------------------------------------------------------------------------------------\n";
            foreach (PrefixOpacityOverrides pv in PDU.Instance.PrefixOpacityOverridesList)
            {
                // Each override is written on one line as quoted key="value" pairs, with Opacity
                // last.
                ColorData += "Prefix=\"" + pv.Prefix + "\" PrefixContains=\"" + pv.PrefixContains + "\" Filename=\"" + pv.Filename + "\" FilenameContains=\"" + pv.FilenameContains + "\" " + string.Format("Opacity=\"{0}\"\n", pv.Opacity);
            }

            ScrollerMsgBox smb = new ScrollerMsgBox("ColorData Opacity Data", ColorData, "Courier New", System.Windows.Media.Brushes.WhiteSmoke, 800, 600);
            smb.Show();
        }
    }
}
