/*
 * Internal contract for a setting stored under a DB key, holding an untyped value, its setting
 * type, change listeners and a clear operation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal interface ISettingsValue
{

    List<Action> GetListeners();

    void SetValue(object value);
    object GetValue();

    string GetDBKey();

    SettingsValue.Type GetSettingType();

    void Clear();
}
