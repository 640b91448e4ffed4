/*
 * Shows the player's profile popup with ID, level, experience text, an experience fill bar and an
 * input field for renaming. Awake wires the input's change and submit events, a level subscription
 * and the close button. Start plays the opening tween and fills the labels once from Profile.Inst.
 * A submit starts a REST save whose process is kept in apiCallProcess, which Update polls until it
 * is done, while failures come back through OnErrorOfSaveName. lastInput links these paths as the
 * latest typed name.
 */
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.Validation;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI;
using GameCore.Net.Rest;
using Galvaro.Tools;




namespace GameCore.UI.PlayerProfile
{
    public class UIPlayerProfile : MonoBehaviour, IPopupDialogInfo
    {
        public UILabel labelPlayerID;
        public UILabel labelPlayerLevel;
        public UILabel labelPlayerLevel_Icon;
        public UILabel labelPlayerExp;
        public UIInput inputField;
        public UI2DSprite sprSlider;
        public UIButton btnClose;
        public TweenScale tweenScale;

        private PlayerNameValidator playerNameValidator;

        /// <summary>
        /// Latest text seen by the change handler; a submit sends this value, and Update compares
        /// it with the profile name.
        /// </summary>
        private string lastInput;
        private IApiCallProcess apiCallProcess;

        /// <summary>
        /// Holds the level subscription made in Awake; OnDestroy disposes it so the binding does
        /// not outlive this popup.
        /// </summary>
        private ConnectionCollector _tails = new ConnectionCollector();

        /// <summary>
        /// NGUI color markup: staticColor tints captions and dinamiColor tints the values that
        /// follow them.
        /// </summary>
        private string staticColor = "[6f6f6f]";
        private string dinamiColor = "[545a67]";

        public IPopupDialog PopupDialog { private get; set; }

        public object DTO { private get; set; }

        public void Awake()
        {
            // Leaving the field counts as a submit, so the save path below also runs when focus is
            // lost.
            inputField.submitOnUnselect = true;

            playerNameValidator = new PlayerNameValidator();
            inputField.value = Profile.Inst.value.UserName.value;
            lastInput = Profile.Inst.value.UserName.value;

            inputField.onChange.Add(new EventDelegate(() =>
            {
                // Change events that leave the text as it was are ignored, so the bubble is not
                // closed or shown again for them.
                if (inputField.value == lastInput) return;
                lastInput = inputField.value;
                TooltipManager.instance.CloseBubble();
                if (!playerNameValidator.IsValid(inputField.value))
                {
                    AudioManager.Play("menu_error");
                    TooltipManager.instance.SetSpeachText(inputField.gameObject, playerNameValidator.ErrorMessage, 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 50);
                }
            }));

            // A save is requested only when the validator holds no ErrorMessage and the typed name
            // differs from the stored one; the returned process is kept for Update to poll.
            inputField.onSubmit.Add(new EventDelegate(() =>
            {
                if ((playerNameValidator.ErrorMessage == null) && (lastInput != Profile.Inst.value.UserName.value))
                {
                    apiCallProcess = RestClient.Inst.CallSaveName(lastInput, OnErrorOfSaveName);
                }
            }));

            // Profile
            Profile.Inst.value.Level.Bind((level) =>
            {
                labelPlayerLevel.text = level.ToString();
                labelPlayerLevel_Icon.text = labelPlayerLevel.text;
            }).AddTo(_tails);


            EventDelegate.Add(btnClose.onClick, () =>
            {
                AudioManager.Play("menu_click");
                // The popup is destroyed only after the closing tween finishes; the handler is
                // added here, on click, so the opening tween in Start cannot trigger it.
                EventDelegate.Add(tweenScale.onFinished, () => PopupDialog.Destroy());
                GalvaroTweensAnimator.PlayFormEnd(tweenScale);
            });
        }

        private void OnDestroy()
        {
            _tails.Dispose();
        }

        private void Start()
        {
            // Drops any handlers left on the shared tween before the opening animation, so nothing
            // runs when it ends unless the close button has added it.
            tweenScale.onFinished.Clear();
            GalvaroTweensAnimator.PlayFormStart(tweenScale);

            string infoID = staticColor + UII2Localize.Inst.GetLocalization("Profile_PlayerID");
            labelPlayerID.text = infoID + dinamiColor + " " + Profile.Inst.value.UserId;

            string infoLevel = UII2Localize.Inst.GetLocalization("Profile_Level");
            labelPlayerLevel.text = infoLevel + " " + Profile.Inst.value.Level;
            labelPlayerLevel_Icon.text = Profile.Inst.value.Level.ToString();

            string infoExp = UII2Localize.Inst.GetLocalization("Profile_Exp");
            // Experience needed for the current level, looked up by the level value; it is both
            // the divisor of the fill bar and the second value in the Profile_Exp text.
            int levelExperience = Profile.Inst.value.Config.LevelExperience[Profile.Inst.value.Level.value].experience;
            infoExp = staticColor + string.Format(infoExp, dinamiColor + Profile.Inst.value.Exp, levelExperience);
            labelPlayerExp.text = infoExp;

            if (Profile.Inst.value.Exp.value == 0)
            {
                sprSlider.fillAmount = 0;
            }
            else
            {
                // Fill is the share of the level already earned, e.g. 150 experience of 600 gives
                // 0.25.
                sprSlider.fillAmount = (float)Profile.Inst.value.Exp.value / levelExperience;
            }
        }

        private void OnErrorOfSaveName(int errorCode, string errorMessage)
        {
            // Codes 412 and 413 show the Setting_Error_NameEngaged text and any other code shows
            // Setting_Error_WithSave; every case also logs the code and message.
            switch (errorCode)
            {
                case 412:
                case 413:
                    AudioManager.Play("menu_error");
                    TooltipManager.instance.SetSpeachText(inputField.gameObject, UII2Localize.Inst.GetLocalization("Setting_Error_NameEngaged"), 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 50);
                    break;

                default:
                    AudioManager.Play("menu_error");
                    TooltipManager.instance.SetSpeachText(inputField.gameObject, UII2Localize.Inst.GetLocalization("Setting_Error_WithSave"), 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 50);
                    break;
            }
            Debug.LogWarning(string.Format("Error: {0} - {1}", errorCode, errorMessage));
        }

        void Update()
        {
            if ((apiCallProcess != null) && apiCallProcess.IsDone)
            {
                apiCallProcess = null;
                // The saved-name bubble appears only if the profile name now equals the typed one;
                // otherwise nothing is shown here.
                if (lastInput == Profile.Inst.value.UserName.value)
                {
                    TooltipManager.instance.SetSpeachText(inputField.gameObject, UII2Localize.Inst.GetLocalization("Setting_NameSave"), 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 50);
                }
            }
        }
    }
}
