/*
 * Behaves exactly as a StunEffect and also reports a constant Stunned player state through
 * IStateProperty.
 */
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Effects
{
	public class GrenadeStunEffect : StunEffect, IStateProperty
	{
		#region IStateProperty implementation

		public ICell<PlayerState> State
		{
			get
			{
				return StaticCell<PlayerState>.Intern(PlayerState.Stunned);
			}
		}
		#endregion
	}
}
