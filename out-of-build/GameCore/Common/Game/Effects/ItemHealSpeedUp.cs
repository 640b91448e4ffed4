/*
 * Duration effect that turns off isMultiplicative whichever constructor builds it.
 */
using UnityEngine;
namespace GameCore.Common.Game.Effects
{
	public class ItemHealSpeedUp : DurationEffect
	{
		public ItemHealSpeedUp(Cell<float> value, params string[] parameters) : base(value, parameters)
		{
			isMultiplicative = false;
		}
		/// <summary>
		/// Wraps the float in a new Cell for the base constructor.
		/// </summary>
		public ItemHealSpeedUp(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
		{
			isMultiplicative = false;
		}
	}
}
