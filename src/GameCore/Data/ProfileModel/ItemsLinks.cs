/*
 * Collection of items keyed by item id and filled from server state. Known ids only get their
 * count updated; new ids are added as fresh items with count and unlimited flag.
 */
using System;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{

	
	[Serializable]
	public class ItemsLinks : DictionaryBase<ItemsLinks, Item, IItem>, IItemsLinks
	{
		public ItemsLinks() {}

		public void OnSync(
			Google.Protobuf.Collections.MapField<int, StateItem> items
		) {

			foreach (var kvItem in items) {
				var item = new Item(kvItem.Value.Id, kvItem.Value.Count, kvItem.Value.Unlimited);
				if (Elements.ContainsKey(kvItem.Value.Id)) {
					Elements[kvItem.Value.Id].Count.value = item.Count.value;
				} else {
					Elements.Add(kvItem.Value.Id, item);
				}
			}
		}
	}

}
