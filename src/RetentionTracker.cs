/*
 * Sends day 1, 7 and 30 retention events counted from the first launch. RetentionBehaviour lives
 * across scenes and forwards app start, pause, resume and quit to a RetentionTracker. The tracker
 * stores the install time once and a pause time on each pause or quit. On resume, a stored pause
 * time at least 300 seconds old counts as a new session and triggers the milestone check, and the
 * pause time is then deleted. Each milestone event is sent at most once, guarded by a persisted
 * per-day flag.
 */
using System;
using System.Linq;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Util;
using UnityEngine;

public class RetentionBehaviour : MonoBehaviour {

	private RetentionTracker _retentionTracker;
	private Analytics _analytics;

	public static bool isInitialized { get; private set; }

	void Awake() {
		_retentionTracker = new RetentionTracker(ServiceLocator.GetDB(), GetAdjust());
		DontDestroyOnLoad(gameObject);
		isInitialized = true;
	}

	void Start() {
        // Calling OnResume at start treats a pause time left by the previous run's quit as the end
        // of that session.
        _retentionTracker.OnResume();
	}

    void OnApplicationPause(bool isPaused) {
        if (isPaused) {
            _retentionTracker.OnPause();
        }
        else {
            _retentionTracker.OnResume();
        }
    }

    void OnApplicationQuit() {
        _retentionTracker.OnPause();
    }

	/// <summary>
	/// Returns null when the analytics service is not an AnalyticsProxy or has no Adjust adapter
	/// among its implementations.
	/// </summary>
	Analytics GetAdjust() {
		var analyticsProxy = ServiceLocator.GetAnalytics() as AnalyticsProxy;
		if (analyticsProxy == null) { return null; }
		return analyticsProxy.implementations.FirstOrDefault(a => a is com.brataren.analytics.AdjustAndroidAdapter || a is com.brataren.analytics.AdjustIOSAdapter);
	}
}

public class RetentionTracker {

	private const int SESSION_EXPIRE_DURATION = 300; // In Seconds
	private const string INSTALL_DATE_KEY = "install_date_key";
	private const string PAUSE_DATE_KEY = "pause_date_key";
    
	private readonly DB _persistance;
	private readonly Analytics _analytics;

    public RetentionTracker(DB persistance, Analytics analytics) {
		_persistance = persistance;
		_analytics = analytics;

		if (IsFirstLaunch()) {
			WriteInstallDate(DateTime.UtcNow);
		}
	}

	private static int[] TRACKED_DAYS = new int[] { 1, 7, 30 };

	public void OnPause() {
		Debug.Log("[RETEN] OnPause");
    	WritePauseDate(DateTime.UtcNow);
	}

	public void OnResume() {
		Debug.Log("[RETEN] OnResume");
    	var pauseDate = ReadPauseDate();
    	// Without a stored pause time there is no session gap to measure.
    	if (pauseDate == null) { return; }
		Debug.Log("[RETEN] HasValue");
        DateTime currentDate = DateTime.UtcNow;
        if (HasSecondsPassed((DateTime)pauseDate, currentDate, SESSION_EXPIRE_DURATION)) {
        	TrackRetention();
        }
        DeletePauseDate();
    }

    private void TrackRetention() {
    	DateTime installDate = ReadInstallDate();
    	DateTime now = DateTime.UtcNow;
    	// Several milestones can fire in one resume: resuming 8 days after install with day 1
    	// still unsent sends both the day 1 and day 7 events.
    	foreach (int day in TRACKED_DAYS) {
            if (HasDaysPassed(installDate, now, day) && !HasSentEventForDay(day)) {
            	SendDayRetentionEvent(day);
            	SaveDayEventSentKey(day);
				Debug.Log("[RETEN] DAY " + day + "!!");
            }
    	}
    }

    private bool IsFirstLaunch() {
    	return !_persistance.HasKey(INSTALL_DATE_KEY);
    }

	private DateTime ReadInstallDate() {
		return Json.Deserialize<DateTime>(_persistance.GetString(INSTALL_DATE_KEY, string.Empty));
	}

	private void WriteInstallDate(DateTime date) {
		Debug.Log("[RETEN] " +  Json.Serialize(date));
		_persistance.SetString(INSTALL_DATE_KEY, Json.Serialize(date));
	}

    private bool HasDaysPassed(DateTime fromDate, DateTime toDate, int days) {
    	return HasSecondsPassed(fromDate, toDate, FromDaysToSeconds(days));
    }

    private bool HasSecondsPassed(DateTime fromDate, DateTime toDate, double seconds) {
    	return (toDate - fromDate).TotalSeconds >= seconds;
    }

    private bool HasSentEventForDay(int day) {
        return _persistance.GetBool(GetPersistanceKeyForDay(day), false);
    }

    private string GetPersistanceKeyForDay(int day) {
    	return "retention_day_" + day + "_key";
    }

    private void SendDayRetentionEvent(int day) {
    	// With no analytics adapter nothing is sent, while the caller still stores the sent flag
    	// for the day.
    	_analytics?.TrackEvent(GetEventNameForDay(day));
    }

    private void SaveDayEventSentKey(int day) {
    	_persistance.SetBool(GetPersistanceKeyForDay(day), true);
    }

    private string GetEventNameForDay(int day) {
    	return "Day_" + day + "_Retention";
    }

    private double FromDaysToSeconds(int days) {
        // For 30 days this gives 2,592,000 seconds, well within int range before widening to
        // double.
        return days * 24 * 60 * 60;
    }

	private void DeletePauseDate() {
		_persistance.Remove(PAUSE_DATE_KEY);
	}

	private void WritePauseDate(DateTime pauseDate) {
		_persistance.SetString(PAUSE_DATE_KEY, Json.Serialize(pauseDate));
	}

	private DateTime? ReadPauseDate() {
		if (!_persistance.HasKey(PAUSE_DATE_KEY)) { return null; }
		return Json.Deserialize<DateTime>(_persistance.GetString(PAUSE_DATE_KEY, string.Empty));
	}
}
