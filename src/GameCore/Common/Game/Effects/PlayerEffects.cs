using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game.Properties;
using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// A player's effects, one of each kind (its state fields, synced with it): started, cancelled
    /// and looked up by type; bound to a condition; and the property carriers among the active
    /// ones. Every side holds every kind of effect, in the same order (the named fields by name,
    /// then the others by their type's name), so the synced states line up.
    /// </summary>
    public class PlayerEffects : GameInstanceStateComplex, IEnumerable<BaseEffect>
    {
        private static List<Type> _effectTypes;

        public AdrenalineEffect AdrenalineEffect;
        public AncientMaskEffect AncientMaskEffect;
        public BrokenHeartEffect BrokenHeartEffect;
        public DrakulaCloakEffect DrakulaCloakEffect;
        public EnergyDrinkEffect EnergyDrinkEffect;
        public FuryEffect FuryEffect;
        public GrenadeStunEffect GrenadeStunEffect;
        public HealItemEffect HealItemEffect;
        public HolyWaterEffect HolyWaterEffect;
        public InvisibilityEffect InvisibilityEffect;
        public MadnessEffect MadnessEffect;
        public RepairItemEffect RepairItemEffect;
        public ShowManiacEffect ShowManiacEffect;
        public ShowSurvivorEffect ShowSurvivorEffect;
        public SlowEffect SlowEffect;
        public WoundedEffect WoundedEffect;

        private readonly PlayerObject _carrier;
        private Dictionary<Type, BaseEffect> _effects;
        private List<BaseEffect> _ordered;
        private EmptyStream _carriersChanged = new EmptyStream();
        private ConnectionCollector _connections = new ConnectionCollector();

        public PlayerEffects(PlayerObject carrier)
        {
            _carrier = carrier;
            foreach (var effect in _ordered)
            {
                effect.carrier = carrier;
                if (!_states.Contains(effect)) AddState(effect);
                effect.active.ListenUpdates(_ => _carriersChanged.Send()).AddTo(_connections);
            }
        }

        /// <summary>
        /// Every kind of effect is made here, before the base gathers the named fields.
        /// </summary>
        protected override void PreInit()
        {
            _effects = new Dictionary<Type, BaseEffect>();
            _ordered = new List<BaseEffect>();
            foreach (var type in EffectTypes)
            {
                var effect = (BaseEffect) Activator.CreateInstance(type);
                _effects[type] = effect;
                _ordered.Add(effect);
            }

            AdrenalineEffect = Get<AdrenalineEffect>();
            AncientMaskEffect = Get<AncientMaskEffect>();
            BrokenHeartEffect = Get<BrokenHeartEffect>();
            DrakulaCloakEffect = Get<DrakulaCloakEffect>();
            EnergyDrinkEffect = Get<EnergyDrinkEffect>();
            FuryEffect = Get<FuryEffect>();
            GrenadeStunEffect = Get<GrenadeStunEffect>();
            HealItemEffect = Get<HealItemEffect>();
            HolyWaterEffect = Get<HolyWaterEffect>();
            InvisibilityEffect = Get<InvisibilityEffect>();
            MadnessEffect = Get<MadnessEffect>();
            RepairItemEffect = Get<RepairItemEffect>();
            ShowManiacEffect = Get<ShowManiacEffect>();
            ShowSurvivorEffect = Get<ShowSurvivorEffect>();
            SlowEffect = Get<SlowEffect>();
            WoundedEffect = Get<WoundedEffect>();
        }

        /// <summary>
        /// The kinds of effect: the concrete effect classes of the game, by name.
        /// </summary>
        private static List<Type> EffectTypes
        {
            get
            {
                return _effectTypes ?? (_effectTypes = typeof(BaseEffect).Assembly.GetTypes()
                    .Where(type => !type.IsAbstract && typeof(BaseEffect).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    .OrderBy(type => type.FullName, StringComparer.Ordinal)
                    .ToList());
            }
        }

        private T Get<T>() where T : BaseEffect
        {
            return (T) _effects[typeof(T)];
        }

        /// <summary>
        /// Hooks the local client's part of the effects (for the player of this client), and on the
        /// server starts a survivor's fear, which runs all match long and shows itself by the
        /// maniac's distance.
        /// </summary>
        public void Start()
        {
            if (_carrier.isLocal)
            {
                foreach (var effect in _ordered)
                {
                    var localEffect = effect;
                    localEffect.active.Bind(act =>
                    {
                        if (act) localEffect.LocalStart();
                    }).AddTo(_connections);
                }
            }

            if (_carrier.isServer && _carrier.data.role == Role.Survivor && _carrier.level.maniacs.Count > 0)
                StartEffect<FearEffect>();
        }

        /// <summary>
        /// Starts the effect of type T for duration seconds (0: until cancelled).
        /// </summary>
        public void StartEffect<T>(float duration = 0f) where T : BaseEffect
        {
            StartEffect<T>(null, duration);
        }

        /// <summary>
        /// Sets the effect up, then starts it.
        /// </summary>
        public void StartEffect<T>(Action<T> setup, float duration = 0f) where T : BaseEffect
        {
            var effect = GetEffect<T>();
            if (setup != null) setup(effect);
            effect.Start(duration);
        }

        public void CancelEffect<T>() where T : BaseEffect
        {
            GetEffect<T>().Cancel();
        }

        /// <summary>
        /// The player's effect of type T (active or not); for a type that is no kind of its own,
        /// the first kind that is one.
        /// </summary>
        public T GetEffect<T>() where T : BaseEffect
        {
            BaseEffect effect;
            if (_effects.TryGetValue(typeof(T), out effect)) return (T) effect;
            return _ordered.OfType<T>().First();
        }

        /// <summary>
        /// Whether an effect of type T (or of a kind derived from it) is active.
        /// </summary>
        public bool HasEffect<T>() where T : BaseEffect
        {
            for (int i = 0, l = _ordered.Count; i < l; i++)
            {
                if (_ordered[i] is T && _ordered[i].active.value) return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the effect started (set up, for duration seconds) while the condition is true, and
        /// cancels it when the condition turns false.
        /// </summary>
        public IDisposable BindEffect<T>(ICell<bool> condition, Action<T> setup, float duration) where T : BaseEffect
        {
            return condition.Bind(on =>
            {
                if (on) StartEffect(setup, duration);
                else CancelEffect<T>();
            });
        }

        /// <summary>
        /// The active effects that carry the property interface T.
        /// </summary>
        public PropertyCarriers<T> GetPropertyCarriers<T>() where T : class, IPropertyCarrier
        {
            return new PropertyCarriers<T>(() => ActiveCarriers, _carriersChanged);
        }

        /// <summary>
        /// The active effects that are property carriers.
        /// </summary>
        internal IEnumerable<IPropertyCarrier> ActiveCarriers
        {
            get
            {
                for (int i = 0, l = _ordered.Count; i < l; i++)
                {
                    var carrier = _ordered[i] as IPropertyCarrier;
                    if (carrier != null && _ordered[i].active.value) yield return carrier;
                }
            }
        }

        /// <summary>
        /// Sent whenever an effect starts or ends.
        /// </summary>
        internal IEmptyStream CarriersChanged
        {
            get { return _carriersChanged; }
        }

        public IEnumerator<BaseEffect> GetEnumerator()
        {
            return _ordered.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override void Dispose()
        {
            if (Disposed) return;
            _connections.DisposeSafe(ref _connections);
            _carriersChanged.DisposeSafe(ref _carriersChanged);
            _ordered = null;
            _effects = null;
            base.Dispose();
        }
    }
}
