namespace Assets.Scripts.GameCore.UI.PopupManager
{
	/// <summary>
	/// Declared from lowest to highest, so numeric comparison orders priorities and ErrorDialog
	/// ranks above StandbyScreen.
	/// </summary>
	public enum PriorityOfPopupDialog
	{
		VeryLow,
		Low,
		Normal,
		High,
		VeryHigh,
		StandbyScreen,
		ErrorDialog,
	}
}
