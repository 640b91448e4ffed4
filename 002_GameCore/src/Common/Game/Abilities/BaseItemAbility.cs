using System;
using GameCore.Common.Game.Items;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The ability of using an item of a group (the group shares one cooldown); ItemSource is the
    /// item being used.
    /// </summary>
    public abstract class BaseItemAbility : BaseAbility
    {
        public readonly Cell<BaseItem> ItemSource = new Cell<BaseItem>();

        protected BaseItemAbility(short id) : base(new AbilityData(id))
        {
        }

        public abstract ItemGroupTypes ItemGroup { get; }

        /// <summary>
        /// Whether the item's own target validation replaces the ability's.
        /// </summary>
        public virtual bool ItemOverridesTargetValidation
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool willTurnOffInvisibility
        {
            get { throw new NotImplementedException(); }
        }
    }
}
