using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.Common.Game.Objects
{
	/// <summary>
	/// Exposes the object and its parent as separate GameObjects, plus spawn data.
	/// </summary>
	public interface IMapObjectController
	{
		void ExportPrepare(GameInstance instance);
		GameObject GetParent();
		GameObject GetGameObject();
		SpawnData GetSpawnData();
	}
}
