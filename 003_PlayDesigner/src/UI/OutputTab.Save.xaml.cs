/*
 * Saves an output tab's print settings and design-panel controls as XML. Save first refreshes or
 * creates the tab's entry in the shared _OutputSettings dictionary from the current paper-size
 * selection, selection border and font size. It then builds an OutputInformation element from that
 * entry, choosing sections by OutputTabType. It ends by serializing the eligible text boxes on
 * OT_DesignPanel with XamlWriter. Because the XML half reads the entries the first half wrote, the
 * two halves must keep their order.
 */
#region Using Directives

using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;

#endregion

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputTab.xaml
    /// </summary>
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Returns XElement containing Save information
        /// </summary>
        public XElement Save()
        {

            // Set only when the header marks a footing top view; it gates the footing-table fields
            // below.
            bool bFootingTopview = false;


            // The key into _OutputSettings, also written as the Header attribute of the top-view
            // sections. It stays the raw header text only for the site plan.
            string outputTabHeader = _headertext;

            // Any header other than exactly "Site Plan" is keyed as a top view, either plain or
            // footing.
            if (_headertext != "Site Plan")
            {
                if (!_headertext.Contains("(Footings)"))
                {
                    // Example: with _topviewNum 2 and a header without "(Footings)", the key is
                    // "TopView2".
                    outputTabHeader = "TopView" + _topviewNum;
                }
                else if (_headertext.Contains("(Footings)"))
                {
                    // Example: header "Level 1 (Footings)" with _topviewNum 2 gives key
                    // "TopViewFooting2", and the stored Header becomes "Level 1 (Footings)2".
                    outputTabHeader = "TopViewFooting" + _topviewNum;
                    bFootingTopview = true;
                }

                // Updating in place keeps fields this method does not set, such as PaperSize3D, on
                // the existing entry.
                if (_OutputSettings.ContainsKey(outputTabHeader))
                {
                    // The stored Header is the display text plus the number, unlike the dictionary
                    // key.
                    _OutputSettings[outputTabHeader].Header = _headertext + _topviewNum;

                    // The paper size is read from the selected item's Tag, not its displayed text.
                    // With no selection, SelectedIndex is -1 and the indexer throws outside the
                    // try below, so the exception reaches the caller.
                    _OutputSettings[outputTabHeader].PaperSize2D = ((ComboBoxItem)PaperSizeCb.Items[PaperSizeCb.SelectedIndex]).Tag.ToString();

                    // Math.Round with zero digits rounds half to even: 412.6 becomes 413 and 412.5
                    // becomes 412.
                    _OutputSettings[outputTabHeader].PrintArea_Width = Math.Round(SelectionBorder.Width, 0);
                    _OutputSettings[outputTabHeader].PrintArea_Height = Math.Round(SelectionBorder.Height, 0);
                    _OutputSettings[outputTabHeader].PrintArea_Margin = SelectionBorder.Margin;
                    _OutputSettings[outputTabHeader].FontSize = _currentFontSize;

                    if (bFootingTopview)
                    {

                        // The two table canvases are looked up on the design panel, and only their
                        // margins are stored.
                        _OutputSettings[outputTabHeader].MOT_Margin = Get_FOT_TableCanvas(OT_DesignPanel).Margin;
                        _OutputSettings[outputTabHeader].FT_Margin = GetFootingDetailTableCanvas(OT_DesignPanel).Margin;

                        // Empty or non-numeric text in either box leaves the earlier count in place.
                        int fotColumns, fotRows;
                        if (int.TryParse(MOT_ColumnsTb.Text, out fotColumns))
                            _OutputSettings[outputTabHeader].FOT_Columns = fotColumns;
                        if (int.TryParse(MOT_RowsTb.Text, out fotRows))
                            _OutputSettings[outputTabHeader].FOT_Rows = fotRows;
                        // The table font size comes from _MountOrdinateTableFontSize, not from
                        // _currentFontSize.
                        _OutputSettings[outputTabHeader].FOT_FontSize = _MountOrdinateTableFontSize;

                    }



                }
                else
                {

                    // On a first save the footing-table fields are not filled. A later Save that
                    // finds this key fills them through the update branch.
                    OutputTabSettings temp = new OutputTabSettings
                    {
                        Header = "TopView" + _topviewNum,
                        PaperSize2D = ((ComboBoxItem)PaperSizeCb.Items[PaperSizeCb.SelectedIndex]).Tag.ToString(),
                        PrintArea_Width = Math.Round(SelectionBorder.Width, 0),
                        PrintArea_Height = Math.Round(SelectionBorder.Height, 0),
                        PrintArea_Margin = SelectionBorder.Margin,
                        FontSize = _currentFontSize
                    };

                    // The new entry is stored under outputTabHeader.
                    _OutputSettings.Add(outputTabHeader, temp);

                }
            }
            else
            {

                // The site plan is keyed by _headertext itself, so outputTabHeader also equals
                // "Site Plan" in this branch.
                OutputTabSettings temp;
                // Add Site Plan Settings
                if (_OutputSettings.ContainsKey(_headertext))
                {
                    // This is the same field refresh as the top-view update, without the
                    // footing-table fields.
                    _OutputSettings[_headertext].Header = _headertext + _topviewNum;
                    _OutputSettings[_headertext].PaperSize2D = ((ComboBoxItem)PaperSizeCb.Items[PaperSizeCb.SelectedIndex]).Tag.ToString();

                    _OutputSettings[_headertext].PrintArea_Width = Math.Round(SelectionBorder.Width, 0);
                    _OutputSettings[_headertext].PrintArea_Height = Math.Round(SelectionBorder.Height, 0);
                    _OutputSettings[_headertext].PrintArea_Margin = SelectionBorder.Margin;
                    _OutputSettings[_headertext].FontSize = _currentFontSize;
                }
                else
                {
                    // The Header stored here also appends _topviewNum, matching the update branch.
                    temp = new OutputTabSettings
                    {
                        Header = _headertext + _topviewNum,
                        PaperSize2D = ((ComboBoxItem)PaperSizeCb.Items[PaperSizeCb.SelectedIndex]).Tag.ToString(),
                        PrintArea_Width = Math.Round(SelectionBorder.Width, 0),
                        PrintArea_Height = Math.Round(SelectionBorder.Height, 0),
                        PrintArea_Margin = SelectionBorder.Margin,
                        FontSize = _currentFontSize
                    };
                    // Adding under _headertext cannot collide, because ContainsKey was just false
                    // for that key.
                    _OutputSettings.Add(_headertext, temp);
                }

            }

            // Any exception while building the XML is shown to the user and yields an empty
            // OutputInformation element, so callers always receive an element.
            try
            {
                // Every section and the UIElements list below hang off this root. It is returned
                // only if the whole build succeeds.
                XElement XmlOutputData = new XElement("OutputInformation");
                StackPanel sp = Header as StackPanel;

                // This needs the tab's Header to be a StackPanel whose first child is a TextBlock.
                // Otherwise the cast or lookup fails and the catch returns an empty element.
                XmlOutputData.SetAttributeValue("Header", (sp.Children[0] as TextBlock).Text);
                // The section written next depends on OutputTabType, not on the header test used
                // above. The dictionary lookups expect the two to agree on the key.
                XmlOutputData.SetAttributeValue("TabType", OutputTabType.ToString());
                // only save if TopView
                if (OutputTabType == OutputType.TOPVIEW)
                {
                    // Only the plain top view records the bubble-display flag. The footing view
                    // writes just the level range.
                    XmlOutputData.SetAttributeValue("DisplayBubbles", _displayBubbles);
                    XmlOutputData.SetAttributeValue("LowerLevel", _lowerLevel);
                    XmlOutputData.SetAttributeValue("UpperLevel", _upperLevel);

                    // The values come from the entry refreshed above, not straight from the
                    // controls. The rounded width and height are what gets written.
                    XElement TopviewScaleInformation = new XElement("TopviewPrintAreaInformation");

                    // The saved Header is the dictionary key, such as "TopView2", not the display
                    // text.
                    TopviewScaleInformation.SetAttributeValue("Header", outputTabHeader);
                    TopviewScaleInformation.SetAttributeValue("PaperSize", _OutputSettings[outputTabHeader].PaperSize2D);
                    TopviewScaleInformation.SetAttributeValue("PrintArea_Width", _OutputSettings[outputTabHeader].PrintArea_Width.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_Height", _OutputSettings[outputTabHeader].PrintArea_Height.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginLeft", _OutputSettings[outputTabHeader].PrintArea_Margin.Left.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginTop", _OutputSettings[outputTabHeader].PrintArea_Margin.Top.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginRight", _OutputSettings[outputTabHeader].PrintArea_Margin.Right.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginBottom", _OutputSettings[outputTabHeader].PrintArea_Margin.Bottom.ToString());

                    XmlOutputData.Add(TopviewScaleInformation);
                }
                else if (OutputTabType == OutputType.TOPVIEWFOOTINGS)
                {

                    XmlOutputData.SetAttributeValue("LowerLevel", _lowerLevel);
                    XmlOutputData.SetAttributeValue("UpperLevel", _upperLevel);

                    // This is the same print-area layout as the plain top view, under a different
                    // element name, plus the footing-table settings.
                    XElement TopviewScaleInformation = new XElement("TopViewFootingSettings");

                    TopviewScaleInformation.SetAttributeValue("Header", outputTabHeader);
                    TopviewScaleInformation.SetAttributeValue("PaperSize", _OutputSettings[outputTabHeader].PaperSize2D);
                    TopviewScaleInformation.SetAttributeValue("PrintArea_Width", _OutputSettings[outputTabHeader].PrintArea_Width.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_Height", _OutputSettings[outputTabHeader].PrintArea_Height.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginLeft", _OutputSettings[outputTabHeader].PrintArea_Margin.Left.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginTop", _OutputSettings[outputTabHeader].PrintArea_Margin.Top.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginRight", _OutputSettings[outputTabHeader].PrintArea_Margin.Right.ToString());
                    TopviewScaleInformation.SetAttributeValue("PrintArea_MarginBottom", _OutputSettings[outputTabHeader].PrintArea_Margin.Bottom.ToString());

                    // On a first save these hold whatever the newly created entry carried, because
                    // the footing fields are set only when the key already existed.
                    TopviewScaleInformation.SetAttributeValue("FOT_FontSize", _OutputSettings[outputTabHeader].FOT_FontSize.ToString());
                    TopviewScaleInformation.SetAttributeValue("FOT_Columns", _OutputSettings[outputTabHeader].FOT_Columns.ToString());
                    TopviewScaleInformation.SetAttributeValue("FOT_Rows", _OutputSettings[outputTabHeader].FOT_Rows.ToString());

                    // The FOT_ margin attributes come from MOT_Margin, the margin taken from the
                    // canvas returned by Get_FOT_TableCanvas.
                    TopviewScaleInformation.SetAttributeValue("FOT_MarginLeft", _OutputSettings[outputTabHeader].MOT_Margin.Left.ToString());
                    TopviewScaleInformation.SetAttributeValue("FOT_MarginRight", _OutputSettings[outputTabHeader].MOT_Margin.Right.ToString());
                    TopviewScaleInformation.SetAttributeValue("FOT_MarginTop", _OutputSettings[outputTabHeader].MOT_Margin.Top.ToString());
                    TopviewScaleInformation.SetAttributeValue("FOT_MarginBottom", _OutputSettings[outputTabHeader].MOT_Margin.Bottom.ToString());


                    // The FT_ margins are those of the footing detail table canvas.
                    TopviewScaleInformation.SetAttributeValue("FT_MarginLeft", _OutputSettings[outputTabHeader].FT_Margin.Left.ToString());
                    TopviewScaleInformation.SetAttributeValue("FT_MarginRight", _OutputSettings[outputTabHeader].FT_Margin.Right.ToString());
                    TopviewScaleInformation.SetAttributeValue("FT_MarginTop", _OutputSettings[outputTabHeader].FT_Margin.Top.ToString());
                    TopviewScaleInformation.SetAttributeValue("FT_MarginBottom", _OutputSettings[outputTabHeader].FT_Margin.Bottom.ToString());


                    XmlOutputData.Add(TopviewScaleInformation);
                }
                else if (OutputTabType == OutputType.SITEPLAN)
                {

                    // An entry is created only if none exists yet. An existing "Site Plan" entry
                    // is not refreshed here.
                    if (!_OutputSettings.ContainsKey("Site Plan"))
                    {
                        OutputTabSettings sitetemp = new OutputTabSettings
                        {
                            Header = "Site Plan",
                            PaperSize2D = ((ComboBoxItem)PaperSizeCb.Items[PaperSizeCb.SelectedIndex]).Tag.ToString(),
                            PrintArea_Width = Math.Round(SelectionBorder.Width, 0),
                            PrintArea_Height = Math.Round(SelectionBorder.Height, 0),
                            PrintArea_Margin = SelectionBorder.Margin,
                            FontSize = _currentFontSize
                        };

                        _OutputSettings.Add(sitetemp.Header, sitetemp);
                    }

                    XElement SitePlanScaleInformation = new XElement("SitePlanPrintAreaInformation");

                    // Header and the print-area values come from the "Site Plan" entry.
                    SitePlanScaleInformation.SetAttributeValue("Header", _OutputSettings["Site Plan"].Header);
                    // PaperSize2D, PaperSize3D and, further down, PaperSizeFooting are looked up
                    // with outputTabHeader. That key equals "Site Plan" only when _headertext is
                    // "Site Plan".
                    SitePlanScaleInformation.SetAttributeValue("PaperSize2D", _OutputSettings[outputTabHeader].PaperSize2D);
                    // Save never sets PaperSize3D. It writes whatever value the entry already
                    // holds.
                    SitePlanScaleInformation.SetAttributeValue("PaperSize3D", _OutputSettings[outputTabHeader].PaperSize3D);
                    SitePlanScaleInformation.SetAttributeValue("PrintArea_Width", _OutputSettings["Site Plan"].PrintArea_Width.ToString());
                    SitePlanScaleInformation.SetAttributeValue("PrintArea_Height", _OutputSettings["Site Plan"].PrintArea_Height.ToString());
                    SitePlanScaleInformation.SetAttributeValue("PrintArea_MarginLeft", _OutputSettings["Site Plan"].PrintArea_Margin.Left.ToString());
                    SitePlanScaleInformation.SetAttributeValue("PrintArea_MarginTop", _OutputSettings["Site Plan"].PrintArea_Margin.Top.ToString());
                    SitePlanScaleInformation.SetAttributeValue("PrintArea_MarginRight", _OutputSettings["Site Plan"].PrintArea_Margin.Right.ToString());
                    SitePlanScaleInformation.SetAttributeValue("PrintArea_MarginBottom", _OutputSettings["Site Plan"].PrintArea_Margin.Bottom.ToString());

                    XmlOutputData.Add(SitePlanScaleInformation);


                    // A second section for the site plan's table print area. Save sets none of its
                    // MOTPrintArea, table count or table margin fields.
                    XElement SitePlanMOTPrintSettings = new XElement("SitePlanMOTPrintAreaInformation");


                    SitePlanMOTPrintSettings.SetAttributeValue("Header", _OutputSettings["Site Plan"].Header);
                    SitePlanMOTPrintSettings.SetAttributeValue("PaperSizeFooting", _OutputSettings[outputTabHeader].PaperSizeFooting);

                    SitePlanMOTPrintSettings.SetAttributeValue("PrintArea_Width", _OutputSettings["Site Plan"].MOTPrintArea_Width.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("PrintArea_Height", _OutputSettings["Site Plan"].MOTPrintArea_Height.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("PrintArea_MarginLeft", _OutputSettings["Site Plan"].MOTPrintArea_Margin.Left.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("PrintArea_MarginTop", _OutputSettings["Site Plan"].MOTPrintArea_Margin.Top.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("PrintArea_MarginRight", _OutputSettings["Site Plan"].MOTPrintArea_Margin.Right.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("PrintArea_MarginBottom", _OutputSettings["Site Plan"].MOTPrintArea_Margin.Bottom.ToString());

                    // The MOT_ attributes are filled from the FOT_ fields of the "Site Plan"
                    // entry.
                    SitePlanMOTPrintSettings.SetAttributeValue("MOT_FontSize", _OutputSettings["Site Plan"].FOT_FontSize.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MOT_Columns", _OutputSettings["Site Plan"].FOT_Columns.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MOT_Rows", _OutputSettings["Site Plan"].FOT_Rows.ToString());

                    SitePlanMOTPrintSettings.SetAttributeValue("MOT_MarginLeft", _OutputSettings["Site Plan"].MOT_Margin.Left.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MOT_MarginRight", _OutputSettings["Site Plan"].MOT_Margin.Right.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MOT_MarginTop", _OutputSettings["Site Plan"].MOT_Margin.Top.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MOT_MarginBottom", _OutputSettings["Site Plan"].MOT_Margin.Bottom.ToString());


                    // The MT_ margins are read from FT_Margin.
                    SitePlanMOTPrintSettings.SetAttributeValue("MT_MarginLeft", _OutputSettings["Site Plan"].FT_Margin.Left.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MT_MarginRight", _OutputSettings["Site Plan"].FT_Margin.Right.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MT_MarginTop", _OutputSettings["Site Plan"].FT_Margin.Top.ToString());
                    SitePlanMOTPrintSettings.SetAttributeValue("MT_MarginBottom", _OutputSettings["Site Plan"].FT_Margin.Bottom.ToString());

                    XmlOutputData.Add(SitePlanMOTPrintSettings);

                }

                //Controls

                XElement Controls = new XElement("UIElements");


                // Only direct children of the design panel are visited. Controls nested inside
                // other containers are not saved.
                foreach (UIElement control in OT_DesignPanel.Children)
                {

                    // The QuavivanTextBox test comes first, so a control matching it never reaches
                    // the plain TextBox branch.
                    if ((control is QuavivanTextBox))
                    {
                        QuavivanTextBox tb = control as QuavivanTextBox;
                        // Clearing the context menu before XamlWriter.Save keeps the menu out of
                        // the written markup. This method does not restore it afterward.
                        tb.ContextMenu = null;
                        // Hidden custom text boxes are left out entirely.
                        if (tb.Visibility == Visibility.Visible)
                        {
                            // XamlWriter writes the control's settable properties, but not its
                            // custom-typed data. That data is stored as the extra child elements
                            // below.
                            string output = XamlWriter.Save(control);

                            // ReadToEnd returns the whole XAML string unchanged, which then
                            // becomes the ControlDescription attribute.
                            StringReader stringReader = new StringReader(output);

                            XElement elm = new XElement("UIElement", new XAttribute("ControlDescription", stringReader.ReadToEnd()));

                            // X and Y are written with ToString, so they use the current culture's
                            // number format.
                            XElement OriginalBasePoint = new XElement("OriginalBasePoint", new XAttribute("X", tb.OriginalBasePoint.X.ToString()), new XAttribute("Y", tb.OriginalBasePoint.Y.ToString()));
                            elm.Add(OriginalBasePoint);

                            // DependentComponent becomes the element's content, not an attribute.
                            var d = new XElement("DependentComponent", tb.DependentComponent);
                            elm.Add(d);

                            // The four TextBoxSize values are stored separately from the
                            // serialized layout.
                            var TextBoxSizeInfo = new XElement("TextBoxSize", new XAttribute("Left", tb.TextBoxSize.Left), new XAttribute("Top", tb.TextBoxSize.Top),
                                new XAttribute("Height", tb.TextBoxSize.Height), new XAttribute("Width", tb.TextBoxSize.Width));
                            elm.Add(TextBoxSizeInfo);

                            // Leader points are written only when both the leader and its arrow
                            // exist. Otherwise the element has no LeaderPoints child.
                            if (tb.Leader != null && tb.Leader.Arrow != null)
                            {
                                XElement leaderPoints = new XElement("LeaderPoints");

                                leaderPoints.SetAttributeValue("BasePointX", tb.Leader.BasePoint.X.ToString());
                                leaderPoints.SetAttributeValue("BasePointY", tb.Leader.BasePoint.Y.ToString());
                                leaderPoints.SetAttributeValue("ArrowPointX", tb.Leader.ArrowPoint.X.ToString());
                                leaderPoints.SetAttributeValue("ArrowPointY", tb.Leader.ArrowPoint.Y.ToString());


                                elm.Add(leaderPoints);

                            }

                            Controls.Add(elm);
                        }
                    }
                    else  if ((control is TextBox) )
                    {
                        // Plain TextBox controls are saved whether visible or not. Only the Tag
                        // filter below excludes them.
                        var tb = control as TextBox;
                        tb.ContextMenu = null;

                        // A null Tag is saved. Tags "POST" and "BUBBLETEXTBOX" are skipped, so
                        // those boxes are not written by this method.
                        if (tb.Tag == null || (tb.Tag.ToString() != "POST" && tb.Tag.ToString() != "BUBBLETEXTBOX"))
                        {
                            string output = XamlWriter.Save(control);

                            StringReader stringReader = new StringReader(output);

                            // This is the same XAML capture as for the custom boxes, but without
                            // base point, size or leader data.
                            XElement elm = new XElement("UIElement", new XAttribute("ControlDescription", stringReader.ReadToEnd()));

                            // Each plain text box records the tab's current _Level as its layer.
                            XElement dataelm = new XElement("TBDATA", new XAttribute("Layer", _Level));
                            elm.Add(dataelm);

                            Controls.Add(elm);
                        }

                    }


                }

                // The UIElements element is added even when no control qualified, leaving it
                // empty.
                XmlOutputData.Add(Controls);
                return XmlOutputData;
            }
            catch (Exception ex)
            {
                // Dictionary updates made before the try remain in place after this failure.
                MessageBox.Show(string.Format("The print settings and controls of {0} could not be saved.\n\n{1}", _headertext, ex.Message), "Output Documents", MessageBoxButton.OK, MessageBoxImage.Error);
                return new XElement("OutputInformation");
            }
        }

        /// <summary>
        /// Does nothing when the sender is not a TextBox or has no Tag.
        /// </summary>
        private void FootingLetter_Tb_MouseLeave(object sender, MouseEventArgs e)
        {
            var tb = sender as TextBox;

            // The Tag string is what HighlightLabels receives, together with a Transparent brush.
            if (tb != null && tb.Tag != null)
            {
                HighlightLabels(tb.Tag.ToString(), Brushes.Transparent);
            }
        }
    }



}
