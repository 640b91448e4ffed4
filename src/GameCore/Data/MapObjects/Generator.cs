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

    /***
    * Генератор к которому подходят выжившие чтобы починить.
    * 
    */

    [Serializable]
    public class Generator : GameInstance
    {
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
                    // Read once from CharacterProperties[5] and kept for the process.
                    return _cost = Config.Inst.CharacterProperties[5].cost;
                }
            }
        }

        public float hits = 5f;

        [NonSerialized]
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();
        
        [NonSerialized]
        public Stream<bool> explodeStream = new Stream<bool>();
        
        /// <summary>
        /// Derived on the server from repairProgress and sent to everyone at high frequency.
        /// </summary>
        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public GameInstanceState<bool> repaired = new GameInstanceState<bool>(GameInstanceStatePhase.Normal);
        
        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceStateProgress repairProgress = new GameInstanceStateProgress(GameInstanceStatePhase.Normal);

        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceStateProgress destroyProgress = new GameInstanceStateProgress(GameInstanceStatePhase.Normal);

        [NonSerialized]
        public ProgressTracker<Generator> repairProgressTracker;
        
        private Cell<float> _explosionChance = new Cell<float>();

        private AbilityActors _actors;

        public AbilityActors actors
        {
            get
            {
                return _actors ?? (_actors = this.GetAbilityActors(CharacterPropertyEnum.repair));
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
            return GameInstanceType.Generator;
        }

        public override bool IsMapObject
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The reported state is the repair progress.
        /// </summary>
        public override float GetState()
        {
            return this.repairProgress.value;
        }

        public override void Prepare()
        {
            // Сервак ответственен за изменение состояния генератора, он формирует прогресс прогресса 
            // ремонта и триггерит взрывы
            if (this.isServer)
            {
                // Server only. The tracker reads _explosionChance and the level random. Each time
                // it fires, CheckExplosion sends an explosion with notify set.
                this.repairProgressTracker = new ProgressTracker<Generator>(this, this.level.random, this._explosionChance, 1f, 0f);
                this.repairProgressTracker.Subscribe(this.CheckExplosion);

                // Пересчитываем исходя из состояния
                this.repaired.SetInputCell(this.repairProgress.Map(val => val >= 1));
            }
            else
            {
                // Clients turn an explosion with notify true into a minimap notification. An
                // explosion with notify false stays silent.
                this.explodeStream.Listen(notify =>
                    {
                        if (!notify) return;

                        var minimapNotification = new MinimapNotification
                        {
                            minimapEvent = MinimapEvent.Explode,
                            distanceMode = MinimapDistanceMode.NoDistance,
                            position = StaticCell<Point>.Intern(this.Position.value),
                            tag = "Map_message_generatorExploded"
                        };
                        this.level.SendNotification(minimapNotification);
                    }, Priority.Low);
            }
        }

        private void CheckExplosion(Generator generator)
        {
            this.Explode(true);
        }
        
        /// <summary>
        /// Hit lowers repair progress, while HitDestroy raises the separate destroyProgress. Both
        /// report the hitter on hitStream.
        /// </summary>
        public void Hit(float power, PlayerObject player)
        {
            this.repairProgress.value -= power;
            this.hitStream.Send(player);
        }

        public void HitDestroy(float power, PlayerObject player)
        {
            this.destroyProgress.value += power;
            this.hitStream.Send(player);
        }

        public void Explode(bool notify)
        {
            this.explodeStream.Send(notify);
        }

        public override void Destroy()
        {
            base.Destroy();
            this.hitStream = null;
            this.explodeStream = null;
            this.repairProgress = null;
            this.destroyProgress = null;
        }

        public override void Update(float delta)
        {
            if (this.Disposed) return;
            if (this.level.Disposing) return;
            base.Update(delta);

            if (!this.isServer)
                return;

            // Repair runs only below full, so once repairProgress reaches 1 nothing more
            // accumulates here.
            if (this.repairProgress.value < 1f)
            {
                this.Repair(delta);
            }
        }

        public void ForceRepair()
        {
            // On the server, repaired follows through its input cell.
            this.repairProgress.value = 1f;
        }

        private void Repair(float delta)
        {
            if (this.repaired.value)
            {
                this.actors.ClearActors();
            }
            else
            {
                AbilityActors.Actor actor = null;

                // Rebuilt from zero every tick as the sum of explosion_chance * Power over actors
                // without the no-explosion property. For example, chances 0.1 and 0.05 at Power 1
                // give 0.15.
                this._explosionChance.value = 0.0f;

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
                    // Each actor adds delta * PropertyPower / cost * Power. For example, delta
                    // 0.1, PropertyPower 5, cost 50 and Power 1 add 0.01.
                    var tmpRepairPower = delta * defPower / cost * actor.Power;
                    this.repairProgress.value += tmpRepairPower;

                    // Credited to the actor's SurvivorRepair stat.
                    actor.Player.PlayerStats.AddStat(PlayerStat.SurvivorRepair, tmpRepairPower);

                    if (!actor.Player.GetPropertyAny<INoGeneratorExplosionProperty>(null).value)
                        this._explosionChance.value += actor.Player.GetProperty(CharacterPropertyEnum.explosion_chance).value * actor.Power;

                    ic++;
                }

                if (this.actors.Count > 0)          
                {
                    // Here the tracker advances by elapsed time, and only while the actor group is
                    // non-empty.
                    this.repairProgressTracker.value += delta;
                }
            }
        }

        public override void Dispose()
        {
            if (this.Disposed) return;
            
            this._position = null;
            this._actors = null;

            if (this.hitStream != null) this.hitStream.Dispose();
            this.hitStream = null;

            if (this.explodeStream != null) this.explodeStream.Dispose();
            this.explodeStream = null;

            if (this.repairProgress != null) this.repairProgress.Dispose();
            this.repairProgress = null;

            if (this.destroyProgress != null) this.destroyProgress.Dispose();
            this.destroyProgress = null;

            this.repaired.DisposeSafe(ref repaired);

            base.Dispose();
        }
    }
}
