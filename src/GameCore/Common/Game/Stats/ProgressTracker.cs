using System;
using System.Collections.Generic;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Stats
{
    /// <summary>
    /// Rolls the chance (per interval of value) that something happens to the owner, with the
    /// level's random: value grows with time, each whole interval it passes rolls the chance once
    /// (never less than minValue), and each success calls the subscribers with the owner. Setting
    /// value lower starts counting again from there.
    /// </summary>
    public class ProgressTracker<T>
    {
        private readonly T _owner;
        private readonly GameRandom _random;
        private readonly ICell<float> _chance;
        private readonly float _interval;
        private readonly float _minValue;
        private readonly List<Action<T>> _actions = new List<Action<T>>();
        private float _value;
        private float _rolledUntil;

        public ProgressTracker(T owner, GameRandom random, ICell<float> chance, float interval = 1f, float minValue = 0f)
        {
            _owner = owner;
            _random = random;
            _chance = chance;
            _interval = interval > 0 ? interval : 1f;
            _minValue = minValue;
        }

        public float value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (_value < _rolledUntil) _rolledUntil = _value;
                while (_value - _rolledUntil >= _interval)
                {
                    _rolledUntil += _interval;
                    Roll();
                }
            }
        }

        public void Subscribe(Action<T> action)
        {
            _actions.Add(action);
        }

        private void Roll()
        {
            var chance = Math.Max(_minValue, _chance == null ? 0f : _chance.value);
            if (chance <= 0f || !_random.RollWithChance(chance)) return;
            foreach (var action in _actions.ToArray())
                action(_owner);
        }
    }
}
