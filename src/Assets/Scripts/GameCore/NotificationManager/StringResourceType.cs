namespace Assets.Scripts.GameCore.NotificationManager
{
	/// <summary>
	/// Values follow declaration order; Title is zero and is the default.
	/// </summary>
	public enum StringResourceType
	{
		Title,
		Message,
		Ticker,
	}
}
