using Assets.Scripts.Framework.Services;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the available languages, one copy of languageButtonTemplate each (named "Language_" and
/// the language); choosing one switches to it and closes the menu.
/// </summary>
public class LanguageMenu : Popup
{
	public Button languageButtonTemplate;
	public Transform languageList;

	internal override void Init(IMenuManager menuManager)
	{
		base.Init(menuManager);

		languageButtonTemplate.gameObject.SetActive(false);
		foreach (Language language in ServiceLocator.GetLocalization().availableLanguages)
		{
			Language chosen = language;
			GameObject buttonGO = Instantiate(languageButtonTemplate.gameObject);
			buttonGO.name = "Language_" + language;
			buttonGO.transform.SetParent(languageList);
			buttonGO.SetActive(true);
			buttonGO.GetComponentInChildren<Text>(true).text = language.GetName();
			buttonGO.GetComponent<Button>().onClick.AddListener(() => OnLanguage(chosen));
		}
	}

	public void OnLanguage(Language language)
	{
		ServiceLocator.GetLocalization().ChangeLanguage(language);
		_menuManager.Pop();
	}
}
