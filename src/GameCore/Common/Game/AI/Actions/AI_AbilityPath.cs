using GameCore.Common.Game.Abilities;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions
{
    /// <summary>
    /// An action that walks the bot to a target of its ability T and uses the ability on it; the
    /// targets are those the ability can be triggered on. It is finished when the ability is done
    /// on the target or the target is no longer valid for it.
    /// </summary>
    public abstract class AI_AbilityPath<T> : AI_Move where T : BaseAbility
    {
        protected BaseAbility currentAbility;

        protected virtual BaseAbility GetAbility(GameInstance target)
        {
            return NextAbility<T>(target);
        }

        /// <summary>
        /// The bot's ability of type TAbility for the target, when it can be used on it.
        /// </summary>
        protected BaseAbility NextAbility<TAbility>(GameInstance target) where TAbility : BaseAbility
        {
            if (target == null) return null;
            var ability = player.PlayerAbilities.GetAbility<TAbility>(false);
            if (ability == null
                || !ability.IsActive.value
                || !ability.IsCarrierInValidState.value
                || !ability.UseAllowedOrCurrent.value
                || ability.IsSilent.value) return null;

            var status = ability.GetAbilityTargetStatus(target);
            if (status == null || !status.IsTargetValid.value || status.IsDone.value) return null;
            return ability;
        }

        /// <summary>
        /// The nearest of the ability's targets that passes CheckTarget and that the ability can be
        /// used on.
        /// </summary>
        protected override GameInstance GetTarget()
        {
            var ability = player.PlayerAbilities.GetAbility<T>(false);
            if (ability == null) return null;

            GameInstance nearest = null;
            var nearestDistance = float.MaxValue;
            foreach (var target in ability.GetTargets())
            {
                if (!CheckTarget(target) || GetAbility(target) == null) continue;
                var distance = player.Distance(target);
                if (distance >= nearestDistance) continue;
                nearest = target;
                nearestDistance = distance;
            }
            return nearest;
        }

        public override bool finished
        {
            get
            {
                if (currentTarget == null || currentAbility == null) return true;
                var status = currentAbility.GetAbilityTargetStatus(currentTarget);
                return status == null || status.IsDone.value || !status.IsTargetValid.value;
            }
        }

        protected override void PrepareInner()
        {
            currentTarget = GetTarget();
            currentAbility = currentTarget != null ? GetAbility(currentTarget) : null;
            FindPath();
        }

        /// <summary>
        /// Walks to the target and uses the ability on it, unless the ability is already used on it.
        /// </summary>
        protected override void FindPath()
        {
            if (currentTarget == null || currentAbility == null) return;
            var abilities = player.PlayerAbilities;
            if (abilities.CurrentAbility.value == currentAbility && abilities.CurrentAbilityTarget.value == currentTarget) return;
            player.PlayerMovement.Input(currentAbility, currentTarget);
        }
    }
}
