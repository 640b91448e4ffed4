/*
 * Tracks special offers keyed by id. Each sync rebuilds the list of active offers, the free offer,
 * the shared time-left cell and the has-active flag, then signals the update stream. Offers are
 * updated in place or added. Entries missing from a sync stay in the collection but are left out
 * of the active list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class SpecialOffers : DictionaryBase<SpecialOffer, SpecialOffer, ISpecialOffer>, ISpecialOffers
	{
		private EmptyStream _updateStream = new EmptyStream();
		private Cell<bool> _hasActiveOffers = new Cell<bool>();
		private Cell<ISpecialOffer> _freeOffer = new Cell<ISpecialOffer>();
		private Cell<int> _timeLeft = new Cell<int>();
		private List<ISpecialOffer> _offers = new List<ISpecialOffer>();

		public SpecialOffers() {}

		public IEmptyStream UpdateStream { get { return _updateStream; } }

		public ICell<bool> HasActiveOffers { get { return _hasActiveOffers; } }

		public ICell<ISpecialOffer> FreeOffer { get { return _freeOffer; } }

		public ICell<int> TimeLeft { get { return _timeLeft; } }

		public List<ISpecialOffer> GetOffers() {
			return _offers;
		}

		public ISpecialOffer GetOffer(int id) {
			return Get(id);
		}

		public void OnSync(Google.Protobuf.Collections.MapField<int, StateUser.Types.StateSpecialOffer> offers) {
			_offers.Clear();
			var hasActiveOffers = false;
			foreach (var offerKv in offers) {
				if (Elements.ContainsKey(offerKv.Key)) {
					Elements[offerKv.Key].OnSync(offerKv.Value);
				} else {
					Elements.Add(offerKv.Key, new SpecialOffer(offerKv.Key, offerKv.Value));
				}
				var newOffer = Elements[offerKv.Key];
				// Only active offers feed the list, the free offer and the time-left cell.
				if (newOffer.IsActive.value) {
					_offers.Add(newOffer);
					if (newOffer.IsFree) {
						_freeOffer.value = newOffer;
					} else {
						// With several paid active offers, the last one iterated supplies the
						// time-left input.
						_timeLeft.SetInputCell(newOffer.TimeLeft);
					}
					hasActiveOffers = true;
				}
			}
			// Sorted by config group, with a missing config treated as group 0, so free offers
			// come first.
			_offers = _offers.OrderBy(val => val.Config == null ? 0 : val.Config.group).ToList();       
			_hasActiveOffers.value = hasActiveOffers;
			// Listeners are signalled only after every derived value is updated.
			_updateStream.Send();
		}
	}
}
