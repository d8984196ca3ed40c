/*
 * Lists share dialog modes; AUTOMATIC is value 0 and so the default.
 */
namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
