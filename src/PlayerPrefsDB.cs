/*
 * Keeps values in Unity's PlayerPrefs and runs per-key listeners after each write. OnPause is
 * registered with SceneAttachment in Awake and records whether the app is in the background.
 * OnWrite, which every setter and Remove end in, uses that flag or the caller's save argument to
 * decide whether to flush before it calls the key's listeners. A caller that never passes save,
 * and sees no pause, gets its values to disk only through Destroy or an explicit Flush.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Framework.SceneAttach;
using UnityEngine;

/// <summary>
/// The DB over Unity's PlayerPrefs. A write with save: true, Flush, and the app going to the
/// background write the prefs to disk. Writes made while the app is in the background (the saved
/// game, the retention pause date) are written at once, since the app may be killed there.
/// Longs are kept as strings and bools as 0/1, the types PlayerPrefs lacks.
/// </summary>
public class PlayerPrefsDB : DB
{
    /// <summary>
    /// A key's list is created by its first AddKeyListener and stays, possibly empty, after its
    /// listeners are removed; adding the same action twice makes it run twice per write.
    /// </summary>
    private readonly Dictionary<string, List<Action>> _keyListeners = new Dictionary<string, List<Action>>();
    private bool _isPaused;

    public void Awake()
    {
        SceneAttachment.AddPauseListener(OnPause);
    }

    public void Start()
    {
    }

    public void Destroy()
    {
        SceneAttachment.RemovePauseListener(OnPause);
        // Unregisters before the final save, so writes made without save since the last pause are
        // still written.
        Flush();
    }

    private void OnPause(bool isPaused)
    {
        _isPaused = isPaused;
        if (isPaused)
        {
            // Only entering the background saves; coming back just clears the flag.
            Flush();
        }
    }

    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public void SetFloat(string key, float value, bool save = false)
    {
        PlayerPrefs.SetFloat(key, value);
        OnWrite(key, save);
    }

    public float GetFloat(string key, float defaultValue = 0f)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public void SetLong(string key, long value, bool save = false)
    {
        // Written with the invariant culture, so GetLong parses it back the same way whatever the
        // device locale is; 12345678901 is kept as the text "12345678901".
        PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        OnWrite(key, save);
    }

    public long GetLong(string key, long defaultValue = 0)
    {
        long value;
        // A missing key reads as an empty string and fails to parse, so it returns defaultValue,
        // as does a key holding text that is not a whole number or is outside the long range.
        return long.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public void SetInt(string key, int value, bool save = false)
    {
        PlayerPrefs.SetInt(key, value);
        OnWrite(key, save);
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public void SetString(string key, string value, bool save = false)
    {
        PlayerPrefs.SetString(key, value);
        OnWrite(key, save);
    }

    public string GetString(string key, string defaultValue = null)
    {
        // The HasKey check makes a missing key give defaultValue (null unless given) rather than
        // the empty string GetString returns by default.
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaultValue;
    }

    public void SetBool(string key, bool value, bool save = false)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        OnWrite(key, save);
    }

    public bool GetBool(string key, bool defaultValue = false)
    {
        // The default is passed as 1 or 0 so a missing key gives it back; any stored nonzero int
        // reads as true.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public void Remove(string key)
    {
        PlayerPrefs.DeleteKey(key);
        // Removal never forces a save unless the app is paused, but the key's listeners still run.
        OnWrite(key, false);
    }

    public void Flush()
    {
        PlayerPrefs.Save();
    }

    public void AddKeyListener(string key, Action onChange)
    {
        if (!_keyListeners.ContainsKey(key))
        {
            _keyListeners[key] = new List<Action>();
        }
        _keyListeners[key].Add(onChange);
    }

    public void RemoveKeyListener(string key, Action onChange)
    {
        if (_keyListeners.ContainsKey(key))
        {
            _keyListeners[key].Remove(onChange);
        }
    }

    private void OnWrite(string key, bool save)
    {
        // While paused, every write is saved at once, whatever save says.
        if (save || _isPaused)
        {
            Flush();
        }
        if (_keyListeners.ContainsKey(key))
        {
            // The copy lets a listener add or remove listeners of this key while the loop runs.
            foreach (Action listener in _keyListeners[key].ToArray())
            {
                listener();
            }
        }
    }
}
