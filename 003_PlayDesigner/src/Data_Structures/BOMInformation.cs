using System.Collections.Generic;
using System.Linq;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The printed bill of materials of a project: the heading block, the parts of the tab being
    /// read, the master list of every tab's parts in order, and that list cut into pages.
    /// </summary>
    public class BOMInformation
    {
        #region Heading

        public string ProjectName { get; set; } = string.Empty;
        public string CustomerName { get; set; } = string.Empty;
        public string CustomerAddress { get; set; } = string.Empty;
        public string CustomerCityStateZip { get; set; } = string.Empty;
        public string CustomerPhone { get; set; } = string.Empty;
        public string CurrentDate { get; set; } = string.Empty;
        public string ProposalNumber { get; set; } = string.Empty;
        public string Year { get; set; } = string.Empty;
        public string HeaderVisibility { get; set; } = string.Empty;

        #endregion

        #region Parts

        /// <summary>
        /// The parts of the design tab being read. The caller sets a new list for every tab.
        /// </summary>
        public List<BOMPart> Parts { get; set; } = new List<BOMPart>();

        /// <summary>
        /// Every tab's heading row and parts, in the order they are printed.
        /// </summary>
        public List<BOMPart> MasterPartsList { get; set; } = new List<BOMPart>();

        /// <summary>
        /// MasterPartsList cut into printed pages.
        /// </summary>
        public List<BOMPage> BOMPages { get; set; } = new List<BOMPage>();

        /// <summary>
        /// Adds the part to the tab's list. A part whose item and file are already listed adds
        /// that listed part again, so the page loop turns the repeated references into one row
        /// with a raised count.
        /// </summary>
        public void AddPart(BOMPart part)
        {
            Parts.Add(Parts.FirstOrDefault(p => p.Item == part.Item && p.Filename == part.Filename) ?? part);
        }

        #endregion
    }
}
