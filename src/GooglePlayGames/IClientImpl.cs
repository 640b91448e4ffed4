using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
    /// <summary>
    /// Internal hook over native calls; GetPlayerStats reports through a callback with a status
    /// code instead of returning.
    /// </summary>
    internal interface IClientImpl
    {
        PlatformConfiguration
            CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);

        TokenClient CreateTokenClient(bool reset);

        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
    }
}
