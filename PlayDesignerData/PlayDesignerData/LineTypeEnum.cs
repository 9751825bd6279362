namespace PlayDesignerData
{
    /// <summary>
    /// How a line of an announcement is shown: as text, as a link, as a button or as an image.
    /// </summary>
    public enum LineTypeEnum
    {
        LIST,
        HYPERLINK,
        BUTTON,
        IMAGE,
    }
}
