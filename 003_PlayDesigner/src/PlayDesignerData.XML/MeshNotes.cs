using System.Collections.Generic;

namespace PlayDesignerData.XML
{
    /// <summary>
    /// The colour notes of one component mesh. The dictionary holds one entry, keyed by the
    /// component's own FileName, whose notes are keyed by revision.
    /// </summary>
    public class MeshNotes
    {
        public string FileName { get; set; } = string.Empty;
        public Dictionary<string, Dictionary<string, RevisionNote>> MeshNotesDictionary { get; set; } = new Dictionary<string, Dictionary<string, RevisionNote>>();
    }
}
