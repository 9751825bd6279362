namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// Both properties lack initializers, so they are null until assigned.
    /// </summary>
    public class PairColors
    {
        #region Getter/Setters

        public string Core // The core Color Name
        {
            get;
            set;
        }

        public string Face // The Mateerial Face
        {
            get;
            set;
        }

        #endregion
    }
}
