/*
 * One distributor entry for freight: an ID of -1 until assigned, a New flag, a group name, an
 * abbreviation, an account number and a comma-separated Territories string. TerritoryList parses
 * that string each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayDesigner.Data_Structures
{
    public class FreightRepData
    {

        int _ID = -1;

        bool _New = false;

        string _FreightGroup = string.Empty;
        string _Abbrev = string.Empty;
        string _AccountNum = string.Empty;
        string _Territories = string.Empty;

        List<string>  _TerritoryList = new List<string>();

        #region Boilerplate Properties -------------------------

        public int ID { get { return _ID; } set { _ID = value; } }

        public bool New { get { return _New; }  set { _New = value; } }

        public string FreightGroup { get { return _FreightGroup; } set { _FreightGroup = value; } }
        public string Abbrev { get { return _Abbrev; } set { _Abbrev = value; } }
        public string AccountNum { get { return _AccountNum; } set { _AccountNum = value; } }
        public string Territories { get { return _Territories; } set { _Territories = value; } }

        public List<string> TerritoryList
        {
            // Rebuilt from Territories on every read while it is non-empty: "NJ,NY" gives
            // ["NJ","NY"] and "NJ" gives ["NJ"]. Parts are not trimmed, so "NJ, NY" yields " NY".
            // When Territories is empty, the list built last (empty at first) is returned
            // unchanged.
            get
            {
                if(Territories != string.Empty)
                {
                    if (!Territories.Contains(","))
                        _TerritoryList = new List<string>() { Territories };
                    else
                    {                        
                        _TerritoryList = Territories.Split(',').ToList();
                    }
                }
                return _TerritoryList;
            }
        }

        #endregion
    }
}
