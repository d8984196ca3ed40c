/*
 * Asks the Facebook SDK to log in with the given read permissions when an instance is constructed.
 * Success needs no error and FB.IsLoggedIn being true afterwards. An error-free result that leaves
 * the user logged out still counts as failure.
 */
using System;
using Facebook.Unity;

namespace Assets.Scripts.Framework.Services.Facebook.Requests
{
    public class LoginWithReadPermissions
    {
        private readonly Action _failureCallback;
        private readonly Action _successCallback;

        public LoginWithReadPermissions(String[] scope, Action success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;

            FB.LogInWithReadPermissions(scope, AuthCallback);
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
