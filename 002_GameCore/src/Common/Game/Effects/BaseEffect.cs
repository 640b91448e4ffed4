using System;
using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// An effect on a player (wounded, stunned, adrenaline, invisibility, fear, ...), one instance
    /// of each kind per player, held and synced by its PlayerEffects: started for a duration (or
    /// until cancelled), it is active and shows its progress; the server and the local client each
    /// run their part of its start and cancel.
    /// </summary>
    public abstract class BaseEffect : GameInstanceStateComplex
    {
        public PlayerObject carrier;

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public GameInstanceState<bool> active = new GameInstanceState<bool>();

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceStateProgress progress = new GameInstanceStateProgress();

        /// <summary>
        /// The duration the effect was started for (0 while not running).
        /// </summary>
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MinFrequency)]
        public GameInstanceState<float> durationSync = new GameInstanceState<float>();

        public abstract EffectType effectType { get; }

        /// <summary>
        /// Whether the HUD shows the effect.
        /// </summary>
        public virtual ICell<bool> IsShown
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Caps the effect's duration at the given seconds, whatever starts it.
        /// </summary>
        public void FixDuration(float duration)
        {
            throw new NotImplementedException();
        }

        protected virtual void OnLocalStart()
        {
            throw new NotImplementedException();
        }

        protected virtual void OnServerStart()
        {
            throw new NotImplementedException();
        }

        protected virtual void OnServerCancel()
        {
            throw new NotImplementedException();
        }

        public override void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
