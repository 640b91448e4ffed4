/*
 * Keeps the player's daily bonuses in sync with server state and exposes which one can be claimed
 * now. DailyBonus wraps one entry's used flag in a reactive cell, filled from either a daily-bonus
 * or a special-offer state record. DailyBonuses keeps its entries across syncs and rebuilds the
 * ordered list on each OnSync. It then publishes the current offer, its index and whether any
 * unused offer exists, and fires UpdateStream last so listeners read a consistent set of values.
 */
using System.Collections.Generic;
using GameCore.Net.Rest;
using SpecialOfferInfo = GameCore.Net.Rest.StateUser.Types.StateSpecialOffer;
using DailyBonusInfo = GameCore.Net.Rest.StateUser.Types.StateDailyBonus;

namespace GameCore.Data.ProfileModel
{
	[System.Serializable]
	public class DailyBonus : BaseElement<DailyBonus>, IDailyBonus
	{
		private Cell<bool> _isUsed = new Cell<bool>();

		public DailyBonus() { }

		public DailyBonus(int id)
		{
			Id = id;
		}

		public DailyBonus(int id, DailyBonusInfo state) : this(id)
		{
			Id = id;
			OnSync(state);
		}

		public DailyBonus(int id, SpecialOfferInfo state) : this(id)
		{
			Id = id;
			OnSync(state);
		}

		/// <summary>
		/// Looks up the special-offer config by this entry's Id, so that Id must exist in the
		/// SpecialOffers table.
		/// </summary>
		public GameCore.Data.SpecialOffer Config { get { return GameCore.Data.Config.Inst.SpecialOffers[Id]; } }
		public ICell<bool> IsUsed { get { return _isUsed; } }

		public void OnSync(SpecialOfferInfo state)
		{
			_isUsed.value = state.Used;
		}

		public void OnSync(DailyBonusInfo state)
		{
			_isUsed.value = state.Used;
		}
	}


	[System.Serializable]
	public class DailyBonuses : DictionaryBase<DailyBonus, DailyBonus, IDailyBonus>, IDailyBonuses
	{
		private List<IDailyBonus> _offers = new List<IDailyBonus>();
		private EmptyStream _updateStream = new EmptyStream();

		Cell<bool> _hasActiveOffers = new Cell<bool>();
		public ICell<bool> HasActiveOffers { get { return _hasActiveOffers; } }

		public int CurrentOfferId { get; private set; }

		Cell<IDailyBonus> _currentOffer = new Cell<IDailyBonus>();
		public ICell<IDailyBonus> CurrentOffer { get { return _currentOffer; } }

		public IEmptyStream UpdateStream { get { return _updateStream; } }

		public List<IDailyBonus> GetOffers()
		{
			return _offers;
		}

		public IDailyBonus GetOffer(int id)
		{
			return Get(id);
		}

		public void OnSync(IEnumerable<DailyBonusInfo> offers)
		{
			_offers.Clear();
			bool found = false;
			IDailyBonus tmp = null;
			foreach (var offerState in offers)
			{
				if (Elements.ContainsKey(offerState.Id))
					Elements[offerState.Id].OnSync(offerState);
				else Elements.Add(offerState.Id, new DailyBonus(offerState.Id, offerState));
				// Read back from the dictionary so that updated and newly added entries are
				// handled the same way.
				DailyBonus currentOffer = Elements[offerState.Id];
				_offers.Add(currentOffer);
				// The current offer is the first unused one in server order: used, used, unused
				// gives index 2. If all are used, tmp ends as the last entry and found stays
				// false. If the input is empty, tmp is null and IndexOf returns -1.
				if (!found)
				{
					tmp = currentOffer;
					if (!currentOffer.IsUsed.value)
						found = true;
				}
			}
			CurrentOfferId = _offers.IndexOf(tmp);
			_currentOffer.value = tmp;
			_hasActiveOffers.value = found;
			_updateStream.Send();
		}
	}
}
