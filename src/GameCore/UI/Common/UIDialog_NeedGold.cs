/*
 * Shows a popup telling the player they lack gold, and sends them to the gold section of the shop.
 * Start fetches the localized header, text and button caption and hands them, with a shop-opening
 * action, to InitDialog. InitDialog fills the labels and, when a caption is given, shows both
 * buttons with click handlers. Each handler plays a click sound, runs its optional action and then
 * destroys the popup through PopupDialog. PopupDialog must therefore be assigned before either
 * button is clicked.
 */
using System;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIDialog_NeedGold : MonoBehaviour, IPopupDialogInfo
    {
        [Header(" == ДИАЛОГ ПОКУПКИ ЗОЛОТА == ", order = 1)]
        public UILabel title;
        public UILabel text;
        public GalvaroSimpleButton btnMain;
        public GalvaroSimpleButton btnSecond;

        public IPopupDialog PopupDialog { private get; set; }
        public object DTO { private get; set; }

        private void Start()
        {
            var strHeader = UII2Localize.Inst.GetLocalization("DialogWindow_Header_NotEnoughGold");
            var strText = UII2Localize.Inst.GetLocalization("DialogWindow_Text_NotEnoughGold");

            var textBtnMainDel = UII2Localize.Inst.GetLocalization("DialogWindow_ButtonYes_NotEnoughGold");

            InitDialog(
                strHeader,
                strText,
                textBtnMainDel,
                () =>
                {
                    // Init runs before OpenGoldFolderForce, so the shop is set up before its gold
                    // section is forced open.
                    Shop.UIShop.instance.Init();
                    Shop.UIShop.instance.OpenGoldFolderForce();
                }
            );
        }

        /// <summary>
        /// With a null or empty btnMainText both buttons are hidden and no handlers are added. The
        /// second button gets no caption here, and its action defaults to null, so by default it
        /// only plays the sound and closes.
        /// </summary>
        private void InitDialog(
            string strTitle,
            string strText,
            string btnMainText = null,
            Action actionMain  = null,
            Action actionSecond = null)
        {
            title.text = strTitle;
            text.text  = strText;

            if (!string.IsNullOrEmpty(btnMainText))
            {
                btnMain.gameObject.SetActiveSafe(true);
                // Clearing onClick first stops handlers from piling up if the dialog is
                // initialised again on the same buttons.
                btnMain.onClick.Clear();
                var uiUniversalButton = btnMain.GetComponent<UIUniversalButton>();
                uiUniversalButton.SetContent(btnMainText);

                btnMain.onClick.Add(new EventDelegate(() =>
                {
                    AudioManager.Play("menu_click");
                    if (actionMain != null) actionMain();
                    // Destroy runs after the action, so the action still executes even though the
                    // same click closes the popup.
                    PopupDialog.Destroy();
                }));

                btnSecond.gameObject.SetActiveSafe(true);
                btnSecond.onClick.Clear();
                btnSecond.onClick.Add(new EventDelegate(() =>
                {
                    AudioManager.Play("menu_click");
                    if (actionSecond != null) actionSecond();
                    PopupDialog.Destroy();
                }));
            }
            else
            {
                btnMain.gameObject.SetActiveSafe(false);
                btnSecond.gameObject.SetActiveSafe(false);
            }
        }



    }


}
