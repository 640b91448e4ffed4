/*
 * Acts as the game host for a match played against the REST server. Events go to the static
 * OnEventCall delegate, and match start, item use and results go through RestClient. The match id
 * returned at start is stored and later sent with the results. GetRankBonus sums the configured
 * league bonuses of the local profile's best characters.
 */
using System;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Net.Rest;
using GameSimulation.Utils;
using Google.Protobuf;

namespace GameCore.Multiplayer
{
    public class GameHost : IGameHost, IConsole
    {
        /// <summary>
        /// Must be assigned before either BroadcastEvent overload is called, since both invoke it
        /// directly.
        /// </summary>
        public static Action<byte, object> OnEventCall;

        public long MatchId { get; set; }

        public void Log(string text)
        {
            UnityEngine.Debug.Log(text);
        }

        public void BroadcastEvent(byte evCode, IMessage message)
        {
            OnEventCall(evCode, message);
        }

        /// <summary>
        /// The receiver list is not used; the event goes to the same delegate as the overload
        /// without it.
        /// </summary>
        public void BroadcastEvent(IList<int> recieverActors, byte evCode, IMessage message)
        {
            OnEventCall(evCode, message);
        }

        public void SendStartMatch(int map, Dictionary<long, int> characters, Action<bool> callback)
        {
            RestClient.Inst.CallNewbieStartMatch(map, characters, (success, matchId) =>
            {
                if (!success)
                {
                    callback(success);
                    return;
                }

                // Set only on success, so a failed start leaves the previous MatchId in place.
                MatchId = matchId;
                callback(success);
            });
        }

        public void SendUseItem(Net.Rest.Server.Game.Types.UseItem data)
        {
            // Only the local player's item use is sent, and uses by other users stop here.
            if (data.UserId != LevelController.me.playerData.userId)
                return;
            RestClient.Inst.CallNewbieUseItem(data);
        }

        public void SendMatchResults(List<Net.Rest.Server.Game.Types.Result.Types.MatchResult> results, Action callback)
        {
            RestClient.Inst.CallNewbieMatchResult(results, MatchId, success =>
            {
                UnityEngine.Debug.Log("SendMatchResults, success: " + success);
                // On failure the callback is never invoked.
                if (!success)
                    return;

                callback();
            });
        }

        public void SendMatchStats(float survLevel, int manLevel, int alive, int survLeft, int manLeft)
        {

        }

        public int GetRankBonus(long userId)
        {
            // Any user other than the current profile gets no bonus.
            if (Profile.Inst.value.UserId.value != userId)
                return 0;

            return GetRankBonus();
        }

        public static int GetRankBonus()
        {
            // Holds up to three characters of league 2 or higher and keeps the highest leagues
            // seen; min counts the free places.
            ICharacter[] chars = new ICharacter[3];
            int min = 3;

            var userChars = Profile.Inst.value.Characters.GetAll();
            foreach (ICharacter item in userChars)
            {
                int league = item.League.value;
                if (league < 2)
                    continue;

                if (min > 0)
                {
                    for (int i = 0; i < chars.Length; i++)
                    {
                        if (chars[i] != null)
                            continue;

                        chars[i] = item;
                        min--;
                        break;
                    }
                }
                else
                {
                    // Finds the place holding the lowest league below this character's. For
                    // example, with held leagues 2, 5, 3 and a league-4 character, index ends at 0
                    // (league 2), giving 4, 5, 3.
                    int index = -1;
                    int max = league;

                    for (int i = 0; i < chars.Length; i++)
                    {
                        if (chars[i].League.value >= max)
                            continue;

                        index = i;
                        max = chars[i].League.value;
                    }

                    // No held character has a lower league, so this one is skipped.
                    if (index < 0)
                        continue;

                    chars[index] = item;
                }
            }

            int bonus = 0;
            var configLeagues = Config.Inst.Leagues;
            for (int i = 0; i < chars.Length; i++)
            {
                ICharacter item = chars[i];
                if (item == null)
                    continue;

                // Config.Leagues is indexed directly by league value, so it needs an entry for
                // every league a held character can have.
                bonus += configLeagues[item.League.value].bonus;
            }

            return bonus;
        }
    }
}
