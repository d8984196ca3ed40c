/*
 * Wraps the AppLovin rewarded-interstitial SDK behind the VideoAD interface. Start creates a
 * listener GameObject whose AppLovinListener component turns SDK event strings into calls on the
 * private handlers below. It then initializes the SDK, registers the listener and requests the
 * first ad. PlayAD stores the caller's callbacks and shows the ad: a reward approval runs the
 * success callback and marks the ad unavailable, while a rejection, timeout or load failure runs
 * the stored failure callback. Closing the video requests the next ad, and its load sets
 * isAvailable back to true.
 */
using System;
using Assets.Scripts.Framework.Services;
using UnityEngine;

/*
 * APPLOVIN 플러그인
 */
class AppLovinAdapter : Provider, VideoAD
{
    private const string SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";
    private bool _isAvailable;
    private GameObject listenerGameObject;
    private Action successCallback;
    private Action failureCallback;

    public AppLovinAdapter()
    {
    }

    public event EventHandler OnAdAvailabilityChange;
    public event EventHandler OnAdClosed;
    public event EventHandler OnAdEnd;

    public bool isAvailable
    {
        get
        {
            return this._isAvailable;
        }

        // OnAdAvailabilityChange fires only on a real change, so repeated loads while already
        // available raise nothing.
        private set
        {
            if (value != this._isAvailable)
            {
                this._isAvailable = value;
                if (this.OnAdAvailabilityChange != null)
                {
                    this.OnAdAvailabilityChange(this, EventArgs.Empty);
                }
            }
        }
    }

    public void Awake()
    {
    }

    public void Start()
    {
        this.listenerGameObject = new GameObject("AppLovin Event Listener");
        AppLovinListener listener = listenerGameObject.AddComponent<AppLovinListener>();
        listener.SetCallback(OnAdComplete, OnAdFailed, OnVideoBegin, OnVideoEnd, OnVideoClosed, OnAdLoaded);

        AppLovin.SetSdkKey(SDK_KEY);
        AppLovin.InitializeSdk(); 
		// Passes the listener object's name, the string given when it was created above.
		AppLovin.SetUnityAdListener( this.listenerGameObject.name );
        AppLovin.LoadRewardedInterstitial();
        AdUtility.TrackAdEvent("request", MoPubAdUnits.REWARDED_VID.ToString());
    }

    public void Destroy()
    {
        UnityEngine.Object.Destroy(this.listenerGameObject);
    }
    public void PlayAD(Action successCallback, Action failCallback)
    {
        // Callbacks stay in fields until an SDK event arrives; calling PlayAD again before then
        // replaces them.
        this.successCallback = successCallback;
        this.failureCallback = failCallback;
        AppLovin.ShowRewardedInterstitial();
    }

    void OnAdComplete()
    {
        Debug.Log("AppLovin Rewarded ad playback complete!");
        if (this.successCallback != null)
        {
            this.successCallback();
        }
        // This play succeeded, so a later load failure (the reload on close) is not its failure.
        this.failureCallback = null;
        this.isAvailable = false;
    }

    void OnAdFailed()
    {
        AdUtility.TrackAdEvent("fail", MoPubAdUnits.REWARDED_VID.ToString());
        if (this.failureCallback != null)
        {
            this.failureCallback();
        }
    }

    void OnVideoBegin()
    {
        Debug.Log("Starting video ad!");
        AdUtility.TrackAdEvent("impression", MoPubAdUnits.REWARDED_VID.ToString());
    }

    void OnVideoEnd()
    {
        Debug.Log("Video ad ended!");
        if (this.OnAdEnd != null)
        {
            this.OnAdEnd(this, EventArgs.Empty);
        }
    }

    void OnAdLoaded()
    {
        Debug.Log("AppLovin Rewarded ad preloaded and ready.");
        AdUtility.TrackAdEvent("success", MoPubAdUnits.REWARDED_VID.ToString());
        this.isAvailable = true;
    }

    void OnVideoClosed()
    {
        // Requests the next ad as soon as this one closes, so OnAdLoaded can make isAvailable true
        // again.
        AppLovin.LoadRewardedInterstitial();
        AdUtility.TrackAdEvent("request", MoPubAdUnits.REWARDED_VID.ToString());
        if (this.OnAdClosed != null)
        {
            this.OnAdClosed(this, EventArgs.Empty);
        }
    }
}
