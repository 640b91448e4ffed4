using UnityEngine;
using UnityEngine.UI;

namespace UTNotifications
{
	/// <summary>
	/// Greys out a Button's child Text while the button is non-interactable and restores its
	/// starting color when it becomes interactable again. Update polls interactable each frame and
	/// changes the color only when the state changes.
	/// </summary>
	[RequireComponent( typeof(Button) )]
	public class ButtonHelper : MonoBehaviour
	{
		private Button button;

		private Text text;

		private Color initialColor;

		/// <summary>
		/// Starts as true, so a button that begins non-interactable is greyed out on the first
		/// Update.
		/// </summary>
		private bool lastInteractable = true;

		public Color DisabledColor = new Color (0.462f, 0.482f, 0.494f);

		void Start ()
		{
			button = GetComponent<Button>();
			text = transform.GetComponentInChildren<Text>();
			initialColor = text.color;
		}

		void Update ()
		{
            if (lastInteractable != button.interactable)
            {
                lastInteractable = button.interactable;
                text.color = lastInteractable ? initialColor : DisabledColor;
            }
		}
	}
}
