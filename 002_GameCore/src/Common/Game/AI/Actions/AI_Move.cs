using System;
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
        protected GameInstance currentTarget;
        protected float repathTime;

        protected bool isMoving
        {
            get { throw new NotImplementedException(); }
        }

        protected abstract GameInstance GetTarget();

        protected virtual bool CheckTarget(GameInstance target)
        {
            throw new NotImplementedException();
        }

        protected virtual void FindPath()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whether the bot sees the instance (no wall between them, within its vision).
        /// </summary>
        protected bool IsSeen(GameInstance target)
        {
            throw new NotImplementedException();
        }

        protected GameInstance GetNearestSurvivorTarget()
        {
            throw new NotImplementedException();
        }

        protected GameInstance GetRandomSurvivorTarget()
        {
            throw new NotImplementedException();
        }

        public override bool finished
        {
            get { throw new NotImplementedException(); }
        }

        public override bool Check()
        {
            throw new NotImplementedException();
        }

        public override void Process()
        {
            throw new NotImplementedException();
        }
    }
}
