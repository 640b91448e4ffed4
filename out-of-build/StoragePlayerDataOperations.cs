/*
 * Static helpers that read and change the local player's stored progress in
 * StoragePlayerData.inst. They cover each character's level, experience, rank, skill levels and
 * skill slots, the shared gold, and the inventory handled as 16 slots plus three item slots per
 * character. Setters for level, rank and skill level also report quest progress through
 * QuestController. Experience flows through AddExpirience into LevelUp, which saves through
 * CharactersStorage and queues level-up screens. Gold changes save at once, while rank, skill and
 * inventory edits here do not save.
 */
using System.Linq;
using UnityEngine;
using GameCore.Common.AudioSystem;
using GameCore;
using GameCore.Common;
using GameCore.Data;
using GameCore.Data.Quests;
using GameCore.UI.Shop;
using GameCore.UI.Common;
using GameCore.UI.LevelUp;

public class StoragePlayerDataOperations : MonoBehaviour 
{
	/// <summary>
	/// Resets a character to level 1 and rank 1 with 0 rank points, zeroes every skill level and
	/// clears all three skill slots to -1. Experience, items and the save file are left untouched.
	/// </summary>
	public static void SetNull(int characterId)
	{
		SetCharLevel( characterId, 1 );
		SetCharRank( characterId, 1 );
		SetCharRankPoints( characterId, 0 );
		
		for( int i = 0; i < StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels.Length; ++i )
		{
			StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels[i] = 0;
		}
		
		for( int i = 0; i < 3; ++i )
			SetSkillAnchor( characterId, i, -1 );
	}

	public static void LevelUp(int characterId)
	{
		// The statistic is sent even when the level is already at the cap of 60 and nothing else
		// changes.
		Net.StatisticRequest.Send(3, characterId);

		if(GetCharLevel(characterId) >= 60)
		{
			return;
		}

		SetCharLevel(characterId, GetCharLevel(characterId) + 1);

		// Each new level adds one free skill point (see GetSkillPoint), which is reported as
		// skill_points quest progress.
		QuestController.IncrementQuestProgress(QuestEventType.skill_points, 1,characterId);

		CharactersStorage.Save();
	}

	/// <summary>
	/// Spends exp level by level, where each pass needs LevelExperience[level+1] minus the stored
	/// exp. With 30 of 100 stored and 150 gained, 70 is spent on the level-up, then the remaining
	/// 80 is stored if the next level needs more. A level missing from the table needs
	/// int.MaxValue, so experience only accumulates. Once level 60 is reached, any leftover exp is
	/// dropped.
	/// </summary>
	public static void AddExpirience(int characterId, int exp)
	{
		int level = GetCharLevel(characterId);
		while (exp > 0 && level < 60)
		{
			int exp_for_the_next_level = CharactersStorage.LevelExperience.ContainsKey(level + 1) ? CharactersStorage.LevelExperience[level + 1] : int.MaxValue;
			int remain = exp_for_the_next_level - GetCharExp(characterId);
			
			if (remain <= exp)
			{
				exp -= remain;
				LevelUp(characterId);
				level = GetCharLevel(characterId);
				// Stored exp is zeroed after LevelUp, so the surplus carries on only through the
				// local exp variable.
				SetCharExp(characterId, 0);
				
				UILevelUp.AddData(characterId, GetCharLevel(characterId));
			}
			else
			{
				SetCharExp(characterId, GetCharExp(characterId) + exp);
				exp = 0;
			}
		}

		// Runs on every call, even when no level was gained.
		UILevelUp.instance.Init();
	}
	
	/// <summary>
	/// Each rank holds up to 3 points, and a fourth point rolls into the next rank: rank 2 with 3
	/// points becomes rank 3 with 1 point. Rank 9 with 3 points is the cap.
	/// </summary>
	public static void RankUp(int characterId)
	{
		int rank = GetCharRank(characterId);
		int point = GetCharRankPoints(characterId);
		
		if(rank >= 9 && point >= 3) // Max rank
		{
			return;
		}
		
		++point;
		if(point > 3)
		{
			point -= 3;
			
			++rank;
			SetCharRank(characterId, rank);
		}
		
		SetCharRankPoints(characterId, point);
	}
	
