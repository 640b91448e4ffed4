namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	/// <summary>
	/// Values follow declaration order; ButtonExit is zero and is the default.
	/// </summary>
	public enum ButtonType
	{
		ButtonExit,
		ButtonPositive,
		ButtonNegative,
	}
}
