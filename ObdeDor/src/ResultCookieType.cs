/*
 * Defines a two-member enum: String is 0 and CookieCollection is 1.
 */
namespace ObdeDor
{
    public enum ResultCookieType
    {
        String,
        CookieCollection
    }
}
