/*
 * Fills a component's right-click menu from that component's catalogue, pricing, colour and 3D
 * data, and hides, dims or relabels controls to suit the component and the current user.
 * PopulateData is the main pass: it reads the component data entry into _ComponentData, then sets
 * the event counts, attachment chooser, post buttons, dev text and 3D size, and calls the two Roto
 * tab builders. The Roto builders and PopulateColorString resolve each colour prefix the same way:
 * the first scheme entry with that prefix gives the colour, and ColorManager turns it back into a
 * name. PopulateOverrideColorString and PopulateColorString add to the existing ColorString and
 * OverrideColorString values, and the price and link buttons are set in ShowPricingForEveryone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PlayDesignerData.ROTO;
using SQLTables;
using StringHelper;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace PlayDesigner.UI
{
    public partial class RightClickMenu
    {
        private void PopulateData()
        {
            // The catalogue name is the default, and a priced name replaces it only when all five
            // checks below pass.
            SelectedComponentName = _component2D.ComponentName;

            // For the pricing name to win, the part number must be priced with a non-empty name,
            // the family must not be rope rush, the file must have component data, and the two
            // names must differ. If the component data entry is missing, the condition stops
            // before it reads that entry.
            if (_DesignTab.MainWindow.PlayDesignerPricingDictionary.ContainsKey(_component2D.PartNumber) &&
                _DesignTab.MainWindow.PlayDesignerPricingDictionary[_component2D.PartNumber].Name != string.Empty &&
                _component2D.Family.ToUpper() != "ROPE RUSH" &&
                PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ContainsKey(_component2D.FileName) &&
                PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[_component2D.FileName].Name !=
                _DesignTab.MainWindow.PlayDesignerPricingDictionary[_component2D.PartNumber].Name)
            {
                SelectedComponentName = _DesignTab.MainWindow.PlayDesignerPricingDictionary[_component2D.PartNumber].Name;
            }

            // Exactly one of the two grey centre boxes is visible. The second box is used only
            // when updates are to be shown and the file has a swing substitution entry.
            if (_ShowUpdate && _DesignTab.MainWindow.SwingSubXML.ContainsKey(_component2D.FileName))
            {
                GrayCenterBox1.Visibility = Visibility.Collapsed;
                GrayCenterBox2.Visibility = Visibility.Visible;
            }
            else
            {
                GrayCenterBox1.Visibility = Visibility.Visible;
                GrayCenterBox2.Visibility = Visibility.Collapsed;
            }

            // _ComponentData stays as it was when the file has no entry, so the later null checks
            // on it guard the attachment and dev-height code.
            if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ContainsKey(_component2D.FileName))
                _ComponentData = PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[_component2D.FileName];

            // The revision is read only when the component data dictionary holds this file name,
            // using the same key guard as the lookup just above.
            if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ContainsKey(_component2D.FileName))
                _Revision = PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[_component2D.FileName].Revision;

            // Check the user and set the Visibility of the buttons
            if ((PlayDesigner.Data_Structures.PDU.Instance.Dev == true) ||
            (PlayDesigner.Data_Structures.PDU.Instance.User_Name == "Alex.Sample") ||
            (PlayDesigner.Data_Structures.PDU.Instance.User_Name == "Sam.Example"))
            {
                // These buttons are shown for dev mode or either of two fixed user names, and
                // collapsed for everyone else.
                AutomationBtn.Visibility = Visibility.Visible;
                DeleteConnectedBtn.Visibility = Visibility.Visible;
            }
            else
            {
                AutomationBtn.Visibility = Visibility.Collapsed;
                DeleteConnectedBtn.Visibility = Visibility.Collapsed;
            }

            // The event-count block runs only for components with an event type. Otherwise the EC,
            // GC and GT boxes are not touched here.
            if (_component2D.EventType.ToUpper() != string.Empty)
            {
                // An EC of -1 is derived from the event type. For example, EC -1 with event type
                // "elevated" shows 1, and EC -1 with any other type shows 0. A set EC is shown as
                // it is.
                if (_component2D.EC == -1 && _component2D.EventType.ToUpper() == "ELEVATED") ECTb.Text = "1";
                else if (_component2D.EC == -1 && _component2D.EventType.ToUpper() != "ELEVATED") ECTb.Text = "0";
                else ECTb.Text = _component2D.EC.ToString();

                // GC follows the same rule as EC, keyed on "GROUND": GC -1 with a ground event
                // type shows 1.
                if (_component2D.GC == -1 && _component2D.EventType.ToUpper() == "GROUND") GCTb.Text = "1";
                else if (_component2D.GC == -1 && _component2D.EventType.ToUpper() != "GROUND") GCTb.Text = "0";
                else if (_component2D.EventType.ToUpper() != string.Empty) GCTb.Text = _component2D.GC.ToString();

                // The ground type list is used only when GC is set and the list has entries.
                // Otherwise the text comes from the event type alone.
                if (_component2D.GC != -1 && _component2D.GT.Count() != 0)
                {

                    // An explicit GC of 0 overrides a non-empty list and clears the tooltip.
                    if (_component2D.GC == 0)
                    {
                        GTTb.Text = "0";
                        GTTb.ToolTip = null;
                    }
                    else
                    {
                        // The box shows the number of ground types, and the tooltip lists them.
                        // For example, ["Sand", "Turf"] gives "2" and "Sand, Turf".
                        GTTb.Text = _component2D.GT.Count().ToString();

                        if (_component2D.GT.Count() > 0)
                        {
                            string gtString = string.Empty;
                            int x = 1;
                            foreach (string s in _component2D.GT)
                            {
                                gtString += string.Format("{0}", s);
                                // A separator is added after every entry but the last, because x
                                // counts from 1 up to the list length.
                                if (x < _component2D.GT.Count()) gtString += string.Format(", ");
                                x++;
                            }
                            GTTb.ToolTip = gtString;
                        }
                    }
                }
                else
                {
                    // With no usable list, a ground event counts as one ground type, and the
                    // component's single GroundType is used as the tooltip.
                    if (_component2D.EventType.ToUpper() == "GROUND")
                    {
                        GTTb.Text = "1";
                        GTTb.ToolTip = _component2D.GroundType;
                    }
                    else
                    {
                        GTTb.Text = "---";
                        GTTb.ToolTip = null;
                    }
                }
            }

            // Both tabs start collapsed. Each Roto builder makes its tab visible only after its
            // rows are built without an exception.
            TubeTab.Visibility = Visibility.Collapsed;
            TwisterTab.Visibility = Visibility.Collapsed;

            PopulateRotoTwisterTab(_component2D);
            PopulateRotoTubeTab(_component2D);

            // Collapsed here so that only the post checks further down can show it.
            ModifyVectorsBtn.Visibility = Visibility.Collapsed;

            // The custom panel button is shown only to the dev user on a component that has custom
            // panel data. When it is hidden, the rotation buttons are centred and given even
            // 6-unit left margins to fill the gap.
            if (_component2D.CustomPanelData.CustomDataList.Count == 0 ||
                PDU.Instance.User_Name != PDU.Instance.DevUser)
            {
                CustomWindowBtn.Visibility = Visibility.Collapsed;

                RotationButtonStack.HorizontalAlignment = HorizontalAlignment.Center;
                btnRotate015CW.Margin = new Thickness(6, 0, 0, 0);
                btnRotate030CCW.Margin = new Thickness(6, 0, 0, 0);
                btnRotate030CW.Margin = new Thickness(6, 0, 0, 0);
                btnRotate090CCW.Margin = new Thickness(6, 0, 0, 0);
                btnRotate090CW.Margin = new Thickness(6, 0, 0, 0);
                btnRotate180CCW.Margin = new Thickness(6, 0, 0, 0);
            }

            // A design fixed to in-ground or surface-mount locks the mount toggle for any
            // component whose own mounting type is not "ANY".
            if ((_DesignTab.KCD_Data.MountingType.ToUpper() == "IN_GROUND" ||
                 _DesignTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT") &&
                _component2D.MountingType.ToUpper() != "ANY")
            {
                ToggleActiveMountBtn.IsEnabled = false;
                ToggleActiveMountBtn.Opacity = 0.5;
            }

            // Each attachment point that carries posts adds one to the post count. For example, 2
            // post locations plus 1 attachment point with posts gives 3, which decides the
            // post-button branch below.
            int PostCt = _component2D.PostLocations.Count;

            if (_component2D.HasAttachments && _ComponentData != null)
            {
                foreach (AttachmentPoint attachmentPoint in _component2D.AttachmentPoints)
                {
                    if (attachmentPoint.HasPosts) PostCt++;
                }
                // Only the first allowed-attachment entry is checked, so the list must hold at
                // least one entry. A "CUSTOM" first entry dims the attachment controls.
                if (_ComponentData.AllowedAttachments[0].ToString().ToUpper() == "CUSTOM")
                {
                    AttachmentTypeCb.IsEnabled = false;
                    AttachmentTypeCb.Opacity = 0.3;
                    AttachmentCb.IsEnabled = false;
                    AttachmentCb.Opacity = 0.3;
                    SetAttachmentsBtn.IsEnabled = false;
                    SetAttachmentsBtn.Opacity = 0.3;
                    PopulateAttachmentCb = true;
                }
                AttachmentUserSelectStack.Visibility = Visibility.Visible;

                if (PopulateAttachmentCb)
                {
                    // The combo is rebuilt from scratch so items do not pile up. Index i counts
                    // only the items actually added, so SelectedIndex matches the position of the
                    // matching item.
                    AttachmentTypeCb.Items.Clear();

                    //Add Attachment Types to Combobox
                    List<string> themes = PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ValidThemes.ToList();
                    int i = 0;
                    foreach (string type in themes)
                    {
                        // ANY and CUSTOM are skipped, and a theme is listed only when it has at
                        // least one attachment file.
                        if (type.ToUpper() == "ANY" || type.ToUpper() == "CUSTOM") continue;

                        if (GetFileCountForAttachmentType(type) > 0)
                        {
                            ComboBoxItem item = new ComboBoxItem() { Content = type };
                            if (_component2D.AttachmentType.ToUpper() == type.ToUpper())
                            {
                                item.IsSelected = true;
                            }
                            AttachmentTypeCb.Items.Add(item);
                            if (item.IsSelected)
                            {
                                AttachmentTypeCb.SelectedIndex = i;
                            }
                            i++;
                        }
                    }
                    // "No Attachment" is always added last. Later code uses the last index to tell
                    // that this choice is selected.
                    ComboBoxItem item2 = new ComboBoxItem() { Content = "No Attachment" };
                    if (_component2D.AttachmentType.ToUpper() == item2.Content.ToString().ToUpper())
                    {
                        item2.IsSelected = true;
                    }
                    AttachmentTypeCb.Items.Add(item2);
                    if (item2.IsSelected)
                    {
                        AttachmentTypeCb.SelectedIndex = i;
                    }
                    i++;
                }
            }
            else
            {
                AttachmentUserSelectStack.Visibility = Visibility.Collapsed;
                // With the attachment chooser collapsed, the menu is shortened to a fixed height.
                Height = 395;
            }

            // The first branch covers a non-post family with no posts. The vector button is then
            // usable and post rebuilding is dimmed.
            if (!_component2D.Family.Contains("Posts") && PostCt == 0)
            {
                ModifyVectorsBtn.Visibility = Visibility.Visible;
                ModifyVectorsBtn.IsEnabled = true;
                ModifyVectorsBtn.Opacity = 1.0;
                RebuildPostsBtn.IsEnabled = false;
                RebuildPostsBtn.Opacity = 0.3;
                LinkButton2.Visibility = Visibility.Collapsed;
            }

            else if (!_component2D.Family.Contains("Posts") && PostCt > 0)
            {
                // Families in _ExclusionList keep their default button states. Other families show
                // the vector button only when they have mate points.
                if (!_ExclusionList.Contains(_component2D.Family.ToUpper()))
                {
                    if (_component2D.MatePoints.Count > 0)
                    {
                        LinkButton2.Visibility = Visibility.Collapsed;
                        ModifyVectorsBtn.Visibility = Visibility.Visible;
                        ModifyVectorsBtn.IsEnabled = true;
                        ModifyVectorsBtn.Opacity = 1.0;
                    }
                    if (!_component2D.Family.Contains("Posts"))
                    {
                        LinkButton2.Visibility = Visibility.Collapsed;
                        ConvertPostMountingTypeBtn.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if (_component2D.Family.Contains("Posts") || PostCt > 0)
            {
                RebuildPostsBtn.IsEnabled = false;
                RebuildPostsBtn.Opacity = 0.3;
                MoveBtn.Visibility = Visibility.Collapsed;

                if (!_component2D.Family.Contains("Posts"))
                {
                    LinkButton2.Visibility = Visibility.Collapsed;
                    ConvertPostMountingTypeBtn.Visibility = Visibility.Collapsed;
                    MoveBtn.Visibility = Visibility.Visible;
                }
                // The price box is narrowed by 4 units for post components.
                PriceTB.Width -= 4;
            }

            string AttachmentCt = _component2D.AttachmentPoints.Count.ToString();

            // The set-attachments button works only when the combo was filled and the component
            // has attachment points. When the combo was not filled, the label reads "Custom
            // Attachment".
            if (_component2D.AttachmentPoints.Count == 0 || !PopulateAttachmentCb)
            {
                SetAttachmentsBtn.IsEnabled = false;
                SetAttachmentsBtn.Opacity = 0.4;

                if (PopulateAttachmentCb)
                    SetAttachmentsBtn.Content = string.Format("No Attachments");
                else
                    SetAttachmentsBtn.Content = string.Format("Custom Attachment");
            }
            else
            {
                SetAttachmentsBtn.IsEnabled = true;
                SetAttachmentsBtn.Opacity = 1.0;

                // When the last item, "No Attachment", is selected, the button keeps its content
                // and loses its tooltip. Otherwise it shows the point count and the attachment
                // file name.
                if (AttachmentTypeCb.SelectedIndex != AttachmentTypeCb.Items.Count - 1)
                {
                    // Update the Content of the Button
                    SetAttachmentsBtn.Content = string.Format("Attachments ({0})", AttachmentCt);
                    SetAttachmentsBtn.ToolTip = _component2D.AttachmentFilename;
                }
                else
                {
                    SetAttachmentsBtn.ToolTip = null;
                }

            }

            // These stacks are always collapsed here, whatever the user or component.
            LinkButton.Visibility = Visibility.Collapsed;
            Move3DStack.Visibility = Visibility.Collapsed;
            DevStack.Visibility = Visibility.Collapsed;

            switch (_component2D.ActiveMount)
            {
                // Only Neither always sets the label. The in-ground and surface-mount cases keep
                // the existing content when the mounting type is "None".
                case ActiveMountEnum.Neither:
                    ToggleActiveMountBtn.Content = "None";
                    break;
                case ActiveMountEnum.InGround:
                    if (_component2D.MountingType != "None") ToggleActiveMountBtn.Content = "I/G";
                    break;
                case ActiveMountEnum.SurfaceMount:
                    if (_component2D.MountingType != "None") ToggleActiveMountBtn.Content = "S/M";
                    break;
            }

            // Populate the Row-1 and Resize the Components
            DataStack.Width = Column1_Width;
            // The column widths set here keep rows of the three stacks lined up.
            DevStack.Width = Column2_Width;
            Move3DStack.Width = Column3_Width;

            //  On Lock
            if (_DesignTab.DesignLock != LockState.Unlock)
            {
                // Any lock state other than Unlock turns off the controls that change the design.
                ToggleLockStateChanges(false);
            }
            else
            {
                ToggleLockStateChanges(true);
            }

            // Footing Info Button
            if (_component2D.FootingPoints.Count > 0) FootingInfoBtn.IsEnabled = true;
            else FootingInfoBtn.IsEnabled = false;

            // Dev Stack
            string designHeightStr = string.Empty;
            // The dev text joins flags with no separators. For example, a component that can
            // modify, has default height 8 and can be modified gives "(CM DH:8CBM)", and
            // DevDesignHeight then shows "<design height> (CM DH:8CBM)".
            if (_ComponentData != null)
            {
                if (_ComponentData.CanModify)
                {
                    designHeightStr += string.Format("CM");
                    if (_ComponentData.DefaultHeight != 0) designHeightStr += string.Format(" DH:{0}", _ComponentData.DefaultHeight);
                }

                if (_ComponentData.CanBeModified) designHeightStr += string.Format("CBM");
                if (designHeightStr != string.Empty) designHeightStr = string.Format("({0})", designHeightStr);
            }

            DevDesignHeight.Text = string.Format("{0} {1}", _component2D.DesignHeight, designHeightStr);

            // Bounds3DTb
            Component3D comp = DesignTabFunctions.GetComponent3DFromID(_DesignTab, _component2D.ID);
            System.Windows.Media.Media3D.ModelVisual3D mv = comp;
            System.Windows.Media.Media3D.Rect3D bounds = mv.Content.Bounds;
            System.Windows.Media.Media3D.Size3D size = bounds.Size;
            // Width is the model's X extent, length is Z and height is Y, each rounded to 3
            // decimals.
            Bounds3DTb.Text = string.Format("W[{0}]  L[{1}]  H[{2}]",
                                                Math.Round(size.X, 3),
                                                Math.Round(size.Z, 3),
                                                Math.Round(size.Y, 3));

            // Move Increment
            MoveIncrement.Content = DesignTabFunctions.GetIncrementFromSystemType(_DesignTab.KCD_Data.SystemType);

            MountingTypeTb.Text = _component2D.MountingType;

            // IsPostMounted is only ever set to true here. It needs at least one mate key, and
            // then either a key containing "POSTS" or a site furnishings family.
            foreach (string mateKey in _component2D.MatesWith.Keys)
            {
                if (mateKey.ToUpper().Contains("POSTS") || _component2D.Family.ToUpper().Contains("SITE FURNISHINGS"))
                {
                    IsPostMounted = true;
                }
            }
        }

        /// <summary>
        /// Get the Direction Label for a Vector
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        private string GetDirectionForVector(string vector)
        {
            // Maps a unit vector written as "x, y" to a label. Positive y is Down and negative y
            // is Up. Any other string, including one with different spacing, returns an empty
            // string.
            string direction = string.Empty;

            switch (vector)
            {
                case "0, 1":
                    direction = "[Down]";
                    break;
                case "0, -1":
                    direction = "[Up]";
                    break;
                case "1, 0":
                    direction = "[Right]";
                    break;
                case "-1, 0":
                    direction = "[Left]";
                    break;
            }

            return direction;
        }

        /// <summary>
        /// Populate the Roto Twister Tab
        /// </summary>
        /// <param name="component2D"></param>
        private void PopulateRotoTwisterTab(Component2D component2D)
        {
            // Builds one row per twister entry for this file: part number, name, scheme colour
            // name and a colour swatch. Nothing is built when the file has no twister entry.
            if (RotoData.RotoTwisterDictionary.ContainsKey(component2D.FileName))
            {
                try
                {
                    StackPanel rootStack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(5) };

                    foreach (KeyValuePair<string, TwisterDataClass> twister in RotoData.RotoTwisterDictionary[component2D.FileName])
                    {
                        // Add Twister
                        StackPanel twister2Stack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 0) };

                        // The part number is looked up by twister name, so every twister name must
                        // be a key in TwisterPNFromName.
                        string partNumber = RotoData.TwisterPNFromName[twister.Value.Name];

                        TextBox pnTb = new TextBox()
                        {
                            Text = partNumber,
                            FontWeight = FontWeights.Normal,
                            Margin = new Thickness(0, 0, 0, 0),
                            Width = 90,
                            Height = 26,
                            FontSize = 11,
                            IsHitTestVisible = true,
                            BorderThickness = new Thickness(0, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            Background = Brushes.Transparent,
                            IsReadOnly = true,
                        };

                        twister2Stack.Children.Add(pnTb);

                        TextBox descTb = new TextBox()
                        {
                            Text = twister.Value.Name,
                            FontWeight = FontWeights.Normal,
                            Margin = new Thickness(0, 0, 0, 0),
                            Width = 180,
                            Height = 26,
                            FontSize = 11,
                            IsHitTestVisible = true,
                            BorderThickness = new Thickness(0, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            Background = Brushes.Transparent,
                            IsReadOnly = true,
                        };

                        twister2Stack.Children.Add(descTb);

                        ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByPrefix(twister.Value.Prefix);
                        string description = colorableItem.Name;

                        // If no scheme entry has this prefix, the default Color is used for the
                        // name lookup and the swatch.
                        Color matchingColor = new Color();
                        // The first scheme entry with a matching prefix wins, and the loop stops
                        // there.
                        foreach (ColorSetting cs in _DesignTab.KCD_Data.ColorScheme)
                        {
                            if (cs.Prefix == twister.Value.Prefix)
                            {
                                Color c = ColorManager.Instance.GetColorFromColorName(cs.Prefix, cs.ColorName);
                                matchingColor = c;
                                break;
                            }
                        }

                        string colorName = ColorManager.Instance.GetColorNameFromColor(twister.Value.Prefix, matchingColor).Trim();

                        TextBox descClrTb = new TextBox()
                        {
                            Text = colorName,
                            FontWeight = FontWeights.Normal,
                            Margin = new Thickness(5, 0, 0, 0),
                            Width = 90,
                            Height = 26,
                            FontSize = 11,
                            IsHitTestVisible = true,
                            BorderThickness = new Thickness(0, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            Background = Brushes.Transparent,
                            IsReadOnly = true,
                        };

                        twister2Stack.Children.Add(descClrTb);

                        Rectangle clrRect = new Rectangle()
                        {
                            Fill = matchingColor.ToString().GetBrushFromHexString(),
                            Margin = new Thickness(5, 0, 0, 0),
                            Width = 26,
                            Height = 26,
                            IsHitTestVisible = false,
                        };

                        twister2Stack.Children.Add(clrRect);

                        // Check if this component has overwritten color
                        if (component2D.ColorOverrides.Count > 0 && component2D.ColorOverrides.ContainsKey(twister.Value.Prefix))
                        {
                            clrRect.Visibility = Visibility.Collapsed;

                            string iPro_Color = component2D.ColorOverrides[twister.Value.Prefix];
                            Color _newColor = ColorManager.Instance.GetColorFromColorName(twister.Value.Prefix, iPro_Color);

                            pnTb.Text = partNumber.Substring(0, 5) + RotoData.Colors[iPro_Color];

                            descClrTb.Text = iPro_Color;

                            Rectangle sampleRectangle2 = new Rectangle()
                            {
                                Fill = _newColor.ToString().GetBrushFromHexString(),
                                Margin = new Thickness(5, 0, 0, 0),
                                Width = 26,
                                Height = 26,
                                IsHitTestVisible = false,
                            };

                            twister2Stack.Children.Add(sampleRectangle2);
                        }

                        rootStack.Children.Add(twister2Stack);
                    }

                    TwisterTabContent.Children.Add(rootStack);
                    // The tab is shown only after every row is built. An exception in any row
                    // leaves the tab hidden, and any rows already built stay in TwisterTabContent.
                    TwisterTab.Visibility = Visibility.Visible;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Populate the Roto Tube Tab
        /// </summary>
        /// <param name="component2D"></param>
        private void PopulateRotoTubeTab(Component2D component2D)
        {
            // Builds one row per tube entry for this file: part number, name, trim/drill text,
            // scheme colour name and swatch, with the same colour override handling as the twister
            // tab.
            if (RotoData.RotoTubeDictionary.ContainsKey(component2D.FileName))
            {
                try
                {
                    StackPanel rootStack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(5.0) };

                    foreach (KeyValuePair<string, TubeDataClass> tube in RotoData.RotoTubeDictionary[component2D.FileName])
                    {
                        StackPanel tubeStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 0) };

                        // A tube name with no TubeTypes entry shows "---" as its part number.
                        string partNumber = RotoData.TubeTypes.ContainsKey(tube.Value.Name) ? RotoData.TubeTypes[tube.Value.Name].DBA_PN : "---";
                        // The "(CLR)" marker is removed so the base number can be looked up in the
                        // old-to-new map. For example, "T100 (CLR)" becomes "T100". Numbers with
                        // no mapping keep the full text, marker included.
                        string partNumberBase = partNumber != "---" ? partNumber.Replace("(CLR)", "").Trim() : "---";

                        string newPartNumber = RotoData.NewTubePNFromOldPN.ContainsKey(partNumberBase) ? RotoData.NewTubePNFromOldPN[partNumberBase] : partNumber;

                        TextBox pnTb = new TextBox()
                        {
                            Text = newPartNumber,
                            FontWeight = FontWeights.Normal,
                            Margin = new Thickness(0, 0, 0, 0),
                            Width = 60,
                            Height = 26,
                            FontSize = 12,
                            IsHitTestVisible = true,
                            BorderThickness = new Thickness(0, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            Background = Brushes.Transparent,
                            IsReadOnly = true,
                        };

                        tubeStack.Children.Add(pnTb);

                        TextBox descTb = new TextBox()
                        {
                            Text = tube.Value.Name,
                            FontWeight = FontWeights.Normal,
                            Margin = new Thickness(0, 0, 0, 0),
                            Width = 110,
                            Height = 26,
                            FontSize = 12,
                            IsHitTestVisible = true,
                            BorderThickness = new Thickness(0, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            Background = Brushes.Transparent,
                            IsReadOnly = true,
                        };

                        tubeStack.Children.Add(descTb);

                        TextBox clrTrimTb = new TextBox()
                        {
                            Text = tube.Value.TrimDrill,
                            FontWeight = FontWeights.Normal,
                            Margin = new Thickness(5, 0, 0, 0),
                            Width = 40,
                            Height = 26,
                            FontSize = 12,
                            IsHitTestVisible = true,
                            BorderThickness = new Thickness(0, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            Background = Brushes.Transparent,
                            IsReadOnly = true,
                        };

                        tubeStack.Children.Add(clrTrimTb);

                        ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByPrefix(tube.Value.Prefix);
                        string description = colorableItem.Name;

                        Color matchingColor = new Color();
                        foreach (ColorSetting cs in _DesignTab.KCD_Data.ColorScheme)
                        {
                            if (cs.Prefix == tube.Value.Prefix)
                            {
                                Color c = ColorManager.Instance.GetColorFromColorName(cs.Prefix, cs.ColorName);
                                matchingColor = c;
                                break;
                            }
                        }

                        string colorName = ColorManager.Instance.GetColorNameFromColor(tube.Value.Prefix, matchingColor).Trim();

                        TextBox clrClrTb = new TextBox()
                        {
                            Text = colorName,
                            FontWeight = FontWeights.Normal,
                            Margin = new Thickness(5, 0, 0, 0),
                            Width = 90,
                            Height = 26,
                            FontSize = 12,
                            IsHitTestVisible = true,
                            BorderThickness = new Thickness(0, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            Background = Brushes.Transparent,
                            IsReadOnly = true,
                        };

                        tubeStack.Children.Add(clrClrTb);

                        Rectangle clrRect = new Rectangle()
                        {
                            Fill = matchingColor.ToString().GetBrushFromHexString(),
                            Margin = new Thickness(5, 0, 0, 0),
                            Width = 26,
                            Height = 26,
                            IsHitTestVisible = false,
                        };

                        tubeStack.Children.Add(clrRect);

                        // Check if this component has overwritten color
                        if (component2D.ColorOverrides.Count > 0 && component2D.ColorOverrides.ContainsKey(tube.Value.Prefix))
                        {
                            clrRect.Visibility = Visibility.Collapsed;

                            string iPro_Color = component2D.ColorOverrides[tube.Value.Prefix];
                            Color _newColor = ColorManager.Instance.GetColorFromColorName(tube.Value.Prefix, iPro_Color);

                            // The override part number is built from the original part number, not
                            // the mapped one. The first five characters are kept, and the override
                            // colour code is appended.
                            pnTb.Text = partNumber.Substring(0, 5) + RotoData.Colors[iPro_Color];

                            clrClrTb.Text = iPro_Color;

                            Rectangle sampleRectangle2 = new Rectangle()
                            {
                                Fill = _newColor.ToString().GetBrushFromHexString(),
                                Margin = new Thickness(5, 0, 0, 0),
                                Width = 26,
                                Height = 26,
                                IsHitTestVisible = false,
                            };

                            tubeStack.Children.Add(sampleRectangle2);
                        }

                        rootStack.Children.Add(tubeStack);
                    }

                    TubeTabContent.Children.Add(rootStack);
                    // As with the twister tab, the tab appears only when the whole loop ends
                    // without an exception.
                    TubeTab.Visibility = Visibility.Visible;
                }
                catch
                {

                }
            }
        }
        private System.Windows.Point GetMousePos()
        {
            // Returns the mouse position relative to the main window, converted to screen
            // coordinates.
            return _MainWindow.PointToScreen(Mouse.GetPosition(_MainWindow));
        }
        private void PopulateColorString()
        {
            try
            {
                // Each distinct prefix adds "prefix (colour name) " to ColorString, with a
                // trailing space. The text is appended to the current value, not to a fresh
                // string.
                foreach (string prefix in _PrefixList.Distinct())
                {
                    ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                    string description = colorableItem.Name;

                    Color matchingColor = new Color();
                    foreach (ColorSetting cs in _DesignTab.KCD_Data.ColorScheme)
                    {
                        if (cs.Prefix == prefix)
                        {
                            Color c = ColorManager.Instance.GetColorFromColorName(cs.Prefix, cs.ColorName);
                            matchingColor = c;
                            break;
                        }
                    }

                    string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, matchingColor);

                    ColorString += string.Format("{0} ({1}) ", prefix, colorName);
                }

                // When nothing was added, the result is "---". An exception anywhere leaves
                // ColorString as far as it got and leaves _ColorString unchanged.
                if (ColorString == string.Empty) ColorString = "---";
                _ColorString = ColorString;
            }
            catch
            {

            }
        }

        private void PopulateOverrideColorString()
        {
            int x = 1;
            foreach (KeyValuePair<string, string> kvp in _component2D.ColorOverrides)
            {
                // Entries with a null or empty colour are skipped. So is any key whose text
                // already appears in the current string, so a repeat call does not add the same
                // key twice. For example, {A: Red, B: Blue} gives "A = Red, B = Blue".
                if (kvp.Value != null && kvp.Value != string.Empty && !OverrideColorString.Contains(kvp.Key.ToString()))
                {
                    OverrideColorString += string.Format("{0} = {1}", kvp.Key.ToString(), kvp.Value.ToString());
                    if (x != _component2D.ColorOverrides.Count) OverrideColorString += string.Format(", ");
                    x++;
                }
            }

            // A component with no usable overrides shows a placeholder instead of empty text.
            if (OverrideColorString == string.Empty) OverrideColorString = "(No Color Overrides)";

            _OverrideColorString = OverrideColorString;
        }

        /// <summary>
        /// Show Pricing for Authorized Users.
        /// </summary>
        private void ShowPricingForEveryone(Component2D component2D)
        {
            // Pricing
            if (PDU.Instance.ShowPricing)
            {
                PriceTB.Visibility = Visibility.Visible;

                // The shown price is the part price times the window's price adjustment.
                double price = DesignTabFunctions.GetPriceForPart(_DesignTab, component2D) * _MainWindow.PriceAdjustment;

                // A computed price of exactly 99999 shows N/A, and no points are worked out.
                if (price == 99999) PriceTB.Text = "N/A";
                else
                {
                    // Calculate Container Points
                    double points = 0;

                    // Points are worked out from the part price without the price adjustment,
                    // times the multiplier for the product type, rounded up. For example, 120.4 ×
                    // 2 = 240.8 gives 241 points. Structure products and unlisted types keep 0
                    // points, so they get no tooltip.
                    if (_DesignTab.KCD_Data.ProductType.ToUpper() != "STRUCTURE" && PDU.Instance.ShowPoints)
                    {
                        switch (_DesignTab.KCD_Data.ProductType.ToUpper())
                        {
                            case "SITE_FURNISHINGS":
                                points = Math.Ceiling(DesignTabFunctions.GetPriceForPart(_DesignTab, component2D) * _MainWindow.PlayDesignerVersion.SiteFurnishings_Multiplier);
                                break;
                            case "FREESTANDING":
                            case "SWINGS":
                            case "FITNESS_EQUIPMENT":
                                points = Math.Ceiling(DesignTabFunctions.GetPriceForPart(_DesignTab, component2D) * _MainWindow.PlayDesignerVersion.Freestanding_Multiplier);
                                break;
                        }
                    }

                    PriceTB.Text = StringHelper.Numbers.FormatCurrency(price).Trim();
                    if (points > 0) PriceTB.ToolTip = string.Format("{0} Points", points);
                }
            }
            else
            {
                // Hidden keeps the box's layout space, unlike Collapsed used elsewhere.
                PriceTB.Visibility = Visibility.Hidden;
                PriceTB.Text = string.Empty;
            }

            // Link
            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" || PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                // The link button is shown to administrators, the dev user, and internal and sold
                // user types. All other user types have it collapsed.
                LinkButton.Visibility = Visibility.Visible;
            }
            else if (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD")
            {
                LinkButton.Visibility = Visibility.Visible;
            }
            else
            {
                LinkButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
