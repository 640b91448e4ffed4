/*
 * Links a chest object in the scene to a Chest game-data instance. Start registers the controller
 * in the static chests map under its spawn instance id and hides the object. Later, assigning the
 * chest property copies spawn data, anchor points and role into the instance, shows the object
 * again and subscribes the animator to unlock and open changes. DisableWalkability marks the
 * collider's area as blocked in the A* pathfinding graph.
 */
using System.Collections.Generic;
using GameCore.Common.Game.Objects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using GameCore.Tools.Physic;
using GameCore.UI;
using GameCore.UI.Common;
using UnityEngine;

public class ChestController : MonoBehaviour, IMapObjectController
{
	public Animator animator;
	public new Collider collider;
	public Role role;

	public SpawnPoint spawnPoint;
	Chest _chest;

	public void ExportPrepare(GameInstance instance)
	{
		(instance as Chest).role = role;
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
		spawnPoint.Start();
		return spawnPoint.spawnData;
	}

	/// <summary>
	/// Registry keyed by spawn-data instanceId. Start adds the controller and OnDestroy removes it,
	/// so other code can find a chest's controller by id while it exists.
	/// </summary>
	public static Dictionary<string, ChestController> chests = new Dictionary<string, ChestController>();

	public Chest chest
	{
		set
		{
			_chest = value;

			_chest.spawnPoint = spawnPoint.spawnData;
			// Anchors are flattened into pairs of x and y; anchors at (1,2) and (3,4) give
			// [1,2,3,4]. The list is replaced each time, so reassigning does not append to old
			// values.
			_chest.spawnPoint.anchorsRaw = new List<float>();

			var anchors = gameObject.GetComponentsInChildren<AnchorPoint>();
			foreach (var anchor in anchors)
			{
				var position = anchor.position;
				_chest.spawnPoint.anchorsRaw.Add(position.x);
				_chest.spawnPoint.anchorsRaw.Add(position.y);
			}

			_chest.role = role;

			gameObject.SetActiveSafe(true);

			if (animator != null)
			{
				// Both subscriptions are registered through AddTo on the chest's tails, so their
				// lifetime is tied to that Chest instance rather than to this controller.
				_chest.unlockProgress.ListenUpdates(val =>
				{
					// Only the maniac plays the kick animation as unlock progress changes.
					if (role == Role.Maniac)
					{
						animator.Play("Kick");
					}
				}).AddTo(_chest.tails);

				_chest.opened.Bind(val =>
				{
					if (val)
					{
						animator.Play("Open");
					}
				}).AddTo(_chest.tails);
			}
		}
	}

	void Start()
	{
		// GetSpawnData runs spawnPoint.Start() first so that spawnData is filled before its id is
		// read. Dictionary.Add throws if another controller already registered the same id.
		chests.Add(GetSpawnData().instanceId, this);
		gameObject.SetActiveSafe(false);
	}

	void OnDestroy()
	{
		chests.Remove(GetSpawnData().instanceId);
	}

	Pathfinding.GraphUpdateObject _graphUpdate;

	public void DisableWalkability()
	{
		var bounds = collider.bounds;
		// Bounds.Expand grows the box size by 0.3 on each axis, so the blocked area reaches
		// slightly past the collider.
		bounds.Expand(0.3f);
		// modifyWalkability must be true for setWalkability = false to be applied to the graph
		// nodes inside the bounds.
		_graphUpdate = new Pathfinding.GraphUpdateObject(bounds) {setWalkability = false, modifyWalkability = true};
		AstarPath.active.UpdateGraphs(_graphUpdate);
	}
}
