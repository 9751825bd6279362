/*
 * Pairs a group name with two row lists: DefinedRows, preset with eleven ranges, and Rows, which
 * starts empty. The class never copies DefinedRows into Rows, so each is filled or replaced on its
 * own through its property.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class FreightGroupType
    {
        #region Fields -------------------------------------

        string _GroupName = string.Empty;

        /// <summary>
        /// Eleven preset ranges from 0 to 999999 with whole-number bounds, each Min one above the
        /// previous Max (4999, then 5000). Widths grow from 5000 at the bottom to 900000 at the
        /// top. Each row sets FreightQuote to an empty string, overriding the "Manual" default, and
        /// keeps ID -1.
        /// </summary>
        List<FreightGroupData> _DefinedRows = new List<FreightGroupData>()
        {
                new FreightGroupData(){Min =       0.0, Max =    4999.0, FreightQuote = ""},
                new FreightGroupData(){Min =    5000.0, Max =    9999.0, FreightQuote = ""},

                new FreightGroupData(){Min =   10000.0, Max =   14999.0, FreightQuote = ""},
                new FreightGroupData(){Min =   15000.0, Max =   19999.0, FreightQuote = ""},

                new FreightGroupData(){Min =   20000.0, Max =   24999.0, FreightQuote = ""},
                new FreightGroupData(){Min =   25000.0, Max =   29999.0, FreightQuote = ""},

                new FreightGroupData(){Min =   30000.0, Max =   34999.0, FreightQuote = ""},
                new FreightGroupData(){Min =   35000.0, Max =   49999.0, FreightQuote = ""},

                new FreightGroupData(){Min =   50000.0, Max =   64999.0, FreightQuote = ""},
                new FreightGroupData(){Min =   65000.0, Max =   99999.0, FreightQuote = ""},

                new FreightGroupData(){Min =  100000.0, Max =  999999.0, FreightQuote = ""}
        };

        List<FreightGroupData> _Rows = new List<FreightGroupData>();
        #endregion

        #region Boilerplate Properties ---------------------
        public string GroupName { get { return _GroupName; } set { _GroupName = value; }}

        public List<FreightGroupData> DefinedRows { get { return _DefinedRows; } set { _DefinedRows = value; } }

        public List<FreightGroupData> Rows { get { return _Rows; } set { _Rows = value; } }
        #endregion

    }
}
