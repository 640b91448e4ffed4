/*
 * Duration effect that clears isMultiplicative in both constructors; the float overload wraps its
 * value in a new Cell.
 */
using UnityEngine;
namespace GameCore.Common.Game.Effects
{
	public class HealSpeedUp : DurationEffect
	{
		public HealSpeedUp(Cell<float> value, params string[] parameters) : base(value, parameters)
		{
			isMultiplicative = false;
		}
		public HealSpeedUp(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
		{
			isMultiplicative = false;
		}
	}
}
