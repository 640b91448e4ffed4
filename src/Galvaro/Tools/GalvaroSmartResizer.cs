/*
 * Each frame, scales this object so that content laid out for minWidth fits the current UI width,
 * or in reverse mode enlarges it by the inverse ratio. At or above minWidth the scale is 1.
 */
namespace Galvaro.Tools
{
	using UnityEngine;

	public class GalvaroSmartResizer : MonoBehaviour
	{
		public float minWidth = 1920f;
		public bool isReverce;

		private void Update ()
		{
			if (!this.isReverce)
			{

				if (GalvaroComonTool.screenWidth < this.minWidth)
				{
					// With minWidth 1920 and a UI width of 1440 the scale is 0.75. The reverse
					// branch gives 1920 / 1440, about 1.33.
					this.transform.localScale = Vector3.one * GalvaroComonTool.screenWidth / this.minWidth;
				}
				else
				{
					this.transform.localScale = Vector3.one;
				}
			}
			else
			{
				if (GalvaroComonTool.screenWidth < this.minWidth)
				{
					this.transform.localScale = Vector3.one * this.minWidth / GalvaroComonTool.screenWidth;
				}
				else
				{
					this.transform.localScale = Vector3.one;
				}
			}
		}
	}
}
