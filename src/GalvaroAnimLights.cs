/*
 * Loops a UI2DSprite from Pos_from to Pos_to over Duration seconds, with a random x offset of up
 * to Max_x_add chosen for each pass. Alpha rises to Max_alpha at the midpoint and falls back to
 * zero. Delay holds back only the first pass, because it counts down once and is never restored.
 */
using UnityEngine;

public class GalvaroAnimLights : MonoBehaviour
{
	public float Duration = 1;
	public float Delay;
	public float Max_alpha = 1;
	public Vector3 Pos_from = Vector3.zero;
	public Vector3 Pos_to = Vector3.zero;
	public float Max_x_add = 0;

	private Transform Tr;
	private UI2DSprite Spr;
	private float x_add = 0;

	private float time_pos = 0;

	private float deltatime = 0;

	private float time_pos_percent = 0;
	private float time_pos_percent_h = 0;

	void Awake()
	{
		Tr = transform;
		Spr = GetComponent<UI2DSprite>();
		SetNull();
	}

	void Update()
	{
		deltatime = Time.deltaTime;
		if (Delay > 0)
		{
			Delay -= deltatime;
			return;
		}

		time_pos_percent = time_pos / Duration;
		if (time_pos_percent < 0.5f)
		{
			// A triangle wave: with Duration 2 at time 0.5 the progress is 0.25, which gives alpha
			// 0.5 of Max_alpha, and at time 1 it gives the full Max_alpha.
			time_pos_percent_h = time_pos_percent * 2f;
		}
		else
		{
			time_pos_percent_h = (1f - time_pos_percent) * 2f;
		}
		Tr.localPosition = Pos_from + (Pos_to - Pos_from) * time_pos_percent + Vector3.right * x_add;
		if(Spr != null)
			Spr.alpha = time_pos_percent_h * Max_alpha;

		time_pos += deltatime;
		if (time_pos >= Duration)
			SetNull();
	}

	/// <summary>
	/// Starts a new pass: a new random x offset, zero alpha and time back to 0.
	/// </summary>
	public void SetNull()
	{
		x_add = Random.value * Max_x_add;
		if (Spr != null)
			Spr.alpha = 0;
		time_pos = 0;
	}
}
