/*
 * Gives a clipped NGUI scroll panel a drag surface. Awake creates a sibling object named
 * ScrollViewDragger at the panel's position, with a widget, a BoxCollider and a UIDragScrollView
 * aimed at this scroll view. UpdateTransform later moves and resizes that sibling to match the
 * panel. It depends on the collider reference stored in Awake, so Awake must have run first.
 */
namespace Galvaro.Tools.Fixers
{
	using UnityEngine;

	public class Galvaro_ScrollHelper : MonoBehaviour
	{
		UIPanel p;
		UIScrollView s;
		BoxCollider bc;

		void Awake()
		{
			this.p = this.GetComponent<UIPanel>();
			this.s = this.GetComponent<UIScrollView>();

			// The dragger is a child of the panel's parent, not of the panel, so it is a sibling
			// that does not inherit the panel's clipping.
			GameObject draggerObj = NGUITools.AddChild(this.transform.parent.gameObject);
			draggerObj.name = "ScrollViewDragger";
			draggerObj.transform.localPosition = this.transform.localPosition;

			UIWidget widget = draggerObj.AddComponent<UIWidget>();
			widget.width = (int)p.width;
			widget.height = (int)p.height;
			// A high depth puts the widget, and so its collider, above ordinary content in NGUI's
			// draw and hit order.
			widget.depth = 999;
			this.bc = NGUITools.AddMissingComponent<BoxCollider>(draggerObj);
			
			if (this.p.hasClipping)
			{
				// baseClipRegion packs the centre in x,y and the size in z,w, so a region (0, 10,
				// 400, 300) gives a 400 by 300 collider centred at (0, 10).
				this.bc.size = Vector3.right * this.p.baseClipRegion.z + Vector3.up * this.p.baseClipRegion.w;
				this.bc.center = Vector3.right * this.p.baseClipRegion.x + Vector3.up * this.p.baseClipRegion.y;
			}
			else
			{
				this.bc.size = Vector3.right * this.p.width + Vector3.up * this.p.height;
			}

			NGUITools.AddMissingComponent<UIDragScrollView>(draggerObj).scrollView = s;
		}

		public void UpdateTransform()
		{
			// Finds the first child of the parent with that name.
			GameObject dragger = this.transform.parent.Find("ScrollViewDragger").gameObject;
			UIWidget widget = dragger.GetComponent<UIWidget>();

			// Adding clipOffset keeps the collider over the visible window after the panel has
			// scrolled.
			dragger.transform.localPosition = (Vector2)this.transform.localPosition + this.p.clipOffset;
			widget.width = (int)p.width;
			widget.height = (int)p.height;

			if (this.p.hasClipping)
			{
				this.bc.size = Vector3.right * this.p.baseClipRegion.z + Vector3.up * this.p.baseClipRegion.w;
				this.bc.center = Vector3.right * this.p.baseClipRegion.x + Vector3.up * this.p.baseClipRegion.y;
			}
			else
			{
				this.bc.size = Vector3.right * this.p.width + Vector3.up * this.p.height;
			}
		}
	}
}
