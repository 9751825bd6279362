/*
 * Pairs a name, initially empty, with a list of MaterialColorType entries.
 */
using System.Collections.Generic;

namespace ColorDataTool.DataStructures
{
    public class MaterialColor
    {
        #region Getters / Setters

        private string _Name = string.Empty;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// The getter returns the live list, so Add on it changes this object; the setter swaps the
        /// reference and can store null.
        /// </summary>
        private List<MaterialColorType> _ColorList = new List<MaterialColorType>();

        public List<MaterialColorType> ColorList
        {
            get
            {
                return _ColorList;
            }
            set
            {
                _ColorList = value;
            }
        }

        #endregion
    }
}
