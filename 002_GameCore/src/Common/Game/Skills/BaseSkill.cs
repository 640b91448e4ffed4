using System;
using GameCore.Data;

namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// A skill of a player's character at its skill level: activated with the player, it gives
    /// properties (as a property carrier) or binds effects (ActivateInner), with connections that
    /// live as long as the skill.
    /// </summary>
    public abstract class BaseSkill : IPropertyCarrier, IDisposable
    {
        public PlayerObject carrier;
        public CharacterSkillData skill;
        protected ConnectionCollector connections = new ConnectionCollector();

        /// <summary>
        /// The skill's value, read as its SkillAttribute says (percents as a fraction).
        /// </summary>
        public float Value
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual void ActivateInner()
        {
            throw new NotImplementedException();
        }

        public virtual void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
