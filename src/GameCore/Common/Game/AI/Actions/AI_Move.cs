using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions
{
    /// <summary>
    /// An action that walks the bot to a target (GetTarget, kept while CheckTarget passes), finding
    /// the path again every repathTime seconds; finished when there is no target or it is reached.
    /// </summary>
    public abstract class AI_Move : AIBaseAction
    {
        /// <summary>
        /// The repath interval unless the action sets its own after Init.
        /// </summary>
        public const float DefaultRepathTime = 1f;

        protected GameInstance currentTarget;
        protected float repathTime;

        private float _repathTimer;
        private Point _pathTargetPosition = Point.Empty;

        /// <summary>
        /// Whether the bot walks a path now.
        /// </summary>
        protected bool isMoving
        {
            get { return player.PlayerMovement.followingPath; }
        }

        protected abstract GameInstance GetTarget();

        public override void Init(PlayerAI player)
        {
            base.Init(player);
            repathTime = DefaultRepathTime;
        }

        protected virtual bool CheckTarget(GameInstance target)
        {
            return target != null && !target.Disposed;
        }

        /// <summary>
        /// Walks to the target's position along the pathfinder's path.
        /// </summary>
        protected virtual void FindPath()
        {
            if (currentTarget == null) return;
            player.PlayerMovement.Input(currentTarget.GetPosition());
        }

        /// <summary>
        /// Whether the bot sees the instance (no wall between them, within its vision).
        /// </summary>
        protected bool IsSeen(GameInstance target)
        {
            if (target == null) return false;
            var vision = player.data.visionDistance;
            if (player.Distance(target) > vision) return false;
            var visibility = player.level.LevelVisibility;
            if (visibility == null) return true;
            return (visibility.GetVisibility(player, target, vision, false) & (VisibilityBlock.opaque | VisibilityBlock.wall)) == VisibilityBlock.None;
        }

        protected GameInstance GetNearestSurvivorTarget()
        {
            GameInstance nearest = null;
            var nearestDistance = float.MaxValue;
            foreach (var survivor in SurvivorTargets())
            {
                var distance = player.Distance(survivor);
                if (distance >= nearestDistance) continue;
                nearest = survivor;
                nearestDistance = distance;
            }
            return nearest;
        }

        protected GameInstance GetRandomSurvivorTarget()
        {
            var targets = SurvivorTargets();
            if (targets.Count == 0) return null;
            return targets[player.level.random.GetRandomFromRange(targets.Count)];
        }

        private List<GameInstance> SurvivorTargets()
        {
            var targets = new List<GameInstance>();
            foreach (var survivor in player.level.survivors)
            {
                if (survivor != player && CheckTarget(survivor)) targets.Add(survivor);
            }
            return targets;
        }

        public override bool finished
        {
            get { return currentTarget == null || !CheckTarget(currentTarget) || !isMoving; }
        }

        public override bool Check()
        {
            return GetTarget() != null;
        }

        protected override void PrepareInner()
        {
            currentTarget = GetTarget();
            Repath();
        }

        /// <summary>
        /// Drops a target that no longer passes; every repathTime finds the path again when the
        /// target moved or the bot stands.
        /// </summary>
        public override void Process()
        {
            if (currentTarget != null && !CheckTarget(currentTarget)) currentTarget = null;

            _repathTimer -= player.level.timer.deltaTime;
            if (_repathTimer > 0f) return;
            if (currentTarget != null && isMoving && currentTarget.GetPosition() == _pathTargetPosition)
            {
                _repathTimer = repathTime;
                return;
            }
            Repath();
        }

        private void Repath()
        {
            _repathTimer = repathTime;
            _pathTargetPosition = currentTarget != null ? currentTarget.GetPosition() : Point.Empty;
            FindPath();
        }
    }
}
