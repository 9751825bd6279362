/*
 * Builds the "Poster Front/Back on White" tab, holding one PosterTab per entry in the main
 * window's PosterViewTabList, or one blank PosterTab when that list is empty. The constructor
 * first points the "DataStructures" provider at SearchInformation, then fills PosterTabControl and
 * selects index 1. Focusing the add tab appends another blank PosterTab.
 */
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    public partial class PosterFrontBackTab : TabItem
    {
        #region private properties
        private MainWindow _MainWindow = null;
        #endregion


        public PosterFrontBackTab(MainWindow mw)
        {
            InitializeComponent();

            this._MainWindow = mw;
            this.Header = "Poster Front/Back on White";

            // A failure to find or cast the provider resource is ignored.
            try
            {
                var DataProvider = this.FindResource("DataStructures") as System.Windows.Data.ObjectDataProvider;
                DataProvider.ObjectInstance = PlayDesigner.Data_Structures.SearchInformation.Instance;
            }
            catch { }


            if (_MainWindow.PosterViewTabList.Count > 0)
            {
                int ISX_Tab_Count = 1;
                // Tabs are labeled "Tab 1", "Tab 2"… in list order, each tagged
                // "PosterFrontBackTab".
                foreach (PrintedView3DInformation data in _MainWindow.PosterViewTabList)
                {
                    TabItem ptab = new PosterTab(_MainWindow, data, string.Format("Tab {0}", ISX_Tab_Count));
                    ptab.Tag = "PosterFrontBackTab";
                    PosterTabControl.Items.Add(ptab);
                    
                    ISX_Tab_Count++;
                }
            }
            else
            {
                // With one existing item, lastIndex is 0, giving "Tab 1".
                int lastIndex = PosterTabControl.Items.Count - 1;
                TabItem tab = new PosterTab(_MainWindow, string.Format("Tab {0}", lastIndex + 1));
                tab.Tag = "PosterFrontBackTab";
                PosterTabControl.Items.Add(tab);
            }

            PosterTabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// Adds a blank PosterTab numbered by the current item count and selects it. With two
        /// items, "Tab 2" goes to index 2, which is then selected.
        /// </summary>
        private void AddTab_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TabItem)
            {
                TabItem ti = sender as TabItem;
                int lastIndex = PosterTabControl.Items.Count - 1;
                TabItem tab = new PosterTab(_MainWindow, string.Format("Tab {0}", lastIndex + 1));
                tab.Tag = "PosterFrontBackTab";
                PosterTabControl.Items.Add(tab);
                PosterTabControl.SelectedIndex = lastIndex + 1;
            }
        }
    }
}
