/*
 * Holds one process-wide set of dealer settings: company and contact details, address, logo path,
 * letter text, SMTP mail settings, three adjustment values and a last-update time. The single
 * instance is created once by a static field initializer and reached through Instance, and the
 * private constructor stops any other copy from being made. Every setter stores its value and then
 * raises PropertyChanged with the property's name, so any listener, such as a data binding, sees
 * each change. Values start empty, false or 1.0, as set in the field initializers.
 */
using System;
using System.ComponentModel;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Every property follows the same pattern, so a new one needs a backing field, an initial
    /// value in the private region and a NotifyPropertyChanged call with its exact name.
    /// </summary>
    public class DealerInformation : INotifyPropertyChanged
    {
        public string CompanyName
        {
            get => _companyName;
            set
            {
                // The value is stored before notifying, so a listener that reads CompanyName in
                // its handler gets the new value; the event fires even when the new value equals
                // the old one.
                _companyName = value;
                // The string must match the property name exactly, because listeners compare the
                // PropertyChangedEventArgs name against it; a mismatch leaves them unaware of the
                // change.
                NotifyPropertyChanged("CompanyName");
            }
        }

        public string RepAbbrev
        {
            get => _repAbbrev;
            set
            {
                _repAbbrev = value;
                NotifyPropertyChanged("RepAbbrev");
            }
        }

        /// <summary>
        /// Starts at 1.0, and no range is checked, so zero or negative values are stored as given.
        /// </summary>
        public double PriceAdjustment
        {
            get => _priceadjustment;
            set
            {
                _priceadjustment = value;
                NotifyPropertyChanged("PriceAdjustment");
            }
        }

        public string LogoImagePath
        {
            get => _logoImagePath;
            set
            {
                _logoImagePath = value;
                NotifyPropertyChanged("LogoImagePath");
            }
        }
        public string SalesContactName
        {
            get => _salesContactName;
            set
            {
                _salesContactName = value;
                NotifyPropertyChanged("SalesContactName");
            }
        }

        public string ClientLetterBody
        {
            get => _clientLetterBody;
            set
            {
                _clientLetterBody = value;
                NotifyPropertyChanged("ClientLetterBody");
            }
        }

        public string AddressLine1
        {
            get => _addressLine1;
            set
            {
                _addressLine1 = value;
                NotifyPropertyChanged("AddressLine1");
            }
        }

        public string AddressLine2
        {
            get => _addressLine2;
            set
            {
                _addressLine2 = value;
                NotifyPropertyChanged("AddressLine2");
            }
        }

        public string AddressCity
        {
            get => _addressCity;
            set
            {
                _addressCity = value;
                NotifyPropertyChanged("AddressCity");
            }
        }

        public string AddressState
        {
            get => _addressState;
            set
            {
                _addressState = value;
                NotifyPropertyChanged("AddressState");
            }
        }

        public string AddressZip
        {
            get => _addressZip;
            set
            {
                _addressZip = value;
                NotifyPropertyChanged("AddressZip");
            }
        }
        public string PhoneNumber
        {
            get =>_phoneNumber;
            set
            {
                _phoneNumber = value;
                NotifyPropertyChanged("PhoneNumber");
            }
        }

        public string CellNumber
        {
            get => _cellNumber;
            set
            {
                _cellNumber = value;
                NotifyPropertyChanged("CellNumber");
            }
        }



        public string FaxNumber
        {
            get => _faxNumber;
            set
            {
                _faxNumber = value;
                NotifyPropertyChanged("FaxNumber");
            }
        }


        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                NotifyPropertyChanged("Email");
            }
        }

        /// <summary>
        /// This flag starts false and reaches listeners through the same change event as the dealer
        /// data.
        /// </summary>
        public bool SubmitButtonEnabled
        {
            get => _SubmitButtonEnabled;
            set
            {
                _SubmitButtonEnabled = value;
                NotifyPropertyChanged("SubmitButtonEnabled");
            }
        }

        public bool UserEmailSettings
        {
            get => _UserEmailSettings;
            set
            {
                _UserEmailSettings = value;
                NotifyPropertyChanged("UserEmailSettings");
            }
        }


        /// <summary>
        /// The SMTP properties are plain values here, and nothing in this class checks them or
        /// opens a connection.
        /// </summary>
        public string SMTP_Host
        {
            get => _SMTP_Host;
            set
            {
                _SMTP_Host = value;
                NotifyPropertyChanged("SMTP_Host");
            }
        }

        public string SMTP_Username
        {
            get => _SMTP_Username;
            set
            {
                _SMTP_Username = value;
                NotifyPropertyChanged("SMTP_Username");
            }
        }

        public string SMTP_Password
        {
            get => _SMTP_Password;
            set
            {
                _SMTP_Password = value;
                NotifyPropertyChanged("SMTP_Password");
            }
        }

        /// <summary>
        /// The port is held as text rather than as a number, so any code that needs a number must
        /// parse it itself.
        /// </summary>
        public string SMTP_Port
        {
            get => _SMTP_Port;
            set
            {
                _SMTP_Port = value;
                NotifyPropertyChanged("SMTP_Port");
            }
        }

        public bool SMTP_SSL
        {
            get => _SMTP_SSL;
            set
            {
                _SMTP_SSL = value;
                NotifyPropertyChanged("SMTP_SSL");
            }
        }

        /// <summary>
        /// This value is separate from PriceAdjustment and SFDiscountAdjustment; each of the three
        /// is stored and notified on its own, with no link between them in this class.
        /// </summary>
        public double DiscountAdjustment
        {
            get => _DiscountAdjustment;
            set
            {
                _DiscountAdjustment = value;
                NotifyPropertyChanged("DiscountAdjustment");
            }
        }
        public double SFDiscountAdjustment
        {
            get => _SFDiscountAdjustment ;
            set
            {
                _SFDiscountAdjustment = value;
                NotifyPropertyChanged("SFDiscountAdjustment");
            }
        }

        /// <summary>
        /// Starts at a fixed early date from the field initializer rather than default(DateTime),
        /// so an unset value is not DateTime.MinValue.
        /// </summary>
        public DateTime LastDataUpdate
        {
            get => _lastDataUpdate;
            set
            {
                _lastDataUpdate = value;
                NotifyPropertyChanged("LastDataUpdate");
            }
        }

        #region PrivateVariable

        /// <summary>
        /// Strings start empty rather than null, so the getters return a non-null value until a
        /// caller assigns null.
        /// </summary>
        private string _companyName = string.Empty;
        private string _repAbbrev = string.Empty;
        private string _logoImagePath = string.Empty;
        private string _salesContactName = string.Empty;
        private string _clientLetterBody = string.Empty;
        private string _addressLine1 = string.Empty;
        private string _addressLine2 = string.Empty;
        private string _addressCity = string.Empty;
        private string _addressState = string.Empty;
        private string _addressZip = string.Empty;
        private string _phoneNumber = string.Empty;
        private string _cellNumber = string.Empty;
        private string _faxNumber = string.Empty;
        private string _email = string.Empty;
        private string _SMTP_Host = string.Empty;
        private string _SMTP_Username = string.Empty;
        private string _SMTP_Password = string.Empty;
        private string _SMTP_Port = string.Empty;
        private bool _SMTP_SSL = false;
        private bool _SubmitButtonEnabled = false;
        private bool _UserEmailSettings = false;
        /// <summary>
        /// The three double values start at 1.0 rather than at the double default of 0.0.
        /// </summary>
        private double _priceadjustment = 1.0;
        private DateTime _lastDataUpdate = new DateTime (1900, 1,1);

        private double _DiscountAdjustment= 1.0;
        private double _SFDiscountAdjustment = 1.0;

        #endregion


        // singleton accessor 

        private static readonly DealerInformation _Instance = new DealerInformation();

        // private constructor 

        private DealerInformation()
        {

        }

        // "global access point"

        public static DealerInformation Instance => _Instance;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // PropertyChanged is null while nobody has subscribed, and invoking it then would
            // throw NullReferenceException, so the call is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }

}
