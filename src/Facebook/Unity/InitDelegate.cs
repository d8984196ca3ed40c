/*
 * Declares a parameterless callback with no return value.
 */
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
