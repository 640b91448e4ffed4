/*
 * Serializable item description. CheckSameAutocastItem compares type ids with 5 folded into 4.
 * GetFullDescription builds the Russian tooltip from the description text, the item id and the
 * level.
 */
using System.Collections.Generic;

namespace GameCore.Common.Game.Items
{
	[System.Serializable]
	public class ItemData
	{
		/// <summary>
		/// Matched against id, not name.
		/// </summary>
		private static List<string> listOfConsumbleItems = new List<string>() { "Grenade", "HolyWater", "EnergyDrink", "KeyItem", "InvisiblePotion" };
		private static List<string> listOfUndroppedItems = new List<string>() { "KeyItem" };

		public int price = 100;

		public string id;
		public string name;
		public int typeId;
		public int level;
		public string title;
		public string description;
		public string description_tooltip;
		public string parameters;

		public bool CheckSameAutocastItem( int otherItemType )
		{
			int myType = typeId;

			// Types 4 and 5 count as the same: 5 against 4 gives true, 3 against 4 gives false.
			if( myType == 5 )
				myType = 4;

			if( otherItemType == 5 )
				otherItemType = 4;

			return myType == otherItemType;
		}

		public string GetFullDescription()
		{
			var res = description;

			if( !string.IsNullOrEmpty( description_tooltip ) )
				res = description_tooltip;

			// Ids in the consumable list get the single-use sentence; all other ids get the
			// reusable one.
			res += !listOfConsumbleItems.Contains( id ) ? ". Многоразовый предмет. " : ". Одноразовый предмет. ";

			switch( level )
			{
				case 1:
					res += "Обычный. ";
					break;
				case 2:
					res += "Необычный. ";
					break;
				// Any level other than 1 or 2, including 0, reads as rare.
				default:
					res += "Редкий. ";
					break;
			}

			// Only ids in the undropped list get the not-lost-on-stun sentence; all other items
			// say they are lost on stun or death.
			res += !listOfUndroppedItems.Contains( id ) ? "Теряется при оглушении / смерти." : "Не теряется при оглушении.";

			return res;
		}
	}

}
