/*
 * Keeps locally cached library components and vault drawings in step with a remote server, and
 * refreshes 3D state after edits. CheckUpdateComponent and DownloadVaultFiles share one gate: a
 * role (rep user, developer acting as rep, or local-library user class), an internet connection
 * and a config switch. When the gate passes, they build the family\file folder chain and await
 * DownloadLibraryComponent for each file. The 3D helpers find a Component3D by the 2D component's
 * ID, collect colour prefixes from mesh names into the tab's ActiveComponentColorList, and push a
 * new transform to the viewport. UpdateSpecific3DComponent only appends to that list, so the list
 * must already exist, as UpdateAll3DComponents creates it.
 */
#pragma warning disable 8600, 8601, 8602, 8603, 8604, 8618
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Returns true when the component's files were judged stale or missing, or when no
        /// component was given and the full download ran. It returns false when the gate fails or
        /// the files are current.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> CheckUpdateComponent(DesignTab dt, Component2D component2D, string familyName, string fileName)
        {
            bool result = false;
            int localcomponentVersion = 0;
            int componentdataVersion = 0;
            bool IsRep = PDU.Instance.UserType.ToUpper() == "REP";
            // A developer counts only when the true user type is administrator or the user name
            // equals the configured dev user, and the config override also asks to act as a rep.
            bool IsDev = (dt.MainWindow.TrueUserType.ToUpper() == "ADMINISTRATOR" || PDU.Instance.User_Name == PDU.Instance.DevUser) && dt.MainWindow.PlayDesignerConfigSettings.UserTypeOverride.ToUpper() == "REP";
            bool IsRemote = PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL";
            bool InternetConnected = dt.MainWindow.InternetConnected;
            bool CanUpdateLibraryTree = dt.MainWindow.PlayDesignerConfigSettings.UpdateLibraryTree;
            // The non-short-circuit operators evaluate every flag. At least one role flag must be
            // true, and both connectivity and the config switch must hold.
            if ((IsRep | IsDev | IsRemote) & InternetConnected & CanUpdateLibraryTree)
            {
                if (component2D != null && localcomponentVersion >= 0 && !(componentdataVersion < 0))
                {

                    // Both revisions are parsed as integers, so a non-numeric revision makes
                    // Convert.ToInt32 throw. The catalogue entry is looked up by the component's
                    // own FileName, not by the fileName argument.
                    localcomponentVersion = Convert.ToInt32(component2D.Revision);
                    componentdataVersion = Convert.ToInt32(ComponentDataDictionary.Instance[component2D.FileName].Revision);

                    // The library layout repeats the file name as both folder and file. For
                    // example, family A and file B give LibraryPath + A\B\B.xaml.
                    string filename2D = dt.LibraryPath + String.Format(@"{0}\{1}\{1}", familyName, fileName) + ".xaml";
                    string filename3D = dt.LibraryPath + String.Format(@"{0}\{1}\{1}", familyName, fileName) + "-3D.xaml";
                    string filenameJpg = dt.LibraryPath + String.Format(@"{0}\{1}\{1}", familyName, fileName) + ".jpg";

                    // Refetch when the local revision is older than the catalogue one or either
                    // XAML file is missing. A missing JPG, outside POSTS families, forces a refetch. For
                    // example, local revision 3 against catalogue revision 4 triggers a download
                    // even if every file exists.
                    if (!(localcomponentVersion >= componentdataVersion && File.Exists(filename2D) && File.Exists(filename3D)) || (!familyName.ToUpper().Contains("POSTS") && !File.Exists(filenameJpg)))
                    {
                        // Set before the role check below, so a developer who passes the gate gets
                        // true even though only rep and remote users reach the download block.
                        result = true;

                        string familyname = component2D.Family;
                        // FilePath lies under SupportPath\LIBRARY, a different tree from
                        // LibraryPath, where the downloads land. Copies found there are deleted
                        // after the refresh.
                        string FilePath = dt.SupportPath + "LIBRARY\\" + familyname + "\\" + component2D.FileName + "\\";

                        if (IsRep | IsRemote)
                        {
                            string RemotePath = "/" + familyname + "/" + component2D.FileName + "/";
                            string LocalPath = dt.LibraryPath;
                            string xaml2dfileName = component2D.FileName + ".xaml";
                            string xaml3dfileName = component2D.FileName + "-3D.xaml";
                            string jpgfileName = component2D.FileName + ".jpg";
                            string destinationpath = LocalPath + familyname + "\\" + component2D.FileName + "\\";
                            string destination = destinationpath + xaml2dfileName;
                            // The destination folder chain is built level by level before any
                            // download writes into it.
                            if (!Directory.Exists(LocalPath)) Directory.CreateDirectory(LocalPath);
                            if (!Directory.Exists(LocalPath + familyname)) Directory.CreateDirectory(LocalPath + familyname);
                            if (!Directory.Exists(LocalPath + familyname + "\\" + component2D.FileName)) Directory.CreateDirectory(LocalPath + familyname + "\\" + component2D.FileName);

                            // Downloads are awaited one after another: 2D, then 3D, then the JPG,
                            // unless the family name contains POSTS. This matches the check above,
                            // which excuses POSTS families from needing a JPG.
                            await DownloadLibraryComponent(dt.MainWindow, xaml2dfileName, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                            await DownloadLibraryComponent(dt.MainWindow, xaml3dfileName, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);

                            if (!familyname.ToUpper().Contains("POSTS"))
                            {
                                await DownloadLibraryComponent(dt.MainWindow, jpgfileName, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                            }

                            // Only when both XAML copies exist in the support tree is each one
                            // opened for reading, closed and deleted. If opening throws, that file
                            // is not deleted. The component is then reloaded from LibraryPath.
                            if (File.Exists(FilePath + component2D.FileName + ".xaml") && File.Exists(FilePath + component2D.FileName + "-3D.xaml"))
                            {
                                using(FileStream stream = new FileStream(FilePath + component2D.FileName + ".xaml", FileMode.Open, FileAccess.Read))
                                {
                                    stream.Close();
                                    stream.Dispose();
                                }
                                File.Delete(FilePath + component2D.FileName + ".xaml");
                                using(FileStream stream = new FileStream(FilePath + component2D.FileName + "-3D.xaml", FileMode.Open, FileAccess.Read))
                                {
                                    stream.Close();
                                    stream.Dispose();
                                }
                                File.Delete(FilePath + component2D.FileName + "-3D.xaml");
                                // The reloaded component is assigned to the parameter only, so the
                                // caller's reference does not change.
                                component2D = Utilities.Utilities.LoadComponent2D(component2D.FileName, dt.LibraryPath);
                            }
                        }

                        // This return is reached only from the refresh branch. When the files are
                        // current, control falls through to the final return with result still
                        // false.
                        return result;
                    }
                }
                else if (component2D == null)
                {
                    // No component is loaded here, so the names come from the familyName and
                    // fileName arguments and every file is downloaded without a revision check.
                    string RemotePath = "/" + familyName + "/" + fileName + "/";
                    string LocalPath = dt.LibraryPath;
                    string xaml2dfileName = fileName + ".xaml";
                    string xaml3dfileName = fileName + "-3D.xaml";
                    string jpgfileName = fileName + ".jpg";
                    string destinationpath = LocalPath + familyName + "\\" + fileName + "\\";
                    if (!Directory.Exists(LocalPath)) Directory.CreateDirectory(LocalPath);
                    if (!Directory.Exists(LocalPath + familyName)) Directory.CreateDirectory(LocalPath + familyName);
                    if (!Directory.Exists(LocalPath + familyName + "\\" + fileName)) Directory.CreateDirectory(LocalPath + familyName + "\\" + fileName);
                    await DownloadLibraryComponent(dt.MainWindow, xaml2dfileName, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                    await DownloadLibraryComponent(dt.MainWindow, xaml3dfileName, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                    if (!familyName.ToUpper().Contains("POSTS"))
                    {
                        await DownloadLibraryComponent(dt.MainWindow, jpgfileName, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                    }

                    // Two short, falling tones signal that the download pass ran. Console.Beep
                    // takes a frequency in hertz and a duration in milliseconds.
                    Console.Beep(1600, 40);
                    Console.Beep(1400, 40);

                    // Returns true without checking what the awaited downloads returned, so it
                    // only reports that a download pass was attempted.
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the 2D and 3D DWG drawings for a vault entry into VaultPath\family\file\. Each
        /// file is downloaded only when it is absent or zero bytes long, and any non-empty local
        /// file is kept as it is. Returns true whenever the gate passes.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> DownloadVaultFiles(DesignTab dt, string filename, string familyName)
        {
            bool result = false;
            bool IsRep = PDU.Instance.UserType.ToUpper() == "REP";
            bool IsDev = (dt.MainWindow.TrueUserType.ToUpper() == "ADMINISTRATOR" || PDU.Instance.User_Name == PDU.Instance.DevUser) && dt.MainWindow.PlayDesignerConfigSettings.UserTypeOverride.ToUpper() == "REP";
            bool IsRemote = PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL";
            bool InternetConnected = dt.MainWindow.InternetConnected;
            bool CanUpdateLibraryTree = dt.MainWindow.PlayDesignerConfigSettings.UpdateLibraryTree;

            if ((IsRep | IsDev | IsRemote) & InternetConnected & CanUpdateLibraryTree)
            {   
                string RemotePath = "/" + familyName + "/" + filename + "/";
                string S3RemotePath = familyName + "/" + filename + "/";
                string LocalPath = dt.VaultPath;
                string A2D = filename + "_A2D.DWG";
                string A3D = filename + "_A3D.DWG";
                string destinationpath = LocalPath + familyName + "\\" + filename + "\\";
                if (!Directory.Exists(LocalPath)) Directory.CreateDirectory(LocalPath);
                if (!Directory.Exists(LocalPath + familyName)) Directory.CreateDirectory(LocalPath + familyName);
                if (!Directory.Exists(LocalPath + familyName + "\\" + filename)) Directory.CreateDirectory(LocalPath + familyName + "\\" + filename);

                bool A2DExists = File.Exists(destinationpath + A2D);
                bool A3DExists = File.Exists(destinationpath + A3D);

                // For example, an A2D of 0 bytes and a missing A3D cause both to download. Two
                // non-empty files cause no download, but the method still beeps and returns true.
                if (A2DExists)
                {
                    FileInfo A2D_FI = new FileInfo(destinationpath + A2D);
                    bool A2DisZero = A2D_FI.Length == 0;
                    if (A2DisZero)
                    {
                        await DownloadLibraryComponent(dt.MainWindow, A2D, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                    }
                }
                else
                {
                    await DownloadLibraryComponent(dt.MainWindow, A2D, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                }

                if (A3DExists)
                {
                    FileInfo A3D_FI = new FileInfo(destinationpath + A3D);
                    bool A3DisZero = A3D_FI.Length == 0;
                    if (A3DisZero)
                    {
                        await DownloadLibraryComponent(dt.MainWindow, A3D, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);
                    }
                }
                else
                {
                    await DownloadLibraryComponent(dt.MainWindow, A3D, RemotePath, destinationpath, PlayDesignerUserExt.ServerType);                    
                }

                Console.Beep(1600, 40);
                Console.Beep(1400, 40);

                return true;
            }

            return result;
        }

        /// <summary>
        /// Removes attachments that depend on the given component, at most one per attachment point
        /// of that component.
        /// </summary>
        public static void DeleteAttachmentForComponent(DesignTab dt, Component2D component)
        {            
            // The query is deferred, so Count() and First() below re-read DesignPanel.Children on
            // each pass, and an attachment removed in one pass is not found in the next.
            IEnumerable<Component2D> attachments = dt.DesignPanel.Children.Cast<UIElement>().Where(a => a is Component2D && (a as Component2D).IsAttachment && (a as Component2D).DependentComponents.Contains(component.ID)).Select(a => a as Component2D);
            foreach (AttachmentPoint ap in component.AttachmentPoints)
            {
                Component2D attachThisAP;
                // Once no dependent attachments remain, the remaining attachment points are
                // skipped.
                if (attachments.Count() > 0)
                    attachThisAP = attachments.First();
                else
                    continue;
                dt.DesignPanel.Children.Remove(attachThisAP);
                // The 3D component deleted is the one whose ID matches the attachment point's ID,
                // not the removed attachment's ID.
                dt._quavivanViewport3D.DeleteComponent3D(GetComponent3DFromID(dt, ap.ID));
                // Raised with the removed attachment after it has left the panel, so listeners see
                // the change.
                dt.DesignPanel.InvokeComponentModified(attachThisAP);                             
            }
            
        }

        /// <summary>
        /// Rebuilds ActiveComponentColorList from scratch as the distinct colour prefixes of every
        /// mesh in StructureComponents3D. Each mesh name is the string form of a Geometry value.
        /// </summary>
        public static void UpdateAll3DComponents(DesignTab designTab)
        {
            try
            {
                // This flag is false, so errors on individual components are swallowed silently.
                bool DEBUG_THISROUTINE = false;
                designTab.ActiveComponentColorList = new List<string>();
                foreach (Component3D component3D in designTab.StructureComponents3D)
                {
                    try
                    {
                        if (component3D != null)
                        {
                            foreach (var pair in component3D.Geometry)
                            {
                                string prefix = PlayDesignerData.COLOR.ColorManager.Instance.GetPrefixFromMeshName(pair.Value.ToString());
                                // The linear IndexOf check keeps entries unique in first-seen
                                // order. For example, meshes giving prefixes X, Y, X produce the
                                // list [X, Y].
                                if (designTab.ActiveComponentColorList.IndexOf(prefix) == -1) designTab.ActiveComponentColorList.Add(prefix);
                            }
                        }
                    }
                    catch (Exception eIX)
                    {
                        if (DEBUG_THISROUTINE) Console.WriteLine(eIX.Message);
                        // A failure on one component skips only that component and keeps the
                        // prefixes already gathered.
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch only writes the message, for example when StructureComponents3D
                // cannot be enumerated.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Adds one component's mesh prefixes to the existing list without clearing it. Prefixes of
        /// components removed since stay in the list until UpdateAll3DComponents runs again. Unlike
        /// the all-components version, this method has no try/catch.
        /// </summary>
        public static void UpdateSpecific3DComponent(DesignTab designTab, Guid ID)
        {
            Component3D component3D = GetComponent3DFromID(designTab, ID);
            if (component3D != null)
            {
                if (component3D.Geometry != null)
                {
                    foreach (var pair in component3D.Geometry)
                    {
                        string prefix = PlayDesignerData.COLOR.ColorManager.Instance.GetPrefixFromMeshName(pair.Value.ToString());
                        if (designTab.ActiveComponentColorList.IndexOf(prefix) == -1) designTab.ActiveComponentColorList.Add(prefix);
                    }
                }
            }
        }

        /// <summary>
        /// Records the component's colour prefixes, then updates its transform in the viewport. Any
        /// exception, including one from a null component2D, is swallowed, so callers get no sign
        /// of failure.
        /// </summary>
        public static void Update3DComponent(DesignTab dt, Component2D component2D)
        {
            try
            {                
                Component3D component3D = GetComponent3DFromID(dt, component2D.ID);                
                if (component3D != null)
                {
                    UpdateSpecific3DComponent(dt, component2D.ID);

                    // For one specific file name, looks up a ground texture under the IMAGES
                    // folder of the rep server path. If that file exists, it looks for the mesh
                    // named Panel_HDPE_Face_Canvas_1.
                    if(component2D.FileName.ToUpper() == "CUST1SAMPLECENTERPUNCHTEST")
                    {
                        string serverpath = PDU.Instance.Rep_ServerPath;
                        string groundTexturePath = serverpath + "IMAGES\\" + PlayDesignerData.COLOR.ColorManager.Instance.GetGroundTexture(dt.GroundColorName);
                        if (File.Exists(groundTexturePath))
                        {
                            Model3DCollection models = (component3D.Content as Model3DGroup).Children;
                            Dictionary<string, MeshGeometry3D> meshKeys = new Dictionary<string, MeshGeometry3D>();
                            foreach (var pair in component3D.Geometry)
                            {                              
                                string meshName = pair.Value.ToString();
                                // Dictionary.Add throws on a duplicate mesh name. The outer catch
                                // then ends the method, which also skips the transform update
                                // below.
                                meshKeys.Add(meshName, pair.Key);
                            }
                            if (meshKeys.ContainsKey("Panel_HDPE_Face_Canvas_1"))
                            {
                                MeshGeometry3D gm = meshKeys["Panel_HDPE_Face_Canvas_1"];
                                int gs = 100;                                
                                double ds = gm.Bounds.SizeX;
                                double zs = gm.Bounds.SizeZ;
                                // The viewport tiles the image every gs units. For a mesh 400 wide
                                // with gs = 100, the tile width is 1 / (400 / 100) = 0.25 of the
                                // bounding box, so four tiles span it.
                                ImageBrush panelDesignTexture = new ImageBrush { ImageSource = new BitmapImage(new Uri(groundTexturePath, UriKind.Absolute)), Viewport = new Rect(0, 0, (1.0 / (ds/gs)), (1.0 / (zs/gs))), ViewportUnits = BrushMappingMode.RelativeToBoundingBox, Stretch = Stretch.Uniform, TileMode = TileMode.Tile };
                                DiffuseMaterial planetexture = new DiffuseMaterial { Brush = new SolidColorBrush(Colors.Red) };
                            }                           
                        }
                    }

                    // The matrix is built from the tab's HeightModifier and the 2D component, and
                    // it is applied last, after the colour prefixes are recorded.
                    Matrix3D matrix = Get3DMatrixForComponent(dt.HeightModifier, component2D);
                    dt._quavivanViewport3D.UpdateComponent(component3D, matrix);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
