/*
 * Passes this dialog and the dto to the prefab's own component of type T through IPopupDialogInfo,
 * and that component supplies all the content. The base class only wires the exit button to close
 * the popup.
 */
using UnityEngine;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	/// <summary>
	/// Применяется для диалогов, не являющихся простыми (т.е. из существующеих доступны все, кроме SimpleDialog, Standby).
	/// </summary>
	public class UniquePopupDialog<T> : PopupDialogBase
	{
		public UniquePopupDialog(PopupType type, PriorityOfPopupDialog priority, GameObject source, Transform parentGOTransform, 
		                         Cell<bool> closePopupDialog = null, object dto = null)
			: base(type, priority, source, parentGOTransform, closePopupDialog)
		{
			SetPopupDialogInfo(PopupDialogGO.GetComponent<T>(), dto);

			Initialize();
		}

		protected  override void InitializeCallbacks()
		{
			InitializeCallback(buttonExit, OnClickExit());
		}

		protected override void InitializeLabels()
		{
		}

		/// <summary>
		/// Returns false and sets nothing when the prefab has no T component or T does not
		/// implement IPopupDialogInfo.
		/// </summary>
		private bool SetPopupDialogInfo(T popupDialogInfo, object dto)
		{
			if (popupDialogInfo != null  && popupDialogInfo is IPopupDialogInfo)
			{
				((IPopupDialogInfo) popupDialogInfo).PopupDialog = this;
				((IPopupDialogInfo) popupDialogInfo).DTO = dto;

				return true;
			}

			return false;
		}
	}
}
