/*
 * Create spawns a flashbang prefab above a map point, with power set by its distance to the local
 * player. The shared screen overlay's alpha then rises at 20 per second until it passes power,
 * reverses at a slower rate, and the object destroys itself once alpha drops below zero.
 */
using UnityEngine;
using GameCore.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.UI.Map;

namespace GameCore.Tools.Physic {
	public class Flashlight : MonoBehaviour {
		public float power = 0;
		public bool isStunned;

		UI2DSprite flashbang;
		float deltaIntensity;
		float targetIntensity;
		float decreaseModifier;

		public static void Create(Point at) {
			var go = UI.Prefab.PrefabObject.InstantiatePrefab("Flashbang", null);
			var flashlight = go.AddComponent<Flashlight>();

			// Power is full at distance 0 and zero at 15 or more; for example, 6 units away gives
			// 1 - 6/15 = 0.6.
			flashlight.power = Mathf.Clamp(1f - (LevelController.me as GameInstance).Distance(at) / 15f, 0f, 1f);
			flashlight.isStunned = LevelController.me.stunned.value;

			go.transform.localScale = Vector3.one * 0.3f;
			go.transform.position = GeomUtils.HeightRaycast(at) + Vector3.up * 3;
		}

		void Start() {
			flashbang = UIMap.inst.flashbang;
			flashbang.alpha = 0;

			deltaIntensity = 20f;
			targetIntensity = 1 * power;
			decreaseModifier = !isStunned ? -0.2f : -0.01f;
		}

		void FixedUpdate() {
			if (flashbang.alpha < 0) {
				Destroy(gameObject);
				return;
			}
			if (flashbang.alpha > targetIntensity) {
				// A negative factor turns the rise into a fall: 20 becomes -4 per second, or -0.2
				// when stunned, which makes a far longer fade.
				deltaIntensity *= decreaseModifier;
				flashbang.alpha = targetIntensity;
			}

			flashbang.alpha += deltaIntensity * Time.deltaTime;
		}
	}
}
