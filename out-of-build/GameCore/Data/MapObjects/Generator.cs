/*
 * Models a repairable map object whose repair progress rises through RepairByCharacter and falls
 * through Hit or Explode, and also offers a static helper that picks spread-out spawn points. Init
 * must run first so that the repaired flag follows repairProgress reaching 1. Positive repair
 * calls feed per-player reward trackers, which GeneratorUpdate checks each tick while it also
 * counts down repairBlocked. Every hundredth of repair that accumulates gives one 1% chance of an
 * explosion. An explosion plays an effect, sets repairBlocked to 2 and takes away 0.1 progress
 * through a recursive repair call.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Tools;
using UnityEngine;
using GameCore.Server.Game;
using GameCore.UI.Prefab;
using GameCore.UI.Rewards;
using GameCore.Common.AudioSystem;

namespace GameCore.Data.MapObjects
{
	public class Generator : MapObject
	{
        /// <summary>
        /// Repair accumulated toward the next explosion roll; each roll spends 0.01 of it, and an
        /// explosion drives it negative.
        /// </summary>
        public float repairCheck;

	    /// <summary>
	    /// Countdown that Explode sets to 2 and GeneratorUpdate lowers by its delta on each update.
	    /// </summary>
	    public float repairBlocked;

	    /// <summary>
	    /// Base number of hits that empties full repair progress; Hit adds hitsDelta to it.
	    /// </summary>
	    public float hits = 5f;

		public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();

		public FloatCell repairProgress = new FloatCell();

		public FloatCell destroyProgress = new FloatCell();

		public EmptyStream explodeStream = new EmptyStream();

		public Cell<bool> repaired = new Cell<bool>();

		/// <summary>
		/// Per-player repair contributions, passed to the shared reward calculation and cleared by
		/// ResetRepairingState.
		/// </summary>
		private Dictionary<PlayerObject, float> dictionaryOfRepairing = new Dictionary<PlayerObject, float>();

		/// <summary>
		/// One reward tracker per player, created on that player's first positive repair and
		/// checked in GeneratorUpdate.
		/// </summary>
		private Dictionary<PlayerObject, PlayerRewardProgress> dictionaryOfProgress = new Dictionary<PlayerObject, PlayerRewardProgress>();

		public void Init()
		{
			// Keeps repaired in step with progress: it turns true once progress reaches 1 and
			// false again if hits lower it.
			repairProgress.ListenUpdates((val) =>
			{
				repaired.value = val >= 1;
			}, Priority.Normal);
		}

		public override float GetState()
		{
			return repairProgress.value;
		}

		public override Point GetAnchor(PlayerObject player)
		{
			return Point.Empty;
		}

		public void Hit(PlayerObject player, float power, float hitsDelta)
		{
			// With hits 5 and hitsDelta 0, a hit of power 1 removes 0.2 progress; the next line
			// clamps the result at 0.
			repairProgress.value -= power / (hits + hitsDelta);
            repairProgress.value = Mathf.Max(0f, repairProgress.value);
			hitStream.Send(player);
		}

		public void HitDestroy(PlayerObject player, float power, float totalHits)
		{
			// Unlike Hit, this is not clamped; each hit adds power divided by totalHits.
			destroyProgress.value += (power / totalHits);
			hitStream.Send(player);
		}

		public void RepairByCharacter(PlayerObject playerObject, float value, float visualDelta = 0.0f)
		{
			// A finished generator ignores further repair, including the negative call made after
			// an explosion.
			if (repaired.value)
            {
                return;
            }
		    PlayerRewardFinishing.UpdateState(playerObject, this);

		    // Only positive repair earns a reward, so the -0.1 setback from SpeedUpCheck skips
		    // this step.
		    if (value > 0)
            {
                GeneratorAddReward(playerObject, value);
            }

            PlayerObject.UpdateValueWithRewardCalculation(
                    RewardsController.dictionaryRewardRepairingComplete,
                    RewardsController.dictionaryRewardRepairingHelped,
                    dictionaryOfRepairing, repairProgress,
                    value, playerObject
                );

            // Checked again because the update above may carry progress to 1, which flips repaired
            // through the listener set in Init.
            if (repaired.value)
            {
                FinishRepairing();
            }

            playerObject.SpeedUp(this, visualDelta);

            repairCheck += value;
		    // At most one roll per call: with value 0.025, repairCheck reaches 0.025, one roll is
		    // made and 0.015 carries over to the next call.
		    if (repairCheck >= 0.01f)
		    {
		        repairCheck -= 0.01f;
                SpeedUpCheck(playerObject, 0.01f);
		    }
		}

		public void SpeedUpCheck(PlayerObject player, float probability)
		{
            if (GameLogic.random.RollWithChance(probability))
            {
                Explode();
                // Recursive setback: repairCheck also drops by 0.1, so about 0.11 more repair is
                // needed before the next roll.
                RepairByCharacter(player, -0.1f);
            }
		}

		public void Explode()
		{
            AnimationExplode();
			explodeStream.Send();
		    repairBlocked = 2f;
		}

		public void ResetRepairingState()
		{
			// Clears per-player contributions along with progress; the reward trackers in
			// dictionaryOfProgress are kept.
			repairProgress.value = 0.0f;
		    dictionaryOfRepairing.Clear();
		}

		public void AnimationExplode()
		{
			GameObject effectInstance = PrefabObject.InstantiatePrefab("effect_Explode", spawnPoint.transform);
			effectInstance.transform.localScale = Vector3.one;
			effectInstance.transform.localPosition = Vector3.up * 0.5f;
			effectInstance.transform.localEulerAngles = Vector3.zero;
			effectInstance.SetActiveSafe(true);

			// sound
		    AudioManager.Play("small_explosion");
		    AudioManager.AddSound3D(AudioManager.lastUsedSource, spawnPoint.transform);
		}

        // Generator Finishing 

        private void FinishRepairing()
	    {
		    // The base reward of 100 is adjusted by PlayerRewardFinishing; only the local player
		    // is credited, after scaling by its repair.exp modifier and rounding.
		    int count = PlayerRewardFinishing.GetRewardValue(100.0f, this);
		    if (PlayerRewardFinishing.CheckState(PlayerObject.ourPlayerObject, this))
		    {
		        count = Mathf.RoundToInt(count * PlayerObject.ourPlayerObject.GetModifier("repair.exp", 1f));
			    RewardsController.survivalGeneratorsRepaired += 1;
			    RewardsController.survivalExpGained += count;
                PlayerObject.ourPlayerObject.expStream.Send(count, true);
                global::Net.StatisticRequest.Send(11);
		    }
		}

        private void GeneratorAddReward(PlayerObject carrier, float reward)
		{
            // A repair of 0.02 with a modifier of 1.5 becomes 0.03, which is added below as 3
            // reward points.
            reward *= carrier.GetModifier("repair.exp", 1f);
            if(!dictionaryOfProgress.ContainsKey(carrier))
                dictionaryOfProgress.Add(carrier, new PlayerRewardProgress(carrier));
            dictionaryOfProgress[carrier].AddReward(reward * 100f);
        }

        public void GeneratorUpdate(float delta)
        {
            PlayerRewardProgress.Check(dictionaryOfProgress);

            repairBlocked -= delta;
        }

        /// <summary>
        /// Keeps amount points from list, spaced apart, and removes the rest from list in place,
        /// marking them hidden; the same list instance is returned.
        /// </summary>
        public static List<SpawnPoint> InitObjectsSpreaded(List<SpawnPoint> list, int amount)
	    {
	        float sum = 0;
	        float count = 0;
	        for (int i = 0; i < list.Count; i++)
	        {
	            for (int j = i + 1; j < list.Count; j++)
                {
                    sum += (list[i].position.Distance(list[j].position));
	                count++;
	            }
	        }

	        // Candidates must lie at least three quarters of the average pairwise distance from
	        // every chosen point. A chosen point is at distance 0 from itself, so it is not picked
	        // twice while the threshold is positive.
	        float minDistance = (sum / count) * 0.75f;
            List<SpawnPoint> result = new List<SpawnPoint>();
	        // Caps the loop at 50 rounds, because amount may be more than the list can supply.
	        int iter = 50;
	        while (amount > result.Count)
	        {
	            if (iter-- <= 0)
	            {
	                Debug.LogError("Unlimited cycle detected");
	                break;
	            }
	            SpawnPoint point = null;
	            if (result.Count == 0)
	            {
	                point = list.Random();
	            }
	            else
	            {
                    List<SpawnPoint> closed = new List<SpawnPoint>();
	                foreach (SpawnPoint target in list)
                    {
                        bool find = false;
                        foreach (SpawnPoint entry in result)
                        {
                            if (target.position.Distance(entry.position) < minDistance)
                            {
                                find = true;
                                break;
                            }
                        }
                        if(find)
                            continue;
                        closed.Add(target);
                    }

                    // When no point is far enough away, the threshold shrinks by a quarter and the
                    // next round tries again.
                    if (closed.Count == 0)
                    {
                        minDistance *= 0.75f;
                    }
                    else
                    {
                        point = closed.Random();
                    }
	            } 
                if (point != null)
                {
                    result.Add(point);
                }
            }

            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for(int i = list.Count - 1; i >= 0; i--)
	        {
	            if (!result.Contains(list[i]))
	            {
	                list[i].hidden = true;
	                list.RemoveAt(i);
                }
	        }

	        return list;
	    }
	}
}
