/*
 * Holds one revision note, with a constructor that stamps a blank date and turns a one-letter
 * priority into its colour name.
 */
namespace PlayDesignerData.XML
{
    public class RevisionNote
    {
        public string Revision { get; set; }
        public string Date { get; set; }
        public string Priority { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// The note's place in the list it is edited in.
        /// </summary>
        public int Tag { get; set; }

        public RevisionNote()
        {
        }

        public RevisionNote(string version, string date, string priority, string note, bool fromweb = false)
        {
            Revision = version;
            // A date of exactly three spaces means none was given, so the server's short date is
            // used, or this machine's when the server cannot be reached.
            Date = date != "   " ? date : PlayDesignerData.UTILITIES.GET.CurrentDate("server");
            Note = note;
            // "Y" becomes "YELLOW", full names stay as given, and any other value leaves Priority
            // null.
            switch (priority)
            {
                case "R":
                    Priority = "RED";
                    break;
                case "Y":
                    Priority = "YELLOW";
                    break;
                case "B":
                    Priority = "BLUE";
                    break;
                case "RED":
                case "YELLOW":
                case "BLUE":
                    Priority = priority;
                    break;
            }
        }
    }
}
