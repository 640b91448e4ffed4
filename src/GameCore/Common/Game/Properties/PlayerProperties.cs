using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Properties
{
    /// <summary>
    /// A player's character properties: each the character's value for its level and attributes,
    /// with the bonuses and modifiers of its property carriers (active effects, skills, held items),
    /// within the property's limits; what the property carriers allow or deny; and the values
    /// derived from them (speed, steps, invisibility, ...).
    /// A property's value: the character's basic value plus its attribute times the property's
    /// coef (the attribute being the character's at its level, plus its attribute skills up to its
    /// skill level, plus the carriers' attribute bonuses), held within the config's min and max
    /// (a property with min and max both 0 has no limits); then the carriers' bonuses are added,
    /// and the sum is multiplied by 1 plus the carriers' modifiers (never below 0).
    /// </summary>
    public class PlayerProperties : IDisposable
    {
        /// <summary>
        /// A property's limits as the config sets them.
        /// </summary>
        public class PropertySetup
        {
            public float _min;
            public float _max;
        }

        /// <summary>
        /// A property's value, computed again when a carrier comes or goes or a cell it was
        /// computed from changes.
        /// </summary>
        private class PropertyValue : Cell<float>
        {
            private readonly PlayerProperties _owner;
            private readonly CharacterPropertyEnum _property;
            private readonly HashSet<ICell> _sources = new HashSet<ICell>();
            private readonly ConnectionCollector _connections = new ConnectionCollector();

            public PropertyValue(PlayerProperties owner, CharacterPropertyEnum property)
            {
                _owner = owner;
                _property = property;
                owner.CarriersChanged.Listen(Recompute).AddTo(_connections);
                Recompute();
            }

            private void Recompute()
            {
                if (Disposed) return;
                var cells = new List<ICell>();
                value = _owner.Compute(_property, cells);
                foreach (var cell in cells)
                {
                    if (_sources.Add(cell)) cell.OnChanged(Recompute).AddTo(_connections);
                }
            }

            public override void Dispose()
            {
                _connections.Dispose();
                base.Dispose();
            }
        }

        /// <summary>
        /// Set while an invisibility potion is being drunk.
        /// </summary>
        public bool expectingInvisibility;

        private PlayerObject _carrier;
        private EmptyStream _carriersChanged = new EmptyStream();
        private bool _linked;
        private ConnectionCollector _connections = new ConnectionCollector();
        private readonly Dictionary<CharacterPropertyEnum, PropertyValue> _properties = new Dictionary<CharacterPropertyEnum, PropertyValue>();
        private readonly Dictionary<object, object> _anyCells = new Dictionary<object, object>();
        private readonly Dictionary<MinimapEvent, ICell<bool>> _canSee = new Dictionary<MinimapEvent, ICell<bool>>();
        private ICell<float> _speed;
        private ICell<float> _steps;
        private ICell<bool> _invisibility;
        private ICell<bool> _stealth;
        private ICell<float> _fearMultiplier;
        private ICell<bool> _canOpenDoors;
        private ICell<bool> _canHoldDoors;

        public PlayerProperties(PlayerObject carrier)
        {
            _carrier = carrier;
        }

        /// <summary>
        /// Sent when a carrier comes or goes: an effect starts or ends, the skills are made, an
        /// item is put in a slot or its count changes.
        /// </summary>
        private IEmptyStream CarriersChanged
        {
            get
            {
                // The player's effects, skills and items are made after this object, so they are
                // joined on first use.
                if (!_linked)
                {
                    _linked = true;
                    _carrier.PlayerEffects.CarriersChanged.Listen(_carriersChanged.Send).AddTo(_connections);
                    _carrier.PlayerSkills.CarriersChanged.Listen(_carriersChanged.Send).AddTo(_connections);
                    _carrier.PlayerItems.CarriersChanged.Listen(_carriersChanged.Send).AddTo(_connections);
                }
                return _carriersChanged;
            }
        }

        private IEnumerable<IPropertyCarrier> EffectCarriers
        {
            get { return _carrier.PlayerEffects.ActiveCarriers; }
        }

        private IEnumerable<IPropertyCarrier> SkillCarriers
        {
            get { return _carrier.PlayerSkills.Carriers; }
        }

        private IEnumerable<IPropertyCarrier> AllCarriers
        {
            get { return EffectCarriers.Concat(SkillCarriers).Concat(_carrier.PlayerItems.Carriers); }
        }

        private PropertyCarriers<T> Carriers<T>(Func<IEnumerable<IPropertyCarrier>> source) where T : class, IPropertyCarrier
        {
            return new PropertyCarriers<T>(source, CarriersChanged);
        }

        public ICell<float> GetProperty(CharacterPropertyEnum property)
        {
            PropertyValue cell;
            if (!_properties.TryGetValue(property, out cell))
            {
                cell = new PropertyValue(this, property);
                _properties[property] = cell;
            }
            return cell;
        }

        private float Compute(CharacterPropertyEnum property, List<ICell> cells)
        {
            cells.Add(_carrier.playerDataState);
            var data = _carrier.playerData;
            CharacterProperty row;
            Config.Inst.CharacterProperties.TryGetValue((int) property, out row);
            CharacterData character = null;
            if (data != null) Config.Inst.Characters.TryGetValue(data.characterId, out character);

            var value = 0f;
            if (character != null)
            {
                float basic;
                if (character.basicProperties.TryGetValue((int) property, out basic)) value = basic;
                if (row != null && row.attr != 0 && row.coef != 0)
                    value += GetAttribute((CharacterAttributeEnum) row.attr, character, data, cells) * row.coef;
            }
            if (row != null && !(row.min == 0 && row.max == 0))
                value = Math.Min(Math.Max(value, row.min), row.max);

            foreach (var carrier in AllCarriers)
            {
                var bonus = carrier as IPropertyBonusProperty;
                var cell = bonus == null ? null : bonus.GetPropertyBonus(property);
                if (cell == null) continue;
                cells.Add(cell);
                value += cell.value;
            }

            var factor = 1f;
            foreach (var carrier in AllCarriers)
            {
                var modifier = carrier as IPropertyModifierProperty;
                var cell = modifier == null ? null : modifier.GetPropertyModifier(property);
                if (cell == null) continue;
                cells.Add(cell);
                factor += cell.value;
            }
            return value * Math.Max(0f, factor);
        }

        private int GetAttribute(CharacterAttributeEnum attribute, CharacterData character, PlayerData data, List<ICell> cells)
        {
            var value = character.GetAttribute(data.level, attribute);
            for (var level = 1; level <= data.skillLevel; level++)
            {
                var skill = character.GetSkill(level);
                if (skill != null && skill.type == SkillType.CharacterAttribute && skill.subType == (int) attribute)
                    value += (int) skill.value;
            }
            foreach (var carrier in AllCarriers)
            {
                var bonus = carrier as IAttributeBonusProperty;
                var cell = bonus == null ? null : bonus.GetAttributeBonus(attribute);
                if (cell == null) continue;
                cells.Add(cell);
                value += cell.value;
            }
            return value;
        }

        /// <summary>
        /// The property's limits (both 0 for a property the config does not limit).
        /// </summary>
        public PropertySetup GetPropertySetup(CharacterPropertyEnum property)
        {
            CharacterProperty row;
            if (!Config.Inst.CharacterProperties.TryGetValue((int) property, out row)) return new PropertySetup();
            return new PropertySetup {_min = row.min, _max = row.max};
        }

        /// <summary>
        /// True while any property carrier of the type (among active effects, skills and held
        /// items) passes the getter (or, without a getter, while there is one).
        /// </summary>
        public ICell<bool> GetPropertyAny<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier
        {
            return GetAny(0, getter, () => AllCarriers);
        }

        public ICell<bool> GetPropertyAnyEffect<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier
        {
            return GetAny(1, getter, () => EffectCarriers);
        }

        public ICell<bool> GetPropertyAnySkill<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier
        {
            return GetAny(2, getter, () => SkillCarriers);
        }

        private ICell<bool> GetAny<T>(int kind, Func<T, bool> getter, Func<IEnumerable<IPropertyCarrier>> source) where T : class, IPropertyCarrier
        {
            // One cell per carrier type, getter and kind of carrier, so callers that ask on every
            // check share it.
            var key = Tuple.Create(kind, typeof(T), (Delegate) getter);
            object cell;
            if (!_anyCells.TryGetValue(key, out cell))
            {
                cell = Carriers<T>(source).Any(getter);
                _anyCells[key] = cell;
            }
            return (ICell<bool>) cell;
        }

        /// <summary>
        /// Whether the player sees minimap notifications of the event: as its carriers say, or, when
        /// none has a say, every event except the survivors' pain screams, which only the maniac
        /// hears (a survivor hears them with the Compassion skill).
        /// </summary>
        public ICell<bool> CanSeeEvent(MinimapEvent eventType)
        {
            ICell<bool> cell;
            if (!_canSee.TryGetValue(eventType, out cell))
            {
                cell = Carriers<ICanSeeEventProperty>(() => AllCarriers).Merge(carriers =>
                {
                    bool? say = null;
                    foreach (var carrier in carriers)
                    {
                        var can = carrier.GetCanSeeEventProperty(eventType);
                        if (can != null) say = (say ?? false) || can.value;
                    }
                    return say ?? (eventType != MinimapEvent.PlayerIsTorturing || _carrier.data.role == Role.Maniac);
                });
                _canSee[eventType] = cell;
            }
            return cell;
        }

        private static bool CanMove(PlayerState state)
        {
            return state == PlayerState.Normal || state == PlayerState.Adrenaline || state == PlayerState.Wounded;
        }

        /// <summary>
        /// The speed property while the player can move (normal, adrenaline, wounded); 0 otherwise.
        /// </summary>
        public ICell<float> speed
        {
            get { return _speed ?? (_speed = GetProperty(CharacterPropertyEnum.speed).Merge(_carrier.state, (value, state) => CanMove(state) ? value : 0f)); }
        }

        /// <summary>
        /// How long the player's footsteps last: the trail interval while normal, the wounded trail
        /// interval while wounded, none in the other states or while a carrier hides the steps of
        /// the state (INoNormalStepsProperty, INoWoundedStepsProperty).
        /// </summary>
        public ICell<float> steps
        {
            get
            {
                if (_steps != null) return _steps;
                var normal = GetProperty(CharacterPropertyEnum.TrailInterval)
                    .Merge(GetPropertyAny<INoNormalStepsProperty>(), (value, none) => none ? 0f : value);
                var wounded = GetProperty(CharacterPropertyEnum.TrailWounedInterval)
                    .Merge(GetPropertyAny<INoWoundedStepsProperty>(), (value, none) => none ? 0f : value);
                return _steps = _carrier.state.Merge(normal, wounded, (state, normalValue, woundedValue) =>
                {
                    switch (state)
                    {
                        case PlayerState.Normal:
                        case PlayerState.Adrenaline:
                            return normalValue;
                        case PlayerState.Wounded:
                            return woundedValue;
                        default:
                            return 0f;
                    }
                });
            }
        }

        /// <summary>
        /// While an invisibility effect (the potion's, Dracula's cloak) is active.
        /// </summary>
        public ICell<bool> invisibility
        {
            get
            {
                return _invisibility ?? (_invisibility = _carrier.PlayerEffects.InvisibilityEffect.active
                    .Merge(_carrier.PlayerEffects.DrakulaCloakEffect.active, (potion, cloak) => potion || cloak));
            }
        }

        /// <summary>
        /// While the player is hidden: invisible or disguised (the ancient mask).
        /// </summary>
        public ICell<bool> stealth
        {
            get
            {
                return _stealth ?? (_stealth = invisibility
                    .Merge(_carrier.PlayerEffects.AncientMaskEffect.active, (invisible, masked) => invisible || masked));
            }
        }

        /// <summary>
        /// How much fear the maniac spreads: none while it is hidden, fully otherwise.
        /// </summary>
        public ICell<float> fearMultiplier
        {
            get { return _fearMultiplier ?? (_fearMultiplier = stealth.Map(hidden => hidden ? 0f : 1f)); }
        }

        /// <summary>
        /// A survivor that can move opens the doors it comes near.
        /// </summary>
        public ICell<bool> canOpenDoors
        {
            get { return _canOpenDoors ?? (_canOpenDoors = _carrier.state.Map(state => _carrier.data.role == Role.Survivor && CanMove(state))); }
        }

        /// <summary>
        /// The maniac holds doors shut while it is not stunned.
        /// </summary>
        public ICell<bool> CanHoldDoors
        {
            get { return _canHoldDoors ?? (_canHoldDoors = _carrier.state.Map(state => _carrier.data.role == Role.Maniac && state == PlayerState.Normal)); }
        }

        public void Dispose()
        {
            if (_carrier == null) return;
            foreach (var cell in _properties.Values) cell.Dispose();
            _properties.Clear();
            _anyCells.Clear();
            _canSee.Clear();
            _connections.DisposeSafe(ref _connections);
            _carriersChanged.DisposeSafe(ref _carriersChanged);
            _carrier = null;
        }
    }
}
