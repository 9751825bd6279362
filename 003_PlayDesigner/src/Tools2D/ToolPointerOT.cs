namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// The default tool of the output tab canvas: selects the component clicked, as ToolPointer
    /// does.
    /// </summary>
    public class ToolPointerOT : ToolPointer
    {
    }
}
