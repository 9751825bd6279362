/*
 * Holds one designer's ID, first and last name, initials and active marker, all as strings that
 * start empty and are read and written through plain properties.
 */
using System;

namespace PlayDesigner.Data_Structures
{
    public class QuavivanDesigner
    {
        // This is used to store comany approved Designers.
        private string _ID = String.Empty;
        private string _FirstName = String.Empty;
        private string _LastName = String.Empty;
        private string _Initials = String.Empty;
        /// <summary>
        /// Active is text, not a bool, and is returned exactly as stored.
        /// </summary>
        private string _Active = String.Empty;

        public string ID { get { return _ID; } set { _ID = value; } }
        public string FirstName { get { return _FirstName; } set { _FirstName = value; } }
        public string LastName { get { return _LastName; } set { _LastName = value; } }
        public string Initials { get { return _Initials; } set { _Initials = value; } }
        public string Active { get { return _Active; } set { _Active = value; } }
    }
}
