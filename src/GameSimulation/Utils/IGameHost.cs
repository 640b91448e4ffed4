using System;
using System.Collections.Generic;
using Google.Protobuf;

namespace GameSimulation.Utils
{
    /// <summary>
    /// What the lobby and the match simulation need from the process that hosts them (a Photon
    /// room plugin, or the client for an offline match): sending events to the room's actors,
    /// logging, and the match's calls to the game backend.
    /// </summary>
    public interface IGameHost : IConsole
    {
        long MatchId { get; }

        /// <summary>
        /// Sends the event to every actor of the room.
        /// </summary>
        void BroadcastEvent(byte evCode, IMessage message);

        void BroadcastEvent(IList<int> recieverActors, byte evCode, IMessage message);

        void SendStartMatch(int map, Dictionary<long, int> characters, Action<bool> callback);

        void SendUseItem(global::GameCore.Net.Rest.Server.Game.Types.UseItem data);

        /// <summary>
        /// The host calls back once the backend has taken the results.
        /// </summary>
        void SendMatchResults(List<global::GameCore.Net.Rest.Server.Game.Types.Result.Types.MatchResult> results, Action callback);

        void SendMatchStats(float survLevel, int manLevel, int alive, int survLeft, int manLeft);

        int GetRankBonus(long userId);
    }
}
