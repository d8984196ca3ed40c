using System;
using Assets.Scripts.Framework.Services;


//Enumerate the different channels of settings in the game
//- TO ADD new settings, first add them here
public enum SettingsType
{
    /// <summary>
    /// Implicit values 0 to 2; append new channels so existing numbers stay the same.
    /// </summary>
    LANGUAGE,
    SFX,
	ADS_ENABLED
}

/// <summary>
/// Every value goes in through object-typed SetSetting, so the compiler never checks that a value
/// matches its channel.
/// </summary>
public interface Settings : Provider
{
    /// <summary>
    /// Adds a Action that gets called when the setting is changed.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="listener">The callback to call when setting is changed.</param>
    void AddSettingsListener(SettingsType type, Action listener);

    /// <summary>
    /// Removes a Action.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="listener">The callback to remove for that setting.</param>
    void RemoveSettingsListener(SettingsType type, Action listener);

    /// <summary>
    /// Generic method to set a setting
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="value">The value to set.</param>
    void SetSetting(SettingsType type, object value);

    /// <summary>
    /// Generic method to get a setting
    /// </summary>
    /// <returns>The setting.</returns>
    /// <param name="type">Type.</param>
    /// <typeparam name="T">Expected return type.</typeparam>
    T GetSettingEnum<T>(SettingsType type);

    /// <summary>
    /// Typed reads; the value stored for the channel must already be of the type the caller reads.
    /// </summary>
    int GetSettingInt(SettingsType type);

    bool GetSettingBool(SettingsType type);
}
