/*
 * Defines a two-member enum: String is 0 and Byte is 1.
 */
namespace ObdeDor
{
    public enum ResultType
    {
        String,
        Byte
    }
}
