using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using GameCore.Data;
using GameCore.Net.Rest.Server;
using GameSimulation.Utils;
using Google.Protobuf;
using UnityEngine;

namespace GameSimulation.Core
{
    /// <summary>
    /// The IGameHost of a Photon room plugin: events go from the server (sender 0) to the room's actors as
    /// the bytes of their message, the log goes to the console, and the calls towards the game backend go to
    /// it in the server protocol: a POST of a RequestContainer to BackendUrl + "/server/...", answered by a
    /// ResponseContainer. The call runs off the caller's thread; its callback runs on the answer, as the
    /// plugin takes it (RunAnswer).
    /// </summary>
    public abstract class PluginGameHost : IGameHost
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static uint _lastRequestId;

        /// <summary>
        /// The game backend's base URL, without a trailing slash: a setting of the start; there is no default
        /// address.
        /// </summary>
        public static string BackendUrl;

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
            var data = new Game.Types.StartMatch { MapId = map };
            data.Characters.Add(characters);
            Post("/server/startMatch", data, answer =>
            {
                if (answer != null)
                    MatchId = StateMatch.Parser.ParseFrom(answer).MatchId;
                callback(answer != null);
            });
        }

        public void SendUseItem(Game.Types.UseItem data)
        {
            Post("/server/useItem", data, null);
        }

        public void SendMatchResults(List<Game.Types.Result.Types.MatchResult> results, Action callback)
        {
            var data = new Game.Types.Result { MatchId = MatchId };
            data.Results.Add(results);
            // On failure the callback is never invoked, as the client's host does.
            Post("/server/result", data, answer =>
            {
                if (answer != null)
                    callback();
            });
        }

        public void SendMatchStats(float survLevel, int manLevel, int alive, int survLeft, int manLeft)
        {
            Post("/server/matchStats", new Game.Types.MatchStats
            {
                MatchId = MatchId, SurvLevel = survLevel, ManLevel = manLevel, Alive = alive, SurvLeft = survLeft, ManLeft = manLeft
            }, null);
        }

        /// <summary>
        /// Asks the backend for the user of the client's token and keeps the answer in UsersStatesCache; the
        /// callback runs on the answer, the cache as it is when there is none.
        /// </summary>
        protected void GetUserInfo(string token, Action callback)
        {
            Post("/server/getUserInfo", new Game.Types.GetUserInfo { Token = token }, answer =>
            {
                if (answer != null)
                {
                    var user = StateUser.Parser.ParseFrom(answer);
                    UsersStatesCache.Inst.Set(user.Id, user);
                }
                callback();
            });
        }

        /// <summary>
        /// Runs a callback of the backend's answer on the thread that got it; a plugin whose state only its own
        /// timer touches hands the callback over to it.
        /// </summary>
        protected virtual void RunAnswer(Action callback)
        {
            callback();
        }

        /// <summary>
        /// Sends the call on a thread of the pool; onAnswer gets the answer's data, or null when the backend
        /// gave none or answered an error (which is logged).
        /// </summary>
        private void Post(string path, IMessage message, Action<ByteString> onAnswer)
        {
            var container = new RequestContainer { RequestId = Interlocked.Increment(ref _lastRequestId), Data = message.ToByteString() };
            Task.Run(async () =>
            {
                ByteString data = null;
                try
                {
                    var content = new ByteArrayContent(container.ToByteArray());
                    content.Headers.ContentType = new MediaTypeHeaderValue(global::GameCore.Net.Rest.RestBase.ContentType);
                    var response = await Http.PostAsync(BackendUrl + path, content);
                    response.EnsureSuccessStatusCode();
                    var answer = ResponseContainer.Parser.ParseFrom(await response.Content.ReadAsByteArrayAsync());
                    if (answer.ErrorCode == 0)
                        data = answer.Data;
                    else
                        Log(path + ": error " + answer.ErrorCode + " (" + answer.ErrorData + ")");
                }
                catch (Exception e)
                {
                    Log(path + " failed: " + e.Message);
                }
                if (onAnswer != null)
                    RunAnswer(() => onAnswer(data));
            });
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
