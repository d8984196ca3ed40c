/*
 * Wraps the MoPub Unity plugin's static calls and events so game code can request, show and query
 * banner, interstitial and rewarded-video ads by a TAdUnitType key instead of raw ad unit id
 * strings. An AdUnitIDStore turns each key into its id string for outgoing calls, and each
 * MoPubManager event handler turns the string back into a key, updates the per-unit loaded and
 * loading flags, then fires the adapter's own AdEvent listeners. Awake must run first, because it
 * creates the collections and subscribes the handlers. Start then reads the ADS_ENABLED setting
 * and sends the preload requests, and Destroy removes the subscriptions. Banner steps go through a
 * command queue that stalls while a newly created banner is loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Advertising
{
    public class MoPubAdapter<TAdUnitType> : Provider, Advertising<TAdUnitType>
        where TAdUnitType : struct
    {
        /// <summary>
        /// Two-way lookup between keys and id strings. Indexing by key gives the string sent to
        /// MoPub, and IDToEnum maps a string from a MoPub event back to its key. The show methods
        /// treat an empty string as a unit that was never defined.
        /// </summary>
        private AdUnitIDStore<TAdUnitType> _adUnitIds;

        /// <summary>
        /// Stays true until Start reads ADS_ENABLED. It gates ShowBanner and interstitial showing,
        /// but the rewarded-video paths never read it.
        /// </summary>
        private bool _adsEnabled = true;

        /// <summary>
        /// True from MoPub.createBanner until DestroyMoPubBanner, so CreateMoPubBanner ignores a
        /// second create while a banner exists.
        /// </summary>
        private bool _bannerExists;
        /// <summary>
        /// Set while a newly created banner is still loading. It pauses the banner command queue
        /// until BannerReady or BannerFailed clears it.
        /// </summary>
        private bool _bannerLock;
        /// <summary>
        /// Pending banner steps, run in order by DequeueBannerOperation. ShowBanner appends create
        /// then show, and HideBanner appends hide then destroy.
        /// </summary>
        private Queue<Action> _bannerCommandQueue;
        /// <summary>
        /// Set by ShowMoPubBanner and cleared by HideMoPubBanner and BannerFailed.
        /// OnAdSettingChange reads it to decide whether to queue a hide.
        /// </summary>
        private bool _bannerVisible;
        private MoPubManager manager;

        /// <summary>
        /// Per-unit flags are filled lazily, and a missing key counts as false, which is why every
        /// reader checks ContainsKey first. Loaded is set by the ready events and cleared on close,
        /// dismiss, expiry or failure. Loading is set when a request goes out and cleared when the
        /// SDK answers with ready or failure.
        /// </summary>
        private Dictionary<TAdUnitType, bool> _interstitialLoaded;
        private Dictionary<TAdUnitType, bool> _rewardedVideoLoaded;
        private Dictionary<TAdUnitType, bool> _interstitialLoading;
        private Dictionary<TAdUnitType, bool> _rewardedVideoLoading;
        /// <summary>
        /// Empty by default, so Start's preload loop does nothing when the constructor received
        /// null.
        /// </summary>
        private TAdUnitType[] _interstitialsToPreload = new TAdUnitType[0];

        private bool _rewardedVideosEnabled;
        private TAdUnitType[] _rewardedVideosToPreload = new TAdUnitType[0];
        /// <summary>
        /// Set once by EnableRewardedVideo. PrepareRewardedVideo, ShowRewardedVideo and
        /// CanShowRewardedVideo all check it first.
        /// </summary>
        public bool RewardedVideosInitialized { get; private set; }

        /// <summary>
        /// One flag per ad kind, not per unit. It holds the reloadAfterDismiss value of the last
        /// Show call and is consumed by the next close or dismiss event of that kind.
        /// </summary>
        private bool _loadRewardedVideoOnDismissed;
        private bool _loadInterstitialOnDismissed;

        /// <summary>
        /// Persistent listeners per AdEvent. The one-shot queues below are drained by
        /// FireListeners. ResetListeners creates an entry for every AdEvent value, so the lookups
        /// here index directly without ContainsKey.
        /// </summary>
        private Dictionary<AdEvent, List<Action<AdEvent, TAdUnitType>>> _listeners;
        private Dictionary<AdEvent, Queue<Action<AdEvent, TAdUnitType>>> _oneTimeListeners;

        /// <summary>
        /// Key of the banner unit that CreateMoPubBanner uses, so it must have a value before
        /// ShowBanner. The banner event handlers pass ActiveBannerType.Value to listeners, and
        /// reading Value on an empty Nullable throws InvalidOperationException.
        /// </summary>
        public Nullable<TAdUnitType> ActiveBannerType { get; set; }

        /// <summary>
        /// Only stores configuration; no SDK calls happen here. Null preload arrays leave the empty
        /// defaults in place.
        /// </summary>
        public MoPubAdapter(Dictionary<AdPlatformType, Dictionary<TAdUnitType, string>> adUnitIds, Nullable<TAdUnitType> bannerType, bool usingRewardedVideo, TAdUnitType[] interstitialsToPreload = null, TAdUnitType[] rewardedVideosToPreload = null)
        {
            _adUnitIds = new AdUnitIDStore<TAdUnitType>(adUnitIds);

            ActiveBannerType = bannerType;

            if (interstitialsToPreload != null)
            {
                _interstitialsToPreload = interstitialsToPreload;
            }

            if (rewardedVideosToPreload != null)
            {
                _rewardedVideosToPreload = rewardedVideosToPreload;
            }

            _rewardedVideosEnabled = usingRewardedVideo;
        }

        public void Awake()
        {
            // The collections are created before subscribing because every MoPubManager handler
            // writes into them.
            _bannerCommandQueue = new Queue<Action>();
            _interstitialLoaded = new Dictionary<TAdUnitType, bool>();
            _rewardedVideoLoaded = new Dictionary<TAdUnitType, bool>();
            _interstitialLoading = new Dictionary<TAdUnitType, bool>();
            _rewardedVideoLoading = new Dictionary<TAdUnitType, bool>();
            
            SubscribeToMoPubListeners();

            // Gives every AdEvent an empty listener list and an empty one-shot queue.
            ResetListeners();

            Debug.Log("[MoPubAdapter] MoPub Adapter awake!");
        }

        public void Start()
        {
            // Reads the current value, then subscribes so that later changes go through
            // OnAdSettingChange.
            _adsEnabled = ServiceLocator.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
            ServiceLocator.GetSettings().AddSettingsListener(SettingsType.ADS_ENABLED, OnAdSettingChange);

            foreach (TAdUnitType interstitialToPreload in _interstitialsToPreload)
            {
                PrepareInterstitial(interstitialToPreload);
            }

            // Rewarded videos need EnableRewardedVideo before any request. Without it,
            // PrepareRewardedVideo reports a failure instead of loading.
            if (_rewardedVideosEnabled)
            {
                EnableRewardedVideo();
                foreach (TAdUnitType rewardedToPreload in _rewardedVideosToPreload)
                {
                    PrepareRewardedVideo(rewardedToPreload);
                }
            }


            Debug.Log("[MoPubAdapter] MoPub Adapter initialized!");
        }

        /// <summary>
        /// Removes each handler that SubscribeToMoPubListeners added. MoPubManager's events are
        /// static, so a handler left attached would keep this adapter reachable and still receiving
        /// events.
        /// </summary>
        public void Destroy()
        {
            ServiceLocator.GetSettings().RemoveSettingsListener(SettingsType.ADS_ENABLED, OnAdSettingChange);
            // banners
            MoPubManager.onAdLoadedEvent -= this.BannerReady;
            MoPubManager.onAdFailedEvent -= this.BannerFailed;
            MoPubManager.onAdCollapsedEvent -= this.BannerCollapsed;

            // interstitials
            MoPubManager.onInterstitialLoadedEvent -= this.InterstitialReady;
            MoPubManager.onInterstitialDismissedEvent -= this.InterstitialDismissed;
            MoPubManager.onInterstitialFailedEvent -= this.InterstitialFailed;
            MoPubManager.onInterstitialShownEvent -= this.InterstitialShown;
            MoPubManager.onInterstitialExpiredEvent -= this.InterstitialExpired;

            // rewarded videos
            MoPubManager.onRewardedVideoFailedToPlayEvent -= this.OnRewardedVideoFailedToPlay;
            MoPubManager.onRewardedVideoFailedEvent -= this.OnRewardedVideoFailed;
            MoPubManager.onRewardedVideoLoadedEvent -= this.OnRewardedVideoReady;
            MoPubManager.onRewardedVideoClosedEvent -= this.OnRewardedVideoClosed;
            MoPubManager.onRewardedVideoShownEvent -= this.OnRewardedVideoShown;
            MoPubManager.onRewardedVideoReceivedRewardEvent -= this.OnRewardedVideoReceivedReward;
            MoPubManager.onRewardedVideoExpiredEvent -= this.OnRewardedExpired;
        }

        /// <summary>
        /// Both turning ads off and turning them on hide a visible banner. Nothing here shows it
        /// again when ads come back on.
        /// </summary>
        private void OnAdSettingChange()
        {
            _adsEnabled = ServiceLocator.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
            if (_bannerVisible)
            {
                HideBanner();
            }
        }

        private void SubscribeToMoPubListeners()
        {
            // banners
            MoPubManager.onAdLoadedEvent += this.BannerReady;
            MoPubManager.onAdFailedEvent += this.BannerFailed;
            MoPubManager.onAdCollapsedEvent += this.BannerCollapsed;

            // interstitials
            MoPubManager.onInterstitialLoadedEvent += this.InterstitialReady;
            MoPubManager.onInterstitialDismissedEvent += this.InterstitialDismissed;
            MoPubManager.onInterstitialFailedEvent += this.InterstitialFailed;
            MoPubManager.onInterstitialShownEvent += this.InterstitialShown;
            MoPubManager.onInterstitialExpiredEvent += this.InterstitialExpired;

            // rewarded videos
            MoPubManager.onRewardedVideoFailedToPlayEvent += this.OnRewardedVideoFailedToPlay;
            MoPubManager.onRewardedVideoFailedEvent += this.OnRewardedVideoFailed;
            MoPubManager.onRewardedVideoLoadedEvent += this.OnRewardedVideoReady;
            MoPubManager.onRewardedVideoClosedEvent += this.OnRewardedVideoClosed;
            MoPubManager.onRewardedVideoShownEvent += this.OnRewardedVideoShown;

            MoPubManager.onRewardedVideoReceivedRewardEvent += this.OnRewardedVideoReceivedReward;
            MoPubManager.onRewardedVideoExpiredEvent += this.OnRewardedExpired;
        }

        /// <summary>
        /// Asks the Android MoPub SDK directly through JNI whether a rewarded video is ready for
        /// this id. Each call creates a new AndroidJavaClass and disposes of it.
        /// </summary>
        public bool hasAdAvailableForAdUnitID(string adUnitID)
        {
            using (AndroidJavaClass mopubClass = new AndroidJavaClass("com.mopub.common.MoPub"))
            {
                return mopubClass.CallStatic<bool>("hasRewardedVideo", new object[]
                {
                    adUnitID
                });
            }
        }

        /// <summary>
        /// Initialises the SDK's rewarded-video support at most once per adapter. A repeated call
        /// only logs a warning.
        /// </summary>
        public void EnableRewardedVideo()
        {
            if (!RewardedVideosInitialized)
            {
                Debug.Log("[MoPubAdapter] Rewarded videos enabled!");
                MoPub.initializeRewardedVideo();
                RewardedVideosInitialized = true;
            }
            else
            {
                Debug.LogWarning("[MoPubAdapter] Rewarded videos already enabled!");
            }
        }

        /// <summary>
        /// Keeps at most one outstanding request per unit. The loading flag is set when the request
        /// goes out and cleared by the ready, failed or failed-to-play handlers, so a second call
        /// in between only logs a warning.
        /// </summary>
        public void PrepareRewardedVideo(TAdUnitType adUnitId)
        {
            if (!RewardedVideosInitialized)
            {
                Debug.LogError("[MoPubAdapter] Can't perform rewarded operations when rewarded videos aren't initialized!");
                // Before initialisation, the request becomes a REWARDED_FAILED event through the
                // normal failure handler, which also resets both flags for the unit.
                OnRewardedVideoFailed(_adUnitIds[adUnitId]);
                return;
            }

            // On the first request for a unit, this seeds the flag so that the check below can
            // index directly.
            if (!_rewardedVideoLoading.ContainsKey(adUnitId))
            {
                _rewardedVideoLoading[adUnitId] = false;
            }

            if (!_rewardedVideoLoading[adUnitId])
            {
                Debug.Log("[MoPubAdapter] Preparing rewarded video: '" + adUnitId + "'!");
                MoPub.requestRewardedVideo(_adUnitIds[adUnitId], null);
                _rewardedVideoLoading[adUnitId] = true;
                // track ad was requested
                AdUtility.TrackAdEvent("request", adUnitId.ToString());
            }
            else
            {
                Debug.LogWarning("[MoPubAdapter] Already loading rewarded video for ad unit: " + adUnitId + "! Skipping prepare request...");
            }
           
        }

        public bool CanShowRewardedVideo(TAdUnitType adUnitId)
        {
            // The local conditions come first, and && short-circuits, so the JNI query in
            // hasAdAvailableForAdUnitID runs only for a unit that this adapter already marks as
            // loaded.
            return
                RewardedVideosInitialized &&
                _adUnitIds[adUnitId] != String.Empty &&
                _rewardedVideoLoaded.ContainsKey(adUnitId) && 
                _rewardedVideoLoaded[adUnitId] && 
                hasAdAvailableForAdUnitID(_adUnitIds[adUnitId]);
        }

        /// <summary>
        /// Showing an unloaded unit shows nothing. It starts a load instead, so the caller must
        /// wait for REWARDED_LOADED and call again.
        /// </summary>
        public void ShowRewardedVideo(TAdUnitType adUnitId, bool reloadAfterDismiss = false)
        {
            if (!RewardedVideosInitialized)
            {
                Debug.LogError("[MoPubAdapter] Can't perform rewarded operations when rewarded videos aren't initialized!");
                OnRewardedVideoFailed(_adUnitIds[adUnitId]);
                return;
            }

            if (_adUnitIds[adUnitId] == String.Empty)
            {
                Debug.LogError("[MoPubAdapter] Can't show an empty ad unit! " +
                               "Something went wrong or you never defined a unit for " + adUnitId);
                return;
            }

            if (_rewardedVideoLoaded.ContainsKey(adUnitId) && _rewardedVideoLoaded[adUnitId])
            {
                Debug.Log("[MoPubAdapter] Showing rewarded video: '" + adUnitId + "'!");
                MoPub.showRewardedVideo(_adUnitIds[adUnitId]);
                // Stored only when a show is actually issued. OnRewardedVideoClosed reads it and
                // then resets it.
                _loadRewardedVideoOnDismissed = reloadAfterDismiss;
            }
            else if (!_rewardedVideoLoaded.ContainsKey(adUnitId) || !_rewardedVideoLoaded[adUnitId])
            {
                Debug.Log("[MoPubAdapter] Can't show rewarded of type " + adUnitId +
                          " as it hasn't been loaded yet, retrying the load...");
                PrepareRewardedVideo(adUnitId);
            }
        }

        public bool IsRewardedVideoLoaded(TAdUnitType unitType)
        {
            return _rewardedVideoLoaded.ContainsKey(unitType) && _rewardedVideoLoaded[unitType];
        }

        public bool IsRewardedVideoLoading(TAdUnitType unitType)
        {
            return _rewardedVideoLoading.ContainsKey(unitType) && _rewardedVideoLoading[unitType];
        }

        private void OnRewardedVideoReady(string unitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(unitId);
            // track successful request
            AdUtility.TrackAdEvent("success", adUnit.ToString());

            Debug.Log("[MoPubAdapter] Rewarded video for unit id: '" + adUnit + "' loaded and ready!");

            // The flags are updated before listeners run, so a REWARDED_LOADED listener that calls
            // IsRewardedVideoLoaded or ShowRewardedVideo sees the unit as ready.
            _rewardedVideoLoaded[adUnit] = true;
            _rewardedVideoLoading[adUnit] = false;

            FireListeners(AdEvent.REWARDED_LOADED, adUnit);
        }

        private void OnRewardedVideoFailedToPlay(string unitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(unitId);
            AdUtility.TrackAdEvent("failedToPlay", adUnit.ToString());

            Debug.LogError("[MoPubAdapter] Rewarded video for unit id: '" + adUnit + "' failed to play!");

            _rewardedVideoLoaded[adUnit] = false;
            _rewardedVideoLoading[adUnit] = false;

            FireListeners(AdEvent.REWARDED_FAILED_TO_PLAY, adUnit);
        }

        private void OnRewardedVideoFailed(string unitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(unitId);
            Debug.LogError("[MoPubAdapter] Rewarded video for unit id: '" + adUnit + "' failed!");

            _rewardedVideoLoaded[adUnit] = false;
            _rewardedVideoLoading[adUnit] = false;

            FireListeners(AdEvent.REWARDED_FAILED, adUnit);
        }

        /// <summary>
        /// Only notifies listeners. Loaded state is left to the close handler.
        /// </summary>
        private void OnRewardedVideoReceivedReward(MoPubManager.RewardedVideoData data)
        {
            Debug.Log("[MoPubAdapter] Rewarded video for unit id: '" + _adUnitIds.IDToEnum(data.adUnitId) + "' returned a reward!");

            FireListeners(AdEvent.REWARDED_REWARD_RECEIVED, _adUnitIds.IDToEnum(data.adUnitId));
        }

        private void OnRewardedVideoClosed(string unitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(unitId);
            Debug.Log("[MoPubAdapter] Rewarded video for unit id: '" + adUnit + "' closed!");

            // A shown video drops back to not loaded. The loading flag was already cleared by the
            // ready handler, so PrepareRewardedVideo below is not skipped.
            _rewardedVideoLoaded[adUnit] = false;

            FireListeners(AdEvent.REWARDED_DISMISSED, adUnit);

            // The reload request is sent after the REWARDED_DISMISSED listeners have run, so those
            // listeners still see IsRewardedVideoLoading as false.
            if (_loadRewardedVideoOnDismissed)
            {
                PrepareRewardedVideo(adUnit);
                _loadRewardedVideoOnDismissed = false;
            }
        }

        private void OnRewardedVideoShown(string unitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(unitId);
            // track the impression
            AdUtility.TrackAdEvent("impression", adUnit.ToString());

            FireListeners(AdEvent.REWARDED_SHOWN, adUnit);
        }

        private void OnRewardedExpired(string adUnitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(adUnitId);
            AdUtility.TrackAdEvent("expire", adUnit.ToString());

            Debug.Log("[MoPubAdapter] Rewarded of type: " + adUnit + " expired!");
            _rewardedVideoLoaded[adUnit] = false;

            // Expiry always requests a new load, whatever the reload flag says.
            PrepareRewardedVideo(adUnit);

            FireListeners(AdEvent.REWARDED_EXPIRED, _adUnitIds.IDToEnum(adUnitId));
        }

        /// <summary>
        /// Create runs first and sets the lock, so the queued show waits until BannerReady (or is
        /// dropped by BannerFailed).
        /// </summary>
        public void ShowBanner()
        {
            // When ads are disabled, nothing is queued at all.
            if (_adsEnabled)
            {
                _bannerCommandQueue.Enqueue(CreateMoPubBanner);
                _bannerCommandQueue.Enqueue(ShowMoPubBanner);
                DequeueBannerOperation();
            }
        }

        /// <summary>
        /// Not gated by _adsEnabled. If this is called while a new banner is still loading, hide
        /// and destroy queue behind the pending show and run right after it once BannerReady clears
        /// the lock.
        /// </summary>
        public void HideBanner()
        {
            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            _bannerCommandQueue.Enqueue(DestroyMoPubBanner);
            DequeueBannerOperation();
        }

        public bool IsBannerShown()
        {
            return _bannerVisible;
        }

        /// <summary>
        /// Runs commands until the queue is empty or one of them sets the lock. BannerReady and
        /// BannerFailed restart the draining.
        /// </summary>
        private void DequeueBannerOperation()
        {
            // The null check covers calls made before Awake has created the queue.
            if (
                _bannerCommandQueue != null && 
                _bannerCommandQueue.Count > 0 && 
                !_bannerLock
                )
            {
                _bannerCommandQueue.Dequeue().Invoke();
                DequeueBannerOperation();
            }
        }
        
        private void CreateMoPubBanner()
        {
            // Without a banner type it logs and returns without setting the lock, so the queue
            // keeps draining into the next command.
            if (!ActiveBannerType.HasValue)
            {
                Debug.LogError("[MoPubAdapter] Trying to display a banner without setting the banner type! " +
                  "Please set MoPubAdapter.ActiveBannerType to the banner unit ID you wish to use!");
                return;
            }

            // An existing banner is reused and no lock is set, so a queued show runs straight
            // away.
            if (!_bannerExists)
            {
                MoPub.createBanner(_adUnitIds[ActiveBannerType.Value], MoPubAdPosition.TopCenter);
                _bannerExists = true;
                _bannerLock = true;
                // track ad was requested
                AdUtility.TrackAdEvent("request", MoPubAdUnits.BANNER.ToString());
            }
            else
            {
                Debug.LogWarning("[MoPubAdapter] Warning: Trying to create a banner when one already exists! " +
                                 "Ignoring request...");
            }
        }

        /// <summary>
        /// Clearing _bannerExists makes the next ShowBanner create a fresh banner. Visibility is
        /// left to HideMoPubBanner, which HideBanner queues first.
        /// </summary>
        private void DestroyMoPubBanner()
        {
            MoPub.destroyBanner();
            _bannerExists = false;
        }

        private void ShowMoPubBanner()
        {
            // track the impression
            AdUtility.TrackAdEvent("impression", MoPubAdUnits.BANNER.ToString());
            MoPub.showBanner(true);
            _bannerVisible = true;
        }

        private void HideMoPubBanner()
        {
            MoPub.showBanner(false);
            _bannerVisible = false;
        }

        private void BannerReady(float bannerHeight)
        { 
            
            // track successful request
            AdUtility.TrackAdEvent("success", MoPubAdUnits.BANNER.ToString());
            // In the ShowBanner case, clearing the lock and draining runs the queued
            // ShowMoPubBanner before BANNER_SHOWN fires, so listeners already see IsBannerShown as
            // true.
            _bannerLock = false;
            DequeueBannerOperation();
            FireListeners(AdEvent.BANNER_SHOWN, ActiveBannerType.Value);
        }
        
        private void BannerFailed()
        {
            Debug.Log("[MoPubAdapter] Banner failed to load!");
            // A new banner that fails is destroyed with its pending show, and the queue moves on.
            if (_bannerLock)
            {
                _bannerLock = false;
                // While the lock is set nothing else dequeues, so the head is the ShowMoPubBanner
                // queued by the same ShowBanner call. Dropping it keeps a failed banner from being
                // shown.
                _bannerCommandQueue.Dequeue();
                DestroyMoPubBanner();
                DequeueBannerOperation();
            }
            // When no load is pending, the queue is left alone, but the banner is still marked
            // hidden and BANNER_FAILED still fires.
            _bannerVisible = false;
            FireListeners(AdEvent.BANNER_FAILED, ActiveBannerType.Value);
        }

        private void BannerCollapsed()
        {
            FireListeners(AdEvent.BANNER_DISMISSED, ActiveBannerType.Value);
        }

        /// <summary>
        /// Uses the same conditions ShowInterstitial uses to decide whether to show, so true means
        /// a ShowInterstitial call would reach the SDK.
        /// </summary>
        public bool CanShowInterstitial(TAdUnitType unitType)
        {
            return
                _adUnitIds[unitType] != String.Empty &&
                _adsEnabled &&
                _interstitialLoaded.ContainsKey(unitType) &&
                _interstitialLoaded[unitType];
        }

        /// <summary>
        /// When ads are disabled and the unit is loaded, neither branch runs and the call does
        /// nothing. When the unit is not loaded, a load starts whatever the setting is.
        /// </summary>
        public void ShowInterstitial(TAdUnitType unitType, bool reloadAfterDismiss = false)
        {
            if (_adUnitIds[unitType] == String.Empty)
            {
                Debug.LogError("[MoPubAdapter] Can't show an empty ad unit! " +
                               "Something went wrong or you never defined a unit for " + unitType);
                return;
            }

            if (_adsEnabled && _interstitialLoaded.ContainsKey(unitType) && _interstitialLoaded[unitType])
            {

                Debug.Log("[MoPubAdapter] Showing interstital of type: " + unitType);

                MoPub.showInterstitialAd(_adUnitIds[unitType]);
                _loadInterstitialOnDismissed = reloadAfterDismiss;
            }
            else if (!_interstitialLoaded.ContainsKey(unitType) || !_interstitialLoaded[unitType])
            {
                Debug.Log("[MoPubAdapter] Can't show interstitial of type " + unitType +
                          " as it hasn't been loaded yet, retrying the load...");
                PrepareInterstitial(unitType);
            }
        }

        /// <summary>
        /// Same one-request-per-unit rule as PrepareRewardedVideo, with no initialisation step
        /// required. The flag is cleared by InterstitialReady or InterstitialFailed.
        /// </summary>
        public void PrepareInterstitial(TAdUnitType unitType)
        {
            if (!_interstitialLoading.ContainsKey(unitType))
            {
                _interstitialLoading[unitType] = false;
            }

            if (!_interstitialLoading[unitType])
            {
                    Debug.Log("[MoPubAdapter] Loading interstitial: " + unitType);

                    MoPub.requestInterstitialAd(_adUnitIds[unitType], String.Empty);
                    _interstitialLoading[unitType] = true;
                    // track ad was requested
                    AdUtility.TrackAdEvent("request", unitType.ToString());
            }
            else
            {
                Debug.LogWarning("[MoPubAdapter] Already loading interstitial for type: " + unitType + ", skipping prepare request...");
            }
           
        }

        public bool IsInterstitialLoaded(TAdUnitType unitType)
        {
            return _interstitialLoaded.ContainsKey(unitType) && _interstitialLoaded[unitType];
        }

        public bool IsInterstitialLoading(TAdUnitType unitType)
        {
            return _interstitialLoading.ContainsKey(unitType) && _interstitialLoading[unitType];
        }

        private void InterstitialFailed(string adUnitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(adUnitId);
            Debug.Log("[MoPubAdapter] Failed to load interstitial of type: " + adUnit);
            // Both flags are cleared, so a later PrepareInterstitial sends a new request.
            _interstitialLoaded[adUnit] = false;
            _interstitialLoading[adUnit] = false;
            FireListeners(AdEvent.INTERSTITIAL_FAILED, adUnit);
        }

        private void InterstitialShown(string adUnitId)
        {
            FireListeners(AdEvent.INTERSTITIAL_SHOWN, _adUnitIds.IDToEnum(adUnitId));
        }

        private void InterstitialExpired(string adUnitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(adUnitId);
            Debug.Log("[MoPubAdapter] Interstitial of type: " + adUnit + " expired!");
            _interstitialLoaded[adUnit] = false;

            // Expiry always requests a new load, and the loading flag, false since the ready
            // event, lets it through.
            PrepareInterstitial(adUnit);

            FireListeners(AdEvent.INTERSTITIAL_EXPIRED, _adUnitIds.IDToEnum(adUnitId));
        }

        private void InterstitialDismissed(string adUnitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(adUnitId);
            Debug.Log("[MoPubAdapter] Interstitial of type " + adUnit + " dismissed!");
            _interstitialLoaded[adUnit] = false;

            // Unlike the rewarded close handler, the reload goes out before listeners fire, so an
            // INTERSTITIAL_DISMISSED listener sees IsInterstitialLoading as true when a reload was
            // requested.
            if (_loadInterstitialOnDismissed)
            {
                PrepareInterstitial(adUnit);
                _loadInterstitialOnDismissed = false;
            }

            FireListeners(AdEvent.INTERSTITIAL_DISMISSED, adUnit);
        }

        private void InterstitialReady(string adUnitId)
        {
            TAdUnitType adUnit = _adUnitIds.IDToEnum(adUnitId);
            // track successful request
            AdUtility.TrackAdEvent("success", adUnit.ToString());

            Debug.Log("[MoPubAdapter] Interstitial of type '" + adUnit + "' loaded and ready!");

            // The flags are set before INTERSTITIAL_LOADED fires, so listeners can call
            // ShowInterstitial at once.
            _interstitialLoaded[adUnit] = true;
            _interstitialLoading[adUnit] = false;

            FireListeners(AdEvent.INTERSTITIAL_LOADED, adUnit);
        }

        /// <summary>
        /// Replaces both maps and drops every persistent and one-shot listener. Awake calls it, so
        /// listeners must be added after Awake, and any later call detaches all subscribers.
        /// </summary>
        public void ResetListeners()
        {
            _listeners = new Dictionary<AdEvent, List<Action<AdEvent, TAdUnitType>>>();
            _oneTimeListeners = new Dictionary<AdEvent, Queue<Action<AdEvent, TAdUnitType>>>();

            foreach (AdEvent eventType in Enum.GetValues(typeof(AdEvent)))
            {
                _listeners[eventType] = new List<Action<AdEvent, TAdUnitType>>();
                _oneTimeListeners[eventType] = new Queue<Action<AdEvent, TAdUnitType>>();
            }
        }

        /// <summary>
        /// Duplicates are ignored within each list. The same delegate can sit in both lists if it
        /// is added once with singleFire and once without.
        /// </summary>
        public void AddListener(AdEvent eventType, Action<AdEvent, TAdUnitType> callBack, bool singleFire = false)
        {
            if (!singleFire)
            {
                if (!_listeners[eventType].Contains(callBack))
                {
                    _listeners[eventType].Add(callBack);
                }
            }
            else
            {
                if (!_oneTimeListeners[eventType].Contains(callBack))
                {
                    _oneTimeListeners[eventType].Enqueue(callBack);
                }
            }
        }

        /// <summary>
        /// Only the persistent list is searched. A queued one-shot listener stays until its event
        /// fires or ResetListeners runs.
        /// </summary>
        public void RemoveListener(AdEvent eventType, Action<AdEvent, TAdUnitType> callBack)
        {
            if (_listeners[eventType].Contains(callBack))
            {
                _listeners[eventType].Remove(callBack);
            }
        }

        private void FireListeners(AdEvent eventType, TAdUnitType adUnit)
        {
            Debug.Log("[MoPubAdapter] Firing " + eventType + " event!");

            // One-shot listeners run first and are removed as they run. The loop re-reads the
            // count, so a one-shot listener that queues another for the same event makes that one
            // run in the same firing.
            while (_oneTimeListeners[eventType].Count > 0)
            {
                _oneTimeListeners[eventType].Dequeue().Invoke(eventType, adUnit);
            }

            // A copy is walked, so a listener may add or remove a persistent listener for this event
            // while it fires; the change applies from the next firing.
            foreach (Action<AdEvent, TAdUnitType> listener in _listeners[eventType].ToList())
            {
                listener.Invoke(eventType, adUnit);
            }
        }
    }
}
