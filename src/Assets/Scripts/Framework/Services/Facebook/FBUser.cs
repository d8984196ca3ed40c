/*
 * Holds a Facebook user's name and ID. IsSelf compares the ID with the current access token's
 * user.
 */
using Facebook.Unity;

namespace Assets.Scripts.Framework.Services.Facebook
{
	public class FBUser
    {
		public string Name;
		public string Id;

	    public bool IsSelf()
	    {
	        return Id == AccessToken.CurrentAccessToken.UserId;
	    }
    }
}
