/*
 * A single map entry with a reactive unlocked flag and lazily resolved config data. The flag is
 * persisted through the s_unlocked mirror around save and load.
 */
using System;
using GameCore.Data;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Map : BaseElement<Map>, IMap, IElement, ISerializable
	{
		[SerializeField]
		bool              s_unlocked;
		[NonSerialized]
		public readonly Cell<bool> Unlocked = new Cell<bool>();

			
		public Map()
		{
		}

		public Map(int id)
			: base(id)
		{
		}
		
		/// <summary>
		/// The state's contents are not read; being present in server state is enough to unlock the
		/// map.
		/// </summary>
		public Map(int id, StateMap state)
		: base(id)
		{
			Unlocked.value = true;
		}
		
		ICell<bool> IMap.Unlocked => Unlocked;
		
		MapData _mapData;

		public MapData Data
		{
			// Looked up once from Config by Id and cached for later reads.
			get { return _mapData ?? (_mapData = Config.Inst.Maps[Id]); }
		}
		
		public override void PrepareAfterLoading()
		{
			base.PrepareAfterLoading();
			Unlocked.value    = s_unlocked;
		}

		public override void PrepareBeforeSaving()
		{
			s_unlocked    = Unlocked.value;
			base.PrepareBeforeSaving();
		}
		
		public void OnSync(StateMap state)
		{
			Unlocked.value = true;
		}
	}
}
