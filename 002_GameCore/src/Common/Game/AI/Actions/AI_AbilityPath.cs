using System;
using GameCore.Common.Game.Abilities;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions
{
    /// <summary>
    /// An action that walks the bot to a target of its ability T and uses the ability on it; the
    /// targets are those the ability can be triggered on.
    /// </summary>
    public abstract class AI_AbilityPath<T> : AI_Move where T : BaseAbility
    {
        protected BaseAbility currentAbility;

        protected virtual BaseAbility GetAbility(GameInstance target)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The bot's ability of type TAbility for the target, when it can be used on it.
        /// </summary>
        protected BaseAbility NextAbility<TAbility>(GameInstance target) where TAbility : BaseAbility
        {
            throw new NotImplementedException();
        }

        protected override GameInstance GetTarget()
        {
            throw new NotImplementedException();
        }
    }
}
