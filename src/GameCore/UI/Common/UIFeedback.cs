/*
 * Feedback form popup. Awake sets a localized placeholder and starts the submit button gray, then
 * switches it between gray and green as the input becomes empty or non-empty. Submitting empty
 * input shows a localized tooltip above the button and keeps the popup open. Otherwise the click
 * sends a feedback-sent statistic and destroys the popup through PopupDialog. Only the input's
 * length is read here.
 */
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.Statistics;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIFeedback : MonoBehaviour, IUIPopUpWindow, IPopupDialogInfo
    {
        [SerializeField] private UIInput _inputField;
        [SerializeField] private UIButton _submitBtn;

        private const string TAG_PLACEHOLDER_LOCALIZE = "RateUs_Feedback_placeholder";
        private const string TAG_TOOLTIP_LOCALIZE = "Feedback_tooltip_tooltip";
        public IPopupDialog PopupDialog { private get; set; }
        public object DTO { get; set; }

        private void Awake()
        {
            _inputField.defaultText = I2.Loc.LocalizationManager.GetTranslation(TAG_PLACEHOLDER_LOCALIZE);
            // The button starts gray because the input is empty when the popup opens; the onChange
            // handler keeps it in sync after that.
            _submitBtn.normalSprite2D = ResourceCollection.MainResourcesCollection.inst.grayButton;

            EventDelegate.Add(_inputField.onChange, () => 
            {
                _submitBtn.normalSprite2D = _inputField.value.Length == 0
                    ? ResourceCollection.MainResourcesCollection.inst.grayButton
                    : ResourceCollection.MainResourcesCollection.inst.greenButton;
            });
            EventDelegate.Add(_submitBtn.onClick, () => 
            {
                if (_inputField.value.Length == 0)
                {
                    var tooltipText = I2.Loc.LocalizationManager.GetTranslation(TAG_TOOLTIP_LOCALIZE);
                    // The offset Vector3.up * 40 places the bubble 40 units above the button.
                    TooltipManager.instance.SetSpeachText(_submitBtn.gameObject, tooltipText, 0, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 40);
                    return;
                }
                Statistic.SendFeedbackSent();
                PopupDialog.Destroy();
            });

            gameObject.transform.localScale = Vector3.one;
        }
    }
}
