/*
 * Builds bot PlayerData. One overload makes a LobbyPlayer bot near a group's level, one makes
 * standalone bot data for a given role, and one turns an existing PlayerData into a bot in place.
 * Every path ends in AddItemsToBot, which gives the bot items scaled by its aiLevel, and all three
 * share one static random generator.
 */
using System;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Common.Game.Controller.AI;
using GameCore.Tools;
using GameSimulation.Core;
using UnityEngine;

namespace GameSimulation.Core.Lobby
{
    public static class LobbyBot
    {
        /// <summary>
        /// The generator is seeded from the current millisecond, so the seed is one of 0 to 999.
        /// </summary>
        private static System.Random random = new System.Random(DateTime.Now.Millisecond);
        /// <summary>
        /// Level is the base plus an offset from -3 to 2, because Next's upper bound is exclusive,
        /// clamped to 1–30. For base 10 and offset -3 the bot gets level 7, league 21 and
        /// skillLevel 2. The first bot from a fresh counter gets userId and actorNr -1. Maniac bots
        /// get characterId 101 or 102 and aiLevel 1–8; survivor bots get characterId 1–6 and
        /// aiLevel 1–3.
        /// </summary>
        public static LobbyPlayer CreateBot(ILobby lobby, int baseParameterForSearchPlayers, List<string> nicknames, ref int botActorNr, bool isManiac = false)
        {
            var level = baseParameterForSearchPlayers + random.Next(-3, 3);
            level = Mathf.Clamp(level, 1, 30);
            var playerData = new PlayerData
            {
                userId = -(++botActorNr),
                characterId = isManiac ? random.Next(101, 103) : random.Next(1, 7),
                actorNr = -botActorNr,
                league = level * 3,
                level = level,
                skillLevel = level / 3,
                username = nicknames.Random(),
                isBot = true,
                aiLevel = isManiac ? random.Next(1, 9) : random.Next(1, 4),
                aiRole = isManiac ? AIRole.Attacker : (AIRole)random.Next(1, 5),
                ready = PlayerReadyState.Ready
            };
            
            AddItemsToBot(playerData);
            
            return new LobbyPlayer(lobby, playerData);
        }

        /// <summary>
        /// The caller supplies actorNr, name and aiLevel; userId is drawn from 1 to 9999.
        /// </summary>
        public static PlayerData CreateBot(Role role, int level, int actorNr, string name, int aiLevel)
        {
            var isManiac = role == Role.Maniac;
            var playerData = new PlayerData
            {
                userId = random.Next(1, 10000),
                characterId = isManiac ? random.Next(101, 103) : random.Next(1, 7),
                actorNr = actorNr,
                league = level * 3,
                level = level,
                skillLevel = level / 3,
                username = name,
                isBot = true,
                aiLevel = aiLevel,
                aiRole = isManiac ? AIRole.Attacker : (AIRole)random.Next(1, 5),
                ready = PlayerReadyState.Ready
            };
            
            AddItemsToBot(playerData);
            
            return playerData; 
        }
        
        /// <summary>
        /// Mutates and returns the same PlayerData. The role is read from Config.Inst.Characters by
        /// characterId, which must be present there.
        /// </summary>
        public static PlayerData CreateBot(PlayerData playerData, int actorNr, int aiLevel)
        {
            var isManiac = Config.Inst.Characters[playerData.characterId].role == Role.Maniac;
            playerData.actorNr = actorNr;
            playerData.skillLevel = playerData.level / 3;
            playerData.isBot = true;
            playerData.aiLevel = aiLevel;
            playerData.aiRole = isManiac ? AIRole.Attacker : (AIRole)random.Next(1, 5);
            playerData.ready = PlayerReadyState.Ready;
            
            AddItemsToBot(playerData);
            
            return playerData; 
        }

        /// <summary>
        /// aiLevel selects how many items the bot gets and at what level. The count is drawn
        /// inclusively from minItems to maxItems, so aiLevel 6 gives two or three items at level 9.
        /// An aiLevel outside 1–9 keeps the zero defaults and adds no items.
        /// </summary>
        private static void AddItemsToBot(PlayerData player)
        {
            int minItems = 0, maxItems = 0, level = 0;
            switch (player.aiLevel)
            {
                case 1:
                    minItems = 0;
                    maxItems = 0;
                    level = 1;
                    break;
                case 2:
                    minItems = 1; 
                    maxItems = 1;
                    level = 1;
                    break;
                case 3:
                    minItems = 1; 
                    maxItems = 1;
                    level = 3;
                    break;
                case 4:
                    minItems = 1; 
                    maxItems = 2;
                    level = 5;
                    break;
                case 5:
                    minItems = 2; 
                    maxItems = 2;
                    level = 5;
                    break;
                case 6:
                    minItems = 2; 
                    maxItems = 3;
                    level = 9;
                    break;
                case 7:
                    minItems = 3;
                    maxItems = 3;
                    level = 11;
                    break;
                case 8:
                    minItems = 3;
                    maxItems = 4;
                    level = 13;
                    break;
                case 9:
                    minItems = 4;
                    maxItems = 4;
                    level = 15;
                    break;
            }

            // Each slot takes one id from the role's fixed list through Random(), with count 1.
            var survivorsItems = new List<int>() {2, 3, 4, 5, 7, 8};
            var maniacsItems = new List<int>() {101, 102, 103, 106, 107, 108};
            var items = player.IsManiac ? maniacsItems : survivorsItems;

            var countOfItems = random.Next(minItems, maxItems + 1);
            for (int i = 0; i < countOfItems; i++)
            {
                player.items.Add(new ItemSlot()
                    {count = 1, level = level, item = items.Random()});
            }

        }
    }
}
