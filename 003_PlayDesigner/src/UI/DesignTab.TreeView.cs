/*
 * Responds to clicks and selection changes in the library tree by loading family data on demand
 * and filling the details panel with the component's description, part number, optional points
 * value and thumbnail. ProcessSelection and ProcessMouseDownSelection follow the same path: read
 * the family XML, populate the tree item, record the chosen file and item in shared fields, fetch
 * the component's files (and those of its group) through DownloadComponent, then load the JPG
 * preview. LoadPreview3D and ZoomToExtentsLoadPreview3D turn a 3D XAML file into a Component3D and
 * place the viewport camera so the model fits. The Selected, Unselected and LostFocus handlers
 * swap plain-header items to a white foreground and restore the colour saved in one shared field.
 * Failures during selection clear the details panel instead of propagating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using PlayDesigner.Controls;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
	public partial class DesignTab : TabItem
    {
        /// <summary>
        /// Async void handler body, so any exception left unhandled here would surface on the UI
        /// dispatcher; the outer try catches everything and falls back to ClearComponentDetails.
        /// The theme flag only picks which populate method fills a family node.
        /// </summary>
        private async void ProcessSelection(object sender, bool theme)
        {
            try
            {
                if (sender is TreeViewItem tvi)
                {
                    // A null tag marks a family or folder node rather than a component; a family
                    // node with no children has not been loaded yet.
                    ComponentData componentData = tvi.Tag as ComponentData;

                    if (componentData == null && tvi.Items.Count == 0)
                    {
                        string lookupKey = string.Empty;

                        // Two header shapes are handled: a composite header (a StackPanel whose
                        // first child is a StackPanel holding exactly a TextBox and a Border
                        // wrapping a Label), whose TextBox text gives the key, or any other
                        // header, whose ToString gives it. A composite header without that exact
                        // inner layout leaves the key empty.
                        if (tvi.Header is StackPanel vstack && vstack.Children.Count > 0 &&
                        vstack.Children[0] is StackPanel hdr)
                        {
                            if (hdr.Children.Count == 2 && hdr.Children[0] is TextBox compNameLbl && hdr.Children[1] is Border compPriceBorder && compPriceBorder.Child is Label priceLbl)
                            {
                                lookupKey = compNameLbl.Text.Trim();
                            }
                        }
                        else
                            lookupKey = tvi.Header.ToString();

                        // The family must be read into ComponentDataDictionary before populating,
                        // because the populate methods build the child items from that dictionary
                        // entry.
                        PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ReadFamilyFromXML(lookupKey);

                        if (theme)
                            PopulateLibraryThemeTreeItem(lookupKey);
                        else
                            PopulateLibraryTreeItem(lookupKey);
                    }

                    // For a family node, clicking toggles expansion, so a freshly populated family
                    // opens on the same click that loaded it.
                    if (componentData == null)
                    {
                        tvi.IsExpanded = !tvi.IsExpanded;
                    }
                    else
                    {
                        // These two fields record the current selection for use by other parts of
                        // DesignTab.
                        _TaggedItem = String.Format("{0}", componentData.FileName);
                        _TaggedItemTreeViewItem = tvi;

                        // First() throws if no dictionary entry shares this FileName; that
                        // exception lands in the outer catch and the details are cleared.
                        txtLibraryDescription.Text = (from kvp in PlayDesigner.Data_Structures.ComponentDataDictionary.Instance
                                                      where kvp.Value.FileName == componentData.FileName
                                                      select kvp.Value.Description).First();

                        double comp_Points = 0;

                        // Points are shown only when the product is not a structure and ShowPoints
                        // is on. Product types not named in the switch leave SelectedComponentPNTb
                        // unchanged.
                        if (KCD_Data.ProductType.ToUpper() != "STRUCTURE" && PDU.Instance.ShowPoints)
                        {
                            switch (KCD_Data.ProductType.ToUpper())
                            {
                                case "SITE_FURNISHINGS":

                                    if (!ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints.Contains(componentData.FileName) &&
                                    !ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints.Contains(componentData.Family))
                                    {
                                        // Points are the part price scaled by the global price
                                        // adjustment and the product-type multiplier, rounded up:
                                        // price 251, adjustment 1.2, multiplier 0.5 gives 150.6,
                                        // shown as 151 points. Items or families in the
                                        // disqualified lists show N/A instead.
                                        comp_Points = Math.Ceiling(DesignTabFunctions.GetPriceForPart(componentData.Partnumber) * MainWindow.PriceAdjustment * MainWindow.PlayDesignerVersion.SiteFurnishings_Multiplier);

                                        SelectedComponentPNTb.Text = String.Format("{0}    [{1} Points]", componentData.Partnumber, comp_Points);
                                    }
                                    else
                                    {
                                        SelectedComponentPNTb.Text = String.Format("{0}    [N/A Points]", componentData.Partnumber);
                                    }
                                    break;

                                case "FREESTANDING":

                                    if (!ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints.Contains(componentData.FileName) &&
                                        !ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints.Contains(componentData.Family))
                                    {
                                        comp_Points = Math.Ceiling(DesignTabFunctions.GetPriceForPart(componentData.Partnumber) * MainWindow.PriceAdjustment * MainWindow.PlayDesignerVersion.Freestanding_Multiplier);

                                        SelectedComponentPNTb.Text = String.Format("{0}    [{1} Points]", componentData.Partnumber, comp_Points);
                                    }
                                    else
                                    {
                                        SelectedComponentPNTb.Text = String.Format("{0}    [N/A Points]", componentData.Partnumber);
                                    }
                                    break;

                                case "SWINGS":

                                    if (!ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints.Contains(componentData.FileName) &&
                                        !ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints.Contains(componentData.Family))
                                    {
                                        comp_Points = Math.Ceiling(DesignTabFunctions.GetPriceForPart(componentData.Partnumber) * MainWindow.PriceAdjustment * MainWindow.PlayDesignerVersion.Freestanding_Multiplier);

                                        SelectedComponentPNTb.Text = String.Format("{0}    [{1} Points]", componentData.Partnumber, comp_Points);
                                    }
                                    else
                                    {
                                        SelectedComponentPNTb.Text = String.Format("{0}    [N/A Points]", componentData.Partnumber);
                                    }
                                    break;

                                case "FITNESS_EQUIPMENT":

                                    if (!ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints.Contains(componentData.FileName) &&
                                        !ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints.Contains(componentData.Family))
                                    {
                                        comp_Points = Math.Ceiling(DesignTabFunctions.GetPriceForPart(componentData.Partnumber) * MainWindow.PriceAdjustment * MainWindow.PlayDesignerVersion.Freestanding_Multiplier);

                                        SelectedComponentPNTb.Text = String.Format("{0}    [{1} Points]", componentData.Partnumber, comp_Points);
                                    }
                                    else
                                    {
                                        SelectedComponentPNTb.Text = String.Format("{0}    [N/A Points]", componentData.Partnumber);
                                    }
                                    break;
                            }
                        }
                        else
                            SelectedComponentPNTb.Text = componentData.Partnumber;

                        // If the part belongs to a group, every group member is downloaded first
                        // and the selected component last, so all files the group needs are
                        // present before the chosen one is returned.
                        string matchingGroup = DesignTabFunctions.GetGroupPartNumber(componentData.Partnumber, componentData.FileName);

                        Component2D component2D;

                        if (matchingGroup != string.Empty && ComponentDataDictionary.Instance.ComponentGroupDictionary.ContainsKey(matchingGroup))
                        {
                            foreach (ComponentData comp in ComponentDataDictionary.Instance.ComponentGroupDictionary[matchingGroup].Values)
                            {
                                await DownloadComponent(this, comp.FileName, comp.Family);
                            }
                            component2D = await DownloadComponent(this, componentData.FileName, componentData.Family);
                        }
                        else
                            component2D = await DownloadComponent(this, componentData.FileName, componentData.Family);


                        // Library files live under LibraryPath\Family\FileName\, named
                        // FileName.jpg for the thumbnail and FileName-3D.xaml for the 3D model.
                        string filepath_3DXAML = _LibraryPath + string.Format(@"{0}\{1}\{1}-3D.xaml", componentData.Family, componentData.FileName);
                        string filepath_JPG = _LibraryPath + string.Format(@"{0}\{1}\{1}.jpg", componentData.Family, componentData.FileName);
                        // Constructing FileInfo on a missing file does not throw; Length would,
                        // but the File.Exists test before it short-circuits that case. A
                        // zero-length JPG is treated the same as a missing one.
                        FileInfo fi = new FileInfo(filepath_JPG);

                        if (File.Exists(filepath_JPG) && fi.Length > 0)
                        {
                            BitmapImage thumbnailImage = new BitmapImage(new Uri(filepath_JPG, UriKind.Absolute));
                            BitmapImage thumbclone = thumbnailImage.Clone();
                            imgLibraryPart.Source = thumbclone;
                        }
                        else
                        {
                            // Clearing the source stops the previous component's thumbnail from
                            // staying on screen for a part without an image.
                            imgLibraryPart.Source = null;
                        }
                        bool shownew3d = false;

                        if (shownew3d && filepath_3DXAML != null && filepath_3DXAML != string.Empty)
                        {
                            imgLibraryPart.Visibility = Visibility.Collapsed;
                            ImgLibraryPart3D.Visibility = Visibility.Visible;

                            FileInfo fileinfo = new FileInfo(filepath_3DXAML);

                            string Family = fileinfo.Directory.Parent.Name;
                            string Filename = fileinfo.Name;
                            string FilePath = filepath_3DXAML;

                            ViewInformation viewInformation = ViewInformation.Parse("SW View;0,0,0;1000;20;135");
                            ImgLibraryPart3D.CameraDistance = viewInformation.CameraDistance;
                            ImgLibraryPart3D.CameraAngle = viewInformation.CameraAngle;
                            ImgLibraryPart3D.RotationAngle = viewInformation.RotationAngle;

                            ImgLibraryPart3D.UpdateLights();

                            List<Component3D> ThingsToDelete = new List<Component3D>();
                            List<WireLines> LinesToDelete = new List<WireLines>();

                            foreach (Visual3D item in ImgLibraryPart3D.Children)
                            {
                                if (item is Component3D)
                                    ThingsToDelete.Add(item as Component3D);
                                if (item is WireLines)
                                    LinesToDelete.Add(item as WireLines);
                            }
                            foreach (Component3D thing in ThingsToDelete)
                            {
                                ImgLibraryPart3D.Children.Remove(thing);
                            }
                            foreach (WireLines line in LinesToDelete)
                            {
                                ImgLibraryPart3D.Children.Remove(line);
                            }

                            Component3D Preview_Component3D = LoadPreview3D(ImgLibraryPart3D, Guid.NewGuid(), FilePath, new System.Windows.Media.Media3D.Matrix3D());
                            ImgLibraryPart3D.Children.Add(Preview_Component3D);

                            DesignTabFunctions.ColorComponentUsingScheme(this, Preview_Component3D, PlayDesignerData.COLOR.ColorManager.Instance.ColorSchemeDictionary[KCD_Data.BaseColorScheme]);

                            ZoomToExtentsLoadPreview3D(ImgLibraryPart3D);
                            ZoomToExtentsLoadPreview3D(ImgLibraryPart3D);
                        }
                        else
                        {
                            imgLibraryPart.Visibility = Visibility.Visible;
                            ImgLibraryPart3D.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in loading, downloading or displaying resets the panel so it never
                // shows a mix of old and new component details.
                ClearComponentDetails();
            }
        }

        /// <summary>
        /// Fits the camera to the model's bounding box. The vertical extent (Y) is compared with an
        /// estimate of the horizontal width seen at the current rotation, and the larger one
        /// decides the camera distance; the target is always set to the box centre.
        /// </summary>
        private void ZoomToExtentsLoadPreview3D(SiteViewport3D imgLibraryPart3D)
        {
            Rect3D extents = imgLibraryPart3D.Extents;

            Point3D p1 = extents.Location;
            Point3D p2 = extents.Location + (Vector3D)extents.Size;
            double midPointx = (p1.X + p2.X) / 2;
            double midPointy = (p1.Y + p2.Y) / 2;
            double midPointZ = (p1.Z + p2.Z) / 2;
            // Height is the Y span; size_X and size_Z are the two sides of the footprint on the
            // ground plane.
            double componentHeight = Math.Abs(p2.Y - p1.Y);
            Point3D centerPt = new Point3D(midPointx, midPointy, midPointZ);
            double size_Z = Math.Abs(p2.Z - p1.Z);
            double size_X = Math.Abs(p2.X - p1.X);
            bool HwIsX = false;
            double MAXHW = 0;
            double MINHW = 0;
            double Brate = 0;
            double TMP = 0;
            // MAXHW and MINHW are the longer and shorter footprint sides, and HwIsX records
            // whether the longer side lies along X.
            if (size_Z > size_X)
            {
                MAXHW = size_Z;
                MINHW = size_X;
                HwIsX = false;
            }
            else
            {
                MAXHW = size_X;
                MINHW = size_Z;
                HwIsX = true;
            }
            // multi is one eighteenth of the difference between the sides, and Brate runs from 0
            // at a rotation of ±90 up to 18 at 0 or ±180. TMP therefore moves linearly between the
            // two sides. Example: X 40, Z 22 gives multi 1.00; at rotation 135, Brate is 9 and TMP
            // is 22 + 9 = 31. At 90 it would be 22, and at 0 or 180 it would be 40.
            double multi = Math.Round((MAXHW - MINHW) / 18.0, 2);
            Brate = (Math.Abs(90 - Math.Abs(imgLibraryPart3D.RotationAngle)) / 5);
            // The two rotation-range tests give the same formula, so the sign of the angle does
            // not matter. A rotation outside -180..180 leaves TMP at 0, which sends the code down
            // the height-driven branch.
            if (HwIsX)
            {
                if (imgLibraryPart3D.RotationAngle >= 0 && imgLibraryPart3D.RotationAngle <= 180)
                    TMP = Math.Round(MINHW + Brate * multi, 2);
                if (imgLibraryPart3D.RotationAngle < 0 && imgLibraryPart3D.RotationAngle >= -180)
                    TMP = Math.Round(MINHW + Brate * multi, 2);
            }
            else
            {
                if (imgLibraryPart3D.RotationAngle >= 0 && imgLibraryPart3D.RotationAngle <= 180)
                    TMP = Math.Round(MAXHW - Brate * multi, 2);
                if (imgLibraryPart3D.RotationAngle < 0 && imgLibraryPart3D.RotationAngle >= -180)
                    TMP = Math.Round(MAXHW - Brate * multi, 2);
            }
            // fov is the field angle used in the standard distance formula, span / (2·tan(fov/2)),
            // which gives the distance at which a span of that size just fills the view.
            double fov = 0.338638087;

            double distanceFromCamera = imgLibraryPart3D.CameraDistance;
            try
            {
                // When the model is taller than it is wide from this view, its height sets the
                // distance, rounded to a whole unit.
                if (componentHeight >= TMP)
                {
                    distanceFromCamera = componentHeight / (2 * (Math.Tan(fov / 2)));
                    imgLibraryPart3D.CameraDistance = Math.Round(distanceFromCamera);
                    imgLibraryPart3D.Target = centerPt;
                }
                else if (componentHeight < TMP)
                {
                    // When the model is wider than it is tall, the width sets the distance, pulled
                    // in by the gap between width and height. At camera angles of 20 or less the
                    // width is inflated by 10% first. Example: TMP 31, height 25 and angle 20 give
                    // (31/(2·tan(fov/2))) − (34.1 − 25).
                    if (imgLibraryPart3D.CameraAngle > 20)
                    {
                        distanceFromCamera = TMP / (2 * (Math.Tan(fov / 2)));
                        imgLibraryPart3D.CameraDistance = Math.Round(distanceFromCamera - (TMP - componentHeight));
                        imgLibraryPart3D.Target = centerPt;
                    }
                    else
                    {
                        distanceFromCamera = TMP / (2 * (Math.Tan(fov / 2)));
                        imgLibraryPart3D.CameraDistance = Math.Round(distanceFromCamera - ((TMP * 1.1) - componentHeight));
                        imgLibraryPart3D.Target = centerPt;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a Component3D from a XAML file whose root must be a Viewport3D with a
        /// ModelVisual3D as its first child; any other shape throws on the casts or on the index.
        /// </summary>
        private Component3D LoadPreview3D(System.Windows.Controls.Viewport3D vp3d, Guid id, string fileName, System.Windows.Media.Media3D.Matrix3D matrix3D)
        {
            System.Windows.Media.Media3D.Rect3D _bounds3D = System.Windows.Media.Media3D.Rect3D.Empty;
            using (StreamReader _sr = new StreamReader(fileName))
            {
                string xamlContents = _sr.ReadToEnd();
                // This is a plain text replacement, so every occurrence turns into a static
                // reference, which resolves against the file's own resources during Parse rather
                // than later.
                xamlContents = xamlContents.Replace("DynamicResource", "StaticResource");

                _sr.Close();

                Viewport3D _vp = (Viewport3D)System.Windows.Markup.XamlReader.Parse(xamlContents);

                ModelVisual3D modelVisual3D = (ModelVisual3D)_vp.Children[0];
                // The parsed viewport is registered with MeshManager under the file path, next to
                // the returned component.
                MeshManager.Instance.AddMesh(fileName, _vp);
                Component3D component3D = new Component3D(id);
                // The component takes the model content, file name and the given matrix as its
                // transform; Guid.NewGuid at the call site gives each preview a distinct id.
                component3D.Content = modelVisual3D.Content;
                component3D.FileName = fileName;
                component3D.Transform = new MatrixTransform3D(matrix3D);

                // Each MeshGeometry3D in the viewport's resources is recorded in the component's
                // Geometry under its resource key. The cast requires that key to be a string.
                foreach (DictionaryEntry item in _vp.Resources)
                {
                    if (item.Value is MeshGeometry3D)
                    {
                        component3D.Geometry.Add((MeshGeometry3D)item.Value, (string)item.Key);
                    }
                }

                return component3D;
            }
        }

        /// <summary>
        /// Makes sure a component's 2D XAML is present and current, and returns the loaded
        /// Component2D. It returns null when downloading is not allowed, or when the file is
        /// missing or empty and CheckUpdateComponent reports no load.
        /// </summary>
        async Task<Component2D> DownloadComponent(DesignTab dt, string fileName, string Family)
        {
            MainWindow mw = dt.MainWindow;

            String usertype = "REP";

            bool enableVaultDownload = false;

            // A user counts as a non-rep only when the class is QUAVIVAN and either the library is
            // not LOCAL, or the user is an administrator or the dev user whose override is not
            // REP. Everyone else is a REP.
            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" &&
                (PDU.Instance.UserLibrary.ToUpper() != "LOCAL" ||
                (mw.TrueUserType.ToUpper() == "ADMINISTRATOR" || PDU.Instance.User_Name == PDU.Instance.DevUser) &&
                mw.PlayDesignerConfigSettings.UserTypeOverride.ToUpper() != "REP"))
                usertype = "QUAVIVAN";

            // Downloading is allowed only for REP users, and only when the support path lacks the
            // fixed server marker, the internet is available and library-tree updates are enabled.
            // If any of these conditions fails, no file check is made at all.
            bool canDownload = (usertype == "REP") && !(SupportPath.ToUpper().Contains("FILESRV.EXAMPLE") ||
                !mw.IsInternetAvailable || !mw.PlayDesignerConfigSettings.UpdateLibraryTree) ? true : false;

            if (canDownload)
            {
                FileInfo fi = null;

                string path = LibraryPath + string.Format(@"{0}\{1}\{1}.xaml", Family, fileName);

                if (System.IO.File.Exists(path))
                {
                    fi = new FileInfo(path);
                }

                // A missing or zero-length XAML is handed to CheckUpdateComponent with no
                // component to compare, and the result is loaded only if that call reports that
                // something was fetched.
                if (fi == null || fi.Length == 0)
                {
                    bool needsLoad = await DesignTabFunctions.CheckUpdateComponent(dt, null, Family, fileName);

                    if (needsLoad)
                    {
                        return Utilities.Utilities.LoadComponent2D(fileName, _LibraryPath);
                    }
                    else if (enableVaultDownload && ComponentDataDictionary.Instance.ContainsKey(fileName))
                    {
                        string name = ComponentDataDictionary.Instance[fileName].Name;

                        MessageBoxResult confirm = MessageBox.Show(String.Format("Download the vault files for the {0}?", name), "Download Vault Files",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirm == MessageBoxResult.Yes)
                        {
                            await DesignTabFunctions.DownloadVaultFiles(dt, fileName, Family);
                        }
                    }
                }
                else if (fi != null && fi.Length > 0)
                {
                    // An existing file is loaded first so CheckUpdateComponent can compare it. If
                    // an update was fetched, the component is reloaded so the returned object
                    // matches the file on disk.
                    Component2D component2D = Utilities.Utilities.LoadComponent2D(fileName, _LibraryPath);

                    bool needsLoad = await DesignTabFunctions.CheckUpdateComponent(dt, component2D, Family, fileName);

                    if (needsLoad)
                    {
                        component2D = Utilities.Utilities.LoadComponent2D(fileName, _LibraryPath);
                    }

                    if (enableVaultDownload && ComponentDataDictionary.Instance.ContainsKey(fileName))
                    {
                        string name = ComponentDataDictionary.Instance[fileName].Name;

                        MessageBoxResult confirm = MessageBox.Show(String.Format("Download the vault files for the {0}?", name), "Download Vault Files",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (confirm == MessageBoxResult.Yes)
                        {
                            await DesignTabFunctions.DownloadVaultFiles(dt, fileName, Family);
                        }
                    }
                    return component2D;
                }
            }

            return null;
        }

        #region MouseDown

        /// <summary>
        /// Click handler for ordinary family items; the theme variant differs only in which
        /// populate method is used.
        /// </summary>
        private void TVI_Family_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ProcessMouseDownSelection(sender, e, false);
        }

        private void TVI_ThemeFamily_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ProcessMouseDownSelection(sender, e, true);
        }

        /// <summary>
        /// Mouse-down counterpart of ProcessSelection that shows only the part number (no points)
        /// and loads the thumbnail with caching. Like ProcessSelection, it is async void, so every
        /// failure is caught and clears the panel.
        /// </summary>
        private async void ProcessMouseDownSelection(object sender, MouseButtonEventArgs e, bool theme)
        {
            try
            {
                // Only items tagged with ComponentData take this branch; everything else falls to
                // the else branch below.
                if (sender is TreeViewItem tvi &&
                    tvi.Tag != null &&
                    tvi.Tag is ComponentData componentData)
                {
                    if (componentData == null && tvi.Items.Count == 0)
                    {
                        PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ReadFamilyFromXML(tvi.Header.ToString());

                        if (!theme)
                            PopulateLibraryTreeItem(tvi.Header.ToString());
                        else
                            PopulateLibraryThemeTreeItem(tvi.Header.ToString());
                    }

                    if (componentData == null)
                    {
                        tvi.IsExpanded = !tvi.IsExpanded;
                        e.Handled = true;
                    }
                    else
                    {
                        _TaggedItem = String.Format("{0}", componentData.FileName);
                        _TaggedItemTreeViewItem = tvi;

                        txtLibraryDescription.Text = (from kvp in PlayDesigner.Data_Structures.ComponentDataDictionary.Instance
                                                      where kvp.Value.FileName == componentData.FileName
                                                      select kvp.Value.Description).First();

                        SelectedComponentPNTb.Text = componentData.Partnumber;

                        Component2D component2D;

                        string matchingGroup = DesignTabFunctions.GetGroupPartNumber(componentData.Partnumber, componentData.FileName);

                        if (matchingGroup != string.Empty && ComponentDataDictionary.Instance.ComponentGroupDictionary.ContainsKey(matchingGroup))
                        {
                            foreach (ComponentData comp in ComponentDataDictionary.Instance.ComponentGroupDictionary[matchingGroup].Values)
                            {
                                await DownloadComponent(this, comp.FileName, comp.Family);
                            }
                            component2D = await DownloadComponent(this, componentData.FileName, componentData.Family);
                        }
                        else
                            component2D = await DownloadComponent(this, componentData.FileName, componentData.Family);

                        // Same library path layout as in ProcessSelection.
                        string filepath_JPG = _LibraryPath + string.Format(@"{0}\{1}\{1}.jpg", componentData.Family, componentData.FileName);

                        if (System.IO.File.Exists(filepath_JPG))
                        {
                            FileInfo fi = new FileInfo(filepath_JPG);
                            if (fi.Length > 0)
                            {
                                // OnLoad reads the whole image during EndInit, so the file is not
                                // held open afterwards. Freezing makes the bitmap immutable, and
                                // HighQuality scaling smooths the resized thumbnail.
                                BitmapImage bitmap = new BitmapImage();
                                bitmap.BeginInit();
                                bitmap.UriSource = new Uri(filepath_JPG, UriKind.Absolute);
                                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                                bitmap.EndInit();
                                if (bitmap.CanFreeze) bitmap.Freeze();
                                imgLibraryPart.Source = bitmap;
                                RenderOptions.SetBitmapScalingMode(imgLibraryPart, BitmapScalingMode.HighQuality);
                            }
                        }
                        else
                            imgLibraryPart.Source = null;
                    }
                }
                else
                {
                    // Reached for untagged items and for items whose tag is not ComponentData;
                    // both clear the details panel.
                    tvi = sender as TreeViewItem;
                    if (tvi != null && tvi.Tag == null)
                    {
                        ClearComponentDetails();
                        if (tvi.Items.Count > 0)
                        {
                            // For an untagged item with children, the children's images are
                            // toggled according to the current _DisplayImages setting.
                            ToggleTreeViewImage(tvi.Items, _DisplayImages);
                        }
                    }
                    else
                        ClearComponentDetails();
                }
            }
            catch (Exception)
            {
                ClearComponentDetails();
            }
        }

#endregion

        #region Selected, Unselected, LostFocus

        /// <summary>
        /// Items with the composite header layout are left alone. Any other item saves its current
        /// foreground into PreviousForegroundColor and turns white while selected.
        /// </summary>
        private void TVI_Component_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem tviItem)
            {
                if (tviItem.Header is StackPanel hdr && hdr.Children.Count > 0 &&
                    hdr.Children[0] is StackPanel lbl)
                {
                    if (lbl.Children.Count == 2 && lbl.Children[0] is TextBox textCntrl &&
                        lbl.Children[1] is Border border && border.Child is Label partNumberLbl)
                    {
                    }
                }
                else
                {
                    // PreviousForegroundColor is one field shared by all items, so it holds only
                    // the brush saved by the most recent selection.
                    PreviousForegroundColor = tviItem.Foreground;
                    tviItem.Foreground = System.Windows.Media.Brushes.White as Brush;
                }
            }
        }

        /// <summary>
        /// Restores the foreground saved at selection for plain-header items; composite-header
        /// items were never recoloured.
        /// </summary>
        private void TVI_Component_Unselected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem tviItem)
            {
                if (tviItem.Header is StackPanel hdr && hdr.Children.Count > 0 &&
                    hdr.Children[0] is StackPanel lbl)
                {
                    if (lbl.Children.Count == 2 && lbl.Children[0] is TextBox textCntrl &&
                        lbl.Children[1] is Border border && border.Child is Label partNumberLbl)
                    {
                    }
                }
                else
                {
                    tviItem.Foreground = PreviousForegroundColor;
                }
            }
        }

        /// <summary>
        /// Losing focus restores the saved foreground too, so a plain-header item turns white only
        /// while it is both selected and focused.
        /// </summary>
        private void TVI_Component_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem tviItem)
            {
                if (tviItem.Header is StackPanel hdr && hdr.Children.Count > 0 &&
                    hdr.Children[0] is StackPanel lbl)
                {
                    if (lbl.Children.Count == 2 && lbl.Children[0] is TextBox textCntrl &&
                        lbl.Children[1] is Border border && border.Child is Label partNumberLbl)
                    {
                    }
                }
                else
                {
                    tviItem.Foreground = PreviousForegroundColor;
                }
            }
        }
        #endregion

        /// <summary>
        /// Handles selection of an ordinary library item: it scrolls the item into view, hands it
        /// to TVIFamily_KeyDown and records its tag as the component available for dragging.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem tvi = sender as TreeViewItem;

                if (tvi != null && tvi != null)
                {
                    tvi.BringIntoView();

                    TVIFamily_KeyDown(tvi, e);
                    // Marking the routed event handled stops it from reaching the handlers of
                    // ancestor tree items, so the selection is processed once.
                    e.Handled = true;

                    // The as-cast stores null for family nodes, so only a component item becomes
                    // the drag source.
                    _ActivedraggedComponentData = tvi.Tag as ComponentData;
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the console only; the selection itself is not undone.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Theme-tree twin of TreeViewSelectedItemChanged; it differs only by handing the item to
        /// TVIThemeFamily_KeyDown.
        /// </summary>
        private void TreeViewSelectedThemeItemChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem tvi = sender as TreeViewItem;

                if (tvi != null && tvi != null)
                {
                    tvi.BringIntoView();

                    TVIThemeFamily_KeyDown(tvi, e);
                    e.Handled = true;

                    _ActivedraggedComponentData = tvi.Tag as ComponentData;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
