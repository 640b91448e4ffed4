using System;
using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// A survivor's recovery after being stunned: on the server, while it lies stunned and no one
    /// carries it away (no teleport progress), its recover progress fills over RecoverTime
    /// seconds; at 1 the match ends the stun. Recovering tells whether it is recovering now.
    /// </summary>
    public class PlayerRecover : IDisposable
    {
        public const float RecoverTime = 10f;

        private PlayerObject _player;
        private ICell<bool> _recovering;
        private IDisposable _tickConnection;

        public PlayerRecover(PlayerObject player)
        {
            _player = player;
        }

        public ICell<bool> Recovering
        {
            get
            {
                return _recovering ?? (_recovering = _player.state.Merge(_player.teleportProgress,
                    (state, teleport) => state == PlayerState.Stunned && teleport <= 0f));
            }
        }

        public ICell<float> RecoverProgress
        {
            get { return _player.recoverProgress; }
        }

        public void Start()
        {
            if (_player == null || !_player.isServer || _tickConnection != null) return;
            _tickConnection = _player.level.timer.tickStream.Listen(Update);
        }

        private void Update(float delta)
        {
            if (_player == null || _player.Disposed || _player.level == null || _player.level.Disposing) return;
            if (!Recovering.value || _player.recoverProgress.value >= 1f) return;
            _player.recoverProgress.value += delta / RecoverTime;
        }

        public void Dispose()
        {
            if (_tickConnection != null) _tickConnection.Dispose();
            _tickConnection = null;
            _player = null;
        }
    }
}
