using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The rows of one printed page of the bill of materials.
    /// </summary>
    public class BOMPage
    {
        /// <summary>
        /// Shared by every page: the number of pages of the document last cut into pages.
        /// </summary>
        public static int TotalPages { get; set; }

        public int PageNumber { get; set; }

        public List<BOMPart> Parts { get; set; } = new List<BOMPart>();
    }
}
