/*
 * Pause popup that freezes game time once it has fully appeared and restores it once it has fully
 * disappeared. It offers a sound toggle stored in the settings and publishes restart and go-home
 * events on the message bus, while resuming only pops the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;


public class PauseMenu : Popup
{

	public ToggleSprites		soundSprites;
	public Button				soundButton;

	public void OnSoundToggle()
	{
		var settings	= ServiceLocator.GetSettings();

		settings.SetSetting( SettingsType.SFX , !settings.GetSettingBool( SettingsType.SFX ) );

		ServiceLocator.GetDB().Flush();

		// UpdateUI reads the setting again, so the icon shows the value just stored.
		UpdateUI();
	}

	public void OnRestart()
	{	
		MessageBus.Event e	= new MessageBus.Event( MessageBus.Topic.GAME_RESTART , this , null );
		MergedServiceProvider.GetService< MessageBus >().Publish( e );
	}

	public void OnHome()
	{
		MessageBus.Event e	= new MessageBus.Event( MessageBus.Topic.GAME_GO_HOME , null , null );
		MergedServiceProvider.GetService< MessageBus >().Publish( e );
	}

	public void OnPlay()
	{
		_menuManager.Pop();
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();
		UpdateUI();
	}

	internal override void OnMenuDidAppear()
	{
		base.OnMenuDidAppear();
		Time.timeScale	= 0.0f;
	}

	internal override void OnMenuDidDisappear()
	{
		base.OnMenuDidDisappear();
		Time.timeScale	= 1.0f;
	}

	private void UpdateUI()
	{
		var settings	= ServiceLocator.GetSettings();
		// The icon is the button's first child, and SetNativeSize resizes it to the chosen sprite.
		var soundImage	= soundButton.transform.GetChild( 0 ).GetComponent< Image >();

		soundImage.sprite	= settings.GetSettingBool( SettingsType.SFX ) ? soundSprites.onSprite : soundSprites.offSprite;
		soundImage.SetNativeSize();
	}
}
