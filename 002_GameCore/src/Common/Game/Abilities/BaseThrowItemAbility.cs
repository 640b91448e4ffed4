using System;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The ability of throwing an item at a target: the missile flies at MissileSpeed after
    /// PrepareTime, and may explode where it lands.
    /// </summary>
    public abstract class BaseThrowItemAbility : BaseItemAbility
    {
        protected BaseThrowItemAbility(short id) : base(id)
        {
        }

        public virtual float MissileSpeed
        {
            get { throw new NotImplementedException(); }
        }

        public virtual float PrepareTime
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool Explosion
        {
            get { throw new NotImplementedException(); }
        }
    }
}
