/*
 * Holds the strings of one language at a time, keyed by the integer value of a key enum supplied
 * at construction. A language is loaded from a text resource and swapped in whole, then announced
 * through OnLanguageChange and saved to settings. Start applies the language saved in settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services;
using UnityEngine;

class LocalizationProvider : Localization, Provider
{
	private Dictionary<int, string> _localizedFields       = new Dictionary<int, string>();
	private System.Type _keyEnumType;

	public event EventHandler OnLanguageChange;

	public LocalizationProvider(Language[] availableLanguages, System.Type keyEnumType)
	{
		this.availableLanguages = availableLanguages;
		_keyEnumType = keyEnumType;
	}

	/// <summary>
	/// Loads Resources/Localization/&lt;language&gt;. Each line that is not blank and does not
	/// start with '#' must read KEY##text. For "title ## Hi\n there", TITLE is parsed as a member
	/// of the key enum, and the literal backslash-n becomes a real newline. An unknown key, a
	/// repeated key or a line without "##" throws.
	/// </summary>
	private Dictionary<int, string> LoadLanguageFile(Language language)
	{
		TextAsset langFile = Resources.Load("Localization/" + language) as TextAsset;
		if (langFile == null)
		{
			return null;
		}

		Dictionary<int, string> fields = new Dictionary<int, string>();
		string[] lines = langFile.text.Split("\n"[0]);
		foreach (string line in lines)
		{
			if (!line.Trim().Equals(string.Empty) && !line.StartsWith("#"))
			{
				string[] keyAndText = System.Text.RegularExpressions.Regex.Split(line, "##");
				// Trimming the text also removes a trailing carriage return, which the split on
				// newline alone leaves behind.
				fields.Add((int) Enum.Parse(_keyEnumType, keyAndText[0].Trim().ToUpper()), keyAndText[1].Trim().Replace("\\n", "\n"));
			}
		}

		return fields;
	}



	public Language activeLanguage { get; private set; }

	public Language[] availableLanguages { get; private set; }

	public string GetString(Enum key)
	{
		return GetString(key, null);
	}

	/// <summary>
	/// A missing key returns defaultString, which is null when called through the one-argument
	/// overload.
	/// </summary>
	public string GetString(Enum key, string defaultString)
	{
		int keyInt = Convert.ToInt32(key);
		if (_localizedFields.ContainsKey(keyInt))
		{
			return _localizedFields[keyInt];
		}

		return defaultString;
	}

	/// <summary>
	/// State is left unchanged for the language already active, for one not in availableLanguages,
	/// or for one whose resource is missing. Listeners run before the setting is saved.
	/// </summary>
	public void ChangeLanguage(Language language)
	{
		if (activeLanguage == language)
		{
			return;
		}

		if (!availableLanguages.Contains(language))
		{
			return;
		}

		Dictionary<int, string> newLanguageFields = LoadLanguageFile(language);
		if (newLanguageFields != null)
		{
			_localizedFields = newLanguageFields;
			activeLanguage = language;
			if (OnLanguageChange != null)
			{
				OnLanguageChange(this, EventArgs.Empty);
			}
			ServiceLocator.GetSettings().SetSetting(SettingsType.LANGUAGE, language);
		}
	}
	public void Awake()
	{
	}

	public void Start()
	{
		Language language = ServiceLocator.GetSettings().GetSettingEnum<Language>(SettingsType.LANGUAGE);
		this.ChangeLanguage(language);
	}

	public void Destroy()
	{
	}
}
