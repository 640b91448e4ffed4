/*
 * Keeps this object's rotation plus its parent's at a fixed total. It stores the parent's local
 * angles on enable and, each frame, sets its own to twice that minus the parent's current angles.
 * For rotation about a single axis, a parent at 10 degrees on enable gives a combined 20 degrees
 * however the parent turns.
 */
using UnityEngine;

public class GalvaroParticlesPositioner : MonoBehaviour
{
	private Vector3 lockAngle;

	void OnEnable ()
	{
		this.lockAngle = this.transform.parent.localEulerAngles;
	}

	void Update ()
	{
		this.transform.localEulerAngles = 2f * this.lockAngle - this.transform.parent.localEulerAngles;
	}
}
