/*
 * Hosts a RestClient and a RoutineScheduler on a scene object. Update advances the scheduler by
 * each frame's delta time, so scheduled routines only progress while this component updates. The
 * context-menu commands delete the auth token, the registration token or both through the client,
 * then print the tokens.
 */
using System;
using GameCore.Common;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Net.Rest
{
    public class RestClientCarrier : MonoBehaviour {

        public RestClient RestClient;
        /// <summary>
        /// Excluded from Unity serialization; the field initializer supplies the scheduler.
        /// </summary>
        [NonSerialized] public RoutineScheduler Scheduler = new RoutineScheduler();

        void Update()
        {
            Scheduler.Update(Time.deltaTime);
        }

        [ContextMenu("Delete all Tokens and Profile")]
        void DeleteTokensAndProfile()
        {
            RestClient.DeleteAuthToken();
            RestClient.DeleteRegToken();
            Debug.Log("Deleted all Tokens and Profile");
            ShowToken();
        }

        [ContextMenu("Delete AuthToken and Profile")]
        void DeleteAuthTokenAndProfile()
        {
            RestClient.DeleteAuthToken();
            Debug.Log("Deleted AuthToken and Profile");
            ShowToken();
        }

        [ContextMenu("Delete RegToken")]
        void DeleteRegTokenAndProfile()
        {
            RestClient.DeleteRegToken();
            Debug.Log("Deleted RegToken");
            ShowToken();
        }

        [ContextMenu("Show Token")]
        void ShowToken()
        {
            RestClient.ShowTokens();
        }
    }
}
