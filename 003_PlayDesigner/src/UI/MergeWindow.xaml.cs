/*
 * Shows the design tabs stored in a saved project file so the user can pick some of them to merge
 * into, or add to, the current work. The constructor relabels the window for the given command.
 * Open then reads the file, loading plain XML directly or decrypting it first, into project data,
 * a DesignTabData for each DesignTab element it reaches, and a list of thumbnail bytes.
 * PopulateDesignTabHeaderStack builds one TabItem per supplied header and reads those lists by
 * position. The button handlers record the outcome in Selection or MergeList and close the window,
 * so tab order, _DesignTabData order and _byteArrayList order must line up index by index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for MergeWindow.xaml
    /// </summary>
    public partial class MergeWindow
    {
        #region Properties

        /// <summary>
        /// Single-tab outcome of the dialog. It is set either from a clicked button's text or from
        /// the Header attribute of the selected design tab, and is set only just before Close.
        /// </summary>
        public string Selection { get => _Selection; set => _Selection = value; }
        /// <summary>
        /// Multi-tab outcome. It is cleared and refilled from the tab header text each time one of
        /// the checked or all buttons is pressed, so a press that finds nothing leaves it empty
        /// rather than stale.
        /// </summary>
        public List<string> MergeList { get => _MergeList; set => _MergeList = value; }
        /// <summary>
        /// Decoded thumbnail bytes in the order their DesignTab elements were read. Open replaces
        /// it with a new list, and PopulateDesignTabHeaderStack reads it by tab index.
        /// </summary>
        public List<byte[]> _byteArrayList { get; set; }
        /// <summary>
        /// Holds the ViewName attribute of a ThumbnailImage element. Each tab overwrites it, so
        /// after Open it holds the value from the last tab that had one.
        /// </summary>
        public string _viewName { get; set; }
        private string _Selection = string.Empty;
        private List<string> _MergeList = new();
        /// <summary>
        /// Header of the design tab currently selected in ContentTabControl, kept by
        /// ContentTabControl_SelectionChanged. ActionBtn_Click treats an empty value as no
        /// selection.
        /// </summary>
        private string _Tab = string.Empty;
        private string _FileName = string.Empty;
        //Lists
        private List<DesignTabData> _DesignTabData = new();
        /// <summary>
        /// Filled by Open and shown in the project summary boxes. It is replaced with a fresh
        /// instance on every Open, so fields missing from the file stay at their defaults.
        /// </summary>
        private ProjectData _ProjectData = new();
        #endregion

        //Constructor
        public MergeWindow(List<string> designTabHeaders, string filename, string command)
        {
            // The XAML controls must exist before the code below sets their text and content.
            InitializeComponent();
            FileNameLblTb.Text = filename;
            _FileName = filename;
            // The command is compared case-insensitively, so "merge" and "Merge" both match. Any
            // other command leaves the title and button captions as the XAML defines them.
            switch (command.ToUpper())
            {
                case "MERGE":
                    Title = "KCD Merge";
                    InstructionsLbl.Content = "Select DesignTab(s) to merge to your current project";
                    ActionBtn.Content = "Merge this Only";
                    MergeCheckedBtn.Content = "Merge Checked";
                    MergeAllBtn.Content = "Merge All";
                    break;

                case "ADDKCD":
                    Title = "Add KCD";
                    InstructionsLbl.Content = "Select DesignTab(s) to add to your Sales Order";
                    ActionBtn.Content = "Add";
                    MergeCheckedBtn.Content = "Add Checked";
                    MergeAllBtn.Content = "Add All";
                    break;
            }
            // Loading must come before populating, because PopulateDesignTabHeaderStack reads
            // _ProjectData, _DesignTabData and _byteArrayList, which Open fills.
            if (filename != string.Empty)
            {
                Open(filename);
                PopulateDesignTabHeaderStack(designTabHeaders);
            }
            else
            {
                // With no file name there is nothing to list, so the window is closed without
                // loading anything.
                Close();
            }
        }

        #region Load and Populate
        /// <summary>
        /// Builds the project summary and then one TabItem per header. The i-th header is paired
        /// with _DesignTabData[i] and _byteArrayList[i], so the caller must pass headers in the
        /// same order as the DesignTab elements in the file. It must also pass no more headers than
        /// tabs were read, or the indexing into _DesignTabData throws.
        /// </summary>
        private void PopulateDesignTabHeaderStack(List<string> designTabHeaders)
        {
            ProjectNameTb.Text = _ProjectData.ProjectName;
            ProjectNumTb.Text = _ProjectData.ProjectNumber;
            // One specific dealer company name is shown under a fixed substitute name. Every other
            // name, including an empty one, is shown as read.
            DistributorTb.Text = _ProjectData.DealerCompanyName != "Belrerio Craft, Inc." ? _ProjectData.DealerCompanyName : "Quavivan Systems";
            RepTb.Text = _ProjectData.SalesContactName;

            double fontSize = 12;
            // More than six headers makes the window taller. For example, seven headers gives a
            // height of 561, while six or fewer keep the XAML height.
            if (designTabHeaders.Count > 6)
            {
                Height = 561;
            }
            // Position counter shared by _DesignTabData and _byteArrayList. It advances once per
            // header at the bottom of the loop.
            int index = 0;
            foreach (string header in designTabHeaders)
            {
                //Tab Header
                StackPanel tabHeader = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Height = 26 };
                TextBlock headerText = new() { Text = header };
                tabHeader.Children.Add(headerText);
                CheckBox mergeCheckBox = new() { IsChecked = false, Margin = new System.Windows.Thickness(3, 3, 0, 0) };
                tabHeader.Children.Add(mergeCheckBox);
                //Tab Item
                TabItem tabItem = new() { Header = tabHeader, Height = 26, Padding = new System.Windows.Thickness(5, 0, 5, 0), Background = ColorHelper.GetBrushFromHexString("#FFE4E4E4") };
                StackPanel contentStack = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Width = 650, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                tabItem.Content = contentStack;
                StackPanel dataStack = new() { Orientation = System.Windows.Controls.Orientation.Vertical, Margin = new System.Windows.Thickness(0, 5, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                contentStack.Children.Add(dataStack);

                StackPanel dataStack0 = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                dataStack.Children.Add(dataStack0);
                Label structNumberLabel = new() { Content = "Structure #:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack0.Children.Add(structNumberLabel);
                // StructureNumber holds whichever of the ModelNumber or StructureNumber attributes
                // Open met last.
                Label structNumberContentLabel = new() { Content = _DesignTabData[index].StructureNumber, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack0.Children.Add(structNumberContentLabel);
                Label systemTypeLabel = new() { Margin = new System.Windows.Thickness(10, 0, 0, 0), Content = "System Type:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack0.Children.Add(systemTypeLabel);
                Label systemTypeContentLabel = new() { Content = _DesignTabData[index].SystemType, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                // Hidden rather than Collapsed keeps the space these labels would take, so rows
                // line up the same for structures and for other product types. The comparison is
                // case-insensitive; "structure" counts as a structure.
                if (_DesignTabData[index].ProductType.ToUpper() != "STRUCTURE")
                {
                    systemTypeLabel.Visibility = System.Windows.Visibility.Hidden;
                    systemTypeContentLabel.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    systemTypeLabel.Visibility = System.Windows.Visibility.Visible;
                    systemTypeContentLabel.Visibility = System.Windows.Visibility.Visible;
                }
                dataStack0.Children.Add(systemTypeContentLabel);

                StackPanel dataStack1 = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                dataStack.Children.Add(dataStack1);
                Label ageRangeLabel = new() { Content = "Age Range:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack1.Children.Add(ageRangeLabel);
                // ConvertedAgeRange turns the raw AgeRange attribute stored by Open into display
                // text.
                Label ageRangeContentLabel = new() { Content = _DesignTabData[index].ConvertedAgeRange(), FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack1.Children.Add(ageRangeContentLabel);
                Label drawnByLabel = new() { Content = "Drawn By:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, Margin = new System.Windows.Thickness(10, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack1.Children.Add(drawnByLabel);
                Label drawnByContentLabel = new() { Content = _DesignTabData[index].DrawnBy, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack1.Children.Add(drawnByContentLabel);

                StackPanel dataStack2 = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 5, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                dataStack.Children.Add(dataStack2);
                Label useZoneLabel = new() { Content = "Use Zone (FT):", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack2.Children.Add(useZoneLabel);
                // The first value shown comes from UseZoneWidth and the value after the "x" from
                // UseZoneLength. Both already carry the " FT" suffix and whole-number rounding
                // applied in Open.
                Label useZoneLengthLabel = new() { Content = _DesignTabData[index].UseZoneWidth, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack2.Children.Add(useZoneLengthLabel);
                Label useXLabel = new() { Content = "x", FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack2.Children.Add(useXLabel);
                Label useZoneWidthLabel = new() { Content = _DesignTabData[index].UseZoneLength, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack2.Children.Add(useZoneWidthLabel);

                StackPanel dataStack3 = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                dataStack.Children.Add(dataStack3);
                Label structLabel = new() { Content = "ADA Counts:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(structLabel);
                Label elevatedLabel = new() { Content = "EC:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Height = 26, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(elevatedLabel);
                Label elevatedCountLabel = new() { Content = _DesignTabData[index].ElevatedCount, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(elevatedCountLabel);
                Label accessLabel = new() { Content = "AC:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Height = 26, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(accessLabel);
                Label accessLabelCount = new() { Content = _DesignTabData[index].AccessibleCount, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(accessLabelCount);
                Label transferLabel = new() { Content = "RC:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Height = 26, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(transferLabel);
                Label transferCountLabel = new() { Content = _DesignTabData[index].RampAccessibleCount, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(transferCountLabel);
                Label groundLabel = new() { Content = "GC:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Height = 26, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(groundLabel);
                Label groundCount = new() { Content = _DesignTabData[index].GroundCount, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(groundCount);
                Label designation = new() { Content = "GT:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Height = 26, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(designation);
                Label designationCount = new() { Content = _DesignTabData[index].TypeCount, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack3.Children.Add(designationCount);

                StackPanel dataStack4 = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                dataStack.Children.Add(dataStack4);
                Label NEW_LockStateLabel = new() { Content = "Lock State:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack4.Children.Add(NEW_LockStateLabel);
                // Open sets LockState to "Unlocked" or "Locked" for every tab it reads, so this
                // "Unknown" text appears only if the stored value is null or empty.
                string lockState = "Unknown";
                if (_DesignTabData[index].LockState != null && _DesignTabData[index].LockState != string.Empty)
                {
                    lockState = _DesignTabData[index].LockState;
                }
                Label NEW_LockStateContentLabel = new() { Content = lockState, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                dataStack4.Children.Add(NEW_LockStateContentLabel);

                StackPanel NEW_dataStack4 = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                dataStack.Children.Add(NEW_dataStack4);
                Label NEW_PostMaterialLabel = new Label() { Content = "Post Material:", FontWeight = System.Windows.FontWeights.Bold, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                NEW_dataStack4.Children.Add(NEW_PostMaterialLabel);
                // A null or empty PostMaterial is displayed as "Steel".
                string postMaterial = "Steel";
                if (_DesignTabData[index].PostMaterial != null && _DesignTabData[index].PostMaterial != string.Empty)
                {
                    postMaterial = _DesignTabData[index].PostMaterial;
                }
                Label NEW_PostMaterialContentLabel = new() { Content = postMaterial, FontWeight = System.Windows.FontWeights.Normal, FontSize = fontSize, Width = 90, Height = 26, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                NEW_dataStack4.Children.Add(NEW_PostMaterialContentLabel);
                // The whole post material row is hidden, with its space kept, unless the product
                // type is a structure, the same test used for the system type labels.
                if (_DesignTabData[index].ProductType.ToUpper() != "STRUCTURE")
                {
                    NEW_dataStack4.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    NEW_dataStack4.Visibility = System.Windows.Visibility.Visible;
                }

                //thumbnail picture
                System.Windows.Controls.Border thumbnailBorder = new() { BorderBrush = System.Windows.Media.Brushes.LightGray, BorderThickness = new System.Windows.Thickness(1), Margin = new System.Windows.Thickness(10, 5, 0, 5), Height = 197 };
                System.Windows.Controls.Image thumbnail = new() { Width = 263, MinHeight = 100, MaxHeight = 197, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                // Any exception while fetching or decoding the thumbnail, including an index past
                // the end of _byteArrayList, leaves the image without a source inside the light
                // gray border.
                try
                {
                    // Only the first entry's length decides whether decoding is attempted; the
                    // bytes actually shown are the entry at this tab's index. ByteToImage returns
                    // null on undecodable bytes rather than throwing.
                    if (_byteArrayList[0].Length != 0)
                    {
                        thumbnail.Source = ByteToImage(_byteArrayList[index]);
                    }
                    else
                    {
                        thumbnailBorder.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    }
                }
                catch
                {
                    thumbnailBorder.BorderBrush = System.Windows.Media.Brushes.LightGray;
                }

                thumbnailBorder.Child = thumbnail;
                contentStack.Children.Add(thumbnailBorder);

                // Tabs are added in header order, so ContentTabControl.SelectedIndex equals the
                // index into _DesignTabData used by ContentTabControl_SelectionChanged.
                ContentTabControl.Items.Add(tabItem);
                index++;
            }
        }
        #endregion

        #region OPENING KCD
        /// <summary>
        /// Loads the project file into _ProjectData, _DesignTabData and _byteArrayList. Parse
        /// failures are swallowed, so whatever was read before the failure point stays in the lists
        /// and the rest is skipped.
        /// </summary>
        private void Open(string filename)
        {
            //decrypt
            XDocument newXmlDoc = null;
            // The file is first read as text only to inspect how it starts.
            List<string> labelCheckList = Utilities.Utilities.ReadTxtListFromFile(filename);
            // The first line is padded to at least five characters before the cut, so short or
            // missing lines cannot throw. An empty file gives null, which becomes "     " and is
            // not "<?xml".
            string firstChars = (labelCheckList.FirstOrDefault() ?? string.Empty).PadRight(5).Substring(0, 5);
            // A file starting with an XML declaration is loaded as plain XML. Anything else, for
            // example a binary first line, goes down the decryption path.
            if (firstChars != "<?xml")
            {
                string Salt = Utilities.Security.Decrypt(@"ENCRYPTED_SALT_PLACEHOLDER", SQL_Quavivan.Salt);
                // When decryption yields null, the file is loaded as plain XML instead.
                // XDocument.Load throws if the content is not well-formed, and nothing here
                // catches that.
                newXmlDoc = AES.DecryptKCDToMemory(filename, Salt) ?? XDocument.Load(filename);
            }
            else
            {
                newXmlDoc = XDocument.Load(filename);
            }
            // All three collections are replaced before reading, so a second Open does not append
            // to data from a previous file.
            _byteArrayList = new();
            _DesignTabData = new();

            _ProjectData = new();
            //Read new XDoc Version
            var projectData =
           from element in newXmlDoc.Root.Elements("ProjectProperties")
           select element;
            List<XElement> projectDataList;
            projectDataList = projectData.ToList();
            // If there is no ProjectProperties element, First() throws, the empty catch ends this
            // block, and the project name and dealer fields keep their defaults. Design tabs are
            // still read below.
            try
            {
                // Only the first ProjectProperties element supplies the project name and number. A
                // later element would only contribute dealer data in the next loop.
                foreach (XAttribute data in projectData.First().Attributes())
                {
                    switch (data.Name.LocalName)
                    {
                        case "ProjectName":
                            _ProjectData.ProjectName = data.Value;
                            break;

                        case "ProjectNumber":
                            _ProjectData.ProjectNumber = data.Value;
                            break;
                    }
                }
                // Dealer data is gathered from every ProjectProperties element. A later
                // CompanyName or SalesContactName attribute overwrites an earlier one.
                foreach (var item in projectDataList)
                {
                    var dealerDataList = item.Elements("DealerInformation") ?? null;
                    var dealerData = from data in dealerDataList?.Attributes()
                                     select data;

                    foreach (XAttribute data in dealerData)
                    {
                        // XName.ToString() gives "{namespace}local" for a namespaced attribute, so
                        // only attributes without a namespace match these cases.
                        switch (data.Name.ToString())
                        {
                            case "CompanyName":
                                _ProjectData.DealerCompanyName = data.Value;
                                break;

                            case "SalesContactName":
                                _ProjectData.SalesContactName = data.Value;
                                break;
                        }
                    }
                }
            }
            catch
            {
            }

            var designTabData =
           from element in newXmlDoc.Root.Elements("DesignTab")
           select element;

            List<XElement> DesignTabDataList;
            DesignTabDataList = designTabData.ToList();

            // One catch guards the whole tab loop. A failure on any tab, such as bad Base64 data,
            // stops reading the remaining tabs while keeping those already added.
            try
            {
                foreach (var item in DesignTabDataList)
                {
                    // Elements() never returns null, so the fallback never applies and the Count
                    // check decides whether a thumbnail exists.
                    var embeddedDataList = item.Elements("ThumbnailImage") ?? null;
                    if (embeddedDataList.Count() > 0)
                    {
                        foreach (XAttribute data in embeddedDataList.First().Attributes())
                        {
                            switch (data.Name.LocalName)
                            {
                                case "ViewName":
                                    _viewName = data.Value;
                                    break;
                            }
                        }

                        // Takes every attribute of every ByteArray descendant in document order.
                        // Only the first one's value is decoded, as Base64, into the thumbnail
                        // bytes.
                        var dataArray = from data in embeddedDataList.Descendants("ByteArray").Attributes()
                                        select data;
                        if (dataArray.Any())
                        {
                            // System.Convert.FromBase64String throws FormatException on malformed
                            // text, which lands in the outer catch.
                            _byteArrayList.Add(System.Convert.FromBase64String(dataArray.First().Value));
                        }
                        else
                        {
                            // No entry is appended for a tab without bytes, so later tabs'
                            // thumbnails sit one position earlier than their tab index in
                            // _byteArrayList.
                            clearthumbnail();
                        }
                    }
                    else
                    {
                        clearthumbnail();
                    }

                    // Attributes from all StructureProperties elements of this tab are merged into
                    // one record. A repeated attribute name keeps the last value seen.
                    var structurePropertiesList = item.Elements("StructureProperties") ?? null;
                    var structProperty = from data in structurePropertiesList.Attributes()
                                         select data;

                    DesignTabData designTabData0 = new();
                    foreach (XAttribute data in structProperty)
                    {
                        switch (data.Name.ToString())
                        {
                            case "AgeRange":
                                designTabData0.AgeRange = data.Value;
                                break;

                            // ModelNumber and StructureNumber both fill StructureNumber, so
                            // whichever appears later in the attribute order wins.
                            case "ModelNumber":
                                designTabData0.StructureNumber = data.Value;
                                break;

                            case "StructureNumber":
                                designTabData0.StructureNumber = data.Value;
                                break;

                            case "DrawnBy":
                                designTabData0.DrawnBy = data.Value;
                                break;

                            case "SystemType":
                                designTabData0.SystemType = data.Value;
                                break;

                            case "ProductType":
                                designTabData0.ProductType = data.Value;
                                break;

                            case "MountingType":
                                designTabData0.MountingType = data.Value;
                                break;

                            case "UseZoneLength":
                                // The value is parsed with the current culture and rounded with
                                // Math.Round's default to-even rule. For example, "12.6" becomes
                                // "13 FT" and "12.5" becomes "12 FT", while text that does not
                                // parse leaves the property unset.
                                if (double.TryParse(data.Value, out double useZoneLength))
                                {
                                    designTabData0.UseZoneLength = (System.Math.Round(useZoneLength, 0)).ToString() + " FT";
                                }
                                break;

                            case "UseZoneWidth":
                                if (double.TryParse(data.Value, out double useZoneWidth))
                                {
                                    designTabData0.UseZoneWidth = (System.Math.Round(useZoneWidth, 0)).ToString() + " FT";
                                }
                                break;

                            case "ElevatedCount":
                                designTabData0.ElevatedCount = data.Value;
                                break;

                            case "AccessibleCount":
                                designTabData0.AccessibleCount = data.Value;
                                break;

                            case "RampAccessibleCount":
                                designTabData0.RampAccessibleCount = data.Value;
                                break;

                            case "GroundCount":
                                designTabData0.GroundCount = data.Value;
                                break;

                            case "TypeCount":
                                designTabData0.TypeCount = data.Value;
                                break;

                            case "PostMaterial":
                                designTabData0.PostMaterial = data.Value.ToString();
                                break;

                            case "DTD_HW2_Count":
                                designTabData0.DTD_HW2_Count = data.Value.ToString();
                                break;

                            case "DTD_HW3_Count":
                                designTabData0.DTD_HW3_Count = data.Value.ToString();
                                break;

                            case "ETE_HW_Count":
                                designTabData0.ETE_HW_Count = data.Value.ToString();
                                break;

                            case "EHW":
                                designTabData0.EHW = data.Value.ToString();
                                break;

                            case "EHW_Override":
                                designTabData0.EHW_Override = data.Value.ToString();
                                break;
                        }
                    }
                    // A tab without a Header attribute gets an empty header. ActionBtn_Click then
                    // cannot act on it, because it treats an empty _Tab as no selection.
                    designTabData0.Header = item.Attribute("Header")?.Value ?? string.Empty;
                    // Every tab read here starts as "Unlocked". The check below can only raise it
                    // to "Locked".
                    designTabData0.LockState = "Unlocked";
                    _DesignTabData.Add(designTabData0);
                    // The lock check has its own catch, so a malformed DesignLock element does not
                    // stop the remaining tabs from loading.
                    try
                    {
                        var lockLbl0 = item.Elements("DesignLock");
                        // Counts child elements inside the DesignLock elements. A DesignLock with
                        // attributes but no children is treated as unlocked.
                        if (lockLbl0.Elements().Count() > 0)
                        {
                            // The first DesignLock element must carry exactly two attributes, and
                            // both values must be non-empty, to mark the tab "Locked". One, three
                            // or an empty value leaves it unlocked.
                            if (lockLbl0.First().Attributes().ToList().Count == 2)
                            {
                                List<XAttribute> lockAttributes = lockLbl0.First().Attributes().ToList();
                                if (lockAttributes[0].Value != string.Empty && lockAttributes[1].Value != string.Empty)
                                {
                                    designTabData0.LockState = "Locked";
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Decodes encoded image bytes into a BitmapImage and returns null instead of throwing when
        /// the bytes cannot be decoded. Callers must accept a null source.
        /// </summary>
        public static System.Windows.Media.ImageSource ByteToImage(byte[] imageData)
        {
            System.Windows.Media.ImageSource src = null;
            try
            {
                System.Windows.Media.Imaging.BitmapImage biImg = new System.Windows.Media.Imaging.BitmapImage();
                // The MemoryStream is handed to the bitmap as its source and is not disposed here.
                System.IO.MemoryStream ms = new System.IO.MemoryStream(imageData);
                biImg.BeginInit();
                biImg.StreamSource = ms;
                biImg.EndInit();
                src = biImg as System.Windows.Media.ImageSource;
            }
            catch { }
            return src;
        }

        #region UI Updates
        private void UpdateDesignTabInfo()
        {

        }
        private void clearthumbnail()
        {
        }
        #endregion

        /// <summary>
        /// Takes the clicked button's caption as the selection and closes. Clicks from anything
        /// that is not a Button are ignored.
        /// </summary>
        private void headerButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Selection = (sender as Button).Content.ToString();
                Close();
            }
        }

        private void CancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns the currently selected tab's Header attribute as the selection. With no tracked
        /// selection the click does nothing and the window stays open.
        /// </summary>
        private void ActionBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_Tab != string.Empty)
            {
                Selection = _Tab;
                Close();
            }
        }

        private void ActionCheckedBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The list is rebuilt on each press, so unchecking a box and pressing again does not
            // leave old entries behind.
            MergeList.Clear();
            foreach (var tab in ContentTabControl.Items)
            {
                if (tab is TabItem)
                {
                    TabItem tabItem = tab as TabItem;
                    if (tabItem.Header is System.Windows.Controls.StackPanel)
                    {
                        StackPanel headerPanel = tabItem.Header as System.Windows.Controls.StackPanel;
                        foreach (var child in headerPanel.Children)
                        {
                            if (child is CheckBox)
                            {
                                CheckBox checkBox = child as CheckBox;
                                if (checkBox.IsChecked.GetValueOrDefault())
                                {
                                    // The header text is always taken from the first child of the
                                    // header panel, the TextBlock built in
                                    // PopulateDesignTabHeaderStack. That text comes from the
                                    // constructor's headers, not from the file's Header
                                    // attributes.
                                    string header = (headerPanel.Children[0] as System.Windows.Controls.TextBlock).Text;
                                    MergeList.Add(header);
                                }
                            }
                        }
                    }
                }
            }
            // When no box is checked, the window beeps at 800 Hz for 50 ms and stays open, so
            // MergeList is never returned empty by this button.
            if (MergeList.Count == 0)
            {
                System.Console.Beep(800, 50);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Adds the header of every tab regardless of check state. Each header panel holds exactly
        /// one CheckBox, so each tab is listed once.
        /// </summary>
        private void ActionAllBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MergeList.Clear();
            foreach (var tab in ContentTabControl.Items)
            {
                if (tab is TabItem)
                {
                    TabItem tabItem = tab as TabItem;
                    if (tabItem.Header is System.Windows.Controls.StackPanel)
                    {
                        StackPanel headerPanel = tabItem.Header as System.Windows.Controls.StackPanel;
                        foreach (var child in headerPanel.Children)
                        {
                            if (child is CheckBox)
                            {
                                CheckBox checkBox = child as CheckBox;
                                string header = (headerPanel.Children[0] as System.Windows.Controls.TextBlock).Text;
                                MergeList.Add(header);
                            }
                        }
                    }
                }
            }
            // The list can only be empty here if no tabs were built, in which case the window
            // beeps and stays open.
            if (MergeList.Count == 0)
            {
                System.Console.Beep(800, 50);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Keeps _Tab in step with the selected tab, relying on tab index i matching
        /// _DesignTabData[i].
        /// </summary>
        private void ContentTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.TabControl)
            {
                try
                {
                    System.Windows.Controls.TabControl tabcontrol = sender as System.Windows.Controls.TabControl;
                    // SelectedIndex is -1 when nothing is selected. The resulting exception is
                    // swallowed and _Tab keeps its previous value.
                    _Tab = _DesignTabData[tabcontrol.SelectedIndex].Header;
                }
                catch { }
            }
        }
    }
}
