/*
 * Offers to cover a silver shortfall with gold. Start reads a NeedSilverDTO from DTO, computes the
 * gold price from the configured Silver2Gold value and shows that price on the main button. A
 * click first buys with gold through PurchaseController. The purchase's callback then asks
 * RestClient to exchange the silver, forwarding the DTO's OnSuccess, and the popup is destroyed.
 * Button wiring otherwise matches the gold-shortage dialog.
 */
using System;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIDialog_NeedSilver : MonoBehaviour, IPopupDialogInfo
    {
        [Header(" == ДИАЛОГ ПОКУПКИ СЕРЕБРА == ", order = 1)]
        public UILabel title;
        public UILabel text;
        public GalvaroSimpleButton btnMain;
        public GalvaroSimpleButton btnSecond;

        public IPopupDialog PopupDialog { private get; set; }
        public object DTO { private get; set; }

        private void Start()
        {
            // DTO must hold a NeedSilverDTO by the time Start runs; an object of any other type
            // makes these casts throw InvalidCastException.
            InitDialogNotEnoughSilver(((NeedSilverDTO)DTO).NotEnoughSilver, ((NeedSilverDTO)DTO).OnSuccess);
        }

        private void InitDialogNotEnoughSilver(float notEnoughSilver, Action onSuccess)
        {
            var strHeader = UII2Localize.Inst.GetLocalization("DialogWindow_Header_BuySilver");
            var strText = UII2Localize.Inst.GetLocalization("DialogWindow_Text_BuySilver");
            // The localized text is a format string whose {0} receives the missing silver amount.
            strText = string.Format(strText, notEnoughSilver);

            var silver2Gold = Config.Inst.GetCommonProp(CommonProp.Silver2Gold);
            // The gold amount is rounded up so the purchase covers the whole shortfall. For
            // example, 250 missing silver with a Silver2Gold of 100 gives 2.5, which becomes 3
            // gold.
            var golds = (int)Math.Ceiling(notEnoughSilver / silver2Gold);

            InitDialog(strHeader, strText, golds.ToString(), () =>
            {
                PurchaseController.Inst.PurchaseForGold(golds,
                    () => RestClient.Inst.CallExchangeSilver((int)notEnoughSilver, onSuccess)
                );
            });
        }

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
                btnMain.onClick.Clear();
                var uiUniversalButton = btnMain.GetComponent<UIUniversalButton>();
                // Unlike the gold dialog, the gold count goes in as a second argument next to the
                // key "NeedSilver_payExtra" rather than as the button's only content.
                uiUniversalButton.SetContent("NeedSilver_payExtra", btnMainText, null);

                btnMain.onClick.Add(new EventDelegate(() =>
                {
                    AudioManager.Play("menu_click");
                    if (actionMain != null) actionMain();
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
