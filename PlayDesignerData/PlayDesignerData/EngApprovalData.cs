using System.Collections.Generic;

namespace PlayDesignerData
{
    /// <summary>
    /// A row of the engineering approvals table: the approval of a custom design and its panel data.
    /// </summary>
    public class EngApprovalData
    {
        public string ID { get; set; } = string.Empty;
        public string DesignNum { get; set; } = string.Empty;
        public string ApprovalNum { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public string Distributor { get; set; } = string.Empty;
        public string ProjectName { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public string PanelSides { get; set; } = string.Empty;
        public string EngNotes { get; set; } = string.Empty;
        /// <summary>
        /// The two sides of the custom panel, in panel order.
        /// </summary>
        public List<CustomData> CustomDataList { get; set; } = new List<CustomData>();
    }
}
