/*
 * Holds one lead-time entry as settable properties: a name, category and manufacturer, the lead
 * time as both text and an integer, and who modified the entry and when.
 */
namespace PlayDesigner.Data_Structures
{
    public class LeadTimes
    {
        private int _ID = -1;
        public int ID { get => _ID; set => _ID = value; }

        private string _Name = string.Empty;
        public string Name { get => _Name; set => _Name = value; }

        private string _Category = string.Empty;
        public string Category { get => _Category; set => _Category = value; }

        /// <summary>
        /// The text LeadTime defaults to "Standard" while LeadTimeValue defaults to 0. They are
        /// separate fields, and setting one doesn't change the other.
        /// </summary>
        private string _LeadTime = "Standard";
        public string LeadTime { get => _LeadTime; set => _LeadTime = value; }

        private int _LeadTimeValue = 0;
        public int LeadTimeValue { get => _LeadTimeValue; set => _LeadTimeValue = value; }

        private string _Manufacturer = string.Empty;
        public string Manufacturer { get => _Manufacturer; set => _Manufacturer = value; }

        /// <summary>
        /// Stored as a string, so nothing here parses or validates the date.
        /// </summary>
        private string _DateModified = string.Empty;
        public string DateModified { get => _DateModified; set => _DateModified = value; }

        private string _ModifiedBy = string.Empty;
        public string ModifiedBy { get => _ModifiedBy; set => _ModifiedBy = value; }

    }
}
