/*
 * Builds a "3D Views" tab that shows each supplied 3D view image in its own inner tab. The
 * constructor points the "DataStructures" data provider at the shared SearchInformation instance.
 * It then appends one inner tab per view entry and selects the item at index 1.
 */
using PlayDesigner.Data_Structures;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlayDesigner.UI
{
    public partial class Output3DImagesTab : TabItem
    {
        public Output3DImagesTab(MainWindow mw, List<PrintedView3DInformation> printedView3DInfo)
        {
            InitializeComponent();
            _MainWindow = mw;
            _PrintedView3DInfo = printedView3DInfo;
            Header = "3D Views";
            try
            {
                // If the resource lookup or the cast fails, the exception is discarded and the tab
                // is still built.
                ObjectDataProvider odp = (ObjectDataProvider)FindResource("DataStructures");
                odp.ObjectInstance = SearchInformation.Instance;
            }
            catch
            {
            }
            if (_PrintedView3DInfo.Count > 0)
            {
                // Tabs are appended in list order after any items already present in
                // ViewTabControl, each titled by the view's Title.
                foreach (PrintedView3DInformation view3DInfo in _PrintedView3DInfo)
                {
                    TabItem tabItem = new TabItem()
                    {
                        BorderThickness = new Thickness(0),
                        Header = view3DInfo.Title,
                    };
                    // The tag marks these items as 3D view tabs, separate from any items declared
                    // elsewhere.
                    tabItem.Tag = "View3DTab";
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image()
                    {
                        Source = view3DInfo.PartImage
                    };
                    tabItem.Content = image;
                    ViewTabControl.Items.Add(tabItem);
                }
            }
            // Index 1 is the second item in the control, counting any items already there before
            // the view tabs were added.
            ViewTabControl.SelectedIndex = 1;
        }

        private MainWindow _MainWindow = null;
        private List<PrintedView3DInformation> _PrintedView3DInfo = null;
    }
}
