/*
 * Queries WMI for the machine's total physical memory and returns it as whole gigabytes, or 0 when
 * a ManagementException is caught or no returned value parses as a number.
 */
using System;
using System.Management;

namespace ColorDataTool.DataStructures
{
    public class GetMemory
    {
        public static UInt32 DisplayTotalRam()
        {
            UInt32 myRAM = 0;

            try
            {
                string strQuery = "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem";

                ManagementObjectSearcher objOSDetails = new ManagementObjectSearcher("root\\CIMV2", strQuery);

                ManagementObjectCollection osDetailsCollection = objOSDetails.Get();

                double physMem;

                // Capture just the Physical Memory (RAM)
                foreach (ManagementObject managementObject in osDetailsCollection)
                {
                    // Returns at the first row whose value parses. Dividing by 1,073,741,824 gives
                    // binary gigabytes and Convert.ToUInt32 rounds, so 17,179,869,184 bytes gives
                    // 16 and a quotient of 8.4 gives 8.
                    if (Double.TryParse(Convert.ToString(managementObject["TotalPhysicalMemory"]), out physMem))
                    {
                        // Convert Bytes to GB - 1,024 bytes = 1Kb; 1,0242 or 1,048,576 bytes = 1Mb; 1,0243 or 1,073,741824 bytes = 1Gb
                        myRAM = Convert.ToUInt32(physMem / 1073741824.0);

                        return myRAM;
                    }
                }
            }
            catch (ManagementException e)
            {
                Console.WriteLine(e.Message);
            }

            return myRAM;
        }
    }
}
