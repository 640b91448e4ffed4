/*
 * Calls ForceUpdate every frame on the sibling UISlider, which is looked up on first use and then
 * cached.
 */
using UnityEngine;

namespace Galvaro.Tools.Fixers {
	public class Galvaro_FixSlider : MonoBehaviour {

		UISlider progressValue;

		UISlider progress {
			get {
				if (progressValue==null) {
					progressValue = GetComponent<UISlider>();
				}
				return progressValue;
			}
		}

		void Update () {
			progress.ForceUpdate();
		}
	}
}
