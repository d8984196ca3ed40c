/*
 * Extension methods that route profile-picture requests to the provider's fbPicture, for an
 * explicit id, for the logged-in user taken from the current access token, or for an FBUser
 * through the provider from the service locator.
 */
using System;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Picture.Requests;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture
{
    public static class PictureExtensions
    {
        public static void GetMyPicture(this Facebook fbProvider, Action<Texture2D> successCallback, Action failureCallback)
        {
            // Requires a logged-in session: the id comes from the SDK's current access token, not
            // from a parameter.
            fbProvider.fbPicture.GetPicture(global::Facebook.Unity.AccessToken.CurrentAccessToken.UserId, successCallback, failureCallback);
        }
        public static void GetPicture(this Facebook fbProvider, string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            fbProvider.fbPicture.GetPicture(facebookId, successCallback, failureCallback);
        }
        public static void GetPicture(this FBUser fbUser, Action<Texture2D> successCallback, Action failureCallback)
        {
            // Looks the provider up through the locator, so the caller needs no Facebook instance.
            GetPicture(ServiceLocator.GetFacebook(), fbUser.Id, successCallback, failureCallback);
        }
    }
}
