/*
 * Holds a processor description as a flat set of string properties, each backed by a private
 * field, with no logic beyond get and set. Every field starts as the text "Unknown", so on a new
 * instance any property nobody assigned reads "Unknown", and a reader can only tell a real value
 * from a missing one by comparing against that text. Values that are numeric by nature, such as
 * clock speeds, cache sizes and core counts, are strings as well, so any arithmetic needs a parse
 * first. System.Management is imported, but the class runs no query itself; whoever fills it sets
 * each property.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Management;

namespace PlayDesigner.Utilities
{
	/// <summary>
	/// A mutable bag of values with public setters, so any holder of a reference can change any
	/// field at any time; nothing validates or converts what is stored.
	/// </summary>
	public class CPUInfo
	{
		/// <summary>
		/// Setters take the value as given, including null, which then replaces the "Unknown"
		/// default; a reader that expects a non-null string would fail on such a property.
		/// </summary>
		public string AddressWidth {
			get { return _AddressWidth; }
			set { _AddressWidth = value; }
		}
		public string Architecture {
			get { return _Architecture; }
			set { _Architecture = value; }
		}
		public string Availability {
			get { return _Availability; }
			set { _Availability = value; }
		}
		public string Caption {
			get { return _Caption; }
			set { _Caption = value; }
		}
		public string ConfigManagerErrorCode {
			get { return _ConfigManagerErrorCode; }
			set { _ConfigManagerErrorCode = value; }
		}
		public string ConfigManagerUserConfig {
			get { return _ConfigManagerUserConfig; }
			set { _ConfigManagerUserConfig = value; }
		}
		public string CpuStatus {
			get { return _CpuStatus; }
			set { _CpuStatus = value; }
		}
		public string CreationClassName {
			get { return _CreationClassName; }
			set { _CreationClassName = value; }
		}
		/// <summary>
		/// Clock speeds are strings, and int.TryParse fails on an unset one because its text is
		/// "Unknown", so a caller that compares speeds must handle that case before doing math.
		/// </summary>
		public string CurrentClockSpeed {
			get { return _CurrentClockSpeed; }
			set { _CurrentClockSpeed = value; }
		}
		public string CurrentVoltage {
			get { return _CurrentVoltage; }
			set { _CurrentVoltage = value; }
		}
		public string DataWidth {
			get { return _DataWidth; }
			set { _DataWidth = value; }
		}
		public string Description {
			get { return _Description; }
			set { _Description = value; }
		}
		public string DeviceID {
			get { return _DeviceID; }
			set { _DeviceID = value; }
		}
		public string ErrorCleared {
			get { return _ErrorCleared; }
			set { _ErrorCleared = value; }
		}
		public string ErrorDescription {
			get { return _ErrorDescription; }
			set { _ErrorDescription = value; }
		}
		public string ExtClock {
			get { return _ExtClock; }
			set { _ExtClock = value; }
		}
		public string Family {
			get { return _Family; }
			set { _Family = value; }
		}
		/// <summary>
		/// InstallDate is plain text too, so parsing the default "Unknown" as a DateTime fails
		/// rather than giving a date.
		/// </summary>
		public string InstallDate {
			get { return _InstallDate; }
			set { _InstallDate = value; }
		}
		/// <summary>
		/// Cache sizes and speeds carry no unit in the code; the string holds whatever the filler
		/// wrote, so the code that sets them and the code that reads them must agree on units.
		/// </summary>
		public string L2CacheSize {
			get { return _L2CacheSize; }
			set { _L2CacheSize = value; }
		}
		public string L2CacheSpeed {
			get { return _L2CacheSpeed; }
			set { _L2CacheSpeed = value; }
		}
		public string L3CacheSize {
			get { return _L3CacheSize; }
			set { _L3CacheSize = value; }
		}
		public string L3CacheSpeed {
			get { return _L3CacheSpeed; }
			set { _L3CacheSpeed = value; }
		}
		public string LastErrorCode {
			get { return _LastErrorCode; }
			set { _LastErrorCode = value; }
		}
		public string Level {
			get { return _Level; }
			set { _Level = value; }
		}
		/// <summary>
		/// LoadPercentage is a value copied in at fill time; reading it again returns the same text
		/// until someone sets it anew.
		/// </summary>
		public string LoadPercentage {
			get { return _LoadPercentage; }
			set { _LoadPercentage = value; }
		}
		public string Manufacturer {
			get { return _Manufacturer; }
			set { _Manufacturer = value; }
		}
		public string MaxClockSpeed {
			get { return _MaxClockSpeed; }
			set { _MaxClockSpeed = value; }
		}
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		/// <summary>
		/// Core and logical processor counts are independent strings; nothing keeps them
		/// consistent, so one may be set while the other still says "Unknown".
		/// </summary>
		public string NumberOfCores {
			get { return _NumberOfCores; }
			set { _NumberOfCores = value; }
		}
		public string NumberOfLogicalProcessors {
			get { return _NumberOfLogicalProcessors; }
			set { _NumberOfLogicalProcessors = value; }
		}
		public string OtherFamilyDescription {
			get { return _OtherFamilyDescription; }
			set { _OtherFamilyDescription = value; }
		}
		public string PNPDeviceID {
			get { return _PNPDeviceID; }
			set { _PNPDeviceID = value; }
		}
		public string ProcessorId {
			get { return _ProcessorId; }
			set { _ProcessorId = value; }
		}
		public string ProcessorType {
			get { return _ProcessorType; }
			set { _ProcessorType = value; }
		}
		public string Revision {
			get { return _Revision; }
			set { _Revision = value; }
		}
		public string Role {
			get { return _Role; }
			set { _Role = value; }
		}
		public string SocketDesignation {
			get { return _SocketDesignation; }
			set { _SocketDesignation = value; }
		}
		public string Status {
			get { return _Status; }
			set { _Status = value; }
		}
		public string StatusInfo {
			get { return _StatusInfo; }
			set { _StatusInfo = value; }
		}
		public string Stepping {
			get { return _Stepping; }
			set { _Stepping = value; }
		}
		public string SystemCreationClassName {
			get { return _SystemCreationClassName; }
			set { _SystemCreationClassName = value; }
		}
		public string SystemName {
			get { return _SystemName; }
			set { _SystemName = value; }
		}
		public string UniqueId {
			get { return _UniqueId; }
			set { _UniqueId = value; }
		}
		public string UpgradeMethod {
			get { return _UpgradeMethod; }
			set { _UpgradeMethod = value; }
		}
		public string Version {
			get { return _Version; }
			set { _Version = value; }
		}
		public string VoltageCaps {
			get { return _VoltageCaps; }
			set { _VoltageCaps = value; }
		}
		/// <summary>
		/// Each backing field is initialized inline to "Unknown" before any constructor body runs,
		/// so every instance starts from that default however it is created.
		/// </summary>
		private string _AddressWidth = "Unknown";
		private string _Architecture = "Unknown";
		private string _Availability = "Unknown";
		private string _Caption = "Unknown";
		private string _ConfigManagerErrorCode = "Unknown";
		private string _ConfigManagerUserConfig = "Unknown";
		private string _CpuStatus = "Unknown";
		private string _CreationClassName = "Unknown";
		private string _CurrentClockSpeed = "Unknown";
		private string _CurrentVoltage = "Unknown";
		private string _DataWidth = "Unknown";
		private string _Description = "Unknown";
		private string _DeviceID = "Unknown";
		private string _ErrorCleared = "Unknown";
		private string _ErrorDescription = "Unknown";
		private string _ExtClock = "Unknown";
		private string _Family = "Unknown";
		private string _InstallDate = "Unknown";
		private string _L2CacheSize = "Unknown";
		private string _L2CacheSpeed = "Unknown";
		private string _L3CacheSize = "Unknown";
		private string _L3CacheSpeed = "Unknown";
		private string _LastErrorCode = "Unknown";
		private string _Level= "Unknown";
		private string _LoadPercentage = "Unknown";
		private string _Manufacturer = "Unknown";
		private string _MaxClockSpeed = "Unknown";
		private string _Name = "Unknown";
		private string _NumberOfCores = "Unknown";
		private string _NumberOfLogicalProcessors = "Unknown";
		private string _OtherFamilyDescription = "Unknown";
		private string _PNPDeviceID = "Unknown";
		private string _ProcessorId = "Unknown";
		private string _ProcessorType = "Unknown";
		private string _Revision = "Unknown";
		private string _Role = "Unknown";
		private string _SocketDesignation = "Unknown";
		private string _Status = "Unknown";
		private string _StatusInfo = "Unknown";
		private string _Stepping = "Unknown";
		private string _SystemCreationClassName = "Unknown";
		private string _SystemName = "Unknown";
		private string _UniqueId = "Unknown";
		private string _UpgradeMethod = "Unknown";
		private string _Version = "Unknown";
		private string _VoltageCaps = "Unknown";
	}
}
