/*
 * Holds one name/value pair of strings, both starting empty rather than null.
 */
namespace ColorDataTool.DataStructures
{
    public class MaterialColorType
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
        /// Value is stored as text with no format check, so any colour notation or other string is
        /// accepted as given.
        /// </summary>
        private string _Value = string.Empty;

        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        #endregion
    }
}
