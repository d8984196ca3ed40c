/*
 * Declares a provider contract for enum-keyed string lookup, selectable languages, and a change
 * notification event.
 */
using System;
using Assets.Scripts.Framework.Services;

public interface Localization : Provider
{
    event EventHandler OnLanguageChange;

    Language activeLanguage { get; }

    Language[] availableLanguages { get; }

    string GetString(Enum key);
    string GetString(Enum key, string defaultString);

    void ChangeLanguage(Language language);
}
