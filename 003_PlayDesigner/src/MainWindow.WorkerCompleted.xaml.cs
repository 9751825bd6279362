/*
 * Finishes opening a project after a background worker has read it. The worker's result is either
 * a list of design-tab XML elements or null when there is no project; each element becomes a
 * DesignTab page that is added to tabControl and opened in turn with await. Each opened tab then
 * has its missing attachments rebuilt, its structure, heights, zoom, counts and lock state
 * refreshed, and its saved attachment colors reapplied, while the highest layer across all tabs is
 * collected for LayerManager. After the load, whether it succeeded or failed, the wait indicator
 * and menus are reset, duplicate structure numbers get a time suffix, PDM menu items are shown by
 * permission, and the shapes saved in _drawingcanvas are rebuilt as WPF shapes and XML copies in
 * TopViewSiteInformation, with repeats skipped.
 */
#region Using Directives
using Ionic.Zip;
using MathHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;
using System.Xml.Linq;
#endregion
namespace PlayDesigner
{
    #region MainWindow Class
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
		/// <summary>
		/// Runs as the BackgroundWorker's RunWorkerCompleted handler. Because it is async void,
		/// control returns to the caller at the first awaited Open that does not finish
		/// synchronously. The remaining steps, including the drawing-canvas rebuild, resume later,
		/// and nothing awaits the handler as a whole.
		/// </summary>
		private async void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
            #region Variables
            // Records each structure number in tab order, so a later tab that carries a number
            // already used can be renamed.
            List<string> ProjectStructureNumbers = new List<string>();
            // Times the whole completion step, from here to the console message, but not the
            // background read that ran before it.
            Stopwatch loadTimer = new Stopwatch();
            loadTimer.Start();
            // Holds the highest layer reported by any opened tab. It stays 0 when no tab loads,
            // and it is passed to LayerManager on both the success path and the error path.
            int maxLayer = 0;
            // Reset to 1 on every load and raised once for each tab that gets through the whole
            // loop body, so after three loaded tabs it reads 4.
            DesignTabCount = 1;
            #endregion            
            try
            {
                // A null result means no project was read: the project name is cleared and the
                // title shows only the program and company names.
                if (e.Result == null)
                {
                    ProjectProperties.Instance.ProjectName = string.Empty;
                    Title = string.Format("{0} ({1})", _PlayDesignerName, PlayDesignerConfigSettings.CompanyName);
                }
                else
                {
                    #region Global Variables
                    // When _EditDesignTab is set, its name is appended in brackets; for example,
                    // "A" makes the title end with " [A]".
                    Title = string.Format("{0} ({1}) - {2}", _PlayDesignerName, PlayDesignerConfigSettings.CompanyName, ProjectProperties.Instance.ProjectName);
                    if (_EditDesignTab != string.Empty) Title += string.Format(" [{0}]", _EditDesignTab);
                    #endregion

                    #region Design Tabs
                    // Each element describes one design tab. The cast yields null for any other
                    // result type, which makes foreach throw and sends the load into the catch
                    // block below.
                    foreach (XElement designTabElement in e.Result as List<XElement>)
                    {
                        #region Add the DesignTab to the tabControl
                        // Each StructureProperties attribute is optional and becomes an empty
                        // string when absent. However, the StructureProperties child and the
                        // Header attribute used by the DesignTab constructor must exist, or the
                        // exception they cause sends the load into the catch block.
                        XElement SP = designTabElement.Element("StructureProperties");
                        string headerName = designTabElement.Attribute("Header") != null ? designTabElement.Attribute("Header").Value : string.Empty;
                        string ageRange = SP.Attribute("AgeRange") != null ? SP.Attribute("AgeRange").Value : string.Empty;
                        string systemType = SP.Attribute("SystemType") != null ? SP.Attribute("SystemType").Value : string.Empty;
                        string productType = SP.Attribute("ProductType") != null ? SP.Attribute("ProductType").Value : string.Empty;
                        string mountingType = SP.Attribute("MountingType") != null ? SP.Attribute("MountingType").Value : string.Empty;
                        string postMaterial = SP.Attribute("PostMaterial") != null ? SP.Attribute("PostMaterial").Value : string.Empty;
                        // HeaderName comes from the tab element's own Header attribute; the other
                        // five properties come from its StructureProperties child.
                        StructureProperties DTSP = new StructureProperties()
                        {
                            HeaderName = headerName,
                            AgeRange = ageRange,
                            SystemType = systemType,
                            ProductType = productType,
                            MountingType = mountingType,
                            PostMaterial = postMaterial
                        };
                        DesignTab designTab = new DesignTab(designTabElement.Attribute("Header").Value, DTSP, this, true);
                        // Only tabs whose ProductType is exactly "Structure" keep the lock toggle
                        // button. Any other value, including an empty one, collapses it.
                        if(DTSP.ProductType != "Structure")
                        {
                            designTab.BtnToggleDesignTabLock.Visibility = Visibility.Collapsed;
                        }
                        // The tab is added before it is opened, so a tab whose Open fails is
                        // already in tabControl when CloseKCD runs.
                        tabControl.Items.Add(designTab);

                        // The indicator text stays set while this tab's Open runs, and it is
                        // cleared here only when Open succeeds.
                        ResetWaitIndicator("Loading KCD File...");
                        // If any tab fails to open, the whole project is closed and no further tab
                        // is loaded. The open is then finished below as after an error: the wait
                        // indicator is hidden and the tab strip is clickable again.
                        bool didOpen = await designTab.Open(designTabElement, false, true);
                        if (!didOpen)
                        {
                            CloseKCD();
                            break;
                        }
                        ResetWaitIndicator("");
                        #endregion

                        #region Update Dependent Attachments
                        // IDs are gathered in a first pass and the components are looked up again
                        // in a second pass. This way the enumeration of DesignPanel.Children has
                        // finished before UpdateAttachments3 and InvokeComponentModified run.
                        List<Guid> ItemsToModify = new List<Guid>();
                        foreach (var item in designTab.DesignPanel.Children)
                        {
                            if (item is Component2D)
                            {
                                Component2D dependent = item as Component2D;
                                // Only components that report HasAttachments are queued, and
                                // HasAttachments is checked again after the lookup in the second
                                // pass.
                                if (dependent.HasAttachments)
                                {
                                    ItemsToModify.Add(dependent.ID);
                                }
                            }
                        }
                        foreach (var itemID in ItemsToModify)
                        {
                            // The lookup can return null when no component with that ID is found;
                            // such entries are skipped.
                            Component2D dependent = designTab.GetComponent2DFromID(itemID);
                            if (dependent != null)
                            {
                                if (dependent.HasAttachments)
                                {
                                    bool NeedsAttachments = false;
                                    // A single attachment point with an empty Filename is enough
                                    // to rebuild all of this component's attachments. The loop
                                    // keeps scanning, but the flag never goes back to false.
                                    foreach (AttachmentPoint ap in dependent.AttachmentPoints)
                                    {
                                        if (ap.Filename == string.Empty) NeedsAttachments = true;
                                    }
                                    if (NeedsAttachments)
                                    {
                                        // After the attachments are updated, the panel raises its
                                        // modified notification for this component.
                                        UpdateAttachments3(dependent, designTab);
                                        designTab.DesignPanel.InvokeComponentModified(dependent);
                                    }
                                }
                            }
                        }
                        #endregion

                        #region Refresh the Design Tab
                        // Keeps a running maximum; for example, tabs with MaxLayer 2, 5 and 3 give
                        // 5.
                        maxLayer = Math.Max(maxLayer, designTab.MaxLayer); 
                        // The structure is refreshed before obsolete and revised components are
                        // selected, heights are refreshed and the view is zoomed to fit. All of
                        // this runs for one tab before the next tab is opened.
                        DesignTabFunctions.RefreshStructure(designTab, true, true);
                        designTab.SelectObsoleteComponents(true);
                        designTab.SelectRevisedComponents(false);
                        designTab.RefreshHeightFields();
                        designTab.ZoomExtents(true);
                        // ADA counts and required ADA counts are computed after the structure
                        // refresh. The lock elements are toggled before ProcessDesignLock runs for
                        // the tab.
                        DesignTabFunctions.CalculateADAcounts(designTab);
                        DesignTabFunctions.CalculateReqADAcounts(designTab);
                        DesignTabFunctions.ToggleDesignTabLockElements(designTab);
                        DesignTabFunctions.ProcessDesignLock(designTab);

                        #region Refresh Colors
                        // Any exception while reapplying colors is swallowed. A bad entry silently
                        // ends the color work for the rest of this tab, but the load goes on.
                        try
                        {
                            // Each entry maps a dependent component ID to a prefix-to-color
                            // dictionary. Only the first pair is used, and an empty dictionary
                            // makes First throw into the empty catch.
                            if (designTab.GlobalAttachmentColorOverrides.Count > 0)
                            {
                                foreach (var item in designTab.GlobalAttachmentColorOverrides)
                                {
                                    Guid dependentID = item.Key;
                                    Component2D denendent2D = designTab.GetComponent2DFromID(item.Key);
                                    Dictionary<string, string> colorsetting = item.Value;
                                    string prefix = colorsetting.First().Key;
                                    string color = colorsetting.First().Value;
                                    // The color goes to every attached component: its 2D
                                    // ColorOverrides is replaced by the single prefix/color pair,
                                    // and its 3D counterpart is recolored by that prefix. A
                                    // dependent ID that no longer resolves gives null here, which
                                    // ends the color pass through the catch.
                                    if (denendent2D.HasAttachments)
                                    {
                                        foreach (AttachmentPoint attachment in denendent2D.AttachmentPoints)
                                        {
                                            // Attachment points whose ID is the default Guid value
                                            // are skipped.
                                            if (attachment.ID != new Guid())
                                            {
                                                Component2D Attachment2D = designTab.GetComponent2DFromID(attachment.ID);
                                                Attachment2D.ColorOverrides.Clear();
                                                Attachment2D.ColorOverrides.Add(prefix, color);
                                                
                                                Component3D attachment3D = designTab.GetComponent3DFromID(attachment.ID);
                                                DesignTabFunctions.RecolorComponentByPrefix(designTab, attachment3D, prefix, color);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                        #endregion

                        DesignTabCount++;
                        #endregion
                    }
                    #endregion                    
                }

                // Runs after the loop whether it finished or stopped on a failed tab, using the
                // highest layer of the tabs loaded up to that point.
                LayerManager.Instance.SetLayers(maxLayer);
                #region Show open complete
                WaitVisibility = Visibility.Hidden;
                _OpeningFile = false;
                // Selection starts at index 1 and needs more than one item, so the item at index 0
                // is never chosen here. Only this branch marks the project as open.
                if (tabControl.Items.Count > 1)
                {
                    tabControl.SelectedIndex = 1;
                    IsProjectOpen = true;
                    ShowHideKCDReports(false);
                }
                // The cursor, indicator text, indicator visibility and tab hit testing are
                // restored here. The same steps are repeated in the error path, so a failed open
                // does not leave the window waiting or the tabs unclickable.
                Mouse.SetCursor(Cursors.Arrow);
                ResetWaitIndicator("");
                WaitIndicator.Visibility = Visibility.Hidden;
                tabControl.IsHitTestVisible = true;
                #endregion

                #region Show Menus/Functions
                // Menus are enabled from IsProjectOpen as it currently stands. The code above sets
                // it to true only when it selected a tab.
                if (IsProjectOpen)
                {
                    DesignTabOpenVisibility = Visibility.Visible;
                    menuItemDesignProperties.IsEnabled = true;
                    menuItemDesignProperties.Foreground = Brushes.Black;
                    menuItemProjectProperties.IsEnabled = true;
                    menuItemProjectProperties.Foreground = Brushes.Black;
                    ShowHideKCDReports(false);
                    FunctionseMenu.Visibility = Visibility.Visible;
                    CreateRepQuoteFunction.Visibility = Visibility.Visible;
                    PrintPDFDocuments.IsEnabled = true;
                    PrintPDFDocuments.Foreground = Brushes.Black;
                    menuItemMerge.IsEnabled = true;
                    menuItemMerge.Foreground = Brushes.Black;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The message shows the inner exception of what was thrown. The rest of this block
                // repeats the completion steps of the success path, except that the project is
                // marked as not open.
                MessageBox.Show(string.Format("PlayDesigner is unable to open the KCD due to errors in the file.\n\n{0}", ex.InnerException), "KCD Open Error", MessageBoxButton.OK, MessageBoxImage.Error);
                #region Show open complete
                LayerManager.Instance.SetLayers(maxLayer);
                WaitVisibility = Visibility.Hidden;
                _OpeningFile = false;
                if (tabControl.Items.Count > 1)
                {
                    tabControl.SelectedIndex = 1;
                    IsProjectOpen = false;
                    ShowHideKCDReports(false);
                }
                Mouse.SetCursor(Cursors.Arrow);
                ResetWaitIndicator("");
                WaitIndicator.Visibility = Visibility.Hidden;
                tabControl.IsHitTestVisible = true;
                #endregion
            }

            // Messages collected in ErrorMessageLog during the open are shown once, after either
            // the success path or the error path has finished.
            if (ErrorMessageLog.Count > 0)
            {
                ShowOpenErrorMessages();
            }
            // The title is rebuilt from the current project name, so it reflects that name as it
            // stands after all tabs were processed, including after an error.
            Title = string.Format("{0} ({1}) - {2}", _PlayDesignerName, PlayDesignerConfigSettings.CompanyName, ProjectProperties.Instance.ProjectName);
            if (_EditDesignTab != string.Empty) Title += string.Format(" [{0}]", _EditDesignTab);

            // Stop timer and get total runtime
            loadTimer.Stop();
            // Seconds are rounded to two places first. Values above 60 are then divided by 60
            // without rounding again; for example, 150.25 s prints as 2.5041666... minutes.
            double runtime = Math.Round(loadTimer.Elapsed.TotalSeconds, 2);
            string timeUnit = "seconds";
            if (runtime > 60)
            {
                runtime = (runtime / 60);
                timeUnit = "minutes";
            }
            Console.WriteLine(string.Format("Loading the KCD took {0} {1}", runtime, timeUnit));

            // Create the BOM document for display
            Output.Instance.CreateBOMDocumentForDisplay(this, tabControl.Items, PriceAdjustment, false, false);
            FCLimit = 10;

            // Update the Structure Number
            foreach (var tab in tabControl.Items)
            {
                // The first tab with a given StructureNumber keeps it. Each later tab with the
                // same number gets the current hour, minute and second appended without zero
                // padding; for example, "S1" at 9:05:07 becomes "S1_957".
                if (tab is DesignTab)
                {
                    DesignTab DT = tab as DesignTab;
                    if (!ProjectStructureNumbers.Contains(DT.KCD_Data.StructureNumber)) ProjectStructureNumbers.Add(DT.KCD_Data.StructureNumber);
                    else
                    {
                        string tempSN = DT.KCD_Data.StructureNumber;
                        DateTime now = DateTime.Now;
                        DT.KCD_Data.StructureNumber = string.Format("{0}_{1}{2}{3}", tempSN, now.Hour, now.Minute, now.Second);
                        if (!ProjectStructureNumbers.Contains(DT.KCD_Data.StructureNumber)) ProjectStructureNumbers.Add(DT.KCD_Data.StructureNumber);
                        else
                        {
                            // If the timed name is also taken, this loop keeps re-reading the
                            // clock until the formatted time differs from every recorded number.
                            // It busy-waits on this thread at least until the clock reaches a new
                            // second.
                            while (ProjectStructureNumbers.Contains(DT.KCD_Data.StructureNumber))
                            {
                                now = DateTime.Now;
                                DT.KCD_Data.StructureNumber = string.Format("{0}_{1}{2}{3}", tempSN, now.Hour, now.Minute, now.Second);
                            }
                            // Once the loop ends the name is unused, so it is recorded here.
                            if (!ProjectStructureNumbers.Contains(DT.KCD_Data.StructureNumber)) ProjectStructureNumbers.Add(DT.KCD_Data.StructureNumber);
                        }
                    }
                    // Every design tab, renamed or not, then runs ExecuteFunctionCalls and a
                    // dimension refresh. This happens after the BOM document was built above.
                    DT.ExecuteFunctionCalls(DT, 0);
                    DesignTabFunctions.RefreshDimensions(DT, false);
                }
            }

            // Handle PDM
            if (PDU.Instance.Permissions.PDMAccess == 1 && ProjectProperties.Instance.PurchaseID != string.Empty)
            {
                // When PDMAccess equals 1, the separator and the check-out item are shown, and
                // check-in is shown too only when the project has a PurchaseID. Any other
                // PDMAccess value hides all three.
                PDMSep1.Visibility = Visibility.Visible;
                menuItemCheckOutKCD.Visibility = Visibility.Visible;
                menuItemCheckInKCD.Visibility = Visibility.Visible;
            }
            else if (PDU.Instance.Permissions.PDMAccess == 1 && ProjectProperties.Instance.PurchaseID == string.Empty)
            {
                PDMSep1.Visibility = Visibility.Visible;
                menuItemCheckOutKCD.Visibility = Visibility.Visible;
                menuItemCheckInKCD.Visibility = Visibility.Collapsed;
            }
            else
            {
                PDMSep1.Visibility = Visibility.Collapsed;
                menuItemCheckOutKCD.Visibility = Visibility.Collapsed;
                menuItemCheckInKCD.Visibility = Visibility.Collapsed;
            }

            // _drawingcanvas holds saved shapes as child elements named Polygon, Line, Ellipse or
            // Arc; children with any other name are ignored. It is read only when it is not null.
            if (_drawingcanvas != null)
            {
                // These local dictionaries are keyed by each shape's geometry and margin text, so
                // they drop repeats only among the children of _drawingcanvas in this pass. The
                // first shape with a given key wins, and the ID tag plays no part in any key.
                Dictionary<string, Line> LineDictionary = new Dictionary<string, Line>();
                Dictionary<string, Polygon> PolygonDictionary = new Dictionary<string, Polygon>();
                Dictionary<string, Ellipse> EllipseDictionary = new Dictionary<string, Ellipse>();
                Dictionary<string, System.Windows.Shapes.Path> PathDictionary = new Dictionary<string, System.Windows.Shapes.Path>();

                // Elements().Count() walks the children once just to test for emptiness; the loop
                // below walks them again.
                if (_drawingcanvas.Elements().Count() > 0)
                {
                    // Add the drawing canvas shapes
                    foreach (var elem in _drawingcanvas.Elements())
                    {
                        if (elem.Name == "Polygon")
                        {
                            Thickness margin = new Thickness(0, 0, 0, 0);
                            string tag = string.Empty;
                            if (elem.Element("ID") != null)
                            {
                                tag = elem.Element("ID").Value;
                            }

                            if (elem.Element("Margin") != null)
                            {
                                string marginvalue = elem.Element("Margin").Value;
                                List<string> marginList = new List<string>();
                                if (marginvalue.Contains(",")) marginList = elem.Element("Margin").Value.Split(',').ToList();
                                if (marginList.Count == 1)
                                {
                                    double thickness = System.Convert.ToDouble(marginList[0].Trim());
                                    margin = new Thickness(thickness);
                                }
                                else if (marginList.Count == 2)
                                {
                                    double Left = System.Convert.ToDouble(marginList[0].Trim());
                                    double Top = System.Convert.ToDouble(marginList[1].Trim());
                                    margin = new Thickness(Left, Top, 0, 0);
                                }
                                else if (marginList.Count == 4)
                                {
                                    double Left = System.Convert.ToDouble(marginList[0].Trim());
                                    double Top = System.Convert.ToDouble(marginList[1].Trim());
                                    double Right = System.Convert.ToDouble(marginList[2].Trim());
                                    double Bottom = System.Convert.ToDouble(marginList[3].Trim());
                                    margin = new Thickness(Left, Top, Right, Bottom);
                                }
                            }

                            // Points are split on spaces only when a space is present, so a single
                            // point on its own yields an empty collection. Each "x,y" piece
                            // becomes a point, an unreadable number becomes 0, and a piece without
                            // exactly two parts is skipped; "0,0 10,0 10,10" gives three points.
                            PointCollection polypoints = new PointCollection();
                            if (elem.Element("Points") != null)
                            {
                                string pointsvalue = elem.Element("Points").Value;
                                List<string> pointsList = new List<string>();
                                if (pointsvalue.Contains(" ")) pointsList = elem.Element("Points").Value.Split(' ').ToList();
                                if (pointsList.Count > 0)
                                {
                                    foreach (string pointstring in pointsList)
                                    {
                                        List<string> pointdata = pointstring.Split(',').ToList();
                                        if (pointdata.Count == 2)
                                        {
                                            double x = 0;
                                            double.TryParse(pointdata[0].Trim(), out x);
                                            double y = 0;
                                            double.TryParse(pointdata[1].Trim(), out y);
                                            Point newPoint = new Point(x, y);
                                            polypoints.Add(newPoint);
                                        }
                                    }
                                }
                            }

                            // Every rebuilt polygon, line and ellipse gets a black stroke of
                            // thickness 1 with round caps. Only geometry, margin, ID and, for
                            // ellipses, the transform are read from the source.
                            Polygon newPoly = new Polygon()
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Margin = margin,
                                Points = polypoints,
                                Tag = tag
                            };
                            string polyKey = string.Format("{0}|{1}", newPoly.Points.ToString(), newPoly.Margin.ToString());
                            // Only a new key adds the shape, so DrawingCanvasElements and
                            // DrawingCanvasXElements grow together. The XML entry is rebuilt from
                            // the parsed values rather than copied from the source element.
                            if (!PolygonDictionary.ContainsKey(polyKey))
                            {
                                PolygonDictionary.Add(polyKey, newPoly);
                                TopViewSiteInformation.Instance.DrawingCanvasElements.Add(newPoly);

                                XElement polyData = new XElement("Polygon",
                                    new XElement("ID", tag),
                                    new XElement("Margin", margin.ToString()),
                                    new XElement("Points", polypoints.ToString()));
                                TopViewSiteInformation.Instance.DrawingCanvasXElements.Add(polyData);
                            }
                        }
                        else if (elem.Name == "Line")
                        {
                            // Margin text is parsed the same way as for polygons.
                            Thickness margin = new Thickness(0, 0, 0, 0);
                            string tag = string.Empty;
                            if (elem.Element("ID") != null)
                            {
                                tag = elem.Element("ID").Value;
                            }

                            if (elem.Element("Margin") != null)
                            {
                                string marginvalue = elem.Element("Margin").Value;
                                List<string> marginList = new List<string>();
                                if (marginvalue.Contains(",")) marginList = elem.Element("Margin").Value.Split(',').ToList();
                                if (marginList.Count == 1)
                                {
                                    double thickness = System.Convert.ToDouble(marginList[0].Trim());
                                    margin = new Thickness(thickness);
                                }
                                else if (marginList.Count == 2)
                                {
                                    double Left = System.Convert.ToDouble(marginList[0].Trim());
                                    double Top = System.Convert.ToDouble(marginList[1].Trim());
                                    margin = new Thickness(Left, Top, 0, 0);
                                }
                                else if (marginList.Count == 4)
                                {
                                    double Left = System.Convert.ToDouble(marginList[0].Trim());
                                    double Top = System.Convert.ToDouble(marginList[1].Trim());
                                    double Right = System.Convert.ToDouble(marginList[2].Trim());
                                    double Bottom = System.Convert.ToDouble(marginList[3].Trim());
                                    margin = new Thickness(Left, Top, Right, Bottom);
                                }
                            }

                            // Missing or unreadable endpoint coordinates default to 0.
                            double x1 = 0;
                            double y1 = 0;
                            double x2 = 0;
                            double y2 = 0;
                            if (elem.Element("X1") != null)
                            {
                                double.TryParse(elem.Element("X1").Value.Trim(), out x1);
                            }
                            if (elem.Element("Y1") != null)
                            {
                                double.TryParse(elem.Element("Y1").Value.Trim(), out y1);
                            }
                            if (elem.Element("X2") != null)
                            {
                                double.TryParse(elem.Element("X2").Value.Trim(), out x2);
                            }
                            if (elem.Element("Y2") != null)
                            {
                                double.TryParse(elem.Element("Y2").Value.Trim(), out y2);
                            }

                            Line newLine = new Line()
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Margin = margin,
                                X1 = x1,
                                Y1 = y1,
                                X2 = x2,
                                Y2 = y2,
                                Tag = tag
                            };
                            // Coordinates 0, 0, 10, 5 give a key starting "0,0,10,5|", followed by
                            // the margin text.
                            string lineKey = string.Format("{0},{1},{2},{3}|{4}", newLine.X1, newLine.Y1, newLine.X2, newLine.Y2, newLine.Margin.ToString());
                            if (!LineDictionary.ContainsKey(lineKey))
                            {
                                LineDictionary.Add(lineKey, newLine);
                                TopViewSiteInformation.Instance.DrawingCanvasElements.Add(newLine);

                                XElement lineData = new XElement("Line",
                                    new XElement("ID", tag),
                                    new XElement("Margin", margin.ToString()),
                                    new XElement("X1", x1.ToString()),
                                    new XElement("Y1", y1.ToString()),
                                    new XElement("X2", x2.ToString()),
                                    new XElement("Y2", y2.ToString()));
                                TopViewSiteInformation.Instance.DrawingCanvasXElements.Add(lineData);
                            }
                        }
                        else if (elem.Name == "Ellipse")
                        {
                            Thickness margin = new Thickness(0, 0, 0, 0);
                            string tag = string.Empty;
                            if (elem.Element("ID") != null)
                            {
                                tag = elem.Element("ID").Value;
                            }

                            if (elem.Element("Margin") != null)
                            {
                                string marginvalue = elem.Element("Margin").Value;
                                List<string> marginList = new List<string>();
                                if (marginvalue.Contains(",")) marginList = elem.Element("Margin").Value.Split(',').ToList();
                                if (marginList.Count == 1)
                                {
                                    double thickness = System.Convert.ToDouble(marginList[0].Trim());
                                    margin = new Thickness(thickness);
                                }
                                else if (marginList.Count == 2)
                                {
                                    double Left = System.Convert.ToDouble(marginList[0].Trim());
                                    double Top = System.Convert.ToDouble(marginList[1].Trim());
                                    margin = new Thickness(Left, Top, 0, 0);
                                }
                                else if (marginList.Count == 4)
                                {
                                    double Left = System.Convert.ToDouble(marginList[0].Trim());
                                    double Top = System.Convert.ToDouble(marginList[1].Trim());
                                    double Right = System.Convert.ToDouble(marginList[2].Trim());
                                    double Bottom = System.Convert.ToDouble(marginList[3].Trim());
                                    margin = new Thickness(Left, Top, Right, Bottom);
                                }
                            }

                            // Width and height default to 0. The transform stays null when it is
                            // absent or when DeserializeRenderTransform returns null.
                            double width = 0;
                            double height = 0;
                            Transform transform = null;

                            if (elem.Element("Width") != null)
                            {
                                double.TryParse(elem.Element("Width").Value.Trim(), out width);
                            }
                            if (elem.Element("Height") != null)
                            {
                                double.TryParse(elem.Element("Height").Value.Trim(), out height);
                            }
                            if (elem.Element("Transform") != null)
                            {
                                Transform temptransform = elem.Element("Transform").DeserializeRenderTransform();
                                if (temptransform != null) transform = temptransform;
                            }

                            Ellipse newEllipse = new Ellipse()
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Margin = margin,
                                Width = width,
                                Height = height,
                                RenderTransform = transform,
                                Tag = tag
                            };
                            // The key holds only width, height and margin, so ellipses that differ
                            // only in transform or ID count as the same and only the first is
                            // kept.
                            string ellipseKey = string.Format("{0},{1}|{2}", newEllipse.Width, newEllipse.Height, newEllipse.Margin.ToString());
                            if (!EllipseDictionary.ContainsKey(ellipseKey))
                            {
                                EllipseDictionary.Add(ellipseKey, newEllipse);
                                TopViewSiteInformation.Instance.DrawingCanvasElements.Add(newEllipse);

                                // The saved XML copies the original Transform text when there was
                                // one, and otherwise the serialized identity transform, so every
                                // stored Ellipse element carries a Transform child.
                                if (elem.Element("Transform") != null)
                                {
                                    XElement ellipseData = new XElement("Ellipse",
                                        new XElement("ID", tag),
                                        new XElement("Margin", margin.ToString()),
                                        new XElement("Width", width.ToString()),
                                        new XElement("Height", height.ToString()),
                                        new XElement("Transform", elem.Element("Transform").Value));
                                    TopViewSiteInformation.Instance.DrawingCanvasXElements.Add(ellipseData);
                                }
                                else
                                {
                                    XElement ellipseData = new XElement("Ellipse",
                                        new XElement("ID", tag),
                                        new XElement("Margin", margin.ToString()),
                                        new XElement("Width", width.ToString()),
                                        new XElement("Height", height.ToString()),
                                        new XElement("Transform", Transform.Identity.SerializeRenderTransform()));
                                    TopViewSiteInformation.Instance.DrawingCanvasXElements.Add(ellipseData);
                                }
                            }

                            transform = null;
                        }
                        else if (elem.Name == "Arc")
                        {
                            Thickness margin = new Thickness(0, 0, 0, 0);
                            // An arc's Tag is a list: the ID text first when present, then the
                            // ArcSegment added below.
                            List<object> tagItems = new List<object>();
                            if (elem.Element("ID") != null)
                            {
                                tagItems.Add(elem.Element("ID").Value);
                            }

                            if (elem.Element("Margin") != null)
                            {
                                string marginvalue = elem.Element("Margin").Value;
                                List<string> marginList = new List<string>();
                                if (marginvalue.Contains(",")) marginList = elem.Element("Margin").Value.Split(',').ToList();
                                if (marginList.Count == 1)
                                {
                                    double thickness = Convert.ToDouble(marginList[0].Trim());
                                    margin = new Thickness(thickness);
                                }
                                else if (marginList.Count == 2)
                                {
                                    double Left = Convert.ToDouble(marginList[0].Trim());
                                    double Top = Convert.ToDouble(marginList[1].Trim());
                                    margin = new Thickness(Left, Top, 0, 0);
                                }
                                else if (marginList.Count == 4)
                                {
                                    double Left = Convert.ToDouble(marginList[0].Trim());
                                    double Top = Convert.ToDouble(marginList[1].Trim());
                                    double Right = Convert.ToDouble(marginList[2].Trim());
                                    double Bottom = Convert.ToDouble(marginList[3].Trim());
                                    margin = new Thickness(Left, Top, Right, Bottom);
                                }
                            }

                            double x1 = 0;
                            double y1 = 0;
                            double x2 = 0;
                            double y2 = 0;
                            Size size = new Size();
                            bool islargearc = false;
                            SweepDirection sd = System.Windows.Media.SweepDirection.Clockwise;
                            double rotAngle = 0;
                            Transform transform = null;

                            Point pt1 = new Point();
                            Point pt2 = new Point();
                            // Pt1, Pt2 and Size each expect two comma-separated numbers, and
                            // unreadable numbers become 0. Text with no comma makes the [1] index
                            // throw. A missing element leaves the point at (0,0) or the size at 0
                            // by 0.
                            if (elem.Element("Pt1") != null)
                            {
                                List<string> pt1_data = elem.Element("Pt1").Value.Trim().Split(',').ToList();
                                double.TryParse(pt1_data[0].Trim(), out x1);
                                double.TryParse(pt1_data[1].Trim(), out y1);
                                pt1 = new Point(x1, y1);
                            }
                            if (elem.Element("Pt2") != null)
                            {
                                List<string> pt2_data = elem.Element("Pt2").Value.Trim().Split(',').ToList();
                                double.TryParse(pt2_data[0].Trim(), out x2);
                                double.TryParse(pt2_data[1].Trim(), out y2);
                                pt2 = new Point(x2, y2);
                            }
                            if (elem.Element("Size") != null)
                            {
                                List<string> Size_data = elem.Element("Size").Value.Trim().Split(',').ToList();
                                double xsize = 0;
                                double.TryParse(Size_data[0].Trim(), out xsize);
                                double ysize = 0;
                                double.TryParse(Size_data[1].Trim(), out ysize);
                                size = new Size(xsize, ysize);
                            }
                            // IsLargeArc is true only for the exact text "Yes". SweepDirection
                            // defaults to Clockwise when absent, and any text other than
                            // "Clockwise" gives Counterclockwise.
                            if (elem.Element("IsLargeArc") != null) islargearc = elem.Element("IsLargeArc").Value.Trim() == "Yes" ? true : false;
                            if (elem.Element("SweepDirection") != null) sd = elem.Element("SweepDirection").Value.Trim() == "Clockwise" ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                            if (elem.Element("RotationAngle") != null)
                            {
                                double.TryParse(elem.Element("RotationAngle").Value.Trim(), out rotAngle);
                            }
                            if (elem.Element("Transform") != null)
                            {
                                transform = elem.Element("Transform").DeserializeRenderTransform();
                            }

                            // The path is one figure that starts at Pt1 and has a single arc
                            // segment to Pt2. The parsed margin is not applied to the path; it is
                            // used only in the key and the saved XML.
                            PathFigure pthFigure = new PathFigure();
                            pthFigure.StartPoint = pt1;
                            ArcSegment arcSeg = new ArcSegment();
                            arcSeg.Point = pt2;
                            arcSeg.Size = size;
                            arcSeg.IsLargeArc = islargearc;
                            arcSeg.SweepDirection = sd;
                            arcSeg.RotationAngle = rotAngle;

                            tagItems.Add(arcSeg);

                            PathSegmentCollection myPathSegmentCollection = new PathSegmentCollection();
                            myPathSegmentCollection.Add(arcSeg);
                            pthFigure.Segments = myPathSegmentCollection;

                            PathFigureCollection pthFigureCollection = new PathFigureCollection();
                            pthFigureCollection.Add(pthFigure);

                            PathGeometry pthGeometry = new PathGeometry();
                            pthGeometry.Figures = pthFigureCollection;

                            // Unlike the other rebuilt shapes, the arc path gets no round line
                            // caps, and its transform is set only when one was read.
                            System.Windows.Shapes.Path arcPath = new System.Windows.Shapes.Path();
                            arcPath.Stroke = System.Windows.Media.Brushes.Black;
                            arcPath.StrokeThickness = 1;
                            arcPath.Data = pthGeometry;
                            // A Transparent fill, unlike a null fill, makes the enclosed area take
                            // part in WPF hit testing.
                            arcPath.Fill = System.Windows.Media.Brushes.Transparent;
                            if (transform != null) arcPath.RenderTransform = transform;
                            arcPath.Tag = tagItems;

                            // The key covers both points, the size, the large-arc flag, the sweep
                            // direction and the margin, but not the rotation angle or the
                            // transform. Arcs that differ only in those are kept once.
                            string pathKey = string.Format("{0},{1},{2},{3},{4}|{5}", pt1.ToString(), pt2.ToString(), arcSeg.Size.ToString(), arcSeg.IsLargeArc ? "Yes" : "No", arcSeg.SweepDirection.ToString(), margin.ToString());
                            if (!PathDictionary.ContainsKey(pathKey))
                            {
                                PathDictionary.Add(pathKey, arcPath);
                                TopViewSiteInformation.Instance.DrawingCanvasElements.Add(arcPath);

                                // The saved XML always writes ID "ARC" and RotationAngle 0,
                                // whatever the source held. As with ellipses, it copies the
                                // original Transform text when present, and otherwise the
                                // serialized identity transform.
                                if (elem.Element("Transform") != null)
                                {
                                    XElement arcData = new XElement("Arc",
                                        new XElement("ID", "ARC"),
                                        new XElement("Margin", margin.ToString()),
                                        new XElement("Pt1", pt1.ToString()),
                                        new XElement("Pt2", pt2.ToString()),
                                        new XElement("Size", arcSeg.Size.ToString()),
                                        new XElement("IsLargeArc", arcSeg.IsLargeArc ? "Yes" : "No"),
                                        new XElement("SweepDirection", arcSeg.SweepDirection.ToString()),
                                        new XElement("RotationAngle", 0),
                                        new XElement("Transform", elem.Element("Transform").Value));
                                    TopViewSiteInformation.Instance.DrawingCanvasXElements.Add(arcData);
                                }
                                else
                                {
                                    XElement arcData = new XElement("Arc",
                                        new XElement("ID", "ARC"),
                                        new XElement("Margin", margin.ToString()),
                                        new XElement("Pt1", pt1.ToString()),
                                        new XElement("Pt2", pt2.ToString()),
                                        new XElement("Size", arcSeg.Size.ToString()),
                                        new XElement("IsLargeArc", arcSeg.IsLargeArc ? "Yes" : "No"),
                                        new XElement("SweepDirection", arcSeg.SweepDirection.ToString()),
                                        new XElement("RotationAngle", 0),
                                        new XElement("Transform", Transform.Identity.SerializeRenderTransform()));
                                    TopViewSiteInformation.Instance.DrawingCanvasXElements.Add(arcData);
                                }
                            }
                            transform = null;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
