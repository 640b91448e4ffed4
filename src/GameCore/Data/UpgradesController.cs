/*
 * Sends upgrade server requests (start, complete, speed-up, ad speed-up and force-complete)
 * through one queue, so that only the queue head is sent at a time. The public entry points and
 * the ready bindings set up by Init all pass through AddPendingUpgrade. The head stays queued
 * until the CallUpgrades callback dequeues it and sends the next entry. One response code
 * schedules a repeat of the answered request after one second, timed by a stopwatch that Update
 * polls. Update also raises UpgradesUpdated on the frame after a code-0 response.
 */
using System.Collections.Generic;
using System.Diagnostics;
using GameCore.Net.Rest;

namespace GameCore.Data
{
    public class UpgradesController : UnityEngine.MonoBehaviour // пока монобех
    {
        static UpgradesController _inst;

        /// <summary>
        /// Found in the scene on first access, then cached in _inst.
        /// </summary>
        public static UpgradesController Inst
        {
            get { return _inst ?? (_inst = FindObjectOfType<UpgradesController>()); }
        }

        public EmptyStream UpgradesUpdated = new EmptyStream();
        /// <summary>
        /// Set by the response callback and consumed in Update, so UpgradesUpdated is sent from the
        /// frame update rather than from inside the callback.
        /// </summary>
        bool _updateNotifications;
        /// <summary>
        /// The head entry is the request being sent or awaited, and it is removed only when its
        /// response arrives.
        /// </summary>
        Queue<PendingUpgrade> _pendingUpgrades = new Queue<PendingUpgrade>();
        Stopwatch _watch = new Stopwatch();
        /// <summary>
        /// One-shot delayed retry; while it is non-null, responses do not advance the queue.
        /// </summary>
        System.Action _timedAction;
        /// <summary>
        /// True from sending the head until its response arrives, so the delayed retry does not
        /// send a second request while one is still awaiting its callback.
        /// </summary>
        bool _requestInFlight;

        bool _inited;

        public void Init()
        {
            // Repeated calls return here, so each group's IsReady is bound only once.
            if (_inited)
                return;

            BindToComplete(Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup));
            BindToComplete(Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.CharacterUpgradeGroup));

            _inited = true;
        }

        private void BindToComplete(IUpgrade upgrade)
        {
            // Whenever a workshop or character upgrade turns ready, a finish request is queued.
            upgrade.IsReady.Bind(val =>
            {
                if (val)
                    Complete((UpgradeType)upgrade.Type.value, upgrade.Data.value);
            });
        }

        /// <summary>
        /// With process false the entry is only queued; the delayed retry uses this and starts
        /// processing itself.
        /// </summary>
        void AddPendingUpgrade(UpgradeOperation operation, UpgradeType type, int data, bool process = true)
        {
            _pendingUpgrades.Enqueue(new PendingUpgrade()
            {
                operation = operation,
                type = type,
                data = data
            });

            if (!process)
                return;

            // More than one entry means an earlier head is still awaiting a response or a retry,
            // and the callback will reach this entry later.
            if (_pendingUpgrades.Count > 1)
                return; // Уже обрабатывается
            ProcessPendingUpgrades();
        }

        void ProcessPendingUpgrades()
        {
            if (_pendingUpgrades.Count == 0)
                return;

            // Peek rather than Dequeue, because OnUpgradesError dequeues this entry when its
            // response arrives.
            var peek = _pendingUpgrades.Peek();
            _requestInFlight = true;
            RestClient.Inst.CallUpgrades(peek.operation, peek.type, peek.data, OnUpgradesError);
        }

        public void StartUpgrade(IUpgrade upgrade)
        {
            StartUpgrade((UpgradeType)upgrade.Type.value, upgrade.Data.value);
        }

        public void StartUpgrade(UpgradeType type, int data)
        {
            AddPendingUpgrade(UpgradeOperation.Start, type, data, true);
        }

        public void Complete(IUpgrade upgrade, bool process = true)
        {
            Complete((UpgradeType)upgrade.Type.value, upgrade.Data.value, process);
        }

        public void Complete(UpgradeType type, int data, bool process = true)
        {
            AddPendingUpgrade(UpgradeOperation.Complete, type, data, process);
        }

        public void SpeedUp(IUpgrade upgrade)
        {
            SpeedUp((UpgradeType)upgrade.Type.value, upgrade.Data.value);
        }

        public void SpeedUp(UpgradeType type, int data)
        {
            AddPendingUpgrade(UpgradeOperation.SpeedUp, type, data, true);
        }

        public void SpeedUpAds(IUpgrade upgrade)
        {
            SpeedUpAds((UpgradeType)upgrade.Type.value, upgrade.Data.value);
        }

        public void SpeedUpAds(UpgradeType type, int data)
        {
            AddPendingUpgrade(UpgradeOperation.SpeedUpAds, type, data, true);
        }

        public void ForceComplete(IUpgrade upgrade)
        {
            ForceComplete((UpgradeType) upgrade.Type.value, upgrade.Data.value);
        }

        public void ForceComplete(UpgradeType type, int data)
        {
            AddPendingUpgrade(UpgradeOperation.ForceComplete, type, data, true);
        }

        void OnUpgradesError(int code, string message)
        {
            // Every response, whatever its code, consumes the queue head, which is the request it
            // answers.
            PendingUpgrade currentUpgrade = _pendingUpgrades.Dequeue();
            _requestInFlight = false;

            UnityEngine.Debug.Log($"OnUpgradesError code: {code} message: {message}");

            switch (code)
            {
                case 0:
                    _updateNotifications = true;
                    break;
                // For these codes the user info is requested again, and the queue still advances
                // below.
                case 780:
                case 781:
                case 782:
                case 783:
                case 785:
                    RestClient.Inst.CallUserInfo();
                    break;
                // The answered request is re-added at the tail as a Complete with the same type
                // and data, whatever its first operation was, and it runs one second later.
                case 784:
                    _timedAction = () =>
                    {
                        Complete(currentUpgrade.type, currentUpgrade.data, false);
                        if (!_requestInFlight)
                            ProcessPendingUpgrades();
                    };
                    _watch.Start();
                    break;
            }

            // While a retry is pending the queue is not advanced; the retry restarts processing
            // if no request is awaiting its callback.
            if (_timedAction != null)
                return;

            ProcessPendingUpgrades();
        }

        void Update()
        {
            if (_updateNotifications)
            {
                _updateNotifications = false;
                UpgradesUpdated.Send();
            }

            if (_timedAction == null)
                return;

            // The retry fires once at least 1000 ms have passed since the stopwatch started.
            if (_watch.ElapsedMilliseconds < 1000)
                return;

            _watch.Stop();
            _watch.Reset();
            // The field is cleared before the call, so the action runs once and later responses
            // advance the queue again.
            var act = _timedAction;
            _timedAction = null;
            act();
        }

        void OnDestroy()
        {
            if (_watch != null)
                _watch.Stop();
        }
    }
}
