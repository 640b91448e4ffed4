/*
 * Keeps a UILabel centred on its starting spot while its text is short. Once the text grows tall,
 * it switches to a left pivot and moves half of maxWidth to the left. Setting text does this at
 * once and then repeats it in FixedUpdate for half a second.
 */
namespace Galvaro.Tools
{
	using UnityEngine;

	public class GalvaroLabelPositioner : MonoBehaviour
	{
		public int maxWidth = 100;
		private UILabel labelValue;
		private bool isAwaked;
		private float timerUpdate = 0.5f;
		private Vector3 startPos;

		public UILabel label
		{
			get
			{
				if (this.labelValue == null)
				{
					this.labelValue = this.GetComponent<UILabel>();
				}
				return this.labelValue;
			}
		}

		/// <summary>
		/// The isAwaked guard lets the text setter and UpdateText call this before Unity does, so
		/// startPos is taken only once, from the original position.
		/// </summary>
		void Awake ()
		{
			if (isAwaked)
			{
				return;
			}
			isAwaked = true;

			this.startPos = this.transform.localPosition;
			this.label.overflowWidth = maxWidth;
		}

		public string text
		{
			get
			{
				return this.label.text;
			}
			set
			{
				this.Awake();

				this.label.text = value;

				this.UpdateText();
				// Re-arms FixedUpdate to repeat the layout for about 0.5 s of fixed steps, picking
				// up label sizes that settle later.
				this.timerUpdate = 0.5f;
			}
		}

		void FixedUpdate()
		{
			if (this.timerUpdate > 0f)
			{
				this.timerUpdate -= Time.fixedDeltaTime;
				this.UpdateText();
			}
		}

		void UpdateText()
		{
			Awake();

			this.label.pivot = UIWidget.Pivot.Center;
			this.label.overflowMethod = UILabel.Overflow.ResizeFreely;
			this.ForcedUpdateLabel();

			// A height of three font sizes or more means several lines. With maxWidth 100 the
			// label then shifts 50 units left, so its left edge sits where the centred text would
			// start.
			if (this.label.height >= this.label.fontSize * 3)
			{
				this.label.pivot = UIWidget.Pivot.Left;
				this.transform.localPosition = this.startPos - Vector3.right * (float)maxWidth * 0.5f;
			}
			else
			{
				this.transform.localPosition = this.startPos;
			}
			
			this.ForcedUpdateLabel();
		}

		void ForcedUpdateLabel()
		{
			this.label.UpdateNGUIText();
		}
	}
}
