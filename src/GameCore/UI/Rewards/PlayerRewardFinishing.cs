/*
 * Tracks, per survivor and target, the real time of the latest UpdateState call. It then splits a
 * reward evenly among the survivors whose call for that target is less than half a second old.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;

namespace GameCore.UI.Rewards
{
    public class PlayerRewardFinishing : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every caller; nothing here ever removes entries.
        /// </summary>
        public static TwoKeyDictionary<PlayerObject, GameInstance, float> dictUserRepairGeneratorsPerPlayer = new TwoKeyDictionary<PlayerObject, GameInstance, float>();

        public static void UpdateState(PlayerObject carrier, GameInstance target)
        {
            // Creates the carrier's inner dictionary on first use, then overwrites or adds the
            // target's timestamp.
            if (!dictUserRepairGeneratorsPerPlayer.ContainsKey(carrier)) dictUserRepairGeneratorsPerPlayer.Add(carrier, new Dictionary<GameInstance, float>());
            if (dictUserRepairGeneratorsPerPlayer[carrier].ContainsKey(target)) dictUserRepairGeneratorsPerPlayer[carrier][target] = Time.realtimeSinceStartup;
            else dictUserRepairGeneratorsPerPlayer[carrier].Add(target, Time.realtimeSinceStartup);
        }

        public static bool CheckState(PlayerObject carrier, GameInstance target)
        {
            if (!dictUserRepairGeneratorsPerPlayer.ContainsKey(carrier)) return false;
            if (!dictUserRepairGeneratorsPerPlayer[carrier].ContainsKey(target)) return false;
            return (Time.realtimeSinceStartup - dictUserRepairGeneratorsPerPlayer[carrier][target]) < 0.5f;
        }

        public static int GetRewardValue(float maxReward, GameInstance target)
        {
            List<PlayerObject> listOfRewardedPlayers = new List<PlayerObject>();
            LevelController.level.survivors.ForEach(player =>
            {
                if(CheckState(player, target))
                {
                    listOfRewardedPlayers.Add(player);
                }
            });
            // The reward is divided and rounded, e.g. 100 among 3 active survivors gives 33; with
            // none active the result is 0.
            if(listOfRewardedPlayers.Count > 0) return Mathf.RoundToInt(maxReward / listOfRewardedPlayers.Count);
            return 0;
        }
    }
}  
