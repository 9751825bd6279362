using System.Linq;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Contains information about which models appear with opacity and the level of opacity.
    /// </summary>
    public class PrefixOpacityOverrides
    {
        /// <summary>
        /// Every match string starts empty; Opacity starts at 1.0, fully opaque.
        /// </summary>
        string _Prefix = string.Empty;
        string _PrefixContains = string.Empty;
        string _Filename = string.Empty;
        string _FilenameContains = string.Empty;
        double _Opacity = 1.0;

        #region Boilerplate Properties -------------------

        /// <summary>
        /// A top level part of the model name associated with transparency. An attribute of PlayDesignerData. (the top level name) The corresponding XML file has child names, which is where the filenames leading to opacity are gotten from.
        /// </summary>
        public string Prefix { get { return _Prefix; } set { _Prefix = value; } }

        /// <summary>
        /// Partial-match form of Prefix; the exact and contains forms are stored separately.
        /// </summary>
        public string PrefixContains { get { return _PrefixContains; } set { _PrefixContains = value; } }

        /// <summary>
        /// A name that appears in the XML file itself in the Name attribute and whose file will have opacity.
        /// </summary>
        public string Filename { get { return _Filename; } set { _Filename = value; } }

        /// <summary>
        /// Partial-match form of Filename, held apart from the exact name.
        /// </summary>
        public string FilenameContains { get { return _FilenameContains; } set { _FilenameContains = value; } }

        /// <summary>
        /// The opacity between 0 and 1.
        /// </summary>
        public double Opacity { get { return _Opacity; } set { _Opacity = value; } }

        #endregion 
    }
}
