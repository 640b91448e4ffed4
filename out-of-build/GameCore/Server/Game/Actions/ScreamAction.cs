/*
 * Counts down two per-player scream timers each step: pain screams while Wounded and fear screams
 * while fear is above 0.2. Stunned, Locked and Dead players are skipped.
 */
using UnityEngine;

using GameCore;
using GameCore.Common;
using GameCore.Data;

namespace GameCore.Server.Game.Actions
{
    public static class ScreamAction
    {
        public static void Step(PlayerObject target, float delta)
        {
            if (target.CheckState(PlayerState.Stunned, PlayerState.Locked, PlayerState.Dead)) return;

            if(target.state.state.value == PlayerState.Wounded)
            {
                if(target.timeBeforeScreamPain >= delta)
                {
                    target.timeBeforeScreamPain -= delta;
                }
                else
                {
                    // A timer at or below zero is only refilled, with no scream. For example, a
                    // pain timer of 0.3 with delta 0.5 screams and then draws a new 20 to 40
                    // second delay.
                    if(target.timeBeforeScreamPain > 0)
                        ActionManager.Do(target, ActionManager.PlayerAction.Scream, new Scream(target, Scream.PAIN, 1));

                    target.timeBeforeScreamPain = GameLogic.random.GetRandomFromRange(20f, 40f);
                }
            }

            if (target.state.fear.value > 0.2f)
            {
                if (target.timeBeforeScreamFear >= delta)
                {
                    target.timeBeforeScreamFear -= delta;
                }
                else
                {
                    if(target.timeBeforeScreamFear > 0)
                        ActionManager.Do(target, ActionManager.PlayerAction.Scream, new Scream(target, Scream.FEAR, 0.01f));

                    // Fear screams repeat about once per second for as long as fear stays above
                    // 0.2.
                    target.timeBeforeScreamFear = 1f;
                }
            }
        }
    }
}
