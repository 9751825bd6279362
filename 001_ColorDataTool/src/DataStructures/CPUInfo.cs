/*
 * Holds processor attributes as plain text, one string property per attribute, with no methods or
 * logic of its own. Every backing field starts as the literal "Unknown", so a new instance reports
 * that value for anything a caller never assigned. Values arrive only through the public setters,
 * which store whatever string they are given, including null or empty, without checking or
 * converting it. Readers that need numbers must parse the text themselves and treat "Unknown" as a
 * value that will not parse.
 */
using System;

namespace ColorDataTool.DataStructures
{
    /// <summary>
    /// There is no constructor, so instances are filled through the setters after creation or with
    /// an object initializer, and properties left out keep "Unknown". Nothing links one property to
    /// another, so related values can disagree.
    /// </summary>
    public class CPUInfo
    {
        #region Getters / Setters

        /// <summary>
        /// Kept as text even though it reads like a number; int.Parse("Unknown") throws
        /// FormatException, while int.TryParse returns false for the default, so TryParse is the
        /// way to read it.
        /// </summary>
        private string _AddressWidth = "Unknown";
        public string AddressWidth
        {
            get
            {
                return _AddressWidth;
            }
            set
            {
                _AddressWidth = value;
            }
        }

        private string _Architecture = "Unknown";
        public string Architecture
        {
            get
            {
                return _Architecture;
            }
            set
            {
                _Architecture = value;
            }
        }

        /// <summary>
        /// Stored as whatever text the setter receives; the class keeps no list of allowed values,
        /// so any string is accepted here.
        /// </summary>
        private string _Availability = "Unknown";
        public string Availability
        {
            get
            {
                return _Availability;
            }
            set
            {
                _Availability = value;
            }
        }

        /// <summary>
        /// Caption, Description and Name are three independent fields; setting one leaves the other
        /// two at their own values, which may still be "Unknown".
        /// </summary>
        private string _Caption = "Unknown";
        public string Caption
        {
            get
            {
                return _Caption;
            }
            set
            {
                _Caption = value;
            }
        }

        /// <summary>
        /// Error-related text is held as a plain string and never interpreted here, so a caller
        /// checking for an error condition must decide how "Unknown", empty and numeric text
        /// differ.
        /// </summary>
        private string _ConfigManagerErrorCode = "Unknown";
        public string ConfigManagerErrorCode
        {
            get
            {
                return _ConfigManagerErrorCode;
            }
            set
            {
                _ConfigManagerErrorCode = value;
            }
        }

        private string _ConfigManagerUserConfig = "Unknown";
        public string ConfigManagerUserConfig
        {
            get
            {
                return _ConfigManagerUserConfig;
            }
            set
            {
                _ConfigManagerUserConfig = value;
            }
        }

        /// <summary>
        /// CpuStatus, Status and StatusInfo are separate strings with no link between them, so a
        /// caller may set one and leave the others at "Unknown".
        /// </summary>
        private string _CpuStatus = "Unknown";
        public string CpuStatus 
        {
            get
            {
                return _CpuStatus;
            }
            set
            {
                _CpuStatus = value;
            }
        }

        private string _CreationClassName = "Unknown";
        public string CreationClassName
        {
            get
            {
                return _CreationClassName;
            }
            set
            {
                _CreationClassName = value;
            }
        }

        /// <summary>
        /// Numeric-looking text sorts as text: with ordinal comparison "3000" comes before "800"
        /// because '3' is less than '8', so clock speeds must be parsed before ordering or
        /// comparing them.
        /// </summary>
        private string _CurrentClockSpeed = "Unknown";
        public string CurrentClockSpeed
        {
            get
            {
                return _CurrentClockSpeed;
            }
            set
            {
                _CurrentClockSpeed = value;
            }
        }

        /// <summary>
        /// No format is enforced for voltage text, and VoltageCaps further down is a separate
        /// field, so the two can hold unrelated values.
        /// </summary>
        private string _CurrentVoltage = "Unknown";
        public string CurrentVoltage
        {
            get
            {
                return _CurrentVoltage;
            }
            set
            {
                _CurrentVoltage = value;
            }
        }

