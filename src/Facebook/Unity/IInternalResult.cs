/*
 * Internal IResult variant that also carries a CallbackId string.
 */
namespace Facebook.Unity
{
    using Facebook.MiniJSON;

    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
