/*
 * Tracks when each player last used the free action, and each step advances a Locked player's
 * release. Once freeProgress reaches 1 the player is set back to Wounded.
 */
using System.Collections.Generic;

using UnityEngine;

using GameCore;
using GameCore.Common;
using GameCore.Data;

namespace GameCore.Server.Game.Actions
{
    public static class FreeAction
    {
        /// <summary>
        /// Keyed per player with Time.realtimeSinceStartup stamps; each use overwrites the stamp,
        /// and nothing in this class removes entries.
        /// </summary>
        public static Dictionary<PlayerObject, float> dictUserRepairGenerators = new Dictionary<PlayerObject, float>(); //player - actionTime

        public static void UserUseAction(PlayerObject target)
        {
            if(dictUserRepairGenerators.ContainsKey(target))
            {
                dictUserRepairGenerators[target] = Time.realtimeSinceStartup;
            }
            else
            {
                dictUserRepairGenerators.Add(target, Time.realtimeSinceStartup);
            }
        }

        public static bool CheckUserUseAction(PlayerObject target)
        {
            if(!dictUserRepairGenerators.ContainsKey(target))
								return false;

            // A use stays active for half a second: a stamp of 10.0 gives true at 10.4 and false
            // at 10.6.
            return Time.realtimeSinceStartup - dictUserRepairGenerators[target] < 0.5f;
        }

        public static void Step(PlayerObject target)
        {
            if(target.state.state.value != PlayerState.Locked)
            {
                return;
            }

            if(target.freeProgress.value >= 1)
            {
                ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
                // Progress is reset before the Free action below, so that call reports 0 on the
                // step the player is released.
                target.freeProgress.value = 0;
            }

            ActionManager.Do(target, ActionManager.PlayerAction.Free, target.freeProgress.value);
        }
    }
}
