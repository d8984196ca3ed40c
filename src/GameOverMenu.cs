/*
 * Shows the end-of-game results and animates them in two phases. When the menu is about to appear,
 * it zeroes the score, coin and merge displays and sets the first-time hints. Once it has
 * appeared, it tweens those displays to their final values, captures share screenshots and grants
 * experience. A one-shot flag limits both phases to the first appearance, so returning from a
 * popup leaves the finished results in place. Level-up and experience events from the level
 * manager, subscribed for the object's lifetime, drive the level widget. The info buttons clear
 * persisted first-view flags and open popups seeded with the numbers on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MenuSystem;
using System;
using Assets.Scripts.Framework.Services;
using System.Collections.Generic;

public class GameOverMenu : Menu {
	/// <summary>
	/// These are the final values, set before the menu appears; OnMenuDidAppear animates the
	/// displays up to them.
	/// </summary>
	public int coin;
	public int score;
	public int merge;

	public Text feedbackText;
	public Text scoreText;
	public Text mergeCountText;
	public Text coinsGainedText;
	public Text coinsGainedTitleText;
	public Image coinCircle;
	public Image mergeCircle;
	public LevelWidget levelWidget;
	public Button watchAdButton;

	/// <summary>
	/// When false, the coin and merge circles and counts jump straight to their end values with no
	/// tween.
	/// </summary>
	public bool animateCircles;

	[Serializable]
	public class ShareImageInfo {
		public GameObject prefab;
		public string ID;
		public Vector3 offset;
		public bool includeGrid;
	}
	public GameObject shareOverlayPrefab;

	public GameObject coinsQuestionMarkGO;
	public GameObject mergedQuestionMarkGO;
	public GameObject gridGO;
	public SharePanel sharePanel;

	public ShareImageInfo[] shareInfos;

	/// <summary>
	/// Set after the first OnMenuDidAppear; both appear hooks return early once it is true.
	/// </summary>
	bool _didAnimate;

	/// <summary>
	/// One entry is picked at random for the headline on the first appearance.
	/// </summary>
	LocalizationKeys[] feedbackKeys = new LocalizationKeys[] {
		LocalizationKeys.GREAT,
		LocalizationKeys.FANTASTIC,
		LocalizationKeys.AMAZING,
		LocalizationKeys.AWESOME,
		LocalizationKeys.SUPER,
		LocalizationKeys.BRILLIANT,
		LocalizationKeys.OUTSTANDING,
		LocalizationKeys.CREATIVE,
		LocalizationKeys.INNOVATIVE,
		LocalizationKeys.MASTERPIECE
	};

	/// <summary>
	/// These persisted flags default to true, so each question-mark hint shows until its info popup
	/// is opened for the first time.
	/// </summary>
	private const string COIN_INFO_FIRST_DISPLAY_KEY = "coin_info_first_display_key";
	private const string MERGED_INFO_FIRST_DISPLAY_KEY = "merged_info_first_display_key";

	// MonoBehaviour

	void Awake() {
		// Each subscription is paired with a removal in OnDestroy, so the level manager stops
		// calling into this menu once it is destroyed.
		MergedServiceProvider.GetService<LevelManager>().OnExperienceUpdate += OnExperienceUpdate;
		MergedServiceProvider.GetService<LevelManager>().OnLevelUp += OnLevelUp;
	}

	void OnDestroy() {
		MergedServiceProvider.GetService<LevelManager>().OnExperienceUpdate -= OnExperienceUpdate;
		MergedServiceProvider.GetService<LevelManager>().OnLevelUp -= OnLevelUp;
	}

	// Public

	public void OnHome() {
		MessageBus.Event e = new MessageBus.Event(MessageBus.Topic.GAME_GO_HOME);
		MergedServiceProvider.GetService<MessageBus>().Publish(e);
	}

	public void OnRestart() {
		// Passes this menu as the event's sender, unlike OnHome.
		MessageBus.Event e = new MessageBus.Event(MessageBus.Topic.GAME_RESTART, this);
		MergedServiceProvider.GetService<MessageBus>().Publish(e);
	}

	public void OnCoinInfo() {
		bool isFirstTime = ServiceLocator.GetDB().GetBool(COIN_INFO_FIRST_DISPLAY_KEY, true);
		if (isFirstTime) {
			ServiceLocator.GetDB().SetBool(COIN_INFO_FIRST_DISPLAY_KEY, false);
		}

		// The hint is hidden here because OnMenuWillAppear returns before its SetActive calls on
		// later appearances.
		if (coinsQuestionMarkGO.activeSelf){
			coinsQuestionMarkGO.SetActive(false);
		}

		CoinInfoPopup menu = _menuManager.PresentMenu(MenuType.CoinInformationPopup) as CoinInfoPopup;
		// Copies whatever count is on screen at that moment, which may be a mid-tween value if the
		// popup is opened during the animation.
		menu.coinText.text = coinsGainedText.text;
	}

	public void OnMergedInfo() {
		bool isFirstTime = ServiceLocator.GetDB().GetBool(MERGED_INFO_FIRST_DISPLAY_KEY, true);
		if (isFirstTime) {
			ServiceLocator.GetDB().SetBool(MERGED_INFO_FIRST_DISPLAY_KEY, false);
		}

		if (mergedQuestionMarkGO.activeSelf){
			mergedQuestionMarkGO.SetActive(false);
		}

		MergedInfoPopup menu = _menuManager.PresentMenu(MenuType.MergedInformationPopup) as MergedInfoPopup;
		menu.mergedText.text = mergeCountText.text;
	}

	public void OnLevelInfo() {
		_menuManager.PresentMenu(MenuType.LevelInformationPopup);
	}

	public void OnStore() {
		InGameStoreMenu menu = _menuManager.PresentMenu(MenuType.InGameStore) as InGameStoreMenu;
		menu.didGameFinish = true;
	}

	// Private methods

	bool ShareImage(Texture2D texture) {
		// Always reports success, so the analytics event in OnMenuDidAppear is tracked for every
		// share request.
		NativeShare.ShareImage(texture);
		return true;
	}
	// Menu

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear ();

		if (_didAnimate) {
			return;
		}

		// With the coin doubler, the coin count, its title and its circle take fixed colors;
		// nothing in this class resets them otherwise.
		if (MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler){
			coinsGainedText.color = new Color(218f/255f, 155f/255f, 45f/255f);
			coinsGainedTitleText.color = new Color(120f/255f, 90f/255f, 33f/255f);
			coinCircle.color = new Color(218f/255f, 155f/255f, 45f/255f);
		}

		bool isCoinsFirstTime = ServiceLocator.GetDB().GetBool(COIN_INFO_FIRST_DISPLAY_KEY, true);
		coinsQuestionMarkGO.SetActive(isCoinsFirstTime);

		bool isMergedFirstTime = ServiceLocator.GetDB().GetBool(MERGED_INFO_FIRST_DISPLAY_KEY, true);
		mergedQuestionMarkGO.SetActive(isMergedFirstTime);

		// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
		// Length minus 1 and any of the ten keys can be chosen.
		LocalizationKeys feedbackKey = feedbackKeys[UnityEngine.Random.Range(0, feedbackKeys.Length)];
		feedbackText.text = ServiceLocator.GetLocalization().GetString(feedbackKey);
		
		// Zeroing here lets the tweens in OnMenuDidAppear count up from 0, and leaves the texts
		// parseable by int.Parse in SetCircleProgress.
		SetScore(0, false);
		SetCircleProgress(coinsGainedText, coinCircle, 0, 0, false);
		SetCircleProgress(mergeCountText, mergeCircle, 0, 0, false);

		// Shows the level state from before RewardExperience adds this game's experience.
		levelWidget.level = MergedServiceProvider.GetService<LevelManager>().level;
		levelWidget.progress = MergedServiceProvider.GetService<LevelManager>().progress;
	}

	internal override void OnMenuDidAppear()
	{
		base.OnMenuDidAppear ();

		if (_didAnimate) {
			return;
		}

		SetScore(score, true);
		// Both circles fill to 1 whatever the value; only the number shown differs.
		SetCircleProgress(coinsGainedText, coinCircle, coin, 1, animateCircles);
		SetCircleProgress(mergeCountText, mergeCircle, merge, 1, animateCircles);

		_didAnimate = true;

		// The grid is hidden on screen before the screenshots are taken; TakeScreenshot still
		// receives it, along with each entry's includeGrid flag.
		gridGO.SetActive(false);

		sharePanel.OnMenuDidAppear();
		// Because of the _didAnimate guard, this runs once per menu instance, so each share
		// handler is attached once. A share then records the content's ID under a social event.
		foreach (ShareContent content in sharePanel.shareContents) {
			content.OnShareImage += delegate(ShareContent sender, Texture2D texture) {
				bool shared = ShareImage(texture);
				if (shared) {
					ServiceLocator.GetAnalytics().TrackEvent("social", new Dictionary<string, string>() { { "type", "share" }, { "content", sender.ID } });
				}
			};
		}

		foreach (ShareImageInfo shareInfo in shareInfos) {
			// Both index tests are true for the entry at index 0, so those two flag arguments
			// differ only for the first share image.
			sharePanel.TakeScreenshot(shareInfo.prefab, gridGO, score, merge, shareInfo.offset, shareInfo.ID, Array.IndexOf(shareInfos, shareInfo) == 0, shareInfo.includeGrid, Array.IndexOf(shareInfos, shareInfo) == 0);
		}

		// Called last, so any experience or level-up event it causes reaches the handlers
		// subscribed in Awake after the result tweens have started.
		RewardExperience();
	}

	internal override void Present (Action onComplete)
	{
		// There is no transition; completion is reported at once.
		onComplete ();
	}

	internal override bool HandleBackButton ()
	{
		OnHome();
		// Returning true marks the back press as handled after going home.
		return true;
	}

	// Private methods

	void SetScore(int score, bool animated) {
		if (!animated) {
			scoreText.text = score.ToString();
		} else {
			LeanTween.value(gameObject, delegate(float value) {
				// For example, a score of 250 with the eased value at 0.5 shows 125; the
				// completion callback writes the exact score as the final text.
				scoreText.text = Mathf.CeilToInt(score * value).ToString();
			}, 0, 1, 1).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
				scoreText.text = score.ToString();
			});
		}
	}

	void SetCircleProgress(Text targetText, Image targetCircle, int targetValue, float targetProgress, bool animated) {
		if (!animated) {
			targetText.text = targetValue.ToString();
			targetCircle.fillAmount = targetProgress;
		} else {
			float duration = 1f;
			// The fill starts from its current amount, which OnMenuWillAppear set to 0.
			float currentFillAmount = targetCircle.fillAmount;

			LeanTween.value(gameObject, delegate(float value) {
				targetCircle.fillAmount = value;
			}, currentFillAmount, targetProgress, duration).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
				targetCircle.fillAmount = targetProgress;
			});

			// The text must hold a plain integer; a non-numeric value makes int.Parse throw.
			int textValue = int.Parse(targetText.text);
			// Counting resumes from the shown number. For example, text 10 with a target of 40
			// starts at 0.25, so the first frame shows 10. A target of 0 avoids a division by
			// zero, and the text stays 0.
			float beginProgress = targetValue != 0 ? (float)textValue / targetValue : 0;
			LeanTween.value(gameObject, delegate(float value) {
				targetText.text = Mathf.CeilToInt(targetValue * value).ToString();
			}, beginProgress, 1, duration).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
				targetText.text = targetValue.ToString();
			});
		}
	}

	void OnLevelUp(int olderLevel, int newLevel) {
		// In Vanilla mode, level-ups are not animated here at all.
		if (Configuration.DefaultConfiguration.gameMode != Configuration.Mode.Vanilla){
			EventSystem eventSystem = EventSystem.current;
			// UI input stays off until the animation callback has granted the coin reward and
			// presented its popup.
			eventSystem.enabled = false;
			levelWidget.AnimateLevelUp(olderLevel, newLevel, MergedServiceProvider.GetService<LevelManager>().progress, () => {
				MergedServiceProvider.GetService<LevelManager>().RewardCoinsAndPresentPopup(_menuManager);
				eventSystem.enabled = true;
			});
		}
	}

	void OnExperienceUpdate(int newExperience) {
		// Only the current progress is passed; the newExperience argument is not used.
		levelWidget.AnimateExperienceGain(MergedServiceProvider.GetService<LevelManager>().progress);
	}

	void RewardExperience() {
		int piecesPlaced = MergedServiceProvider.GetService<DataTracker>().piecesPlaced;
		MergedServiceProvider.GetService<LevelManager>().RewardExperience(piecesPlaced);
	}
}
