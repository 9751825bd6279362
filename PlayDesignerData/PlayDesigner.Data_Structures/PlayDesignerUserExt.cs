/*
 * Holds one session's settings on top of PlayDesignerUser: local and network folders, database
 * table names, font defaults, display switches and lookup collections. Almost every member is a
 * get/set property over a backing field with a default, and no setter checks its value, so callers
 * either read the default or overwrite it. Some properties are static, and several instance
 * properties read and write static fields, so a change made through one object is seen by every
 * object. A few values are derived: BinariesPath and Rep_ServerPath are built from
 * LocalApplicationDataPath when an instance is constructed, and the three library paths are built
 * on each read.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using SQLTables;

namespace PlayDesigner.Data_Structures
{
    public class PlayDesignerUserExt : PlayDesignerUser
    {
        /// <summary>
        /// The name that Dev compares against; any string is accepted, including null.
        /// </summary>
        public string DevUser
        {
            get
            {
                return _DevUser;
            }
            set
            {
                _DevUser = value;
            }
        }

        /// <summary>
        /// Computed on every read rather than stored, so changing DevUser or the inherited
        /// User_Name changes the result at once. C# string == is ordinal and case-sensitive, so
        /// "ABC" against "abc" gives false.
        /// </summary>
        public bool Dev
        {
            get
            {
                return base.User_Name == DevUser;
            }
        }

        string _DevUser = string.Empty;

        /// <summary>
        /// Per-instance value; each new object starts with "PlayDesigner".
        /// </summary>
        public string AppName
        {
            get
            {
                return _AppName;
            }
            set
            {
                _AppName = value;
            }
        }

        string _AppName = "PlayDesigner";

        /// <summary>
        /// Shared by the whole process. A new value reaches only objects created after the change,
        /// because BinariesPath and Rep_ServerPath copy it in their field initializers at
        /// construction.
        /// </summary>
        public static string LocalApplicationDataPath
        {
            get
            {
                return _LocalApplicationDataPath;
            }
            set
            {
                _LocalApplicationDataPath = value;
            }
        }

        /// <summary>
        /// A static initializer runs before any instance constructor, so the instance initializers
        /// for _BinariesPath and _Rep_ServerPath can safely read it. GetFolderPath returns the
        /// current Windows user's local application-data folder without a trailing separator.
        /// </summary>
        private static string _LocalApplicationDataPath = 
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// A stored folder path ending in a backslash; nothing in this class builds on it.
        /// </summary>
        public string ProgramFilesPath
        {
            get
            {
                return _ProgramFilesPath;
            }

            set
            {
                _ProgramFilesPath = value;
            }
        }

        string _ProgramFilesPath = @"C:\Program Files (x86)\Quavivan\PlayDesigner 2013\";

        public string BinariesPath
        {
            get
            {
                return _BinariesPath;
            }

            set
            {
                _BinariesPath = value;
            }
        }

        /// <summary>
        /// Joined once per object, which is why the leading backslash is needed after the
        /// separator-less folder. If LocalApplicationDataPath is L, the result is
        /// L\PlayDesigner\BINARIES\, and a later change to L leaves this value as it was.
        /// </summary>
        string _BinariesPath = LocalApplicationDataPath + @"\PlayDesigner\BINARIES\";

        string NewServerRoot = string.Format(@"\\files.example\Files\Play\QuavivanSystems");

        /// <summary>
        /// Static, so setting it through any code changes it for the whole process; the default
        /// ends with a backslash.
        /// </summary>
        public static string ZalviRiaItemsSyncPath
        {
            get
            {
                return _ZalviRiaItemsSyncPath;
            }
            set
            {
                _ZalviRiaItemsSyncPath = value;
            }
        }
        static string _ZalviRiaItemsSyncPath = @"\\files.example\files\Apps\AX2012\ItemSync\";

        /// <summary>
        /// Static like the item sync path; the two folders and the two CSV names are kept as
        /// separate settings.
        /// </summary>
        public static string ZalviRiaCustSyncPath
        {
            get
            {
                return _ZalviRiaCustSyncPath;
            }
            set
            {
                _ZalviRiaCustSyncPath = value;
            }
        }
        static string _ZalviRiaCustSyncPath = @"\\files.example\files\Apps\AX2012\CustomerSync\";

        /// <summary>
        /// The font settings are static and shared; they hold family names only, with "Arial" as
        /// the default for four of them and "Courier New" for the fixed one, and no check is made
        /// that the font is installed.
        /// </summary>
        public static string DefaultPromptFont
        {
            get
            {
                return _DefaultPromptFont;
            }
            set
            {
                _DefaultPromptFont = value;
            }
        }

        public static string DefaultOutputFont
        {
            get
            {
                return _DefaultOutputFont;
            }
            set
            {
                _DefaultOutputFont = value;
            }
        }

        public static string DefaultReportsFont
        {
            get
            {
                return _DefaultReportsFont;
            }
            set
            {
                _DefaultReportsFont = value;
            }
        }

        public static string DefaultQuoteFont
        {
            get
            {
                return _DefaultQuoteFont;
            }
            set
            {
                _DefaultQuoteFont = value;
            }
        }
        public static string DefaultQuoteFixedFont
        {
            get
            {
                return _DefaultQuoteFixedFont;
            }
            set
            {
                _DefaultQuoteFixedFont = value;
            }
        }

        static string _DefaultPromptFont = "Arial";
        static string _DefaultOutputFont = "Arial";
        static string _DefaultReportsFont = "Arial";
        static string _DefaultQuoteFont = "Arial";
        static string _DefaultQuoteFixedFont = "Courier New";

        /// <summary>
        /// Starts with the same text as _Internal_ServerPath but is a separate field, so setting
        /// one leaves the other unchanged.
        /// </summary>
        public string Internal_XML_Path
        {
            get
            {
                return _Internal_XML_Path;
            }
            set
            {
                _Internal_XML_Path = value;
            }
        }

        string _Internal_XML_Path = @"\\fileserver.example\Share_PlayDesigner\Internal\SUPPORT\";

        public string Rep_ServerPath
        {
            get
            {
                return _Rep_ServerPath;
            }
            set
            {
                _Rep_ServerPath = value;
            }
        }

        /// <summary>
        /// Built at construction in the same way as _BinariesPath, giving L\PlayDesigner\SUPPORT\
        /// for a local data folder L.
        /// </summary>
        string _Rep_ServerPath = LocalApplicationDataPath + @"\PlayDesigner\SUPPORT\";

        /// <summary>
        /// Built on every read, so it follows later changes to Rep_ServerPath. The stored path
        /// needs a trailing backslash: @"D:\Data\" gives @"D:\Data\LIBRARY\", while @"D:\Data"
        /// would give @"D:\DataLIBRARY\".
        /// </summary>
        public string Rep_LibraryServerPath
        {
            get
            {
                return _Rep_ServerPath + @"LIBRARY\";
            }
        }

        public string Internal_ServerPath
        {
            get
            {
                return _Internal_ServerPath;
            }
            set
            {
                _Internal_ServerPath = value;
            }
        }

        string _Internal_ServerPath = @"\\fileserver.example\Share_PlayDesigner\Internal\SUPPORT\";

        /// <summary>
        /// Same rule as Rep_LibraryServerPath: it is built on each read from Internal_ServerPath,
        /// which needs its trailing backslash.
        /// </summary>
        public string Internal_LibraryServerPath
        {
            get
            {
                return _Internal_ServerPath + @"LIBRARY\";
            }
        }

        /// <summary>
        /// Its default text matches IT_XML_Path, but the two are independent fields.
        /// </summary>
        public string Dev_ServerPath
        {
            get
            {
                return _Dev_ServerPath;
            }
            set
            {
                _Dev_ServerPath = value;
            }
        }

        string _Dev_ServerPath = @"\\fileserver.example\Share_PlayDesigner\Dev\VAULT\SUPPORT\";

        /// <summary>
        /// Built on each read by appending LIBRARY\ to Dev_ServerPath, so it depends on that value
        /// ending in a backslash.
        /// </summary>
        public string Dev_LibraryServerPath
        {
            get
            {
                return _Dev_ServerPath + @"LIBRARY\";
            }
        }

        /// <summary>
        /// The internal and IT update folders are two separate settings; nothing here chooses
        /// between them.
        /// </summary>
        public string Update_Path_Internal
        {
            get
            {
                return _Update_Path_Internal;
            }
            set
            {
                _Update_Path_Internal = value;
            }
        }

        string _Update_Path_Internal = @"\\fileserver.example\Share_PlayDesigner\Internal\UPDATE\";

        public string IT_XML_Path
        {
            get
            {
                return _IT_XML_Path;
            }
            set
            {
                _IT_XML_Path = value;
            }
        }

        string _IT_XML_Path = @"\\fileserver.example\Share_PlayDesigner\Dev\VAULT\SUPPORT\";

        public string Update_Path_IT
        {
            get
            {
                return _Update_Path_IT;
            }
            set
            {
                _Update_Path_IT = value;
            }
        }

        string _Update_Path_IT = @"\\fileserver.example\Share_PlayDesigner\Dev\UPDATE\";

        /// <summary>
        /// Each object starts with its own empty dictionary. The setter replaces the reference and
        /// accepts null, after which reads return null.
        /// </summary>
        public Dictionary<string, UnderlayData> UnderlayDictionary
        {
            get
            {
                return _UnderlayDictionary;
            }
            set
            {
                _UnderlayDictionary = value;
            }
        }

        Dictionary<string, UnderlayData> _UnderlayDictionary = new Dictionary<string, UnderlayData>();

        /// <summary>
        /// The property has the same name as its enum type; C# resolves ServerType.SFTP in the
        /// initializer below to the enum member. Static, with SFTP as the default.
        /// </summary>
        public static ServerType ServerType
        {
            get
            {
                return _ServerType;
            }
            set
            {
                _ServerType = value;
            }
        }

        static ServerType _ServerType = ServerType.SFTP;

        /// <summary>
        /// Holds only a file name, with no folder; the same is true of CustCSV.
        /// </summary>
        public static string ItemCSV
        {
            get
            {
                return _ItemCSV;
            }
            set
            {
                _ItemCSV = value;
            }
        }
        static string _ItemCSV = "ItemsSyncs.csv";

        public static string CustCSV
        {
            get
            {
                return _CustCSV;
            }
            set
            {
                _CustCSV = value;
            }
        }
        static string _CustCSV = "CustSyncs.csv";

        /// <summary>
        /// This and KCDDWG are instance properties over static fields, so setting one on any object
        /// changes it for every object.
        /// </summary>
        public bool AgentsOfDiscovery
        {
            get
            {
                return _AgentsOfDiscovery;
            }
            set
            {
                _AgentsOfDiscovery = value;
            }
        }

        public bool KCDDWG
        {
            get
            {
                return _KCDDWG;
            }
            set
            {
                _KCDDWG = value;
            }
        }

        static bool _AgentsOfDiscovery = false;
        static bool _KCDDWG = false;

        /// <summary>
        /// A public static field rather than a property, so any code can reassign it for the whole
        /// process.
        /// </summary>
        public static string PDA_TableName = "PlayDesignerApplication";
        /// <summary>
        /// Per-instance, unlike the sub-assembly and sub-component table names below, which are
        /// stored statically.
        /// </summary>
        public string PlayDesignerPricingTable
        {
            get
            {
                return _PlayDesignerPricingTable;
            }
            set
            {
                _PlayDesignerPricingTable = value;
            }
        }

        /// <summary>
        /// Instance accessor over a static field; a set through one object is seen by all objects,
        /// and the same holds for subCompTable.
        /// </summary>
        public string subAssemTable
        {
            get
            {
                return _subAssemTable;
            }
            set
            {
                _subAssemTable = value;
            }
        }

        public string subCompTable
        {
            get
            {
                return _subCompTable;
            }
            set
            {
                _subCompTable = value;
            }
        }

        static string _subAssemTable = "PlayDesignerSubAssemblies.Test";

        static string _subCompTable = "PlayDesignerSubComponents.Test";

        string _PlayDesignerPricingTable = "PlayDesignerPricing";

        /// <summary>
        /// Also an instance accessor over a static field, so it is shared across objects.
        /// </summary>
        public string FGD_TableName
        {
            get
            {
                return _FGD_TableName;
            }
            set
            {
                _FGD_TableName = value;
            }
        }

        static string _FGD_TableName = "FreightGroupData";
        
        /// <summary>
        /// The four announcement table names follow the same static-backed pattern; each is a
        /// separate setting with no link between them.
        /// </summary>
        public string AnnouncementsTable
        {
            get
            {
                return _AnnouncementsTable;
            }
            set
            {
                _AnnouncementsTable = value;
            }
        }
        static string _AnnouncementsTable = "Announcements";

        public string AnnouncementsSubTable
        {
            get
            {
                return _AnnouncementsSubTable;
            }
            set
            {
                _AnnouncementsSubTable = value;
            }
        }
        static string _AnnouncementsSubTable = "Announcements_Subdata";

        public string AnnouncementsArchiveTable
        {
            get
            {
                return _AnnouncementsArchiveTable;
            }
            set
            {
                _AnnouncementsArchiveTable = value;
            }
        }
        static string _AnnouncementsArchiveTable = "Announcements.Archive";

        public string AnnouncementsSubArchiveTable
        {
            get
            {
                return _AnnouncementsSubArchiveTable;
            }
            set
            {
                _AnnouncementsSubArchiveTable = value;
            }
        }
        static string _AnnouncementsSubArchiveTable = "Announcements_Sub.Archive";

        /// <summary>
        /// These five table names are plain instance fields, so each object carries its own copy
        /// and a set affects only that object.
        /// </summary>
        public string PDMTableName
        {
            get
            {
                return _PDMTableName;
            }
            set
            {
                _PDMTableName = value;
            }
        }

        public string VaultTableName
        {
            get
            {
                return _VaultTableName;
            }
            set
            {
                _VaultTableName = value;
            }
        }

        public string RevTableName
        {
            get
            {
                return _RevTableName;
            }
            set
            {
                _RevTableName = value;
            }
        }

        public string PDUsersTableName
        {
            get
            {
                return _PDUsersTableName;
            }
            set
            {
                _PDUsersTableName = value;
            }
        }

        public string PDBinariesTableName
        {
            get
            {
                return _PDBinariesTableName;
            }
            set
            {
                _PDBinariesTableName = value;
            }
        }

        string _PDMTableName = "Purchases";

        string _VaultTableName = "PurchaseVault";

        string _RevTableName = "PurchaseVault.Revisions";

        string _PDUsersTableName = "PlayDesignerUsers";

        string _PDBinariesTableName = "PlayDesigner.Binaries";

        /// <summary>
        /// Maps a logical key to a bare file name with no folder. Reading an unknown key through
        /// the indexer throws KeyNotFoundException, and TryGetValue avoids that. The setter may
        /// replace the whole map, including with null.
        /// </summary>
        public Dictionary<string, string> XMLFilenames
        {
            get
            {
                return _XMLFilenames;
            }
            set
            {
                _XMLFilenames = value;
            }
        }

        /// <summary>
        /// The collection initializer calls Add for each pair, so a repeated key would throw
        /// ArgumentException when the object is constructed. Each of the nine values is its key
        /// followed by ".xml".
        /// </summary>
        Dictionary<string, string> _XMLFilenames = new Dictionary<string, string>()
        {
            { "ComponentData", "ComponentData.xml"},
            { "FillerData", "FillerData.xml"},
            { "ColorData", "ColorData.xml"},
            { "MateTypeRules", "MateTypeRules.xml"},
            { "ReplacementLog", "ReplacementLog.xml"},
            { "RevisionNotes", "RevisionNotes.xml"},
            { "CustomData", "CustomData.xml"},
            { "RotoData", "RotoData.xml"},
            { "AXData", "AXData.xml"}
        };

        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public bool FOTFeet
        {
            get
            {
                return _FOTFeet;
            }
            set
            {
                _FOTFeet = value;
            }
        }

        bool _FOTFeet = true;

        public string TopViewPaperSizeOverride
        {
            get
            {
                return _TopViewPaperSizeOverride;
            }
            set
            {
                _TopViewPaperSizeOverride = value;
            }
        }

        string _TopViewPaperSizeOverride = string.Empty;

        /// <summary>
        /// Instance accessor over a static field that defaults to 200; it is a plain int, so
        /// negative or zero values are accepted.
        /// </summary>
        public int RepeatTime
        {
            get
            {
                return _repeatTime;
            }
            set
            {
                _repeatTime = value;
            }
        }

        static int _repeatTime = 200;

        /// <summary>
        /// Static-backed like RepeatTime, so one object turning it on turns it on for every object.
        /// </summary>
        public bool DebugBeep
        {
            get
            {
                return _debugBeep;
            }
            set
            {
                _debugBeep = value;
            }
        }
        static bool _debugBeep = false;

        public bool ShowPricing
        {
            get
            {
                return _ShowPricing;
            }
            set
            {
                _ShowPricing = value;
            }
        }

        /// <summary>
        /// ShowPointsOverride and ShowPoints are stored separately, and nothing in this class
        /// combines them.
        /// </summary>
        public bool ShowPointsOverride
        {
            get
            {
                return _ShowPointsOverride;
            }
            set
            {
                _ShowPointsOverride = value;
            }
        }

        public bool ShowPoints
        {
            get
            {
                return _ShowPoints;
            }
            set
            {
                _ShowPoints = value;
            }
        }

        public bool Show3DSelectionDims
        {
            get
            {
                return _Show3DSelectionDims;
            }
            set
            {
                _Show3DSelectionDims = value;
            }
        }

        bool _ShowPricing = false;
        bool _ShowPointsOverride = false;
        bool _ShowPoints = false;
        /// <summary>
        /// The only display flag among these four that defaults to true.
        /// </summary>
        bool _Show3DSelectionDims = true;
        /// <summary>
        /// Each object gets its own empty list, and the setter can swap in another list or null.
        /// </summary>
        public List<string> MoundsPartNumbers
        {
            get
            {
                return _MoundsPartNumbers;
            }
            set
            {
                _MoundsPartNumbers = value;
            }
        }

        List<string> _MoundsPartNumbers = new List<string>();

        /// <summary>
        /// Public fields with no property wrapper, so callers can read and assign them directly.
        /// </summary>
        public string MoundsPrefixFragment = "PC_Mound_";
        public string MoundsNoTurfColor = "No Turf";

        /// <summary>
        /// A public field that defaults to false, separate from the ShowPricing property.
        /// </summary>
        public bool CustomPrices = false;
        /// <summary>
        /// Starts empty for each object; this class never fills it.
        /// </summary>
        public List<string> BinariesFileList
        {
            get
            {
                return _BinariesFileList;
            }
            set
            {
                _BinariesFileList = value;
            }
        }

        List<string> _BinariesFileList = new List<string>();

        /// <summary>
        /// Per-instance int that defaults to 180, with no range check on set.
        /// </summary>
        public int LockDuration
        {
            get
            {
                return _LockDuration;
            }
            set
            {
                _LockDuration = value;
            }
        }
        int _LockDuration = 180;

        /// <summary>
        /// Each object starts with its own empty list; the setter replaces the reference.
        /// </summary>
        public List<PrefixOpacityOverrides> PrefixOpacityOverridesList
        {
            get
            {
                return _PrefixOpacityOverridesList;
            }
            set
            {
                _PrefixOpacityOverridesList = value;
            }
        }

        List<PrefixOpacityOverrides> _PrefixOpacityOverridesList = new List<PrefixOpacityOverrides>();

        public List<string> OpacityKeywords
        {
            get
            {
                return _OpacityKeywords;
            }
            set
            {
                _OpacityKeywords = value;
            }
        }

        List<string> _OpacityKeywords = new List<string> ();

        /// <summary>
        /// The outer dictionary starts empty. The lists stored as values are not created here, so
        /// whoever adds a key must also supply its list.
        /// </summary>
        public Dictionary<string, List<ComponentData>> ComponentsThatMateWithDecks
        {
            get
            {
                return _ComponentsThatMateWithDecks;
            }
            set
            {
                _ComponentsThatMateWithDecks = value;
            }
        }

        Dictionary<string, List<ComponentData>> _ComponentsThatMateWithDecks = new Dictionary<string, List<ComponentData>>();
    }
}
