/*
 * Destroys its own GameObject once timer seconds have passed. A timer of zero or less destroys it
 * on the first Update.
 */
using UnityEngine;

public class GalvaroTimerDelete : MonoBehaviour
{
	public float timer = 1f;

	void Update()
	{
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			Object.Destroy(this.gameObject);
		}
	}
}
