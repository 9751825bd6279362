using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// A sub-assembly read from SQL with the sub-components it is made of; SubComponent_PN_List
    /// holds their AX part numbers so each is listed once.
    /// </summary>
    public class PlayDesignerSubAssemblies
    {
        public int ID { get; set; }
        public int Active { get; set; }

        public string SubAssemblyPN { get; set; } = string.Empty;
        public string AX_SubAssemblyPN { get; set; } = string.Empty;
        public string SubAssemblyName { get; set; } = string.Empty;

        public string SubComponentPN { get; set; } = string.Empty;
        public string PD_SubComponentPN { get; set; } = string.Empty;
        public string AX_SubComponentPN { get; set; } = string.Empty;

        public List<string> SubComponent_PN_List { get; set; } = new List<string>();

        public List<PlayDesignerSubComponents> SubComponentList { get; set; } = new List<PlayDesignerSubComponents>();
    }
}
