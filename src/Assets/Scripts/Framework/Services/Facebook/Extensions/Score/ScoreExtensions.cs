/*
 * Extension methods that give Facebook and FBUser a score API by forwarding to the provider's
 * fbScore object: setting one's own score, reading one user's or one's own score, and listing
 * scored friends. The FBUser overload finds the provider through the service locator and reuses
 * the id-based GetScore.
 */
using System;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score.Requests;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score
{
    public static class ScoreExtensions
    {
        public static void SetScore(this Facebook fbProvider, long score, Action successCallback, Action failureCallback)
        {
            fbProvider.fbScore.SetScore(score, successCallback, failureCallback);
        }

        public static void GetScore(this Facebook fbProvider, string facebookId, Action<long> successCallback, Action failureCallback)
        {
            fbProvider.fbScore.GetScore(facebookId, successCallback, failureCallback);
        }

        public static void GetScoredFriends(this Facebook fbProvider, bool includeSelf, Action<ScoredFBUser[]> successCallback, Action failureCallback)
        {
            // Unlike the other forwards, this one also passes the provider itself on to fbScore.
            fbProvider.fbScore.GetScoredFriends(fbProvider, includeSelf, successCallback, failureCallback);
        }


        public static void GetMyScore(this Facebook fbProvider, Action<long> successCallback, Action failureCallback)
        {
            fbProvider.fbScore.GetMyScore(successCallback, failureCallback);
        }

        public static void GetScore(this FBUser fbUser, Action<long> successCallback, Action failureCallback)
        {
            // The user's Id selects whose score is read.
            GetScore(ServiceLocator.GetFacebook(), fbUser.Id, successCallback, failureCallback);
        }
    }
}
