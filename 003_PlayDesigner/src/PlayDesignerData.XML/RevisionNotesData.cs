using System.Collections.Generic;

namespace PlayDesignerData.XML
{
    /// <summary>
    /// RevisionNotes.xml as PlayDesigner reads it: the notes per component, and the colour
    /// changes per prefix and per mesh, with the version of the file they came from.
    /// </summary>
    public class RevisionNotesData
    {
        public Dictionary<string, ComponentChangesData> ComponentChanges { get; set; } = new Dictionary<string, ComponentChangesData>();
        public ColorChangesData ColorChanges { get; set; } = new ColorChangesData();
        public string Version { get; set; } = string.Empty;
    }
}