	/// <summary>
	/// Dropping below 0 points moves down one rank with 2 points: rank 3 with 0 points becomes rank
	/// 2 with 2 points. At rank 1 with 0 points the call only sets isMinimalRank, and every other
	/// call clears it.
	/// </summary>
	public static void RankDown(int characterId)
	{
		int rank = GetCharRank(characterId);
		int point = GetCharRankPoints(characterId);
		
		if(rank <= 1 && point <= 0) // Minimal rank
		{
			StoragePlayerData.isMinimalRank = true;
			return;
		}
		
		StoragePlayerData.isMinimalRank = false;
			
		--point;
		if(point < 0)
		{
			point = 3 - 1;
			
			--rank;
			SetCharRank(characterId, rank);
		}
		
		SetCharRankPoints(characterId, point);
	}
	
	public static void AddGold(int count)
	{
		StoragePlayerData.inst.gold += count;
		CharactersStorage.Save();
	}
	
	/// <summary>
	/// Deducts and saves only when gold covers the price. Otherwise it plays an error sound, opens
	/// a dialog whose purchase button opens the shop's gold folder, and returns false.
	/// </summary>
	public static bool VerifyPayment(int count)
	{
		if(StoragePlayerData.inst.gold >= count)
		{
			StoragePlayerData.inst.gold -= count;
			CharactersStorage.Save();
			return true;
		}
		
		AudioManager.Play("login_error");
		UIDialogs_Standart.inst.InitDialog("Недостаточно золота", "Вы можете приобрести золото в магазине", "Приобрести", UIShop.instance.OpenGoldFolder, "Закрыть", null);
		return false;
	}
	
	/// <summary>
	/// Points are not deducted here; GetSkillPoint recomputes them from skill levels. Since levels
	/// 1 to 3 cost 1, 3 and 6 in total, reaching level n takes exactly n free points, which is the
	/// check below.
	/// </summary>
	public static void SkillUpgrade(int characterId, int skillPos)
	{
		int point = GetSkillPoint(characterId);
		int level = GetSkillLevel(characterId, skillPos) + 1;
		
		if(point < level)
			return;
		
		if(level > 3)
			return;
		
		SetSkillLevel(characterId, skillPos, level);		
		
		Net.StatisticRequest.Send(13, characterId, skillPos);
	}
	
	/// <summary>
	/// A negative skillPos clears the slot. Otherwise the skill is first removed from the other
	/// slots, so it does not sit in two slots after this call.
	/// </summary>
	public static void SetSkillToAnchor(int characterId, int anchorId, int skillPos)		
	{
		if(skillPos < 0)
			SetSkillAnchor(characterId, anchorId, -1);
		else
		{
			for(int i = 0; i < 3; ++i)
				if(i != anchorId)
					if(GetSkillAnchor(characterId, i) == skillPos)
						SetSkillAnchor(characterId, i, -1);
			
			SetSkillAnchor(characterId, anchorId, skillPos);
		}
	}
	
	/// <summary>
	/// Puts one of itemId into the first empty slot among 16. Reading each id may also clear slots
	/// holding unknown items. If no slot is empty, nothing happens.
	/// </summary>
	public static void AddInventoryItem(string itemId)
	{
		int slot = -1;
		for(int i = 0; i < 16; ++i)
		{
			string id = GetInventoryItem_Id(i);
			
			if(slot < 0)
				if(string.IsNullOrEmpty(id))
				{
					slot = i;
					break;
				}
		}
		
		if(slot >= 0)
		{
			SetInventoryItem(slot, itemId, 1);
			return;
		}
	}
	
