namespace GameCore.Common
{
	/// <summary>
	/// Values follow declaration order; inserting a placement shifts every later value.
	/// </summary>
	public enum AdsPlacement
	{
		MatchReward,
		CharacterLevelBoost,
		PerkLevelBoost,
		ItemLevelBoost,
		CraftLevelBoost,
		ItemBoost,
		DailyBonus,
	}
}
