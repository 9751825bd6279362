/*
 * Keeps one process-wide PDU instance that extends PlayDesignerUserExt and fills it from another
 * user object. With the private constructor and the static readonly field, the instance created at
 * type initialization is the one exposed through Instance. Clone does not return a copy; it
 * overwrites properties of that shared instance with values from the given user, so code reading
 * PDU.Instance sees the latest user passed in.
 */
using System;

namespace PlayDesigner.Data_Structures
{
    public class PDU : PlayDesignerUserExt
    {
        private static readonly PDU _Instance = new PDU();

        /// <summary>
        /// Private, so code outside PDU cannot create a second instance and must go through
        /// Instance.
        /// </summary>
        private PDU() { }
        public static PDU Instance { get { return _Instance; } }

        static public void Clone(PlayDesignerUserExt user)
        {
            // A null user throws on this first member access, before any property of the instance
            // is changed. Only the properties assigned below are replaced; anything else the
            // instance holds keeps its previous value.
            Instance.BIOS_Caption = user.BIOS_Caption;
            Instance.BIOS_Caption = user.BIOS_Caption;
            Instance.BIOS_Maker = user.BIOS_Maker;
            Instance.BIOS_ID = user.BIOS_ID;
            Instance.SystemMemory = user.SystemMemory;
            Instance.UserClass = user.UserClass;
            Instance.UserLibrary = user.UserLibrary;
            Instance.UserFeatures = user.UserFeatures;
            Instance.UserType = user.UserType;
            Instance.TrueUserType = user.TrueUserType;
            Instance.RegNumber = user.RegNumber;
            Instance.PriceAdjustment = user.PriceAdjustment;
            Instance.Pricing = user.Pricing;
            Instance.Active = user.Active;
            Instance.AX = user.AX;
            Instance.PM = user.PM;
            Instance.KCDDWG = user.KCDDWG;
            Instance.Permissions = user.Permissions;
            Instance.Version = user.Version;
            Instance.BIOS_Serial = user.BIOS_Serial;
            Instance.BIOS_SM = user.BIOS_SM;
            Instance.HDD_ID = user.HDD_ID;
            Instance.HDD_Space = user.HDD_Space;
            Instance.ID = user.ID;
            Instance.Company_Name = user.Company_Name;
            Instance.AccountNum = user.AccountNum;
            Instance.Contact_ID = user.Contact_ID;
            Instance.Company_Abbrev = user.Company_Abbrev;
            Instance.SerialNumber = user.SerialNumber;
            Instance.User_Name = user.User_Name;
            Instance.Email = user.Email;
            Instance.TimeStamp = user.TimeStamp;
            Instance.Cypher = user.Cypher;
            Instance.HardwareID = user.HardwareID;
            Instance.CPU_Name = user.CPU_Name;
            Instance.CPU_Family = user.CPU_Family;
            Instance.CPU_Cores = user.CPU_Cores;
            Instance.CPU_Score = user.CPU_Score;
            Instance.CPU_ID = user.CPU_ID;
            Instance.HDD_Serial = user.HDD_Serial;
            Instance.HDD_Name = user.HDD_Name;
            Instance.Department = user.Department;
            Instance.ActivityTimeStamp = user.ActivityTimeStamp;
        }
    }
}