        private string _DataWidth = "Unknown";
        public string DataWidth
        {
            get
            {
                return _DataWidth;
            }
            set
            {
                _DataWidth = value;
            }
        }

        private string _Description = "Unknown";
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        /// <summary>
        /// Identifier fields such as this one, ProcessorId, PNPDeviceID and UniqueId share the same
        /// "Unknown" default, so two instances whose ids were never set compare equal on them;
        /// matching by id needs a check for the default first.
        /// </summary>
        private string _DeviceID = "Unknown";
        public string DeviceID
        {
            get
            {
                return _DeviceID;
            }
            set
            {
                _DeviceID = value;
            }
        }

        private string _ErrorCleared = "Unknown";
        public string ErrorCleared
        {
            get
            {
                return _ErrorCleared;
            }
            set
            {
                _ErrorCleared = value;
            }
        }

        /// <summary>
        /// Free text with no length or content limit; an empty string set here replaces the
        /// "Unknown" default, so a test for "Unknown" alone will not catch it as missing.
        /// </summary>
        private string _ErrorDescription = "Unknown";
        public string ErrorDescription
        {
            get
            {
                return _ErrorDescription;
            }
            set
            {
                _ErrorDescription = value;
            }
        }

        private string _ExtClock = "Unknown";
        public string ExtClock
        {
            get
            {
                return _ExtClock;
            }
            set
            {
                _ExtClock = value;
            }
        }

        private string _Family = "Unknown";
        public string Family
        {
            get
            {
                return _Family;
            }
            set
            {
                _Family = value;
            }
        }

        /// <summary>
        /// The date is kept as an unparsed string with no fixed format, so turning it into a
        /// DateTime depends on how the setter's caller wrote it.
        /// </summary>
        private string _InstallDate = "Unknown";
        public string InstallDate
        {
            get
            {
                return _InstallDate;
            }
            set
            {
                _InstallDate = value;
            }
        }

        /// <summary>
        /// Cache sizes carry no unit in the class; the number and its unit are whatever the caller
        /// agrees on, and a size of "Unknown" must be excluded before summing L2 and L3.
        /// </summary>
        private string _L2CacheSize = "Unknown";
        public string L2CacheSize
        {
            get
            {
                return _L2CacheSize;
            }
            set
            {
                _L2CacheSize = value;
            }
        }

        private string _L2CacheSpeed = "Unknown";
        public string L2CacheSpeed
        {
            get
            {
                return _L2CacheSpeed;
            }
            set
            {
                _L2CacheSpeed = value;
            }
        }

        private string _L3CacheSize = "Unknown";
        public string L3CacheSize
        {
            get
            {
                return _L3CacheSize;
            }
            set
            {
                _L3CacheSize = value;
            }
        }

        private string _L3CacheSpeed = "Unknown";
        public string L3CacheSpeed
        {
            get
            {
                return _L3CacheSpeed;
            }
            set
            {
                _L3CacheSpeed = value;
            }
        }

        private string _LastErrorCode = "Unknown";
        public string LastErrorCode
        {
            get
            {
                return _LastErrorCode;
            }
            set
            {
                _LastErrorCode = value;
            }
        }

        private string _Level = "Unknown";
        public string Level
        {
            get
            {
                return _Level;
            }
            set
            {
                _Level = value;
            }
        }

        /// <summary>
        /// No range check applies: "150" or "abc" is stored as readily as "42", so a reader turning
        /// this into a percentage has to confirm that the parsed number lies between 0 and 100.
        /// </summary>
        private string _LoadPercentage = "Unknown";
        public string LoadPercentage
        {
            get
            {
                return _LoadPercentage;
            }
            set
            {
                _LoadPercentage = value;
            }
        }

        private string _Manufacturer = "Unknown";
        public string Manufacturer
        {
            get
            {
                return _Manufacturer;
            }
            set
            {
                _Manufacturer = value;
            }
        }

