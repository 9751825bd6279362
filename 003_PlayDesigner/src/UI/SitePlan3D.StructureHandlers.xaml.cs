/*
 * Handles the right-click actions for structures on the 2D site plan and builds the site-plan
 * print settings as XML. Each structure handler gets the Component2D from the Tag of the menu
 * item's ContextMenu and, where it needs one, finds the matching Site3DStructure by SiteID through
 * GetStructureFromSiteID. ToggleGlow keeps a canvas's glow effect and the _SelectedStructures
 * dictionary in step, so a glowing structure is a selected one. CreateTopViewSiteInformation reads
 * the current paper size, selection border and font size and stores the result on
 * TopViewSiteInformation.Instance. The table-removal methods take table canvases off a panel and
 * clear the flag that says the table is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PlayDesigner.Utilities;
using System.Windows.Media.Imaging;
using HelixToolkit.Wpf;
using PlayDesigner.Utilities.PlayDesigner.Utilities;
using PlayDesigner.UI.Helpers;
using System.Xml.Linq;
using PlayDesigner.UI.Forms;
using SBrush = System.Drawing.Brush;
using UBrush = System.Windows.Media.Brush;
using SColor = System.Drawing.Color;
using UColor = System.Windows.Media.Color;
using SPoint = System.Drawing.Point;
using UPoint = System.Windows.Point;
using SRectangle = System.Drawing.Rectangle;
using URectangle = System.Windows.Shapes.Rectangle;
using SComboBox = System.Windows.Forms.ComboBox;
using UComboBox = System.Windows.Controls.ComboBox;
using UPanel = System.Windows.Controls.Panel;
using System.Windows.Shapes;
using System.Printing;
using System.Windows.Xps.Serialization;
using System.Windows.Xps.Packaging;
using Core.HelperClasses;
using PlayDesigner.Data_Structures;
using Visibility = System.Windows.Visibility;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region Outputs

        /// <summary>
        /// Builds an OutputInformation element with two children, one for the site-plan print area
        /// and one for the footing table. If any step throws, for example when PaperSize2DCb has no
        /// selection and SelectedIndex is -1, the empty catch leaves the value stored on
        /// TopViewSiteInformation.Instance as it was.
        /// </summary>
        private void CreateTopViewSiteInformation()
        {
            // The dictionary is new on each call, so the ContainsKey test below is always false
            // and the settings always come from the current UI state.
            Dictionary<string, OutputTabSettings> tabSettingsDict = new Dictionary<string, OutputTabSettings>();
            // TabType is fixed to SITEPLAN here, so the branch below is always taken.
            var TabType = OutputType.SITEPLAN;

            try
            {
                //Output information is being created here.
                XElement OutputInformation = new XElement("OutputInformation");
                OutputInformation.SetAttributeValue("Header", "Site Plan");
                OutputInformation.SetAttributeValue("TabType", TabType.ToString());

                if (TabType == OutputType.SITEPLAN)
                {
                    if (!tabSettingsDict.ContainsKey("Site Plan"))
                    {
                        // Width and height are rounded to whole units with Math.Round's default
                        // banker's rounding, so 812.6 becomes 813 and 812.5 becomes 812.
                        var tabSettings = new OutputTabSettings
                        {
                            Header = "Site Plan",
                            PaperSize2D = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString(),
                            PrintArea_Width = Math.Round(SelectionBorder.Width, 0),
                            PrintArea_Height = Math.Round(SelectionBorder.Height, 0),
                            PrintArea_Margin = SelectionBorder.Margin,
                            FontSize = _currentFontSize
                        };

                        tabSettingsDict.Add(tabSettings.Header, tabSettings);
                    }

                    string header = "Site Plan";
                    XElement OutputPrintArea = new XElement("SitePlanPrintAreaInformation");
                    OutputPrintArea.SetAttributeValue("Header", tabSettingsDict["Site Plan"].Header);
                    OutputPrintArea.SetAttributeValue("PaperSize2D", tabSettingsDict[header].PaperSize2D);
                    // Only Header, PaperSize2D, the print area and FontSize are set in the
                    // initializer above, so PaperSize3D and the other values written from here on
                    // are whatever OutputTabSettings holds by itself.
                    OutputPrintArea.SetAttributeValue("PaperSize3D", tabSettingsDict[header].PaperSize3D);

                    // ToString without a culture formats with the current culture, so a value such
                    // as 812.5 can be written with a comma as the decimal separator.
                    OutputPrintArea.SetAttributeValue("PrintArea_Width", tabSettingsDict["Site Plan"].PrintArea_Width.ToString());
                    OutputPrintArea.SetAttributeValue("PrintArea_Height", tabSettingsDict["Site Plan"].PrintArea_Height.ToString());
                    OutputPrintArea.SetAttributeValue("PrintArea_MarginLeft", tabSettingsDict["Site Plan"].PrintArea_Margin.Left.ToString());
                    OutputPrintArea.SetAttributeValue("PrintArea_MarginTop", tabSettingsDict["Site Plan"].PrintArea_Margin.Top.ToString());
                    OutputPrintArea.SetAttributeValue("PrintArea_MarginRight", tabSettingsDict["Site Plan"].PrintArea_Margin.Right.ToString());
                    OutputPrintArea.SetAttributeValue("PrintArea_MarginBottom", tabSettingsDict["Site Plan"].PrintArea_Margin.Bottom.ToString());

                    OutputInformation.Add(OutputPrintArea);

                    // The attribute names written here use MOT_ and MT_ prefixes while the values
                    // come from the FOT_, MOT_ and FT_ properties; the XML carries only the
                    // attribute names.
                    XElement FootingOutput = new XElement("SitePlanMOTPrintAreaInformation");
                    FootingOutput.SetAttributeValue("Header", tabSettingsDict["Site Plan"].Header);
                    FootingOutput.SetAttributeValue("PaperSizeFooting", tabSettingsDict[header].PaperSizeFooting);

                    FootingOutput.SetAttributeValue("PrintArea_Width", tabSettingsDict["Site Plan"].MOTPrintArea_Width.ToString());
                    FootingOutput.SetAttributeValue("PrintArea_Height", tabSettingsDict["Site Plan"].MOTPrintArea_Height.ToString());
                    FootingOutput.SetAttributeValue("PrintArea_MarginLeft", tabSettingsDict["Site Plan"].MOTPrintArea_Margin.Left.ToString());
                    FootingOutput.SetAttributeValue("PrintArea_MarginTop", tabSettingsDict["Site Plan"].MOTPrintArea_Margin.Top.ToString());
                    FootingOutput.SetAttributeValue("PrintArea_MarginRight", tabSettingsDict["Site Plan"].MOTPrintArea_Margin.Right.ToString());
                    FootingOutput.SetAttributeValue("PrintArea_MarginBottom", tabSettingsDict["Site Plan"].MOTPrintArea_Margin.Bottom.ToString());

                    FootingOutput.SetAttributeValue("MOT_FontSize", tabSettingsDict["Site Plan"].FOT_FontSize.ToString());
                    FootingOutput.SetAttributeValue("MOT_Columns", tabSettingsDict["Site Plan"].FOT_Columns.ToString());
                    FootingOutput.SetAttributeValue("MOT_Rows", tabSettingsDict["Site Plan"].FOT_Rows.ToString());

                    FootingOutput.SetAttributeValue("MOT_MarginLeft", tabSettingsDict["Site Plan"].MOT_Margin.Left.ToString());
                    FootingOutput.SetAttributeValue("MOT_MarginRight", tabSettingsDict["Site Plan"].MOT_Margin.Right.ToString());
                    FootingOutput.SetAttributeValue("MOT_MarginTop", tabSettingsDict["Site Plan"].MOT_Margin.Top.ToString());
                    FootingOutput.SetAttributeValue("MOT_MarginBottom", tabSettingsDict["Site Plan"].MOT_Margin.Bottom.ToString());

                    FootingOutput.SetAttributeValue("MT_MarginLeft", tabSettingsDict["Site Plan"].FT_Margin.Left.ToString());
                    FootingOutput.SetAttributeValue("MT_MarginRight", tabSettingsDict["Site Plan"].FT_Margin.Right.ToString());
                    FootingOutput.SetAttributeValue("MT_MarginTop", tabSettingsDict["Site Plan"].FT_Margin.Top.ToString());
                    FootingOutput.SetAttributeValue("MT_MarginBottom", tabSettingsDict["Site Plan"].FT_Margin.Bottom.ToString());

                    OutputInformation.Add(FootingOutput);
                }

                // Replaces whatever element the shared instance held before with the one just
                // built.
                TopViewSiteInformation.Instance.OutputKCDInformation = OutputInformation;
            }
            catch { }
        }

        #endregion Outputs

        /// <summary>
        /// Selection toggling only works while the footings button reads "Show Footings"; with any
        /// other caption the click does nothing.
        /// </summary>
        private void SelectStructure_Click(object sender, RoutedEventArgs e)
        {
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Component2D)
                {
                    var comp2d = ((sender as MenuItem).Parent as ContextMenu).Tag as Component2D;

                    if (comp2d != null)
                    {
                        var content = comp2d.Content as Canvas;

                        // The lookup can return null, and ToggleGlow still toggles the glow then
                        // but leaves _SelectedStructures untouched.
                        var S3DS = GetStructureFromSiteID(comp2d.SiteID);

                        ToggleGlow(content, S3DS);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a read-only report of the structure's data and of the component's transforms and
        /// positions, which helps when checking placement.
        /// </summary>
        private void GetStructureInformation_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Component2D)
            {
                var comp2d = ((sender as MenuItem).Parent as ContextMenu).Tag as Component2D;
                var S3DS = GetStructureFromSiteID(comp2d.SiteID);

                if (S3DS != null)
                {
                    // Lists the render matrix as M11, M12, M21, M22, OffsetX, OffsetY rounded to
                    // three places. For a 90° rotation, cos gives about 6.1e-17, which rounds to
                    // 0, so the list starts [0, 1, -1, 0, ...].
                    string LT = $"[{Math.Round(comp2d.RenderTransform.Value.M11, 3)}, {Math.Round(comp2d.RenderTransform.Value.M12, 3)}, " +
                                $"{Math.Round(comp2d.RenderTransform.Value.M21, 3)}, {Math.Round(comp2d.RenderTransform.Value.M22, 3)}, " +
                                $"{Math.Round(comp2d.RenderTransform.Value.OffsetX, 3)}, {Math.Round(comp2d.RenderTransform.Value.OffsetY, 3)}]";

                    string text = $"Structure #:\t\t{S3DS.DesignTab.KCD_Data.StructureNumber}\nSystem Type:\t\t{S3DS.DesignTab.KCD_Data.SystemType}\nProduct Type:\t\t{S3DS.DesignTab.KCD_Data.ProductType}" +
                                  $"\nAge Range:\t\t{S3DS.DesignTab.KCD_Data.AgeRange}\n\nLayout Transform:\t{comp2d.LayoutTransform.ToString()}\nRender Transform:\t{LT}\n\t\t\t{comp2d.RenderTransform.ToString()}" +
                                  $"\ncomp2d.Position:\t\t{comp2d.Position.ToString()}\ncomp2d.InsertionPoint:\t{comp2d.InsertionPoint.ToString()}\n\ncomp2d.Rotation:\t\t{comp2d.Rotation.ToString()}" +
                                  $"\nCanvasTopLeft:\t\t{comp2d.CanvasTopLeft.ToString()}\nCanvas Center:\t\t{comp2d.CenterPoint.ToString()}\n\nActualWidth:\t\t{comp2d.ActualWidth}" +
                                  $"\nActualHeight:\t\t{comp2d.ActualHeight}\n";

                    // ShowDialog is modal, so the handler waits until the 640 by 480 box is
                    // closed.
                    ScrollerMsgBox msgBox = new ScrollerMsgBox("Structure Information", text, "Arial", System.Windows.Media.Brushes.WhiteSmoke, 640, 480);
                    msgBox.ShowDialog();
                }
            }
        }

        private void SendStructureToFront_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Component2D)
            {
                var comp2d = ((sender as MenuItem).Parent as ContextMenu).Tag as Component2D;

                if (comp2d != null)
                {
                    // The element has to be removed before it is inserted again, because it cannot
                    // be a child of the collection twice.
                    SitePlan2D.Children.Remove(comp2d);
                    // Inserting at Count appends, so the component is drawn last and appears above
                    // siblings with the same ZIndex.
                    SitePlan2D.Children.Insert(SitePlan2D.Children.Count, comp2d);
                }
            }
        }

        private void SendStructureToBackBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Component2D)
            {
                var comp2d = ((sender as MenuItem).Parent as ContextMenu).Tag as Component2D;

                if (comp2d != null)
                {
                    SitePlan2D.Children.Remove(comp2d);
                    // Index 0 is drawn first, so the component ends up beneath siblings with the
                    // same ZIndex.
                    SitePlan2D.Children.Insert(0, comp2d);
                }
            }
        }

        /// <summary>
        /// A null Effect counts as not selected. Selecting adds the glow and registers the
        /// structure by ID; deselecting removes both. The ContainsKey checks make repeated toggles
        /// skip adding a duplicate ID or removing a missing one.
        /// </summary>
        private void ToggleGlow(Canvas content, Site3DStructure S3DS)
        {
            //Toggles the glow around a structure.
            if (content.Effect == null)
            {
                content.Effect = _GlowEffect;
                content.Background = System.Windows.Media.Brushes.Transparent;
                // Selecting also sets isDragging to false and DoNotUnSelect to true.
                isDragging = false;
                DoNotUnSelect = true;

                if (S3DS != null)
                {
                    if (!_SelectedStructures.ContainsKey(S3DS.ID))
                        _SelectedStructures.Add(S3DS.ID, S3DS);
                }
            }
            else
            {
                content.Effect = null;
                content.Background = System.Windows.Media.Brushes.Transparent;

                if (S3DS != null)
                {
                    if (_SelectedStructures.ContainsKey(S3DS.ID))
                    {
                        _SelectedStructures.Remove(S3DS.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Searches every entry in StructureDictionary and skips null ones. It returns a structure
        /// only when exactly one has this SiteID; with no match or with two or more it returns
        /// null.
        /// </summary>
        private Site3DStructure GetStructureFromSiteID(Guid SiteID)
        {
            IEnumerable<Site3DStructure> structToReturn = from s in StructureDictionary.Values
                                                          where s != null && s.Structure2D.SiteID == SiteID
                                                          select s;

            // Count() and First() each run the query, so the dictionary is scanned twice when
            // there is a match.
            if (structToReturn.Count() == 1)
                return structToReturn.First();
            else
                return null;
        }

        /// <summary>
        /// Unlike the structure handlers, this one reads the source control from the menu's
        /// PlacementTarget rather than its Tag, and passes 0 and the original's Height to
        /// CopyQuavivanTextBox before adding the copy to the site plan.
        /// </summary>
        private void CopyQuavivanTextBox_Click(object sender, RoutedEventArgs e)
        {
            //Clone the textblock here.
            var menuItem = sender as System.Windows.Controls.MenuItem;
            var parent = menuItem.Parent as System.Windows.Controls.ContextMenu;
            var originalTB = parent.PlacementTarget as QuavivanTextBox;

            var clonedTB = CopyQuavivanTextBox(originalTB, 0, originalTB.Height);

            SitePlan2D.Children.Add(clonedTB);
        }

        private void SetBackground_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                var menuItem = sender as MenuItem;
                var parent = menuItem.Parent as ContextMenu;

                // The dialog is modal, so ColorChoice is read only after the user has closed it.
                ColorSelectionWindow ColorSelectionWindow = new ColorSelectionWindow(_MainWindow);
                ColorSelectionWindow.ShowDialog();

                // The QuavivanTextBox test comes first, so it takes this branch even if that type
                // is also a TextBox. If Tag is neither type, the chosen colour is dropped.
                if (parent.Tag is QuavivanTextBox)
                {
                    var tBox = parent.Tag as QuavivanTextBox;
                    tBox.Background = ColorSelectionWindow.ColorChoice.converted;
                }
                else if (parent.Tag is System.Windows.Controls.TextBox)
                {
                    var tBox = parent.Tag as System.Windows.Controls.TextBox;
                    tBox.Background = ColorSelectionWindow.ColorChoice.converted;
                }
            }
        }

        /// <summary>
        /// Contains no await, so it runs to completion synchronously. It removes every canvas that
        /// Get_MOT_TableCanvases returns for the panel, then sets _FOT_TableShown to false.
        /// </summary>
        private async Task RemoveMOT_Table(PanelControl2D designPanel)
        {
            var motList = Get_MOT_TableCanvases(designPanel);

            foreach (Canvas mot in motList)
                designPanel.Children.Remove(mot);

            _FOT_TableShown = false;
        }

        /// <summary>
        /// Works the same way for the mounts table: removes each canvas from Get_MLT_TableCanvases,
        /// then sets _MLT_TableShown to false.
        /// </summary>
        private async Task RemoveMountsTable(PanelControl2D designPanel)
        {
            var mountsList = Get_MLT_TableCanvases(designPanel);

            foreach (Canvas mc in mountsList)
                designPanel.Children.Remove(mc);

            _MLT_TableShown = false;
        }

        #region FOT data entry validation

        private void MOT_Columns_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        private void MOT_Rows_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        #endregion FOT data entry validation

        /// <summary>
        /// Returns a new dictionary with the entries whose keys fall between start and end, both
        /// ends included. For keys 1 to 10 with start 3 and end 5 it returns keys 3, 4 and 5; when
        /// start is greater than end it returns an empty dictionary.
        /// </summary>
        private Dictionary<int, XYD> GetColumnHoles(Dictionary<int, XYD> holeDictionary, int start, int end)
        {
            return holeDictionary
                .Where(hole => hole.Key >= start && hole.Key <= end)
                .ToDictionary(hole => hole.Key, hole => hole.Value);
        }
    }
}
