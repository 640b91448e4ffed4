using System;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// An item a player carries in a slot (from its drop object): used through its ability on a
    /// target that the item validates, it applies its effect (ApplyInternal) for its level's
    /// duration and puts its cooldown group on cooldown.
    /// </summary>
    public abstract class BaseItem
    {
        public readonly ItemData item;

        /// <summary>
        /// The item's level, which selects its parameters in item.levels.
        /// </summary>
        public int level;

        /// <summary>
        /// The drop object that holds the item and its count.
        /// </summary>
        public DropObject DropObject;

        protected BaseItem(ItemData data)
        {
            item = data;
        }

        /// <summary>
        /// What a drop holding the item holds.
        /// </summary>
        public DropEntityTypes Type
        {
            get { return DropEntityTypes.Item; }
        }

        public ICell<PlayerObject> carrier
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The carrier the item was used by.
        /// </summary>
        protected PlayerObject carrierConstant
        {
            get { throw new NotImplementedException(); }
        }

        public float duration
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The seconds left of the item's cooldown.
        /// </summary>
        public ICell<float> GetCooldown
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool OverridesTargetValidation
        {
            get { throw new NotImplementedException(); }
        }

        public virtual ItemGroupTypes CooldownGroup
        {
            get { throw new NotImplementedException(); }
        }

        public void Trigger()
        {
            throw new NotImplementedException();
        }

        protected virtual void ApplyInternal(PlayerObject target)
        {
            throw new NotImplementedException();
        }

        protected virtual BaseItemAbility GetAbility(PlayerObject carrier)
        {
            throw new NotImplementedException();
        }

        protected virtual ICell<bool> CreateTargetValidation(GameInstance target)
        {
            throw new NotImplementedException();
        }
    }
}
