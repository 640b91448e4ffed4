/*
 * Shrinks a UIPanel's square clip region from MaxRadius toward MinRadius over the duration of the
 * maniac's flashlight effect. Awake registers the static Inst and hides the object. Init then
 * binds the effect so its active flag shows or hides the object, and each new duration restarts
 * the countdown. Update lerps the clip size from the remaining fraction of that duration.
 */
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.UI.ImageEffects
{
    public class FlashlightCameraEffect : MonoBehaviour
    {
        public float MinRadius = 500;
        public float MaxRadius = 1000;
        public static FlashlightCameraEffect Inst { get; private set; }


        private UIPanel _panel;
        private PlayerObject _maniac;

        private float _maxDuration;
        private float _duration;
        private bool _show;
        private float _maxRad;
        private float _minRad;


        public void Init(PlayerObject maniac)
        {
            this._minRad = MinRadius;
            this._maxRad = MaxRadius;
            this._show = false;

            this._maniac = maniac;
            {
                var flashlightEffect = maniac.PlayerEffects.GetEffect<FlashlightEffect>();
                // Both bindings are added to the maniac's tails, so their lifetime follows that
                // object rather than this component.
                flashlightEffect.active
                                .Bind(gameObject.SetActive)
                                .AddTo(maniac.tails);

                flashlightEffect.durationSync
                                .Bind(cdur =>
                                {
                                    // A positive duration restarts the shrink from the maximum
                                    // radius. Zero or less stops updating, leaving the last clip
                                    // size in place.
                                    if (cdur > 0)
                                    {
                                        this._duration = this._maxDuration = cdur;
                                        this._show = true;
                                    }
                                    else
                                        this._show = false;
                                })
                                .AddTo(maniac.tails);
            }
        }

        private void Awake()
        {
            Inst = this;
            _panel = GetComponent<UIPanel>();
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            Inst = null;
        }

        private void Update()
        {
            if (!_show)
                return;

            this._duration -= Time.deltaTime;

            // Example: remaining 1 of 4 seconds gives t = 0.25, so the radius is 500 + 0.25 * 500
            // = 625. Once the remaining time goes negative, Lerp clamps t and the radius holds at
            // MinRadius.
            var rad = Mathf.Lerp(MinRadius, MaxRadius, this._duration / this._maxDuration);

            // Only the clip width and height change. The region's center is kept.
            _panel.baseClipRegion = new Vector4(_panel.baseClipRegion.x, _panel.baseClipRegion.y, rad, rad);
        }

        private void OnDurationChanged(short cdur)
        {
            if (cdur > 0)
            {
                this._duration = this._maxDuration = cdur;
                this._show = true;
            }
            else
                this._show = false;
        }
    }
}
