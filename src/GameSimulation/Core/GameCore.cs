/*
 * Runs the server side of one match: it builds every player and map object from level data and
 * player records, wires their reactive streams into game rules and network events, and advances
 * the match on each timer tick. Start must run after Init, because it reads the stored level data.
 * Start builds the instances, hooks up listeners, creates the update context (online only), and
 * finally marks the game started. After that, Step drives the scheduler, start timers, idle checks
 * and state sends, while the public Send*Input methods apply client input. Offline simulation
 * skips all network sends and reports the end of the match through OfflineGameEnded instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Movement;
using GameCore.Common.Game.Stats;
using GameCore.Data;
using GameCore.Data.Info;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using static GameCore.Net.Rest.Server.Game.Types;
using GameSimulation.Core.Actions;
using GameSimulation.Utils;
using GameCore.Tools;
using GameCore.Pathfinding;
using Pathfinding;
using Google.Protobuf;
using UniRx;
using UnityEngineRef;

namespace GameSimulation.Core
{
    public class GameCore : Level
    {
        #region Constants

        public const bool BanEnabled = true;

        /// <summary>
        /// Used in Step: every 4th frame adds the Medium frequency group to the state send.
        /// </summary>
        public const long MinFrequencySteps = 4;
        /// <summary>
        /// Used in Step: every 2nd frame adds the Normal group; also passed to LevelSteps as its
        /// step frequency.
        /// </summary>
        public const long MediumFrequencySteps = 2;

        /// <summary>
        /// Initial value of SurvivorStartTimer; survivors cannot move or use abilities until it
        /// runs out.
        /// </summary>
        public const float SurvivorStartTime = 3f;
        /// <summary>
        /// Initial value of ManiacStartTimer, which holds the maniac 2 seconds longer than the
        /// survivors.
        /// </summary>
        public const float ManiacStartTime = 5f;

        /// <summary>
        /// Дистанция, на которой еще возможно сбежать.
        /// </summary>
        public const float escapeDistance = 3f;

        #endregion
        #region Fields

        /// <summary>
        /// Контекст для расчета и отправки обновлений стейта.
        /// </summary>
        private UpdateStatesContext _updateContext;

        /// <summary>
        /// Номер тика отправки стейта.
        /// </summary>
        private long _frameIndex;

        /// <summary>
        /// Максимальное время (в секундах), за которое выпадают все дроп-объекты после начала использоания тайники.
        /// </summary>
        private const float dropAppearTime = 1f;

        #endregion
        #region Properties

        /// <summary>
        /// Built in Start from the maniac, and used to feed the blood rage effect and survivor
        /// spawn steps.
        /// </summary>
        public LevelSteps LevelSteps { get; protected set; }

        #endregion
        #region Static

        /// <summary>
        /// A target of 0 sends to every client; any other value sends only to the actor with that
        /// number. Because target is a byte, these two branches cover every value.
        /// </summary>
        private void BroadcastEvent(byte eventCode, IMessage message = null, byte target = 0)
        {
            if (target > 0)
            {
                GameHost.BroadcastEvent(new List<int> { target }, eventCode, message);
            }
            else if (target == 0)
            {
                GameHost.BroadcastEvent(eventCode, message);
            }
        }

        #endregion
        #region Internal

        /// <summary>
        /// Set by Init and read by Start for the map, spawn points and object lists; released in
        /// Dispose.
        /// </summary>
        private LevelData level;

        /// <summary>
        /// Началась ли уже игра.
        /// </summary>
        private bool _started;

        /// <summary>
        /// Becomes true only at the very end of Start, so rejoin, disconnect and end-game calls do
        /// nothing while setup is still running.
        /// </summary>
        public bool Started { get { return _started; } }

        public override bool isServer { get { return true; } }

        #endregion

        /// <summary>
        /// Keyed by player; holds the coroutine, the ability and its target. SendUseAbilityInput
        /// stops the coroutine and nulls the entry, and SendAbilityCancelEvent also nulls it.
        /// </summary>
        private Dictionary<PlayerObject, UniRx.Tuple<Coro, BaseAbility, GameInstance>> _autoCancelAbilityCoroutines = new Dictionary<PlayerObject, UniRx.Tuple<Coro, BaseAbility, GameInstance>>();

        /// <summary>
        /// Сигнал о готовности игры. Игроки и объекты проинициализированы.
        /// </summary>
        public EmptyStream LevelReady = new EmptyStream();
        /// <summary>
        /// Receives the end-of-match message in offline simulation instead of a network broadcast.
        /// </summary>
        public Stream<EndGameMessage> OfflineGameEnded = new Stream<EndGameMessage>();
        /// <summary>
        /// The host is the only dependency taken here; Init must then supply the level before
        /// Start.
        /// </summary>
        public GameCore(IGameHost host) { GameHost = host; }

        /// <summary>
        /// One path predictor per player, keyed by actorNr. Created in Start and replaced with a
        /// fresh one when a survivor is teleported into a cage.
        /// </summary>
        private Dictionary<int, PredictorOfPath> predictorsOfPath = new Dictionary<int, PredictorOfPath>();

        private void AddDynamicObstacleToGraph(GameInstance instance)
        {

        }

        /// <summary>
        /// Only stores the level; nothing is built until Start.
        /// </summary>
        public void Init(LevelData level)
        {
            this.level = level;
        }

        /// <summary>
        /// Counts down in Step while above zero. Each survivor's startTimer is bound to it, so they
        /// all unlock together.
        /// </summary>
        public Cell<float> SurvivorStartTimer = new Cell<float>(SurvivorStartTime);
        /// <summary>
        /// Counts down the same way as the survivor timer and is bound to the maniac's startTimer.
        /// </summary>
        public Cell<float> ManiacStartTimer = new Cell<float>(ManiacStartTime);
        /// <summary>
        /// Setup order matters: instances are added before the per-player init, the update context
        /// exists before any listener can send through it, and _started is set last.
        /// </summary>
        public void Start(List<PlayerData> users, int clientSendRate)
        {
            // Any logger left over from a previous run is detached and disposed before a new one
            // is made.
            Logger?.RemoveAllStreams();
            Logger?.Dispose();

            var logStream = new ConsoleLoggerStream(GameHost) { Scheduler = scheduler,  Settings = (LogSettings)118625 };

            Logger = new Logger(logStream);
            // The new logger is created disabled, so the Logger.Log calls in this class emit
            // nothing unless it is enabled again.
            Logger.Disabled = true;

            _mapSize = level.map;
            spawnPoints = level.spawnPoints;
            // Each PlayerData becomes a PlayerObject. It is marked local only in offline
            // simulation, and only for the configured offline user.
            InitObjects(users.ConvertAll(user => new PlayerObject
            {
                playerDataState = { value = user }, isLocal = Config.IsOfflineSimulation && user.userId == Config.OfflineUserId
            }));

            // Places 7 generators picked by spreading when the level has more than 7; with 7 or
            // fewer, all of them are placed.
            InitObjects(level.generators, 7, spreaded: true);

            InitObjects(level.doors);
            InitObjects(level.cages);
            InitObjects(level.gates);
            InitObjects(level.exits);

            players.ForEach(InitPlayer);
            players.ForEach(InitPlayerItems);
            // A fresh predictor per actor, so SendMoveInput can index predictorsOfPath without a
            // missing key.
            players.ForEach(player => predictorsOfPath[player.playerData.actorNr] = new PredictorOfPath());
            generators.ForEach(generator =>
            {
                // Online, every explosion is sent to all clients. Whenever notify is true, a
                // minimap notification at the generator's position is also sent, in both online
                // and offline modes.
                generator.explodeStream.Listen(notify =>
                {
                    if (!Config.IsOfflineSimulation)
                    {
                        _updateContext.AddEventToAll(new ExplodeEvent { instanceId = generator.instanceId, notify = { value = notify } }.Serialize());
                    }
                    if (notify)
                    {
                        var notification = new MinimapNotification
                        {
                            minimapEvent = MinimapEvent.Activation,
                            distanceMode = MinimapDistanceMode.NoDistance,
                            position = StaticCell<Point>.Intern(generator.GetPosition()),
                            tag = "Map_message_explosion"
                        };
                        SendNotification(notification);
                    }
                }).AddTo(tails);
            });

            // The level registers itself as an instance before InitStates and SerializeAll walk
            // the instance list.
            AddInstance(this);

            doors.ForEach(door =>
            {
                // Door breaks are relayed only online, as a DoorBrokenEvent carrying the break
                // direction.
                door.brokenStream.Listen(direction =>
                {
                    if (Config.IsOfflineSimulation) return;

                    var doorBrokenEvent = new DoorBrokenEvent {instanceId = door.instanceId, direction = {value = direction}};
                    _updateContext.AddEventToAll(doorBrokenEvent.Serialize());
                }).AddTo(tails);
            });

            gates.ForEach(gate =>
            {
                // Declared before the listener so the callback can dispose its own subscription.
                IDisposable openTimerDisp = null;

                if (BotsOn)
                {
                    // With bots on, the first timer update at or below 0.2 seconds opens the gate
                    // area in the pathfinding grid. The listener disposes itself right away, so
                    // the grid is changed only once per gate.
                    openTimerDisp = gate.openTimer.ListenUpdates(time =>
                    {
                        if (time > 0.2f) return;
                        openTimerDisp.Dispose();

                        var grid = (GridGraph) pathfinding.astar.data.graphs[0];

                        var spawnPnt = gate.spawnPoint;

                        // The spawn point's two corner triples are passed to Bounds as given, then
                        // moved into grid-local space so they can be mapped to node indices.
                        var gateActionArea = new Bounds(new Vector3(spawnPnt.x1, spawnPnt.y1, spawnPnt.z1), new Vector3(spawnPnt.x2, spawnPnt.y2, spawnPnt.z2));
                        var localGateActionArea = grid.transform.InverseTransform(gateActionArea);

                        var min = localGateActionArea.min;
                        var max = localGateActionArea.max;
                        // Converts local coordinates to cell indices by shifting by half a cell
                        // and rounding. For example, min.x 2.7 gives RoundToInt(2.2) = 2.
                        var xMin = Mathf.RoundToInt(min.x - 0.5f);
                        var xMax = Mathf.RoundToInt(max.x - 0.5f);
                        var zMin = Mathf.RoundToInt(min.z - 0.5f);
                        var zMax = Mathf.RoundToInt(max.z - 0.5f);
                        var gateRect = new IntRect(xMin, zMin, xMax, zMax);

                        // Clips the rectangle to the grid (0..width-1, 0..depth-1), so the loops
                        // below never index outside the node array.
                        var clampedRect = IntRect.Intersection(new IntRect(0, 0, grid.width - 1, grid.depth - 1), gateRect);

                        GridNode firstNode = null;
                        for (var i = clampedRect.xmin; i <= clampedRect.xmax; i++)
                        {
                            for (var j = clampedRect.ymin; j <= clampedRect.ymax; j++)
                            {
                                // Nodes are stored row by row. With width 100, i = 5 and j = 3,
                                // the index is 3*100 + 5 = 305.
                                var nodeIndex = j * grid.width + i;
                                var node = grid.nodes[nodeIndex];
                                if (firstNode == null) firstNode = node;

                                node.Walkable = true;
                                node.Tag = 3;

                                // Every in-bounds cell of the 8-neighbourhood is made walkable,
                                // given the same tag, and connected to the node in both directions
                                // with cost 1.
                                for (var dx = -1; dx < 2; ++dx)
                                {
                                    if (i + dx < 0 || i + dx >= grid.width) continue;

                                    for (var dz = -1; dz < 2; ++dz)
                                    {
                                        if (j + dz < 0 || j + dz >= grid.depth) continue;
                                        if (dx == 0 && dz == 0) continue;

                                        var neighbourIndex = (j + dz) * grid.width + (dx + i);
                                        var neighbour = grid.nodes[neighbourIndex];
                                        neighbour.AddConnection(node, 1U);
                                        neighbour.Tag = 3;
                                        neighbour.Walkable = true;
                                        node.AddConnection(neighbour, 1U);
                                    }
                                }
                            }
                        }

                        // Flood-fills from the first opened node so the pathfinder's connected
                        // regions include the new cells; this is skipped when the clipped
                        // rectangle is empty.
                        if (firstNode != null) pathfinding.astar.FloodFill(firstNode);
                    });
                }

                gate.opened.ListenUpdates(opened =>
                {
                    // On opening, the exit nearest to this gate is activated. This needs at least
                    // one exit, because First throws on an empty sequence.
                    if (!opened) return;

                    var closestExit = exits.OrderBy(val => val.Distance(gate)).First();
                    closestExit.active = true;
                });
            });

            // Has to come before SerializeAll and the update context, which both read the states
            // set up here.
            InitStates(clientSendRate);

            if (!Config.IsOfflineSimulation)
            {
                // Event code 1 carries the full serialized level to all clients. TryRejoin sends
                // the same snapshot to a single actor.
                BroadcastEvent(1, SerializeAll());

                // Offline this context is never created, so every use of _updateContext elsewhere
                // sits behind an offline check or runs only in response to network input.
                _updateContext = new UpdateStatesContext(players, instances);
                _updateContext.SendUpdateStream.Listen(SendUpdate).AddTo(tails);
            }

            // Distances and visibility are set up between all instances, using a server-side
            // raycaster.
            InitDistancesAndVisibility(instances, true, new ServerRaycaster());
            InitAll();

            // The blood rage effect is fed by LevelSteps.ManiacOnAnyStep before it starts, so it
            // is driven by the maniac's steps from the first tick.
            LevelSteps = new LevelSteps(maniac, MediumFrequencySteps) {level = this};
            // Запуск постоянного эффекта.
            maniac.PlayerEffects.GetEffect<BloodRageEffect>().ManiacOnAnyStep.SetInputCell(LevelSteps.ManiacOnAnyStep);
            maniac.PlayerEffects.StartEffect<BloodRageEffect>();

            foreach (var survivor in survivors)
            {
                // Each survivor's spawn steps are passed into LevelSteps.
                survivor.SpawnStepStream.Listen(LevelSteps.SpawnStep).AddTo(tails);
                var llegacyDistance = LevelDistances.GetDistanceCell(survivor, maniac);
                // Fear falls linearly from fearMultiplier at distance 0 to zero at 50 or beyond.
                // For example, distance 20 with multiplier 1 gives 1 - 0.4 = 0.6. Any state other
                // than Normal, Adrenaline or Wounded gives 0.
                survivor.fear.SetInputCell(llegacyDistance.Merge(survivor.state, maniac.PlayerProperties.fearMultiplier,
                    (distance, state, fearMultiplier) => {
                        switch (state)
                        {
                            case PlayerState.Normal:
                            case PlayerState.Adrenaline:
                            case PlayerState.Wounded:
                                break;
                            default:
                                return 0;
                        }
                        var tmp = distance / 50;
                        tmp = Mathf.Clamp(tmp, 0, 1);
                        return (1 - tmp) * fearMultiplier;
                    }));
            }

            // Step runs on every timer tick with higher priority, and is tied to tails so Reset
            // and Dispose stop it.
            timer.tickStream.Listen(Step, Priority.Higher).AddTo(tails);

            if (!Config.IsOfflineSimulation)
            {
                // Online only: hit results, ability starts, cancels and completions are each
                // turned into a serialized event for all clients.
                LevelAbilities.hitResultCheckStream.Listen((ability, target, hit) =>
                {
                    Logger.Log(() => "Send HitResultEvent: " + PlayerAbilities.AbilityAndTargetToString(ability, target) + " " + hit, LogSettings.D, LogSettings.L, LogSettings.Test);

                    var evnt = new HitResultEvent {instanceId = ability.carrier.instanceId, abilityId = {value = ability.ability.id}, targetId = {value = target.instanceId}, HitResultType = hit};
                    _updateContext.AddEventToAll(evnt.Serialize());
                });

                foreach (var currentPlayer in players)
                {
                    currentPlayer.PlayerAbilities.AbilityTriggered.Listen((ability, target, source) =>
                    {
                        Logger.Log(() => "Send UseAbilityEvent: " + PlayerAbilities.AbilityAndTargetToString(ability, target), LogSettings.D, LogSettings.L, LogSettings.Test);

                        var evnt = new UseAbilityEvent { instanceId = ability.carrier.instanceId, abilityId = { value = ability.ability.id }, targetId = { value = target.instanceId } };
                        // The source id is set only when a source exists, so it is left unset for
                        // abilities used without one.
                        if (source != null) evnt.sourceId.value = source.instanceId;
                        _updateContext.AddEventToAll(evnt.Serialize());
                    });

                    // Cancels go through SendAbilityCancelEvent, which also clears this player's
                    // auto-cancel entry.
                    currentPlayer.PlayerAbilities.AbilityCanceled.Listen((ability, target) => { SendAbilityCancelEvent(currentPlayer, ability, target); });

                    currentPlayer.PlayerAbilities.AbilityDone.Listen((ability, target) =>
                    {
                        Logger.Log(() => "Send EndAbilityEvent, done: " + PlayerAbilities.AbilityAndTargetToString(ability, target), LogSettings.D, LogSettings.L, LogSettings.Test);

                        // A completed ability is reported as EndAbilityEvent with isDone true.
                        // Cancels use the same event with isDone false.
                        var evnt = new EndAbilityEvent { instanceId = currentPlayer.instanceId, targetId = { value = target.instanceId }, isDone = { value = true }, abilityId = { value = ability.ability.id } };
                        _updateContext.AddEventToAll(evnt.Serialize());
                    });
                }
            }

            // Win and lose conditions are registered for each player only after all players and
            // streams are set up.
            int j = 0; int jLen = players.Count;
            while (j < jLen)
            {
                InitWinLooseCondition(players[j]);
                ++j;
            }

            // Offline, every player except the local one is handed to a bot.
            if (Config.IsOfflineSimulation)
            {
                players.ForEach(player =>
                {
                    if (player.isLocal) return;

                    player.Bot.value = true;
                });
            }

            // The timer is reset just before the game is marked started, so match time counts from
            // here.
            timer.Reset();

            _started = true;

            // Only offline simulation signals readiness here.
            if (Config.IsOfflineSimulation) LevelReady.Send();
        }

        /// <summary>
        /// Starts a flashlight effect on the maniac for SurvivorStartTime seconds, cancels it,
        /// waits 1.5 seconds, and repeats until disposal begins.
        /// </summary>
        private IEnumerator FlashlightTest()
        {
            while (!Disposing)
            {
                maniac.PlayerEffects.StartEffect<FlashlightEffect>(SurvivorStartTime);
                yield return scheduler.WaitSeconds(SurvivorStartTime);
                maniac.PlayerEffects.CancelEffect<FlashlightEffect>();
                yield return scheduler.WaitSeconds(1.5f);
            }
        }
        /// <summary>
        /// The target and ability ids fall back to 0 when they are null. This sends a not-done
        /// EndAbilityEvent to all clients and clears any pending auto-cancel entry for the player.
        /// </summary>
        private void SendAbilityCancelEvent(PlayerObject player, BaseAbility ability, GameInstance target)
        {
            var evnt = new EndAbilityEvent {instanceId = player.instanceId, targetId = {value = target?.instanceId ?? 0}, isDone = {value = false}, abilityId = {value = ability?.ability.id ?? 0}};
            _updateContext.AddEventToAll(evnt.Serialize());

            if (!_autoCancelAbilityCoroutines.ContainsKey(player)) return;
            _autoCancelAbilityCoroutines[player] = null;
        }

        /// <summary>
        /// Event code 2 carries a per-actor state update. The actorNr is cast to byte, which picks
        /// the single-client branch of BroadcastEvent for any non-zero result.
        /// </summary>
        private void SendUpdate(UpdateStateMessage msg, int actorNr)
        {
            BroadcastEvent(2, msg, (byte)actorNr);
        }

        /// <summary>
        /// Per tick: advance the scheduler, count down the start timers, then, online only, track
        /// input activity and send state updates.
        /// </summary>
        private void Step(float delta)
        {
            if (Disposing || Disposed) return;

            // The scheduler advances first, so coroutines such as delayed end-game and hit
            // handling run before this tick's state is sent.
            scheduler?.Update(delta);

            // Таймеры старта игры.
            if (timer != null && SurvivorStartTimer != null && ManiacStartTimer != null)
            {
                // Each timer stops once it reaches zero or goes below it. For example, 0.02 left
                // with a delta of 0.05 leaves -0.03, and it does not change again.
                if (SurvivorStartTimer.value > 0) SurvivorStartTimer.value -= delta;
                if (ManiacStartTimer.value > 0) ManiacStartTimer.value -= delta;
            }

            if (Config.IsOfflineSimulation) return;

            for (var i = 0; i < players.Count; i++)
            {
                var player = players[i];
                if (player.IsBot)
                {
                    // Bots send no input, so their TickId is advanced here once per tick instead.
                    var lastHandled = player.TickId;
                    lastHandled.value++;
                }
                else if (player.connected.value)
                {
                    // IdleTime is reset to 0 by SendMoveInput. A connected human with no movement
                    // input for 10 seconds is disconnected as a leaver. A player whose data is
                    // flagged as a bot while IsBot is false is disconnected at once, not as a
                    // leaver.
                    player.IdleTime += delta;

                    // if player is inactive for more then 10 sec then disconnect it
                    if (player.IdleTime >= 10 || player.playerData.isBot)
                        Disconnect(player.playerData.userId, !player.playerData.isBot);
                }
            }

            // Frame 1 sends only Highest, frame 2 adds Normal, and frame 4 adds Normal and Medium.
            // Over four frames, Highest goes out 4 times, Normal 2 times and Medium once.
            _frameIndex++;
            var updateFrequency = StateUpdateFrequency.Highest;

            if (_frameIndex % MediumFrequencySteps == 0)
                updateFrequency |= StateUpdateFrequency.Normal;

            if (_frameIndex % MinFrequencySteps == 0)
                updateFrequency |= StateUpdateFrequency.Medium;

            Profiler?.Updates.Start();
            _updateContext.SendUpdates(updateFrequency);
            Profiler?.Updates.Stop();
        }

        /// <summary>
        /// Unknown actors are ignored. Any input, even before the start timer runs out, resets
        /// IdleTime, so waiting players are not disconnected as idle.
        /// </summary>
        public void SendMoveInput(int actorNr, MoveInput inputMessage)
        {
            if (Disposed || Disposing) return;

            var player = players.FirstOrDefault(p => p.playerData.actorNr == actorNr);
            if (player == null) return;

            player.IdleTime = 0f;

            if (player.startTimer.value > 0) return; //игра не началась

            // A running ability is canceled from the joystick once the player has moved more than
            // 0.75 (a quarter of escapeDistance) from AbilityStartPoint while it is waiting for
            // action or finishing its cast, and only if the ability allows joystick cancel.
            var ability = player.PlayerAbilities.CurrentAbility.value;
            var abilityState = player.PlayerAbilities.CurrentAbilityState.value;
            var dist = player.position.value.Distance(player.PlayerAbilities.AbilityStartPoint);
            if(ability != null
                && dist > GameCore.escapeDistance / 4
                && (abilityState == PlayerAbilities.AbilityStates.WaitingAction || abilityState == PlayerAbilities.AbilityStates.CastingFinish))
            {
                if(ability.canBeCanceledFromJoystick)
                    ability.Cancel();
            }

            // This check comes after the cancel check, so a repeated or older input can still
            // cancel an ability but never moves the player.
            if (player.lastHandledInput.value >= inputMessage.TickId) return;

            var predictedState = new RemotePlayerState
            {
                Position = Point.Deserialize(inputMessage),
                Direction = (short)inputMessage.Direction,
                Speed = player.speed.value,
                TickId = inputMessage.TickId,
                RTT = (uint)inputMessage.Ping
            };
            // The predictor receives the client position, direction, current speed, tick and ping.
            // A null result leaves position and rotation as they were, while the tick bookkeeping
            // below is still updated.
            var state = predictorsOfPath[actorNr].PredictState(predictedState);

            // lastHandledInput never decreases here. TryRejoin resets it to 0 so a reconnecting
            // client's new tick numbering is accepted.
            player.lastHandledInput.value = Math.Max(predictedState.TickId, player.lastHandledInput.value);
            player.RTT.value = predictedState.RTT;
            player.TickId.value = predictedState.TickId;

            if (state != null)
            {
                player.position.value = state.Item1;
                player.rotation.value = state.Item2;
                
                player.PlayerMovement.SetRotation(player.rotation.value);
            }
        }

        /// <summary>
        /// Ability input is checked, reported back to the sender if it fails, reconciled with any
        /// pending auto-cancel, and then triggered.
        /// </summary>
        public void SendUseAbilityInput(int actorNr, UseAbilityInput inputMessage)
        {
            if (Disposed || Disposing) return;

            var player = players.FirstMatch(pl => pl.playerData.actorNr == actorNr);
            if (player == null) return;

            var ability = player.PlayerAbilities.GetAbilityById(inputMessage.AbilityId);
            var target = GetTarget(inputMessage.TargetId);
            var source = GetTarget(inputMessage.SourceId);

            // The ability and targets are resolved before these checks, but nothing changes state
            // until the start timer has run out and the ability id is valid.
            if (player.startTimer.value > 0) return;
            if (ability == null) return;

            var canTrigger = false;
            var itemAbility = ability as BaseItemAbility;
            // An item ability can trigger only with a DropObject source holding a BaseItem. The
            // item is placed in ItemSource while its status is checked and is cleared after a
            // successful trigger.
            if (itemAbility != null)
            {
                if (source is DropObject dropObject
                    && dropObject.Item is BaseItem item)
                {
                    itemAbility.ItemSource.value = item;
                    var abilityStatus = itemAbility.GetAbilityTargetStatus(target);
                    if (abilityStatus == null) return;
                    canTrigger = abilityStatus.CanTrigger.value;
                }
            }
            else
            {
                var abilityStatus = ability.GetAbilityTargetStatus(target);
                canTrigger = ability.GetAbilityTargetStatus(target).CanTrigger.value;
            }

            // A failed check is reported only to the sending player. The pending auto-cancel
            // handling below still runs.
            if (!canTrigger)
            {
                Logger.Log(() => "Send StartAbilityFailedEvent: " + $"carrier \"{player}\", {PlayerAbilities.AbilityAndTargetToString(ability, target)}", LogSettings.D, LogSettings.L, LogSettings.Test);
                _updateContext.AddEventToPlayer(new StartAbilityFailedEvent {instanceId = player.instanceId}.Serialize(), player);
            }

            if (_autoCancelAbilityCoroutines.ContainsKey(player))
            {
                var coroutineSetup = _autoCancelAbilityCoroutines[player];

                // A pending entry is always stopped and cleared. The old ability is also canceled
                // when the new input fails or names a different ability or target.
                if (coroutineSetup != null)
                {
                    // on input we either cancel ability, if input value was wrong, or stop timer if input was correct
                    if (!canTrigger || ability != coroutineSetup.Item2 || target != coroutineSetup.Item3)
                    {
                        SendAbilityCancelEvent(player, coroutineSetup.Item2, coroutineSetup.Item3);
                    }
                    scheduler.StopCoroutine(coroutineSetup.Item1);
                    _autoCancelAbilityCoroutines[player] = null;
                }
            }

            if (canTrigger)
            {
                // The start point recorded here is what SendMoveInput measures the joystick-cancel
                // distance from.
                player.PlayerAbilities.ResetFirstTrigger();
                player.PlayerAbilities.AbilityStartPoint = player.position.value;

                ability.CurrentSource = source;
                ability.Trigger(target);

                // Using an item from a drop source also triggers the item itself after the
                // ability.
                if (source is DropObject dropObject
                    && dropObject.Item is BaseItem item)
                {
                    item.Trigger();
                }
                if(itemAbility != null)
                {
                    itemAbility.ItemSource.value = null;
                }
            }
        }

        /// <summary>
        /// Only a cancel matching both the current ability and its current target really cancels.
        /// Any other cancel just sends a cancel event back, so clients drop the ability they
        /// predicted.
        /// </summary>
        public void SendCancelAbilityInput(int actorNr, CancelAbilityInput inputMessage)
        {
            if (Disposed || Disposing) return;

            var player = players.FirstMatch(pl => pl.playerData.actorNr == actorNr);
            if (player == null) return;

            var ability = player.PlayerAbilities.GetAbilityById(inputMessage.AbilityId);
            var target = GetTarget(inputMessage.TargetId);

            if (ability != null && ability == player.PlayerAbilities.CurrentAbility.value &&
                target == player.PlayerAbilities.CurrentAbilityTarget.value)
            {
                player.PlayerAbilities.CurrentAbility.value.Cancel();
            }
            else
            {
                SendAbilityCancelEvent(player, ability, target);
            }
        }

        /// <summary>
        /// Sets which player this player inspects, by instance id, or null when no player has that
        /// id. The request is ignored while the requesting player is active.
        /// </summary>
        public void SendInspectPlayerInput(int actorNr, InspectPlayerInput inputMessage)
        {
            if (Disposed || Disposing) return;

            var player = players.FirstMatch(pl => pl.playerData.actorNr == actorNr);
            if (player == null) return;

            // dyncall exploit of scanning with not current character requred this:
            if (player.isActive.value) return;

            for (var i = 0; i < players.Count; ++i)
            {
                if (players[i].instanceId == inputMessage.TargetId)
                {
                    player.inspectingPlayer.value = players[i];
                    return;
                }
            }

            player.inspectingPlayer.value = null;
        }

        /// <summary>
        /// The emotion value is cast to byte and sent to all clients, with no check on range or
        /// game state.
        /// </summary>
        public void SendEmotionInput(int actorNr, EmotionInput inputMessage)
        {
            if (Disposed || Disposing) return;

            var player = players.FirstMatch(pl => pl.playerData.actorNr == actorNr);
            if (player == null) return;

            var evnt = new EmotionEvent {instanceId = player.instanceId, emotion = {value = (byte) inputMessage.Emotion}};
            _updateContext.AddEventToAll(evnt.Serialize());
        }

        /// <summary>
        /// Each element is added as an instance, in list order.
        /// </summary>
        private void InitObjects<T>(List<T> list) where T: GameInstance
        {
            list.ForEach(AddInstance);
        }

        /// <summary>
        /// When amount is 0 or larger than the list, every element is used. Otherwise amount
        /// elements are chosen, spread out or at random. For example, 10 generators with amount 7
        /// and spreaded gives 7 spread ones.
        /// </summary>
        private void InitObjects<T>(List<T> list, int amount, bool spreaded = false) where T : GameInstance
        {
            if (amount > list.Count || amount == 0)
            {
                InitObjects(list);
            }
            else
            {
                var initObjects = spreaded
                    ? SpreadObjects.InitObjectsSpreaded(list, amount)
                    : list.Random(amount);

                InitObjects(initObjects);
            }
        }

        /// <summary>
        /// Role-specific setup runs before spawning, and the connected listener is attached last.
        /// Losing connection ends the game for that player with reason PlayerLeft.
        /// </summary>
        private void InitPlayer(PlayerObject player)
        {
            switch (player.playerData.role)
            {
                case Role.Survivor:
                    InitSurvivor(player);
                    break;
                case Role.Maniac:
                    InitManiac(player);
                    break;
            }

            ProcessSpawn(player);

            player.connected.ListenUpdates(val =>
            {
                if (val) return;
                EndGame(player, false, EndGameReason.PlayerLeft);
            }, Priority.Higher).AddTo(tails);
        }

        /// <summary>
        /// Wires survivor state changes to effects, progress resets, cage locking, scream relays
        /// and start-timer binding.
        /// </summary>
        private void InitSurvivor(PlayerObject player)
        {
            // Bind keeps playerData.active equal to isAlive, starting from its current value.
            player.isAlive.Bind(val =>
            {
                player.playerData.active = val;
            }).AddTo(player.tails);

            // Reaching any gate gives EscapedEffect once; it is skipped if the player has already
            // escaped or the gate is null.
            player.IsBehindGates.ListenUpdates(gate =>
            {
                if (player.isEscaped.value) return;
                if (gate == null) return;
                player.PlayerEffects.StartEffect<EscapedEffect>();
            }, Priority.Higher).AddTo(player.tails);

            SurvivorStartTimer.Bind(time => player.startTimer.value = time).AddTo(player.tails);

            // When the player is unlocked, they go back to inspecting themselves.
            player.isLocked.ListenUpdates(locked =>
            {
                if (locked) return;
                player.inspectingPlayer.value = player;
            }, Priority.Higher).AddTo(player.tails);

            player.state.ListenUpdates(val =>
            {
                switch (val)
                {
                    case PlayerState.Stunned:
                        player.PlayerEffects.CancelEffect<AdrenalineEffect>();
                        player.PlayerEffects.CancelEffect<InvisibilityEffect>();
                        player.PlayerAbilities.TryCancelCurrentAbility(false);
                        break;
                    case PlayerState.Locked:
                        // The first lock after wasStunned was false adds nothing, and every later
                        // one adds 0.3333 to deathProgress, so three more locks come to just under
                        // 1.
                        if (player.wasStunned)
                        {
                            player.deathProgress.value += 0.3333f;
                        }

                        player.wasStunned = true;
                        // A random cage that is not locked is chosen. When every cage is locked,
                        // none is found and no lock or teleport happens.
                        var cage = cages.Where(c => !c.locked.value).Random();
                        if (cage != null)
                        {
                            cage.Lock(player);
                            if (!Config.IsOfflineSimulation)
                            {
                                var evnt = new TeleportEvent {instanceId = player.instanceId, cageId = {value = cage.instanceId}};
                                _updateContext.AddEventToAll(evnt.Serialize());
                                // Its client snaps to the cage too: the next position it sends starts anew, no move to extrapolate.
                                predictorsOfPath[player.playerData.actorNr] = new PredictorOfPath();
                            }
                        }

                        break;
                }
            }, Priority.Higher);

            // Online, the scream is relayed with its type and serialized position. Its
            // notification is always sent, and the scream object is returned once it has been
            // used.
            player.screamStream.Listen(scream =>
            {
                if (!Config.IsOfflineSimulation)
                {
                    var evnt = new ScreamEvent {instanceId = scream.player.instanceId, type = {value = (short) scream.type},
                        x = {value = scream.position.SerializeX()}, y = {value = scream.position.SerializeY()}};
                    _updateContext.AddEventToAll(evnt.Serialize());
                }

                SendNotification(scream.notification);
                scream.Return();
            }, Priority.Higher);

            // Entering Wounded restarts healing from 0, and entering Stunned restarts recovery and
            // teleport progress from 0.
            player.state.ListenUpdates(state =>
            {
                switch (state)
                {
                    case PlayerState.Wounded:
                        player.healProgress.value = 0f;
                        break;
                    case PlayerState.Stunned:
                        player.recoverProgress.value = 0f;
                        player.teleportProgress.value = 0f;
                        break;
                }
            }, Priority.Higher).AddTo(tails);

            player.healProgress.ListenUpdates(val =>
            {
                if (val >= 1) // bad condition (doesn't fit ListenUpdates)
                {
                    player.PlayerEffects.CancelEffect<WoundedEffect>();
                }
            }, Priority.Higher).AddTo(tails);

            player.LockedInCage.ListenUpdates(val =>
            {
                if (val == null) // bad condition (doesn't fit ListenUpdates)
                {
                    player.PlayerEffects.CancelEffect<LockedEffect>();
                }
            }, Priority.Higher).AddTo(tails);

            // Full teleport progress locks the player and ends the stun in that order.
            player.teleportProgress.ListenUpdates(val =>
            {
                if (val >= 1) // bad condition (doesn't fit ListenUpdates)
                {
                    player.PlayerEffects.StartEffect<LockedEffect>();
                    player.PlayerEffects.CancelEffect<StunnedEffect>();
                }
            }, Priority.Higher).AddTo(tails);

            player.recoverProgress.ListenUpdates(val =>
            {
                if (val >= 1) // bad condition (doesn't fit ListenUpdates)
                {
                    player.PlayerEffects.CancelEffect<StunnedEffect>();
                }
            }, Priority.Higher).AddTo(tails);

            // LonelinessEffect is active exactly while this survivor is active and is the only
            // active survivor.
            activeSurvivors.Merge(player.isActive, (activeAmount, isActive) => activeAmount == 1 && isActive).Bind(val =>
            {
                if (val)
                {
                    player.PlayerEffects.StartEffect<LonelinessEffect>();
                }
                else
                {
                    player.PlayerEffects.CancelEffect<LonelinessEffect>();
                }
            }).AddTo(tails);

            player.state.BindHistoric((oldState, newState) =>
            {
                // Only the step from Normal to Wounded grants adrenaline, with the player's
                // adrenaline_speed property as the effect argument.
                if(oldState.Equals(PlayerState.Normal) && newState.Equals(PlayerState.Wounded))
                    player.PlayerEffects.StartEffect<AdrenalineEffect>(player.GetProperty(CharacterPropertyEnum.adrenaline_speed).value);

            }).AddTo(tails);
        }

        /// <summary>
        /// The maniac is always active. Its start timer follows ManiacStartTimer, and every hit is
        /// handled as its own coroutine.
        /// </summary>
        private void InitManiac(PlayerObject player)
        {
            player.playerData.active = true;

            ManiacStartTimer.Bind(time => player.startTimer.value = time).AddTo(player.tails);
            player.hitStream.Listen(hitInfo => scheduler.StartCoroutine(HitAction.Process(hitInfo))); // handle all hits by coroutines

            player.connected.ListenUpdates(val =>
            {
                if (val) return;
            }).AddTo(tails);

            // Any change to stunned tries to cancel the maniac's current ability, passing
            // isServer, which is always true here.
            player.stunned.ListenUpdates(stunned =>
            {
                player.PlayerAbilities.TryCancelCurrentAbility(isServer);
            }).AddTo(player.tails);
        }

        /// <summary>
        /// Only human players get end conditions; bots never trigger EndGame from here.
        /// </summary>
        private void InitWinLooseCondition(PlayerObject player)
        {
            if (player.data.role == Role.Maniac)
            {
                if (!player.playerData.isBot)
                {
                    noAlive.ListenUpdates(val =>
                    {
                        if (val)
                        {
                            // The maniac's game ends 0.5 seconds after no survivor is left alive,
                            // and counts as a win only if no survivor escaped.
                            scheduler.StartCoroutine(EndGameCoro(player, escapedSurvivors.value <= 0, EndGameReason.NoAliveSurvivors, 0.5f));
                        }
                    }).AddTo(tails);
                }
            }
            else
            {
                if (!player.playerData.isBot)
                {
                    player.isEscaped.ListenUpdates(val =>
                    {
                        // A survivor who escapes wins after the default 3-second delay, while a
                        // dead survivor loses after 0.5 seconds.
                        if (val) scheduler.StartCoroutine(EndGameCoro(player, true, EndGameReason.Escaped));
                    }).AddTo(tails);
                    player.isDead.ListenUpdates(val =>
                    {
                        if (val) scheduler.StartCoroutine(EndGameCoro(player, false, EndGameReason.Dead, 0.5f));
                    }).AddTo(tails);
                }
            }
        }

        /// <summary>
        /// Each non-empty slot becomes an item wrapped in a DropObject registered as an instance.
        /// Items keep their slot index j; a slot with Item.Null or a count of 0 is skipped.
        /// </summary>
        private void InitPlayerItems(PlayerObject player)
        {
            for (var j = 0; j < player.playerData.items.Count; j++)
            {
                var itemSlot = player.playerData.items[j];
                if (itemSlot.item == (int)Item.Null || itemSlot.count == 0) continue; // empty slot
                var item = ItemFactory.CreateItem(itemSlot.item);
                item.level = itemSlot.level; // going down stream to item cell

                var dropObject = new DropObject {count = {value = itemSlot.count}, entity = {value = item}, itemLevel = {value = item.level}};
                item.DropObject = dropObject;
                AddInstance(dropObject);

                player.PlayerItems.AddItem(item, j);
            }
        }

        /// <summary>
        /// Clears the level, drops queued coroutines, resets the timer and disposes every
        /// subscription tied to tails.
        /// </summary>
        public void Reset()
        {
            this.ClearLevel();
            scheduler.Clear();
            timer.Reset();
            tails.Dispose();
        }

        /// <summary>
        /// Before the start anyone may join. After it, only a known user whose game has not ended
        /// may join.
        /// </summary>
        public bool CheckPlayerCanJoin(long userId)
        {
            if (!Started) return true;
            var player = players.FirstMatch(pl => pl.playerData.userId == userId);
            return player != null && !player.IsEnded;
        }

        /// <summary>
        /// Sends the rejoining actor the full snapshot. It then sends one update holding a
        /// UseAbilityEvent for every player in a progress ability, with reconnect set to 1 on the
        /// rejoining player's own event.
        /// </summary>
        public void TryRejoin(int actorNr)
        {
            if (!Started) return;

            var player = players.FirstMatch(pl => pl.playerData.actorNr == actorNr);
            if (player == null) return;

            player.lastHandledInput.value = 0;

            BroadcastEvent(1, SerializeAll(), (byte)actorNr);

            UpdateStateMessage updateMessage = null;
            for (var i = 0; i < players.Count; ++i)
            {
                var currPlayer = players[i];
                var currAbility = currPlayer.PlayerAbilities.CurrentAbility.value;
                if (currAbility != null && currAbility is BaseProgressAbility)
                {
                    var useEvent = new UseAbilityEvent
                    {
                        instanceId = currPlayer.instanceId,
                        abilityId = { value = currAbility.ability.id },
                        targetId = { value = currAbility.CurrentTargetStatus.value.Target.instanceId }
                    };

                    if (player == currPlayer) useEvent.reconnect.value = 1;

                    if (updateMessage == null)
                    {
                        // The update reuses the context's current update id instead of taking a
                        // new one, and it is built only if at least one progress ability is
                        // running.
                        updateMessage = new UpdateStateMessage { Id = (uint)_updateContext.UpdateId };
                    }

                    updateMessage.Events.Add(useEvent.Serialize());
                }
            }
            if (updateMessage != null) BroadcastEvent(2, updateMessage, (byte)actorNr);
        }

        /// <summary>
        /// Forces a Medium-frequency state send to the player, then replays running progress
        /// abilities the same way TryRejoin does, without a full snapshot.
        /// </summary>
        public void ForceUpdate(int actorNr)
        {
            if (!Started) return;

            var player = players.FirstMatch(pl => pl.playerData.actorNr == actorNr);
            if (player == null) return;

            _updateContext.SendForceUpdate(player, StateUpdateFrequency.Medium);

            UpdateStateMessage updateMessage = null;
            for (var i = 0; i < players.Count; ++i)
            {
                var currPlayer = players[i];
                var currAbility = currPlayer.PlayerAbilities.CurrentAbility.value;
                if (currAbility != null && currAbility is BaseProgressAbility)
                {
                    var useEvent = new UseAbilityEvent
                    {
                        instanceId = currPlayer.instanceId,
                        abilityId = { value = currAbility.ability.id },
                        targetId = { value = currAbility.CurrentTargetStatus.value.Target.instanceId }
                    };

                    if (player == currPlayer) useEvent.reconnect.value = 1;

                    if (updateMessage == null)
                    {
                        updateMessage = new UpdateStateMessage { Id = (uint)_updateContext.UpdateId };
                    }

                    updateMessage.Events.Add(useEvent.Serialize());
                }
            }
            if (updateMessage != null) BroadcastEvent(2, updateMessage, (byte)actorNr);
        }

        /// <summary>
        /// Players who have escaped or died are left as they are. Clearing connected triggers the
        /// PlayerLeft end-game listener from InitPlayer.
        /// </summary>
        public void Disconnect(long userId, bool isLeaver)
        {
            if (!Started) return;

            var player = players.FirstMatch(pl => pl.playerData.userId == userId);
            if (player == null) return;

            if (player.state.value == PlayerState.Escaped || player.state.value == PlayerState.Dead) return;

            player.connected.value = false;

            if (Config.IsOfflineSimulation) return;

            // Online, the player is handed to a bot after connected is cleared. EndGame returns
            // early once Bot is true, so this order matters.
            player.Bot.value = true;
            player.playerData.isLeaver = isLeaver;
        }

        /// <summary>
        /// EndGame runs first. Disconnect then clears connected, which calls EndGame again, but the
        /// IsEnded guard stops a second result.
        /// </summary>
        public void ForceEndGame(int actorNr)
        {
            if (!Started) return;

            var player = players.FirstMatch(pl => pl.playerData.actorNr == actorNr);
            if (player == null) return;

            EndGame(player, false, EndGameReason.PlayerLeft);
            Disconnect(player.playerData.userId, true);
        }

        /// <summary>
        /// The delay defaults to 3 seconds; EndGame runs after it.
        /// </summary>
        private IEnumerator EndGameCoro(PlayerObject player, bool win, EndGameReason reason, float time = 3, bool force = false)
        {
            yield return scheduler.WaitSeconds(time);

            EndGame(player, win, reason, force);
        }

        /// <summary>
        /// IsEndedGame is set for everyone, including bots. The full result is built and sent only
        /// once per human player who is not under bot control.
        /// </summary>
        private void EndGame(PlayerObject player, bool win, EndGameReason reason, bool force = false)
        {
            player.playerData.IsEndedGame = true;
            if (player.playerData.isBot) return;

            if (player.Bot.value) return;
            if (player.IsEnded) return;

            // сбрасываю палку на всех, кроме тех, кому игра не пришла (player left)
            if (reason != EndGameReason.PlayerLeft)
            {
                // Movement is stopped over 4 seconds for every reason except PlayerLeft.
                scheduler.StartCoroutine(player.PlayerMovement.StopCoro(4f));
            }
            player.IsEnded = true;
            player.PlayerStats.EndGame(win);

            var rankBonus = GameHost.GetRankBonus(player.playerData.userId);
            var msg = new EndGameMessage
            {
                Win = win,
                Reason = (int) reason,
                Time = (int) (timer.stopwatchTimeFromStart * 0.001f),
                BonusPercents = rankBonus
            };

            foreach (var pair in player.PlayerStats)
            {
                // Experience is floored per stat. For example, 12.9 becomes 12.
                msg.Stats.Add((int)pair.Key,
                    new EndGameMessage.Types.Stat {
                        Exp = (int)Math.Floor(pair.Value.exp),
                        Gold = (int)pair.Value.gold
                    });
            }

            msg.Gold = player.PlayerStats.GetGoldReward();
            msg.Silver = player.PlayerStats.GetSilverReward();

            var result = new Result.Types.MatchResult
            {
                UserId = player.playerData.userId,
                CharId = player.playerData.characterId,
                Win = win,
                Gold = player.PlayerStats.GetGoldReward(),
                Force = force,
                Quit = reason == EndGameReason.PlayerLeft,
                BonusPercents = rankBonus,
                Silver = msg.Silver
            };

            foreach (var pair in player.PlayerStats)
            {
                result.Stats.Add((int)pair.Key, (int)Math.Floor(pair.Value.exp));
            }
            
            // The end message is delivered only in the callback after the host has taken the match
            // result: through OfflineGameEnded when offline, otherwise as event code 3 to the
            // player's actor.
            GameHost.SendMatchResults(new List<Result.Types.MatchResult> { result }, () =>
            {
                if (Config.IsOfflineSimulation)
                {
                    OfflineGameEnded.Send(msg);
                }
                else if(player.playerData != null)
                {
                    BroadcastEvent(3, msg, (byte)player.playerData.actorNr);
                }
            });
        }

        /// <summary>
        /// Takes a random spawn point of the player's role, flags it with ignore, and places the
        /// player on it.
        /// </summary>
        private void ProcessSpawn(PlayerObject player)
        {
            var spawnData = GetRandomSpawnPoint(player.playerData.role == Role.Survivor ? SpawnType.Survivor : SpawnType.Maniac);
            spawnData.ignore = true;
            player.position.value = spawnData.position;
        }

        /// <summary>
        /// Safe to call twice, because the Disposed check returns early. Owned streams, timers,
        /// LevelSteps and the auto-cancel map are released before the base level is disposed.
        /// </summary>
        public override void Dispose()
        {
            if (Disposed) return;

            level?.Dispose();
            level = null;

            ManiacStartTimer.DisposeSafe(ref ManiacStartTimer);
            SurvivorStartTimer.DisposeSafe(ref SurvivorStartTimer);

            tails.Dispose();
            tails = null;

            LevelReady.DisposeSafe(ref LevelReady);
            OfflineGameEnded.DisposeSafe(ref OfflineGameEnded);

            if (LevelSteps != null)
            {
                LevelSteps.Dispose();
                LevelSteps = null;
            }

            _autoCancelAbilityCoroutines.ClearSafe(ref _autoCancelAbilityCoroutines);

            base.Dispose();
        }

    }
}
