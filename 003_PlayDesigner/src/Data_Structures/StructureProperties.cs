using System.Windows;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The profile of one structure as the design tab, the design properties window and the site
    /// plan pass it around: names, age range, system, product, mounting and post material (all
    /// text, as they are read from a .kcd's StructureProperties element), surfacing, who drew it,
    /// and the site plan's print-area and underlay settings.
    /// </summary>
    public class StructureProperties
    {
        #region Profile
        public string HeaderName { get; set; } = string.Empty;
        public string ModelNumber { get; set; } = string.Empty;
        public string AgeRange { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        /// <summary>
        /// Null when not given: the design tab then takes "Structure".
        /// </summary>
        public string ProductType { get; set; }
        public string MountingType { get; set; } = string.Empty;
        public string PostMaterial { get; set; } = string.Empty;
        public string DrawnBy { get; set; } = string.Empty;
        #endregion

        #region Surfacing
        /// <summary>
        /// Null when not given: the design tab then takes "Rubber Tile".
        /// </summary>
        public string SurfacingType { get; set; }
        public double SurfacingDepth { get; set; }
        public double SurfacingDepthLF { get; set; }
        #endregion

        #region Site plan
        // The print area starts shown and the MOT print area hidden; the site plans opened from a
        // design tab or the main menu turn ShowPrintArea off.
        public bool ShowPrintArea { get; set; } = true;
        public bool ShowMOTPrintArea { get; set; }
        public Thickness UnderlayMargin { get; set; }
        #endregion
    }
}
