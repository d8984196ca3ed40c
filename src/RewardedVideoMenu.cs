/*
 * Shows the earned coins as an animated counter and fill circle, then, depending on an owned coin
 * doubler and on video availability, offers a bonus that multiplies the coins. OnMenuDidAppear
 * starts AnimateCoinFlow, which chains coroutines. Each step turns the EventSystem off while it
 * animates and back on while it waits for a tap. coinsEarnedAccumulated is the shared running
 * total: it is copied from coinsEarnedRaw, doubled by the doubler step, then raised by the video
 * bonus. Ad events are subscribed only while the menu is shown, and each path ends by wiring the
 * accept button to OnClose.
 */
using System;
using System.Collections;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.AudioService;
using com.brataren.tentenworld.finance.transactions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Effect = Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect;

public class RewardedVideoMenu : Popup
{
	public Button watchButton;
	public Button closeButton;
	public Button acceptButton;
	public Button popupCloseButton;
	public Image coinCircle;
	public Image errorImage;
	public Text coinText;
	public Text coinTitleText;
	public Text infoText;
	[HideInInspector]
	public int coinsEarnedRaw;
	[HideInInspector]
	public int coinsEarnedRewarded { get; private set; }
	[HideInInspector]
	public int coinsEarnedAccumulated { get; private set; }
	[HideInInspector]
	public bool isVideoRewardActive;
	public bool didWatchVideoAD { get; private set; }
	public Action<RewardedVideoMenu> onClose;

	/// <summary>
	/// Plays the ad only when one is available; otherwise nothing happens and the watch and close
	/// buttons stay up. The bonus is paid in HandleOnAdClosed, not in the success callback.
	/// </summary>
	public void OnWatch()
	{
		var videoAD = ServiceLocator.GetVideoAD();
		if(videoAD.isAvailable)
		{
			videoAD.PlayAD(() =>
			{
				// no-op, will show accept button on AdEnd
			}, () =>
			{
				Debug.Log("[RVM] Video ad failed");
			});
		}
	}

	public override void OnClose()
	{
		// Added on each showing, so removed on each close; a later showing adds its own.
		acceptButton.onClick.RemoveListener(OnClose);
		_menuManager.Pop();
		if(onClose != null)
		{
			onClose(this);
		}
		// Reset after onClose runs, so the callback can still read whether a video was watched
		// during this showing.
		didWatchVideoAD = false;
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();
		infoText.text = "coins earned";
		HideAllButtons();
		// Starts the text at "0" because AnimateCircleProgress parses coinText as an int to find
		// where to count from.
		SetCircleProgress(coinText, coinCircle, 0, 0);

		bool hasCoinDoubler = MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler;
		if(hasCoinDoubler)
		{
			SetCircularProgressGolden();
		}
	}

	internal override void OnMenuDidAppear()
	{
		base.OnMenuDidAppear();
		StartCoroutine(AnimateCoinFlow());
		// Paired with the removals in OnMenuDidDisappear, so ad events only reach this menu while
		// it is on screen.
		ServiceLocator.GetVideoAD().OnAdClosed += HandleOnAdClosed;
		ServiceLocator.GetVideoAD().OnAdEnd += HandleOnAdEnd;
	}

	internal override void OnMenuDidDisappear()
	{
		base.OnMenuDidDisappear();
		ServiceLocator.GetVideoAD().OnAdClosed -= HandleOnAdClosed;
		ServiceLocator.GetVideoAD().OnAdEnd -= HandleOnAdEnd;
	}

	internal override bool HandleBackButton()
	{
		OnClose();
		return true;
	}

	/// <summary>
	/// Pays the bonus as (multiplier - 1) times the coins so far. With multiplier 2 and 150 coins,
	/// 150 is rewarded and the total becomes 300. Only the bonus is sent to the finance service.
	/// </summary>
	void HandleOnAdClosed(object sender, EventArgs e)
	{
		didWatchVideoAD = true;
		var multiplier = MergedServiceProvider.GetService<ParseManager>().coinMultiplier;
		coinsEarnedRewarded = coinsEarnedAccumulated * (multiplier - 1);
		coinsEarnedAccumulated += coinsEarnedRewarded;

		StartCoroutine(AnimateCircleProgress(coinText, coinCircle, coinsEarnedAccumulated, 1f, 1f));
		ServiceLocator.GetFinance().Reward(Reason.VIDEO_REWARD, coinsEarnedRewarded);
		ServiceLocator.GetAudio().PlayEffect(Effect.GAIN_COIN);
	}

