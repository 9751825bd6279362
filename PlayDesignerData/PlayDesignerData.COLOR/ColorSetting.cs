namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// One entry of a colour scheme: a colourable item (Name, Material, Group, Prefix copied from
    /// the item of that name when the scheme is read) and the ColorName chosen for it.
    /// </summary>
    public class ColorSetting : ColorableItem
    {
        #region Getters / Setters
        public string ColorName { get; set; } = string.Empty;
        #endregion
    }
}
