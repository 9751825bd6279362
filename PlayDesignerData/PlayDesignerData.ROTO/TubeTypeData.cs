namespace PlayDesignerData.ROTO
{
    /// <summary>
    /// A roto tube type of RotoData.TubeTypes: the part number it is sold as.
    /// </summary>
    public class TubeTypeData
    {
        public string DBA_PN { get; set; } = string.Empty;
    }
}
