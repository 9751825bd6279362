/*
 * Holds one line item's part numbers, colour value and prefix list as plain settable values, and
 * builds a single comma-joined prefix string from that list each time Prefix is read.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class AXLineItemData
    {
        private string _DBAPartNumber = string.Empty;
        private string _AXPartNumber = string.Empty;
        /// <summary>
        /// Each instance starts with its own empty list, and the setter stores the caller's
        /// reference, so later edits to that list show up in Prefix.
        /// </summary>
        private List<string> _Prefixes = new List<string>();
        private string _ColorValue = string.Empty;

        public string DBAPartNumber
        {
            get { return _DBAPartNumber; }
            set { _DBAPartNumber = value; }
        }
        public string AXPartNumber
        {
            get { return _AXPartNumber; }
            set { _AXPartNumber = value; }
        }
        public List<string> Prefixes
        {
            get { return _Prefixes; }
            set { _Prefixes = value; }
        }
        public string Prefix
        {
            get {
                string prefixvalue = string.Empty;
                foreach (string prefix in Prefixes)
                    prefixvalue += prefix + ",";

                // Drops the comma left after the last item, so ["A", "B"] builds "A,B," and
                // returns "A,B"; an empty list returns an empty string.
                if (prefixvalue.EndsWith(","))
                    prefixvalue = prefixvalue.Substring(0, prefixvalue.Length - 1);
                return prefixvalue;
            }
        }
        public string ColorValue
        {
            get { return _ColorValue; }
            set { _ColorValue = value; }
        }
    }
}
