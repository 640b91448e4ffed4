/*
 * Lays out a button's content in one row: an optional first label, an icon and a second label,
 * centered within the button's UIWidget. Each SetContent overload first resets all three parts to
 * inactive, then activates the ones it needs and records them in objs for width measurement. After
 * that it calls UpdatePositionLabel. FixedUpdate repeats the layout every physics step, so later
 * text or size changes are picked up. Text is routed through SetLocalise, which uses an I2
 * Localization term when one exists and raw text otherwise.
 */
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIUniversalButton : MonoBehaviour
    {
        [Space]
        [SerializeField]
        private UILabel firstLabel;
        [SerializeField]
        private UILabel secondLabel;
        [SerializeField]
        private UI2DSprite icon;
        [SerializeField]
        private float offsetIconX;
        [SerializeField]
        private float offsetIconY;

        private UIWidget button;

        /// <summary>
        /// Each setter also toggles the part's GameObject. UpdatePositionLabel reads these flags to
        /// decide what to place.
        /// </summary>
        public bool IsActiveFirstLabel
        {
            get { return _isActiveFirstLabel; }
            set
            {
                _isActiveFirstLabel = value;
                firstLabel.SetActiveSafe(_isActiveFirstLabel);
            }
        }

        public bool IsActiveSecondLabel
        {
            get { return _isActiveSecondLabel; }
            set
            {
                _isActiveSecondLabel = value;
                secondLabel.SetActiveSafe(_isActiveSecondLabel);
            }
        }

        public bool IsActiveIcon
        {
            get { return _isActiveIcon; }
            set
            {
                _isActiveIcon = value;
                icon.SetActiveSafe(_isActiveIcon);
            }
        }

        private bool _isActiveFirstLabel;
        private bool _isActiveSecondLabel;
        private bool _isActiveIcon;

        private System.Collections.Generic.List<UIWidget.OnDimensionsChanged> binds;

        private void Awake()
        {
            // Left pivots make each localPosition mark an element's left edge, so positions can be
            // advanced by adding widths.
            firstLabel.pivot = UIWidget.Pivot.BottomLeft;
            icon.pivot = UIWidget.Pivot.Left;
            secondLabel.pivot = UIWidget.Pivot.BottomLeft;
            button = GetComponent<UIWidget>();
        }

        public void SetContent(string firstText, string secondText, Sprite newIcon = null)
        {
            Reset();

            IsActiveFirstLabel = true;
            IsActiveSecondLabel = true;
            IsActiveIcon = true;

            SetLocalise(firstLabel, firstText);
            objs.Add(firstLabel);

            if (newIcon != null)
                icon.sprite2D = newIcon;
            objs.Add(icon);

            // In this overload only firstText goes through localization. secondText, such as a
            // price, is assigned as plain text.
            secondLabel.text = secondText;
            objs.Add(secondLabel);

            UpdatePositionLabel();
        }

        public void SetContent(string secondText, Sprite newIcon)
        {
            Reset();

            IsActiveSecondLabel = true;
            IsActiveIcon = true;

            // A null sprite keeps whatever icon was set before.
            if (newIcon != null)
                icon.sprite2D = newIcon;
            objs.Add(icon);

            SetLocalise(secondLabel, secondText);
            objs.Add(secondLabel);

            UpdatePositionLabel();
        }

        public void SetContent(string firstText)
        {
            Reset();

            IsActiveFirstLabel = true;

            SetLocalise(firstLabel, firstText);
            objs.Add(firstLabel);

            UpdatePositionLabel();
        }

        /// <summary>
        /// Puts the row's left edge at half the free space minus half the button width. Example:
        /// button 200 wide, elements 120 wide: (200 - 120) / 2 - 100 = -60, so the row spans -60 to
        /// +60 around the button's center.
        /// </summary>
        private void UpdatePositionLabel()
        {
            xOffset = 0.0f;
            
            button = GetComponent<UIWidget>();
            if (button == null)
                return;
            
            var leftOffset = button.width - GetWidthAllElements;
            leftOffset = (leftOffset / 2.0f) - (button.width / 2);
            // The vertical offset always comes from firstLabel's height, even when only the icon
            // and second label are shown.
            var topOffset = -firstLabel.height / 2;

            var pos = new Vector3(leftOffset, topOffset);

            if(IsActiveFirstLabel)
            {
                firstLabel.transform.localPosition = pos;
                xOffset = firstLabel.width + offsetIconX;
            }

            if(IsActiveIcon)
            {
                icon.transform.localPosition = pos + Vector3.right * xOffset;
                // The icon's y is replaced outright by offsetIconY, so it ignores topOffset.
                icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, offsetIconY);
                xOffset += icon.width;
            }

            if(IsActiveSecondLabel)
            {
                secondLabel.transform.localPosition = pos + Vector3.right * xOffset;
            }
        }
        

        private bool isFirstUpdate = true;
        /// <summary>
        /// Runs the layout on every physics step while enabled, no matter what isFirstUpdate holds.
        /// </summary>
        private void FixedUpdate()
        {
            if (isFirstUpdate)
                isFirstUpdate = false;

            UpdatePositionLabel();
        }

        System.Collections.IEnumerator PrepareUpdate()
        {
            yield return new WaitForFixedUpdate();
            UpdatePositionLabel();
        }

        float hight = 1.0f;
        System.Collections.Generic.List<UIWidget> objs = new System.Collections.Generic.List<UIWidget>();

        /// <summary>
        /// Deactivating every part and emptying objs means each SetContent measures only what it
        /// adds itself.
        /// </summary>
        private void Reset()
        {
            objs.Clear();
            xOffset = 0.0f;

            IsActiveFirstLabel = false;
            IsActiveSecondLabel = false;
            IsActiveIcon = false;
        }

        /// <summary>
        /// Sums the widths in objs and adds offsetIconX when the icon is active and enabled.
        /// Example: label 80, icon 30, label 40, gap 10 gives 160.
        /// </summary>
        private float GetWidthAllElements
        {
            get
            {
                var width = 0.0f;

                foreach(var obj in objs)
                    width += obj.width;
                
                if(icon.isActiveAndEnabled)
                    width += offsetIconX;

                return width;
            }
        }

        /// <summary>
        /// Adds an I2 Localize component if missing. When the tag is a known term, the component
        /// drives the label. Otherwise the component is disabled, so it won't overwrite the raw tag
        /// shown as text.
        /// </summary>
        private void SetLocalise(UILabel label, string tag)
        {            
            I2.Loc.Localize localize = label.gameObject.AddMissingComponent<I2.Loc.Localize>();
            if (I2.Loc.LocalizationManager.GetTermTranslation(tag) != null)
            {
                localize.enabled = true;
                localize.SetTerm(tag);
            }
            else
            {
                localize.enabled = false;
                label.text = tag;
            }
        }

        float xOffset;
        float yOffset;

        private void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
