/*
 * Fetches a referral string from a static Java method through Unity's Android bridge and caches it
 * in static fields. The fetch happens at most once per process. GetRefferalString triggers that
 * one-time fetch, logs a query-style string built from googleId and refferal, and returns only
 * refferal.
 */
using System;

using System.Diagnostics.CodeAnalysis;

using UnityEngine;

namespace GameCore.Common
{
    public class AdTrackersManager : MonoBehaviour
    {
        private static string googleId = string.Empty;
        private static string refferal = string.Empty;
        /// <summary>
        /// Guards UpdateGoogleId so the Java calls run on the first request only.
        /// </summary>
        private static bool isGoogleIdUpdated;

        private static void UpdateGoogleId()
        {         
            UnityEngine.Debug.Log("============================= Update Google Id Start");
            if (isGoogleIdUpdated)
                return;
            // Set before the bridge calls, so a failed first attempt is not retried and refferal
            // keeps whatever value it had, initially empty.
            isGoogleIdUpdated = true;
            try
            {
                var objUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                var objActivity = objUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                var call = new AndroidJavaClass("com.mycomp.tetatet.OurReceiver");
                refferal = call.CallStatic<string>("ReturnString");
                Debug.Log(call.CallStatic<string>("ReturnString"));
                UnityEngine.Debug.Log("============================= UpdateGoogleIdFinished");
            }
            catch (Exception exception)
            {
              Debug.Log("============================= Update googleId Exception: " + exception.Message);
              UnityEngine.Debug.Log("============================= Update googleId Exception: " + exception.Message);
            }
        }
        /// <summary>
        /// Every call after the first reuses the cached value, because UpdateGoogleId returns early
        /// once its flag is set.
        /// </summary>
        public static string GetRefferalString()
        {
            UpdateGoogleId();
            Debug.Log("============================= REFFERAL: " + "?google_id=" + googleId + "&ref=" + refferal);
            UnityEngine.Debug.Log("============================= REFFERAL: " + "?google_id=" + googleId + "&ref=" + refferal);
            return refferal;
        }
    }
}
