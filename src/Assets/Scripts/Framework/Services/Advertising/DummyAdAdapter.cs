/*
 * Stands in for a real ad network: availability checks report ads as loaded and showable, and
 * show, hide and interstitial prepare calls log and immediately raise the matching events.
 * Listeners are kept per event in two tables, a persistent list and a queue of one-shot callbacks.
 * Start must run before listeners are added or events fired, since it creates both tables. Fired
 * events carry default(T) rather than the unit passed in.
 */
using Assets.Scripts.Framework.Services;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Advertising
{

	public class DummyAdAdapter<T> : Provider, Advertising<T>
		where T : struct
	{

		/// <summary>
		/// Persistent listeners per event; they stay registered and run each time that event fires.
		/// </summary>
		private Dictionary<AdEvent, List<Action<AdEvent, T>>> _listeners;
		/// <summary>
		/// One-shot listeners per event, drained in enqueue order the next time that event fires.
		/// </summary>
		private Dictionary<AdEvent, Queue<Action<AdEvent, T>>> _oneTimeListeners;

		private readonly string _prefix = "[DummyAdAdapter] " ;

		private void Log(IComparable<string> toPrint){
			UnityEngine.Debug.Log (_prefix + toPrint);
		}

		public void Awake()
		{
		}
		public void Start()
		{
			ResetListeners ();
		}

		public void Destroy()
		{
		}

		private void OnAdSettingChange() {
		}

		public void EnableRewardedVideo()
		{
			Log ("Enabling rewarded video!");
		}
			
		public void PrepareRewardedVideo(T adUnitId)
		{
			Log ("Preparing rewarded video!");
		}

		public bool CanShowRewardedVideo(T adUnitId) 
		{
			return true;
		}

		public void ShowRewardedVideo(T adUnitId, bool reloadAfterDismiss = false)
		{
			Log ("Showing rewarded video!");
			// Plays the whole rewarded flow at once (shown, dismissed, then reward received), so
			// listeners for every stage run synchronously inside this call.
			FireListeners (AdEvent.REWARDED_SHOWN,default(T));
			FireListeners (AdEvent.REWARDED_DISMISSED,default(T));
			FireListeners (AdEvent.REWARDED_REWARD_RECEIVED,default(T));
		}

		public bool IsRewardedVideoLoaded(T unitType)
		{
			return true;
		}

		public bool IsRewardedVideoLoading(T unitType)
		{
			return false;
		}


		public void ShowBanner()
		{
			Log ("Showing banner");
			FireListeners (AdEvent.BANNER_SHOWN,default(T));
		}

		public void HideBanner()
		{
			Log ("Hiding banner");
			FireListeners (AdEvent.BANNER_DISMISSED,default(T));
		}

		public bool IsBannerShown() {
			return true;
		}


		public bool CanShowInterstitial(T unitType) {
			return true;
		}

		public void ShowInterstitial(T unitType, bool reloadAfterDismiss = false)
		{
			Log ("Showing interstitial of type: "+unitType);
			// Raises shown and then dismissed at once, passing default(T) instead of unitType.
			FireListeners (AdEvent.INTERSTITIAL_SHOWN,default(T));
			FireListeners (AdEvent.INTERSTITIAL_DISMISSED,default(T));
		}

		public void PrepareInterstitial(T unitType)
		{
			Log ("Preparing interstitial of type: "+unitType);
			FireListeners (AdEvent.INTERSTITIAL_LOADED,default(T));
		}

		public bool IsInterstitialLoaded(T unitType) {
			return true;
		}

		public bool IsInterstitialLoading(T unitType) {
			return false;
		}


		//Event Listeners

		public void ResetListeners() {
			_listeners = new Dictionary<AdEvent, List<Action<AdEvent, T>>>();
			_oneTimeListeners = new Dictionary<AdEvent, Queue<Action<AdEvent, T>>>();

			// Each AdEvent value gets empty containers, so AddListener and FireListeners can index
			// the tables without checking for the key.
			foreach (AdEvent type in Enum.GetValues(typeof(AdEvent))) {
				_listeners[type] = new List<Action<AdEvent, T>>();
				_oneTimeListeners[type] = new Queue<Action<AdEvent, T>>();
			}
		}

		/// <summary>
		/// A singleFire callback goes into the one-shot queue and cannot be withdrawn with
		/// RemoveListener, which only edits the persistent list.
		/// </summary>
		public void AddListener(AdEvent eventType, Action<AdEvent, T> callBack, bool singleFire = false) {
			if (singleFire) {
				_oneTimeListeners[eventType].Enqueue(callBack);
			} else {
				_listeners[eventType].Add(callBack);
			}
		}

		public void RemoveListener(AdEvent eventType, Action<AdEvent, T> callBack) {
			_listeners[eventType].Remove(callBack);
		}

		private void FireListeners(AdEvent eventType, T adUnit) {
			// One-shot callbacks run first and are dequeued as they run, so each fires once; one
			// enqueued for this event during the loop also runs now.
			while (_oneTimeListeners[eventType].Count > 0) {
				_oneTimeListeners[eventType].Dequeue()(eventType,adUnit);
			}

			// Persistent handlers run after the queue is empty, in registration order.
			foreach (var handler in _listeners[eventType]) {
				handler(eventType,adUnit);
			}
		}
	}
}
