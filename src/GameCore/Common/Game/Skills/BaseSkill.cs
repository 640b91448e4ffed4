using System;
using System.Reflection;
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
            get
            {
                var attribute = GetType().GetCustomAttribute<SkillAttribute>();
                var percents = attribute != null && attribute.ValueType == SkillValueType.Percents;
                return percents ? skill.value * 0.01f : skill.value;
            }
        }

        /// <summary>
        /// Gives the skill to the player (PlayerSkills, when the player starts).
        /// </summary>
        internal void Activate(PlayerObject player, CharacterSkillData data)
        {
            carrier = player;
            skill = data;
            ActivateInner();
        }

        protected virtual void ActivateInner()
        {
        }

        public virtual void Dispose()
        {
            if (connections == null) return;
            connections.DisposeSafe(ref connections);
            carrier = null;
        }
    }
}
