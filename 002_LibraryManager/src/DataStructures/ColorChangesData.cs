/*
 * Groups two string-keyed dictionaries, one of PrefixNotes and one of MeshNotes, both created
 * empty so callers can add entries at once.
 */
using System.Collections.Generic;

namespace LibraryManager.DataStructures
{
    public class ColorChangesData
    {
        public Dictionary<string, PrefixNotes> PrefixChangesDictionary { get; set; } = new Dictionary<string, PrefixNotes>();

        public Dictionary<string, MeshNotes> MeshChangesDictionary { get; set; } = new Dictionary<string, MeshNotes>();

    }
}
