/*
 * Holds animation curves for tweens; inst runs a fresh GetComponent on the MainResourcesCollection
 * object every time it is read, with no caching.
 */
using UnityEngine;

namespace ResourceCollection
{
	public class TweensCollection : MonoBehaviour 
	{
        public AnimationCurve curveJump;
        public AnimationCurve wave;
        public AnimationCurve semiWave;
        public AnimationCurve line;

        public static TweensCollection inst
        {
            get
            {
                return MainResourcesCollection.inst.GetComponent<TweensCollection>();
            }
        }
	}
}
