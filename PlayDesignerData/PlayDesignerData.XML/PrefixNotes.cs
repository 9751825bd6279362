using System.Collections.Generic;

namespace PlayDesignerData.XML
{
    public class PrefixNotes
    {
        public string Prefix { get; set; }
        public string PrefixName { get; set; }
        public List<RevisionNote> PrefixNotesList { get; set; }
        /// <summary>
        /// The prefix's notes keyed by the prefix, then by the note's date, as PlayDesigner reads
        /// them.
        /// </summary>
        public Dictionary<string, Dictionary<string, RevisionNote>> PrefixNotesDictionary { get; set; }

        public PrefixNotes()
        {
            PrefixNotesList = new List<RevisionNote>();
            PrefixNotesDictionary = new Dictionary<string, Dictionary<string, RevisionNote>>();
        }
    }
}
