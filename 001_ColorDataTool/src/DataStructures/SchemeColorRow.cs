/*
 * Four auto-properties with no initializers, so unlike the classes defaulting to "Unknown" or
 * empty, these start as null and need null checks before use.
 */
namespace ColorDataTool.DataStructures
{
    public class SchemeColorRow
    {
        #region Getters / Setters

        public string MaterialPrefixName
        {
            get;
            set;
        }

        public string MaterialName
        {
            get;
            set;
        }

        public string ColorName
        {
            get;
            set;
        }

        public string PreviousColorName
        {
            get;
            set;
        }
        #endregion
    }
}
