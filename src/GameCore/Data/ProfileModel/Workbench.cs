/*
 * Models one production workbench and the player's set of them, deriving live production figures
 * from a few stored values. Each Workbench keeps its raw state in reactive cells, filled either
 * from the server by OnSync or from the Unity-serialized fields by PrepareAfterLoading, and copied
 * back before saving. Derived cells for capacity, craft time, items made, time left and state are
 * built lazily on first access. Each one merges other cells or the global timer and is cached, so
 * later reads reuse the same chain. Workbenches adds or updates entries from a server map and
 * counts the unlocked ones as slots.
 */
using static GameCore.Data.Comparers;
using GameCore.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCore.Net.Rest;
using WorkbenchInfo = GameCore.Net.Rest.StateWorkbench;

namespace GameCore.Data.ProfileModel
{
	/// <summary>
	/// Станок
	/// </summary>
	[System.Serializable]
	public class Workbench : BaseElement<Workbench>, IWorkbench
	{
		//// UNITY
		[SerializeField]
		private int _id;
		/// <summary>
		/// These fields mirror the cells below and are touched only by PrepareAfterLoading and
		/// PrepareBeforeSaving; Created has no mirror field.
		/// </summary>
		[SerializeField]
		private bool _unlocked;
		[SerializeField]
		private int _speedLevel;
		[SerializeField]
		private int _weightLevel;
		[SerializeField]
		private int _itemId;
		[SerializeField]
		private long _startTime;
		//// END


		public Cell<bool> Unlocked = new Cell<bool>();
		public Cell<int> SpeedLevel = new Cell<int>();
		public Cell<int> WeightLevel = new Cell<int>();
		public Cell<int> ItemId = new Cell<int>();
		public Cell<int> Created = new Cell<int>();
		public Cell<long> StartTime = new Cell<long>();

		public Workbench()
		{
		}

		public Workbench(int id)
		{
			Id = id;
		}

		public Workbench(int id, WorkbenchInfo state) : this(id)
		{
			OnSync(state);
		}

		ICell<bool> IWorkbench.Unlocked { get { return Unlocked; } }
		ICell<int> IWorkbench.SpeedLevel { get { return SpeedLevel; } }
		ICell<int> IWorkbench.WeightLevel { get { return WeightLevel; } }
		ICell<int> IWorkbench.ItemId { get { return ItemId; } }
		ICell<int> IWorkbench.Created { get { return Created; } }

		ICell<int> _currentLevel;
		ICell<int> IWorkbench.CurrentLevel
		{
			get
			{
				// Combined level: weight level 2 and speed level 3 give 4, so a bench with both
				// levels at 1 is level 1.
				return _currentLevel ?? (_currentLevel = CellReactiveApi.Merge
						(WeightLevel, SpeedLevel, (weight, speed) => weight + speed - 1));
			}
		}

		ICell<int> _maxCount;
		public ICell<int> MaxCount
		{
			get
			{
				return _maxCount ??
					   (_maxCount = CellReactiveApi.Merge(WeightLevel, ItemId, (lvl, itemId) =>
					   {
						   // No item means no capacity. Otherwise capacity is the level's weight
						   // limit divided by the item weight, rounded down: a limit of 100 and a
						   // weight of 30 give 3.
						   if (itemId <= 0) return 0;
						   var maxWeight = (float) Config.Inst.WorkbenchWeightLevels[lvl].value;
						   var weight = (float) Config.Inst.Items[itemId].weight;
						   return Mathf.FloorToInt(maxWeight/weight);
					   })
					   );
			}
		}

		ICell<int> _itemsCount;
		public ICell<int> ItemsCount
		{
			get
			{
				// Items finished so far are the whole craft cycles in the elapsed time, capped by
				// MaxCount: 250 s elapsed at 80 s per item gives 3, then the minimum with capacity
				// is taken.
				return _itemsCount ?? (_itemsCount = CellReactiveApi.Merge(ElapsedTimeTotal, CreateTime,
							(elapsedTime, createTime) => createTime != 0 ? Mathf.FloorToInt((float)(elapsedTime / createTime)) : 0)
							.Merge(MaxCount, Mathf.Min));
			}
		}

		ICell<int> _elapsedTimeTotal;
		public ICell<int> ElapsedTimeTotal
		{
			get
			{
				return _elapsedTimeTotal ??
					   (_elapsedTimeTotal = TimerInstance.Inst.Timer.Merge(StartTime, (time, startTime) => (int) (time - startTime)));
			}
		}

		ICell<int> _createTime;
		public ICell<int> CreateTime
		{
			get
			{
				return _createTime ?? (_createTime = CellReactiveApi.Merge(ItemId, SpeedLevel, (itemId, speedLvl) =>
				{
					// With no item, int.MaxValue keeps ItemsCount at 0. Otherwise the item's
					// creation time in minutes is scaled by 100 over the speed level's boost: 2
					// minutes at boost 150 gives 120 × 100/150 = 80 s, rounded up.
					if (itemId <= 0) return int.MaxValue;
					var sec = (float)Config.Inst.Items[itemId].creationTime * 60;
					var boost = (float)Config.Inst.WorkbenchSpeedLevels[speedLvl].value;
					return Mathf.CeilToInt(sec*(100/boost));
				}));
			}
		}

