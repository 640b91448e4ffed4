/*
 * Help window that shows the localized Help_text in a scroll view. It rewrites custom tags
 * whenever the text changes and refreshes the scroll view every frame until the opening scale
 * tween stops.
 */
using GameCore.UI.Common;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI
{
    public class UIHelp : MonoBehaviour, IUIPopUpWindow
    {
        private const string path = "help";

		private const string mainColorTag = "[8E8E8EFF]";

        [SerializeField]
        private UILabel labelDescription;

        [SerializeField]
        private UIScrollView scroll;

        [SerializeField]
        private TweenScale tweenScaler;
		private float lastView;
		private bool isNeedUpdate = true;
		private bool isNeedUpdatePosition = true;

		public UIButton closeBtn;

		private void Awake()
		{
            this.labelDescription.GetComponent<I2.Loc.Localize>().SetTerm("Help_text");
            // Rewrites tags after each text change: [b] ends the current color and indents, [/b]
            // restores the gray main color, and [tab] becomes a bullet.
            this.labelDescription.onChange = () =>
            {
                var text = labelDescription.text;
                text = text.Replace("[b]", "[-]   ");
                text = text.Replace("[/b]", mainColorTag);
                text = text.Replace("[tab]", " • ");
                labelDescription.text = text;
            };
        }

		private void OnDisable()
		{
			lastView = Time.realtimeSinceStartup;
		}

		private void Start()
		{
			// The scroll position is reset only if the window was never disabled or was disabled
			// more than 30 seconds ago.
			isNeedUpdatePosition = (lastView <= 0f || Time.realtimeSinceStartup - lastView > 30f);
			isNeedUpdate = true;
		}

		private void Update()
		{
			if (isNeedUpdate)
			{
				UpdateScroll();
			}
			// The check runs after the refresh, so the scroll view is refreshed at least once
			// before a disabled tweener stops the updates.
			if (!tweenScaler.enabled)
			{
				isNeedUpdate = false;
			}
		}

		private void UpdateScroll()
		{
			if (isNeedUpdatePosition)
			{
				scroll.ResetPosition();
			}
			scroll.UpdatePosition();
			scroll.UpdateScrollbars();
			scroll.verticalScrollBar.ForceUpdate();
		}
	}
}
