/*
 * Advances a hit target one step through the damage states as a coroutine, so the adrenaline stage
 * can wait out its duration before it ends. Each case resets the target's heal and free
 * calculations, then changes its state through ActionManager. The Normal and Stunned cases also
 * give the hitting player 50 experience and raise a RewardsController counter. A powered hit on a
 * Normal target sets Wounded and then runs Process again without power, which acts on whatever
 * state the target holds after that change.
 */
using System.Collections;
using UnityEngine;
using GameCore.Common;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Server.Game.Actions
{
    public static class DamageAction
    {
        /// <summary>
        /// Each hit moves the target one step along: Normal to Adrenaline, then to Wounded after
        /// the effect time, or straight to Wounded when powered; then Stunned, then Locked.
        /// </summary>
        public static IEnumerator Process(PlayerObject player, PlayerObject target, bool powered)
        {
            switch(target.state.state.value)
            {
                case PlayerState.Normal:
                    target.ResetCalculationHeal();
                    target.ResetCalculationFree();
                    // Only a hit on a Normal target counts toward maniakHitCount and earns
                    // experience; the Adrenaline and Wounded case awards nothing.
                    RewardsController.maniakHitCount++;
                    player.expStream.Send(50);

                    if(powered)
                    {
                        ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
                        // The nested run is not powered and switches on the target's state as it
                        // stands after the Wounded change.
                        yield return Process(player, target, false);
                    }
                    else
                    {
                        ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Adrenaline);

                        // The same durationMultilpier value is passed to the effect and is also
                        // the wait below, in seconds.
                        EffectProcessor.ApplyEffect(target, new Adrenaline( 0, "adrenaline"), target.durationMultilpier);

                        if(target.isOurPlayerObject)
                            global::Net.StatisticRequest.Send(4);

                        yield return new WaitForSeconds(target.durationMultilpier);

                        // The state is checked again after the wait, so a target that has left
                        // Adrenaline in the meantime is not pushed back to Wounded.
                        if(target.state.state.value == PlayerState.Adrenaline)
                        {
                            ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
                        }
                    }
                    break;
                case PlayerState.Adrenaline:
                case PlayerState.Wounded:
                    target.ResetCalculationHeal();
                    target.ResetCalculationFree();

                    ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Stunned);

                    // Drops each held item at the target's position and empties its slot. Empty
                    // slots and items flagged isNotDroppedOnStun are skipped.
                    target.slots.ForEach(slot =>
                    {
	                    if (slot.value == null) return;
	                    if(slot.value.isNotDroppedOnStun) return;

	                    GameLogic.DropItem(slot.value, target.GetPosition(), null);
                        slot.value = null;
                    });
                    break;
                case PlayerState.Stunned:
                    target.ResetCalculationHeal();
                    target.ResetCalculationFree();

                    ActionManager.ShowNguiDebug("CatchReward +1");
                    RewardsController.maniakCatchCount++;
                    player.expStream.Send(50);

                    ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Locked);
                    // deathProgress is taken from the count before the increment: the first catch
                    // gives 0, the second 1/3 and the third 2/3.
                    target.deathProgress.value = target.deathCount / 3.0f;
                    ++target.deathCount;

	                // Picks a random Cage spawn point and hangs the target there through the Hang
	                // action.
	                SpawnPoint sp = GameLogic.GetRandomSpawnPoint( SpawnType.Cage, true);
                    ActionManager.Do(target, ActionManager.PlayerAction.Hang, sp);

                    if(target.isOurPlayerObject) 
                        global::Net.StatisticRequest.Send(5);

                    break;
            }
        }
    }
}
