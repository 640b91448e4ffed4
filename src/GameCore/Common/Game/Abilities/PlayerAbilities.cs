using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// A player's abilities (those of its character, and those of its items): which one is used now,
    /// on which target and in which stage, and the streams of abilities triggered, cancelled and
    /// done.
    /// </summary>
    public class PlayerAbilities : IEnumerable<BaseAbility>, IDisposable
    {
        public enum AbilityStates
        {
            None,
            MovingToUsePosition,
            WaitingAction,
            Attack,
            CastingFinish
        }

        /// <summary>
        /// Ability, target, source.
        /// </summary>
        public readonly Stream<BaseAbility, GameInstance, GameInstance> AbilityTriggered = new Stream<BaseAbility, GameInstance, GameInstance>();
        public readonly Stream<BaseAbility, GameInstance> AbilityCanceled = new Stream<BaseAbility, GameInstance>();
        public readonly Stream<BaseAbility, GameInstance> AbilityDone = new Stream<BaseAbility, GameInstance>();

        /// <summary>
        /// Where the carrier stood when the current ability was started.
        /// </summary>
        public Point AbilityStartPoint;

        /// <summary>
        /// The abilities of each role, in id order from 1: survivors' first, then the maniac's.
        /// The ids are the same on the server and every client, so the match events name an
        /// ability by its id.
        /// </summary>
        static readonly Type[] SurvivorAbilities =
        {
            typeof(Heal), typeof(HealSelf), typeof(HealSelfLocked), typeof(Free), typeof(FreeSelf), typeof(Repair), typeof(OpenGate),
            typeof(UseKeyAbility), typeof(UseGrenadeAbility), typeof(UseHolyWaterAbility), typeof(UseEnergyDrinkAbility),
            typeof(UseInvisiblePotionAbility), typeof(UseSurvivorCompassAbility), typeof(UseHealItemAbility),
            typeof(UseUnlockItemAbility), typeof(UseRepairItemAbility)
        };

        static readonly Type[] ManiacAbilities =
        {
            typeof(Hit), typeof(BreakDoor), typeof(BreakGenerator), typeof(DestroyGenerator), typeof(Teleport),
            typeof(UseStoneAbility), typeof(UseThrowingKnifeAbility), typeof(UseSpearAbility)
        };

        /// <summary>
        /// The abilities that run by themselves on a target they can be used on.
        /// </summary>
        static readonly HashSet<Type> AutoAbilities = new HashSet<Type> { typeof(Hit) };

        readonly PlayerObject _carrier;
        readonly List<BaseAbility> _abilities = new List<BaseAbility>();
        readonly Cell<BaseAbility> _currentAbility = new Cell<BaseAbility>();
        readonly Cell<GameInstance> _currentAbilityTarget = new Cell<GameInstance>();
        readonly Cell<AbilityStates> _currentAbilityState = new Cell<AbilityStates>();
        readonly Cell<IAbilityTargetStatus> _currentAbilityTargetStatus = new Cell<IAbilityTargetStatus>();
        readonly Cell<PlayerActivity> _currentPlayerActivity = new Cell<PlayerActivity>();
        readonly ConnectionCollector _tails = new ConnectionCollector();

        BaseAbility _returnAbility;
        GameInstance _returnTarget;
        Coro _autoCoro;

        public PlayerAbilities(PlayerObject carrier, CharacterData data)
        {
            _carrier = carrier;
            short id = 1;
            foreach (var type in SurvivorAbilities)
            {
                if (data.role == Role.Survivor) Add(type, id);
                id++;
            }
            foreach (var type in ManiacAbilities)
            {
                if (data.role == Role.Maniac) Add(type, id);
                id++;
            }
        }

        void Add(Type type, short id)
        {
            BaseAbility ability;
            if (typeof(BaseItemAbility).IsAssignableFrom(type))
            {
                ability = (BaseAbility) Activator.CreateInstance(type, id);
            }
            else
            {
                var data = new AbilityData(id) { name = type.Name, title = "Ability_" + type.Name, auto = AutoAbilities.Contains(type) };
                ability = (BaseAbility) Activator.CreateInstance(type, data);
            }
            if (ability.ability.name == null) ability.ability.name = type.Name;
            if (ability.ability.title == null) ability.ability.title = "Ability_" + type.Name;
            ability.Attach(_carrier);
            _abilities.Add(ability);
        }

        public ICell<BaseAbility> CurrentAbility
        {
            get { return _currentAbility; }
        }

        public ICell<GameInstance> CurrentAbilityTarget
        {
            get { return _currentAbilityTarget; }
        }

        public ICell<AbilityStates> CurrentAbilityState
        {
            get { return _currentAbilityState; }
        }

        public ICell<IAbilityTargetStatus> CurrentAbilityTargetStatus
        {
            get { return _currentAbilityTargetStatus; }
        }

        public ICell<PlayerActivity> CurrentPlayerActivity
        {
            get { return _currentPlayerActivity; }
        }

        public static string AbilityAndTargetToString(BaseAbility ability, GameInstance target)
        {
            var abilityText = ability == null ? "no ability" : "ability \"" + ability.GetType().Name + "\" (" + ability.ability.id + ")";
            var targetText = target == null ? "no target" : "target \"" + target.GetType().Name + "\" (" + target.instanceId + ")";
            return abilityText + ", " + targetText;
        }

        /// <summary>
        /// Once the carrier is in its level: the abilities' cooldowns run on the level's ticks.
        /// </summary>
        public void Init(PlayerObject carrier)
        {
            foreach (var ability in _abilities) ability.Attach(carrier);
            carrier.level.timer.tickStream.Listen(delta =>
            {
                for (var i = 0; i < _abilities.Count; i++) _abilities[i].Tick(delta);
            }).AddTo(_tails);
        }

        /// <summary>
        /// On the server, the auto abilities (the maniac's hit) start by themselves on every
        /// update on a target they can be used on, while the carrier uses no other ability.
        /// </summary>
        public void Start()
        {
            if (_autoCoro != null || !_carrier.isServer) return;
            _autoCoro = _carrier.level.scheduler.StartCoroutine(AutoUse());
        }

        public void Stop()
        {
            if (_autoCoro == null) return;
            _carrier.level.scheduler.StopCoroutine(_autoCoro);
            _autoCoro = null;
        }

        IEnumerator AutoUse()
        {
            while (!_carrier.Disposed && !_carrier.level.Disposing)
            {
                if (_currentAbility.value == null) TryAutoUse();
                yield return _carrier.level.scheduler.WaitUpdate();
            }
            _autoCoro = null;
        }

        void TryAutoUse()
        {
            for (var i = 0; i < _abilities.Count; i++)
            {
                var ability = _abilities[i];
                if (!ability.ability.auto) continue;
                foreach (var status in ability.GetAllTargetStatuses())
                {
                    if (!status.CanTrigger.value) continue;
                    AbilityStartPoint = _carrier.position.value;
                    ability.Trigger(status.Target);
                    return;
                }
            }
        }

        /// <summary>
        /// The ability of type T (of that very type first, else of a type derived from it); when
        /// the player has none, null, or an error if it is required.
        /// </summary>
        public T GetAbility<T>(bool required = true) where T : BaseAbility
        {
            for (var i = 0; i < _abilities.Count; i++)
            {
                if (_abilities[i].GetType() == typeof(T)) return (T) _abilities[i];
            }
            for (var i = 0; i < _abilities.Count; i++)
            {
                var ability = _abilities[i] as T;
                if (ability != null) return ability;
            }
            if (required)
                throw new InvalidOperationException("The player has no ability " + typeof(T).Name);
            return null;
        }

        public BaseAbility GetAbilityById(int id)
        {
            for (var i = 0; i < _abilities.Count; i++)
            {
                if (_abilities[i].ability.id == id) return _abilities[i];
            }
            return null;
        }

        public void ForEachAbility(Action<BaseAbility> action)
        {
            for (var i = 0; i < _abilities.Count; i++) action(_abilities[i]);
        }

        public void TryCancelCurrentAbility(bool sendCancel)
        {
            var current = _currentAbility.value;
            if (current != null) current.Cancel(sendCancel);
        }

        /// <summary>
        /// The joystick cancels the current ability if the ability allows it.
        /// </summary>
        public void TryCancelCurrentAbilityFromJoystick()
        {
            var current = _currentAbility.value;
            if (current != null && current.canBeCanceledFromJoystick) current.Cancel();
        }

        /// <summary>
        /// A new use by the player's own choice: no ability is taken up again after it.
        /// </summary>
        public void ResetFirstTrigger()
        {
            _returnAbility = null;
            _returnTarget = null;
        }

        /// <summary>
        /// Before an ability starts: the current one is cancelled, and remembered to be taken up
        /// again after the new one when both abilities allow it.
        /// </summary>
        internal void BeforeTrigger(BaseAbility ability)
        {
            var current = _currentAbility.value;
            if (current == null || current == ability) return;
            var target = _currentAbilityTarget.value;
            if (current.needReturnAfterTriggerAnotherAbility && ability.mayReturnAfterTriggerThisAbility)
            {
                _returnAbility = current;
                _returnTarget = target;
            }
            current.Cancel();
        }

        internal void SetCurrent(BaseAbility ability, GameInstance target, IAbilityTargetStatus status, AbilityStates state)
        {
            _currentAbility.value = ability;
            _currentAbilityTargetStatus.value = status;
            _currentAbilityTarget.value = target;
            _currentAbilityState.value = state;
            _currentPlayerActivity.value = ability.activity;
        }

        /// <summary>
        /// Moves the current ability to another stage (a throw in flight is CastingFinish).
        /// </summary>
        internal void SetState(BaseAbility ability, AbilityStates state)
        {
            if (_currentAbility.value == ability) _currentAbilityState.value = state;
        }

        internal void OnEnded(BaseAbility ability, GameInstance target, bool done, bool report)
        {
            if (_currentAbility.value == ability)
            {
                _currentAbilityState.value = AbilityStates.None;
                _currentAbilityTarget.value = null;
                _currentAbilityTargetStatus.value = null;
                _currentAbility.value = null;
                _currentPlayerActivity.value = PlayerActivity.Idle;
            }

            if (done) AbilityDone.Send(ability, target);
            else if (report) AbilityCanceled.Send(ability, target);

            if (_returnAbility == null || _returnAbility == ability || _currentAbility.value != null) return;
            var returnAbility = _returnAbility;
            var returnTarget = _returnTarget;
            ResetFirstTrigger();
            if (!(_carrier.isServer || _carrier.IsBot)) return;
            var status = returnAbility.GetAbilityTargetStatus(returnTarget);
            if (status != null && status.CanTrigger.value) returnAbility.Trigger(returnTarget);
        }

        public IEnumerator<BaseAbility> GetEnumerator()
        {
            return _abilities.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Disposed { get; private set; }

        public void Dispose()
        {
            if (Disposed) return;
            if (_carrier.level != null) Stop();
            ResetFirstTrigger();
            _tails.Dispose();
            foreach (var ability in _abilities) ability.Dispose();
            Disposed = true;
            _abilities.Clear();
            AbilityTriggered.Dispose();
            AbilityCanceled.Dispose();
            AbilityDone.Dispose();
            _currentAbility.Dispose();
            _currentAbilityTarget.Dispose();
            _currentAbilityState.Dispose();
            _currentAbilityTargetStatus.Dispose();
            _currentPlayerActivity.Dispose();
        }
    }
}