	/// <summary>
	/// Replaces whatever buttons are up with accept, which closes the menu.
	/// </summary>
	void HandleOnAdEnd(object sender, EventArgs e)
	{
		ShowAcceptButton();
		acceptButton.onClick.AddListener(OnClose);

		infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.GREAT).ToLower();
	}

	void SetCircleProgress(Text targetText, Image targetCircle, int targetValue, float targetProgress)
	{
		targetText.text = targetValue.ToString();
		targetCircle.fillAmount = targetProgress;
	}

	/// <summary>
	/// Tweens from the circle's current fill and from the number shown in targetText. The text
	/// rounds up at each step, so going from 100 to 300 at tween value 0.5 shows 200.
	/// </summary>
	IEnumerator AnimateCircleProgress(Text targetText, Image targetCircle, int targetValue, float targetProgress, float duration)
	{
		float currentProgress = targetCircle.fillAmount;
		var currentValue = int.Parse(targetText.text);
		var currentValueRatio = (targetValue == 0) ? 0f : (float)currentValue / targetValue;

		yield return StartCoroutine(LeanTween.value(gameObject, (float value) =>
		{
			targetCircle.fillAmount = Mathf.Lerp(currentProgress, targetProgress, value);
			targetText.text = (currentValue + Mathf.CeilToInt((targetValue - currentValue) * value)).ToString();
		}, 0f, 1f, duration).setEase(LeanTweenType.easeOutQuad).WaitUntilComplete());
		// Snaps to the exact end state in case the last tween step stopped short of 1; after the
		// wait, as WaitUntilComplete replaces the tween's onComplete.
		targetCircle.fillAmount = targetProgress;
		targetText.text = targetValue.ToString();
	}

	IEnumerator AnimateCoinFlow()
	{
		var eventSystem = EventSystem.current;
		// Input is blocked while the coins count up, so no button can be tapped mid-animation.
		eventSystem.enabled = false;

		HideAllButtons();

		bool shouldShowRewardedVideoFlow = ShouldShowRewardedVideoFlow();
		bool hasCoinDoubler = MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler;
		// Fill sequence: doubler and video give 0.25, then 0.5, then 1. Doubler only gives 0.5,
		// then 1. Video only gives 0.5, then 1. With neither, the fill stays at 0.5.
		float targetProgress = ((hasCoinDoubler) && (shouldShowRewardedVideoFlow)) ? 0.25f : 0.5f;

		yield return new WaitForSeconds(0.1f);
		infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.REWARDED_COINS_EARNED);
		coinsEarnedAccumulated = coinsEarnedRaw;
		yield return StartCoroutine(AnimateCircleProgress(coinText, coinCircle, coinsEarnedAccumulated, targetProgress, 1f));

		if(hasCoinDoubler)
		{
			targetProgress = shouldShowRewardedVideoFlow ? 0.5f : 1f;
			yield return StartCoroutine(AnimateDoubleCoin(eventSystem, targetProgress));
		}

		if(shouldShowRewardedVideoFlow)
		{
			// With mediation, the bonus is granted after a tap on accept inside
			// AnimateRewardedVideo. Without it, the watch and close buttons are shown, and the
			// bonus comes from the ad events.
			if(Configuration.DefaultConfiguration.enableRewardedVideoMediation)
			{
				yield return StartCoroutine(AnimateRewardedVideo(eventSystem));
			}
			else
			{
				AskForRewardedVideo(eventSystem);
			}
		}
		else
		{
			// No video step: input is unblocked and accept closes the menu.
			eventSystem.enabled = true;

			ShowAcceptButton();
			acceptButton.onClick.AddListener(OnClose);
		}
	}

	void AskForRewardedVideo(EventSystem eventSystem)
	{
		eventSystem.enabled = true;

		ShowBooleanButtons();

		infoText.color = Color.white;
		// The text key depends on whether remove-ads is owned; the format argument is the coin
		// total so far.
		var key = MergedServiceProvider.GetService<StoreManager>().hasRemoveAds ? LocalizationKeys.GAIN_ADDITIONAL_COINS_VIDEO : LocalizationKeys.GAIN_ADDITIONAL_COINS;
		infoText.text = string.Format(ServiceLocator.GetLocalization().GetString(key), coinsEarnedAccumulated.ToString());
	}

	/// <summary>
	/// With mediation, isVideoRewardActive decides alone. Otherwise an available ad decides, unless
	/// remove-ads is owned and disableRewardedVideoOnRemoveAds is set, which forces false.
	/// </summary>
	bool ShouldShowRewardedVideoFlow()
	{
		if(Configuration.DefaultConfiguration.enableRewardedVideoMediation)
		{
			return isVideoRewardActive;
		}

		var videoADAvailable = ServiceLocator.GetVideoAD().isAvailable;
		var hasRemoveAds = MergedServiceProvider.GetService<StoreManager>().hasRemoveAds;
		var disableRewardedVideoOnRemoveAds = MergedServiceProvider.GetService<ParseManager>().disableRewardedVideoOnRemoveAds;

		if(hasRemoveAds && disableRewardedVideoOnRemoveAds)
		{
			return false;
		}

		return videoADAvailable;
	}

	/// <summary>
	/// Waits for a tap on accept, then blocks input, doubles the total, animates it to
	/// targetProgress and pauses 0.5 s. The doubled coins are not sent to the finance service here.
	/// </summary>
	IEnumerator AnimateDoubleCoin(EventSystem eventSystem, float targetProgress)
	{
		eventSystem.enabled = true;

		ShowAcceptButton();

		yield return StartCoroutine(WaitForButtonClick(acceptButton));

		HideAllButtons();

		eventSystem.enabled = false;

		infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.REWARDED_DOUBLE_BOOSTER);
		// Same color values as SetCircularProgressGolden uses for the coin circle.
		infoText.color = new Color(218f / 255, 155f / 255, 45f / 255, 1f);
		coinsEarnedAccumulated *= 2;
		yield return StartCoroutine(AnimateCircleProgress(coinText, coinCircle, coinsEarnedAccumulated, targetProgress, 1f));

		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Grants the multiplied bonus after a tap on accept, with no ad played in this method, and
	/// pays only the bonus, as HandleOnAdClosed does.
	/// </summary>
	IEnumerator AnimateRewardedVideo(EventSystem eventSystem)
	{
		ShowAcceptButton();

		eventSystem.enabled = true;

		yield return StartCoroutine(WaitForButtonClick(acceptButton));

		eventSystem.enabled = false;

		HideAllButtons();
		infoText.color = Color.white;
		infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.COINS_DOUBLED);
		var multiplier = MergedServiceProvider.GetService<ParseManager>().coinMultiplier;
		coinsEarnedRewarded = coinsEarnedAccumulated * (multiplier - 1);
		coinsEarnedAccumulated += coinsEarnedRewarded;

		yield return StartCoroutine(AnimateCircleProgress(coinText, coinCircle, coinsEarnedAccumulated, 1f, 1f));
		ServiceLocator.GetFinance().Reward(Reason.VIDEO_REWARD, coinsEarnedRewarded);
		ServiceLocator.GetAudio().PlayEffect(Effect.GAIN_COIN);

		eventSystem.enabled = true;

		ShowAcceptButton();
		acceptButton.onClick.AddListener(OnClose);
	}

	void SetCircularProgressGolden()
	{
		var color = new Color(218f / 255, 155f / 255, 45f / 255);

		coinText.color = color;
		coinTitleText.color = new Color(120f / 255, 90f / 255, 33f / 255);
		coinCircle.color = color;
	}

	void HideAllButtons()
	{
		watchButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);
		acceptButton.gameObject.SetActive(false);
	}

	void ShowAcceptButton()
	{
		watchButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);
		acceptButton.gameObject.SetActive(true);
	}

	void ShowBooleanButtons()
	{
		watchButton.gameObject.SetActive(true);
		closeButton.gameObject.SetActive(true);
		acceptButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Yields until the first click after the call. The listener is removed afterwards, so repeated
	/// waits on the same button don't pile up handlers.
	/// </summary>
	IEnumerator WaitForButtonClick(Button button, Action clickCallback = null)
	{
		bool didClick = false;
		UnityEngine.Events.UnityAction onClickAction = () =>
		{
			didClick = true;

			if(clickCallback != null)
			{
				clickCallback();
			}
		};

		button.onClick.AddListener(onClickAction);

		yield return new WaitUntil(() => didClick);

		button.onClick.RemoveListener(onClickAction);
	}
}


public static class LeanTweenExtensions
{
	/// <summary>
	/// Replaces any earlier onComplete on the tween, so a callback set by setOnComplete before it
	/// is lost; run what must follow the tween after the wait.
	/// </summary>
	public static IEnumerator WaitUntilComplete(this LTDescr leanTweenDescr)
	{
		// Captured by the completion callback and polled once per frame, which lets a coroutine
		// yield until the tween ends.
		bool isTweenFinished = false;

		leanTweenDescr.setOnComplete(() =>
		{
			isTweenFinished = true;
		});

		while(!isTweenFinished)
		{
			yield return null;
		}
	}
}
