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
    /// </summary>
    public class PlayerMovement : IDisposable
    {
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

        public PlayerMovement(PlayerObject player)
        {
            throw new NotImplementedException();
        }

        public ICell<Point> CurrentTarget
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Whether the local player knows where this player is (it is seen or heard).
        /// </summary>
        public ICell<bool> KnowPosition
        {
            get { throw new NotImplementedException(); }
        }

        public bool StillMoving
        {
            get { throw new NotImplementedException(); }
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Walks to the point; false when it cannot be walked to.
        /// </summary>
        public bool Input(Point target)
        {
            throw new NotImplementedException();
        }

        public void Input(BasePath path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Walks to the target to use the ability on it.
        /// </summary>
        public void Input(BaseAbility ability, GameInstance target)
        {
            throw new NotImplementedException();
        }

        public void SetFinalTarget(Point target)
        {
            throw new NotImplementedException();
        }

        public void SetRotation(short rotation)
        {
            throw new NotImplementedException();
        }

        public void StopMovement(StopReason reason)
        {
            throw new NotImplementedException();
        }

        public void Teleport(Point position)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The point the player will be at after the given seconds at its speed and rotation.
        /// </summary>
        public Point GetAheadPoint(float time)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Keeps the player still for the given seconds.
        /// </summary>
        public IEnumerator StopCoro(float time)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
