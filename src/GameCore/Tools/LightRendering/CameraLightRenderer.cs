/*
 * UpdateShader makes the attached camera draw every object with the assigned replacement shader.
 */
using UnityEngine;

namespace GameCore.Tools.LightRendering {
	public class CameraLightRenderer : MonoBehaviour {
		public Shader shader;
		Camera camera;

		public void UpdateShader() {
			camera = GetComponent<Camera>();
			camera.SetReplacementShader(shader, string.Empty);
		}
	}
}
