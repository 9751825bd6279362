/*
 * Fixes members at 0 to 3, so an int index casts straight to a member.
 */
namespace ColorDataTool.DataStructures
{
    public enum MaterialPrefixes_Headers
    {
        PrefixName = 0,
        Material = 1,
        Group = 2,
        Prefix = 3
    }
}
