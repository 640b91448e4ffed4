using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameCore.Data;
using GameCore.Net.Rest.Server;
using GameSimulation.Utils;
using Google.Protobuf;
using UnityEngine;

namespace GameSimulation.Core
{
    /// <summary>
    /// The IGameHost of a Photon room plugin: events go from the server (sender 0) to the room's actors as
    /// the bytes of their message, the log goes to the console, and the calls towards the game backend are
    /// logged and answered at once (the backend takes the match as it is).
    /// </summary>
    public abstract class PluginGameHost : IGameHost
    {
        private static long _lastMatchId;

        protected IPluginHost Room { get; set; }

        public long MatchId { get; private set; }

        public void Log(string text)
        {
            Debug.Log("[" + Room.RoomName + "] " + text);
        }

        public void BroadcastEvent(byte evCode, IMessage message)
        {
            BroadcastEvent(Room.Actors.Select(actor => actor.ActorNr).ToList(), evCode, message);
        }

        public void BroadcastEvent(IList<int> recieverActors, byte evCode, IMessage message)
        {
            Room.SendEvent(recieverActors, evCode, message != null ? message.ToByteArray() : null);
        }

        public void SendStartMatch(int map, Dictionary<long, int> characters, Action<bool> callback)
        {
            MatchId = Interlocked.Increment(ref _lastMatchId);
            Log("Match " + MatchId + " on map " + map + ": " + string.Join(", ", characters.Select(pair => pair.Key + "/" + pair.Value)));
            callback(true);
        }

        public void SendUseItem(Game.Types.UseItem data)
        {
            Log("Use item: " + data);
        }

        public void SendMatchResults(List<Game.Types.Result.Types.MatchResult> results, Action callback)
        {
            foreach (var result in results)
                Log("Match " + MatchId + " result: " + result);
            callback();
        }

        public void SendMatchStats(float survLevel, int manLevel, int alive, int survLeft, int manLeft)
        {
            Log("Match " + MatchId + " stats: survivors' level " + survLevel + ", maniac's level " + manLevel + ", alive " + alive + ", survivors left " + survLeft + ", maniacs left " + manLeft);
        }

        /// <summary>
        /// The league bonus of the user's three best characters of league 2 or higher.
        /// </summary>
        public int GetRankBonus(long userId)
        {
            var user = UsersStatesCache.Inst.Get(userId);
            if (user == null)
                return 0;

            return user.Characters.Values.Select(character => character.League).Where(league => league >= 2)
                .OrderByDescending(league => league).Take(3)
                .Sum(league => Config.Inst.Leagues.ContainsKey(league) ? Config.Inst.Leagues[league].bonus : 0);
        }
    }
}
