/*
 * Turns a design tab's 3D scene into an external ray-traced render and brings the resulting image
 * back into a user-chosen file. Both export overloads read the image size, core count and specular
 * flag from the UI and hand them to a KerkytheaExporter, which writes the scene file.
 * RenderViewport drives the whole round trip: it exports the XML next to the chosen PNG, starts
 * the renderer executable, blocks until that process exits, and then picks the newest output.png
 * from a list of candidate folders built by GetOutputPNGLocations. The found image is copied to
 * the chosen path, the temporary files are removed, and the copy is opened.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Linq;
using HelixToolkit.Wpf;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Microsoft.Win32;
using System.IO;
using PlayDesigner;
using GraphicsHelper;
using MathHelper;


namespace PlayDesigner.UI.RayTracing
{
    public class RayTracer
    {
        /// <summary>
        /// Created eagerly when the type is first used and shared by every caller through Instance,
        /// so the renderer holds no per-call state of its own.
        /// </summary>
        private static readonly RayTracer _Instance = new RayTracer();
        public static RayTracer Instance
        {
            get
            {
                return _Instance;
            }
	    }

        /// <summary>
        /// Writes the scene to filename at the on-screen viewport size scaled by renderMultiplier,
        /// using the tab's selected core count; an empty filename makes the call do nothing.
        /// </summary>
        public void ExportToKerkyThea(DesignTab dt, string filename, string sceneName)
        {
            if (filename != string.Empty)
            {
                SiteViewport3D viewport = dt._quavivanViewport3D;
                // Convert.ToInt32 rounds to the nearest integer, so an ActualWidth of 800 with a
                // multiplier of 2 gives 1600.
                int renderWidth = Convert.ToInt32(viewport.ActualWidth * dt.renderMultiplier);
                int renderHeight = Convert.ToInt32(viewport.ActualHeight * dt.renderMultiplier);
                
                #region Render Quality And Specular Settings

                bool spec = false;

                // Specular sampling is taken from the toggle button's caption, so it is on only
                // when the caption text is exactly "S (On)".
                if (dt.ToggleSpecularBtn.Content.ToString() == "S (On)")
                    spec = true;

                #endregion

                KGlobalSettings kmod = KGlobalSettings.Instance;

                KerkytheaExporter exporter = new KerkytheaExporter(filename, sceneName, renderWidth, renderHeight, dt.SelectedCores, spec);

                exporter.Export(dt);

                // The ground plane is rebuilt at the tab's GroundPlaneOffset after the scene has
                // been exported and before the exporter is closed.
                DesignTabFunctions.ClearAndCreateGroundPlane(dt, dt.GroundPlaneOffset);
                
                exporter.Close();
            }
        }

        /// <summary>
        /// Exports the viewport selected in the options window and returns the file name used, or
        /// an empty string when no name was given and the save dialog was cancelled.
        /// </summary>
        public string ExportToKerkyThea(RenderOptionsWindow RoW, string filename, string sceneName, bool xmlformat)
        {
            int selectViewInt = RoW.Viewport3DStack.SelectedIndex;
            // The viewport is looked up by the stack's selected index, and the same index is later
            // used on the dictionary's values, so both collections must list the viewports in the
            // same order.
            SiteViewport3D viewport = RoW.Viewport3dList[selectViewInt];

            string renderFilename = filename;

            // The XML choice only changes the default name and filter of the save dialog; a
            // non-empty filename skips the dialog in either case.
            if (xmlformat == true)
            {
                if (filename == string.Empty)
                {
                    var dlg = new System.Windows.Forms.SaveFileDialog
                    {
                        Title = "Export Render As...",
                        Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*",
                        FileName = "Export.xml",
                        FilterIndex = 0
                    };

                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        renderFilename = dlg.FileName;
                }
            }                
            else
            {
                if (filename == string.Empty)
                {
                    var dlg = new System.Windows.Forms.SaveFileDialog
                    {
                        Title = "Save Render As...",
                        Filter = "jpg files (*.jpg)|*.jpg|All files (*.*)|*.*",
                        FileName = "Render.jpg",
                        FilterIndex = 0
                    };

                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        renderFilename = dlg.FileName;
                }
            }

            if (renderFilename != string.Empty)
            {
                int renderWidth = Convert.ToInt32(RoW.tB_RenderWidth.Text);
                int renderHeight = Convert.ToInt32(RoW.tB_RenderHeight.Text);

                #region Render Quality And Specular Settings

                bool spec = false;

                if (RoW.ToggleSpecularSamplingBtn.Content.ToString() == "Specular Sampling On")
                    spec = true;

                int selectedViewportIdx = RoW.Viewport3DStack.SelectedIndex;

                List<ViewPort3DPreview> viewportList = RoW.QuavivanViewport3DDictionary.Values.ToList();
                ViewPort3DPreview selectedViewport = viewportList[selectedViewportIdx];

                renderWidth = selectedViewport.RenderWidth;
                renderHeight = selectedViewport.RenderHeight;

                // The viewport is captured at 96 DPI with a factor of 4 and saved as a PNG, and
                // the export size is then taken from the string returned by that save.
                RenderTargetBitmap bmp =  RoW.CaptureViewport3D(selectedViewport.QuavivanViewport3D, 96, 4);
                string renderResolution = GraphicsHelper.Imaging.SavePNGImage(bmp, selectedViewport.RenderFilename, selectedViewport.RenderWidth, selectedViewport.RenderHeight, false);

                // The resolution string is read as width and height separated by 'x', so
                // "1920x1080" gives 1920 and 1080; a string without an 'x' makes the index 1
                // lookup throw.
                List<string> renderDimensionTokens = renderResolution.Split('x').ToList();
                int renderWidth1 = Convert.ToInt32(renderDimensionTokens[0]);
                int renderHeight1 = Convert.ToInt32(renderDimensionTokens[1]);

                #endregion

                KGlobalSettings kmod = KGlobalSettings.Instance;

                // Unlike the design-tab overload, this export always passes 1 as the core count.
                KerkytheaExporter exporter = new KerkytheaExporter(renderFilename, sceneName, renderWidth1, renderHeight1, 1, spec);

                // The tab that is exported is the one stored under the selected viewport's
                // ViewName, not one passed in by the caller.
                exporter.Export(RoW.QuavivanViewport3DDictionary[viewport.ViewName].DesignTab);

                exporter.Close();

                return renderFilename;

            }

            return string.Empty;
        }
       
        /// <summary>
        /// Builds the list of places the renderer may have written output.png, in a fixed order: a
        /// hard-coded absolute path, then the folder of the first double-clicked file, then any
        /// matches under the user's VirtualStore.
        /// </summary>
        private List<string> GetOutputPNGLocations(MainWindow mw)
        {
            string UserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string SearchPath = UserProfilePath + @"\AppData\Local\VirtualStore\";
            string FilenamePattern = @"output.png";

            List<string> results = new List<string>();

            string fn = @"D:\Visual Studio 2022\Projects\QuavivanCode\PlayDesigner\Quavivan\QuavivanDesigner\bin\Debug\output.png";
            string dbFilenameWithPath = string.Empty;
            string dbFileName = string.Empty;
            string dbNameDirectoryName = string.Empty;

            if (mw.DoubleClickFilenames.Count > 0)
            {
                dbFilenameWithPath = mw.DoubleClickFilenames[0];
                dbFileName = Path.GetFileName(dbFilenameWithPath);
                dbNameDirectoryName = Path.GetDirectoryName(dbFilenameWithPath);
                // Only the directory of the double-clicked file is kept, and output.png is joined
                // to it with a backslash.
                dbFilenameWithPath = string.Format(@"{0}\output.png", dbNameDirectoryName);
            }

            results.Add(fn);

            if(dbFilenameWithPath != string.Empty)
                results.Add(dbFilenameWithPath);

            // Searches every subfolder of the per-user VirtualStore for output.png. A missing or
            // unreadable VirtualStore folder ends the search with the candidates found so far.
            try
            {
            foreach (string file in Directory.EnumerateFiles(SearchPath, FilenamePattern, SearchOption.AllDirectories))
            {
                // Matches whose path contains the renderer's install folder name are skipped, so
                // only copies written elsewhere are collected.
                if (file.Contains("Kerkythea Rendering System"))
                {
                }
                else
                    results.Add(file);                
            }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            return results;
        }

        /// <summary>
        /// Renders the tab's scene in the external renderer and saves the image under a PNG name
        /// the user picks; nothing happens unless the main window is maximized and any overwrite
        /// warning was accepted.
        /// </summary>
        public void RenderViewport(DesignTab dt)
        {
            MainWindow mw = dt.MainWindow;

            string dbFilenameWithPath = string.Empty;
            string dbFileName = string.Empty;
            string dbNameDirectoryName = string.Empty;

            bool okToContinue = true;

            // When a file was opened by double-click, the renderer output in that file's folder
            // would be overwritten, so the user is asked first and a No stops the whole render.
            if (mw.DoubleClickFilenames.Count > 0)
            {
                dbFilenameWithPath = mw.DoubleClickFilenames[0];
                dbFileName = Path.GetFileName(dbFilenameWithPath);
                dbNameDirectoryName = Path.GetDirectoryName(dbFilenameWithPath);
                dbFilenameWithPath = string.Format(@"{0}\Output.png", dbNameDirectoryName);

                if (File.Exists(dbFilenameWithPath))
                {
                    MessageBoxResult overwrite = MessageBox.Show(string.Format("A file called Output.png already exists in the folder {0}. If you proceed, the file will be overwritten. Continue?", dbNameDirectoryName), "Overwrite Output.png", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (overwrite == MessageBoxResult.No)
                        okToContinue = false;
                }
            }

            if (okToContinue == true && mw.WindowState == WindowState.Maximized)
            {
                // An opacity of exactly 0.4 is switched back with ToggleOpacity before the scene
                // is exported.
                if (dt.OpacitySetting == 0.4)
                    dt.ToggleOpacity(dt);
                
                string xmlfile = string.Empty;

                var dlg = new System.Windows.Forms.SaveFileDialog
                {
                    Title = "Save Render As...",
                    Filter = "png files (*.png)|*.png",
                    FileName = "Render.png",
                    FilterIndex = 0
                };


                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The last three characters of the chosen name are replaced, so "Render.png"
                    // becomes "Render.xml" for the exported scene.
                    xmlfile = dlg.FileName.Substring(0, dlg.FileName.Length - 3) + "xml";

                    RayTracer.Instance.ExportToKerkyThea(dt, xmlfile, "Scene1");

                    string UserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    string UserProfilePathx86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

                    string args = string.Format("{0}", PDU.Instance.BinariesPath + "Kerkythea.exe");
                    Process.Start(args, "\"" + xmlfile + "\"");

                    // Polls the process list until no process with this name remains, which blocks
                    // the calling thread for as long as the render runs.
                    Process[] proc = Process.GetProcessesByName("Kerkythea");
                    bool running = true;
                    while (running)
                    {
                        proc = Process.GetProcessesByName("Kerkythea");
                        if (proc.Length == 0)
                            running = false;
                    }

                    List<string> renderLocations = GetOutputPNGLocations(mw);
                    string findRecentlyCreatedFile = string.Empty;
                    DateTime lastModified = new DateTime();

                    List<string> modifyDates = new List<string>();

                    // Picks the candidate with the latest creation time that exists on disk; the
                    // strict greater-than keeps the earlier entry when two times are equal.
                    foreach(string phyRep in renderLocations)
                    {
                        DateTime lastWriteTime = File.GetCreationTime(phyRep);

                        modifyDates.Add(string.Format("{0}|{1}", lastWriteTime, phyRep));

                        if (File.Exists(phyRep) && lastWriteTime > lastModified)
                        {
                            findRecentlyCreatedFile = phyRep;
                            lastModified = lastWriteTime;
                        }
                            
                    }

                    // With no existing candidate, the first entry, the hard-coded path, is used;
                    // it then fails the File.Exists check below and no copy is made.
                    if (findRecentlyCreatedFile == "" && renderLocations.Count > 0)
                        findRecentlyCreatedFile = renderLocations.First();

                    string copyPath1 = findRecentlyCreatedFile;

                    // Check if file exists, if not then copy the file.
                    if (File.Exists(copyPath1))
                    {
                        string copyPath2 = dlg.FileName;
                        // Starts as Yes, so a fresh copy with no prompt also allows the source to
                        // be deleted below.
                        MessageBoxResult optimise = MessageBoxResult.Yes;

                        if (!File.Exists(copyPath2))
                            File.Copy(copyPath1, copyPath2);
                        else
                        {
                            optimise = MessageBox.Show(string.Format("The file {0} already exists. Overwrite it?", Path.GetFileName(copyPath2)), "Overwrite File", MessageBoxButton.YesNo, MessageBoxImage.Question);

                            if (optimise == MessageBoxResult.Yes)
                            {
                                if (File.Exists(copyPath2))
                                    File.Delete(copyPath2);

                                File.Copy(copyPath1, copyPath2);
                            }
                        }

                        // Now delete the original file, as we don't need it anymore.
                        if (optimise == MessageBoxResult.Yes && File.Exists(copyPath1) && File.Exists(copyPath2))
                        {
                            File.Delete(copyPath1);
                        }

                        // Remove the xml file
                        if (File.Exists(xmlfile) && PDU.Instance.User_Name != PDU.Instance.DevUser)
                        {
                            File.Delete(xmlfile);
                        }

                        // Opens the copied image through Process.Start with its file name, even
                        // when the user declined to overwrite an existing file.
                        Process.Start(copyPath2);
                    }
                }
            }
            else
            {
                // The maximize warning is shown only when the user did not decline the overwrite
                // prompt, so a No ends the call silently.
                if (okToContinue == true && mw.WindowState != WindowState.Maximized)
                    MessageBox.Show("Please maximize PlayDesigner to enable this feature.", "Window State Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }


        /// <summary>
        /// Shows the settings window modally for this window and tab and returns once it is closed.
        /// </summary>
        public void RayTracerSettings(MainWindow mw, DesignTab dt)
        {
            RayTraceSettings rts = new RayTraceSettings(mw, dt);
            rts.ShowDialog();
        }
    }
}
