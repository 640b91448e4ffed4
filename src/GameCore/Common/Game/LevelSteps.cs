/*
 * Keeps a list of timed footstep marks and publishes, in one bool cell, whether the maniac stands
 * near any of them. The constructor subscribes Update to the level timer, but only when the maniac
 * and its level exist. Each tick ages every mark and drops expired ones, and every frequency-th
 * tick recomputes the cell. Dispose drops the subscription, the list and the cell.
 */
using System;
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// The survivors' footsteps on the server: SpawnStep is fed by each survivor's SpawnStepStream
    /// (position, step lifetime); each step lives its lifetime on the level's clock; ManiacOnAnyStep
    /// tells whether the maniac stands on a live step (within StepRadius), checked every
    /// frequency-th tick.
    /// </summary>
    public class LevelSteps : IDisposable
    {
        public const float StepRadius = 1f;

        public Level level;

        private class StepMark
        {
            public Point position;
            public float time;
        }

        private PlayerObject _maniac;
        private readonly long _frequency;
        private long _tick;
        private List<StepMark> _steps = new List<StepMark>();
        private Cell<bool> _maniacOnAnyStep = new Cell<bool>();
        private IDisposable _tickConnection;

        public LevelSteps(PlayerObject maniac, long frequency)
        {
            _maniac = maniac;
            // At least 1, so the modulo in Update never divides by zero; with 3, the maniac is
            // checked on ticks 3, 6 and 9.
            _frequency = Math.Max(1, frequency);
            if (maniac != null && maniac.level != null)
                _tickConnection = maniac.level.timer.tickStream.Listen(Update);
        }

        public ICell<bool> ManiacOnAnyStep
        {
            get { return _maniacOnAnyStep; }
        }

        public void SpawnStep(Point position, float time)
        {
            // After Dispose the list is null and new steps are ignored. A lifetime of 0 or less
            // would expire at once, so it is not stored.
            if (_steps == null || time <= 0) return;
            _steps.Add(new StepMark { position = position, time = time });
        }

        private void Update(float delta)
        {
            if (_steps == null) return;
            // Walking backwards lets RemoveAt drop a mark without skipping the next one. Example:
            // a mark with time 0.5 and ticks of 0.2 is removed on the third tick, when it reaches
            // about -0.1.
            for (int i = _steps.Count - 1; i >= 0; i--)
            {
                _steps[i].time -= delta;
                if (_steps[i].time <= 0) _steps.RemoveAt(i);
            }

            // Marks age on every tick, but the position check runs only on every frequency-th one.
            // The cell can therefore trail the truth by up to frequency - 1 ticks.
            if (++_tick % _frequency != 0) return;
            if (_maniac == null || _maniac.Disposed) return;

            var position = _maniac.position.value;
            var onStep = false;
            foreach (var step in _steps)
            {
                // A distance of exactly StepRadius still counts as standing on the step.
                if (step.position.Distance(position) > StepRadius) continue;
                onStep = true;
                break;
            }
            _maniacOnAnyStep.value = onStep;
        }

        public void Dispose()
        {
            if (_tickConnection != null) _tickConnection.Dispose();
            _tickConnection = null;
            _steps = null;
            _maniac = null;
            level = null;
            _maniacOnAnyStep.Dispose();
        }
    }
}
