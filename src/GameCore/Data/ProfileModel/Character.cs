/*
 * Models one playable character: cells for rating, league, level, skill level, slots and unlocked
 * state, mirrored into plain serialized fields, plus an inventory of item slots. Values come
 * either from a saved profile or from server state. For a saved profile, PrepareAfterLoading runs
 * first and PrepareLinksAfterLoading then attaches the config. For server state, OnSync is used,
 * and it also marks the character unlocked. Attribute cells combine config values for the level
 * with skill bonuses, and each is cached per attribute.
 */
using System;
using System.Collections.Generic;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Character : BaseElement<Character>, ICharacter
	{
		[NonSerialized] public readonly Cell<int> Rating = new Cell<int>(1);
		[NonSerialized] public readonly Cell<int> League = new Cell<int>(1);
		[NonSerialized] public readonly Cell<int> Level = new Cell<int>(1);
		[NonSerialized] public readonly Cell<int> SkillLevel = new Cell<int>(0);
		[NonSerialized] public readonly Cell<int> Slots = new Cell<int>(0);
		[NonSerialized] public readonly Cell<bool> Unlocked = new Cell<bool>();

		[SerializeField] private Inventory _inventory;

		[SerializeField] private int s_level;
		[SerializeField] private int s_rating;
		[SerializeField] private int s_league;
		[SerializeField] private int s_skillLevel;
		[SerializeField] private int s_slots;
		[SerializeField] private bool s_unlocked;

		private ICell<bool> _available;
		private Dictionary<CharacterAttributeEnum, ICell<int>> _attributes = new Dictionary<CharacterAttributeEnum, ICell<int>>();

		/// <summary>
		/// The constructor values replace the field initializers, so a new character has 3 slots
		/// rather than 0.
		/// </summary>
		public Character() {
			_inventory = new Inventory();
			Rating.value = 1;
			League.value = 1;
			Level.value = 1;
			SkillLevel.value = 0;
			Slots.value = 3;
			Unlocked.value = false;
		}

		public Character(int id) : base(id) {
			_inventory = new Inventory();
			Rating.value = 1;
			League.value = 1;
			Level.value = 1;
			SkillLevel.value = 0;
			Slots.value = 3;
			Unlocked.value = false;
		}

		public Character(int id, StateCharacter state, ItemsLinks links) : this(id) {
			OnSync(state, links);
		}

		public Inventory Inventory { get { return _inventory; } }

		IInventory ICharacter.Inventory { get { return Inventory; } }

		ICell<bool> ICharacter.Available {
			// Depends on the profile level, not this character's: with unlockLevel 5, profile
			// level 4 gives false and 5 gives true. Profile.Inst must be set on first access.
			get { return _available ?? (_available = Profile.Inst.value.Level.Map(val => val >= Config.unlockLevel)); }
		}

		ICell<bool> ICharacter.Unlocked { get { return Unlocked; } }

		ICell<int> ICharacter.Level { get { return Level; } }

		ICell<int> ICharacter.Rating { get { return Rating; } }

		ICell<int> ICharacter.League { get { return League; } }
		ICell<int> ICharacter.SkillLevel { get { return SkillLevel; } }
		ICell<int> ICharacter.Slots { get { return Slots; } }

		public CharacterData Config { get; set; }

		CharacterData ICharacter.Config { get { return Config; } }

		public Role Role { get { return Config.role; } }
		
		public ICell<int> GetAttributeCell(CharacterAttributeEnum attribute) {
			if (_attributes.ContainsKey(attribute)) {
				return _attributes[attribute];
			}
			// The value is the config attribute at the current level plus the value of every skill
			// 1..skillLevel of type CharacterAttribute with a matching subtype. For example,
			// skillLevel 2 checks skills[1] and skills[2]. Config must be set before the cell is
			// evaluated.
			var attrCell = Level.Merge(SkillLevel, (level, skillLevel) => {
				int value = Config.GetAttribute(Level.value, attribute);
				for (int i = 0; i < skillLevel; i++) {
					var skill = Config.skills[i + 1];
					if (skill.type == SkillType.CharacterAttribute && skill.subType == (int) attribute) {
						value += (int)skill.value;
					}
				}
				return value;
			});

			// Stored so that repeated calls for the same attribute return one shared cell.
			_attributes.Add(attribute, attrCell);

			return attrCell;
		}

		public override void PrepareAfterLoading() {
			base.PrepareAfterLoading();
			// Restores the cells from the serialized copies; this must run after deserialization
			// and before other code reads the cells.
			Level.value = s_level;
			Rating.value = s_rating;
			League.value = s_league;
			SkillLevel.value = s_skillLevel;
			Slots.value = s_slots;
			Unlocked.value = s_unlocked;
			_inventory.PrepareAfterLoading();
		}

		public override void PrepareBeforeSaving() {
			s_level = Level.value;
			s_rating = Rating.value;
			s_league = League.value;
			s_skillLevel = SkillLevel.value;
			s_slots = Slots.value;
			s_unlocked = Unlocked.value;

			_inventory.PrepareBeforeSaving();
			base.PrepareBeforeSaving();
		}

		public override void PrepareLinksAfterLoading(Profile profile) {
			base.PrepareLinksAfterLoading(profile);
			// Id must be a key in the profile's character config.
			Config = profile.Config.Characters[Id];
			_inventory.PrepareLinksAfterLoading(profile);
		}

		public void OnSync(StateCharacter state, ItemsLinks links) {
			// The inventory is synced first; the remaining values overwrite local cells, and any
			// character present in server state counts as unlocked.
			_inventory.OnSync(state.Items, links);
			Rating.value = state.Rating;
			League.value = state.League;
			Level.value = state.Level;
			SkillLevel.value = state.SkillLevel;
			Slots.value = state.Slots;
			Unlocked.value = true;
		}

	}
}
