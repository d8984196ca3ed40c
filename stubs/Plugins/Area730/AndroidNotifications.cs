// Stands in for Area730's Android local notifications plug-in: scheduled notifications are kept in
// AndroidNotifications.Scheduled (by id) and printed; cancelling removes them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
    public class Notification
    {
        public int id;
        public string title, body, smallIcon, largeIcon;
        public int defaults;
        public bool alertOnlyOnce, autoCancel;
        public TimeSpan delay;
        public DateTime fireTime;
    }

    public class NotificationBuilder
    {
        private readonly Notification _notification;

        public NotificationBuilder(int id, string title, string body)
        {
            _notification = new Notification { id = id, title = title, body = body };
        }

        public NotificationBuilder setDefaults(int defaults) { _notification.defaults = defaults; return this; }
        public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce) { _notification.alertOnlyOnce = alertOnlyOnce; return this; }
        public NotificationBuilder setAutoCancel(bool autoCancel) { _notification.autoCancel = autoCancel; return this; }
        public NotificationBuilder setDelay(TimeSpan delay) { _notification.delay = delay; return this; }
        public NotificationBuilder setLargeIcon(string icon) { _notification.largeIcon = icon; return this; }
        public NotificationBuilder setSmallIcon(string icon) { _notification.smallIcon = icon; return this; }

        public Notification build()
        {
            return _notification;
        }
    }

    public static class AndroidNotifications
    {
        public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

        /// <summary>
        /// This stub only records and logs the notification, and nothing is shown at fireTime; the
        /// plug-in posts it through Android.
        /// </summary>
        public static void scheduleNotification(Notification notification)
        {
            notification.fireTime = DateTime.Now + notification.delay;
            Scheduled[notification.id] = notification;
            Debug.Log("[Notifications] Scheduled #" + notification.id + " at " + notification.fireTime + ": " + notification.title + " - " + notification.body);
        }

        public static void cancelNotification(int id)
        {
            if (Scheduled.Remove(id))
                Debug.Log("[Notifications] Cancelled #" + id);
        }
    }
}
