using System;
using GameCore.Common.Game.Items;
using GameCore.Data;

namespace GameCore.Common.Game.AI
{
    /// <summary>
    /// One action of a bot (built by name from the AI config): PlayerAI picks an action whose Check
    /// passes, prepares it and runs Process each tick until it is finished.
    /// </summary>
    public abstract class AIBaseAction
    {
        protected PlayerAI controller;

        protected PlayerObject player
        {
            get { return controller.Player; }
        }

        public virtual string DebugName
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Whether PlayerAI's check for a bot standing idle skips this action.
        /// </summary>
        public virtual bool IgnoreIdleCheck
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool finished
        {
            get { throw new NotImplementedException(); }
        }

        public virtual void Init(PlayerAI player)
        {
            controller = player;
        }

        public virtual bool Check()
        {
            throw new NotImplementedException();
        }

        protected virtual void PrepareInner()
        {
            throw new NotImplementedException();
        }

        public virtual void Process()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the bot's first item of type T that can be used now; false when there is none.
        /// </summary>
        protected bool UseItem<T>() where T : BaseItem
        {
            throw new NotImplementedException();
        }
    }
}
