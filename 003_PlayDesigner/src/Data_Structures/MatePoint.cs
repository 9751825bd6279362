using System;
using System.Windows;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// A point of a component where another component mates to it. Point is in the component's
    /// own coordinates, TranslatedPoint in the design panel's; Vector is the direction the mate
    /// faces. Decks keep the IDs of the fillers above and below the mate.
    /// </summary>
    public class MatePoint
    {
        public enum MatePointLength
        {
            nOne,
            Normal,
            Long
        }

        public Guid ID { get; set; }

        public Point Point { get; set; }

        public Point TranslatedPoint { get; set; }

        public Vector Vector { get; set; }

        public string MateType { get; set; } = string.Empty;

        public int Height { get; set; }

        public MatePointLength Length { get; set; } = MatePointLength.Normal;

        public Guid TopFillerID { get; set; }

        public Guid BottomFillerID { get; set; }

        /// <summary>
        /// The component the mate point belongs to.
        /// </summary>
        public Component2D Parent { get; set; }
    }
}
