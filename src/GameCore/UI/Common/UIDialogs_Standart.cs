/*
 * Shows a shared modal dialog with a title, a body and up to two buttons, reached through the
 * static inst accessor, which finds the component on UIDialogs. InitDialog fills the labels,
 * rebinds each button's click handler and opens the popup. The handlers run the caller's action
 * and then close the popup unless the static isDeactivateOnPress flag is false. InitDialog sets
 * that flag back to true, so a caller that wants the dialog to stay open must clear it after the
 * call. Update keeps the anchor centred on the background height and leaves room for the buttons
 * when they show.
 */
using System;
using UnityEngine;
using GameCore.Common.AudioSystem;
using GameCore.UI.Shop;

namespace GameCore.UI.Common
{
    public class UIDialogs_Standart : MonoBehaviour
    {
        /// <summary>
        /// Cached by inst on first use; it is static, so every caller shares one dialog component.
        /// </summary>
        private static UIDialogs_Standart instValue;
        /// <summary>
        /// Set by InitDialog and cleared by Hide; isActiveted needs it to be true and the popup
        /// object to be active.
        /// </summary>
        private static bool isFormShown;

        /// <summary>
        /// Action for the yes button of the not-enough-silver dialog: it initialises the shop and
        /// then forces it to the gold section.
        /// </summary>
        Action openGoldShop = () => { UIShop.instance.Init(); UIShop.instance.OpenGoldFolderForce(); };

        [Header(" == СТАНДАРТНЫЙ ДИАЛОГ == ", order = 1)]
        public Transform anchor;
        public UILabel title;
        public UILabel text;
        public Galvaro.Tools.GalvaroSimpleButton btnMain;
        public Galvaro.Tools.GalvaroSimpleButton btnSecond;
        public Galvaro.Tools.GalvaroSimpleButton btnBackGround;
        public UIWidget wgtBackground;
        public Galvaro.Tools.GalvaroPopupAnimator popupWindow;

        [Header(" == ПОЛЕ ВВОДА == ", order = 1)]
        public UIInput inputField;

        public static UIDialogs_Standart inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIDialogs.inst.GetComponent<UIDialogs_Standart>();
                }
                return instValue;
            }
        }

        /// <summary>
        /// Assigning false while the dialog is up closes it, through Hide when isDeactivateOnPress
        /// is true and otherwise by quitting the application. Assigning true, or assigning false
        /// while the dialog is not shown, does nothing.
        /// </summary>
        public static bool isActiveted
        {
            get { return isFormShown && inst.popupWindow.objDeactivateOnHide.activeSelf; }
            set
            {
                if (isActiveted && !value)
                {
                    if (!isDeactivateOnPress)
                        Application.Quit();
                    else
                        inst.Hide();
                }
            }
        }

        
        public void InitDialogNotEnoughSilver()
        {
            var title = UII2Localize.Inst.GetLocalization("DialogWindow_Header_NotEnoughSilver");
            var text = UII2Localize.Inst.GetLocalization("DialogWindow_Text_NotEnoughSilver");
            var replyYes = UII2Localize.Inst.GetLocalization("DialogWindow_ButtonYes_NotEnoughSilver");
            var replyNo = UII2Localize.Inst.GetLocalization("DialogWindow_ButtonNo_NotEnoughSilver");

            Debug.Log(title);


            // The no button gets no action, so pressing it only closes the dialog.
            inst.InitDialog(title, text, replyYes, openGoldShop, replyNo);
        }

        /// <summary>
        /// The button handlers read this when clicked, not when they are bound, so setting it after
        /// InitDialog still takes effect.
        /// </summary>
        public static bool isDeactivateOnPress = true;
        /// <summary>
        /// With a null or empty btnMainText both buttons are hidden and the background button is
        /// enabled instead; the second button can only be shown when the main one is.
        /// </summary>
        public void InitDialog(string strTitle, string strText, string btnMainText = null, Action actionMain = null, string btnSecondText = null, Action actionSecond = null)
        {
            isFormShown = true;
            isDeactivateOnPress = true;
            
            title.text = strTitle;
            text.text = strText;
            text.UpdateNGUIText();
            if (!string.IsNullOrEmpty(btnMainText))
            {
                btnBackGround.isEnabled = false;
                btnMain.gameObject.SetActiveSafe(true);
                // Clearing first keeps handlers from earlier InitDialog calls from also firing on
                // this press.
                btnMain.onClick.Clear();
                // The button's caption label must be its first child.
                btnMain.transform.GetChild(0).GetComponent<UILabel>().text = btnMainText;
                EventDelegate.Add(btnMain.onClick, () =>
                {
                    AudioManager.Play("menu_click");

                    if (actionMain != null)
                    {
                        actionMain();
                    }
                    if (isDeactivateOnPress)
                    {
                        popupWindow.Hide();
                    }
                });
                if (!string.IsNullOrEmpty(btnSecondText))
                {
                    btnSecond.gameObject.SetActiveSafe(true);
                    btnSecond.onClick.Clear();
                    btnSecond.transform.GetChild(0).GetComponent<UILabel>().text = btnSecondText;
                    EventDelegate.Add(btnSecond.onClick, () =>
                    {
                        AudioManager.Play("menu_click");

                        if (actionSecond != null)
                        {
                            actionSecond();
                        }
                        if (isDeactivateOnPress)
                        {
                            popupWindow.Hide();
                        }
                    });
                }
                else
                {
                    btnSecond.gameObject.SetActiveSafe(false);
                }
                
            }
            else
            {

                btnMain.gameObject.SetActiveSafe(false);
                btnSecond.gameObject.SetActiveSafe(false);


                btnBackGround.isEnabled = true;


            }

            inputField.gameObject.SetActiveSafe(false);
            popupWindow.objDeactivateOnHide.SetActiveSafe(true);
            // Called directly so the anchor fits the new button layout at once instead of on the
            // next frame.
            Update();
        }

        public void Hide()
        {
            isFormShown = false;
            popupWindow.Hide();
        }

        /// <summary>
        /// Also runs each frame. With the main button visible the anchor rises by half of height
        /// plus 130: a background 200 high gives 165 instead of 100.
        /// </summary>
        void Update()
        {
            if (btnMain.gameObject.activeSelf)
            {

                anchor.localPosition = Vector3.up * ((wgtBackground.height+130) / 2);

            }
            else
            {
                anchor.localPosition = Vector3.up * (wgtBackground.height / 2);
            }
        }

        public void SwitchToInput()
        {
            // Clears the field before showing it, so CheckInput compares only what the user types
            // next.
            inputField.value = null;
            inputField.gameObject.SetActiveSafe(true);
        }

        public bool CheckInput(string text)
        {
            // Case-insensitive comparison; returns true only when the two strings are equal.
            return string.Compare(inputField.value, text, true) == 0;
        }
    }
}
