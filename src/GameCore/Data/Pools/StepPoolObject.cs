/*
 * Shows and fades the pooled visual for a Step. On creation it spawns the steps prefab and starts
 * a per-frame coroutine on the level controller. CheckVisibility sets a target alpha from the
 * local player's vision range and a visibility test. While the object is locked, the coroutine
 * eases the alpha toward that target, and SetAlpha blends the material, unlocking and deactivating
 * the object once the step's time is over and it has faded out.
 */
using System.Collections;
using GameCore.Common.Game;
using GameCore.Data.MapObjects;
using GameCore.Prefabs;
using UnityEngine;

namespace GameCore.Data.Pools {
	public class StepPoolObject : PoolObject<StepPoolObject> {
		public Step step;
		public GameObject gameObject;
		public SpriteRenderer sprite;
		public Material material;
		private float _alpha;
		private float _targetAlpha;
		public float alphaDamping = 2f;

		protected override void Init() {
			Steps steps = LevelController.instance.levelData.steps;
			this.gameObject = UnityEngine.Object.Instantiate<GameObject>(steps.prefab, steps.parent);
			this.sprite = gameObject.GetComponentInChildren<SpriteRenderer>();
			// The shared material is kept as the fully visible blend source.
			this.material = this.sprite.sharedMaterial;
			LevelController.instance.StartCoroutine(this.CheckVisibilityCoro());
		}

		public void CheckVisibility() {
			PlayerObject player = LevelController.me;
			VisibilityBlock visibility;
			float distance = player.Distance(this.step);
			if (distance > player.data.visionDistance) {
				visibility = VisibilityBlock.transparent;
			} else {
				visibility = LevelController.level.LevelVisibility.GetVisibility(player, this.step, player.data.visionDistance, true);
			}
			// Any opaque, wall or transparent bit hides the step, so out-of-range steps fade out.
			bool visible = ((visibility & (VisibilityBlock.opaque | VisibilityBlock.wall | VisibilityBlock.transparent)) == VisibilityBlock.None);
			this._targetAlpha = !visible ? 0f : 1f;
		}

		public void SetAlpha(float alpha) {
			this._alpha = alpha;
			// For example, alpha 0.25 blends 75% toward emptyMaterial.
			this.sprite.material.Lerp(this.material, LevelController.instance.emptyMaterial, 1f - this._alpha);
			if (this.step.time <= 0f && this._alpha < 0.01f) {
				this.Unlock();
				this.gameObject.SetActiveSafe(false);
			} else {
				this.gameObject.SetActiveSafe(true);
			}
		}

		public void Hide() {
			this._targetAlpha = 0f;
		}

		private IEnumerator CheckVisibilityCoro() {
			while (true) {
				if (base.isLocked) {
					// At damping 2 and 60 fps, each frame closes about 3.3% of the remaining gap.
					this._alpha = Mathf.Lerp(this._alpha, this._targetAlpha, this.alphaDamping * Time.deltaTime);
					this.SetAlpha(this._alpha);
				}
				yield return null;
			}
		}
	}
}
