/*
 * Fetches the logged-in user's friends from the Graph API endpoint me/friends and passes them to
 * the success callback as FBUser records. The constructor sends the request, so creating an
 * instance performs the call.
 */
using System;
using Facebook.Unity;
using Facebook.MiniJSON;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Facebook.Requests
{
    internal class GetFriends
	{
	    private readonly Action<FBUser[]> _successCallback;
	    private readonly Action _failureCallback;

	    public GetFriends(Action<FBUser[]> success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;

            FB.API("me/friends", HttpMethod.GET, Callback);
		}

        private void Callback(IGraphResult fbResult) {
	        if (fbResult.Error == null)
	        {
                var dict = (IDictionary)Json.Deserialize(fbResult.RawResult);
			    var users = (IList)dict["data"];

                // The array keeps the order of the response, and an empty data list gives an empty
                // array.
                var friends = new FBUser[users.Count];
			    for (var i = 0; i < users.Count; i++)
			    {
			        var userDict = (IDictionary) users[i];
			        friends[i] = new FBUser {Id = (string) userDict["id"], Name = (string) userDict["name"]};
			    }
                _successCallback(friends);
	        }
	        else
	        {
                _failureCallback();
	        }
        }
    }
}
