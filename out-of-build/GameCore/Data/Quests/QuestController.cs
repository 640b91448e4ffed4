/*
 * Tracks quest progress and grants quest and chapter rewards through static methods that share the
 * player state in StoragePlayerData.inst and the quest, chapter and reward tables in
 * CharactersStorage. Init has to run first so that each quest definition has a QuestState entry,
 * because most lookups index quests[quest.id] directly. Progress events go through
 * SetQuestProgress or IncrementQuestProgress, which pick targets with GetAvailableQuests.
 * UpdateQuests replays level, rank and skill values for each owned character. Claiming a quest
 * reward makes its stars count for its chapter, and chapter rewards open once that count reaches
 * openStars.
 */
namespace GameCore.Data.Quests
{
	using System.Collections.Generic;
	using System.Linq;
    using GameCore.Common;
    using UnityEngine;

	public class QuestController
	{
        /// <summary>
        /// Adds a new QuestState only for quest ids missing from the saved dictionary, so saved
        /// progress is kept and quests added later still get an entry.
        /// </summary>
        public static void Init()
        {
            foreach (var data in CharactersStorage.Quests.Values)
            {
                if (StoragePlayerData.inst.quests.ContainsKey(data.id) == false)
                {
                    StoragePlayerData.inst.quests.Add(data.id, new QuestState() { id = data.id });
                }
            }
        }

        /// <summary>
        /// Uses Set rather than Increment because level, rank and skill levels are absolute values,
        /// so calling this again gives the same result. Each skill index is turned into a skill id
        /// with GetSkillId, and that id is the single parameter matched against each quest's
        /// paramsList.
        /// </summary>
        public static void UpdateQuests()
        {
            foreach (var character in StoragePlayerData.inst.dictionaryCharacters.Values)
            {
                // level quest
                SetQuestProgress(QuestEventType.get_level, character.level, character.id);

                // rank quest
                SetQuestProgress(QuestEventType.get_rank, character.rank, character.id);

                // skill quests
                for (int i = 0; i < character.skillLevels.Length; i ++)
                {
                    SetQuestProgress(QuestEventType.upgrade_skill, character.skillLevels[i], character.id, StoragePlayerDataOperations.GetSkillId(character.id, i));
                }
            }
        }

        /// <summary>
        /// Returns null when no quest type has this event type, otherwise a list that may be empty.
        /// Only the first type with a matching eventType is used. A quest qualifies when it is not
        /// done, has that type id, its chapter is unlocked, its character is empty or matches, and
        /// its parameters match.
        /// </summary>
        static List<QuestState> GetAvailableQuests(QuestEventType type, int character, params int[] parameters)
        {
            CharactersStorage.QuestsTypesData questType = CharactersStorage.QuestsTypes.Values.FirstOrDefault(qt => qt.eventType == type);
            if (questType == null)
            {
                return null;
            }

            // ищем квест в нашем словаре
            return StoragePlayerData.inst.quests.Values.Where(quest =>
            {
                if (quest.isDone || quest.quest.typeId != questType.id)
                {
                    return false;
                }

                CharactersStorage.ChaptersData chapter = CharactersStorage.Chapters[quest.quest.chapter];
                if (GetChapterAvailable(chapter) == false)
                {
                    return false;
                }

                // An empty character field matches any character, otherwise the id is compared as
                // text, so character 7 matches "7".
                if (string.IsNullOrEmpty(quest.quest.character) == false && quest.quest.character != character.ToString())
                {
                    return false;
                }

                // The counter walks parameters in step with paramsList, so paramsList [3] matches
                // parameters {3}. An empty paramsList matches any parameters, and a paramsList
                // longer than parameters throws IndexOutOfRangeException once the extra entry is
                // reached.
                int i = 0;
                return quest.quest.paramsList.All(param => param == parameters[i++]);
                
            }).ToList();
        }

        /// <summary>
        /// Adds value to the progress of each matching quest. It does not call
        /// CharactersStorage.Save.
        /// </summary>
        public static void IncrementQuestProgress(QuestEventType type, int value, int character, params int[] parameters)
        {
            List<QuestState> quests = GetAvailableQuests(type, character, parameters);
            if (quests == null)
            {
                return;
            }
            quests.ForEach(quest =>
            {
                quest.progress += value;
            });
        }

        /// <summary>
        /// Overwrites progress, so a lower value replaces a higher one. It does not call
        /// CharactersStorage.Save.
        /// </summary>
        public static void SetQuestProgress(QuestEventType type, int value, int character, params int[] parameters)
        {
            List<QuestState> quests = GetAvailableQuests(type, character, parameters);
            if (quests == null)
            {
                return;
            }
            quests.ForEach(quest =>
            {
                quest.progress = value;
            });
        }

        /// <summary>
        /// Returns early for rewards that are already claimed or whose chapter does not yet have
        /// enough stars.
        /// </summary>
        public static void ApplyChapterReward(CharactersStorage.ChapterRewardsData reward)
        {
            if (StoragePlayerData.inst.chapterRewards.Contains(reward.id))
            {
                return;
            }

            if (GetChapterRewardAvailable(reward) == false)
            {
                return;
            }

            // A reward type other than "character" or "map" unlocks nothing but is still recorded
            // as claimed below.
            switch (reward.rewardType)
            {
                case "character":
                    StoragePlayerDataOperations.UnlockCharacter(reward.rewardElementId);
                    break;
                case "map":
                    StoragePlayerDataOperations.UnlockMap(reward.rewardElementId);
                    break;
            }
            

            StoragePlayerData.inst.chapterRewards.Add(reward.id);
            CharactersStorage.Save();
        }

