/*
 * Holds a purchase's install details as settable text properties that start as empty strings, so
 * unset fields read as "" rather than null. It has the same shape as the delivery row, plus
 * InstallType and without a notes field.
 */
namespace SQLTables
{
    /// <summary>
    /// A row of the purchase install table: where and for whom a purchase is installed.
    /// </summary>
    public class PurchasesInstall
    {
        public string PurchaseID { get; set; } = string.Empty;
        /// <summary>
        /// Plain text, like the delivery row's Date. To compare dates, read it with
        /// StringHelper.Strings.ConvertStringToDateTime, which gives DateTime.MinValue when the
        /// text is no date.
        /// </summary>
        public string Date { get; set; } = string.Empty;
        public string InstallType { get; set; } = string.Empty;
        public string InstallName { get; set; } = string.Empty;
        public string InstallContactName { get; set; } = string.Empty;
        public string InstallContactPhone { get; set; } = string.Empty;
        public string InstallAddress1 { get; set; } = string.Empty;
        public string InstallAddress2 { get; set; } = string.Empty;
        public string InstallCity { get; set; } = string.Empty;
        public string InstallState { get; set; } = string.Empty;
        public string InstallZip { get; set; } = string.Empty;
        public string InstallCountry { get; set; } = string.Empty;
    }
}
