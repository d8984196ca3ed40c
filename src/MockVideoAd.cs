/*
 * Implements VideoAD without showing any ad. isAvailable is always true, and Start announces
 * availability once. PlayAD reports success at once, then raises OnAdEnd and OnAdClosed in that
 * order.
 */
using System;
using Assets.Scripts.Framework.Services;

class MockVideoAd : Provider, VideoAD
{
    public MockVideoAd()
    {
    }

    public event EventHandler OnAdAvailabilityChange;
    public event EventHandler OnAdClosed;
    public event EventHandler OnAdEnd;

    public bool isAvailable
    {
        get
        {
            return true;
        }
    }

    public void Awake()
    {
    }

    public void Destroy()
    {
    }

    public void Start()
    {
        // 강제로 플레이 버튼 활성화
        if(OnAdAvailabilityChange != null)
        {
            OnAdAvailabilityChange(this, new EventArgs());
        }
    }

    /// <summary>
    /// failCallback is never called; successCallback must not be null or this throws.
    /// </summary>
    public void PlayAD(Action successCallback, Action failCallback)
    {
        // 광고 성공
        successCallback();

        //OnAdEnd 호출
        if(OnAdEnd != null)
        {
            OnAdEnd(this, new EventArgs());
        }

        //OnAdClosed 호출
        if (OnAdClosed != null)
        {
            OnAdClosed(this, new EventArgs());
        }
    }
}
