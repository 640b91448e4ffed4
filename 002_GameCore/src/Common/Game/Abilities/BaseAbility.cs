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
            get { throw new NotImplementedException(); }
        }

        #region Settings

        public virtual bool needReturnAfterTriggerAnotherAbility
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool mayReturnAfterTriggerThisAbility
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool remoteWalking
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool useAnchorPoint
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool repeatable
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool needsStatusObject
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool needsSelfStatusObject
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool canBeCanceledFromJoystick
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool useTweenFillProgress
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool revertUIProgress
        {
            get { throw new NotImplementedException(); }
        }

        public virtual float range
        {
            get { throw new NotImplementedException(); }
        }

        public virtual float cooldown
        {
            get { throw new NotImplementedException(); }
        }

        public virtual float prepare
        {
            get { throw new NotImplementedException(); }
        }

        public virtual float duration
        {
            get { throw new NotImplementedException(); }
        }

        public virtual PlayerActivity activity
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The item type one use consumes, if any.
        /// </summary>
        public virtual Type consumeItemOnUse
        {
            get { throw new NotImplementedException(); }
        }

        public virtual string LocalizationTagOfDisabledAbility
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual CharacterPropertyEnum Property
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The carrier's value of the ability's property, and the cost of the property.
        /// </summary>
        public float PropertyPower
        {
            get { throw new NotImplementedException(); }
        }

        public float PropertyCost
        {
            get { throw new NotImplementedException(); }
        }

        public virtual float GetRecover()
        {
            throw new NotImplementedException();
        }

        public virtual bool NeedItemConsumingBeforeUse()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Checks

        public ICell<bool> IsActive
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> IsCarrierInValidState
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> UseAllowedOrCurrent
        {
            get { throw new NotImplementedException(); }
        }

        public virtual ICell<bool> IsSilent
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual ICell<bool> Check_IsActive()
        {
            throw new NotImplementedException();
        }

        protected virtual ICell<bool> Check_IsInCooldown()
        {
            throw new NotImplementedException();
        }

        protected virtual ICell<bool> Check_IsCarrierInValidState()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fills carrierAllowedStates, the carrier states the ability may be used in.
        /// </summary>
        protected virtual void SetAllowedStates()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Targets

        protected virtual List<GameInstance> CollectTargets()
        {
            throw new NotImplementedException();
        }

        public List<GameInstance> GetTargets()
        {
            throw new NotImplementedException();
        }

        protected virtual IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            throw new NotImplementedException();
        }

        public IAbilityTargetStatus GetAbilityTargetStatus(GameInstance target)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IAbilityTargetStatus> GetAllTargetStatuses()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Run

        public void Trigger(GameInstance target)
        {
            throw new NotImplementedException();
        }

        public void Cancel(bool sendCancel = true)
        {
            throw new NotImplementedException();
        }

        protected void Done(GameInstance target)
        {
            throw new NotImplementedException();
        }

        protected virtual IEnumerator Process()
        {
            throw new NotImplementedException();
        }

        protected virtual IEnumerator ProcessInner()
        {
            throw new NotImplementedException();
        }

        protected virtual void CancelInner()
        {
            throw new NotImplementedException();
        }

        protected virtual void OnTriggered(GameInstance target)
        {
            throw new NotImplementedException();
        }

        protected virtual void OnStopped(GameInstance target)
        {
            throw new NotImplementedException();
        }

        #endregion

        public bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
