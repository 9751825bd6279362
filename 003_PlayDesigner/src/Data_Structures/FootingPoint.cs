using PlayDesigner.UI;
using System;
using System.Windows;
using WPFPoly = System.Windows.Media.PointCollection;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// One footing of a structure, numbered within it, tying a 2D component to its relative and
    /// world positions.
    /// </summary>
    public class FootingPoint : PlayDesignerData.FootingPointType
    {
        /// <summary>
        /// Not assigned here, so it stays Guid.Empty until a caller sets it.
        /// </summary>
        public Guid ID { get; set; }

        public Component2D Structure2D { get; set; }

        /// <summary>
        /// Defaults to 0 until set; nothing here checks that numbers are unique.
        /// </summary>
        public int FootingNum { get; set; }

        /// <summary>
        ///     X, Y coordinate (in world coordinate units) of this footing relative to the center of the parent structure. A
        ///     component has a center in the structure. A structure has a center in the set of structures. A footing has a corner
        ///     in a hexagon. Centered footings are all the same but the parent footing (the odd footing out) varies.
        /// </summary>
        public Point ParentPoint { get; set; }

        /// <summary>
        ///     Point in world coordinate units of this footing in the current XYZPoint line or arc drawing of the structure this
        ///     footing belongs to.
        /// </summary>
        public Point WorldPoint { get; set; }
    }
}
