/*
 * Links a cage scene object to its Cage game model. Assigning the model copies the spawn point
 * data and child anchor positions into it, then subscribes view reactions. The lock state switches
 * the collider and the tween, and lock changes play close or open sounds. The opening flag loops a
 * break sound until it clears, and a newly caught player triggers a voice clip chosen by gender.
 * Start registers the controller in a static dictionary keyed by spawn instance id, and OnDestroy
 * removes it. DisableWalkability marks the area around the collider as blocked in the A* graph.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Tools.Physic;
using GameCore.Common.Game.Objects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using Galvaro.Tools;
using ZergRush.ReactiveUI;
using Pathfinding;

public class CageController : MonoBehaviour, IMapObjectController
{
	public TweenRotation TR;
	public Collider collider;
	public SpawnPoint spawnPoint;
	private Cage _cage;
	public Cage cage
	{
		get
		{
			return _cage;
		}
		set
		{
			_cage = value;
		    // The backing field is assigned first because the getter `cage` is read on this line
		    // and below.
		    cage.spawnPoint = spawnPoint.spawnData;
		    // Anchors are stored flat as x, y pairs, so anchors at (1,2) and (3,4) give [1, 2, 3,
		    // 4].
		    cage.spawnPoint.anchorsRaw = new List<float>();

		    var points = gameObject.GetComponentsInChildren<AnchorPoint>();
		    foreach (var point in points)
		    {
		        var p = point.position;
		        cage.spawnPoint.anchorsRaw.Add(p.x);
		        cage.spawnPoint.anchorsRaw.Add(p.y);
		    }

			_cage.locked.Bind(val =>
			{
				// The collider is enabled only while the cage is locked, so an open cage does not
				// block movement.
				collider.enabled = val;

				if (val)
				{
					GalvaroTweensAnimator.PlayFormEnd(TR);
				}
				else
				{
					GalvaroTweensAnimator.PlayFormStart(TR);
				}
			}).AddTo(_cage.tails);
			_cage.locked.ListenUpdates(val =>
			{
				if (val)
				{
					AudioManager.PlayIn3D("game_cage_close", transform);
				}
				else
				{
					AudioManager.PlayIn3D("game_cage_open", transform);
				}
			}).AddTo(_cage.tails);		
			
			// This local is captured by the opening callback, so a later false value stops the
			// same looping source that the true value started.
			AudioSource openingSource = null;
			_cage.opening.Bind(val =>
			{
				if (val)
				{
					AudioManager.PlayIn3D("game_cage_break", transform);
					// The source is read right after PlayIn3D so the loop flag is set on the sound
					// just started.
					openingSource = AudioManager.lastUsedSource;
					openingSource.loop = true;
				}
				else if (openingSource != null)
				{
					openingSource.Stop();
					openingSource = null;
				}
			}).AddTo(_cage.tails);	
			
			_cage.LockedPlayer.ListenUpdates(player =>
			{
				if (player != null)
					AudioManager.PlayIn3D(player.data.isWoman
						                      ? "game_player_caught_cage_woman"
						                      : "game_player_caught_cage_man", transform);
			}).AddTo(_cage.tails);
		}
	}

	/// <summary>
	/// Dictionary.Add throws if two cages share an instance id.
	/// </summary>
	public static Dictionary<string, CageController> cages = new Dictionary<string, CageController>();

	public void ExportPrepare(GameInstance instance)
	{
	}

	public GameObject GetParent()
	{
		return gameObject;
	}

	public GameObject GetGameObject()
	{
	    return spawnPoint.gameObject;
	}

	public SpawnData GetSpawnData()
	{
		// Start is called on the spawn point first, so its spawnData is filled even if the spawn
		// point's own Start has not run yet.
		spawnPoint.Start();
	    return spawnPoint.spawnData;
	}
    
	public void Start()
	{
		cages.Add(GetSpawnData().instanceId, this);
	}

    void OnDestroy()
    {
        cages.Remove(GetSpawnData().instanceId);
    }

    GraphUpdateObject _graphUpdate;

    public void DisableWalkability()
    {
        var collBounds = this.collider.bounds;
        // Bounds.Expand grows the box size by 0.3 on each axis, so the blocked area extends a
        // little past the collider.
        collBounds.Expand(0.3f);

        _graphUpdate = new GraphUpdateObject(collBounds);
        _graphUpdate.setWalkability = false;
        _graphUpdate.modifyWalkability = true;
        AstarPath.active.UpdateGraphs(_graphUpdate);
    }
}
