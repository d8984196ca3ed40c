/*
 * Schedules two Android reminder notifications, one day and seven days ahead, each time the app
 * pauses while notifications are enabled, and cancels them when it resumes. The scheduled times
 * are kept as timestamps so that only reminders still in the future get cancelled. The timestamps
 * and the enabled flag are read at Start and saved on Destroy. The seven-day text includes the
 * current high score.
 */
using System;
using Assets.Scripts.Framework.Util;
using UnityEngine;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.SceneAttach;
using Area730.Notifications;

internal class NotificationProvider : Notification, Assets.Scripts.Framework.Services.Provider
{
	/// <summary>
	/// Distinct ids let each reminder be replaced or cancelled on its own.
	/// </summary>
	private const int           ID_1D_NOTIFICATION = 1;
	private const int           ID_7D_NOTIFICATION = 7;
	private const string        KEY_INITED = "n_initialized";
	private const string        KEY_D1_TIMESTAMP = "n_day1timestamp";
	private const string        KEY_D7_TIMESTAMP = "n_day7timestamp";
	private const string        KEY_ENABLED_SETTING = "notifications_enabled";
	/// <summary>
	/// 1440 minutes is 24 hours, and 10080 is 7 × 1440.
	/// </summary>
	private const double        d1NotificationMinutes = 1440.0;   // 24 hours
	private const double        d7NotificationMinutes = 10080.0;  // 7 days
	
	private bool                _isEnabled;
	private long                day1timestamp;
	private long                day7timestamp;
	
	public bool                 isEnabled
	{
      get { return _isEnabled; }
		set
      {
			// Writes to the database only when the value actually changes.
			if (value != _isEnabled)
			{
				_isEnabled = value;
				ServiceLocator.GetDB().SetBool(KEY_ENABLED_SETTING, _isEnabled, true);
			}
		}
	}
	
	public NotificationProvider()
	{
	}

	public void RegisterNotificationService()
	{
	}

	public void Awake()
	{
	}

	public void Start()
	{
		// Enabled defaults to true. Missing timestamps read as 0, which CancelAll treats as
		// nothing pending.
		_isEnabled = ServiceLocator.GetDB().GetBool(KEY_ENABLED_SETTING, true);
		day1timestamp = ServiceLocator.GetDB().GetLong(KEY_D1_TIMESTAMP, 0);
		day7timestamp = ServiceLocator.GetDB().GetLong(KEY_D7_TIMESTAMP, 0);

		StartService();
	}

	private void StartService()
	{
		// Cancels reminders left over from the last session before starting to listen for pauses.
		this.CancelAll();
				
		SceneAttachment.AddPauseListener(OnPause);
	}

	/// <summary>
	/// Reminders are rescheduled on shutdown so they still fire after the app closes. The
	/// timestamps are then saved and flushed.
	/// </summary>
	public void Destroy()
	{
		SceneAttachment.RemovePauseListener(OnPause);

		CancelAll();
		if (isEnabled)
		{
			SetNotifications();
		}

		ServiceLocator.GetDB().SetLong(KEY_D1_TIMESTAMP, day1timestamp, false);
		ServiceLocator.GetDB().SetLong(KEY_D7_TIMESTAMP, day7timestamp, false);
		ServiceLocator.GetDB().Flush();
	}

	private void SetNotifications()
	{
		SendDayNotifications();
	}

	public void OnPause(bool pauseStatus)
	{
		// Pausing while enabled schedules both reminders. Resuming, or pausing while disabled,
		// cancels any pending ones.
		if (pauseStatus && isEnabled)
		{
			SetNotifications();
		}
		else
		{
			this.CancelAll();
		}
	}

	private void SendDayNotifications()
	{
		Send1dNotification();
		Send7dNotification();
	}

	/// <summary>
	/// Calls to this method are compiled in only when UNITY_IPHONE is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_IPHONE")]
	private void ClearBadge()
	{
	}

	/// <summary>
	/// A timestamp at or before the current time is left as it is, since that reminder has already
	/// fired. A future one is cancelled and reset to 0.
	/// </summary>
	private void CancelAll()
	{
		if (day1timestamp > Util.GetTime())
		{
			Area730.Notifications.AndroidNotifications.cancelNotification(ID_1D_NOTIFICATION);
			day1timestamp = 0;
		}
		if (day7timestamp > Util.GetTime())
		{
			Area730.Notifications.AndroidNotifications.cancelNotification(ID_7D_NOTIFICATION);
			day7timestamp = 0;
		}
	}

	private void Send1dNotification()
	{
		string body = "Merged is waiting for you!";
		DateTime targetTime = DateTime.Now.AddMinutes(d1NotificationMinutes);
		// The target time is stored as a timestamp so that CancelAll can later tell whether it is
		// still pending.
		day1timestamp = Util.GetTimestampFromDateTime(targetTime);

		SendTimedNotification(targetTime, body, ID_1D_NOTIFICATION);
	}

	private void Send7dNotification()
	{
		string body = "Try to beat your score! "+ ServiceLocator.GetHighScore().GetHighScore().ToString();
		DateTime targetTime = DateTime.Now.AddMinutes(d7NotificationMinutes);
		day7timestamp = Util.GetTimestampFromDateTime(targetTime);

		SendTimedNotification(targetTime, body, ID_7D_NOTIFICATION);
	}

	public void SendTimedNotification(DateTime targetTime, string body, int id)
	{
		string title = "Merged!";

		NotificationBuilder builder = new NotificationBuilder(id, title, body);
		// The delay is the target time minus now, which is about 24 hours or 7 days.
		builder.setDefaults(-1)
			.setAlertOnlyOnce(true)
			.setAutoCancel(true)
			.setDelay(targetTime.Subtract(DateTime.Now))
			.setLargeIcon("ic_launcher")
			.setSmallIcon("ic_stat_mergedicon");

		AndroidNotifications.scheduleNotification(builder.build());
	}
}
