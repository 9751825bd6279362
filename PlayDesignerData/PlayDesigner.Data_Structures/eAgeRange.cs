/*
 * Declares eAgeRange, an enum whose seven members take values 0 through 6 in declaration order.
 */
using System.Runtime.CompilerServices;

namespace PlayDesigner.Data_Structures
{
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
}
