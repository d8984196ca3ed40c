/*
 * Declares a generic callback taking one result, constrained to types implementing IResult.
 */
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
