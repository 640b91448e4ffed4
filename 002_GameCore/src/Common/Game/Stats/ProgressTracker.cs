using System;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Stats
{
    /// <summary>
    /// Rolls the chance (per second of value) that something happens to the owner, with the level's
    /// random: value grows with time, and each success calls the subscribers with the owner.
    /// </summary>
    public class ProgressTracker<T>
    {
        public ProgressTracker(T owner, GameRandom random, ICell<float> chance, float interval = 1f, float minValue = 0f)
        {
            throw new NotImplementedException();
        }

        public float value
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public void Subscribe(Action<T> action)
        {
            throw new NotImplementedException();
        }
    }
}
