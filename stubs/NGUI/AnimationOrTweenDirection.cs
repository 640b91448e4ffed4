// Stand-in for NGUI: the AnimationOrTween enums (NGUI's own file, moved here from the game sources).
namespace AnimationOrTween
{
	/// <summary>
	/// Tween direction.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are negatives of each other and Toggle is zero, so the sign carries
		/// the direction.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Animation condition, controls whether the animation should disable at end.
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// Values mirror Direction: minus one goes with Reverse and one with Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Condition to evaluate when the Enable call is made.
	/// </summary>
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