	/// <summary>
	/// The default -1 empties all 16 inventory slots, setting their count to -1. With an id, it
	/// clears only that character's three item slots without returning their items.
	/// </summary>
	public static void ClearAllInventory(int characterId = -1)
	{
		if(characterId < 0)
		{
			for(int i = 0; i < 16; ++i) 
				SetInventoryItem(i, null, -1);
		}
		else
		{
			for(int a = 0; a < 3; ++a)
				SetItemAnchor(characterId, a, null);
		}
	}
	
	public static void SwitchItem(int slot_1, int slot_2)
	{
		string temp_id = GetInventoryItem_Id(slot_1);
		int temp_count = GetInventoryItem_Count(slot_1);
		SetInventoryItem(slot_1, GetInventoryItem_Id(slot_2), GetInventoryItem_Count(slot_2));
		SetInventoryItem(slot_2, temp_id, temp_count);
	}
	
	/// <summary>
	/// Moves one unit from the inventory slot into the anchor: the count drops by one, the slot
	/// empties at 0, and the anchor's previous item goes back to the inventory. A slot of 2 leaves
	/// 1. An empty source slot also takes this branch, so the anchor ends up holding that slot's
	/// empty id.
	/// </summary>
	public static void SetItemToAnchor(int characterId, int anchorId, int inventorySlotId)
	{
		string id = GetInventoryItem_Id(inventorySlotId);
		int count = GetInventoryItem_Count(inventorySlotId);
		
		if(string.IsNullOrEmpty(id) || count > 0)
		{
			--count;
			
			if(count <= 0)
			{
				SetInventoryItem(inventorySlotId, null, -1);
			}
			else
				SetInventoryItem(inventorySlotId, id, count);

			// The source slot is already emptied when it held the last unit, so the returning item
			// can take that freed slot even in a full inventory.
			ReturnItemFromAnchor(characterId, anchorId);
			SetItemAnchor(characterId, anchorId, id);
		}
		else
			ReturnItemFromAnchor(characterId, anchorId);
	}
	
	public static void ReturnItemFromAnchor(int characterId, int anchorId)
	{
		ReturnItemFromAnchor(characterId, anchorId, -1);
	}
	
	/// <summary>
	/// With slot -1, moves the anchor's item to the first free inventory slot and empties the
	/// anchor, or does nothing if every slot is taken. With a slot given, puts the anchor's item
	/// there with count 1, and a positive-count item already in that slot moves into the anchor.
	/// </summary>
	public static void ReturnItemFromAnchor(int characterId, int anchorId, int inventorySlot)
	{
		string itemAnchor = GetItemAnchor(characterId, anchorId);
		string inventoryItem = null;
		
		if(inventorySlot < 0)
		{
			bool existFreeSlot = false;
			for(int i = 0; i < 16; ++i)
			{
				if (string.IsNullOrEmpty(GetInventoryItem_Id(i)))
				{
					existFreeSlot = true;
					break;
				}
			}
			
			if(!existFreeSlot)
				return;
			
			AddInventoryItem(itemAnchor);
		}
		else
		{
			if(GetInventoryItem_Count(inventorySlot) > 0)
			{
				inventoryItem = GetInventoryItem_Id(inventorySlot);
			}
			
			SetInventoryItem(inventorySlot, itemAnchor, 1);
		}
				
		SetItemAnchor(characterId, anchorId, inventoryItem);
	}
	
	public static void SwitchItemsBetweenAnchors(int characterId, int anchorId_1, int anchorId_2)
	{
		if(anchorId_1 == anchorId_2)
			return;
		
		string temp = GetItemAnchor(characterId, anchorId_1);
		SetItemAnchor(characterId, anchorId_1, GetItemAnchor(characterId, anchorId_2));
		SetItemAnchor(characterId, anchorId_2, temp);
	}

