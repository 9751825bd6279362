using System.Collections.Generic;

namespace PlayDesignerData.XML
{
    /// <summary>
    /// The ColorChanges section of RevisionNotes.xml: notes per colour prefix and per component
    /// mesh, each keyed by the prefix or the component's file name.
    /// </summary>
    public class ColorChangesData
    {
        public Dictionary<string, PrefixNotes> PrefixChangesDictionary { get; set; } = new Dictionary<string, PrefixNotes>();
        public Dictionary<string, MeshNotes> MeshChangesDictionary { get; set; } = new Dictionary<string, MeshNotes>();
    }
}
