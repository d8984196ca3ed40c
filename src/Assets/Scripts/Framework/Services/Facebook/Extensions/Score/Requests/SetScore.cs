/*
 * Posts the player's score to /me/scores on construction and reports the outcome through one of
 * two callbacks: failure at once when the SDK is not initialized, otherwise success or failure by
 * whether the Graph result carries an error.
 */
using System;
using Assets.Scripts.Framework.Services.Facebook.Requests.Error;
using Assets.Scripts.Framework.Util;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score.Requests
{
    class SetScore
    {
        private readonly Action _failureCallback;
        private readonly Action _successCallback;

        public SetScore(long score, Action successCallback, Action failureCallback)
        {
            this._successCallback = successCallback;
            this._failureCallback = failureCallback;

            // When FB is not initialized nothing is sent and the failure callback runs.
            if (FB.IsInitialized)
            {
                // The score goes as its decimal string in the form field "score", so 1500 is sent
                // as "1500".
                FB.API("/me/scores", HttpMethod.POST, this.Callback, new System.Collections.Generic.Dictionary<string, string>() { { "score", score.ToString() } });
            }
            else
            {
                this._failureCallback.Invoke();
            }
        }

        /// <summary>
        /// Any non-null Error counts as failure; the response body is not read.
        /// </summary>
        private void Callback(IGraphResult result)
        {
            if (result.Error == null)
            {
                this._successCallback.Invoke();
            }
            else
            {
                this._failureCallback.Invoke();
            }
        }
    }
}
