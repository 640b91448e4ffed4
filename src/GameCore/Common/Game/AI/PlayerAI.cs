using System;
using System.Collections.Generic;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.Common.Game.AI
{
    /// <summary>
    /// A bot's mind: from its AI level and role (GameDataStorage) it weighs the actions, picks the
    /// one to run and runs it on the level's ticks while started.
    /// An action's priority is its Modificator plus the weight the config gives the bot's AI role;
    /// actions of no positive priority are left out, as are those whose config State names another
    /// player state. Every DecisionInterval the bot takes the highest action whose Check passes:
    /// in place of a finished action (or one it stands idle in), or over the running one when its
    /// priority is above the running one's by more than that one's Breakability. A survivor bot
    /// leaves the level once a gate is open (EscapeLevelForce): it walks to the gate's exit.
    /// </summary>
    public class PlayerAI : IDisposable
    {
        public const float DecisionInterval = 0.3f;

        /// <summary>
        /// A bot that stands this many seconds in an action (with no ability running) drops it.
        /// </summary>
        public const float IdleTimeout = 3f;

        private const float IdleDistance = 0.1f;

        public readonly PlayerObject Player;

        /// <summary>
        /// Set when the bot must leave the level (it then ignores the others).
        /// </summary>
        public bool EscapeLevelForce;

        /// <summary>
        /// A survivor bot flees (AI_FindSafePlace) while the maniac is this close, until it is this
        /// far plus the delta.
        /// </summary>
        public float AI_FindSafePlaceDistance = 6f;
        public float AI_FindSafePlaceDeltaToFinish = 4f;

        private class Entry
        {
            public AIBaseAction Action;
            public int Priority;
            public int Breakability;
            public PlayerState? State;
        }

        private readonly Cell<string> _currentActionName = new Cell<string>("");
        private List<Entry> _entries;
        private Entry _current;
        private IDisposable _tick;
        private float _decisionTimer;
        private float _idleTime;
        private Point _idlePosition;

        public PlayerAI(PlayerObject player)
        {
            Player = player;
        }

        public ICell<string> CurrentActionName
        {
            get { return _currentActionName; }
        }

        public void Start()
        {
            if (_tick != null) return;
            if (_entries == null) _entries = CreateEntries();
            _decisionTimer = 0f;
            _idleTime = 0f;
            _idlePosition = Player.position.value;
            _tick = Player.level.timer.tickStream.Listen(Update, Priority.Normal);
        }

        public void Stop()
        {
            if (_tick == null) return;
            _tick.Dispose();
            _tick = null;
            SetCurrent(null);
        }

        /// <summary>
        /// The actions of the bot's AI level that its role weighs, highest priority first. A client
        /// whose player turns bot reads the AI config the way an offline match does.
        /// </summary>
        private List<Entry> CreateEntries()
        {
            if (!GameDataStorage.isInited)
            {
                GameDataStorage.Init(Resources.Load<TextAsset>("config/ai").text);
            }

            var entries = new List<Entry>();
            var data = Player.playerData;
            var aiLevel = GameDataStorage.GetAILevel(data.role, data.aiLevel);
            var role = data.aiRole.ToString("G");
            foreach (var pair in aiLevel.actions)
            {
                int weight;
                var priority = pair.Value.Modificator + (pair.Value.roles.TryGetValue(role, out weight) ? weight : 0);
                if (priority <= 0) continue;

                var config = GameDataStorage.GetAIAction(pair.Key);
                var action = AIActionFactory.CreateAction(config);
                if (action == null) continue;
                action.Init(this);

                PlayerState state;
                entries.Add(new Entry
                {
                    Action = action,
                    Priority = priority,
                    Breakability = pair.Value.Breakability,
                    State = !string.IsNullOrEmpty(config.State) && Enum.TryParse(config.State, out state) ? state : (PlayerState?) null
                });
            }
            entries.Sort((a, b) => b.Priority.CompareTo(a.Priority));
            return entries;
        }

        private void Update(float delta)
        {
            if (Player.Disposed || Player.level.Disposing) return;

            _decisionTimer -= delta;
            var decide = _decisionTimer <= 0f;
            if (decide) _decisionTimer = DecisionInterval;

            if (Escape(decide)) return;

            UpdateIdle(delta);
            if (decide) Decide();

            if (_current != null)
            {
                _current.Action.Process();
            }
        }

        private void Decide()
        {
            var idle = _current != null && !_current.Action.IgnoreIdleCheck && _idleTime >= IdleTimeout
                       && Player.PlayerAbilities.CurrentAbility.value == null;
            if (_current == null || _current.Action.finished || idle)
            {
                var next = Pick(int.MinValue, idle ? _current : null);
                if (next != null || _current != null)
                {
                    SetCurrent(next);
                }
                return;
            }

            var better = Pick(_current.Priority + _current.Breakability, _current);
            if (better != null)
            {
                SetCurrent(better);
            }
        }

        /// <summary>
        /// The highest action above the priority whose state and Check pass, other than the one
        /// left out.
        /// </summary>
        private Entry Pick(int abovePriority, Entry leftOut)
        {
            foreach (var entry in _entries)
            {
                if (entry.Priority <= abovePriority) break;
                if (entry == leftOut) continue;
                if (entry.State.HasValue && Player.state.value != entry.State.Value) continue;
                if (entry.Action.Check()) return entry;
            }
            return null;
        }

        private void SetCurrent(Entry entry)
        {
            if (_current != null)
            {
                Player.PlayerMovement.StopMovement(StopReason.AIAgentDestroyedAction);
            }
            _current = entry;
            _idleTime = 0f;
            _idlePosition = Player.position.value;
            if (entry != null)
            {
                entry.Action.Prepare();
            }
            _currentActionName.value = entry != null ? entry.Action.DebugName : "";
        }

        private void UpdateIdle(float delta)
        {
            var position = Player.position.value;
            if (position.Distance(_idlePosition) > IdleDistance)
            {
                _idlePosition = position;
                _idleTime = 0f;
            }
            else
            {
                _idleTime += delta;
            }
        }

        /// <summary>
        /// A free survivor bot leaves once a gate is open: it drops its action and walks to the
        /// exit of the nearest open gate (finding the way again at each decision while it stands);
        /// true while it does.
        /// </summary>
        private bool Escape(bool decide)
        {
            if (!EscapeLevelForce)
            {
                if (Player.playerData.role != Role.Survivor) return false;
                EscapeLevelForce = NearestOpenGate() != null;
                if (!EscapeLevelForce) return false;
            }
            if (!Player.isActive.value) return false;

            if (_current != null) SetCurrent(null);
            _currentActionName.value = "Escape";
            if (decide && !Player.PlayerMovement.followingPath)
            {
                var gate = Player.IsBehindGates.value ?? NearestOpenGate();
                if (gate != null) Player.PlayerMovement.Input(gate.Exit.GetPosition());
            }
            return true;
        }

        private Gate NearestOpenGate()
        {
            Gate nearest = null;
            foreach (var gate in Player.level.gates)
            {
                if (!gate.opened.value) continue;
                if (nearest == null || Player.Distance(gate) < Player.Distance(nearest)) nearest = gate;
            }
            return nearest;
        }

        public void Dispose()
        {
            if (_tick != null)
            {
                _tick.Dispose();
                _tick = null;
            }
            _current = null;
            _entries = null;
            _currentActionName.Dispose();
        }
    }
}
