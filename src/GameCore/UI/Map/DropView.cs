/*
 * Init activates the drop visual and re-enables the component; OnDestroy raises destroyed for code
 * still holding the view.
 */
namespace GameCore.UI.Map
{
	using UnityEngine;

	public class DropView : MonoBehaviour
	{
		public SpriteRenderer glow;
		public Transform item;
		bool inited = false;
		public bool destroyed;

		public void Init()
		{
			gameObject.SetActiveSafe(true);
			this.enabled = true;
		}

		void OnDestroy()
		{
			destroyed = true;
		}
	}
}
