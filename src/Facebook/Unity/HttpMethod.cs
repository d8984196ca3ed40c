/*
 * Enumerates three HTTP methods; GET is 0 and thus the default value.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }
}
