/*
 * Plain data holder that pairs a minimap event with its target, position, timing and text.
 */
using UnityEngine;

namespace GameCore.Data
{
	public class MinimapNotification
	{
		public MinimapEvent minimapEvent;
		public IMapObject target;
		public Point position;
		public float time;
		public float delay;
		public string text;
	}
}
