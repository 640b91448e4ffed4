using System.Collections;
using GameCore.Data.Info;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The ability of throwing an item at a target: the missile flies at MissileSpeed after
    /// PrepareTime, and may explode where it lands.
    /// </summary>
    public abstract class BaseThrowItemAbility : BaseItemAbility
    {
        private string _missile;

        protected BaseThrowItemAbility(short id) : base(id)
        {
        }

        public virtual float MissileSpeed
        {
            get { return 20f; }
        }

        public virtual float PrepareTime
        {
            get { return 0.5f; }
        }

        public virtual bool Explosion
        {
            get { return false; }
        }

        public override float range
        {
            get { return 8f; }
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            // The item source is cleared right after the trigger, so its name is kept for the throw.
            var item = ItemInUse;
            _missile = item != null ? item.item.name : ability.name;
        }

        /// <summary>
        /// The throw: the wind-up of PrepareTime, then the missile leaves (throwStream), flies to
        /// the target, and the item takes effect where it lands.
        /// </summary>
        protected override IEnumerator ProcessInner()
        {
            var status = CurrentTargetStatus.value;
            if (status == null) yield break;
            var target = status.Target;
            if (PrepareTime > 0) yield return level.scheduler.WaitSeconds(PrepareTime);

            carrier.throwStream.Send(new ThrowInfo {prefab = _missile, explosion = Explosion, from = carrier, to = target});
            carrier.PlayerAbilities.SetState(this, PlayerAbilities.AbilityStates.CastingFinish);
            if (MissileSpeed > 0) yield return level.scheduler.WaitSeconds(carrier.Distance(target) / MissileSpeed);
            ApplyItem(target);
        }
    }
}