		ICell<int> _estimateSeconds;
		public ICell<int> TimeLeft
		{
			get
			{
				// Seconds until the next item within the current cycle: 250 s elapsed at 80 s per
				// item leaves 80 − 10 = 70.
				return _estimateSeconds ?? (_estimateSeconds = CellReactiveApi.Merge(ElapsedTimeTotal, CreateTime, (et, ct) => ct != 0 ? ct - (et % ct) : 0));
			}
		}

		ICell<bool> _atMaxCapacity;
		public ICell<bool> AtMaxCapacity
		{
			get
			{
				// Also true when no item is set, since capacity and count are both 0; this keeps
				// IsProducingItem false.
				return _atMaxCapacity = _atMaxCapacity ?? CellReactiveApi.Merge(ItemsCount, MaxCount, (c, m) => c >= m);
			}
		}

		ICell<bool> _isProductingItem;
		public ICell<bool> IsProducingItem
		{
			get
			{
				return _isProductingItem = _isProductingItem ??
					CellReactiveApi.Merge(ItemId, AtMaxCapacity, (id, atMax) => !atMax && id > 0);
			}
		}

		ICell<IUpgrade> _currentUpgrade;
		public ICell<IUpgrade> CurrentUpgrade
		{
			get
			{
				// Yields the shared workshop upgrade only while it is active, targets this
				// workbench's Id and is a weight or speed upgrade; otherwise yields null.
				return _currentUpgrade = _currentUpgrade ?? Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup).IsActive.Map<bool, IUpgrade>(
						(active) =>
						{
							if (!active) return null;
							var upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
							return upgrade.Data.value == Id && (upgrade.Type.value == (int)UpgradeType.WorkbenchWeightUpgradeType || upgrade.Type.value == (int)UpgradeType.WorkbenchSpeedUpgradeType)
								? upgrade
								: null;
						}
						);
			}
		}

		ICell<WorkbenchState> _currentState;
		public ICell<WorkbenchState> CurrentState { get {
			// An assigned item always gives Busy. With no item, an applicable upgrade gives
			// Upgrade; otherwise the unlock flag picks Free or Locked.
			return _currentState = _currentState ??
				   CellReactiveApi.Merge(Unlocked, CurrentUpgrade, ItemId, (unlocked, upgrade, item) =>
				   item <= 0
					   ? (upgrade == null
						   ? (!unlocked ? WorkbenchState.Locked : WorkbenchState.Free)
						   : WorkbenchState.Upgrade)
					   : WorkbenchState.Busy); } }


		public override void PrepareAfterLoading()
		{
			// The base call runs first on load and last on save, around the copy between fields
			// and cells.
			base.PrepareAfterLoading();
			Unlocked.value = _unlocked;
			StartTime.value = _startTime;
			SpeedLevel.value = _speedLevel;
			WeightLevel.value = _weightLevel;
			ItemId.value = _itemId;
		}

		public override void PrepareBeforeSaving()
		{
			_unlocked = Unlocked.value;
			_startTime = StartTime.value;
			_speedLevel = SpeedLevel.value;
			_weightLevel = WeightLevel.value;
			_itemId = ItemId.value;
			base.PrepareBeforeSaving();
		}

		public void OnSync(WorkbenchInfo state)
		{

			// Any workbench present in the server state counts as unlocked.
			Unlocked.value = true;
			ItemId.value = state.ItemId;
			WeightLevel.value = state.WeightLevel;
			SpeedLevel.value = state.SpeedLevel;
			StartTime.value = state.StartTime;
			Created.value = state.Created;
		}
	}

	[Comparer(typeof(WorkbenchState))]
	public class WorkbenchStateComparer : EnumComp<WorkbenchState>
	{
		/// <summary>
		/// Orders workbench states by their underlying enum integer values.
		/// </summary>
		protected override int ToInt(WorkbenchState obj)
		{
			return (int)obj;
		}
	}

	/// <summary>
	/// Workbenches
	/// </summary>
	[System.Serializable]
	public class Workbenches : DictionaryBase<Workbenches, Workbench, IWorkbench>, IWorkbenches
	{
		Cell<int> _slots = new Cell<int>();
		public ICell<int> Slots { get { return _slots; } }

		public void OnSync(Google.Protobuf.Collections.MapField<int, WorkbenchInfo> data)
		{
			foreach (var pair in data)
			{
				if (Elements.ContainsKey(pair.Key))
					Elements[pair.Key].OnSync(pair.Value);
				else Elements.Add(pair.Key, new Workbench(pair.Key, pair.Value));
			}
			// Entries missing from data are kept, and Slots counts every unlocked entry, including
			// those.
			_slots.value = Elements.Count(val => val.Value.Unlocked.value);
		}
	}
}
