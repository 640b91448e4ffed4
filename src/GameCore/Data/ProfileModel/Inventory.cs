using System;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{

	[Serializable]
	public class Inventory : DictionaryBase<Inventory, ItemSlot, IItemSlot>, IInventory
	{
		/// Сделан НЕ таким же, как у Dictionary<int, Item> вариант в целях бау, 
		/// чтобы не было состояния, когда под одним ключом одно, а внутри Item другое 
		public Inventory() : base() {}

		/// <summary>
		/// Only a null Object counts as empty here, unlike IsEmpty, which also treats Id 0 as
		/// empty.
		/// </summary>
		public IItemSlot GetFirstEmptySlot() {
			foreach (var s in Elements.Values) {
				if (s.Object.value != null) continue;
				return s;
			}
			return null;
		}

		/// <summary>
		/// With links, slots share the Item instances from ItemsLinks; without links, each sync
		/// creates new Items.
		/// </summary>
		public void OnSync(
			Google.Protobuf.Collections.MapField<int, StateItem> items,
			ItemsLinks links = null
		) {
			// Every slot is cleared first, so a slot missing from the server map ends up empty.
			foreach (var slot in Elements.Values) {
				slot.Object.value = null;
			}

			foreach (var kvItem in items) {
				var item = links == null ?
					new Item(kvItem.Value.Id, kvItem.Value.Count, kvItem.Value.Unlimited) :
					(Item) links.Get(kvItem.Value.Id);
				if (Elements.ContainsKey(kvItem.Key))
				{
					// A slot stored under a key that differs from its own Id is replaced by a
					// fresh slot.
					if (Elements[kvItem.Key].Id == kvItem.Key) {
						Elements[kvItem.Key].Object.value = item;
					} else {
						Elements[kvItem.Key] = new ItemSlot(kvItem.Key);
						Elements[kvItem.Key].Object.value = item;
					}
				}
				else
				{
					var model = new ItemSlot(kvItem.Key);
					model.Object.value = item;
					Elements.Add(kvItem.Key, model);
				}
			}
		}
	}
}
