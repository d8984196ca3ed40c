// Stands in for the native side of the SDK plug-ins: their answers reach Unity on a later frame
// (UnitySendMessage), so the SDK stand-ins queue them here; a hidden object delivers them in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class SdkCallbacks : MonoBehaviour
{
    private static SdkCallbacks _instance;
    private readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();
    private int _frame;

    /// <summary>Runs the action in the Update of the frame that comes `frames` frames later (at least 1).</summary>
    public static void After(int frames, Action action)
    {
        if (_instance == null)
        {
            var go = new GameObject("SdkCallbacks");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<SdkCallbacks>();
        }
        _instance._pending.Add(new KeyValuePair<int, Action>(_instance._frame + Math.Max(1, frames), action));
    }

    private void Update()
    {
        _frame++;
        // One at a time, so an answer that throws does not drop the others (each is its own message in Unity).
        KeyValuePair<int, Action> due;
        while ((due = _pending.Find(p => p.Key <= _frame)).Value != null)
        {
            _pending.Remove(due);
            due.Value();
        }
    }
}
