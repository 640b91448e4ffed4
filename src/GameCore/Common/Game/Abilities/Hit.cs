using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.Info;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The maniac's strike at a survivor within reach; it runs by itself (AbilityData.auto). On
    /// the server a landed strike goes out on the maniac's hitStream (HitAction wounds or stuns the
    /// survivor) and the survivor is told how it went.
    /// </summary>
    // Survivors in the Normal, Adrenaline or Wounded state and not invisible are its targets; the range is checked again at the strike.
    public class Hit : BaseHit
    {
        /// <summary>
        /// The pause between strikes when the maniac's AttackCooldown property gives none.
        /// </summary>
        public const float DefaultCooldown = 1.5f;

        public Hit(AbilityData data) : base(data)
        {
        }

        public override float range => 1.5f;
        public override float prepare => 0.3f;

        public override float cooldown
        {
            get
            {
                var value = carrier.GetProperty(CharacterPropertyEnum.AttackCooldown).value;
                return value > 0 ? value : DefaultCooldown;
            }
        }

        public override float GetRecover()
        {
            return 0.5f;
        }

        public override ICell<bool> IsSilent => _isSilent ?? (_isSilent = carrier.GetPropertyAny<ISilenceProperty>());

        protected override List<GameInstance> CollectTargets()
        {
            return level.survivors.ConvertAll(val => (GameInstance) val);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new HitTargetStatus(this, target, parentGraph);
        }

        protected override void HitResult()
        {
            base.HitResult();
            if (!isServer) return;
            var target = (PlayerObject) CurrentTargetStatus.value.Target;
            target.attackedStream.Send(_hit.value);
            if (_hit.value != HitResultTypes.SimpleHit && _hit.value != HitResultTypes.CriticalHit) return;

            target.damageStream.Send(DamageType.Blood);
            carrier.hitStream.Send(new HitInfo {target = target, damage = true, instant = _hit.value == HitResultTypes.CriticalHit});
        }

        public class HitTargetStatus : BaseAbilityTargetStatus
        {
            public HitTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                var player = (PlayerObject) Target;
                return UpdateGraph.Add(player.state.MergeInGraph(UpdateGraph, player.PlayerProperties.invisibility,
                    (state, invisible) => !invisible && (state == PlayerState.Normal || state == PlayerState.Adrenaline || state == PlayerState.Wounded)));
            }
        }
    }
}
