using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// Moves a player: toward a point, along a path or to an ability's target, at its speed and
    /// checked by the movement validator; keeps the local position and rotation that the views
    /// show, and the other players' position lines.
    /// The side that drives the player (its own client, or the server for a bot) walks it each tick
    /// of the level and, on the server, makes the walk the player's position; on the other sides
    /// the local position follows the player's synced position.
    /// </summary>
    public class PlayerMovement : IDisposable
    {
        /// <summary>
        /// A path point closer than this is reached.
        /// </summary>
        public const float ReachDistance = 0.05f;

        /// <summary>
        /// Seconds the player still counts as moving after a stop, so that a short stop while
        /// turning does not break the walk.
        /// </summary>
        public const float StillMovingTime = 0.1f;

        /// <summary>
        /// A followed player further than this from where it is shown jumps there at once.
        /// </summary>
        public const float SnapDistance = 3f;

        /// <summary>
        /// The walk to an ability's target finds its path again once the use point moved this far.
        /// </summary>
        public const float AbilityRepathDistance = 0.5f;

        /// <summary>
        /// The check of the side whose thread sets it (the client's views); the in-process server's match runs
        /// on a thread of its own and has none.
        /// </summary>
        [ThreadStatic]
        public static IMovementValidator movementValidator;

        public IPathfinder pathfinder;

        public readonly Cell<Point> localPosition = new Cell<Point>();
        public readonly Cell<short> localRotation = new Cell<short>();

        /// <summary>
        /// Sends the position the player was moved to at once (teleport, correction).
        /// </summary>
        public readonly Stream<Point> forceUpdate = new Stream<Point>();

        public readonly List<PositionLine> OtherPlayersPosLines = new List<PositionLine>();

        /// <summary>
        /// Set while the joystick is held.
        /// </summary>
        public bool MovingInput;

        public bool followingPath;

        public BasePath Path;

        private PlayerObject _player;
        private readonly Cell<Point> _currentTarget = new Cell<Point>(Point.Empty);
        private ICell<bool> _knowPosition;
        private ConnectionCollector _connections = new ConnectionCollector();
        private object _controllerRef;
        private BasePath _requestedPath;
        private float _stillMoving;
        private int _stopped;

        private BaseAbility _ability;
        private GameInstance _abilityTarget;
        private Point _abilityUsePoint = Point.Empty;
        private bool _abilityTriggered;

        public PlayerMovement(PlayerObject player)
        {
            _player = player;
            localPosition.value = player.position.value;
            localRotation.value = player.rotation.value;
            if (player.isServer)
            {
                pathfinder = new AStarCarrierPathfinder(player.level);
            }
        }

        /// <summary>
        /// The point the player walks to now (the next point of its path); empty while it stands.
        /// </summary>
        public ICell<Point> CurrentTarget
        {
            get { return _currentTarget; }
        }

        /// <summary>
        /// Whether the local player knows where this player is (it is seen or heard).
        /// </summary>
        public ICell<bool> KnowPosition
        {
            get { return _knowPosition ?? (_knowPosition = CreateKnowPosition()); }
        }

        public bool StillMoving
        {
            get { return _stillMoving > 0f; }
        }

        /// <summary>
        /// Whether this side walks the player: its own client, or the server for a bot or the local
        /// player of an offline match.
        /// </summary>
        private bool Drives
        {
            get { return _player.isLocal || (_player.isServer && _player.IsBot); }
        }

        /// <summary>
        /// The player's speed (on the server its speed property, synced to the clients).
        /// </summary>
        private float Speed
        {
            get { return Math.Max(0f, _player.speed.value); }
        }

        public void Start()
        {
            _player.level.timer.tickStream.Listen(Update, Priority.Normal).AddTo(_connections);

            if (!_player.isServer) return;
            // The server keeps a position line for every other player: from where that player's
            // client showed it one round trip ago to where it is now, trailing at its speed.
            foreach (var other in _player.level.players)
            {
                if (other == _player) continue;
                var line = new PositionLine { PlayerId = other.instanceId };
                line.SetPosition(other.position.value);
                other.speed.Bind(speed => line.Speed = speed).AddTo(_connections);
                other.RTT.Bind(rtt => line.Delay = rtt * 0.001f).AddTo(_connections);
                other.position.ListenUpdates(line.MovePosition).AddTo(_connections);
                OtherPlayersPosLines.Add(line);
            }
        }

        /// <summary>
        /// Walks to the point; false when it cannot be walked to.
        /// </summary>
        public bool Input(Point target)
        {
            StopAll();
            if (localPosition.value.Distance(target) <= ReachDistance) return true;
            SetFinalTarget(target);
            return followingPath;
        }

        public void Input(BasePath path)
        {
            StopAll();
            WalkPath(path);
        }

        /// <summary>
        /// Walks to the target to use the ability on it.
        /// </summary>
        public void Input(BaseAbility ability, GameInstance target)
        {
            StopAll();
            if (ability == null || target == null) return;
            _ability = ability;
            _abilityTarget = target;
            _abilityTriggered = false;
            UpdateAbilityWalk();
        }

        /// <summary>
        /// Walks to the point along a path from the pathfinder, or straight when there is none.
        /// </summary>
        public void SetFinalTarget(Point target)
        {
            if (pathfinder == null)
            {
                StopPath();
                Follow(null, new List<Point> { target });
                return;
            }
            WalkPath(pathfinder.ConstructPath(localPosition.value, target, PathType.ABPath, _player.level.pathfinding?.astar));
        }

        private void WalkPath(BasePath path)
        {
            StopPath();
            if (path == null || pathfinder == null) return;
            _requestedPath = path;
            pathfinder.FindPath(_player, path, points => Follow(path, points));
        }

        public void SetRotation(short rotation)
        {
            localRotation.value = rotation;
            if (_player.isServer)
            {
                _player.rotation.value = rotation;
            }
        }

        /// <summary>
        /// Stops the walk. The walk to an ability's target goes on unless the stop comes from the
        /// player's input or the bot's action.
        /// </summary>
        public void StopMovement(StopReason reason)
        {
            if (_ability != null && (reason == StopReason.Default || reason == StopReason.Ability)) return;
            StopAll();
        }

        public void Teleport(Point position)
        {
            StopAll();
            SetPosition(position);
            forceUpdate.Send(position);
        }

        /// <summary>
        /// The point the player will be at after the given seconds at its speed and rotation.
        /// </summary>
        public Point GetAheadPoint(float time)
        {
            if (!StillMoving) return localPosition.value;
            return localPosition.value + Point.FromAngle(localRotation.value) * (Speed * time);
        }

        /// <summary>
        /// Keeps the player still for the given seconds.
        /// </summary>
        public IEnumerator StopCoro(float time)
        {
            var level = _player.level;
            StopAll();
            _stopped++;
            yield return level.scheduler.WaitSeconds(time);
            _stopped--;
        }

        private void Update(float delta)
        {
            if (_player == null || _player.Disposed || _player.level.Disposing) return;

            _stillMoving -= delta;

            if (!Drives)
            {
                FollowPosition(delta);
                return;
            }

            var moved = false;
            if (_stopped > 0 || !_player.isActive.value || _player.isRecovering)
            {
                StopAll();
            }
            else
            {
                UpdateAbilityWalk();
                if (followingPath)
                {
                    moved = Walk(delta);
                }
            }

            if (moved)
            {
                _stillMoving = StillMovingTime;
            }
            _player.speedStream.Send(StillMoving ? Speed : 0f);

            if (_player.isServer)
            {
                _player.position.value = localPosition.value;
                _player.rotation.value = localRotation.value;
            }
        }

        /// <summary>
        /// Walks along the path for the tick; true when the player moved.
        /// </summary>
        private bool Walk(float delta)
        {
            var start = localPosition.value;
            var position = start;
            var distanceLeft = Speed * delta;
            while (distanceLeft > 0f && followingPath)
            {
                var offset = _currentTarget.value - position;
                var distance = offset.Length();
                if (distance <= distanceLeft)
                {
                    position = _currentTarget.value;
                    distanceLeft -= distance;
                    NextPoint();
                }
                else
                {
                    position = position + offset.SetLength(distanceLeft);
                    distanceLeft = 0f;
                }
            }

            var movement = position - start;
            if (movementValidator != null && movement.Length() > 0f)
            {
                movement = movementValidator.ValidateMovement(_player, movement, delta, true, ref _controllerRef);
            }
            if (movement.Length() <= 0.0001f) return false;

            localPosition.value = start + movement;
            localRotation.value = (short) Math.Round(movement.Direction());
            return true;
        }

        /// <summary>
        /// Takes the next point of the path as the target; the walk ends after the last.
        /// </summary>
        private void NextPoint()
        {
            if (Path == null || Path.Current == null)
            {
                StopPath();
                return;
            }
            _currentTarget.value = Path.Current.point;
            Path.Current = Path.Current.next;
        }

        /// <summary>
        /// Starts walking the found points of the path (null for a straight walk); an answer for a
        /// path that was replaced since is dropped, and no points stop the walk.
        /// </summary>
        private void Follow(BasePath path, List<Point> points)
        {
            if (path != _requestedPath) return;
            _requestedPath = null;

            var position = localPosition.value;
            BasePath.Node head = null;
            BasePath.Node tail = null;
            foreach (var point in points)
            {
                // The points are copied at once: the pathfinder may reuse its list.
                if (head == null && point.Distance(position) <= ReachDistance) continue;
                var node = new BasePath.Node { point = point };
                if (head == null) head = node;
                else tail.next = node;
                tail = node;
            }

            if (head == null)
            {
                StopPath();
                return;
            }

            Path = path ?? new BasePath(position, tail.point, null);
            _currentTarget.value = head.point;
            Path.Current = head.next;
            followingPath = true;
        }

        /// <summary>
        /// On the walk to an ability's target: triggers the ability once it can be triggered, stops
        /// once the target is within the ability's range, and finds the path again when the use
        /// point moved; the walk ends when the target is no longer valid, the triggered ability
        /// ended, or the use point was reached out of range.
        /// </summary>
        private void UpdateAbilityWalk()
        {
            if (_ability == null) return;

            var status = _ability.GetAbilityTargetStatus(_abilityTarget);
            if (status == null || _abilityTarget.Disposed || !status.IsTargetValid.value)
            {
                StopAll();
                return;
            }

            if (!_abilityTriggered && status.CanTrigger.value)
            {
                _abilityTriggered = true;
                _ability.Trigger(_abilityTarget);
            }
            else if (_abilityTriggered && _player.PlayerAbilities.CurrentAbility.value != _ability)
            {
                StopAll();
                return;
            }

            if (status.IsTargetWithinAvailableRange.value)
            {
                StopPath();
                if (_abilityTriggered) EndAbilityWalk();
                return;
            }

            var usePoint = _ability.useAnchorPoint ? _abilityTarget.GetAnchor(_player) : _abilityTarget.GetPosition();
            if (!followingPath && !_abilityUsePoint.empty && localPosition.value.Distance(usePoint) <= ReachDistance)
            {
                // Standing on the use point and still out of range: it cannot be used from here.
                StopAll();
                return;
            }
            if (!followingPath || _abilityUsePoint.empty || _abilityUsePoint.Distance(usePoint) > AbilityRepathDistance)
            {
                _abilityUsePoint = usePoint;
                StopPath();
                SetFinalTarget(usePoint);
            }
        }

        private void EndAbilityWalk()
        {
            _ability = null;
            _abilityTarget = null;
            _abilityUsePoint = Point.Empty;
            _abilityTriggered = false;
        }

        private void StopPath()
        {
            followingPath = false;
            Path = null;
            _requestedPath = null;
            _currentTarget.value = Point.Empty;
        }

        private void StopAll()
        {
            EndAbilityWalk();
            StopPath();
        }

        /// <summary>
        /// Shows a player that another side walks where it is: a short way is walked at a pace that
        /// catches up, a long one is jumped.
        /// </summary>
        private void FollowPosition(float delta)
        {
            var target = _player.position.value;
            var offset = target - localPosition.value;
            var distance = offset.Length();
            localRotation.value = _player.rotation.value;
            if (distance <= 0f)
            {
                _player.speedStream.Send(StillMoving ? Speed : 0f);
                return;
            }

            _stillMoving = StillMovingTime;
            if (_player.isServer || distance > SnapDistance)
            {
                SetPosition(target);
                if (!_player.isServer) forceUpdate.Send(target);
                return;
            }

            var movement = offset.SetLength(Math.Min(distance, Math.Max(Speed, distance / StillMovingTime) * delta));
            if (movementValidator != null)
            {
                movement = movementValidator.ValidateMovement(_player, movement, delta, true, ref _controllerRef);
            }
            localPosition.value = localPosition.value + movement;
            _player.speedStream.Send(Speed);
        }

        private void SetPosition(Point position)
        {
            localPosition.value = position;
            if (_player.isServer)
            {
                _player.position.value = position;
            }
        }

        /// <summary>
        /// On a client, another player is known while nothing opaque stands between it and the
        /// local player; the local player, and every player on the server, is always known.
        /// </summary>
        private ICell<bool> CreateKnowPosition()
        {
            var level = _player.level;
            if (_player.isServer || _player.isLocal || level.LevelVisibility == null) return StaticCell<bool>.Intern(true);
            var me = level.players.Find(player => player.isLocal);
            if (me == null) return StaticCell<bool>.Intern(true);
            return level.LevelVisibility.GetVisibilityCell(me, _player)
                .Map(block => (block & (VisibilityBlock.opaque | VisibilityBlock.wall)) == VisibilityBlock.None);
        }

        public void Dispose()
        {
            StopAll();
            _connections.DisposeSafe(ref _connections);
            foreach (IDisposable line in OtherPlayersPosLines)
            {
                line.Dispose();
            }
            OtherPlayersPosLines.Clear();
            _player = null;
        }
    }
}
