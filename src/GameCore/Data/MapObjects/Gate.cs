namespace GameCore.Data.MapObjects
{
    using System;

    using UnityEngineRef;

    using GameCore.Common.Game;
    using GameCore.Common.Game.Abilities;
    using GameCore.Common.Game.Stats;
    using GameCore.Tools;

    using UniRx;
    using ZergRush;

    /// <summary>
    /// Opened by survivors using the OpenGate ability. openProgress at 1 means open, and hits push
    /// it back down.
    /// </summary>
    [Serializable]
    public class Gate : GameInstance
    {
        [NonSerialized]
        public EmptyStream openStartStream = new EmptyStream();

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceStateProgress openProgress = new GameInstanceStateProgress(GameInstanceStatePhase.Normal);
        
        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MinFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceState<bool> opening = new GameInstanceState<bool>(GameInstanceStatePhase.Normal);

        [NonSerialized]
        public Cell<float> openTimer = new Cell<float>(3f); // Задержка до открытия, на случай промаха

        [NonSerialized]
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();
        
        private static bool costGot = false;
        private static int _cost;

        private static int cost
        {
            get
            {
                lock (sync)
                {
                    if (costGot) return _cost;
                    costGot = true;
                    // Read once from CharacterProperties[2] and kept for the process.
                    return _cost = Config.Inst.CharacterProperties[2].cost;
                }
            }
        }

        private AbilityActors _actors;

        public AbilityActors actors
        {
            get
            {
                return _actors ?? (_actors = this.GetAbilityActors(CharacterPropertyEnum.open_gate));
            }
        }

        private Exit _exit;

        public Exit Exit
        {
            get
            {
                if (this._exit != null)
                    return this._exit;

                // The nearest exit, chosen once and cached. On a tie the earlier exit wins. With
                // no exits the result is null and the search repeats on the next read.
                var distance = float.MaxValue;
                Exit exit = null;

                for (var ei = 0; ei < this.level.exits.Count; ei++)
                {
                    var e = this.level.exits[ei];
                    var dist = e.Distance(this);
                    if (exit == null || dist < distance)
                    {
                        exit = e;
                        distance = dist;
                    }
                }

                this._exit = exit;

                return this._exit;
            }
        }

        private StaticCell<Point> _position;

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

        public override GameInstanceType GetInstanceType()
        {
            return GameInstanceType.Gate;
        }

        public override bool IsMapObject
        {
            get
            {
                return true;
            }
        }



        private ICell<bool> _opened;

        public ICell<bool> opened
        {
            get
            {
                if (_opened == null)
                {
                    _opened = this.openProgress.Select(val => val >= 1);
                }
                return _opened;
            }
        }

        public override float GetState()
        {
            return this.opened.value ? 1f : 0f;
        }

        public override void Prepare()
        {
            // Announces the start of opening on the minimap with no distance limit.
            this.openStartStream.Listen(this.OpenStart, Priority.Low);
            // opening is true while an OpenGate ability targets this gate. It is set this way on
            // the server and on clients alike.
            this.opening.SetInputCell(this.level.LevelAbilities.IsTargetOfAbility<OpenGate>(this));
        }

        private void OpenStart()
        {
            var minimapNotification = new MinimapNotification
            {
                minimapEvent = MinimapEvent.Gate,
                distanceMode = MinimapDistanceMode.NoDistance,
                position = StaticCell<Point>.Intern(this.Position.value),
                tag = "Map_message_SurvivorOpenDoor"
            };
            this.level.SendNotification(minimapNotification);
        }

        public override void Update(float delta)
        {
            if (this.Disposed) return;
            if (this.level.Disposing) return;
            base.Update(delta);

            // Progress and the timer change only on the server.
            if (!this.isServer)
                return;

            if (this.openProgress.value < 1f)
            {
                this.Open(delta);
            }
            else
            {
                // After opening, openTimer counts down by whole deltas and can end slightly below
                // 0. Starting from 3 with ticks of 0.1, it takes roughly 30 ticks.
                if (this.openTimer.value > 0f) this.openTimer.value -= delta;
            }
        }

        private void Open(float delta)
        {
            if (this.opened.value)
            {
                this.actors.ClearActors();
            }
            else
            {
                AbilityActors.Actor actor = null;

                var ic = 0;
                var ec = this.actors.Count;
                while (ic < ec)
                {
                    actor = this.actors[ic];

                    if (actor == null || actor.PropertyPower == null)
                    {
                        ic++;
                        continue;
                    }

                    var defPower = actor.PropertyPower.value;
                    // Same rule as the cage: delta * PropertyPower / cost * Power per actor. For
                    // example, delta 0.1, PropertyPower 10, cost 100 and Power 2 add 0.02.
                    var tmpOpenPower = delta * defPower / cost * actor.Power;
                    this.openProgress.value += tmpOpenPower;

                    // Credited to the actor's SurvivorOpenGate stat.
                    actor.Player.PlayerStats.AddStat(PlayerStat.SurvivorOpenGate, tmpOpenPower);
                    ic++;
                }
            }
        }

        public void Hit(float power, PlayerObject player)
        {
            // There is no floor here. If progress drops below 1 again, Update resumes opening, and
            // openTimer is not reset.
            this.openProgress.value -= power;
            this.hitStream.Send(player);
        }

        public override void Destroy()
        {
            base.Destroy();
            this.openStartStream.Dispose();
            this.openStartStream = null;
            this.openProgress = null;
        }

        public override void Dispose()
        {
            if (this.Disposed) return;
            
            this._actors = null;
            this._position = null;

            if (this.openStartStream != null) this.openStartStream.Dispose();
            this.openStartStream = null;

            if (this.openProgress != null) this.openProgress.Dispose();
            this.openProgress = null;
            
            hitStream.DisposeSafe(ref hitStream);

            base.Dispose();
        }
    }
}
