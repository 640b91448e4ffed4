/*
 * Rate-us popup with star buttons. Start numbers the buttons from 1 in array order and makes each
 * click select its number. The selection lives in CurrentSelectStar, whose binding turns the send
 * button gray at 0 and green otherwise. Exit marks RateUsShown and closes the popup. Send branches
 * on the selection: above Three it opens the market, at None it shows a tooltip and stays open,
 * and in between it opens UIFeedback. Any selection other than None is also reported and marks
 * RateUsShown.
 */
using Assets.Scripts.GameCore.Statistics;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.RateUs;
using Net;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIRateUs : MonoBehaviour, IUIPopUpWindow, IPopupDialogInfo
    {
        public UIRateUsBtn[] btnStars;

        public IPopupDialog PopupDialog { get; set; }
        public object DTO { get; set; }

        [SerializeField] private UIButton _sendBtn;
        [SerializeField] private UIButton _exitBtn;

        private const string TAG_BUTTON_TOOLTIP = "RateUs_tooltip";

        private Cell<int> CurrentSelectStar = new Cell<int>(0);

        private void Start()
        {
            Statistic.SendShownRateUs();
            var numberBtns = 1;

            foreach (var btn in btnStars)
            {
                // Numbers follow array order, so btnStars must be ordered from one star upward;
                // five buttons get 1 through 5.
                btn.StarCount = numberBtns;

                AddEventOnButton(btn, () =>
                {
                    // The lambda reads btn, the foreach variable, which C# captures per iteration,
                    // so each handler selects its own button's number.
                    SelectButton(btn.StarCount);
                });
                numberBtns++;
            }

            // Selecting 0 matches no button, so every star starts inactive.
            SelectButton(0);
            CurrentSelectStar.Bind(val => 
            {
                _sendBtn.normalSprite2D = val == 0 ? ResourceCollection.MainResourcesCollection.inst.grayButton : ResourceCollection.MainResourcesCollection.inst.greenButton;
            });

            EventDelegate.Add(_exitBtn.onClick, () => 
            {
                RateUsController.RateUsShown = true;
                PopupDialog.Destroy();
            });
            EventDelegate.Add(_sendBtn.onClick, () => 
            {
            
                if (CurrentSelectStar.value > (int)EnumerableRateUs.RateUsStars.Three)
                {
                    NetSystem.GoToMarket(false);
                    PopupDialog.Destroy();
                }
                else if (CurrentSelectStar.value == (int)EnumerableRateUs.RateUsStars.None)
                {
                    var tooltipText = I2.Loc.LocalizationManager.GetTranslation(TAG_BUTTON_TOOLTIP);
                    TooltipManager.instance.SetSpeachText(_sendBtn.gameObject, tooltipText, 0, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 40);
                }
                else
                {
                    PopupManager.Instance.InitializeDialog<UIFeedback>(PopupType.Unique, PriorityOfPopupDialog.High);
                    PopupDialog.Destroy();
                }
                // This check runs after whichever branch fired, so a rating is reported even
                // though the popup has just been destroyed. A None selection reports nothing and
                // leaves RateUsShown unchanged.
                if (CurrentSelectStar.value != (int)EnumerableRateUs.RateUsStars.None)
                {
                    Statistic.SendRateUsResult(CurrentSelectStar.value);
                    RateUsController.RateUsShown = true;
                }
            });

            gameObject.transform.localScale = Vector3.one;
        }

        private void AddEventOnButton(UIRateUsBtn rateUsBtn, System.Action method)
        {
            EventDelegate.Add(rateUsBtn.Button.onClick, () =>
            {
                // The ?. operator skips the call when no method was given.
                method?.Invoke();
            });
        }

        private void SelectButton(int buttonNumeric)
        {
            foreach (var btn in btnStars)
            {
                // Only the button whose number equals the selection is lit, not every button below
                // it.
                btn.SetButton(btn.StarCount == buttonNumeric);
            }

            CurrentSelectStar.value = buttonNumeric;
        }
    }
}
