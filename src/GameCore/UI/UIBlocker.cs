/*
 * Full-screen blocker that fades in a waiting view over the UI and can switch to an error view
 * with one action button. Show resets the error state and plays the panel's alpha tween forward
 * after a delay. ShowError and ShowErrorQuit swap to the error view and bind the button to a retry
 * callback or to quitting. Hide plays the tween backward, and Update deactivates the object once
 * the panel alpha has fallen to the tween's start value.
 */
using System;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.UI.Common;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI
{
    public class UIBlocker : MonoBehaviour, IUIPopUpWindow
    {
        /// <summary>
        /// Hide uses this fade-out time; _delay and _tweenForwardDuration set how long Show waits
        /// and how long the fade-in lasts.
        /// </summary>
        [SerializeField]
        private float _tweenReverseDuration = 0.5f;
        [SerializeField]
        private float _delay = 2f;
        [SerializeField]
        private float _tweenForwardDuration = 1f;
        [SerializeField]
        private UILabel _text;
        [SerializeField]
        private UILabel _header;
        [SerializeField]
        private GalvaroSimpleButton _retryBtn;
        [SerializeField]
        private GameObject _waiting;
        [SerializeField]
        private GameObject _error;
        
        /// <summary>
        /// True from Hide until Update finishes the fade-out; it also makes repeated Hide calls do
        /// nothing.
        /// </summary>
        private bool _hiding;
        private TweenAlpha __panelTweenAlpha;
        private UIPanel __panel;

        private static UIBlocker _inst;

        public bool Failed { get; private set; }

        public static UIBlocker Inst
        {
            // Fetched lazily from the panel pool and then cached.
            get { return _inst ?? (_inst = StateMachine.PanelPool.GetPopup<UIBlocker>()); }
        }


        public static bool isActivated
        {
            // Reads the cached field rather than Inst, so it never makes the pool create the
            // popup; it is false until an error view has been shown.
            get { return _inst != null && _inst.Failed; }
        }

        private TweenAlpha _panelTweenAlpha
        {
            get { return __panelTweenAlpha ?? (__panelTweenAlpha = GetComponent<TweenAlpha>()); }
        }

        private UIPanel _panel
        {
            get { return __panel ?? (__panel = GetComponent<UIPanel>()); }
        }

        public void Show()
        {
            Failed = false;

            _panelTweenAlpha.duration = _tweenForwardDuration;
            _panelTweenAlpha.delay = _delay;
            _hiding = false;
            gameObject.SetActive(true);
            _waiting.SetActive(true);
            _error.gameObject.SetActive(false);
            // Starts fully transparent, so the waiting view becomes visible only as the delayed
            // tween runs.
            _panel.alpha = 0;
            _panelTweenAlpha.PlayForward();
            _panelTweenAlpha.ResetToBeginning();
        }
        
        public void ShowError(string header, string msg, string buttonText, Action retryCallback = null)
        {
            Failed = true;

            _panelTweenAlpha.delay = 0;

            _error.gameObject.SetActive(true);
            _waiting.gameObject.SetActive(false);

            _header.text = header;
            _text.text = msg;
            _retryBtn.GetComponentInChildren<UILabel>().text = buttonText;

            // Cleared first, so a callback from an earlier error does not run as well.
            _retryBtn.onClick.Clear();
            EventDelegate.Add(_retryBtn.onClick, () =>
            {
                AudioManager.Play("menu_click");
                // Without a callback the button deactivates the blocker at once and skips the fade
                // of Hide.
                if (retryCallback == null)
                    Inst.gameObject.SetActive(false);
                else
                    retryCallback();
            });
        }

        public void ShowErrorQuit(string header, string msg)
        {
            Failed = true;

            _panelTweenAlpha.delay = 0;

            _error.gameObject.SetActive(true);
            _waiting.gameObject.SetActive(false);

            _header.text = header;
            _text.text = msg;
            _retryBtn.onClick.Clear();

            string button = UII2Localize.Inst.GetLocalization("Blocker_btn_exit");
            _retryBtn.GetComponentInChildren<UILabel>().text = button;


            _retryBtn.onClick.Add(new EventDelegate(Application.Quit));

        }

        public void Hide()
        {
            if (_hiding)
                return;

            _panelTweenAlpha.duration = _tweenReverseDuration;
            _panelTweenAlpha.delay = 0;
            _panelTweenAlpha.PlayReverse();
            _hiding = true;
        }

        void Update()
        {
            // An alpha at or below the tween's from value means the backward play has finished.
            if (_hiding && _panel.alpha <= _panelTweenAlpha.from)
            {
                _hiding = false;
                gameObject.SetActive(false);
            }
        }
    }
}
