/*
 * Holds one user record as a plain property bag, grouping account, hardware and licence columns
 * under regions. It has no logic of its own, so the code that fills or reads it decides what each
 * value means and how it is checked.
 */
namespace SQLTables
{
    /// <summary>
    /// One row of the PlayDesignerUsers table. Every column is read as trimmed text except the ID;
    /// a column never read stays empty.
    /// </summary>
    public class PlayDesignerUser
    {
        #region Account

        /// <summary>
        /// ID is the only property without an initialiser. As an int it starts at zero, while the
        /// text properties start as empty strings rather than null.
        /// </summary>
        public int ID { get; set; }
        public string Company_Name { get; set; } = string.Empty;
        public string Company_Abbrev { get; set; } = string.Empty;
        public string AccountNum { get; set; } = string.Empty;
        public string Contact_ID { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public string User_Name { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Cypher { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;

        #endregion

        #region Hardware registration

        /// <summary>
        /// Hardware values such as core count, disk space and memory are kept as text. Any
        /// arithmetic or comparison on them needs parsing first, and an unread column stays an
        /// empty string, which will not parse as a number.
        /// </summary>
        public string HardwareID { get; set; } = string.Empty;
        public string CPU_ID { get; set; } = string.Empty;
        public string CPU_Name { get; set; } = string.Empty;
        public string CPU_Family { get; set; } = string.Empty;
        public string CPU_Cores { get; set; } = string.Empty;
        public string CPU_Score { get; set; } = string.Empty;
        public string HDD_Serial { get; set; } = string.Empty;
        public string HDD_Name { get; set; } = string.Empty;
        public string HDD_Space { get; set; } = string.Empty;
        public string HDD_ID { get; set; } = string.Empty;
        public string BIOS_SM { get; set; } = string.Empty;
        public string BIOS_Serial { get; set; } = string.Empty;
        public string BIOS_Caption { get; set; } = string.Empty;
        public string BIOS_Maker { get; set; } = string.Empty;
        public string BIOS_ID { get; set; } = string.Empty;
        public string SystemMemory { get; set; } = string.Empty;

        #endregion

        #region Licence

        public string UserClass { get; set; } = string.Empty;
        public string UserLibrary { get; set; } = string.Empty;
        public string UserFeatures { get; set; } = string.Empty;
        /// <summary>
        /// The type the program runs as; TrueUserType is the type the table gives the user.
        /// </summary>
        public string UserType { get; set; } = string.Empty;
        public string TrueUserType { get; set; } = string.Empty;
        public string RegNumber { get; set; } = string.Empty;
        public string PriceAdjustment { get; set; } = string.Empty;
        public string Pricing { get; set; } = string.Empty;
        /// <summary>
        /// Active is text, not a bool, so a check on it compares strings.
        /// </summary>
        public string Active { get; set; } = string.Empty;
        public string AX { get; set; } = string.Empty;
        public string PM { get; set; } = string.Empty;
        /// <summary>
        /// Permissions starts as a new object rather than null, so its members can be read on a
        /// record whose permissions were never loaded.
        /// </summary>
        public PlayDesignerPermissions Permissions { get; set; } = new PlayDesignerPermissions();
        public string Version { get; set; } = string.Empty;
        /// <summary>
        /// Both timestamps are text, so ordering them as strings matches time order only if every
        /// value uses the same fixed-width format.
        /// </summary>
        public string TimeStamp { get; set; } = string.Empty;
        public string ActivityTimeStamp { get; set; } = string.Empty;

        #endregion
    }
}
