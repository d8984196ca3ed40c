using System;
using UnityEngine;

public interface InitializeModelPopUp : Assets.Scripts.Framework.Services.Provider {

    event EventHandler OnLanguageChange;

    Language activeLanguage { get; }

    Language[] availableLanguages { get; }

    /// <summary>
    /// The overload with defaultString supplies fallback text for the key.
    /// </summary>
    string GetString(Enum key);

    string GetString(Enum key, string defaultString);

    void ChangeLanguage(Language language);
}
