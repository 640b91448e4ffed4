/*
 * An upgrade identified by type and data with a countdown, saved through serialized copies of
 * those three values. An upgrade from server state shows a time left reduced by the time since the
 * last sync. An upgrade built by Create is forced: its time left is the stored value, and its skip
 * price adds a start price converted from silver. The cells for activity, readiness and skip price
 * are built lazily and cached.
 */
using System;
using GameCore.Common;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Upgrade : BaseElement<Upgrade>, IUpgrade
	{
		[NonSerialized] public readonly Cell<int> _type = new Cell<int>(0);

		[NonSerialized] public readonly Cell<int> _data = new Cell<int>(0);

		[NonSerialized] public readonly Cell<int> _timeLeft = new Cell<int>(0);

		[SerializeField] private int s_type;

		[SerializeField] private int s_data;

		[SerializeField] private int s_timeLeft;

		private bool _isForced;

		private int _startPrice;

		private ICell<int> _timeLeftByTimer;

		private ICell<bool> _isActive;

		private ICell<int> _skipPrice;

		private ICell<bool> _isReady;

		public Upgrade() {}

		public Upgrade(int id) : base(id) {}

		public Upgrade(int id, StateUpgrade state) : this(id) {
			OnSync(state);
		}

		public static Upgrade Create(UpgradeType type, int data, int timeLeft, int startPriceSilver) {
			var result = new Upgrade();
			result._isForced = true;
			result._type.value = (int) type;
			result._data.value = data;
			result._timeLeft.value = timeLeft;
			float silverToGoldCoef = GameCore.Data.Config.Inst.GetCommonProp (GameCore.Data.CommonProp.BuyWovForSilverGoldCoef);
			// Rounded up: a start price of 100 silver at coefficient 30 gives ceil(3.33) = 4.
			result._startPrice = (int) Math.Ceiling (startPriceSilver / silverToGoldCoef);
			return result;
		}

		private int skipPrice {
			get { return GameCore.Data.Config.Inst.GetCommonProp(GameCore.Data.CommonProp.SkipUpgradePrice); }
		}

		public ICell<int> Type { get { return _type; } }

		public ICell<int> Data { get { return _data; } }

		public ICell<int> TimeLeft {
			get {
				// Not clamped, so the value can go below zero, which IsReady treats as ready.
				return _timeLeftByTimer ?? (_timeLeftByTimer = _isForced
					? _timeLeft
					: TimerInstance.Inst.TimeSinceLastSync.Merge(_timeLeft, (timeSinceLastSync, timeLeft) => timeLeft - timeSinceLastSync));
			}
		}

		public ICell<bool> IsActive {
			// Active needs both type and data to be positive.
			get { return _isActive ?? (_isActive = Type.Merge(Data, (type, data) => type > 0 && data > 0)); }
		}

		public bool IsMatching(UpgradeType type, int data) {
			return (int) type == _type.value && data == _data.value;
		}

		public ICell<int> SkipPrice {
			get {
				return _skipPrice ?? (_skipPrice = TimeLeft.Map(val => {
					// With skipPrice 10 and 5400 time left, ceil(54000 / 3600) = 15. Any time left
					// at or below zero gives the minimum of 1. Forced upgrades then add the start
					// price.
					var result = Math.Max(1, Mathf.CeilToInt(skipPrice * val / (float) 3600));
					if (_isForced) {
						result += _startPrice;
					}
					return result;
				}));
			}
		}

		public ICell<bool> IsReady {
			get { return _isReady ?? (_isReady = IsActive.Merge(TimeLeft, (active, timeLeft) => active && timeLeft <= 0)); }
		}

		public override void PrepareAfterLoading() {
			base.PrepareAfterLoading();
			_timeLeft.value = s_timeLeft;
			_type.value = s_type;
			_data.value = s_data;
		}

		public override void PrepareBeforeSaving() {
			s_timeLeft = _timeLeft.value;
			s_type = _type.value;
			s_data = _data.value;
			base.PrepareBeforeSaving();
		}

		public void OnSync(StateUpgrade state) {
			// IsReady is set inactive while the three fields change and active again after them.
			// This first access also creates the cached readiness cell.
			IsReady.Active = false;
			_timeLeft.value = state.TimeLeft;
			_type.value = (int) state.Type;
			_data.value = state.Data;
			IsReady.Active = true;
		}
	}
}
