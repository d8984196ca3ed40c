/*
 * Extends IResult with link fields: Url, TargetUrl, Ref, and an Extras dictionary of object
 * values.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }
}
