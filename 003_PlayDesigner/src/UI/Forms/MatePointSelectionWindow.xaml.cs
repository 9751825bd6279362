/*
 * Lets the user pick a component to drop at a mate point of an existing Component2D on a design
 * tab. On construction it fills the family list with families that contain components mating with
 * decks. It finds them by scanning library tree items and caches the hits in
 * PDU.Instance.ComponentsThatMateWithDecks. Choosing a family lists that family's cached
 * components sorted by name. Choosing a component loads it from the library, snaps it to the
 * insert position, adds it to the design panel and passes it to DesignTabFunctions.Canvas_Drop
 * before closing. Cancel is set when the target lacks a design tab or main window, or when the
 * cancel button is used.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ComponentData = PlayDesigner.Data_Structures.ComponentData;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for MatePointSelectionWindow.xaml
    /// </summary>
    public partial class MatePointSelectionWindow : Window
    {
        //References
        readonly Component2D _targetComponent;
        /// <summary>
        /// _matePoint is used here only for the window title; _globalPosition is where the chosen
        /// component is snapped.
        /// </summary>
        readonly MatePoint _matePoint;
        readonly System.Windows.Point _globalPosition;
        private MainWindow _MainWindow;

        //Variables
        private Dictionary<string, TreeViewItem> MasterTreeViewItems = new Dictionary<string, TreeViewItem>();
        /// <summary>
        /// GetFamilies replaces both dictionaries with the design tab's own dictionaries, so
        /// GetComponents reads the tab's family keys. Until GetFamilies runs, both are empty.
        /// </summary>
        private Dictionary<string, TreeViewItem> ThemeTreeViewItems = new Dictionary<string, TreeViewItem>();

        /// <summary>
        /// Set to true by the cancel button and by a constructor that finds no design tab or main
        /// window. Set back to false after a successful insert.
        /// </summary>
        public bool Cancel { get => _Cancel; set => _Cancel = value; }
        private bool _Cancel = false;

        DesignTab dt;

        /// <summary>
        /// Constructor - requires a Component2D, a MatePoint and the global insert position
        /// </summary>
        public MatePointSelectionWindow(Component2D targetComponent, MatePoint matePoint, System.Windows.Point globalPosition)
        {
            this.InitializeComponent();
            _matePoint = matePoint;
            _globalPosition = globalPosition;
            // Shows the mate point's local coordinates and the global insert position, each to
            // three decimals. For example, a point at (1.5, 2) and a position at (10, 20) produce
            // "1.500, 2.000) [10.000, 20.000]" after the prefix.
            this.Title = $"Insert at {matePoint.Point.X:F3}, {matePoint.Point.Y:F3}) [{globalPosition.X:F3}, {globalPosition.Y:F3}]";
            _targetComponent = targetComponent;
            // The family list needs the design tab's tree dictionaries and library path. Without
            // the full chain from component to main window, the window marks itself cancelled and
            // closes straight from the constructor.
            if (targetComponent != null && targetComponent.DesignTab != null && targetComponent.DesignTab.MainWindow != null)
            {
                dt = targetComponent.DesignTab;
                _MainWindow = dt.MainWindow;
                FamilyComboBox.ItemsSource = GetFamilies(true);
            }
            else
            {
                Cancel = true;
                this.Close();
            }
        }

        /// <summary>
        /// Both branches scan library tree items per family. A child is kept when its ComponentData
        /// names "Decks" in MatesWith and its file loads as a Component2D with exactly one mate
        /// point. Kept components are added to the family's list in
        /// PDU.Instance.ComponentsThatMateWithDecks without duplicates. A family is returned only
        /// once it has an entry there, and the result is sorted with the default string order.
        /// </summary>
        private List<string> GetFamilies(in bool UseTreeViewData)
        {
            if (UseTreeViewData)
            {
                MasterTreeViewItems = dt.MasterTreeViewItems;
                ThemeTreeViewItems = dt.ThemeTreeViewItems;
                // Union drops names present in both the master and theme dictionaries, so each
                // family is checked once.
                var familynames = MasterTreeViewItems.Keys.Union(ThemeTreeViewItems.Keys);

                var ftt = familynames.ToList();
                List<string> f = new List<string>();
                foreach (string fn in ftt)
                {
                    // A family already in the cache is returned without loading any component
                    // files. A family with no cache entry is scanned again on every call.
                    if (PDU.Instance.ComponentsThatMateWithDecks.ContainsKey(fn))
                    {
                        if(!f.Contains(fn)) f.Add(fn);
                        continue;
                    }
                    TreeViewItem tvis = dt.PopulateLibraryTreeItem(fn);
                    if (tvis != null && tvis.Items.Count > 0)
                    {
                        foreach (object item in tvis.Items)
                        {
                            if (item is TreeViewItem tvi && tvi.Tag is ComponentData cd)
                            {
                                if (cd.MatesWith != null)
                                {
                                    if (cd.MatesWith.Keys.Contains("Decks"))
                                    {
                                        Component2D c2d = Utilities.Utilities.LoadComponent2D(cd.FileName, dt.LibraryPath);
                                        // Components with zero or several mate points are skipped,
                                        // as is a file whose load returns null.
                                        if (c2d != null && c2d.MatePoints.Count == 1)
                                        {
                                            if (!PDU.Instance.ComponentsThatMateWithDecks.ContainsKey(fn))
                                            {
                                                PDU.Instance.ComponentsThatMateWithDecks.Add(fn, new List<ComponentData> { cd });
                                            }
                                            else
                                            {
                                                if (!PDU.Instance.ComponentsThatMateWithDecks[fn].Contains(cd))
                                                {
                                                    PDU.Instance.ComponentsThatMateWithDecks[fn].Add(cd);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (PDU.Instance.ComponentsThatMateWithDecks.ContainsKey(fn))
                        {
                            if (!f.Contains(fn)) f.Add(fn);
                        }
                    }
                }

                IOrderedEnumerable<string> ioef = f.OrderBy(fn => fn);
                return ioef.ToList();
            }
            else
            {
                List<string> f = new List<string>();
                // This branch takes family names from ComponentDataDictionary.Instance instead of
                // the tree dictionaries, and it scans every family without checking the cache
                // first.
                foreach (string fn in ComponentDataDictionary.Instance.FamilyNames)
                {
                    TreeViewItem tvis = dt.PopulateLibraryTreeItem(fn);
                    if(tvis != null && tvis.Items.Count > 0)
                    {
                        foreach (object item in tvis.Items)
                        {
                            if (item is TreeViewItem tvi && tvi.Tag is ComponentData cd)
                            {
                                if (cd.MatesWith != null)
                                {
                                    if (cd.MatesWith.Keys.Contains("Decks"))
                                    {
                                        Component2D c2d = Utilities.Utilities.LoadComponent2D(cd.FileName, dt.LibraryPath);
                                        if (c2d != null && c2d.MatePoints.Count == 1)
                                        {
                                            if (!PDU.Instance.ComponentsThatMateWithDecks.ContainsKey(fn))
                                            {
                                                PDU.Instance.ComponentsThatMateWithDecks.Add(fn, new List<ComponentData> { cd });
                                            }
                                            else
                                            {
                                                if (!PDU.Instance.ComponentsThatMateWithDecks[fn].Contains(cd))
                                                {
                                                    PDU.Instance.ComponentsThatMateWithDecks[fn].Add(cd);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (PDU.Instance.ComponentsThatMateWithDecks.ContainsKey(fn))
                        {
                            if (!f.Contains(fn)) f.Add(fn);
                        }
                    }
                }

                IOrderedEnumerable<string> ioef = f.OrderBy(fn => fn);

                return ioef.ToList();
            }
        }

        /// <summary>
        /// With tree data, returns only the cached deck-mating components, ordered by Name. If the
        /// family is missing from both MasterTreeViewItems and ThemeTreeViewItems, or from the cache,
        /// the list is empty. SystemType and GetObsolete are
        /// used only in the other branch.
        /// </summary>
        private List<ComponentData> GetComponents(in string family, in string SystemType, in bool UseTreeViewData, in bool GetObsolete)
        {
            List<ComponentData> components = new List<ComponentData>();
            if (UseTreeViewData)
            {
                // The cache is filled by GetFamilies, which the constructor runs while filling
                // FamilyComboBox. Every family offered in that combo box therefore already has its
                // cache entry.
                if (MasterTreeViewItems.ContainsKey(family) || ThemeTreeViewItems.ContainsKey(family))
                {
                    if(PDU.Instance.ComponentsThatMateWithDecks.ContainsKey(family))
                    {
                        List<ComponentData> lcd = PDU.Instance.ComponentsThatMateWithDecks[family];
                        var ordered = lcd.OrderBy(comp => comp.Name);
                        return ordered.ToList();
                    }
                }
            return new List<ComponentData>();
            }
            else return ComponentDataDictionary.Instance.GetComponentsForFamilyandSystemType(family, SystemType, GetObsolete);
        }

        private void FamilyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each family change rebuilds the component list: one ComboBoxItem per component,
            // showing its Name and carrying the ComponentData in Tag for the insert handler.
            if (FamilyComboBox.SelectedItem is string family)
            {
                ComponentLabel.Visibility = Visibility.Visible;
                ComponentComboBox.Visibility = Visibility.Visible;

                string systemtype = _targetComponent.DesignTab.KCD_Data.SystemType;
                ComponentComboBox.Items.Clear();
                List<ComponentData> acceptablecomponents = GetComponents(family, systemtype, true, false);

                foreach (ComponentData cd in acceptablecomponents)
                {
                    ComboBoxItem cbi = new ComboBoxItem()
                    {
                        Content = cd.Name,
                        Tag = cd
                    };

                    ComponentComboBox.Items.Add(cbi);
                }
                // No component is preselected, so nothing is inserted until the user picks one,
                // and picking inserts immediately. Clearing the items can raise
                // ComponentComboBox_SelectionChanged with no selected item, and that handler
                // ignores it.
                ComponentComboBox.SelectedIndex = -1;
            }
            else
            {
                // Any selection that is not a family string hides the component picker.
                ComponentLabel.Visibility = Visibility.Hidden;
                ComponentComboBox.Visibility = Visibility.Hidden;
                ComponentComboBox.ItemsSource = null;
            }
        }

        private void ComponentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loads a new Component2D from the component's file in the tab's library path. If
            // loading returns null, the window stays open and the user can pick again.
            if (ComponentComboBox.SelectedItem is ComboBoxItem cbi)
            {
                DesignTab dt = _targetComponent.DesignTab;
                if (cbi.Tag is ComponentData cd)
                {
                    Component2D returnedComponent2D = Utilities.Utilities.LoadComponent2D(cd.FileName, dt.LibraryPath);
                    if (returnedComponent2D != null)
                    {
                        // The design tab is assigned before snapping, positioning uses
                        // _globalPosition, and the component is already a child of the design
                        // panel when Canvas_Drop runs.
                        returnedComponent2D.DesignTab = _targetComponent.DesignTab;
                        dt.DesignPanel.SetComponentsPositionWithSnapping(returnedComponent2D, _globalPosition);
                        dt.DesignPanel.Children.Add(returnedComponent2D);
                        DesignTabFunctions.Canvas_Drop(dt, returnedComponent2D);
                        this.Cancel = false;
                        this.Close();
                    }
                }

            }
        }

        private void InsertComponentAtMatePoint(in string componentName, in Component2D targetComponent, in MatePoint matePoint, in System.Windows.Point globalPosition)
        {
            System.Console.Beep();
        }

        /// <summary>
        /// Marks the window cancelled so the caller can tell that no component was inserted.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _Cancel = true;
            this.Close();
        }
    }
}
