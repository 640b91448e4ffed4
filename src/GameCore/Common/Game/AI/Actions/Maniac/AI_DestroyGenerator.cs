/*
 * Moves the maniac to a generator and breaks it with the BreakGenerator ability, but only while
 * the level's power is off.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Maniac
{
    public class AI_DestroyGenerator : AI_AbilityPath<BreakGenerator>
    {
        public override string DebugName => "DestroyGen";
        /// <summary>
        /// The action ends as soon as there is no target or no ability, the ability reports the
        /// target done, or any gate fails. The gates are target validity, range, visibility, the
        /// use being allowed, the carrier's state, and the ability being active. A silenced ability
        /// also ends it.
        /// </summary>
        public override bool finished
        {
            get
            {
                if ((currentTarget == null) || (currentAbility == null)) return true;

                var targetStatus = currentAbility.GetAbilityTargetStatus(currentTarget);
                if (targetStatus.IsDone.value) return true;

                if (!targetStatus.IsTargetValid.value
                    || !targetStatus.IsTargetWithinAvailableRange.value
                    || !targetStatus.IsTargetVisiblilityValid.value
                    || !currentAbility.UseAllowedOrCurrent.value
                    || !currentAbility.IsCarrierInValidState.value
                    || !currentAbility.IsActive.value
                    || currentAbility.IsSilent.value
                ) return true;

                return false;
            }
        }

        /// <summary>
        /// The power condition is added to the base check with &amp;&amp;, so the action is never
        /// chosen while power is on.
        /// </summary>
        public override bool Check()
        {
            return base.Check() && !player.level.powerOn.value;
        }
    }
}
