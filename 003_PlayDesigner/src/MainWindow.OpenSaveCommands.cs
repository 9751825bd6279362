using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.UI.Settings;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace PlayDesigner
{
    // The class, not the Security namespace of the shared library.
    using Security = PlayDesigner.Utilities.Security;

    /// <summary>
    /// The project jobs of the main menu (new, open, save, merge) and the handlers of the
    /// commands that MainWindow.xaml binds.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// The elevations tab of the output window while it is open; ClearProject drops it.
        /// </summary>
        public ElevationsTab Elevations { get; set; } = null;

        #endregion

        #region New, Open, Save

        /// <summary>
        /// Starts a new project: the open one is offered for saving (SaveProjectPrompt) and closed,
        /// unless a save asked for did not happen; the project properties are asked for, and the
        /// first design tab is added with its design properties.
        /// </summary>
        private void NewProjectFunction()
        {
            if (IsProjectOpen)
            {
                // Only a save asked for at this prompt that does not happen keeps the project open.
                tabControl.Items.OfType<DesignTab>().ToList().ForEach(designTab => designTab.IsDirty = false);
                SaveProjectPrompt();
            }
            if (!CloseKCD())
            {
                MessageBox.Show("Save or close the changed DesignTabs before starting a new project.", "New Project", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ClearProject();
            IsProjectOpen = false;

            ProjectPropertiesWindow prjWindow = new ProjectPropertiesWindow(PDU.Instance.UserType, this);
            if (!prjWindow.ShowDialog().GetValueOrDefault())
                return;

            Title = $"{_PlayDesignerName} ({PlayDesignerConfigSettings.CompanyName}) - {ProjectProperties.Instance.ProjectName}";

            DesignTab designTab = new DesignTab(string.Empty, new StructureProperties(), this, false);
            tabControl.Items.Add(designTab);
            tabControl.SelectedIndex = tabControl.Items.Count - 1;
            designTab.DesignProperties(designTab);

            IsProjectOpen = true;
            DesignTabOpenVisibility = Visibility.Visible;
            FunctionseMenu.Visibility = Visibility.Visible;
            CreateRepQuoteFunction.Visibility = Visibility.Visible;
        }

        private void CommandOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "PlayDesigner Files (*.kcd)|*.kcd",
                InitialDirectory = Directory.Exists(PlayDesignerConfigSettings.SearchDirectory) ? PlayDesignerConfigSettings.SearchDirectory : string.Empty
            };
            if (openFileDialog.ShowDialog(this) == true)
                OpenPlayDesignerFile(openFileDialog.FileName, false);
        }

        /// <summary>
        /// Opens a KCD: the open project is offered for saving (SaveProjectPrompt) and closed,
        /// unless a save asked for did not happen; then the BackgroundWorker parses the file
        /// (_backgroundWorker_DoWork) and its completion adds the design tabs. With editDesignTab
        /// only the design tab named designTabName is opened; otherwise the whole file.
        /// </summary>
        public void OpenPlayDesignerFile(string filename, bool editDesignTab, string designTabName = "")
        {
            if (_backgroundWorker.IsBusy)
                return;
            if (IsProjectOpen)
            {
                // Only a save asked for at this prompt that does not happen keeps the project open.
                tabControl.Items.OfType<DesignTab>().ToList().ForEach(designTab => designTab.IsDirty = false);
                SaveProjectPrompt();
            }
            if (!CloseKCD())
            {
                MessageBox.Show("Save or close the changed DesignTabs before opening another file.", "Open", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ClearProject();
            IsProjectOpen = false;
            _EditDesignTab = editDesignTab ? designTabName : string.Empty;
            _filename = filename;

            WaitVisibility = Visibility.Visible;
            WaitIndicator.Visibility = Visibility.Visible;
            ResetWaitIndicator("Loading KCD File...");
            tabControl.IsHitTestVisible = false;
            Mouse.SetCursor(Cursors.Wait);

            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// The file named on the command line (App writes it to PlayDesigner.filename) is opened
        /// once and the note deleted.
        /// </summary>
        private void LoadFilenameFile()
        {
            string filenameFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayDesigner", "PlayDesigner.filename");
            if (!File.Exists(filenameFile))
                return;

            string filename = File.ReadAllText(filenameFile).Trim().Trim('"');
            File.Delete(filenameFile);
            if (File.Exists(filename))
            {
                _DoubleClickFilenames.Add(filename);
                OpenPlayDesignerFile(filename, false);
            }
        }

        /// <summary>
        /// Saves the project as a KCD and returns the file name, or an empty string when nothing
        /// was saved. Every element _backgroundWorker_DoWork reads is built from the project as it
        /// stands, in the shape that reader reads it, and each design tab by its own Save; with a
        /// single design tab opened for editing, the opened file's other design tabs are kept.
        /// With encrypt each line is written encrypted with the hidden KCD key, and the file is
        /// left as it was when that key cannot be read. The design tabs count as changed (IsDirty)
        /// until the file is written, so CloseKCD keeps them after a save that did not happen. A
        /// save marked as a revision (_SaveRevision) checks the KCD into the vault. killApp ends
        /// the program after the save.
        /// </summary>
        public string CommandSave(bool killApp, bool uploadKCD, bool encrypt)
        {
            if (SaveInProgress)
                return string.Empty;

            List<DesignTab> designTabs = tabControl.Items.OfType<DesignTab>().ToList();
            designTabs.ForEach(designTab => designTab.IsDirty = true);

            if (RequiredFieldsInComplete())
            {
                MessageBox.Show("Please fill in the required Project Properties (project name and number, sales responsible, project type, install city and zip) before saving.", "Save", MessageBoxButton.OK, MessageBoxImage.Warning);
                return string.Empty;
            }
            if (DesignTabNamesUnique())
            {
                MessageBox.Show("Two DesignTabs have the same name or structure number. Please rename one before saving.", "Save", MessageBoxButton.OK, MessageBoxImage.Warning);
                return string.Empty;
            }

            string filename = _filename;
            if (filename == string.Empty)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Filter = "PlayDesigner Files (*.kcd)|*.kcd",
                    FileName = ProjectProperties.Instance.ProjectName,
                    InitialDirectory = Directory.Exists(PlayDesignerConfigSettings.SearchDirectory) ? PlayDesignerConfigSettings.SearchDirectory : string.Empty
                };
                if (saveFileDialog.ShowDialog(this) != true)
                    return string.Empty;
                filename = saveFileDialog.FileName;
            }

            SaveInProgress = true;
            try
            {
                ProjectProperties pp = ProjectProperties.Instance;
                TopViewSiteInformation site = TopViewSiteInformation.Instance;
                ProjectOutput output = ProjectOutput.Instance;
                Func<string, object, XAttribute> attribute = (name, value) => new XAttribute(name, value ?? string.Empty);
                // Internal notes are stored encrypted with the key the reader decrypts them with.
                Func<AttachmentNotes, string, string> noteText = (note, text) => note.NoteType == "Internal" ? Security.Encrypt(text, "<NOTE_DECRYPTION_KEY>") : text;
                Func<System.Windows.Shapes.Line, string> leaderLine = line => line == null ? string.Empty : string.Format("{0},{1},{2},{3}", Math.Round(line.X1, 3), Math.Round(line.Y1, 3), Math.Round(line.X2, 3), Math.Round(line.Y2, 3));
                Func<PrintedView3DInformation, XAttribute[]> printedView = view => new[] { attribute("DesignTab", view.DesignTab), attribute("Title", view.Title),
                    attribute("StructureNumber", view.StructureNumber), attribute("SystemType", view.SystemType), attribute("AgeRange", view.AgeRange) };

                XDocument document = new XDocument(new XElement("PlayDesigner",
                    // The reader looks a Purchase ID up until the database returns it, so a project without one writes none.
                    pp.PurchaseID != string.Empty ? attribute("PurchaseID", pp.PurchaseID) : null,
                    attribute("Rev", pp.Rev), attribute("RevDate", pp.RevDate), attribute("RevBy", pp.RevBy), attribute("RevNotes", pp.RevNotes),
                    new XElement("ProjectProperties",
                        attribute("ProjectName", pp.ProjectName), attribute("ProjectNumber", pp.ProjectNumber), attribute("PlayGrndAdv", PDU.Instance.AgentsOfDiscovery ? "Yes" : "No"),
                        attribute("Budget", pp.Budget), attribute("CustomerName", pp.CustomerName), attribute("Zone", pp.ASTMUseZone),
                        attribute("AccountNum", pp.AccountNum), attribute("CustGroup", pp.CustGroup), attribute("ProjectNotes", pp.ProjectNotes), attribute("ProjectType", pp.ProjectType),
                        attribute("RequestedShipDate", pp.RequestedShipDate), attribute("RequestedRecieptDate", pp.RequestedRecieptDate), attribute("SalesOriginId", pp.SalesOriginId),
                        attribute("DlvMode", pp.DlvMode), attribute("DlvTerm", pp.DlvTerm), attribute("PaymentTerms", pp.PaymentTerms), attribute("PayMode", pp.PayMode),
                        attribute("SalesResponsibleFirstName", pp.SalesResponsibleFirstName), attribute("SalesResponsibleLastName", pp.SalesResponsibleLastName),
                        attribute("SalesTakerFirstName", pp.SalesTakerFirstName), attribute("SalesTakerLastName", pp.SalesTakerLastName), attribute("Freight", pp.Freight),
                        // The reader's second pass sets Contract to "None" and the site plan counts to 0 when their elements are missing.
                        new XElement("Contract", pp.Contract),
                        new XElement("SP_OEC", SP_ADA_Counts.OEC), new XElement("SP_OAC", SP_ADA_Counts.OAC), new XElement("SP_ORC", SP_ADA_Counts.ORC),
                        new XElement("SP_OGC", SP_ADA_Counts.OGC), new XElement("SP_OTC", SP_ADA_Counts.OTC),
                        new XElement("AttachmentNotes", pp.AttachmentNotesDictionary.Values.Select(note => new XElement("AttachmentNote",
                            attribute("LineNumber", note.LineNumber), attribute("NoteType", note.NoteType),
                            new XElement("Note", noteText(note, note.Note)), new XElement("Memo", noteText(note, note.Memo))))),
                        new XElement("GlobalSettings", attribute("AutoCalc", AutoCalcSitePlanCounts), attribute("MetricUnits", MetricUnits),
                            attribute("UserOriginPoint", site.UserOriginPoint.ToString()), attribute("UserOriginPointXY", site.UserOriginPointXY.ToString()),
                            attribute("OriginStructureName", site.OriginStructureName), attribute("RoofHeightOverride", PlayDesignerConfigSettings.RoofHeightOverride)),
                        // The distributor the project is saved with; opening it offers to switch to that one.
                        new XElement("DealerInformation", attribute("CompanyName", DealerInformation.Instance.CompanyName),
                            attribute("RepAbbrev", DealerInformation.Instance.RepAbbrev), attribute("SalesContactName", DealerInformation.Instance.SalesContactName)),
                        new XElement("CustomerAddress", attribute("Line1", pp.CustomerAddressLine1), attribute("Line2", pp.CustomerAddressLine2), attribute("City", pp.CustomerAddressCity),
                            attribute("State", pp.CustomerAddressState), attribute("Zip", pp.CustomerAddressZip), attribute("Country", pp.CustomerCountry),
                            attribute("Phone", pp.CustomerAddressPhone), attribute("Contact", pp.CustomerAddressContact)),
                        new XElement("Shipping", attribute("Name", pp.DeliveryLocationName), attribute("StreetAddress", pp.DeliveryStreetAddress), attribute("StreetAddress2", pp.DeliveryStreetAddress2),
                            attribute("City", pp.DeliveryCity), attribute("State", pp.DeliveryState), attribute("Zip", pp.DeliveryZip), attribute("Country", pp.DeliveryCountry),
                            attribute("Contact", pp.DeliveryContact), attribute("Phone", pp.DeliveryContactPhone)),
                        new XElement("Installation", attribute("SameAsShipping", pp.InstallSameAsShipping), attribute("TBD", pp.InstallToBeDetermined), attribute("Name", pp.InstallLocationName),
                            attribute("StreetAddress", pp.InstallStreetAddress), attribute("StreetAddress2", pp.InstallStreetAddress2), attribute("City", pp.InstallCity), attribute("State", pp.InstallState),
                            attribute("Zip", pp.InstallZip), attribute("Country", pp.InstallCountry), attribute("Phone", pp.InstallContactPhone), attribute("Contact", pp.InstallContact))),
                    new XElement("Underlays", PDU.Instance.UnderlayDictionary.Values.Select(underlay => new XElement("Underlay",
                        new XElement("UnderlayName", underlay.UnderlayName), new XElement("UnderlayFilename", underlay.UnderlayFilename),
                        new XElement("UnderlayImagePath", underlay.UnderlayImagePath), new XElement("UnderlayFileSize", underlay.UnderlayFileSize),
                        new XElement("ImageStream", underlay.UnderlayImageValue), new XElement("UnderlaySortOrder", underlay.UnderlaySortOrder),
                        new XElement("ScaleFactor", underlay.UnderlayScaleFactor), new XElement("Opacity", underlay.UnderlayOpacity),
                        new XElement("UnderlayWidth", underlay.UnderlayWidth), new XElement("UnderlayHeight", underlay.UnderlayHeight),
                        new XElement("UnderlayMargin", underlay.UnderlayMargin.ToString()), new XElement("UnderlayAxis", underlay.UnderlayAxis.ToString()),
                        new XElement("UnderlayRotation", underlay.UnderlayRotation), new XElement("UnderlayTransform", underlay.UnderlayTransformValue)))),
                    site.DimensionsXML,
                    new XElement("DrawingCanvas", site.DrawingCanvasXElements),
                    new XElement("ClientLetter", attribute("Date", ClientLetterInformation.Instance.Date)),
                    new XElement("ManualCoverPage", new XElement("PurchaseID", output.PurchaseID), new XElement("SONumber", output.SONumber),
                        new XElement("PONumber", output.PONumber), new XElement("OrderDate", output.OrderDate)),
                    new XElement("Custom3DViews", CustomViewTabList.Select(view => new XElement("Custom3DView", printedView(view), attribute("ImageFilename", view.ImageFilename)))),
                    new XElement("Poster3DViews", PosterViewTabList.Select(view => new XElement("Poster3DView", printedView(view), attribute("FrontImageFilename", view.FrontImageFilename),
                        attribute("BackImageFilename", view.BackImageFilename), attribute("TopViewImageFilename", view.TopViewImageFilename)))),
                    // Once an output window has handed back its elevations tab (Elevations), the views that tab holds,
                    // which PrintDocuments puts back in ElevationTabDictionary; before that, the ones read from the file.
                    new XElement("Elevation3DViews", (Elevations != null ? ElevationTabDictionary : TempElevationTabDictionary).Values.Select(elevation => new XElement("Elevation",
                        new XElement("StructureNumber", elevation.StructureNumber), new XElement("ElevationName", elevation.ElevationName), new XElement("PaperSize", elevation.PaperSize),
                        new XElement("SingleImageSize", elevation.SingleImageSize), new XElement("ProductType", elevation.ProductType),
                        new XElement("Dimensions", elevation.Dimensions.Select(dimension => new XElement("Dimension",
                            new XElement("Pt1", dimension.Pt1.ToString()), new XElement("Pt2", dimension.Pt2.ToString()), new XElement("DimText", dimension.DimTextBox.Text.Trim()),
                            new XElement("DimUnits", dimension.DimUnits.ToString()), new XElement("Direction", dimension.Direction), new XElement("ScaleFactor", dimension.ScaleFactor),
                            new XElement("ScaleAmount", dimension.ScaleAmount), new XElement("LeaderLength", dimension.LeaderLength), new XElement("LeaderLine1", leaderLine(dimension.LeaderLine1)),
                            new XElement("LeaderLine2", leaderLine(dimension.LeaderLine2)), new XElement("Tag", dimension.Tag))))))),
                    new XElement("GeneralOutput",
                        new XElement("OutputReports", attribute("PlayDesignerVersion", $"{_appName} {AppVersion}"),
                            attribute("BOM", output.BillOfMaterials), attribute("ClientLetter", output.ClientLetter), attribute("ComplianceListing", output.ComplianceListing),
                            attribute("DesignSummary", output.DesignSummaryDocument), attribute("OrderForm", output.OrderForm), attribute("PEMCoverPage", output.PlaygroundEquipmentManualCover),
                            attribute("PrintedView3D", output.PrintedView3D), attribute("PrintedView3DCustom", output.PrintedView3DCustom), attribute("RepPriceQuote", output.RepPriceQuoteDocument),
                            attribute("TopViewSite", output.TopViewSite), attribute("TopViewStructure", output.TopViewStructure), attribute("TopViewFooting", output.TopViewFooting),
                            attribute("SitePlanFooting", output.SitePlanFooting), attribute("TopViewSite3D", output.TopViewSite3D),
                            new XElement("PrintedView3D", output.Selected3DViews.Count > 0 ? attribute("SelectedView", string.Join("|", output.Selected3DViews)) : null)),
                        new XElement("TopViewSite", site.OutputKCDInformation,
                            new XElement("SitePlan3DViews", attribute("ShowUseZone3D", site.ShowSitePlan3DUZ), attribute("ShowDrawingCanvas3D", site.ShowSitePlan3DDrawingCanvas),
                                attribute("ShowSitePlan3DUnderlay", site.ShowSitePlan3DUnderlay), site.ViewInformation3D != null ? attribute("ActiveView", site.ViewInformation3D.Name) : null,
                                site.SitePlan3DViewsXML?.Elements("AlternateView")))),
                    _EditDesignTab == string.Empty ? null : KCD_Document.Root.Elements("DesignTab").Where(element => (string)element.Attribute("Header") != _EditDesignTab
                        && !designTabs.Any(designTab => ((designTab.Header as StackPanel).Children[0] as TextBlock).Text == (string)element.Attribute("Header"))),
                    designTabs.Select(designTab => designTab.Save(true))));

                if (encrypt)
                {
                    string key = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", SQL_Quavivan.Salt);
                    List<string> lines = document.ToString().Split('\n').Where(line => line.Trim() != string.Empty).Select(line => Security.Encrypt(line.TrimEnd('\r'), key)).ToList();
                    // With no key every line encrypts to nothing: the file on disk is not touched.
                    if (lines.Contains(string.Empty))
                    {
                        MessageBox.Show("The project could not be saved: the key of the encrypted KCD could not be read, so the file was left as it was.", "Save", MessageBoxButton.OK, MessageBoxImage.Error);
                        return string.Empty;
                    }
                    File.WriteAllLines(filename, lines);
                }
                else
                {
                    document.Save(filename);
                }

                designTabs.ForEach(designTab => designTab.IsDirty = false);
                KCD_Document = document;
                _filename = filename;
                SaveFilename = filename;
                Title = $"{_PlayDesignerName} ({PlayDesignerConfigSettings.CompanyName}) - {ProjectProperties.Instance.ProjectName}";
                if (_EditDesignTab != string.Empty) Title += $" [{_EditDesignTab}]";
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("The project could not be saved.\n\n{0}", ex.Message), "Save", MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                SaveInProgress = false;
            }

            // A save marked as a revision checks the KCD back into the vault and logs the revision.
            if (_SaveRevision && ProjectProperties.Instance.PurchaseID != string.Empty)
            {
                SQLTables.PurchaseVault vault = SQL_Operations.GetPurchaseVaultEntryByPurchaseID(ProjectProperties.Instance.PurchaseID, PDU.Instance.VaultTableName);
                if (vault != null)
                {
                    vault.Status = "Checked-In";
                    vault.Revision++;
                    vault.CheckInDate = SQL_Operations.GetSQLServerTime().ToShortDateString();
                    vault.CheckIn_User = PDU.Instance.User_Name;
                    SQL_Operations.UpdatePurchaseVault(vault);
                    SQL_Operations.CreateRevisionLogEntry(ProjectProperties.Instance, filename);
                }
                _SaveRevision = false;
            }

            if (uploadKCD && _requireKCDSubmit)
                SubmitKCDUsingFTP(_SubmitData);

            if (killApp)
            {
                _CanClose = true;
                KillApp("Save and Close");
            }
            return filename;
        }

        #endregion

        #region Merge

        /// <summary>
        /// Merges the design tabs the user picks from a KCD into the open project.
        /// </summary>
        private async Task MergeDesignTab(string filename)
        {
            XDocument xdoc = null;
            List<string> filetest = Utilities.Utilities.ReadTxtListFromFile(filename);
            if ((filetest.FirstOrDefault() ?? string.Empty).PadRight(5).Substring(0, 5) != "<?xml")
            {
                string key = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", SQL_Quavivan.Salt);
                xdoc = AES.DecryptKCDToMemory(filename, key);
            }
            List<string> headers = DesignTabFunctions.GetDesignTabHeadersFromKCD(filename, xdoc);
            List<string> selection = DesignTabFunctions.AskUserWhichDesignTabsToMerge(headers, filename);
            foreach (string designTabName in selection.Where(name => !string.IsNullOrEmpty(name)))
                await MergeDesignTab(filename, designTabName);
            // Loading a tab makes the tab strip unclickable; the merge turns it back on, as the
            // open and the duplicate do.
            tabControl.IsHitTestVisible = true;
        }

        #endregion

        #region Data

        /// <summary>
        /// The AX sub-assemblies and sub-components, read from their tables once. A read that
        /// fails (null) is tried once more; if it fails again, the table is left empty and read
        /// again next time. The sub-assemblies are read only once the sub-components are there.
        /// </summary>
        public void GetSubComponentAssemblyData(string subAssemblyTable, string subComponentTable)
        {
            if (_PD_SubComponentsDictionary.Count == 0)
            {
                _PD_SubComponentsDictionary = SQL_Quavivan.GetPlayDesignerSubComponents(subComponentTable);
                if (_PD_SubComponentsDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _PD_SubComponentsDictionary = SQL_Quavivan.GetPlayDesignerSubComponents(subComponentTable) ?? new Dictionary<string, PlayDesignerSubComponents>();
                }
            }
            if (_PD_SubAssembliesDictionary.Count == 0 && _PD_SubComponentsDictionary.Count > 0)
            {
                _PD_SubAssembliesDictionary = SQL_Quavivan.GetPlayDesignerSubAssemblies(_PD_SubComponentsDictionary, subAssemblyTable);
                if (_PD_SubAssembliesDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _PD_SubAssembliesDictionary = SQL_Quavivan.GetPlayDesignerSubAssemblies(_PD_SubComponentsDictionary, subAssemblyTable) ?? new Dictionary<string, PlayDesignerSubAssemblies>();
                }
            }
        }

        /// <summary>
        /// A paper size as stored in a KCD, as the names the output tabs use: Letter, Legal,
        /// Ledger or Arch D. Anything else is taken as Letter, the size used when none is stored.
        /// </summary>
        public static string ConvertPaperSize(string paperSize)
        {
            switch ((paperSize ?? string.Empty).Replace(" ", string.Empty).ToUpper())
            {
                case "LEGAL":
                    return "Legal";
                case "LEDGER":
                    return "Ledger";
                case "ARCHD":
                    return "Arch D";
                default:
                    return "Letter";
            }
        }

        #endregion

        #region All design tabs

        /// <summary>
        /// Puts every design tab in 2D or in 3D mode.
        /// </summary>
        public void ChangeDesignTabViewMode(bool mode2D)
        {
            foreach (DesignTab dt in tabControl.Items.OfType<DesignTab>())
                dt.Toggle2D3D(dt, mode2D, false, !mode2D);
        }

        /// <summary>
        /// Gives every design tab the named ground colour; a ground stored as RGB(0,0,1) is a
        /// texture, laid from the images folder as the tab's own ground buttons do.
        /// </summary>
        public void ChangeAllDesignTabGroundToColorName(string groundColorName)
        {
            System.Windows.Media.Color color = ColorManager.Instance.MaterialColorDictionary["Ground"][groundColorName].Value;
            foreach (DesignTab dt in tabControl.Items.OfType<DesignTab>())
            {
                dt.GroundColor = color;
                dt.GroundColorName = groundColorName;
                if (color == System.Windows.Media.Color.FromRgb(0, 0, 1))
                {
                    string texturePath = PDU.Instance.Rep_ServerPath + @"IMAGES\";
                    if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        texturePath = PDU.Instance.Dev_ServerPath + @"IMAGES\";
                    else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                        texturePath = PDU.Instance.Internal_ServerPath + @"IMAGES\";
                    dt.ViewPort3d.TextureGroundPlane(texturePath, ColorManager.Instance.GetGroundTexture(groundColorName));
                }
                else
                    dt.ViewPort3d.ColorGroundPlane(color);
                DesignTabFunctions.UpdateGroundColorElements(dt);
            }
        }

        #endregion

        #region Command handlers

        /// <summary>
        /// The design tab selected in the tab control, or null on the start page.
        /// </summary>
        private DesignTab SelectedDesignTab
        {
            get { return tabControl.SelectedItem as DesignTab; }
        }

        private void CommandBOM_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProjectOpen)
                DisplayBOMWindow();
        }

        private void CommandPlayDesignerMergeTool_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "PlayDesigner Files (*.kcd)|*.kcd",
                InitialDirectory = Directory.Exists(PlayDesignerConfigSettings.SearchDirectory) ? PlayDesignerConfigSettings.SearchDirectory : string.Empty
            };
            if (openFileDialog.ShowDialog(this) == true)
                _ = MergeDesignTab(openFileDialog.FileName);
        }

        private void CommandPlayDesignerUpdate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AutoUpdatePlayDesignerWindow();
        }

        private void CommandRotateLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dt = SelectedDesignTab;
            if (dt != null)
                dt.RotateComponents(-_rotationDegrees, dt.DesignPanel.SelectedComponent2DList);
        }

        private void CommandRotateRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dt = SelectedDesignTab;
            if (dt != null)
                dt.RotateComponents(_rotationDegrees, dt.DesignPanel.SelectedComponent2DList);
        }

        private void CommandRaiseComponent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dt = SelectedDesignTab;
            if (dt != null)
                dt.AdjustSelectedComponentsHeightByIncrement(1);
        }

        private void CommandLowerComponent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dt = SelectedDesignTab;
            if (dt != null)
                dt.AdjustSelectedComponentsHeightByIncrement(-1);
        }

        private void CommandSetComponentLayer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dt = SelectedDesignTab;
            if (dt != null)
                DesignTabFunctions.CallLayerManager(dt);
        }

        // The number pad moves the selected components of the selected design tab (8 up, 2 down,
        // 4 left, 6 right, as the right-click menu's arrows do); 5 asks for the step of the moves.
        private void NumPad8_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedDesignTab != null) SelectedDesignTab.MoveComponentByKey(Key.NumPad8);
        }

        private void NumPad2_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedDesignTab != null) SelectedDesignTab.MoveComponentByKey(Key.NumPad2);
        }

        private void NumPad4_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedDesignTab != null) SelectedDesignTab.MoveComponentByKey(Key.NumPad4);
        }

        private void NumPad6_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedDesignTab != null) SelectedDesignTab.MoveComponentByKey(Key.NumPad6);
        }

        private void NumPad5_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedDesignTab != null) SelectedDesignTab.NumPad5_Custom();
        }

        // F11 pops the selected design tab's 3D view out into a window of its own (maximized), so
        // the 2D plan and the 3D view show at the same time; closing that window docks it again.
        private void F11_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dt = SelectedDesignTab;
            if (dt != null && dt.Viewport3DPopupWindow == null)
            {
                dt.CaptureViewport3D(dt, 0, 0);
                dt.ViewPortPopup = true;
            }
        }

        // F12 toggles the selected design tab between 2D and 3D, as its 2D and 3D buttons do.
        private void F12_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dt = SelectedDesignTab;
            if (dt != null) dt.Toggle2D3D(dt, !dt.Mode2D, dt.Mode2D, true);
        }

        #endregion

        #region Reports menu

        private void ColorReport1_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDesignTab != null) new UI.Reports.ColorReportWindow(this, SelectedDesignTab, false).ShowDialog();
        }

        private void ColorReport2_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDesignTab != null) new UI.Reports.ColorReportWindow(this, SelectedDesignTab, true).ShowDialog();
        }

        private void ProjectColorReport1_Click(object sender, RoutedEventArgs e)
        {
            if (IsProjectOpen) new UI.Reports.ColorReportWindow(this, false).ShowDialog();
        }

        private void ProjectColorReport2_Click(object sender, RoutedEventArgs e)
        {
            if (IsProjectOpen) new UI.Reports.ColorReportWindow(this, true).ShowDialog();
        }

        private void RotoTubeReport_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDesignTab != null) UI.Reports.RotoReports.Generate_RotoTubeReport(SelectedDesignTab);
        }

        private void PostReport_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDesignTab != null) UI.Reports.Reporting.Generate_PostReport(SelectedDesignTab);
        }

        #endregion
    }
}
