using System;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Links a component to one accessory (e.g. a post cap) placed on it, by the accessory's ID.
    /// </summary>
    public class AccessoryInformation
    {
        public Guid AccessoryID { get; set; }
    }
}
