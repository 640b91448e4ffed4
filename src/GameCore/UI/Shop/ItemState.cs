namespace GameCore.UI.Shop
{
	/// <summary>
	/// MaxUpgrade comes before Upgrade, so numeric order does not follow upgrade progress.
	/// </summary>
	public enum ItemState
	{
		Lock,
		Unlock,
		MaxUpgrade,
		Upgrade
	}
}
