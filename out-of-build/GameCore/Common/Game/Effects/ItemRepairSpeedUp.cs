/*
 * Duration effect whose two constructors each clear isMultiplicative.
 */
using UnityEngine;
namespace GameCore.Common.Game.Effects
{
	public class ItemRepairSpeedUp : DurationEffect
	{
		public ItemRepairSpeedUp(Cell<float> value, params string[] parameters) : base(value, parameters)
		{
			isMultiplicative = false;
		}
		public ItemRepairSpeedUp(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
		{
			// The flag is reset here too because this overload calls base rather than the other
			// constructor.
			isMultiplicative = false;
		}
	}
}
