using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI
{
    public static class UICommons
    {
        /// <summary>
        /// Sets the text immediately, then each change tweens from the shown value to the new one
        /// over 0.5s. While the label is inactive the value jumps directly. The label needs a
        /// TweenValue. Dispose the result to unbind.
        /// </summary>
        public static System.IDisposable BindLabelWithTweenToCell(UILabel label, ICell<int> valueCell)
        {
            label.text = string.Empty + valueCell.value;
            TweenValue labelTV = label.GetComponent<TweenValue>();

            return valueCell.Bind((value) =>
            {
                labelTV.to = value;
                labelTV.duration = 0.5f;

                if (labelTV.gameObject.activeInHierarchy)
                {
                    labelTV.from = labelTV.TryParseValue();
                    GalvaroTweensAnimator.PlayFormStart(labelTV);
                }
                else
                {
                    labelTV.from = labelTV.to;
                    GalvaroTweensAnimator.SetNull(labelTV);
                }
            }, Priority.AnticipatePassivePriority);
        }
    }

    public class UII2Localize : MonoBehaviour
    {
        private static UII2Localize inst;

        public static UII2Localize Inst
        {
            // Cached once found. The scene search repeats while none exists.
            get { return inst ?? (inst = FindObjectOfType<UII2Localize>()); }
        }

        public string GetLocalization(string tag)
        {
            return I2.Loc.LocalizationManager.GetTermTranslation(tag);
        }
    }
}
