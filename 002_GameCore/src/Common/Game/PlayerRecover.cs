using System;
using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// A survivor's recovery after being stunned: whether it is recovering, and how far.
    /// </summary>
    public class PlayerRecover : IDisposable
    {
        public PlayerRecover(PlayerObject player)
        {
            throw new NotImplementedException();
        }

        public ICell<bool> Recovering
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<float> RecoverProgress
        {
            get { throw new NotImplementedException(); }
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
