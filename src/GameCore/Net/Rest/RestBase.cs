using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Net.Rest
{
    /// <summary>
    /// The REST transport under RestClient. Calls are built with ApiCall; each send makes a process
    /// (from the factory) that runs as a routine of the carrier's scheduler. Sequenced processes wait in
    /// one queue and go out one at a time, in the order they were sent; a process that fails to reach
    /// the server holds the queue until the subclass restarts or aborts it (OnSeqProcError).
    /// </summary>
    [Serializable]
    public abstract partial class RestBase
    {
        /// <summary>
        /// The content type of every body this transport sends: a serialized RequestContainer.
        /// </summary>
        public const string ContentType = "application/x-protobuf";

        /// <summary>
        /// The base of every call's URL, without a trailing slash (the call paths begin with one).
        /// A setting of the scene that holds the carrier; there is no default address.
        /// </summary>
        public string apiUrl;

        [NonSerialized]
        protected RoutineScheduler _scheduler;

        [NonSerialized]
        private readonly List<ApiCall.BaseApiCallProcess> _sequence = new List<ApiCall.BaseApiCallProcess>();

        protected abstract IApiCallProcessFactory _factory { get; }

        protected abstract Environment environment { get; }

        protected abstract int protocolVersion { get; }

        protected abstract string authToken { get; set; }

        protected abstract string regToken { get; set; }

        protected abstract long configVersion { get; set; }

        /// <summary>
        /// The PlayerPrefs keys of the tokens. They name the environment, so tokens that one backend
        /// gave are never sent to another.
        /// </summary>
        protected string authTokenKey
        {
            get { return "auth-token-" + environment; }
        }

        protected string regTokenKey
        {
            get { return "reg-token-" + environment; }
        }

        protected void Init()
        {
            Debug.Log($"Rest: {environment}, protocol {protocolVersion}, api url '{apiUrl}'");
        }

        protected virtual void BeforeSendApiCall(ApiCall.BaseApiCallProcess process)
        {
        }

        protected virtual void OnSeqProcStart(IApiCallProcess proc, StartProcTypes startProcType)
        {
        }

        protected virtual void OnSeqProcDone(IApiCallProcess proc)
        {
        }

        /// <summary>
        /// A sequenced process got no response after all its attempts. The queue waits until restart
        /// (the same process again) or abort (it is disposed and the next one goes) is called.
        /// </summary>
        protected virtual void OnSeqProcError(IApiCallProcess proc, Action restart, Action abort)
        {
        }

        private void Send(ApiCall.BaseApiCallProcess process)
        {
            if (!process.Sequenced)
            {
                Launch(process, StartProcTypes.Start);
                return;
            }
            _sequence.Add(process);
            if (_sequence.Count == 1)
                Launch(process, StartProcTypes.Start);
        }

        private void Launch(ApiCall.BaseApiCallProcess process, StartProcTypes startProcType)
        {
            process.Running = true;
            BeforeSendApiCall(process);
            if (process.Sequenced)
                OnSeqProcStart(process, startProcType);
            _scheduler.StartCoroutine(Run(process));
        }

        private IEnumerator Run(ApiCall.BaseApiCallProcess process)
        {
            yield return process.Process();
            process.Running = false;

            if (process.Completed)
            {
                if (process.Sequenced)
                    OnSeqProcDone(process);
                Leave(process);
            }
            else if (process.Disposed.value)
                Leave(process);
            else if (process.Sequenced)
                OnSeqProcError(process, () => Launch(process, StartProcTypes.Restart), process.Dispose);
            else
                process.Dispose();
        }

        /// <summary>
        /// Takes a finished or disposed process out of the queue; if it was the one running, the next
        /// one starts.
        /// </summary>
        private void Leave(ApiCall.BaseApiCallProcess process)
        {
            if (process.Running)
                return;
            int index = _sequence.IndexOf(process);
            if (index < 0)
                return;
            _sequence.RemoveAt(index);
            if (index == 0 && _sequence.Count > 0)
                Launch(_sequence[0], StartProcTypes.Start);
        }
    }
}
