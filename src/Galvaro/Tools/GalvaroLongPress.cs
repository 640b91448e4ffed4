/*
 * Shows an item tooltip when this widget is held down. OnPress starts the timer and, through
 * CheckPressAction, picks the mouse or the touch nearest the widget. Update then follows that
 * pointer and cancels if it moves more than 20 UI units or itemId is negative. When the timer runs
 * out it hands the item to TooltipManager, and on release it clears its claim. fingerId -1 means
 * no pointer, -2 the mouse, and 0 or more a touch id.
 */
namespace Galvaro.Tools
{
	using UnityEngine;
	using GameCore.UI;

	public class GalvaroLongPress : MonoBehaviour
	{
		const float maxDivPressPosition = 20f;

		public float longPressTimerValue = 0.25f;

		private int fingerId = -1;
		private float timer;
		private Vector3 pressFingerPosition = Vector3.zero;
		/// <summary>
		/// Three quarters of the collider's longer side: a 100 by 60 collider accepts touches
		/// within 75 units.
		/// </summary>
		private float pressDistance { get { return Mathf.Max(this.GetComponent<BoxCollider>().size.x, this.GetComponent<BoxCollider>().size.y) * 0.75f ; } }
		private bool isPressedStatus;

		public int itemId = -1;

		void OnPress(bool isPressed)
		{
			if (isPressed)
			{
				this.isPressedStatus = true;
				this.timer = this.longPressTimerValue;
				this.CheckPressAction();
			}
			else
			{
				this.isPressedStatus = false;
			}
		}

		void CheckPressAction()
		{
			if (itemId < 0)
			{
				return;
			}

			// With no touches, a held left mouse button stands in as pointer -2.
			UILogList.Log("Input.touchCount = " + Input.touchCount.ToString(), UILogList.Tag.None, true);
			if (Input.touchCount <= 0)
			{
				if (Input.GetMouseButton(0))
				{
					this.fingerId = -2;
					this.pressFingerPosition = GalvaroComonTool.GetTouchPosition(Input.mousePosition);
				}
				return;
			}

			for (int k = 0; k < Input.touchCount; k++)
			{
				Touch t = Input.GetTouch(k);
				// Positions are compared in the centred UI units from GalvaroComonTool. If several
				// touches are in range, the last one checked wins.
				if (Vector3.Distance(GalvaroComonTool.GetTouchPosition(t.position), GalvaroComonTool.GetRelativeLocalPosition(this.transform, Camera.main.transform)) <= pressDistance)
				{
					this.fingerId = t.fingerId;
					this.pressFingerPosition = GalvaroComonTool.GetTouchPosition(t.position);

					UILogList.Log("Finger founded = " + this.fingerId.ToString(), UILogList.Tag.None, true);
				}
			}
		}

		void Update()
		{
			Vector3 position = Vector3.zero;

			if (this.fingerId == -2)
			{
				if (Input.GetMouseButton(0))
				{
					position = GalvaroComonTool.GetTouchPosition(Input.mousePosition);
				}
				else
				{
					this.fingerId = -1;
				}
			}
			else if (this.fingerId >= 0)
			{
				bool isTouchExits = false;
				if (Input.touchCount > 0)
				{
					for (int k = 0; k < Input.touchCount; k++)
					{
						Touch t = Input.GetTouch(k);
						if (t.fingerId == this.fingerId)
						{
							isTouchExits = true;
							position = GalvaroComonTool.GetTouchPosition(t.position);
							break;
						}
					}
				}

				if (!isTouchExits)
				{
					this.fingerId = -1;
				}
			}

			if (this.fingerId != -1)
			{
				// Distance is measured from the position recorded at press time, so the drift
				// limit does not add up over frames.
				if (Vector3.Distance(position, this.pressFingerPosition) > maxDivPressPosition)
				{
					this.fingerId = -1;
				}

				if ( itemId < 0 )
				{
					this.fingerId = -1;
				}
			}

			if (this.fingerId != -1)
			{
				if (this.isPressedStatus && this.timer > 0f)
				{
					this.timer -= Time.deltaTime;
				}
				else if (this.isPressedStatus)
				{
					// After the timer expires this runs on every frame while pressed, updating the
					// tooltip to the pointer's current position.
					TooltipManager.instance.objPressDescription = this.gameObject;
					TooltipManager.instance.ShowItemDescription(this.itemId, position);
				}
			}
			else
			{
				// Clears the shared field only if this object still owns it, so another object's
				// tooltip stays.
				if ( TooltipManager.instance.objPressDescription == this.gameObject )
					TooltipManager.instance.objPressDescription = null;
			}
		}
	}
}
