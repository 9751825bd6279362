/*
 * Names four roles; Rep is 0, so default(UserEnum) means Rep.
 */
namespace ColorDataTool.DataStructures
{
    public enum UserEnum
    {
        Rep,
        Internal,
        Administrator,
        Developer
    }
}
