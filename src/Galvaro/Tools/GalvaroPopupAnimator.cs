/*
 * Builds and drives a show and hide animation for a popup. Awake adds a scale tween and an alpha
 * tween to this object, plus an optional alpha tween on a darkened background. OnEnable plays them
 * from the start. Hide plays them toward the end and, when the scale tween finishes near zero,
 * deactivates the popup or the chosen object.
 */
namespace Galvaro.Tools
{
	using UnityEngine;
	using ResourceCollection;

	public class GalvaroPopupAnimator: MonoBehaviour
	{
		private const float duration = 0.2f;
		private const float darkAlphaValue = 0.94f;

		public UIWidget wgtDarkAlphaBackground;
		public GameObject objDeactivateOnHide;

		public float darkMultiplyer = 1f;

		bool isAwaked;
		
		private TweenScale TS;
		private TweenAlpha TA;
		private TweenAlpha TA_background;

		/// <summary>
		/// Guarded so that OnEnable or Hide can build the tweens before Unity's Awake runs, without
		/// adding them twice.
		/// </summary>
		void Awake()
		{
			if (isAwaked)
			{
				return;
			}

			isAwaked = true;

			if (this.TS == null)
			{
				TS = NGUITools.AddMissingComponent<TweenScale>(this.gameObject);
				TA = NGUITools.AddMissingComponent<TweenAlpha>(this.gameObject);
				
				TS.from = Vector3.zero;
				TS.to = Vector3.one;
				TS.duration = duration;
				TS.animationCurve = TweensCollection.inst.curveJump;

				TA.from = 0f;
				TA.to = 1f;
				TA.duration = duration;
				TA.animationCurve = TweensCollection.inst.semiWave;

				if (this.wgtDarkAlphaBackground != null)
				{
					this.TA_background = NGUITools.AddMissingComponent<TweenAlpha>(this.wgtDarkAlphaBackground.gameObject);
					this.TA_background.from = 0f;
					// darkMultiplyer is read only here, so changing it after the first Awake does
					// not change the background's target alpha.
					this.TA_background.to = darkAlphaValue * this.darkMultiplyer;
					this.TA_background.duration = duration;
					this.TA_background.animationCurve = TweensCollection.inst.semiWave;
				}
			}
		}

		void OnEnable()
		{
			Awake();

			// Removes any deactivate callback left by an earlier Hide, so showing again cannot
			// immediately hide the popup.
			this.TS.onFinished.Clear();
			GalvaroTweensAnimator.PlayFormStart(this.TS, this.TA, this.TA_background);
		}

		public void Hide()
		{
			Awake();

			// An enabled scale tween means an animation is still running, so Hide is ignored then.
			if (TS.enabled)
			{
				return;
			}

			GalvaroTweensAnimator.PlayFormEnd(this.TS, this.TA, this.TA_background);

			TS.onFinished.Clear();
			EventDelegate.Add(TS.onFinished, 
				delegate()
				{
					// Only a finish near factor 0, where the scale is back near zero, deactivates
					// the popup. A finish at the shown end leaves it active.
					if (TS.tweenFactor < 0.1f)
					{
						if (this.objDeactivateOnHide == null)
							ReactiveUI.SetActiveSafe(this.gameObject, false);
						else
							ReactiveUI.SetActiveSafe(this.objDeactivateOnHide, false);

						TS.onFinished.Clear();
					}
				});
		}
	}
}
