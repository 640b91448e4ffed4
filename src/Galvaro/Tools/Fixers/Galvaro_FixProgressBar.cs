/*
 * Calls ForceUpdate every frame on the sibling UIProgressBar, which is looked up once and then
 * cached.
 */
using UnityEngine;

namespace Galvaro.Tools.Fixers {
	public class Galvaro_FixProgressBar : MonoBehaviour {

		UIProgressBar progressValue;

		UIProgressBar progress {
			get {
				if (progressValue==null) {
					progressValue = GetComponent<UIProgressBar>();
				}
				return progressValue;
			}
		}

		void Update () {
			progress.ForceUpdate();
		}
	}
}
