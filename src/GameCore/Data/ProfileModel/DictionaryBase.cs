/*
 * Generic id-keyed collection of profile elements, saved as a serialized list. Before saving, each
 * item is prepared and copied into the list. After loading, each list entry is added to the
 * dictionary under its own id and then prepared. Lookups return items cast to the outer interface
 * type, and Get creates missing entries on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	

	[Serializable]
	public class DictionaryBase<TSelf, TItem, TOuterItem> : BaseElement<TSelf>, IDictionary<TOuterItem>, IEnumerable<TItem>
		where TSelf : BaseElement<TSelf>, IElement, new()
		where TItem : BaseElement<TItem>, IElement, new()
		where TOuterItem : class, IElement
	{
		[NonSerialized]
		public readonly Dictionary<int, TItem> Elements = new Dictionary<int, TItem>();

		[SerializeField]
		private List<TItem> s_elements;

		public DictionaryBase() {}

		public DictionaryBase(int id) : base(id) {}

		public override void PrepareAfterLoading() {
			base.PrepareAfterLoading();

			// A null or empty list leaves the dictionary untouched.
			if (s_elements == null || s_elements.Count == 0)
				return;

			foreach (var element in s_elements) {
				// Dictionary.Add throws on a duplicate id, so two saved items sharing an id stop
				// loading.
				Elements.Add(element.Id, element);
				element.PrepareAfterLoading();
			}
		}

		public override void PrepareBeforeSaving() {
			// The list is reused and cleared, so after this loop it holds exactly the current
			// items.
			if (s_elements == null) {
				s_elements = new List<TItem>();
			} else {
				s_elements.Clear();
			}
			foreach (var item in Elements.Values) {
				item.PrepareBeforeSaving();
				s_elements.Add(item);
			}
			base.PrepareBeforeSaving();
		}

		public override void PrepareLinksAfterLoading(Profile profile) {
			base.PrepareLinksAfterLoading(profile);
			foreach (var element in Elements.Values) {
				element.PrepareLinksAfterLoading(profile);
			}
		}

		protected virtual void OnNewItemFromGet(TItem item) {

		}

		public TOuterItem Get(int id) {
			if (!Contains(id)) {
				// A new item gets only its id; the hook lets subclasses fill in more before the
				// item is stored.
				var newElement = new TItem { Id = id	};
				OnNewItemFromGet(newElement);

				Elements.Add(id, newElement);
			}
			return Elements[id] as TOuterItem;
		}

		public bool Contains(int id) {
			return Elements.ContainsKey(id);
		}

		public IEnumerator<TItem> GetEnumerator() {
			foreach (var element in Elements.Values) {
				yield return element;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public TOuterItem GetFirstMatch(Func<TOuterItem, bool> predicate) {
			foreach (var element in Elements.Values) {
				if (predicate(element as TOuterItem)) {
					return element as TOuterItem;
				}
			}
			return null;
		}

		public ICollection<TOuterItem> GetAll() {
			var list = new List<TOuterItem>();
			foreach (var element in Elements.Values) {
				list.Add(element as TOuterItem);
			}
			return list;
		}

		public List<TOuterItem> GetAllSortedById(Func<TOuterItem, bool> predicate)	{
			var list = new List<TOuterItem>();
			foreach (var element in Elements.Values) {				
				TOuterItem cast = element as TOuterItem;
				if (predicate(cast)) {
					list.Add(cast);
				}
			}
			// Sorts in ascending id order: for ids 3 and 7, 3 - 7 = -4, so 3 comes first.
			list.Sort((i1, i2) => i1.Id - i2.Id);
			return list;
		}
	}
}
