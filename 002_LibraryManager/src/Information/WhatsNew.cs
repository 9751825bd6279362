/*
 * Builds the release-notes list that the development log joins and reads aloud. Each entry is a
 * version heading, one line break, the notes and a trailing blank line.
 */
using System.Collections.Generic;

namespace LibraryManager.Information
{
    public class WhatsNew
    {       
            /// <summary>
            /// Returns the list itself, not a copy, so callers see and can change the same entries.
            /// </summary>
            public List<string> WhatsNewLog
            {
            get { return _WhatsNewLog; }
            }

        private List<string> _WhatsNewLog = new List<string>();

        private string SingleBreak = string.Format("\n");
        private string DoubleBreak = string.Format("\n\n");

        public WhatsNew()
        {
            string Version_1_0_2_4 = "Version 1.0.2.4:" + SingleBreak +
                        "Updated the XML updater to remove references to the FreightData.dat and CustomData.xml files." + DoubleBreak;
            _WhatsNewLog.Add(Version_1_0_2_4);
        }
    }
}
