using PlayDesigner.Utilities;
using System;
using System.IO;
using System.Management;

namespace Security
{
    /// <summary>
    /// Reads the machine identity that a registration is matched on: processor, the volume of one
    /// drive and the BIOS, all over WMI.
    /// </summary>
    public class Hardware
    {
        /// <summary>
        /// The identity of this machine as seen from the given drive letter ("C", "C:" or "C:\").
        /// HardwareID is the unique machine code: parts of the processor ID around the volume
        /// serial number.
        /// </summary>
        public static HardwareCredentials GetPlayDesignerCredentials(string drive)
        {
            drive = DriveLetter(drive);

            string cpuID = getCPUID();
            string volumeSerial = getVolumeSerial(drive);

            HardwareCredentials credentials = new HardwareCredentials
            {
                CPUID = cpuID,
                HDD_Serial = volumeSerial,
                HDD_Name = getVolumeName(drive),
                HardwareID = cpuID.Substring(13) + cpuID.Substring(1, 4) + volumeSerial + cpuID.Substring(4, 4)
            };

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SMBIOSBIOSVersion, SerialNumber, Caption, Manufacturer FROM Win32_BIOS"))
            {
                foreach (ManagementObject bios in searcher.Get())
                {
                    credentials.BIOS_SM = Convert.ToString(bios["SMBIOSBIOSVersion"]).Trim();
                    credentials.BIOS_Serial = Convert.ToString(bios["SerialNumber"]).Trim();
                    credentials.BIOS_Caption = Convert.ToString(bios["Caption"]).Trim();
                    credentials.BIOS_Maker = Convert.ToString(bios["Manufacturer"]).Trim();
                    break;
                }
            }

            return credentials;
        }

        /// <summary>
        /// The label of the drive's volume. A volume with no label reads as "HDD", the name that
        /// the registration check never matches on.
        /// </summary>
        public static string getVolumeName(string drive)
        {
            drive = DriveLetter(drive);
            using (ManagementObject disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + drive + @":"""))
            {
                disk.Get();
                string volumeName = Convert.ToString(disk["VolumeName"]).Trim();
                return volumeName != string.Empty ? volumeName : "HDD";
            }
        }

        /// <summary>
        /// The logical processors of every processor in the machine together: the most render
        /// cores a design tab offers.
        /// </summary>
        public static int getLogicalCPUCores()
        {
            int coreCount = 0;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT NumberOfLogicalProcessors FROM Win32_Processor"))
            {
                foreach (ManagementObject processor in searcher.Get())
                {
                    coreCount += Convert.ToInt32(processor["NumberOfLogicalProcessors"]);
                }
            }
            return coreCount;
        }

        #region Private

        /// <summary>
        /// "C", "C:" and "C:\" all give "C". An empty drive takes the first drive that is ready.
        /// </summary>
        private static string DriveLetter(string drive)
        {
            if (string.IsNullOrEmpty(drive))
            {
                foreach (DriveInfo cDrive in DriveInfo.GetDrives())
                {
                    if (cDrive.IsReady)
                    {
                        drive = cDrive.RootDirectory.ToString();
                        break;
                    }
                }
            }
            return drive.TrimEnd('\\').TrimEnd(':');
        }

        private static string getVolumeSerial(string drive)
        {
            using (ManagementObject disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + drive + @":"""))
            {
                disk.Get();
                return disk["VolumeSerialNumber"].ToString();
            }
        }

        /// <summary>
        /// The first processor's ID. A processor that gives none falls back to a fixed ID, as the
        /// other tools of the suite do.
        /// </summary>
        private static string getCPUID()
        {
            string cpuInfo = "";
            try
            {
                ManagementClass mc = new ManagementClass("win32_processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    cpuInfo = mo.Properties["processorID"].Value.ToString();
                    break;
                }
            }
            catch
            {
                cpuInfo = "ZYARFBFF00020XX7";
            }
            return cpuInfo;
        }

        #endregion
    }
}
