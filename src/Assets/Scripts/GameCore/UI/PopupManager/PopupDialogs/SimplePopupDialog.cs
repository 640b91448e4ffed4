/*
 * Sets up a popup whose buttons and texts depend on its PopupType, where texts and button actions
 * passed in by the caller override the localized defaults and built-in behaviors. The constructor
 * stores these overrides before it calls Initialize, so InitializeCallbacks and InitializeLabels
 * can read them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameCore.UI;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	public class SimplePopupDialog : PopupDialogBase
	{
		private IDictionary<ButtonType, Action> actions;
		private IDictionary<ButtonType, string> customButtonLabels; 
		private string customHeaderLabel;
		private string customDescriptionLabel;

		public SimplePopupDialog(PopupType type, PriorityOfPopupDialog priority, GameObject source, Transform parentGOTransform, 
		                         string customHeaderLabel = null, string customDescriptionLabel = null, 
		                         IDictionary<ButtonType, string> customButtonLabels = null, IDictionary<ButtonType, Action> actions = null)
			: base (type, priority, source, parentGOTransform)
		{
			this.customHeaderLabel = customHeaderLabel;
			this.customDescriptionLabel = customDescriptionLabel;
			this.customButtonLabels = customButtonLabels;
			this.actions = actions;

			// SimpleDialog and SimpleDialogOfNewVersion show no negative button.
			switch (Type)
			{
				case PopupType.SimpleDialog:
				case PopupType.SimpleDialogOfNewVersion:
					if (buttonNegative != null)
					{
						buttonNegative.SetActiveSafe(false);
					}
					break;
			}

			Initialize();
		}
		#region Initialize Callbacks Buttons
		
		protected override void InitializeCallbacks()
		{
			switch (Type)
			{
				// Here only the positive button gets a handler, which calls
				// Net.NetSystem.GoToMarket(false) and then closes; the exit button stays unwired.
				case PopupType.SimpleDialogOfNewVersion:
					InitializeCallback(ButtonType.ButtonPositive, buttonPositive, OnClickExit( () =>  {
						Net.NetSystem.GoToMarket(false);
					}));
					break;
				case PopupType.SimpleDialogOfQuit:
					InitializeCallback(ButtonType.ButtonPositive, buttonPositive, OnClickExit());
					// In the quit dialog the positive button only closes the popup, and the
					// negative button quits the application.
					InitializeCallback(ButtonType.ButtonNegative, buttonNegative, OnClickExit(Application.Quit));
					break;
				default:
					InitializeCallback(ButtonType.ButtonExit, buttonExit, OnClickExit());
					InitializeCallback(ButtonType.ButtonPositive, buttonPositive, OnClickExit());
					InitializeCallback(ButtonType.ButtonNegative, buttonNegative, OnClickExit());

					break;
			}
		}

		/// <summary>
		/// A non-null action supplied for this button type replaces the built-in callback but is
		/// still wrapped by OnClickExit, so the popup still closes. For example, a custom positive
		/// action on the new-version dialog replaces the store call.
		/// </summary>
		private void InitializeCallback(ButtonType buttonType, UIButton button, EventDelegate.Callback callback)
		{
			if (actions != null && actions.ContainsKey(buttonType) && actions[buttonType] != null)
			{
				InitializeCallback(button, OnClickExit(actions[buttonType]));
			}
			else
			{
				InitializeCallback(button, callback);
			}
		}
		#endregion
		#region Initialize Labels
		
		protected override void InitializeLabels()
		{
			InitializeLabel(labelHeader, customHeaderLabel ?? GetLocalization(LabelType.Header));

			InitializeLabel(labelDescription, customDescriptionLabel ?? GetLocalization(LabelType.Description));

			// When a button's text entry is missing or null, the localized text is used instead.
			InitializeButtonLabel(buttonExit, GetButtonText(ButtonType.ButtonExit) ?? GetLocalization(LabelType.ButtonExit));
			InitializeButtonLabel(buttonPositive, GetButtonText(ButtonType.ButtonPositive) ?? GetLocalization(LabelType.ButtonPositive));
			InitializeButtonLabel(buttonNegative, GetButtonText(ButtonType.ButtonNegative) ?? GetLocalization(LabelType.ButtonNegative));
		}

		private string GetButtonText(ButtonType buttonType)
		{
			if (customButtonLabels != null && customButtonLabels.ContainsKey(buttonType))
			{
				return customButtonLabels[buttonType];
			}
			return null;
		}
		#endregion
	}
}
