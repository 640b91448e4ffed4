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
            get { return false; }
        }

        /// <summary>
        /// An action with nothing of its own to do is finished at once.
        /// </summary>
        public virtual bool finished
        {
            get { return true; }
        }

        public virtual void Init(PlayerAI player)
        {
            controller = player;
        }

        /// <summary>
        /// Whether the action can run now; an action with no condition always can.
        /// </summary>
        public virtual bool Check()
        {
            return true;
        }

        /// <summary>
        /// Readies the action when PlayerAI picks it.
        /// </summary>
        public void Prepare()
        {
            PrepareInner();
        }

        protected virtual void PrepareInner()
        {
        }

        public virtual void Process()
        {
        }

        /// <summary>
        /// Uses the bot's first item of type T that can be used now; false when there is none.
        /// </summary>
        protected bool UseItem<T>() where T : BaseItem
        {
            var items = player.PlayerItems;
            if (items == null) return false;
            foreach (var slot in items.slots)
            {
                var item = slot.value as T;
                if (item == null || item.GetCooldown.value > 0f) continue;
                items.TriggerItem(item);
                return true;
            }
            return false;
        }
    }
}
