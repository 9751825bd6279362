/*
 * Holds revision-note containers and a loader that lists active prefixes and custom-colored
 * component files from the database. UpdateColorChanges fills the prefix dictionary first and the
 * mesh dictionary second. Each entry is keyed by the first column of its result row, and keys
 * already present are skipped, so calling it again only adds rows it has not seen. New mesh
 * entries start with an empty note dictionary.
 */
using PlayDesignerData.XML;
using SQLAccess;
using SQLTables;
using System.Collections.Generic;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Windows;

namespace LibraryManager.DataStructures
{
    public class RevisionNoteDictionary
    {
        public Dictionary<string, RevisionNote> Notes { get; set; }

        public RevisionNoteDictionary()
        {
            Notes = new Dictionary<string, RevisionNote>();
        }
    }

    public class MeshNotes
    {
        public string FileName { get; set; }
        /// <summary>
        /// Notes for the single file in FileName; this dictionary's string key is separate from the
        /// file-name key of the outer mesh dictionary.
        /// </summary>
        public Dictionary<string, RevisionNote> MeshNotesDictionary { get; set; }

        public MeshNotes()
        {
            MeshNotesDictionary = new Dictionary<string, RevisionNote>();
        }
    }

    public class ColorChangesData
    {
        public Dictionary<string, PrefixNotes> PrefixChangesDictionary { get; set; }
        public Dictionary<string, MeshNotes> MeshChangesDictionary { get; set; }

        public ColorChangesData()
        {
            PrefixChangesDictionary = new Dictionary<string, PrefixNotes>();
            MeshChangesDictionary = new Dictionary<string, MeshNotes>();
        }


        #region Methods

        public void UpdateColorChanges()
        {
            SQLResults results = SQLAccess.SQL.GetData("Prefix", 
                "SELECT * FROM Prefix WHERE Active = TRUE", new List<string> { "Prefix" });
            // If the prefix query fails, the method returns before the mesh query runs, so neither
            // dictionary gains rows in this call.
            if (results.successfulConnection == false) return;
            foreach (string[] resultLine in results.connectionResults)
            {
                if (PrefixChangesDictionary.ContainsKey(resultLine[0])) continue;
                // Column 0 is the prefix and column 1 its name; a row with fewer than two columns
                // throws IndexOutOfRangeException.
                PrefixChangesDictionary.Add(resultLine[0],
                    new PrefixNotes { Prefix = resultLine[0], PrefixName = resultLine[1] });
            }
            results = SQLAccess.SQL.GetData("ComponentCustomColors", 
                "SELECT * FROM ComponentCustomColors WHERE Active = TRUE", new List<string> { "Filename" });
            // If this second query fails, the prefix rows added above are kept.
            if (results.successfulConnection == false) return;
            foreach (string[] resultLine in results.connectionResults)
            {
                if (MeshChangesDictionary.ContainsKey(resultLine[0])) continue;
                // Only the file name is set; the note dictionary comes from the MeshNotes
                // constructor.
                MeshChangesDictionary.Add(resultLine[0],
                    new MeshNotes { FileName = resultLine[0] });
            }
        }

        #endregion
    }
}
