/*
 * Shows a colored bubble with localized text that follows a target transform and hides itself
 * after a given number of seconds.
 */
namespace GameCore.UI.Map
{
	using GameCore.UI.Common.Gizmos;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class EmotionBubble : MonoBehaviour
	{
		public UI2DSprite bubble;
		public UI2DSprite tail;
		public UILabel label;
		[HideInInspector]
		public UIFollowTarget followTarget;

		public void InitBubble(Color color, string tag, float timeToclouse, Transform target)
		{
            bubble.color = color;
            tail.color = color;

            string MapButtonText = UII2Localize.Inst.GetLocalization(tag);
            label.text = MapButtonText;
            gameObject.SetActiveSafe(true);

			SetTarget(target);

			// Started after the object is activated above, because Unity cannot start a coroutine
			// on an inactive GameObject; the wait uses scaled game time.
			StartCoroutine(ClouseBubble(timeToclouse));
		}

		public void SetTarget(Transform targetPosition)
		{
			if (followTarget == null)
			{
				followTarget = GetComponent<UIFollowTarget>();
			}
			followTarget.target = targetPosition;
		}

		public IEnumerator ClouseBubble(float time)
		{
			yield return new WaitForSeconds(time);

			gameObject.SetActiveSafe(false);
		}
	}
}
