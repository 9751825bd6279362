/*
 * Stores one freight group record: an ID of -1 until assigned, its name, its ranges as
 * FreightGroupData rows, and FreightRepData distributors keyed by string. Active, UserDeletable
 * and UserModifiable are ints starting at 0, not bools.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class FreightData
    {
        int _ID = -1;
        string _GroupName = string.Empty;

        List<FreightGroupData> _Rows = new List<FreightGroupData>();
        Dictionary<string, FreightRepData> _Distributors = new Dictionary<string, FreightRepData>();

        int _Active = 0;

        /// <summary>
        /// Both start at 0, and this class never reads them.
        /// </summary>
        int _UserDeletable = 0;
        int _UserModifiable = 0;

        #region Boilerplate Properties -----------------------------------------

        public int ID { get { return _ID; } set { _ID = value; } }
        public string GroupName { get { return _GroupName; } set { _GroupName = value; } }

        public List<FreightGroupData> Rows { get { return _Rows; } set { _Rows = value; } }
        public Dictionary<string, FreightRepData> Distributors { get { return _Distributors; } set { _Distributors = value; } }

        public int Active { get { return _Active; } set { _Active = value; } }

        public int UserDeletable { get { return _UserDeletable; } set { _UserDeletable = value; } }
        public int UserModifiable { get { return _UserModifiable; } set { _UserModifiable = value; } }

        #endregion
    }
}
