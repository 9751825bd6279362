using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// One line of the bill of materials: the part, how many, its price and discount, and the
    /// placed components it stands for.
    /// </summary>
    public class BOMPart
    {
        public string Item { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public string Family { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Obsolete { get; set; } = string.Empty;
        public string Dependents { get; set; } = string.Empty;
        public string PIPBox { get; set; } = string.Empty;

        public int Count { get; set; }
        public string DisplayCount { get; set; } = string.Empty;
        public double Price { get; set; }
        public double Discount { get; set; }
        public double Points { get; set; }
        public bool Insertable { get; set; }

        public List<string> SpecificationLinks { get; set; } = new List<string>();

        public List<Component2D> component2Ds { get; set; } = new List<Component2D>();
    }
}
