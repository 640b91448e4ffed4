/*
 * An item with count and unlimited cells set at construction. It also has lazily cached values
 * read from the global profile: its level cell, its config entry, and an unlocked cell derived
 * from the level. The profile instance must exist when these are first read.
 */
using System;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Item : BaseElement<Item>, IItem
	{
		private readonly Cell<int> _count = new Cell<int>();
		private readonly Cell<bool> _unlimited = new Cell<bool>();

		private ICell<int> _level;
		private GameCore.Common.Game.Items.ItemData _config;
		private ICell<bool> _unlocked;

		public Item() { }

		public Item(int id, int count, bool unlimited) : base(id) {
			_count.value = count;
			_unlimited.value = unlimited;
		}

		public Item(int id, StateItem state) : base(id) {}

		public Cell<int> Count { get { return _count; } }

		ICell<int> IItem.Count { get { return Count; } }

		public Cell<bool> Unlimited { get { return _unlimited; } }

		ICell<bool> IItem.Unlimited { get { return Unlimited; } }

		public ICell<int> Level { get { return _level ?? (_level = Profile.Inst.value.GetItemLevelCell(Id)); } }

		public GameCore.Common.Game.Items.ItemData Config {
			get { return _config ?? (_config = Profile.Inst.value.Config.Items[Id]); }
		}

		GameCore.Common.Game.Items.ItemData IItem.Config { get { return Config; } }

		/// <summary>
		/// Level 0 means locked; level 1 and above means unlocked.
		/// </summary>
		public ICell<bool> Unlocked { get { return _unlocked ?? (_unlocked = Level.Map(lvl => lvl > 0)); } }
	}
}
