/*
 * Shows a waiting popup with no buttons whose only text is the description. It has a one-second
 * start delay and can be closed through the optional Cell<bool> or timer.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	public class StandbyPopupDialog : PopupDialogBase
	{
		public StandbyPopupDialog (PopupType type, PriorityOfPopupDialog priority, GameObject source, Transform parentGOTransform,
		                           Cell<bool> closePopupDialog = null, float? timeToDestroy = null)
			: base (type, priority, source, parentGOTransform, closePopupDialog, timeToDestroy)
		{
			Initialize();
		}

		public override float StartDelay { get { return 1f; } }

		protected override void InitializeCallbacks()
		{
		}
		
		protected override void InitializeLabels()
		{
			// Uses the key for this exact type and falls back to the generic Standby key when that
			// lookup returns null.
			InitializeLabel(labelDescription, GetLocalization(LabelType.Description) ?? GetLocalization(LabelType.Description, 
			                                                                                        PopupType.Standby));
			switch (Type)
			{
				// For store requests, the name of the store for the runtime platform is appended;
				// on other platforms the text stays as it is.
				case PopupType.StandbyOfProcessingRequestToStore:
					var platform = UnityEngine.Application.platform;
					if (platform.Equals(RuntimePlatform.IPhonePlayer))
					{
						labelDescription.text += " iTunes";
					}
					else if (UnityEngine.Application.platform.Equals(RuntimePlatform.Android))
					{
						labelDescription.text += " Google Play";
					}
					break;
			}
		}
	}
}