	/// <summary>
	/// True when the skill at skillTag lists the id of the skill at skillParentTag among its
	/// dependences. It is false if either skill or the dependence list is null.
	/// </summary>
	public static bool CheckSkillParent(int charId, int skillTag, int skillParentTag)
	{
		if(GameCore.Data.CharactersStorage.Characters[charId].skills[skillTag] == null || GameCore.Data.CharactersStorage.Characters[charId].skills[skillParentTag] == null || GameCore.Data.CharactersStorage.Characters[charId].skills[skillTag].dependences == null)
			return false;

		int skillParentId = GameCore.Data.CharactersStorage.Characters[charId].skills[skillParentTag].id;
		
		return GameCore.Data.CharactersStorage.Characters[charId].skills[skillTag].dependences.Contains(skillParentId);
	}

	/// <summary>
	/// Scans skills in order up to the first null entry. It returns true for the first skill below
	/// level 3 whose next level fits the free points, the same test SkillUpgrade applies.
	/// </summary>
	public static bool CheckCanUpgradeAnySkill(int characterId)
	{
		int nSkillPoints = GetSkillPoint(characterId);
		
		for(int i = 0; i < GameCore.Data.CharactersStorage.Characters[characterId].skills.Count; ++i)
		{
			if(GameCore.Data.CharactersStorage.Characters[characterId].skills[i] == null)
				break;
			
			int nCurSkillLvl = GetSkillLevel(characterId, i);
			
			if(nSkillPoints < nCurSkillLvl+1)
				continue;
			
			if(nCurSkillLvl >= 3) //assume 3 max skill lvl
				continue;
			
			return true;
		}		
		
		return false;
	}

	#region CHARACTER
	//--------
	
	//level
	public static int GetCharLevel(int characterId)
	{
		return StoragePlayerData.inst.dictionaryCharacters[characterId].level;
	}
	/// <summary>
	/// Every level write, including the reset to 1, is reported as get_level quest progress.
	/// </summary>
	private static void SetCharLevel(int characterId, int count)
	{
		StoragePlayerData.inst.dictionaryCharacters[characterId].level = count;
		
		QuestController.SetQuestProgress(QuestEventType.get_level, count, characterId);
	}
	
	//rank
	public static int GetCharRank(int characterId)
	{
		return StoragePlayerData.inst.dictionaryCharacters[characterId].rank;
	}
	private static void SetCharRank(int characterId, int count)
	{
		StoragePlayerData.inst.dictionaryCharacters[characterId].rank = count;
		
		QuestController.SetQuestProgress(QuestEventType.get_rank, count, characterId);
	}
	
	//rankPoints
	public static int GetCharRankPoints(int characterId)
	{
		return StoragePlayerData.inst.dictionaryCharacters[characterId].rankPoints;
	}
	private static void SetCharRankPoints(int characterId, int count)
	{
		StoragePlayerData.inst.dictionaryCharacters[characterId].rankPoints = count;
	}

	/// <summary>
	/// Sums rank over every entry in dictionaryCharacters.
	/// </summary>
	public static int GetTotalRank()
	{
		return (from val in StoragePlayerData.inst.dictionaryCharacters
			select val.Value.rank
			).Sum();
	}

	//exp
	public static int GetCharExp(int characterId)
	{
		return StoragePlayerData.inst.dictionaryCharacters[characterId].exp;
	}
	private static void SetCharExp(int characterId, int count)
	{
		StoragePlayerData.inst.dictionaryCharacters[characterId].exp = count;
	}

	public static void UnlockCharacter(int character)
	{
		// An id already present is not added again, so each character appears once; UnlockMap
		// works the same way.
		if (StoragePlayerData.inst.unlockedCharacters.Contains(character)) return;
		StoragePlayerData.inst.unlockedCharacters.Add(character);
	}

	public static void UnlockMap(int map)
	{
		if (StoragePlayerData.inst.unlockedMaps.Contains(map)) return;
		StoragePlayerData.inst.unlockedMaps.Add(map);
	}

	//--------
	#endregion
	
	#region SKILL
	//--------
	
