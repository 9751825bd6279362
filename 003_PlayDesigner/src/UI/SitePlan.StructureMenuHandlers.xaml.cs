/*
 * Handles the context-menu commands for structures and text boxes on the 2D site plan. Most
 * structure commands read the Component2D from the ContextMenu's Tag and find its Site3DStructure
 * with GetStructureFromSiteID. ToggleGlow then marks the structure as selected or unselected, both
 * in _SelectedStructures and through the glow effect on its canvas. The label commands need
 * TopViewSiteInformation.Instance.OutputKCDInformation; when it is null,
 * CreateTopViewSiteInformation first builds it from the current paper-size and print-area
 * controls. Other handlers reorder a component in SitePlan2D's children, show its transform
 * details, copy a text box, recolour a text box background, and remove MOT or MLT table canvases
 * from a design panel.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesigner.UI;
using System.Xml.Linq;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Before asking anything, toggles the structure's selection, then offers to fill in
        /// missing labels. If the user answers No, that toggle stays in effect, so the structure is
        /// left selected (or unselected) after the dialog. If the user answers Yes,
        /// UpdateTextLabelsForSite3DStructure runs and each label in TextLabelsList for which
        /// ExistsPTB returns false is added to SitePlan2D.
        /// </summary>
        private void UpdateTextLabels_Click(Object sender, RoutedEventArgs e)
        {
            // Does anything only while ShowFootingsBtn's content text is exactly "Show Footings";
            // with any other caption, the click is ignored.
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                // These type tests guard the cast chain that follows, so the casts on the next
                // lines cannot throw for a menu item that was opened from some other element.
                if ((sender is MenuItem) &&
                    (((MenuItem)(sender)).Parent is ContextMenu) &&
                    (((ContextMenu)((MenuItem)sender).Parent).Tag is Component2D))
                {
                    Component2D comp2d = ((ContextMenu)((MenuItem)sender).Parent).Tag as Component2D;
                    if (comp2d != null)
                    {
                        Canvas contentCanvas = comp2d.Content as Canvas;
                        Site3DStructure site3DStructure = GetStructureFromSiteID(comp2d.SiteID);
                        ToggleGlow(contentCanvas, site3DStructure);

                        // Builds the print-area XML on demand. CreateTopViewSiteInformation
                        // swallows its own exceptions and can leave the value null, which is why
                        // the next line checks it again before showing the prompt.
                        if ((TopViewSiteInformation.Instance.OutputKCDInformation == null) && (site3DStructure != null)) CreateTopViewSiteInformation();
                        if (TopViewSiteInformation.Instance.OutputKCDInformation != null && site3DStructure != null)
                        {
                            String msg = String.Format("Update missing text labels for the structure {0}?", site3DStructure.DesignTab.KCD_Data.StructureNumber);
                            // A hidden, zero-size, topmost window is created as the owner of the
                            // message box and closed straight after the box returns.
                            Window top = new Window() { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                            top.Show();
                            MessageBoxResult result = MessageBox.Show(top, msg, "Update Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            top.Close();
                            if (result == MessageBoxResult.Yes)
                            {
                                UpdateTextLabelsForSite3DStructure(site3DStructure);
                                // only add the textboxes that were created
                                foreach (QuavivanTextBox ptb in site3DStructure.TextLabelsList)
                                {
                                    if (!ExistsPTB(ptb, site3DStructure.TextLabelsList)) AddQuavivanTextBox(ptb, SitePlan2D);
                                }
                                ShowText();
                                // Clears the glow and the selection entry directly instead of
                                // calling ToggleGlow, so the structure always ends up unselected
                                // after the update, whatever its state was.
                                contentCanvas.Effect = null;
                                contentCanvas.Background = Brushes.Transparent;

                                if ((site3DStructure != null) && _SelectedStructures.ContainsKey(site3DStructure.ID))
                                {
                                    _SelectedStructures.Remove(site3DStructure.ID);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like UpdateTextLabels_Click, but replaces the structure's labels instead of
        /// filling gaps. The existing labels are deleted, new ones are created, and every entry of
        /// TextLabelsList is added to SitePlan2D without a duplicate check.
        /// </summary>
        private void CreateTextLabels_Click(Object sender, RoutedEventArgs e)
        {
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                if ((sender is MenuItem) &&
                    (((MenuItem)(sender)).Parent is ContextMenu) &&
                    (((ContextMenu)((MenuItem)sender).Parent).Tag is Component2D))
                {
                    Component2D comp2d = ((ContextMenu)((MenuItem)sender).Parent).Tag as Component2D;
                    if (comp2d != null)
                    {
                        Canvas contentCanvas = comp2d.Content as Canvas;
                        Site3DStructure site3DStructure = GetStructureFromSiteID(comp2d.SiteID);
                        ToggleGlow(contentCanvas, site3DStructure);

                        if ((TopViewSiteInformation.Instance.OutputKCDInformation == null) && (site3DStructure != null))
                        {
                            CreateTopViewSiteInformation();
                        }
                        if (TopViewSiteInformation.Instance.OutputKCDInformation != null && site3DStructure != null)
                        {
                            String msg = String.Format("Create text labels for the structure {0}?", site3DStructure.DesignTab.KCD_Data.StructureNumber);
                            Window top = new Window() { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = true, Visibility = Visibility.Hidden };
                            top.Show();
                            MessageBoxResult result = MessageBox.Show(top, msg, "Create Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            top.Close();                            
                            if (result == MessageBoxResult.Yes)
                            {                                
                                // Deletion has to run before CreateTextLabelsForSite3DStructure,
                                // because the loop below adds every label in the list
                                // unconditionally.
                                DeleteQuavivanTextLabelsForSelected(new List<Site3DStructure> { site3DStructure });
                                CreateTextLabelsForSite3DStructure(site3DStructure);                                
                                // only add the textboxes that were created
                                foreach (QuavivanTextBox ptb in site3DStructure.TextLabelsList)
                                {                                    
                                    AddQuavivanTextBox(ptb, SitePlan2D);
                                }
                                ShowText();
                                contentCanvas.Effect = null;
                                contentCanvas.Background = Brushes.Transparent;

                                if ((site3DStructure != null) && _SelectedStructures.ContainsKey(site3DStructure.ID))
                                {
                                    _SelectedStructures.Remove(site3DStructure.ID);
                                }
                            }                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an "OutputInformation" element with two children, "SitePlanPrintAreaInformation"
        /// and "SitePlanMOTPrintAreaInformation", and stores it in
        /// TopViewSiteInformation.Instance.OutputKCDInformation. Only the 2D paper size, the
        /// rounded SelectionBorder size and margin, and _currentFontSize come from the window.
        /// Every other attribute takes whatever value a new OutputTabSettings holds. Any exception
        /// is swallowed; for example, PaperSize2DCb.SelectedIndex of -1 throws on Items[-1] and
        /// leaves the stored value unchanged.
        /// </summary>
        private void CreateTopViewSiteInformation()
        {
            // The dictionary is local and starts empty, and tabType is fixed to SITEPLAN, so the
            // branch below and the ContainsKey test inside it are always taken.
            Dictionary<String, OutputTabSettings> OutputTabsDictionary = new Dictionary<String, OutputTabSettings>();
            OutputType tabType = OutputType.SITEPLAN;

            try
            {
                XElement outputInformation = new XElement("OutputInformation");
                outputInformation.SetAttributeValue("Header", "Site Plan");
                outputInformation.SetAttributeValue("TabType", tabType.ToString());

                if (tabType == OutputType.SITEPLAN)
                {
                    if (!OutputTabsDictionary.ContainsKey("Site Plan"))
                    {
                        OutputTabSettings ots2;
                        {
                            {
                                String header = "Site Plan";
                                // Math.Round with 0 digits rounds half to even: a width of 812.6
                                // becomes 813, and 812.5 becomes 812.
                                ots2 = new OutputTabSettings
                                {
                                    Header = header,
                                    PaperSize2D = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString(),
                                    PrintArea_Width = Math.Round(SelectionBorder.Width, 0),
                                    PrintArea_Height = Math.Round(SelectionBorder.Height, 0),
                                    PrintArea_Margin = SelectionBorder.Margin,
                                    FontSize = _currentFontSize,

                                };
                            }; OutputTabsDictionary.Add(ots2.Header, ots2);
                        };
                    };

                    string key = "Site Plan";

                    // The first child holds the 2D and 3D paper sizes and the main print area:
                    // width, height and the four margin sides, each written as a string.
                    XElement sitePrintAreaInfo = new XElement("SitePlanPrintAreaInformation");
                    sitePrintAreaInfo.SetAttributeValue("Header", OutputTabsDictionary["Site Plan"].Header);
                    sitePrintAreaInfo.SetAttributeValue("PaperSize2D", OutputTabsDictionary[key].PaperSize2D);
                    sitePrintAreaInfo.SetAttributeValue("PaperSize3D", OutputTabsDictionary[key].PaperSize3D);
                    sitePrintAreaInfo.SetAttributeValue("PrintArea_Width", OutputTabsDictionary["Site Plan"].PrintArea_Width.ToString());
                    sitePrintAreaInfo.SetAttributeValue("PrintArea_Height", OutputTabsDictionary["Site Plan"].PrintArea_Height.ToString());
                    sitePrintAreaInfo.SetAttributeValue("PrintArea_MarginLeft", OutputTabsDictionary["Site Plan"].PrintArea_Margin.Left.ToString());
                    sitePrintAreaInfo.SetAttributeValue("PrintArea_MarginTop", OutputTabsDictionary["Site Plan"].PrintArea_Margin.Top.ToString());
                    sitePrintAreaInfo.SetAttributeValue("PrintArea_MarginRight", OutputTabsDictionary["Site Plan"].PrintArea_Margin.Right.ToString());
                    sitePrintAreaInfo.SetAttributeValue("PrintArea_MarginBottom", OutputTabsDictionary["Site Plan"].PrintArea_Margin.Bottom.ToString());

                    outputInformation.Add(sitePrintAreaInfo);

                    // The second child holds the footing paper size and the MOT print area.
                    // Attributes named with MOT_ take their values from the FOT_ properties (font
                    // size, columns, rows) and from MOT_Margin, and attributes named with MT_ take
                    // their values from FT_Margin.
                    XElement sitePrintAreaFooting = new XElement("SitePlanMOTPrintAreaInformation");
                    sitePrintAreaFooting.SetAttributeValue("Header", OutputTabsDictionary["Site Plan"].Header);
                    sitePrintAreaFooting.SetAttributeValue("PaperSizeFooting", OutputTabsDictionary[key].PaperSizeFooting);
                    sitePrintAreaFooting.SetAttributeValue("PrintArea_Width", OutputTabsDictionary["Site Plan"].MOTPrintArea_Width.ToString());
                    sitePrintAreaFooting.SetAttributeValue("PrintArea_Height", OutputTabsDictionary["Site Plan"].MOTPrintArea_Height.ToString());
                    sitePrintAreaFooting.SetAttributeValue("PrintArea_MarginLeft", OutputTabsDictionary["Site Plan"].MOTPrintArea_Margin.Left.ToString());
                    sitePrintAreaFooting.SetAttributeValue("PrintArea_MarginTop", OutputTabsDictionary["Site Plan"].MOTPrintArea_Margin.Top.ToString());
                    sitePrintAreaFooting.SetAttributeValue("PrintArea_MarginRight", OutputTabsDictionary["Site Plan"].MOTPrintArea_Margin.Right.ToString());
                    sitePrintAreaFooting.SetAttributeValue("PrintArea_MarginBottom", OutputTabsDictionary["Site Plan"].MOTPrintArea_Margin.Bottom.ToString());
                
                    sitePrintAreaFooting.SetAttributeValue("MOT_FontSize", OutputTabsDictionary["Site Plan"].FOT_FontSize.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MOT_Columns", OutputTabsDictionary["Site Plan"].FOT_Columns.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MOT_Rows", OutputTabsDictionary["Site Plan"].FOT_Rows.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MOT_MarginLeft", OutputTabsDictionary["Site Plan"].MOT_Margin.Left.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MOT_MarginRight", OutputTabsDictionary["Site Plan"].MOT_Margin.Right.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MOT_MarginTop", OutputTabsDictionary["Site Plan"].MOT_Margin.Top.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MOT_MarginBottom", OutputTabsDictionary["Site Plan"].MOT_Margin.Bottom.ToString());

                    sitePrintAreaFooting.SetAttributeValue("MT_MarginLeft", OutputTabsDictionary["Site Plan"].FT_Margin.Left.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MT_MarginRight", OutputTabsDictionary["Site Plan"].FT_Margin.Right.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MT_MarginTop", OutputTabsDictionary["Site Plan"].FT_Margin.Top.ToString());
                    sitePrintAreaFooting.SetAttributeValue("MT_MarginBottom", OutputTabsDictionary["Site Plan"].FT_Margin.Bottom.ToString());

                    outputInformation.Add(sitePrintAreaFooting);
                }
                // Assignment happens only after the whole element has been built, so a failure
                // part-way through never stores a partial element.
                TopViewSiteInformation.Instance.OutputKCDInformation = outputInformation;

            }
            catch
            {}
        }

        /// <summary>
        /// Only toggles the clicked structure's selection and glow, under the same "Show Footings"
        /// guard as the label commands.
        /// </summary>
        private void SelectStructure_Click(Object sender, RoutedEventArgs e)
        {
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                if ((sender is MenuItem) &&
                    (((MenuItem)(sender)).Parent is ContextMenu) &&
                    (((ContextMenu)((MenuItem)sender).Parent).Tag is Component2D))
                {
                    Component2D comp2d = ((ContextMenu)((MenuItem)sender).Parent).Tag as Component2D;
                    if (comp2d != null)
                    {
                        Canvas contentCanvas = comp2d.Content as Canvas;
                        Site3DStructure site3DStructure = GetStructureFromSiteID(comp2d.SiteID);
                        ToggleGlow(contentCanvas, site3DStructure);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the structure's data fields and the component's transform and geometry in a
        /// scrolling 640x480 box. This handler has no "Show Footings" guard. comp2d cannot be null
        /// here, because the `is Component2D` test fails for a null Tag.
        /// </summary>
        private void GetStructureInformation_Click(Object sender, RoutedEventArgs e)
        {
            if ((sender is MenuItem) &&
                    (((MenuItem)(sender)).Parent is ContextMenu) &&
                    (((ContextMenu)((MenuItem)sender).Parent).Tag is Component2D))
            {
                Component2D comp2d = ((ContextMenu)((MenuItem)sender).Parent).Tag as Component2D;
                Site3DStructure site3DStructure = GetStructureFromSiteID(comp2d.SiteID);
                if (site3DStructure != null)
                {
                    // Rounds the RenderTransform matrix to 3 decimals. For a 45-degree rotation,
                    // M11 = 0.70710678 is shown as 0.707; OffsetX and OffsetY give the
                    // translation.
                    String renderMatrix = String.Format("[{0}, {1}, {2}, {3}, {4}, {5}]",
                        Math.Round(comp2d.RenderTransform.Value.M11, 3),
                        Math.Round(comp2d.RenderTransform.Value.M12, 3),
                        Math.Round(comp2d.RenderTransform.Value.M21, 3),
                        Math.Round(comp2d.RenderTransform.Value.M22, 3),
                        Math.Round(comp2d.RenderTransform.Value.OffsetX, 3),
                        Math.Round(comp2d.RenderTransform.Value.OffsetY, 3));

                    // The format string uses indexes 0 to 13, one for each of the 14 arguments
                    // below, so any added field needs both a new placeholder and a new argument.
                    String structureInformation = String.Format("Structure #:\t\t{0}\nSystem Type:\t\t{1}\nProduct Type:\t\t{2}\nAge Range:\t\t{3}\n" +
                        "\nLayout Transform:\t{4}\nRender Transform:\t{5}\n\t\t\t{6}\ncomp2d.Position:\t\t{7}\ncomp2d.InsertionPoint:\t{8}\n" +
                        "\ncomp2d.Rotation:\t\t{9}\nCanvasTopLeft:\t\t{10}\nCanvas Center:\t\t{11}\n" +
                        "\nActualWidth:\t\t{12}\nActualHeight:\t\t{13}\n",
                        site3DStructure.DesignTab.KCD_Data.StructureNumber,
                        site3DStructure.DesignTab.KCD_Data.SystemType,
                        site3DStructure.DesignTab.KCD_Data.ProductType,
                        site3DStructure.DesignTab.KCD_Data.AgeRange,
                        comp2d.LayoutTransform.ToString(),
                        renderMatrix,
                        comp2d.RenderTransform.ToString(),
                        comp2d.Position.ToString(),
                        comp2d.InsertionPoint.ToString(),
                        comp2d.Rotation.ToString(),
                        comp2d.CanvasTopLeft.ToString(),
                        comp2d.CenterPoint.ToString(),
                        comp2d.ActualWidth,
                        comp2d.ActualHeight);
                    ScrollerMsgBox msgbox = new ScrollerMsgBox("Structure Information", structureInformation,
                    PlayDesignerUserExt.DefaultPromptFont, Brushes.WhiteSmoke, 640, 480);
                    msgbox.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Moves the component to the end of SitePlan2D.Children, so it is drawn over siblings that
        /// share its ZIndex. It is removed first because WPF throws when an element that already
        /// has a parent is inserted again.
        /// </summary>
        private void SendStructureToFront_Click(Object sender, RoutedEventArgs e)
        {                        
            if ((sender is MenuItem) &&
                (((MenuItem)(sender)).Parent is ContextMenu) &&
                (((ContextMenu)((MenuItem)sender).Parent).Tag is Component2D))
            {
                Component2D comp = ((ContextMenu)((MenuItem)sender).Parent).Tag as Component2D;
                if (comp != null)
                {
                    SitePlan2D.Children.Remove(comp);
                    SitePlan2D.Children.Insert(SitePlan2D.Children.Count, comp);
                }
            }
        }

        /// <summary>
        /// Reinserts the component at index 0, so it is drawn before, and therefore behind,
        /// siblings that share its ZIndex.
        /// </summary>
        private void SendStructureToBackBtn_Click(Object sender, RoutedEventArgs e)
        {
            if ((sender is MenuItem) &&
                (((MenuItem)(sender)).Parent is ContextMenu) &&
                (((ContextMenu)((MenuItem)sender).Parent).Tag is Component2D))
            {
                Component2D comp = ((ContextMenu)((MenuItem)sender).Parent).Tag as Component2D;
                if (comp != null)
                {
                    SitePlan2D.Children.Remove(comp);
                    SitePlan2D.Children.Insert(0, comp);
                }
            }
        }        

        /// <summary>
        /// Uses content.Effect as the selection flag: a null effect means unselected. Selecting
        /// sets the glow, resets isDragging and sets DoNotUnSelect; unselecting clears the glow. In
        /// both cases the background is set to transparent, and _SelectedStructures is kept in step
        /// when S3DS is not null.
        /// </summary>
        private void ToggleGlow(Canvas content, Site3DStructure S3DS)
        {
            if (content.Effect == null)
            {
                content.Effect = _GlowEffect;
                content.Background = Brushes.Transparent;
                isDragging = false;
                DoNotUnSelect = true;
                if (S3DS != null)
                {                    
                    // Checks for the key first because Dictionary.Add throws on a duplicate key.
                    if (!_SelectedStructures.ContainsKey(S3DS.ID)) _SelectedStructures.Add(S3DS.ID, S3DS);
                }
            }
            else            
            {
                content.Effect = null;
                content.Background = Brushes.Transparent;
                if ((S3DS != null) && _SelectedStructures.ContainsKey(S3DS.ID))
                {
                    _SelectedStructures.Remove(S3DS.ID);
                }
            }
        }

        /// <summary>
        /// Returns the structure whose Structure2D.SiteID matches, but only when exactly one
        /// structure matches. No match, or several matches, gives null, and null dictionary entries
        /// are skipped. Count() and First() each run the query over the dictionary values.
        /// </summary>
        Site3DStructure GetStructureFromSiteID(Guid SiteID)
        {
            var Structures = from s in StructureDictionary.Values
                             where (s != null) && (s.Structure2D.SiteID == SiteID)
                             select s;
            if (Structures.Count() == 1) return Structures.First(); else return null;        
        }               

        /// <summary>
        /// Takes the text box from the menu's PlacementTarget rather than from its Tag. It passes 0
        /// and the original's Height to CopyQuavivanTextBox and adds the returned copy straight to
        /// SitePlan2D.
        /// </summary>
        private void CopyQuavivanTextBox_Click(Object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;

            QuavivanTextBox ptb = contextMenu.PlacementTarget as QuavivanTextBox;            
            QuavivanTextBox ptbCopy = CopyQuavivanTextBox(ptb, 0, ptb.Height);
            SitePlan2D.Children.Add(ptbCopy);
        }        

        private void SetBackground_Click(Object sender, RoutedEventArgs e)
        {            
            if (sender is MenuItem)
            {
                var menuItem = sender as MenuItem;
                var contextMenu = menuItem.Parent as ContextMenu;                
                // The colour dialog is modal, so ColorChoice is read only after the user has
                // closed it. Its Item2 brush is then applied to whichever text box the menu's Tag
                // holds.
                ColorSelectionWindow csw = new ColorSelectionWindow(_MainWindow);
                csw.ShowDialog();                

                // QuavivanTextBox is tested before TextBox, so the more specific type gets its own
                // branch.
                if (contextMenu.Tag is QuavivanTextBox)
                {
                    QuavivanTextBox textbox = contextMenu.Tag as QuavivanTextBox;
                    textbox.Background = csw.ColorChoice.Item2;
                }
                else
                {
                    if (contextMenu.Tag is TextBox)
                    {
                        TextBox textbox = contextMenu.Tag as TextBox;
                        textbox.Background = csw.ColorChoice.Item2;
                    }
                }                
            }
        }

        /// <summary>
        /// Collects the MOT table canvases into a list first and then removes each one from the
        /// panel, clearing _FOT_TableShown afterwards.
        /// </summary>
        private void RemoveMOT_Table(PanelControl2D designPanel)
        {
            List<Canvas> canvases_MOT = Get_MOT_TableCanvases(designPanel);
            foreach (Canvas canvas in canvases_MOT)
                designPanel.Children.Remove(canvas);
            _FOT_TableShown = false;
        }

        /// <summary>
        /// Task.Run moves to a pool thread, and Dispatcher.Invoke runs the removal back on the UI
        /// thread and blocks that pool thread until it finishes. Awaiting this method therefore
        /// resumes only after the canvases are gone and _FOT_TableShown is false.
        /// </summary>
        private async Task RemoveMOT_TableAsync(PanelControl2D designPanel)
        {
            await Task.Run((() =>            
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    List<Canvas> canvases_MOT = Get_MOT_TableCanvases(designPanel);
                    foreach (Canvas canvas in canvases_MOT)
                    {
                        designPanel.Children.Remove(canvas);
                    }
                    _FOT_TableShown = false;
                });                
            }));                       
        }

        /// <summary>
        /// Works the same way as RemoveMOT_Table, but for the canvases returned by
        /// Get_MLT_TableCanvases, and clears _MLT_TableShown.
        /// </summary>
        private void RemoveMountsTable(PanelControl2D designPanel)
        {
            List<Canvas> canvases_MLT = Get_MLT_TableCanvases(designPanel);
            foreach (Canvas canvas in canvases_MLT)
            {
                designPanel.Children.Remove(canvas);
            }               
            _MLT_TableShown = false;
        }

        /// <summary>
        /// Marshals the MLT removal to the UI thread through the dispatcher, in the same way as
        /// RemoveMOT_TableAsync.
        /// </summary>
        private async Task RemoveMountsTableAsync(PanelControl2D designPanel)
        {
            await Task.Run((() =>
            {
                Application.Current.Dispatcher.Invoke((() =>
                {
                    List<Canvas> canvases_MLT = Get_MLT_TableCanvases(designPanel);
                    foreach (Canvas canvas in canvases_MLT)
                    {
                        designPanel.Children.Remove(canvas);
                    }
                    _MLT_TableShown = false;
                }));                
            }));
        }

        private void MOT_Columns_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void MOT_Rows_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns a new dictionary holding the entries whose keys lie in the inclusive range from
        /// start to end. For keys 1 to 10, start 3 and end 5 give keys 3, 4 and 5; a start greater
        /// than end gives an empty dictionary.
        /// </summary>
        private Dictionary<Int32, XYD> GetColumnHoles(Dictionary<Int32, XYD> holeDictionary, Int32 start, Int32 end)        
        {
            var DictHoles = from hole in holeDictionary where (hole.Key >= start) && (hole.Key <= end) select hole;
            return DictHoles.ToDictionary(item => item.Key, item => item.Value);
        }
    }
}
