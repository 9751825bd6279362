/*
 * Holds a user's company and account details as strings that start empty, plus a UserEnum role and
 * a price adjustment with their own defaults. The class has no methods, so callers read and write
 * the values directly through the setters.
 */
namespace ColorDataTool.DataStructures
{
    public class UserType
    {
        #region Getters / Setters

        private string _CompanyName = string.Empty;
        public string CompanyName
        {
            get
            {
                return _CompanyName;
            }
            set
            {
                _CompanyName = value;
            }
        }

        private string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev
        {
            get
            {
                return _CompanyAbbrev;
            }
            set
            {
                _CompanyAbbrev = value;
            }
        }

        private string _UserName = string.Empty;
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
            }
        }

        private string _UserCompID = string.Empty;
        public string UserCompID
        {
            get
            {
                return _UserCompID;
            }
            set
            {
                _UserCompID = value;
            }
        }

        /// <summary>
        /// The email is stored unvalidated, and any string, including empty, is accepted.
        /// </summary>
        private string _UserEmail = string.Empty;
        public string UserEmail
        {
            get
            {
                return _UserEmail;
            }
            set
            {
                _UserEmail = value;
            }
        }

        private string _CompanySerial = string.Empty;
        public string CompanySerial
        {
            get
            {
                return _CompanySerial;
            }
            set
            {
                _CompanySerial = value;
            }
        }

        /// <summary>
        /// PriceAsYouGo, NoPricing and SubmitKCD are plain text with no fixed form and are empty by
        /// default, so the meaning of empty versus any set value rests with the code that reads
        /// them.
        /// </summary>
        private string _PriceAsYouGo = string.Empty;
        public string PriceAsYouGo
        {
            get
            {
                return _PriceAsYouGo;
            }
            set
            {
                _PriceAsYouGo = value;
            }
        }

        private string _SubmitKCD = string.Empty;
        public string SubmitKCD
        {
            get
            {
                return _SubmitKCD;
            }
            set
            {
                _SubmitKCD = value;
            }
        }

        /// <summary>
        /// The property exposing this field is named User, not UserType, and it starts at Rep, the
        /// enum's zero value.
        /// </summary>
        private UserEnum _UserType = UserEnum.Rep;
        public UserEnum User
        {
            get
            {
                return _UserType;
            }
            set
            {
                _UserType = value;
            }
        }

        private string _NoPricing = string.Empty;
        public string NoPricing
        {
            get
            {
                return _NoPricing;
            }
            set
            {
                _NoPricing = value;
            }
        }

        /// <summary>
        /// This is the only string here not defaulting to empty. "1" makes an unset adjustment
        /// parse to 1, which leaves a value unchanged when used as a multiplier; decimal.TryParse
        /// gives 1 for it, while the empty string would fail to parse.
        /// </summary>
        private string _PriceAdjustment = "1";
        public string PriceAdjustment
        {
            get
            {
                return _PriceAdjustment;
            }
            set
            {
                _PriceAdjustment = value;
            }
        }
        #endregion
    }
}
