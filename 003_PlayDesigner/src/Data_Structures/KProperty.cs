/*
 * Holds one named property as four independent strings: name, type, value and notes. Each setter
 * stores what it is given with no checks and no change notification, so nothing keeps
 * PropertyValue consistent with the type named in PropertyType.
 */
using System;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Data_Structures
{
    public class KProperty
    {
        private string _PropertyName = string.Empty;
        public string PropertyName
        {
            get { return _PropertyName; }
            set
            {
                _PropertyName = value;
            }
        }

        /// <summary>
        /// A new instance reports the type text "String" while its value and notes start empty, so
        /// an unfilled property reads as an empty string property.
        /// </summary>
        private string _PropertyType = "String";
        public string PropertyType
        {
            get { return _PropertyType; }
            set
            {
                _PropertyType = value;
            }
        }

        private string _PropertyValue = string.Empty;
        public string PropertyValue
        {
            get { return _PropertyValue; }
            set
            {
                _PropertyValue = value;
            }
        }

        private string _PropertyNotes = string.Empty;
        public string PropertyNotes
        {
            get { return _PropertyNotes; }
            set
            {
                _PropertyNotes = value;
            }
        }
    }
}
