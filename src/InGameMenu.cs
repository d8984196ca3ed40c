/*
 * Keeps the in-game header showing the current score, the high score and the coin balance. These
 * are updated by SCORE_UPDATE messages from the message bus and by listeners on the high-score and
 * finance services, all registered in Start and removed in OnDestroy. The coin text and icon are
 * tinted when the coin doubler is owned, and this is rechecked on each store update. On appearing,
 * the menu either shows a forced-update popup at once or subscribes to be told about an update
 * later. Pause and the back button publish GAME_PAUSE.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MenuSystem;
using Assets.Scripts.Framework.Services;

public class InGameMenu : Menu, MessageBus.Subscriber {
	public Text scoreText;
	public Text highScoreText;
	public Text coinText;
	public Image coinIcon;
    public Text replacePieceBoosterPriceText;
	public Button replacePieceBoosterButton;
	public GameObject questionMarkGO;
	public TrashCan trashCan;

	/// <summary>
	/// Cached in Start, so OnDestroy unsubscribes from the same bus instance it subscribed to.
	/// </summary>
	MessageBus _messageBus;
	StoreManager _storeManager;

	// MonoBehaviour

	void Awake() {
		// Placeholder text until Start reads the real values from the services.
		scoreText.text = "0";
		highScoreText.text = "0";
		coinText.text = "0";
	}

	void Start() {
		_messageBus = MergedServiceProvider.GetService<MessageBus>();
		_messageBus.Subscribe(MessageBus.Topic.SCORE_UPDATE, this);

		scoreText.text = MergedServiceProvider.GetService<IScoreManager>().rawScore.ToString();
		highScoreText.text = ServiceLocator.GetHighScore().GetHighScore().ToString();
		coinText.text = ServiceLocator.GetFinance().GetBalance().ToString();

		ServiceLocator.GetHighScore().AddListener(OnHighScoreUpdate);
		ServiceLocator.GetFinance().AddBalanceUpdateListener(OnBalanceUpdate);

		// Applies the tint once for the current store state; later changes arrive through
		// OnStoreUpdate.
		UpdateCoinColor();
		// Kept, as the bus is: the scene's services may be unbound before this menu's OnDestroy.
		_storeManager = MergedServiceProvider.GetService<StoreManager>();
		_storeManager.OnStoreUpdate += HandleOnStoreUpdate;
	}

	void OnDestroy() {
		_messageBus.Unsubscribe(MessageBus.Topic.SCORE_UPDATE, this);
		ServiceLocator.GetHighScore().RemoveListener(OnHighScoreUpdate);
		ServiceLocator.GetFinance().RemoveBalanceUpdateListener(OnBalanceUpdate);
		_storeManager.OnStoreUpdate -= HandleOnStoreUpdate;
		// Removing a handler that was never added has no effect on a C# event, so this is harmless
		// when OnMenuDidAppear did not subscribe.
		MergedServiceProvider.GetService<UpdateManager>().OnUpdateAvailable -= HandleOnUpdateAvailable;
	}

	// Public

	public void OnStarterPack() {
		_menuManager.PresentMenu(MenuType.StarterPack);
	}

	public void OnPause() {
		// Passes this menu as the event's sender.
		MessageBus.Event e = new MessageBus.Event(MessageBus.Topic.GAME_PAUSE, this);
		MergedServiceProvider.GetService<MessageBus>().Publish(e);
	}

	// Menu

	internal override void Present (Action onComplete)
	{
		onComplete ();
	}

	internal override bool HandleBackButton ()
	{
		OnPause();
		// The back button is always consumed and treated as a pause.
		return true;
	}

	internal override void OnMenuDidAppear ()
	{
		base.OnMenuDidAppear ();

		UpdateManager updateManager = MergedServiceProvider.GetService<UpdateManager>();
		// There are three cases. An update that is already known but not yet announced is shown
		// now and marked as handled manually. An update not yet known leads to a subscription.
		// Once listeners have been notified, nothing happens.
		if (updateManager.isUpdateAvailable && !updateManager.didNotifyListeners) {
			HandleOnUpdateAvailable(null);
			updateManager.OnHandleUpdateManually();
		} else if (!updateManager.didNotifyListeners) {
			updateManager.OnUpdateAvailable += HandleOnUpdateAvailable;
		}
	}

	// Private methods

	void HandleOnStoreUpdate(object sender, EventArgs e) {
		UpdateCoinColor();
	}

	/// <summary>
	/// Only sets the doubler colors; without the doubler, the colors are left as they are.
	/// </summary>
	void UpdateCoinColor() {
		if (MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler){
			coinText.color = new Color(120f/255f, 90f/255f, 33f/255f);
			coinIcon.color = new Color(218f/255f, 155f/255f, 45f/255f);
		}
	}

	/// <summary>
	/// The version argument is not read, which is why OnMenuDidAppear can pass null.
	/// </summary>
	void HandleOnUpdateAvailable (string versionString) {
		GenericPopup popup = _menuManager.PresentMenu(MenuType.GenericPopup) as GenericPopup;
		if (popup != null) {
			popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.FORCE_UPDATE);
			// The action opens the store page and then calls Pop on the menu manager.
			popup.ShowActionButtons(() => {
				MergedServiceProvider.GetService<UpdateManager>().OpenStorePage();
				_menuManager.Pop();
			});
		}
	}

	public void OnEvent(MessageBus.Event anEvent) {
		switch (anEvent.topic) {
			case MessageBus.Topic.SCORE_UPDATE: {
				// Unboxing requires the stored value to be a boxed int; any other numeric type
				// throws InvalidCastException.
				int score = (int)anEvent.data["score"];
				OnScoreUpdate(score);
				break;
			}
		}
	}

	/// <summary>
	/// High scores arrive as a long, while the current score arrives as an int.
	/// </summary>
	void OnHighScoreUpdate(long score) {
		highScoreText.text = score.ToString();
	}

	void OnScoreUpdate(int score) {
		scoreText.text = score.ToString();
	}

	void OnBalanceUpdate(int coins) {
		coinText.text = coins.ToString();
	}
}
