/*
 * Popup that fills in the level number and progress fill from LevelManager and logs a tutorial
 * analytics event just before it appears, then freezes game time while it is shown.
 */
using Assets.Scripts.Framework.Services;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoPopup : Popup
{
    public Text levelText;
    public Image progressImage;

    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();

        this.levelText.text = MergedServiceProvider.GetService<LevelManager>().level.ToString();
        this.progressImage.fillAmount = MergedServiceProvider.GetService<LevelManager>().progress;
        ServiceLocator.GetAnalytics().TrackEvent("tutorial", new Dictionary<string, string>
		{
			{"type", "level"}
		});
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();
        Time.timeScale = 0f;
    }

    internal override void OnMenuDidDisappear()
    {
        base.OnMenuDidDisappear();
        // Sets scale back to exactly 1 rather than any earlier value, so a slowed or paused game
        // resumes at normal speed.
        Time.timeScale = 1f;
    }
}
