/*
 * Handles a settings panel's buttons: the sound and notification toggles, a support mail, social
 * pages, purchase restore, and the language and about menus. Most actions send an analytics event
 * through SendUIEvent. UpdateUI refreshes the toggle icons after each toggle and when the menu
 * appears. Opening and closing resize the panel by tweening its RectTransform offsets between
 * GetClosedSize and GetExtendedSize.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.StoreSystem;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : ExpandingMenu
{
	public ToggleSprites soundSprites;
	public ToggleSprites notificationSprites;
	public Button soundButton;
	public Button notificationButton;
	public Button restorePurchaseButton;

	protected override void Awake()
	{
		base.Awake();
		// Hidden at start; nothing in this class shows it again.
		restorePurchaseButton.gameObject.SetActive(false);
	}

	public void OnSoundToogle()
	{
		var settings = ServiceLocator.GetSettings();
		var state = !settings.GetSettingBool(SettingsType.SFX);

		settings.SetSetting(SettingsType.SFX, state);
		// Flushed right after the change, so the new SFX value is stored at once.
		ServiceLocator.GetDB().Flush();

		UpdateUI();

		SendUIEvent("sound", state ? "true" : "false");

		string text = state ? ServiceLocator.GetLocalization().GetString(LocalizationKeys.SOUNDS_ON) : ServiceLocator.GetLocalization().GetString(LocalizationKeys.SOUNDS_OFF);
		FloatingTextManager.CreateFloatingText(text, soundButton.transform.position + new Vector3(0f, 25f, 0f));
	}

	public void OnNotificationToggle()
	{
		var notification = ServiceLocator.GetNotification();
		notification.isEnabled = !notification.isEnabled;

		UpdateUI();

		SendUIEvent("notification", notification.isEnabled ? "true" : "false");

		string text = notification.isEnabled ? ServiceLocator.GetLocalization().GetString(LocalizationKeys.NOTIFICATIONS_ON) : ServiceLocator.GetLocalization().GetString(LocalizationKeys.NOTIFICATIONS_OFF);
		FloatingTextManager.CreateFloatingText(text, notificationButton.transform.position + new Vector3(0f, 25f, 0f));
	}

	public void OnContact()
	{
		string subject = "Merged%20Support";
		string body = "User%20ID:%20" + ServiceLocator.GetUserService().GetUserID() + WWW.EscapeURL("\n") +
			"Version:%20" + AppSettings.version + "(" + AppSettings.buildNumber + ")" + WWW.EscapeURL("\n\n") +
			"Type%20your%20message%20here:" + WWW.EscapeURL("\n\n");
		Application.OpenURL("mailto:support@mergedgame.example?subject=" + subject + "&body=" + body);

		SendUIEvent("contact");
	}

	public void OnFacebook()
	{
		// Only Android and iOS open the page and log the event; other platforms do nothing.
		switch(Application.platform)
		{
			case RuntimePlatform.Android:
				Application.OpenURL("https://www.facebook.com/ExampleGame");
				SendUIEvent("facebook");
				break;
			case RuntimePlatform.IPhonePlayer:
				Application.OpenURL("https://www.facebook.com/ExampleGame");
				SendUIEvent("facebook");
				break;
		}
	}

	public void OnTwitter()
	{
		switch(Application.platform)
		{
			case RuntimePlatform.Android:
				Application.OpenURL("https://twitter.com/ExampleGame");
				SendUIEvent("twitter");
				break;
			case RuntimePlatform.IPhonePlayer:
				Application.OpenURL("https://twitter.com/ExampleGame");
				SendUIEvent("twitter");
				break;
		}
	}

	public void OnRestorePurchases()
	{
		SendUIEvent("restorePurchase");

		LoadingCircle.Show();
		ServiceLocator.GetStore().RestorePurchases((success, restoredItems) =>
		{
			LoadingCircle.Hide();
			if(success)
			{
				// A successful restore that returns no items is shown as an error.
				if((restoredItems == null) || (restoredItems.Length == 0))
				{
					var popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
					popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.RESTORE_ERROR);
					popup.ShowSingleButton();
				}
				else
				{
					var message = string.Empty;

					// message collects the restored items in quotes, joined by the localized
					// "and"; with both restored it reads " '<remove ads>' <and> '<coin doubler>'".
					if(restoredItems.Where(p => p.type == StoreType.REMOVE_ADS).Count() > 0)
					{
						MergedServiceProvider.GetService<StoreManager>().OnBuyRemoveAds();
						message += " '" + ServiceLocator.GetLocalization().GetString(LocalizationKeys.REMOVE_ADS) + "'";
					}

					// Either doubler product type unlocks the coin doubler.
					if((restoredItems.Where(p => p.type == StoreType.COIN_DOUBLER).Count() > 0) || (restoredItems.Where(p => p.type == StoreType.COIN_DOUBLER_VALUE).Count() > 0))
					{
						MergedServiceProvider.GetService<StoreManager>().OnBuyCoinDoubler();

						if(message.Length > 0)
						{
							message += " " + ServiceLocator.GetLocalization().GetString(LocalizationKeys.AND);
						}

						message += " '" + ServiceLocator.GetLocalization().GetString(LocalizationKeys.COIN_DOUBLER) + "'";
					}
					var popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
					popup.infoText.text = string.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.RESTORE_SUCCESS), message);
					popup.ShowSingleButton();
				}
			}
			else
			{
				var popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
				popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.STORE_CONNECTION_ERROR);
				popup.ShowSingleButton();
			}
		});
	}

	public void OnChangeLanguage()
	{
		// Settings is popped before the language menu is presented, so the two are not stacked.
		_menuManager.Pop();
		_menuManager.PresentMenu(MenuSystem.MenuType.Language);
	}

	public void OnAboutUs()
	{
		SendUIEvent("about");

		_menuManager.PresentMenu(MenuSystem.MenuType.AboutUs);
	}

	public void OnClose()
	{
		Close();
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();
		UpdateUI();
	}

	protected override Vector2 GetExtendedSize()
	{
		// The extended size moves the top offset down by 200 units and keeps the left offset.
		return new Vector2(_rectTransform.offsetMin.x, _rectTransform.offsetMax.y - 200);
	}

	protected override Vector2 GetClosedSize()
	{
		return new Vector2(_rectTransform.offsetMin.x, _rectTransform.offsetMax.y);
	}

	protected override void Animate(Vector2 initialSize, Vector2 finalSize, float duration, System.Action onComplete)
	{
		// Two tweens with the same duration and ease run together, one on offsetMin.x and one on
		// offsetMax.y. Only the y tween's completion calls onComplete.
		LeanTween.value(gameObject, (float value) =>
					{
						_rectTransform.offsetMin = new Vector2(value, _rectTransform.offsetMin.y);
					}, initialSize.x, finalSize.x, duration).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
					{
						_rectTransform.offsetMin = new Vector2(_extendedSize.x, _rectTransform.offsetMin.y);
					});

		LeanTween.value(gameObject, (float value) =>
		{
			_rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, value);
		}, initialSize.y, finalSize.y, duration).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
		{
			_rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, _extendedSize.y);
			onComplete();
		});
	}

	void UpdateUI()
	{
		var notification = ServiceLocator.GetNotification();
		// The icon is the button's first child Image; SetNativeSize refits it to the new sprite.
		var notificationImage = notificationButton.transform.GetChild(0).GetComponent<Image>();
		notificationImage.sprite = notification.isEnabled ? notificationSprites.onSprite : notificationSprites.offSprite;
		notificationImage.SetNativeSize();

		var settings = ServiceLocator.GetSettings();
		var soundImage = soundButton.transform.GetChild(0).GetComponent<Image>();
		soundImage.sprite = settings.GetSettingBool(SettingsType.SFX) ? soundSprites.onSprite : soundSprites.offSprite;
		soundImage.SetNativeSize();
	}

	/// <summary>
	/// state defaults to empty for buttons that have no on/off value.
	/// </summary>
	void SendUIEvent(string buttonName, string state = "")
	{
		ServiceLocator.GetAnalytics().TrackEvent("ui",
												 new System.Collections.Generic.Dictionary<string, string>() { { "type", "settings" }, { "button", buttonName }, { "state", state } });
	}
}
