namespace GameCore.Data.MapObjects
{
    /***
    * Контейнер который может быть открыт только выжившим и в котором могут быть закрыты другие выжившие
    */

    using System;

    using GameCore.Common.Game;
    using GameCore.Common.Game.Abilities;
    using UniRx;
    using UnityEngine;
    using ZergRush;

    /// <summary>
    /// Holds one caught survivor. freeProgress below 1 means someone is locked in. Reaching 1
    /// releases them, and Update does work only while it is below 1.
    /// </summary>
    [Serializable]
    public class Cage : GameInstance
    {
        /// <summary>
        /// Стоимость освобождения выжившего из клетки в некоем абстрактом количестве единиц
        /// </summary>
        private static bool freeCostGot = false;
        private static int _freeCost;

        /// <summary>
        /// Read once from CharacterProperties[1] and kept for the process. The lock is shared with
        /// every other cost cache in GameInstance subclasses.
        /// </summary>
        public static int freeCost
        {
            get
            {
                lock (sync)
                {
                    if (freeCostGot) return _freeCost;
                    freeCostGot = true;
                    return _freeCost = Config.Inst.CharacterProperties[1].cost;
                }
            }
        }

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceState<bool> locked = new GameInstanceState<bool>(GameInstanceStatePhase.Normal);

        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MinFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceState<bool> opening = new GameInstanceState<bool>(GameInstanceStatePhase.Normal);

        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceStateProgress freeProgress = new GameInstanceStateProgress(GameInstanceStatePhase.Normal);

        [NonSerialized]
        public Cell<float> freeSelfProgress = new Cell<float>();

        public Cell<PlayerObject> LockedPlayer = new Cell<PlayerObject>();

        public Cell<bool> LockedPlayerBusy = new Cell<bool>();



        private AbilityActors _freeActors;
        
        public AbilityActors freeActors
        {
            get
            {
                return _freeActors ?? (_freeActors = this.GetAbilityActors(CharacterPropertyEnum.free));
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
            return GameInstanceType.Cage;
        }

        public override bool IsMapObject
        {
            get
            {
                return true;
            }
        }

        protected override void PreInit()
        {
            base.PreInit();
            // Starts full so a fresh cage counts as empty. PreInit runs from the base constructor
            // after this class's field initializers, so freeProgress already exists here.
            this.freeProgress.value = 1f;
        }

        public override void Prepare()
        {
            if (this.isServer)
            {
                // Server only. opening is true while either a Free or a FreeSelf ability targets
                // this cage, and clients receive it through state sync.
                this.opening.SetInputCell(this.level.LevelAbilities.IsTargetOfAbility<Free>(this).Merge(this.level.LevelAbilities.IsTargetOfAbility<FreeSelf>(this), (free, freeSelf) => free || freeSelf));
            }

            // Follows whoever is locked in. Busy mirrors HealSelfLocked on that player and drops
            // to false when the cage empties. The binding lives in tails.
            this.LockedPlayer.Bind(pl =>
                {
                    if (pl == null)
                    {
                        LockedPlayerBusy.value = false;
                    }
                    else
                    {
                        LockedPlayerBusy.SetInputCell(this.level.LevelAbilities.IsTargetOfAbility<HealSelfLocked>(pl));
                    }
                }, Priority.Low).AddTo(tails);
        }

        /// <summary>
        /// Виткнуть выжившего в клетку
        /// </summary>
        public void Lock(PlayerObject player)
        {
            if (player.isServer)
            {
                this.locked.value = true;
                // Dropping progress to 0 is what makes Update start calling Free.
                this.freeProgress.value = 0f;
            }

            // Оффлайн игра. Запоминаем только у клиентов, на серваке прогружаем лишнее действие
            //принудительно ставим перса у клеточки. Потому что это не запоминающее действие и без этого не всегда телепортит
            if (Config.IsOfflineSimulation || (!player.isServer) || player.IsBot)
            {
                // Clients, offline play and the online server's bots (which the server walks) teleport the
                // character to the cage. For a player its client walks, the online server sets the position directly instead.
                player.PlayerMovement.Teleport(this.Position.value);
            }
            else if (player.isServer)
            {
                // Server chase player position immediately
                player.position.value = this.Position.value;
            }


            LockedPlayer.value = player;
            player.LockedInCage.value = this;

            // Release happens once progress reaches 1. Listeners are detached first so they cannot
            // fire again, then both sides of the player/cage link are cleared.
            freeProgress
                .ListenUpdates(val =>
                    {
                        if (val < 1f) return;
                        this.lockedTails.Dispose();
                        this.locked.value = false;
                        LockedPlayer.value = null;
                        player.LockedInCage.value = null;
                    }, Priority.Low)
                .AddTo(this.lockedTails);

            // If the locked player dies, listeners are detached and progress is forced to 1, so
            // Update stops freeing.
            player.state
                .ListenUpdates(
                    st =>
                        {
                            if (st != PlayerState.Dead) return;
                            this.lockedTails.Dispose();
                            this.freeProgress.value = 1f;
                        }, Priority.Low)
                .AddTo(this.lockedTails);
        }

        ConnectionCollector lockedTails = new ConnectionCollector();

        public override void Update(float delta)
        {
            if (this.freeProgress.value < 1f)
            {
                this.Free(delta);
            }
        }

        private void Free(float delta)
        {
            if (this.freeProgress.value >= 1f)
            {
                this.freeActors.ClearActors();
            }
            else
            {
            
                AbilityActors.Actor actor = null;

                var ic = 0;
                // The actor count is read once per tick. Entries that are null or lack
                // PropertyPower add nothing.
                var ec = this.freeActors.Count;
                while (ic < ec)
                {
                    actor = this.freeActors[ic];


                    if (actor == null || actor.PropertyPower == null)
                    {
                        ic++;
                        continue;
                    }

                    var defPower = actor.PropertyPower.value;
                    // Each actor adds delta * PropertyPower / freeCost * Power. For example, delta
                    // 0.1, PropertyPower 10, freeCost 50 and Power 1 give 0.02, so one actor needs
                    // about 5 seconds to go from 0 to 1. Several actors add up within one tick.
                    var tmpFreePower = delta * defPower / freeCost * actor.Power;
                    this.freeProgress.value += tmpFreePower;

                    // The same amount is credited to that actor's SurvivorFree stat.
                    actor.Player.PlayerStats.AddStat(Common.Game.Stats.PlayerStat.SurvivorFree, tmpFreePower);
                    ic++;
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            locked = null;
        }

        public override void Dispose()
        {
            if (this.Disposed) return;
            
            this._position = null;
            // Drops the listeners on the locked player before the base releases the states.
            this.lockedTails.Dispose();
            if (this.locked != null) this.locked.Dispose();
            this.locked = null;
            base.Dispose();
        }
    }
}
