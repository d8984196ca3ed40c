/*
 * Shows a reward countdown on a button: an active color, a fill of remaining over total time and
 * an hours:minutes label, or else a passive, empty state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardedButton : MonoBehaviour
{
	public Image BackgroundImage;
	public Image TimeProgressImage;
	public Text TimeText;

	Color PassiveColor = new Color32(0xf9, 0xa6, 0x3b, 0xff);
	Color ActiveColor = new Color32(0x55, 0x5d, 0xff, 0xff);

	public void UpdateWithTimeSpan(TimeSpan duration, TimeSpan remainingTime)
	{
		BackgroundImage.color = ActiveColor;
		// 30 minutes left of 2 hours gives 0.25.
		TimeProgressImage.fillAmount = (float) remainingTime.TotalSeconds / (float)duration.TotalSeconds;
		TimeText.text = remainingTime.Hours.ToString("D2") + ":" + remainingTime.Minutes.ToString("D2");
	}

	public void DeActivate()
	{
		BackgroundImage.color = PassiveColor;
		TimeProgressImage.fillAmount = 0.0f;

		TimeText.text = string.Empty;
	}
}
