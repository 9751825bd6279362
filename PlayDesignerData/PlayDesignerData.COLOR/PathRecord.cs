namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// The support folders a texture image is looked for in: the rep, internal and developer
    /// server paths. Which one is used depends on the user type.
    /// </summary>
    public class PathRecord
    {
        #region Getters / Setters
        public string RepPath { get; set; } = string.Empty;
        public string InternalPath { get; set; } = string.Empty;
        public string DevPath { get; set; } = string.Empty;
        #endregion
    }
}
