/*
 * Handles Google Play Games sign-in for the game through static methods. Init sets up and
 * activates the platform, requesting an ID token, before the other calls are used. Awake stores
 * the scene instance so that Authenticate can run its interactive sign-in as a coroutine on it,
 * giving up after about ten seconds. SilentAuthenticate instead asks the platform for a silent
 * sign-in and keeps isAuthenticateProcess raised while that request is pending.
 */
using System;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GameCore.Common
{
    public class SocialPlatformsController : MonoBehaviour
    {
        public static SocialPlatformsController Instance;
        public static bool isAuthenticateProcess;

        private void Awake()
        {
            Instance = this;
        }
        
        public static void Init()
        {
            var config = new PlayGamesClientConfiguration.Builder().RequestIdToken().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
        }

        public static bool IsAuthenticated()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }
        
        public static void Authenticate(Action success_action, Action fail_action)
        {
            // A user who is already signed in gets success_action at once, with no coroutine
            // started.
            if (IsAuthenticated())
            {
                success_action();
                return;
            }
            
            // Without a live instance there is nothing to run the coroutine on, so neither
            // callback is called.
            if (Instance == null)
                return;

            Instance.StartCoroutine(Instance.Auth_Process(success_action, fail_action));
        }

        private IEnumerator Auth_Process(Action success_action, Action fail_action)
        {
            bool request_complete = false;
            bool is_success = false;
            // The timeout is in seconds and shrinks by each frame's deltaTime. At 60 fps it runs
            // out after about 600 frames if the callback never arrives.
            float timeout = 10;
            
            Social.localUser.Authenticate((success) =>
            {
                is_success = success;
                request_complete = true;
            });

            // Polls once per frame until the Social callback sets request_complete. If the timeout
            // is reached first, fail_action runs and the coroutine ends, so a success that arrives
            // later calls neither action.
            while (!request_complete)
            {
                if (timeout <= 0)
                {
                    if (fail_action != null)
                        fail_action();
                    yield break;
                }
                timeout -= Time.deltaTime;
                yield return 0;
            }
            
            if (is_success)
            {
                if (success_action != null)
                    success_action();
            }
            else
            {
                if (fail_action != null)
                    fail_action();
            }
        }

        public static void SilentAuthenticate(Action success_action, Action fail_action)
        {
            if (IsAuthenticated())
            {
                success_action();
                return;
            }

            // Raised before the request and cleared in the callback after the chosen action has
            // run, so other code can tell a silent sign-in is still pending; the true argument
            // requests silent mode.
            isAuthenticateProcess = true;
            
            PlayGamesPlatform.Instance.Authenticate((success) =>
            {
                if (success)
                    success_action();
                else
                    fail_action();
                
                isAuthenticateProcess = false;
            }, true);
        }
        
        public static void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        public static string Name
        {
            get { return "Google Play Games"; }
        }

        public static string Username
        {
            get { return PlayGamesPlatform.Instance.GetUserDisplayName(); }
        }
    }
}