        /// <summary>
        /// Nothing ties this to CurrentClockSpeed, so this class does not keep the current value at
        /// or below the maximum.
        /// </summary>
        private string _MaxClockSpeed = "Unknown";
        public string MaxClockSpeed
        {
            get
            {
                return _MaxClockSpeed;
            }
            set
            {
                _MaxClockSpeed = value;
            }
        }

        private string _Name = "Unknown";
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
        /// NumberOfCores and NumberOfLogicalProcessors are set independently; a ratio such as
        /// threads per core only makes sense after both parse, for example "8" and "16" give 2,
        /// while either one left at "Unknown" leaves it undefined.
        /// </summary>
        private string _NumberOfCores = "Unknown";
        public string NumberOfCores
        {
            get
            {
                return _NumberOfCores;
            }
            set
            {
                _NumberOfCores = value;
            }
        }

        private string _NumberOfLogicalProcessors = "Unknown";
        public string NumberOfLogicalProcessors
        {
            get
            {
                return _NumberOfLogicalProcessors;
            }
            set
            {
                _NumberOfLogicalProcessors = value;
            }
        }

        private string _OtherFamilyDescription = "Unknown";
        public string OtherFamilyDescription
        {
            get
            {
                return _OtherFamilyDescription;
            }
            set
            {
                _OtherFamilyDescription = value;
            }
        }

        private string _PNPDeviceID = "Unknown";
        public string PNPDeviceID
        {
            get
            {
                return _PNPDeviceID;
            }
            set
            {
                _PNPDeviceID = value;
            }
        }

        private string _ProcessorId = "Unknown";
        public string ProcessorId
        {
            get
            {
                return _ProcessorId;
            }
            set
            {
                _ProcessorId = value;
            }
        }

        private string _ProcessorType = "Unknown";
        public string ProcessorType
        {
            get
            {
                return _ProcessorType;
            }
            set
            {
                _ProcessorType = value;
            }
        }

        private string _Revision = "Unknown";
        public string Revision
        {
            get
            {
                return _Revision;
            }
            set
            {
                _Revision = value;
            }
        }

        private string _Role = "Unknown";
        public string Role
        {
            get
            {
                return _Role;
            }
            set
            {
                _Role = value;
            }
        }

        private string _SocketDesignation = "Unknown";
        public string SocketDesignation
        {
            get
            {
                return _SocketDesignation;
            }
            set
            {
                _SocketDesignation = value;
            }
        }

        private string _Status = "Unknown";
        public string Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }

        private string _StatusInfo = "Unknown";
        public string StatusInfo
        {
            get
            {
                return _StatusInfo;
            }
            set
            {
                _StatusInfo = value;
            }
        }

        private string _Stepping = "Unknown";
        public string Stepping
        {
            get
            {
                return _Stepping;
            }
            set
            {
                _Stepping = value;
            }
        }

        private string _SystemCreationClassName = "Unknown";
        public string SystemCreationClassName
        {
            get
            {
                return _SystemCreationClassName;
            }
            set
            {
                _SystemCreationClassName = value;
            }
        }

        /// <summary>
        /// SystemName shares its name with a property on HDDInfo, but the two classes hold separate
        /// copies and nothing here keeps them in step.
        /// </summary>
        private string _SystemName = "Unknown";
        public string SystemName
        {
            get
            {
                return _SystemName;
            }
            set
            {
                _SystemName = value;
            }
        }

        private string _UniqueId = "Unknown";
        public string UniqueId
        {
            get
            {
                return _UniqueId;
            }
            set
            {
                _UniqueId = value;
            }
        }

        private string _UpgradeMethod = "Unknown";
        public string UpgradeMethod
        {
            get
            {
                return _UpgradeMethod;
            }
            set
            {
                _UpgradeMethod = value;
            }
        }

        /// <summary>
        /// Version and Revision are distinct strings; the class neither compares nor orders them,
        /// and string ordering does not follow numeric version order.
        /// </summary>
        private string _Version = "Unknown";
        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
            }
        }

        private string _VoltageCaps = "Unknown";
        public string VoltageCaps
        {
            get
            {
                return _VoltageCaps;
            }
            set
            {
                _VoltageCaps = value;
            }
        }
        #endregion
    }
}
