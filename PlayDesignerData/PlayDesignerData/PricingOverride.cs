using System;

namespace PlayDesignerData
{
    /// <summary>
    /// A price override of one line of a design tab: the amount added, its percent and cost code,
    /// and, for the override log, when and by whom it was made.
    /// </summary>
    public class PricingOverride
    {
        public string ID { get; set; } = string.Empty;
        public string TimeStamp { get; set; } = string.Empty;
        public DateTime TimeStampDateTime { get; set; }
        public string ProjectName { get; set; } = string.Empty;
        public string HardwareID { get; set; } = string.Empty;
        public string KCDFilename { get; set; } = string.Empty;
        public string DesignTab { get; set; } = string.Empty;
        public int TabIndex { get; set; }
        public string Description { get; set; } = string.Empty;
        public double Override { get; set; }
        public double Percent { get; set; }
        public string CostCode { get; set; } = string.Empty;
        public double CostPercent { get; set; }
    }
}