        /// <summary>
        /// Outside release builds, sets progress to the quest's target value and then takes the
        /// normal claim path.
        /// </summary>
        public static void ApplyQuestRewardForced(CharactersStorage.QuestsData quest)
        {
            if (ActionManager.Instance.isReleaseVersion)
            {
                return;
            }
            StoragePlayerData.inst.quests[quest.id].progress = StoragePlayerData.inst.quests[quest.id].quest.value;
            ApplyQuestReward(quest);
        }
        /// <summary>
        /// Grants each quest reward at most once. Setting isRewarded also makes the quest's stars
        /// count in GetQuestsStarsInChapter and so can open chapter rewards.
        /// </summary>
        public static void ApplyQuestReward(CharactersStorage.QuestsData quest)
        {
            if (StoragePlayerData.inst.quests[quest.id].isRewarded)
            {
                return;
            }

            if (GetQuestDone(quest) == false)
            {
                return;
            }

            ParseAndAddReward(quest.rewards);
            StoragePlayerData.inst.quests[quest.id].isRewarded = true;
            CharactersStorage.Save();
        }

        /// <summary>
        /// Entries are separated by commas and their parts by '='. For example,
        /// "gold=100,char_exp=3=50" adds 100 gold and 50 experience to character 3. Unknown keys
        /// are skipped, a failed TryParse leaves 0, and missing parts throw
        /// IndexOutOfRangeException.
        /// </summary>
        static void ParseAndAddReward(string value)
        {
            var values = value.Split(new char[]{','});
            for (int i = 0; i < values.Length; i ++)
            {
                Debug.LogWarning("Reaward = " + values[i]);
                var reward = values[i].Split(new char[]{'='});
                var iValue = 0;
                switch (reward[0])
                {
                    case "gold":
                        int.TryParse(reward[1], out iValue);
                        StoragePlayerDataOperations.AddGold(iValue);
                        Debug.LogWarning("Add gold " + iValue);
                        break;

                    case "char_exp":
                        var charId = 0;
                        int.TryParse(reward[1], out charId);
                        int.TryParse(reward[2], out iValue);
                        StoragePlayerDataOperations.AddExpirience(charId, iValue);
                        Debug.LogWarning("Add exp to " + charId + " = " + iValue);
                        break;

                    case "item":
                        var itemId = reward[1];
                        StoragePlayerDataOperations.AddInventoryItem(itemId);
                        Debug.LogWarning("Add item " + itemId);
                        break;
                }
            }
        }

        /// <summary>
        /// Counts quests that are done but not yet claimed.
        /// </summary>
        public static int CountAvailableQuestRewards()
        {
            return StoragePlayerData.inst.quests.Values.Count(quest =>
            {
                return quest.isDone && !quest.isRewarded;
            });
        }

        /// <summary>
        /// Counts chapter rewards across all chapters that have enough stars but are not claimed.
        /// </summary>
        public static int CountAvailableChapterRewards()
        {
            return CharactersStorage.ChapterRewards.Values.Count(data =>
            {
                return GetChapterRewardAvailable(data) && !StoragePlayerData.inst.chapterRewards.Contains(data.id);
            });
        }

        /// <summary>
        /// Same count, limited to rewards whose chapter equals the given one.
        /// </summary>
        public static int CountAvailableChapterRewards(int chapter)
        {
            return CharactersStorage.ChapterRewards.Values.Count(data =>
            {
                return data.chapter == chapter && GetChapterRewardAvailable(data) && !StoragePlayerData.inst.chapterRewards.Contains(data.id);
            });
        }

        public static float GetQuestProgressPercent(CharactersStorage.QuestsData quest)
        {
            return StoragePlayerData.inst.quests[quest.id].progressPercent;
        }

        public static bool GetQuestDone(CharactersStorage.QuestsData quest)
        {
            return StoragePlayerData.inst.quests[quest.id].isDone;
        }

        public static bool GetChapterAvailable(CharactersStorage.ChaptersData chapter)
        {
            return chapter.isLocked == false;
        }

        /// <summary>
        /// Ratio of earned stars to openStars, so 6 of 8 gives 0.75, and the value can exceed 1.
        /// With openStars 0, float division gives NaN for 0 stars, which makes the reward
        /// unavailable, or Infinity for more stars, which makes it available.
        /// </summary>
        public static float GetChapterRewardProgressPercent(CharactersStorage.ChapterRewardsData reward)
        {
            return (float)GetQuestsStarsInChapter(reward.chapter) / (float)reward.openStars;
        }

        public static bool GetChapterRewardAvailable(CharactersStorage.ChapterRewardsData reward)
        {
            return GetChapterRewardProgressPercent(reward) >= 1;
        }

        /// <summary>
        /// Only claimed quests add their stars, so quests that are done but not claimed add
        /// nothing.
        /// </summary>
        public static int GetQuestsStarsInChapter(int chapter)
        {
            return StoragePlayerData.inst.quests.Values.Sum(quest =>
            {
                return quest.isRewarded && quest.quest.chapter == chapter ? quest.quest.stars : 0;
            });
        }
	}
}
