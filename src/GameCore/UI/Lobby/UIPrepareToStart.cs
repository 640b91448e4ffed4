/*
 * Countdown overlay shown before a match starts. InitScreen runs the callback at once when the
 * level's start timer is zero or less. Otherwise it stores the callback, sets the role slogan and
 * starts the timer and fades. Each frame, Update refreshes the label and lowers timerToStart. When
 * the whole seconds drop, the label pulses, a heartbeat plays and the number changes 0.2 s later.
 * When the time runs out, the callback fires once and the centre fade hides the panel.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.UI.Common;
using Galvaro.Tools;
using I2.Loc;
using UnityEngine;

namespace GameCore.UI.Lobby
{
    /// <summary>
    /// ui таймер до старта игры
    /// </summary>
    public class UIPrepareToStart : MonoBehaviour, IUIRootNode
    {
        public TweenAlpha bgTween;
        public TweenAlpha centerTween;

        public GameObject panelPrepare;
        public UILabel labelPrepare;

        public GameObject objTimerAnchor;
        public UILabel labelTimer;
        /// <summary>
        /// Cleared after it is invoked, so it fires at most once per countdown.
        /// </summary>
        private System.Action _callback;

        #region private

        private const float timerStartValue = 5f;

        /// <summary>
        /// Seconds remaining; it starts at 0, so isGameStart is true before any countdown begins.
        /// </summary>
        private float timerToStart;
        /// <summary>
        /// Whole-second value currently shown; a drop below it triggers the pulse.
        /// </summary>
        private int currentTimerLabel;

        #endregion

        #region public

        public static UIPrepareToStart instance
        {
            get { return StateMachine.PanelPool.Get<UIPrepareToStart>(); }
        }

        public bool isGameStart
        {
            get { return timerToStart <= 0; }
        }

        public void InitScreen(bool isPlayerManiak, System.Action callback)
        {
            if (LevelController.me.startTimer.value <= 0)
            {
                callback();
                return;
            }

            _callback = callback;
            // Reset to 0 so that the first Update sets the label right away through
            // UpdateStartTimerForce.
            currentTimerLabel = 0;

            objTimerAnchor.SetActiveSafe(false);
            var slogan = UII2Localize.Inst.GetLocalization(isPlayerManiak ? "PrepareToStart_maniacSlogan" : "PrepareToStart_survivorsSlogan");

            labelPrepare.text = slogan;

            SetTimerStart();
        }

        #endregion

        #region MonoBehavior

        void Update()
        {
            UpdateStartTimer();
            CheckTimerToStart();
        }

        #endregion

        #region private

        /// <summary>
        /// Update timer value
        /// When change integer part of number do scale effect
        /// </summary>
        void UpdateStartTimer()
        {
            var newPart = (int)timerToStart;
            if (newPart < currentTimerLabel)
            {
                // While the pulse is still playing, no new pulse or label change is scheduled.
                if (!labelTimer.GetComponent<TweenScale>().enabled)
                {
                    AudioManager.Play("game_heartbeat");
                    labelTimer.GetComponent<TweenScale>().PlayFormStart();
                    // Called by name, so the new number appears 0.2 s into the pulse.
                    Invoke("UpdateStartTimerForce", 0.2f);
                }
            }
            else
            {
                UpdateStartTimerForce();
            }
        }

        /// <summary>
        /// Force update timer value
        /// </summary>
        void UpdateStartTimerForce()
        {
            var newPart = (int)timerToStart;
            currentTimerLabel = newPart;
            labelTimer.text = newPart.ToString();
        }

        void SetTimerStart()
        {
            // Adding 0.99 makes a 5-second timer start at 5.99, so "5" is shown for almost a full
            // second and "0" only at the very end.
            timerToStart = LevelController.me.startTimer.value + 0.99f;
            objTimerAnchor.SetActiveSafe(true);
            objTimerAnchor.GetComponent<TweenAlpha>().PlayFormStart();

            panelPrepare.SetActive(true);
            var txa = labelPrepare.transform.parent.GetComponent<TweenAlpha>();
            // The slogan fade ends when the countdown does, whatever delay it starts with.
            txa.duration = timerToStart - txa.delay;
            // Handlers are added only while the list is empty, so calling this again does not
            // stack them.
            if (txa.onFinished.Count == 0)
            {
                EventDelegate.Add(txa.onFinished, () =>
                {
                    panelPrepare.SetActive(false);
                });
            }
            if (centerTween.onFinished.Count == 0)
            {
                EventDelegate.Add(centerTween.onFinished, () =>
                {
                    // Resets both fades for the next use before hiding the overlay.
                    centerTween.ResetToBeginning();
                    bgTween.ResetToBeginning();
                    gameObject.SetActive(false);
                });
            }
            txa.PlayFormStart();
            gameObject.SetActive(true);

            bgTween.ResetToBeginning();
            bgTween.duration = timerToStart;
            bgTween.PlayForward();
        }

        void CheckTimerToStart()
        {
            // Once the countdown has ended, nothing more changes until the timer is set again.
            if (timerToStart <= 0) return;

            timerToStart -= Time.deltaTime;

            if (timerToStart <= 0)
            {
                // Starts the fade whose finish handler hides the overlay, then runs the stored
                // callback.
                centerTween.PlayForward();

                if (_callback != null)
                {
                    _callback();
                }

                _callback = null;
            }
        }

        #endregion
    }
}
