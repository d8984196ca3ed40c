/*
 * Asks the Facebook SDK to log in with the given publish permissions as soon as an instance is
 * constructed. Success needs both no error and FB.IsLoggedIn being true afterwards. Any other
 * result goes to the failure callback, including one without an error that leaves the user logged
 * out.
 */
using System;
using Facebook.Unity;

namespace Assets.Scripts.Framework.Services.Facebook.Requests
{
    public class LoginWithPublishPermissions
    {
        private readonly Action _successCallback;
        private readonly Action _failureCallback;

        public LoginWithPublishPermissions(string[] scope, Action success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;

            FB.LogInWithPublishPermissions(scope, AuthCallback);
        }

        // Callback
        private void AuthCallback(ILoginResult result)
        {
            if (result.Error == null && FB.IsLoggedIn)
            {
                _successCallback();
            }
            else
            {
                _failureCallback();
            }
        }
    }
}
