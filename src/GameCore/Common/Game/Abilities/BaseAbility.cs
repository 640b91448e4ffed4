using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// An ability of a player (heal, free, repair, open a gate, break a door, hit, use an item,
    /// ...): its targets and its status against each, the checks that allow it (active, carrier
    /// state, cooldown, silence), and its run once triggered on a target (walk to it, prepare,
    /// Process, then Done or Cancel).
    /// </summary>
    public abstract class BaseAbility : IDisposable
    {
        /// <summary>
        /// What blocks an ability's target from view: doors and the other ability blockers.
        /// </summary>
        public const VisibilityBlock AbilityBlock = VisibilityBlock.opaque | VisibilityBlock.AbilityBlockWithoutDoors;

        public readonly AbilityData ability;
        public PlayerObject carrier;

        /// <summary>
        /// The status against the target the ability is used on now; null while it is not used.
        /// </summary>
        public readonly Cell<IAbilityTargetStatus> CurrentTargetStatus = new Cell<IAbilityTargetStatus>();

        /// <summary>
        /// The instance the ability was started from (a drop holding the item used), if any.
        /// </summary>
        public GameInstance CurrentSource;

        protected ICell<bool> _isSilent;
        protected List<PlayerState> carrierAllowedStates = new List<PlayerState>();
        protected Coro innerCoro;
        protected float preRecover;

        /// <summary>
        /// Seconds left before the ability may be used again; counted down by the level's ticks.
        /// </summary>
        protected readonly Cell<float> cooldownLeft = new Cell<float>();

        private readonly Dictionary<GameInstance, IAbilityTargetStatus> _statuses = new Dictionary<GameInstance, IAbilityTargetStatus>();
        private List<GameInstance> _targets;
        private CellsGraph _updateGraph;
        private ICell<bool> _isActive;
        private ICell<bool> _isCarrierInValidState;
        private ICell<bool> _useAllowedOrCurrent;
        private Coro _mainCoro;
        private GameInstance _runningTarget;

        protected BaseAbility(AbilityData data)
        {
            ability = data;
        }

        public Level level
        {
            get { return carrier.level; }
        }

        public bool isServer
        {
            get { return carrier.isServer; }
        }

        public bool isBot
        {
            get { return carrier.IsBot; }
        }

        public CellsGraph UpdateGraph
        {
            get { return _updateGraph ?? (_updateGraph = new CellsGraph()); }
        }

        /// <summary>
        /// True from Trigger until Done or Cancel.
        /// </summary>
        public bool IsRunning
        {
            get { return _runningTarget != null; }
        }

        #region Settings

        /// <summary>
        /// Whether the ability is taken up again once an ability triggered over it ends.
        /// </summary>
        public virtual bool needReturnAfterTriggerAnotherAbility
        {
            get { return false; }
        }

        /// <summary>
        /// Whether an ability interrupted by this one may be taken up again after it.
        /// </summary>
        public virtual bool mayReturnAfterTriggerThisAbility
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the player walks to the target by itself to use the ability on it.
        /// </summary>
        public virtual bool remoteWalking
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the player walks to the target's nearest anchor rather than to its position.
        /// </summary>
        public virtual bool useAnchorPoint
        {
            get { return false; }
        }

        /// <summary>
        /// Whether one trigger runs the ability's pass again and again until the target is done.
        /// </summary>
        public virtual bool repeatable
        {
            get { return false; }
        }

        public virtual bool needsStatusObject
        {
            get { return false; }
        }

        public virtual bool needsSelfStatusObject
        {
            get { return false; }
        }

        public virtual bool canBeCanceledFromJoystick
        {
            get { return false; }
        }

        public virtual bool useTweenFillProgress
        {
            get { return false; }
        }

        public virtual bool revertUIProgress
        {
            get { return false; }
        }

        public virtual float range
        {
            get { return 1.5f; }
        }

        public virtual float cooldown
        {
            get { return 0f; }
        }

        public virtual float prepare
        {
            get { return 0f; }
        }

        public virtual float duration
        {
            get { return 0f; }
        }

        public virtual PlayerActivity activity
        {
            get { return PlayerActivity.Idle; }
        }

        /// <summary>
        /// The item type one use consumes, if any.
        /// </summary>
        public virtual Type consumeItemOnUse
        {
            get { return null; }
        }

        public virtual string LocalizationTagOfDisabledAbility
        {
            get { return "Map_Ability_Disabled_" + ability.name; }
        }

        /// <summary>
        /// The character property that gives the ability its power (progress speed, hit power).
        /// </summary>
        protected virtual CharacterPropertyEnum Property
        {
            get { return CharacterPropertyEnum.speed; }
        }

        /// <summary>
        /// The carrier's value of the ability's property, and the cost of the property.
        /// </summary>
        public float PropertyPower
        {
            get { return carrier.GetProperty(Property).value; }
        }

        public float PropertyCost
        {
            get
            {
                CharacterProperty property;
                return Config.Inst.CharacterProperties.TryGetValue((int) Property, out property) && property.cost > 0 ? property.cost : 1f;
            }
        }

        /// <summary>
        /// The seconds the carrier stays still after the ability's strike.
        /// </summary>
        public virtual float GetRecover()
        {
            return 0f;
        }

        /// <summary>
        /// Whether a use consumes the item of consumeItemOnUse.
        /// </summary>
        public virtual bool NeedItemConsumingBeforeUse()
        {
            return consumeItemOnUse != null;
        }

        #endregion

        #region Checks

        public ICell<bool> IsActive
        {
            get { return _isActive ?? (_isActive = Check_IsActive()); }
        }

        public ICell<bool> IsCarrierInValidState
        {
            get { return _isCarrierInValidState ?? (_isCarrierInValidState = Check_IsCarrierInValidState()); }
        }

        /// <summary>
        /// The ability may be started (no cooldown, the carrier not recovering from a strike), or
        /// it is the one the carrier uses now.
        /// </summary>
        public ICell<bool> UseAllowedOrCurrent
        {
            get
            {
                return _useAllowedOrCurrent ?? (_useAllowedOrCurrent = UpdateGraph.Add(Check_IsInCooldown()
                    .Merge(carrier.recovery, carrier.PlayerAbilities.CurrentAbility,
                        (inCooldown, recovery, current) => current == this || (!inCooldown && recovery <= 0))));
            }
        }

        public virtual ICell<bool> IsSilent
        {
            get { return _isSilent ?? (_isSilent = StaticCell<bool>.Intern(false)); }
        }

        protected virtual ICell<bool> Check_IsActive()
        {
            return StaticCell<bool>.Intern(true);
        }

        protected virtual ICell<bool> Check_IsInCooldown()
        {
            return UpdateGraph.Add(cooldownLeft.Map(left => left > 0));
        }

        protected virtual ICell<bool> Check_IsCarrierInValidState()
        {
            return UpdateGraph.Add(carrier.state.MapInGraph(UpdateGraph, state => carrierAllowedStates.Contains(state)));
        }

        /// <summary>
        /// Fills carrierAllowedStates, the carrier states the ability may be used in.
        /// </summary>
        protected virtual void SetAllowedStates()
        {
            carrierAllowedStates.Add(PlayerState.Normal);
            carrierAllowedStates.Add(PlayerState.Adrenaline);
            carrierAllowedStates.Add(PlayerState.Wounded);
        }

        /// <summary>
        /// Binds the ability to its carrier (PlayerAbilities).
        /// </summary>
        internal void Attach(PlayerObject player)
        {
            carrier = player;
            carrierAllowedStates.Clear();
            SetAllowedStates();
        }

        /// <summary>
        /// Counts the cooldown down by a level tick.
        /// </summary>
        internal void Tick(float delta)
        {
            if (cooldownLeft.value > 0) cooldownLeft.value = Math.Max(0f, cooldownLeft.value - delta);
        }

        #endregion

        #region Targets

        /// <summary>
        /// Every instance the ability can be used on, the carrier included by default.
        /// </summary>
        protected virtual List<GameInstance> CollectTargets()
        {
            return new List<GameInstance> { carrier };
        }

        /// <summary>
        /// The targets, collected once the level holds them.
        /// </summary>
        public List<GameInstance> GetTargets()
        {
            if (_targets == null || _targets.Count == 0) _targets = CollectTargets();
            return _targets;
        }

        protected virtual IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new TargetStatus(this, target, parentGraph);
        }

        /// <summary>
        /// The ability's status against the target, built once per target; null for an instance
        /// that is none of its targets.
        /// </summary>
        public IAbilityTargetStatus GetAbilityTargetStatus(GameInstance target)
        {
            if (target == null || Disposed) return null;
            IAbilityTargetStatus status;
            if (_statuses.TryGetValue(target, out status)) return status;
            if (!GetTargets().Contains(target)) return null;
            status = CreateAbilityTargetStatus(target, UpdateGraph);
            _statuses.Add(target, status);
            return status;
        }

        public IEnumerable<IAbilityTargetStatus> GetAllTargetStatuses()
        {
            var targets = GetTargets();
            for (var i = 0; i < targets.Count; i++)
            {
                var status = GetAbilityTargetStatus(targets[i]);
                if (status != null) yield return status;
            }
        }

        /// <summary>
        /// The distance from the carrier to the target: to the nearest of its position and its
        /// anchors for a map object.
        /// </summary>
        public float DistanceTo(GameInstance target)
        {
            var from = carrier.GetPosition();
            var distance = from.Distance(target.GetPosition());
            if (!target.IsPlayer && target.spawnPoint != null)
                distance = Math.Min(distance, from.Distance(target.GetAnchor(carrier)));
            return distance;
        }

        #endregion

        #region Run

        /// <summary>
        /// Starts the ability on the target: it becomes the carrier's current ability (the one
        /// used before is cancelled), the triggered stream fires and Process runs on the level's
        /// scheduler. Triggering it again on the target it runs on does nothing.
        /// </summary>
        public void Trigger(GameInstance target)
        {
            if (Disposed || target == null || level == null || level.Disposing) return;
            if (_runningTarget == target) return;
            var status = GetAbilityTargetStatus(target);
            if (status == null) return;

            if (IsRunning) Cancel();
            carrier.PlayerAbilities.BeforeTrigger(this);

            _runningTarget = target;
            CurrentTargetStatus.value = status;
            carrier.PlayerAbilities.SetCurrent(this, target, status, this is BaseHit ? PlayerAbilities.AbilityStates.Attack : PlayerAbilities.AbilityStates.WaitingAction);

            OnTriggered(target);
            carrier.PlayerAbilities.AbilityTriggered.Send(this, target, CurrentSource);

            if (_runningTarget == target)
                _mainCoro = level.scheduler.StartCoroutine(Process());
        }

        /// <summary>
        /// Stops the ability on its target. The cancel is reported (AbilityCanceled) when sendCancel
        /// is set, and always on the server, whose cancels the clients follow.
        /// </summary>
        public void Cancel(bool sendCancel = true)
        {
            if (!IsRunning) return;
            var target = _runningTarget;
            StopRun();
            CancelInner();
            OnStopped(target);
            carrier.PlayerAbilities.OnEnded(this, target, false, sendCancel || isServer);
        }

        /// <summary>
        /// Ends the ability on its target as done (on a client, when the server's ends).
        /// </summary>
        protected internal void Done(GameInstance target)
        {
            if (!IsRunning) return;
            target = _runningTarget;
            StopRun();
            OnStopped(target);
            carrier.PlayerAbilities.OnEnded(this, target, true, true);
        }

        private void StopRun()
        {
            var main = _mainCoro;
            var inner = innerCoro;
            _mainCoro = null;
            innerCoro = null;
            _runningTarget = null;
            CurrentTargetStatus.value = null;
            CurrentSource = null;
            if (level != null)
            {
                level.scheduler.StopCoroutine(inner);
                level.scheduler.StopCoroutine(main);
            }
        }

        /// <summary>
        /// Runs the ability's pass (ProcessInner) while it can be used on the target, once, or
        /// again and again for a repeatable ability, waiting out the cooldown between passes.
        /// Ends Done when the target is done or a single pass ran, else Cancel.
        /// </summary>
        protected virtual IEnumerator Process()
        {
            var status = CurrentTargetStatus.value;
            var target = status.Target;
            var passes = 0;
            while (status.CanTrigger.value && (passes == 0 || repeatable))
            {
                cooldownLeft.value = prepare + cooldown;
                innerCoro = level.scheduler.StartCoroutine(ProcessInner());
                yield return innerCoro;
                passes++;
                if (status.IsDone.value) break;
                while (repeatable && cooldownLeft.value > 0) yield return level.scheduler.WaitUpdate();
            }

            if (status.IsDone.value || (passes > 0 && !repeatable))
                Done(target);
            else
                Cancel(false);
        }

        /// <summary>
        /// One pass of the ability: the carrier stays for its recover times around the wait of
        /// prepare.
        /// </summary>
        protected virtual IEnumerator ProcessInner()
        {
            if (preRecover > 0) carrier.Recover(preRecover);
            if (prepare > 0) yield return level.scheduler.WaitSeconds(prepare);
            var recover = GetRecover();
            if (recover > 0) carrier.Recover(recover);
        }

        protected virtual void CancelInner()
        {
        }

        protected virtual void OnTriggered(GameInstance target)
        {
        }

        protected virtual void OnStopped(GameInstance target)
        {
        }

        #endregion

        public bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            if (Disposed) return;
            if (carrier != null && carrier.PlayerAbilities != null) Cancel(false);
            Disposed = true;
            foreach (var status in _statuses.Values) status.Dispose();
            _statuses.Clear();
            if (_updateGraph != null) _updateGraph.Dispose();
            CurrentTargetStatus.Dispose();
            cooldownLeft.Dispose();
        }

        /// <summary>
        /// The status of an ability with no rules of its own on the target: always valid, never
        /// done.
        /// </summary>
        private class TargetStatus : BaseAbilityTargetStatus
        {
            public TargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph) : base(ability, target, parentGraph)
            {
            }
        }
    }
}
