/*
 * A slot holding one item. It can find the character whose inventory contains it by searching
 * every profile character, and it caches the result. When no character owns it, it records that
 * and stops searching on later reads.
 */
using System;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{

	[Serializable]
	public class ItemSlot : BaseSlot<ItemSlot, Item, IItem>, IItemSlot
	{
		private bool _inventory;
		private Character _character;

		public ItemSlot() : base() {}

		public ItemSlot(int id) : base(id) {}

		public Character Character {
			get {
				if (_character == null && !_inventory) {
					_character = Profile.Inst.value.Characters.GetFirstMatch(ch => ch.Inventory.GetFirstMatch(s => s == this) != null) as Character;
					if (_character == null) {
						_inventory = true;
					}
				}
				return _character;
			}
		}

		ICharacter IItemSlot.Character { get { return Character; } }

		protected override void OnPrepareBeforeSaving(Profile profile) {
			if (Object.value == null) {
				return;
			}
			Object.value.PrepareLinksAfterLoading(profile);
		}
	}
}
