/*
 * Turns the project's design tabs into printed output and handles a few menu commands.
 * PrintDocuments drives the job: it rebuilds the view tree the print dialog lists, then builds the
 * output window's tabs (top views, site plans, 3D views, elevations and cover pages), and records
 * each top view sheet in TopViewStructures or TopViewFootingStructures under a new ID.
 * CreateSyncOutput walks the ProjectOutput flags in a fixed order, letting each Output creator
 * append pages to one PdfDocument, then names, saves and opens the file.
 * GetAllDesignTabCountsDictionary writes each tab's required ADA counts onto its ADA_Counts for
 * the site plan pages, and the GetReq methods hold threshold rules for such counts. Other members
 * send the project file by FTP and read saved top view XML.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using System.ComponentModel;
using System.Data.Sql;
using System.Data.SqlClient;

using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesigner.UI;
using System.Speech.Synthesis;
using System.Windows.Automation.Peers;

using HelixToolkit.Wpf;
using System.Runtime.CompilerServices;
using System.Speech.Recognition;
using System.Diagnostics.Eventing.Reader;
using System.Linq.Expressions;
using System.Management;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Ionic.Zip;
using MathHelper;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesignerData;
using SQLTables;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using ToolBar = System.Windows.Controls.ToolBar;

namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the whole PDF in one pass. Every Output creator receives pdfMergeDocument and
        /// adds its pages to it, so the page order in the file is the order of these blocks, not
        /// the order the user ticked them. The outputTabs, CustomViewTabList and ElevationTabList
        /// arguments carry the user's edits from the output window to the creators that draw them.
        /// </summary>
        private void CreateSyncOutput(List<PdfPage> documentPages, List<object> outputTabs, List<PrintedView3DInformation> CustomViewTabList, Dictionary<Guid, ElevationViewInformation> ElevationTabList)
        {
            // Stays empty unless the save dialog below is confirmed.
            string PDFFile = string.Empty;
            PdfDocument pdfMergeDocument = new();
            pdfMergeDocument.Info.Title = "PlayDesigner Output";

            // One timestamp, read from the SQL server, goes to every creator and also forms the
            // fileTitle suffix below, so all parts of one output agree.
            DateTime outputTime = SQL_Operations.GetSQLServerTime();

            // Made at most once and shared: the PEM cover reuses the title page's image when both
            // documents are chosen.
            System.Drawing.Image titleImage = null;

            // Rendered 3D Printed Views are saved to a directory only for these multipliers.
            bool renderImages = false;
            // Only the multiplier values 11, 22, 33, 44 and 55 turn renderImages on; any other
            // value, zero included, leaves it false and the 3D block below writes no PNG files.
            switch (PlayDesignerConfigSettings.Output3DMultiplier)
            {
                case 11:
                case 22:
                case 33:
                case 44:
                case 55:
                    renderImages = true;
                    break;
                default:
                    break;
            }




            // Each block below runs only when its ProjectOutput flag is set and does not depend on
            // the others, so any subset of documents can be produced.
            if (ProjectOutput.Instance.TitlePageDocument)
            {
                titleImage = PlayDesignerGraphics.CreateTitleDrawingImageForPrinting(this, 1);
                documentPages = Output.Instance.TitlePageDocument(this, outputTime, titleImage, pdfMergeDocument);
            }

            if (ProjectOutput.Instance.PlaygroundEquipmentManualCover)
            {
                // Makes the title image only if the title page block above did not, so it is drawn
                // once either way.
                if (!ProjectOutput.Instance.TitlePageDocument)
                    titleImage = PlayDesignerGraphics.CreateTitleDrawingImageForPrinting(this, 1);

                documentPages = Output.Instance.CreatePEMCoverPage(this, outputTime, pdfMergeDocument, titleImage);

            }

            if (ProjectOutput.Instance.ClientLetter)
            {
                documentPages = Output.Instance.CreateClientLetterDocument(this, outputTime, pdfMergeDocument);
            }


            var showDesignSummaryNotification = false;
            // The Design Summary needs the site plan: with DesignSummaryDocument on but
            // TopViewSite off it is skipped, and the flag set here only produces a message when no
            // page at all was printed.
            if (ProjectOutput.Instance.TopViewSite && ProjectOutput.Instance.DesignSummaryDocument)
                documentPages = Output.Instance.CreateDesignSummaryDocument(this, outputTime, pdfMergeDocument);
            else
            {
                {
                    if (!ProjectOutput.Instance.TopViewSite &&
                        ProjectOutput.Instance.DesignSummaryDocument)
                        showDesignSummaryNotification = true;
                }
            }

            // The top view and footing creators get outputTabs, which hold the sheets the user
            // edited in the output window.
            if (ProjectOutput.Instance.TopViewStructure)
            {
                documentPages = Output.Instance.CreateTopView(this, outputTabs, outputTime, pdfMergeDocument);
            }

            if (ProjectOutput.Instance.TopViewFooting)
            {
                documentPages = Output.Instance.CreateTopViewFootings(this, outputTabs, outputTime, pdfMergeDocument);
            }

            if (ProjectOutput.Instance.TopViewSite)
            {
                // Recomputed before each site plan variant so the counts reflect the design tabs
                // as they are now; Calc_SP_ADA_Counts receives the previous _SP_ADA_Counts and its
                // result replaces the field, which the site plan creator then receives.
                DT_ADA_Counts_Dictionary = GetAllDesignTabCountsDictionary();
                _SP_ADA_Counts = OverridesWindow.Instance.Calc_SP_ADA_Counts(_AutoCalcSitePlanCounts, false, _SP_ADA_Counts, DT_ADA_Counts_Dictionary);
                documentPages = Output.Instance.CreateSitePlan(this, outputTime, pdfMergeDocument, _SP_ADA_Counts, false);
            }


            if (ProjectOutput.Instance.SitePlanFooting)                     // Site Plan Footing
            {
                // Same recount as for the plain site plan; the final true argument below selects
                // the footing variant.
                DT_ADA_Counts_Dictionary = GetAllDesignTabCountsDictionary();
                _SP_ADA_Counts = OverridesWindow.Instance.Calc_SP_ADA_Counts(_AutoCalcSitePlanCounts, false, _SP_ADA_Counts, DT_ADA_Counts_Dictionary);
                documentPages = Output.Instance.CreateSitePlan(this, outputTime, pdfMergeDocument, _SP_ADA_Counts, true);
            }

            if (ProjectOutput.Instance.TopViewSite3D)
            {
                // Recounted once more for the 3D site plan.
                DT_ADA_Counts_Dictionary = GetAllDesignTabCountsDictionary();
                _SP_ADA_Counts = OverridesWindow.Instance.Calc_SP_ADA_Counts(_AutoCalcSitePlanCounts, false, _SP_ADA_Counts, DT_ADA_Counts_Dictionary);
                documentPages = Output.Instance.CreateSitePlan3DPrintedView(this, outputTime, pdfMergeDocument, _SP_ADA_Counts);
            }

            if (ProjectOutput.Instance.PrintedView3D)
            {
                // The chosen 3D views are rasterised at the configured render quality; in this
                // method the images are used only for the render file export below.
                int renderQuality = PrintedViews3DInformation.Instance.RenderQuality;
                List<System.Drawing.Image> images = CreateDrawingImagesForPrinting(renderQuality, ProjectOutput.Instance.Selected3DViews, false);
                string outputDirectory = string.Empty;
                // Files are written only when renderImages allows it and rasterising produced at
                // least one image.
                if (renderImages && images.Count > 0)
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;

                    // The folder is asked for only while OutputDir is empty; once chosen it stays
                    // in OutputDir and later outputs write there without asking.
                    if (OutputDir == string.Empty)
                    {
                        System.Windows.Forms.FolderBrowserDialog fld = new()
                        {
                            Description = "Select the directory where you want to save your render files.",
                            ShowNewFolderButton = false, RootFolder = Environment.SpecialFolder.MyComputer,
                            SelectedPath = OutputDir
                        };

                        result = fld.ShowDialog();

                        OutputDir = fld.SelectedPath;
                        outputDirectory = OutputDir;
                    }
                    else
                    {
                        // A remembered folder counts as a confirmed choice.
                        result = System.Windows.Forms.DialogResult.OK;
                        outputDirectory = OutputDir;
                    }

                    // Cancelling the folder dialog skips writing files, but the 3D pages are still
                    // added below.
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        foreach (System.Drawing.Image image in images)
                        {
                            // Each image is named from a random number, for example
                            // Render_48213.png in the chosen folder, and saved as PNG because jpg
                            // is false.
                            string newFilename = string.Format(outputDirectory + "\\Render_{0}.png", Utilities.Utilities.GenerateRandomNumber());
                            SaveImage(image, newFilename, false);
                        }
                    }
                }

                documentPages = Output.Instance.Create3DPrintedView(this, outputTime, pdfMergeDocument);
            }

            if (ProjectOutput.Instance.PrintedView3DCustom)
            {
                documentPages = Output.Instance.CreateCustom3DPrintedView(this, outputTime, CustomViewTabList, pdfMergeDocument);
            }

            if (ProjectOutput.Instance.ElevationRenders)
            {
                documentPages = Output.Instance.CreateElevations(this, outputTime, ElevationTabList, pdfMergeDocument);
            }

            // Render images go through CreateRenderImage for the SW View and add no PDF pages.
            if (ProjectOutput.Instance.RenderImages)
            {
                PlayDesignerGraphics.CreateRenderImage(this, "SW View");
            }

            if (ProjectOutput.Instance.BillOfMaterials)
            {
                // The bill of materials comes last and is built from every tab in tabControl.
                documentPages = Output.Instance.CreateBOMDocument(this, tabControl.Items, outputTime, pdfMergeDocument);
            }
            // With no pages no file dialog appears; the only feedback then is the Design Summary
            // message, when that was the reason.
            if (pdfMergeDocument.PageCount > 0)
            {
                // Hides the wait overlay before any dialog opens.
                WaitBorder.Visibility = Visibility.Collapsed;
                // Date and time parts are joined without padding or separators: 5 March at
                // 09:07:03 gives "35973".
                var fileTitle = string.Format("{0}{1}{2}{3}{4}", outputTime.Month, outputTime.Day, outputTime.Hour, outputTime.Minute, outputTime.Second);
                // The suggested file name starts from the project number with spaces removed, so
                // "AB 12" becomes "AB12".
                string tmpCreatePDF = string.Format("{0}", ProjectProperties.Instance.ProjectNumber.Replace(" ", ""));

                // For this user class with at least two tabs, the structure number of each
                // structure design tab is appended in tab order: structures 7 and 9 turn "AB12"
                // into "AB12_7_9".
                if (PDU.Instance.UserClass == "Quavivan")
                {
                    if (tabControl.Items.Count >=
                        2) // add the structure number for each structure
                    {
                        foreach (TabItem dt in tabControl.Items)
                        {
                            if (dt is DesignTab designTab)
                            {
                                if (designTab.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                                    tmpCreatePDF += string.Format("_{0}", designTab.KCD_Data.StructureNumber);
                            }
                        }
                    }
                }

                // Output needs a saved project file: when SaveFilename is not on disk, the pages
                // already built are dropped after a warning.
                if (File.Exists(SaveFilename))
                {
                    FileInfo info = new FileInfo(SaveFilename);
                    // Drops the last four characters (the extension), turns spaces and hyphens
                    // into underscores and removes dots, commas and colons: "My Play-Set.kcd"
                    // becomes "My_Play_Set".
                    var tmpOutputFilename = info.Name.Substring(0, info.Name.Length - 4).Replace(" ", "_").Replace(".", "").Replace(",", "").Replace(":", "").Replace("-", "_");
                    if (tmpOutputFilename == string.Empty)
                        tmpOutputFilename = ProjectProperties.Instance.ProjectName.Replace(" ", "_").Replace(".", "").Replace(",", "").Replace(":", "").Replace("-", "_");

                    // With fileTitle "35973" this gives "My_Play_Set_35973.pdf".
                    tmpOutputFilename = string.Format("{0}_{1}.pdf", tmpOutputFilename, fileTitle);

                    Microsoft.Win32.SaveFileDialog dialog = new()
                    {
                        Filter = "PDF Files|*.pdf",
                        FileName = tmpCreatePDF,
                    };

                    var answer = dialog.ShowDialog();

                    // Cancelling the save dialog ends the method without writing the document.
                    if (answer != true) return;
                    PDFFile = dialog.FileName;

                    if (File.Exists(PDFFile)) // if file exists then add a time/date component to make it unique
                    {
                        var di = new FileInfo(PDFFile);
                        // Puts the timestamp before a four-character extension in the same folder,
                        // so "AB12.pdf" becomes "AB12_35973.pdf" and the earlier file stays.
                        PDFFile = di.Directory + "\\" + di.Name.Substring(0, di.Name.Length - 4) + "_" + fileTitle + ".pdf";
                    }

                    // Compares only the last three characters, ignoring case; when they are not
                    // PDF they are replaced, so "plan.txt" becomes "plan.pdf", and the user is
                    // told of the change.
                    if (PDFFile.Substring(PDFFile.Length - 3, 3).ToUpper() != "PDF")
                    {
                        var newFilename = PDFFile.Substring(0, PDFFile.Length - 3) + "pdf";
                        MessageBox.Show(string.Format("The PDF filename has been corrected from:\n{0}\nto:\n{1}", PDFFile,
                            newFilename), "Filename Correction",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        PDFFile = newFilename;
                    }

                    // PdfSharp writes all pages gathered above in a single save.
                    pdfMergeDocument.Save(PDFFile);

                    // Opens the saved file through Utilities.Run with no arguments.
                    Utilities.Utilities.Run(PDFFile, string.Empty, false);
                }
                else
                {
                    MessageBox.Show("Please save your KCD file before creating any output documents.", "Save Warning",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                if (showDesignSummaryNotification)
                {
                    MessageBox.Show("Could not create Design Summary because the required drawing, the Site Plan, was not found.", "Print Failed",
                        MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
        }


        /// <summary>
        /// The jpg flag alone picks the encoding, PNG when false and JPEG when true; fileName is
        /// used as given, so its extension is not changed to match.
        /// </summary>
        public void SaveImage(System.Drawing.Image image, string fileName, bool jpg)
        {
            if (!jpg)
                image.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
            else
                image.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        /// <summary>
        /// WPF queries CanExecute repeatedly, so these side effects run on every query: with a
        /// project open ShowHideKCDReports gets false, and without one it gets true and
        /// CreateRepQuoteFunction is collapsed.
        /// </summary>
        private void CommandOutputSelection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsProjectOpen;
            if (IsProjectOpen)
            {
                ShowHideKCDReports(false);
            }       
            else
            {
                ShowHideKCDReports(true);
                CreateRepQuoteFunction.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Returns the first text box whose DependentComponent child text equals
        /// componentID.ToString(), the lowercase hyphenated GUID form, or null when none matches.
        /// An element without DependentComponent makes Value throw, and the catch turns that into
        /// null for the whole search.
        /// </summary>
        private XElement FindTextBoxElement(Guid componentID, List<XElement> quavivanTextboxes)
        {
            try
            {
                return quavivanTextboxes
                .Where(te => te.Element("DependentComponent").Value == componentID.ToString())
                .FirstOrDefault<XElement>();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Splits the text box elements of every saved top view sheet of the tab into two new
        /// lists, Quavivan text boxes and plain text boxes. Both out lists are created first, so
        /// callers get empty lists when the tab has no sheets or every query fails. A sheet without
        /// UIElements, or an element without ControlDescription, throws inside a try, and the catch
        /// lets the loop carry on.
        /// </summary>
        private void AddRanges_PTB_TB(DesignTab dt, out List<XElement> quavivanTBElements,
            out List<XElement> textboxElements)
        {
            quavivanTBElements = new List<XElement>();
            textboxElements = new List<XElement>();
            foreach (XElement dt_TopViewTab in dt.TopViewStructureTabElements)
            {
                try
                {
                    // Descendants reaches UIElement nodes at any depth under UIElements, not only
                    // its direct children.
                    var ptb = (from elm in dt_TopViewTab.Element("UIElements").Descendants()
                        where
                            elm.Name == "UIElement" && elm.Attribute("ControlDescription").Value
                                .Contains("QuavivanTextBox")
                        select elm);

                    quavivanTBElements.AddRange(ptb);
                }
                catch
                {
                    // do nothing
                }

                try
                {
                    // Plain text boxes are everything containing "TextBox" apart from Quavivan
                    // text boxes and legend boxes, so the two lists never share an element.
                    var ptb = (from elm in dt_TopViewTab.Element("UIElements").Descendants()
                        where
                            elm.Name == "UIElement" && elm.Attribute("ControlDescription").Value.Contains("TextBox") &&
                            !elm.Attribute("ControlDescription").Value.Contains("QuavivanTextBox") &&
                            !elm.Attribute("ControlDescription").Value.Contains("LEGEND")
                        select elm);

                    textboxElements.AddRange(ptb);
                }
                catch
                {
                    // do nothing
                }
            }
        }
        /// <summary>
        /// Uploads the project file _filename to location along with the user type, and reports the
        /// outcome as a bool. With silent true no window appears in either case; otherwise a modal
        /// MessageWindow shows the file name or the exception message. Any exception from the
        /// upload or from FileInfo gives false.
        /// </summary>
        private bool SilentSubmitKCDUsingFTP(string location, bool silent)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                AsynchronousFtpUploader.SendFile(_filename, location, PDU.Instance.UserType);
                Mouse.SetCursor(Cursors.Arrow);

                var info = new FileInfo(_filename);
                if (!silent)
                {
                    MessageWindow messageWindow = new MessageWindow("FTP Status", string.Format("File sent successfully: {0}", info.Name), 300, true);
                    messageWindow.ShowDialog();
                }
                return true;
            }
            catch (Exception msg)
            {
                if (!silent)
                {
                    MessageWindow messageWindow = new MessageWindow("FTP Status", string.Format("Error. File not sent: {0}", msg.Message), 300, true);
                    messageWindow.ShowDialog();
                }
                return false;
            }
        }
        /// <summary>
        /// Passes the project file to SubmitKCD with the submit data, the "Submit" label and this
        /// window, and writes the outcome only to the console, so the user sees no message here; an
        /// exception gives false and its message is logged.
        /// </summary>
        private bool SubmitKCDUsingFTP(SubmitDataType SubmitData)
        {
            string filename = string.Empty;
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                AsynchronousFtpUploader.SubmitKCD(_filename, SubmitData, "Submit", this);
                Mouse.SetCursor(Cursors.Arrow);

                var info = new FileInfo(_filename);
                filename = info.Name;

                Console.WriteLine(string.Format("FTP Send Successful [{0}]", filename));
                return true;
            }
            catch (Exception msg)
            {
                Console.WriteLine(string.Format("FTP Send Failed.\n{0}", msg.Message));
                return false;
            }
        }
        /// <summary>
        /// Submit Order is enabled exactly while a project is open.
        /// </summary>
        private void CommandSubmitOrder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsProjectOpen;
        }
        private void CommandSubmitOrder_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Determine Required Accessible Ground Types
        /// </summary>
        /// <param name="numberOfElevatedEvents"></param>
        /// <param name="numberOfRampAccessibleEvents"></param>
        /// <param name="UniqueItemsListCount"></param>
        /// <returns></returns>
        public int GetReqGroundTypes(int numberOfElevatedEvents, int numberOfRampAccessibleEvents, int UniqueItemsListCount)
        {
            //Exception to GroundType Rule
            if (numberOfRampAccessibleEvents > numberOfElevatedEvents / 2 && UniqueItemsListCount >= 3)
                return 0;
            // Required Accessible Ground Types
            if (numberOfElevatedEvents <= 1) return 0;
            // Together with the check above, these bands cover every integer. For example, 6
            // elevated, 0 ramp and 2 unique items fails the exception test (0 > 3 is false) and
            // falls in 5 to 7, giving 2, while 10 elevated, 6 ramp and 3 unique meets the
            // exception, since 6 > 10/2 = 5, and gives 0. The halving is integer division, so with
            // 5 elevated the exception needs more than 2 ramp events.
            if (numberOfElevatedEvents >= 2 && numberOfElevatedEvents <= 4) return 1;
            if (numberOfElevatedEvents >= 5 && numberOfElevatedEvents <= 7) return 2;
            if (numberOfElevatedEvents >= 8 && numberOfElevatedEvents <= 19) return 3;
            if (numberOfElevatedEvents >= 20 && numberOfElevatedEvents <= 25) return 4;
            if (numberOfElevatedEvents >= 26) return 5;
            return 0;
        }

        /// <summary>
        /// Determine Required Accessible Ground Events
        /// </summary>
        /// <param name="numberOfElevatedEvents"></param>
        /// <param name="numberOfRampAccessibleEvents"></param>
        /// <param name="UniqueItemsListCount"></param>
        /// <returns></returns>
        public int GetReqGroundEvents(int numberOfElevatedEvents, int numberOfRampAccessibleEvents, int UniqueItemsListCount)
        {
            //Exception to GroundType Rule
            if ((numberOfRampAccessibleEvents > numberOfElevatedEvents / 2) && (UniqueItemsListCount >= 3))
                return 0;

            // After the same exception as GetReqGroundTypes, one ground event is needed per three
            // elevated events beyond the first, rounded up: 7 gives ceil(6/3) = 2, 8 gives
            // ceil(7/3) = 3, and 0 or 1 give 0. The 3d divisor keeps the division in floating
            // point so Ceiling has a fraction to round.
            return (int)Math.Ceiling((numberOfElevatedEvents - 1) / 3d);
        }

        /// <summary>
        /// Determine Required Accessible Events
        /// This corresponds to the number of Activities that need to be PS-Acccessible
        /// </summary>
        /// <param name="numberOfElevatedEvents"></param>
        /// <returns></returns>
        public int GetReqAccessibleEvents(int numberOfElevatedEvents)
        {
            // Below 20 elevated events half of them are required, and adding 0.5 before Floor
            // rounds halves up: 7 gives 4 and 6 gives 3. From 20 on a quarter is required, but
            // Math.Round rounds halves to even by default, so 22 gives 6 (5.5 up) and 26 also
            // gives 6 (6.5 down).
            if (numberOfElevatedEvents < 20)
            {
                return (int)Math.Floor(numberOfElevatedEvents / 2d + .5d);
            }
            else
                return (int)Math.Round(numberOfElevatedEvents / 4d);
        }

        /// <summary>
        /// Ramp Accessible Required Event
        /// This corresponds to the number of Activities that need to be Ramp-Acccessible
        /// </summary>
        /// <param name="numberOfElevatedEvents"></param>
        /// <returns></returns>
        public int GetReqRampAccessibleEvents(int numberOfElevatedEvents)     // By ADA 2010
        {
            // No ramp-accessible events are needed below 20; from 20 on it is a quarter rounded
            // half to even, so 20 gives 5 and 30 gives 8 (7.5 to the even 8).
            if (numberOfElevatedEvents < 20)
            {
                return 0;
            }
            else
                return (int)Math.Round(numberOfElevatedEvents / 4d);
        }

        /// <summary>
        /// This method returns a Dictionary to send to OverridesWindow Calc_SP_ADA_Counts(bool autoSPCount, bool readOnly, ADACountsType SP_ADA_Counts, Dictionary<string, ADACountsType> DT_ADA_Counts_Dictionary)
        /// which will the DesignTab (KCD Name) as a Dictionary Key.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ADACountsType> GetAllDesignTabCountsDictionary()
        {
            Dictionary<string, ADACountsType> DT_ADA_Counts_Dictionary = new Dictionary<string, ADACountsType>();

            #region Count of the ADA Items within the structure

            // Only design tabs with at least one child on the design panel are counted; other tabs
            // get no entry.
            foreach (TabItem tab in tabControl.Items)
                if (tab is DesignTab)
                {
                    DesignTab dt = tab as DesignTab;
                    if (dt.DesignPanel.Children.Count == 0)
                    {
                        continue;
                    }
                    // Each required count is computed from the elevated total EC plus OEC, the
                    // ramp total RC plus ORC, and UI, and is written back onto the tab's own
                    // ADA_Counts, so the tab keeps these values after the call. For example, EC 6
                    // with OEC 2 passes 8 as the elevated total.
                    dt.KCD_Data.ADA_Counts.REC = OverridesWindow.Instance.Calc_Required_Count("EC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RAC = OverridesWindow.Instance.Calc_Required_Count("AC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RRC = OverridesWindow.Instance.Calc_Required_Count("RC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RGC = OverridesWindow.Instance.Calc_Required_Count("GC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RTC = OverridesWindow.Instance.Calc_Required_Count("TC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    // Keyed by HeaderName and holding the tab's own ADA_Counts object; two counted
                    // tabs with the same HeaderName make Dictionary.Add throw.
                    DT_ADA_Counts_Dictionary.Add(dt.KCD_Data.HeaderName, dt.KCD_Data.ADA_Counts);
                }

            #endregion

            return DT_ADA_Counts_Dictionary;
        }

        /// <summary>
        /// This returns a TRUE IF obsolete or FALSE if available in Sync Plan
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        /// 
        public bool IsComponentObsoleteFromFilename(string filename)
        {
            // Keeps the dictionary values whose Obsolete text is YES in any letter case.
            IEnumerable<ComponentData> components = from kvp in ComponentDataDictionary.Instance
                                                    where kvp.Value.Obsolete.ToString().ToUpper() == "YES"
                                                    select kvp.Value;

            // Returns true for the first obsolete entry whose FileName equals filename exactly,
            // with case counted; a file missing from the dictionary, or one not marked obsolete,
            // gives false.
            foreach (var comp in components.Distinct())
            {
                if (comp.FileName == filename)
                {
                    if (comp.Obsolete.ToUpper() == "YES") return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Projects the 3D extents of the given components onto the floor plane for the PDF: X
        /// becomes the horizontal axis, Z the vertical one, and Y is dropped. Location (1, 0, 2)
        /// with SizeX 3 and SizeZ 4 gives the rectangle from (1, 2) to (4, 6).
        /// </summary>
        private Rect GetExtentsRect(DesignTab dt, List<Guid> components)
        {
            Rect3D extents = dt._quavivanViewport3D.ExtentsOfComponents(components);

            Point topLeft = new Point(extents.Location.X, extents.Location.Z);                                    // rect for PDF
            Point bottomRight = new Point(topLeft.X + extents.SizeX, topLeft.Y + extents.SizeZ);
            return new Rect(topLeft, bottomRight);
        }

        /// <summary>
        /// Gathers the deck components of every design tab into one dictionary keyed by component
        /// ID, where an ID already present keeps its first entry. Setting tabControl.SelectedItem
        /// switches the visible tab to each design tab in turn, which leaves the last design tab
        /// selected afterwards.
        /// </summary>
        public Dictionary<Guid, Component2D> RefreshDeckHeightLabelsForTopView(OutputTab ot)
        {
            Dictionary<Guid, Component2D> decks = new Dictionary<Guid, Component2D>();

            foreach (var tab in tabControl.Items)
                if (tab is DesignTab)
                {
                    tabControl.SelectedItem = tab;
                    DesignTab dt = tab as DesignTab;
                    // Levels group the tab's components, and the loop below runs once for each
                    // level.
                    Dictionary<int, List<Guid>> levels = Output.Instance.GetTopViewStructureLevels(dt.DesignPanel.Children);   // Here are all the levels in the system

                    int i = 0, max = levels.Count - 1;
                    int count = 0;

                    foreach (var kvp in levels)
                    {
                        count++;
                        Rect rect = GetExtentsRect(dt, kvp.Value);
                        Point center = new Point(rect.TopLeft.X + (rect.Width / 2), rect.TopLeft.Y + (rect.Height / 2));

                        // The library folder depends on the user type, compared without case:
                        // administrators use LibraryPathIT, INTERNAL and SOLD users use
                        // LibraryPathInternal, and everyone else uses LibraryPathReps.
                        string sourcePath = PlayDesignerConfigSettings.LibraryPathReps;

                        if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR")
                            sourcePath = PlayDesignerConfigSettings.LibraryPathIT;
                        else if (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD")
                            sourcePath = PlayDesignerConfigSettings.LibraryPathInternal;

                        // Decks are read from all of the tab's panel children; the ContainsKey
                        // check keeps each ID once however often it is read.
                        var decksPerLayer = Output.Instance.GetDecksFromDesignTab(sourcePath, dt.DesignPanel.Children);
                        foreach (var deck in decksPerLayer)
                        {
                            Component2D d2d = deck;
                            if (!decks.ContainsKey(d2d.ID))
                                decks.Add(d2d.ID, d2d);
                        }

                        if ((i + 1) <= max)
                            i++;
                    }
                }

            return decks;
        }

        /// <summary>
        /// Opens the quick help window modelessly, so the main window stays usable.
        /// </summary>
        public void QuickHelp()
        {
            UI.Help.QuickHelpWindow quickHelpWindow = new UI.Help.QuickHelpWindow(this);
            quickHelpWindow.Show();
        }

        #region Main Menu

        private void QuickHelp_Click(object sender, RoutedEventArgs e)
        {
            QuickHelp();
        }

        private void menuItemDesignProperties_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the selected tab is a design tab, opening that tab's design
            // properties with the tab passed to itself.
            if (tabControl.Items[tabControl.SelectedIndex] is DesignTab)
            {
                var dt = tabControl.Items[tabControl.SelectedIndex] as DesignTab;
                dt.DesignProperties(dt);
            }
        }

        private void ToolBoxCommand_Click(object sender, RoutedEventArgs e)
        {
            // The tool window opens only for the user whose User_Name equals DevUser; for anyone
            // else the click does nothing.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                ToolWindow tw = new(this);
                tw.Show();
            }
        }

        private void PrintPDFDocuments_Click(object sender, RoutedEventArgs e)
        {
            PrintDocuments();
        }

        /// <summary>
        /// The menu click and the command both run the same print flow.
        /// </summary>
        private void CommandOutputSelection_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PrintDocuments();
        }

        /// <summary>
        /// The output job: the user picks the documents (PrintDocumentsWindow), edits the chosen
        /// pages in the output window, and when the output is created there the PDF is written
        /// (CreateOutput). Generate Renders Only saves the SW view render files of the design tabs
        /// and makes no PDF. Cancelling either window makes nothing.
        /// </summary>
        public void PrintDocuments()
        {
            // Rebuilt before the dialog opens, so it lists the design tabs and their views as they
            // are now.
            BuildPrintedViewsTree();
            PrintDocumentsWindow printDocumentsWindow = new PrintDocumentsWindow(this) { Owner = this };
            if (printDocumentsWindow.ShowDialog() != true)
                return;
            // Generate Renders Only returns before any output tab or PDF is made.
            if (printDocumentsWindow.CreateRenders)
            {
                PlayDesignerGraphics.CreateRenderImage(this, "SW View");
                return;
            }
            if (!printDocumentsWindow.CreateOutput)
                return;
            // A confirmed Reset Top Views drops the saved top view sheets of every design tab, so
            // the sheets open fresh.
            if (printDocumentsWindow.ClearTopView)
                foreach (DesignTab dt in tabControl.Items.OfType<DesignTab>())
                    dt.TopViewStructureTabElements?.Clear();

            // Built after the reset above, because building a top view tab reopens that tab's
            // saved sheet.
            List<object> outputTabs = CreateOutputTabs();

            // Modal; the user edits the sheets here, and the same outputTabs list is then passed
            // to CreateOutput so the edits reach the PDF.
            OutputWindow outputWindow = new OutputWindow(this, outputTabs, false, false) { Owner = this };
            outputWindow.ShowDialog();
            // Handing back the elevations tab empties ElevationTabDictionary (a new ElevationsTab
            // clears it), so it is filled again from that tab for the PDF and for Save.
            if (Elevations != null)
                foreach (ElevationTab et in Elevations.ElevationTabControl.Items.OfType<ElevationTab>())
                    ElevationTabDictionary[et.ElevationInfo.ID] = et.ElevationInfo;

            // Closing the output window without creating output skips the PDF, although the
            // elevations refill above has already run.
            if (outputWindow.CreateOutput)
                CreateOutput(outputTabs, CustomViewTabList, ElevationTabDictionary);
        }

        /// <summary>
        /// The views the print dialog lists (ProjectOutput.MasterTreeViewItems): a node for each
        /// design tab, keyed and headed by the tab's header, holding a check box for each of the
        /// tab's 3D views. A structure's boxes are tagged "Structure", as the dialog's Structure and
        /// Other pickers tell them apart.
        /// </summary>
        private void BuildPrintedViewsTree()
        {
            // Cleared first so tabs closed since the last print drop out of the dialog.
            ProjectOutput.Instance.MasterTreeViewItems.Clear();
            foreach (DesignTab dt in tabControl.Items.OfType<DesignTab>())
            {
                // The header text is the first TextBlock in the tab's StackPanel header; two
                // design tabs with the same text share one node, built from the first of them.
                string header = ((dt.Header as StackPanel).Children[0] as TextBlock).Text;
                if (ProjectOutput.Instance.MasterTreeViewItems.ContainsKey(header))
                    continue;

                TreeViewItem node = new TreeViewItem { Header = header };
                foreach (ViewInformation view in dt.ViewList)
                    node.Items.Add(new CheckBox { Content = view.Name, Tag = dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE" ? "Structure" : null });
                ProjectOutput.Instance.MasterTreeViewItems.Add(header, node);
            }
        }

        /// <summary>
        /// One tab of the output window for each chosen page: a top view and a footing top view
        /// of each design tab picked in SelectedTopViews (a design tab with nothing on it has
        /// none), the site plan windows, then the 3D views preview, custom views, elevations, PEM
        /// cover, client letter and poster pages. Each top view gets a TopViewStructureInformation entry that carries
        /// its tab's ID, which SaveTabInformation and CreateTopView look it up by.
        /// </summary>
        private List<object> CreateOutputTabs()
        {
            List<object> outputTabs = new List<object>();

            // Both lists are emptied so they hold entries only for the sheets built now, since
            // each new top view tab adds its own entry.
            TopViewStructures.Instance.StructureInformation.Clear();
            TopViewFootingStructures.Instance.FootingInformation.Clear();
            // Brings the required ADA counts of every design tab up to date for the sheets' counts box.
            GetAllDesignTabCountsDictionary();

            // topviewNum rises for every non-empty design tab, picked or not, so a sheet's number
            // is its tab's position among the non-empty design tabs: with tabs A (empty), B and C,
            // picking only C numbers its sheet 2.
            int topviewNum = 1;
            foreach (TabItem tabItem in tabControl.Items)
            {
                DesignTab dt = tabItem as DesignTab;
                if (dt == null || dt.DesignPanel.Children.Count == 0)
                    continue;

                string header = ((dt.Header as StackPanel).Children[0] as TextBlock).Text;
                // A picked tab gets its top view and then its footing top view, each only when
                // that document type is chosen.
                if (ProjectOutput.Instance.SelectedTopViews.Contains(header))
                {
                    if (ProjectOutput.Instance.TopViewStructure)
                        outputTabs.Add(CreateTopViewOutputTab(dt, header, topviewNum, OutputType.TOPVIEW,
                            dt.TopViewStructureTabElements, TopViewStructures.Instance.StructureInformation));
                    if (ProjectOutput.Instance.TopViewFooting)
                        outputTabs.Add(CreateTopViewOutputTab(dt, header + " (Footings)", topviewNum, OutputType.TOPVIEWFOOTINGS,
                            dt.TopViewFootingElements, TopViewFootingStructures.Instance.FootingInformation));
                }
                topviewNum++;
            }

            // The site plan pages draw the images the site plan windows save in output mode, so the
            // output window hosts one for each: the print area for Site Plan, the MOT print area for
            // Site Plan Footings.
            if (ProjectOutput.Instance.TopViewSite)
                outputTabs.Add(new SitePlan(this, new StructureProperties { ModelNumber = "Site Plan" }, _LibraryPath));
            if (ProjectOutput.Instance.SitePlanFooting)
                outputTabs.Add(new SitePlan(this, new StructureProperties { ModelNumber = "Site Plan", ShowPrintArea = false, ShowMOTPrintArea = true }, _LibraryPath));

            // The 3D preview tab needs both PrintedView3D and PreviewView3D.
            if (ProjectOutput.Instance.PrintedView3D && ProjectOutput.Instance.PreviewView3D)
            {
                // The preview shows the chosen 3D views, rendered here at the chosen quality.
                Create3DImagesForPrinting(false, PrintedViews3DInformation.Instance.RenderQuality);
                outputTabs.Add(new Output3DImagesTab(this, PrintedViews3DInformation.Instance.Views));
            }
            if (ProjectOutput.Instance.PrintedView3DCustom)
                outputTabs.Add(new OutputCustomRasterTab(this));
            // The elevations tab an earlier output window handed back (Elevations) is shown again.
            if (ProjectOutput.Instance.ElevationRenders)
                outputTabs.Add(Elevations ?? new ElevationsTab(this, true));
            if (ProjectOutput.Instance.PlaygroundEquipmentManualCover)
                outputTabs.Add(new PEMCoverPageTab(this));
            if (ProjectOutput.Instance.ClientLetter)
                outputTabs.Add(new ClientLetterTab("Client Letter"));
            if (ProjectOutput.Instance.PosterFrontBackOnWhite)
                outputTabs.Add(new PosterFrontBackTab(this));

            return outputTabs;
        }

        /// <summary>
        /// A top view (or footing top view) tab of the design tab: its sheet holds top-view copies
        /// of the design tab's components on the output canvas, in the design panel's
        /// coordinates, and the text boxes last saved for that sheet are opened over them.
        /// </summary>
        private OutputTab CreateTopViewOutputTab(DesignTab dt, string header, int topviewNum, OutputType outputType,
            List<XElement> savedElements, List<TopViewStructureInformation> structureInformation)
        {
            // The sheet starts at scale 1.0 with the design tab's output settings and ADA counts;
            // ot.ID gets a fresh GUID on every call, so a rebuilt sheet never keeps an earlier
            // sheet's ID.
            OutputTab ot = new OutputTab(this, header, topviewNum.ToString(), outputType, 1.0, dt, dt.OutputSettingsList, dt.KCD_Data.ADA_Counts, "0");
            ot.ID = Guid.NewGuid();

            Canvas outputCanvas = new Canvas { Tag = "OUTPUTCANVAS" };
            // The identity TranslateTransform keeps the component copies at their design panel
            // positions.
            foreach (UIElement element in Output.Instance.GetOutputComponentsFromDesignTab(_LibraryPath, dt, new TranslateTransform(), true))
                outputCanvas.Children.Add(element);
            // Inserted at index 0, so the component canvas is the sheet's first child and draws
            // beneath later children such as text boxes.
            ot.OT_DesignPanel.Children.Insert(0, outputCanvas);

            // Takes the first saved sheet whose TabType attribute matches this sheet's output
            // type, for example TOPVIEW or TOPVIEWFOOTINGS; a null list, or elements without
            // TabType, give no match, and then no saved text boxes are opened.
            XElement saved = savedElements?.FirstOrDefault(el => el.Attribute("TabType")?.Value == outputType.ToString());
            if (saved != null)
                ot.Open(saved);

            // The entry links the sheet's ID to its design tab, its header and the paper size
            // chosen for printed views.
            structureInformation.Add(new TopViewStructureInformation
            {
                AssociatedDesignTab = dt,
                OutputTabID = ot.ID,
                Header = header,
                PaperSize = PrintedViews3DInformation.Instance.PaperSize
            });
            return ot;
        }

        #endregion
    }
}
