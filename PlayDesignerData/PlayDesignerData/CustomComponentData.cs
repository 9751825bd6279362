using System.Collections.Generic;

namespace PlayDesignerData
{
    /// <summary>
    /// A custom component: its file, name, number of sides and whether it is open (from the custom
    /// data file) and, for a placed custom panel, the engineering approval number and the custom
    /// text or graphic of its sides.
    /// </summary>
    public class CustomComponentData
    {
        public string Filename { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int Sides { get; set; }
        public bool Open { get; set; }
        public string EngApprovNum { get; set; } = string.Empty;
        /// <summary>
        /// The custom data of the panel's sides, in panel order.
        /// </summary>
        public List<CustomData> CustomDataList { get; set; } = new List<CustomData>();
    }
}
