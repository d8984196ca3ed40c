/*
 * Keeps the Text component on the same GameObject showing the localized string for its key, and
 * refreshes it whenever the language changes.
 */
using System;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
	public LocalizationKeys key;
	public string defaultString;
	
	private Text _targetText;

	private void Awake()
	{
		// Requires a Text component on this GameObject. Awake runs before Start, so the field is
		// set before the first UpdateText.
		_targetText = this.GetComponent<Text>();
	}

	private void Start()
	{
		ServiceLocator.GetLocalization().OnLanguageChange += HandleOnLanguageChange;
		UpdateText();
	}

	private void OnDestroy()
	{
		// Unsubscribing here stops the service from calling back into a destroyed object.
		ServiceLocator.GetLocalization().OnLanguageChange -= HandleOnLanguageChange;
	}

	private void UpdateText()
	{
		_targetText.text = ServiceLocator.GetLocalization().GetString(key, defaultString);
	}

	private void HandleOnLanguageChange(object sender, EventArgs e)
	{
		UpdateText();
	}
}
