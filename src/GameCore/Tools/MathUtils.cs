using UnityEngine;

namespace GameCore.Tools {
	public class MathUtils: MonoBehaviour {
		/// <summary>
		/// mim и max - значения того числа, которые ограничивают его относительно нуля
		/// </summary>
		/// <returns>The lerp.</returns>
		/// <param name="val">Value.</param>
		/// <param name="min">Minimm.</param>
		/// <param name="max">Max.</param>
		public static float FloatLerp (float val, float min, float max)
		{
			return FloatLerp (val, min, max, 0, 1);
		}

		/// <summary>
		/// mim и max - значения того числа, которые ограничивают его относительно нуля. При этом результат ограничен диапазоном из аргументов minResult maxResult
		/// </summary>
		/// <returns>The lerp.</returns>
		/// <param name="val">Value.</param>
		/// <param name="min">Minimm.</param>
		/// <param name="max">Max.</param>
		public static float FloatLerp (float val, float min, float max, float minResult, float maxResult)
		{
			float result = 0;
			if (val > max) {
				result = maxResult;
			} else if (val < min) {
				result = minResult;
			} else {
				// Linear map. For example, val 5 in [0, 10] onto [0, 100] gives 50. If min equals
				// max and val equals both, this divides by zero.
				result = minResult + (val - min) / (max - min) * (maxResult - minResult);
			}
			return result;
		}
	}
}
