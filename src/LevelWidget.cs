using System;
using System.Collections;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 
/// <para> Displays the level info at UI. </para>
/// 
/// </summary>
public class LevelWidget : MonoBehaviour
{

	#region MEMBER FIELDS

	private const string LEVEL_INFO_FIRST_DISPLAY_KEY = "level_info_first_display_key";

	// inner members
	public Text levelText;
	public Image progressImage;
	public GameObject questionMarkGO;

	#endregion

	/// <summary>
	/// <para> Shows or hides the questionmark depending on whether it's user's first interaction to the level or not. </para>
	/// </summary>
	private void Start()
	{
		// The question mark stays shown until the first OnClick stores false under this key.
		bool isFirstInteraction = ServiceLocator.GetDB().GetBool(LEVEL_INFO_FIRST_DISPLAY_KEY, true);
		questionMarkGO.SetActive(isFirstInteraction);
	}

	#region PUBLIC METHODS

	/// <summary>
	/// <para> Animates the progress bar while animating the level text from x to y. </para>
	/// </summary>
	public void AnimateLevelUp(int fromLevel, int toLevel, float percentage, Action onComplete)
	{
		StartCoroutine(AnimateLevelCoroutine(fromLevel, toLevel, percentage, onComplete));
	}

	/// <summary>
	/// <para> Animates the progress bar while gaining experience. </para>
	/// </summary>
	public void AnimateExperienceGain(float percentage)
	{
		float fromFillAmount = this.progress;
		float targetFillAmount = percentage;

		// The tween runs 0.3s from the bar's current fill; setOnComplete pins the exact final
		// value.
		LeanTween.value(this.gameObject, v => this.progress = v, fromFillAmount, targetFillAmount, 0.3f).setOnComplete(() =>
		{
			this.progress = targetFillAmount;
		});
	}

	public void OnClick()
	{
		bool isFirstInteraction = ServiceLocator.GetDB().GetBool(LEVEL_INFO_FIRST_DISPLAY_KEY, true);
		if (isFirstInteraction)
		{
			ServiceLocator.GetDB().SetBool(LEVEL_INFO_FIRST_DISPLAY_KEY, false, true);
		}

		if (questionMarkGO.activeSelf)
		{
			questionMarkGO.SetActive(false);
		}
	}

	#endregion

	#region NON-PUBLIC METHODS

	/// <summary>
	/// <para> Animates the given level from the given level to the target level knowing the percentage of progress. </para>
	/// </summary>
	private IEnumerator AnimateLevelCoroutine(int fromLevel, int toLevel, float percentage, Action onComplete)
	{
		float initialFillAmount = this.progress;
		float targetFillAmount = 1;

		int levelDifference = toLevel - fromLevel;

		// Runs levelDifference + 1 passes: each gained level fills the bar to 1 and resets it to
		// 0, and the last pass fills to percentage.
		for (int i = 0; i <= levelDifference; i++)
		{
			bool isShowingLastLevel = (i == levelDifference);
			if (isShowingLastLevel)
			{
				targetFillAmount = percentage;
			}

			// Waits for each fill tween to finish before the level text changes, so the number
			// steps up in time with a full bar.
			yield return StartCoroutine(LeanTween.value(this.gameObject, v => this.progress = v, initialFillAmount, targetFillAmount, 0.5f).WaitUntilComplete());

			if (!isShowingLastLevel)
			{
				this.level = fromLevel + (i + 1);
			}

			initialFillAmount = 0;
			yield return new WaitForSeconds(0.3f);
		}

		// Level and fill are set again at the end so the final state is exact whatever the tweens
		// did.
		this.level = toLevel;
		this.progress = percentage;

		if (onComplete != null)
		{
			onComplete();
		}
	}

	#endregion

	#region PROPERTIES

	/// <summary>
	/// <para> Sets the level number of the player. </para>
	/// </summary>
	public int level
	{
		// Only the label is written; no level is kept here.
		set
		{
			levelText.text = value.ToString();
		}
	}

	/// <summary>
	/// <para> Sets the fill amount of the progress bar. </para>
	/// </summary>
	public float progress
	{
		get
		{
			return progressImage.fillAmount;
		}

		set
		{
			progressImage.fillAmount = value;
		}
	}

	#endregion


}
