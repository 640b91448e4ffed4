namespace Assets.Scripts.GameCore.NotificationManager
{
	public enum NotificationCode
	{
		/// <summary>
		/// Values are explicit, so reordering keeps them; the later codes are 1000 apart.
		/// </summary>
		SpecialOffersUpdated = 100,
		LevelUpgraded = 100000,
		SkillReceived = 101000,
		ItemUpgraded = 102000,
		WorkbenchUprgaded = 103000,
	}
}
