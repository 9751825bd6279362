using System.Collections.Generic;

namespace PlayDesigner.UI.XML
{
    /// <summary>
    /// One row of ComponentDataXMLWindow's page: the fields of a ComponentData that the viewer
    /// lists, with Obsolete as a flag and the age ranges as a plain list.
    /// </summary>
    public class ComponentDataXMLType
    {
        #region Properties

        public string Name { get; set; }

        public string PartNumber { get; set; }

        public string FileName { get; set; }

        public string SystemType { get; set; }

        public string Family { get; set; }

        /// <summary>
        /// True when the component's Obsolete text is exactly "Yes".
        /// </summary>
        public bool Obsolete { get; set; }

        public double Weight { get; set; }

        public int ChildCapacity { get; set; }

        public string ZoneStandard { get; set; }

        public string MountingType { get; set; }

        public List<string> AgeRanges { get; set; } = new List<string>();

        #endregion
    }
}
