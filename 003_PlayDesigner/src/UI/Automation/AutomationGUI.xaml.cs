/*
 * Lets the user decide how many of a design's unmated mate points should get climbers, plastic
 * slides, metal slides and elevated panels, with optional transfer station, roofs and canopies,
 * and leaves the chosen catalog entries in public properties for the caller. The constructor
 * builds ReqHeights from the deck heights on the design panel and counts the unmated points at
 * each height. It then loads one catalog per family, keyed by preferred design height. Slider
 * changes run EvaluateComponentSpread, which deals the unmated points out one at a time to the
 * active categories and shows the counts in the EV text boxes. Random picks, the
 * CompSelectionWindow dialog or whole catalogs fill the Selected* dictionaries, and
 * AutomateBtn_Click sets CanAutomate and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PlayDesigner.Data_Structures;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using PlayDesigner.Utilities;
using SQLTables;

namespace PlayDesigner.UI.Automation
{
    /// <summary>
    /// Interaction logic for AutomationGUI.xaml
    /// </summary>
    public partial class AutomationGUI : Window
    {
        #region Declarations
        /// <summary>
        /// Climbers chosen for automation, keyed by design height. The whole dictionary is
        /// replaced, not merged, by random selection, by the selection dialog or by the full
        /// climber catalog in AutomateBtn_Click.
        /// </summary>
        public Dictionary<int, List<ComponentData>> SelectedClimbers
        {
            get { return _SelectedClimbers; }
            set { _SelectedClimbers = value; }
        }
        public Dictionary<int, List<ComponentData>> SelectedSlidesPlastic
        {
            get { return _SelectedSlidesPlastic; }
            set { _SelectedSlidesPlastic = value; }
        }
        public Dictionary<int, List<ComponentData>> SelectedSlidesMetal
        {
            get { return _SelectedSlidesMetal; }
            set { _SelectedSlidesMetal = value; }
        }
        public Dictionary<int, List<ComponentData>> SelectedPanelsElevated
        {
            get { return _SelectedPanelsElevated; }
            set { _SelectedPanelsElevated = value; }
        }
        public Dictionary<int, List<ComponentData>> SelectedRoofsPlastic
        {
            get { return _SelectedRoofsPlastic; }
            set { _SelectedRoofsPlastic = value; }
        }
        public Dictionary<int, List<ComponentData>> SelectedRoofsMetal
        {
            get { return _SelectedRoofsMetal; }
            set { _SelectedRoofsMetal = value; }
        }
        public Dictionary<int, List<ComponentData>> SelectedShadeCanopies
        {
            get { return _SelectedShadeCanopies; }
            set { _SelectedShadeCanopies = value; }
        }
        /// <summary>
        /// Unlike the Selected* properties, this exposes the transfer station catalog field itself.
        /// AutomateBtn_Click overwrites that field with the random pick, or clears it when the
        /// switch is off, so after closing it holds the choice rather than the catalog.
        /// </summary>
        public Dictionary<int, List<ComponentData>> TransferStationDictionary
        {
            get { return _TransferStationDictionary; }
            set { _TransferStationDictionary = value; }
        }
        public Dictionary<int, List<ComponentData>> SelectedComponents
        {
            get { return _SelectedComponents; }
            set { _SelectedComponents = value; }
        }
        /// <summary>
        /// Per-category counts from the last EvaluateComponentSpread run. The roof and canopy
        /// entries are created at zero and never incremented there. The dictionary is passed to
        /// CompSelectionWindow.
        /// </summary>
        public Dictionary<string, double> SliderCounts
        {
            get { return _SliderCounts; }
            set { _SliderCounts = value; }
        }
        /// <summary>
        /// Keys are the design heights of the "Decks" components on the design panel. Values are
        /// the number of unmated points whose parent sits at that height, so a deck height can have
        /// a count of zero.
        /// </summary>
        public Dictionary<int, int> ReqHeights
        {
            get { return _ReqHeights; }
            set { _ReqHeights = value; }
        }
        /// <summary>
        /// Set by AutomateBtn_Click just before the window closes, so the caller should read it
        /// after the dialog returns.
        /// </summary>
        public bool CanAutomate
        {
            get { return _CanAutomate; }
            set { _CanAutomate = value; }
        }

        /// <summary>
        /// Catalogs filled by InitializeComponentData, keyed by the preferred design height for the
        /// project age range. Components with no usable height go under key -1, except transfer
        /// stations, which are dropped instead.
        /// </summary>
        Dictionary<int, List<ComponentData>> _ClimbersDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedClimbers = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SlidesPlasticDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedSlidesPlastic = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SlidesMetalDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedSlidesMetal = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _PanelsElevatedDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedPanelsElevated = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _RoofsPlasticDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedRoofsPlastic = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _RoofsMetalDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedRoofsMetal = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _ShadeCanopiesDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedShadeCanopies = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _TransferStationDictionary = new Dictionary<int, List<ComponentData>>();
        Dictionary<int, List<ComponentData>> _SelectedComponents = new Dictionary<int, List<ComponentData>>();
        Dictionary<string, double> _SliderCounts = new Dictionary<string, double>();
        Dictionary<int, int> _ReqHeights = new Dictionary<int, int>();
        bool _CanAutomate = false;
        /// <summary>
        /// The caller's list. Its count is the number of slots that EvaluateComponentSpread shares
        /// out among the categories.
        /// </summary>
        List<MatePoint> _UnMatedPoints = new List<MatePoint>();
        DesignTab _DesignTab = null;
        PanelControl2D _DesignPanel = null;
        /// <summary>
        /// Read by AutomateBtn_Click to choose the transfer station height; when it is null, the
        /// first ReqHeights key is used.
        /// </summary>
        Component2D _Component2D = null;
        /// <summary>
        /// Set from CompSelectionWindow's Ok result. When true, AutomateBtn_Click keeps the
        /// dialog's picks instead of substituting whole catalogs.
        /// </summary>
        bool _ManuallySelected = false;

        #endregion
        #region Constructor
        /// <summary>
        /// The order matters: ReqHeights must be filled before the catalogs load and the counts
        /// show, because later random picks and the selection dialog filter on its keys.
        /// </summary>
        public AutomationGUI(DesignTab dt, List<MatePoint> unMatedPoints)
        {
            InitializeComponent();
            _DesignTab = dt;
            _DesignPanel = _DesignTab.DesignPanel;
            _UnMatedPoints = unMatedPoints;
            // ReqHeights starts as an empty new dictionary, so clearing it here only matters if it
            // was already filled.
            ReqHeights.Clear();
            // The first pass registers every deck height with a count of 0. Only these heights can
            // then collect counts in the second pass.
            foreach (UIElement u in dt.DesignPanel.Children)
            {
                if (u is Component2D && (u as Component2D).Family == "Decks")
                {
                    var c = u as Component2D;
                    if (c != null)
                    {
                        if (!ReqHeights.ContainsKey(c.DesignHeight))
                            ReqHeights.Add(c.DesignHeight, 0);
                    }
                }
            }
            // An unmated point adds to its parent's height only if that height is already a deck
            // height. Points with no parent, a height of 0, or a height not found on any deck are
            // left out of ReqHeights.
            foreach (MatePoint m in unMatedPoints)
            {
                int h = 0;
                if (m.Parent != null && m.Parent != null)
                    h = m.Parent.DesignHeight;
                if (h!= 0)
                {
                    if (ReqHeights.ContainsKey(h))
                        ReqHeights[h] += 1;
                }
            }
            // Loads the component families from XML and the project standard from the database
            // into the catalog dictionaries.
            InitializeComponentData(dt);
            ProcessComponentCounts();


            // These assignments run before Window_ContentRendered attaches the code-side
            // Checked/Unchecked handlers, so they do not trigger the roof exclusivity logic.
            RoofsPlasticSwitch.IsChecked = false;
            RoofsMetalSwitch.IsChecked = false;
            CanopiesSwitch.IsChecked = false;


        }

        /// <summary>
        /// The switch handlers are attached here, after first render, so that setting initial
        /// switch states in the constructor cannot run them.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            RoofsPlasticSwitch.Checked += RoofsPlasticSwitch_Checked;
            RoofsPlasticSwitch.Unchecked += RoofsPlasticSwitch_Checked;
            RoofsMetalSwitch.Checked += RoofsMetalSwitch_Checked;
            RoofsMetalSwitch.Unchecked += RoofsMetalSwitch_Checked;
            TransferStationSwitch.Checked += TransferStationSwitch_Checked;
            TransferStationSwitch.Unchecked += TransferStationSwitch_Checked;
        }

        
        #endregion
        #region Events
        /// <summary>
        /// One unmated point is kept back for the transfer station while the switch is on. For
        /// example, 6 unmated points show as 5. With no unmated points, the text is left as it was.
        /// </summary>
        private void TransferStationSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (TransferStationSwitch.IsChecked.GetValueOrDefault())
            {
                if (_UnMatedPoints.Count > 0)
                {
                    TotalMatesTb.Text = (_UnMatedPoints.Count - 1).ToString();
                }
            }
            else
                TotalMatesTb.Text = _UnMatedPoints.Count.ToString();
        }

        
        /// <summary>
        /// Nothing is cleared unless the user answers Yes. The Selected* dictionaries can be the
        /// same objects as the catalogs after AutomateBtn_Click assigns them, so clearing one also
        /// empties the other.
        /// </summary>
        void ClearSelectedComponents()
        {
            if (MessageBox.Show("Clear Selected Components?", "Clear Selected Components", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                _SelectedClimbers.Clear();
                _SelectedSlidesPlastic.Clear();
                _SelectedSlidesMetal.Clear();
                _SelectedPanelsElevated.Clear();
                _SelectedRoofsPlastic.Clear();
                _SelectedRoofsMetal.Clear();
                _SelectedShadeCanopies.Clear();
                SelectedComponents.Clear();
            }
        }

        #endregion

        #region Component

        /// <summary>
        /// Shows the full unmated count; TransferStationSwitch_Checked and EvaluateComponentSpread
        /// later subtract the reserved transfer station slot.
        /// </summary>
        void ProcessComponentCounts()
        {
            TotalMatesTb.Text = _UnMatedPoints.Count.ToString();
        }

        /// <summary>
        /// Each region reads one family into the shared ComponentDataDictionary singleton and then
        /// filters it. All filters require the family name and the system type (or "ALL") to match,
        /// ignoring case, and exclude entries whose Obsolete value is "YES".
        /// </summary>
        void InitializeComponentData(DesignTab dt)
        {
            string FamilyName = "Access Components";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            // These defaults are replaced by any database list type whose name contains "ASTM" or
            // "CSA". When several match, the last one in the list wins.
            string astm = "ASTM F1487-21";
            string csa = "CSA-Z614-20";
            var listTypes = SQL_Quavivan.GetAllListTypesFromDatabase("ProjectStandard");
            
            foreach (ListType lt in listTypes)
            {
                if (lt.Type.Contains("ASTM")) astm = lt.Type;
                if (lt.Type.Contains("CSA")) csa = lt.Type;
            }
            // ASTMUseZone chooses the ASTM standard string, otherwise the CSA one. Only the
            // transfer station query filters on it.
            var compstd = ProjectProperties.Instance.ASTMUseZone ? astm : csa;

            #region Transfer Stations

            // The singleton holds every family read so far, so the family test is what narrows the
            // query. Transfer stations are matched by name and standard, not by the
            // age-appropriate table that the other families use.
            var query = from compData in ComponentDataDictionary.Instance.Values
                        where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                        compData.Name.ToUpper().Contains("TRANSFER STATION") &&
                        compData.CompStd.ToUpper().Contains(compstd) &&
                        compData.Obsolete.ToUpper() != "YES" &&
                        (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                        select compData;

            TransferStationDictionary.Clear();
            foreach (ComponentData compData in query.ToList())
            {
                // The height is the preferred design height for the project age range. For Age5_12
                // projects that lack one, the Age2_5 height is used instead. Example: a component
                // with only Age2_5=48 in a 5–12 project is filed under 48.
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                // Components that still have no height (-1) are skipped, so every transfer station
                // key is a real height.
                if (h != -1 && !TransferStationDictionary.ContainsKey(h))
                    TransferStationDictionary.Add(h, new List<ComponentData> { compData });
                else
                    if (h != -1)
                    TransferStationDictionary[h].Add(compData);
            }
            #endregion
            #region Climbers
            FamilyName = "Climbers";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            // Climbers whose file name contains "Crawl-Netix" are left out here, and
            // GetRandomComponentsFromList also rejects them.
            var query3 = from compData in ComponentDataDictionary.Instance.Values
                         where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                         !(compData.FileName.Contains("Crawl-Netix")) &&
                         compData.AgeSettings.AgeAppropriateFor.ContainsKey(dt.KCD_Data.AgeRange) &&
                         compData.Obsolete.ToUpper() != "YES" &&
                         (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                         select compData;
            _ClimbersDictionary.Clear();
            foreach (ComponentData compData in query3.ToList())
            {
                // "Disc" climbers without allowed attachments are skipped before their height is
                // computed.
                if (compData.Name.Contains("Disc") && compData.AllowedAttachments.Count == 0)
                    continue;
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                // Unlike transfer stations, a climber with no height is still stored, under key
                // -1. Since ReqHeights keys come from deck heights, the -1 group is reached only
                // when a whole catalog is used.
                if (!_ClimbersDictionary.ContainsKey(h))
                    _ClimbersDictionary.Add(h, new List<ComponentData> { compData });
                else
                    _ClimbersDictionary[h].Add(compData);

            }

            #endregion
            #region Slides Plastic
            FamilyName = "Slides - Plastic";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            // Plastic slides whose file name contains "Triple_Twister" are excluded; otherwise
            // this follows the same filter as the families below.
            var query4 = from compData in ComponentDataDictionary.Instance.Values
                         where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                         !(compData.FileName.Contains("Triple_Twister")) &&
                         compData.AgeSettings.AgeAppropriateFor.ContainsKey(dt.KCD_Data.AgeRange) &&
                         compData.Obsolete.ToUpper() != "YES" &&
                         (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                         select compData;
            _SlidesPlasticDictionary.Clear();
            foreach (ComponentData compData in query4.ToList())
            {
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                if (!_SlidesPlasticDictionary.ContainsKey(h))
                    _SlidesPlasticDictionary.Add(h, new List<ComponentData> { compData });
                else
                    _SlidesPlasticDictionary[h].Add(compData);

            }

            #endregion
            #region Slides Metal
            FamilyName = "Slides - Metal";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            var query5 = from compData in ComponentDataDictionary.Instance.Values
                         where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                         compData.AgeSettings.AgeAppropriateFor.ContainsKey(dt.KCD_Data.AgeRange) &&
                         compData.Obsolete.ToUpper() != "YES" &&
                         (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                         select compData;
            _SlidesMetalDictionary.Clear();
            foreach (ComponentData compData in query5.ToList())
            {
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange =="Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                if (!_SlidesMetalDictionary.ContainsKey(h))
                    _SlidesMetalDictionary.Add(h, new List<ComponentData> { compData });
                else
                    _SlidesMetalDictionary[h].Add(compData);
            }

            #endregion
            #region Panels Elevated
            FamilyName = "Panels - Elevated";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            var query6 = from compData in ComponentDataDictionary.Instance.Values
                         where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                         compData.AgeSettings.AgeAppropriateFor.ContainsKey(dt.KCD_Data.AgeRange) &&
                         compData.Obsolete.ToUpper() != "YES" &&
                         (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                         select compData;
            _PanelsElevatedDictionary.Clear();
            foreach (ComponentData compData in query6.ToList())
            {
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                if (!_PanelsElevatedDictionary.ContainsKey(h))
                    _PanelsElevatedDictionary.Add(h, new List<ComponentData> { compData });
                else
                    _PanelsElevatedDictionary[h].Add(compData);
            }

            #endregion
            #region Extras

            #region RoofsPlastic
            FamilyName = "Roofs - Plastic";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            // The roof and canopy catalogs are loaded like the others but are not consulted by
            // GetRandomComponentsFromList. AutomateBtn_Click looks roofs up by fixed keys instead.
            var query7 = from compData in ComponentDataDictionary.Instance.Values
                         where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                         compData.AgeSettings.AgeAppropriateFor.ContainsKey(dt.KCD_Data.AgeRange) &&
                         compData.Obsolete.ToUpper() != "YES" &&
                         (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                         select compData;
            _RoofsPlasticDictionary.Clear();
            foreach (ComponentData compData in query7.ToList())
            {
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                if (!_RoofsPlasticDictionary.ContainsKey(h))
                    _RoofsPlasticDictionary.Add(h, new List<ComponentData> { compData });
                else
                    _RoofsPlasticDictionary[h].Add(compData);

            }

            #endregion
            #region RoofsMetal
            FamilyName = "Roofs - Metal";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            var query8 = from compData in ComponentDataDictionary.Instance.Values
                         where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                         compData.AgeSettings.AgeAppropriateFor.ContainsKey(dt.KCD_Data.AgeRange) &&
                         compData.Obsolete.ToUpper() != "YES" &&
                         (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                         select compData;
            _RoofsMetalDictionary.Clear();
            foreach (ComponentData compData in query8.ToList())
            {
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                if (!_RoofsMetalDictionary.ContainsKey(h))
                    _RoofsMetalDictionary.Add(h, new List<ComponentData> { compData });
                else
                    _RoofsMetalDictionary[h].Add(compData);

            }

            #endregion
            #region ShadeCanopies
            FamilyName = "Shade Canopies";
            ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);

            var query9 = from compData in ComponentDataDictionary.Instance.Values
                         where compData.Family.ToUpper() == FamilyName.ToUpper() &&
                         compData.AgeSettings.AgeAppropriateFor.ContainsKey(dt.KCD_Data.AgeRange) &&
                         compData.Obsolete.ToUpper() != "YES" &&
                         (compData.SystemType.ToUpper() == dt.KCD_Data.SystemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                         select compData;
            _ShadeCanopiesDictionary.Clear();
            foreach (ComponentData compData in query9.ToList())
            {
                int h = compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ?
                    compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange] : -1;
                if (h == -1 && _DesignTab.KCD_Data.AgeRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                    h = compData.AgeSettings.PrefDesignHeight["Age2_5"];
                if (!_ShadeCanopiesDictionary.ContainsKey(h))
                    _ShadeCanopiesDictionary.Add(h, new List<ComponentData> { compData });
                else
                    _ShadeCanopiesDictionary[h].Add(compData);

            }

            #endregion
            #endregion
        }

        /// <summary>
        /// Mirrors the four slider values into their text boxes when the sender is a tagged Slider.
        /// The spread is re-evaluated for any sender, so the EV boxes always follow the sliders.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            
            if (sender is Slider && (sender as Slider).Tag != null)
            {
                string t = (sender as Slider).Tag.ToString();
                double unmates = _UnMatedPoints.Count;
                double cl = ClimberSlider.Value;
                double sp = SlidesPlasticSlider.Value;
                double sm = SlidesMetalSlider.Value;
                double pe = PanelsElevatedSlider.Value;
                ClimbersTb.Text = "0";
                SlidesPlasticTb.Text = "0";
                SlidesMetalTb.Text = "0";
                PanelsElevatedTb.Text = "0";
                ClimbersTb.Text = cl.ToString();
                SlidesPlasticTb.Text = sp.ToString();
                PanelsElevatedTb.Text = pe.ToString();
                SlidesMetalTb.Text = sm.ToString();
            }

            EvaluateComponentSpread();
        }

        /// <summary>
        /// Builds a selection keyed by the required heights. For each ReqHeights key that the named
        /// catalog also has, it keeps that height's components in shuffled order after the
        /// eligibility test. Heights with no surviving component are missing from the result. An
        /// unrecognised listName leaves selectedList empty and returns an empty dictionary.
        /// </summary>
        Dictionary<int, List<ComponentData>> GetRandomComponentsFromList(int v, Dictionary<int, int> ReqHeights, string listName)
        {
            Dictionary<int, List<ComponentData>> rndList = new Dictionary<int, List<ComponentData>>();
            Dictionary<int, List<ComponentData>> selectedList = new Dictionary<int, List<ComponentData>>();
            Dictionary<int, List<ComponentData>> componentsList = new Dictionary<int, List<ComponentData>>();
            switch (listName)
            {
                case "Climbers":
                    selectedList = _ClimbersDictionary;
                    break;
                case "Slides - Plastic":
                    selectedList = _SlidesPlasticDictionary;
                    break;
                case "Slides - Metal":
                    selectedList = _SlidesMetalDictionary;
                    break;
                case "Panels - Elevated":
                    selectedList = _PanelsElevatedDictionary;
                    break;
                case "Access Components":
                    selectedList = _TransferStationDictionary;
                    break;
            }
            List<int> h = new List<int>();
            // Each height's list is shuffled through Randomize, which copies the list, so the
            // catalog lists keep their order.
            if (selectedList.Count > 0)
            {
                Dictionary<int, List<ComponentData>> tempDict = new Dictionary<int, List<ComponentData>>();
                foreach(KeyValuePair<int, List<ComponentData>> listkvp in selectedList)
                {
                    if (!tempDict.ContainsKey(listkvp.Key))
                    {
                        tempDict.Add(listkvp.Key, Randomize(listkvp.Value));
                    }
                }
                // Only heights that appear both in ReqHeights and in the catalog produce entries.
                // Example: with ReqHeights {48, 60} and catalog keys {48, 72}, only 48 is kept.
                foreach (KeyValuePair<int, int> kvp in ReqHeights)
                {
                    if (tempDict.ContainsKey(kvp.Key))
                    {
                        foreach (ComponentData compData in tempDict[kvp.Key])
                        {
                            // A component is kept only if all three hold and its file name lacks
                            // "Crawl-Netix". First, it has no preferred height for the age range,
                            // or that height is a required height. Second, for Age2_5 or Age2_12
                            // projects, its Age2_5 height (if any) is a required height. Third, it
                            // is not described as "CSA" while ASTMUseZone is set.
                            if (!((!compData.AgeSettings.PrefDesignHeight.ContainsKey(_DesignTab.KCD_Data.AgeRange) ||
                                ReqHeights.Keys.Contains(compData.AgeSettings.PrefDesignHeight[_DesignTab.KCD_Data.AgeRange]))
                            && (!(_DesignTab.KCD_Data.AgeRange == "Age2_5" || _DesignTab.KCD_Data.AgeRange == "Age2_12") ||
                                !compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5") || ReqHeights.Keys.Contains(compData.AgeSettings.PrefDesignHeight["Age2_5"]))
                                && !(ProjectProperties.Instance.ASTMUseZone && compData.Description.Contains("CSA")))
                                || compData.FileName.Contains("Crawl-Netix"))
                            {
                                //grey out this component for this spot
                            }
                            else
                            {
                                
                                if (!componentsList.ContainsKey(kvp.Key))
                                    componentsList.Add(kvp.Key, new List<ComponentData> { compData });
                                else
                                {
                                        componentsList[kvp.Key].Add(compData);
                                }
                            }
                        }
                    }
                }
                // The filtered groups are copied into the returned dictionary under the same
                // height keys and in the same shuffled order.
                if (componentsList.Count > 0)
                {
                    foreach (KeyValuePair<int, List<ComponentData>> kvp in componentsList)
                    {
                        rndList.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            return rndList;
        }

        /// <summary>
        /// The type parameter is named ComponentData, which hides the class of that name inside
        /// this method, so it shuffles a list of any element type.
        /// </summary>
        public static List<ComponentData> Randomize<ComponentData>(List<ComponentData> list)
        {
            List<ComponentData> randomizedList = new List<ComponentData>();
            Random rnd = new Random();
            // Works on a copy, so the caller's list is not emptied by the RemoveAt calls below.
            list = new List<ComponentData>(list);
            while (list.Count > 0)
            {
                // Each pass moves one random remaining element to the end of the output. Every
                // element appears exactly once, and an empty input returns an empty list.
                int index = rnd.Next(0, list.Count); //pick a random item from the master list
                randomizedList.Add(list[index]); //place it at the end of the randomized list
                list.RemoveAt(index);
            }
            return randomizedList;
        }

        /// <summary>
        /// The button's Tag names the category. The spread is evaluated first so the EV text box
        /// holds the current count, and a count of zero or unparsable text leaves the existing
        /// selection alone.
        /// </summary>
        private void RandomSelectBtn_Click(object sender, RoutedEventArgs e)
        {

            EvaluateBtn_Click(null, null);
            if (sender is Button && (sender as Button).Tag != null)
            {
                string t = (sender as Button).Tag.ToString();
                // Nothing is selected when there are no unmated points. Tags other than the four
                // handled categories fall to the default branch and do nothing.
                if (_UnMatedPoints.Count > 0)
                {
                    switch (t)
                    {
                        case "Climbers":
                            int c;
                            int.TryParse(ClimbersEVTb.Text, out c);
                            if (c > 0)
                                _SelectedClimbers = GetRandomComponentsFromList(c, ReqHeights, t); 
                            break;
                        case "Slides - Plastic":
                            int sp;
                            int.TryParse(SlidesPlasticEVTb.Text, out sp);
                            if (sp > 0)
                                _SelectedSlidesPlastic = GetRandomComponentsFromList(sp, ReqHeights, t);
                            break;
                        case "Slides - Metal":
                            int sm;
                            int.TryParse(SlidesMetalEVTb.Text, out sm);
                            if (sm > 0)
                                _SelectedSlidesMetal = GetRandomComponentsFromList(sm, ReqHeights, t);
                            break;
                        case "Panels - Elevated":
                            int pe;
                            int.TryParse(PanelsElevatedEVTb.Text, out pe);
                            if (pe > 0)
                                _SelectedPanelsElevated = GetRandomComponentsFromList(pe, ReqHeights, t);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void ComponentListBtn_Click(object sender, RoutedEventArgs e)
        {
            
        }



        private void CanopiesSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (CanopiesSwitch.IsChecked.GetValueOrDefault())
            {

            }
            else if (CanopiesSwitch.IsChecked == false) //do this when unchecked
            {
                
            }
        }

        /// <summary>
        /// Plastic and metal roofs are mutually exclusive. Checking one unchecks the other, whose
        /// own handler then sees it unchecked and does nothing.
        /// </summary>
        private void RoofsPlasticSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (RoofsPlasticSwitch.IsChecked.GetValueOrDefault())
            {
                if (RoofsMetalSwitch.IsChecked.GetValueOrDefault())
                {
                    RoofsMetalSwitch.IsChecked = false;
                }
            }
        }

        private void RoofsMetalSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (RoofsMetalSwitch.IsChecked.GetValueOrDefault())
            {
                if (RoofsPlasticSwitch.IsChecked.GetValueOrDefault())
                {
                    RoofsPlasticSwitch.IsChecked = false;
                }
            }
        }

        private void EvaluateBtn_Click(object sender, RoutedEventArgs e)
        {
            EvaluateComponentSpread();
        }

        /// <summary>
        /// Deals the available slots one at a time, round robin, to every category whose slider is
        /// above zero. Higher sliders come earlier in each round, so they get the leftover slot
        /// when the count does not divide evenly. Slider size sets only the order, not the share.
        /// </summary>
        private void EvaluateComponentSpread()
        {
            double c = ClimberSlider.Value;
            double sp = SlidesPlasticSlider.Value;
            double sm = SlidesMetalSlider.Value;
            double pe = PanelsElevatedSlider.Value;
            Dictionary<string, double> sliders = new Dictionary<string, double>
            {
                { "Climbers", c },
                { "Slides - Plastic", sp },
                { "Panels - Elevated", pe },
                { "Slides - Metal", sm }
            };

            // One slot is held back for the transfer station when its switch is on and there is at
            // least one unmated point.
            double nums = _UnMatedPoints.Count;
            if (TransferStationSwitch.IsChecked.GetValueOrDefault())
            {
                if (_UnMatedPoints.Count > 0)
                {
                    nums = _UnMatedPoints.Count - 1;
                }
            }
            double avg = 0;
            double sum = 0;
            int i = 0;
            foreach (var kvp in sliders.Values)
            {
                i += 1;
                sum += kvp;
            }
            avg = sum / (double)i;
            #region logic 1
            double climbers = 0;
            double slidesplastic = 0;
            double panelselevated = 0;
            double slidesmetal = 0;
            double roofsplastic = 0;
            double roofsmetal = 0;
            double shadecanopies = 0;
            // Recreated on every call, so counts never carry over between evaluations.
            SliderCounts = new Dictionary<string, double>
                {
                    { "Climbers", climbers },
                    { "Slides - Plastic", slidesplastic },
                    { "Panels - Elevated", panelselevated },
                    { "Slides - Metal", slidesmetal },
                     { "Roofs - Plastic", roofsplastic },
                    { "Roofs - Metal", roofsmetal },
                    {"Shade Canopies", shadecanopies }
                };
            // OrderByDescending is deferred and stable, so it is re-run on each outer pass and
            // ties keep the dictionary's enumeration order.
            var desc = sliders.OrderByDescending(s => s.Value);

            // This guard keeps the while loop from spinning forever. With at least one positive
            // slider, every pass takes at least one slot while any remain.
            if (c > 0 || sp > 0 || pe > 0 || sm > 0)
            {
                #region mark3
                // Example: 5 slots with climbers 3, metal 2, plastic 1, panels 0. Round 1 gives
                // climbers, metal, plastic one each (2 left). Round 2 gives climbers and metal one
                // each, and plastic finds no slot left. Result: climbers 2, metal 2, plastic 1.
                while (nums > 0)
                {
                    foreach (var kvp in desc)
                    {
                        if (kvp.Value > 0)
                        {
                            switch (kvp.Key)
                            {
                                case "Climbers":
                                    
                                    // The check stops a category from being counted once the slots
                                    // are used up partway through a round.
                                    if ((nums - 1) >= 0)
                                    {
                                        nums -= 1;
                                        SliderCounts[kvp.Key] += 1;
                                    }
                                    break;
                                case "Slides - Plastic":
                                    if ((nums - 1) >= 0)
                                    {
                                        nums -= 1;
                                        SliderCounts[kvp.Key] += 1;
                                    }
                                    break;
                                case "Slides - Metal":
                                    if ((nums - 1) >= 0)
                                    {
                                        nums -= 1;
                                        SliderCounts[kvp.Key] += 1;
                                    }
                                    break;
                                case "Panels - Elevated":
                                    if ((nums - 1) >= 0)
                                    {
                                        nums -= 1;
                                        SliderCounts[kvp.Key] += 1;
                                    }
                                    break;
                            }
                        }
                    }
                }
                #endregion
            }

            // The EV text boxes are what RandomSelectBtn_Click, AutomateBtn_Click and
            // SelectCompBtn_Click read back as counts.
            ClimbersEVTb.Text = SliderCounts["Climbers"].ToString();
            SlidesPlasticEVTb.Text = SliderCounts["Slides - Plastic"].ToString();
            SlidesMetalEVTb.Text = SliderCounts["Slides - Metal"].ToString();
            PanelsElevatedEVTb.Text = SliderCounts["Panels - Elevated"].ToString();

            #endregion
        }

        /// <summary>
        /// Finalises the choice and closes the window. The counts are recomputed first so the EV
        /// boxes match the sliders, and the design panel's selection is cleared.
        /// </summary>
        private void AutomateBtn_Click(object sender, RoutedEventArgs e)
        {
            EvaluateComponentSpread();
            //clear existing
            _DesignPanel.ClearSelected();

            // Without a confirmed manual selection, each category with a non-zero count gets its
            // whole catalog dictionary, including any -1 height group. The same object is
            // assigned, not a copy.
            if (!_ManuallySelected)
            {
                int c;
                int.TryParse(ClimbersEVTb.Text, out c);
                if (c > 0)
                    _SelectedClimbers = _ClimbersDictionary;
                int sp;
                int.TryParse(SlidesPlasticEVTb.Text, out sp);
                if (sp > 0)
                    _SelectedSlidesPlastic = _SlidesPlasticDictionary;
                int sm;
                int.TryParse(SlidesMetalEVTb.Text, out sm);
                if (sm > 0)
                    _SelectedSlidesMetal = _SlidesMetalDictionary;
                int pe;
                int.TryParse(PanelsElevatedEVTb.Text, out pe);
                if (pe > 0)
                    _SelectedPanelsElevated = _PanelsElevatedDictionary;
                
            }
            // The transfer station pick is restricted to one height: the stored component's
            // height, or else the first key that ReqHeights enumerates. With the switch off, the
            // dictionary is emptied.
            if (TransferStationSwitch.IsChecked.GetValueOrDefault())
            {
                if (_Component2D != null)
                    _TransferStationDictionary = GetRandomComponentsFromList(1, new Dictionary<int, int> { { _Component2D.DesignHeight, 1 } }, "Access Components");
                else
                {
                    if (ReqHeights.Count > 0)
                    {
                        int min = ReqHeights.First().Key;
                        _TransferStationDictionary = GetRandomComponentsFromList(1, new Dictionary<int, int> { { min, 1 } }, "Access Components");
                    }
                }

            }
            else
                _TransferStationDictionary.Clear();
            // Roofs are fixed catalog entries chosen by system type and stored under key 0. System
            // types other than R5, RH5, R35 and RH3 add nothing.
            if (RoofsPlasticSwitch.IsChecked.GetValueOrDefault())
            {
                if (_DesignTab.KCD_Data.SystemType == "R5" || _DesignTab.KCD_Data.SystemType == "RH5")
                {
                    //r5
                    ComponentData cData = ComponentDataDictionary.Instance["S-1807-R5_Shingled_Square_Roof_R5_Rev-D_07-06-11"];
                    // Dictionary.Add throws ArgumentException if key 0 is already present in this
                    // dictionary.
                    _SelectedRoofsPlastic.Add(0, new List<ComponentData> { cData});
                }
                else if (_DesignTab.KCD_Data.SystemType == "R35" || _DesignTab.KCD_Data.SystemType == "RH3")
                {
                    //r35
                    ComponentData cData = ComponentDataDictionary.Instance["S-1807-R35_Square_Shingled_Roof_R35_Rev-G_07-06-11"];
                    _SelectedRoofsPlastic.Add(0, new List<ComponentData> { cData });
                }
            }
            if (RoofsMetalSwitch.IsChecked.GetValueOrDefault())
            {
                if (_DesignTab.KCD_Data.SystemType == "R5" || _DesignTab.KCD_Data.SystemType == "RH5")
                {
                    //r5
                    ComponentData cData = ComponentDataDictionary.Instance["S-1807-R5STL_Steel_Pyramid_Roof_R5_Rev-C_07-06-11"];
                    _SelectedRoofsMetal.Add(0, new List<ComponentData> { cData });
                }
                else if (_DesignTab.KCD_Data.SystemType == "R35" || _DesignTab.KCD_Data.SystemType == "RH3")
                {
                    //r35
                    ComponentData cData = ComponentDataDictionary.Instance["S-1807-R35STL_Steel_Pyramid_Roof_R35_Rev-A_07-06-11"];
                    _SelectedRoofsMetal.Add(0, new List<ComponentData> { cData });
                }
            }
            // CanAutomate is true when the transfer station switch is on, when any of climbers,
            // plastic slides, metal slides or elevated panels has a selection, or when a transfer station
            // candidate was found. Roofs are not part of this test, so a layout
            // with only roofs selected leaves CanAutomate false.
            if (!(!TransferStationSwitch.IsChecked.GetValueOrDefault() && _SelectedClimbers.Count <= 0 && _SelectedSlidesPlastic.Count <= 0 &&
                _SelectedSlidesMetal.Count <= 0 && _SelectedPanelsElevated.Count <= 0) || _TransferStationDictionary.Count > 0)
                CanAutomate = true;
            else
                CanAutomate = false;
            // Closing ends the dialog. The caller is expected to read CanAutomate and the
            // Selected* properties afterwards.
            Close();

        }


        /// <summary>
        /// Sets every slider to 5 and evaluates. With equal values the round robin runs in
        /// enumeration order. For example, 6 slots give Climbers 2, Slides - Plastic 2, Panels -
        /// Elevated 1, Slides - Metal 1.
        /// </summary>
        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
            ClimberSlider.Value = 5;
            SlidesPlasticSlider.Value = 5;
            SlidesMetalSlider.Value = 5;
            PanelsElevatedSlider.Value = 5;
            EvaluateComponentSpread();
        }

        /// <summary>
        /// Opens the manual selection dialog only when at least one category has a non-zero count;
        /// otherwise the system beeps.
        /// </summary>
        private void SelectCompBtn_Click(object sender, RoutedEventArgs e)
        {
            EvaluateComponentSpread();
            if (ClimbersEVTb.Text != "0" || SlidesPlasticEVTb.Text != "0" ||
                SlidesMetalEVTb.Text != "0" || PanelsElevatedEVTb.Text != "0")
            {
                // The dialog receives the current SliderCounts and ReqHeights, so it works from
                // the same counts and heights shown in this window.
                CompSelectionWindow csw = new CompSelectionWindow(_DesignTab, SliderCounts, ReqHeights);
                csw.ShowDialog();
                // Each non-empty selection from the dialog replaces the current one, whatever the
                // dialog's Ok result. Empty ones leave the earlier selection in place.
                if (csw.SelectedClimbers.Count > 0)
                    SelectedClimbers = csw.SelectedClimbers;
                if (csw.SelectedSlidesPlastic.Count > 0)
                    SelectedSlidesPlastic = csw.SelectedSlidesPlastic;
                if (csw.SelectedSlidesMetal.Count > 0)
                    SelectedSlidesMetal = csw.SelectedSlidesMetal;
                if (csw.SelectedPanelsElevated.Count > 0)
                    SelectedPanelsElevated = csw.SelectedPanelsElevated;

                // Only an Ok result marks the selection as manual. Otherwise AutomateBtn_Click
                // replaces these picks with whole catalogs for categories with a count.
                if (csw.Ok)
                    _ManuallySelected = true;
                else
                    _ManuallySelected = false;
            }
            else Console.Beep();
        }


        #endregion


    }
}
