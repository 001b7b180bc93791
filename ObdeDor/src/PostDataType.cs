/*
 * Defines an enum of three members, implicitly numbered 0 (String) to 2 (FilePath).
 */
namespace ObdeDor
{
    public enum PostDataType
    {
        String,
        Byte,
        FilePath
    }
}
