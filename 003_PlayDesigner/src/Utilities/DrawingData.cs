/*
 * Holds drawing values as a plain mutable record: text fields start empty, flags false, the list
 * empty and the counts object new, and each property reads or writes its field directly without
 * checks. Callers set and read the values; nothing here derives one value from another.
 */
using System;
using System.Collections.Generic;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    public class DrawingData
    {
        private string _SystemType = string.Empty;
        private string _ageGroups = string.Empty;
        private string _GeneralNotes = string.Empty;
        private string _SiteDimensions = string.Empty;
        private string _EC = string.Empty;
        private string _AC = string.Empty;
        /// <summary>
        /// Each of AC, RC, GC and GT has a Req_ partner in its own field; EC has none, and nothing
        /// here compares a pair.
        /// </summary>
        private string _Req_AC = string.Empty;
        private string _RC = string.Empty;
        private string _Req_RC = string.Empty;
        private string _GC = string.Empty;
        private string _Req_GC = string.Empty;
        private string _GT = string.Empty;
        private string _Req_GT = string.Empty;
        /// <summary>
        /// The two flags are set independently, so both can be true or both false; nothing here
        /// keeps them exclusive.
        /// </summary>
        private bool _ContainsSF = false;
        private bool _ContainsNonSF = false;
        /// <summary>
        /// Not computed from SystemType or ageGroups; a caller must set it to match them.
        /// </summary>
        private bool _NoSystemTypeOrAgeRange = false;
        private List<string> _SystemTypeList = new List<string>();
        //store ada counts for laster use, so we don't calculate twice
        private ADACountsType _SP_ADA_Counts = new ADACountsType();

        public string SystemType { get => _SystemType; set => _SystemType = value; }
        public string ageGroups { get => _ageGroups; set => _ageGroups = value; }
        public string GeneralNotes { get => _GeneralNotes; set => _GeneralNotes = value; }
        public string SiteDimensions { get => _SiteDimensions; set => _SiteDimensions = value; }
        public string EC { get => _EC; set => _EC = value; }
        public string AC { get => _AC; set => _AC = value; }
        public string Req_AC { get => _Req_AC; set => _Req_AC = value; }
        public string RC { get => _RC; set => _RC = value; }
        public string Req_RC { get => _Req_RC; set => _Req_RC = value; }
        public string GC { get => _GC; set => _GC = value; }
        public string Req_GC { get => _Req_GC; set => _Req_GC = value; }
        public string GT { get => _GT; set => _GT = value; }
        public string Req_GT { get => _Req_GT; set => _Req_GT = value; }
        public bool ContainsSF { get => _ContainsSF; set => _ContainsSF = value; }
        public bool ContainsNonSF { get => _ContainsNonSF; set => _ContainsNonSF = value; }
        public bool NoSystemTypeOrAgeRange { get => _NoSystemTypeOrAgeRange; set => _NoSystemTypeOrAgeRange = value; }
        /// <summary>
        /// The setter replaces the list reference, so anyone still holding the old list no longer
        /// sees this object's list; SystemType is not kept in step with it.
        /// </summary>
        public List<string> SystemTypeList { get => _SystemTypeList; set => _SystemTypeList = value; }
        public ADACountsType SP_ADA_Counts { get => _SP_ADA_Counts; set => _SP_ADA_Counts = value; }
    }
}
