/*
 * One quest's status and counter, held in reactive cells and filled from server state on
 * construction and in OnSync. Both are mirrored into serialized fields for saving.
 */
using System;
using GameCore.Data;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Quest : BaseElement<Quest>, IQuest
	{
		[SerializeField]
		QuestStatus s_status;
		[SerializeField]
		int s_value;
		
		[NonSerialized]
		public readonly Cell<QuestStatus> Status = new Cell<QuestStatus>();
		[NonSerialized]
		public readonly Cell<int> Value = new Cell<int>();

		public Quest()
		{
		}

		public Quest(int id)
		: base(id)
		{
		}
		
		public Quest(int id, StateQuest state)
		: base(id)
		{
			Status.value = state.Status;
			// The server's Counter becomes the quest's Value.
			Value.value = state.Counter;
		}
		
		ICell<QuestStatus> IQuest.Status => Status;
		ICell<int> IQuest.Value => Value;
		
		public override void PrepareAfterLoading()
		{
			base.PrepareAfterLoading();
			Status.value = s_status;
			Value.value = s_value;
		}

		/// <summary>
		/// Mirrors are copied before the base save step so it sees current values; loading restores
		/// them after the base step.
		/// </summary>
		public override void PrepareBeforeSaving()
		{
			s_status = Status.value;
			s_value = Value.value;
			base.PrepareBeforeSaving();
		}
		
		public void OnSync(StateQuest state)
		{
			Status.value = state.Status;
			Value.value = state.Counter;
		}
	}
}
