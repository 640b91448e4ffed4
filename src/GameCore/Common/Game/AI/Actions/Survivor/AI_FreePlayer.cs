/*
 * Moves a survivor to a cage and frees the player locked in it with the Free ability. The survivor
 * itself must be Normal or Wounded.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Survivor
{
    public class AI_FreePlayer : AI_AbilityPath<Free>
    {
        public override string DebugName => "Free";

        /// <summary>
        /// Inside this getter, player is the caged player, so the level is reached through
        /// this.player. The action ends when the cage is empty, the prisoner is no longer Locked,
        /// or the prisoner is already the target of a FreeSelf ability.
        /// </summary>
        public override bool finished
        {
            get
            {
                if (currentTarget == null) return true;

                var cage = currentTarget as Cage;
                if (cage.LockedPlayer.value == null) return true;

                var player = cage.LockedPlayer.value;
                if (player.state.value != PlayerState.Locked) return true;
                if (this.player.level.LevelAbilities.IsTargetOfAbility<FreeSelf>(player).value) return true;

                return false;
            }
        }

        /// <summary>
        /// The ability is taken from NextAbility&lt;Free&gt; for the given target.
        /// </summary>
        protected override BaseAbility GetAbility(GameInstance target)
        {
            return NextAbility<Free>(target);
        }

        public override bool Check()
        {
            return base.Check() && player.CheckState(PlayerState.Normal, PlayerState.Wounded);
        }
    }
}
