using System;
using Assets.Scripts.Framework.Services;

/// <summary>
/// Data Base (DB): A persistent storage platform for the game.
/// </summary>
public interface DB : Provider {

    /// <summary>
    /// Checks if the given key is stored on the disk.
    /// </summary>
    /// <returns><c>true</c>, if key was known, <c>false</c> otherwise.</returns>
    /// <param name="key">Key.</param>
    bool HasKey(string key);

    /// <summary>
    /// Every setter takes a flush flag; passing true persists the value at once, otherwise the
    /// write waits for Flush. Each getter takes a def value to return when the key is absent.
    /// </summary>
    void SetFloat(string key, float value, bool save = false);
    float GetFloat(string key, float defaultValue = 0f);

    void SetLong(string key, long value, bool save = false);
    long GetLong(string key, long defaultValue = 0);

    void SetInt(string key, int value, bool save = false);
    int GetInt(string key, int defaultValue = 0);

    void SetString(string key, string value, bool save = false);
    string GetString(string key, string defaultValue = null);

    void SetBool(string key, bool value, bool save = false);
    bool GetBool(string key, bool defaultValue = false);

    void Remove(string key);

    void Flush();

    /// <summary>
    /// Listeners are registered per key, and removal needs the same delegate instance.
    /// </summary>
    void AddKeyListener(string key, Action onChange);
    void RemoveKeyListener(string key, Action onChange);

}
