/*
 * Holds version, file, date and size text for the application and its data sets in several groups:
 * the running application, a repository copy, an "Internal" update source, an "IT" update source,
 * a library and its update, and a launcher. Nearly every value is a plain string with a
 * placeholder default, and each setter stores its value as given with no parsing, checks or change
 * notification. Four fields copy paths from PDU.Instance when an object is built, and four
 * DirectoryInfo properties turn those paths into directory objects on demand. Comparing versions
 * or reading sizes and dates is left to callers, which receive raw text.
 */
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace PlayDesigner.Data_Structures
{
    public class VersionType
    {
        /// <summary>
        /// The current application group starts at the five-part placeholder "0.0.0.0.0"; Alpha,
        /// Updated and Update_Size start empty rather than with a placeholder.
        /// </summary>
        private string _Application_Version = "0.0.0.0.0";
        public string Application_Version
        {
            get { return _Application_Version; }
            set
            {
                _Application_Version = value;
            }
        }

        private string _Application_Alpha = string.Empty;
        public string Application_Alpha
        {
            get { return _Application_Alpha; }
            set
            {
                _Application_Alpha = value;
            }
        }

        private string _Application_Updated = string.Empty;
        public string Application_Updated
        {
            get { return _Application_Updated; }
            set
            {
                _Application_Updated = value;
            }
        }

        private string _Application_Update_Size = string.Empty;
        public string Application_Update_Size
        {
            get { return _Application_Update_Size; }
            set
            {
                _Application_Update_Size = value;
            }
        }

        /// <summary>
        /// The "Rep_" group holds a second set of version, filename, size and date text with the
        /// same "0.0.0.0.0" version default as the application group, so two untouched objects hold
        /// equal version text in both groups.
        /// </summary>
        private string _Rep_Application_Version = "0.0.0.0.0";
        public string Rep_Application_Version
        {
            get { return _Rep_Application_Version; }
            set
            {
                _Rep_Application_Version = value;
            }
        }

        private string _Rep_Application_Filename = string.Empty;
        public string Rep_Application_Filename
        {
            get { return _Rep_Application_Filename; }
            set
            {
                _Rep_Application_Filename = value;
            }
        }

        /// <summary>
        /// Size fields default to the word "Unknown" rather than a number, so any code that turns a
        /// size into a number has to allow for non-numeric text.
        /// </summary>
        private string _Rep_Application_FileSize = "Unknown";
        public string Rep_Application_FileSize
        {
            get { return _Rep_Application_FileSize; }
            set
            {
                _Rep_Application_FileSize = value;
            }
        }

        private string _Rep_Application_Date = string.Empty;
        public string Rep_Application_Date
        {
            get { return _Rep_Application_Date; }
            set
            {
                _Rep_Application_Date = value;
            }
        }

        /// <summary>
        /// The Internal group: application version, alpha tag, update filename, size and date, plus
        /// the XML and update paths and one version string per data set.
        /// </summary>
        private string _Internal_Application_Version = "0.0.0.0.0";
        public string Internal_Application_Version
        {
            get { return _Internal_Application_Version; }
            set
            {
                _Internal_Application_Version = value;
            }
        }

        private string _Internal_Alpha = string.Empty;
        public string Internal_Alpha
        {
            get { return _Internal_Alpha; }
            set
            {
                _Internal_Alpha = value;
            }
        }


        /// <summary>
        /// The default filename embeds the default version text; setting
        /// Internal_Application_Version does not update this name, so the two are kept in step only
        /// by whoever sets them.
        /// </summary>
        private string _Internal_Application_Filename = "PD_Update_0.0.0.0.0.exe";
        public string Internal_Application_Filename
        {
            get { return _Internal_Application_Filename; }
            set
            {
                _Internal_Application_Filename = value;
            }
        }

        private string _Internal_Application_FileSize = "Unknown";
        public string Internal_Application_FileSize
        {
            get { return _Internal_Application_FileSize; }
            set
            {
                _Internal_Application_FileSize = value;
            }
        }

        /// <summary>
        /// "0/00/0000" is a placeholder, not a calendar date: month 0 and day 00 make
        /// DateTime.Parse reject it.
        /// </summary>
        private string _Internal_Application_Date = "0/00/0000";
        public string Internal_Application_Date
        {
            get { return _Internal_Application_Date; }
            set
            {
                _Internal_Application_Date = value;
            }
        }

        /// <summary>
        /// Field initializers run in declaration order when each object is built, so PDU.Instance
        /// must already be set up by then; if it is null, construction throws
        /// NullReferenceException. The string taken here is the one PDU held at that moment, and
        /// later reassignments on PDU.Instance do not reach this object.
        /// </summary>
        private string _Internal_XML_Path = PDU.Instance.Internal_XML_Path;
        public string Internal_XML_Path
        {
            get { return _Internal_XML_Path; }
            set
            {
                _Internal_XML_Path = value;
            }
        }

        /// <summary>
        /// A new DirectoryInfo is created on every read from the current backing field, so it
        /// follows any later set of Internal_XML_Path. The constructor throws for a null or empty
        /// path; the directory does not have to exist.
        /// </summary>
        public DirectoryInfo Internal_Support_Path_Info
        {
            get { return new DirectoryInfo(_Internal_XML_Path); }
        }

        /// <summary>
        /// Copied from PDU.Instance at construction, like the XML path above.
        /// </summary>
        private string _Update_Path_Internal = PDU.Instance.Update_Path_Internal;

        public string Update_Path_Internal
        {
            get { return _Update_Path_Internal; }
            set
            {
                _Update_Path_Internal = value;
            }
        }

        /// <summary>
        /// Built fresh on each read, so it always reflects the current Update_Path_Internal value.
        /// </summary>
        public DirectoryInfo Update_Path_Internal_Info
        {
            get { return new DirectoryInfo(_Update_Path_Internal); }
        }

        /// <summary>
        /// One version string per data set for the Internal source, all starting empty. This group
        /// has no revision-notes entry, while the IT and unprefixed groups do, so a data set added
        /// to one group has to be added to each list separately.
        /// </summary>
        private string _ComponentDataInternalVersion = string.Empty;
        public string ComponentDataInternalVersion
        {
            get { return _ComponentDataInternalVersion; }
            set
            {
                _ComponentDataInternalVersion = value;
            }
        }

        private string _FreightDataInternalVersion = string.Empty;
        public string FreightDataInternalVersion
        {
            get { return _FreightDataInternalVersion; }
            set
            {
                _FreightDataInternalVersion = value;
            }
        }

        private string _FillerDataInternalVersion = string.Empty;
        public string FillerDataInternalVersion
        {
            get { return _FillerDataInternalVersion; }
            set
            {
                _FillerDataInternalVersion = value;
            }
        }

        private string _ColorDataInternalVersion = string.Empty;
        public string ColorDataInternalVersion
        {
            get { return _ColorDataInternalVersion; }
            set
            {
                _ColorDataInternalVersion = value;
            }
        }

        private string _MateTypeRulesInternalVersion = string.Empty;
        public string MateTypeRulesInternalVersion
        {
            get { return _MateTypeRulesInternalVersion; }
            set
            {
                _MateTypeRulesInternalVersion = value;
            }
        }

        private string _ReplacementLogInternalVersion = string.Empty;
        public string ReplacementLogInternalVersion
        {
            get { return _ReplacementLogInternalVersion; }
            set
            {
                _ReplacementLogInternalVersion = value;
            }
        }

        private string _FrontImagesInternalVersion = string.Empty;
        public string FrontImagesInternalVersion
        {
            get { return _FrontImagesInternalVersion; }
            set
            {
                _FrontImagesInternalVersion = value;
            }
        }

        private string _CustomDataInternalVersion = string.Empty;
        public string CustomDataInternalVersion
        {
            get { return _CustomDataInternalVersion; }
            set
            {
                _CustomDataInternalVersion = value;
            }
        }

        private string _RotoDataInternalVersion = string.Empty;
        public string RotoDataInternalVersion
        {
            get { return _RotoDataInternalVersion; }
            set
            {
                _RotoDataInternalVersion = value;
            }
        }

        private string _AXDataInternalVersion = string.Empty;
        public string AXDataInternalVersion
        {
            get { return _AXDataInternalVersion; }
            set
            {
                _AXDataInternalVersion = value;
            }
        }


        /// <summary>
        /// The IT group mirrors the Internal group field for field, with the same placeholder
        /// defaults for version, filename, date and size.
        /// </summary>
        private string _IT_Application_Version = "0.0.0.0.0";
        public string IT_Application_Version
        {
            get { return _IT_Application_Version; }
            set
            {
                _IT_Application_Version = value;
            }
        }

        private string _IT_Alpha = string.Empty;
        public string IT_Alpha
        {
            get { return _IT_Alpha; }
            set
            {
                _IT_Alpha = value;
            }
        }


        private string _IT_Application_Filename = "PD_Update_0.0.0.0.0.exe";
        public string IT_Application_Filename
        {
            get { return _IT_Application_Filename; }
            set
            {
                _IT_Application_Filename = value;
            }
        }

        private string _IT_Application_Date = "0/00/0000";
        public string IT_Application_Date
        {
            get { return _IT_Application_Date; }
            set
            {
                _IT_Application_Date = value;
            }
        }

        private string _IT_Application_FileSize = "Unknown";
        public string IT_Application_FileSize
        {
            get { return _IT_Application_FileSize; }
            set
            {
                _IT_Application_FileSize = value;
            }
        }

        /// <summary>
        /// Read from PDU.Instance when the object is built; the same null and ordering rules apply
        /// as for the Internal XML path.
        /// </summary>
        private string _IT_XML_Path = PDU.Instance.IT_XML_Path;
        public string IT_XML_Path
        {
            get { return _IT_XML_Path; }
            set
            {
                _IT_XML_Path = value;
            }
        }

        public DirectoryInfo IT_Support_Path_Info
        {
            // A new DirectoryInfo per read; a null or empty IT_XML_Path makes this getter throw.
            get { return new DirectoryInfo(_IT_XML_Path); }
        }

        /// <summary>
        /// Copied once from PDU.Instance at construction; changing Update_Path_IT afterwards
        /// affects only this object and the Update_Path_IT_Info getter below.
        /// </summary>
        private string _Update_Path_IT = PDU.Instance.Update_Path_IT;
        public string Update_Path_IT
        {
            get { return _Update_Path_IT; }
            set
            {
                _Update_Path_IT = value;
            }
        }

        public DirectoryInfo Update_Path_IT_Info
        {
            // Like the other path getters, builds a fresh DirectoryInfo from the stored string
            // each time.
            get { return new DirectoryInfo(_Update_Path_IT); }
        }

        /// <summary>
        /// The IT data-set versions all start empty, so an empty string means no version has been
        /// recorded for that data set.
        /// </summary>
        private string _ComponentDataITVersion = string.Empty;
        public string ComponentDataITVersion
        {
            get { return _ComponentDataITVersion; }
            set
            {
                _ComponentDataITVersion = value;
            }
        }

        private string _FreightDataITVersion = string.Empty;
        public string FreightDataITVersion
        {
            get { return _FreightDataITVersion; }
            set
            {
                _FreightDataITVersion = value;
            }
        }

        private string _FillerDataITVersion = string.Empty;
        public string FillerDataITVersion
        {
            get { return _FillerDataITVersion; }
            set
            {
                _FillerDataITVersion = value;
            }
        }

        private string _ColorDataITVersion = string.Empty;
        public string ColorDataITVersion
        {
            get { return _ColorDataITVersion; }
            set
            {
                _ColorDataITVersion = value;
            }
        }

        private string _MateTypeRulesITVersion = string.Empty;
        public string MateTypeRulesITVersion
        {
            get { return _MateTypeRulesITVersion; }
            set
            {
                _MateTypeRulesITVersion = value;
            }
        }

        private string _ReplacementLogITVersion = string.Empty;
        public string ReplacementLogITVersion
        {
            get { return _ReplacementLogITVersion; }
            set
            {
                _ReplacementLogITVersion = value;
            }
        }

        /// <summary>
        /// Only the IT and unprefixed groups carry a RevisionNotes version string.
        /// </summary>
        private string _RevisionNotesITVersion = string.Empty;
        public string RevisionNotesITVersion
        {
            get { return _RevisionNotesITVersion; }
            set
            {
                _RevisionNotesITVersion = value;
            }
        }

        private string _FrontImagesITVersion = string.Empty;
        public string FrontImagesITVersion
        {
            get { return _FrontImagesITVersion; }
            set
            {
                _FrontImagesITVersion = value;
            }
        }

        private string _CustomDataITVersion = string.Empty;
        public string CustomDataITVersion
        {
            get { return _CustomDataITVersion; }
            set
            {
                _CustomDataITVersion = value;
            }
        }

        private string _RotoDataITVersion = string.Empty;
        public string RotoDataITVersion
        {
            get { return _RotoDataITVersion; }
            set
            {
                _RotoDataITVersion = value;
            }
        }

        private string _AXDataITVersion = string.Empty;
        public string AXDataITVersion
        {
            get { return _AXDataITVersion; }
            set
            {
                _AXDataITVersion = value;
            }
        }

        /// <summary>
        /// The library group keeps version, filename, date, updated text and update size, all
        /// starting empty rather than with the "0.0.0.0.0" placeholder the application groups use.
        /// </summary>
        private string _Library_Version = string.Empty;
        public string Library_Version
        {
            get { return _Library_Version; }
            set
            {
                _Library_Version = value;
            }
        }

        private string _Library_Filename = string.Empty;
        public string Library_Filename
        {
            get { return _Library_Filename; }
            set
            {
                _Library_Filename = value;
            }
        }

        private string _Library_Date = string.Empty;
        public string Library_Date
        {
            get { return _Library_Date; }
            set
            {
                _Library_Date = value;
            }
        }

        private string _Library_Updated = string.Empty;
        public string Library_Updated
        {
            get { return _Library_Updated; }
            set
            {
                _Library_Updated = value;
            }
        }

        private string _Library_Update_Size = string.Empty;
        public string Library_Update_Size
        {
            get { return _Library_Update_Size; }
            set
            {
                _Library_Update_Size = value;
            }
        }

        /// <summary>
        /// The library-update group holds the same kind of text for a pending library update,
        /// separate from the installed library fields above, and its fields also start empty.
        /// </summary>
        private string _LibraryUpdate_Version = string.Empty;
        public string LibraryUpdate_Version
        {
            get { return _LibraryUpdate_Version; }
            set
            {
                _LibraryUpdate_Version = value;
            }
        }

        private string _LibraryUpdate_Filename = string.Empty;
        public string LibraryUpdate_Filename
        {
            get { return _LibraryUpdate_Filename; }
            set
            {
                _LibraryUpdate_Filename = value;
            }
        }

        private string _LibraryUpdate_Date = string.Empty;
        public string LibraryUpdate_Date
        {
            get { return _LibraryUpdate_Date; }
            set
            {
                _LibraryUpdate_Date = value;
            }
        }

        private string _LibraryUpdate_Update_Size = string.Empty;
        public string LibraryUpdate_Update_Size
        {
            get { return _LibraryUpdate_Update_Size; }
            set
            {
                _LibraryUpdate_Update_Size = value;
            }
        }

        /// <summary>
        /// The launcher version uses the five-part placeholder like the application groups, while
        /// its date and filename start empty.
        /// </summary>
        private string _Launcher_Version = "0.0.0.0.0";
        public string Launcher_Version
        {
            get { return _Launcher_Version; }
            set
            {
                _Launcher_Version = value;
            }
        }

        private string _Launcher_Date = string.Empty;
        public string Launcher_Date
        {
            get { return _Launcher_Date; }
            set
            {
                _Launcher_Date = value;
            }
        }

        private string _Launcher_Filename = string.Empty;
        public string Launcher_Filename
        {
            get { return _Launcher_Filename; }
            set
            {
                _Launcher_Filename = value;
            }
        }

        /// <summary>
        /// Defaults to the text "Unkown", which is not equal to the "Unknown" default used by the
        /// other size fields, so a comparison against "Unknown" does not match this one.
        /// </summary>
        private string _Launcher_FileSize = "Unkown";
        public string Launcher_FileSize
        {
            get { return _Launcher_FileSize; }
            set
            {
                _Launcher_FileSize = value;
            }
        }

        /// <summary>
        /// An on/off setting stored as text and starting as "Off"; any string is accepted, so
        /// callers compare against the exact spelling.
        /// </summary>
        private string _Points = "Off";
        public string Points
        {
            get { return _Points; }
            set
            {
                _Points = value;
            }
        }

        /// <summary>
        /// A plain double starting at 0.112 with no range check; zero or negative values are stored
        /// as given.
        /// </summary>
        private double _Freestanding_Multiplier = 0.112;
        public double Freestanding_Multiplier
        {
            get { return _Freestanding_Multiplier; }
            set { _Freestanding_Multiplier = value; }
        }

        /// <summary>
        /// Another unchecked double, starting at 0.13.
        /// </summary>
        private double _SiteFurnishings_Multiplier = 0.13;
        public double SiteFurnishings_Multiplier
        {
            get { return _SiteFurnishings_Multiplier; }
            set { _SiteFurnishings_Multiplier = value; }
        }

        /// <summary>
        /// The unprefixed data-set versions, next to the Internal and IT lists above; they start
        /// empty, and nothing here compares them with the matching Internal or IT entries.
        /// </summary>
        private string _ComponentDataVersion = string.Empty;
        public string ComponentDataVersion
        {
            get { return _ComponentDataVersion; }
            set
            {
                _ComponentDataVersion = value;
            }
        }

        private string _FreightDataVersion = string.Empty;
        public string FreightDataVersion
        {
            get { return _FreightDataVersion; }
            set
            {
                _FreightDataVersion = value;
            }
        }

        private string _FillerDataVersion = string.Empty;
        public string FillerDataVersion
        {
            get { return _FillerDataVersion; }
            set
            {
                _FillerDataVersion = value;
            }
        }

        private string _ColorDataVersion = string.Empty;
        public string ColorDataVersion
        {
            get { return _ColorDataVersion; }
            set
            {
                _ColorDataVersion = value;
            }
        }

        private string _MateTypeRulesVersion = string.Empty;
        public string MateTypeRulesVersion
        {
            get { return _MateTypeRulesVersion; }
            set
            {
                _MateTypeRulesVersion = value;
            }
        }

        private string _ReplacementLogVersion = string.Empty;
        public string ReplacementLogVersion
        {
            get { return _ReplacementLogVersion; }
            set
            {
                _ReplacementLogVersion = value;
            }
        }

        private string _RevisionNotesVersion = string.Empty;
        public string RevisionNotesVersion
        {
            get { return _RevisionNotesVersion; }
            set
            {
                _RevisionNotesVersion = value;
            }
        }

        private string _FrontImagesVersion = string.Empty;
        public string FrontImagesVersion
        {
            get { return _FrontImagesVersion; }
            set
            {
                _FrontImagesVersion = value;
            }
        }

        /// <summary>
        /// Like every other version string here, starts empty and is stored as given.
        /// </summary>
        private string _RotoDataVersion = string.Empty;
        public string RotoDataVersion
        {
            get { return _RotoDataVersion; }
            set { _RotoDataVersion = value; }
        }

        private string _CustomDataVersion = string.Empty;
        public string CustomDataVersion
        {
            get { return _CustomDataVersion; }
            set
            {
                _CustomDataVersion = value;
            }
        }

        private string _AXDataVersion = string.Empty;
        public string AXDataVersion
        {
            get { return _AXDataVersion; }
            set { _AXDataVersion = value; }
        }

        /// <summary>
        /// Free text that starts empty and is stored unchecked, like the other strings in this
        /// class.
        /// </summary>
        private string _PurchaseManager = string.Empty;
        public string PurchaseManager
        {
            get { return _PurchaseManager; }
            set { _PurchaseManager = value; }
        }
    }
}
