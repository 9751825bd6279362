/*
 * Holds component records parsed from a component library XML file, keyed by component file name,
 * in two singleton dictionaries reached through Instance and Remote. ReadComponentDataXML loads
 * the document and refills the R5, R35 and RV post-height tables. It then reads the rule sections
 * at the document root into the list and sequence properties and, when preloadComponents is true,
 * clears the dictionary and passes every Component element through AddComponentData. With
 * preloading off, ReadFamilyFromXML, LoadComponentFamily and the GetComponents methods pull in one
 * family at a time, filtered by the user class and type held by PDU.Instance, and then query the
 * records. ReadMateTypeRulesFromXML separately loads a rules file whose sections back the deck,
 * seat and box list properties. ReadComponentDataXML has to run before any family read or query,
 * and it assigns ValidCategories, OmitFamilies and the post mating lists before parsing components
 * because AddComponentData depends on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PlayDesignerData.XML;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Within this class, entries are added only in AddComponentData, where the first record for a
    /// file name stays and later ones are dropped. Because the class derives from Dictionary,
    /// callers use Values, ContainsKey and the indexer directly on Instance or Remote. The static
    /// members below, such as NoneItems and the missing ground type list, are shared by both
    /// objects.
    /// </summary>
    public class ComponentDataDictionary : Dictionary<String, ComponentData >
    {
        /// <summary>
        /// Starts as true. When true, ReadComponentDataXML clears this dictionary and parses every
        /// Component element in the file. When false, a load only refreshes the post tables and
        /// rule lists, and components arrive later through ReadFamilyFromXML and the GetComponents
        /// methods. The flag belongs to each instance, so Instance and Remote can load differently.
        /// </summary>
        public bool preloadComponents { get { return _preloadComponents; } set { _preloadComponents = value; } }
        private bool _preloadComponents = true;

        /// <summary>
        /// A fixed list of roof file names, set when the object is built and not touched by any
        /// load. RoofsWithPostHoles hands out this same List object, so a change a caller makes to
        /// it is seen by every later caller of that instance.
        /// </summary>
        private List<string> _RoofsWithPostHoles = new List<string>()
        {
            // Roof Canopies
            @"S-18012-R35_2-Post_Steel_Shade_Roof_R35_Rev-C_07-06-11",
            @"S-18015-R35_Curved_Steel_Shade_Roof_R35_Rev-B_07-06-11",
            @"S-18016-R35_Steel_Gable_Shade_Roof_R35_Rev-B_07-06-11",
            @"S-18014-R35_Slanted_Steel_Shade_Roof_R35_Rev-A-07-06-11",
            @"S-18013-R35_Tri_Shade_Roof_R35_Rev-B_07-06-11",
            @"S-18012-R5_2-Post_Steel_Shade_Roof_R5_Rev-B_07-06-11",
            @"S-18015-R5_Curved_Steel_Shade_Roof_R5_Rev-B_07-06-11",
            @"S-18016-R5_Steel_Gable_Shade_Roof_R5_Rev-B_07-06-11",
            @"S-18014-R5_Steel_Slanted_Roof_R5_Rev-B_07-06-11",
            @"S-18013-R5_Tri_Shade_Roof_R5_Rev-B_07-06-11",
        };
        public List<string> RoofsWithPostHoles { get { return _RoofsWithPostHoles; } }

        /// <summary>
        /// Path of the last library file given to ReadComponentDataXML. Passing an empty string
        /// there reuses this stored path, so a reload does not need the name again. Before any path
        /// is stored it is empty, File.Exists of an empty string is false, and that first call
        /// throws.
        /// </summary>
        private string _fileName = string.Empty;

        /// <summary>
        /// Static, so Instance and Remote append to one shared list through the MissingGroundTypes
        /// property. AddComponentData adds a file name for each ground event component that has no
        /// ground type. Nothing in this class removes entries, so a file parsed in several loads or
        /// by both instances appears more than once.
        /// </summary>
        private static List<string> _MissingGroundTypes = new List<string>();
        public List<string> MissingGroundTypes { get { return _MissingGroundTypes; } }
        /// <summary>
        /// ProductTypes, OmitFamilies, CompsWithFixedPostLocations, ValidCategories, ValidThemes
        /// and the three mating lists below are assigned by ReadComponentDataXML. Each is a
        /// deferred LINQ query over the loaded document, or null when its root section is absent,
        /// and each enumeration rereads the XML elements.
        /// </summary>
        public IEnumerable<string> ProductTypes { get; set; }
        /// <summary>
        /// AddComponentData sets OmitFromTreeView on a component whose exact family text is in this
        /// sequence, and PopulateFamilyNames leaves such families out unless called with true. Null
        /// means no family is omitted.
        /// </summary>
        public IEnumerable<string> OmitFamilies { get; set; }
        public IEnumerable<string> CompsWithFixedPostLocations { get; set; }
        /// <summary>
        /// AddComponentData keeps a component's Category only when its text is an exact member of
        /// this sequence. When this is null, the Contains call throws inside a try there and the
        /// category falls back to None.
        /// </summary>
        public IEnumerable<string> ValidCategories { get; set; }
        public IEnumerable<string> ValidThemes { get; set; }

        /// <summary>
        /// Family names read from the R5PostsMatesWith section. When this holds at least one name,
        /// every R5 post or post-insertable component gets a plain MatingRule for each listed
        /// family, and its own MatesWith element is not read. When it is null or empty, that
        /// element is read instead.
        /// </summary>
        public IEnumerable<string> R5PostsMatesWith { get; set; }
        /// <summary>
        /// Same role as R5PostsMatesWith, applied to components in the POSTS or POST INSERTABLE
        /// families with system type R35.
        /// </summary>
        public IEnumerable<string> R35PostsMatesWith { get; set; }
        /// <summary>
        /// Same role again, applied to components whose family contains POSTS - REVOLUTION and
        /// whose system type is RV5.
        /// </summary>
        public IEnumerable<string> RV5PostsMatesWith { get; set; }

        /// <summary>
        /// ReadComponentDataXML replaces this list and the family and points lists below with new
        /// List objects on every load. A list obtained from a getter before a reload therefore
        /// keeps its old contents and is not updated.
        /// </summary>
        private List<string> _InGroundPostRestricted = new List<string>();
        public List<string> InGroundPostRestricted { get { return _InGroundPostRestricted; } }

        /// <summary>
        /// The freestanding, swing, fitness and site furnishing family names are stored
        /// upper-cased, so lookups against them should use upper-case family text. A missing
        /// section gives an empty list rather than null.
        /// </summary>
        private List<string> _FreestandingFamilyNames = new List<string>();
        public List<string> FreestandingFamilyNames { get { return _FreestandingFamilyNames; } }

        private List<string> _SwingFamilyNames = new List<string>();
        public List<string> SwingFamilyNames { get { return _SwingFamilyNames; } }

        private List<string> _FitnessFamilyNames = new List<string>();
        public List<string> FitnessFamilyNames { get { return _FitnessFamilyNames; } }

        private List<string> _SiteFurnishingsFamilyNames = new List<string>();
        public List<string> SiteFurnishingsFamilyNames { get { return _SiteFurnishingsFamilyNames; } }

        /// <summary>
        /// File names from the Toppers section. When that section is missing, the load puts in a
        /// fixed two-name default instead of an empty list.
        /// </summary>
        private List<string> _Toppers = new List<string>();
        public List<string> Toppers { get { return _Toppers; } }

        /// <summary>
        /// The points lists keep the case written in the file, unlike the family lists above, and
        /// are empty when their section is absent.
        /// </summary>
        private List<string> _DisqualifiedFamiliesFromPoints = new List<string>();
        public List<string> DisqualifiedFamiliesFromPoints { get { return _DisqualifiedFamiliesFromPoints; } }

        private List<string> _DisqualifiedItemsFromPoints = new List<string>();
        public List<string> DisqualifiedItemsFromPoints { get { return _DisqualifiedItemsFromPoints; } }

        private List<string> _QualifiedItemsForPoints = new List<string>();
        public List<string> QualifiedItemsForPoints { get { return _QualifiedItemsForPoints; } }

        private List<string> _FamiliesThatDoNotAccumulatePoints = new List<string>();
        public List<string> FamiliesThatDoNotAccumulatePoints { get { return _FamiliesThatDoNotAccumulatePoints; } }

        private List<string> _ItemsThatDoNotAccumulatePoints = new List<string>();
        public List<string> ItemsThatDoNotAccumulatePoints { get { return _ItemsThatDoNotAccumulatePoints; } }

        /// <summary>
        /// Distinct family names from the loaded file, rebuilt by PopulateFamilyNames, which also
        /// clears the previous List object before replacing it.
        /// </summary>
        private List<string> _familyNames = new List<string>();
        public List<string> FamilyNames { get { return _familyNames; } }

        /// <summary>
        /// Families whose name contains THEME, computed from FamilyNames during a preloading load.
        /// A load with preloading off leaves the previous value in place.
        /// </summary>
        public List<string> ThemeFamilyNames { get; set; } = new List<string>();

        /// <summary>
        /// Maps each valid category text to the file names of the components in it, filled by
        /// AddComponentData. The Clear call in a preloading load empties only the base dictionary,
        /// so these lists carry over between loads. A file name already in a category's list is not
        /// added again.
        /// </summary>
        public Dictionary<string, List<string>> CategoryDictionary { get; set; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// Generally used to determine if multiple components relate to a specific library element. (i.e. HW versions)
        /// The ComponentData FileName is used to determine the legacy state of an element.
        /// Dictionary<'Group Part Number (Dictionary<CompData Filename, ComponentData>'
        /// </summary>
        /// The DIctionary allows for proper segregation of similar folder elements (S-16431-R35FP & S-16431-R35I)
        /// ex. ComponentGroupDictionary["S-1234-456"]<DictionaryElement["filename", CompData<comp details>]
        public Dictionary<string, Dictionary<string, ComponentData>> ComponentGroupDictionary { get; set; } = new Dictionary<string, Dictionary<string, ComponentData>>();

        /// <summary>
        /// Mate Type Rules
        /// </summary>
        public IEnumerable<XElement> MateTypeRules { get { return _MateTypeRules; } }

        /// <summary>
        /// The document loaded by ReadComponentDataXML, null until then. Every query and family
        /// read in this class starts from its Root. Before a load, ReadFamilyFromXML does nothing,
        /// GetFamilyItemsCountFromXML returns 0 and LoadComponentFamily returns ERROR, because they
        /// catch; GetFamilyFromPartNumber and PopulateFamilyNames throw.
        /// </summary>
        public XDocument ComponentDataXML { get; set; }

        /// <summary>
        /// Both singletons are built by the static initializer through the private constructor and
        /// start empty. GetComponentsForFamily and GetAllPostCaps read Instance.Values directly, so
        /// calling them on Remote still returns records held by Instance.
        /// </summary>
        private static readonly ComponentDataDictionary _Instance = new ComponentDataDictionary();
        private static readonly ComponentDataDictionary _Remote = new ComponentDataDictionary();

        public static ComponentDataDictionary Instance
        {
            get { return _Instance; }
        }
        /// <summary>
        /// A second, separate dictionary with its own loaded document, stored file name, rule lists
        /// and preload flag. It shares only the static members with Instance.
        /// </summary>
        public static ComponentDataDictionary Remote
        {
            get { return _Remote; }
        }

        /// <summary>
        /// Private, so no other object of this type can be made. The base Dictionary gets its
        /// default comparer, which compares file name keys ordinally and case-sensitively, so names
        /// that differ only in case are separate entries.
        /// </summary>
        private ComponentDataDictionary()
        {
        }

        /// <summary>
        /// Rebuilt on every read. The deferred query over _TriDeckExceptions runs again and its
        /// Component element texts are copied into a new List, so changes to the returned list do
        /// not affect later reads. Before ReadMateTypeRulesFromXML has assigned the field it is
        /// null, and the LINQ Select over a null source throws ArgumentNullException.
        /// </summary>
        public List<string> TriDeckExceptions
        {
            get
            {
                IEnumerable<string> exceptions = from tde in _TriDeckExceptions
                                                 select tde.Value;
                return exceptions.ToList();
            }
        }

        /// <summary>
        /// Same pattern as TriDeckExceptions, over the HalfDeckExceptions section: a fresh list of
        /// Component texts on each read, and an ArgumentNullException if the rules file has not
        /// been read.
        /// </summary>
        public List<string> HalfDeckExceptions
        {
            get
            {
                IEnumerable<string> exceptions = from tde in _HalfDeckExceptions
                                                 select tde.Value;
                return exceptions.ToList();
            }
        }

        /// <summary>
        /// Text of each Component in the TriDeckExclusions section of the rules file, copied into a
        /// new list on each read.
        /// </summary>
        public List<string> TriDeckExclusions
        {
            get
            {
                IEnumerable<string> exceptions = from tde in _TriDeckExclusions
                                                 select tde.Value;
                return exceptions.ToList();
            }
        }

        /// <summary>
        /// Text of each Component in the HalfDeckExclusions section, copied afresh on each read, so
        /// callers may change the result freely.
        /// </summary>
        public List<string> HalfDeckExclusions
        {
            get
            {
                IEnumerable<string> exceptions = from tde in _HalfDeckExclusions
                                                 select tde.Value;
                return exceptions.ToList();
            }
        }

        /// <summary>
        /// Seat file names from the ValidSeatFilenames section. The field holds a query over the
        /// rules document, so a later ReadMateTypeRulesFromXML call changes what the next read
        /// returns.
        /// </summary>
        public List<string> ValidSeatFilenames
        {
            get
            {
                IEnumerable<string> exceptions = from tde in _ValidSeatFilenames
                                                 select tde.Value;
                return exceptions.ToList();
            }
        }

        /// <summary>
        /// Seats that cannot hang as a full bucket seat. Read from the rules file like ValidSeatFilenames.
        /// </summary>
        public List<string> InvalidFullBucketSeats
        {
            get
            {
                // Each read walks the InvalidFullBucketSeats section again and returns a new list
                // of its Component texts.
                IEnumerable<string> components = from tde in _InvalidFullBucketSeats
                                                 select tde.Value;
                return components.ToList();
            }
        }

        /// <summary>
        /// Seats that cannot hang as a belt seat. Read from the rules file like ValidSeatFilenames.
        /// </summary>
        public List<string> InvalidBeltSeats
        {
            get
            {
                // Each read walks the InvalidBeltSeats section again; the texts are returned as
                // written in the rules file.
                IEnumerable<string> components = from tde in _InvalidBeltSeats
                                                 select tde.Value;
                return components.ToList();
            }
        }

        /// <summary>
        /// Components that take a 4" PIP box. Read from the rules file like ValidSeatFilenames.
        /// </summary>
        public List<string> NEPIPBOX4
        {
            get
            {
                // A new list of the NEPIPBOX4 section's Component texts on each read; null before
                // the rules file is read, which throws here.
                IEnumerable<string> components = from tde in _NEPIPBOX4
                                                 select tde.Value;
                return components.ToList();
            }
        }

        /// <summary>
        /// Components that take a 6" PIP box. Read from the rules file like ValidSeatFilenames.
        /// </summary>
        public List<string> NEPIPBOX6
        {
            get
            {
                // Same as NEPIPBOX4 for the NEPIPBOX6 section.
                IEnumerable<string> components = from tde in _NEPIPBOX6
                                                 select tde.Value;
                return components.ToList();
            }
        }

        /// <summary>
        /// Loads the components of one family into this dictionary. The family text is upper-cased
        /// on both sides of the comparison, so any case matches. Components are picked from four
        /// name-tag sets, merged according to the user class and type held by PDU.Instance, and
        /// passed one by one to AddComponentData, which skips file names already present, so
        /// calling this again for a loaded family adds nothing new. Any exception, such as no
        /// document loaded or a Component without a Family element or Name attribute, is caught and
        /// ignored, and components added before it stay.
        /// </summary>
        public void ReadFamilyFromXML(string familyName)
        {
            try
            {
                bool genericCats = true;

                if (genericCats)
                {
                    // Pending components. The name test looks for [PENDING without the closing
                    // bracket, so a name tagged [PENDINGTOP] is in this set too. These are
                    // deferred queries; nothing is read from the XML until the foreach below
                    // enumerates the union.
                    var compsPendingApproval = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component")
                                               where comp.Element("Family").Value.ToUpper() == familyName.ToUpper() && comp.Attribute("Name").Value.ToUpper().Contains("[PENDING")
                                               select comp;
                    // Development components, tagged [DEV] in the Name attribute in any case. A
                    // [DEV] name is excluded from the standard and obsolete sets, so it reaches
                    // AddComponentData only through this set.
                    var compsDev = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component")
                                   where comp.Element("Family").Value.ToUpper() == familyName.ToUpper() && comp.Attribute("Name").Value.ToUpper().Contains("[DEV]")
                                   select comp;
                    // An Obsolete element, where present, must be "NO" for the standard set and
                    // "YES" for the obsolete set. A component with none goes by its name tag alone,
                    // as AddComponentData reads it.
                    var compsStandard = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component")
                                        where comp.Element("Family").Value.ToUpper() == familyName.ToUpper() && !comp.Attribute("Name").Value.ToUpper().Contains("[DEV]") && !comp.Attribute("Name").Value.ToUpper().Contains("[OBSOLETE]") &&
                                              (comp.Element("Obsolete") == null || comp.Element("Obsolete").Value.ToUpper() == "NO")
                                        select comp;
                    // Worked case for the standard and obsolete sets: a component named with
                    // [OBSOLETE] whose Obsolete element says NO fails the standard test on its
                    // name and the obsolete test on its element, so it is in neither set. The same
                    // holds for an untagged name whose Obsolete element says YES.
                    var compsObsolete = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component")
                                        where comp.Element("Family").Value.ToUpper() == familyName.ToUpper() && !comp.Attribute("Name").Value.ToUpper().Contains("[DEV]") && comp.Attribute("Name").Value.ToUpper().Contains("[OBSOLETE]") &&
                                              (comp.Element("Obsolete") == null || comp.Element("Obsolete").Value.ToUpper() == "YES")
                                        select comp;

                    // Users of class QUAVIVAN also see pending components. Everyone sees standard
                    // and obsolete ones. Union removes elements that match more than one set.
                    var compsPL = PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" ? compsPendingApproval.Union(compsStandard).Union(compsObsolete) : compsStandard.Union(compsObsolete);
                    // Development components are added only for QUAVIVAN users who are
                    // administrators or in dev mode. Other administrators get the same sets as
                    // above.
                    if ((PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR") || PDU.Instance.Dev) compsPL = PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" ? compsDev.Union(compsPendingApproval).Union(compsStandard).Union(compsObsolete) : compsStandard.Union(compsObsolete);

                    // The combined query runs only here. Union's default equality for XElement is
                    // by reference, so the duplicates it removes are the same element object. For
                    // example, a component tagged both [PENDING] and [OBSOLETE], with no Obsolete
                    // element, sits in the pending and obsolete sets yet is added once.
                    IEnumerable<XElement> comps = compsPL;
                    // If AddComponentData throws for a component lacking a required element, the
                    // exception leaves this loop for the catch below, so components after it in
                    // the union are not added on this call.
                    foreach (var comp in comps)
                        AddComponentData(comp);
                }
                else
                {
                    var comps = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component")
                                where comp.Element("Family").Value.ToUpper() == familyName.ToUpper()
                                select comp;

                    foreach (XElement comp in comps)
                    {
                        AddComponentData(comp);
                    }
                }
            }
            catch (Exception ex1)
            {

            }
        }

        /// <summary>
        /// Get the number of components for a specified family
        /// </summary>
        /// <param name="familyName"></param>
        /// <param name="SystemType"></param>
        /// <returns></returns>
        public int GetFamilyItemsCountFromXML(string familyName, string SystemType)
        {
            // Counts Component elements for a family and system type straight from the document,
            // without touching this dictionary. The family must match the Family text exactly,
            // including case, unlike ReadFamilyFromXML. Any exception, including an empty
            // Components section or a component lacking Family or the type element, makes it
            // return 0, the same value as a real count of none.
            try
            {
                string SystemTypeField = "PostSize";
                // The type field is chosen from the first Component only. If that one has no
                // PostSize element, SystemType is read for every component, and a component
                // lacking the chosen element throws, so the result becomes 0.
                if (ComponentDataXML.Root.Element("Components").Descendants("Component").First().Element("PostSize") == null)
                    SystemTypeField = "SystemType";
                // A component passes the obsolete test when its Name lacks [OBSOLETE] or its
                // Obsolete element is present and not YES. Besides the requested text itself or
                // ALL, a request for RH5 also matches R5 and RV5 values, and a request for RH3
                // also matches R35 and RV5.
                var comps = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component")
                            where ((comp.Attribute("Name") != null && !comp.Attribute("Name").Value.ToUpper().Contains("[OBSOLETE]")) ||
                                  (comp.Element("Obsolete") != null && comp.Element("Obsolete").Value.ToUpper() != "YES")) &&
                                  (comp.Element("Family").Value == familyName && (comp.Element(SystemTypeField).Value.ToUpper() == SystemType.ToUpper() || comp.Element(SystemTypeField).Value.ToUpper() == "ALL"))
                            || (comp.Element(SystemTypeField).Value.ToUpper() == "R5" && SystemType.ToUpper() == "RH5")
                            || (comp.Element(SystemTypeField).Value.ToUpper() == "R35" && SystemType.ToUpper() == "RH3")
                            || (comp.Element(SystemTypeField).Value.ToUpper() == "RV5" && (SystemType.ToUpper() == "RH5" || SystemType.ToUpper() == "RH3"))
                            select comp;
                // Count runs the deferred query once, walking every Component in the file.
                return comps.Count();
            }
            catch
            {
            }
            return 0;
        }
        /// <summary>
        /// Static list of component file names that AddComponentData checks right after reading
        /// MountingType. A record whose FileName equals one of these exactly, case included, has
        /// MountingType set to None whatever the file says. The check is a linear List.Contains,
        /// run once per parsed component, and the list is shared by both instances.
        /// </summary>
        private static List<string> NoneItems = new List<string>
        { 
            "S-1309-R5-Half_Walls_R5-Rev_G_10-18-10_1L",
            "S-1309-R5-Half_Walls_R5-Rev_G_10-18-10_1R",
            "S-1206-12R5_12_ADA_Steps_w_Walls_R5_Rev-I_07-14-11",
            "S-1206-18R5_18_ADA_Steps_w_Walls_R5_Rev-I_07-14-11",
            "S-1206-24R45_ADA_Steps_w_Walls_24H_x_45L_R5_Rev-I_07-14-11",
            "S-1206-24R5_24_ADA_Steps_w_Walls_R5_Rev-I_07-14-11",
            "S-1206-30R5_30_ADA_Steps_w_Walls_R5_Rev-I_07-14-11",
            "S-1206-36R5_36_ADA_Steps_w_Walls_R5_Rev-I_07-14-11",
            "S-1206-42R5_42_ADA_Steps_w_Walls_R5_Rev-I_07-14-11",
            "S-1206-48R5_48_ADA_Steps_w_Walls_R5_Rev-I_07-14-11",
            "S-1242-R5_DeckToDeckLadder",
            "S-1242-6R5_DeckToDeckLadder_72in",
            "S-1273-36RL_Stair_Climber_36_R5_Left",
            "ADA_Curved_Stair_12-36_R5",
            "S-1206-36IW_Infinity_ADA_Stairs_36in Rise_R5",
            "S-1206-30IW_Infinity_ADA_Stairs_30in Rise_R5",
            "S-1206-48IW_Infinity_ADA_Stairs_ 48in Rise_R5",
            "S-1206-42IW_Infinity_ADA_Stairs_ 42in Rise_R5",
            "S-1206-24IW_Infinity_ADA_Stairs_24in_Rise_R5",
            "S-1206-24IW45_Infinity_ADA_Stairs_24in_Rise_x_45in_R5",
            "S-1309-R35-Half_Walls_R35-Rev_D_10-18-10-1_R",
            "S-1327-R_Curved_Access_R5_RevB_10-27-10",
            "S-1314-R5L_Access_Wall_R5_Left_Rev-B_09-08-11",
            "S-1314-R5R_Access_Wall_R5_Right_Rev-B_09-08-11",
            "S-16891-R_Multi-Length_Barrier_Panel_R5_Rev-A_02-08-12",
            "S-1109-R5_Balcony_Deck_R5",
            "S-1109-TALL-R5_Balcony_Deck_Tall_Rev-A_08-07-13",
            "S-1109-R5-T_Balcony_Deck_w_Telescope_R5",
            "S-1109-R5-MT_Balcony_Deck_w_Wheel_R5",
            "S-1309-R5-Half_Walls_R5-Rev_G_10-18-10",
            "S-1309-R-SHRT_Half_Walls_Short",
            "S-1309-R5-Half_Walls_R5-Rev_G_10-18-10-1_L",
            "S-1309-R5-Half_Walls_R5-Rev_G_10-18-10-1_R",
            "S-1309-ADA-L-R5_HalfWallADALeft",
            "S-1309-ADA-R-R5_HalfWallADARight",
            "S-1109-R5-OB_ObservationDeck-R5",
            "S-1109-R5-OB-T_ObservationDeck-w-Telescope-R5",
            "S-1109-R5-OB-W_ObservationDeck-w-Wheel-R5",
            "S-1109-LRG-R5_PromenadeDeck",
            "S-1109-LRG-R5-MT_PromenadeDeck_w_Wheel",
            "S-1109-R5-SPN_SpinnerDeck-R5",
            "S-1301-36875R5_WallAbovePanel",
            "S-1301-RSSP-3175R5_WallAbovePanel",
            "S-1325-DB-25R5_Wall_Above_Telescope_Double_Bar",
            "S-1325-R5_WallAboveTelescope",
            "S-1301-56R5_56inchWallAboveWall",
            "S-1301-RSP4675_Steel_Barrier_Wall_4675_R5",
            "S-1301-RSP-3475R5_WallAboveSteelWall",
            "S-1301-39875R5_WallAboveSteelWall",
            "S-1328-1830-R5_TelescopeOnCurvedWall",
            "S-1328-RMT_Curved_Wall_R5_with_Wheel",
            "S-1328-R_Curved_Wall_R5_Rev-D_08-16-11",
            "S-1302-R5MT_Steel_Mesh_Wall_w_Mount_R5_Rev-A_10-03-12",
            "S-1302-R5_Steel_Mesh_Wall_R5_Rev-A_10-03-12",
            "S-1312-R5_Wall_with_HDPE_Seat_R5_Rev-A_12-11-13",
            "S-1830-STL-R5_Steel_Telescope_On_Wall_Rev-A_11-21-12",
            "S-1301-R5_Wall_w_Telescope_R5",
            "S-1301-R5-MT_Wall_w_Wheel_R5",
            "S-1301-R5_12InchSteelWall",
            "S-1301-18R5-WallSteel18R5",
            "S-1301-24R5-WallSteel24R5",
            "S-1301-30R5-WallSteel30R5",
            "S-1301-36R5-WallSteel36R5",
            "S-1301-42R5-WallSteel42R5",
            "S-1301-45R5_SteelWall_42in",
            "S-1301-48R5-WallSteel48R5",
            "S-1301-52R5_Steel_Wall_Upper_52_R5",
            "S-1301-64R5_Steel_Barrier_Wall_64",
            "S-1301-R5-WallSteelR5",
            "S-1301-54R5-WallSteel54R5",
            "S-1301-55R5-WallSteel55R5",
            "S-1310-R5_Transition_Wall",
            "S-1314-1948-B-R5R_Access_Wall_Right_w_Handle_Rev2",
            "S-1310-R35_Transition_Wall",
            "S-1301-64R5_Steel_Barrier_Wall_Above Panel",
            "S-1325-CGT-R5_Corrugated_Roof_Telescope_Upper_Wall_R5",
            "S-1301-CGR3175-R5_Corrugated_Roof_Steel_Upper_Wall_R5",
            "S-1316-R5_Twister_Entry_Panel_R5",
            "S-1303-TW-R5_Twister_Entry_Panel_w_Hood",
            "S-1316-R35_Twister_Entry_Panel_R35",
            "S-1305-R5_Double_Slide_SitDown_Wall",
            "S-1306-R5_Double_Slide_SitDown_Hood",
            "S-1304-R5_Single_Slide_SitDown_Wall",
            "S-1303-R5_Single_Slide_SitDown_Hood",
            "S-1304-R35_Single_Slide_SitDown_Wall",
            "S-1830-CRVSTL-R5_Steel_Tellescope_on_Curved_Wall",
            "S-1301-60R5_WallSteel60R5",
            "S-1312-RSSP75_Wall_W-HDPE_Seat_75_R5",
            "S-1362-13112-R5_Push-Out Barrier_w_Seat",
            "S-1301-RSP1675_Push-Out_Barrier_Wall_Above_Wall",
            "S-1362-16132-R5_Push-Out Barrier_Bug_Eye",
            "S-1362-16134-R5_Push-Out Barrier_Labyrinth",
            "S-1330-R5SB_WallAboveBalcony",
            "S-1330-R5DB_WallAboveBalcony_DoubleBar",
            "S-1301-CGR3475-R5_Corrugated_Roof_Steel_Wall_Above_Wall_R5",
            "S-1301-CGR1675_Push-Out_Barrier_Wall_Above_Wall",
            "S-1301-RSSP1675_Push-Out_Barrier_Wall_Above_Wall",
            "S-1309-IW_Infinity_Half_Wall_Set_R5",
            "S-1309-IW-1L_Infinity_Half_Wall_L_R5",
            "S-1309-IW-1R_Infinity_Half_Wall_R_R5",
            "S-1301-IW_Infinity_Wall_R5",
            "S-1301-IUS3475_Infinity_Barrier_Roto_Above_Wall_R5",
            "S-1301-IUD3475_Infinity_Barrier_Steel_Above_Wall_R5",
            "S-1301-IUC3475_Infinity_Barrier_Corr_ Above_Wall_R5",
            "S-1301-IUS3175_Infinity_Barrier_Roto_Above_Panel_R5",
            "S-1301-IUD3175_Infinity_Barrier_Steel_Above_Panel_R5",
            "S-1301-IUC3175_Infinity_Barrier_Corr_ Above_Panel_R5",
            "S-1310-IW_Infinity_Transition_Wall_R5",
            "S-1301-IW24_Infinity_Wall_24in_R5",
            "S-1301-IW30_Infinity_Wall_30in_R5",
            "S-1301-IW36_Infinity_Wall_36in_R5",
            "S-1301-IW42_Infinity_Wall_42in_R5",
            "S-1301-IW54_Infinity_Wall_54in_R5",
            "S-1301-IW60_Infinity_Wall_60in_R5",
            "S-1301-IW66_Infinity_Wall_66in_R5",
            "S-1301-R-NODECK_Steel_Wall_R5-No_Deck_33625",
            "S-1301-1830-R5-NODECK_Wall_w_Telescope_R5",
            "S-1301-R5-MT-NODECK_Wall_w_Wheel_R5_No_Deck_33625",
            "S-1333-R5G-SeatPanelGround-R5",
            "S-1333-R5G-T_Seat_Tall_Ground_R5",
            "S-1301-R-NODECK_Steel_Wall_R5-No_Deck_33625_Rev-A_11-11-10",
            "S-1301-R-NODECKMT_Steel_Wall_R5-No_Deck_33625_Wheel_Mount_Rev-A_11-11-10",
            "S-1331-R5G_Wall_Panel_Ground_R5",
            "S-1312-R49NDK_Tall_Steel_Wall_with_HDPE_Seat_Ground_R5",
            "S-1501-45R5-BridgeArch",
            "S-1502-90_ArchBridge90R5_RevK_05-04-11",
            "S-1523-R5_BridgeBass",
            "S-1504-R5_BridgeBelt",
            "S-1509-R5-45_BurmaBridge45R5_RevA_05-04-11",
            "S-1509-90R5_BridgeBurma",
            "S-1509-90TR5_BridgeBurmaLoop_Rev2",
            "S-1513-R5_BridgeChallenge",
            "S-1101-R5_BridgeCurvedR5",
            "S-1514-45R5_BridgeArchInclined",
            "S-1514-90R5_BridgeArchInclined24",
            "S-1519-90R5_BridgeMarsh",
            "S-1505-86R5_BridgeChainNet",
            "S-1518-R5_RibbonBridgeR5_RevD_05-04-11",
            "S-1506-90R5_BridgeSuspensionRails",
            "S-1506-90R5_BridgeSuspensionWalls_Rev2",
            "S-1507-127R5_BridgeSwinging",
            "S-1516-R5_Drop_Loop_Link_90",
            "S-1508-90R5_LinkLoopInclined",
            "S-1515-R5_Raised_Loop_Link_90",
            "S-1525-R5_Ramp_Link_With_Walls_R5_Rev-A_11-07-12",
            "S-1249-DDH0R5_Geo-Wave_Link_L",
            "S-1249-DDH0R5_Geo-Wave_Link_R",
            "S-1249-DDH1R5_Geo-Wave_Link_12_L",
            "S-1249-DDH1R5_Geo-Wave_Link_12_R",
            "S-1249-DDH2R5_Geo-Wave_Link_24_L",
            "S-1249-DDH2R5_Geo-Wave_Link_24_R",
            "S-1502-R5120_Arch_Bridge_120_R5",
            "S-1515-R5-PST_RaisedLoopLinkToPosts90R5_RevA_05-04-11",
            "S-1231-45x24R5_ClimberClever_Rev2",
            "S-1231-90R5_Clever_Climber_90_R5_Rev-A_06-20-12",
            "S-1500-2I-48R5-ClimberCrawlTubeGround",
            "S-1500-2I-48R5-ClimberCrawlTube",
            "S-12801-R5-R_Sunrise_Climber_R5_Right_Rev2",
            "S-1237-3R5_V_Rock_Climber_36_R5_Rev-E_08-18-11",
            "S-1237-4R5_V_Rock_Climber_48_R5_Rev-E_08-18-11",
            "S-1237-5R5_V_Rock_Climber_60_R5_Rev-E_08-18-11",
            "S-1237-6R5_V_Rock_Climber_72_R5_Rev-E_08-18-11",
            "S-1212-3R5_VerticalStepClimber36R5_RevB_05-02-11",
            "S-1212-4R5_VerticalStepClimber48R5_RevB_05-02-11",
            "S-1211-18R5_FillerStep",
            "S-1211-24R5_FillerStep_Rev2",
            "S-1257-R5_Access_Climber_R5_RevC_11-09-10",
            "S-1259-R5_Crater_Climber_R5_RevD_11-09-10",
            "S-1283-R5_Matrix_Rope_Net_Wall_R5_Rev-A_01-10-13",
            "S-1269-R5_Twist_Climber_R5_90_Rev-C_11-02-10",
            "S-1258-R5_Vertical_Wave_Climber_R5_RevC_11-09-10",
            "S-1950-R5_ChainNetWall_Rev2",
            "S-1951-R5_ChainNetWallCurvedR5_Rev-C_12-31-10",
            "S-1951-R5_ChainNetWallCurved_RightSide",
            "S-1954-R5_ChainNetWallY-ShapedR5_Rev-C_12-31-10",
            "S-1952-R5_Steel_Net_Wall_R5_Rev-B_07-26-11",
            "S-1953-R5_Steel_Net_Wall_Curved_R5_Rev-B_07-26-11",
            "S-1417-3R5_WallTraverse_3-Section_Left",
            "S-1417-3R5_WallTraverse_3-Section",
            "S-1500-60-2-R5_CrawlTube",
            "S-1500-60-2-R5G_CrawlTube_Rev2",
            "S-1500-60-2-DTG-R5_CrawlTube_DeckToGround_Left_Rev2",
            "S-1500-60-2-DTG-R5_CrawlTube_DeckToGround_Right_Rev2",
            "S-1500-90-R5_90DegreeCrawlTube_DTD",
            "CTI-12E-R5_12InclinedCrawlTube_2S",
            "CT-24E-R5_CrawlTube24",
            "CT-24G-2S-R5_CrawlTube24_2Section_Rev2",
            "CT-24G-R5_CrawlTube24_Rev2",
            "CT-32E-R5_CrawlTube32",
            "CT-32E-2S-R5_CrawlTube32",
            "CT-32G-2S-R5_CrawlTube32_Rev2",
            "CT-32G-R5_CrawlTube32_Rev2",
            "S-1500-2SR5_CrawlTubeSshaped2SectionDeckToGround_Rev2",
            "S-1500-2SR5_CrawlTubeSshaped2Section_Left",
            "S-1500-2SR5_CrawlTubeSshaped2Section",
            "S-1500-2SR5_CrawlTubeSshaped575Ground_Left",
            "S-1500-2SR5_CrawlTubeSshaped575Ground_Rev2",
            "S-1500-2S575R5_CrawlTubeSshaped575_Left",
            "S-1500-2SR5_CrawlTubeSshaped575",
            "S-1500-STL-R5_SteelCrawlTube",
            "S-1500-STL-DTG-R5_SteelCrawlTube_DeckToGround_Rev2",
            "S-1500-STL-R5G_SteelCrawlTubeGround_Rev2",
            "Crawl_Tube_3_Section_w_Steel",
            "S-1500-30-R5_CrawlTube",
            "S-12891-DD5R5_Center_Access_Climber_D_to_D_60",
            "S-12891-DD6R5_Center_Access_Climber_D_to_D_72",
            "S-1107-R5_CurvedDeck-R5",
            "S-1105-R5_DeckHalf-R5",
            "S-1106-R5_DeckHalfHex4-R5",
            "S-1103-R5_DeckHalfHex5-R5",
            "S-1104-R5-90_LongDeck90_Rev2",
            "S-1101-R5_DeckSquare-R5",
            "S-1102-R5_DeckTri-R5",
            "S-11011-13011-R5_Half_Square_Deck_w_Walls_R5",
            "S-1236-CSM-AL",
            "S-1236-CST-AL",
            "S-1236-CM",
            "S-1236-CT",
            "S-1236-CST-CSM-CC60deg",
            "S-1236-CST-CSM-CC",
            "S-1236-2CSM-CC",
            "S-1236-2CST-CC_Rev2",
            "S-1236-CST-CSM-LC",
            "S-1236-2CSM-LC",
            "S-1236-2CST-LC",
            "S-1236-CST-CSM-LP",
            "S-1236-2CSM-LP",
            "S-1236-2CST-LP",
            "S-1236-3CSM-RL",
            "S-1236-3CST-RL",
            "S-1269-2ER_2CSM_Twist_Climber_w_Med_Caps",
            "S-1269-2ER_Twist_Climber",
            "Filler12_Usable",
            "Filler18_Usable",
            "Filler6_Usable",
            "Filler18-HalfWalls-Usable-R5",
            "Filler12Long_Usable-R5",
            "Filler6Long_Usable-R5",
            "S-1211-18R5_FillerStep_Usable",
            "S-1211-24R5_FillerStep_Usable",
            "S-1211-NOWALL-24R5_FillerStep_NoWall_Usable",

            "S-1940-R5-Bouncer_Rev2",
            "S-1930-R5-ChinningBar_Rev3",
            "DE-0058-R5_Craze_Handle_R5_MiscPostMounted",
            "DE-0057-R5_Craze_Component_R5_MiscPostMounted_Left",
            "DE-0057-R5_Craze_Component_R5_MiscPostMounted_Right",
            "S-1937-R5_CrunchHandle",
            "S-1812-R_Driver_Wheel_to_Post_Rev-F_08-08-12",
            "S-1932-R5_Hand_Spin_Cycler_R5_Rev-A_02-22-12",
            "S-21263-R5_Launch_Pad_Step_R5_MiscPostMounted",
            "S-1945-R5_OrbitWheel",
            "S-1938-R5_Parallel_Bars",
            "S-1962-R5_Playseat",
            "S-1963-R5_SeatPostMount",
            "S-1936-R5_RingPullUp",
            "S-1946-R5_Rocker",
            "14-19-0002-R5_Spin_Cycler_02-18-14",
            "S-1948-R5_SurfRider_Rev2",
            "S-1831-R5_Telescope_On_Post_R5",
            "S-1510-R5-ChainTightRope",
            "S-1947-R5_TykeTipper",
            "S-1934-R5_Neutron_Mini",

            "S-1662-R5_ABC-123PanelPal",
            "S-1661-R5_BellPanelPal",
            "S-1660-R5_ClownCowboyPanelPal",
            "S-1665-R5_DialerPanelPal",
            "S-1667-R5_DriverPanelPal",
            "S-1668-R5_MatchGamePanelPal",
            "S-1663-R5_MazePanelPal",
            "S-1669-R5_MirrorPanelPal",
            "S-1666-R5_SpinnerPanelPal",
            "S-1664-R5_TicTacToePanelPal",
            "S-16601-R5_Panel_Pal_Pirate_R5",
            "S-16043-R5_Drum_Electronic_Panel",
            "S-16042-R5_Farm_Sound",
            "S-16044-R5_PianoSoundPanel",
            "S-16281-R5_Electronic_Driver_Panel_R5",
            "S-16043-GR5_Drum_Electronic_Panel",
            "S-16042-R5G_Farm_SoundGround",
            "S-16044-R5G_PianoSoundPanelGround",
            "S-16281-R5G_Electronic_Driver_Panel_Ground",
            "S-16043-IR5_Drum_Electronic_Panel",
            "S-16042-R5G_Farm_Sound_Independent",
            "S-16044-R5G_PianoSoundPanelFreestanding",
            "S-16281-R5G_Electronic_Driver_Panel_Freestanding",

            "S-1627-R5_Abacus",
            "S-1627-R5-STL_Steel_Abacus_Panel_R5",
            "S-1619-R5-ABC",
            "S-1619-STL-DM-R5_Steel_ABC_Panel_R5-Deck_Mount_Rev-A_01-15-13",
            "S-1683-R5-Safety2-12",
            "S-1681-R5-Safety2-5",
            "S-1682-R5-Safety5-12",
            "S-1633-R5-Alphabet",
            "S-16802-R5_Animal_Clue_Panel_R5-DM",
            "S-1652-R5-Animal",
            "S-1657-R5-Astronaut",
            "S-1603-R5-BubbleMirror",
            "S-1602-R5-Bubble",
            "S-1632-R5_BugEyePanel",
            "S-1605-R5_PanelClock",
            "S-1600-R5_PanelCrawlThru",
            "S-1600-STL-C-DM-R5_Steel_Crawl_Thru_Panel-Deck_Mount_Rev-A_12-07-12",
            "PanelCustom_HDPE_R5",
            "S-1606-R5-Dino",
            "S-1654-R5_PanelDoor_Elevated",
            "S-1625-R5-Driver",
            "S-1625-R5-STL_Steel_Driver_Panel_R5",
            "S-1625-2R5-DualDriver",
            "S-1625-2R5-STL_Dual_Driver_Panel_Steel",
            "S-1651-R5-Gadget",
            "S-1644-R5_PanelGear",
            "S-1644-R5-STL_Steel_Gear_Panel_R5",
            "S-1626-R5-Grate",
            "S-1630-R5-Hourglass",
            "S-1621-R17_PanelThemeHouse",
            "S-1621-17STL-DM_Steel_House_Panel_R5-Deck_Mount_Rev-A_01-15-13",
            "S-1620-R5-Jump",
            "S-1634-R5-Labyrinth",
            "S-1607-R5-Maze",
            "S-1608-R5-Memory",
            "S-1609-R5-Mirror",
            "S-1685-R5_PanelMosaic",
            "S-1646-R5-Navigator",
            "S-16431-R5-Parachute",
            "S-1610-R5-Peek",
            "S-1638-FP-R5_PanelPicketFence",
            "S-1643-R5_PanelPilot",
            "S-1631-R5-Pinball",
            "S-1655-3R5-Reach36",
            "S-1655-4R5-Reach48",
            "S-1655-5R5-Reach60",
            "S-1618-R5AV_Aviator_Seek_Panel",
            "S-1618-R5BAS-DM_Baseball_Seek_Panel",
            "S-1618-BEACHR5_BeachSeekPanel",
            "S-1618-Bug-R5_BugSeekPanel",
            "S-1618-FARMR5_PanelSeekFarm",
            "S-1618-R5_Seek",
            "S-1684-R5_PanelSignLanguage",
            "S-1614-R5-Slider",
            "S-1615-STL-DM-R5_Steel_Store_Panel_R5-Deck_Mount_Rev-A_01-15-13",
            "S-16071-R5-DM_Story_Panel_R5_DeckMount",
            "S-1656-R5-Theater",
            "S-1616-R5-TicTacToe",
            "S-1616-STL-DM_Steel_Tic-Tac-Toe_Panel_R5-Deck_Mount_Rev-A_01-15-13",
            "S-1331-R5_Wall_Panel_Deck_R5",
            "S-1332-R5_Wall_Panel_Tall_Deck_R5",
            "S-1333-R5-T_Seat_Tall_Deck_R5",
            "S-1617-R5-Window",
            "S-1604-R5_Chime_StandardLib",
            "S-1604-STL-R5_Steel_Chime_Panel_StandardLib",
            "S-16984-R5_Sign_Language_Panel_Canada",
            "S-16915-R5_Store_Panel_R5_Canada",
            "Custom_Tall_Panel_DM",
            "S-1618-R5NOA_Panel_SeekNoahsArk",
            "S-16957-R5_Astronaut_Panel_R5_Canada",
            "S-169802-R5_Animal_Clue_Panel_R5_Canada",
            "S-16201-R5-DM_Palm_Tree_Panel_R5_Deck_Mount",
            "Cust1SampleCenterPunchTest",

            "S-1627-R5G_PanelAbacusGround",
            "S-1627-R5G-STL_Steel_Abacus_Panel_R5_Ground",
            "S-1619-R5G_ABC",
            "S-1619-STL-GM-R5_Steel_ABC_Panel_R5-Ground_Mount_Rev-A_01-15-13",
            "S-1683-R5G-Safety2-12_Ground",
            "S-1681-R5G-Safety2-5_Ground",
            "S-1682-R5G-Safety5-12_Ground",
            "S-1633-R5G_PanelAlphabetGround",
            "S-16802-R5G_Animal_Clue_Panel_R5-GM_11-13-13",
            "S-1652-R5G-Animal",
            "S-1657-R5G_AstronautGround",
            "S-1603-R5G_BubbleMirror",
            "S-1602-R5G_Bubble",
            "S-1632-R5G_PanelBugEyeGround",
            "S-1605-R5G_PanelClockGround",
            "S-1600-R5G_PanelCrawlThruGround",
            "S-1600-STL-C-GM-R5_Steel_Crawl_Thru_Panel-Ground_Mount_Rev-A_12-07-12",
            "PanelCustom_HDPE_Ground_R5",
            "S-1606-R5G_PanelDinoGround",
            "S-1654-R5_PanelDoor",
            "S-1653-R5_PanelDoorTall",
            "S-1625-R5G_DriverPanelSingleGround",
            "S-1625-R5G-STL_Steel_Driver_Panel_R5_Ground",
            "S-1625-2R5G_DriverPanelDualGround",
            "S-1644-R5G_PanelGearGround",
            "S-1644-R5G-STL_Steel_Gear_Panel_R5_Ground",
            "S-1626-R5G_PanelGrateGround",
            "S-1630-R5G-Hourglass",
            "S-1621-R17G_PanelThemeHouseGround",
            "S-1621-17STL-GM-R5_Steel_House_Panel_R5-Ground_Mount_Rev-A_01-15-13",
            "S-16506_Hypno_Station_R5_Rev-A_05-16-13",
            "S-1634-R5G_PanelLabyrinthGround",
            "S-1607-R5G_PanelMazeGround",
            "S-1608-R5G_PanelMemoryGround",
            "S-1609-R5G_Mirror_Ground",
            "S-1685-R5G_PanelMosaicGround",
            "S-1646-R5G-Navigator",
            "S-16431-R5G_ParachuteGround",
            "S-1610-R5G_PanelPeekGround",
            "S-1643-R5G_PanelPilotGround",
            "S-1631-R5G_PanelPinballGround",
            "S-1618-R5G-Seek",
            "S-1618-R5AVG_Aviator_Seek_Panel_Ground_Rev-A_12-06-12",
            "S-1618-R5BAS-GM_Baseball_Seek_Panel_Ground",
            "S-1618-BEACHR5G_BeachSeekPanel",
            "S-1618-Bug-R5G_BugSeekPanelGround",
            "S-1618-FARMR5G_PanelSeekFarm_Ground",
            "S-1684-R5G_PanelSignLanguageGround",
            "S-1614-R5G_PanelSliderGround",
            "S-1615-R5_PanelStore",
            "S-1645-R5G-StoreOpen_Rev2",
            "S-1615-STL-GM-R5_Steel_Store_Panel_R5-Ground_Mount_Rev-A_01-15-13",
            "14-16-0001_Story_Panel_R5",
            "S-1656-R5G_Theater_Ground",
            "S-1616-R5G_PanelTicTacToeGround",
            "S-1616-STL-GM_Steel_Tic-Tac-Toe_Panel_R5-Ground_Mount_Rev-A_01-15-13",

            "S-1331-R5G_PanelWallGround",
            "S-1332-R5G_Wall_Panel_Tall_Ground",
            "S-1617-R5G_PanelWindowGround",
            "S-1604-R5G_PanelChimeGround_StandardLib",
            "S-1604-STL-R5G_Steel_Chime_Panel_Ground_StandardLib",
            "S-1638-FP-R5G_PanelPicketFence_Ground",
            "Custom_Tall_Panel_GM",
            "S-1618-NOA-R5G_Panel_SeekNoahsArk_Ground",

            "S-16957-R5G_Astronaut_Panel_R5_Canada",
            "S-169802-R5G_Animal_Clue_Panel_R5_Canada",
            "S-16201-R5-GM_Palm_Tree_Panel_R5_Ground_Mount",

            "S-1687-R5_Chime_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1687-R5_Chime_Panel_Assembly_ADA_BD_Rev2",
            "S-1628-R5_Driver_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1628-R5_Driver_Panel_Assembly_ADA_BD_Rev2",
            "S-1688-R5_Maze_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1688-R5_Maze_Panel_Assembly_ADA_BD_Rev2",
            "S-1686-R5_PanelInclusiveMosaic_Elevated_Rev2",
            "S-1686-R5_PanelInclusiveMosaic_ADA_BD_Rev2",
            "S-1629-R5_Slider_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1629-R5_Slider_Panel_Assembly_ADA_BD_Rev2",

            "S-1687-R5_Chime_Panel_Assembly_ADA_Rev2",
            "S-1628-R5_Driver_Panel_Assembly_ADA_Rev2",
            "S-1688-R5_Maze_Panel_Assembly_ADA_Rev2",
            "S-1686-R5_PanelInclusiveMosaic_StandAlone_Rev2",
            "S-1629-R5_Slider_Panel_Assembly_ADA_Rev2",

            "S-1627-R5I_PanelAbacusFreestanding",
            "S-1627-R5G-STL_Steel_Abacus_Panel_R5_Independent",
            "S-1619-R5I_ABC_Freestanding",
            "S-1619-STL-GM-R5_Steel_ABC_Panel_Independent",
            "S-1683-R5G-Safety2-12_Independent",
            "S-1681-R5G-Safety2-5_Independent",
            "S-1682-R5G-Safety5-12_Independent",
            "S-1633-R5G_PanelAlphabetFreestanding",
            "S-16802-R5G_Animal_Clue_Panel_R5-GM_11-13-13_Independent",
            "S-1652-R5G_AnimalFreestanding",
            "S-1657-R5G_AstronautFreestanding",
            "S-1603-R5I_BubbleMirror",
            "S-1632-R5G_PanelBugEyeGround_Freestanding",
            "S-1605-R5G_PanelClock_Independent",
            "S-1600-R5I_PanelCrawlThruFreeStanding",
            "S-1600-STL-C-GM-R5_Steel_Crawl_Thru_Panel_Freestanding",
            "PanelCustom_HDPE_Independent_R5",
            "S-1606-R5G_PanelDinoFreestanding",
            "S-1654-R5_PanelDoor_Independent",
            "S-1625-IR5_DriverPanelSingleFreestanding",
            "S-1625-R5G-STL_Steel_Driver_Panel_R5_Independent",
            "S-1625-2IR5_DriverPanelDualFreestanding",
            "S-1644-R5G_PanelGear_Independent",
            "S-1644-R5G-STL_Steel_Gear_Panel_R5_Independent",
            "S-1630-R5G_Hourglass_Independent",
            "S-1621-R17G_PanelThemeHouse_Independent",
            "S-16506-R5G_Hypno_Station_Panel_Independent",
            "S-1634-R5G_PanelLabyrinth_Independent",
            "S-1607-R5G_PanelMaze_Independent",
            "S-1608-R5G_PanelMemory_Independent",
            "S-1609-R5G_Mirror_Independent",
            "S-1685-R5I_PanelMosaicFreestanding",
            "S-1646-R5G_Navigator_Independent",
            "S-16431-R5G_Parachute_Independent",
            "S-1610-R5G_PanelPeek_Independent",
            "S-1643-R5I_PanelPilotFreestanding",
            "S-1631-R5G_PanelPinball_Independent",
            "S-1655-3R5I_ReachPanel36_Independent",
            "S-1655-4R5I_ReachPanel48_Independent",
            "S-1655-5R5I_ReachPanel60_Independent",
            "S-1618-IR5-Seek",
            "S-1618-R5AVG_Aviator_Seek_Panel_Independent",
            "S-1618-R5BAS-GM_Baseball_Seek_Panel_Independent",
            "S-1618-BEACHR5I_BeachSeekPanel",
            "S-1618-Bug-R5G_BugSeekPanel_Independent",
            "S-1618-FARMR5G_PanelSeekFarm_Independent",
            "S-1684-R5G_PanelSignLanguage_Independent",
            "S-1614-R5G_PanelSlider_Independent",
            "S-1615-R5_PanelStoreFreestanding",
            "S-1645-R5I-StoreOpen_FreeStanding_Rev2",
            "S-1615-STL-GM-R5_Steel_Store_Panel_Independent",
            "S-16071-R5G_Story_Panel_Independent",
            "S-1656-R5G_Theater_Independent",
            "S-1616-R5G_PanelTicTacToe_Independent",
            "S-1616-STL-GM-R5_Steel_Tic-Tac-Toe_Panel_Independent",
            "S-1331-R5G_PanelWall_Independent",
            "S-1332-R5G_Wall_Panel_Tall_Independent",
            "S-1333-R5G_Seat_Panel_Independent",
            "S-1333-R5G-T_Seat_Tall_Independent",

            "S-1617-R5G_PanelWindow_Independent",
            "S-1604-R5G_PanelChime_Independent_StandardLib",
            "Custom_Tall_Panel_Independent",
            "S-1618-NOA-R5G_Panel_SeekNoahsArk_Independent",
            "S-16201-R5-GM_Palm_Tree_Panel_R5_Freestanding",
            "S-1638-FP-R5G_PanelPicketFence_Independent",

            "S-18012-R5_2-Post_Steel_Shade_Roof_R5_Rev-B_07-06-11",
            "S-18017-R_3-Post_Shade_Roof_R5_Rev-B_07-06-11",
            "S-18025-R5CAP_Baseball_Cap_Roof_R5_Rev-A_01-13-12",
            "S-18015-R5_Curved_Steel_Shade_Roof_R5_Rev-B_07-06-11",
            "S-1808-2R5STL_DoubleSteelGableRoofR5_09-13-10",
            "S-1808-R5STL_SingleSteelGableRoofR5",
            "S-18016-R5_Steel_Gable_Shade_Roof_R5_Rev-B_07-06-11",
            "S-1803-R5STL_Steel_Hex_Roof_R5_Rev-B_07-06-11",

            "Corrugated_Steel_Hex_Roof",
            "S-1806-R5STLCUP_Extended_Steel_Hex_Roof_R5_Rev-A_01-16-12",
            "S-1806-R5STL_Extended_Steel_Hex_Roof_R5_Rev-A_02-28-11",
            "S-18025-R_Hex_Umbrella_Roof_R5_Rev-F_07-06-11",
            "S-18025-R5_Hex_Umbrella_Roof_Over_Gap",
            "S-18024-R5_Large_Umbrella_Roof",
            "S-1828_Large_Umbrella_Roof_Flag_Rev-A_06-22-12",
            "S-1807-R5STL_Steel_Pyramid_Roof_R5_Rev-C_07-06-11",
            "S-1807-STLOH-R5_Steel_Pyramid_Roof-12_Overhang",
            "S-18011-R5_Steel_Quad_Roof_R5_Rev-D_07-06-11",
            "S-18011-CUPR5_RoofSteelQuadR5withCupola_10-08-10",
            "S-18014-R5_Steel_Slanted_Roof_R5_Rev-B_07-06-11",
            "S-18013-R5_Tri_Shade_Roof_R5_Rev-B_07-06-11",
            "S-1804-STL_Steel_Arch_R5_Rev-D_07-06-11",
            "S-18061-R5_Corrugated_Extended_Steel_Hex_Roof_R5",
            "S-18094-4R5_Quad_Corrugated_Gable_Roof_R5",
            "S-18024-R51P_Large_Single_Post_Umbrella_Roof_R5_Rev-C_07-06-11",
            "S-18023_Small_Umbrella_Roof_R5_Rev-B_07-06-11",
            "S-1804-R5_Roof_Arch_R5_Rev-A_07-06-11",
            "S-1804-SIGN-R5_Roof_Arch_w_Sign_R5",
            "S-1805-R5_Arch_Roof_R5_Rev-B_07-06-11",
            "S-1805-R5_Arch_Roof_R5_Rev-B_07-06-11_Addition",
            "S-1806-R5_Extended_Hex_Roof_R5_Rev-E_07-06-11",
            "S-1806-R5_Extended_Hex_Roof_R5_Rev-E_07-06-11_6_Post",
            "S-1808-R5_Poly_Gable_Roof_R5_Rev2",
            "S-1803-R5_Hex_Roof_R5_Rev-H_07-06-11",
            "S-1803-R5_Hex_Roof_R5_Rev-H_07-06-11-4_Post",
            "S-1803-1821-R5_Hex_Roof_w_Flag",
            "S-1803-1821-R5-4P_Hex_Roof_4_Post_w_Flag",
            "S-1806-R5-2_Mega_Extended_Hex_Roof_R5_Rev-A_07-06-11",
            "S-1806-R5-2_Mega_Extended_Hex_Roof_R5_Rev-A_07-06-11_8_Pos",
            "S-18018-R5_Peaked_Roof_R5_Rev-A_07-06-11",
            "S-18018-R5_Peaked_Roof_R5_Rev-A_07-06-11_w_Flag",
            "S-1809-R5_Village_Roof_R5_Rev-D_07-06-11",
            "S-1807-R5_Shingled_Square_Roof_R5_Rev-D_07-06-11",
            "S-1825-R5_Shingled_Pyramid_Roof_Flag_R5_Rev-A_01-18-12",
            "S-18093-R5_TreeHouse_Roof",
            "S-18021-R5_Shade_Canopy_10_x_10_R5",
            "S-18022-R5_Shade_Canopy_12_x_12_R5",
            "S-18026-R5_HexShadeCanopy",
            "S-18027-R512_12_Canopy_Shade_Roof_R5_Rev-A_11-21-11",
            "S-18027-R5_20_Canopy_Shade_Roof_Rev-C_11-21-11",
            "S-18028-R514_14_Hex_Canopy_Shade_Roof_Rev-A_01-15-13",
            "S-18030-4R5_Orbital_Shade_4-Post_R5",

            "S-19477-R5_Airliner_Tail_Tipper",
            "S-1680-CBN_Airliner_Cabin_Doorway",
            "S-1680-CRG_Airliner_Cargo_Window_Right",
            "S-1680-CRGL_Airliner_Cargo_Window_Left",
            "S-1680-CST_Airliner_Cabin_Step",
            "S-1680-CWL_Airliner_Control_Window_Left",
            "S-1680-CWR_Airliner_Control_Window_Right",
            "S-1680-MZE_Airliner_Maze_Panel",
            "S-1680-NSE_Airliner_Observation_Nose",
            "S-1680-WIN_Airliner_Window",
            "S-1680-ACC_Airliner_Access_Panel",

            "S-16211-BDG_Castle_Arch_Bridge_R5",
            "S-12371-CST54_Castle_Wall_Climber_54_R5",
            "S-12371-CST48_Castle_Wall_Climber_48_R5",
            "S-16211-60ACC_Castle_Access_Crenel_60_Panel_R5",
            "S-16211-60ARCC_Castle_Archers_Crenel_Window_60_R5",
            "S-16211-60CANC_Castle_Cannon_Crenel_Panel_60_R5",
            "S-16211-TWRB_Castle_Tower_Battlement_R5",
            "S-16211-60ENTC-DM_Castle_Entry_Crenel_Panel_60_R5",
            "S-16211-60TTTC_Castle_Tic-Tac-Toe_Crenel_Panel_60_R5",
            "S-16211-ACC_Castle_Access_Crenel_Panel_R5",
            "S-16211-CANC_Castle_Cannon_Crenel_Panel_R5",
            "S-16211-TWR_Castle_Tower_R5",
            "S-16211-60TEC_Castle_Twister_Slide_Entry_Panel_R5",
            "S-16211-DOR_Castle_Doorway_R5",
            "S-16211-STR_Castle_Store_R5",
            "S-16211-4GD_Castle_Ground_To_Deck_Climber_48_R5",
            "S-16211-54WAL_Castle_Wall_54_R5",
            "S-16211-60DOR_Castle_Doorway_60_R5",
            "S-16211-60WIN_Castle_Window_60_R5",
            "S-16211-60WAL_Castle_Wall_60_R5",

            "S-16502_Circus_Clown_Window_Panel_R5",
            "S-16501_Fortune_Teller_Panel_R5",
            "S-16505_Fun_House_Door_Panel_60_R5",
            "S-16503_Fun_House_Door_Panel_Turn_Back_60_R5",
            "S-16504_Fun_House_Ghost_Panel_60_R5",
            "S-1343-R560_Funhouse_Escaped_Cage_Wall_60_R5",

            "S-1346-POL-R5G_City_Scape_Lock-Up_60_R5",
            "S-1689-BDG-R5_City_Scape_Arch_Bridge",
            "S-1689-BKW-R5_City_Bank_Window_Panel",
            "S-1689-APT-R5_City_Apartment_Window_Panel",
            "S-1689-FCW-R5_City_Factory_Window_Panel",
            "S-1689-FHW-R5_City_FireStation_Window_Panel",
            "S-1689-PLW-R5_City_Police_Panel",
            "S-1623-R5FT_Fire_Truck_Assembly_R5",
            "S-1689-CLK_City_Scape_Clock_Panel_R5",
            "S-1689-AVTRF_Aviation_Air_Traffic_Window_R5",
            "S-1689-RCD_Aviation_Radio_Control_Door_R5",
            "S-1689-AVMEM_Aviation_Memory_Panel_R5",
            "S-1689-TSW_Train_Station_Window_R5",
            "S-1689-TSTTT_Train_Station_Tic-Tac-Toe_60in_R5",
            "S-1689-TCLK_Train_Station_Clock_R5",
            "S-1689-TSTE_Train_Station_Twister_Slide_Entry_R5",
            "S-1689-DUT-R5_City_Scape_Drive-Up_Teller_R5",
            "S-1689-ATM-R5G_City_Bank_ATM_Panel_Ground",
            "S-1689-VLT-R5G_City_Scape_Vault_Crawl_Thru_Ground",
            "S-1689-CRN-R5G_City_CornerStore_Door_Panel_Ground",
            "S-1689-DRY-R5G_City_DryGoods_Panel_Ground",
            "S-1689-GEAR-R5G_City_Scape_Gear_Panel_Ground",
            "S-1689-FHT-R5G_City_FireEquipment_Panel_Ground",
            "S-1689-PLW-R5G_City_Police_Panel_Ground",
            "S-1689-AVGWN_Aviation_Window_G_R5",
            "S-1689-AVSK_Aviation_Seek_Panel_G_R5",
            "S-1689-TSD_Train_Station_Doorway_G_R5",
            "S-1689-TSWLG_Train_Station_Wall_60in_G_R5",
            "S-1689-TSSWG_Train_Station_Switch_Panel_60in_G_R5",
            "S-1689-TSBT_Train_Station_Ticket_Booth_G_R5",
            "S-1689-TSSK_Train_Station_Seek_Panel_60in_G_R5",
            "S-1689-ATM-R5G_City_Bank_ATM_Panel_Independent",
            "S-1689-DUT-R5_City_Scape_Drive-Up_Teller_Ind",
            "S-1689-VLT-R5G_City_Scape_Vault_Crawl_Thru_Ind",
            "S-1689-CRN-R5G_City_CornerStore_Door_Panel_Ind",
            "S-1689-DRY-R5G_City_DryGoods_Panel_Independent",
            "S-1689-FHT-R5G_City_FireEquipment_Panel_Ind",
            "S-1689-GEAR-R5G_City_Scape_Gear_Panel_Ind",
            "S-1689-PLW-R5G_City_Police_Panel_Ind",
            "S-1689-PRD_City_Scape_Produce_Panel_Ind",
            "S-18018-SNR_Peaked_Sunburst_Roof_R5",
            "S-18071-R5CTY_City_Scape_Steel_Pyramid_Roof_R5",
            "S-1671-INT_F-35_Intake_Panel_R5",
            "S-1671-TAIL_F-35_Tail_Assembly_R5",
            "S-1471-R5F35_F-35_Wing_Traverse_R5_Left",
            "S-1471-R5F35_F-35_Wing_Traverse_R5_Right",
            "S-1413-R10F35_F-35_Double_Track_Rides_120_R5",

            "S-1328-TS-R5_Curved_Tall_Store",
            "S-1328-UP-R5_CurvedWallAboveWallR5",
            "S-1328-TL-R5_CurvedTallWallGroundR5",

            "PanelThemeFarmWallR5",
            "PanelThemeFarmerR5",
            "PanelThemeFarmTractorDriverR5",
            "S-1642-DWL-R5_Barn_Dairy_Wall_R5",
            "S-1642-DFM-R5_Barn_Dairy_Farmer_Panel_R5",
            "PanelThemeFarmBarnR5",
            "PanelThemeFarmWallGroundR5",
            "PanelThemeFarmer_GroundR5",
            "PanelThemeFarmStableR5",
            "PanelThemeFarmTractorDriverR5_Ground",
            "S-1642-DWL-GR5_Barn_Dairy_Wall_Ground_R5",
            "S-1642-DFM-GR5_Barn_Dairy_Farmer_Ground_Panel_R5",
            "S-1642-DFM-GR5_Barn_Dairy_Farmer_Panel_Independent_R5",
            "S-1642-DWL-GR5_Barn_Dairy_Wall_Independent_R5",
            "S-1642-RBP_PanelThemeFarmBarn_Independent_R5",
            "S-1642-RFPG_PanelThemeFarmer_Independent_R5",
            "S-1642-RFWG_PanelThemeFarmWall_Inedpendent_R5",
            "S-1642-RSP_PanelThemeFarmStable_Independent_R5",
            "S-1642-RTPI_PanelThemeFarmTractorDriver_Independent_R5",

            "S-18092-R5_Barn_Roof_R5",
            "RoofSteelSiloR5",
            "S-18092-23R5_Barn_Roof_R5-Two-Thirds",
            "S-18092-1R5_Barn_Roof_Single_R5",

            "S-1360-1672-FIRE_Lookout_Station_Fire_Danger_Sign",
            "S-1672-DOR_Lookout_Station_Doorway",
            "S-1672-WIN_Lookout_Station_Window",
            "S-1672-36B-GRD_Lookout_Station_Base_Rock_w_Girder",
            "S-1672-36B_Lookout_Station_Base_Rock",

            "S-1679-R5_PanelBell",
            "S-1604-R5_Chime",
            "S-1604-STL-DM_Steel_Chime_Panel_R5-Deck_Mount_Rev-A_01-15-13",
            "S-1658-R5_Drum",
            "S-16791-R5_PanelMusicGuitar",
            "S-1678-R5_Panel_Horn_Elevated",
            "S-16793-R5_PanelKeyboard",
            "S-16792-R5_PanelMusicNotes",
            "S-169793-R5_Keyboard_Panel_R5_Canada",

            "S-1679-R5G_PanelBellGround",
            "S-1604-R5G_PanelChimeGround",
            "S-1604-STL-GM-R5_Steel_Chime_Panel_Rev-A_01-15-13",
            "S-1658-R5G_DrumGround",
            "S-16791-R5G_PanelGuitar_Ground",
            "S-1678-R5G_Panel_Horn_Ground",
            "S-16793-R5G_PanelKeyboard_Ground",
            "S-16792-R5G_PanelMusicNotes_Ground",
            "S-169793-R5G_Keyboard_Panel_R5_Canada",

            "S-1679-R5G_PanelBell_Independent",
            "S-1604-R5G_PanelChime_Independent",
            "S-1658-R5G_DrumPanel_Independent",
            "S-16791-R5G_PanelGuitar_Independent",
            "S-1678-R5I_Panel_Horn_FreeStanding",
            "S-16793-R5G_PanelKeyboard_Independent",
            "S-16792-R5G_PanelMusicNotes_Independent",

            "S-16461-HW_Ship_Half_Walls_R5",
            "S-1820-R5-RPRT_Pirate_Flag_R5",
            "S-1835-PRT_Pirate_Ship_Mast_Booms_R5",
            "S-1836-R5_Ship_Crows_Nest_R5",
            "S-1676-RVKSAIL_Ship_Sail_R5",
            "S-16461-ACCO_Ship_Access_Panel_Outside_R5_Left",
            "S-16461-ACC_Ship_Access_Panel_R5_Right",
            "S-16461-BD_Ship Below_Deck_Panel_R5",
            "S-16461-BOW_Pirate_Ship_Bow_Assembly_R5",
            "S-16461-CAN_Ship_Cannon_Panel_R5_Left",
            "S-16461-CAN_Ship_Cannon_Panel_R5_Right",
            "S-16461-CPAC_Ship_Captains_Access_Panel_R5",
            "S-16461-CPBD-P_Captains_Port_Panel_Below",
            "S-16461-CPBD-S_Captains_Starboard_Panel_Below",
            "S-16461-CWIN_Ship_Captains_Window_Panel_R5_Right",
            "S-16461-CWIN_Ship_Captains_Window_Panel_R5_Left",
            "S-16461-FILL-12_Ship_Filler_Panel_12_R5",
            "S-16461-MAZE_Ship_Pirate_Maze_Panel_R5",
            "S-16461-PH_Ship_Porthole_Panel_R5_Left",
            "S-16461-PH_Ship_Porthole_Panel_R5_Right",
            "S-16461-STEP_Ship_Step_Panel_R5",
            "S-16461-STEP-24_Ship_Step_Panel_24_R5",
            "S-16461-WH_Ship_Wheel_House_R5",
            "S-16461-TE_Pirate_Twister_Slide_Entry_Panel_R5",
            "S-16461-ACC_Ship_Access_Panel_R5_Left",
            "S-16461-FILL-24_Ship Filler_Panel_24_R5",

            "S-13572-RSPC_Space_Port_Barrier_Wall_R5",
            "S-13572-RSPC-T_Space_Port_Barrier_Wall_w_Telescope_R5",
            "S-1309-RSPC_Space_Port_Half_Wall_Set",
            "S-13572-R21_Space_Port_Upper_Barrier_Wall_21_C_To_C",
            "S-1310-RSPC-R5_Space_Port_Transition_Wall",
            "Rocket_Upper_Barrier_36",
            "S-1309-RSPC-R_Space_Port_Half_Wall_Right",
            "S-1309-RSPC-L_Space_Port_Half_Wall_Left",
            "S-15527-R_Rocket_Docking_Bridge",
            "S-16571-BST_Rocket_Booster_Assembly",
            "S-1211-24RSPC-L_Space_Port_StepFiller_L",
            "S-1211-24RSPC-R_Space_Port_StepFiller_R",

            "S-16571-WING_Rocket_Wing",
            "S-16571-COM_Rocket_Command_Console",
            "S-16571-DD_Rocket_Deck_to_Deck",
            "S-16571-NAV_Rocket_Navigation_Console",
            "S-16571-GEAR_Rocket_Gear_Panel",
            "S-16571-OB_Rocket_Observation_Panel",
            "S-16571-OB-G_Rocket_Observation_Panel_Ground",
            "S-16571-SEAT_Rocket_Play_Seat",
            "S-16571-SIDE_Rocket_Side_Panel",
            "S-16572-MOS_Space_Port_Mosaic_Panel",
            "15-16-0001_Letter_Match_Galaxy_Panel_R5",
            "S-16572-TB36_Space_Port_Tower_Base_36inch",
            "S-16572-TB42_Space_Port_Tower_Base_42in",
            "S-18572-R_Space_Port_Control_Tower_Roof",
            "S-18461-R5_Rocket_Nose_Cone",

            "Ship_BowSetPanelR5",
            "Panel_Ship_Porthole_R5",
            "Ship_PortholeWall_PortR5",
            "Ship_PortholeWall_StarboardR5",
            "Panel_Ship_Porthole_Tall_R5",
            "Ship_PortholeWall-w-Telescope_PortR5",
            "Ship_PortholeWall-w-Telescope_StarboardR5",
            "Panel_Ship_Below_Deck_R5",
            "Ship_ClimberPanel",
            "Panel_Ship_Curved_Climber_R5",
            "Ship_AftFiller_24R5",
            "Ship_CurvedFillerPort_24_R5",
            "Ship_CurvedFillerStarboard_24_R5",
            "Ship_BelowDeckStraightFiller_24R5",
            "Mast_Boom_R5",

            "S-1677-R5_TreeHouse_Access_Panel",
            "S-1677-TE_TreeHouse_Twister_Slide_Entry_Panel_R5",
            "S-1674-ACC_Western_Access_Panel_R5",
            "S-1832-PST_Stove_Pipe_Post_Mount_07-08-14",
            "S-1847-LR5_EvergreenTopperLarge_Rev2",
            "S-1847-S-R5_EvergreenTopper_Rev2",
            "S-1820-3R5_Flag_on_Post",
            "S-1820-R5_FlagOnPost",
            "S-1844-R_Free_Form_Post_Topper_Medium_R5_Rev-C_11-06-13",
            "S-1843-R_Free_Form_Post_Topper_Small_R5_Rev-C_11-06-13",
            "S-4645-R5_Compass_Medallion_Topper",
            "S-4744-R5_Cross_Medallion_Topper",
            "S-1000-R5-CUST_Custom_Medallion_Topper",
            "S-4914-R5_Kaboom_Medallion_Topper",
            "S-4642-R5_Night_Sky_Medallion_Topper",
            "S-4644-R5_Planet_Medallion_Topper",
            "S-4646-R5_Spiral_Medallion_Topper",
            "S-4643-R5_Sunshine_Medallion_Topper",
            "S-1840-R5_PalmPostTop",
            "S-1848_Oak_Tree_Topper",
            "S-1820-4642-R5_Side_Mount_Night_Sky_Medallion_Topper_R5",
            "S-1820-4744-R5_Side_Mount_Cross_Medallion_Topper_R5",
            "S-1820-4646-R5_Side_Mount_Spiral_Medallion_Topper_R5",

            "S-1424-R2_Double_Bar_Traverse_122_R5_Rev-B_07-21-11",
            "S-1424-R5_TraverseBarSingle",
            "S-1406-122R5_TraverseHorizontalLadder",
            "S-1406-90IR5_TraverseHorizontalLadderInclined",
            "S-1406-90R5_TraverseHorizontalLadder7Rung",
            "S-1429-R5_Horizontal_Ladder_90_Deg_R5_Rev-B_07-21-11",
            "S-1436-90R5_TraverseDomedHorizontalLadder",
            "S-1405-R5_TraverseHorizontalLadderSshaped",
            "S-1405-R5_S-shaped_Horizontal_Ladder_925x21_R5_Rev-C_07-21-11_R",
            "S-1420-RSmall_Horizontal_Ladder_360_Small_R5_Rev-A_07-21-11",
            "S-1407-R5_Snake_Traverse_R5_Rev-B_07-19-11",
            "S-1410-122R5_TraverseLoop122",
            "S-1410-R90_Loop_Traverse_90_R5_06-30-14",
            "S-1411-R5_S-Shaped_Loop_Traverse_R5_Rev-D_07-20-11_L",
            "S-1411-R5_S-Shaped_Loop_Traverse_R5_Rev-D_07-20-11_R",
            "S-1409-R590_RingTraverse90R5_RevC_05-04-11",
            "S-1408-RX2_DoubleRingTraverse122R5_RevD_05-04-11",
            "S-1409-R5_TraverseRingSshaped6Rung925x21",
            "S-1409-R5-L_Ring_Traverse_S-Shaped_122_R5-Left_Rev-D_02-04-13",
            "S-1409-R5_TraverseRingSshaped122x21",
            "S-1408-R5_RingTraverse_122R5_RevE_05-04-11",
            "S-1418-R_Serpent_Traverse_R5_Rev-B_07-19-11",
            "S-1425-R_Serpent_Net_Traverse_R5_Rev-B_07-19-11",
            "S-1416-122R5_TraverseSlider",
            "S-1416-785R5_TraverseSlider",
            "S-1416-R5_Slider_Traverse_R5_Rev-E_07-19-11",
            "S-1432-R5_SpiralTraverseR5_Rev-A_1-3-11",
            "S-1413-R10_TrackRide122R5",
            "S-1413-R10-48_TrackRideDual122R5_NoOffset",
            "S-1417-R5_WallTraverse_FourSection",
            "S-1417-R5_WallTraverse_Single",
            "S-1421-R5_Wheel_Traverse_R5_Rev-D_07-20-11",
            "S-1430-R_WideHorizontalLadderTraverseR5_Rev2",
            "S-1413-R590_Track_Ride_90_In_R5",
            "S-1421-R120_Wheel_Traverse_R5",

            "Caboose (807) Panel |S-16751-0449-CBS-R5_Train_Caboose_807_Panel",
            "Caboose Cargo Access Door R5 (Left) |S-16751-CAD-L-R5_Caboose_Cargo_Access_Door_R5_Left",
            "Caboose Cargo Access Door R5 (Right) |S-16751-CAD-R-R5_Caboose_Cargo_Access_Door_R5_Right",
            "Caboose Door Panel |S-16751-DR-R5_Train_Caboose_Door_Panel",
            "Caboose Panel |S-16751-0443-CBS-R5_Train_Caboose_Panel",
            "Coal Panel (Left) |S-16751-CC-0443-R5_Train_Coal_Car_Left_Panel",
            "Coal Panel (Right) |S-16751-CC-0443-R5_Train_Coal_Car_Panel",
            "Passenger Car (807) Panel |S-16751-0449-CAR-R5_Train_Passenger_Car_807_Panel",
            "Passenger Car Panel |S-16751-0443-CAR-R5_Train_Passenger_Car_Panel",
            "Passenger Cargo Access Door R5 (Left) |S-16751-CAD-L-R5_Passenger_Cargo_Access_Door_R5_Left",
            "Passenger Cargo Access Door R5 (Right) |S-16751-CAD-R-R5_Passenger_Cargo_Access_Door_R5_Right",
            "Passenger Door Panel |S-16751-DR-R5_Train_Passenger_Car_Door_Panel",
            "Train Engine Chime Panel |S-16751-CHM_Train_Engine_Chime_Panel",
            "Train Horn Panel |S-16751-HRN-R5_Train_Engine_Horn_Panel",
            "Train Extension - Caboose |S-16751-EX12-R5_Train_Caboose _Panel_Extension",
            "Train Extension - Passenger |S-16751-EX12-R5_Train_Passenger_Car _Panel_Extension",
            "Wheels Panel (Caboose) |S-16751-WHL-R5_Train_Caboose_Wheels_Panel",
            "Wheels Panel (Engine) |S-16751-WHL-R5_Train_Engine_Wheels_Panel",
            "Wheels Panel (Passenger) |S-16751-WHL-R5_Train_Passenger_Wheels_Panel",

            "Caboose Roof |S-18075-R5_Train_Caboose_6Post_Roof",
            "Engine Roof |S-18073-R5_Train_Engine_4Post_Roof",
            "Passenger Car Roof |S-18074-R5_Train_Passenger_6Post_Roof",

            "Log Crawl Tube |S-1677-R5_Log_Tube",
            "Tree House Bench |S-1960-TH-R5_TreeHouseBench",
            "Tree House Access Panel |S-1677-R5_TreeHouse_Access_Panel",
            "Tree House Side Entry |S-1677-SEP-DM-R5_TreeHouseSideEntry",
            "Tree House Window |S-1677-WND-DM-R5_TreeHouseWindowPanel",
            "Tree House Ranger Station Panel (G) |S-1677-RNG-GM-R5_TreeHouseRangerStationGround",
            "Tree House Ranger Station Panel (I) |S-1677-RNG-GM-R5_TreeHouseRangerStation_Independent",
            "Tugboat Deck to Deck Ladder (60in Rise) |S-1242-1647-R5APL_Tugboat_DecktoDeckLadder_R5",
            "S-1647-R5STK_Tugboat_Roto_Stacks_R5",
            "S-1647-R5BOW_Tugboat_Bow_R5",
            "S-1647-R5BRG_Tugboat_Bridge_Panel_R5",
            "S-1647-R5BUY_Tugboat_Buoy_Panel_R5",
            "S-1647-R5FND_Tugboat_Fender_Panel_R5",
            "S-1647-R5HW_Tug_Boat_Half_Walls",
            "S-1647-R5VS2_Tugboat_Vertical_Step_Filler_ 24_R5",
            "S-1647-R5WIN_Tugboat_Window_Panel_R5",
            "S-1676-RVKSAIL_Viking_Sail",
            "S-1676-RDRGHD_Viking_Bow_Dragonhead",
            "S-1676-RDRGTL_Viking_Stern_Tail",
            "S-1646-R5TC_Viking_Treasure_Panel",
            "S-1676-R5-BBL_Viking_Bubble_Panel",
            "S-1676-R5-DTB_Viking_Dino_Panel",
            "S-1676-RVIK_Viking_Panel",
            "S-1676-R5-TTT_Viking_TicTacToe_Panel",
            "S-1646-R5TCG_Viking_Treasure_Panel",
            "S-1676-RVIKG_Viking_Panel",
            "S-1530-R5_RicketyBridge",

            "S-1674-HTL_Western_Hotel_Window_Panel_R5",
            "S-1674-LOOK_Western_Lookout_Panel_R5",
            "S-1674-SHF_Western_Sheriff_Window_Panel_R5",
            "S-1674-ACC_Western_Access_Panel_R5",
            "S-1674-TTT_Western_Tic-Tac-Toe_Panel_R5",
            "S-1674-WIN_Western_Window_Panel_R5",
            "S-1674-BKHD_Western_Bank_Header_R5",
            "S-1674-BCH_Western_Bench_Panel_R5",
            "S-1674-BW_Western_Boardwalk",
            "S-1674-2BW_Western_Boardwalk_2Deck",
            "S-1343-WST_Western_Escaped_Jail_Wall_R5",
            "S-1674-JAIL_Western_Jail_Window_Panel_R5",
            "S-1674-OPN_Western_Open_Door_Entry_R5",
            "S-1674-PLYR_Western_Player_Piano_Panel_R5",
            "S-1674-POF_Western_Post_Office_Panel_R5",
            "S-1674-SLHD_Western_Saloon_Header_R5",
            "S-1674-SAL_Western_Saloon_Entry_R5",
            "S-1674-SEEK_Western_Theme_Seek_Panel",
            "S-1674-TRD_Western_Trader_Entry_R5",
            "S-1343-WST_Escaped_Jail_Wall_Independent_R5",
            "S-1674-JAIL_Jail_Window_Panel_Independent_R5",

            "S-1309-R35-Half_Walls_R35-Rev_D_10-18-10_1L",
            "S-1309-R35-Half_Walls_R35-Rev_D_10-18-10_1R",
            "S-1206-12R35_12_ADA_Steps_w_Walls_R35_Rev-I_07-14-11",
            "S-1206-18R35_18_ADA_Steps_w_Walls_R35_Rev-I_07-14-11",
            "S-1206-24R35_24_ADA_Steps_w_Walls_R35_Rev-I_07-14-11",
            "S-1206-30R35_30_ADA_Steps_w_Walls_R35_Rev-I_07-14-11",
            "S-1206-36R35_36_ADA_Steps_w_Walls_R35_Rev-I_07-14-11",
            "S-1206-42R35_42_ADA_Steps_w_Walls_R35_Rev-I_07-14-11",
            "S-1206-48R35_48_ADA_Steps_w_Walls_R35_Rev-I_07-14-11",
            "S-1327-R35_Curved_Access_Wall_R35_RevA_10-17-10",
            "S-1314-R35L_Access_Wall_R35_Left_Rev-C_09-08-11",
            "S-1314-R35R_Access_Wall_R35_Right_Rev-C_09-08-11",
            "S-16891-R35_Multi-Length_Barrier_Panel_R35_Rev-A_02-08-12",
            "S-1109-R35_Balcony_Deck_R35",
            "S-1109-R35-T_Balcony_Deck_w_Telescope_R35",
            "S-1109-R35-MT_Balcony_Deck_w_Wheel_R35",
            "S-1309-R35-Half_Walls_R35-Rev_D_10-18-10",
            "S-1309-R35-Half_Walls_R35-Rev_D_10-18-10-1_L",
            "S-1309-R35-Half_Walls_R35-Rev_D_10-18-10-1_R",
            "S-1309-ADA-L-R35_WallHalfLeftADA",
            "S-1309-ADA-R-R35_WallHalfRightADA",
            "S-1109-R35-OB_ObservationDeck-R35",
            "S-1109-R35-OB-T_ObservationDeck-w-Telescope-R35",
            "S-1109-R35-OB-W_ObservationDeck-w-Wheel-R35",
            "S-1301-24R35_WallPoly",
            "S-1301-30R35_WallPoly",
            "S-1301-36R35_WallPoly",
            "S-1301-42R35_WallPoly",
            "S-1301-48R35_WallPoly",
            "S-1301-R35_WallPolyStandard",
            "S-1109-LRG-R35_PromenadeDeck",
            "S-1109-R35-SPN_SpinnerDeck-R35",
            "S-1328-1830-R35_CurvedWallwithTelescope",
            "S-1328-R35_CurvedSteelWall",
            "S-1325-R35_Wall_w_Telescope_2-5_R35",
            "S-1326-R35_Wall_w_Telescope_5-12_R35",
            "S-1301-R35I_WallPolyIndependent",
            "S-1301-R35STL-NODK_R35_Steel_Wall-No_Deck",

            "S-1501-42R35_BridgeArch",
            "S-1502-R35_ArchBridge84R35_RevE_05-04-11",
            "S-1502-R35STL_Steel_Arch_Bridge_84_R35_Rev-A_10-19-12",
            "S-1523-R35_Inclined_Bass_Bridge_R35",
            "S-1504-R35_BridgeBelt",
            "S-1509-42R35_Burma_Bridge",
            "S-1509-84R35_BridgeBurma",
            "S-1509-84TR35_Burma_Bridge_Traverse",
            "S-1101-R35_BridgeCurvedR35",
            "S-1514-R35_InclinedArchBridgeR35_RevC_05-04-11",
            "S-1514-84R35_Inclined_Bridge_84in_Rev2",
            "S-1505-825R35-BridgeChainNet_Rev2",
            "S-1518-R35_RibbonBridgeR35_RevD_05-04-11",
            "S-1506-R-84R35_BridgeSuspensionRails",
            "S-1506-W-84R35_BridgeSuspensionWalls_Rev2",
            "S-1507-127R35_BridgeSwinging",
            "S-1249-DDH0R35_Geo-Wave_Link_L",
            "S-1249-DDH0R35_Geo-Wave_Link_R",
            "S-1249-DDH1R35_Geo-Wave_Link_12_L",
            "S-1249-DDH1R35_Geo-Wave_Link_12_R",
            "S-1249-DDH2R35_Geo-Wave_Link_24_L",
            "S-1249-DDH2R35_Geo-Wave_Link_24_R",
            "S-1516-R35_Drop_Loop_Link_84_R35_Rev-A_12-20-11",
            "S-1508-84R35_LinkLoopInclined84",
            "S-1515-R35_Raised_Loop_Link_84",
            "S-1512-R35_Step_Link_84_R35_Rev-A_10-25-11",
            "S-1519-84R35_MarshBridge",
            "S-1516-R35-PST_DropLoopLinkToPost84_RevA_05-04-11",
            "S-1515-R35-PST_RaisedLoopLinkToPosts84R35_RevA_05-04-11",

            "S-1231-R35_ClimberClever42x24",
            "S-1500-2I-48R35_ClimberCrawlTubeGround_48in",

            "S-1237-3R35_V_Rock_Climber_36_R35_Rev-E_08-18-11",
            "S-1237-4R35_V_Rock_Climber_48_R35_Rev-E_08-18-11",
            "S-1237-5R35_V_Rock_Climber_60_R35_Rev-E_08-18-11",
            "S-1237-6R35_V_Rock_Climber_72_R35_Rev-E_08-18-11",
            "S-1212-3R35_VerticalStepClimber36R35_Rev2",
            "S-1212-4R35_VerticalStepClimber48R35_RevA_05-02-11",
            "S-1211-HW-18-R35_Filler18StepGround",
            "S-1211-HW-24-R35_Filler24StepGround",
            "S-1257-R35_Access_Climber_R35_RevA_11-09-10",
            "S-1259-R35_Crater_Climber_R35_RevA_11-09-10",
            "S-1267-R35_Matrix_Climber",
            "S-1283-R35_Matrix_Rope_Net_Wall_Rev-B_09-22-11",
            "S-1268-R35_Ribbon_Climber",
            "S-1269-R35_Twist_Climber_R35_84_Rev-C_11-02-10",
            "S-1258-R35_Vertical_Wave_Climber_R35_RevA_11-09-10",
            "S-1950-R35_ChainNetWall_Rev2",
            "S-1951-R35_ChainNetWallCurvedR35_Rev-C_12-31-10",
            "S-1951-R35_ChainNetWallCurved_RightSide",
            "S-1954-R35_ChainNetWallY-ShapedR35_Rev-C_12-31-10",
            "S-1952-R35_Steel_Net_Wall_R35_Rev-B_07-26-11",
            "S-1953-R35_Steel_Net_Wall_Curved_R35_Rev-B_07-26-11",

            "S-1500-30-R35_CrawlTube30Deg_Rev2",
            "S-1500-30-R35G_CrawlTube30Deg_Ground_Rev2",
            "S-1500-60-2-R35_CrawlTube60Deg",
            "S-1500-60-2-R35G_CrawlTube60Deg_Ground",
            "S-1500-60-2-R35I_CrawlTube60Deg_Independent_Right",
            "S-1500-24-2R35_CrawlTube24_2Section_R35",
            "S-1500-1R35G_CrawlTube32Ground_Rev2",
            "S-1500-2R35_CrawlTube",
            "S-1500-2R35G_CrawlTube32Ground",
            "S-1500-R35_CrawlTubeWithViewPorts_Rev2",
            "S-1500-SKY-1R35_CrawlTube3325-w-Skylight",
            "S-1500-2I-57459R35_CrawlTubeInclined12",
            "S-1500-2I-DTG-57459R35_CrawlTubeInclined12_Deck_to_Ground_Rev2",
            "S-1500-2S-R35_CrawlTubeSshaped2Section",
            "S-1500-2S-575R35_CrawlTubeSshaped57459",
            "S-1500-2S-575R35_CrawlTubeSshaped57459_Right",
            "S-1500-FLAT-2S575R35G_CrawlTubeSshaped575Ground_Left",
            "S-1500-FLAT-2S575R35G_CrawlTubeSshaped575Ground_FlatTop_Right",
            "S-1500-2S575R35G_CrawlTubeSshaped575Ground_Right_Rev2",
            "S-1500-STL-R35_CrawlTubeSteel42",
            "S-1500-STL-R35G_CrawlTubeSteel42Ground_Rev2",
            "S-1500-STL-R35I_CrawlTubeSteel42Independent_Rev3",

            "S-1107-R35_CurvedDeck-R35",
            "S-1105-R35_DeckHalf-R35",
            "S-1106-R35_DeckHalfHex4-R35",
            "S-1103-R35_DeckHalfHex5-R35",
            "S-1101-R35_DeckSquare-R35",
            "S-1102-R35_DeckTri-R35",

            "S-1236-CSM-AL",
            "S-1236-CST-AL",
            "S-1236-CM",
            "S-1236-CT",
            "S-1236-CST-CSM-CC60deg",
            "S-1236-CST-CSM-CC",
            "S-1236-2CSM-CC",
            "S-1236-2CST-CC_Rev2",
            "S-1236-CST-CSM-LC",
            "S-1236-2CSM-LC",
            "S-1236-2CST-LC",
            "S-1236-CST-CSM-LP",
            "S-1236-2CSM-LP",
            "S-1236-2CST-LP",
            "S-1236-3CSM-RL",
            "S-1236-3CST-RL",
            "S-1269-2ER_2CSM_Twist_Climber_w_Med_Caps",
            "S-1269-2ER_Twist_Climber",

            "Filler18-HalfWalls-HDPE-Usable-R35",
            "Filler24Step-Usable-R35",
            "Filler12Long_Usable-R35",
            "Filler6Long_Usable-R35",
            "Filler12_Usable",
            "Filler18_Usable",
            "Filler6_Usable",

            "S-1940-R35_Bouncer82_Rev2",
            "S-1930-R35_ChinningBar_Rev2",
            "S-1937-R35_CrunchHandle",
            "S-1812-R35_Driver_Wheel_to_Post_R3_5_Rev-E_08-08-12",
            "S-1932-R35_Hand_Spin_Cycler",
            "S-1945-R35_Orbit_Wheel",
            "S-1962-R35_Playseat",
            "S-1963-R35_SeatPostMount",
            "S-1936-R35_RingPullUp42",
            "S-1946-R35_Rocker",
            "S-1948-R35_SurfRider_Rev2",
            "S-1831-R35_Telescope_On_Post",
            "S-1947-R35_TykeTipper",

            "S-1662-R35_ABC123PanelPal",
            "S-1661-R35_BellPanelPal",
            "S-1660-R35_ClownCowboyPanelPal",
            "S-1665-R35_DialerPanelPal",
            "S-1667-R35_DriverPanelPal",
            "S-1668-R35_MatchGamePanelPal",
            "S-1663-R35_MazePanelPal",
            "S-1669-R35_MirrorPanelPal",
            "S-1666-R35_SpinnerPanelPal",
            "S-1664-R35_TicTacToePanelPal",

            "S-1627-R35_Abacus",
            "S-1619-R35-ABC",
            "S-1683-R35-Safety2-12",
            "S-1681-R35-Safety2-5",
            "S-1682-R35-Safety5-12",
            "S-1633-R35-Alphabet",
            "S-16802-R35_Animal_Clue_Panel_R35-DM",
            "S-1652-R35-Animal",
            "S-1657-R35-Astronaut",
            "S-1603-R35-BubbleMirror",
            "S-1602-R35-Bubble",
            "S-1632-R35_PanelBugEye",

            "S-1604-R35_Chime_PanelsElevated",
            "S-1605-R35-Clock",
            "PanelCustomR35",
            "S-1606-R35-Dino",
            "S-1625-R35-Driver",
            "S-1625-2R35-DualDriver",

            "S-16432-R35FP_Frog_Pilot_Panel",
            "S-1651-R35-Gadget",
            "S-1644-R35_PanelGear",
            "S-1626-R35-Grate",
            "S-1630-R35-Hourglass",

            "S-1621-R35_PanelThemeHouseWindowSquare",
            "S-1620-R35-Jump",
            "S-1634-R35_Labyrinth_Rev2",
            "S-1607-R35-Maze",
            "S-1608-R35-Memory",
            "S-1609-R35-Mirror",
            "S-1685-R35_PanelMosaic",
            "S-1646-R35_PanelNavigator",
            "S-16431-R35-Parachute",
            "S-1610-R35-Peek",
            "S-1643-R35_PanelPilot",
            "S-1631-R35-Pinball",
            "S-1655-R35-Reach36",
            "S-1655-R35-Reach48",
            "S-1655-R35-Reach60",
            "S-1618-R35-SeekAviator",
            "S-1618-FARMR35_PanelSeekFarm",
            "S-1618-R35-SeekNoahsArk",
            "S-1618-R35_PanelSeek",
            "S-1684-R35-SignLanguage",
            "S-1614-R35-Slider",
            "S-1656-R35-Theater",
            "S-1616-R35-TicTacToe",
            "S-1617-R35-Window",

            "S-1627-R35G_Abacus",
            "S-1619-R35G-ABC",
            "S-1683-R35G-Safety2-12",
            "S-1681-R35G-Safety2-5",
            "S-1682-R35G-Safety5-12",
            "S-1633-R35G-Alphabet",
            "S-1603-R35G_Bubble_Mirror_Panel_Ground",
            "S-1602-R35G_PanelBubbleGround",
            "S-1632-R35G_PanelBugEyeGround",
            "S-1604-R35G_Chime_PanelsGround",
            "S-1605-R35G-Clock",
            "S-1600-R35G-CrawlThru",
            "PanelCustomR35_Ground",
            "S-1606-R35G_PanelDinoGround",
            "S-1654-R35G-Door",
            "S-1653-R35G-DoorTall",
            "S-1625-R35G-Driver",
            "S-1644-R35G_PanelGearGround",
            "S-1626-R35G-Grate",
            "S-1630-R35G-Hourglass",
            "S-1634-R35G_Labyrinth_Panel_Ground",
            "S-1607-R35G-Maze",
            "S-1608-R35G_PanelMemory_Ground",
            "S-16431-R35G-Parachute",
            "S-1610-R35G_PeekPanel_Ground",
            "S-1643-R35G_PanelPilot",
            "S-1631-R35G-Pinball",
            "S-1618-R35G-SeekAviator",
            "S-1618-FARMR35G_PanelSeekFarmGround",
            "S-1618-R35G-SeekNoahsArk",
            "S-1618-R35G-Seek",
            "S-1614-R35G-Slider",
            "S-1615-R35G-Store",
            "S-1645-R35G-StoreOpen",
            "S-1656-R35G-Theater",
            "S-1616-R35G-TicTacToe",
            "S-1617-R35G_PanelWindowGround",

            "S-1687-R35_Chime_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1687-R35_Chime_Panel_Assembly_ADA_BD_Rev2",
            "S-1628-R35_Driver_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1628-R35_Driver_Panel_Assembly_ADA_BD_Rev2",
            "S-1688-R35_Maze_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1688-R35_Maze_Panel_Assembly_ADA_BD_Rev2",
            "S-1629-R35_Slider_Panel_Assembly_ADA_Elevated_Rev2",
            "S-1629-R35_Slider_Panel_Assembly_ADA_BD_Rev2",

            "S-1687-R35_Chime_Panel_Assembly_ADA_Rev2",
            "S-1628-R35_Driver_Panel_Assembly_ADA_Rev2",
            "S-1688-R35_Maze_Panel_Assembly_ADA_Rev2",
            "S-1686-R35_PanelInclusiveMosaic_Rev2",
            "S-1629-R35_Slider_Panel_Assembly_ADA_Rev2",

            "S-1627-R35I_Abacus",
            "S-1619-R35I-ABC",
            "S-1683-R35I-Safety2-12",
            "S-1681-R35I-Safety2-5",
            "S-1682-R35I-Safety5-12",
            "S-1633-R35I-Alphabet",
            "S-16802-R35G_Animal_Clue_Panel_R35_Independent",
            "S-1652-R35I-Animal",
            "S-1657-R35I-Astronaut",
            "S-1603-R35I_BubbleMirror_Independent",
            "S-1602-R35I_PanelBubbleFreestanding",
            "S-1632-R35G_PanelBugEyeFreestanding",
            "S-1604-R35I_Chime_PanelsIndependent",
            "S-1605-R35I-Clock",
            "S-1600-R35I-CrawlThru",
            "PanelCustomR35_Independent",
            "S-1606-R35I_PanelDino",
            "S-1654-R35I-Door",
            "S-1625-R35I-Driver",
            "S-1625-2R35I-DualDriver",
            "S-1644-R35I_PanelGearIndependent",
            "S-1626-R35I-Grate",
            "S-1630-R35I-Hourglass",
            "S-1621-R35I_PanelThemeHouseWindowSquareIndependent",
            "S-1634-R35I_Labyrinth_Independent_Rev2",
            "S-1607-R35I-Maze",
            "S-1608-R35I_MemoryFreestanding",
            "S-1609-R35I_Mirror_Independent",
            "S-1685-R35I_PanelMosaic_Independent",
            "S-16431-R35I-Parachute",
            "S-1610-R35I-Peek",
            "S-1643-R35I_PanelPilotIndependent",
            "S-1631-R35I-Pinball",
            "S-1655-3R35I_ReachPanel36_Independent",
            "S-1655-4R35I_Reach48_Independent",
            "S-1655-5R35I_ReachPanel60_Independent",
            "S-1618-R35I-Seek",
            "S-1618-R35I-SeekAviator",
            "S-1618-BUG-R35I_Bug_Seek_Panel_Independent",
            "S-1618-FARMR35I_PanelSeekFarm_Independent",
            "S-1618-R35I-SeekNoahsArk",
            "S-1684-R35I-SignLanguage",
            "S-1614-R35I-Slider",
            "S-1615-R35I-Store",
            "S-1645-R35I-StoreOpenFreestanding_Rev2",
            "S-1656-R35I-Theater",
            "S-1616-R35I-TicTacToe",
            "S-1617-R35I_WindowFreestanding",

            "S-18012-R35_2-Post_Steel_Shade_Roof_R35_Rev-C_07-06-11",
            "S-18015-R35_Curved_Steel_Shade_Roof_R35_Rev-B_07-06-11",
            "S-1808-R35STL_Steel_Gable_Roof_R35_Rev-B_07-06-11",
            "S-18016-R35_Steel_Gable_Shade_Roof_R35_Rev-B_07-06-11",
            "S-1803-R35STL_Steel_Hex_Roof_R35_Rev-A_07-06-11",
            "S-1803-R35STLCUP_Steel_Hex_Roof_w_Cupola",
            "S-1807-R35STL_Steel_Pyramid_Roof_R35_Rev-A_07-06-11",
            "S-18011-R35_Steel_Quad_Roof_R35_Rev-D_07-06-11",
            "S-18011-CUPR35_Steel_Quad_Roof_R35_with_Cupola_Rev-A_01-14-13",
            "S-18014-R35_Slanted_Steel_Shade_Roof_R35_Rev-A-07-06-11",
            "S-18013-R35_Tri_Shade_Roof_R35_Rev-B_07-06-11",
            "S-1806-R35_Extended_Hex_Roof_R35_Rev-E_07-06-11",
            "S-1806-R35_Extended_Hex_Roof_R35_Rev-E_07-06-11_6_Post",
            "S-1808-R35_Poly_Gable_Roof_R35_Rev-C_07-06-11",
            "S-1803-R35_Hex_Roof_R35_Rev-E_07-06-11",
            "S-1803-R35_Hex_Roof_R35_Rev-E_07-06-11_4_Post",
            "S-1803-1821-R35_Hex_Roof_w_Flag",
            "S-1803-1821-R35-4P_Hex_Roof_4_Post_w_Flag",
            "S-1806-R35-2_Mega_Extended_Hex_Roof",
            "S-1809-R35_Village_Roof",
            "S-1823-R35_Ribbed_Roof_w_Flag",
            "S-1802-R35_Ribbed_Roof_R35_Rev-E_07-06-11",
            "S-1807-R35_Square_Shingled_Roof_R35_Rev-G_07-06-11",

            "S-18021-R35_Shade_Canopy_10_x_10_R35",
            "S-18022-R35_Shade_Canopy_12_x_12_R35",
            "S-18026-R35_Shade_Canopy_Hex_R35",
            "S-18027-12-R35_ShadeSailCanopy12x12",
            "S-18027-12-R35_ShadeSailCanopy12x12_OverGap",
            "S-18027-R3520_20_Canopy_Shade_Roof_R35_Rev-A_11-21-11",
            "S-18027-R3520_20_Canopy_Shade_Roof_OverGap",

            "S-1820-3R35_Flag_on_Post",
            "S-1820-R35_FlagPostMount",
            "S-1839-R35_Flower_Post_Topper_Large_R35",
            "S-1838-R35_Flower_Post_Topper_Small_R35",
            "S-1845-R35_Free_Form_Post_Topper_Large",
            "S-1844-R35_Free_Form_Post_Topper_Medium",
            "S-1843-R35_Free_Form_Post_Topper_Small",
            "S-4645-R35_Compass_Medallion_Topper",
            "S-4744-R35_Cross_Medallion_Topper",
            "S-4914-R35_Kaboom_Medallion_Topper",
            "S-4642-R35_Night_Sky_Medallion_Topper",
            "S-4644-R35_Planet_Medallion_Topper",
            "S-4646-R35_Spiral_Medallion_Topper",
            "S-4643-R35_Sunshine_Medallion_Topper",
            "S-1840-R35_PalmPostTop",

            "S-1820-4744-R35_Side_Mount_Cross_Medallion_Topper_R35",
            "S-1820-4642-R35_Side_Mount_Night_Sky_Medallion_Topper_R35",
            "S-1820-4646-R35_Side_Mount_Spiral_Medallion_Topper_R35",

            "S-1424-R35_Single_Bar_Traverse_84_R35_Rev-A_07-21-11",
            "S-1424-R352_Double_Bar_Traverse_84_R35_Rev-A_07-21-11",
            "S-1420-R35_TraverseHorizontalLadder360",
            "S-1406-R35-72_Horizontal_Ladder_72_R35_Rev-A_01-14-13",
            "S-1406-84R35_TraverseHorizontalLadder",
            "S-1429-R35_Horizontal_Ladder_90_Deg_R35_Rev-A_07-21-11",
            "S-1406-84IR35_TraverseHorizontalLadderAngled_Rev2",
            "S-1436-84R35_TraverseDomedHorizontalLadder",
            "S-1405-R35_TraverseHorizontalLadderSshaped",
            "S-1405-R35_S-shaped_Horizontal_Ladder_925x21_Rev-B_07-21-11_R",
            "S-1407-R35_Horizontal_Snake_Ladder_Traverse_R35_Rev_A_05_17_2011",
            "S-1438-R35_Horizontal_Swing_Ladder_R35_Rev-A_03-19-13",
            "S-1410-R35_LoopTraverse",
            "S-1411-R35_S-Shaped_Loop_Traverse_R35_Rev-A_07-20-11_L",
            "S-1411-R35_S-Shaped_Loop_Traverse_R35_Rev-A_07-20-11_R",

            "S-1408-R35_RingTraverse84R35_RevB_05-04-11",
            "S-1409-R3590_RingTraverse90R35_RevC_05-04-11",
            "S-1408-R35X2_DoubleRingTraverse84R35_RevB_05-04-11",
            "S-1409-R35-L_Ring_Traverse_S-Shaped_84_R35-Left_Rev-D_02-04-13",
            "S-1409-R35-R_Ring_Traverse_S-Shaped_84_R35-Right_Rev-D_02-04-13",
            "S-1418-R35_Serpent_Traverse_R35_Rev-B_07-19-11",
            "S-1425-R35_Serpent_Net_Traverse_R35_Rev-A_07-19-11",
            "S-1416-R35_Slider_Traverse_R35_Rev-A_07-19-11",
            "S-1413-R3510_TrackRide122R35",
            "S-1417-R35_Climb_Wall_Traverse_R35_Rev-D_07-20-11_HTL",
            "S-1417-R35_Climb_Wall_Traverse_R35_Rev-D_07-20-11_LTH",
            "S-1421-R35_Wheel_Traverse_R35_Rev-B_07-20-11",

            "S-1270-RV_Ripple_Link_RV_Rev2",
            "S-1510-RV_Tight_Rope_Link_Rev2",
            "S-1269-RV_Twist_Link_RV_Rev2",
            "S-1541-RV_V-Rope_Net_Link_RV_Rev2",
            "S-1954-RV_Chain_Net_Wall_Y-Shaped_RV_Rev2",
            "S-1951-RV_Curved_Chain_Net_Wall_RV_Rev3",
            "S-12591-RV_Sectional_Lunar_Climber_RV_Rev-A_01-12-12_1_Section",
            "S-12591-RV_Sectional_Lunar_Climber_RV_Rev-A_01-12-12_2_Section",
            "S-12591-RV_Elevated _Sectional_Lunar_Climber_RV_1_Section",
            "S-1260-RV_Double_Lunar_Climb_Wall_RV_Rev2",
            "S-1283-RV_Matrix_Rope_Net_Wall_RV_Rev2",
            "S-1267-RV_Matrix_Steel_Net_Wall_RV_Rev-A_02-10-12",
            "S-1257-RV_Portal_Rung_Climber_RV_Rev2",
            "S-1268-RV_Ribbon_Link_RV_Rev2",
            "S-1258-RV_Wave_Rung_Climber_RV_Rev2",
            "S-21004-PH_Event_Hanger_2-Way_Pin-House_Rev-A_10-21-11",
            "S-21004-LTRV_Turn_Left_Event_Hanger_Assembly_Rev-A_06-28-11",
            "S-21004-RTRV_Turn_Right_Event_Hanger_Assembly_Rev-A_06-02-11",
            "S-21001-HRV_Straight_Event_House_Mount_Arm_RV",

            "S-15105_R_Pod_Cargo_Belt_Bridge",
            "S-1249-DDH1RV_R_Pod_Geo-Wave_Link_12",
            "CT-32E-2S-RV5_R_Pod_CrawlTube32",
            "CTI-12E-RV5_R_Pod_12InclinedCrawlTube_2S",

            "S-1314-RV_R_Pod_Event_Wall",
            "S-1311-HRV_Hub_Wall",
            "S-1311-PRV_Narrow_Pin_Wall",
            "S-1311-RV_Wide_Pin_Wall",
            "S-19580-RV_Twister_Slide_Entry_RV_Rev-A_10-05-11",

            "S-1532-RV_2_Access_R_Pod_RV",
            "S-1533-RV_3_Access_R_Pod_RV",
            "S-1534-RV_4_Access_R_Pod_RV",
            "S-12819-72RV_R-Pod_Center_Access_Climber_Pod",

            "S-1955-RV_Astro_Hub_RV_Rev-A_07-31-12",
            "S-1955-1RV_Astro_Hub_1_Mount_RV_Rev-A_08-17-11",
            "S-1955-2RV_Astro_Hub_2_Mounts_RV_Rev-A_10-21-11",
            "S-1955-3RV_Astro_Hub_3_Mounts_RV_Rev-A_03-14-12",
            "14-19-0003-RV_Craze_Hub",
            "S-19558-RV_Steel_Cube_Net_Hub",
            "S-1958-RV_Cube_Rope_Net_Hub_RV_Rev-B-09-09-11",

            "Horizontal_Ladder_360_RV",
            "S-1433-RV_Orbital_Ring_Hub_Post_Mount_RV",
            "S-1433-2RV_Orbital_Ring_Hub_2_Mount_RV",
            "S-1433-3RV_Orbital_Ring_Hub_3_Mounts_RV_Rev-A_10-20-11",
            "S-1433-4RV_Orbital_Ring_Hub_4_Mounts_RV_RevA_10-21-11",
            "S-19601-RV_Tri-Rope_Net_Hub_RV_Rev-A_11-02-11",
            "S-1959-1RV_Tri-Ring_Hub_RV_1Section",
            "S-1959-1RV-1_Tri-Ring_Hub_RV_1Section_1Mount",
            "S-1959-1RV-2_Tri-Ring_Hub_RV_1Section_2Mount",
            "S-1959-1RV-3_Tri-Ring_Hub_RV_1Section_3Mount",
            "S-1959-2RV_Tri-Ring_Hub_RV_2Section",
            "S-1959-2RV-1_Tri-Ring_Hub_RV_2Section_1Mount",
            "S-1959-2RV-2_Tri-Ring_Hub_RV_2Section_2Mount",
            "S-1959-2RV-3_Tri-Ring_Hub_RV_2Section_3Mount",
            "S-1959-RV_Tri-Ring_Hub_RV_Rev-A_10-19-11",
            "S-1959-RV-1_Tri-Ring_Hub_RV_3Section_1Mount",
            "S-1959-RV-2_Tri-Ring_Hub_RV_3Section_2Mount",
            "S-1959-RV-3_Tri-Ring_Hub_RV_3Section_3Mount",

            "S-1930-RV_Chinning_Bar_RV_Rev-A_01-18-12",
            "DE-0058-RV_Craze_Handle_RV_Rev2",
            "DE-0057-RV_Craze_Component_RV_Rev2",
            "S-1937-RV_Crunch_Handle_RV_Rev-A_10-24-2013",
            "S-1307-RV_Handle_RV",
            "S-21263-RV_Launch_Pad_Step_RV_NoPost",
            "14-12-0003_Launch_Pad_Link",
            "14-12-0003_Launch_Pad_Link_RV",
            "S-21263-RV_Launch_Pad_Step_RV_Rev-B_10-26-11",
            "S-1945-RV_OrbitWheel_Revolution",
            "12-19-0002_Revolution_Ring_Pull-Up",
            "S-1947-RV_Tyke_Tipper_RV_Rev-A_06-07-12",

            "S-18029-RV_10FT_Canopy_Shade_Sail_Single_Post",
            "S-18027-RV-20_Canopy_Shade_Roof_20_Foot_RV_Rev2",
            "S-18028-RV14_14_ft_Revolution_Hex_Canopy_Shade_Sail",

            "S-1435-RV_Arch_Loop_Traverse_RV_Rev-A_01-19-12",
            "S-1435-1RV_Arch_Loop_Traverse_1_Mount_RV_Rev-C",
            "S-1435-2RV_Arch_Loop_Traverse_2_Mounts_RV_Rev-B",
            "S-1408-RV_Ring_Traverse_RV_Rev-B",
            "S-1408-1RV_Ring_Traverse_1_Mount",
            "S-1408-2RV_Ring_Traverse_1RV_Rev-B",
            "Serpent_Loop_Traverse_2_Mount_RV",
            "S-1405-RV-LTLL_S-Shaped_Horizontal_Ladder_RV-Left_LL_Rev-A_09-18-12",
            "S-1405-RV-LTLR_S-Shaped_Horizontal_Ladder_RV-Left_LR_Rev-A_09-18-12",
            "S-1405-RV-LTRR_S-Shaped_Horizontal_Ladder_RV-Left_RR_Rev-A_09-18-12",
            "S-1405-RV-RTLL_S-Shaped_Horizontal_Ladder_RV-Right_LL_Rev-A_09-18-12",
            "S-1405-RV-RTLR_S-Shaped_Horizontal_Ladder_RV-Right_LR_Rev-A_09-18-12",
            "S-1405-RV-RTRR_S-Shaped_Horizontal_Ladder_RV-Right_RR_Rev-A_09-18-12",
            "S-1411-2RV-L_S-Shaped_Loop_Traverse_2RV-L_Rev-B",
            "S-1411-2RV-R_S-Shaped_Loop_Traverse_2RV-R_Rev-B",
            "S-1413-RV_Track_Ride_RV_96_Left",
            "S-1413-RV_Track_Ride_RV_96_Rev_3-12-14",

            "S-1967-RV_U-Loop_Traverse_RV_Rev-A_10-13-11",
            "S-1967-2RV_U-Loop_Traverse_2_Mounts_Rev-A_10-14-11",
            "S-1967-1RV_U-Loop_Traverse_1_Mount_RV_Rev-B",

            "S-1431-RV_V-Wing_Bar_Traverse_RV_Rev-A_12-19-11",
            "S-1431-2RV_V-Wing_Bar_Traverse_2_Mount_RV",
            "S-1431-1RV_V-Wing_Bar_Traverse_1_Mount_RV_Rev2",
            "S-1421-RV_Wheel_Traverse_RV_Rev-A_10-03-12",
            "S-1421-2RV_Wheel_Traverse_2_Mount_RV_Rev2",
            "S-1421-1RV_Wheel_Traverse_1_Mount_RV_Rev2",

            "A2-2192-1_SwingArmAttachment",
            "A2-2130-10-2RS_TraditionalSwing_2RigidSeats-10FT",
            "A2-2130-10_TraditionalSwing-2Belts-10FT",
            "A2-2130-10-2RS_TraditionalSwing_2RigidSeats-10FT_Powdercoat",
            "A2-2130-10_TraditionalSwing-2Belts-10FT_Powdercoat",
            "A2-2130-8_TraditionalSwing-2Belts",
            "A2-2130-8-2FB_TraditionalSwing-1Bay-2Full_Buckets",
            "A2-2130-8-2HB_TraditionalSwing_2HalfBucketSeats",
            "A2-2130-8-ADAX2_TraditionalSwing_ADA_2INC",
            "A2-2130-8-2RS_TraditionalSwing_2RigidSeats",
            "A2-2130-8-FB-HB_TraditionalSwing_1Half_Bucket_1Full_Bucket",
            "A2-2130-8-FB-ADA_TraditionalSwing_ADA_FB_INC",
            "A2-2130-8-HB-ADA_TraditionalSwing_ADA_HB_INC",
            "A2-2130-8_TraditionalSwing-2Belts_Powdercoat",
            "A2-2130-8-2FB_TraditionalSwing-1Bay-2Full_Buckets_Powdercoat",
            "A2-2130-8-2HB_TraditionalSwing_2HalfBucketSeats_Powdercoat",
            "A2-2130-8-ADAX2_TraditionalSwing_ADA_2INC_Powdercoat",
            "A2-2130-8-2RS_TraditionalSwing_2RigidSeats_Powdercoat",
            "A2-2130-8-FB-HB_TraditionalSwing_1HB_1FB_Powdercoated",
            "A2-2130-8-FB-ADA_TraditionalSwing_ADA_FB_INC_Powdercoat",
            "A2-2130-8-HB-ADA_TraditionalSwing_ADA_HB_INC_Powdercoated",

        };

        /// <summary>
        /// Loads a component library file and rebuilds everything derived from it. The steps run in
        /// a fixed order: pick the path, check it exists, clear the three post tables, load the
        /// document, refill the posts, read the root rule sections, then reparse all components if
        /// preloadComponents is set. The rule sections are read before the components because
        /// AddComponentData consults ValidCategories, OmitFamilies and the post mating lists. Any
        /// exception after the existence check is rethrown as a plain Exception whose message names
        /// the fileName argument and includes the original exception text.
        /// </summary>
        public void ReadComponentDataXML(string fileName)
        {
            // An empty argument keeps the stored _fileName, so ReadComponentDataXML(string.Empty)
            // reloads the last file. A null argument is not equal to string.Empty, so it is
            // stored, File.Exists(null) returns false, and the call throws.
            if (fileName != string.Empty)
                _fileName = fileName;

            if (!System.IO.File.Exists(_fileName))
            {
                // Thrown before the try, so this ArgumentException reaches the caller unwrapped,
                // and nothing has been cleared yet.
                throw new ArgumentException(_fileName + " does not exist!");
            }
            try
            {
                // The post tables are emptied before the document is loaded, so a file that fails
                // to parse leaves them empty rather than holding the previous file's posts.
                QuavivanComponents.Instance.R35Posts.Clear();
                QuavivanComponents.Instance.R5Posts.Clear();
                QuavivanComponents.Instance.RVPosts.Clear();
                // Replaces the previous document. From here on every family read, count and query
                // in this class uses the new file, while dictionary entries from before stay until
                // the preload Clear below, or stay on when preloading is off.
                ComponentDataXML = XDocument.Load(_fileName);
                // elemName starts as PostSize and switches to SystemType at the first post that
                // has SystemType but no PostSize. It never switches back, and the Revolution query
                // below uses the final value. A later post with only PostSize then has no
                // SystemType element, reading its Value throws, and the whole load fails.
                string elemName = "PostSize";
                // Posts are taken in Name order, so they enter the tables sorted by name. A post
                // is kept when its Name lacks [OBSOLETE] or its Obsolete element exists and is not
                // YES; for example a name tagged [OBSOLETE] with Obsolete NO is still loaded. The
                // family must be exactly POSTS in any case, not a family that merely contains it.
                IEnumerable<XElement> posts = from post in ComponentDataXML.Root.Element("Components").Descendants("Component").OrderBy(post => post.Attribute("Name").Value)
                                              where (!post.Attribute("Name").Value.ToUpper().Contains("[OBSOLETE]") || (post.Element("Obsolete") != null && post.Element("Obsolete").Value.ToUpper() != "YES")) && post.Element("Family").Value.ToUpper() == "POSTS"
                                              select post;
                foreach (XElement post in posts)
                {
                    if (post.Element("PostSize") == null && post.Element("SystemType") != null)
                        elemName = "SystemType";

                    // The value test is case-sensitive, and only R5 and R35 are stored from this
                    // family; other values, such as RV5 or lower-case r5, are skipped. Revolution
                    // posts come from their own family in the query below.
                    if (post.Element(elemName).Value == "R5")
                    {
                        string postFilename = post.Attribute("FileName").Value;
                        // The height is derived from the file name by the shared utility, not read
                        // from the XML; the table entry pairs the file name with that height.
                        int PostHeight = PlayDesignerData.UTILITIES.GET.GetPostHeightfromFilename(postFilename, false);
                        QuavivanComponents.Instance.R5Posts.Add(postFilename, PostHeight);
                    }
                    else if (post.Element(elemName).Value == "R35")
                    {
                        string postFilename = post.Attribute("FileName").Value;
                        // R35 posts go into their own table the same way, with the height again
                        // taken from the file name.
                        int PostHeight = PlayDesignerData.UTILITIES.GET.GetPostHeightfromFilename(postFilename, false);
                        QuavivanComponents.Instance.R35Posts.Add(postFilename, PostHeight);
                    }
                }
                // Load the Revolution Posts to the QuavivanComponents Dictionary
                IEnumerable<XElement> postsRev = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component").OrderBy(comp => comp.Attribute("Name").Value)
                                                 where (!comp.Attribute("Name").Value.ToUpper().Contains("[OBSOLETE]") || (comp.Element("Obsolete") != null && comp.Element("Obsolete").Value.ToUpper() != "YES")) && comp.Element("Family").Value.ToUpper().Contains("POSTS - REVOLUTION") && comp.Element(elemName).Value == "RV5"
                                                 select comp;
                // Revolution posts: family text containing POSTS - REVOLUTION in any case, an
                // elemName value of exactly RV5, and the same obsolete test as above. Because the
                // family test comes first in the && chain, only components in that family need the
                // elemName element.
                foreach (XElement post in postsRev)
                {
                    string postFilename = post.Attribute("FileName").Value;
                    int PostHeight = PlayDesignerData.UTILITIES.GET.GetPostHeightfromFilename(postFilename, false);
                    // Added to RVPosts in Name order, paired with the height derived from the file
                    // name.
                    QuavivanComponents.Instance.RVPosts.Add(postFilename, PostHeight);
                }

                // These sequences are deferred queries over the loaded document, and they are null
                // when their section is missing. Callers must check for null. ValidCategories is
                // used unguarded during preload.
                ProductTypes = ComponentDataXML.Root.Element("ProductTypes") != null ? from elem in ComponentDataXML.Root.Element("ProductTypes").Elements("ProductType") select elem.Value : null;
                // OmitFamilies stays a deferred query, so every Contains call in AddComponentData
                // and PopulateFamilyNames rescans that section of the document.
                OmitFamilies = ComponentDataXML.Root.Element("FamiliesToOmitFromLibraryTree") != null ? from elem in ComponentDataXML.Root.Element("FamiliesToOmitFromLibraryTree").Elements("Family") select elem.Value : null;
                CompsWithFixedPostLocations = ComponentDataXML.Root.Element("CompsWithFixedPostLocations") != null ? from elem in ComponentDataXML.Root.Element("CompsWithFixedPostLocations").Elements("Filename") select elem.Value : null;
                ValidCategories = ComponentDataXML.Root.Element("ValidCategories") != null ? from elem in ComponentDataXML.Root.Element("ValidCategories").Elements("Category") select elem.Value : null;
                ValidThemes = ComponentDataXML.Root.Element("ValidThemes") != null ? from elem in ComponentDataXML.Root.Element("ValidThemes").Elements("Theme") select elem.Value : null;
                // Family names here are upper-cased as they are read. A missing section yields an
                // empty list, not null, so these lists can be used without a null check.
                _FreestandingFamilyNames = ComponentDataXML.Root.Element("FreestandingFamilies") != null ? (from elem in ComponentDataXML.Root.Element("FreestandingFamilies").Elements("Family") select elem.Value.ToUpper()).ToList<string>() : new List<string>();
                _SwingFamilyNames = ComponentDataXML.Root.Element("SwingFamilies") != null ? (from elem in ComponentDataXML.Root.Element("SwingFamilies").Elements("Family") select elem.Value.ToUpper()).ToList<string>() : new List<string>();
                _FitnessFamilyNames = ComponentDataXML.Root.Element("FitnessFamilies") != null ? (from elem in ComponentDataXML.Root.Element("FitnessFamilies").Elements("Family") select elem.Value.ToUpper()).ToList<string>() : new List<string>();
                _SiteFurnishingsFamilyNames = ComponentDataXML.Root.Element("SiteFurnishingFamilies") != null ? (from elem in ComponentDataXML.Root.Element("SiteFurnishingFamilies").Elements("Family") select elem.Value.ToUpper()).ToList<string>() : new List<string>();
                // Unlike the other lists, a missing Toppers section gives two built-in file names
                // rather than an empty list.
                _Toppers = ComponentDataXML.Root.Element("Toppers") != null ? (from elem in ComponentDataXML.Root.Element("Toppers").Elements("Filename") select elem.Value).ToList<string>() : new List<string> { "S-1847-LR5_EvergreenTopperLarge", "S-1847-S-R5_EvergreenTopper" };
                _DisqualifiedFamiliesFromPoints = ComponentDataXML.Root.Element("DisqualifiedFamiliesFromPoints") != null ? (from elem in ComponentDataXML.Root.Element("DisqualifiedFamiliesFromPoints").Elements("Family") select elem.Value).ToList<string>() : new List<string>();
                // The section named FamiliesThatDoNotAccumilatePoints is read first; only when it
                // is absent is FamiliesThatDoNotAccumulatePoints read. When both exist only the
                // first is used, and with neither the list is empty.
                _FamiliesThatDoNotAccumulatePoints = ComponentDataXML.Root.Element("FamiliesThatDoNotAccumilatePoints") != null ? (from elem in ComponentDataXML.Root.Element("FamiliesThatDoNotAccumilatePoints").Elements("Family") select elem.Value).ToList<string>() : 
                                                    (ComponentDataXML.Root.Element("FamiliesThatDoNotAccumulatePoints") != null ? (from elem in ComponentDataXML.Root.Element("FamiliesThatDoNotAccumulatePoints").Elements("Family") select elem.Value).ToList<string>() : new List<string>());
                // Same two-name lookup for items, reading Item children instead of Family
                // children.
                _ItemsThatDoNotAccumulatePoints = ComponentDataXML.Root.Element("ItemsThatDoNotAccumilatePoints") != null ? (from elem in ComponentDataXML.Root.Element("ItemsThatDoNotAccumilatePoints").Elements("Item") select elem.Value).ToList<string>() : 
                                                    (ComponentDataXML.Root.Element("ItemsThatDoNotAccumulatePoints") != null ? (from elem in ComponentDataXML.Root.Element("ItemsThatDoNotAccumulatePoints").Elements("Item") select elem.Value).ToList<string>() : new List<string>());
                // The points item lists keep their case from the file; absent sections give empty
                // lists.
                _DisqualifiedItemsFromPoints = ComponentDataXML.Root.Element("DisqualifiedItemsFromPoints") != null ? (from elem in ComponentDataXML.Root.Element("DisqualifiedItemsFromPoints").Elements("Item") select elem.Value).ToList<string>() : new List<string>();
                _QualifiedItemsForPoints = ComponentDataXML.Root.Element("QualifiedItemsForPoints") != null ? (from elem in ComponentDataXML.Root.Element("QualifiedItemsForPoints").Elements("Item") select elem.Value).ToList<string>() : new List<string>();
                // File names from InGroundPostRestricted; they stay as read until the next load
                // replaces the list.
                _InGroundPostRestricted = ComponentDataXML.Root.Element("InGroundPostRestricted") != null ? (from elem in ComponentDataXML.Root.Element("InGroundPostRestricted").Elements("Filename") select elem.Value).ToList<string>() : new List<string>();
                // These three stay null when their section is missing, and AddComponentData then
                // reads each post's own MatesWith element instead.
                R5PostsMatesWith = ComponentDataXML.Root.Element("R5PostsMatesWith") != null ? from elem in ComponentDataXML.Root.Element("R5PostsMatesWith").Elements("Family") select elem.Value : null;
                R35PostsMatesWith = ComponentDataXML.Root.Element("R35PostsMatesWith") != null ? from elem in ComponentDataXML.Root.Element("R35PostsMatesWith").Elements("Family") select elem.Value : null;
                RV5PostsMatesWith = ComponentDataXML.Root.Element("RV5PostsMatesWith") != null ? from elem in ComponentDataXML.Root.Element("RV5PostsMatesWith").Elements("Family") select elem.Value : null;

                // Preloading rebuilds the dictionary from scratch. Clear empties only the base
                // dictionary; CategoryDictionary, MissingGroundTypes and ComponentGroupDictionary
                // keep their contents.
                if (preloadComponents)
                {
                    // read components
                    Clear();

                    //Clear out Paths containing Play Mounds Files
                    PDU.Instance.MoundsPartNumbers.Clear();
                    // PopulateFamilyNames must run before the theme filter on the next line, which
                    // reads the FamilyNames list it has just rebuilt.
                    PopulateFamilyNames();
                    ThemeFamilyNames = PopulateFamilyThemeNames(FamilyNames);
                    // Every Component element is parsed in document order, including obsolete,
                    // pending and development ones, since no user filter is applied here, unlike
                    // ReadFamilyFromXML. Each is parsed inside its own try, so one bad component
                    // is reported and the rest still load.
                    foreach (XElement component in ComponentDataXML.Root.Element("Components").Descendants("Component"))
                    {
                        try
                        {
                            AddComponentData(component);
                        }
                        catch (Exception ex)
                        {
                            // The report itself reads Family and Name. If the component lacks
                            // either, this line throws, the outer catch wraps that exception, and
                            // the whole load stops.
                            Console.WriteLine(string.Format("Error loading: ({0}) {1}", component.Element("Family").Value, component.Attribute("Name").Value));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // fileName here is the argument, so after a reload with an empty argument the
                // message shows an empty name rather than the stored path.
                throw new Exception(string.Format("Error reading from {0}\nException: {1}", fileName, ex));
            }
        }

        /// <summary>
        /// Looks up one component by exact FileName in the document and loads its whole family into
        /// the dictionary. It returns the family name. An empty argument returns an empty string
        /// without reading anything, while zero or several matching components, or any exception,
        /// return the text ERROR.
        /// </summary>
        public string LoadComponentFamily(string compFileName)
        {
            string familyName = string.Empty;
            try
            {
                if (compFileName != string.Empty)
                {
                    // The query is deferred: Count walks all components once, and First runs the
                    // query again to fetch the match. A Component without a FileName attribute
                    // throws here and ends in the ERROR result.
                    var comp = from compX in (ComponentDataXML.Root.Element("Components").Descendants("Component").Cast<XElement>()) where compX.Attribute("FileName").Value == compFileName select compX;
                    if (comp.Count() == 1)
                    {
                        familyName = comp.First().Element("Family").Value;
                        // ReadFamilyFromXML catches its own exceptions, so a failure inside it
                        // still returns the family name.
                        ReadFamilyFromXML(familyName);
                    }
                    else return "ERROR";
                }
                return familyName;
            }
            catch
            {
            }
            return "ERROR";

        }

        /// <summary>
        /// Adds the component to the Dictionary
        /// </summary>
        /// <param name="component">XML Element representing a component</param>
        private void AddComponentData(XElement component)
        {
            // Builds one ComponentData from a Component element and adds it. The Name, FileName
            // and PartNumber attributes and the Family, Description, TopViewText, ZoneStandard and
            // MountingType elements are read without checks, as is AgeAppropriate for any family
            // other than TOOLS. If one is missing the method throws before adding, and the caller
            // decides whether to skip or stop.
            ComponentData componentData = new ComponentData();
            // Starts at 0, so a missing Increment element falls through to the default of 6 below.
            int increment = 0;
            bool debug = false;

            componentData.Name = component.Attribute("Name").Value;
            // Obsolete keeps the Obsolete element's text as written, in any case; only without
            // that element does the [OBSOLETE] name tag decide Yes or No. Callers compare it
            // upper-cased against YES, and the bracket parsing near the end can still change it to
            // Yes.
            componentData.Obsolete = component.Element("Obsolete") != null ? component.Element("Obsolete").Value : componentData.Name.ToUpper().Contains("[OBSOLETE]") ? "Yes" : "No";
            componentData.Development = componentData.Name.ToUpper().Contains("[DEV]") ? "Yes" : "No";
            // Pending needs the exact tag [PENDING] with its closing bracket, so a name tagged
            // [PENDINGTOP] sets PendingTop but leaves Pending at No, even though
            // ReadFamilyFromXML's pending set includes it. These flags read the full name before
            // the bracket tag is cut off below.
            componentData.Pending = componentData.Name.ToUpper().Contains("[PENDING]") ? "Yes" : "No";
            componentData.PendingTop = componentData.Name.ToUpper().Contains("[PENDINGTOP]") ? "Yes" : "No";
            // FileName becomes the dictionary key when the record is added at the end of this
            // method.
            componentData.FileName = component.Attribute("FileName").Value;
            componentData.Partnumber = component.Attribute("PartNumber").Value;
            componentData.Family = component.Element("Family").Value;

            // Part numbers of components whose family contains Terrain Effects are collected once
            // each into PDU.Instance.MoundsPartNumbers. A preloading load clears that list first,
            // but family reads only add to it.
            if (componentData.Family.ToUpper().Contains("TERRAIN EFFECTS") && !PDU.Instance.MoundsPartNumbers.Contains(componentData.Partnumber))
                PDU.Instance.MoundsPartNumbers.Add(componentData.Partnumber);
            // Theme defaults to None and is replaced only by non-empty Theme element text.
            componentData.Theme = "None";

            if (component.Element("Theme") != null)
            {
                string compThemes = component.Element("Theme").Value ?? string.Empty;
                if (compThemes != string.Empty)
                {
                    componentData.Theme = compThemes;
                }
            }
            try
            {
                // Category stays None unless the Category text exactly matches an entry in
                // ValidCategories. For example, a Category of Slides listed there sets Category to
                // Slides and adds the FileName under Slides in CategoryDictionary, while an
                // unlisted text leaves Category as None and the dictionary unchanged.
                componentData.Category = "None";
                if (component.Element("Category") != null)
                {
                    string compCategory = component.Element("Category").Value;
                    if (ValidCategories.Contains(compCategory))
                    {
                        if (!CategoryDictionary.ContainsKey(compCategory))
                        {
                            // The first file name for a new category starts its list; later ones
                            // are appended unless already present.
                            List<string> famPartnums = new List<string> { componentData.FileName }; // Collection for CategoryDictionary Values
                            CategoryDictionary.Add(compCategory, famPartnums);
                            componentData.Category = compCategory;
                        }
                        else
                        {
                            if (!CategoryDictionary[compCategory].Contains(componentData.FileName))
                                CategoryDictionary[compCategory].Add(componentData.FileName);
                            componentData.Category = compCategory;
                        }
                    }
                }
            }
            catch
            {
                componentData.Category = "None";
            }
            try
            {
                // AllowedAttachments is emptied first, then replaced by a new list when the
                // element exists. The text is split on commas, each piece is trimmed, and repeats
                // are dropped keeping the first occurrence, so "Decks, Posts ,Decks" gives Decks
                // and Posts. An empty element gives a list holding one empty string. Errors in
                // this block are ignored, leaving whatever was set so far.
                componentData.AllowedAttachments.Clear();
                if (component.Element("AllowedAttachments") != null)
                {
                    string attachments = component.Element("AllowedAttachments").Value.ToString();
                    List<string> uncleanAttachments = TrimStringsInList(attachments.Split(',').ToList<string>());
                    List<string> uniqueAttachments = new List<string>();
                    foreach (string strAttach in uncleanAttachments)
                    {
                        if (!uniqueAttachments.Contains(strAttach))
                        {
                            uniqueAttachments.Add(strAttach);
                            if (debug) Console.WriteLine(string.Format("Adding to List<string> UniqueAttachments > {0}", strAttach));
                        }
                    }
                    componentData.AllowedAttachments = uniqueAttachments;
                }
                // AttachmentFilename is copied as text when present and otherwise left at the
                // ComponentData default.
                if (component.Element("AttachmentFilename") != null)
                {
                    componentData.AttachmentFilename = component.Element("AttachmentFilename").Value;
                }
            }
            catch
            {
            }

            // Description is required; a component without it throws here and is not added.
            componentData.Description = component.Element("Description").Value;
            var postCap = "error";
            try
            {
                // A missing PostCap element makes Element return null, the Value access throws,
                // and the catch supplies True, so components without the element require post
                // caps. An existing element's Value is a string, empty at worst, so its text is
                // used as is.
                postCap = (component.Element("PostCap").Value != null) ? component.Element("PostCap").Value : "True";
            }
            catch
            {
                postCap = "True";
            }

            // Only the exact texts True and False change PostCapsRequired; any other text, such as
            // yes, leaves the ComponentData default.
            if (postCap == "True")
            {
                componentData.PostCapsRequired = true;
            }
            else if (postCap == "False")
            {
                componentData.PostCapsRequired = false;
            }

            try
            {
                // Revision falls back to 1 when the element is missing, through the same
                // throw-and-catch path as PostCap.
                componentData.Revision = component.Element("Revision").Value != null ? component.Element("Revision").Value : "1";
            }
            catch
            {
                componentData.Revision = "1";
            }

            componentData.RevDescription = "The component was updated because...";
            // TopViewText is required and read without a check.
            componentData.TopViewText = component.Element("TopViewText").Value;
            // EventType text is copied when the element exists; its EC and GC attributes become
            // numbers and its GT attribute a list of ground types. Without the element, the
            // EventType fields keep their ComponentData defaults.
            if (component.Element("EventType") != null)
            {
                componentData.EventType = component.Element("EventType").Value;
                // An EventType with no attributes at all sets both EC and GC to -1 and leaves GT
                // untouched. With some attributes present, EC and GC are each -1 when absent on
                // their own.
                if (component.Element("EventType").Attributes().Count() > 0)
                {
                    XElement eventType = component.Element("EventType");

                    if (eventType.Attribute("EC") != null)
                    {
                        int ec;
                        // TryParse sets ec to 0 when the text is not a whole number, so EC="abc"
                        // stores 0 while a missing EC stores -1.
                        int.TryParse(eventType.Attribute("EC").Value.ToString().Trim(), out ec);
                        componentData.EventType_EC = ec;
                    }
                    else
                    {
                        componentData.EventType_EC = -1;
                    }

                    if (eventType.Attribute("GC") != null)
                    {
                        int gc;
                        // Same rule for GC: unparsable text stores 0, absence stores -1.
                        int.TryParse(eventType.Attribute("GC").Value.ToString().Trim(), out gc);
                        componentData.EventType_GC = gc;
                    }
                    else
                        componentData.EventType_GC = -1;

                    if (eventType.Attribute("GT") != null)
                    {
                        // GT is trimmed first; 0 or an empty string both mean no ground types and
                        // give an empty list.
                        string gt = eventType.Attribute("GT").Value.ToString().Trim();
                        if (gt == "0" || gt == "")
                        {
                            componentData.EventType_GT = new List<string>();
                        }
                        else
                        {
                            // A GT value with no comma, for example "2", gives a one-entry list.
                            // Comma lists are split, and each entry is trimmed:
                            // "A, B" gives ["A", "B"].
                            if (gt.Contains(","))
                            {
                                List<string> gtypes = gt.Split(',').ToList<string>();
                                List<string> gtypescleaned = new List<string>();
                                foreach (string gtype in gtypes)
                                {
                                    gtypescleaned.Add(gtype.Trim());
                                }
                                componentData.EventType_GT = gtypescleaned;
                            }
                            else
                            {
                                componentData.EventType_GT = new List<string> { gt };
                            }
                        }
                    }
                }
                else
                {
                    componentData.EventType_EC = -1;
                    componentData.EventType_GC = -1;
                }
            }
            if (componentData.EventType_GT.Count == 1)
                componentData.GroundType = componentData.EventType_GT[0];

            // GroundType is the text of the first GroundType element, or empty when there is none.
            componentData.GroundType = component.Elements("GroundType") == null ? string.Empty : component.Elements("GroundType").Any() ? component.Element("GroundType").Value : string.Empty;
            // A ground event, matched in any case, with no GroundType text and no GT values has
            // its file name recorded in the shared MissingGroundTypes list; the component is still
            // added.
            if (componentData.EventType.ToUpper() == "GROUND" && componentData.GroundType == string.Empty)
            {
                if (componentData.EventType_GT.Count == 0)
                    _MissingGroundTypes.Add(componentData.FileName);
            }

            //Title 24 data parsing
            if (componentData.Family.ToUpper() != "TOOLS")
            {
                // Descendants walks every nested element under AgeAppropriate, and each one needs
                // an Ages attribute. For the age ranges named in the branches below, the
                // Appropriate text is stored and the three design heights are converted with
                // Convert.ToInt32, which throws on non-numeric text and so fails the component. An
                // Ages value not matched by any branch is skipped.
                foreach (XElement age in component.Element("AgeAppropriate").Descendants())
                {
                    if (age.Attribute("Ages").Value == "Age6_23")
                    {
                        // Appropriate is assigned through the indexer while the heights are added
                        // with Add. For example MinDesignHeight 24, MaxDesignHeight 60 and
                        // PrefDesignHeight 48 store those three numbers under Age6_23.
                        componentData.AgeSettings.AgeAppropriateFor["Age6_23"] = age.Attribute("Appropriate").Value;
                        componentData.AgeSettings.MinDesignHeight.Add("Age6_23", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                        componentData.AgeSettings.MaxDesignHeight.Add("Age6_23", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                        componentData.AgeSettings.PrefDesignHeight.Add("Age6_23", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                    }
                    if (age.Attribute("Ages").Value == "Age2_5")
                    {
                        componentData.AgeSettings.AgeAppropriateFor["Age2_5"] = age.Attribute("Appropriate").Value;
                        // The Age2_5 preferred height stored here is also the value
                        // PreferredDesignHeight falls back on when a query asks for Age5_12 and
                        // the component has no Age5_12 entry.
                        componentData.AgeSettings.MinDesignHeight.Add("Age2_5", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                        componentData.AgeSettings.MaxDesignHeight.Add("Age2_5", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                        componentData.AgeSettings.PrefDesignHeight.Add("Age2_5", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                    }
                    if (age.Attribute("Ages").Value == "Age5_12")
                    {
                        componentData.AgeSettings.AgeAppropriateFor["Age5_12"] = age.Attribute("Appropriate").Value;
                        componentData.AgeSettings.MinDesignHeight.Add("Age5_12", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                        componentData.AgeSettings.MaxDesignHeight.Add("Age5_12", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                        componentData.AgeSettings.PrefDesignHeight.Add("Age5_12", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                    }
                    if (age.Attribute("Ages").Value == "Age2_12")
                    {
                        componentData.AgeSettings.AgeAppropriateFor["Age2_12"] = age.Attribute("Appropriate").Value;
                        // Only Age2_12 checks for an existing key. A second Age2_12 entry keeps
                        // the first entry's heights while its Appropriate text replaces the
                        // earlier one; for example entries with PrefDesignHeight 36 then 48 leave
                        // 36.
                        if (!componentData.AgeSettings.MinDesignHeight.ContainsKey("Age2_12"))
                        {
                            componentData.AgeSettings.MinDesignHeight.Add("Age2_12", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                            componentData.AgeSettings.MaxDesignHeight.Add("Age2_12", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                            componentData.AgeSettings.PrefDesignHeight.Add("Age2_12", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                        }
                    }
                    if (age.Attribute("Ages").Value == "Age9_14")
                    {
                        componentData.AgeSettings.AgeAppropriateFor["Age9_14"] = age.Attribute("Appropriate").Value;
                        componentData.AgeSettings.MinDesignHeight.Add("Age9_14", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                        componentData.AgeSettings.MaxDesignHeight.Add("Age9_14", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                        componentData.AgeSettings.PrefDesignHeight.Add("Age9_14", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                    }
                    if (age.Attribute("Ages").Value == "Age13plus")
                    {
                        componentData.AgeSettings.AgeAppropriateFor["Age13plus"] = age.Attribute("Appropriate").Value;
                        componentData.AgeSettings.MinDesignHeight.Add("Age13plus", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                        componentData.AgeSettings.MaxDesignHeight.Add("Age13plus", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                        componentData.AgeSettings.PrefDesignHeight.Add("Age13plus", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                    }
                    if (age.Attribute("Ages").Value == "Age14plus")
                    {
                        componentData.AgeSettings.AgeAppropriateFor["Age14plus"] = age.Attribute("Appropriate").Value;
                        componentData.AgeSettings.MinDesignHeight.Add("Age14plus", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                        componentData.AgeSettings.MaxDesignHeight.Add("Age14plus", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                        componentData.AgeSettings.PrefDesignHeight.Add("Age14plus", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                    }
                }
            }
            else
            {
                // TOOLS components skip the AgeAppropriate element entirely: all seven ranges are
                // set to Yes here and this branch adds no design heights, which
                // PreferredDesignHeight looks up.
                componentData.AgeSettings.AgeAppropriateFor["Age6_23"] = "Yes";
                componentData.AgeSettings.AgeAppropriateFor["Age2_5"] = "Yes";
                componentData.AgeSettings.AgeAppropriateFor["Age5_12"] = "Yes";
                componentData.AgeSettings.AgeAppropriateFor["Age2_12"] = "Yes";
                componentData.AgeSettings.AgeAppropriateFor["Age9_14"] = "Yes";
                componentData.AgeSettings.AgeAppropriateFor["Age13plus"] = "Yes";
                componentData.AgeSettings.AgeAppropriateFor["Age14plus"] = "Yes";
            }

            // End Title 24 parsing

            try
            {
                // The explicit string conversion of a missing Increment element gives null, which
                // becomes empty, so increment stays 0. Only 3, 6, 9, 12, 15 and 18 are kept, and
                // anything else becomes 6. For example 12 stays 12, while 10, 0 or an absent
                // element give 6; non-numeric text throws in Convert.ToInt32 and the catch also
                // sets 6.
                string t_increment = (string)component.Element("Increment") ?? string.Empty;
                if (t_increment != string.Empty)
                {
                    increment = Convert.ToInt32(component.Element("Increment").Value);
                }

                if (increment == 3 || increment == 6 || increment == 9 || increment == 12 || increment == 15 || increment == 18)
                    componentData.Increment = increment;
                else
                    componentData.Increment = 6;
            }
            catch
            {
                componentData.Increment = 6;
            }
            if (component.Element("Size") != null)
                componentData.Size = component.Element("Size").Value;
            if (component.Element("Weight") != null)
                componentData.Weight = Convert.ToDouble(component.Element("Weight").Value);
            if (component.Element("ChildCapacity") != null)
                componentData.ChildCapacity = Convert.ToDouble(component.Element("ChildCapacity").Value);

            // CompOrg
            var compOrg = (string)component.Element("CompOrg") ?? string.Empty;
            // CompOrg becomes Uncertified when the element is missing or empty; CompStd below
            // becomes None in the same cases.
            if (compOrg != string.Empty)
            {
                componentData.CompOrg = component.Element("CompOrg").Value;
            }
            else
                componentData.CompOrg = "Uncertified";
            // CompStd
            var compStd = (string)component.Element("CompStd") ?? string.Empty;
            if (compStd != string.Empty)
            {
                componentData.CompStd = component.Element("CompStd").Value;
            }
            else
                componentData.CompStd = "None";

            // SystemType comes from whichever one of PostSize or SystemType the component has.
            // When both or neither are present, SystemType keeps the ComponentData default.
            if (component.Element("PostSize") != null && component.Element("SystemType") == null)
                componentData.SystemType = component.Element("PostSize").Value;
            else if (component.Element("PostSize") == null && component.Element("SystemType") != null)
                componentData.SystemType = component.Element("SystemType").Value;

            // ZoneStandard and MountingType are required elements; MountingType is then overridden
            // to None for file names in NoneItems.
            componentData.ZoneStandard = component.Element("ZoneStandard").Value;
            componentData.MountingType = component.Element("MountingType").Value;
            if (NoneItems.Contains(componentData.FileName)) componentData.MountingType = "None";
            // Unlike PostCapsRequired above, PostCap is matched case-insensitively. A missing
            // PostCap element leaves PostCap at its default.
            if (component.Element("PostCap") != null && component.Element("PostCap").Value.ToString().ToUpper() == "TRUE")
                componentData.PostCap = true;
            else if (component.Element("PostCap") != null && component.Element("PostCap").Value.ToString().ToUpper() == "FALSE")
                componentData.PostCap = false;

            // Mating rules for posts depend on system type. For a POSTS or POST INSERTABLE family,
            // in any case, with SystemType exactly R5, the R5PostsMatesWith list wins when it has
            // entries: each family in it gets a new MatingRule with its default type and value,
            // and the component's own MatesWith element is ignored.
            if ((componentData.Family.ToUpper() == "POSTS" || componentData.Family.ToUpper() == "POST INSERTABLE") && componentData.SystemType == "R5")
            {
                // Create Mating Rules for R5 Posts
                if (R5PostsMatesWith != null && R5PostsMatesWith.Count() > 0)
                {
                    // Count above and this foreach each rerun the deferred query over the
                    // R5PostsMatesWith section of the document.
                    foreach (string family in R5PostsMatesWith)
                    {
                        MatingRule mrule = new MatingRule();
                        componentData.MatesWith.Add(family, mrule);
                    }
                }
                else
                {
                    // Without a usable list, the component's MatesWith element is required; a
                    // missing one throws and the post is not added. Descendants includes nested
                    // elements, so every element under MatesWith at any depth becomes a rule.
                    foreach (XElement matingrule in component.Element("MatesWith").Descendants())
                    {
                        MatingRule mrule = new MatingRule();
                        if (matingrule.Attribute("AllowableZOffset") != null)
                        {
                            mrule.Type = MatingRuleType.OffsetPlusMinus;
                            mrule.Value = Convert.ToDouble(matingrule.Attribute("AllowableZOffset").Value);
                        }
                        else if (matingrule.Attribute("FixedZ") != null)
                        {
                            mrule.Type = MatingRuleType.FixedHeight;
                            mrule.Value = Convert.ToDouble(matingrule.Attribute("FixedZ").Value);
                        }
                        // The key is the element's Value, which for an element with children is
                        // their text joined together.
                        componentData.MatesWith.Add(matingrule.Value, mrule);
                    }
                }
            }
            else if ((componentData.Family.ToUpper() == "POSTS" || componentData.Family.ToUpper() == "POST INSERTABLE") && componentData.SystemType == "R35")
            {
                // Create Mating Rules for R35 Posts
                if (R35PostsMatesWith != null && R35PostsMatesWith.Count() > 0)
                {
                    // R35 posts follow the same rule with R35PostsMatesWith: listed families get
                    // default rules and the MatesWith element is skipped.
                    foreach (string family in R35PostsMatesWith)
                    {
                        MatingRule mrule = new MatingRule();
                        componentData.MatesWith.Add(family, mrule);
                    }
                }
                else
                {
                    // Fallback for R35 posts when the list is null or empty; the MatesWith element
                    // must then exist.
                    foreach (XElement matingrule in component.Element("MatesWith").Descendants())
                    {
                        MatingRule mrule = new MatingRule();
                        // The offset attribute is checked before the fixed height, as for R5
                        // posts.
                        if (matingrule.Attribute("AllowableZOffset") != null)
                        {
                            mrule.Type = MatingRuleType.OffsetPlusMinus;
                            mrule.Value = Convert.ToDouble(matingrule.Attribute("AllowableZOffset").Value);
                        }
                        else if (matingrule.Attribute("FixedZ") != null)
                        {
                            mrule.Type = MatingRuleType.FixedHeight;
                            mrule.Value = Convert.ToDouble(matingrule.Attribute("FixedZ").Value);
                        }
                        componentData.MatesWith.Add(matingrule.Value, mrule);
                    }
                }
            }
            else if (componentData.Family.ToUpper().Contains("POSTS - REVOLUTION") && componentData.SystemType == "RV5")
            {
                // Create Mating Rules for Revolution Posts
                if (RV5PostsMatesWith != null && RV5PostsMatesWith.Count() > 0)
                {
                    // Revolution posts are matched by a family containing POSTS - REVOLUTION and
                    // SystemType RV5, and use RV5PostsMatesWith the same way.
                    foreach (string family in RV5PostsMatesWith)
                    {
                        MatingRule mrule = new MatingRule();
                        componentData.MatesWith.Add(family, mrule);
                    }
                }
                else
                {
                    // Falls back to the component's own MatesWith element when RV5PostsMatesWith
                    // is null or empty.
                    foreach (XElement matingrule in component.Element("MatesWith").Descendants())
                    {
                        MatingRule mrule = new MatingRule();
                        if (matingrule.Attribute("AllowableZOffset") != null)
                        {
                            mrule.Type = MatingRuleType.OffsetPlusMinus;
                            mrule.Value = Convert.ToDouble(matingrule.Attribute("AllowableZOffset").Value);
                        }
                        else if (matingrule.Attribute("FixedZ") != null)
                        {
                            mrule.Type = MatingRuleType.FixedHeight;
                            mrule.Value = Convert.ToDouble(matingrule.Attribute("FixedZ").Value);
                        }
                        componentData.MatesWith.Add(matingrule.Value, mrule);
                    }
                }
            }
            else if (component.Element("MatesWith") != null)
            {
                // Components other than the posts handled above read their own MatesWith element
                // when it exists and otherwise get no mating rules. A post whose system type
                // matched none of the branches, such as an R5 post in a Revolution family or an
                // RV5 post in POSTS, lands here too.
                foreach (XElement matingrule in component.Element("MatesWith").Descendants())
                {
                    MatingRule mrule = new MatingRule();
                    if (matingrule.Attribute("AllowableZOffset") != null)
                    {
                        mrule.Type = MatingRuleType.OffsetPlusMinus;
                        mrule.Value = Convert.ToDouble(matingrule.Attribute("AllowableZOffset").Value);
                    }
                    else if (matingrule.Attribute("FixedZ") != null)
                    {
                        mrule.Type = MatingRuleType.FixedHeight;
                        mrule.Value = Convert.ToDouble(matingrule.Attribute("FixedZ").Value);
                    }
                    // A Post Insertable entry, matched in any case, replaces a rule already stored
                    // under that exact key instead of adding a second one. For example, a
                    // MatesWith listing Posts then Post Insertable first copies the Posts rule to
                    // Post Insertable, then overwrites it with the second entry's own rule.
                    if (matingrule.Value.ToUpper() == "POST INSERTABLE" && componentData.MatesWith.ContainsKey(matingrule.Value))
                        componentData.MatesWith[matingrule.Value] = mrule;
                    else
                        componentData.MatesWith.Add(matingrule.Value, mrule);

                    // PDU Update (add Post Insertable to mate rules where [Posts] are listed)
                    if (matingrule.Value.ToUpper() == "POSTS")
                    {
                        // Any rule naming "Posts" is copied to "Post Insertable", so parts that
                        // mate with posts also mate with insertable posts. Both keys hold the same
                        // MatingRule object. A component that also lists "Post Insertable" keeps
                        // its own rule for that key.
                        if (!componentData.MatesWith.ContainsKey("Post Insertable"))
                            componentData.MatesWith.Add("Post Insertable", mrule); // {Post Insertable, <mrule>}
                    }
                }
            }

            // RequiredPostHeight has two forms. With no child elements its text is parsed as a
            // number; with children, each child's text goes into ReqPostHeightExclude and the text
            // is not parsed. A Height attribute then overrides either form, so text 36 with Height
            // 48 gives 48. A missing element sets 0.
            if (component.Element("RequiredPostHeight") != null)
            {
                double reqHeight = 0;
                if (component.Element("RequiredPostHeight").Elements().Count() == 0)
                {
                    // TryParse stores 0 for text that is not a number, so a value of abc gives 0
                    // just like a missing element.
                    Double.TryParse(component.Element("RequiredPostHeight").Value, out reqHeight);
                    componentData.RequiredPostHeight = reqHeight;
                }
                else
                {
                    foreach (XElement req in component.Element("RequiredPostHeight").Elements())
                    {
                        componentData.ReqPostHeightExclude.Add(req.Value);
                    }
                }
                // CanModify and CanBeModified become true only for YES in any case; any other
                // value leaves them as they were.
                if (component.Element("RequiredPostHeight").Attribute("CanModify") != null)
                {
                    if (component.Element("RequiredPostHeight").Attribute("CanModify").Value.ToUpper() == "YES")
                        componentData.CanModify = true;
                }
                if (component.Element("RequiredPostHeight").Attribute("Height") != null)
                {
                    string reqHeightString = component.Element("RequiredPostHeight").Attribute("Height").Value;
                    // reqHeight is reused here, so an unparsable Height attribute sets 0 even when
                    // the text form gave a number.
                    Double.TryParse(reqHeightString, out reqHeight);
                    componentData.RequiredPostHeight = reqHeight;
                }
                if (component.Element("RequiredPostHeight").Attribute("CanBeModified") != null)
                {
                    if (component.Element("RequiredPostHeight").Attribute("CanBeModified").Value.ToUpper() == "YES")
                        componentData.CanBeModified = true;
                }
                // DefaultHeight is parsed as a whole number; unparsable text stores 0.
                if (component.Element("RequiredPostHeight").Attribute("DefaultHeight") != null)
                {
                    int reqDefaultHeight = 0;
                    Int32.TryParse(component.Element("RequiredPostHeight").Attribute("DefaultHeight").Value, out reqDefaultHeight);
                    componentData.DefaultHeight = reqDefaultHeight;
                }
            }
            else
            {
                componentData.RequiredPostHeight = 0;
            }

            // Bracket tag handling: the text between the first [ and the first ] in the name is
            // taken as a tag. The two positions start at -1, meaning not found.
            var tempOmitFromZone = string.Empty;
            var tempOmitFromZoned = -1;
            var tempOmitFromZonedClose = -1;

            if (componentData.Name.Contains("[") && componentData.Name.Contains("]"))
            {
                var tempCharsAll = componentData.Name.ToList<char>();
                // BrackDictionary keeps only the first index of each bracket character, because
                // ContainsKey skips any later one.
                Dictionary<char, int> BrackDictionary = new Dictionary<char, int>();
                int iBrackOpenging = 0;
                int iBrackClosing = 0;
                if (tempCharsAll.Count > 0)
                {
                    var i = 0;
                    foreach (var tempChar in tempCharsAll)
                    {
                        if (tempChar == '[')
                        {
                            iBrackOpenging++;
                        }
                        else if (tempChar == ']')
                        {
                            iBrackClosing++;
                        }

                        if ((tempChar == '[' || tempChar == ']') && !BrackDictionary.ContainsKey(tempChar))
                            BrackDictionary.Add(tempChar, i);
                        i++;
                    }
                }
                if (iBrackOpenging > 0 || iBrackClosing > 0)
                {
                    foreach (KeyValuePair<char, int> kv in BrackDictionary)
                    {
                        if (kv.Key == '[')
                        {
                            if (tempOmitFromZoned == -1)
                                tempOmitFromZoned = kv.Value;
                        }
                        else if (kv.Key == ']')
                        {
                            if (tempOmitFromZonedClose == -1)
                                tempOmitFromZonedClose = kv.Value;
                        }
                        var tempO = string.Empty;
                        if (tempOmitFromZoned != -1 && tempOmitFromZonedClose != -1)
                        {
                            // Copies the characters strictly between the two brackets. If ] comes
                            // before [, the loop runs zero times, the tag is empty, and the name
                            // is left alone.
                            for (int kvi = tempOmitFromZoned + 1; kvi <= tempOmitFromZonedClose - 1; kvi++)
                            {
                                tempO += tempCharsAll[kvi];
                            }
                            tempOmitFromZone = tempO;
                        }
                    }
                }
            }
            var done = false;

            if (tempOmitFromZone != string.Empty)
            {
                // Removes from the end of the name as many characters as the bracketed span holds,
                // then trims. For example Deck [OBSOLETE] has [ at 5 and ] at 14, so 10 of its 15
                // characters are removed, leaving Deck. The Development and Pending flags were set
                // earlier from the full name.
                if (tempOmitFromZoned != -1 && tempOmitFromZonedClose != -1)
                    componentData.Name = componentData.Name.Substring(0, componentData.Name.Length - (tempOmitFromZonedClose - tempOmitFromZoned + 1)).Trim();

                // Tags are compared upper-cased and trimmed. OMIT hides the component from the
                // tree, OBSOLETE sets Obsolete to Yes over any Obsolete element, and DISCONTINUE
                // sets Discontinue; any other tag, such as DEV or PENDING, is only cut from the
                // name.
                List<string> validOptions = new List<string>() { "OMIT", "OBSOLETE", "DISCONTINUE" };
                if (validOptions.Contains(tempOmitFromZone.ToUpper().Trim()))
                {
                    switch (tempOmitFromZone.ToUpper().Trim())
                    {
                        case "OMIT":
                            {
                                done = true;
                                break;
                            }
                        case "OBSOLETE":
                            {
                                componentData.Obsolete = "Yes";
                                break;
                            }
                        case "DISCONTINUE":
                            {
                                componentData.Discontinue = true;
                                break;
                            }
                    }
                }
            }


            // Check for specific omit families overriding specific ones.
            if ((OmitFamilies != null && OmitFamilies.Contains(componentData.Family)) || done)
                componentData.OmitFromTreeView = true;
            else
                componentData.OmitFromTreeView = false;

            try
            {
                // The first component with a given file name wins, and later ones are skipped
                // silently.
                if (!ContainsKey(componentData.FileName))
                {
                    // The record goes in under its FileName, and UpdateComponentGroupDictionary is
                    // called next with the same record.
                    Add(componentData.FileName, componentData);
                    UpdateComponentGroupDictionary(componentData);
                }
            }
            catch { }
        }

        private void UpdateComponentGroupDictionary(ComponentData componentData)
        {
            bool testing = false;
            if (testing)
            {
                string family = componentData.Family.ToUpper();
                if (
                    !(
                     (family == "CLIMBERS" && !componentData.FileName.ToUpper().Contains("CRAWL-NETIX") &&
                      !componentData.Name.ToUpper().Contains("CRAWL TUBE") &&
                      (!componentData.Name.ToUpper().Contains("CLIMBER, DISC") || componentData.Name.ToUpper().Contains("CLIMBER, DISC POLE")) &&
                      !componentData.Name.ToUpper().Contains("ERECTOR ROCK") &&
                      !componentData.Name.ToUpper().Contains("GEO-WAVE") &&
                      !componentData.Name.ToUpper().Contains("SUNRISE") &&
                      !componentData.Name.ToUpper().Contains("CLEVER") &&
                      !componentData.Name.ToUpper().Contains("SLITHER") &&
                      !componentData.Name.ToUpper().Contains("CLIFFHANGER") &&
                      !componentData.Name.ToUpper().Contains("BOULDER STACK") &&
                      !componentData.Name.ToUpper().Contains("CHAIN NET") &&
                      !componentData.Name.ToUpper().Contains("CLIMBER, STEP-UP"))
                    )
                    )
                    return;

                if (componentData.Partnumber.Substring(0, 1).ToUpper() != "S")
                    return;

                if (Instance.ContainsKey(componentData.Partnumber) && Instance[componentData.Partnumber].Obsolete.ToUpper() == "YES")
                    return;

                string groupPartNumber = GetGroupPartNumber(componentData.Partnumber, componentData.FileName);

                if (!ComponentGroupDictionary.ContainsKey(groupPartNumber))
                    ComponentGroupDictionary.Add(groupPartNumber, new Dictionary<string, ComponentData>
                                                                            { { componentData.FileName, componentData } });
                else
                {
                    if (!ComponentGroupDictionary[groupPartNumber].ContainsKey(componentData.FileName))
                        ComponentGroupDictionary[groupPartNumber].Add(componentData.FileName, componentData);
                }
            }
        }

        /// <summary>
        /// Builds a group part number from the first two dash-separated parts of partnum, such as
        /// S-1234 from S-1234-456, plus a suffix chosen by markers in the file name. The markers
        /// are tested in a fixed order and the first match wins. The result is empty unless partnum
        /// starts with S and its first dash part is exactly S.
        /// </summary>
        public static string GetGroupPartNumber(string partnum, string filename)
        {
            string retPartnum = string.Empty;

            //S-1251-H (geo-wave 24in) partnumnum -> 2nd position _H_.. and first position start with 'S'
            if ((filename.ToUpper().Contains("GEO") && (filename.Contains("_H_") || filename.Contains("_V_"))))
            {
                // Geo file names take -H or -V depending on whether _H_ or _V_ appears. GEO is
                // matched in any case, but the _H_ and _V_ markers are case-sensitive. For example
                // part S-1251-24 with _H_ in a Geo file name gives S-1251-H.
                if (filename.Contains("_H_"))
                {
                    // An empty partnum throws in Substring, and a partnum of just S has no second
                    // part and throws on partNums[1]. A lower-case s passes this first test but
                    // fails the exact S match, giving an empty result.
                    if (partnum.Substring(0, 1).ToUpper() == "S")
                    {
                        List<string> partNums = partnum.Split('-').ToList<string>();
                        if (partNums[0] == "S")
                            retPartnum = partNums[0] + "-" + partNums[1] + "-H";
                    }
                }
                else if (filename.Contains("_V_"))
                {
                    if (partnum.Substring(0, 1).ToUpper() == "S")
                    {
                        List<string> partNums = partnum.Split('-').ToList<string>();
                        if (partNums[0] == "S")
                            retPartnum = partNums[0] + "-" + partNums[1] + "-V";
                    }
                }
            }
            else if ((filename.ToUpper().Contains("GRIP")) && (filename.ToUpper().Contains("DELUXE")))
            {
                // GRIP together with DELUXE, both matched in any case, adds -DLX.
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partNums = partnum.Split('-').ToList<string>();
                    if (partNums[0] == "S")
                        retPartnum = partNums[0] + "-" + partNums[1] + "-DLX";
                }
            }
            else if ((filename.ToUpper().Contains("(W/ HANDHOLDS)")))
            {
                // The parenthesised markers here and below are compared upper-cased, so file name
                // case does not matter: (W/ HANDHOLDS) adds -HH, (W/ HW) adds -HW, (W/ HAND RAILS)
                // adds -HR, (BASE ROCK) adds -BR and (W/ PORTAL) adds -P.
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partNums = partnum.Split('-').ToList<string>();
                    if (partNums[0] == "S")
                        retPartnum = partNums[0] + "-" + partNums[1] + "-HH";
                }
            }
            else if ((filename.ToUpper().Contains("(W/ HW)")))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partNums = partnum.Split('-').ToList<string>();
                    if (partNums[0] == "S")
                        retPartnum = partNums[0] + "-" + partNums[1] + "-HW";
                }
            }
            else if ((filename.ToUpper().Contains("(W/ HAND RAILS)")))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partNums = partnum.Split('-').ToList<string>();
                    if (partNums[0] == "S")
                        retPartnum = partNums[0] + "-" + partNums[1] + "-HR";
                }
            }
            else if ((filename.ToUpper().Contains("(BASE ROCK)")))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partNums = partnum.Split('-').ToList<string>();
                    if (partNums[0] == "S")
                        retPartnum = partNums[0] + "-" + partNums[1] + "-BR";
                }
            }
            else if ((filename.ToUpper().Contains("(W/ PORTAL)")))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partNums = partnum.Split('-').ToList<string>();
                    if (partNums[0] == "S")
                        retPartnum = partNums[0] + "-" + partNums[1] + "-P";
                }
            }
            else //default
            {
                // With no marker the result is just the first two parts, so S-1234-456 and
                // S-1234-789 share the group S-1234.
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partNums = partnum.Split('-').ToList<string>();
                    if (partNums[0] == "S")
                        retPartnum = partNums[0] + "-" + partNums[1];
                }
            }
            return retPartnum;
        }

        /// <summary>
        /// Returns a new list with each entry trimmed, in the same order and with duplicates kept;
        /// the input list is left unchanged. A null entry makes Trim throw.
        /// </summary>
        private List<string> TrimStringsInList(List<string> listToTrim)
        {
            List<string> returnList = new List<string>();
            foreach (string item in listToTrim)
                returnList.Add(item.Trim());
            return returnList;
        }

        /// <summary>
        /// Loads the separate rules file and points each rules field at a deferred query over one
        /// of its sections. supportPath is joined by plain concatenation, so it must end with a
        /// directory separator. The load is outside the try, so a missing or malformed file throws
        /// to the caller. Inside, a missing section throws on its Elements call, the catch ignores
        /// it, and that field and the ones after it keep their earlier values, null on a first
        /// call.
        /// </summary>
        public void ReadMateTypeRulesFromXML(String supportPath)
        {
            XDocument rulesFile = XDocument.Load(supportPath + @"MateTypeRules.xml");
            try
            {
                // Each query keeps the loaded rules document alive and is enumerated again by the
                // list properties on every read.
                _MateTypeRules = from elem in rulesFile.Root.Element("MateTypeRules").Elements("Mate")
                                 select elem;
                _TriDeckExceptions = from elem in rulesFile.Root.Element("TriDeckExceptions").Elements("Component")
                                     select elem;
                _HalfDeckExceptions = from elem in rulesFile.Root.Element("HalfDeckExceptions").Elements("Component")
                                      select elem;
                _TriDeckExclusions = from elem in rulesFile.Root.Element("TriDeckExclusions").Elements("Component")
                                     select elem;
                _HalfDeckExclusions = from elem in rulesFile.Root.Element("HalfDeckExclusions").Elements("Component")
                                      select elem;
                _ValidSeatFilenames = from elem in rulesFile.Root.Element("ValidSeatFilenames").Elements("Component")
                                      select elem;
                _InvalidFullBucketSeats = from elem in rulesFile.Root.Element("InvalidFullBucketSeats").Elements("Component")
                                      select elem;
                _InvalidBeltSeats = from elem in rulesFile.Root.Element("InvalidBeltSeats").Elements("Component")
                                      select elem;
                _NEPIPBOX4 = from elem in rulesFile.Root.Element("NEPIPBOX4").Elements("Component")
                                      select elem;
                _NEPIPBOX6 = from elem in rulesFile.Root.Element("NEPIPBOX6").Elements("Component")
                                      select elem;
            }
            catch { }
        }

        /// <summary>
        /// The rule fields are null until ReadMateTypeRulesFromXML assigns them. MateTypeRules
        /// returns its field as it is, so it can be null, while the list properties throw on a null
        /// field.
        /// </summary>
        private System.Collections.Generic.IEnumerable<XElement> _MateTypeRules;
        private System.Collections.Generic.IEnumerable<XElement> _TriDeckExceptions;
        private System.Collections.Generic.IEnumerable<XElement> _HalfDeckExceptions;
        private System.Collections.Generic.IEnumerable<XElement> _TriDeckExclusions;
        private System.Collections.Generic.IEnumerable<XElement> _HalfDeckExclusions;
        private System.Collections.Generic.IEnumerable<XElement> _ValidSeatFilenames;
        private System.Collections.Generic.IEnumerable<XElement> _InvalidFullBucketSeats;
        private System.Collections.Generic.IEnumerable<XElement> _InvalidBeltSeats;
        private System.Collections.Generic.IEnumerable<XElement> _NEPIPBOX4;
        private System.Collections.Generic.IEnumerable<XElement> _NEPIPBOX6;

        /// <summary>
        /// Loads each named family, then filters Instance.Values, not this object's values, keeping
        /// non-obsolete records whose upper-cased family is in the list. ReadFamilyFromXML matches
        /// family case-insensitively, but this filter needs the list itself in upper case: passing
        /// Slides loads the family yet returns nothing, because SLIDES is not in the list.
        /// </summary>
        public List<ComponentData> GetComponentsForFamily(List<string> families)
        {
            foreach (string family in families)
                ReadFamilyFromXML(family);

            IEnumerable<ComponentData> comps = from compData in Instance.Values
                                               where families.Contains(compData.Family.ToUpper()) && compData.Obsolete.ToUpper() != "YES"
                                               select compData;

            return comps.ToList();
        }

        /// <summary>
        /// The family lists read from the library file keep their case, so the names are
        /// upper-cased here before GetComponentsForFamily filters on them.
        /// </summary>
        public List<ComponentData> GetComponentsForFamilies(List<string> families)
        {
            List<string> upperFamilies = families.Select(family => family.ToUpper()).ToList();
            return GetComponentsForFamily(upperFamilies);
        }

        /// <summary>
        /// Loads the family, then keeps its components made for the given system or for "ALL"
        /// systems. Obsolete components are kept only when getObsolete is true.
        /// </summary>
        public List<ComponentData> GetComponentsForFamilyandSystemType(string family, string systemType, bool getObsolete)
        {
            // ReadFamilyFromXML compares case-insensitively, and so does the filter below, so the
            // family can be given in any case.
            ReadFamilyFromXML(family);

            // Unlike GetComponentsForFamily, this filters this dictionary's own Values. SystemType
            // ALL, in any case, matches every requested system, and with getObsolete false,
            // records whose Obsolete reads YES are dropped.
            IEnumerable<ComponentData> comps = from compData in Values
                                               where compData.Family.ToUpper() == family.ToUpper()
                                                     && (compData.SystemType.ToUpper() == systemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                                                     && (getObsolete || compData.Obsolete.ToUpper() != "YES")
                                               select compData;

            return comps.ToList();
        }

        /// <summary>
        /// Loads the families (upper-case names), then keeps their components made for the
        /// system or for "ALL" systems, not obsolete, whose preferred design height for the age
        /// range is the given height. As the automation groups them, an Age5_12 design falls back
        /// to the Age2_5 height of a component that has none for Age5_12.
        /// </summary>
        public List<ComponentData> GetCompsByFamilyHeightSystem(List<string> families, int height, string systemType, string ageRange)
        {
            // As in GetComponentsForFamily, the family names must already be upper-case to pass
            // the filter below.
            foreach (string family in families)
                ReadFamilyFromXML(family);

            // Each record's preferred height is compared exactly with height. For example with
            // height 48 and Age5_12, a record whose Age5_12 preferred height is 48 is kept, one
            // with no Age5_12 entry but an Age2_5 height of 48 is kept by the fallback, and one
            // with neither gets -1 and is dropped.
            IEnumerable<ComponentData> comps = from compData in Values
                                               where families.Contains(compData.Family.ToUpper())
                                                     && (compData.SystemType.ToUpper() == systemType.ToUpper() || compData.SystemType.ToUpper() == "ALL")
                                                     && compData.Obsolete.ToUpper() != "YES"
                                                     && PreferredDesignHeight(compData, ageRange) == height
                                               select compData;

            return comps.ToList();
        }

        /// <summary>
        /// Exact-key lookup on the age range text. Only Age5_12 falls back, and only to Age2_5; any
        /// other missing range, and Age5_12 with neither key, yields -1, which the caller compares
        /// like any other height.
        /// </summary>
        private static int PreferredDesignHeight(ComponentData compData, string ageRange)
        {
            if (compData.AgeSettings.PrefDesignHeight.ContainsKey(ageRange))
                return compData.AgeSettings.PrefDesignHeight[ageRange];
            if (ageRange == "Age5_12" && compData.AgeSettings.PrefDesignHeight.ContainsKey("Age2_5"))
                return compData.AgeSettings.PrefDesignHeight["Age2_5"];
            return -1;
        }

        /// <summary>
        /// Lists the Family text of every Component whose PartNumber attribute equals part_Number
        /// exactly, in document order and one entry per match, so repeats are possible. A component
        /// counts here when its Name lacks [OBSOLETE] or its Obsolete element is NO in any case, a
        /// narrower element test than the not-YES used elsewhere. Throws when no document is
        /// loaded.
        /// </summary>
        internal List<string> GetFamilyFromPartNumber(string part_Number)
        {
            List<string> families = new List<string>();
            var comps = from comp in ComponentDataXML.Root.Element("Components").Descendants("Component")
                        where
                            comp.Attribute("PartNumber").Value == part_Number &&
                            ((!comp.Attribute("Name").Value.ToUpper().Contains("[OBSOLETE]")) || (comp.Element("Obsolete") != null && comp.Element("Obsolete").Value.ToUpper() == "NO"))

                        select comp.Element("Family").Value;

            families = comps.ToList();
            return families;
        }

        /// <summary>
        /// Rebuilds FamilyNames from the document: family texts sorted with OrderBy, reduced with
        /// Distinct, and filtered by exact membership in OmitFamilies when that is set. The old
        /// list object is cleared before the field is replaced, so a list a caller got earlier from
        /// this method or from FamilyNames becomes empty.
        /// </summary>
        public List<string> PopulateFamilyNames()
        {
            _familyNames.Clear();
            _familyNames = (from comp in ComponentDataXML.Root.Element("Components").Descendants("Component").OrderBy(comp => comp.Element("Family").Value)
                            where OmitFamilies == null || !OmitFamilies.Contains(comp.Element("Family").Value)
                            select comp.Element("Family").Value).Distinct().ToList();

            return _familyNames;
        }
        /// <summary>
        /// Same as the overload above when allfamilies is false; when true, omitted families are
        /// included too. It also clears the previous list object first.
        /// </summary>
        public List<string> PopulateFamilyNames(bool allfamilies)
        {
            _familyNames.Clear();
            if (!allfamilies)
                _familyNames = (from comp in ComponentDataXML.Root.Element("Components").Descendants("Component").OrderBy(comp => comp.Element("Family").Value)
                                where OmitFamilies == null || !OmitFamilies.Contains(comp.Element("Family").Value)
                                select comp.Element("Family").Value).Distinct().ToList();
            else
                _familyNames = (from comp in ComponentDataXML.Root.Element("Components").Descendants("Component").OrderBy(comp => comp.Element("Family").Value)
                                select comp.Element("Family").Value).Distinct().ToList();
            return _familyNames;
        }
        /// <summary>
        /// Keeps the names from the given list, not from the FamilyNames field, that contain THEME
        /// in any case. For example Decks and Theme Panels give Theme Panels.
        /// </summary>
        public List<string> PopulateFamilyThemeNames(List <string> FamilyNames)
        {
            List<string> _familyThemes = FamilyNames.Where(name => name.ToUpper().Contains("THEME")).ToList();

            return _familyThemes;
        }

        /// <summary>
        /// Gets all PostCaps
        /// </summary>
        /// <param name="sysType">R5 or R35</param>
        /// <returns></returns>
        public IEnumerable<ComponentData> GetAllPostCaps(string sysType)
        {
            // Returns a deferred query over Instance.Values: it runs when the caller enumerates
            // it, so it reflects Instance at that moment and ignores Remote even when called on
            // it. The family test ignores case, but SystemType must equal sysType exactly, so r5
            // does not match a stored R5.
            var postcaps = from compData in Instance.Values
                           where compData.Family.ToUpper() == "POST CAPS" && compData.SystemType == sysType && compData.Obsolete.ToUpper() != "YES"
                           select compData;
            return postcaps;
        }
    }
}
