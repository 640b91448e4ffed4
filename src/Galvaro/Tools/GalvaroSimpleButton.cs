/*
 * Runs serialized onClick delegates and code-assigned onPress delegates in response to NGUI click
 * and press events. Events from touch ids -2 and -3 are ignored, and clicks closer than 0.05 s of
 * real time to the last executed click are dropped.
 */
namespace Galvaro.Tools
{
	using System.Collections.Generic;
	using UnityEngine;

	public class GalvaroSimpleButton : MonoBehaviour
	{
		public bool isEnabled = true;
		public List<EventDelegate> onClick = new List<EventDelegate>();
		[System.NonSerialized]
		public List<EventDelegate> onPress = new List<EventDelegate>();

		void OnClick()
		{
			var time = Time.realtimeSinceStartup;
			// lastTime is updated only when delegates actually run, so ignored or disabled clicks
			// do not extend the debounce.
			if ( time - lastTime < 0.05f )
				return;
			
			// In NGUI, -2 and -3 are the right and middle mouse buttons.
			if (isEnabled && UICamera.currentTouchID != -2 && UICamera.currentTouchID != -3)
			{
				EventDelegate.Execute(this.onClick);
				lastTime = time;
			}
		}

		float lastTime = 0;

		void OnPress(bool isPressed)
		{
			if (isEnabled)
			{
				if (isPressed && UICamera.currentTouchID != -2 && UICamera.currentTouchID != -3)
				{
					EventDelegate.Execute(this.onPress);
				}
			}
		}
	}
}
