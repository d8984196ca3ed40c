/*
 * Grants a timed score multiplier after a rewarded video and keeps it across restarts by storing
 * it as JSON in the database. ShowVideo starts the ad. When the ad is dismissed, a reward starting
 * now is activated, saved and announced, and the caller's callback runs once. A coroutine driven
 * by unscaled time then checks every interval and raises update events until the reward expires,
 * at which point it clears the reward, deletes it and stops itself. Awake restores a saved reward,
 * and Start either expires it or resumes tracking; pausing with at least 30 minutes left schedules
 * a reminder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Framework.Services.Sound;
using UnityEngine;

public struct RewardedVideoState
{
	/// <summary>
	/// Stored in UTC, since remaining time is measured against DateTime.UtcNow.
	/// </summary>
	public DateTime activationTime;
	public TimeSpan duration;

	public int multiplier;

	[Newtonsoft.Json.JsonConstructor]
	public RewardedVideoState(DateTime activationTime, TimeSpan duration, int multiplier)
	{
		this.activationTime = activationTime;
		this.multiplier = multiplier;
		this.duration = duration;
	}


	[Newtonsoft.Json.JsonIgnore]
	public TimeSpan remainingTime
	{
		get
		{
			DateTime now = DateTime.UtcNow;
			return expirationTime - now;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public DateTime expirationTime 
	{
		get
		{
			return activationTime.Add(duration);
		}
	}

	public bool isExpired
	{
		get
		{
			// A reward counts as expired as soon as its remaining time reaches zero, including
			// rewards restored long after they ended.
			return remainingTime.TotalSeconds <= 0;
		}	
	}
}

public class RewardedVideoManager : Provider
{	
	private const string REWARD_KEY = "reward_key";
	public readonly int duration;
	public readonly int multiplier;

	public RewardedVideoManager(int duration, int multiplier)
	{
		this.duration = duration;
		this.multiplier = multiplier;
	}

	public RewardedVideoState? activeReward { get; private set; }
	public bool isVideoAvailable { get { return ServiceLocator.GetAdvertising().CanShowRewardedVideo(MoPubAdUnits.REWARDED_VID); } }

	public bool hasActiveRerward { get {return activeReward.HasValue; } }

	public delegate void RewardedVideoHandler(RewardedVideoManager manager);
	public event RewardedVideoHandler OnRewardActive;
	public event RewardedVideoHandler OnRewardExpire;
	public event RewardedVideoHandler OnRewardUpdate;

	Coroutine _timeCoroutine;
	Action _showCallback;

	public void ShowVideo(Action callback)
	{
		_showCallback = callback;
		ServiceLocator.GetAdvertising().ShowRewardedVideo(MoPubAdUnits.REWARDED_VID, true);	
	}

	public static void TrackEvent(string type)
	{
		ServiceLocator.GetAnalytics().TrackEvent("mainRewardedVideo", new Dictionary<string, string>(){{"type", type}});
	}

	void ActivateReward(RewardedVideoState reward)
	{
		activeReward = reward;
		PersistReward(reward);

		if (OnRewardActive != null)
		{
			OnRewardActive.Invoke(this);
		}

		// A running loop already watches activeReward, so a second reward only replaces the value
		// and does not start another coroutine.
		if (_timeCoroutine == null)
		{
			StartTimeTracking();
		}
	}

	void StartTimeTracking()
	{	
		// The loop checks about once a minute.
		int updateIntervalSeconds = 60;
		_timeCoroutine = SceneAttachment.AttachCoroutine(UnscaledUpdateLoop(()=>
		{
			if (hasActiveRerward)
			{
				if (activeReward.Value.isExpired) 
				{
					ExpireActiveReward();
					DeletePersistantReward();
				}
				else if (OnRewardUpdate != null) 
				{
					OnRewardUpdate.Invoke(this);
				}
			}
			else 
			{
				// The loop kills its own coroutine once no reward is active. Clearing the field
				// lets ActivateReward start a new one.
				SceneAttachment.KillCoroutine(_timeCoroutine);
				_timeCoroutine = null;
			}
		}, updateIntervalSeconds));
	}

	void ExpireActiveReward()
	{
		activeReward = null;
		if (OnRewardExpire != null) 
		{
			OnRewardExpire.Invoke(this);
		}
	}

	IEnumerator UnscaledUpdateLoop(Action update, int intervalSeconds)
	{
		float timeElapsed = 0;
		while (true)
		{
			// Subtracting instead of zeroing keeps the overshoot: with a 60 second interval, 60.02
			// seconds elapsed runs the update and leaves 0.02. Unscaled time keeps counting when
			// the game's time scale is zero.
			if (timeElapsed > intervalSeconds)
			{
				update();
				timeElapsed -= intervalSeconds;
			}			
			timeElapsed += Time.unscaledDeltaTime;
			yield return null;
		}
	}
	
	void HandleOnVideoEnd (object sender, EventArgs e)
	{
		// duration is read as seconds, so 3600 gives a one-hour reward.
		TimeSpan tsDuration = new TimeSpan(0, 0, duration);
		RewardedVideoState reward = new RewardedVideoState(System.DateTime.UtcNow, tsDuration, multiplier);
		
		ActivateReward(reward);
	}

	void HandleOnVideoClose (object sender, EventArgs e)
	{
		if (_showCallback != null) 
		{
			_showCallback();
			_showCallback = null;
		}
	}

	void HandleOnVideoDismissed (AdEvent adEvent, MoPubAdUnits adUnit)
    {
		// Dismissal both grants the reward and runs the callback passed to ShowVideo.
		HandleOnVideoEnd(null, null);
		HandleOnVideoClose(null, null);
    }

    void OnApplicationPause(bool isPaused)
    {
		if (!hasActiveRerward)
		{
			return;
		}

		if (activeReward.Value.remainingTime.TotalMinutes < 30)
		{
			return;
		}

		if (isPaused && ServiceLocator.GetNotification().isEnabled)
		{
			// The reminder fires 30 minutes before expiry, converted to local time for the
			// notification service.
			ServiceLocator.GetNotification().SendTimedNotification(activeReward.Value.expirationTime.ToLocalTime().Subtract(new TimeSpan(0,30,0)), string.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.X_MINUTES_LEFT_FOR_VIDEO_REWARD), "30"), 1999);
		}
    } 
    public void Awake()
	{
		activeReward = LoadReward();
		ServiceLocator.GetAdvertising().AddListener(AdEvent.REWARDED_DISMISSED, HandleOnVideoDismissed, false);
		SceneAttachment.AddPauseListener(OnApplicationPause);
	}

	public void Start()
	{
		if (hasActiveRerward)
		{
			if (activeReward.Value.isExpired)
			{
				ExpireActiveReward();
				DeletePersistantReward();
			}
			else 
			{
				StartTimeTracking();
			}
		}
	}

	public void Destroy()
	{
		ServiceLocator.GetAdvertising().RemoveListener(AdEvent.REWARDED_DISMISSED, HandleOnVideoDismissed);
		SceneAttachment.RemovePauseListener(OnApplicationPause);
	}

	void PersistReward(RewardedVideoState reward)
	{
		string serialized = Json.Serialize(reward);
		ServiceLocator.GetDB().SetString(REWARD_KEY, serialized, true);
	}
	RewardedVideoState? LoadReward()
	{
		// Returns null when nothing is stored, so hasActiveRerward is false after Awake.
		if (!ServiceLocator.GetDB().HasKey(REWARD_KEY))
		{
			return null;
		}

		string serialized = ServiceLocator.GetDB().GetString(REWARD_KEY, null);
		return Json.Deserialize<RewardedVideoState>(serialized);
	}

	void DeletePersistantReward()
	{
		ServiceLocator.GetDB().Remove(REWARD_KEY);
	}
}
