/*
 * Builds the "Elevation Renders" tab, which holds one ElevationTab per stored elevation view, or a
 * single blank one when none are stored. The constructor links the main window's data provider,
 * clears the main window's ElevationTabDictionary and, only when processTabs is true and the main
 * window's Elevations is null, fills ElevationTabControl from TempElevationTabDictionary. Before
 * any tab is created, each stored view is linked to its DesignTab. Later handlers add blank tabs
 * on focus and delete tabs after confirmation.
 */
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    public partial class ElevationsTab : TabItem
    {
        #region private properties
        /// <summary>
        /// Owning window; supplies the elevation dictionaries, the main tab control and the
        /// constructor arguments for child tabs.
        /// </summary>
        private MainWindow _MainWindow = null;
        #endregion


        public ElevationsTab(MainWindow mw, bool processTabs)
        {
            InitializeComponent();

            this._MainWindow = mw;
            this.Header = "Elevation Renders";

            // Points the XAML "DataStructures" provider at the shared SearchInformation instance;
            // any exception while finding or casting the resource is swallowed and construction
            // continues.
            try
            {
                var DataProvider = this.FindResource("DataStructures") as System.Windows.Data.ObjectDataProvider;
                DataProvider.ObjectInstance = PlayDesigner.Data_Structures.SearchInformation.Instance;
            }
            catch { }

            _MainWindow.ElevationTabDictionary.Clear();

            if(processTabs && _MainWindow.Elevations == null)
            {
                if(_MainWindow.TempElevationTabDictionary.Count > 0)
                {
                    // One-based label counter shared by the closure below, so successive tabs read
                    // "Tab 1", "Tab 2" and so on.
                    int ISX_Tab_Count = 1;

                    List<ElevationViewInformation> etd_list = _MainWindow.TempElevationTabDictionary.Values.ToList();

                    // First pass: a view that has no DesignTab but does have a structure number
                    // takes the first DesignTab in the main tab control with the same
                    // StructureNumber. Views with no match keep a null link. This must finish
                    // before the second pass creates the ElevationTabs.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach(ElevationViewInformation etd in etd_list)
                        {
                            if (etd.AssociatedDesignTab == null && etd.StructureNumber != string.Empty)
                            {
                                foreach (object item in _MainWindow.tabControl.Items)
                                {
                                    if (item is DesignTab && (item as DesignTab).KCD_Data.StructureNumber == etd.StructureNumber)
                                    {
                                        etd.AssociatedDesignTab = item as DesignTab;
                                        break;
                                    }

                                }
                            }
                        }
                    }));

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (ElevationViewInformation data in etd_list)
                        {
                            // Each view gets an ElevationTab that is laid out and loaded before it
                            // is added to the control.
                            ElevationTab etab = new ElevationTab(_MainWindow, data, string.Format("Tab {0}", ISX_Tab_Count), true);
                            etab.Tag = "ElevationsTab";

                            etab.UpdateLayout();
                            etab.LoadAction();

                            ElevationTabControl.Items.Add(etab);
                            ElevationTabControl.UpdateLayout();
                            ElevationTabControl.UpdateLayout();

                            // Views holding exactly four images have their header's first
                            // TextBlock forced to "Elevations (4)", provided the header is a
                            // StackPanel of that shape.
                            if (data.ElevationImages.Count == 4)
                            {
                                if(etab.Header is StackPanel && (etab.Header as StackPanel).Children[0] is TextBlock && ((etab.Header as StackPanel).Children[0] as TextBlock).Text != "Elevations (4)")
                                    ((etab.Header as StackPanel).Children[0] as TextBlock).Text = "Elevations (4)";
                            }
                            
                            Console.WriteLine("Elevation Tab {0} Created...", ISX_Tab_Count);
                            ISX_Tab_Count++;
                        }
                        }));
                }
                else
                {
                    // With nothing stored, one blank tab is added, named from the current item
                    // count: with one existing item, lastIndex is 0 and the tab is "Tab 1".
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        int lastIndex = ElevationTabControl.Items.Count - 1;
                        TabItem tab = new ElevationTab(_MainWindow, string.Format("Tab {0}", lastIndex + 1), true);
                        tab.Tag = "ElevationsTab";
                        ElevationTabControl.Items.Add(tab);
                    }));
                }
               

                // Selects index 1 whichever branch ran.
                ElevationTabControl.SelectedIndex = 1;
            }
           
        }

        /// <summary>
        /// The clicked button's Tag carries the ElevationTab to delete. After a Yes answer, the
        /// tab's ID entry leaves ElevationTabDictionary if present, and the tab leaves the control.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is ElevationTab)
            {
                MessageBoxResult result = MessageBox.Show(string.Format("Delete this Elevation Tab?"), "Delete Elevation Tab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    ElevationTab etab = (sender as Button).Tag as ElevationTab;

                    if (_MainWindow.ElevationTabDictionary.ContainsKey(etab.ElevationInfo.ID))
                        _MainWindow.ElevationTabDictionary.Remove(etab.ElevationInfo.ID);

                    ElevationTabControl.Items.Remove(etab);
                }
            }
        }

        /// <summary>
        /// Focusing the sender adds a blank tab named after the current count and selects it. With
        /// three items, lastIndex is 2, "Tab 3" is added at index 3 and index 3 is selected.
        /// </summary>
        private void AddTab_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TabItem)
            {
                TabItem ti = sender as TabItem;
                int lastIndex = ElevationTabControl.Items.Count - 1;
                TabItem tab = new ElevationTab(_MainWindow, string.Format("Tab {0}", lastIndex + 1), true);
                tab.Tag = "ElevationsTab";
                ElevationTabControl.Items.Add(tab);
                ElevationTabControl.SelectedIndex = lastIndex + 1;
            }
        }

        private void ElevationTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }
    }
}
