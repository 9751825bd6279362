namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// A structure placed on the site plan: the design's component as it stands there.
    /// </summary>
    public partial class TopViewSiteComponent
    {
        public Component2D Component { get; set; }
    }
}
