using System.Collections;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.Info;

namespace GameSimulation.Core.Actions {
    public static class HitAction {
        /// <summary>
        /// Applies hit effects by the target's current state. Only Normal and Wounded targets are
        /// handled; any other state takes no effect.
        /// </summary>
        public static IEnumerator Process(HitInfo hitInfo) {
            // A hit without damage changes nothing, so the coroutine ends at once.
            if (!hitInfo.damage) yield break;

            switch (hitInfo.target.state.value) {
                case PlayerState.Normal: {
                    // An instant hit on a healthy player both wounds and stuns it, while a normal
                    // hit only wounds.
                    if (hitInfo.instant) {
                        hitInfo.target.PlayerEffects.StartEffect<WoundedEffect>();
                        hitInfo.target.PlayerEffects.StartEffect<StunnedEffect>();
                    }
                    else {
                        hitInfo.target.PlayerEffects.StartEffect<WoundedEffect>();
                    }
                    break;
                }
                // A second hit on a wounded player always adds a stun, whether instant or not.
                case PlayerState.Wounded:
                    hitInfo.target.PlayerEffects.StartEffect<WoundedEffect>();
                    hitInfo.target.PlayerEffects.StartEffect<StunnedEffect>();
                    break;
            }
        }
    }
}
