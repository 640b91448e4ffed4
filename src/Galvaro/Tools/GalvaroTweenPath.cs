/*
 * Moves this object around a closed loop through listOfPositions at a constant speed, with one lap
 * taking duration seconds. OnEnable turns segment lengths into cumulative fractions of the loop.
 * Update advances tweenFactor, finds the segment it falls in, and interpolates within it.
 */
namespace Galvaro.Tools
{
	using System.Collections.Generic;
	using UnityEngine;

	public class GalvaroTweenPath : MonoBehaviour
	{
		public enum AnimType
		{
			Circle
		}

		public AnimType anim;
		public float duration = 1f;
		public float tweenFactor;
		public List<Vector3> listOfPositions = new List<Vector3>();

		List<float> listOfFactorPoints = new List<float>();

		void OnEnable()
		{
			// Fractions are computed only here, so edits to listOfPositions take effect after the
			// component is re-enabled. With fewer than two points the list stays empty and Update
			// does nothing.
			this.listOfFactorPoints.Clear();
			if (this.listOfPositions.Count <= 1)
			{
				return;
			}

			float pathlength = 0;
			for (int i = 1; i < this.listOfPositions.Count; i++)
			{
				pathlength += Vector3.Distance(this.listOfPositions[i - 1], this.listOfPositions[i]);
			}
			// Includes the closing segment back to the first point. A square of side 100 gives a
			// length of 400 and fractions 0.25, 0.5, 0.75 and 1.
			pathlength += Vector3.Distance(this.listOfPositions[this.listOfPositions.Count - 1], this.listOfPositions[0]);
			float divLength = 0f;
			for (int i = 1; i < this.listOfPositions.Count; i++)
			{
				divLength += Vector3.Distance(this.listOfPositions[i - 1], this.listOfPositions[i]) / pathlength;
				this.listOfFactorPoints.Add(divLength);
			}
			// The last fraction is set to exactly 1 so that a tweenFactor of up to 1 always finds
			// a segment despite rounding.
			this.listOfFactorPoints.Add(1f);
		}
		
		void Update()
		{
			if (this.listOfFactorPoints.Count <= 0)
			{
				return;
			}

			this.tweenFactor += Time.deltaTime / this.duration;
			if (this.tweenFactor > 1f)
			{
				this.tweenFactor %= 1f;
			}

			float value = 0f;
			int k = 0;
			for (; k < this.listOfFactorPoints.Count; k++)
			{
				if (this.tweenFactor <= this.listOfFactorPoints[k])
				{
					if (k == 0)
					{
						value = this.listOfFactorPoints[0];
					}
					else
					{
						value = this.listOfFactorPoints[k] - this.listOfFactorPoints[k - 1];
					}
					// value is the share of segment k still ahead. For tweenFactor 0.1 on the
					// square, (0.25 - 0.1) / 0.25 = 0.6, and the lerp at 0.4 gives (40, 0).
					value = (this.listOfFactorPoints[k] - this.tweenFactor) / value;

					break;
				}
			}

			// The last fraction belongs to the closing segment, from the last point back to the
			// first.
			if ( k >= this.listOfFactorPoints.Count - 1)
			{
				this.transform.localPosition = Vector3.Lerp(listOfPositions[k], listOfPositions[0], 1f - value);
			}
			else
			{
				this.transform.localPosition = Vector3.Lerp(listOfPositions[k], listOfPositions[k + 1], 1f - value);
			}
		}
	}
}
