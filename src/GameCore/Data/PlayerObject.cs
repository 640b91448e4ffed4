using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.AI;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Movement;
using GameCore.Common.Game.Multiplayer;
using GameCore.Common.Game.Properties;
using GameCore.Common.Game.Stats;
using GameCore.Data.Info;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using GameCore.Tools;
using UnityEngine;
using ZergRush;
using ZergRush.ReactiveCore;
using DeadEffect = GameCore.Common.Game.Effects.DeadEffect;
using PlayerAI = GameCore.Common.Game.AI.PlayerAI;
using PlayerMovement = GameCore.Common.Game.Movement.PlayerMovement;
using PlayerRecover = GameCore.Common.Game.PlayerRecover;
using PlayerSkills = GameCore.Common.Game.Skills.PlayerSkills;

namespace GameCore.Data
{
    public class PlayerObject : GameInstance
    {
        /// <summary>
        /// Seconds before expectingBeStunned clears itself; see AutoCancelExpectedBeStunned.
        /// </summary>
        public const float EXPECTING_BE_STUN_CANCEL_TIME = 3f;

        public Stream<Scream> screamStream = new Stream<Scream>();
        public Stream<Scream> screamInternalStream = new Stream<Scream>();
        public Stream<DamageType> damageStream = new Stream<DamageType>();

        public Stream<string> specialActionStream = new Stream<string>();
        public Stream<HitInfo> hitStream = new Stream<HitInfo>();
        public Stream<GameInstance> attackStream = new Stream<GameInstance>();
        public Stream<float> speedStream = new Stream<float>();
        public Stream<string, float> soundStream = new Stream<string, float>();
        public Stream<int> expStream = new Stream<int>();
        public Stream<string> messagesStream = new Stream<string>();

        public Stream<HitResultTypes> successAttack = new Stream<HitResultTypes>();
        public Stream<ThrowInfo> throwStream = new Stream<ThrowInfo>();
        
        public Stream<HitResultTypes> attackedStream = new Stream<HitResultTypes>();

        public Stream<int> emotionStream = new Stream<int>();

        public Stream<bool> freeSelfResultStream = new Stream<bool>();

        [NonSerialized]
        public PluginsRoot.ZergRush.CellList<Step> steps = new PluginsRoot.ZergRush.CellList<Step>();
        [NonSerialized]
        public PluginsRoot.ZergRush.CellList<MinimapNotification> notifications = new PluginsRoot.ZergRush.CellList<MinimapNotification>();

        /// <summary>
        /// Default display time for a notification, counted down by Update's delta.
        /// </summary>
        private static float notificationTime = 5f;

        static bool healCostGot;
        static int _healCost;

        /// <summary>
        /// The cost is read from config once and then cached for all players for the rest of the
        /// process, so later config changes are not picked up. The lock makes the first read and
        /// the cached value consistent across threads.
        /// </summary>
        static int healCost
        {
            get
            {
                lock (sync)
                {
                    if (healCostGot) return _healCost;
                    healCostGot = true;
                    return _healCost = Config.Inst.CharacterProperties[6].cost;
                }
            }
        }

        static bool healSelfCostGot;
        static int _healSelfCost;

        static int healSelfCost
        {
            get
            {
                lock (sync)
                {
                    if (healSelfCostGot) return _healSelfCost;
                    healSelfCostGot = true;
                    return _healSelfCost = Config.Inst.CharacterProperties[7].cost;
                }
            }
        }

        AbilityActors _healActors;
        public AbilityActors healActors { get { return _healActors ?? (_healActors = GetAbilityActors(CharacterPropertyEnum.heal)); } }
        AbilityActors _healSelfActors;
        public AbilityActors healSelfActors { get { return _healSelfActors ?? (_healSelfActors = GetAbilityActors(CharacterPropertyEnum.heal_self)); } }

        public bool IsBot
        {
            get { return Bot.value; }
        }

        #region PathFinder

        public object PathFinder;

        #endregion

        public bool IsEnded;

        public PlayerProperties PlayerProperties;

        public override ICell<Point> Position => position;

