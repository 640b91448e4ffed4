/*
 * Keeps the listed lights off while this camera culls and renders, then turns them back on
 * afterwards.
 */
using UnityEngine;

namespace GameCore.Tools.LightRendering {
	public class CameraLightDisabler : MonoBehaviour {
		public Light[] lights;

		void OnPreCull() {
			foreach (Light light in lights)
				light.enabled = false;
		}

		void OnPostRender() {
			foreach (Light light in lights)
				light.enabled = true;
		}
	}
}
