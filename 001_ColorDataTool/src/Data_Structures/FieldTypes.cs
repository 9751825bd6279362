/*
 * Text is 0, so a default FieldTypes value is Text.
 */
namespace ColorDataTool.Data_Structures
{
    public enum FieldTypes
    {
        Text,
        Color
    }
}
