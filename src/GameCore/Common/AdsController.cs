/*
 * Plays rewarded ads through Unity Advertisements and reports the outcome to the caller. Show
 * opens a standby screen, mutes audio and shows the placement. One frame after the result arrives,
 * it unmutes and passes the result through HandleShowResult to the caller's finish, skip or fail
 * action. A failure with no fail action of its own is retried by calling Show again with a built
 * retry action, up to a static attempt limit, after which an error dialog appears. The Cell
 * closeStandbyScreen is what Show hands to the standby screen, and setting it true closes that
 * screen. A separate coroutine plays a local VideoPlayer clip and then swaps it for another
 * object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Video;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using solmeTia.Base;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using Assets.Scripts.GameCore.Statistics;
using Ad = System.Action;
using GameCore.UI.Common;

namespace GameCore.Common
{
    public class AdsController : MonoBehaviour, IUIRootNode
    {
        public enum AdsResult
        {
            Finished,
            Skipped,
            Failed
        }

        /// <summary>
        /// Cached instance, set in Start or found lazily by inst; every static method reaches the
        /// scene through it.
        /// </summary>
        private static AdsController _inst;

        [SerializeField]
        public VideoPlayer videoPlayer;
        public GameObject cardHeroesAd;

        /// <summary>
        /// Handed to the standby popup in Show: false keeps the screen up, true closes it.
        /// </summary>
        Cell<bool> closeStandbyScreen = new Cell<bool>();
        
        /// <summary>
        /// Trace: the first Show makes the count 1, and each automatic retry adds one, so the fifth
        /// failure finds 5 &lt; 5 false and gives up with the error dialog.
        /// </summary>
        const int maxCountPlaybackAttempts = 5;

        /// <summary>
        /// Static, so it is shared by every placement. It resets on finish, on skip, after giving
        /// up, or when a caller's own fail action runs.
        /// </summary>
        static int currentCountAttempt = 0;

        static Ad rememberFinish;
        /// <summary>
        /// Holds the latest retry action built by Show; HandleShowResult compares against it to
        /// tell an automatic retry from a caller-supplied fail action.
        /// </summary>
        static Ad rememberFail;

        public static AdsController inst
        {
            get { return _inst ?? (_inst = FindObjectOfType<AdsController>()); }
        }
        
        public static void Show(AdsPlacement placement, int placementAB = 0, Ad finish_action = null, Ad skip_action = null, Ad fail_action = null)
        {
            Statistic.Send(string.Format("af_ads_start_{0}", placement.ToString("G")), null);
            // With ads disabled the finish action runs at once, without a standby screen, muting
            // or any change to the attempt count.
            if (!ActionManager.Instance.ADSEnabled)
            {
                finish_action?.Invoke();
                return;
            }

            // Counted before the show, so it includes the attempt that is about to be made.
            currentCountAttempt++;

            inst.closeStandbyScreen.value = false;
            PopupManager.Instance.InitializeStandbyScreen(PopupType.Standby, inst.closeStandbyScreen, null, PriorityOfPopupDialog.StandbyScreen);
            AudioManager.Mute(true);
            var options = new ShowOptions
			{
                gamerSid = string.Empty + Profile.Inst.value.UserId.value,
                resultCallback = result => 
                {
                    AdsResult converted_res;
                    switch (result)
                    {
                        case ShowResult.Finished:
                            currentCountAttempt = 0;
                            converted_res = AdsResult.Finished;
                        break;
                    
                        case ShowResult.Skipped:
                            currentCountAttempt = 0;
                            converted_res = AdsResult.Skipped;
                        break;

                        case ShowResult.Failed:
                            converted_res = AdsResult.Failed;
                            
                            // The lambda captures the fail_action variable, which by then refers
                            // to the lambda itself, so every retry passes the same action along
                            // instead of building a new one.
                            if (fail_action == null)
                            {
                                fail_action = rememberFail = () =>
                                {
                                    Show(placement, placementAB, finish_action, skip_action, fail_action);
                                };
                            }
                        break;

                        default:
                            converted_res = AdsResult.Failed;
                        break;
                    }
                    // The result is handled one frame later on the instance's coroutine, and audio
                    // is unmuted there, not in this callback.
                    inst.StartCoroutine(inst.InvokeAdsResult(result, () => { HandleShowResult(placement, converted_res, finish_action, skip_action, fail_action); }));
                }
            };

            try
            {
                // The placement id is the enum name in lower case plus the AB number when it is
                // above zero, so placementAB 2 appends "2" and 0 appends nothing.
                Advertisement.Show(placement.ToString("G").ToLower() + (placementAB > 0 ? string.Empty + placementAB : string.Empty), options);
            }
            catch
            {
                // If Show throws, audio is unmuted and the failure is handled at once, without the
                // one-frame delay.
                AudioManager.Mute(false);
                if (fail_action == null)
                {
                    fail_action = rememberFail = () =>
                    {
                        Show(placement, placementAB, finish_action, skip_action, fail_action);
                    };
                }
                HandleShowResult(placement, AdsResult.Failed, finish_action, skip_action, fail_action);
            }
        }

        IEnumerator InvokeAdsResult(ShowResult result, Ad callback)
        {
            // Waits one frame, then unmutes and runs the deferred handling.
            yield return null;
            AudioManager.Mute(false);
            callback();
        }

        static void HandleShowResult(AdsPlacement placement, AdsResult result, Ad finish_action, Ad skip_action, Ad fail_action)
        {
            if (result == AdsResult.Finished) 
            {
                inst.closeStandbyScreen.value = true;
                Log.Write(" === AdsController === : Video completed - Offer a reward to the player");
                Statistic.Send(string.Format("af_ads_success_{0}", placement.ToString("G")), null);
                Statistic.Send("af_ads_success", null);
                finish_action?.Invoke();
            }

            else if (result == AdsResult.Skipped) 
            {
                inst.closeStandbyScreen.value = true;
                Log.Write(" === AdsController === : Video was skipped - Do NOT reward the player");
                skip_action?.Invoke();
            }

            else if (result == AdsResult.Failed) {
                Log.Write(" === AdsController === : Video failed to show");
                // The standby screen stays open across retries and closes only on success, skip,
                // giving up, or a caller's own fail action, which takes the failure over.
                if (fail_action != null)
                {
                    if (currentCountAttempt < maxCountPlaybackAttempts)
                    {
                        // A caller's own fail action takes over the failure, so the counter resets
                        // and the standby screen closes before that action runs once.
                        if (fail_action != rememberFail)
                        {
                            currentCountAttempt = 0;
                            inst.closeStandbyScreen.value = true;
                        }
                        fail_action();
                    }
                    else
                    {
                        currentCountAttempt = 0;
                        inst.closeStandbyScreen.value = true;
                        PopupManager.Instance.InitializeErrorDialog(PopupType.ErrorOfAds, null, null, null, PriorityOfPopupDialog.ErrorDialog);   
                    }
                }
            }
        }

        void Start()
        {
            // Sets the instance before inst is read, so the lookup in inst is not needed here; the
            // standby flag starts true.
            _inst = this;
            inst.closeStandbyScreen.value = true;
            videoPlayer.gameObject.SetActive(false);
            cardHeroesAd.SetActive(false);
        }

        // ADS VIDEOPLAYER
        public void PlayVideo()
        {
            StartCoroutine(VideoPlayingProcess());
        }

        IEnumerator VideoPlayingProcess()
        {
            inst.closeStandbyScreen.value = true;
            videoPlayer.gameObject.SetActive(true);

            // Keeps waiting while the clip is still preparing or playing, so the loop ends only
            // once it is prepared and has stopped.
            while (!videoPlayer.isPrepared || videoPlayer.isPlaying)
            {
                yield return 0;
            }

            videoPlayer.gameObject.SetActive(false);
            cardHeroesAd.SetActive(true);
            
        }
    }
}
