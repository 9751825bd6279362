/*
 * Shows the non-obsolete components from every family's XML as a paged list, and can export the
 * full list to one XML file. The constructor loads each family into the shared
 * ComponentDataDictionary, keeps the entries whose Obsolete value upper-cases to "NO", sorts them
 * by part number and renders page 1. The navigation buttons change _PageNumber and call
 * ProcessComponentData again, which rebuilds the visible rows from _ComponentDataMaster. The
 * export button reads that same master list, so it writes every kept component, not just the
 * current page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PlayDesigner.UI.XML
{
    public partial class ComponentDataXMLWindow
    {
        /// <summary>
        /// One-based index of the page on screen; the navigation handlers keep it between 1 and the
        /// page count.
        /// </summary>
        private int _PageNumber = 1;
        /// <summary>
        /// Number of components shown per page.
        /// </summary>
        private int _PageSize = 200;

        /// <summary>
        /// Filtered, sorted components that paging and export both read; it is filled once in the
        /// constructor.
        /// </summary>
        private List<Data_Structures.ComponentData> _ComponentDataMaster = new List<Data_Structures.ComponentData>();
        public ComponentDataXMLWindow()
        {
            InitializeComponent();
            // Every family must be read from XML before the dictionary is queried, or those
            // components would be left out.
            foreach (string family in Data_Structures.ComponentDataDictionary.Instance.FamilyNames)
            {
                Data_Structures.ComponentDataDictionary.Instance.ReadFamilyFromXML(family);
            }
            var componentData = (from comp in Data_Structures.ComponentDataDictionary.Instance
                where comp.Value.Obsolete.ToUpper() == "NO"
                orderby comp.Value.Partnumber
                select comp.Value).ToList();
            _ComponentDataMaster = componentData;
            ProcessComponentData(_PageNumber, _PageSize);
        }

        private void ProcessComponentData(int pageNumber, int PageSize)
        {
            DataStack.Children.Clear();
            var ComponentsList = new List<ComponentDataXMLType>();
            List<Data_Structures.ComponentData> tmpComponentData = new List<Data_Structures.ComponentData>();
            // The start of the page is (pageNumber - 1) * PageSize, so page 3 at 200 per page
            // skips 400 and takes items 401 to 600.
            if (pageNumber > 1)
            {
                // The page slice is taken first and then filtered and sorted again, which keeps
                // the master list's order.
                var componentDataPage = (from comp in _ComponentDataMaster.Skip((pageNumber - 1) * PageSize)
                                             .Take(PageSize)
                                         where comp.Obsolete.ToUpper() == "NO"
                                         orderby comp.Partnumber
                                         select comp).ToList();
                tmpComponentData = componentDataPage;
            }
            else
            {
                var componentDataPage = (from comp in _ComponentDataMaster.Take(PageSize)
                                         where comp.Obsolete.ToUpper() == "NO"
                                         orderby comp.Partnumber
                                         select comp).ToList();
                tmpComponentData = componentDataPage;
            }

            foreach (Data_Structures.ComponentData rawData in tmpComponentData)
            {
                var xmltype = new ComponentDataXMLType()
                {
                    Name = rawData.Name,
                    PartNumber = rawData.Partnumber,
                    FileName = rawData.FileName,
                    SystemType = rawData.SystemType,
                    Family = rawData.Family,
                    Obsolete = rawData.Obsolete == "Yes",
                    Weight = rawData.Weight,
                    ChildCapacity = 1,
                    ZoneStandard = rawData.ZoneStandard,
                    MountingType = rawData.MountingType
                };

                // Copies the values of AgeAppropriateFor, not its keys, for display.
                List<string> tmpAgeRanges = new List<string>();
                Data_Structures.AgeAppropriateData ageData = rawData.AgeSettings;
                foreach (string ageRange in ageData.AgeAppropriateFor.Values)
                {
                    tmpAgeRanges.Add(ageRange);
                }

                xmltype.AgeRanges = tmpAgeRanges;

                ComponentsList.Add(xmltype);
            }

            // Runs on the UI thread at ContextIdle priority, after all ComponentDataXMLType
            // objects for the page have been built.
            this.Dispatcher.Invoke(() =>
            {
                foreach (var component in ComponentsList)
                {
                    // A read-only, borderless TextBox lets the user select and copy the line,
                    // which a plain label would not. Each line reads "part number - name [file
                    // name]" in a monospaced font.
                    System.Windows.Controls.TextBox lbl = new System.Windows.Controls.TextBox()
                    {
                        Text = string.Format("{0} - {1} [{2}]", component.PartNumber, component.Name, component.FileName),
                        BorderThickness = new System.Windows.Thickness(0),
                        Background = System.Windows.Media.Brushes.Transparent,
                        IsReadOnly = true,
                        FontFamily = new System.Windows.Media.FontFamily("Courier New"),
                        FontSize = 12,
                        FontWeight = System.Windows.FontWeights.Normal,
                        Margin = new System.Windows.Thickness(5, 5, 0, 0)
                    };

                    DataStack.Children.Add(lbl);
                }
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void NextBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Page count is rounded up, so 450 components make 2.25, which becomes 3 pages; on
            // page 3 the handler returns.
            var numPages = Math.Ceiling(Convert.ToDouble(_ComponentDataMaster.Count) / _PageSize);
            if (_PageNumber + 1 > Convert.ToInt32(numPages))
                return;

            _PageNumber++;
            ProcessComponentData(_PageNumber, _PageSize);
            // Brings the new page's first row into view.
            ComponentsScroller.ScrollToTop();
        }

        private void PrevBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Page 1 is the lowest page; below it the click does nothing.
            if (_PageNumber - 1 < 1)
                return;

            _PageNumber--;
            ProcessComponentData(_PageNumber, _PageSize);
            ComponentsScroller.ScrollToTop();
        }

        private void FirstBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Skips a needless rebuild when page 1 is already shown.
            if (_PageNumber == 1)
                return;

            _PageNumber = 1;
            ProcessComponentData(_PageNumber, _PageSize);
            ComponentsScroller.ScrollToTop();
        }

        private void LastBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var numPages = Math.Ceiling(Convert.ToDouble(_ComponentDataMaster.Count) / _PageSize);

            // With an empty master list numPages is 0, so the page number becomes 0 and the
            // Take-only branch renders nothing.
            if (_PageNumber == Convert.ToInt32(numPages))
                return;

            _PageNumber = Convert.ToInt32(numPages);
            ProcessComponentData(_PageNumber, _PageSize);
            ComponentsScroller.ScrollToTop();
        }

        private void CreateOutputBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The file goes to the user's desktop with a fixed name, and XDocument.Save replaces
            // any earlier export.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            string filename = string.Format("{0}{1}", path, @"\ComponentDataXML.xml");

            XDocument xdoc = new XDocument();
            XElement COMPONENTDATA = new XElement("ComponentData");
            XElement COMPONENTS = new XElement("Components");
            foreach (var comp in _ComponentDataMaster)
            {
                XElement AGERANGES = new XElement("AgeRanges");
                // Unlike the on-screen list, this writes the keys of AgeAppropriateFor, and only
                // those whose value is exactly "Yes".
                foreach (var ageRange in comp.AgeSettings.AgeAppropriateFor)
                {
                    if (ageRange.Value == "Yes")
                        AGERANGES.Add(new XElement("AgeRange", ageRange.Key));
                }
                // Child elements are written in this order, with AgeRanges nested after
                // SystemType.
                var component = new XElement("Component",
                                    new XElement("Name", comp.Name),
                                    new XElement("Partnumber", comp.Partnumber),
                                    new XElement("FileName", comp.FileName),
                                    new XElement("Family", comp.Family),
                                    new XElement("SystemType", comp.SystemType),
                                    AGERANGES,
                                    new XElement("Obsolete", comp.Obsolete),
                                    new XElement("Weight", comp.Weight),
                                    new XElement("ChildCapacity", comp.ChildCapacity),
                                    new XElement("ZoneStandard", comp.ZoneStandard),
                                    new XElement("MountingType", comp.MountingType));
                COMPONENTS.Add(component);
            }

            // The result is ComponentData > Components > Component, with one Component per entry
            // in the master list.
            COMPONENTDATA.Add(COMPONENTS);
            xdoc.Add(COMPONENTDATA);
            xdoc.Save(filename);
        }
    }
}
