/*
 * Holds one distributor contact as a mutable record: personal and company names, a street address
 * and a separate mail-to address, phone, fax, cell and email, position, department, territory,
 * notes, an auth code, an active marker and two role flags. Every property passes straight through
 * to its backing field, with no validation or conversion. String fields start as String.Empty and
 * flags as false, so a new instance reads as blanks rather than nulls, though a setter can still
 * store null.
 */
using System;

namespace PlayDesigner.Data_Structures
{
    public class DistributorContact
    {
        /// <summary>
        /// ID is text while ContactID below is an int; the two are set independently and nothing
        /// here keeps them in step.
        /// </summary>
        private string _ID = String.Empty;
        private string _Contact_First_Name = String.Empty;
        private string _Contact_Last_Name = String.Empty;
        private string _Company_Name = String.Empty;
        private string _Company_ID = String.Empty;
        private string _Contact_Address = String.Empty;
        private string _Contact_City = String.Empty;
        private string _Contact_State = String.Empty;
        private string _Contact_Zip = String.Empty;
        private string _Contact_Country = String.Empty;
        private string _Territory = String.Empty;
        private string _Contact_Notes = String.Empty;
        /// <summary>
        /// The MailTo group mirrors the street address fields, so a contact can carry a mailing
        /// address distinct from Contact_Address through Contact_Country.
        /// </summary>
        private string _Contact_MailTo_Address = String.Empty;
        private string _Contact_MailTo_City = String.Empty;
        private string _Contact_MailTo_State = String.Empty;
        private string _Contact_MailTo_Zip = String.Empty;
        private string _Contact_MailTo_Country = String.Empty;
        private string _Contact_Phone = String.Empty;
        private string _Contact_Fax = String.Empty;
        private string _Contact_Cell = String.Empty;
        private string _Contact_Email = String.Empty;
        private string _Contact_Position = String.Empty;
        private string _Department = String.Empty;
        private string _AuthCode = String.Empty;
        /// <summary>
        /// Active is kept as a string, not a bool, so whatever text the caller stores is returned
        /// unchanged; an unset contact reads as an empty string.
        /// </summary>
        private string _Active = String.Empty;
        /// <summary>
        /// Starts at -1 rather than the int default of 0, so a contact whose number was never
        /// assigned can be told apart from one numbered 0.
        /// </summary>
        private int _ContactID = -1;

        // For logging in purposes.
        private bool _Admin = false;
        /// <summary>
        /// Like Admin, Sales starts false and changes only through its setter; the two flags are
        /// independent, so both may be true at once.
        /// </summary>
        private bool _Sales = false;

        public string ID { get { return _ID; } set { _ID = value; } }
        public string Contact_First_Name { get { return _Contact_First_Name; } set { _Contact_First_Name = value; } }
        public string Contact_Last_Name { get { return _Contact_Last_Name; } set { _Contact_Last_Name = value; } }
        public string Company_Name { get { return _Company_Name; } set { _Company_Name = value; } }
        public string Company_ID { get { return _Company_ID; } set { _Company_ID = value; } }
        public string Contact_Address { get { return _Contact_Address; } set { _Contact_Address = value; } }
        public string Contact_City { get { return _Contact_City; } set { _Contact_City = value; } }
        public string Contact_State { get { return _Contact_State; } set { _Contact_State = value; } }
        public string Contact_Zip { get { return _Contact_Zip; } set { _Contact_Zip = value; } }
        public string Contact_Country { get { return _Contact_Country; } set { _Contact_Country = value; } }
        public string Territory { get { return _Territory; } set { _Territory = value; } }
        public string Contact_Notes { get { return _Contact_Notes; } set { _Contact_Notes = value; } }
        public string Contact_MailTo_Address { get { return _Contact_MailTo_Address; } set { _Contact_MailTo_Address = value; } }
        public string Contact_MailTo_City { get { return _Contact_MailTo_City; } set { _Contact_MailTo_City = value; } }
        public string Contact_MailTo_State { get { return _Contact_MailTo_State; } set { _Contact_MailTo_State = value; } }
        public string Contact_MailTo_Zip { get { return _Contact_MailTo_Zip; } set { _Contact_MailTo_Zip = value; } }
        public string Contact_MailTo_Country { get { return _Contact_MailTo_Country; } set { _Contact_MailTo_Country = value; } }
        public string Contact_Phone { get { return _Contact_Phone; } set { _Contact_Phone = value; } }
        public string Contact_Fax { get { return _Contact_Fax; } set { _Contact_Fax = value; } }
        public string Contact_Cell { get { return _Contact_Cell; } set { _Contact_Cell = value; } }
        public string Contact_Email { get { return _Contact_Email; } set { _Contact_Email = value; } }
        public string Contact_Position { get { return _Contact_Position; } set { _Contact_Position = value; } }
        public string Department { get { return _Department; } set { _Department = value; } }
        public string AuthCode { get { return _AuthCode; } set { _AuthCode = value; } }
        public string Active { get { return _Active; } set { _Active = value; } }
        public int ContactID { get { return _ContactID; } set { _ContactID = value; } }
        public bool Admin { get { return _Admin; } set { _Admin = value; } }
        public bool Sales { get { return _Sales; } set { _Sales = value; } }
    }
}
