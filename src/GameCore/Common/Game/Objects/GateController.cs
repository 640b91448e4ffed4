/*
 * Connects a gate scene object to its Gate model and plays feedback chosen by GateType, covering
 * Bunker and Village. Hits, opening progress reaching zero, the open state and the opening phase
 * each play a matching clip, and opening loops its clip until it ends. When the gate opens, it
 * restores walkability saved by DisableWalkability and runs the Open animation at a speed scaled
 * to duration. After 80% of that duration, every current survivor's view ignores the gate
 * collider. The controller is registered by spawn instance id between Start and OnDestroy.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using System;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller;
using GameCore.Tools.Physic;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using ZergRush.ReactiveUI;
using Pathfinding;

namespace GameCore.Common.Game.Objects
{
    public class GateController : MonoBehaviour, IMapObjectController
	{
	    public new Collider collider;
		public SpawnPoint spawnPoint;

        public GateType gateType;

	    /// <summary>
	    /// Because it is NonSerialized, this stays 3 unless code changes it; both the animation
	    /// speed and the collider timing come from it.
	    /// </summary>
	    [NonSerialized]public float duration = 3f;

		private Gate _gate;
		public Gate gate {
            set
            {
                _gate = value;

                _gate.spawnPoint = spawnPoint.spawnData;
                _gate.spawnPoint.anchorsRaw = new List<float>();

                var points = gameObject.GetComponentsInChildren<AnchorPoint>();
                foreach (var point in points)
                {
                    var p = point.position;
                    _gate.spawnPoint.anchorsRaw.Add(p.x);
                    _gate.spawnPoint.anchorsRaw.Add(p.y);
                }

                _gate.hitStream.Listen(val =>
                {
                    // Gate types other than Bunker and Village play no hit sound.
                    switch (gateType)
                    {
                        case GateType.Bunker:
                            AudioManager.PlayIn3D("door_metal_hit", transform);
                            break;
                        case GateType.Village:
                            AudioManager.PlayIn3D("door_gate_hit", transform);
                            break;
                    }
                }).AddTo(_gate.tails);
                
                _gate.openProgress.BindHistoric((prevVal, newVal) =>
                {                 
                    // Only the new value is checked; progress at or below zero plays the break
                    // clip.
                    if (newVal <= 0)
                        switch (gateType)
                        {
                            case GateType.Village:
                                AudioManager.PlayIn3D("game_break_gate_oldgate", transform);
                                break;                                
                            case GateType.Bunker:
                                AudioManager.PlayIn3D("game_break_gate_bigdoor", transform);
                                break;
                        }
                }).AddTo(_gate.tails);                                
                
                _gate.opened.Bind(val =>
                {
                    if (val)
                    {
                        // This has an effect only if DisableWalkability ran earlier on this
                        // controller, because it reuses the GraphUpdateObject stored there.
                        EnableWalkability();
                        
                        // With the default duration of 3, speed is 10 / 3 ≈ 3.33.
                        animator.SetFloat("speed", 10f / duration);
                        animator.Play("Open");
                        
                        // With duration 3, this runs after 2.4 s. The collider stays enabled, and
                        // survivors are set to ignore it instead.
                        Invoke("DisableCollider", duration * 0.8f);
                        switch (gateType)
                        {
                            case GateType.Village:
                                AudioManager.PlayIn3D("game_gate_open_oldgate", transform);
                                break;   
                            case GateType.Bunker:
                                AudioManager.PlayIn3D("game_gate_open_bigdoor", transform);
                                break;                                    
                        }
                    }

                }).AddTo(_gate.tails);
		
		        // This local is captured by the opening callback, so a later false value stops the
		        // looping unlock sound started by true.
		        AudioSource openingSource = null;
		        _gate.opening.Bind( val=>{
                    if (val)
                    {
                        switch (gateType)
                        {
                            case GateType.Bunker:
                                AudioManager.PlayIn3D("game_unlock_gate_bigdoor", transform);
                                break;
                            case GateType.Village:
                                AudioManager.PlayIn3D("game_unlock_gate_oldgate", transform);
                                break;                                
                        }
                        // The source is read right after PlayIn3D so the loop flag is set on the
                        // sound just started.
                        openingSource = AudioManager.lastUsedSource;
                        openingSource.loop = true;
                    }
                     else if (openingSource != null)
                    {
                        openingSource.Stop();
                        openingSource = null;
                    }
		        }).AddTo(_gate.tails);		
            }
        }

	    /// <summary>
	    /// Dictionary.Add in Start throws if two gates share an instance id.
	    /// </summary>
	    public static Dictionary<string, GateController> gates = new Dictionary<string, GateController>();

		public void ExportPrepare(GameInstance instance)
		{
		}

		public GameObject GetParent()
		{
			// Unlike the cage and door controllers, this returns the parent object, so the gate
			// must have a parent transform.
			return transform.parent.gameObject;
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

        public Animator animator;

		void Start()
		{
            gates.Add(GetSpawnData().instanceId, this);
		}

		void OnDestroy()
		{
            gates.Remove(GetSpawnData().instanceId);
		}

		void DisableCollider()
		{
            // Only survivors in the level when this runs are covered; each one's view is told to
            // ignore the gate collider.
            foreach (var player in LevelController.level.survivors)
            {
                var moveController = LevelController.GetMoveController(player.instanceId);
                moveController.ViewsController.IgnoreCollision(collider);
            }
		}

        GraphUpdateObject _graphUpdate;

        public void EnableWalkability()
        {
            if (_graphUpdate == null)
                return;

            // The same update object and bounds are reapplied with walkability set to true, which
            // reverses DisableWalkability.
            _graphUpdate.setWalkability = true;
            AstarPath.active.UpdateGraphs(_graphUpdate);
        }

        public void DisableWalkability()
        {
            var collBounds = this.collider.bounds;
            // Bounds.Expand grows the box size by 0.3 on each axis.
            collBounds.Expand(0.3f);

            _graphUpdate = new GraphUpdateObject(collBounds);
            _graphUpdate.setWalkability = false;
            _graphUpdate.modifyWalkability = true;
            AstarPath.active.UpdateGraphs(_graphUpdate);
        }
    }
}