        public PlayerMovement PlayerMovement;
        public PlayerAbilities PlayerAbilities;
        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.MinFrequency)]
        public PlayerItems PlayerItems;
        public PlayerAI PlayerAI;
        public PlayerRelay PlayerRelay;

        public PlayerRecover PlayerRecover;

        [NonSerialized]
        public Cell<PlayerActivity> activity = new Cell<PlayerActivity>();
        [NonSerialized]
        public Cell<PlayerState> state = new Cell<PlayerState>();
        [NonSerialized]
        public Cell<bool> stunned = new BoolCell();
        [NonSerialized]
        public Cell<float> abilitySpeed = new Cell<float>(1);
        [NonSerialized]
        public Cell<Cage> LockedInCage = new Cell<Cage>();
        public Cell<bool> expectingBeStunned = new Cell<bool>();
        
        ICell<Gate> _isBehindGates;
        /// <summary>
        /// Only opened gates count. The player is behind a gate when they are more than 0.5 closer
        /// to its exit than the gate itself is. For example, with the gate 10 from the exit, a
        /// player at 9.4 gives 9.9 &lt; 10, so the gate is returned; a player at 9.6 gives 10.1, so
        /// it is not. The value is built lazily on first access and recomputes on every position
        /// change.
        /// </summary>
        public ICell<Gate> IsBehindGates => _isBehindGates ?? (_isBehindGates = position.Map(pos =>
        {
            for (int i = 0; i < level.gates.Count; i++)
            {
                var gate = level.gates[i];
                if (!gate.opened.value) continue;
                var exit = gate.Exit;
                var gatesExitDistance = gate.Distance(exit);
                var playersExitDistance = pos.Distance(exit.GetPosition());
                if (playersExitDistance + 0.5f < gatesExitDistance) return gate;
            }

            return null;
        }));

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public PlayerSkills PlayerSkills;

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public PlayerEffects PlayerEffects;

        [NonSerialized]
        [StateTarget(StateTargetTypes.All)]
        public GameInstanceState<PlayerData> playerDataState = new GameInstanceState<PlayerData>(GameInstanceStatePhase.Pre);

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MinFrequency)]
        public GameInstanceState<bool> connected = new GameInstanceState<bool>(true);

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MinFrequency)]
        public GameInstanceStateProgress deathProgress = new GameInstanceStateProgress();

        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.MinFrequency)]
        public PlayerStats PlayerStats;

        /// <summary>
        /// Position is resent only after it moves at least 0.05 from the last sent value.
        /// </summary>
        private static bool PositionPrecisionFunc(Point sent, Point cur) => sent.Distance(cur) >= 0.05f;

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceState<Point> position = new GameInstanceState<Point>(PositionPrecisionFunc, false, GameInstanceStatePhase.Pre);

        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceStateProgress healProgress = new GameInstanceStateProgress();

        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MediumFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceStateProgress teleportProgress = new GameInstanceStateProgress();

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency, Range = StateDeliveryDistances.SmallRange)]
        public GameInstanceState<short> rotation = new GameInstanceState<short>(RotationPrecisionFunc);
        /// <summary>
        /// DeltaAngle handles wrap-around, so 359 and 1 differ by 2 and trigger a resend.
        /// </summary>
        static bool RotationPrecisionFunc(short sent, short cur) => UnityEngineRef.Mathf.Abs(UnityEngineRef.Mathf.DeltaAngle(sent, cur)) >= 2;

        [NonSerialized]
        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceStateProgress recoverProgress = new GameInstanceStateProgress();

        [NonSerialized]
        [StateTarget(StateTargetTypes.AllInRange, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceStateProgress fear = new GameInstanceStateProgress();

        [NonSerialized]
        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceState<float> recovery = new GameInstanceState<float>();
        [NonSerialized]
        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.HighFrequency)]
        public GameInstanceState<uint> lastHandledInput = new GameInstanceState<uint>();

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public GameInstanceState<uint> RTT = new GameInstanceState<uint>();

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public GameInstanceState<uint> TickId = new GameInstanceState<uint>();

        [NonSerialized]
        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.MinFrequency)]
        public GameInstanceState<int> gold = new GameInstanceState<int>();

        [NonSerialized]
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MinFrequency)]
        public GameInstanceState<string> aiAction = new GameInstanceState<string>("HUMAN");

        [NonSerialized]
        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceState<float> startTimer = new GameInstanceState<float>(3f);

        public GameInstanceState<float> speed = new GameInstanceState<float>();
        public GameInstanceState<float> stepTime = new GameInstanceState<float>();

        public Stream<Point, float> SpawnStepStream = new Stream<Point, float>();

        public Cell<bool> Bot = new Cell<bool>();

        public bool isRecovering => recovery.value > 0;

        public Func<int> PingGetter;

        public void OnPingChanged(object sender, EventArgs e)
        {
            // The ping event can still fire after the player or level is torn down, so it is
            // ignored then.
            if (Disposed || level == null || level.Disposing || PingGetter == null) return;
            PlayerRelay.RTT.value = (uint)PingGetter();
        }
        
        public ICell<float> GetProperty(CharacterPropertyEnum property) => PlayerProperties.GetProperty(property);

        public ICell<bool> CanSeeMinimapEvent(MinimapEvent eventType) => PlayerProperties.CanSeeEvent(eventType);

        public ICell<bool> GetPropertyAny<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier => PlayerProperties.GetPropertyAny(getter);
        public ICell<bool> GetPropertyAnyEffect<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier => PlayerProperties.GetPropertyAnyEffect(getter);
        public ICell<bool> GetPropertyAnySkill<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier => PlayerProperties.GetPropertyAnySkill(getter);

        public override GameInstanceState<Point> PositionState => position;

        [NonSerialized]
        public ProgressTracker<PlayerObject> fearProgressTracker;

        [NonSerialized]
        public ProgressTracker<PlayerObject> painProgressTracker;

        public override Point GetPosition()
        {
            return position.value;
        }

        public PlayerData playerData => playerDataState?.value;
        /// <summary>
        /// Requires playerData to be set; it indexes the config by its character id.
        /// </summary>
        public CharacterData data => Config.Inst.Characters[playerData.characterId];

        public override GameInstanceType GetInstanceType() => GameInstanceType.Player;

        public override bool IsPlayer => true;

        #region States

        ICell<bool> _isObservable;

        public ICell<bool> isObservable => _isObservable ?? (_isObservable = Cell.Merge(isDead, isEscaped, (p1, p2) => !p1 && !p2));

        ICell<bool> _isActive;

        /// <summary>
        /// Like isAlive, but also false while the player is locked in a cage.
        /// </summary>
        public ICell<bool> isActive => _isActive ?? (_isActive = Cell.Merge(Cell.Merge(isDead, isLocked, (p1, p2) => !p1 && !p2), isEscaped, (p1, p2) => p1 && !p2));

        ICell<bool> _isAlive;

        public ICell<bool> isAlive => _isAlive ?? (_isAlive = Cell.Merge(isDead, isEscaped, (p1, p2) => !p1 && !p2));

        public bool CheckState(PlayerState s)
        {
            return s == state.value;
        }

        public bool CheckState(PlayerState s1, PlayerState s2)
        {
            return CheckState(s1) || CheckState(s2);
        }

        public bool CheckState(PlayerState s1, PlayerState s2, PlayerState s3)
        {
            return CheckState(s1) || CheckState(s2) || CheckState(s3);
        }

        public bool CheckState(List<PlayerState> parameters)
        {
            var curState = state.value;
            for (int i = 0, cParams = parameters.Count; i < cParams; i++)
            {
                if (parameters[i] == curState) return true;
            }
            return false;
        }

        #endregion

        public bool EverWasInjured;

        [NonSerialized]
        [StateTarget(StateTargetTypes.OnlyLocal, StateUpdateFrequency.HighFrequency)]
        public GameInstanceStateCustom<PlayerObject, short> inspectingPlayer;

        /// <summary>
        /// Id 0 stands for no player. An id with no matching player in the level also resolves to
        /// null.
        /// </summary>
        short PlayerToId(PlayerObject player) => player?.instanceId ?? 0;
        PlayerObject IdToPlayer(short id)
        {
            if (id == 0) return null;
            for (int i = 0, count = level.players.Count; i < count; i++)
            {
                var player = level.players[i];
                if (player.instanceId == id) return player;
            }
            return null;
        }

        public override void BeforeSerialize()
        {
        }

        public Anchor CamperAnchor;
        public Anchor StuckedAnchor;

        public float WalkedDistanceAfterLastStepSpawn;

        public const float MinWalkedDistanceToSpawnStep = 1f;

        /// <summary>
        /// The distance only resets when a step is actually spawned. While steps are suppressed
        /// (wrong state, energy drink, adrenaline, invisibility) it keeps growing, so the first
        /// move after suppression ends spawns a step at once. Moving 0.4 and then 0.7 reaches 1.1
        /// and spawns a step; the 0.1 overshoot is dropped by the reset to 0.
        /// </summary>
        void CountWalkedDistance(Point prevPos, Point pos)
        {
            WalkedDistanceAfterLastStepSpawn += prevPos.Distance(pos);
            if (WalkedDistanceAfterLastStepSpawn >= MinWalkedDistanceToSpawnStep)
            {
               
                if (state.value != PlayerState.Normal && state.value != PlayerState.Wounded) return;
                if (PlayerEffects.EnergyDrinkEffect.active.value) return;
                if (PlayerEffects.AdrenalineEffect.active.value) return;
                if (PlayerProperties.invisibility.value) return;
                
                WalkedDistanceAfterLastStepSpawn = 0;

                SpawnStepStream.Send(pos, stepTime.value);
            }
        }

        protected override void PreInit()
        {
            PlayerProperties = new PlayerProperties(this);
            PlayerSkills = new PlayerSkills(this);
            
            var carrier = this;
            // PlayerAbilities is created once, from the first non-null player data; later data
            // changes never rebuild it. Player data must be set before
            // InitDependingOnLevelObjects, which calls PlayerAbilities.Init.
            playerDataState.Bind(data =>
            {
                if (PlayerAbilities != null) return;
                if(data == null)
                    return;
                PlayerAbilities = new PlayerAbilities(carrier, Config.Inst.Characters[data.characterId]);
            }).AddTo(tails);

            PlayerItems = new PlayerItems(this);
            PlayerEffects = new PlayerEffects(this);
            PlayerStats = new PlayerStats(this);

            PlayerRecover = new PlayerRecover(this);
        }

        public void InitDependingOnLevelObjects()
        {
            inspectingPlayer = new GameInstanceStateCustom<PlayerObject, short>(PlayerToId, IdToPlayer);
            PlayerMovement = new PlayerMovement(this);
            PlayerAbilities.Init(this);
            PlayerEffects.Start();
            activity.SetInputCell(PlayerAbilities.CurrentPlayerActivity);
            // The state is the highest State value among all active IStateProperty carriers, or 0
            // when there are none, so PlayerState's numeric order acts as priority: reordering
            // that enum changes which state wins when several effects overlap.
            state.SetInputCell(PlayerEffects.GetPropertyCarriers<IStateProperty>().MergeMaxNullable(p => (float) p.State.value, 0)
                .Map(val => (PlayerState) (int) val));
            stunned.SetInputCell(state.Map(val => val == PlayerState.Stunned));

            if (isServer)
            {
                speed.SetInputCell(PlayerProperties.speed);
                if (data.role == Role.Survivor)
                {
                    stepTime.SetInputCell(PlayerProperties.steps);
                    // Footsteps are tracked on the server for survivors only; BindHistoric passes
                    // the previous and the new position.
                    position.BindHistoric(CountWalkedDistance).AddTo(tails);
                    fearProgressTracker =
                        new ProgressTracker<PlayerObject>(this, level.random, GetProperty(CharacterPropertyEnum.scream_fear_chance));
                    painProgressTracker =
                        new ProgressTracker<PlayerObject>(this, level.random,
                            GetProperty(CharacterPropertyEnum.scream_pain_chance));
                    fearProgressTracker.Subscribe(CheckPlayerFear);
                    painProgressTracker.Subscribe(CheckPlayerPain);
                }
            }

            if (isServer || isLocal)
                PlayerAI = new PlayerAI(this);

            PlayerRelay = new PlayerRelay(this);

            if (isLocal && !IsOfflineLocal)
            {
                PlayerRelay.Start();
            }
        }

        public void Start()
        {
            // Once set, this stays true; healing back to Normal does not clear it.
            state.ListenUpdates(s => EverWasInjured = EverWasInjured || s == PlayerState.Wounded).AddTo(tails);

            PlayerSkills.Start();
            PlayerItems.Start();
            PlayerMovement.Start();
            PlayerAbilities.Start();

            // This runs when (server and level bots on) or local. Switching to bot zeroes the
            // relay RTT, cancels the current ability and restarts abilities, and copies the
            // authoritative position into localPosition so the AI starts where the player really
            // is. Config.BotsOff leaves the AI stopped but still restarts abilities.
            if (isServer && level.BotsOn || isLocal)
            {
                Bot.Bind(bot =>
                {
                    if (bot)
                    {
                        PlayerRelay.RTT.value = 0;
                        if (PlayerAbilities.CurrentAbility.value != null)
                        {
                            PlayerAbilities.CurrentAbility.value.Cancel(false);
                        }

                        PlayerAbilities.Stop();
                        PlayerAbilities.Start();

                        PlayerMovement.localPosition.value = position.value;

                        if (!Config.BotsOff)
                        {
                            PlayerAI.Start();
                        }
                    }
                    else
                    {
                        PlayerAbilities.Stop();
                        PlayerAbilities.Start();

                        PlayerAI.Stop();
                    }
                }).AddTo(tails);
            }

            // Survivors get their AI role debug name and an underscore as a prefix, and every
            // "AI_" in the action name is removed. A null or empty action gives "".
            if (isServer || isLocal)
                aiAction.SetInputCell(PlayerAI.CurrentActionName.Map(actName =>
                {
                    if (string.IsNullOrEmpty(actName))
                        return "";
                    return (playerData.role == Role.Survivor ? playerData.aiRole.ToSurvDebug() + "_" : "") +
                           actName.Replace("AI_", "");
                }).AddTo(tails));
                

            if (PlayerRecover != null && data.role == Role.Survivor) PlayerRecover.Start();

            

            level.scheduler.StartCoroutine(AutoCancelExpectedBeStunned());
        }

        public override void Prepare()
        {}

        /// <summary>
        /// No screams in the first 10 seconds of the match; the stopwatch is in milliseconds, hence
        /// the 0.001 factor.
        /// </summary>
        private void CheckPlayerFear(PlayerObject player)
        {
            if (player.level.timer.stopwatchTimeFromStart * 0.001f < 10) return;
            if (player.GetPropertyAny<INoFearScreamProperty>().value) return;

            player.screamStream.Send(Scream.Create(this, ScreamType.Fear, player.position.value));
        }

        private void CheckPlayerPain(PlayerObject player)
        {
            if (player.level.timer.stopwatchTimeFromStart * 0.001f < 10) return;
            if (player.GetPropertyAny<INoPainScreamProperty>().value) return;

            player.screamStream.Send(Scream.Create(this, ScreamType.Pain, player.position.value));
        }

        private void CheckPlayerHurt(PlayerObject player)
        {
            screamStream.Send(Scream.Create(this, ScreamType.Pain, player.position.value));
        }
        
        /// <summary>
        /// This keeps the longer of the remaining and requested times and never shortens recovery.
        /// Update counts it down and may leave it slightly negative, which isRecovering treats as
        /// not recovering.
        /// </summary>
        public void Recover(float time)
        {
            recovery.value = System.Math.Max(time, recovery.value);
        }

        public void SendNotification(MinimapNotification notification)
        {
            SendNotification(notification, notificationTime);
        }

        /// <summary>
        /// A notification is dropped if it is null or if its event is one this player cannot see;
        /// Undefined events always pass. Notifications with the same event and position are merged:
        /// the existing one only gets its time refreshed, and its delay is left unchanged.
        /// </summary>
        public void SendNotification(MinimapNotification notification, float time)
        {
            if (notification == null) return;
            if (notification.minimapEvent != MinimapEvent.Undefined && !CanSeeMinimapEvent(notification.minimapEvent).value)
                return;
            notification.time = time;
            var eq = notifications.FirstOrDefault(not => not.minimapEvent == notification.minimapEvent && not.position == notification.position);
            if (eq != null)
            {
                eq.position = notification.position;
                eq.time = notification.time;
            }
            else notifications.Add(notification);
        }

        public void AddStep(Step step)
        {
            if (step.time <= 0) return;
            steps.Add(step);
        }

        public void ShowEmotion(int emotion)
        {
            emotionStream.Send(emotion);
        }

        public override void Update(float delta)
        {
            if (Disposed) return;
            if (level.Disposing) return;
            base.Update(delta);

            if (isServer)
            {
                for (int i = 0; i < PlayerMovement.OtherPlayersPosLines.Count; i++)
                {
                    PlayerMovement.OtherPlayersPosLines[i].Update(delta);
                }
                
                if (data.role == Role.Survivor)
                {
                    if (CheckState(PlayerState.Normal, PlayerState.Adrenaline, PlayerState.Wounded))
                    {
                        // A null tracker returns from the whole of Update, not just this block, so
                        // healing, death, recovery, stats, notifications and steps all skip this
                        // tick. The trackers are only created for survivors on the server, in
                        // InitDependingOnLevelObjects.
                        if (fearProgressTracker == null) return;
                        fearProgressTracker.value += delta;

                        if (isWounded.value)
                        {
                            // Fear accrues in any of the three states, but pain only while
                            // wounded.
                            painProgressTracker.value += delta;
                        }
                    }
                    // Heal and HealSelf both feed the same healProgress. HealSelf runs second, so
                    // if Heal reaches 1 in this tick, HealSelf clears its actors instead of adding
                    // more.
                    if (healProgress.value < 1)
                    {
                        Heal(delta);
                        HealSelf(delta);
                    }

                    if (isLocked.value)
                    {
                        Die(delta);
                    }
                } 

                if (recovery.value > 0)
                {
                    recovery.value -= delta;
                }

                PlayerStats.Update(delta);
            }

            // The delay counts down first, and the display time only starts once the delay is
            // spent. An entry is removed on the tick after its time reaches 0 or below, and i--
            // revisits the entry that shifted into this index.
            for (int i = 0; i < notifications.Count; i++)
            {
                var n = notifications[i];
                
                if (n.delay > 0)
                {
                    n.delay -= delta;
                    continue;
                }
                
                if (n.time > 0)
                {
                    n.time -= delta;
                }
                else
                {
                    notifications.Remove(n);
                    i--;
                }
            }

            // Steps are removed once their time drops below 0. AddStep already rejects times of 0
            // or less, so a step lives for at least one Update.
            for (int i = 0; i < steps.Count; i++)
            {
                var step = steps[i];
                step.time -= delta;
                if (step.time < 0)
                {
                    steps.Remove(step);
                    i--;
                }
            }
        }

        void Heal(float delta)
        {
            if (healProgress.value >= 1)
            {
                healActors.ClearActors();
                return;
            }
            
            AbilityActors.Actor actorState = null;
            for (int i = 0, count = healActors.Count; i < count; i++)
            {
                actorState = healActors[i];
                if (actorState == null || actorState.PropertyPower == null) continue;
                var power = actorState.PropertyPower.value;

                // Each actor contributes separately, so several healers add up, and each is
                // credited in stats with its own share. For example, delta 0.1, property power 2,
                // cost 20 and actor power 1 add 0.01 per tick.
                var add = delta * power / healCost * actorState.Power;
                healProgress.value += add;
                actorState.Player.PlayerStats.AddStat(PlayerStat.SurvivorHeal, add);
            }
        }

        void HealSelf(float delta)
        {
            if (healProgress.value >= 1)
            {
                healSelfActors.ClearActors();
                return;
            }
            
            AbilityActors.Actor actorState = null;
            for (int i = 0, count = healSelfActors.Count; i < count; i++)
            {
                actorState = healSelfActors[i];
                if (actorState == null || actorState.PropertyPower == null) continue;
                var power = actorState.PropertyPower.value;

                var add = delta * power / healSelfCost * actorState.Power;
                healProgress.value += add;
                actorState.Player.PlayerStats.AddStat(PlayerStat.SurvivorHeal, add);
            }
        }

        /// <summary>
        /// If the survivors have already lost, the player goes straight to caged and dead.
        /// Otherwise the progress fills over death_time. For example, with death_time 60 and delta
        /// 0.02, it adds 1/3000 per tick and reaches 1 after 60 units of time.
        /// </summary>
        void Die(float delta)
        {
            if (level.survivorsLoose.value)
                KillAndPlaceInCage();
            else
            {
                var maxProgress = GetProperty(CharacterPropertyEnum.death_time).value;
                deathProgress.value += delta / maxProgress;
            }
            if(deathProgress.value >= 1)
                PlayerEffects.StartEffect<DeadEffect>();
        }

        public override void Destroy()
        {
            base.Destroy();
            healProgress = null;
            recoverProgress = null;
            teleportProgress = null;
            deathProgress = null;
            position = null;
            state = null;
        }

        /// <summary>
        /// Repeat calls return early. Each member is disposed and its field nulled before
        /// base.Dispose runs. Steps are disposed, while notifications are only cleared.
        /// </summary>
        public override void Dispose()
        {
            if (Disposed)
                return;
            PathFinder = null;
            _healActors = null;
            PlayerProperties.DisposeSafe(ref PlayerProperties);
            PlayerMovement.DisposeSafe(ref PlayerMovement);
            PlayerAbilities.DisposeSafe(ref PlayerAbilities);
            PlayerSkills.DisposeSafe(ref PlayerSkills);
            PlayerItems.DisposeSafe(ref PlayerItems);
            PlayerEffects.DisposeSafe(ref PlayerEffects);
            PlayerStats.DisposeSafe(ref PlayerStats);
            PlayerAI.DisposeSafe(ref PlayerAI);
            PlayerRelay.DisposeSafe(ref PlayerRelay);
            PlayerRecover.DisposeSafe(ref PlayerRecover);
            CamperAnchor.DisposeSafe(ref CamperAnchor);
            activity.DisposeSafe(ref activity);
            state.DisposeSafe(ref state);
            stunned.DisposeSafe(ref stunned);
            _isObservable.DisposeSafe(ref _isObservable);
            _isActive.DisposeSafe(ref _isActive);
            playerDataState.DisposeSafe(ref playerDataState);
            healProgress.DisposeSafe(ref healProgress);
            recoverProgress.DisposeSafe(ref recoverProgress);
            teleportProgress.DisposeSafe(ref teleportProgress);
            deathProgress.DisposeSafe(ref deathProgress);
            position.DisposeSafe(ref position);
            rotation.DisposeSafe(ref rotation);
            fear.DisposeSafe(ref fear);
            recovery.DisposeSafe(ref recovery);
            lastHandledInput.DisposeSafe(ref lastHandledInput);
            RTT.DisposeSafe(ref RTT);
            TickId.DisposeSafe(ref TickId);
            gold.DisposeSafe(ref gold);
            _isWounded.DisposeSafe(ref _isWounded);
            _isDead.DisposeSafe(ref _isDead);
            _isEscaped.DisposeSafe(ref _isEscaped);
            _isLocked.DisposeSafe(ref _isLocked);
            freeSelfResultStream.DisposeSafe(ref freeSelfResultStream);
            SpawnStepStream.DisposeSafe(ref SpawnStepStream);
            screamStream.DisposeSafe(ref screamStream);
            damageStream.DisposeSafe(ref damageStream);
            specialActionStream.DisposeSafe(ref specialActionStream);
            hitStream.DisposeSafe(ref hitStream);
            attackStream.DisposeSafe(ref attackStream);
            speedStream.DisposeSafe(ref speedStream);
            soundStream.DisposeSafe(ref soundStream);
            expStream.DisposeSafe(ref expStream);
            messagesStream.DisposeSafe(ref messagesStream);
            successAttack.DisposeSafe(ref successAttack);
            throwStream.DisposeSafe(ref throwStream);
            screamInternalStream.DisposeSafe(ref screamInternalStream);
            emotionStream.DisposeSafe(ref emotionStream);
            steps.ClearAndDisposeSafe(ref steps);
            notifications.ClearSafe(ref notifications);
            base.Dispose();
        }

        /// <summary>
        /// This does nothing for the maniac. Each progress is only forced to 1 when the player is
        /// not already in the matching state, so a player who is already locked or dead keeps their
        /// current progress.
        /// </summary>
        public void KillAndPlaceInCage()
        {
            if (playerData.role == Role.Maniac) return;
            if (state.value != PlayerState.Locked)
                teleportProgress.value = 1;
            if (state.value != PlayerState.Dead)
                deathProgress.value = 1;
        }

        /// <summary>
        /// Unlike IsBehindGates, this ignores whether a gate is opened, has no 0.5 margin, and
        /// measures from the gate's position rather than with gate.Distance.
        /// </summary>
        public bool IsBetweenSomeGateAndExit()
        {
            for (int i = 0; i < level.gates.Count; i++)
            {
                var gate = level.gates[i];
                var exit = gate.Exit;
                var playersExitDistance = GetPosition().Distance(exit.GetPosition());
                var gatesExitDistance = gate.GetPosition().Distance(exit.GetPosition());
                if (playersExitDistance < gatesExitDistance) return true;
            }

            return false;
        }

        ICell<bool> _isWounded;
        public ICell<bool> isWounded => _isWounded ?? (_isWounded = state.Select(val => val == PlayerState.Wounded));
        ICell<bool> _isDead;
        public ICell<bool> isDead => _isDead ?? (_isDead = state.Select(val => val == PlayerState.Dead));
        ICell<bool> _isEscaped;
        public ICell<bool> isEscaped => _isEscaped ?? (_isEscaped = state.Select(val => val == PlayerState.Escaped));
        ICell<bool> _isLocked;
        public ICell<bool> isLocked => _isLocked ?? (_isLocked = state.Select(val => val == PlayerState.Locked));

        /// <summary>
        /// This runs until the level starts disposing. Each time the flag is seen set, the timer
        /// restarts at EXPECTING_BE_STUN_CANCEL_TIME and counts down by the level delta. The flag
        /// is cleared when the timer runs out, unless something else cleared it first. For example,
        /// a flag set now clears itself about 3 seconds later.
        /// </summary>
        private IEnumerator AutoCancelExpectedBeStunned()
        {
            while (!this.level.Disposing)
            {
                if (!this.expectingBeStunned.value)
                {
                    yield return this.level.scheduler.WaitUpdate();
                }
                else
                {
                    ResetExpectedBeStunnedTimer();

                    while (this.AutoCancelExpectedBeStunnedTimer > 0)
                    {
                        this.AutoCancelExpectedBeStunnedTimer -= this.level.timer.deltaTime;
                        yield return this.level.scheduler.WaitUpdate();

                        if (!this.expectingBeStunned.value)
                        {
                            break;
                        }
                    }

                    if (this.expectingBeStunned.value)
                    {
                        this.expectingBeStunned.value = false;
                    }
                }
            }
        }

        public void ResetExpectedBeStunnedTimer()
        {
            AutoCancelExpectedBeStunnedTimer = EXPECTING_BE_STUN_CANCEL_TIME;
        }

        public float AutoCancelExpectedBeStunnedTimer;
        public float IdleTime;
        public bool wasStunned;
    }
}
