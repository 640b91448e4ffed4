namespace Assets.Scripts.GameCore.NotificationManager
{
	/// <summary>
	/// Values follow declaration order; Bell is zero and is the default.
	/// </summary>
	public enum NotificationIcon
	{
		Bell,
		Clock,
		Event,
		Heart,
		Message,
		Star,
	}
}
