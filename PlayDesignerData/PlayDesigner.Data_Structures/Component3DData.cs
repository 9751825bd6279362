/*
 * Describes a 3D component by name, file name, part number, family, category and a list of
 * prefixes, and every string starts empty.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class Component3DData
    {
        private string _ComponentName = string.Empty;
        private string _Filename = string.Empty;
        private string _PartNumber = string.Empty;
        private string _Family = string.Empty;
        private string _Category = string.Empty;
        /// <summary>
        /// Each instance starts with its own empty list; the setter stores the caller's reference,
        /// so edits made through either side are seen by both, and assigning null replaces the list
        /// with null.
        /// </summary>
        private List<string> _PrefixList = new List<string>();

        public string ComponentName
        {
            get { return _ComponentName; }
            set { _ComponentName = value; }
        }
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public string PartNumber
        {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        public string Family
        {
            get { return _Family; }
            set { _Family = value; }
        }
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        public List<string> PrefixList
        {
            get { return _PrefixList; }
            set { _PrefixList = value; }
        }
    }
}
