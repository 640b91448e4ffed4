/*
 * Keeps the selected shop tab in one static field shared by all tabs and restyles tabs to match.
 * Each tab parses its inactive label colour and applies its own look in Awake.
 */
using UnityEngine;

namespace GameCore.UI.Shop
{
	public class UIShop_Folders : MonoBehaviour
	{
		public static UIShop_Folders activeFolder
		{
			get
			{
				return activeFolderValue;
			}
			set
			{
				var lastFolder = activeFolderValue;
				activeFolderValue = value;
				if(lastFolder != null)
				{
					lastFolder.UpdateState();
				}

				// The new value must not be null, since UpdateState is then called on it directly.
				activeFolderValue.UpdateState();
			}
		}
		private static UIShop_Folders activeFolderValue;

		private const string colorBlueName = "#889ab0";

		#region Variables
		public  UI2DSprite sprFolder;
		public GameObject activeState;
		public GameObject disactiveState;
		public UILabel label;
		
		private Color color;
		#endregion

		#region MonoBehaviour
		void Awake()
		{
			ColorUtility.TryParseHtmlString(colorBlueName, out color);

			UpdateState();
		}
		#endregion

		#region Methods
		public void SetActiveState(bool active, bool button = false)
		{
			activeState.SetActiveSafe(active);
			disactiveState.SetActiveSafe(!active);
			// The tab sprites come from UIShop.instance, so the shop panel must be obtainable from
			// the pool.
			sprFolder.sprite2D = !active ? UIShop.instance.sprFolderDisactive.sprite2D : UIShop.instance.sprFolderActive.sprite2D;
			label.color = !active ? color : Color.white;

			// The button is only enabled or disabled when button is true; UpdateState never passes
			// it.
			if(button)
			{
				gameObject.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().isEnabled = active;
			}
		}

		public void UpdateState()
		{
			SetActiveState(activeFolderValue == this);
		}
		#endregion
	}
}
