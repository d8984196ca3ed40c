using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Picture;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using Assets.Scripts.Framework.Services.Facebook.Requests;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook
{
	/// <summary>
	/// The Facebook service over the Facebook SDK. Initialize starts the SDK once; a session that is
	/// already logged in then loads the player and friends like a login does. LOGGED_IN fires only
	/// once the player is known, so listeners may use the access token. Listeners may be added from
	/// construction on.
	/// </summary>
	public class FacebookProvider : Facebook
	{
		private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };
		// Needed to post the player's score (POST /me/scores).
		private const string PUBLISH_PERMISSION = "publish_actions";

		private readonly Dictionary<FacebookEvent, List<Action>> _listeners = new Dictionary<FacebookEvent, List<Action>>();
		private bool _isInitializing;
		private FBUser _me;
		private FBUser[] _friends;

		public PictureImplementation fbPicture { get; set; }
		public ScoreImplementation fbScore { get; set; }

		public FacebookProvider()
		{
			fbPicture = new PictureImplementation();
			fbScore = new ScoreImplementation();
			foreach (FacebookEvent anEvent in Enum.GetValues(typeof(FacebookEvent)))
			{
				_listeners[anEvent] = new List<Action>();
			}
		}

		public void Awake()
		{
		}

		public void Start()
		{
		}

		public void Destroy()
		{
			foreach (List<Action> listeners in _listeners.Values)
			{
				listeners.Clear();
			}
		}

		/// <summary>
		/// Runs on every menu load; only the first call starts the SDK.
		/// </summary>
		public void Initialize()
		{
			if (FB.IsInitialized || _isInitializing)
			{
				return;
			}

			_isInitializing = true;
			FB.Init(OnInitComplete);
		}

		private void OnInitComplete()
		{
			_isInitializing = false;
			FB.ActivateApp();
			if (FB.IsLoggedIn)
			{
				LoadPlayer(() => { }, () => { });
			}
		}

		public void Login(Action success, Action<bool> failure)
		{
			// The bool tells whether the player is still logged in (with read permissions only).
			new LoginWithReadPermissions(READ_PERMISSIONS, () =>
			{
				new Permissions((granted) =>
				{
					if (granted.Contains(PUBLISH_PERMISSION))
					{
						LoadPlayer(success, () => failure(FB.IsLoggedIn));
					}
					else
					{
						new LoginWithPublishPermissions(new[] { PUBLISH_PERMISSION },
							() => LoadPlayer(success, () => failure(FB.IsLoggedIn)),
							() => failure(FB.IsLoggedIn));
					}
				}, () => failure(FB.IsLoggedIn));
			}, () => failure(FB.IsLoggedIn));
		}

		public void Logout(Action success, Action failure)
		{
			FB.LogOut();
			_me = null;
			_friends = null;
			FireEvent(FacebookEvent.LOGGED_OUT);
			success();
		}

		public bool IsLoggedIn()
		{
			return FB.IsLoggedIn;
		}

		public FBUser GetMe()
		{
			return _me;
		}

		public FBUser GetFriend(string id)
		{
			return _friends == null ? null : _friends.FirstOrDefault((friend) => friend.Id == id);
		}

		public FBUser[] GetFriends()
		{
			return _friends;
		}

		public void AddListener(FacebookEvent anEvent, Action listener)
		{
			if (!_listeners[anEvent].Contains(listener))
			{
				_listeners[anEvent].Add(listener);
			}
		}

		public void RemoveListener(FacebookEvent anEvent, Action listener)
		{
			_listeners[anEvent].Remove(listener);
		}

		/// <summary>
		/// Tells listeners the player's score has changed; it posts nothing.
		/// </summary>
		public void UpdateFBScore()
		{
			FireEvent(FacebookEvent.SCORE_UPDATE);
		}

		public void RefreshFriends()
		{
			new GetFriends((friends) => _friends = friends, () => Debug.LogWarning("[Facebook] Could not refresh friends"));
		}

		/// <summary>
		/// Loads the player, then the friends (a failure there leaves the friend list empty), then
		/// fires LOGGED_IN.
		/// </summary>
		private void LoadPlayer(Action success, Action failure)
		{
			new GetMe((me) =>
			{
				_me = me;
				new GetFriends((friends) =>
				{
					_friends = friends;
					OnLoggedIn(success);
				}, () =>
				{
					Debug.LogWarning("[Facebook] Could not load friends");
					OnLoggedIn(success);
				});
			}, failure);
		}

		private void OnLoggedIn(Action success)
		{
			FireEvent(FacebookEvent.LOGGED_IN);
			success();
		}

		private void FireEvent(FacebookEvent anEvent)
		{
			foreach (Action listener in _listeners[anEvent].ToArray())
			{
				listener();
			}
		}
	}
}
