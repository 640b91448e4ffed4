using System.Collections.Generic;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Opens a gate: the gate's openProgress fills with the open_gate property of the players at it.
    /// </summary>
    // Usable only while the power is on (else the "no power" message); a gate not yet opened is a target; done
    // once it is opened; the start is announced (openStartStream); the opener turns visible. The progress itself is the
    // gate's (Gate.Open, from the open_gate property and cost).
    public class OpenGate : BaseProgressAbility
    {
        public OpenGate(AbilityData data) : base(data)
        {
        }

        public override bool remoteWalking => true;
        public override bool useAnchorPoint => true;
        public override bool repeatable => true;
        public override bool needsStatusObject => true;
        public override bool canBeCanceledFromJoystick => true;
        public override bool useTweenFillProgress => true;
        public override float range => 2f;
        public override PlayerActivity activity => PlayerActivity.Open;
        public override string LocalizationTagOfDisabledAbility => "Map_message_NoPower";

        protected override CharacterPropertyEnum Property => CharacterPropertyEnum.open_gate;

        protected override ICell<bool> Check_IsActive()
        {
            return level.powerOn;
        }

        protected override List<GameInstance> CollectTargets()
        {
            return level.gates.ConvertAll(val => (GameInstance) val);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new OpenGateTargetStatus(this, target, parentGraph);
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            ((Gate) target).openStartStream.Send();
            if (isServer) carrier.PlayerEffects.CancelEffect<InvisibilityEffect>();
        }

        public class OpenGateTargetStatus : BaseAbilityTargetStatus
        {
            public OpenGateTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                return UpdateGraph.Add(((Gate) Target).opened.MapInGraph(UpdateGraph, opened => !opened));
            }

            protected override ICell<bool> Check_IsDone()
            {
                return ((Gate) Target).opened;
            }

            protected override ICell<float> Check_Progress()
            {
                return ((Gate) Target).openProgress;
            }
        }
    }
}
