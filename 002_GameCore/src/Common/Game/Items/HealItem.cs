using System;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A survivor's heal item (bandage, first aid, med kit), used through UseHealItemAbility; its
    /// level gives its heal bonus.
    /// </summary>
    public abstract class HealItem : BaseItem
    {
        protected HealItem(ItemData data) : base(data)
        {
        }

        public float healBonus
        {
            get { throw new NotImplementedException(); }
        }
    }
}
