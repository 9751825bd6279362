/*
 * Holds the fields of one shared order form: text and check-box values for authorization, catalog
 * design, custom design and mounting options, plus per-sheet data and a tally of independent
 * items. Each form field raises PropertyChanged with its own name when set, so bound controls
 * refresh, while tempQuantity, TotalPages, SheetList and IndependentInfoList change without
 * notification. Everything is reached through Instance, so all callers read and write the same
 * object. The item tally grows through AddIndependentInfo and is emptied by ClearIndependentInfo.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PlayDesigner.Data_Structures
{
    public class OrderFormInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-properties with no change notification; nothing else in this class reads or
        /// writes them.
        /// </summary>
        public int tempQuantity { get; set; }
        public int TotalPages { get; set; }
        /// <summary>
        /// String fields start as empty strings, never null, and boolean options start as false
        /// until a setter assigns them.
        /// </summary>
        private string _authorizedBy = string.Empty;
        private string _orderDate = string.Empty;
        private string _projectNumber = string.Empty;
        private string _catalogDesignYear = string.Empty;
        private string _catalogDesignPCNumber = string.Empty;
        private string _catalogDesignListPrice = string.Empty;
        private string _customDesignPRNumber = string.Empty;
        private string _customDesignDesignDate = string.Empty;
        private bool _customDesignTopViewAttached = false;
        private string _customDesignQuoteDate = string.Empty;
        private string _customDesignQuoteListPrice = string.Empty;
        private bool _optionsRound5 = false;
        private bool _optionsRound35 = false;
        private bool _optionsSurfaceMount = false;
        private bool _optionsAluminum = false;
        private string _optionsSurfaceMountLength = string.Empty;
        private List<IndependentInfo> _independentInfoList = new List<IndependentInfo>();
        private List<OrderFormSheetInformation> _sheetList = new List<OrderFormSheetInformation>();

        /// <summary>
        /// Replacing the list swaps the reference without notification, so anyone holding the old
        /// list keeps seeing the old contents.
        /// </summary>
        public List<OrderFormSheetInformation> SheetList
        {
            get
            {
                return _sheetList;
            }
            set
            {
                _sheetList = value;
            }
        }

        /// <summary>
        /// Entries added through AddIndependentInfo are kept to one per Item and Description pair,
        /// with repeats counted in Quantity.
        /// </summary>
        public List<IndependentInfo> IndependentInfoList
        {
            get { return _independentInfoList; }
            set { _independentInfoList = value; }
        }

        public string AuthorizedBy
        {
            get { return _authorizedBy; }
            set { _authorizedBy = value; NotifyPropertyChanged("AuthorizedBy"); }
        }
        public string OrderDate
        {
            get { return _orderDate; }
            set { _orderDate = value; NotifyPropertyChanged("OrderDate"); }
        }
        public string ProjectNumber
        {
            get { return _projectNumber; }
            set { _projectNumber = value; NotifyPropertyChanged("ProjectNumber"); }
        }

        public string CatalogDesignYear
        {
            get { return _catalogDesignYear; }
            set { _catalogDesignYear = value; NotifyPropertyChanged("CatalogDesignYear"); }
        }
        public string CatalogDesignPCNumber
        {
            get { return _catalogDesignPCNumber; }
            set { _catalogDesignPCNumber = value; NotifyPropertyChanged("CatalogDesignPCNumber"); }
        }
        public string CatalogDesignListPrice
        {
            get { return _catalogDesignListPrice; }
            set { _catalogDesignListPrice = value; NotifyPropertyChanged("CatalogDesignListPrice"); }
        }

        public string CustomDesignPRNumber
        {
            get { return _customDesignPRNumber; }
            set { _customDesignPRNumber = value; NotifyPropertyChanged("CustomDesignPRNumber"); }
        }
        public string CustomDesignDesignDate
        {
            get { return _customDesignDesignDate; }
            set { _customDesignDesignDate = value; NotifyPropertyChanged("CustomDesignDesignDate"); }
        }
        public bool CustomDesignTopViewAttached
        {
            get { return _customDesignTopViewAttached; }
            set { _customDesignTopViewAttached = value; NotifyPropertyChanged("CustomDesignTopViewAttached"); }
        }
        public string CustomDesignQuoteDate
        {
            get { return _customDesignQuoteDate; }
            set { _customDesignQuoteDate = value; NotifyPropertyChanged("CustomDesignQuoteDate"); }
        }
        public string CustomDesignQuoteListPrice
        {
            get { return _customDesignQuoteListPrice; }
            set { _customDesignQuoteListPrice = value; NotifyPropertyChanged("CustomDesignQuoteListPrice"); }
        }

        public bool OptionsRound5
        {
            get { return _optionsRound5; }
            set { _optionsRound5 = value; NotifyPropertyChanged("OptionsRound5"); }
        }

        public bool OptionsRound35
        {
            get { return _optionsRound35; }
            set { _optionsRound35 = value; NotifyPropertyChanged("OptionsRound35"); }
        }

        public bool OptionsSurfaceMount
        {
            get { return _optionsSurfaceMount; }
            set { _optionsSurfaceMount = value; NotifyPropertyChanged("OptionsSurfaceMount"); }
        }

        public bool OptionsAluminum
        {
            get { return _optionsAluminum; }
            set { _optionsAluminum = value; NotifyPropertyChanged("OptionsAluminum"); }
        }

        public string OptionsSurfaceMountLength
        {
            get { return _optionsSurfaceMountLength; }
            set { _optionsSurfaceMountLength = value; NotifyPropertyChanged("OptionsSurfaceMountLength"); }
        }

        /// <summary>
        /// The constructor is private, so the only instance is the one created for _Instance.
        /// </summary>
        private OrderFormInformation() { }

        public static OrderFormInformation Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Tallies items. An existing entry with the same Item and Description has its Quantity
        /// raised by one; otherwise the passed object gets Quantity 1 and is stored itself. Adding
        /// equal items three times leaves one entry with Quantity 3, and any Quantity the caller
        /// set on a new item is overwritten.
        /// </summary>
        public void AddIndependentInfo(IndependentInfo ii)
        {

            var result = from temp in _independentInfoList where temp.Item == ii.Item && temp.Description == ii.Description select temp;

            // Only the first matching entry is incremented.
            if (result.Count() > 0)
                result.First().Quantity = result.First().Quantity + 1;
            else
            {
                ii.Quantity = 1;
                _independentInfoList.Add(ii);
            }
        }

        public void ClearIndependentInfo()
        {
            // The tally is emptied in place, so a reference already taken from IndependentInfoList
            // sees the empty list too.
            _independentInfoList.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, and the string passed must match
        /// the property name for bindings to pick up the change.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private static readonly OrderFormInformation _Instance = new OrderFormInformation();
    }
}
