/*
 * Holds a drive description as string properties over private fields, each defaulting to the text
 * "Unknown", with no logic beyond get and set; Size and FreeSpace are strings too, so they need
 * parsing before arithmetic.
 */
using System.Windows.Controls;
using System.Drawing;
using System.Windows;
using System.IO;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Management;

namespace PlayDesigner.Utilities
{
	/// <summary>
	/// Values are stored exactly as given; null can overwrite the "Unknown" default, and nothing
	/// checks that FreeSpace stays at or below Size.
	/// </summary>
	public class HDDInfo
	{
		public string VolumeSerialNumber {
			get { return _VolumeSerialNumber; }
			set { _VolumeSerialNumber = value; }
		}
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public string SystemName {
			get { return _SystemName; }
			set { _SystemName = value; }
		}
		public string Description {
			get { return _Description; }
			set { _Description = value; }
		}
		public string  Size { 
			get { return _Size; }
			set { _Size = value; }
		}
		public string FreeSpace {
			get { return _FreeSpace; }
			set { _FreeSpace = value; }
		}
		public string FileSystem {
			get { return _FileSystem; }
			set { _FileSystem = value; }
		}
		public string VolumeName {
			get { return _VolumeName; }
			set { _VolumeName = value; }
		}
		public string MediaType {
			get { return _MediaType; }
			set { _MediaType = value; }
		}
		public string DriveType {
			get { return _DriveType; }
			set { _DriveType = value; }
		}
		/// <summary>
		/// SystemMemory sits on this drive record but is just another independent string; nothing
		/// here ties it to any drive property.
		/// </summary>
		public string SystemMemory {
			get { return _SystemMemory; }
			set { _SystemMemory = value; }
		}
		private string _VolumeSerialNumber = "Unknown";
		private string _Name = "Unknown";
		private string _SystemName = "Unknown";
		private string _Description = "Unknown";
		private string _Size = "Unknown";
		private string _FreeSpace = "Unknown";
		private string _FileSystem= "Unknown";
		private string _VolumeName = "Unknown";
		private string _MediaType = "Unknown";
		private string _DriveType = "Unknown";
		private string _SystemMemory = "Unknown";
	}
}
