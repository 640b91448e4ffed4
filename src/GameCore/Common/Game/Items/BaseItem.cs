using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// An item a player carries in a slot (from its drop object): used through its ability on a
    /// target that the item validates, it applies its effect (ApplyInternal) for its level's
    /// duration; each use takes one from its count (unless unlimited) and puts its cooldown group
    /// on cooldown for its level's cooldown.
    /// </summary>
    public abstract class BaseItem : IPropertyCarrier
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

        private readonly Cell<PlayerObject> _carrier = new Cell<PlayerObject>();
        private readonly Cell<bool> _unlimited = new Cell<bool>();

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
            get { return _carrier; }
        }

        /// <summary>
        /// The carrier the item was used by.
        /// </summary>
        protected PlayerObject carrierConstant
        {
            get { return _carrier.value; }
        }

        /// <summary>
        /// The parameters of the item's level.
        /// </summary>
        protected ItemLevel levelData
        {
            get { return item.levels[level]; }
        }

        public float duration
        {
            get { return levelData.duration; }
        }

        /// <summary>
        /// How many uses are left (the drop object's count).
        /// </summary>
        public ICell<int> count
        {
            get { return DropObject != null ? (ICell<int>) DropObject.count : StaticCell<int>.Intern(0); }
        }

        /// <summary>
        /// Whether uses never take from the count.
        /// </summary>
        public ICell<bool> unlimited
        {
            get { return _unlimited; }
        }

        /// <summary>
        /// Whether the item stays on the HUD while its carrier is locked in a cage.
        /// </summary>
        public virtual bool ShownInCage
        {
            get { return false; }
        }

        /// <summary>
        /// The part of the item's cooldown still to run, from 1 just after a use to 0 when it can be
        /// used again (the cooldown of its group).
        /// </summary>
        public ICell<float> GetCooldown
        {
            get
            {
                var player = _carrier.value;
                return player == null ? StaticCell<float>.Intern(0f) : player.PlayerItems.GetCooldown(CooldownGroup);
            }
        }

        /// <summary>
        /// Whether the item's target validation replaces its ability's.
        /// </summary>
        public virtual bool OverridesTargetValidation
        {
            get { return false; }
        }

        public virtual ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.NoCooldown; }
        }

        /// <summary>
        /// Whether the item has a use left and is off cooldown.
        /// </summary>
        public bool CanUse
        {
            get { return (unlimited.value || count.value > 0) && GetCooldown.value <= 0f; }
        }

        /// <summary>
        /// The ability the item is used through, or null when it has none (then it is applied to its
        /// carrier directly).
        /// </summary>
        public BaseItemAbility Ability
        {
            get { return _carrier.value == null ? null : GetAbility(_carrier.value); }
        }

        /// <summary>
        /// Whether the item can be used on the target now.
        /// </summary>
        public ICell<bool> GetTargetValidation(GameInstance target)
        {
            return CreateTargetValidation(target);
        }

        /// <summary>
        /// Puts the item in its carrier's hands (PlayerItems.AddItem).
        /// </summary>
        internal void SetCarrier(PlayerObject player, bool isUnlimited)
        {
            _carrier.value = player;
            _unlimited.value = isUnlimited;
        }

        /// <summary>
        /// A use of the item: one less in its count (unless unlimited), which the server tells the
        /// host (the backend takes it from the user's stock), and its group's cooldown starts.
        /// </summary>
        public void Trigger()
        {
            var player = _carrier.value;
            if (!unlimited.value && DropObject != null && DropObject.count.value > 0)
            {
                DropObject.count.value -= 1;
                if (player != null && player.isServer && player.level.GameHost != null)
                    player.level.GameHost.SendUseItem(new global::GameCore.Net.Rest.Server.Game.Types.UseItem
                        { UserId = player.playerData.userId, CharId = player.playerData.characterId, ItemId = item.id });
            }
            if (player != null) player.PlayerItems.StartCooldown(CooldownGroup, levelData.cooldown);
        }

        /// <summary>
        /// Applies the item's effect to the target (a player), once its ability is done with it.
        /// </summary>
        public void Apply(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player != null) ApplyInternal(player);
        }

        protected virtual void ApplyInternal(PlayerObject target)
        {
        }

        protected virtual BaseItemAbility GetAbility(PlayerObject carrier)
        {
            return null;
        }

        /// <summary>
        /// Any player is a valid target unless the item says otherwise.
        /// </summary>
        protected virtual ICell<bool> CreateTargetValidation(GameInstance target)
        {
            return StaticCell<bool>.Intern(target is PlayerObject);
        }
    }
}
