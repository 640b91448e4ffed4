/*
 * Effect that appends ".discharge" to each parameter name passed to AddParameter before handing it
 * to the base effect.
 */
using UnityEngine;
namespace GameCore.Common.Game.Effects
{
	public class DischargeEffect : BaseEffect
	{
		public DischargeEffect(Cell<float> value, params string[] parameters) : base(value, parameters)
		{
		}
		public DischargeEffect(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
		{
		}
		protected override void AddParameter(string parameter, Cell<float> value)
		{
			// For example, "speed" is registered as "speed.discharge".
			base.AddParameter(parameter + ".discharge", value);
		}
	}
}
