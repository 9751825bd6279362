/*
 * Holds the details of the signed-in user as pass-through string and number properties, each
 * starting from the default shown: identity, company and department fields, user class and type,
 * credentials, registration number, pricing values and an active flag.
 */
namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Every property keeps whatever was last assigned; the class does no checking or conversion.
    /// </summary>
    public class UserType
    {
        #region Data Members
        string _ID = string.Empty;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        string _CompanyName = string.Empty;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev
        {
            get { return _CompanyAbbrev; }
            set { _CompanyAbbrev = value; }
        }

        string _CompanySerial = string.Empty;
        public string CompanySerial
        {
            get { return _CompanySerial; }
            set { _CompanySerial = value; }
        }

        string _UserName = string.Empty;
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        string _ContactID = string.Empty;
        public string ContactID
        {
            get { return _ContactID; }
            set { _ContactID = value; }
        }

        string _Cypher = string.Empty;
        public string Cypher
        {
            get { return _Cypher; }
            set { _Cypher = value; }
        }

        string _Department = string.Empty;
        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }

        string _UserClass = string.Empty;
        public string UserClass
        {
            get { return _UserClass; }
            set { _UserClass = value; }
        }

        /// <summary>
        /// The User property is backed by _UserType and defaults to UserEnum.Rep. TrueUserType is a
        /// separate string that starts empty.
        /// </summary>
        UserEnum _UserType = UserEnum.Rep;
        public UserEnum User
        {
            get { return _UserType; }
            set { _UserType = value; }
        }

        string _TrueUserType = string.Empty;
        public string TrueUserType
        {
            get { return _TrueUserType; }
            set { _TrueUserType = value; }
        }

        /// <summary>
        /// Credentials are created with each instance, so UserCredentials is not null unless null
        /// is assigned.
        /// </summary>
        PlayDesigner.Utilities.HardwareCredentials _UserCredentials = new PlayDesigner.Utilities.HardwareCredentials();
        public PlayDesigner.Utilities.HardwareCredentials UserCredentials
        {
            get { return _UserCredentials; }
            set { _UserCredentials = value; }
        }

        string _RegNumber = string.Empty;
        public string RegNumber
        {
            get { return _RegNumber; }
            set { _RegNumber = value; }
        }

        /// <summary>
        /// PriceAdjustment is kept as the string "1", separate from the integer Pricing below,
        /// which also starts at 1.
        /// </summary>
        string _PriceAdjustment = "1";
        public string PriceAdjustment
        {
            get { return _PriceAdjustment; }
            set { _PriceAdjustment = value; }
        }

        int _Pricing = 1;
        public int Pricing
        {
            get { return _Pricing; }
            set { _Pricing = value; }
        }

        /// <summary>
        /// AX and PM both start at 0.
        /// </summary>
        int _AX = 0;
        public int AX
        {
            get { return _AX; }
            set { _AX = value; }
        }

        int _PM = 0;
        public int PM
        {
            get { return _PM; }
            set { _PM = value; }
        }

        /// <summary>
        /// Active starts at 1.
        /// </summary>
        int _Active = 1;
        public int Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
        #endregion //Data Members
    }
}
