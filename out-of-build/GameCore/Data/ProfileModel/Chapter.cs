/*
 * Holds one chapter's quests by key plus an unlocked flag in a cell. The s_unlocked field mirrors
 * that flag for serialization and is copied around save and load. OnSync rebuilds the quests from
 * server state and marks the chapter unlocked.
 */
using System;
using GameCore.Data;
using UnityEngine;
using GameCore.Net.Rest;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Chapter : DictionaryBase<Chapter, Quest, IQuest>, IChapter
	{
		/// <summary>
		/// Saved mirror of Unlocked; it is only current after PrepareBeforeSaving runs.
		/// </summary>
		[SerializeField]
		bool s_unlocked;
		
		[NonSerialized]
		public readonly Cell<bool> Unlocked = new Cell<bool>();

		public Chapter()
		{
		}

		public Chapter(int id)
		: base(id)
		{
		}
		
		public Chapter(int id, StateChapter state)
		: base(id)
		{
            // A chapter built from server state counts as unlocked.
            Unlocked.value = true;

			foreach (var quest in state.Quests)
			{
				Elements.Add(quest.Key, new Quest(quest.Key, quest.Value));
			}
		}
		
		ICell<bool> IChapter.Unlocked => Unlocked;

		public override void PrepareAfterLoading()
		{
			base.PrepareAfterLoading();
			Unlocked.value    = s_unlocked;
		}

		public override void PrepareBeforeSaving()
		{
			s_unlocked    = Unlocked.value;
			base.PrepareBeforeSaving();
		}
		
		public void OnSync(StateChapter state)
		{
		    Unlocked.value = true;

		    // Quests absent from the new state are dropped, unlike Chapters.OnSync, which keeps
		    // missing entries.
		    Elements.Clear();
            foreach (var quest in state.Quests)
            {
                if (Elements.ContainsKey(quest.Key))
                {
                    if (Elements[quest.Key].Id == quest.Value.Id)
                        Elements[quest.Key].OnSync(quest.Value);
                    else 
                        Elements[quest.Key] = new Quest(quest.Key, quest.Value);
                }
                else
                {
                    Elements.Add(quest.Key, new Quest(quest.Key, quest.Value));	
                }
            }
		}
	}
}
