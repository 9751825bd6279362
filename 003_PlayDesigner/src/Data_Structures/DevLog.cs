/*
 * Exposes the development log list through a getter-only property.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures {
    public partial class DevLog {
        
        /// <summary>
        /// Returns the list itself, so callers can still change its entries.
        /// </summary>
        public List<string> DevelopmentLog{get{return _DevelopmentLog;}}
    }
}
