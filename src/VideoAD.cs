/*
 * Declares a video ad provider with an availability flag, play callbacks, and availability, close
 * and end events.
 */
using System;
using Assets.Scripts.Framework.Services;


public interface VideoAD : Provider
{
    bool isAvailable { get; }
	
	void PlayAD(Action successCallback, Action failCallback);
	
	event EventHandler OnAdAvailabilityChange;
	event EventHandler OnAdClosed;
	event EventHandler OnAdEnd;
}
