/*
 * Duration effect with both constructors clearing isMultiplicative.
 */
using UnityEngine;
namespace GameCore.Common.Game.Effects
{
	public class ItemFreeSpeedUp : DurationEffect
	{
		public ItemFreeSpeedUp(Cell<float> value, params string[] parameters) : base(value, parameters)
		{
			// Set only after the base constructor finishes, so the base constructor still sees the
			// prior value.
			isMultiplicative = false;
		}
		public ItemFreeSpeedUp(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
		{
			isMultiplicative = false;
		}
	}
}
