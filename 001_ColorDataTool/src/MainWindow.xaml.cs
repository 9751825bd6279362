/*
 * Starts a hidden host window that loads color lists into the shared ColorManager and then runs a
 * modal color window. The whole process ends when this window closes or when the color data cannot
 * be read. The constructor sets the support folder first, because the loading step builds its file
 * paths from it. Other routines build a machine code from the processor ID and a volume serial via
 * WMI, and collect readable processor and disk descriptions into static info objects. Another
 * parses the XML settings file into a static settings object shared by every instance, which must
 * be loaded before GetHardwareInfo writes hardware details into it.
 */
using PlayDesignerData;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ColorDataTool.DataStructures;
using PlayDesignerData.COLOR;
using System.Management;
using ColorDataTool.UI;
using Security;

namespace ColorDataTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Set in the constructor to the executing assembly's simple name, the part of its identity
        /// without version, culture or key.
        /// </summary>
        private string _appName = string.Empty;

        #region Properties
        /// <summary>
        /// The application path.
        /// </summary>
        readonly string _applicationPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Static, so one processor record is shared by every window. getCPUInfo overwrites its
        /// fields on each call, and a call that fails midway leaves a mix of new and earlier
        /// values.
        /// </summary>
        private static CPUInfo _CPU_Info = new CPUInfo();
        /// <summary>
        /// Static disk record filled by getHDDInfo. As with the processor record, a read that fails
        /// partway leaves earlier values in the fields it did not reach.
        /// </summary>
        private static HDDInfo _HDD_Info = new HDDInfo();
        /// <summary>
        /// Computed once when the type is initialized, before any constructor runs. getHDDInfo
        /// later prints this number followed by "GB" without converting it.
        /// </summary>
        private static uint _RAM = GetMemory.DisplayTotalRam();
        private UserType UserInformation = new UserType();

        private PlayDesignerCredentials _User = new PlayDesignerCredentials();
        public PlayDesignerCredentials User
        {
            get { return _User; }
            set { _User = value; }
        }

        /// <summary>
        /// Static, so the settings are shared by every instance. LoadPlayDesignerConfig replaces
        /// the object on each call and GetHardwareInfo writes into it, which makes loading a
        /// precondition for collecting hardware details.
        /// </summary>
        private static PlayDesignerConfig _PlayDesignerConfigSettings;
        /// <summary>
        /// The setter writes the static field, so assigning through any window changes the settings
        /// seen by all of them.
        /// </summary>
        public PlayDesignerConfig PlayDesignerConfigSettings
        {
            get { return _PlayDesignerConfigSettings; }
            set { _PlayDesignerConfigSettings = value; }
        }

        /// <summary>
        /// SecurityCheck concatenates file names straight onto this value, so whatever is stored
        /// here has to end in a path separator; the constructor's value does.
        /// </summary>
        private string _SupportPath = string.Empty;
        public string SupportPath
        {
            get { return _SupportPath; }
            set { _SupportPath = value; }
        }

        private string _LibraryPath = string.Empty;
        public string LibraryPath
        {
            get { return _LibraryPath; }
            set { _LibraryPath = value; }
        }

        #endregion

        /// <summary>
        /// Setup, color loading and the modal color window all happen inside this constructor
        /// before it returns.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // GetName().Name is the simple assembly name, not the full display name with version
            // and culture.
            _appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Built by string concatenation with a trailing backslash, giving the SUPPORT
            // subfolder under local application data where SecurityCheck looks for both color
            // files. This assignment must come before SecurityCheck, which reads it.
            SupportPath = localAppData + "\\PlayDesigner\\SUPPORT\\";
            // Loads the color lists before the color window opens. If reading fails, SecurityCheck
            // ends the process and the dialog below is never reached.
            SecurityCheck();

            // The host window stays hidden, so the user only sees the modal color window.
            Hide();
            // The color window is handed this instance, so it can reach the public properties
            // above, such as User, SupportPath and the shared settings.
            ColorDataWindow colors = new ColorDataWindow(this);
            // ShowDialog blocks, so the constructor does not return until the color window closes.
            colors.ShowDialog();
        }


        #region Public Routines
        /// <summary>
        /// Despite its name, this only loads color data: the standard list first, then the custom
        /// schemes. Either file may be absent, in which case its read is skipped without any
        /// message; only a read that throws is treated as fatal.
        /// </summary>
        public void SecurityCheck()
        {
            string ColorFile = "ColorData.xml";
            string RepCustomFilename = "CustomColorSchemes.xml";
            try
            {
                if (File.Exists(_SupportPath + ColorFile))
                {
                    ColorManager.Instance.ReadListFromXML(_SupportPath+ColorFile);
                }
                if (File.Exists(_SupportPath + RepCustomFilename))
                {
                    // Custom schemes are read second, and only if the standard read did not throw,
                    // since both reads share one try block. Either file can exist without the
                    // other.
                    ColorManager.Instance.ReadCustomListFromXML(_SupportPath+RepCustomFilename);
                }
            }
            catch (Exception ex)
            {
                // The format slots are filled out of order: {0} is the standard color file's full
                // path, {1} the exception's InnerException (empty text when there is none) and {2}
                // the literal file name. The same text appears whichever of the two reads threw.
                MessageBox.Show(string.Format("There was an error reading the {2} file.\nThe program will not continue.\n{0}\n{1}", _SupportPath + ColorFile, ex.InnerException, "ColorData.xml"), "Error Reading XML File", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Ending the process here keeps the constructor from going on to open the color
                // window without color data.
                KillApp();
            }
        }

        #region Determine Unique Machine Code
        /// <summary>
        /// Builds a machine code from the processor ID and the serial of the given volume. The
        /// drive is expected as a bare letter such as "C", or with ":\" after it; an empty string
        /// picks a drive automatically. A null drive is not handled and throws at the EndsWith
        /// check. WMI failures while reading the volume serial are not caught here and reach the
        /// caller.
        /// </summary>
        private string getUniqueID(string drive)
        {
            // If the drive letter could not be determined, just pick the first one that's ready for access.
            if (drive == string.Empty)
            {
                // If the system drive returned is unavailable, then there is a problem anyway, so taking
                // the first available fixed drive should be the best shot.
                foreach (DriveInfo cDrive in DriveInfo.GetDrives())
                {
                    // Takes the first drive in GetDrives order that reports ready, of any drive
                    // type, including removable or network drives. RootDirectory gives a form such
                    // as "D:\", which the next step trims.
                    if (cDrive.IsReady == true)
                    {
                        drive = cDrive.RootDirectory.ToString();
                        break;
                    }
                }
            }

            // This is is just to cut off any backslashes on the drive letter if the user decides
            // to put one in. It really should just be the drive letter, no directory.
            if (drive.EndsWith(":\\"))
            {
                // Trims the last two characters, so "D:\" becomes "D". Only the ":\" suffix is
                // trimmed; other forms pass through unchanged.
                drive = drive.Substring(0, drive.Length - 2);
            }

            // getVolumeSerial appends the colon itself, which is why the drive must be a bare
            // letter at this point.
            string volumeSerial = getVolumeSerial(drive);
            // getCPUID swallows WMI errors and returns a fixed fallback instead, so this call does
            // not throw. An empty result, when WMI lists no processors, makes the Substring calls
            // below throw.
            string cpuID = getCPUID();

            // Rearranges pieces of the processor ID around the volume serial: everything from
            // index 13 on, then four characters from index 1, the serial, then four characters
            // from index 4. For a 16-character ID ABCDEFGHIJKLMNOP and serial 1234ABCD the result
            // is NOPBCDE1234ABCDEFGH. The ID needs at least 13 characters or Substring throws, and
            // the last two pieces overlap at index 4.
            return cpuID.Substring(13) + cpuID.Substring(1, 4) + volumeSerial + cpuID.Substring(4, 4);
        }

        private string getVolumeSerial(string drive)
        {
            // Addresses the single Win32_LogicalDisk whose DeviceID is the letter plus a colon,
            // such as "C:". Get() fetches it and throws if no such disk exists.
            ManagementObject disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + drive + @":""");
            disk.Get();
            // The property value goes through ToString, so a disk reporting no serial makes this
            // throw, and the exception reaches getUniqueID's caller.
            string volumeSerial = disk["VolumeSerialNumber"].ToString();
            disk.Dispose();

            return volumeSerial;
        }

        private string getCPUID()
        {
            // Starts empty and stays empty when WMI lists no processor instances. getUniqueID's
            // Substring calls depend on the result being long enough.
            string cpuInfo = "";
            try
            {
                // The query sits inside the try, so a WMI service failure also ends in the
                // fallback value rather than an exception.
                ManagementClass mc = new ManagementClass("win32_processor");
                ManagementObjectCollection moc = mc.GetInstances();
                // only the first processor ID is needed
                foreach (ManagementObject mo in moc)
                {
                    if (cpuInfo == "")
                    {
                        cpuInfo = mo.Properties["processorID"].Value.ToString();
                        break;
                    }
                }
            }
            catch
            {
                // Any failure in the query or the property read, including a null processorID
                // value, lands here. It substitutes a fixed string long enough for the substrings
                // getUniqueID takes.
                cpuInfo = "ZYARFBFF00020XX7";  //Fall back the processor does not return a CPU id
            }
            return cpuInfo;
        }

        /// <summary>
        /// Walks the processor instances and returns a summary for the first one whose properties
        /// can all be read. Each read overwrites a field of the shared static _CPU_Info. Numeric
        /// codes for architecture, status, family, processor type and status info get a readable
        /// label appended. An exception on any read is swallowed and the next instance is tried, so
        /// a failing instance can leave partly updated fields behind.
        /// </summary>
        private static string getCPUInfo()
        {
            // Unlike in getCPUID, the enumeration below runs outside any try, so a failure to
            // reach WMI propagates to the caller, GetHardwareInfo.
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                try
                {
                    // Architecture arrives as a number, is stored as its text and is then labeled
                    // in place: "9" becomes "9 (x64)". Codes missing from the switch, such as
                    // "12", keep just the number. The same append-a-label pattern is used for
                    // every switch in this method and in getHDDInfo.
                    _CPU_Info.Architecture = mo.Properties["Architecture"].Value.ToString();
                    switch (_CPU_Info.Architecture)
                    {
                        case "0":
                            _CPU_Info.Architecture = _CPU_Info.Architecture + " (x86)";
                            break;
                        case "1":
                            _CPU_Info.Architecture = _CPU_Info.Architecture + " (MIPS)";
                            break;
                        case "2":
                            _CPU_Info.Architecture = _CPU_Info.Architecture + " (Alpha)";
                            break;
                        case "3":
                            _CPU_Info.Architecture = _CPU_Info.Architecture + " (PowerPC)";
                            break;
                        case "5":
                            _CPU_Info.Architecture = _CPU_Info.Architecture + " (ARM)";
                            break;
                        case "6":
                            _CPU_Info.Architecture = _CPU_Info.Architecture + " (Itanium-based systems)";
                            break;
                        case "9":
                            _CPU_Info.Architecture = _CPU_Info.Architecture + " (x64)";
                            break;
                    }
                    _CPU_Info.Caption = mo.Properties["Caption"].Value.ToString();
                    // CpuStatus is labeled the same way, for example "1" becomes "1 (CPU
                    // Enabled)". Both "5" and "6" get the Reserved label.
                    _CPU_Info.CpuStatus = mo.Properties["CpuStatus"].Value.ToString();
                    switch (_CPU_Info.CpuStatus)
                    {
                        case "0":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (Unknown)";
                            break;
                        case "1":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (CPU Enabled)";
                            break;
                        case "2":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (CPU Disabled by User via BIOS Setup)";
                            break;
                        case "3":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (CPU Disabled by BIOS (POST Error))";
                            break;
                        case "4":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (CPU Is Idle)";
                            break;
                        case "5":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (Reserved)";
                            break;
                        case "6":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (Reserved)";
                            break;
                        case "7":
                            _CPU_Info.CpuStatus = _CPU_Info.CpuStatus + " (Other)";
                            break;
                    }
                    _CPU_Info.CurrentClockSpeed = mo.Properties["CurrentClockSpeed"].Value.ToString();
                    _CPU_Info.CurrentVoltage = mo.Properties["CurrentVoltage"].Value.ToString();
                    _CPU_Info.DataWidth = mo.Properties["DataWidth"].Value.ToString();
                    _CPU_Info.Description = mo.Properties["Description"].Value.ToString();
                    _CPU_Info.DeviceID = mo.Properties["DeviceID"].Value.ToString();
                    _CPU_Info.ExtClock = mo.Properties["ExtClock"].Value.ToString();
                    _CPU_Info.Family = mo.Properties["Family"].Value.ToString();
                    // Family codes start at 1 and have gaps. Only the listed values get a label:
                    // "2" becomes "2 (Unknown)", while an unlisted code such as "20" stays as the
                    // bare number.
                    switch (_CPU_Info.Family)
                    {
                        case "1":
                            _CPU_Info.Family = _CPU_Info.Family + " (Other)";
                            break;
                        case "2":
                            _CPU_Info.Family = _CPU_Info.Family + " (Unknown)";
                            break;
                        case "3":
                            _CPU_Info.Family = _CPU_Info.Family + " (8086)";
                            break;
                        case "4":
                            _CPU_Info.Family = _CPU_Info.Family + " (8286)";
                            break;
                        case "5":
                            _CPU_Info.Family = _CPU_Info.Family + " (Intel386™ Processor)";
                            break;
                        case "6":
                            _CPU_Info.Family = _CPU_Info.Family + " (Intel486™ Processor)";
                            break;
                        case "7":
                            _CPU_Info.Family = _CPU_Info.Family + " (8087)";
                            break;
                        case "8":
                            _CPU_Info.Family = _CPU_Info.Family + " (80287)";
                            break;
                        case "9":
                            _CPU_Info.Family = _CPU_Info.Family + " (80387)";
                            break;
                        case "10":
                            _CPU_Info.Family = _CPU_Info.Family + " (80487)";
                            break;
                        case "11":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium Brand)";
                            break;
                        case "12":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium Pro)";
                            break;
                        case "13":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium II)";
                            break;
                        case "14":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium Processor with MMX™ Technology)";
                            break;
                        case "15":
                            _CPU_Info.Family = _CPU_Info.Family + " (Celeron™)";
                            break;
                        case "16":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium II Xeon™)";
                            break;
                        case "17":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium III)";
                            break;
                        case "18":
                            _CPU_Info.Family = _CPU_Info.Family + " (M1 Family)";
                            break;
                        case "19":
                            _CPU_Info.Family = _CPU_Info.Family + " (M2 Family)";
                            break;
                        case "24":
                            _CPU_Info.Family = _CPU_Info.Family + " (AMD Duron™ Processor Family)";
                            break;
                        case "25":
                            _CPU_Info.Family = _CPU_Info.Family + " (K5 Family)";
                            break;
                        case "26":
                            _CPU_Info.Family = _CPU_Info.Family + " (K6 Family)";
                            break;
                        case "27":
                            _CPU_Info.Family = _CPU_Info.Family + " (K6-2)";
                            break;
                        case "28":
                            _CPU_Info.Family = _CPU_Info.Family + " (K6-3)";
                            break;
                        case "29":
                            _CPU_Info.Family = _CPU_Info.Family + " (AMD Athlon™ Processor Family)";
                            break;
                        case "30":
                            _CPU_Info.Family = _CPU_Info.Family + " (AMD2900 Family)";
                            break;
                        case "31":
                            _CPU_Info.Family = _CPU_Info.Family + " (K6-2+)";
                            break;
                        case "32":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC Family)";
                            break;
                        case "33":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC 601)";
                            break;
                        case "34":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC 603)";
                            break;
                        case "35":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC 603+)";
                            break;
                        case "36":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC 604)";
                            break;
                        case "37":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC 620)";
                            break;
                        case "38":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC X704)";
                            break;
                        case "39":
                            _CPU_Info.Family = _CPU_Info.Family + " (Power PC 750)";
                            break;
                        case "48":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha Family)";
                            break;
                        case "49":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha 21064)";
                            break;
                        case "50":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha 21066)";
                            break;
                        case "51":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha 21164)";
                            break;
                        case "52":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha 21164PC)";
                            break;
                        case "53":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha 21164a)";
                            break;
                        case "54":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha 21264)";
                            break;
                        case "55":
                            _CPU_Info.Family = _CPU_Info.Family + " (Alpha 21364)";
                            break;
                        case "64":
                            _CPU_Info.Family = _CPU_Info.Family + " (MIPS Family)";
                            break;
                        case "65":
                            _CPU_Info.Family = _CPU_Info.Family + " (MIPS R4000)";
                            break;
                        case "66":
                            _CPU_Info.Family = _CPU_Info.Family + " (MIPS R4200)";
                            break;
                        case "67":
                            _CPU_Info.Family = _CPU_Info.Family + " (MIPS R4400)";
                            break;
                        case "68":
                            _CPU_Info.Family = _CPU_Info.Family + " (MIPS R4600)";
                            break;
                        case "69":
                            _CPU_Info.Family = _CPU_Info.Family + " (MIPS R10000)";
                            break;
                        case "80":
                            _CPU_Info.Family = _CPU_Info.Family + " (SPARC Family)";
                            break;
                        case "81":
                            _CPU_Info.Family = _CPU_Info.Family + " (SuperSPARC)";
                            break;
                        case "82":
                            _CPU_Info.Family = _CPU_Info.Family + " (microSPARC II)";
                            break;
                        case "83":
                            _CPU_Info.Family = _CPU_Info.Family + " (microSPARC IIep)";
                            break;
                        case "84":
                            _CPU_Info.Family = _CPU_Info.Family + " ( UltraSPARC)";
                            break;
                        case "85":
                            _CPU_Info.Family = _CPU_Info.Family + " (ltraSPARC II)";
                            break;
                        case "86":
                            _CPU_Info.Family = _CPU_Info.Family + " (UltraSPARC IIi)";
                            break;
                        case "87":
                            _CPU_Info.Family = _CPU_Info.Family + " (UltraSPARC III)";
                            break;
                        case "88":
                            _CPU_Info.Family = _CPU_Info.Family + " (UltraSPARC IIIi)";
                            break;
                        case "96":
                            _CPU_Info.Family = _CPU_Info.Family + " (68040)";
                            break;
                        case "97":
                            _CPU_Info.Family = _CPU_Info.Family + " (68xxx Family)";
                            break;
                        case "98":
                            _CPU_Info.Family = _CPU_Info.Family + " (68000)";
                            break;
                        case "99":
                            _CPU_Info.Family = _CPU_Info.Family + " (68010)";
                            break;
                        case "100":
                            _CPU_Info.Family = _CPU_Info.Family + " (68020)";
                            break;
                        case "101":
                            _CPU_Info.Family = _CPU_Info.Family + " (68030)";
                            break;
                        case "112":
                            _CPU_Info.Family = _CPU_Info.Family + " (Hobbit Family)";
                            break;
                        case "120":
                            _CPU_Info.Family = _CPU_Info.Family + " (Crusoe™ TM5000 Family)";
                            break;
                        case "121":
                            _CPU_Info.Family = _CPU_Info.Family + " (Crusoe™ TM3000 Family)";
                            break;
                        case "122":
                            _CPU_Info.Family = _CPU_Info.Family + " (Efficeon™ TM8000 Family)";
                            break;
                        case "128":
                            _CPU_Info.Family = _CPU_Info.Family + " (Weitek)";
                            break;
                        case "130":
                            _CPU_Info.Family = _CPU_Info.Family + " (Itanium™ Process)";
                            break;
                        case "131":
                            _CPU_Info.Family = _CPU_Info.Family + " (AMD Athlon™ 64 Processor)";
                            break;
                        case "132":
                            _CPU_Info.Family = _CPU_Info.Family + " (AMD Opteron™ Processor Family)";
                            break;
                        case "144":
                            _CPU_Info.Family = _CPU_Info.Family + " (PA-RISC Family)";
                            break;
                        case "145":
                            _CPU_Info.Family = _CPU_Info.Family + " (PA-RISC 8500)";
                            break;
                        case "146":
                            _CPU_Info.Family = _CPU_Info.Family + " (PA-RISC 8000)";
                            break;
                        case "147":
                            _CPU_Info.Family = _CPU_Info.Family + " (PA-RISC 7300LC)";
                            break;
                        case "148":
                            _CPU_Info.Family = _CPU_Info.Family + " (PA-RISC 7200)";
                            break;
                        case "149":
                            _CPU_Info.Family = _CPU_Info.Family + " (PA-RISC 7100LC)";
                            break;
                        case "150":
                            _CPU_Info.Family = _CPU_Info.Family + " (PA-RISC 7100)";
                            break;
                        case "160":
                            _CPU_Info.Family = _CPU_Info.Family + " (V30 Family)";
                            break;
                        case "176":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium III Xeon™ Processor)";
                            break;
                        case "177":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium III Processor with Intel SpeedStep™ Technology)";
                            break;
                        case "178":
                            _CPU_Info.Family = _CPU_Info.Family + " (Pentium 4)";
                            break;
                        case "179":
                            _CPU_Info.Family = _CPU_Info.Family + " (Intel Xeon™)";
                            break;
                        case "180":
                            _CPU_Info.Family = _CPU_Info.Family + " (AS400 Family)";
                            break;
                        case "181":
                            _CPU_Info.Family = _CPU_Info.Family + " (Intel Xeon™ Processor MP)";
                            break;
                        case "182":
                            _CPU_Info.Family = _CPU_Info.Family + " (AMD Athlon™ XP Family)";
                            break;
                        case "183":
                            _CPU_Info.Family = _CPU_Info.Family + " (AMD Athlon™ MP Family)";
                            break;
                        case "184":
                            _CPU_Info.Family = _CPU_Info.Family + " (Intel Itanium 2)";
                            break;
                        case "185":
                            _CPU_Info.Family = _CPU_Info.Family + " (Intel Pentium M Processor)";
                            break;
                        case "190":
                            _CPU_Info.Family = _CPU_Info.Family + " (K7)";
                            break;
                        case "198":
                            _CPU_Info.Family = _CPU_Info.Family + " (Intel Core™ i7-2760QM)";
                            break;
                        case "200":
                            _CPU_Info.Family = _CPU_Info.Family + " (IBM390 Family)";
                            break;
                        case "201":
                            _CPU_Info.Family = _CPU_Info.Family + " (G4)";
                            break;
                        case "202":
                            _CPU_Info.Family = _CPU_Info.Family + " (G5)";
                            break;
                        case "203":
                            _CPU_Info.Family = _CPU_Info.Family + " (G6)";
                            break;
                        case "204":
                            _CPU_Info.Family = _CPU_Info.Family + " (z/Architecture Base)";
                            break;
                        case "250":
                            _CPU_Info.Family = _CPU_Info.Family + " (i860)";
                            break;
                        case "251":
                            _CPU_Info.Family = _CPU_Info.Family + " (i960)";
                            break;
                        case "260":
                            _CPU_Info.Family = _CPU_Info.Family + " (SH-3)";
                            break;
                        case "261":
                            _CPU_Info.Family = _CPU_Info.Family + " (SH-4)";
                            break;
                        case "280":
                            _CPU_Info.Family = _CPU_Info.Family + " (ARM)";
                            break;
                        case "281":
                            _CPU_Info.Family = _CPU_Info.Family + " (StrongARM)";
                            break;
                        case "300":
                            _CPU_Info.Family = _CPU_Info.Family + " (6x86)";
                            break;
                        case "301":
                            _CPU_Info.Family = _CPU_Info.Family + " (MediaGX)";
                            break;
                        case "302":
                            _CPU_Info.Family = _CPU_Info.Family + " (MII)";
                            break;
                        case "320":
                            _CPU_Info.Family = _CPU_Info.Family + " (WinChip)";
                            break;
                        case "350":
                            _CPU_Info.Family = _CPU_Info.Family + " (DSP)";
                            break;
                        case "500":
                            _CPU_Info.Family = _CPU_Info.Family + " (Video Processor)";
                            break;
                    }
                    // The plain properties below are copied as text with no labels. A null Value
                    // on any of them makes ToString throw and abandons this instance for the next
                    // one.
                    _CPU_Info.L2CacheSize = mo.Properties["L2CacheSize"].Value.ToString();
                    _CPU_Info.LoadPercentage = mo.Properties["LoadPercentage"].Value.ToString();
                    _CPU_Info.Manufacturer = mo.Properties["Manufacturer"].Value.ToString();
                    _CPU_Info.MaxClockSpeed = mo.Properties["MaxClockSpeed"].Value.ToString();
                    _CPU_Info.Name = mo.Properties["Name"].Value.ToString();
                    _CPU_Info.NumberOfCores = mo.Properties["NumberOfCores"].Value.ToString();
                    _CPU_Info.NumberOfLogicalProcessors = mo.Properties["NumberOfLogicalProcessors"].Value.ToString();
                    _CPU_Info.ProcessorId = mo.Properties["ProcessorId"].Value.ToString();
                    _CPU_Info.ProcessorType = mo.Properties["ProcessorType"].Value.ToString();
                    // ProcessorType uses the same labeling, for example "3" becomes "3 (Central
                    // Processor)".
                    switch (_CPU_Info.ProcessorType)
                    {
                        case "1":
                            _CPU_Info.ProcessorType = _CPU_Info.ProcessorType + " (Other)";
                            break;
                        case "2":
                            _CPU_Info.ProcessorType = _CPU_Info.ProcessorType + " (Unknown)";
                            break;
                        case "3":
                            _CPU_Info.ProcessorType = _CPU_Info.ProcessorType + " (Central Processor)";
                            break;
                        case "4":
                            _CPU_Info.ProcessorType = _CPU_Info.ProcessorType + " (Math Processor)";
                            break;
                        case "5":
                            _CPU_Info.ProcessorType = _CPU_Info.ProcessorType + " (DSP Processor)";
                            break;
                        case "6":
                            _CPU_Info.ProcessorType = _CPU_Info.ProcessorType + " (Video Processor)";
                            break;
                    }
                    _CPU_Info.Revision = mo.Properties["Revision"].Value.ToString();
                    _CPU_Info.Role = mo.Properties["Role"].Value.ToString();
                    _CPU_Info.SocketDesignation = mo.Properties["SocketDesignation"].Value.ToString();
                    _CPU_Info.Status = mo.Properties["Status"].Value.ToString();
                    _CPU_Info.StatusInfo = mo.Properties["StatusInfo"].Value.ToString();
                    // StatusInfo is labeled for 1 through 5, for example "3" becomes "3
                    // (Enabled)". Other values keep the bare number.
                    switch (_CPU_Info.StatusInfo)
                    {
                        case "1":
                            _CPU_Info.StatusInfo = _CPU_Info.StatusInfo + " (Other)";
                            break;
                        case "2":
                            _CPU_Info.StatusInfo = _CPU_Info.StatusInfo + " (Unknown)";
                            break;
                        case "3":
                            _CPU_Info.StatusInfo = _CPU_Info.StatusInfo + " (Enabled)";
                            break;
                        case "4":
                            _CPU_Info.StatusInfo = _CPU_Info.StatusInfo + " (Disabled)";
                            break;
                        case "5":
                            _CPU_Info.StatusInfo = _CPU_Info.StatusInfo + " (Not Applicable)";
                            break;
                    }
                    // SystemName is the last field stored. Reaching the return means every
                    // property read for this instance had a non-null value.
                    _CPU_Info.SystemName = mo.Properties["SystemName"].Value.ToString();

                    // Returning inside the loop means only the first fully readable instance is
                    // summarized. The summary uses a subset of the collected fields: name, current
                    // clock speed, core and logical processor counts, socket and processor ID. The
                    // rest stay only in _CPU_Info. The clock speed is inserted exactly as WMI
                    // reports it, followed by the unit text.
                    return "Name: " + _CPU_Info.Name + Environment.NewLine +
                            "Clock Speed: " + _CPU_Info.CurrentClockSpeed + " Ghz., Cores: "
                            + _CPU_Info.NumberOfCores + ", Logical Cores: "
                            + _CPU_Info.NumberOfLogicalProcessors + Environment.NewLine +
                            "CPU Socket: " + _CPU_Info.SocketDesignation + ", Processor ID: " + _CPU_Info.ProcessorId;
                }
                catch { }
            }
            // Reached when there are no processor instances or every one of them threw during its
            // reads.
            return string.Empty;
        }

        /// <summary>
        /// Reads one Win32_LogicalDisk, addressed by a bare drive letter such as "C", into the
        /// shared static _HDD_Info and returns a multi-line summary. The outer try covers building
        /// and fetching the WMI object, the inner one the property reads. Both turn any failure
        /// into an empty string, so callers cannot tell a missing drive from a disk with an
        /// unreadable property.
        /// </summary>
        private static string getHDDInfo(string drive)
        {
            try
            {
                ManagementObject mo = new ManagementObject(@"win32_logicaldisk.deviceid=""" + drive + @":""");
                mo.Get();
                try
                {
                    // VolumeSerialNumber is read first. A null value in it or in any later
                    // property makes ToString throw and ends the reads at that point.
                    _HDD_Info.VolumeSerialNumber = mo["VolumeSerialNumber"].ToString();
                    _HDD_Info.Name = mo["Name"].ToString();
                    _HDD_Info.Description = mo["Description"].ToString();
                    _HDD_Info.SystemName = mo["SystemName"].ToString();
                    // Size and free space arrive in bytes and are divided by 10^9, not 2^30, then
                    // rounded to whole numbers with Math.Round's default round-half-to-even. For
                    // example, 512110190592 bytes gives 512.11, shown as "512GB"; exactly 500.5
                    // would show as "500GB".
                    _HDD_Info.Size = Math.Round(Convert.ToDouble(mo["Size"].ToString()) / (1000 * 1000 * 1000), 0).ToString() + "GB";
                    _HDD_Info.FreeSpace = Math.Round(Convert.ToDouble(mo["FreeSpace"].ToString()) / (1000 * 1000 * 1000), 0).ToString() + "GB";
                    _HDD_Info.FileSystem = mo["FileSystem"].ToString();
                    _HDD_Info.VolumeName = mo["VolumeName"].ToString();
                    _HDD_Info.MediaType = mo["MediaType"].ToString();
                    // The RAM figure comes from the static _RAM value computed at type
                    // initialization, not from this disk query.
                    _HDD_Info.SystemMemory = _RAM.ToString() + "GB";
                    // MediaType codes 1 through 11 and 13 through 22 all get the removable label,
                    // and 12 gets the fixed disk label. Anything else, including 0, keeps the bare
                    // number.
                    switch (_HDD_Info.MediaType)
                    {
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                        case "7":
                        case "8":
                        case "9":
                        case "10":
                        case "11":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "12":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Fixed hard disk media)";
                            break;
                        case "13":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "14":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "15":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "16":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "17":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "18":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "19":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "20":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "21":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                        case "22":
                            _HDD_Info.MediaType = _HDD_Info.MediaType + " (Removable media other than floppy)";
                            break;
                    }
                    _HDD_Info.DriveType = mo["DriveType"].ToString();
                    // DriveType codes 0 through 6 are labeled, for example "3" becomes "3 (Local
                    // Disk)" and "4" becomes "4 (Network Drive)". Higher codes stay bare.
                    switch (_HDD_Info.DriveType)
                    {
                        case "0":
                            _HDD_Info.DriveType = _HDD_Info.DriveType + " (Unknown)";
                            break;
                        case "1":
                            _HDD_Info.DriveType = _HDD_Info.DriveType + " (No Root Directory)";
                            break;
                        case "2":
                            _HDD_Info.DriveType = _HDD_Info.DriveType + " (Removable Disk)";
                            break;
                        case "3":
                            _HDD_Info.DriveType = _HDD_Info.DriveType + " (Local Disk)";
                            break;
                        case "4":
                            _HDD_Info.DriveType = _HDD_Info.DriveType + " (Network Drive)";
                            break;
                        case "5":
                            _HDD_Info.DriveType = _HDD_Info.DriveType + " (Compact Disc)";
                            break;
                        case "6":
                            _HDD_Info.DriveType = _HDD_Info.DriveType + " (RAM Disk)";
                            break;
                    }
                    // Disposed only on this path, after every read has succeeded and before the
                    // summary is built from the stored fields.
                    mo.Dispose();

                    // The summary leaves out the volume serial, which is kept only in _HDD_Info.
                    return "Name: " + _HDD_Info.Name + ",  Description: " + _HDD_Info.Description + Environment.NewLine +
                        "Size: " + _HDD_Info.Size + ",  FreeSpace: " + _HDD_Info.FreeSpace + Environment.NewLine +
                        "FileSystem: " + _HDD_Info.FileSystem + ",  VolumeName: "
                        + _HDD_Info.VolumeName + Environment.NewLine +
                        "MediaType: " + _HDD_Info.MediaType + ", DriveType: "
                        + _HDD_Info.DriveType + Environment.NewLine +
                        "System Name: " + _HDD_Info.SystemName + ", RAM: "
                        + _HDD_Info.SystemMemory;
                }
                catch { }
                // Reached when the inner catch swallows a failed property read. Fields assigned
                // before the failure stay in _HDD_Info.
                return string.Empty;
            }
            catch
            {
                // Covers failures in constructing or fetching the WMI object, such as a letter
                // with no matching disk.
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores both summaries in the shared settings object, so LoadPlayDesignerConfig must have
        /// run first or the static field is null. The disk summary is always taken for drive C.
        /// Either summary is an empty string when its collection failed, while a WMI connection
        /// failure in getCPUInfo propagates out of here.
        /// </summary>
        private static void GetHardwareInfo()
        {
            _PlayDesignerConfigSettings.CPUproperties = getCPUInfo();
            _PlayDesignerConfigSettings.HDDproperties = getHDDInfo("C");
        }
        #endregion

        /// <summary>
        /// Builds a fresh settings object from an XML file under its own folder in local
        /// application data, stores it in the static field and returns it. The folder is created if
        /// missing. Elements read with a bare First() are required: a missing one throws
        /// InvalidOperationException, which the catch at the end rewraps with the file path.
        /// Elements guarded by a Count check are optional and leave that property as the new object
        /// holds it when absent.
        /// </summary>
        public PlayDesignerConfig LoadPlayDesignerConfig()
        {
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string mainApp = "PlayDesigner";
            string slash = "\\";
            // Joined with localAppData, this gives a path made of a folder and a file that share
            // the same name, the file ending in .config.
            string designerAppData = slash + mainApp + slash + mainApp + ".config";
            string settingsFilePath = localAppData + designerAppData;
            string saltKey = PlayDesignerConfig.salt;
            // The static field is replaced before any parsing, so a load that fails partway leaves
            // a partly filled object in place for every other user of the field.
            _PlayDesignerConfigSettings = new PlayDesignerConfig();
            //load configuration file settings
            if (!Directory.Exists(localAppData + slash + mainApp))
            { Directory.CreateDirectory(localAppData + slash + mainApp); }
            // A missing file shows an error message and calls Close on this window.
            if (!File.Exists(settingsFilePath))
            {
                MessageBox.Show("Cannot load PlayDesigner Config file. The application will now close.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
            }
            try
            {
                // XDocument.Load reads the whole file, and malformed XML throws here and is
                // rewrapped below. Every lookup starts from a Settings element under the root, so
                // a file without one fails with a NullReferenceException on the first read.
                XDocument PlayDesignerConfigData = XDocument.Load(settingsFilePath);
                _PlayDesignerConfigSettings.ApplicationVersion = PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("ApplicationVersion").First().Value;
                _PlayDesignerConfigSettings.ApplicationFilenameIT = PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameIT").First().Value;
                _PlayDesignerConfigSettings.ApplicationFilenameInternal = PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameInternal").First().Value;
                string tmp = string.Empty;
                // Optional: the Count check keeps a missing ApplicationFilenameRep element from
                // throwing, and the property is left untouched then. When an element appears more
                // than once, only the first in document order is used, as with every First() call
                // here.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameRep").Count() > 0)
                {
                    tmp = PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameRep").First().Value;
                    _PlayDesignerConfigSettings.ApplicationFilenameRep = tmp;
                }

                #region Settings Override for Pricing Disabled
                //Check for UserType Override
                string tmp2 = string.Empty;
                // The user-type override is optional and stored encrypted. It is decrypted with
                // the class's salt key only when the element exists and its text is non-empty;
                // otherwise the property keeps its initial value.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("UserTypeOverride").Count() > 0)
                    tmp2 = PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("UserTypeOverride").First().Value;
                if (tmp2 != null) if (tmp2 != string.Empty) _PlayDesignerConfigSettings.UserTypeOverride = Crypto.Decrypt(tmp2, saltKey);

                #endregion

                //Check for Launcher Version
                string tmp3 = string.Empty;
                // LauncherVersion and LauncherFilename follow the same optional pattern as
                // ApplicationFilenameRep: they are read when present and left untouched when
                // absent.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("LauncherVersion").Count() > 0)
                {
                    tmp3 = PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("LauncherVersion").First().Value;
                    _PlayDesignerConfigSettings.LauncherVersion = tmp3;
                }

                //Check for LauncherFilename
                string tmp4 = string.Empty;
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("LauncherFilename").Count() > 0)
                {
                    tmp4 = PlayDesignerConfigData.Root.Element("Settings").Descendants("Version").Descendants("LauncherFilename").First().Value;
                    _PlayDesignerConfigSettings.LauncherFilename = tmp4;
                }

                // Shared by every color block below. Each block assigns all four before use, so no
                // value carries over from one block to the next.
                int R, G, B, A;
                // Each server username or password is handled the same way. If the element is
                // absent, the property is left as is. A value containing '=' is taken as encrypted
                // and decrypted with the salt key. If the decrypted text still contains '=', or
                // the stored value had no '=' at all, the property is set to the result of
                // decrypting an empty string instead. The same steps repeat for the update, XML,
                // library, specs and images accounts.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Username").Count() > 0)
                {
                    string tmpa = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Username").First().Value;
                    if (tmpa.Contains("="))
                    {
                        _PlayDesignerConfigSettings.Update_SFTP_Username = Crypto.Decrypt(tmpa, saltKey);
                        if (_PlayDesignerConfigSettings.Update_SFTP_Username.Contains("="))
                            _PlayDesignerConfigSettings.Update_SFTP_Username = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.Update_SFTP_Username = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Password").Count() > 0)
                {
                    string tmpa = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Password").First().Value;
                    if (tmpa.Contains("="))
                    {
                        _PlayDesignerConfigSettings.Update_SFTP_Password = Crypto.Decrypt(tmpa, saltKey);
                        if (_PlayDesignerConfigSettings.Update_SFTP_Password.Contains("="))
                            _PlayDesignerConfigSettings.Update_SFTP_Password = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.Update_SFTP_Password = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Username").Count() > 0)
                {
                    string tmpb = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Username").First().Value;
                    if (tmpb.Contains("="))
                    {
                        _PlayDesignerConfigSettings.XML_SFTP_Username = Crypto.Decrypt(tmpb, saltKey);
                        if (_PlayDesignerConfigSettings.XML_SFTP_Username.Contains("="))
                            _PlayDesignerConfigSettings.XML_SFTP_Username = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.XML_SFTP_Username = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Password").Count() > 0)
                {
                    string tmpb = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Password").First().Value;
                    if (tmpb.Contains("="))
                    {
                        _PlayDesignerConfigSettings.XML_SFTP_Password = Crypto.Decrypt(tmpb, saltKey);
                        if (_PlayDesignerConfigSettings.XML_SFTP_Password.Contains("="))
                            _PlayDesignerConfigSettings.XML_SFTP_Password = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.XML_SFTP_Password = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Username").Count() > 0)
                {
                    string tmpb = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Username").First().Value;
                    if (tmpb.Contains("="))
                    {
                        _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Crypto.Decrypt(tmpb, saltKey);
                        if (_PlayDesignerConfigSettings.LIBRARY_SFTP_Username.Contains("="))
                            _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Password").Count() > 0)
                {
                    string tmpb = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Password").First().Value;
                    if (tmpb.Contains("="))
                    {
                        _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Crypto.Decrypt(tmpb, saltKey);
                        if (_PlayDesignerConfigSettings.LIBRARY_SFTP_Password.Contains("="))
                            _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Username").Count() > 0)
                {
                    string tmpc = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Username").First().Value;
                    if (tmpc.Contains("="))
                    {
                        _PlayDesignerConfigSettings.SPECS_SFTP_Username = Crypto.Decrypt(tmpc, saltKey);
                        if (_PlayDesignerConfigSettings.SPECS_SFTP_Username.Contains("="))
                            _PlayDesignerConfigSettings.SPECS_SFTP_Username = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.SPECS_SFTP_Username = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Password").Count() > 0)
                {
                    string tmpc = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Password").First().Value;
                    if (tmpc.Contains("="))
                    {
                        _PlayDesignerConfigSettings.SPECS_SFTP_Password = Crypto.Decrypt(tmpc, saltKey);
                        if (_PlayDesignerConfigSettings.SPECS_SFTP_Password.Contains("="))
                            _PlayDesignerConfigSettings.SPECS_SFTP_Password = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.SPECS_SFTP_Password = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Username").Count() > 0)
                {
                    string tmpd = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Username").First().Value;
                    if (tmpd.Contains("="))
                    {
                        _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Crypto.Decrypt(tmpd, saltKey);
                        if (_PlayDesignerConfigSettings.IMAGES_SFTP_Username.Contains("="))
                            _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Crypto.Decrypt("", saltKey);
                }
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Password").Count() > 0)
                {
                    string tmpd = PlayDesignerConfigData.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Password").First().Value;
                    if (tmpd.Contains("="))
                    {
                        _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Crypto.Decrypt(tmpd, saltKey);
                        if (_PlayDesignerConfigSettings.IMAGES_SFTP_Password.Contains("="))
                            _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Crypto.Decrypt("", saltKey);
                    }
                    else _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Crypto.Decrypt("", saltKey);
                }
                // Entries read with a bare First(), starting with these web addresses and paths,
                // are required, so a file missing any of them aborts the load at that point.
                _PlayDesignerConfigSettings.DefaultWebsite = PlayDesignerConfigData.Root.Element("Settings").Descendants("WebAddresses").Descendants("DefaultWebsite").First().Value;
                _PlayDesignerConfigSettings.DefaultWebsiteSearch = PlayDesignerConfigData.Root.Element("Settings").Descendants("WebAddresses").Descendants("DefaultWebsiteSearch").First().Value;
                _PlayDesignerConfigSettings.QuavivanServerIP = PlayDesignerConfigData.Root.Element("Settings").Descendants("WebAddresses").Descendants("QuavivanServerIP").First().Value;
                _PlayDesignerConfigSettings.PlayDesignerInstallPath = PlayDesignerConfigData.Root.Element("Settings").Descendants("Paths").Descendants("PlayDesignerInstallPath").First().Value;
                _PlayDesignerConfigSettings.SupportPathReps = PlayDesignerConfigData.Root.Element("Settings").Descendants("Paths").Descendants("SupportPathReps").First().Value;
                _PlayDesignerConfigSettings.LibraryPathReps = PlayDesignerConfigData.Root.Element("Settings").Descendants("Paths").Descendants("LibraryPathReps").First().Value;
                // SearchDirectory is made optional with try/catch rather than a Count check. Any
                // failure in reading it sets it to an empty string.
                try { _PlayDesignerConfigSettings.SearchDirectory = PlayDesignerConfigData.Root.Element("Settings").Descendants("Paths").Descendants("SearchDirectory").First().Value; }
                catch { _PlayDesignerConfigSettings.SearchDirectory = string.Empty; }
                // The four view entries are required text values and are stored as read, without
                // parsing.
                _PlayDesignerConfigSettings.SWView = PlayDesignerConfigData.Root.Element("Settings").Descendants("Views").Descendants("SWView").First().Value;
                _PlayDesignerConfigSettings.SEView = PlayDesignerConfigData.Root.Element("Settings").Descendants("Views").Descendants("SEView").First().Value;
                _PlayDesignerConfigSettings.NWView = PlayDesignerConfigData.Root.Element("Settings").Descendants("Views").Descendants("NWView").First().Value;
                _PlayDesignerConfigSettings.NEView = PlayDesignerConfigData.Root.Element("Settings").Descendants("Views").Descendants("NEView").First().Value;
                _PlayDesignerConfigSettings.CompanyName = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CompanyName").First().Value;
                _PlayDesignerConfigSettings.RepAbbrev = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("RepAbbrev").First().Value;
                _PlayDesignerConfigSettings.LogoImagePath = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("LogoImagePath").First().Value;
                // The contact entries here are optional and default to an empty string when
                // missing. The address lines that follow are required.
                _PlayDesignerConfigSettings.SalesContact = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("SalesContact").Count() > 0 ? PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("SalesContact").First().Value : "";
                _PlayDesignerConfigSettings.PhoneNumber = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("PhoneNumber").Count() > 0 ? PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("PhoneNumber").First().Value : "";
                _PlayDesignerConfigSettings.CellNumber = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CellNumber").Count() > 0 ? PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CellNumber").First().Value : "";
                _PlayDesignerConfigSettings.FaxNumber = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("FaxNumber").Count() > 0 ? PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("FaxNumber").First().Value : "";
                _PlayDesignerConfigSettings.EmailAddress = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("EmailAddress").Count() > 0 ? PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("EmailAddress").First().Value : "";
                _PlayDesignerConfigSettings.AddressLine1 = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressLine1").First().Value;
                _PlayDesignerConfigSettings.AddressLine2 = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressLine2").First().Value;
                _PlayDesignerConfigSettings.AddressCity = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressCity").First().Value;
                _PlayDesignerConfigSettings.AddressState = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressState").First().Value;
                _PlayDesignerConfigSettings.AddresssZip = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddresssZip").First().Value;
                _PlayDesignerConfigSettings.ClientLetterBody = PlayDesignerConfigData.Root.Element("Settings").Descendants("DistributorInfo").Descendants("ClientLetterBody").First().Value;
                // Serial number and username come from a Credentials section as plain text. Unlike
                // the server entries, they are not decrypted.
                _PlayDesignerConfigSettings.PD_SerialNumber = PlayDesignerConfigData.Root.Element("Settings").Descendants("Credentials").Descendants("PD_SerialNumber").First().Value;
                _PlayDesignerConfigSettings.PD_Username = PlayDesignerConfigData.Root.Element("Settings").Descendants("Credentials").Descendants("PD_Username").First().Value;
                // These list defaults must be integer text. Convert.ToInt32 throws FormatException
                // on something like "abc" or an empty element, and OverflowException beyond the
                // int range; either is rewrapped with the file path.
                _PlayDesignerConfigSettings.AgeRangeDefault = Convert.ToInt32(PlayDesignerConfigData.Root.Element("Settings").Descendants("ListDefaults").Descendants("AgeRangeDefault").First().Value);
                _PlayDesignerConfigSettings.MountingTypeDefault = Convert.ToInt32(PlayDesignerConfigData.Root.Element("Settings").Descendants("ListDefaults").Descendants("MountingTypeDefault").First().Value);
                _PlayDesignerConfigSettings.SystemTypeDefault = Convert.ToInt32(PlayDesignerConfigData.Root.Element("Settings").Descendants("ListDefaults").Descendants("SystemTypeDefault").First().Value);
                _PlayDesignerConfigSettings.ProductTypeDefault = Convert.ToInt32(PlayDesignerConfigData.Root.Element("Settings").Descendants("ListDefaults").Descendants("ProductTypeDefault").First().Value);
                // PriceAdjustment is parsed with the current culture's number format, so the
                // decimal separator the file must use depends on the machine's regional settings.
                _PlayDesignerConfigSettings.PriceAdjustment = Convert.ToDouble(PlayDesignerConfigData.Root.Element("Settings").Descendants("Pricing").Descendants("PriceAdjustment").First().Value);
                // Descendants returns a sequence rather than null, so the null test always passes
                // and the Count check is what makes UpdateLibraryTree optional. Convert.ToBoolean
                // accepts "true" or "false" in any letter case.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("UpdateLibraryTree") != null)
                    if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("UpdateLibraryTree").Count() > 0)
                        _PlayDesignerConfigSettings.UpdateLibraryTree = Convert.ToBoolean(PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("UpdateLibraryTree").First().Value);
                //Indicated if new trees should be downloaded.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("RoofHeightOverride").Count() > 0) _PlayDesignerConfigSettings.RoofHeightOverride = Convert.ToInt32(PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("RoofHeightOverride").First().Value);
                // ShowPricing and SystemSave are required booleans. Text other than true or false,
                // in any case, throws FormatException.
                _PlayDesignerConfigSettings.ShowPricing = Convert.ToBoolean(PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("ShowPricing").First().Value);
                _PlayDesignerConfigSettings.SystemSave = Convert.ToBoolean(PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("SystemSave").First().Value);
                // KCDFilename and LastDataUpdate are kept as raw strings; the update value is not
                // parsed as a date here.
                _PlayDesignerConfigSettings.KCDFilename = PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("KCDFilename").First().Value;
                _PlayDesignerConfigSettings.LastDataUpdate = PlayDesignerConfigData.Root.Element("Settings").Descendants("Misc").Descendants("LastDataUpdate").First().Value;

                // The older DesignTabBackground entry is used only when no DesignTab2DBackground
                // exists, and its value then goes into the 2D background. The value is four
                // comma-separated integers. Despite the local names, Color.FromArgb takes alpha
                // first, so the first number becomes alpha and the next three become red, green
                // and blue: "255,10,20,30" gives an opaque color with red 10, green 20 and blue
                // 30. Fewer than four parts throw IndexOutOfRangeException, and numbers outside 0
                // to 255 make FromArgb throw.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTabBackground").Count() > 0 && PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground").Count() == 0)
                {
                    string[] tmpARCO_RGB_Value = PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTabBackground").First().Value.ToString().Split(',');
                    R = Convert.ToInt32(tmpARCO_RGB_Value[0]);
                    G = Convert.ToInt32(tmpARCO_RGB_Value[1]);
                    B = Convert.ToInt32(tmpARCO_RGB_Value[2]);
                    A = Convert.ToInt32(tmpARCO_RGB_Value[3]);
                    _PlayDesignerConfigSettings.DesignTab2DBackground = System.Drawing.Color.FromArgb(R, G, B, A);
                }
                // When present, DesignTab2DBackground is parsed the same way. The legacy block
                // above only runs in its absence, so the two never both assign the 2D color.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground") != null && PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground").Count() > 0)
                {
                    string[] tmpARCO_RGB_Value = PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground").First().Value.ToString().Split(',');
                    R = Convert.ToInt32(tmpARCO_RGB_Value[0]);
                    G = Convert.ToInt32(tmpARCO_RGB_Value[1]);
                    B = Convert.ToInt32(tmpARCO_RGB_Value[2]);
                    A = Convert.ToInt32(tmpARCO_RGB_Value[3]);
                    _PlayDesignerConfigSettings.DesignTab2DBackground = System.Drawing.Color.FromArgb(R, G, B, A);
                }
                // The 3D background has no legacy fallback; when absent, it keeps the new object's
                // value.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTab3DBackground") != null && PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTab3DBackground").Count() > 0)
                {
                    string[] tmpARCO_RGB_Value = PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("DesignTab3DBackground").First().Value.ToString().Split(',');
                    R = Convert.ToInt32(tmpARCO_RGB_Value[0]);
                    G = Convert.ToInt32(tmpARCO_RGB_Value[1]);
                    B = Convert.ToInt32(tmpARCO_RGB_Value[2]);
                    A = Convert.ToInt32(tmpARCO_RGB_Value[3]);
                    _PlayDesignerConfigSettings.DesignTab3DBackground = System.Drawing.Color.FromArgb(R, G, B, A);
                }
                // MainMenuBarColor is optional and parsed with the same alpha-first field order.
                if (PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("MainMenuBarColor").Count() > 0)
                {
                    string[] tmpARGB_Value = PlayDesignerConfigData.Root.Element("Settings").Descendants("UI").Descendants("MainMenuBarColor").First().Value.ToString().Split(',');
                    R = Convert.ToInt32(tmpARGB_Value[0]);
                    G = Convert.ToInt32(tmpARGB_Value[1]);
                    B = Convert.ToInt32(tmpARGB_Value[2]);
                    A = Convert.ToInt32(tmpARGB_Value[3]);
                    _PlayDesignerConfigSettings.MainMenuBarColor = System.Drawing.Color.FromArgb(R, G, B, A);
                }
            }
            catch (Exception ex)
            {
                // Every failure above, from XML loading to number parsing, surfaces as one
                // exception naming the settings path, with the original kept as InnerException.
                // The static field still holds the partly filled object.
                throw new Exception(string.Format("Error reading from {0}", settingsFilePath), ex);
            }
            // Returns the same object just stored in the static field, so the caller and every
            // window share it.
            return _PlayDesignerConfigSettings;
        }

        /// <summary>
        /// Used both when color data fails to load and when this window closes. Process.Kill ends
        /// the current process forcibly rather than through the application's normal shutdown
        /// sequence.
        /// </summary>
        private void KillApp()
        {
            Process.GetCurrentProcess().Kill();
            GC.Collect();
            Application.Current.Shutdown();
        }

        #endregion

        #region Event Handling
        #region Events
        /// <summary>
        /// Closing this window, by whatever route, ends the whole process instead of letting WPF
        /// shut down normally.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            KillApp();
        }
        #endregion
        #endregion

    }
}
