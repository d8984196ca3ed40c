/*
 * Fetches the app's score list from the Graph API on construction and turns it into a map from
 * user id to score. The callback parses the raw JSON with MiniJSON, reads each record's user.id
 * and score from the data array, and hands the map to the success callback; a Graph error goes to
 * the failure callback instead, with no map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Facebook.Requests.Error;
using Assets.Scripts.Framework.Util;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score.Requests
{
    internal class GetScores
    {
        private readonly Action _failureCallback;
        private readonly Action<Dictionary<string, long>> _successCallback;

        public GetScores(Action<Dictionary<string, long>> successCallback, Action failureCallback)
        {
            this._successCallback = successCallback;
            this._failureCallback = failureCallback;
            // One request for up to 1000 records, each carrying only the score and user fields.
            FB.API(global::Facebook.Unity.FB.AppId + "/scores?fields=score,user&limit=1000", HttpMethod.GET, this.Callback);
        }

        private void Callback(IGraphResult fbResult)
        {
            var friends = new Dictionary<string, long>();

            var hasError = fbResult.Error != null;
            if (!hasError)
            {
                // Example: {"data":[{"score":120,"user":{"id":"7"}}]} becomes a map holding "7"
                // with score 120.
                IDictionary dictionary = (IDictionary) global::Facebook.MiniJSON.Json.Deserialize(fbResult.RawResult);
                IList rawData = (IList) dictionary["data"];
                for (int i = 0; i < rawData.Count; i++)
                {
                    IDictionary record = (IDictionary) rawData[i];
                    IDictionary user = (IDictionary) record["user"];
                    // MiniJSON returns whole numbers as long, hence the cast; Dictionary.Add
                    // throws if a user id appears twice.
                    friends.Add((string) user["id"], (long) record["score"]);
                }

                this._successCallback.Invoke(friends);
                return;
            }

            this._failureCallback.Invoke();
        }
    }
}
