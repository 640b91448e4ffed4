using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// The items a player brought into the match, one per slot (synced to the player itself), and
    /// their use. Each slot's drop object and each cooldown group's cooldown (the part still to
    /// run, 1 to 0) are its synced states: one per slot of the config, then one per group.
    /// </summary>
    public class PlayerItems : GameInstanceStateComplex
    {
        public readonly List<Cell<BaseItem>> slots = new List<Cell<BaseItem>>();

        private PlayerObject _carrier;
        private readonly List<GameInstanceStateCustom<DropObject, short>> _slotDrops = new List<GameInstanceStateCustom<DropObject, short>>();
        private readonly Dictionary<ItemGroupTypes, GameInstanceState<float>> _cooldowns = new Dictionary<ItemGroupTypes, GameInstanceState<float>>();
        private readonly Dictionary<ItemGroupTypes, IDisposable> _cooldownTicks = new Dictionary<ItemGroupTypes, IDisposable>();
        private EmptyStream _carriersChanged = new EmptyStream();
        private ConnectionCollector _connections = new ConnectionCollector();

        public PlayerItems(PlayerObject carrier)
        {
            _carrier = carrier;
            for (var i = 0; i < Config.Inst.SlotPrices.Count; i++)
            {
                slots.Add(new Cell<BaseItem>());
                var drop = new GameInstanceStateCustom<DropObject, short>(DropToId, IdToDrop);
                _slotDrops.Add(drop);
                AddState(drop);
            }
            foreach (ItemGroupTypes group in Enum.GetValues(typeof(ItemGroupTypes)))
            {
                var cooldown = new GameInstanceState<float>();
                _cooldowns[group] = cooldown;
                AddState(cooldown);
            }
        }

        private static short DropToId(DropObject drop)
        {
            return drop == null ? (short) 0 : drop.instanceId;
        }

        private DropObject IdToDrop(short id)
        {
            if (id == 0 || _carrier.level == null) return null;
            return _carrier.level.GetTarget(id) as DropObject;
        }

        /// <summary>
        /// Fills the slots of a player of another side from their synced drop objects.
        /// </summary>
        public void Start()
        {
            for (var i = 0; i < _slotDrops.Count; i++)
            {
                var slot = i;
                _slotDrops[i].Bind(drop =>
                {
                    if (drop != null && drop.Item != null && slots[slot].value != drop.Item)
                        PutInSlot(drop.Item, slot);
                }).AddTo(_connections);
            }
        }

        /// <summary>
        /// Puts the item (with its drop object) in the slot; the player's item slot of the same
        /// index tells whether it is unlimited.
        /// </summary>
        public void AddItem(BaseItem item, int slot)
        {
            PutInSlot(item, slot);
            if (slot < _slotDrops.Count) _slotDrops[slot].value = item.DropObject;
        }

        private void PutInSlot(BaseItem item, int slot)
        {
            while (slots.Count <= slot) slots.Add(new Cell<BaseItem>());
            var itemSlots = _carrier.playerData != null ? _carrier.playerData.items : null;
            var unlimited = itemSlots != null && slot < itemSlots.Count && itemSlots[slot].unlimited;
            item.SetCarrier(_carrier, unlimited);
            slots[slot].value = item;
            item.count.ListenUpdates(_ => _carriersChanged.Send()).AddTo(_connections);
            _carriersChanged.Send();
        }

        /// <summary>
        /// The player's first item of type T with a use left, or null.
        /// </summary>
        public T GetItem<T>() where T : BaseItem
        {
            return (T) GetItem(typeof(T));
        }

        private BaseItem GetItem(Type type)
        {
            foreach (var slot in slots)
            {
                var item = slot.value;
                if (item != null && type.IsInstanceOfType(item) && (item.unlimited.value || item.count.value > 0)) return item;
            }
            return null;
        }

        /// <summary>
        /// Uses the item (on the player's own request, or a bot's): through its ability on a target
        /// it can be used on (the player itself first, else the nearest), or, for an item with no
        /// ability, on the player itself. The server also takes the use from the item (count,
        /// cooldown). False when it cannot be used now.
        /// </summary>
        public bool TriggerItem(BaseItem item)
        {
            if (item == null || !item.CanUse) return false;
            var ability = item.Ability;
            if (ability == null)
            {
                if (!_carrier.isServer || !item.GetTargetValidation(_carrier).value) return false;
                item.Apply(_carrier);
                item.Trigger();
                return true;
            }

            ability.ItemSource.value = item;
            var target = ChooseTarget(ability);
            if (target != null)
            {
                ability.CurrentSource = item.DropObject;
                ability.Trigger(target);
                if (_carrier.isServer) item.Trigger();
            }
            ability.ItemSource.value = null;
            return target != null;
        }

        private GameInstance ChooseTarget(BaseItemAbility ability)
        {
            GameInstance best = null;
            var bestDistance = float.MaxValue;
            foreach (var target in ability.GetTargets())
            {
                var status = ability.GetAbilityTargetStatus(target);
                if (status == null || !status.CanTrigger.value) continue;
                if (target == _carrier) return target;
                var distance = _carrier.GetPosition().Distance(target.GetPosition());
                if (distance >= bestDistance) continue;
                bestDistance = distance;
                best = target;
            }
            return best;
        }

        /// <summary>
        /// An ability's use of an item of the type (HealSelf takes a first aid): the player's first
        /// such item that can be used is applied to the player and used up. False when there is
        /// none.
        /// </summary>
        public bool ConsumeItem(Type itemType)
        {
            var item = GetItem(itemType);
            if (item == null || !item.CanUse) return false;
            item.Apply(_carrier);
            item.Trigger();
            return true;
        }

        /// <summary>
        /// The part of the group's cooldown still to run (1 to 0); always 0 for NoCooldown.
        /// </summary>
        public ICell<float> GetCooldown(ItemGroupTypes group)
        {
            return _cooldowns[group];
        }

        /// <summary>
        /// Puts the group on cooldown for the seconds, counted on the ticks of the level's timer.
        /// </summary>
        public void StartCooldown(ItemGroupTypes group, float seconds)
        {
            if (group == ItemGroupTypes.NoCooldown || seconds <= 0) return;
            IDisposable ticks;
            if (_cooldownTicks.TryGetValue(group, out ticks)) ticks.Dispose();
            var cooldown = _cooldowns[group];
            var elapsed = 0f;
            cooldown.value = 1f;
            _cooldownTicks[group] = _carrier.level.timer.tickStream.Listen(delta =>
            {
                elapsed += delta;
                cooldown.value = Math.Max(0f, 1f - elapsed / seconds);
                if (cooldown.value > 0) return;
                _cooldownTicks[group].Dispose();
                _cooldownTicks.Remove(group);
            });
        }

        /// <summary>
        /// The items with a use left (each a property carrier: a first aid allows the self heal).
        /// </summary>
        internal IEnumerable<IPropertyCarrier> Carriers
        {
            get
            {
                return slots.Select(slot => slot.value)
                    .Where(item => item != null && (item.unlimited.value || item.count.value > 0))
                    .Cast<IPropertyCarrier>();
            }
        }

        /// <summary>
        /// Sent when an item is put in a slot or its count changes.
        /// </summary>
        internal IEmptyStream CarriersChanged
        {
            get { return _carriersChanged; }
        }

        public override void Dispose()
        {
            if (Disposed) return;
            foreach (var ticks in _cooldownTicks.Values) ticks.Dispose();
            _cooldownTicks.Clear();
            _connections.DisposeSafe(ref _connections);
            _carriersChanged.DisposeSafe(ref _carriersChanged);
            slots.Clear();
            _carrier = null;
            base.Dispose();
        }
    }
}
