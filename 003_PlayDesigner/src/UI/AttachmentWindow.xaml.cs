/*
 * Builds a table of a component's attachment points, with one header row and then one horizontal
 * row per point, and writes selection changes back into those points. The constructor stores the
 * component and the owning DesignTab, then fills AttachmentStack. Each row's controls carry a Tag
 * equal to the point's index in AttachmentPoints. The selection handlers use that Tag to find the
 * point to change and, adding one for the header, its row in AttachmentStack. Filename choices per
 * row are filtered by the parent tab's KCD_Data system type and the component's allowed attachment
 * categories.
 */
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for AttachmentWindow.xaml
    /// </summary>
    public partial class AttachmentWindow : Window
    {
        /// <summary>
        /// Owning tab; its KCD_Data.SystemType decides which catalogue filenames each row offers.
        /// </summary>
        private DesignTab _ParentTab;

        /// <summary>
        /// Component whose AttachmentPoints are shown; the handlers index into whatever instance
        /// this holds using each control's Tag.
        /// </summary>
        public Component2D Component2D
        {
            get => _Component2D;
            set => _Component2D = value;
        }

        private Component2D _Component2D = new Component2D();

        public AttachmentWindow(Component2D component2d, DesignTab dt)
        {
            // InitializeComponent must run first because it creates AttachmentStack and
            // AttachmentScroller, which the following calls use.
            InitializeComponent();
            _Component2D = component2d;
            _ParentTab = dt;
            Title = string.Format("{0} Attachment(s)", component2d.ComponentName);
            PopulateAttachmentStack();
            AttachmentScroller.ScrollToTop();
        }

        /// <summary>
        /// Adds the header row at child 0 of AttachmentStack and one row per attachment point after
        /// it, so row i sits at child i + 1. Header labels and row controls share the column
        /// widths. The small additions on the headers (5, 3, 2) offset the row's 5-pixel indent and
        /// 3-pixel gaps: the ID header's 225 equals the 5-pixel row margin plus the 220-wide ID
        /// box.
        /// </summary>
        private void PopulateAttachmentStack()
        {
            double IDColumnWidth = 220;
            double SystemTypeWidth = 100;
            double AttachmentTypeWidth = 100;
            double AttachmentFilenameWidth = 370;
            StackPanel HeadersStack = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            Label IDHeader = new Label
            {
                Content = "ID",
                Width = IDColumnWidth + 5,
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            HeadersStack.Children.Add(IDHeader);
            Label TypeHeader = new Label
            {
                Content = "System Type",
                Width = SystemTypeWidth + 3,
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            HeadersStack.Children.Add(TypeHeader);
            Label TagHeader = new Label
            {
                Content = "Attachment Type",
                Width = AttachmentTypeWidth + 2,
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            HeadersStack.Children.Add(TagHeader);
            Label LayerHeader = new Label
            {
                Content = "Layer",
                Width = 60,
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            HeadersStack.Children.Add(LayerHeader);
            Label FilenameHeader = new Label
            {
                Content = "Attachment Filename",
                Width = AttachmentFilenameWidth,
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            HeadersStack.Children.Add(FilenameHeader);
            AttachmentStack.Children.Add(HeadersStack);

            // Counts points in list order and becomes each row's Tag, linking its controls back to
            // AttachmentPoints[index].
            int index = 0;
            foreach (AttachmentPoint ap in _Component2D.AttachmentPoints)
            {
                StackPanel itemStack = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(5, 0, 0, 0),
                    Tag = index
                };
                // Row values are borderless read-only text boxes, so each row reads as a table
                // line.
                TextBox IDText = new TextBox
                {
                    Text = ap.ID.ToString(),
                    Width = IDColumnWidth,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    IsReadOnly = true,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                itemStack.Children.Add(IDText);
                TextBox TypeText = new TextBox
                {
                    Text = ap.SystemType,
                    Width = SystemTypeWidth,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(3, 0, 0, 0),
                    IsReadOnly = true,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                itemStack.Children.Add(TypeText);

                // One combo item per theme from the shared ComponentDataDictionary; the combo is
                // disabled, so it only displays the point's type.
                List<string> ValidThemes = ComponentDataDictionary.Instance.ValidThemes.ToList();
                ComboBox attachmenttypecb = new ComboBox
                {
                    Name = "AttachmentTypeCb",
                    Width = AttachmentTypeWidth,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(3, 0, 0, 0),
                    IsEnabled = false,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Tag = index
                };
                int attachmentTypeIndex = 0;
                foreach (string ft in ValidThemes)
                {
                    ComboBoxItem cbi = new ComboBoxItem() { Content = ft };
                    attachmenttypecb.Items.Add(cbi);
                    // Selects the item whose text equals the point's Type; with no match the combo
                    // is left without a selection.
                    if (ap.Type.ToString() == ft)
                        attachmenttypecb.SelectedIndex = attachmentTypeIndex;
                    attachmentTypeIndex++;
                }
                itemStack.Children.Add(attachmenttypecb);

                TextBox LayerText = new TextBox
                {
                    Text = ap.Layer.ToString(),
                    Width = 60,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(3, 0, 0, 0),
                    IsReadOnly = true
                };
                itemStack.Children.Add(LayerText);

                TextBox FilenameText = new TextBox
                {
                    Text = ap.Filename,
                    Width = AttachmentFilenameWidth,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(3, 0, 0, 0),
                    IsReadOnly = true
                };
                itemStack.Children.Add(FilenameText);

                // Disabled list of catalogue filenames the point could use, shown beside the
                // read-only text of its current one.
                ComboBox filenamecb = new ComboBox
                {
                    Name = "FilenameCb",
                    IsEditable = false,
                    Width = AttachmentFilenameWidth,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(3, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsEnabled = false,
                    Tag = index
                };
                // attachmentIndex counts only items actually added, so selectedIndex is a position
                // in filenamecb rather than in the category lists.
                int attachmentIndex = 0;
                int selectedIndex = 0;
                foreach (KeyValuePair<string, List<string>> ov in ComponentDataDictionary.Instance.CategoryDictionary)
                {
                    List<string> atls = ov.Value;
                    foreach (string at in atls)
                    {
                        bool isUCH = false;
                        // Besides an exact or "All" match, an RH5 tab also accepts R5 entries and
                        // an RH3 tab accepts R35 entries.
                        if (_ParentTab.KCD_Data.SystemType == "RH5" && ComponentDataDictionary.Instance[at].SystemType == "R5")
                            isUCH = true;
                        else if (_ParentTab.KCD_Data.SystemType == "RH3" && ComponentDataDictionary.Instance[at].SystemType == "R35")
                            isUCH = true;

                        // An entry is listed only when its system type fits and its category key
                        // is in the component's AllowedAttachments.
                        if ((ComponentDataDictionary.Instance[at].SystemType == _ParentTab.KCD_Data.SystemType || ComponentDataDictionary.Instance[at].SystemType == "All" || isUCH) && _Component2D.AllowedAttachments.Contains(ov.Key))
                        {
                            ComboBoxItem cbi = new ComboBoxItem { Content = at };
                            filenamecb.Items.Add(cbi);
                            if (at == ap.Filename)
                                selectedIndex = attachmentIndex;
                            attachmentIndex++;
                        }
                    }
                    // Reassigned after every category, so the last assignment wins. If no listed
                    // filename equals the point's current one, selectedIndex stays 0 and the first
                    // listed entry is shown.
                    filenamecb.SelectedIndex = selectedIndex;
                }
                itemStack.Children.Add(filenamecb);
                // While only the header is present, the first data row gets no top margin; each
                // later row gets a 5-pixel gap above.
                if (AttachmentStack.Children.Count > 1)
                    itemStack.Margin = new Thickness(5, 5, 0, 0);
                AttachmentStack.Children.Add(itemStack);
                index++;
            }
        }

        /// <summary>
        /// Takes the picked item's text and stores it as the Filename of the attachment point whose
        /// index is in the combo's Tag.
        /// </summary>
        private void FilenameCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                cb.UpdateLayout();
                // ComboBoxItem.ToString gives the type name, a colon and the content, e.g.
                // "System.Windows.Controls.ComboBoxItem: a.dae"; the part after the first colon,
                // trimmed, is "a.dae".
                string selectedfilename = cb.SelectedValue.ToString().Split(':')[1].TrimStart();
                _Component2D.AttachmentPoints[Convert.ToInt32(cb.Tag)].Filename = selectedfilename;
                cb.UpdateLayout();
            }
        }

        /// <summary>
        /// Only forces layout passes on the sending combo; no attachment data changes here.
        /// </summary>
        private void ThemeTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                cb.UpdateLayout();
                cb.UpdateLayout();
            }
        }

        /// <summary>
        /// Stores the picked type, uppercased, on the point named by the combo's Tag. "NONE" is
        /// stored as "Standard" and also disables the ThemeTypeCb combo in that row and resets it
        /// to its first item.
        /// </summary>
        private void AttachmentTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing while AttachmentStack holds only the header row.
            if (AttachmentStack.Children.Count > 1)
                if (sender is ComboBox)
                {
                    ComboBox cb = sender as ComboBox;
                    cb.UpdateLayout();
                    // Uppercasing before the split turns "...: None" into "NONE"; any other type
                    // is stored in upper case.
                    string seltype = cb.SelectedValue.ToString().ToUpper().Split(':')[1].TrimStart();

                    if (seltype == "NONE")
                    {
                        this._Component2D.AttachmentPoints[Convert.ToInt32(cb.Tag)].Type = "Standard";
                        // Adds one to the Tag because child 0 is the header row.
                        StackPanel stacker = AttachmentStack.Children[Convert.ToInt32(cb.Tag) + 1] as StackPanel;
                        ComboBox themecb = FindComboBoxInStack(stacker, "ThemeTypeCb");
                        themecb.IsEnabled = false;
                        themecb.SelectedIndex = 0;
                    }
                    else
                        _Component2D.AttachmentPoints[Convert.ToInt32(cb.Tag)].Type = seltype;
                }
        }

        /// <summary>
        /// Returns the first ComboBox child with the given Name. When none matches, it returns a
        /// new detached ComboBox, so callers can set properties without a null check, but those
        /// changes affect nothing on screen.
        /// </summary>
        private ComboBox FindComboBoxInStack(StackPanel stack, string name)
        {
            foreach (UIElement ele in stack.Children)
            {
                if (ele is ComboBox && (ele as ComboBox).Name == name)
                    return (ele as ComboBox);
            }
            return new ComboBox();
        }

        /// <summary>
        /// Only closes; the handlers have already written selections into _Component2D.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
