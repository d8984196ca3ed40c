/*
 * Requests the logged-in user's permission list from the Graph API when an instance is
 * constructed. It passes the permission names to the success callback as a string array. A result
 * with an error calls the failure callback instead.
 */
using System;
using Facebook.MiniJSON;
using Facebook.Unity;
using System.Collections;

namespace Assets.Scripts.Framework.Services.Facebook.Requests
{
    public class Permissions
    {
        private readonly Action _failureCallback;
        private readonly Action<String[]> _successCallback;

        public Permissions(Action<String[]> success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;

            FB.API("/me/permissions", HttpMethod.GET, Callback);
        }

        // Callback
        private void Callback(IGraphResult result)
        {
            if (result.Error == null)
            {
                var perms = ReadPermissions(result);
                _successCallback(perms);
            }
            else
            {
                _failureCallback();
            }
        }

        private string[] ReadPermissions(IGraphResult fbResult)
        {
            // Graph will send a JSON back.
            var dict = (IDictionary)Json.Deserialize(fbResult.RawResult);

            // The list of returned permissions are stored as a list in 'data'
            var perms = (IList) dict["data"];

            // Makes one output slot for each entry in data, in response order. Only each entry's
            // permission field is read, so no other field in an entry changes what is returned.
            var grantedPerms = new String[perms.Count];
            for (int i = 0; i < perms.Count; i++)
            {
                var entry = (IDictionary)perms[i];
                grantedPerms[i] = (string)entry["permission"];
            }

            return grantedPerms;
        }
    }
}
