/*
 * Lays out listOfWidgets in a row centred on x = 0, left to right in list order, with spaces units
 * between neighbours. The layout runs on enable and, after ForceUpdate, once on the next Update.
 */
namespace Galvaro.Tools
{
	using System.Collections.Generic;
	using UnityEngine;

	public class GalvaroWidgetPositioner : MonoBehaviour
	{
		public float spaces;
		public List<UIWidget> listOfWidgets = new List<UIWidget>();

		private bool isNeedUpdate;

		void OnEnable()
		{
			float totalWidth = 0f;
			float currentSummaryLength = 0f;

			foreach (UIWidget wgt in listOfWidgets)
			{
				if (currentSummaryLength > 0f)
				{
					currentSummaryLength += spaces;
				}

				wgt.pivot = UIWidget.Pivot.Left;
				// Widths 100 and 50 with a spacing of 10 give a total of 160, so the first left
				// edge is at -80 and the second at 30.
				currentSummaryLength += wgt.width;
			}

			totalWidth -= currentSummaryLength * 0.5f;

			foreach (UIWidget wgt in listOfWidgets)
			{
				// Setting a left pivot first makes each x the widget's left edge. Only x changes.
				wgt.transform.localPosition += Vector3.right * (-wgt.transform.localPosition.x + totalWidth);
				totalWidth += wgt.width + spaces;
			}
			
			this.isNeedUpdate = false;
		}

		void Update()
		{
			if (this.isNeedUpdate)
				this.OnEnable();
		}

		public void ForceUpdate()
		{
			this.isNeedUpdate = true;
		}
	}
}
