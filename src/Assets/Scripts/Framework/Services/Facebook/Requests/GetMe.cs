/*
 * Fetches the logged-in user's own profile from the Graph API and passes its id and name to the
 * success callback as an FBUser. A result with an error calls the failure callback instead. The
 * constructor sends the request immediately.
 */
using System;
using Facebook.MiniJSON;
using Facebook.Unity;
using System.Collections;

namespace Assets.Scripts.Framework.Services.Facebook.Requests
{
    internal class GetMe
    {
        private readonly Action<FBUser> _successCallback;
        private readonly Action _failureCallback;

        public GetMe(Action<FBUser> success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;

            FB.API("/me", HttpMethod.GET, Callback);
        }


        private void Callback(IGraphResult fbResult)
        {
            if (fbResult.Error == null)
            {
                var dict = (IDictionary)Json.Deserialize(fbResult.RawResult);

                var user = new FBUser() {Id = (string) dict["id"], Name = (string) dict["name"]};
                _successCallback(user);
            }
            else
            {
                _failureCallback();
            }
        }
    }
}
