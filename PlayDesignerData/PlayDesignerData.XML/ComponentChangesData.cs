using System.Collections.Generic;

namespace PlayDesignerData.XML
{
    /// <summary>
    /// The revision notes of one component in RevisionNotes.xml. The dictionary holds one entry,
    /// keyed by the component's own FileName, whose notes are keyed by revision.
    /// </summary>
    public class ComponentChangesData
    {
        public string FileName { get; set; } = string.Empty;

        public Dictionary<string, Dictionary<string, RevisionNote>> ComponentNotesDictionary { get; set; } = new Dictionary<string, Dictionary<string, RevisionNote>>();
    }
}
