/*
 * Holds the structure properties of one design tab as plain settable values, with no logic of its
 * own. Names and types are text, sizes, surfacing depths and price are doubles, and hardware
 * counts are integers. Every string starts empty except MountingType, so a new instance never
 * gives a null text.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;

namespace PlayDesignerData
{
    /// <summary>
    /// The structure properties of a design tab, as saved in the design file (StructureProperties) and
    /// kept up to date while it is edited.
    /// </summary>
    public class KCDFileData
    {
        public string HeaderName { get; set; } = string.Empty;
        public string StructureNumber { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        public string ProductType { get; set; } = string.Empty;
        public string AgeRange { get; set; } = string.Empty;
        /// <summary>
        /// MountingType and ActiveMount are set separately, and nothing here keeps them in step.
        /// Both default to in-ground.
        /// </summary>
        public string MountingType { get; set; } = "In_Ground";
        public ActiveMountEnum ActiveMount { get; set; } = ActiveMountEnum.InGround;
        public string PostMaterial { get; set; } = string.Empty;
        public string DrawnBy { get; set; } = string.Empty;
        public double Price { get; set; }
        public double Capacity { get; set; }
        public double UseZoneWidth { get; set; }
        public double UseZoneLength { get; set; }
        public string SurfacingType { get; set; } = string.Empty;
        public double SurfacingDepth { get; set; }
        public double SurfacingDepthLF { get; set; }
        public double CompressedDepth { get; set; }
        /// <summary>
        /// ColorScheme has no default, so it is null until it is set.
        /// </summary>
        public ColorScheme ColorScheme { get; set; }
        public ADACountsType ADA_Counts { get; set; } = new ADACountsType();
        public int CollarCount { get; set; }
        public int EHW_Count { get; set; }
        public int EHW_Count_Override { get; set; }
        public int DTD_HW2_Count { get; set; }
        public int DTD_HW3_Count { get; set; }
        public int ETE_HW_Count { get; set; }
    }
}
