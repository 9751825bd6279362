/*
 * Declares two data holders whose string fields default to String.Empty, and a static helper that
 * asks WMI for the installed RAM. BIOSdata and HardwareCredentials share several property names
 * but are separate types, and nothing in this file copies values between them. DisplayTotalRam
 * runs one query against root\CIMV2 and turns the first readable TotalPhysicalMemory value into
 * whole gigabytes.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Management;
using System.Security;
using PlayDesigner.Data_Structures;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Xml.Serialization;

namespace PlayDesigner.Utilities
{
	/// <summary>
	/// Every property starts as String.Empty, so an unassigned one reads as an empty string rather
	/// than null.
	/// </summary>
	public class BIOSdata
	{
		public string Company_Name {
			get { return _Company_Name; }
			set { _Company_Name = value; }
		}
		public string User_Name
		{
			get { return _User_Name; }
			set { _User_Name = value; }
		}
		public string BIOS_Serial
		{
			get { return _BIOS_Serial; }
			set { _BIOS_Serial = value; }
		}
		public string BIOS_Caption
		{
			get { return _BIOS_Caption; }
			set { _BIOS_Caption = value; }
		}
		public string BIOS_ID
		{
			get { return _BIOS_ID; }
			set { _BIOS_ID = value; }
		}
		public string BIOS_SM
		{
			get { return _BIOS_SM; }
			set { _BIOS_SM = value; }
		}
		public string BIOS_Maker
		{
			get { return _BIOS_Maker; }
			set { _BIOS_Maker = value; }
		}
		private string _Company_Name = String.Empty;
		private string _User_Name = String.Empty;
		private string _BIOS_Serial = String.Empty;
		private string _BIOS_Caption = String.Empty;
		private string _BIOS_ID = String.Empty;
		private string _BIOS_SM = String.Empty;
		private string _BIOS_Maker = String.Empty;
	}

	/// <summary>
	/// Same pattern as BIOSdata, plus Type, which stays UserEnum.Rep unless someone sets it.
	/// </summary>
	public class HardwareCredentials
	{
		public string HardwareID {
			get { return _HardwareID; }
			set { _HardwareID = value; }
		}
		public string CPUID {
			get { return _CPUID; }
			set { _CPUID = value; }
		}
		public string HDD_Serial {
			get { return _HDD_Serial; }
			set { _HDD_Serial = value; }
		}
		public string HDD_Name {
			get { return _HDD_Name; }
			set { _HDD_Name = value; }
		}
		public string HDD_ID {
			get { return _HDD_ID; }
			set { _HDD_ID = value; }
		}
		public string BIOS_SM {
			get { return _BIOS_SM; }
			set { _BIOS_SM = value; }
		}
		public string BIOS_Serial {
			get { return _BIOS_Serial; }
			set { _BIOS_Serial = value; }
		}
		public string BIOS_Caption {
			get { return _BIOS_Caption; }
			set { _BIOS_Caption = value; }
		}
		public string BIOS_Maker {
			get { return _BIOS_Maker; }
			set { _BIOS_Maker = value; }
		}
		public string BIOS_ID {
			get { return _BIOS_ID; }
			set { _BIOS_ID = value; }
		}
		public UserEnum Type {
			get { return _type; }
			set { _type = value; }
		}
		private string _HardwareID = string.Empty;
		private string _CPUID = String.Empty;
		private string _HDD_Serial = String.Empty;
		private string _HDD_Name = String.Empty;
		private string _HDD_ID = String.Empty;
		private string _BIOS_SM = String.Empty;
		private string _BIOS_Serial = String.Empty;
		private string _BIOS_Caption = String.Empty;
		private string _BIOS_Maker = String.Empty;
		private string _BIOS_ID = String.Empty;
		private UserEnum _type = UserEnum.Rep;
	}

	public class GetMemory
	{
		/// Display total amount of RAM on the systemin gigabytes
		/// Total RAM returned in bytes and converted
		public static UInt32 DisplayTotalRam()
		   {
		   // Stays 0 when the query returns no rows, when no row parses, or when a
		   // ManagementException occurs, so 0 is the only failure signal a caller gets.
		   UInt32 sizemegs = 0;
		   try
			  {
			  ManagementObjectSearcher query = new ManagementObjectSearcher("root\\CIMV2", "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
			  foreach (ManagementObject wmi_HD in query.Get())
				 {
				 double   hsize;
				 // Convert.ToString gives an empty string for a null property value, which
				 // TryParse rejects, so such a row is skipped and the loop moves on; the first row
				 // that parses returns at once.
				 if (Double.TryParse(Convert.ToString(wmi_HD["TotalPhysicalMemory"]), out hsize))
					{
					// (physical memory) / (1024x1024x1024) 
					sizemegs = Convert.ToUInt32(hsize / 1073741824);
					// Convert.ToUInt32 rounds to the nearest whole number instead of truncating:
					// 17179869184 bytes gives exactly 16, while 8472000000 bytes gives about 7.89
					// and returns 8.
					return sizemegs;
					}
				 }
			  }
		   catch (ManagementException e)
			  {
			  // Only ManagementException is caught and written to the console; other exception
			  // types from the query reach the caller.
			  Console.WriteLine(e.Message);
			  }
		   return sizemegs;
		   }
	   }
}
