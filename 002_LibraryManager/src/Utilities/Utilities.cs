using LibraryManager.DataStructures;
using PlayDesignerData;
using Security;
using PlayDesigner.Data_Structures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace LibraryManager.Utilities
{
	public class Utilities
	{
		//************ Globally Scoped Variables ****************************
		UserType PlayDesignerUser = new UserType();
		private static GlobalPlayDesignerConfigSettings _Global = new GlobalPlayDesignerConfigSettings();

		//************** Connection Strings *************************
		private static string server = _Global.PlayDesignerConfigSettings.QuavivanServerIP;

		private static string sbase = "SaltPartOne!SaltPartTwo!";
		private static string[] sb1 = sbase.Split('!');
		private static string sb2 = "k" + sb1[0].Substring(1, (sb1[0].Length - 1));
		private static string sb3 = 'c' + sb1[1].Substring(1, (sb1[1].Length - 1)).ToString();
		private static string _salt = $"{sb2}{sb3}";

		private static string database = Crypto.Decrypt(PlayDesignerDbGlobals.vpn_mysql_db, _salt);
		private static string uid = Crypto.Decrypt(PlayDesignerDbGlobals.vpn_mysql_user, _salt);

		private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();

		//************ End Globally Scoped Variables ************************

		#region Solution data

		// What SolutionData snapshots: the program's name and build, and where its library and
		// support files are. The paths come from the config; MainWindow sets the addresses it
		// learns at start.
		public static string SolutionName { get; set; } = "Library Manager";
#if DEBUG
		public static string Environment { get; set; } = "Debug";
#else
		public static string Environment { get; set; } = "Release";
#endif
		public static string LibraryURL { get; set; } = string.Empty;
		public static string LibraryLocalMinPath { get; set; } = @"\PlayDesigner\SUPPORT\LIBRARY\";
		public static string SupportURLIT { get; set; } = string.Empty;
		public static string SupportURLInternal { get; set; } = string.Empty;
		public static string SupportURLReps { get; set; } = string.Empty;
		public static string SupportPathIT { get { return _Global.PlayDesignerConfigSettings.SupportPathIT; } }
		public static string SupportPathInternal { get { return _Global.PlayDesignerConfigSettings.SupportPathInternal; } }
		public static string SupportPathReps { get { return _Global.PlayDesignerConfigSettings.SupportPathReps; } }
		public static string LibraryPathIT { get { return _Global.PlayDesignerConfigSettings.LibraryPathIT; } }
		public static string LibraryPathInternal { get { return _Global.PlayDesignerConfigSettings.LibraryPathInternal; } }
		public static string LibraryPathReps { get { return _Global.PlayDesignerConfigSettings.LibraryPathReps; } }

		#endregion



        public static Dictionary<string, PlayDesignerUserExt> ConvertDictionary(Dictionary<string, PlayDesignerUser> originalDict)
        {
            // Create a new dictionary to hold the converted data
            Dictionary<string, PlayDesignerUserExt> convertedDict = new Dictionary<string, PlayDesignerUserExt>();

            // Iterate through the original dictionary and convert the values
            foreach (var kvp in originalDict)
            {
                PlayDesignerUserExt convertedData = new PlayDesignerUserExt()
                {
                    ID = kvp.Value.ID,
                    Company_Name = kvp.Value.Company_Name,
                    AccountNum = kvp.Value.AccountNum,
                    Contact_ID = kvp.Value.Contact_ID,
                    Company_Abbrev = kvp.Value.Company_Abbrev,
                    SerialNumber = kvp.Value.SerialNumber,
                    User_Name = kvp.Value.User_Name,
                    Email = kvp.Value.Email,
                    Cypher = kvp.Value.Cypher,
                    Department = kvp.Value.Department,
                    HardwareID = kvp.Value.HardwareID,
                    CPU_Name = kvp.Value.CPU_Name,
                    CPU_Family = kvp.Value.CPU_Family,
                    CPU_Cores = kvp.Value.CPU_Cores,
                    CPU_Score = kvp.Value.CPU_Score,
                    CPU_ID = kvp.Value.CPU_ID,
                    HDD_Serial = kvp.Value.HDD_Serial,
                    HDD_Name = kvp.Value.HDD_Name,
                    HDD_Space = kvp.Value.HDD_Space,
                    HDD_ID = kvp.Value.HDD_ID,
                    BIOS_SM = kvp.Value.BIOS_SM,
                    BIOS_Serial = kvp.Value.BIOS_Serial,
                    BIOS_Caption = kvp.Value.BIOS_Caption,
                    BIOS_Maker = kvp.Value.BIOS_Maker,
                    BIOS_ID = kvp.Value.BIOS_ID,
                    SystemMemory = kvp.Value.SystemMemory,
                    UserClass = kvp.Value.UserClass,
                    UserLibrary = kvp.Value.UserLibrary,
                    UserFeatures = kvp.Value.UserFeatures,
                    UserType = kvp.Value.UserType,
                    TrueUserType = kvp.Value.TrueUserType,
                    RegNumber = kvp.Value.RegNumber,
                    PriceAdjustment = kvp.Value.PriceAdjustment,
                    Pricing = kvp.Value.Pricing,
                    Active = kvp.Value.Active,
                    AX = kvp.Value.AX,
                    PM = kvp.Value.PM,
                    KCDDWG = false,
                    Permissions = kvp.Value.Permissions,
                    Version = kvp.Value.Version,
                    TimeStamp = kvp.Value.TimeStamp,
                    ActivityTimeStamp = kvp.Value.ActivityTimeStamp
                };

                convertedDict.Add(kvp.Key, convertedData);
            }

            return convertedDict;
        }



        public static string GetFormattedFileSizeFromDouble(double dwgDirFilesSize, int digits)
		{
			String Formatted_Size = string.Empty;
			String FileSizeOfType = "bytes";

			if (dwgDirFilesSize >= 1024)
			{
				FileSizeOfType = "KB";
				dwgDirFilesSize = Math.Round(dwgDirFilesSize / 1024, digits);
			}
			if (FileSizeOfType == "KB" && (dwgDirFilesSize >= 1024))
			{
				FileSizeOfType = "MB";
				dwgDirFilesSize = Math.Round(dwgDirFilesSize / 1024, digits);
			}
			if (FileSizeOfType == "MB" && (dwgDirFilesSize >= 1024))
			{
				FileSizeOfType = "GB";
				dwgDirFilesSize = Math.Round(dwgDirFilesSize / 1024, digits);
			}
			Formatted_Size = $"{dwgDirFilesSize}{FileSizeOfType}";
			return Formatted_Size;
		}


        public static string GetLibraryVersionFromComponentDataXML(string fileName)
		{
			if (File.Exists(fileName))
			{
				XDocument xdoc = XDocument.Load(fileName);
				try
				{
					return xdoc.Root.Element("Library").FirstAttribute.Value;
				}
				catch
				{
					return "ERROR";
				}
			}
			else
			{
				throw new ArgumentException("Component Data file does not exist!");
			}
		}

		private void DelayTimer_Tick(Object myObject, EventArgs myEventArgs)
		{
			DelayTimer.Stop();
		}


		public static void TripleBeep(int freq1, int freq2, int freq3)
		{
			Console.Beep(freq1, 39);
			Console.Beep(freq2, 39);
			Console.Beep(freq3, 39);
		}


		public static string OpenFileDialog()
		{
			//OpenFileDialog selection of file
			System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
			{
				Multiselect = false,
				RestoreDirectory = true
			};

			openFileDialog.ShowDialog();
			return openFileDialog.FileName;
		}

		public static bool Run(string fileName)
		{
			var processInfo = new ProcessStartInfo()
			{
				FileName = fileName,
			};

			try
			{
				Process.Start(processInfo);
				
			}
			catch (Win32Exception)
			{
				return false;
			}

			return true;
		}


		public static bool RunElevated(string fileName)
		{
			var processInfo = new ProcessStartInfo()
			{
				FileName = fileName,
				Verb = "runas" // this starts the process in elevated mode (run as administrator)
			};

			try
			{
				Process.Start(processInfo);

			}
			catch (Win32Exception)
			{
				return false;
			}

			return true;
		}



	}
}
