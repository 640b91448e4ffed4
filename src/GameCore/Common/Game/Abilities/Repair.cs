using System.Collections.Generic;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Repairs a generator: its repairProgress fills with the repair property of the players at it.
    /// </summary>
    // Usable only while the power is off; a generator not yet repaired is a target; done once it is repaired; the
    // repairer turns visible. The progress itself is the generator's (Generator.Repair, from the repair property and cost).
    public class Repair : BaseProgressAbility
    {
        public Repair(AbilityData data) : base(data)
        {
        }

        public override bool remoteWalking => true;
        public override bool useAnchorPoint => true;
        public override bool repeatable => true;
        public override bool needsStatusObject => true;
        public override bool canBeCanceledFromJoystick => true;
        public override bool useTweenFillProgress => true;
        public override float range => 2f;
        public override PlayerActivity activity => PlayerActivity.Repair;
        public override string LocalizationTagOfDisabledAbility => "Map_message_PowerOn";

        protected override CharacterPropertyEnum Property => CharacterPropertyEnum.repair;

        protected override ICell<bool> Check_IsActive()
        {
            return UpdateGraph.Add(level.powerOn.MapInGraph(UpdateGraph, powerOn => !powerOn));
        }

        protected override List<GameInstance> CollectTargets()
        {
            return level.generators.ConvertAll(val => (GameInstance) val);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new RepairTargetStatus(this, target, parentGraph);
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            if (isServer) carrier.PlayerEffects.CancelEffect<InvisibilityEffect>();
        }

        public class RepairTargetStatus : BaseAbilityTargetStatus
        {
            public RepairTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                return UpdateGraph.Add(((Generator) Target).repaired.MapInGraph(UpdateGraph, repaired => !repaired));
            }

            protected override ICell<bool> Check_IsDone()
            {
                return ((Generator) Target).repaired;
            }

            protected override ICell<float> Check_Progress()
            {
                return ((Generator) Target).repairProgress;
            }
        }
    }
}
