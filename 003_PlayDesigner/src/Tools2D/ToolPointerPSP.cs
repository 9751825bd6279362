namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// The default tool of the output site plan canvases (OutputSitePlanTab, SitePlan3D): selects
    /// the structure clicked, as ToolPointer does.
    /// </summary>
    public class ToolPointerPSP : ToolPointer
    {
    }
}
