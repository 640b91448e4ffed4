/*
 * Pairs this invisibility with a BaseBrokenHeartEffect on the same carrier: the server starts it
 * after the base start and cancels it after the base cancel.
 */
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Effects
{
    public class DrakulaCloakEffect : InvisibilityEffect
    {
        protected override void OnServerStart()
        {
            base.OnServerStart();
            carrier.PlayerEffects.StartEffect<BaseBrokenHeartEffect>();
        }
        
        protected override void OnServerCancel()
        {
            base.OnServerCancel();
            carrier.PlayerEffects.CancelEffect<BaseBrokenHeartEffect>();
        }
    }
}
