using System;
using MenuSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Root of the MainMenu scene: Play starts a round, Settings and Store grow out of their buttons.
/// </summary>
public class MainMenu : Menu
{
	public RectTransform settingsButton;
	public RectTransform storeButton;

	public void OnPlay()
	{
		// A round started from here counts towards the starter-pack offer, as a restart does.
		StarterPackController.IncreaseNumberCounter();
		SceneManager.LoadScene("Game");
	}

	public void OnSettings()
	{
		SettingsMenu menu = _menuManager.PresentMenu(MenuType.Settings) as SettingsMenu;
		menu.initiatingRect = settingsButton;
	}

	public void OnStore()
	{
		StoreMenu menu = _menuManager.PresentMenu(MenuType.Store) as StoreMenu;
		menu.initiatingRect = storeButton;
	}

	public void OnStarterPack()
	{
		_menuManager.PresentMenu(MenuType.StarterPack);
	}

	// Menu

	internal override void Present(Action onComplete)
	{
		onComplete();
	}
}
