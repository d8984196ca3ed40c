/*
 * Internal factory for a platform configuration and token clients, plus a player-stats fetch that
 * takes a native API client pointer and reports through a callback.
 */
using GooglePlayGames.Native.PInvoke;
using System;
using GooglePlayGames.BasicApi;


namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient(bool reset);

        void GetPlayerStats(IntPtr apiClient, Action<CommonStatusCodes, PlayGamesLocalUser.PlayerStats> callback);
    }
}
