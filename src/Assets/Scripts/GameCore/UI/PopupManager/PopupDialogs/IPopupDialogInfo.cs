namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	/// <summary>
	/// Setters only: the dialog and its data are pushed in and cannot be read back here.
	/// </summary>
	public interface IPopupDialogInfo
	{
		IPopupDialog PopupDialog { set; }
		object DTO { set; }
	}
}
