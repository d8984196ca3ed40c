using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;

public class ButtonAudio : MonoBehaviour 
{
	/// <summary>
	/// SILENT plays nothing and NONE plays CLICK; any other value is played as is.
	/// </summary>
	public AudioService.Dictionary.Effect effect;

	void Awake()
	{
		var button = GetComponent<Button> ();
		button.onClick.AddListener (OnClick);
	}

	void OnClick()
	{
		if (effect == AudioService.Dictionary.Effect.SILENT) 
		{
			return;
		}

		if (effect == AudioService.Dictionary.Effect.NONE) 
		{
			ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.CLICK);
		}
		else
		{
			ServiceLocator.GetAudio().PlayEffect(effect);
		}
	}
}
