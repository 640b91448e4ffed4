/*
 * Builds the GameConfig that the match tests sync into Config.Inst, and a fake IGameHost that
 * records what a match sends. MakeConfig gives every CharacterPropertyEnum value a range of
 * 0..1000 and a cost from Cost. It then adds survivors 1..6, which share one property set, and
 * maniacs 101..102, which share another. Character wraps each set with an empty level 1.
 * RecordingHost stores broadcast events, match results and logs in public lists and answers every
 * callback synchronously.
 */
using System;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Net.Rest;
using GameSimulation.Utils;
using Google.Protobuf;
using ServerGame = GameCore.Net.Rest.Server.Game;

namespace Game.Tests.Match
{
    /// <summary>
    /// The config a match reads (characters 1-6 survivors and 101-102 maniacs, as the lobby's bots
    /// pick them, with every character property), and a host that records what the match sends.
    /// </summary>
    static class MatchData
    {
        public static GameConfig MakeConfig()
        {
            var config = new GameConfig();
            // Every enum value gets an entry, so a property that a character lacks still has a
            // range and a cost.
            foreach (CharacterPropertyEnum property in Enum.GetValues(typeof(CharacterPropertyEnum)))
                config.CharacterProperties.Add((int)property, new GameConfig.Types.CharacterProperty { Name = property.ToString(), Cost = Cost(property), Min = 0, Max = 1000 });

            // The six survivors get identical properties, so any id from 1 to 6 behaves the same.
            for (var id = 1; id <= 6; id++)
                config.Characters.Add(id, Character(GameConfig.Types.CharacterRole.Survivor, new Dictionary<CharacterPropertyEnum, float>
                {
                    { CharacterPropertyEnum.speed, 3.5f }, { CharacterPropertyEnum.free, 4 }, { CharacterPropertyEnum.open_gate, 1 },
                    { CharacterPropertyEnum.unlock, 1 }, { CharacterPropertyEnum.repair, 1 }, { CharacterPropertyEnum.heal, 2 },
                    { CharacterPropertyEnum.heal_self, 0.5f }, { CharacterPropertyEnum.adrenaline_speed, 1.5f },
                    { CharacterPropertyEnum.death_time, 60 }, { CharacterPropertyEnum.vision_distance, 15 },
                    { CharacterPropertyEnum.scream_fear_chance, 0.05f }, { CharacterPropertyEnum.scream_pain_chance, 0.1f }
                }));
            // The two maniacs share speed 4, break_door, vision and an attack cooldown of 1.
            for (var id = 101; id <= 102; id++)
                config.Characters.Add(id, Character(GameConfig.Types.CharacterRole.Maniac, new Dictionary<CharacterPropertyEnum, float>
                {
                    { CharacterPropertyEnum.speed, 4f }, { CharacterPropertyEnum.break_door, 1 }, { CharacterPropertyEnum.vision_distance, 15 },
                    { CharacterPropertyEnum.AttackCooldown, 1 }
                }));
            return config;
        }

        /// <summary>
        /// With repair and open_gate at 1 and a cost of 20, the repair tests expect progress of a
        /// twentieth per second: 0.5 after 10 s and done after 20. Any property not listed costs 0.
        /// </summary>
        static int Cost(CharacterPropertyEnum property)
        {
            switch (property)
            {
                case CharacterPropertyEnum.free:
                case CharacterPropertyEnum.open_gate:
                case CharacterPropertyEnum.heal:
                case CharacterPropertyEnum.repair:
                    return 20;
                case CharacterPropertyEnum.unlock:
                case CharacterPropertyEnum.break_door:
                    return 10;
                case CharacterPropertyEnum.heal_self:
                    return 30;
                default:
                    return 0;
            }
        }

        static GameConfig.Types.Character Character(GameConfig.Types.CharacterRole role, Dictionary<CharacterPropertyEnum, float> properties)
        {
            // Every character gets UnlockLevel 1 and Ready true. Level 1 exists but adds no
            // attributes.
            var character = new GameConfig.Types.Character { Role = role, UnlockLevel = 1, Ready = true };
            foreach (var pair in properties)
                character.BasicProperties.Add((int)pair.Key, pair.Value);
            character.Levels.Add(1, new GameConfig.Types.Character.Types.CharacterLevel());
            return character;
        }
    }

    /// <summary>
    /// A match host that keeps the events and results the match sends and answers the backend at
    /// once.
    /// </summary>
    class RecordingHost : IGameHost
    {
        /// <summary>
        /// Both BroadcastEvent overloads append here with their event code, in the order they are
        /// sent.
        /// </summary>
        public readonly List<KeyValuePair<byte, IMessage>> Events = new List<KeyValuePair<byte, IMessage>>();
        public readonly List<ServerGame.Types.Result.Types.MatchResult> Results = new List<ServerGame.Types.Result.Types.MatchResult>();
        public readonly List<string> Logs = new List<string>();

        public long MatchId
        {
            // The match id is always 1.
            get { return 1; }
        }

        public void Log(string data)
        {
            Logs.Add(data);
        }

        public void BroadcastEvent(byte evCode, IMessage message)
        {
            Events.Add(new KeyValuePair<byte, IMessage>(evCode, message));
        }

        /// <summary>
        /// The receiver list is ignored, so targeted sends are recorded just like broadcasts.
        /// </summary>
        public void BroadcastEvent(IList<int> recieverActors, byte evCode, IMessage message)
        {
            Events.Add(new KeyValuePair<byte, IMessage>(evCode, message));
        }

        /// <summary>
        /// Reports success at once, on the caller's stack, so starting a match never waits.
        /// </summary>
        public void SendStartMatch(int map, Dictionary<long, int> characters, Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Item uses are not recorded.
        /// </summary>
        public void SendUseItem(ServerGame.Types.UseItem data)
        {
        }

        /// <summary>
        /// Results are recorded before the callback runs, so code run by the callback can already
        /// read them.
        /// </summary>
        public void SendMatchResults(List<ServerGame.Types.Result.Types.MatchResult> results, Action callback)
        {
            Results.AddRange(results);
            callback();
        }

        /// <summary>
        /// Match stats are dropped.
        /// </summary>
        public void SendMatchStats(float survLevel, int manLevel, int alive, int survLeft, int manLeft)
        {
        }

        /// <summary>
        /// No rank bonus for any user.
        /// </summary>
        public int GetRankBonus(long userId)
        {
            return 0;
        }
    }
}
