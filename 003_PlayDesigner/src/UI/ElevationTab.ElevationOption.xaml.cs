namespace PlayDesigner.UI
{
    public partial class ElevationTab
    {
        /// <summary>
        /// The layouts listed in ElevationsCb, in item order: one elevation, four, two stacked
        /// vertically, or two side by side.
        /// </summary>
        private enum ElevationOption
        {
            Single = 0,
            Quad = 1,
            DualV = 2,
            DualH = 3
        }
    }
}
