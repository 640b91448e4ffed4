using System;
using System.Collections.Generic;

namespace GameCore.UI.Common
{
    /// <summary>
    /// Queue of actions that open pop-ups one after another: each closed pop-up calls the next
    /// action. While locked (from the lobby until the rewards close) actions wait in the queue.
    /// </summary>
    public class ActionQueueController
    {
        private static ActionQueueController _inst;

        private readonly Queue<Action> _actions = new Queue<Action>();
        private bool _locked;

        public static ActionQueueController Inst
        {
            get { return _inst ?? (_inst = new ActionQueueController()); }
        }

        /// <summary>
        /// Runs the action at once when the queue is unlocked and empty, else queues it.
        /// </summary>
        public void AddAction(Action action)
        {
            _actions.Enqueue(action);
            if (!_locked && _actions.Count == 1)
                CallAction();
        }

        /// <summary>
        /// Runs the next queued action, unless the queue is locked or empty.
        /// </summary>
        public void CallAction()
        {
            if (_locked || _actions.Count == 0)
                return;
            _actions.Dequeue()();
        }

        public void Lock()
        {
            _locked = true;
        }

        public void Unlock()
        {
            _locked = false;
            CallAction();
        }
    }
}
