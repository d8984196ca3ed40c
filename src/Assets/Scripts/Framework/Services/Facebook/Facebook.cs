/*
 * Declares the Facebook provider: setup through Initialize, login and logout with callbacks,
 * lookups of the current user and friends, and listener registration per FacebookEvent; it also
 * inherits the picture and score properties.
 */
using System;

using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Picture;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;


namespace Assets.Scripts.Framework.Services.Facebook
{
	public enum FacebookEvent
	{
		LOGGED_IN,
		LOGGED_OUT,
		SCORE_UPDATE
	}
	
	public interface Facebook : FacebookPictures, FacebookScores, Provider
	{
		void Initialize();
		/// <summary>
		/// The failure callback receives a bool, unlike Logout's parameterless failure.
		/// </summary>
		void Login(Action success, Action<bool> failure);
		void Logout(Action success, Action failure);
		
		bool IsLoggedIn();
		FBUser GetMe();
		FBUser GetFriend(string id);
		FBUser[] GetFriends();
		
		//event handler mechanism
		void AddListener(FacebookEvent anEvent, Action listener);
		void RemoveListener(FacebookEvent anEvent, Action listener);

        void UpdateFBScore();

		void RefreshFriends();
	}
}
