namespace GameCore.Common.Game.Objects
{
	/// <summary>
	/// Values follow declaration order; Bunker is zero and is the default.
	/// </summary>
	public enum GateType
	{
		Bunker,
		Village
	}
}
