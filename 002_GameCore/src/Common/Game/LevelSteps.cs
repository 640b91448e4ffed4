using System;
using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// The survivors' footsteps on the server: SpawnStep is fed by each survivor's SpawnStepStream
    /// (position, step lifetime); ManiacOnAnyStep tells whether the maniac stands on a live step,
    /// checked every frequency-th tick.
    /// </summary>
    public class LevelSteps : IDisposable
    {
        public Level level;

        public LevelSteps(PlayerObject maniac, long frequency)
        {
            throw new NotImplementedException();
        }

        public ICell<bool> ManiacOnAnyStep
        {
            get { throw new NotImplementedException(); }
        }

        public void SpawnStep(Point position, float time)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
