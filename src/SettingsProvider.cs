/*
 * Holds the app's settings in memory, loads them from the database at Start, and writes each
 * change back. Start builds one SettingsValue per SettingsType, seeded from the stored value or a
 * default. The typed getters check a setting's declared type before returning its value.
 * SetSetting updates the value, persists it, then calls that setting's listeners, and Destroy
 * drops the listeners and entries. Every other public method reads settingsObjects, so Start must
 * have run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Assets.Scripts.Framework.Services;

class SettingsProvider : Provider, Settings
{
  /// <summary>
  /// Filled only in Start. For a key missing from it, listener calls and SetSetting do nothing and
  /// the getters throw.
  /// </summary>
  Dictionary<SettingsType, ISettingsValue> settingsObjects;
  public SettingsProvider() { }

  public new void Awake()
  {
  }

  /// <summary>
  /// Sound defaults to on, language to the system language, and ads to enabled; stored values
  /// override these defaults. Language is declared ENUM and is stored as an int.
  /// </summary>
  public new void Start()
  {
    // Create all types of settings objecs. Better to compile then to have a json and load.. multiple file io.
    settingsObjects = new Dictionary<SettingsType, ISettingsValue>
    {
      { SettingsType.SFX, new SettingsValue("key_sndEnabled", SettingsValue.Type.BOOL, getDBData("key_sndEnabled", true, SettingsValue.Type.BOOL)) },
      { SettingsType.LANGUAGE, new SettingsValue("key_language", SettingsValue.Type.ENUM, getDBData("key_language", Application.systemLanguage.ToLanguage(), SettingsValue.Type.ENUM)) },
      { SettingsType.ADS_ENABLED, new SettingsValue("ads_enabled", SettingsValue.Type.BOOL, getDBData("ads_enabled", true, SettingsValue.Type.BOOL)) }
    };
  }

  public new void Destroy()
  {
    // Clears every value's listener list before emptying the dictionary. Afterwards the getters
    // throw and SetSetting does nothing.
    foreach(KeyValuePair<SettingsType, ISettingsValue> kvp in settingsObjects)
      kvp.Value.Clear();
    
    settingsObjects.Clear();
  }

  public void AddSettingsListener(SettingsType type, System.Action listener)
  {
    // Adding the same listener twice registers it twice, so it runs twice per change; Remove takes
    // out one registration at a time.
    if(settingsObjects.ContainsKey(type))
      settingsObjects[type].GetListeners().Add(listener);
  }

  public void RemoveSettingsListener(SettingsType type, System.Action listener)
  {
    if(settingsObjects.ContainsKey(type))
      settingsObjects[type].GetListeners().Remove(listener);
  }

  public void SetSetting(SettingsType type, object value)
  {
    // The value is set, then stored, then the listeners are called, so a listener reading the
    // setting sees the new value. An unknown type is ignored without error.
    if(settingsObjects.ContainsKey(type))
    {
      settingsObjects[type].SetValue(value);
      setDBData(settingsObjects[type]);
      List<System.Action> listeners = settingsObjects[type].GetListeners();
      notifyListeners(listeners);
    }
  }

  public T GetSettingEnum<T>(SettingsType type)
  {
    if(settingsObjects.ContainsKey(type))
    {
      // Throws when the type is missing or not ENUM; the stored object is cast directly to T.
      if(settingsObjects[type].GetSettingType() != SettingsValue.Type.ENUM)
        throw new Exception("No Settings of type : " + type + "does not hold ENUM value");
      
      return (T)settingsObjects[type].GetValue();
    }  

    throw new Exception("No Settings of type : " + type);
  }

  public int GetSettingInt(SettingsType type)
  {
    if(settingsObjects.ContainsKey(type))
    {
      // None of the settings Start creates is INT, so for each of them this check throws.
      if(settingsObjects[type].GetSettingType() != SettingsValue.Type.INT)
        throw new Exception("No Settings of type : " + type + "does not hold INT value");

      return Convert.ToInt32(settingsObjects[type].GetValue());
    }  

    throw new Exception("No Settings of type : " + type);
  }

  public bool GetSettingBool(SettingsType type)
  {
    if(settingsObjects.ContainsKey(type))
    {
      if(settingsObjects[type].GetSettingType() != SettingsValue.Type.BOOL)
        throw new Exception("No Settings of type : " + type + "does not hold BOOL value");

      return Convert.ToBoolean(settingsObjects[type].GetValue());
    }

    throw new Exception("No Settings of type : " + type);
  }

  object getDBData(string settingDBKey, object defaultValue, SettingsValue.Type settingsValueType)
  {
    DB db = ServiceLocator.GetDB();

    // Picks the database reader by declared type and passes the default converted to match; ENUM
    // defaults are unboxed as int. Any other type returns null.
    if(settingsValueType == SettingsValue.Type.BOOL)
      return db.GetBool(settingDBKey, Convert.ToBoolean(defaultValue));
    else if(settingsValueType == SettingsValue.Type.INT)
      return db.GetInt(settingDBKey, Convert.ToInt32(defaultValue));
    else if(settingsValueType == SettingsValue.Type.ENUM)
      return db.GetInt(settingDBKey, (int)defaultValue);

    return null;
  }

  void setDBData(ISettingsValue settingValue)
  {
    DB db = ServiceLocator.GetDB();

    // Writes with the setter that matches the declared type; ENUM values are unboxed as int.
    if(settingValue.GetSettingType() == SettingsValue.Type.BOOL)
      db.SetBool(settingValue.GetDBKey(), Convert.ToBoolean(settingValue.GetValue()), true);
    else if(settingValue.GetSettingType() == SettingsValue.Type.INT)
      db.SetInt(settingValue.GetDBKey(), Convert.ToInt32(settingValue.GetValue()), true);
    else if(settingValue.GetSettingType() == SettingsValue.Type.ENUM)
      db.SetInt(settingValue.GetDBKey(), (int)settingValue.GetValue(), true);
  }

  void notifyListeners(List<System.Action> listeners)
  {
    // Iterates over a copy of the list, so listeners that add or remove listeners while being
    // notified do not disturb this loop. Null entries are skipped.
    Action[] listenersLocal = new Action[listeners.Count];
    listeners.CopyTo(listenersLocal);
    
    for(int x = 0; x < listenersLocal.Length; x++)
    {
      if(listenersLocal[x] != null)
        listenersLocal[x]();
    }
  }
}

/// <summary>
/// One setting: its database key, declared type, current value held as an object, and listener
/// list.
/// </summary>
class SettingsValue : ISettingsValue
{
  public enum Type { INT = 0, BOOL = 1, ENUM = 2}
 
  public string dbKey;
  public object value;
  public List<Action> listeners;
  public Type type;

  public SettingsValue(string dbKey, Type settingType, object value)
  {
    this.dbKey = dbKey;
    this.value = value;
    type = settingType;
    listeners = new List<Action>();
  }

  public List<Action> GetListeners()
  {
    return listeners;
  }

  public void SetValue(object value)
  {
    this.value = value;
  }

  public object GetValue()
  {
    return value;
  }

  public string GetDBKey()
  {
    return dbKey;
  }

  public Type GetSettingType()
  {
    return type;
  }

  public void Clear()
  {
    listeners.Clear();
    // The list is set to null after clearing, so GetListeners returns null from then on.
    listeners = null;
  }
}
