/*
 * Marks a player Escaped once it comes closer to any exit in GameLogic.exits than that exit's own
 * distance.
 */
using System.Collections.Generic;

using UnityEngine;

using GameCore;
using GameCore.Common;
using GameCore.Common.Extentions;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Server.Game.Actions
{
    public class EscapeAction
    {

        public static void Step( PlayerObject player )
        {
            List<Exit> exits = GameLogic.exits;
            for( int i=exits.Count, j=0;j<i;++j )
            {
                Exit exit = exits[j];

                if(exit.Distance( player ) < exit.distance)
                {
                    ActionManager.Do(player, ActionManager.PlayerAction.SetState, PlayerState.Escaped);
                    // Stops at the first matching exit, so Escaped is requested at most once per
                    // step.
                    break;
                }
            }
        }
    }
}
