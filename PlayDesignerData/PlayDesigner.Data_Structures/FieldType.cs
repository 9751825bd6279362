/*
 * Describes one input field: its name, description and kind (Text by default), its current value,
 * an optional value list and combo box selection, a colour list, its size, read-only and password
 * flags, and a free Tag. Every list and string starts empty, and nothing here checks that Value or
 * ComboBoxValue appears in ValueList.
 */
using System;
using System.Collections.Generic;
using System.Windows;


namespace PlayDesigner.Data_Structures
{
    public class FieldType
    {
        #region Fields ---------------------------------------------------------

        string _Name = string.Empty;
        string _Description = string.Empty;

        List<ColorsType> _ColorList = new List<ColorsType>();

        FieldTypes _Type = FieldTypes.Text;

        List<string> _ValueList = new List<string>();
        string _Value = string.Empty;
        string _ComboBoxValue = string.Empty;

        /// <summary>
        /// Defaults of 150 wide by 26 high; nothing here enforces a positive or minimum size.
        /// </summary>
        double _FieldWidth = 150.0;
        double _FieldHeight = 26.0;

        bool _ReadOnly = false;
        /// <summary>
        /// Only a flag: Value is still held as plain text, whatever it is set to.
        /// </summary>
        bool _Password = false;
        #endregion

        #region Boilerplate Properties -----------------------------------------

        public string Name { get { return _Name; } set { _Name = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }

        public List<ColorsType> ColorList { get { return _ColorList; } set { _ColorList = value; } }

        public FieldTypes Type { get { return _Type; } set { _Type = value; } }

        public List<string> ValueList { get { return _ValueList; } set { _ValueList = value; } }
        public string Value { get { return _Value; } set { _Value = value; } }
        public string ComboBoxValue { get { return _ComboBoxValue; } set { _ComboBoxValue = value; } }

        public double FieldWidth { get { return _FieldWidth; } set { _FieldWidth = value; } }
        public double FieldHeight { get { return _FieldHeight; } set { _FieldHeight = value; } }

        public bool ReadOnly { get { return _ReadOnly; } set { _ReadOnly = value; } }
        public bool Password { get { return _Password; } set { _Password = value; } }

        public object Tag { get; set; }

        #endregion
    }
}
