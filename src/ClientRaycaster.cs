using System.Collections.Generic;
using System;

using UnityEngine;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using Pathfinding;
using Galvaro.Tools;
using ZergRush.ReactiveUI;

/// <summary>
/// Works out which physics layers block the line of sight from seer to target, as a set of
/// visibility-block flags.
/// </summary>
[Serializable]
public class ClientRaycaster : IRaycaster
{

	[Serializable]
    public class LayerPair
    {
        public PhysicsLayers PhysicsLayer;
        public LayerMask LayerMask;
    }
    public List<LayerPair> LayersMasks;
    public Level level;

    /// <summary>
    /// With useRefs the scene objects are passed directly; otherwise they are looked up in level by
    /// instance id cast to int. Every entry in LayersMasks is tested, and a blocked layer adds its
    /// flag, so an empty list returns None.
    /// </summary>
    public VisibilityBlock Raycast(GameInstance seer, GameInstance target, float distance, bool useRefs = false)
    {
        var visibility = VisibilityBlock.None;
        foreach (var layersMask in LayersMasks)
        {
	        if (useRefs)
	        {
		        if (!GeomUtils.IsTargetVisible(seer, target, layersMask.LayerMask, distance))
		        {
			        visibility |= LevelVisibility.PhysicsLayersToVisibilityBlock(layersMask.PhysicsLayer);
		        }
	        }
	        else
	        {
				if (!GeomUtils.IsTargetVisible((int) seer.instanceId, (int) target.instanceId, level, layersMask.LayerMask, distance))
				{
					visibility |= LevelVisibility.PhysicsLayersToVisibilityBlock(layersMask.PhysicsLayer);
				}
			}
        }			
        return visibility;
    }
}
