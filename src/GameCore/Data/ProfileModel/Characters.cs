/*
 * Holds the characters keyed by id and tracks three selections (any character, survivor, maniac)
 * as id cells. Only the survivor and maniac ids are saved, through serialized fields; the base
 * class saves the collection itself. On server sync, a character is updated in place when its
 * stored id matches the key, and otherwise it is replaced or added. The cells for the selected
 * characters are built lazily from the id cells and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Characters : DictionaryBase<Characters, Character, ICharacter>, ICharacters
	{
		/// <summary>
		/// Defaults apply until PrepareAfterLoading overwrites survivor and maniac with their saved
		/// values.
		/// </summary>
		[NonSerialized] public readonly Cell<int> SelectedCharacterId = new Cell<int>(1);
		[NonSerialized] public readonly Cell<int> SelectedSurvivorId = new Cell<int>(1);
		[NonSerialized] public readonly Cell<int> SelectedManiacId = new Cell<int>(101);

		[SerializeField] private int s_selectedManiac;
		[SerializeField] private int s_selectedSurvivor;

		private ICell<ICharacter> _selectedCharacter;
		private ICell<ICharacter> _selectedSurvivor;
		private ICell<ICharacter> _selectedManiac;
		
		public Characters() {}

		/// <summary>
		/// Lists every stored character, whatever its Unlocked flag.
		/// </summary>
		public ICollection<int> UnlockedCharacters { get { return Elements.Keys; } }

		public bool HasUnlockedManiac {
			// Every character's Config must be set, since Role reads it.
			get { return Elements.Any(ch => ch.Value.Role == Role.Maniac && ch.Value.Unlocked.value); }
		}

		public ICell<ICharacter> SelectedCharacter {
			get {
				// Searches without creating, so an unknown id yields null. The survivor and maniac
				// cells below use Get, which adds a new character for an unknown id.
				return _selectedCharacter ?? (_selectedCharacter =
					SelectedCharacterId.Map(id => GetFirstMatch(c => c.Id == id)));
			}
		}
		public ICell<ICharacter> SelectedSurvivor {
			get { return _selectedSurvivor ?? (_selectedSurvivor = SelectedSurvivorId.Map(base.Get)); }
		}

		public ICell<ICharacter> SelectedManiac {
			get { return _selectedManiac ?? (_selectedManiac = SelectedManiacId.Map(base.Get)); }
		}

		public override void PrepareAfterLoading() {
			base.PrepareAfterLoading();
			SelectedSurvivorId.value = s_selectedSurvivor;
			SelectedManiacId.value = s_selectedManiac;
		}

		public override void PrepareBeforeSaving() {
			s_selectedSurvivor = SelectedSurvivorId.value;
			s_selectedManiac = SelectedManiacId.value;
			base.PrepareBeforeSaving();
		}

		protected override void OnNewItemFromGet(Character item) {
			base.OnNewItemFromGet(item);
			// Characters created through Get receive their config here, because they skip
			// PrepareLinksAfterLoading.
			item.Config = Profile.Inst.value.Config.Characters[item.Id];
		}

		public void OnSync(
			Google.Protobuf.Collections.MapField<int, StateCharacter> characters,
			ItemsLinks links
		) {
			foreach (var charPair in characters) {
				if (Elements.ContainsKey(charPair.Key)) {
					// When the key and the stored character id differ, the entry is replaced with
					// a fresh character built from the state.
					if (Elements[charPair.Key].Id == charPair.Value.Id) {
						Elements[charPair.Key].OnSync(charPair.Value, links);
					} else {
						Elements[charPair.Key] = new Character(charPair.Key, charPair.Value, links);
					}
				} else {
					Elements.Add(charPair.Key, new Character(charPair.Key, charPair.Value, links));
				}
			}
		}
		
		public void SelectCharacter(int id) {
			SelectedCharacterId.value = id;
		}

		public void SelectCharacter(ICharacter @char) {
			SelectedCharacterId.value = @char.Id;
		}

		public void SelectManiac(int id) {
			SelectedManiacId.value = id;
		}

		public void SelectManiac(ICharacter @char) {
			SelectedManiacId.value = @char.Id;
		}

		public void SelectSurvivor(int id) {
			SelectedSurvivorId.value = id;
		}

		public void SelectSurvivor(ICharacter @char) {
			SelectedSurvivorId.value = @char.Id;
		}
	}
}
