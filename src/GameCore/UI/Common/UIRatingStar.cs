/*
 * Holds one rating star's active and background objects and shows or hides the active star through
 * its sprite alpha whenever State is assigned. InitComponents adds a colour fade-in and a scale
 * tween to the active star, both left disabled so a caller can play them later.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace GameCore.UI.Common
{
    [Serializable]
    public class UIRatingStar
    {
        public GameObject activeStar;
        public GameObject backStar;

        private RatingStarState state;

        public TweenColor tc;
        public TweenScale ts;

        public RatingStarState State

        {
            get { return state; }
            set
            {
                state = value;
                // Assigning State is what updates the sprite: Active gives alpha 1, and any other
                // state gives alpha 0.
                SetAlpha(state == RatingStarState.Active);
            }
        }

        public void InitComponents(Color color, AnimationCurve animationCurve)
        {
            // An existing tc makes repeat calls return early, so each star's tweens are added and
            // configured only once.
            if (tc != null)
                return;

            tc = activeStar.AddMissingComponent<TweenColor>();
            tc.animationCurve = animationCurve;
            tc.from = new Color(1, 1, 1, 0);
            tc.to = color;
            tc.duration = 0.4f;
            tc.delay = 0;
            tc.style = UITweener.Style.Once;
            tc.enabled = false;
            
            ts = activeStar.AddMissingComponent<TweenScale>();
            ts.animationCurve = ResourceCollection.TweensCollection.inst.wave;
            ts.from = new Vector3(1.4f, 1.4f, 1.4f);
            ts.to = new Vector3(1.4f, 1.4f, 1.4f);
            ts.duration = 0.4f;
            ts.style = UITweener.Style.Once;
            ts.enabled = false;
        }

        public void SetAlpha(bool isActive)
        {
            // activeStar must carry a UI2DSprite; otherwise GetComponent returns null and this
            // line throws.
            activeStar.GetComponent<UI2DSprite>().alpha = isActive ? 1 : 0;
        }
    }
}
