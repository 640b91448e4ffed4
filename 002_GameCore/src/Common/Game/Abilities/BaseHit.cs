using System;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// An ability that strikes its target (a door, a generator, a survivor): on the strike it
    /// checks the hit result (CheckHitResult), keeps it in _hit and applies it (HitResult).
    /// </summary>
    public abstract class BaseHit : BaseAbility
    {
        protected Cell<HitResultTypes> _hit = new Cell<HitResultTypes>();

        protected BaseHit(AbilityData data) : base(data)
        {
        }

        public virtual HitResultTypes CheckHitResult(GameInstance target)
        {
            throw new NotImplementedException();
        }

        protected virtual void HitResult()
        {
            throw new NotImplementedException();
        }
    }
}
