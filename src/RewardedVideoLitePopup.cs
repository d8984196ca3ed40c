/*
 * Popup that offers a rewarded video. It labels its button as restart or watch depending on
 * whether a reward is running and shows the remaining or offered time. On watch it either plays a
 * video and closes afterwards, or swaps itself for a generic no-video message. Each step is
 * reported through RewardedVideoManager.TrackEvent.
 */
using System;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;
using MenuSystem;

public class RewardedVideoLitePopup : Popup
{
    public Text info;
    public Button Watch;

    public override void OnClose()
    {
        base.OnClose();

        RewardedVideoManager.TrackEvent("cancel");
    }

    public void OnWatch()
    {
        var manager = MergedServiceProvider.GetService<RewardedVideoManager>();

		if (manager.isVideoAvailable)
		{
            if (manager.hasActiveRerward)
                RewardedVideoManager.TrackEvent("restart");

            RewardedVideoManager.TrackEvent("videoStarted");

            manager.ShowVideo(() => 
			{
				// The popup stays open while the video plays and is popped only in the callback.
				_menuManager.Pop();
                RewardedVideoManager.TrackEvent("videoEnded");
            });
		}
		else
		{
			// Popping first makes the generic popup appear over the menu beneath, not over this
			// one.
			_menuManager.Pop();
			var generic = _menuManager.PresentMenu(MenuType.GenericPopup) as GenericPopup;
			// PresentMenu returns the menu at once and runs its transition a frame later, so its
			// text and buttons can be set here before it shows.
			generic.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.NO_VIDEOS_AVAILABLE);
            generic.ShowSingleButton();
            RewardedVideoManager.TrackEvent("noVideoAvailable");
        }	
    }

    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();

        if (MergedServiceProvider.GetService<RewardedVideoManager>().hasActiveRerward)
        {
            var watchText = Watch.GetComponentInChildren<Text>();
            watchText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.RESTART);

            var remainingTime = MergedServiceProvider.GetService<RewardedVideoManager>().activeReward.Value.remainingTime;
            info.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.TIME_REMAINING) + "\n" + remainingTime.Hours.ToString("D2") + ":" + remainingTime.Minutes.ToString("D2");
        }
        else
        {
            // duration is in seconds; 7200 gives 2 hours. The "0.#" format prints one optional
            // decimal, so 5400 shows 1.5 and 1800 shows 0.5.
            var duration = new TimeSpan(0, 0, MergedServiceProvider.GetService<RewardedVideoManager>().duration);
            var watchText = Watch.GetComponentInChildren<Text>();
            watchText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.WATCH_NOW);
            info.text = string.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.WATCH_A_VIDEO_TO_REFRESH_DOUBLE_COINS), duration.TotalHours.ToString("0.#"));
        }
    }
}
