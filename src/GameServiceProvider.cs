/*
 * Base for game-service providers built on Unity's Social API. Authentication state comes from
 * Social.localUser, scores go to the leaderboard id given at construction, and achievement data is
 * loaded through Social.Active. Subclasses supply Authenticate, SignOut and ShowAchievements, and
 * may override the lifecycle methods.
 */
using Assets.Scripts.Framework.Services;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public abstract class GameServiceProvider : GameService, Assets.Scripts.Framework.Services.Provider
{
	protected string _leaderboardID { get; private set; }

	public event System.EventHandler OnAuthenticate;

	public GameServiceProvider(string leaderboardID)
	{
		_leaderboardID = leaderboardID;
	}

	/// <summary>
	/// Subclasses call this after a successful sign-in. The null check skips raising the event when
	/// nobody has subscribed.
	/// </summary>
	protected void FireAuthenticateEvent()
	{
		if (OnAuthenticate != null)
		{
			OnAuthenticate(this, EventArgs.Empty);
		}
	}

	public bool isAuthenticated
	{
		get { return Social.localUser.authenticated; }
	}

	/// <summary>
	/// When not signed in, this starts sign-in instead of showing the UI. The leaderboard is not
	/// opened automatically afterwards.
	/// </summary>
	public void ShowLeaderboard()
	{
		if (this.isAuthenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else this.Authenticate();
	}

	/// <summary>
	/// Scores posted while signed out are dropped, not queued.
	/// </summary>
	public void PostScore(long score)
	{
		if (isAuthenticated)
		{
			Social.ReportScore(score, _leaderboardID, (bool succeeded) =>
				{
					Debug.Log("Score submmision completed?: " + succeeded);
				}
			);
		}
	}

	public void LoadReportedAchievements(Action<IAchievement[]> callback)
	{
		// Signed-out callers receive null rather than an empty array.
		if (!this.isAuthenticated)
		{
			callback(null);
			return;
		}

		Social.Active.LoadAchievements((IAchievement[] achievements) =>
		{
			callback(achievements);
		});
	}

	public void LoadAllAchievements(Action<IAchievementDescription[]> callback)
	{
		if (!this.isAuthenticated)
		{
			callback(null);
			return;
		}

		Social.Active.LoadAchievementDescriptions((IAchievementDescription[] achievementDescriptions) =>
		{
			callback(achievementDescriptions);
		});
	}

	public abstract void ShowAchievements();

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}
		

	public abstract void Authenticate();

	public abstract void SignOut();

	public virtual void Destroy()
	{
	}
}
