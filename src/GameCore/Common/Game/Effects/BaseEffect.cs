using System;
using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// An effect on a player (wounded, stunned, adrenaline, invisibility, fear, ...), one instance
    /// of each kind per player, held and synced by its PlayerEffects: started for a duration (or
    /// until cancelled), it is active and shows its progress (0 at the start, 1 at the end and while
    /// it is not running); the server and the local client each run their part of its start and
    /// cancel. The duration counts down on the ticks of the level's timer, the clock the level's
    /// instances update by.
    /// </summary>
    public abstract class BaseEffect : GameInstanceStateComplex
    {
        public PlayerObject carrier;

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public GameInstanceState<bool> active = new GameInstanceState<bool>();

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceStateProgress progress = new GameInstanceStateProgress();

        /// <summary>
        /// The duration the effect was started for (0 while not running, or when it runs until
        /// cancelled).
        /// </summary>
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MinFrequency)]
        public GameInstanceState<float> durationSync = new GameInstanceState<float>();

        private float _fixedDuration;
        private float _elapsed;
        private IDisposable _ticks;

        protected BaseEffect()
        {
            progress.value = 1f;
        }

        public abstract EffectType effectType { get; }

        /// <summary>
        /// Whether the HUD shows the effect: while it is active.
        /// </summary>
        public virtual ICell<bool> IsShown
        {
            get { return active; }
        }

        /// <summary>
        /// Caps the effect's duration at the given seconds, whatever starts it (an effect started
        /// until cancelled then ends after these seconds too).
        /// </summary>
        public void FixDuration(float duration)
        {
            _fixedDuration = duration;
        }

        /// <summary>
        /// Starts the effect for duration seconds (0: until cancelled). Started again while active,
        /// it only runs its duration anew.
        /// </summary>
        internal void Start(float duration)
        {
            if (_fixedDuration > 0 && (duration <= 0 || duration > _fixedDuration))
                duration = _fixedDuration;

            StopTicks();
            _elapsed = 0f;
            durationSync.value = duration;
            progress.value = 0f;
            if (duration > 0)
                _ticks = carrier.level.timer.tickStream.Listen(delta => Tick(delta, duration));

            if (active.value) return;
            active.value = true;
            if (carrier.isServer) OnServerStart();
        }

        /// <summary>
        /// Ends the effect (nothing happens when it is not active).
        /// </summary>
        internal void Cancel()
        {
            StopTicks();
            if (!active.value) return;
            active.value = false;
            progress.value = 1f;
            durationSync.value = 0f;
            if (carrier.isServer) OnServerCancel();
        }

        /// <summary>
        /// The local client's part of the start, run when the effect becomes active on the player
        /// of this client.
        /// </summary>
        internal void LocalStart()
        {
            OnLocalStart();
        }

        private void Tick(float delta, float duration)
        {
            _elapsed += delta;
            if (_elapsed >= duration)
            {
                Cancel();
                return;
            }
            progress.value = _elapsed / duration;
        }

        private void StopTicks()
        {
            if (_ticks == null) return;
            _ticks.Dispose();
            _ticks = null;
        }

        protected virtual void OnLocalStart()
        {
        }

        protected virtual void OnServerStart()
        {
        }

        protected virtual void OnServerCancel()
        {
        }

        public override void Dispose()
        {
            if (Disposed) return;
            StopTicks();
            carrier = null;
            base.Dispose();
        }
    }
}
