/*
 * Tracks experience earned during a match and turns it into an end-of-match reward.
 * PlayerRewardProgress collects fractional experience per player and flushes it as whole points
 * once it goes quiet or has been building too long; flushes for the local player also feed the
 * static survivalExpGained. RewardsController holds static counters that fill up during play.
 * ResetRewards zeroes them, PrepareRewardCalculation snapshots the escaped-survivor count, and the
 * nested RewardSurvival or RewardManiak Recalculate turns the counters into totalRewardExp, scaled
 * by character rank, while reporting quest progress.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Common;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Levels;

namespace GameCore.UI.Rewards
{
	/// <summary>
	/// Batches small rewards for one player so they go out as one amount. time holds the moment of
	/// the last AddReward and timeStart the first one since the last flush; both are zero when
	/// nothing is pending.
	/// </summary>
	public class PlayerRewardProgress
	{
		public PlayerObject player;
		public float reward = 0f;
		public float time = 0f;
		public float timeStart = 0f;

		public PlayerRewardProgress(PlayerObject carrier)
		{
			player = carrier;
		}

		public void Check()
		{
			if (time == 0f)
			{
				return;
			}
			// Flushes when 0.5 s pass with no new reward, or 3 s after the first pending one, so a
			// steady trickle still goes out at least every 3 s. The cast truncates: a pending 12.7
			// sends 12, and the 0.7 is dropped with the reset.
			if (Time.realtimeSinceStartup - time > 0.5f || (Time.realtimeSinceStartup - timeStart > 3f))
			{
				if (player.isOurPlayerObject)
				{
					RewardsController.survivalExpGained += (int)reward;
				}
				player.expStream.Send((int)reward, true);
				reward = 0f;
				time = 0f;
				timeStart = 0f;
			}
		}

		public void AddReward(float newReward)
		{
			reward += newReward;
			time = Time.realtimeSinceStartup;
			// Only the first reward after a flush sets timeStart, which starts the 3 s cap.
			if (timeStart == 0f)
			{
				timeStart = time;
			}
		}

		public static void Check(Dictionary<PlayerObject, PlayerRewardProgress> dict)
		{
			// Only players in GameLogic.survivors that have an entry get flushed; entries for
			// anyone else stay pending.
			GameLogic.survivors.ForEach(delegate(PlayerObject player)
			{
				if (dict.ContainsKey(player))
				{
					dict[player].Check();
				}
			});
		}
	}
}

namespace GameCore.Data
{
	public class RewardsController : MonoBehaviour
	{
		public const int expForRepair = 100;
		public const int expForRepairHalp = 100;
		public const int expForHeal = 50;
		public const int expForHealHelp = 100;
		public const int expForFree = 50;
		public const int expForFreeHelp = 100;
		public const int expForStayAlife = 300;
		public const int expForStayAlifeOtherPlayers = 100;
		public const int expForManiakHit = 50;
		public const int expForManiakCatch = 50;
		public const int expForManiakKilled = 100;
		public const int expForManiakDoor = 20;
		public const int expForManiakGenerator = 50;
		public const int expForManiakWin = 250;
		public static float rank;
		public static float rankBonus;

		public class RewardSurvival
		{
			public bool isEscaped;
			
			public int generatorsRepaired;
			public int generatorsRepairedHelped;

			public int playersHeal;
			public int playersHealHelp;

			public int playersFree;
			public int playersFreeHelp;

			public void Recalculate()
			{
				// Starts from the experience already flushed for the local player by
				// PlayerRewardProgress.
				totalRewardExp = survivalExpGained;

				generatorsRepaired = survivalGeneratorsRepaired;
				GameCore.Data.Quests.QuestController.IncrementQuestProgress(GameCore.Data.Quests.QuestEventType.repair_generator, generatorsRepaired, PlayerObject.ourPlayerObject.data.id, new int[0]);

				playersHeal = survivalPlayersHealed;
				GameCore.Data.Quests.QuestController.IncrementQuestProgress(GameCore.Data.Quests.QuestEventType.heal_survivor, playersHeal, PlayerObject.ourPlayerObject.data.id, new int[0]);

				playersFree = survivalPlayersSaved;
				GameCore.Data.Quests.QuestController.IncrementQuestProgress(GameCore.Data.Quests.QuestEventType.free_survivor, playersFree, PlayerObject.ourPlayerObject.data.id, new int[0]);

				isEscaped = PlayerObject.ourPlayerObject.state.isEscaped.value;
				if (isEscaped)
				{
					totalRewardExp += expForStayAlife;
					StoragePlayerData.inst.heartEnergy++;
					GameCore.Data.Quests.QuestController.IncrementQuestProgress(GameCore.Data.Quests.QuestEventType.escape_level, 1, PlayerObject.ourPlayerObject.data.id, new int[0]);
				}
				// escapedSurvivors includes the local player when they escaped, so one is
				// subtracted: 3 escaped including us gives num 2 and 200 extra experience.
				int num = GameCore.Server.Game.GameLogic.escapedSurvivors.value + ((!isEscaped) ? 0 : -1);
				totalRewardExp += 100 * num;
				GameCore.Data.Quests.QuestController.IncrementQuestProgress(GameCore.Data.Quests.QuestEventType.help_escape_level, num, PlayerObject.ourPlayerObject.data.id, new int[0]);

				rank = PlayerObject.ourPlayerObject.state.character.rank;
				// Each rank above 1 adds 5 percent: rank 3 gives rankBonus 10, so 500 becomes
				// round(500 * 1.1) = 550.
				rankBonus = (rank - 1f) * 5f;
				totalRewardExp = (int)Math.Round((double)(totalRewardExp * (1f + rankBonus * 0.01f)));
				totalRewardExpDouble = totalRewardExp;
			}
		}

		public class RewardManiak
		{
			public void Recalculate()
			{
				totalRewardExp = 0;

				totalRewardExp += maniakHitCount * expForManiakHit;
				// In release builds catches are capped at 10 for the reward, so at most 500
				// experience comes from them.
				if (ActionManager.Instance.isReleaseVersion && maniakCatchCount > 10)
				{
					maniakCatchCount = 10;
				}
				totalRewardExp += maniakCatchCount * expForManiakCatch;
				// Kills are inferred as 4 minus escapedPlayersCount, which
				// PrepareRewardCalculation must have set first; 1 escape gives 3 kills and 300
				// experience.
				maniakKillCount = 4 - escapedPlayersCount;
				totalRewardExp += maniakKillCount * expForManiakKilled;
				GameCore.Data.Quests.QuestController.IncrementQuestProgress(GameCore.Data.Quests.QuestEventType.kill_survivor, maniakKillCount, PlayerObject.ourPlayerObject.data.id, new int[0]);

				totalRewardExp += maniakDoorCount * expForManiakDoor;
				totalRewardExp += maniakGeneratorCount * expForManiakGenerator;
				// The win bonus and one extra heart are granted only when nobody escaped.
				if (escapedPlayersCount == 0)
				{
					totalRewardExp += expForManiakWin;
					StoragePlayerData.inst.heartEnergy++;
				}

				rank = PlayerObject.ourPlayerObject.state.character.rank;
				rankBonus = (rank - 1f) * 5f;
				totalRewardExp = (int)Math.Round((double)(totalRewardExp * (1f + rankBonus * 0.01f)));
				totalRewardExpDouble = totalRewardExp;
			}
		}

		public static int maniakHitCount = 0;
		public static int maniakCatchCount = 0;
		public static int maniakKillCount = 0;
		public static int maniakDoorCount = 0;
		public static int maniakGeneratorCount = 0;

		public static int survivalGeneratorsRepaired = 0;
		public static int survivalPlayersHealed = 0;
		public static int survivalPlayersSaved = 0;
		public static int survivalExpGained = 0;

		public static Dictionary<PlayerObject, int> dictionaryRewardFreeComplete = new Dictionary<PlayerObject, int>();
		public static Dictionary<PlayerObject, int> dictionaryRewardFreeHelped = new Dictionary<PlayerObject, int>();
		public static Dictionary<PlayerObject, int> dictionaryRewardHealComplete = new Dictionary<PlayerObject, int>();
		public static Dictionary<PlayerObject, int> dictionaryRewardHealHelped = new Dictionary<PlayerObject, int>();
		public static Dictionary<PlayerObject, int> dictionaryRewardRepairingComplete = new Dictionary<PlayerObject, int>();
		public static Dictionary<PlayerObject, int> dictionaryRewardRepairingHelped = new Dictionary<PlayerObject, int>();

		/// <summary>
		/// Holds the result of the last Recalculate; totalRewardExpDouble receives the same value
		/// at the end of each Recalculate.
		/// </summary>
		public static int totalRewardExp = 0;
		public static int totalRewardExpDouble = 0;

		public static int escapedPlayersCount = 0;
		public static int minExpToWin = 400;

		public static RewardManiak rewardManiak = new RewardManiak();
		public static RewardSurvival rewardSurvival = new RewardSurvival();

		/// <summary>
		/// Clears every per-match counter and dictionary before a new match; escapedPlayersCount
		/// and totalRewardExpDouble are left as they are.
		/// </summary>
		public static void ResetRewards()
		{
			ActionManager.ShowNguiDebug("Reset Rewards");

			dictionaryRewardFreeComplete.Clear();
			dictionaryRewardFreeHelped.Clear();
			dictionaryRewardHealComplete.Clear();
			dictionaryRewardHealHelped.Clear();
			dictionaryRewardRepairingComplete.Clear();
			dictionaryRewardRepairingHelped.Clear();

			maniakHitCount = 0;
			maniakCatchCount = 0;
			maniakKillCount = 0;
			maniakDoorCount = 0;
			maniakGeneratorCount = 0;

			survivalGeneratorsRepaired = 0;
			survivalPlayersHealed = 0;
			survivalPlayersSaved = 0;
			survivalExpGained = 0;

			rankBonus = 0;

			totalRewardExp = 0;
		}

		public static void PrepareRewardCalculation()
		{
			totalRewardExp = 0;
			escapedPlayersCount = GameLogic.escapedSurvivors.value;
		}

		/// <summary>
		/// Looks up the local player's entry through Level.playerCharacter and returns 0 when that
		/// player has none.
		/// </summary>
		private static int GetValueFromDictionary(Dictionary<PlayerObject, int> dict)
		{
			if (dict.ContainsKey(Level.playerCharacter.playerObject))
			{
				return dict[Level.playerCharacter.playerObject];
			}
			return 0;
		}
	}
}
