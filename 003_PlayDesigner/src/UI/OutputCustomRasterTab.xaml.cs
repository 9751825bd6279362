/*
 * Builds a "Custom Raster Page" tab holding a set of CustomViewTab pages plus one extra item in
 * CustomViewsTabControl. Giving that extra item focus adds a new page. At construction it creates
 * one page per entry in the main window's CustomViewTabList. If that list is empty, it starts with
 * a single blank page instead. Page names follow the pattern "Tab n".
 */
using PlayDesigner.Data_Structures;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlayDesigner.UI
{
    public partial class OutputCustomRasterTab : TabItem
    {
        private MainWindow _MainWindow = null;

        public OutputCustomRasterTab(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            Header = "Custom Raster Page";
            try
            {
                ObjectDataProvider odp = (ObjectDataProvider)FindResource("DataStructures");
                odp.ObjectInstance = SearchInformation.Instance;
            }
            catch
            {
            }
            if (_MainWindow.CustomViewTabList.Count > 0)
            {
                // Saved views are numbered from 1 in list order, so three entries become "Tab 1",
                // "Tab 2" and "Tab 3".
                int count = 1;
                foreach (PrintedView3DInformation view3DInfo in _MainWindow.CustomViewTabList)
                {
                    TabItem tabItem = new CustomViewTab(_MainWindow, view3DInfo, string.Format("Tab {0}", count));
                    tabItem.Tag = "CustomViewTab";
                    CustomViewsTabControl.Items.Add(tabItem);
                    count++;
                }
            }
            else
            {
                // The count excludes one existing item from numbering; with one item already
                // present, numTabs is 0 and the first page is named "Tab 1".
                int numTabs = CustomViewsTabControl.Items.Count - 1;
                TabItem tabItem = new CustomViewTab(_MainWindow, string.Format("Tab {0}", numTabs + 1));
                tabItem.Tag = "CustomViewTab";
                CustomViewsTabControl.Items.Add(tabItem);
            }
            // Selects the second item in the control, counting the item that was already present.
            CustomViewsTabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// Runs when any TabItem gets focus. It appends a blank page numbered after the existing
        /// pages and selects it. For example, with three items present, numTabs is 2, so "Tab 3" is
        /// added at index 3 and selected.
        /// </summary>
        private void AddTab_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TabItem)
            {
                int numTabs = CustomViewsTabControl.Items.Count - 1;
                TabItem tabItem = new CustomViewTab(_MainWindow, string.Format("Tab {0}", numTabs + 1));
                tabItem.Tag = "CustomViewTab";
                CustomViewsTabControl.Items.Add(tabItem);
                CustomViewsTabControl.SelectedIndex = numTabs + 1;
            }
        }
    }
}
