/*
 * Drives a generator's view from its Generator model. Assigning the model subscribes the explosion
 * effect, a hit sound and, once the level is ready, a looping repair sound tied to whether the
 * generator is a Repair target. If an animator is set, the repaired state also toggles the
 * animator and fog, and assigning then activates the object. Start registers the generator, spawns
 * a not-working effect as a child and ends by deactivating the object. FixedUpdate polls the
 * repaired state every physics step to switch between the not-working effect and a looping work
 * sound.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore.Common.Game.Controller;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.UI.Prefab;
using GameCore.Tools.Physic;
using GameCore.Data.MapObjects;
using GameCore.Data;
using GameCore.Tools;
using ZergRush.ReactiveUI;

namespace GameCore.Common.Game.Objects
{
    public class GeneratorController : MonoBehaviour, IMapObjectController
    {
        private Generator _generator;
        public SpawnPoint spawnPoint;

        public Collider collider;
        public Animator animator;
        public GameObject fogParticle;
        
        /// <summary>
        /// Ensures the work loop starts only once per repaired period; it is reset whenever the
        /// generator is not repaired.
        /// </summary>
        private bool isAddedSound;

        public static Dictionary<string, GeneratorController> generators = new Dictionary<string, GeneratorController>();
        
        private Particles.GeneratorEffectsController effect;
        private AudioSource soundSource;
        
        public Generator generator {
            set {
                _generator = value;
                // AnimationExplode gets the stream's bool, which chooses between the repair and
                // break explosion clips.
                _generator.explodeStream.Listen(AnimationExplode);
                
                _generator.spawnPoint = spawnPoint.spawnData;
                _generator.spawnPoint.anchorsRaw = new List<float>();

                var points = gameObject.GetComponentsInChildren<AnchorPoint>();
                foreach (var point in points)
                {
                    var p = point.position;
                    _generator.spawnPoint.anchorsRaw.Add(p.x);
                    _generator.spawnPoint.anchorsRaw.Add(p.y);
                }

                _generator.hitStream.Listen(val =>
                {                    
                    AudioManager.PlayIn3D("game_hit_generator", transform);
                });

                _generator.level.ReadyStream.Bind(ready =>
                {
                    // The Repair-target subscription is created only when ReadyStream reports
                    // true. Each one gets its own repairingSource, which it stops when the
                    // generator stops being a target.
                    if (ready)
                    {
                        AudioSource repairingSource = null;
                        var targetAbilityIndicator = _generator.level.LevelAbilities.IsTargetOfAbility<Repair>(_generator);
                        targetAbilityIndicator.Bind(val=>{
                            if(val)
                            {
                                AudioManager.PlayIn3D("game_repair_generator", transform);
                                // The source is read right after PlayIn3D so the loop flag is set
                                // on the repair sound just started.
                                repairingSource = AudioManager.lastUsedSource;
                                repairingSource.loop = true;
                            }
                            else if(repairingSource != null)
                            {
                                repairingSource.Stop();
                                repairingSource = null;
                            }
                        }).AddTo(_generator.tails);
                    }
                }).AddTo(_generator.tails);
                
                // This activates the object that Start deactivates.
                gameObject.SetActiveSafe(true);

                // Without an animator, the repaired state still drives the effect and sound in
                // FixedUpdate, but there is no animation or fog.
                if (animator != null)
                {
                    _generator.repaired.Bind(b =>
                    {
                        animator.enabled = b;
                        fogParticle.SetActiveSafe(b);
                        // The Enable animation plays only on a true value; a false value simply
                        // stops the animator and hides the fog.
                        if (b) animator.Play("Enable");
                    }).AddTo(_generator.tails);
                }
            }
        }

        public void ExportPrepare(GameInstance instance)
        {
        }

        public GameObject GetParent()
        {
            return this.transform.parent.gameObject;
        }

        public GameObject GetGameObject()
        {
            return spawnPoint.gameObject;
        }

        public SpawnData GetSpawnData()
        {
			spawnPoint.Start();
            return spawnPoint.spawnData;
        }

        void Start()
        {            
            generators.Add(GetSpawnData().instanceId, this);
            // The not-working effect is created as a child of this transform and shown at once.
            effect = PrefabObject.InstantiatePrefab("effect_GeneratorNotWorking", transform).GetComponent<Particles.GeneratorEffectsController>();
            effect.gameObject.transform.gameObject.SetActiveSafe(true);
            gameObject.SetActiveSafe(false);
        }

        void OnDestroy()
        {
            generators.Remove(GetSpawnData().instanceId);
        }

	    void FixedUpdate()
	    {
		    // Polling stops while there is no level, while it is disposing, or before a model has
		    // been assigned.
		    if (LevelController.level == null)	
			    return;		

		    if (LevelController.level.Disposing)
			    return;		
		    
		    if (_generator == null)
				return;
	    
			if (!_generator.repaired.value)
			{
				// Resetting the flag lets AddSound start a new loop the next time the generator is
				// repaired.
				isAddedSound = false;
				
				if (soundSource != null)
				{
					soundSource.Stop();
					soundSource = null;
				}

				if (effect != null)
				{
					effect.Play();
				}

				return;
			}

			if (effect != null)
			{
				effect.Stop();
			}

			// This is called every step while repaired, and the isAddedSound flag turns the extra
			// calls into no-ops.
			AddSound();
	    }

		private void AddSound()
		{
			if (isAddedSound)
				return;
			
			isAddedSound = true;
			
			AudioManager.PlayIn3D("game_generator_work", transform);
			// The source is kept so FixedUpdate can stop it when the generator stops being
			// repaired.
			soundSource = AudioManager.lastUsedSource;
			soundSource.loop = true;
		}

        public void AnimationExplode(bool notify)
        {
            // The explosion effect is parented to the spawn point and placed 0.5 units above it
            // with no rotation.
            var effect = PrefabObject.InstantiatePrefab("effect_Explode", spawnPoint.transform);
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.up * 0.5f;
            effect.transform.localEulerAngles = Vector3.zero;
            effect.SetActiveSafe(true);

            AudioManager.PlayIn3D(notify ? "game_repair_generator_explosion" : "game_break_generator_explosion", spawnPoint.transform); 
        }
    }
}
