using System.Runtime.CompilerServices;

namespace LibraryManager.DataStructures
{
    /// <summary>
    /// Kinds of field value, limited to text and colour.
    /// </summary>
    public enum FieldTypes
    {
        Text,
        Color,
    }
    /// <summary>
    /// Age bands overlap, so one age can fall in several.
    /// </summary>
    public enum eAgeRange
    {
        Age2_5,
        Age5_12,
        Age2_12,
        Age6_23,
        Age9_14,
        Age13plus,
        Age14plus
    }

    /// <summary>
    /// Which kind of file server the tool talks to.
    /// </summary>
    public enum ServerType
    {
        SFTP,
        S3,
    }
}
