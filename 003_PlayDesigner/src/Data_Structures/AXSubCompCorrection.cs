/*
 * Holds a replacement part number, its item type and a prefix list; NewPartNumber reads and writes
 * the _NewPN field, and each instance starts with empty strings and its own empty list.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class AXSubCompCorrection
    {
        private string _NewPN = string.Empty;
        private string _NewItemType = string.Empty;
        private List<string> _PrefixList = new List<string>();

        public string NewPartNumber
        {
            get { return _NewPN; }
            set { _NewPN = value; }
        }
        public string NewItemType
        {
            get { return _NewItemType; }
            set { _NewItemType = value; }
        }
        public List<string> PrefixList
        {
            get { return _PrefixList; }
            set { _PrefixList = value; }
        }
    }
}
