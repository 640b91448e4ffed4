/*
 * Records when each player last used the heal action, and each step reports heal progress for any
 * player who is not Normal, including Locked or Dead ones. Once healProgress reaches 1 the player
 * is restored to Normal.
 */
using System.Collections.Generic;

using UnityEngine;

using GameCore.Common;
using GameCore.Data;

namespace GameCore.Server.Game.Actions
{
    public static class HealAction
    {
        /// <summary>
        /// Separate from FreeAction's dictionary of the same name; it holds each player's last
        /// heal-use time.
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

            // A heal use counts as ongoing for 0.5 seconds after its stamp.
            return Time.realtimeSinceStartup - dictUserRepairGenerators[target] < 0.5f;
        }

        public static void Step(PlayerObject target)
        {
            if(target.CheckState(PlayerState.Normal))
            {
                return;
            }

            if(target.healProgress.value >= 1)
            {
                ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Normal);
                // Heal is still sent below on this step, carrying healProgress as it stands after
                // the reset.
                target.ResetCalculationHeal();
            }

            ActionManager.Do(target, ActionManager.PlayerAction.Heal, target.healProgress.value);
        }
    }
}
