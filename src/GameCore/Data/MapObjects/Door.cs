namespace GameCore.Data.MapObjects
{
    using System;

    using GameCore.Common.Game;

    using UniRx;

    using GameCore.Tools;
    using UnityEngineRef;
    using ZergRush;

    /// <summary>
    /// Held open by the nearest survivor who can open doors, or held by the maniac. Once hp falls
    /// below 0.01 the door is broken.
    /// </summary>
    [Serializable]
    public class Door : GameInstance
    {
        public const float distanceToOpenDoorForSurvivor = 2f;
        public const float distanceToHoldDoorForManiac = 1.8f;

        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceState<float> hp = new GameInstanceState<float>(1f, GameInstanceStatePhase.Normal);

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceState<short> opener = new GameInstanceState<short>(GameInstanceStatePhase.Normal);

        [NonSerialized]
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();

        public Stream<short> brokenStream = new Stream<short>();

        /// <summary>
        /// A hit takes power / hitsMod[hits] from hp, and hits must index this table (0 to 4). With
        /// hits 3 and power 1, each hit removes about 0.42, so the third hit breaks a full door.
        /// </summary>
        private float[] hitsMod = new float[]{ 0.0f,  1f, 1.44f, 2.4f, 3.2f};

        public int hits = 3;

        private StaticCell<Point> _position;

        /// <summary>
        /// Открыта ли дверь
        /// </summary>
        private ICell<bool> _opened;

        public override ICell<Point> Position
        {
            get
            {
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

        public ICell<bool> opened
        {
            get
            {
                // opener holds the instanceId of whoever keeps the door open, or 0 for nobody, so
                // any positive id reads as opened.
                return _opened ?? (_opened = this.opener.Map(val => val > 0));
            }
        }

        public override GameInstanceType GetInstanceType()
        {
            return GameInstanceType.Door;
        }

        public override bool IsMapObject
        {
            get
            {
                return true;
            }
        }


        private ICell<bool> _destructed;

        public ICell<bool> destructed
        {
            get
            {
                return _destructed ?? (_destructed = this.hp.Map(val => val < 0.01f));
            }
        }

        bool isManiacHoldDoor = false;

        public override void Update(float delta)
        {
            if (this.Disposed) return;
            if (this.level.Disposing) return;
            this.CheckOpenedState();
        }
        
        public override float GetState()
        {
            return this.hp.value;
        }

        public void Hit(float power, PlayerObject player)
        {
            this.hp.value -= power / this.hitsMod[this.hits];
            this.hitStream.Send(player);

            // Every hit that leaves hp below 0.01 sends brokenStream, including hits on a door
            // that is already broken.
            if (this.hp.value < 0.01f)
            {
                float dir = player.Position.value.Direction(this.Position.value);
                // Direction from the hitter to the door. Convert.ToInt16 rounds it to a whole
                // value and throws if it falls outside the short range.
                this.brokenStream.Send(Convert.ToInt16(dir));
            }
        }
        
        public void CheckOpenedState()
        {
            // Server only. A broken door keeps whatever opener value it last had.
            if (!(this.isServer && !this.level.Disposing) || this.destructed.value) return;

            PlayerObject newOpenPlayer = null;
            var dist = 0.0f;
            // Starts above distanceToOpenDoorForSurvivor, so the limit of 2 decides the range, and
            // the loop keeps the nearest qualifying player.
            var distOpen = 3.0f;

            foreach (var pl in this.level.players)
            {
                if (!pl.PlayerProperties.canOpenDoors.value) continue;
                dist = pl.GetPosition().Distance(this.GetPosition());
                if (dist >= distanceToOpenDoorForSurvivor || dist >= distOpen) continue;
                distOpen = dist;
                newOpenPlayer = pl;
            }


            dist = this.level.maniac.GetPosition().Distance(this.GetPosition());
            // The maniac takes over only while a survivor is opening the door or he already held
            // it at the last check. He must also be allowed to hold doors and stand within 1.8.
            // Once holding, he keeps the door without survivors for as long as he stays in range.
            if ((newOpenPlayer != null || this.isManiacHoldDoor) && this.level.maniac.PlayerProperties.CanHoldDoors.value && dist < distanceToHoldDoorForManiac)
            {
                newOpenPlayer = this.level.maniac;
                this.isManiacHoldDoor = true;
            }
            else this.isManiacHoldDoor = false;

            this.opener.value = newOpenPlayer != null ? newOpenPlayer.instanceId : (short)0;
        }

        [NonSerialized]
        private Point _lsp1;

        [NonSerialized]
        private Point _lsp2;

        [NonSerialized]
        private bool _lsComputed = false;

        public bool Intersect(Point p1, Point p2, ref Point p)
        {
            // Computed once from spawnPoint and cached. x spans x1 ± x2 and z spans -z1 ± z2. The
            // segment runs along the longer side through the middle of the shorter one. For
            // example, x1 5, x2 1, z1 2, z2 0.2 give (4,-2) to (6,-2).
            if (!this._lsComputed)
            {
                // Generate section index
                float x1 = this.spawnPoint.x1 - this.spawnPoint.x2;
                float x2 = this.spawnPoint.x1 + this.spawnPoint.x2;
                float z1 = -this.spawnPoint.z1 + this.spawnPoint.z2;
                float z2 = -this.spawnPoint.z1 - this.spawnPoint.z2;

                float sx = Mathf.Abs(x2 - x1);
                float sz = Mathf.Abs(z2 - z1);

                if (sx > sz)
                {
                    float meanz = (z1 + z2) / 2f;

                    this._lsp1 = new Point(x1, meanz);
                    this._lsp2 = new Point(x2, meanz);
                }
                else
                {
                    float meanx = (x1 + x2) / 2f;

                    this._lsp1 = new Point(meanx, z1);
                    this._lsp2 = new Point(meanx, z2);
                }

                this._lsComputed = true;
            }

            var bv1 = false;
            var bv2 = false;

            // Only the result and p are used. p receives the crossing point when the result is
            // true.
            return Point.LineIntersection(p1, p2, this._lsp1, this._lsp2, ref p, ref bv2, ref bv1);
        }

        public override void Destroy()
        {
            base.Destroy();
            if (this.hp != null)
            {
                this.hp.Dispose();
                this.hp = null;   
            }
            
            if (this._opened != null)
            {
                ((IDisposable)this._opened).Dispose();
                this._opened = null;   
            }

            if (this.hitStream != null)
            {
                this.hitStream.Dispose();
                this.hitStream = null;   
            }
        }

        public override void Dispose()
        {
            if (this.Disposed) return;
            
            this._position = null;

            // The null checks let Dispose run after Destroy and skip what Destroy already
            // released.
            if (this.hp != null)
            {
                this.hp.Dispose();
                this.hp = null;   
            }
            
            if (this._opened != null)
            {
                ((IDisposable)this._opened).Dispose();
                this._opened = null;   
            }
            
            if (this.hitStream != null)
            {
                this.hitStream.Dispose();
                this.hitStream = null;   
            }
            
            
            base.Dispose();
        }
    }
}
