namespace GameCore.Data.MapObjects
{
    using System;

    using UniRx;

    using GameCore.Common.Game;
    using GameCore.Common.Game.Stats;
    using ZergRush;

    /***
    * Выход с карты, когда все выжившие попали за него матч завершен. 
    */

    [Serializable]
    public class Exit : GameInstance
    {
        /// <summary>
        /// До скольки метров от двери если здесь никого нет то тут полетят предупредительные маркера
        /// </summary>
        [NonSerialized]
        public float distance = 3f;

        [NonSerialized]
        public bool active = false;

        private StaticCell<Point> _position;

        public override ICell<Point> Position
        {
            get
            {
                // Cached on the first read once spawnPoint is set. Before that, the getter returns
                // null and tries again on the next read.
                if (_position == null)
                {
                    if (this.spawnPoint != null)
                    {
                        _position = new StaticCell<Point>(GetPosition());
                    }
                }

                return _position;
            }
        }

        public override GameInstanceType GetInstanceType()
        {
            return GameInstanceType.Exit;
        }

        public override bool IsMapObject
        {
            get
            {
                return true;
            }
        }

        public override void Dispose()
        {
            if (this.Disposed) return;
            
            // Cleared before base.Dispose, which also clears spawnPoint.
            this._position = null;

            base.Dispose();
        }
    }
}
