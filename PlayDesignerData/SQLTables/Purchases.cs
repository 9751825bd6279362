using System;
using System.Collections.Generic;

namespace SQLTables
{
    /// <summary>
    /// A row of the purchases table: a design sent for purchase, with its customer, project and totals.
    /// </summary>
    public class Purchases
    {
        public string ID { get; set; } = string.Empty;
        public string PDUserName { get; set; } = string.Empty;
        public string PurchaseID { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public string CompanyName { get; set; } = string.Empty;
        public string CompanyAbbrev { get; set; } = string.Empty;
        public string ContactName { get; set; } = string.Empty;
        public string ContactPhone { get; set; } = string.Empty;
        public string ContactFax { get; set; } = string.Empty;
        public string ContactCell { get; set; } = string.Empty;
        public string ContactEmail { get; set; } = string.Empty;
        public string ProjectName { get; set; } = string.Empty;
        public string ProjectNumber { get; set; } = string.Empty;
        public string ProjectStandard { get; set; } = string.Empty;
        public string ProjectType { get; set; } = string.Empty;
        public string CustomerType { get; set; } = string.Empty;
        public string ProjectContract { get; set; } = string.Empty;
        public string ProjectPONum { get; set; } = string.Empty;
        public string ProjectEstShipDate { get; set; } = string.Empty;
        public string ProjectNotes { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string KCDFilename { get; set; } = string.Empty;
        public double LockTotal { get; set; }
        public double DesignTabsTotal { get; set; }
        public double PartsTotal { get; set; }
        public double FreightEstimate { get; set; }
        public double PurchaseTotal { get; set; }
        /// <summary>
        /// The vault revisions of this purchase, when they were loaded with it.
        /// </summary>
        public List<Revisions> RevisionsList { get; set; } = new List<Revisions>();

        /// <summary>
        /// Date read as a date in the current culture, for filtering by a date range; text that is
        /// no date gives DateTime.MinValue.
        /// </summary>
        public DateTime DateTime
        {
            get { return StringHelper.Strings.ConvertStringToDateTime(Date); }
        }
    }
}
