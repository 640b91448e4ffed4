/*
 * One special offer synced from server state: remaining time, used flag and active flag. Its
 * config is looked up by id and may be null, which makes the offer count as free. The displayed
 * time left is the synced value minus the time since the last sync.
 */
using System;
using GameCore.Common;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class SpecialOffer : BaseElement<SpecialOffer>, ISpecialOffer
	{
		[NonSerialized] public readonly Cell<int> _timeLeft = new Cell<int>(0);

		private Cell<bool> _isActive = new Cell<bool>();
		private Cell<bool> _isUsed = new Cell<bool>();
		
		private ICell<int> _timeLeftByTimer;

		public SpecialOffer() {}

		public SpecialOffer(int id) {
			Id = id;
		}

		public SpecialOffer(int id, StateUser.Types.StateSpecialOffer state) : this(id) {
			Id = id;
			OnSync(state);
		}

		public global::GameCore.Data.SpecialOffer Config {
			get {
				return Data.Config.Inst.SpecialOffers.ContainsKey(Id) ? Data.Config.Inst.SpecialOffers[Id] : null;
			}
		}

		public string ProductId {
			get {
				// Reads Config.googleId, so a config entry must exist for this id.
				var product = Profile.Inst.value.SpecialOfferProducts.GetProduct(Config.googleId);
				return product == null ? null : product.Id;
			}
		}
		
		public bool IsFree {
			get {
				return Config == null || Config.group == 0;
			}
		}

		public ICell<int> TimeLeft {
			get {
				// Clamped at zero: a synced value of 120 with 150 elapsed gives 0.
				return _timeLeftByTimer ?? (_timeLeftByTimer = 
				  TimerInstance.Inst.TimeSinceLastSync.Merge(_timeLeft, (timeSinceLastSync, timeLeft) => Math.Max(0, timeLeft - timeSinceLastSync)));
			}
		}

		public ICell<bool> IsActive { get { return _isActive; } }

		public ICell<bool> IsUsed { get { return _isUsed; } }

		public void OnSync(StateUser.Types.StateSpecialOffer state) {
			_timeLeft.value = state.TimeRemaining;
			_isUsed.value = state.Used;
			// Zero remaining time still counts as active; only negative values make the offer
			// inactive.
			_isActive.value = _timeLeft.value >= 0;
		}
	}
}
