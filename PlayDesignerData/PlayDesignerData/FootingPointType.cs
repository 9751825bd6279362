using System.Windows;

namespace PlayDesignerData
{
    /// <summary>
    /// One footing of a component: where it is, its type and size, its surface-mount hardware and,
    /// in the footing legends, its letter, quantity and post.
    /// </summary>
    public class FootingPointType
    {
        public Point Point { get; set; }
        public string Filename { get; set; } = string.Empty;
        public string FootingType { get; set; } = string.Empty;
        public string FootingWidth { get; set; } = string.Empty;
        public string FootingLength { get; set; } = string.Empty;
        public string FootingDepth { get; set; } = string.Empty;
        public string FootingAngle { get; set; } = string.Empty;
        public string SupportLength { get; set; } = "0";
        public ActiveMountEnum MountingType { get; set; } = ActiveMountEnum.InGround;
        public string SM_PartNumber { get; set; } = "None";
        public string SM_Description { get; set; } = string.Empty;
        public string SM_Qty { get; set; } = "0";
        public int Qty { get; set; }
        public string Letter { get; set; } = string.Empty;
        public string PostFilename { get; set; } = "N/A";
        public double PostHeight { get; set; }
    }
}
