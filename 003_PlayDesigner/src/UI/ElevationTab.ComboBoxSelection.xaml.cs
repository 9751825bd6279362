/*
 * Handles the ElevationTab's combo boxes for design tab, paper size, elevation layout and single
 * view. Each handler shows or collapses the matching controls and image borders, and renames the
 * tab header. It stores the choice in _elevationinfo, copies that object back into the main
 * window's ElevationTabDictionary when its ID is already a key, and then re-renders the previews.
 * A design tab selection loads its data into _elevationinfo.dt, which the preview calls rely on.
 * Two helpers redraw saved dimension lines at a stored scale and pull text box elements out of a
 * design tab's XML.
 */
using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Media;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    public partial class ElevationTab : TabItem
    {
        /// <summary>
        /// Collapses all four image borders first, so at most one is ever visible afterwards. The
        /// argument is matched without regard to case but is not trimmed. Any other string,
        /// including an empty one, leaves every border collapsed. A null argument throws at
        /// ToUpper.
        /// </summary>
        private void ToggleImageBorderVisibility(string ShowThisBorder)
        {
            SingleImageBorder.Visibility = Visibility.Collapsed;
            QuadImageBorders.Visibility = Visibility.Collapsed;
            DualImageBordersV.Visibility = Visibility.Collapsed;
            DualImageBordersH.Visibility = Visibility.Collapsed;

            switch (ShowThisBorder.ToUpper())
            {
                case "SINGLE": SingleImageBorder.Visibility = Visibility.Visible; break;
                case "QUAD": QuadImageBorders.Visibility = Visibility.Visible; break;
                case "DUALV": DualImageBordersV.Visibility = Visibility.Visible; break;
                case "DUALH": DualImageBordersH.Visibility = Visibility.Visible; break;
                default: break;
            }
        }

        /// <summary>
        /// Works like ToggleImageBorderVisibility, but it also trims the argument. "SINGLE" matches
        /// a case that shows no button stack, so single view has no refresh buttons. An empty
        /// string collapses all three stacks.
        /// </summary>
        private void ToggleRefreshButtonVisibility(string ShowThisBorder)
        {

            QuadButtonStacks.Visibility = Visibility.Collapsed;
            DualVButtonStack.Visibility = Visibility.Collapsed;
            DualHButtonStack.Visibility = Visibility.Collapsed;
            switch (ShowThisBorder.ToUpper().Trim())
            {
                case "SINGLE": break;
                case "QUAD": QuadButtonStacks.Visibility = Visibility.Visible; break;
                case "DUALV": DualVButtonStack.Visibility = Visibility.Visible; break;
                case "DUALH": DualHButtonStack.Visibility = Visibility.Visible; break;
                default: break;
            }
        }

        /// <summary>
        /// Index 0 of the design tab combo is treated as "nothing selected" and runs the clearing
        /// branch. Any positive index loads that design tab.
        /// </summary>
        private void Process_DesignTabCb_Selection(ComboBox cb)
        {
            if (cb.SelectedIndex > 0)
            {
                // The header is renamed only when it is a StackPanel with exactly two children and
                // a TextBlock first. Any other header shape is left as it is, with no error.
                if (Header is StackPanel)
                {
                    StackPanel sp = Header as StackPanel;
                    if (sp.Children.Count == 2)
                    {
                        if (sp.Children[0] is TextBlock)
                        {
                            TextBlock tb = sp.Children[0] as TextBlock;
                            tb.Text = "Front Elevation";
                        }
                    }
                }

                ElevationCountStack.Visibility = Visibility.Visible;
                // The design tab is looked up by the selected item's display string. Its DesignTab
                // goes into _elevationinfo.dt, and its product type is cached for later rendering.
                Data_Structures.DesignTabDataSummaryExt _DTData = GetDesignTabData(cb.SelectedItem.ToString());
                _elevationinfo.dt = _DTData.DesignTab;
                ProductType = _DTData.DesignTab.KCD_Data.ProductType;
                PreviewFrontViewBtn.Visibility = Visibility.Visible;
                PreviewBackViewBtn.Visibility = Visibility.Visible;
                PreviewLeftViewBtn.Visibility = Visibility.Visible;
                PreviewRightViewBtn.Visibility = Visibility.Visible;
                PreviewAllViewsBtn.Visibility = Visibility.Visible;
                // This reads DesignTabCb directly rather than the cb parameter. The two agree when
                // the call comes from DesignTabCb's own handler.
                _elevationinfo.DesignTabCb = DesignTabCb.SelectedIndex;

                // Only layout index 0 shows the scale and dimension-list stacks. Other layouts
                // collapse the scale stack and leave the dimension list as it was.
                if (ElevationsCb.SelectedIndex == 0)
                {
                    ScaleStack.Visibility = Visibility.Visible;
                    DimensionsListStack.Visibility = Visibility.Visible;
                }
                else
                {
                    ScaleStack.Visibility = Visibility.Collapsed;
                }

                // The preview click handler is invoked directly with null sender and args to
                // regenerate the views for the newly loaded design tab.
                PreviewAllBtn_Click(null, null);
            }
            else
            {
                // Deselecting the design tab clears the images and dimension lines and sets dt to
                // null. It also hides the refresh and preview-all controls and puts the layout
                // combo back to index 0.
                ClearElevationImagesSource();
                RemoveDimsFromGrid(SingleImageGrid, true);
                _elevationinfo.dt = null;
                QuadButtonStacks.Visibility = Visibility.Collapsed;
                DualVButtonStack.Visibility = Visibility.Collapsed;
                DualHButtonStack.Visibility = Visibility.Collapsed;
                PreviewAllViewsBtn.Visibility = Visibility.Collapsed;
                ElevationCountStack.Visibility = Visibility.Collapsed;
                ElevationsCb.SelectedIndex = 0;
                ScaleStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Any exception from processing the selection is swallowed. The layout pass and image
        /// resize below still run, even if the UI was only partly updated.
        /// </summary>
        private void DesignTabCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                try
                {
                    ComboBox cb = (sender as ComboBox);
                    Process_DesignTabCb_Selection(cb);
                }
                catch { }
            }

            // Forcing a layout pass makes SingleImage.ActualWidth and ActualHeight reflect the
            // newly loaded image before its aspect ratio is tested.
            UpdateLayout();

            if (ElevationsCb.SelectedIndex == (int)ElevationOption.Single && SingleImage.ActualWidth > 0)  
            {
                // A rounded ratio below 1.3333 selects 200, and anything else stays at 60.
                // Examples: 600x600 gives 1.0, so 200. 800x600 gives 1.3333, which is not below,
                // so 60. A zero ActualHeight gives infinity, so 60.
                double ImageSideLength = 60;

                if (Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4) < 1.3333)
                {
                    ImageSideLength = 200;
                }
                ScaleImageByPixels(SingleImage, SingleImageBorder, ImageSideLength, true);
            }
        }

        /// <summary>
        /// This requires every item to be a ComboBoxItem with a non-null Tag, and a valid
        /// SelectedIndex. The handler filters out -1 before calling.
        /// </summary>
        private void Process_PaperSizeCb_Selection(ComboBox cb)
        {
            string selectedOption = (((cb.Items)[cb.SelectedIndex] as ComboBoxItem).Tag).ToString();
            RemoveDimsFromGrid(SingleImageGrid, true);
            // Known tags are mapped to upper-case page names. An unknown tag skips
            // CalculatePageSize, but FactorImagesSizes still runs with whatever page size was set
            // before.
            switch (selectedOption)
            {
                case "Letter": CalculatePageSize("LETTER");
                    break;
                case "Legal": CalculatePageSize("LEGAL");
                    break;
                case "Ledger": CalculatePageSize("LEDGER");
                    break;
                case "Arch D": CalculatePageSize("ARCH D");
                    break;
                default:
                    break;
            }

            FactorImagesSizes();

            _elevationinfo.PaperSizeCbSelectedIndex = PaperSizeCb.SelectedIndex;
            _elevationinfo.PaperSizeCbSelectedIndex = cb.SelectedIndex;

            // The dictionary entry is only replaced, never added. A tab whose ID is not yet a key
            // keeps its changes local to _elevationinfo.
            if (_MainWindow.ElevationTabDictionary.ContainsKey(_elevationinfo.ID))
                _MainWindow.ElevationTabDictionary[_elevationinfo.ID] = _elevationinfo;
        }

        private void PaperSizeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                // SelectedIndex becomes -1 when the selection is cleared. Indexing Items with -1
                // in the processing method would throw, so nothing is done.
                if ((sender as ComboBox).SelectedIndex == -1)
                    return;

                ComboBox cb = (sender as ComboBox);
                Process_PaperSizeCb_Selection(cb);
            }
        }

        /// <summary>
        /// Switches the single-image view between the four elevation sides. The old image and
        /// dimension lines are discarded before the new side is previewed.
        /// </summary>
        private void Process_ElevationViewsCb_Selection(ComboBox cb)
        {
            SingleImage.Source = null;
            // An empty string matches no case, so all three refresh button stacks are collapsed.
            ToggleRefreshButtonVisibility("");
            RemoveDimsFromGrid(SingleImageGrid, true);
            // The indices map as 0 Front, 1 Back, 2 Left and 3 Right. Each case sets the label,
            // the stored header text, the upper-case ElevationName and the tab header. In the quad
            // layout it also shows that side's preview button, and it then re-renders.
            switch (cb.SelectedIndex)
            {
                case 0: TempSingleImageName.Content = "Front";
                    ElevationInfo.HeaderText = "Front Elevation";
                    _elevationinfo.ElevationName = "FRONT";
                    if (Header is StackPanel)
                    {
                        StackPanel sp = Header as StackPanel;
                        if (sp.Children.Count == 2)
                        {
                            if (sp.Children[0] is TextBlock)
                            {
                                TextBlock tb = sp.Children[0] as TextBlock;
                                tb.Text = "Front Elevation";
                            }
                        }
                    }
                    if (ElevationsCb.SelectedIndex == (int)ElevationOption.Quad)
                    {
                        PreviewFrontViewBtn.Visibility = Visibility.Visible;
                    }

                    PreviewAllBtn_Click(null, null);
                    break;
                case 1: TempSingleImageName.Content = "Back";
                    ElevationInfo.HeaderText = "Back Elevation";
                    _elevationinfo.ElevationName = "BACK";
                    if (Header is StackPanel)
                    {
                        StackPanel sp = Header as StackPanel;
                        if (sp.Children.Count == 2)
                        {
                            if (sp.Children[0] is TextBlock)
                            {
                                TextBlock tb = sp.Children[0] as TextBlock;
                                tb.Text = "Back Elevation";
                            }
                        }
                    }

                    if (ElevationsCb.SelectedIndex == (int)ElevationOption.Quad)
                    {
                        PreviewBackViewBtn.Visibility = Visibility.Visible;
                    }

                    PreviewAllBtn_Click(null, null);
                    break;
                case 2: TempSingleImageName.Content = "Left";
                    ElevationInfo.HeaderText = "Left Elevation";
                    _elevationinfo.ElevationName = "LEFT";
                    if (Header is StackPanel)
                    {
                        StackPanel sp = Header as StackPanel;
                        if (sp.Children.Count == 2)
                        {
                            if (sp.Children[0] is TextBlock)
                            {
                                TextBlock tb = sp.Children[0] as TextBlock;
                                tb.Text = "Left Elevation";
                            }
                        }
                    }

                    if (ElevationsCb.SelectedIndex == (int)ElevationOption.Quad)
                    {
                        PreviewLeftViewBtn.Visibility = Visibility.Visible;
                    }

                    PreviewAllBtn_Click(null, null);
                    break;
                case 3: TempSingleImageName.Content = "Right";
                    ElevationInfo.HeaderText = "Right Elevation";
                    _elevationinfo.ElevationName = "RIGHT";
                    if (Header is StackPanel)
                    {
                        StackPanel sp = Header as StackPanel;
                        if (sp.Children.Count == 2)
                        {
                            if (sp.Children[0] is TextBlock)
                            {
                                TextBlock tb = sp.Children[0] as TextBlock;
                                tb.Text = "Right Elevation";
                            }
                        }
                    }
                    if (ElevationsCb.SelectedIndex == (int)ElevationOption.Quad)
                    {
                        PreviewRightViewBtn.Visibility = Visibility.Visible;
                    }
                    PreviewAllBtn_Click(null, null);
                    break;
                // Any other index leaves the image and dimensions cleared without a preview. The
                // index is still saved below.
                default: break;
            }
            _elevationinfo.ElevationViewsCbSelectedIndex = cb.SelectedIndex;

            if (_MainWindow.ElevationTabDictionary.ContainsKey(_elevationinfo.ID))
                _MainWindow.ElevationTabDictionary[_elevationinfo.ID] = _elevationinfo;
        }

        private void ElevationViewsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // View changes are ignored until a design tab is chosen, using the same index-above-0
            // rule as Process_DesignTabCb_Selection.
            if (sender is ComboBox && DesignTabCb.SelectedIndex > 0)
            {
                ComboBox cb = (sender as ComboBox);
                Process_ElevationViewsCb_Selection(cb);
            }
        }

        // Handles view changes when combobox changes
        private void Process_ElevationsCb_Selection(ComboBox cb, bool previewall)
        {
            // Single layout shows the dimension, scale and movement tools. The font stacks are set
            // to Hidden rather than Collapsed, so they keep their layout space. The view combo is
            // reset to Front, and that index is saved at once.
            if (cb.SelectedIndex == (int)ElevationOption.Single)
            {
                DimensionsListStack.Visibility = Visibility.Visible;
                AutoDimensionBtn.Visibility = Visibility.Visible;
                DeleteDimensionsBtn.Visibility = Visibility.Visible;
                ToggleGroundBtn.Visibility = Visibility.Visible;
                ImageScaleLbl.Visibility = Visibility.Visible;
                DimFontStack.Visibility = Visibility.Hidden;
                TextFontSizeStack.Visibility = Visibility.Hidden;
                MovementAmountStack.Visibility = Visibility.Visible;
                ScaleButtonStack.Visibility = Visibility.Visible;
                SingleImageActualSizeStack.Visibility = Visibility.Visible;
                SingleImageSizeStack.Visibility = Visibility.Visible;
                ToggleImageBorderVisibility("SINGLE");
                ElevationViewsCb.Visibility = Visibility.Visible;
                ElevationViewsCb.SelectedIndex = 0;
                _elevationinfo.ElevationViewsCbSelectedIndex = ElevationViewsCb.SelectedIndex;
                TempSingleImageName.Content = "Front";
                ElevationInfo.HeaderText = "Front Elevation";
                if (Header is StackPanel)
                {
                    StackPanel sp = Header as StackPanel;
                    if (sp.Children.Count == 2)
                    {
                        if (sp.Children[0] is TextBlock)
                        {
                            TextBlock tb = sp.Children[0] as TextBlock;
                            tb.Text = ElevationInfo.HeaderText;
                        }
                    }
                }
                ClearElevationImagesSource();
                ResetImageBorderBackgrounds();
                ToggleRefreshButtonVisibility("SINGLE");
            }
            else if (cb.SelectedIndex == (int)ElevationOption.Quad)
            {
                // Quad layout removes the single image's dimension lines and hides the dimension
                // and scale tools. The ground toggle stays visible. LoadDimsBtn is collapsed only
                // in this branch.
                DimensionsListStack.Visibility = Visibility.Collapsed;
                AutoDimensionBtn.Visibility = Visibility.Collapsed;
                DeleteDimensionsBtn.Visibility = Visibility.Collapsed;
                ToggleGroundBtn.Visibility = Visibility.Visible;
                ImageScaleLbl.Visibility = Visibility.Collapsed;
                MovementAmountStack.Visibility = Visibility.Collapsed;
                ScaleButtonStack.Visibility = Visibility.Collapsed;
                SingleImageActualSizeStack.Visibility = Visibility.Collapsed;
                SingleImageSizeStack.Visibility = Visibility.Collapsed;
                LoadDimsBtn.Visibility = Visibility.Collapsed;
                RemoveDimsFromGrid(SingleImageGrid, true);
                ToggleImageBorderVisibility("QUAD");
                ElevationInfo.HeaderText = "Elevations (4)";
                if (Header is StackPanel)
                {
                    StackPanel sp = Header as StackPanel;
                    if (sp.Children.Count == 2)
                    {
                        if (sp.Children[0] is TextBlock)
                        {
                            TextBlock tb = sp.Children[0] as TextBlock;
                            tb.Text = ElevationInfo.HeaderText;
                        }
                    }
                }
                ElevationViewsCb.Visibility = Visibility.Collapsed;
                ClearElevationImagesSource();
                ResetImageBorderBackgrounds();
                ToggleRefreshButtonVisibility("QUAD");
            }
            else if (cb.SelectedIndex == (int)ElevationOption.DualV)
            {
                // The vertical dual layout hides the same tools as quad and also hides the ground
                // toggle.
                DimensionsListStack.Visibility = Visibility.Collapsed;
                AutoDimensionBtn.Visibility = Visibility.Collapsed;
                DeleteDimensionsBtn.Visibility = Visibility.Collapsed;
                ToggleGroundBtn.Visibility = Visibility.Collapsed;
                ImageScaleLbl.Visibility = Visibility.Collapsed;
                MovementAmountStack.Visibility = Visibility.Collapsed;
                ScaleButtonStack.Visibility = Visibility.Collapsed;
                SingleImageActualSizeStack.Visibility = Visibility.Collapsed;
                SingleImageSizeStack.Visibility = Visibility.Collapsed;
                RemoveDimsFromGrid(SingleImageGrid, true);
                ToggleImageBorderVisibility("DUALV");
                ElevationInfo.HeaderText = "Elevations (Vertical)";
                if (Header is StackPanel)
                {
                    StackPanel sp = Header as StackPanel;
                    if (sp.Children.Count == 2)
                    {
                        if (sp.Children[0] is TextBlock)
                        {
                            TextBlock tb = sp.Children[0] as TextBlock;
                            tb.Text = ElevationInfo.HeaderText;
                        }
                    }
                }
                ElevationViewsCb.Visibility = Visibility.Collapsed;
                ClearElevationImagesSource();
                ResetImageBorderBackgrounds();
                ToggleRefreshButtonVisibility("DUALV");
            }
            else if (cb.SelectedIndex == (int)ElevationOption.DualH)
            {
                // The horizontal dual layout changes fewer controls than the other layouts. The
                // scale label, movement, scale-button and size stacks keep whatever visibility the
                // previous layout left.
                DimensionsListStack.Visibility = Visibility.Collapsed;
                DimFontStack.Visibility = Visibility.Collapsed;
                AutoDimensionBtn.Visibility = Visibility.Collapsed;
                DeleteDimensionsBtn.Visibility = Visibility.Collapsed;
                ToggleGroundBtn.Visibility = Visibility.Collapsed;
                RemoveDimsFromGrid(SingleImageGrid, true);
                ToggleImageBorderVisibility("DUALH");
                ElevationInfo.HeaderText = "Elevations (Horizontal)";
                if (Header is StackPanel)
                {
                    StackPanel sp = Header as StackPanel;
                    if (sp.Children.Count == 2)
                    {
                        if (sp.Children[0] is TextBlock)
                        {
                            TextBlock tb = sp.Children[0] as TextBlock;
                            tb.Text = ElevationInfo.HeaderText;
                        }
                    }
                }
                ElevationViewsCb.Visibility = Visibility.Collapsed;
                ClearElevationImagesSource();
                ResetImageBorderBackgrounds();
                ToggleRefreshButtonVisibility("DUALH");
            }
            // The index is saved and written back even when no branch matched, for example -1.
            _elevationinfo.ElevationsCbSelectedIndex = cb.SelectedIndex;
            if (_MainWindow.ElevationTabDictionary.ContainsKey(_elevationinfo.ID))
                _MainWindow.ElevationTabDictionary[_elevationinfo.ID] = _elevationinfo;
            // The ground is removed before PreviewAll re-renders, and ToggleGround is called after
            // it.
            if (previewall)
            {
                RemoveGround(true);
                PreviewAll();
                ToggleGround();
            }
        }

        private void ElevationsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = (sender as ComboBox);
                // Combo changes always request a full preview after the controls are reconfigured.
                Process_ElevationsCb_Selection(cb, true);

            }
        }

        /// <summary>
        /// The parameter has the same name as the field, so everything here reads and clears the
        /// passed object, not the tab's own _elevationinfo. An empty Dimensions list does nothing.
        /// </summary>
        private void ProcessDimensions(Data_Structures.ElevationViewInformation _elevationinfo)
        {
            if (_elevationinfo.Dimensions.Count > 0)
            {
                UpdateLayout();
                // The first dimension's ScaleAmount scales the image and is passed when every line
                // is redrawn. For example, a first ScaleAmount of 2 applies 2 to all lines.
                double ScaleFactor = _elevationinfo.Dimensions.First().ScaleAmount;
                SingleImage.UpdateLayout();
                if (SingleImage.ActualWidth > 0)
                {
                    ScaleImageByPixels(SingleImage, SingleImageBorder, ScaleFactor, true);
                    // With a ScaleAmount of 0 the image is still scaled, but the lines are not
                    // redrawn and the list is kept.
                    if (_elevationinfo.Dimensions.Count > 0 && _elevationinfo.Dimensions.First().ScaleAmount != 0)
                    {
                        // Copy dimensions list
                        List<Data_Structures.SketchCanvasItem> copyList = new List<Data_Structures.SketchCanvasItem>();
                        // Only the first dimension sets the tab's units and the units button
                        // label. Later dimensions with other units do not change them.
                        bool done = false;
                        foreach (var dim in _elevationinfo.Dimensions)
                        {
                            if (!done)
                            {
                                DimUnits = dim.DimUnits;
                                done = true;
                                if (DimUnits == DimUnitType.Meters)
                                {
                                    UnitsBtn.Content = "Meters";
                                }
                                else
                                {
                                    UnitsBtn.Content = "Feet/Inches";
                                }
                            }

                            // Only these properties are copied, so ScaleAmount is not carried into
                            // the copies.
                            Data_Structures.SketchCanvasItem _newdim = new Data_Structures.SketchCanvasItem()
                            {
                                Pt1 = dim.Pt1,
                                Pt2 = dim.Pt2,
                                ScaleFactor = dim.ScaleFactor,
                                DimUnits = dim.DimUnits,
                                Direction = dim.Direction,
                                LeaderLength = dim.LeaderLength,
                                LeaderLine1 = dim.LeaderLine1,
                                LeaderLine2 = dim.LeaderLine2,
                                Tag = dim.Tag
                            };

                            copyList.Add(_newdim);
                            UpdateLayout();
                        }
                        // The copy is needed because the Dimensions list is cleared here, before
                        // redrawing. Iterating the original list afterwards would yield nothing.
                        DrawGroundPlane(_elevationinfo.AssociatedDesignTab, false);
                        _elevationinfo.Dimensions.Clear();

                        foreach (var dim in copyList)
                        {
                            // The image width is checked for each line. When the image has no
                            // width, that line is dropped, because the saved list has already been
                            // cleared.
                            if (SingleImage != null && SingleImage.ActualWidth > 0)
                            {
                                // A dimension with a null Tag is redrawn with the tag "AUTODIM".
                                // Any other Tag is passed as its string form.
                                Data_Structures.SketchCanvasItem line = DrawDimensionLine(dim.Pt1, dim.Pt2, dim.ScaleFactor, dim.Direction, dim.DimUnits, dim.LeaderLine1, dim.LeaderLine2, dim.LeaderLength, ScaleFactor, (dim.Tag != null ? dim.Tag.ToString() : "AUTODIM"));
                                SingleImageGrid.Children.Add(line);
                            }
                        }
                        RefreshDimensions();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first element whose DependentComponent child text equals the Guid in its
        /// default hyphenated string form, or null when none matches.
        /// </summary>
        private XElement FindTextBoxElement(Guid componentID, List<XElement> quavivanTextboxes)
        {
            try
            {
                // Where runs lazily inside FirstOrDefault. An element without a DependentComponent
                // child that comes before the match throws, and the catch then returns null even
                // though a later element would match. Elements after the match are never checked.
                return quavivanTextboxes.Where(te => te.Element("DependentComponent").Value == componentID.ToString()).FirstOrDefault();
            }
            catch { return null; }
        }

        private void AddRanges_PTB_TB(DesignTab dt, out List<XElement> quavivanTBElements, out List<XElement> textboxElements)
        {
            // Both lists are created before the loop, so callers always get non-null lists, which
            // stay empty when there are no structure elements.
            quavivanTBElements = new List<XElement>();
            textboxElements = new List<XElement>();

            foreach (XElement structureElement in dt.TopViewStructureTabElements)
            {
                try
                {
                    // Collects UIElement descendants whose ControlDescription contains
                    // "QuavivanTextBox". If any UIElement lacks that attribute, or the structure
                    // has no UIElements child, the query throws. The whole structure then adds
                    // nothing to this list, not just the bad element.
                    var SelectedItem = structureElement.Element("UIElements").Descendants().Where(elm => elm.Name == "UIElement" && elm.Attribute("ControlDescription").Value.Contains("QuavivanTextBox"));

                    // The query only runs here, when AddRange enumerates it, so its exceptions are
                    // thrown inside this try. AddRange adds a non-collection sequence item by
                    // item, so matches met before a failing element are already in the list.
                    quavivanTBElements.AddRange(SelectedItem);
                }
                catch { }

                try
                {
                    // Plain text boxes are those containing "TextBox" but not "QuavivanTextBox" or
                    // "LEGEND". The exclusion is needed because "QuavivanTextBox" itself contains
                    // "TextBox", so without it an element would land in both lists. As above, one
                    // element without the attribute makes this structure contribute nothing.
                    var SelectedItem = structureElement.Element("UIElements").Descendants().Where(elm => elm.Name == "UIElement" && elm.Attribute("ControlDescription").Value.Contains("TextBox") && !elm.Attribute("ControlDescription").Value.Contains("QuavivanTextBox") && !elm.Attribute("ControlDescription").Value.Contains("LEGEND"));

                    // The same lazy evaluation applies here. Text boxes appended before a failing
                    // element stay in textboxElements.
                    textboxElements.AddRange(SelectedItem);
                }
                catch { }
            }
        }
    }
}
