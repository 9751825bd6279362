using PlayDesignerData;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// This class adds collar count and price storage over DesignTabCounts. Both start at zero and
    /// are stored as given, with no range check.
    /// </summary>
    public class DesignTabCountsExt : DesignTabCounts
    {
        /// <summary>
        /// CollarCountR35
        /// </summary>
        public int CollarCountR35 { get { return _CollarCountR35; } set { _CollarCountR35 = value; } }

        /// <summary>
        /// Playground Advantage Price
        /// </summary>
        public double PlaygroundAdvPrice { get { return _PlaygroundAdvPrice; } set { _PlaygroundAdvPrice = value; } }

        /// <summary>
        /// CollarCountR35
        /// </summary>
        private int _CollarCountR35 = 0;

        /// <summary>
        /// Playground Advantage Price
        /// </summary>
        private double _PlaygroundAdvPrice = 0d;
    }
}
