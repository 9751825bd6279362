/*
 * Holds the catalogue definition of one play component as a plain mutable record: identity and
 * file names, descriptive text, event and ground classification, age settings, mating rules,
 * status dates, pricing and physical limits. Every setter stores the value exactly as passed, with
 * no validation. The only computed member is a count of the event-type list. Strings kept in
 * backing fields start as empty text or as fixed defaults, while auto-properties start as null, so
 * readers must handle both cases. Collections are handed out by reference, so callers that add to
 * them change this object directly.
 */
using PlayDesignerData.XML;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PlayDesigner.Data_Structures
{
    public class ComponentData
    {
        private int _Num = -1; //denotes that it is new 
        private string _ID = string.Empty;
        private string _Filter = string.Empty;
        private string _FileName = string.Empty; //Base filename (used for 2D and 3D files -example A1050R00-R00.jpg
        private List<string> _AllowedAttachments = new List<string>();
        private string _AttachmentFilename = string.Empty;//is used in the xml attament components("needs attachment or is allowed attachment")
        private string _LeadTime = string.Empty;
        /// <summary>
        /// Theme starts as the literal "None" rather than empty text, so an unset theme still reads
        /// as a named value.
        /// </summary>
        private string _Theme = "None";
        /// <summary>
        /// Revision starts at "1" and is kept as text, so revisions compare as strings, not
        /// numbers.
        /// </summary>
        private string _Revision = "1";
        private string _Manufacturer = string.Empty;
        private string _EventType = string.Empty;
        private int _EC = 0;
        private int _GC = 0;
        private List<string> _GT = new List<string>();
        private string _GroundType = string.Empty;
        private AgeAppropriateData _AgeSettings = new AgeAppropriateData();
        /// <summary>
        /// Keyed by child component id; a Dictionary cannot hold the same key twice, so each child
        /// id has at most one MatingRule.
        /// </summary>
        private Dictionary<string, MatingRule> _MatesWith = new Dictionary<string, MatingRule>();        
        private bool _Discontinue = false;
       
        private double _Price = 0;
        private double _Discount = 0;
        private double _Freight = 0;
        private double _Surcharge = 0;
        private double _Weight = 0;               
        private double _ChildCapacity = 0;
        private double _FallHeight = 0;
        /// <summary>
        /// CanModify and CanBeModified are independent flags that both start false; neither is
        /// derived from the other here.
        /// </summary>
        private bool _CanModify = false;
        private bool _CanBeModified = false;
        private int _DefaultHeight = 0;//Post height for fabricated components
        private List<string> _ReqPostHeightExclude = new List<string>();

        /// <summary>
        /// Active is a text flag defaulting to "Yes", not a bool, so checks against it must compare
        /// strings.
        /// </summary>
        private string _Active = "Yes";

        /// <summary>
        /// Replaces the dictionary and age settings made by the field initializers, so each new
        /// instance starts with its own empty MatesWith and default AgeSettings.
        /// </summary>
        public ComponentData()
        {
            MatesWith = new Dictionary<string, MatingRule>();
            AgeSettings = new AgeAppropriateData();
        }
        public int Num { get { return _Num; } set { _Num = value; } }//identity column
        public string ID { get { return _ID; } set { _ID = value; } }

        /// <summary>
        /// Name, Partnumber, Family, Category and Description have no backing defaults, so they
        /// read as null until assigned, unlike Filter or FileName, which read as empty text.
        /// </summary>
        public string Name {  get;set; }
        public string Filter { get { return _Filter; } set { _Filter = value; } }
        public string FileName { get { return _FileName; } set { _FileName = value; } }
        public string Partnumber {  get; set; }
        public string Family { get; set; }
        public string Category {  get; set; }

        /// <summary>
        /// Returns the live list, so adding to it changes this component. The setter stores the
        /// caller's list itself without copying it.
        /// </summary>
        public List<string> AllowedAttachments
        {
            get
            {
                return _AllowedAttachments;
            }
            set
            {
                _AllowedAttachments = value;
            }
        }

        public string AttachmentFilename
        {
            get
            {
                return _AttachmentFilename;
            }
            set
            {
                _AttachmentFilename = value;
            }
        }
        public string Description {  get; set; }

        public string LeadTime
        {
            get
            {
                return _LeadTime;
            }
            set
            {
                _LeadTime = value;
            }
        }

        public string Theme
        {
            get
            {
                return _Theme;
            }
            set
            {
                _Theme = value;
            }
        }

        public string Revision
        {
            get
            {
                return _Revision;
            }
            set
            {
                _Revision = value;
            }
        }
        
        public string Manufacturer
        {
            get
            {
                return _Manufacturer;
            }
            set
            {
                _Manufacturer = value;
            }
        }

        public string RevDescription {  get; set; }
        public string TopViewText {  get; set; }

        public string EventType
        {
            get
            {
                return _EventType;
            }
            set
            {
                _EventType = value;
            }
        }
        /// <summary>
        /// EventType_EC and EventType_GC are plain integer counts with no range check; both start
        /// at 0.
        /// </summary>
        public int EventType_EC
        {
            get
            {
                return _EC;
            }
            set
            {
                _EC = value;
            }
        }

        public int EventType_GC
        {
            get
            {
                return _GC;
            }
            set
            {
                _GC = value;
            }
        }

        /// <summary>
        /// The getter returns the same list object that EventType_GTCount reads, so edits made
        /// through it change that count.
        /// </summary>
        public List<string> EventType_GT
        {
            get
            {
                return _GT;
            }
            set
            {
                _GT = value;
            }
        }
        /// <summary>
        /// Computed on every read from the current EventType_GT list, so appending to or replacing
        /// that list shows at once; for example, a list holding three entries gives 3.
        /// </summary>
        public int EventType_GTCount { get { return _GT.Count(); } }

        public string GroundType
        {
            get
            {
                return _GroundType;
            }
            set
            {
                _GroundType = value;
            }
        }

        #region Age Appropriate
        /// <summary>
        /// Replacing AgeSettings swaps the whole object; nothing merges the old and new settings.
        /// </summary>
        public AgeAppropriateData AgeSettings
        {
            get
            {
                return _AgeSettings;
            }
            set
            {
                _AgeSettings = value;
            }
        }

        /// <summary>
        /// Dictionary of child <component_id,mating_rule>
        /// </summary>
        public Dictionary<string, MatingRule> MatesWith
        {
            get
            {
                return _MatesWith;
            }
            set
            {
                _MatesWith = value;
            }
        }
        #endregion

        /// <summary>
        /// Obsolete, Development, Pending, PendingTop and Phantom hold dates as unparsed strings,
        /// and each reads as null until it is set.
        /// </summary>
        public string Obsolete {  get; set; }//obsolete date

        public string Development {  get; set; }//Development date

        public string Pending {  get; set; }//pending date - comes from databas/csv of components, if prescent then its stray from 2D designer.

        public string PendingTop {  get; set; }//TopDown Pending date - comes from databas/csv of components, if prescent then its stray from 2D designer.

        public string Phantom {  get; set; }//Phanton date

        /// <summary>
        /// Discontinue is a bool kept apart from the Obsolete date string; setting one does not
        /// change the other.
        /// </summary>
        public bool Discontinue { 
            get
            {
                return _Discontinue;
            }
            set
            {
                _Discontinue = value;
            }
        }

        public int Increment {  get; set; }//defined minimum allowable increment for the component.  Used for custom sized components on the 2d module

        public string Size {  get; set; }

        /// <summary>
        /// Price, Discount, Freight and Surcharge are stored separately as doubles starting at 0,
        /// and no total or discounted price is computed in this class.
        /// </summary>
        public double Price
        {
            get
            {
                return _Price;
            }
            set
            {
                _Price = value;
            }
        }
        public double Discount
        {
            get
            {
                return _Discount;
            }
            set
            {
                _Discount = value;
            }
        }
        public double Freight
        {
            get
            {
                return _Freight;
            }
            set
            {
                _Freight = value;
            }
        }
        public double Surcharge
        {
            get
            {
                return _Surcharge;
            }
            set
            {
                _Surcharge = value;
            }
        }
        public double Weight
        {
            get
            {
                return _Weight;
            }
            set
            {
                _Weight = value;
            }
        }
       
        /// <summary>
        /// ChildCapacity is a double, not an int, and like FallHeight it has no range check.
        /// </summary>
        public double ChildCapacity
        {
            get
            {
                return _ChildCapacity;
            }
            set
            {
                _ChildCapacity = value;
            }
        }

        public double FallHeight
        {
            get
            {
                return _FallHeight;
            }
            set
            {
                _FallHeight = value;
            }
        }

        public bool CanModify
        {
            get
            {
                return _CanModify;
            }
            set
            {
                _CanModify = value;
            }
        }

        public bool CanBeModified
        {
            get
            {
                return _CanBeModified;
            }
            set
            {
                _CanBeModified = value;
            }
        }
       
        /// <summary>
        /// Integer post height, kept apart from the double RequiredPostHeight below; both start at
        /// 0 and are not linked here.
        /// </summary>
        public int DefaultHeight
        {
            get
            {
                return _DefaultHeight;
            }
            set
            {
                _DefaultHeight = value;
            }
        }

        /// <summary>
        /// List of components that will not create a post - setting it to 0
        /// </summary>
        public List<string> ReqPostHeightExclude
        {
            // The getter returns the live list and the setter does no copy, so two components
            // given the same list share it.
            get
            {
                return _ReqPostHeightExclude;
            }
            set
            {
                _ReqPostHeightExclude = value;
            }
        }

        /// <summary>
        /// These standard and system fields are free text with no format enforced here.
        /// </summary>
        public string SystemType {  get; set; }//callisto
        public string ZoneStandard {  get; set; }//zone12345
        public string CompOrg {  get; set; }//als1234

        public string CompStd {  get; set; }//astm standards

        public string CompDate {  get; set; }//DOCUMENT DATA

        public double RequiredPostHeight {  get; set; }//Fabricated components

        public bool OmitFromTreeView {  get; set; }//used by covers that attach to play components to omit them

        /// <summary>
        /// PostCap and PostCapsRequired are separate flags that both default to false; neither sets
        /// the other.
        /// </summary>
        public bool PostCap { get; set;}
        public string MountingType { get; set;}

        public bool PostCapsRequired {  get; set; }

        /// <summary>
        /// Nothing limits Active to "Yes" or "No"; whatever text is assigned is returned unchanged.
        /// </summary>
        public string Active
        {
            get
            {
                return _Active;
            }
            set
            {
                _Active = value;
            }
        }
    }
}
