/*
 * Runs the settings popup: the social login toggle, music and effects volume sliders, a language
 * picker built from the localization locales, disabled placeholder buttons, and a set of admin
 * toggles and actions. Slider values are mirrored into two fields that OnDestroy writes back to
 * the AudioManager. The language list is shown by a background object. It is marked open one fixed
 * update after the open click, and the next mouse release hides it after a six-fixed-update delay.
 * A language change updates the current-language label and hides the list through a static event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.RateUs;
using GameCore.UI.PlayerProfile;
using GameCore.UI.Rewards;
using I2.Loc;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UISettings : MonoBehaviour, IUIRootNode, IPopupDialogInfo
    {
        public UIButtonLanguage bntPref;
        public GalvaroSimpleButton bntOpenLanguageList;
        public UILabel languageCurrentLabel;
        public UIGrid grid;
        public UI2DSprite backgound;
        public GalvaroSimpleButton btnOtherGames;
        public GalvaroSimpleButton btnLogin;
        public GalvaroSimpleButton btnShare;
        public UISlider sliderMusicBackground;
        public UISlider sliderMusicEffects;
        [Header(" == АДМИНСКИЕ КНОПКИ == ", order = 1)]
        public GalvaroSimpleButton btnLogsDisplay;
        public GalvaroSimpleButton btnLogs;
        public GalvaroSimpleButton btnBotsOn;
        public GalvaroSimpleButton btnOffline;
        public GalvaroSimpleButton btnShowAstralBody;
        public GalvaroSimpleButton btnUnlockAll;
        public GalvaroSimpleButton btnPayments;
        public GalvaroSimpleButton btnReset;
        public GalvaroSimpleButton btnEnableFlashlight;
        public GalvaroSimpleButton btnADS;
        public GalvaroSimpleButton btnClouseAdmBtn;
        public GalvaroSimpleButton btnOpenPremiumPopup;
        public GalvaroSimpleButton btnResetRateUs;
        public GalvaroSimpleButton btnOpenRateUs;

        /// <summary>
        /// Mirror of the background slider. Start fills it from AudioManager, the slider handler
        /// updates it, and OnDestroy writes it back.
        /// </summary>
        private float tempBackgroundVolume;
        private float tempEffectsVolume;

        /// <summary>
        /// True while the language list counts as open; Update reads it to close the list on the
        /// next mouse release.
        /// </summary>
        private bool isOpen = false;
        //Instance nfo slots
        public IPopupDialog PopupDialog { private get; set; }
        public object DTO { private get; set; }

        private void OnDestroy()
        {
            UIButtonLanguage.LanguageChange -= OnLanguageChange;
            // Restores the last slider values to the AudioManager when the popup is destroyed.
            AudioManager.BackgroundVolume = tempBackgroundVolume;
            AudioManager.SoundsVolume = tempEffectsVolume;
        }

        void Awake()
        {
            // Keeps the login button's localized label in step with the social connection flag:
            // the disconnect term while connected, the bind term otherwise.
            StateMachine.Instance.ConnectedSN.Bind(val => {
                btnLogin.GetComponentInChildren<Localize>().SetTerm(val ? "Settings_Disconnect_ButtonLabel" : "Settings_BintToSocial_ButtonLabel");
            });

            btnLogin.onClick.Add(new EventDelegate(()=>
            {
                // Clicks are ignored while the button is inactive or disabled. Otherwise the click
                // disconnects when connected and connects when not.
                if (btnLogin.isActiveAndEnabled)
                {
                    AudioManager.Play("menu_click");

                    if (StateMachine.Instance.ConnectedSN.value)
                        StateMachine.Instance.TryDisconnectSN();
                    else
                        StateMachine.Instance.TryConnectSN();
                }
            }));

            btnLogsDisplay.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                NGUIDebug.Clear();
                UILogList.isShowLogsOnDisplay = !UILogList.isShowLogsOnDisplay;
                // The child label shows "X" while on-screen logs are enabled and is empty
                // otherwise. The line after this handler sets the same mark once at Awake, so it
                // matches the current flag before any click.
                btnLogsDisplay.transform.GetChild(0).GetComponent<UILabel>().text = UILogList.isShowLogsOnDisplay ? "X" : string.Empty;
            }));

            btnLogsDisplay.transform.GetChild(0).GetComponent<UILabel>().text = UILogList.isShowLogsOnDisplay ? "X" : string.Empty;

            btnLogs.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                UILogList.instance.Init(UILogList.Tag.All);
            }));

            btnUnlockAll.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                GameCore.Net.Rest.RestClient.Inst.CallAdminUnlockAll();
            }));

            btnPayments.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                ActionManager.Instance.PaymentsOn = !ActionManager.Instance.PaymentsOn;
                btnPayments.GetComponentInChildren<UILabel>().text = ActionManager.Instance.PaymentsOn ? "выключить платежи" : "включить платежи";
            }));

            btnReset.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                GameCore.Net.Rest.RestClient.Inst.CallAuthReset();
            }));

            btnBotsOn.onClick.Add(

                new EventDelegate(() =>
                {
                    AudioManager.Play("menu_click");
                    SettingsController.instance.isBotsOn = !SettingsController.instance.isBotsOn;
                    // The bots, offline and astral-body toggles each flip a SettingsController
                    // flag and show "X" or a space in their first child label. Unlike the logs
                    // toggle, they set no initial mark at Awake.
                    btnBotsOn.transform.GetChild(0).GetComponent<UILabel>().text = SettingsController.instance.isBotsOn ? "X" : " ";
                }));

            btnOffline.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                SettingsController.instance.isOffline = !SettingsController.instance.isOffline;
                btnOffline.transform.GetChild(0).GetComponent<UILabel>().text = SettingsController.instance.isOffline ? "X" : " ";
            }));

            btnShowAstralBody.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                SettingsController.instance.showAstralBody = !SettingsController.instance.showAstralBody;
                btnShowAstralBody.transform.GetChild(0).GetComponent<UILabel>().text = SettingsController.instance.showAstralBody ? "X" : " ";
            }));


            sliderMusicBackground.onChange.Add(new EventDelegate(() =>
            {
                // Applies the new volume at once and also stores it for OnDestroy to write back.
                AudioManager.BackgroundVolume = sliderMusicBackground.value;
                tempBackgroundVolume = sliderMusicBackground.value;
            }));

            sliderMusicEffects.onChange.Add(new EventDelegate(() =>
            {
                AudioManager.SoundsVolume = sliderMusicEffects.value;
                tempEffectsVolume = sliderMusicEffects.value;
            }));

            btnEnableFlashlight.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                SettingsController.instance.EnableFlashLight = !SettingsController.instance.EnableFlashLight;
                btnEnableFlashlight.transform.GetChild(0).GetComponent<UILabel>().text = SettingsController.instance.EnableFlashLight ? "X" : string.Empty;
            }));

            btnADS.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                ActionManager.Instance.ADSEnabled = !ActionManager.Instance.ADSEnabled;
                SetADSLabel();
            }));

            btnOpenPremiumPopup.onClick.Add(new EventDelegate(() =>
            {
                PopupManager.Instance.InitializeDialog<UIPremiumPopup>(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.Unique, Assets.Scripts.GameCore.UI.PopupManager.PriorityOfPopupDialog.Normal);
                // Opens the premium popup first, then destroys this settings dialog through
                // PopupDialog.
                PopupDialog.Destroy();
            }));

            btnResetRateUs.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                RateUsController.ResetRateUs();
            }));

            btnOpenRateUs.onClick.Add(new EventDelegate(() =>
            {
                PopupManager.Instance.InitializeDialog<UIRateUs>(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.Unique, Assets.Scripts.GameCore.UI.PopupManager.PriorityOfPopupDialog.Normal);
                PopupDialog.Destroy();
            }));

            btnClouseAdmBtn.onClick.Add(new EventDelegate(() =>
            {
                HideAdminElements.HideAllAdminButton();
            }));

            string denyMessageKey = "Setting_EnableStatus";
            // Both buttons lose their own click handlers and instead show the localized deny
            // message.
            SetButtonEnableStatus(btnOtherGames, denyMessageKey);
            SetButtonEnableStatus(btnShare, denyMessageKey);
            
            // One language button is cloned from bntPref under the grid for each locale name.
            var languages = I2.Loc.LocalizationManager.Locales.Select(val => val.Name).ToList();
            
            // The label shows the display name looked up from the current language code, not the
            // code itself.
            var currentLanguage = LocalizationManager.GetLanguageDataByCode(ActionManager.Language).Name;
            languageCurrentLabel.text = currentLanguage;

            foreach (var lang in languages)
            {
                var newBtn = NGUITools.AddChild(grid.gameObject, bntPref.gameObject);
                UIButtonLanguage btn = newBtn.GetComponent<UIButtonLanguage>();
                btn.Init(lang);
            }

            // The template is hidden after cloning, so only the clones stay visible. The
            // background that shows the list also starts hidden.
            ReactiveUI.SetActiveSafe(bntPref, false);
            ReactiveUI.SetActiveSafe(backgound, false);

            // Static event subscribed with an instance method; it runs on every language change
            // until this popup is destroyed.
            UIButtonLanguage.LanguageChange += OnLanguageChange;

            bntOpenLanguageList.onClick.Add(new EventDelegate(() => 
            {
                // Recolours the list before it is shown, so the current language is highlighted.
                UpdateLangaugeState();
                ReactiveUI.SetActiveSafe(backgound, true);

                // The coroutine runs on the StateMachine and sets isOpen after one fixed update.
                // This keeps Update from treating the same mouse release that pressed this button
                // as a close click.
                StateMachine.Instance.StartCoroutine(SetValue());
            }));
            SetADSLabel();
        }

        void Start()
        {
            // Reads the current AudioManager volumes into the sliders and the mirror fields, so an
            // untouched popup writes the same values back on destroy.
            sliderMusicBackground.value = tempBackgroundVolume = AudioManager.BackgroundVolume;
            sliderMusicEffects.value = tempEffectsVolume = AudioManager.SoundsVolume;
        }

        private void OnLanguageChange()
        {
            // Runs on every language change while this popup exists: it shows the new language's
            // name and hides the list.
            var selectedLanguage = LocalizationManager.GetLanguageDataByCode(ActionManager.Language).Name;
            languageCurrentLabel.text = selectedLanguage;
            ReactiveUI.SetActiveSafe(backgound, false);
        }

        void SetButtonEnableStatus(GalvaroSimpleButton btn, string denyMessage)
        {
            // Clearing first removes any handlers set in the scene, so a click only produces the
            // tooltip and the blocked sound.
            btn.onClick.Clear();
            btn.onClick.Add(new EventDelegate(() => {
                var message = UII2Localize.Inst.GetLocalization(denyMessage);
                TooltipManager.instance.SetSpeachText(btn.gameObject, message, bubbleDir: TooltipManager.BubbleDir.Up_HorizontalAuto, offset: Vector3.up * 50);
                AudioManager.Play("menu_blocked");
            }));
            btn.GetComponent<UI2DSprite>().shader = ResourceCollection.ShadersCollection.inst.shaderGray;
            // The button needs children named "Ico" and "Label". If either is missing,
            // Transform.Find returns null and the next line throws.
            var lbl = btn.transform.Find("Ico");
            lbl.GetComponent<UI2DSprite>().shader = ResourceCollection.ShadersCollection.inst.shaderGray;
            lbl = btn.transform.Find("Label");
            lbl.GetComponent<UILabel>().color = Color.gray;
        }

        void UpdateLangaugeState()
        {
            var currentLanguage = LocalizationManager.GetLanguageDataByCode(ActionManager.Language).Name;
            foreach (var childTrans in grid.GetChildList())
            {
                var component = childTrans.GetComponent<UIButtonLanguage>();
                // Compares display names: the current language is drawn white, and every other
                // entry is drawn blue (0.4, 0.57, 0.81). Each grid child needs a UIButtonLanguage
                // component.
                component.languageField.color = currentLanguage == component.language ? Color.white : new Color(0.4f, 0.57f, 0.81f);
            }
        }
        
        void Update()
        {
            // Any left-button release while the list is open schedules the close. isOpen stays
            // true until the delayed callback runs.
            if (isOpen && Input.GetMouseButtonUp(0))
            {
                StateMachine.Instance.StartCoroutine(WaitTime(() =>
                {
                    AudioManager.Play("menu_click");
                    ReactiveUI.SetActiveSafe(backgound, false);
                    isOpen = false;
                }));
            }
        }

        IEnumerator SetValue()
        {
            yield return new WaitForFixedUpdate();
            isOpen = true;
        }

        /// <summary>
        /// Waits six fixed updates before calling back, so a click on a language button is handled
        /// while the list is still shown. A null callback is skipped.
        /// </summary>
        IEnumerator WaitTime(System.Action callback)
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            if (callback != null)
                callback();
        }

        private void SetADSLabel()
        {
            var lbl = btnADS.GetComponentInChildren<UILabel>();
            // Shows the action the next click will take: one text while ads are enabled, the other
            // while they are disabled.
            lbl.text = ActionManager.Instance.ADSEnabled ? "выключить рекламу" : "включить рекламу";
        }
    }
}
