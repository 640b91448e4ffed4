namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	/// <summary>
	/// The last three names match ButtonType, but the values differ: ButtonExit is 2 here and 0
	/// there.
	/// </summary>
	public enum LabelType
	{
		Header,
		Description,
		ButtonExit,
		ButtonPositive,
		ButtonNegative,
	}
}
