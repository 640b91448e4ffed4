/*
 * Spawns drifting UI2DSprite particles on a random timer and moves them each frame. Each
 * ParticleObject randomises its look and motion from the generator's ranges, joins listOfObjects,
 * and moves to listOfObjectsDeactevated once it has travelled its distance. Later spawns reuse
 * particles from that list before creating new ones.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore.UI;

public class GalvaroParticleGenerator : MonoBehaviour
{
	public class ParticleObject
	{
		private GalvaroParticleGenerator initiator;
		public UI2DSprite spr;

		private float speed;
		private float speedVertical;
		private float distance;
		private float distanceleft;
		private float sinPeriod;
		private float sinAmplitude;
		private float stratRandomSinus;

		public ParticleObject(GalvaroParticleGenerator anch)
		{
			this.initiator = anch;
			this.PlayAnimations();
		}

		public void ReInit()
		{
			initiator.listOfObjectsDeactevated.Remove(this);
			this.spr.gameObject.SetActive(true);

			this.PlayAnimations();
		}

		/// <summary>
		/// Shared by construction and reuse. It creates the sprite child only once, rerolls every
		/// parameter, and re-registers the particle as active. Only the first entry of
		/// listOfSprites is used.
		/// </summary>
		void PlayAnimations()
		{
			if (this.spr == null )
			{
				this.spr = NGUITools.AddMissingComponent <UI2DSprite>( NGUITools.AddChild(this.initiator.gameObject));
			}

			this.spr.depth = 5;
			this.spr.sprite2D = this.initiator.listOfSprites[0];
			this.spr.width = this.spr.sprite2D.texture.width;
			this.spr.height = this.spr.sprite2D.texture.height;

			this.spr.color = initiator.colorOfParticles;

			// The colour is jittered by up to 0.3 per channel. Subtracting white also lowers
			// alpha, so adding black, which has alpha 1, raises alpha again on the darker branch.
			if (Random.value < 0.5f)
			{
				this.spr.color += Color.white * 0.3f * Random.value;
			}
			else
			{
				this.spr.color -= Color.white * 0.3f * Random.value;
				this.spr.color += Color.black;
			}

			this.spr.transform.localScale = GalvaroParticleGenerator.RandomBetween(Vector3.one * 0.5f, Vector3.one);
			this.spr.transform.localPosition = GalvaroParticleGenerator.RandomBetween(this.initiator.minStartPosition, this.initiator.maxStartPosition);
			this.spr.transform.localScale = GalvaroParticleGenerator.RandomBetween(this.initiator.minScale, this.initiator.maxScale);
			this.speed = GalvaroParticleGenerator.RandomBetween(this.initiator.minSpeed, this.initiator.maxSpeed);
			this.speedVertical = GalvaroParticleGenerator.RandomBetween(this.initiator.minSpeedVertical, this.initiator.maxSpeedVertical);
			this.distanceleft = this.distance = GalvaroParticleGenerator.RandomBetween(this.initiator.minDistance, this.initiator.maxDistance);
			this.sinPeriod = GalvaroParticleGenerator.RandomBetween(this.initiator.minSinusoidPeriod, this.initiator.maxSinusoidPeriod);
			this.sinAmplitude = GalvaroParticleGenerator.RandomBetween(this.initiator.minSinusoidAplitude, this.initiator.maxSinusoidAplitude);
			this.stratRandomSinus = Random.value * 10f;
			
			this.initiator.listOfObjects.Add(this);
		}

		public void UpdatePosition(float ttime)
		{
			float localSpeed = this.speed * ttime;
			// The phase comes from the distance left, not from time, so the wave repeats over
			// space. Amplitude and both speeds are per second because they are multiplied by the
			// frame time.
			float sinus = Mathf.Sin(this.distanceleft / this.sinPeriod) * this.sinAmplitude * ttime;
			this.spr.transform.localPosition += Vector3.right * localSpeed + Vector3.up * (sinus + this.speedVertical * ttime);
			this.distanceleft -= localSpeed;
			// A finished particle leaves the active list during the generator's loop. The
			// backwards loop in Update keeps that safe.
			if (this.distanceleft <= 0)
			{
				this.initiator.listOfObjects.Remove(this);
				this.initiator.listOfObjectsDeactevated.Add(this);
				this.spr.gameObject.SetActive(false);

			}
			else if (this.distanceleft < 0.1f * this.distance)
			{
				// Fades over the last 10% of the distance. With distance 500, a distanceleft of 20
				// gives 1 - (50 - 20) / 50 = 0.4.
				this.spr.alpha = 1f - (0.1f * this.distance - this.distanceleft) / (0.1f * this.distance);
			}
			else if (this.distanceleft > 0.9f * this.distance)
			{
				// Fades in over the first 10%. With distance 500, a distanceleft of 475 gives 1 -
				// (475 - 450) / 50 = 0.5.
				this.spr.alpha = 1f - (this.distanceleft - 0.9f * this.distance) / (0.1f * this.distance);
			}
			else
				this.spr.alpha = 1f;

		}
	}


	public float minGenerationPeriod = 1f;
	public float maxGenerationPeriod = 2f;

	public int minCountPerGeneration = 1;
	public int maxCountPerGeneration = 2;

	public Vector3 minStartPosition = Vector3.zero;
	public Vector3 maxStartPosition = Vector3.zero;

	public Vector3 minScale = Vector3.zero;
	public Vector3 maxScale = Vector3.zero;

	public float minDistance = 100f;
	public float maxDistance = 1000f;

	public float minSpeedVertical;
	public float maxSpeedVertical;

	public float minSpeed = 1f;
	public float maxSpeed = 1f;

	public float minSinusoidAplitude = 1f;
	public float maxSinusoidAplitude = 100; 
	public float minSinusoidPeriod = 1f;
	public float maxSinusoidPeriod = 100; 

	public List<Sprite> listOfSprites = new List<Sprite>();

	private float timerGeneration;

	public Color colorOfParticles;


	private List<ParticleObject> listOfObjects = new List<ParticleObject>();
	private List<ParticleObject> listOfObjectsDeactevated = new List<ParticleObject>();


	void Update()
	{
			// The timer starts at zero, so the first frame spawns at once.
			this.timerGeneration -= Time.deltaTime;
			if (this.timerGeneration <= 0f)
			{
				this.timerGeneration = GalvaroParticleGenerator.RandomBetween(this.minGenerationPeriod, this.maxGenerationPeriod);

				int localCount = NGUITools.RandomRange(this.minCountPerGeneration, this.maxCountPerGeneration);
				for (int i = 0; i < localCount; i++)
				{
					if (listOfObjectsDeactevated.Count > 0)
					{
						// ReInit removes the particle from the inactive list, so each pass takes a
						// different one.
						listOfObjectsDeactevated[listOfObjectsDeactevated.Count - 1].ReInit();
					}
					else
					{
						new ParticleObject(this);
					}
				}
			}

			int total = this.listOfObjects.Count;

			// Runs backwards because UpdatePosition can remove the current entry, and the lower
			// indices still to be visited are not shifted by that.
			for (int i = total - 1; i >= 0; --i)
			{
				this.listOfObjects[i].UpdatePosition(Time.deltaTime);
			}
	}

	public static float RandomBetween(float a, float b)
	{
		// Linear interpolation by Random.value, so it works whichever bound is larger.
		return a + Random.value * (b - a);
	}

	public static Vector3 RandomBetween(Vector3 a, Vector3 b)
	{
		return new Vector3(GalvaroParticleGenerator.RandomBetween(a.x, b.x), GalvaroParticleGenerator.RandomBetween(a.y, b.y), GalvaroParticleGenerator.RandomBetween(a.z, b.z));
	}
}
