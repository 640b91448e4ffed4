/*
 * Holds a float vision debuff state, synced to all state targets at high frequency, and releases
 * that state before the base effect when disposed.
 */
using System.Linq;
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Effects
{
    public class FlashlightEffect : BaseEffect, ISilenceProperty
    {
        public override EffectType effectType
        {
            get
            {
                return EffectType.FlashlightEffect;
            }
        }

		[StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public GameInstanceState<float> visionDebuff = new GameInstanceState<float>(GameInstanceStatePhase.Normal);

        public override void Dispose()
        {
            // The Disposed guard turns repeated Dispose calls into no-ops, so the state is
            // released only once.
            if (Disposed) return;
            visionDebuff.DisposeSafe(ref visionDebuff);
            base.Dispose();
        }
    }
}
