using System.Collections;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// An ability that strikes its target (a door, a generator, a survivor): on the strike it
    /// checks the hit result (CheckHitResult), keeps it in _hit and applies it (HitResult).
    /// </summary>
    // Recover before the wind-up (preRecover), the wind-up of prepare, recover after it, then the hit's result.
    public abstract class BaseHit : BaseAbility
    {
        protected Cell<HitResultTypes> _hit = new Cell<HitResultTypes>();

        protected BaseHit(AbilityData data) : base(data)
        {
        }

        /// <summary>
        /// The hit lands when its target is still valid and within range at the strike; else it
        /// misses.
        /// </summary>
        public virtual HitResultTypes CheckHitResult(GameInstance target)
        {
            var status = CurrentTargetStatus.value;
            if (status == null || status.Target != target) return HitResultTypes.Miss;
            return status.IsTargetValid.value && status.IsTargetWithinAvailableRange.value
                ? HitResultTypes.SimpleHit
                : HitResultTypes.Miss;
        }

        /// <summary>
        /// On the server the carrier is told how its strike went.
        /// </summary>
        protected virtual void HitResult()
        {
            if (isServer) carrier.successAttack.Send(_hit.value);
        }

        protected override IEnumerator ProcessInner()
        {
            var status = CurrentTargetStatus.value;
            if (status == null) yield break;
            var target = status.Target;

            if (preRecover > 0) carrier.Recover(preRecover);
            carrier.attackStream.Send(target);
            if (prepare > 0) yield return level.scheduler.WaitSeconds(prepare);

            var recover = GetRecover();
            if (recover > 0) carrier.Recover(recover);

            if (CurrentTargetStatus.value != status) yield break;
            _hit.value = CheckHitResult(target);
            if (isServer && level.LevelAbilities != null) level.LevelAbilities.hitResultCheckStream.Send(this, target, _hit.value);
            HitResult();
        }

        public override void Dispose()
        {
            if (Disposed) return;
            base.Dispose();
            _hit.Dispose();
        }
    }
}
