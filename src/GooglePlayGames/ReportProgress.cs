/*
 * Internal delegate taking an ID, a double progress value and a bool callback.
 */
using GooglePlayGames.Native.PInvoke;
using System;


namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
