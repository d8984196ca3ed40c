/*
 * Implements the game-service contract without any backend. Authentication always reads false, the
 * leaderboard and score calls only log, and the achievement loaders return without calling their
 * callback. Subclasses still supply Authenticate, SignOut and ShowAchievements.
 */
using Assets.Scripts.Framework.Services;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public abstract class DummyGameServiceProvider : GameService, Assets.Scripts.Framework.Services.Provider
{
	protected string _leaderboardID { get; private set; }

	/// <summary>
	/// C# lets only this class raise the event, and nothing here raises it, so subscribers are not
	/// notified.
	/// </summary>
	public event System.EventHandler OnAuthenticate;

	public DummyGameServiceProvider(string leaderboardID)
	{
		_leaderboardID = leaderboardID;
	}

	/// <summary>
	/// Only logs. Unlike GameServiceProvider, it does not raise OnAuthenticate.
	/// </summary>
	protected void FireAuthenticateEvent() 
	{
		Debug.Log("[DummyGameServiceProvider] Authenticated");
	}

	public bool isAuthenticated
	{
		get { return false; }
	}

	public void ShowLeaderboard()
	{
		Debug.Log("[DummyGameServiceProvider] Fake showing leaderboard");
	}
		
	public void PostScore(long score)
	{
		Debug.Log("[DummyGameServiceProvider] Fake posting score of: " + score);
	}

	/// <summary>
	/// The callback is not invoked, so callers waiting on it receive no result.
	/// </summary>
	public void LoadReportedAchievements(Action<IAchievement[]> callback)
	{
        
	}

	public void LoadAllAchievements(Action<IAchievementDescription[]> callback)
	{
        
	}

	public abstract void ShowAchievements();

	public void Awake()
	{
	}

	public void Start()
	{
	}
		

	public abstract void Authenticate();

	public abstract void SignOut();

	public void Destroy()
	{
	}
}
