/*
 * Binds an exit scene object to its Exit model. Assigning the exit copies the spawn point data
 * into the model and rebuilds its anchor list from the x and y of child AnchorPoints. The
 * controller sits in the static exits dictionary, keyed by spawn instance id, from Start until
 * OnDestroy.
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
using ZergRush.ReactiveUI;
using Pathfinding;

public class ExitController : MonoBehaviour, IMapObjectController
{
    public SpawnPoint spawnPoint;
	private Exit _exit;
	public Exit exit
	{
		set
		{
			_exit = value;
			
			_exit.spawnPoint = spawnPoint.spawnData;
			// The anchor list is replaced, not appended to, so assigning the model again does not
			// duplicate anchors.
			_exit.spawnPoint.anchorsRaw = new List<float>();
			
			var points = gameObject.GetComponentsInChildren<AnchorPoint>();
			foreach (var point in points)
			{
				var p = point.position;
				_exit.spawnPoint.anchorsRaw.Add(p.x);
				_exit.spawnPoint.anchorsRaw.Add(p.y);
			}
		}
	}

	public static Dictionary<string, ExitController> exits = new Dictionary<string, ExitController>();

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
		// This fills spawnData first, so the key used by Start and OnDestroy is ready.
		spawnPoint.Start();
        return spawnPoint.spawnData;
    }

	public void Start()
	{
		exits.Add(GetSpawnData().instanceId, this);
	}

    void OnDestroy()
    {
        exits.Remove(GetSpawnData().instanceId);
    }
}
