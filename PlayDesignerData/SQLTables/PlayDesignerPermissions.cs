/*
 * Holds one user's permission flags as integers grouped by area, with no logic of its own. Every
 * flag starts at 0, so a new instance grants no access.
 */
namespace SQLTables
{
    /// <summary>
    /// One row of the user permissions table. Each permission is a number: 0 is no access, 1 is
    /// full access.
    /// </summary>
    public class PlayDesignerPermissions
    {
        /// <summary>
        /// ID and User_ID are separate columns. User_Name starts empty rather than null.
        /// </summary>
        public int ID { get; set; }
        public int User_ID { get; set; }
        public string User_Name { get; set; } = string.Empty;

        #region Purchasing

        /// <summary>
        /// Each flag is an int, so nothing here limits it to 0 or 1, though the class comment names
        /// only those two values.
        /// </summary>
        public int PurchaseManager { get; set; }
        public int ManagePurchaseRequests { get; set; }
        public int ProcessPurchaseRequests { get; set; }
        public int ManagePurchaseParts { get; set; }
        public int ManagePurchasing { get; set; }

        #endregion

        #region Pricing and quotes

        public int ManagePlayDesignerPricing { get; set; }
        public int ManageFreight { get; set; }
        public int QuoteFreight { get; set; }
        public int ManageQuoteItems { get; set; }
        public int ManagePromoCodes { get; set; }
        public int ManageQuoteReminders { get; set; }

        #endregion

        #region Library and data

        /// <summary>
        /// Each flag is read and written on its own; nothing here ties one flag to another.
        /// </summary>
        public int ManageSubAssemblies { get; set; }
        public int ManageSubComponents { get; set; }
        public int ManageSpecLinks { get; set; }
        public int ManageDistributorData { get; set; }
        public int LeadTimes { get; set; }
        public int DesignServices { get; set; }
        public int EditTables { get; set; }
        public int Announcements { get; set; }
        public int PDMAccess { get; set; }

        #endregion

        #region PlayViewer

        public int PlayViewer { get; set; }
        public int PlayViewerUsers { get; set; }
        public int PlayViewerQuoteRequests { get; set; }

        #endregion

        #region Administration

        /// <summary>
        /// These flags, like all the others, stay at 0 (no access) until a row sets them.
        /// </summary>
        public int ManagePermissions { get; set; }
        public int ManagePlayDesignerVersionData { get; set; }
        public int ManagePlayDesignerUsers { get; set; }

        #endregion
    }
}
