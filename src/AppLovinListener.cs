using System;
using UnityEngine;

/*
 * APPLOVIN 리스너 이벤트 Handling Object
 */
public class AppLovinListener : MonoBehaviour
{
    private Action success, videoBegin, videoEnd, videoClosed, failed, videoLoaded;

    /// <summary>
    /// Must be called before any SDK event arrives, because the handler invokes these callbacks
    /// without null checks.
    /// </summary>
    public void SetCallback(Action success, Action failed, Action videoBegin, Action videoEnd, Action videoClosed, Action videoLoaded)
    {
        this.success = success;
        this.failed = failed;
        this.videoBegin = videoBegin;
        this.videoEnd = videoEnd;
        this.videoClosed = videoClosed;
        this.videoLoaded = videoLoaded;
    }

    /// <summary>
    /// Called by the SDK through the listener object's name. Events matching no branch are ignored.
    /// </summary>
    private void onAppLovinEventReceived(string ev)
    {
        Debug.Log("AppLovin Callback: " + ev);
        
        // Case sensitive.
        if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            success();
        }
        else if (string.Equals(ev, "DISPLAYEDINTER") || string.Equals(ev, "VIDEOBEGAN")) 
        {
            videoBegin(); // Fullscreen video ad was just shown to the user. This can be used to trigger an appropriate state in your game, e.g. pause it.
        }
        else if (string.Equals(ev, "HIDDENINTER") || string.Equals(ev, "VIDEOSTOPPED"))
        {
            videoEnd(); // Fullscreen video ad was just closed (thus returning control to the application). This can be used to restart states paused earlier upon ad launch.
        }
        else if (string.Equals(ev, "REWARDREJECTED") || string.Equals(ev, "REWARDTIMEOUT") || string.Equals(ev, "LOADFAILED")) // Can only occur if there are no ads to display (e.g. network timeout).
        {
            failed();
        }
        else if (string.Equals(ev, "LOADED") || string.Equals(ev, "LOADEDREWARDED")) // Used to indicate an ad was successfully preloaded. 
        {
            videoLoaded();
        }
        else if (string.Equals(ev, "HIDDENREWARDED")) // Incentivized video was just closed (thus returning control to the application).
        {
            videoClosed();
        }
    }

    private void Awake()
    {
        // Survives scene loads so ad events still reach the adapter; only the adapter's Destroy
        // removes it.
        DontDestroyOnLoad(this.gameObject);
    }
}