	//points
	public static int GetSkillPoint(int characterId)
	{
		//reverse calculation
		int remainedPoints = GetCharLevel(characterId) - 1;
		// Free points are the level minus 1, less the total cost of each skill: 1 for level 1, 3
		// for level 2 and 6 for level 3. Level 8 with skills at 2 and 1 leaves 7 - 3 - 1 = 3. Any
		// other stored value costs nothing.
		for(int i = 0; i < StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels.Length; ++i)
		{
			switch(StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels[i])
			{
				case 0:
					break;
				case 1:
					remainedPoints -= 1;
					break;
				case 2:
					remainedPoints -= 3;
					break;
				case 3:
					remainedPoints -= 6;
					break;
			}
		}
		
		return remainedPoints;
	}
	
	//level
	public static int GetSkillLevel(int characterId, int skillTag)
	{
		return StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels[skillTag];
	}
	
	private static void SetSkillLevel(int characterId, int skillTag, int count)
	{
		StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels[skillTag] = count;
		
		QuestController.SetQuestProgress(QuestEventType.upgrade_skill, count, characterId, GetSkillId(characterId, skillTag));
	}
	
	public static int GetSkillId(int characterId, int skillTag)
	{
		// A tag past the end of the skill list, or one pointing at a null skill, yields id 0.
		if(GameCore.Data.CharactersStorage.Characters[characterId].skills.Count <= skillTag)
			return 0;
		
		var skill = GameCore.Data.CharactersStorage.Characters[characterId].skills[skillTag];
		
		return skill == null ? 0 : skill.id;
	}

	
	
	//anchorSlots
	public static int GetSkillAnchor(int characterId, int skillPos)
	{
		return StoragePlayerData.inst.dictionaryCharacters[characterId].skillSlots[skillPos];
	}
	
	/// <summary>
	/// -1 marks an empty skill slot, as set by SetNull and SetSkillToAnchor.
	/// </summary>
	private static void SetSkillAnchor(int characterId, int skillPos, int count)
	{
		StoragePlayerData.inst.dictionaryCharacters[characterId].skillSlots[skillPos] = count;
	}
	//--------
	#endregion
	
	#region INVENTORY
	//--------
	
	//items
	public static string GetInventoryItem_Id(int slot)
	{
		// An id not found in CharactersStorage.Items clears the slot with count 0 and returns
		// null, so reads also remove unknown items from stored data.
		string itemId = StoragePlayerData.inst.inventoryItem[slot];
		
		if(itemId != null)
			if(!CharactersStorage.Items.ContainsKey(itemId))
			{
				itemId = null;
				SetInventoryItem(slot, null, 0);
			}
		
		return itemId;
	}
	public static int GetInventoryItem_Count(int slot)
	{
		return StoragePlayerData.inst.inventoryItemCount[slot];
	}
	/// <summary>
	/// Id and count are always written together. Callers empty a slot with null and -1 or 0, and
	/// place a single item with count 1.
	/// </summary>
	private static void SetInventoryItem(int slot, string tag, int count)
	{
		StoragePlayerData.inst.inventoryItem[slot] = tag;
		
		StoragePlayerData.inst.inventoryItemCount[slot] = count;
	}
	
	//--------
	
	public static bool IsInventoryFull()
	{
		// The inventory counts as full when no entry of inventoryItem is null, checked over the
		// whole array.
		return (from val in StoragePlayerData.inst.inventoryItem
			select val
			).All(val => val != null);		
	}
	
	//item folder
	public static string GetItemAnchor(int characterId, int itemPos)
	{
		return StoragePlayerData.inst.dictionaryCharacters[characterId].itemSlots[itemPos];
	}
	
	private static void SetItemAnchor(int characterId, int itemPos, string itemTag)
	{
		StoragePlayerData.inst.dictionaryCharacters[characterId].itemSlots[itemPos] = itemTag;
	}
	//--------
	#endregion
}
