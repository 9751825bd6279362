namespace PlayDesigner.Tools2D
{
    /// <summary>
    /// The "move structure" tool, the counterpart of ToolRotateStructure. It does what that tool
    /// does: it only records where the mouse was pressed; no window makes it the current tool
    /// (they select _tools[0] or _tools[2]).
    /// </summary>
    public class ToolMoveStructure : ToolRotateStructure
    {
    }
}
