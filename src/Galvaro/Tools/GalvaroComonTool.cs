/*
 * Static helpers that turn screen pixels into UI units measured from the first UIRoot's active
 * height, with the origin at the screen centre. They also sum local positions up a transform
 * chain. The width and touch conversions rest on screenHeight.
 */
namespace Galvaro.Tools
{
	using UnityEngine;

	public class GalvaroComonTool : MonoBehaviour
	{
		public static float screenHeight
		{
			get
			{
				return UIRoot.list[0].activeHeight;
			}
		}

		public static float screenWidth
		{
			get
			{
				// Scales the UI height by the pixel aspect ratio: an active height of 1080 on a
				// 2560 by 1440 screen gives 1920.
				return GalvaroComonTool.screenHeight * ((float)Screen.width / (float)Screen.height);
			}
		}

		public static float screenProportion
		{
			get
			{
				return GalvaroComonTool.screenWidth / (float)GalvaroComonTool.screenHeight;
			}
		}

		public static Vector3 GetTouchPosition(Vector2 localPos)
		{
			return GetTouchPosition(Vector3.right * localPos.x + Vector3.up * localPos.y);
		}
		public static Vector3 GetTouchPosition(Vector3 localPos)
		{
			// Viewport coordinates run from 0 to 1, so subtracting 0.5 centres them: the screen's
			// right edge maps to x = screenWidth / 2.
			return Vector3.right * (Camera.main.ScreenToViewportPoint(localPos).x - 0.5f) * GalvaroComonTool.screenWidth
					+ Vector3.up * (Camera.main.ScreenToViewportPoint(localPos).y - 0.5f) * GalvaroComonTool.screenHeight;
		}

		/// <summary>
		/// Adds the local position of every ancestor, up to and including relativeAnchor, to the
		/// item's own, ignoring rotation and scale. If the anchor is not an ancestor, the sum runs
		/// up to the root.
		/// </summary>
		public static Vector3 GetRelativeLocalPosition( Transform item, Transform relativeAnchor)
		{
			string s = item.gameObject.name;
			Vector3 position = item.localPosition;

			while (item != null && item != relativeAnchor)
			{
				if (item.parent == null)
				{
					return position;
				}

				item = item.parent;
				position += item.localPosition;
			}

			return position;
		}
	}
}
