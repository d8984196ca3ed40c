/*
 * Declares a toggleable notification provider that registers and schedules timed notifications by
 * integer ID.
 */
using System;
using Assets.Scripts.Framework.Services;


public interface Notification : Provider
{
    bool isEnabled { get; set; }

    void RegisterNotificationService();

    void SendTimedNotification(DateTime targetTime, string body, int id);
}
