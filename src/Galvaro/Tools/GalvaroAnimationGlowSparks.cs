/*
 * Plays a timed glow-and-sparks effect driven by a normalized time that grows by
 * deltaTime/timeOfAnimation each frame. In the first phase the overlay fades in and spark emission
 * ramps up. In the second phase the transform is scaled by scaleCurve and, if enabled, a one-off
 * spark burst fires and actionOnBang is invoked. After that the overlay fades out over
 * timeOfFinishing, and then everything resets to idle. A start comes from calling Play or from
 * setting isPlayAnim, and OnEnable forces the idle state.
 */
using UnityEngine;

namespace Galvaro.Tools {
	public class GalvaroAnimationGlowSparks : MonoBehaviour {
		[SerializeField]
		private  Transform trScale;
		[SerializeField]
		private  UI2DSprite sprOverlay;
		[SerializeField]
		private ParticleSystem particles;
		[SerializeField]
		private AnimationCurve scaleCurve;
		
		[SerializeField]
		private float timeOfAnimation = 1f;
		[SerializeField]
		private float firstPartPercent = 0.5f;
		[SerializeField]
		private float timeOfFinishing = 0.5f;
		[SerializeField]
		private float countOfSparksMax = 100f;
		[SerializeField]
		private float countOfSparksBang = 250f;
		[SerializeField]
		private bool isWithBangAnimation = true;

		/// <summary>
		/// -1 means idle; 0 to 1 is the main animation, and 1 to 1+timeOfFinishing is the fade-out.
		/// </summary>
		private float currentTime = -1;
		/// <summary>
		/// Other code sets this to request a start; Update consumes it through Play, which clears
		/// it again.
		/// </summary>
		public bool isPlayAnim;
		[System.NonSerialized]
		public System.Action actionOnBang;

		private bool isBangEmited;

		void OnEnable(){
			SetValue (-1);
		}

		void Update () {
			if (isPlayAnim) {
				Play ();
			}

			if(currentTime >=0){
				SetValue (currentTime+Time.deltaTime/timeOfAnimation);
			}
		}

		public void Play(){
			isBangEmited = false;
			isPlayAnim = false;
			currentTime = 0f;
		}

		private void SetValue(float ct){
			currentTime = ct;
			// Any out-of-range time restores the neutral look; OnEnable's -1 lands here on
			// purpose.
			if(currentTime > 1f + timeOfFinishing || currentTime <0f){
				currentTime = -1;
				sprOverlay.alpha = 0;
				particles.enableEmission = false;
				trScale.localScale = Vector3.one;
				isBangEmited = false;
				return;
			}

			if(currentTime < firstPartPercent){
				float val = currentTime / firstPartPercent;
				sprOverlay.alpha = val;
				particles.enableEmission = true;
				particles.emissionRate = val*countOfSparksMax;
				trScale.localScale = Vector3.one;
			}else if(currentTime<1f){
				// Remaps the second phase to 0..1; for example, with firstPartPercent 0.5 and
				// currentTime 0.75, val = 1 - 0.25/0.5 = 0.5.
				float val = 1f - (1f-currentTime) / (1f - firstPartPercent);
				trScale.localScale = scaleCurve.Evaluate(val) * Vector3.one;
				if(isWithBangAnimation){
					// With firstPartPercent 0.5, val reaches 0.8 at currentTime 0.9; isBangEmited
					// limits the burst and callback to one per play.
					if(val >= 0.8f){
						if(!isBangEmited){
							isBangEmited = true;
							particles.Emit((int)countOfSparksBang);
							if(actionOnBang!=null){
								actionOnBang();
							}
						}
						particles.enableEmission = true;
						particles.emissionRate = (1f-val) * countOfSparksBang;
					}else{
						particles.enableEmission = false;
					}
				}else{
					particles.emissionRate = (1f-val) * countOfSparksMax;
				}
			}else{
				// Alpha falls linearly from 1 at ct=1 to 0 at ct=1+timeOfFinishing.
				sprOverlay.alpha = (1f+timeOfFinishing-ct)/timeOfFinishing;
				particles.enableEmission = false;
				trScale.localScale = Vector3.one;
			}
		}
	}
}
