/*
 * Each frame, sets this object's local x to nextElement's local x plus divPosition minus
 * wgtLength's width, leaving y and z as they are.
 */
namespace Galvaro.Tools
{
	using UnityEngine;

	public class GalvaroSpecialAnchor: MonoBehaviour
	{
		public UIWidget wgtLength;
		public float divPosition;
		public Transform nextElement;

		private void Update()
		{
			Transform myTransform = this.transform;

			// With nextElement at x 300, divPosition 10 and a width of 120, x becomes 190. Both
			// positions are local, so the two objects should share a parent.
			myTransform.localPosition = myTransform.localPosition + Vector3.right * 
				(-this.transform.localPosition.x + nextElement.localPosition.x + this.divPosition - this.wgtLength.width);
		}
	}
}
