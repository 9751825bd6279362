/*
 * Builds a closable tab where the user fills in print details for a custom 3D view, either from
 * scratch or from a saved PrintedView3DInformation. Both constructors fill the form in the same
 * order: bind the data provider, list the open DesignTabs, copy project fields, then build a
 * header StackPanel whose slot 0 holds the title and slot 1 the close button. Choosing a design
 * tab in DesignTabCb looks up its cached summary, copies structure number, system type and age
 * range into the form, and hides those two inputs for Site_Furnishings products. The chosen image
 * file drives the preview and size readout through RefreshImage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for CustomViewTab.xaml
    /// </summary>
    public partial class CustomViewTab : TabItem
    {
        /// <summary>
        /// Cached summaries of each DesignTab found when the tab was built, in the same order as
        /// DesignTabCb's items after the leading "None" entry.
        /// </summary>
        private List<DesignTabDataSummaryExt> _DesignTabDataList = new List<DesignTabDataSummaryExt>();
        /// <summary>
        /// Path of the image to preview; RefreshImage reads it, and the second constructor and
        /// BrowseBtn_Click set it.
        /// </summary>
        private String _ImageFileName = String.Empty;
        /// <summary>
        /// Owning window, needed by Fill_DesignTabCb to walk its tabControl and by BrowseBtn_Click
        /// to pick an image.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Product type of the linked design tab; choosing "None" or a tab without data leaves the
        /// previous value in place.
        /// </summary>
        private string _ProductType = String.Empty;

        public string ProductType
        {
            get { return _ProductType; }
            set { _ProductType = value; }
        }

        /// <summary>
        /// Builds an empty form; _MainWindow must be set before Fill_DesignTabCb runs, because that
        /// method reads the window's tabs.
        /// </summary>
        public CustomViewTab(MainWindow mw, string headerName)
        {
            InitializeComponent();
            _MainWindow = mw;


            // Keeps only the text before the first space of the culture-formatted date, dropping
            // the midnight time part.
            DateTb.Text = DateTime.Now.Date.ToString().Split(' ')[0];
            try
            {
                // FindResource throws if the resource is missing, and a non-provider resource
                // gives null; the empty catch swallows both cases, so the form still opens
                // unbound.
                ObjectDataProvider odp = FindResource("DataStructures") as ObjectDataProvider;
                odp.ObjectInstance = SearchInformation.Instance;
            }
            catch
            {
            }

            Fill_DesignTabCb();

            ProjectNameTb.Text = ProjectProperties.Instance.ProjectName;
            ProjectNumTb.Text = ProjectProperties.Instance.ProjectNumber;

            HeaderNameCb.SelectedIndex = 0;

            // Slot 0 is a placeholder TextBlock that UpdateCustomViewTabHeader replaces; the close
            // button is added at slot 1 further down.
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(new TextBlock());
            Header = sp;

            #region _btnStyle

            //** Keeping it here just because
            // create a custom model tbs with a close button
            var Btn = new Button();
            Btn.Content = "X";
            Btn.Width = 18;
            Btn.Height = 19;
            Btn.VerticalContentAlignment = VerticalAlignment.Top;
            Btn.HorizontalContentAlignment = HorizontalAlignment.Center;
            Btn.BorderBrush = System.Windows.Media.Brushes.Transparent;
            Btn.BorderThickness = new Thickness(0);
            Btn.Background = System.Windows.Media.Brushes.Transparent;
            Btn.Foreground = System.Windows.Media.Brushes.Gray;

            var ssBgNormal = new Setter(Control.BackgroundProperty, Brushes.WhiteSmoke);
            var ssBgOnHover = new Setter(Control.BackgroundProperty, Brushes.SkyBlue);
            var ssBorderNormal = new Setter(Control.BorderBrushProperty, Brushes.WhiteSmoke);
            var ssBorderOnHover = new Setter(Control.BorderBrushProperty, Brushes.SkyBlue);
            var ssThicknessNormal = new Setter(Control.BorderThicknessProperty, new Thickness(0));
            var ssThicknessOnHover = new Setter(Control.BorderThicknessProperty, new Thickness(0));

            var btnStyle = new Style();
            btnStyle.Setters.Add(ssBgNormal);
            btnStyle.Setters.Add(ssBorderNormal);
            btnStyle.Setters.Add(ssThicknessNormal);

            var ssTrigger = new Trigger();
            ssTrigger.Property = UIElement.IsMouseOverProperty;
            ssTrigger.Value = false;
            ssTrigger.Setters.Add(ssBgOnHover);
            ssTrigger.Setters.Add(ssBorderOnHover);
            ssTrigger.Setters.Add(ssThicknessOnHover);

            btnStyle.Triggers.Add(ssTrigger);

            // Set properties for Btn
            Btn.Name = "btnCloseTab";
            Btn.Click += Button_Close_Click;
            Btn.Margin = new Thickness(10, 0, 0, 0);
            #endregion

            sp.Children.Add(Btn);

            // Runs last because it needs Header to already be the StackPanel with a child at index
            // 0.
            UpdateCustomViewTabHeader(headerName);
        }


        /// <summary>
        /// Builds the form the same way as the other constructor, then restores the saved values
        /// from customviewinfo on top of those defaults.
        /// </summary>
        public CustomViewTab(MainWindow mw, PrintedView3DInformation customviewinfo, string headerName)
        {
            InitializeComponent();
            _MainWindow = mw;


            DateTb.Text = DateTime.Now.Date.ToString().Split(' ')[0];
            try
            {
                ObjectDataProvider odp = FindResource("DataStructures") as ObjectDataProvider;
                odp.ObjectInstance = SearchInformation.Instance;
            }
            catch
            {
            }

            Fill_DesignTabCb();

            ProjectNameTb.Text = ProjectProperties.Instance.ProjectName;
            ProjectNumTb.Text = ProjectProperties.Instance.ProjectNumber;

            HeaderNameCb.SelectedIndex = 0;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(new TextBlock());
            Header = sp;

            #region _btnStyle

            //** Keeping it here just because
            // create a custom model tbs with a close button
            var Btn = new Button();
            Btn.Content = "X";
            Btn.Width = 18;
            Btn.Height = 19;
            Btn.VerticalContentAlignment = VerticalAlignment.Top;
            Btn.HorizontalContentAlignment = HorizontalAlignment.Center;
            Btn.BorderBrush = System.Windows.Media.Brushes.Transparent;
            Btn.BorderThickness = new Thickness(0);
            Btn.Background = System.Windows.Media.Brushes.Transparent;
            Btn.Foreground = System.Windows.Media.Brushes.Gray;

            var ssBgNormal = new Setter(Control.BackgroundProperty, Brushes.WhiteSmoke);
            var ssBgOnHover = new Setter(Control.BackgroundProperty, Brushes.SkyBlue);
            var ssBorderNormal = new Setter(Control.BorderBrushProperty, Brushes.WhiteSmoke);
            var ssBorderOnHover = new Setter(Control.BorderBrushProperty, Brushes.SkyBlue);
            var ssThicknessNormal = new Setter(Control.BorderThicknessProperty, new Thickness(0));
            var ssThicknessOnHover = new Setter(Control.BorderThicknessProperty, new Thickness(0));

            var btnStyle = new Style();
            btnStyle.Setters.Add(ssBgNormal);
            btnStyle.Setters.Add(ssBorderNormal);
            btnStyle.Setters.Add(ssThicknessNormal);

            var ssTrigger = new Trigger();
            ssTrigger.Property = UIElement.IsMouseOverProperty;
            ssTrigger.Value = false;
            ssTrigger.Setters.Add(ssBgOnHover);
            ssTrigger.Setters.Add(ssBorderOnHover);
            ssTrigger.Setters.Add(ssThicknessOnHover);

            btnStyle.Triggers.Add(ssTrigger);

            // Set properties for Btn
            Btn.Name = "btnCloseTab";
            Btn.Click += Button_Close_Click;
            Btn.Margin = new Thickness(10, 0, 0, 0);
            #endregion

            sp.Children.Add(Btn);

            UpdateCustomViewTabHeader(headerName);

            HeaderNameCb.SelectedItem = customviewinfo.Header;
            StructureNumberTb.Text = customviewinfo.StructureNumber;
            // Saved system type codes map to fixed positions in SystemTypeCb; an unknown code
            // leaves the current selection unchanged.
            if (customviewinfo.SystemType == "")
                SystemTypeCb.SelectedIndex = 0;
            else if (customviewinfo.SystemType == "R5")
                SystemTypeCb.SelectedIndex = 1;
            else if (customviewinfo.SystemType == "R35")
                SystemTypeCb.SelectedIndex = 2;
            else if (customviewinfo.SystemType == "RV5")
                SystemTypeCb.SelectedIndex = 3;
            else if (customviewinfo.SystemType == "RH5")
                SystemTypeCb.SelectedIndex = 4;
            else if (customviewinfo.SystemType == "RH3")
                SystemTypeCb.SelectedIndex = 5;

            // Saved age ranges use the hyphen form here, such as "2-5" picking index 1; an
            // unmatched value leaves the selection unchanged.
            if (customviewinfo.AgeRange == "5-12")
                AgeRangeCb.SelectedIndex = 0;
            else if (customviewinfo.AgeRange == "2-5")
                AgeRangeCb.SelectedIndex = 1;
            else if (customviewinfo.AgeRange == "2-12")
                AgeRangeCb.SelectedIndex = 2;
            else if (customviewinfo.AgeRange == "6-23")
                AgeRangeCb.SelectedIndex = 3;
            else if (customviewinfo.AgeRange == "9-14")
                AgeRangeCb.SelectedIndex = 4;
            else if (customviewinfo.AgeRange == "13+")
                AgeRangeCb.SelectedIndex = 5;
            else if (customviewinfo.AgeRange == "14+")
                AgeRangeCb.SelectedIndex = 6;


            // Selects by header text, so this only matches if a design tab with that exact header
            // is still open.
            DesignTabCb.SelectedItem = customviewinfo.DesignTab;



            DrawnByTb.Text = ProjectProperties.Instance.DrawnBy;

            ImageFilenameTb.Text = customviewinfo.ImageFilename;
            // An empty saved filename skips the preview, leaving the image panel in its default
            // state.
            if (ImageFilenameTb.Text != string.Empty)
            {
                _ImageFileName = ImageFilenameTb.Text;
                RefreshImage();
            }

            // GetDesignTabData never returns null, so only its DesignTab needs checking; a missing
            // or "None" tab yields an empty summary.
            DesignTabDataSummaryExt data = GetDesignTabData(customviewinfo.DesignTab);

            if (data.DesignTab != null && data.DesignTab.KCD_Data.ProductType == "Site_Furnishings")
            {
                this.ProductType = data.DesignTab.KCD_Data.ProductType;
                SystemTypeStack.Visibility = Visibility.Collapsed;
                AgeRangeStack.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Only the ProductType assignment is guarded; the two visibility lines below
                // always run in this branch.
                if (data.DesignTab != null)
                this.ProductType = data.DesignTab.KCD_Data.ProductType;
                SystemTypeStack.Visibility = Visibility.Visible;
                AgeRangeStack.Visibility = Visibility.Visible;
            }
            this.UpdateLayout();
        }
        #region Methods

        /// <summary>
        /// Swaps the title TextBlock at slot 0 of the header StackPanel, leaving the close button
        /// at slot 1; throws if Header is not that panel.
        /// </summary>
        public void UpdateCustomViewTabHeader(string headerText)
        {
            TextBlock tb = new TextBlock();
            tb.Text = headerText;
            tb.VerticalAlignment = VerticalAlignment.Center;

            // Remove tab content that was a textblock
            (Header as StackPanel).Children.RemoveAt(0);
            (Header as StackPanel).Children.Insert(0, tb);
        }

        /// <summary>
        /// Removes the tab from the nearest parent TabControl; if none is found, the click does
        /// nothing.
        /// </summary>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            TabControl tc = Utilities.Utilities.FindParent<TabControl>(this);
            if (tc != null)
            {
                string tabName = ((this.Header as StackPanel).Children[0] as TextBlock).Text;
                tc.Items.Remove(this);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gives a size string in Kb, or in Mb from 1000 Kb up, or an empty string if the file does
        /// not exist. The byte count is divided by 1024 in whole numbers, so 2,560 bytes gives "2
        /// Kb" and 1,536,000 bytes gives 1500 Kb, shown as "1.5 Mb".
        /// </summary>
        private string GetFileSizeFromFilename(string filename)
        {
            string data = "Kb";
            string retVal = String.Empty;
            if (File.Exists(filename))
            {
                System.IO.FileInfo info = new System.IO.FileInfo(filename);

                long sizeInBytes = info.Length;
                double sizeVal = 0;
                if ((sizeInBytes/1024) < 1000)
                {
                    sizeVal = Math.Round(Convert.ToDouble(sizeInBytes / 1024), 2);
                    return String.Format("{0} {1}", sizeVal, data, data);
                }
                if (!((sizeInBytes / 1024) < 1000))
                {
                    sizeVal = Math.Round(Convert.ToDouble(sizeInBytes / 1024) / 1000, 2);
                    data = "Mb";
                    return String.Format("{0} {1}", sizeVal, data, data);

                }
            }
            return retVal;
        }

        /// <summary>
        /// Does nothing when the file is missing or the path is empty, so the earlier preview
        /// stays. Otherwise it shows the panel, fills the size and units, and loads the bitmap. The
        /// Uri is built with UriKind.Absolute, so a relative path that exists on disk still throws
        /// here.
        /// </summary>
        public void RefreshImage()
        {
            if (File.Exists(_ImageFileName))
            {
                ImagePreviewStack.Visibility = Visibility.Visible;

                ImageFilenameTb.Text = _ImageFileName;
                System.IO.FileInfo info = new System.IO.FileInfo(_ImageFileName);

                long sizeInBytes = info.Length;
                double data = 0;
                // Same sizing as GetFileSizeFromFilename, but the number and unit go into separate
                // text blocks; 900 Kb shows as 900 with "Kb".
                if ((sizeInBytes / 1024) < 1000)
                {
                    data = Math.Round(Convert.ToDouble(sizeInBytes / 1024), 2);
                    ImageUnits.Text = "Kb";
                }
                else if (!((sizeInBytes / 1024) < 1000))
                {
                    data = Math.Round(Convert.ToDouble(sizeInBytes / 1024) / 1000, 2);
                    ImageUnits.Text = "Mb";
                }
                FileSizeTb.Text = data.ToString();
                ImageSource imgS = new BitmapImage(new Uri(ImageFilenameTb.Text, UriKind.Absolute));
                PreviewImage.Source = imgS;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Whatever path the main window returns replaces _ImageFileName, and RefreshImage then
        /// ignores it if no file exists there.
        /// </summary>
        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            _ImageFileName = _MainWindow.GetCustom3DImagesForPrinting();

            RefreshImage();
        }
        #endregion



        /// <summary>
        /// "None" fills index 0, so each DesignTab's header sits one place later in the combo than
        /// its entry in _DesignTabDataList. Called once per constructor; a second call would add
        /// the same tabs again.
        /// </summary>
        private void Fill_DesignTabCb()
        {
            DesignTabCb.Items.Add("None");
            foreach (TabItem tb in _MainWindow.tabControl.Items)
            {
                if (tb is DesignTab)
                {
                    var dt = tb as DesignTab;
                    var dtHeader = dt.Header as StackPanel;

                    var designtabInfo = new DesignTabDataSummaryExt();
                    // Reads the tab title from slot 0 of the design tab's header StackPanel,
                    // matching the layout this class uses for its own header.
                    designtabInfo.Header = (dtHeader.Children[0] as TextBlock).Text;
                    designtabInfo.SystemType = dt.KCD_Data.SystemType;
                    designtabInfo.AgeRange = dt.KCD_Data.AgeRange;
                    designtabInfo.StructureNumber = dt.KCD_Data.StructureNumber;
                    designtabInfo.DesignTab = dt;

                    _DesignTabDataList.Add(designtabInfo);
                    DesignTabCb.Items.Add(designtabInfo.Header);
                }
            }
            DesignTabCb.SelectedIndex = 0;
        }

        /// <summary>
        /// Finds the cached summary whose header equals target. Both "None" and a header with no
        /// match give a new empty summary, never null. The first matching header wins if two tabs
        /// share a title.
        /// </summary>
        private DesignTabDataSummaryExt GetDesignTabData(string target)
        {
            foreach (DesignTabDataSummaryExt data in _DesignTabDataList)
            {
                // Checked inside the loop, but with an empty list the final return still yields an
                // empty summary for "None".
                if (target == "None")
                    return new DesignTabDataSummaryExt();
                if (data.Header == target)
                {
                    return data;
                }
            }
            return new DesignTabDataSummaryExt();
        }

        /// <summary>
        /// Copies the chosen design tab's data into the form. Any exception, such as a null
        /// SelectedItem or a null AgeRange, is swallowed by the catch and ends the update partway
        /// through.
        /// </summary>
        private void DesignTabCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                try
                {
                    ComboBox cb = sender as ComboBox;

                    DesignTabDataSummaryExt data = GetDesignTabData(cb.SelectedItem.ToString());
                    // Always true, because GetDesignTabData returns a new object rather than null.
                    if (data != null)
                    {
                        if (data.DesignTab != null)
                            this.ProductType = data.DesignTab.KCD_Data.ProductType;
                        StructureNumberTb.Text = data.StructureNumber;
                        // An unknown system type code leaves SystemTypeCb as it was, while an
                        // empty code selects index 0.
                        switch (data.SystemType)
                        {
                            case "":
                                SystemTypeCb.SelectedIndex = 0;
                                break;
                            case "R5":
                                SystemTypeCb.SelectedIndex = 1;
                                break;
                            case "R35":
                                SystemTypeCb.SelectedIndex = 2;
                                break;
                            case "RV5":
                                SystemTypeCb.SelectedIndex = 3;
                                break;
                            case "RH5":
                                SystemTypeCb.SelectedIndex = 4;
                                break;
                            case "RH3":
                                SystemTypeCb.SelectedIndex = 5;
                                break;
                        }
                        // Age ranges here use the upper-cased "AGEx_y" form, unlike the hyphen
                        // form the second constructor reads. An empty value clears the selection
                        // with -1, and an unknown one leaves it unchanged.
                        switch (data.AgeRange.ToUpper())
                        {
                            case "":
                                AgeRangeCb.SelectedIndex = -1;
                                break;
                            case "AGE5_12":
                                AgeRangeCb.SelectedIndex = 0;
                                break;
                            case "AGE2_5":
                                AgeRangeCb.SelectedIndex = 1;
                                break;
                            case "AGE2_12":
                                AgeRangeCb.SelectedIndex = 2;
                                break;
                            case "AGE6_23":
                                AgeRangeCb.SelectedIndex = 3;
                                break;
                            case "AGE9_14":
                                AgeRangeCb.SelectedIndex = 4;
                                break;
                            case "AGE13PLUS":
                                AgeRangeCb.SelectedIndex = 5;
                                break;
                            case "AGE14PLUS":
                                AgeRangeCb.SelectedIndex = 6;
                                break;
                        }

                        // Site_Furnishings tabs hide the system type and age range inputs; every
                        // other choice, including "None", shows them.
                        if (data.DesignTab != null && data.DesignTab.KCD_Data.ProductType == "Site_Furnishings")
                        {
                            SystemTypeStack.Visibility = Visibility.Collapsed;
                            AgeRangeStack.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            SystemTypeStack.Visibility = Visibility.Visible;
                            AgeRangeStack.Visibility = Visibility.Visible;
                        }

                    }
                }
                catch
                {
                }
            }
        }
    }
}
