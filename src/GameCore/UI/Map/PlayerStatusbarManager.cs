/*
 * Creates and tracks the NGUI status widgets parented under anchor: one status bar for the local
 * player, plus ability buttons keyed by ability and target that follow registered target objects.
 * InitTarget must register a target's GameObject before GetAbility builds a button for it, because
 * the follow target is read from dictOfTargets. InitPlayer runs only for a local player and binds
 * reactive cells (cage free attempts, being targeted by other abilities, recovering) to the bar's
 * flags and status setup. Those subscriptions land either in this manager's tails or in the
 * player's own tails. Reset destroys the widgets, clears the maps and disposes tails.
 */
using System.Collections.Generic;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Map.Abilities;
using GameCore.UI.Prefab;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class PlayerStatusbarManager : MonoBehaviour
	{
		/// <summary>
		/// Parent of every spawned widget; Reset destroys all of its children.
		/// </summary>
		public Transform anchor;

		UIStatusBarPlayer currentPlayerStatusBar;
		UIFollowTarget currentPlayerStatusBarFollowComponent;
		
		/// <summary>
		/// Holds subscriptions made in InitPlayer for non-Free abilities and for recovery; Reset
		/// disposes it.
		/// </summary>
		private ConnectionCollector tails = new ConnectionCollector();
		
		private Dictionary<PlayerObject, GameObject> dictOfBars = new Dictionary<PlayerObject, GameObject>();
		/// <summary>
		/// Maps a target's instanceId to the scene object its ability buttons follow; InitTarget
		/// fills it.
		/// </summary>
		private Dictionary<int, GameObject> dictOfTargets = new Dictionary<int, GameObject>();

		/// <summary>
		/// The key is the ability id text followed by the target instance id, so id 7 on instance
		/// 12 gives "712".
		/// </summary>
		private Dictionary<string, UIAbilityButton> dictOfAbilities = new Dictionary<string, UIAbilityButton>();

		private PlayerObject currentPlayer;

		/// <summary>
		/// Looked up on UIMap.inst on every access, so this component must sit on the same
		/// GameObject as UIMap.
		/// </summary>
		public static PlayerStatusbarManager inst
		{
			get
			{
				return UIMap.inst.GetComponent<PlayerStatusbarManager>();
			}
		}

		public void Reset()
		{
			// Unity defers Destroy to the end of the frame, so the children still exist until
			// then.
			foreach (Transform obj in anchor)
			{
				GameObject.Destroy(obj.gameObject);
			}

			dictOfBars.Clear();
			dictOfTargets.Clear();
			dictOfAbilities.Clear();
			currentPlayerStatusBar = null;
			tails.Dispose();
		}

		public void InitTarget(GameInstance target, GameObject gameObject)
		{
			// Dictionary.Add throws on a duplicate instanceId, so Reset must run before a target
			// is registered again.
			dictOfTargets.Add(target.instanceId, gameObject);
		}


		/// <summary>
		/// Returns the cached button for this ability and target, or creates one that follows the
		/// target's registered object. That lookup throws if InitTarget was never called for this
		/// target.
		/// </summary>
		UIAbilityButton GetAbility(GameInstance target, BaseAbility ability)
		{
			short targetInstanceId = target.instanceId;
			string key = ability.ability.id.ToString() + targetInstanceId;
			if (dictOfAbilities.ContainsKey(key))
			{
				return dictOfAbilities[key];
			}

			GameObject go = NGUITools.AddChild(anchor.gameObject, PrefabCollection.GetPrefab<UIAbilityButton>());
			UIAbilityButton abilityButton = go.GetComponent<UIAbilityButton>();
			abilityButton.Init(target, ability);

			UIFollowTarget follow = go.GetComponent<UIFollowTarget>();
			follow.target = dictOfTargets[targetInstanceId].transform;
			follow.enabled = true;

			dictOfAbilities.Add(key, go.GetComponent<UIAbilityButton>());

			return dictOfAbilities[key];
		}

		public void SetCurrentPlayer(PlayerObject player)
		{
			currentPlayer = player;
		}

		public void InitPlayer(PlayerObject player)
		{
			// Only the local player gets a status bar.
			if(!player.isLocal) { return; }
			currentPlayerStatusBar = PrefabObject.InstantiatePrefab("ObjectStatusbarPlayer", anchor).GetComponent<UIStatusBarPlayer>();
			currentPlayerStatusBarFollowComponent = currentPlayerStatusBar.GetComponent<UIFollowTarget>();
			// The bar follows the camera controller's current player, which is read here rather
			// than taken from the player argument.
			currentPlayerStatusBarFollowComponent.target = LevelController.instance.cameraController.currentPlayer.transform;
			currentPlayerStatusBarFollowComponent.enabled = true;
			currentPlayerStatusBar.Init();

			// Abilities with needsStatusObject get one button per target status. Those with
			// needsSelfStatusObject drive the bar's "targeted" flag.
			player.PlayerAbilities.ForEachAbility((ability) =>
			{
				if (ability.needsStatusObject)
				{
					foreach (var targetStatus in ability.GetAllTargetStatuses())
					{
						GetAbility(targetStatus.Target, ability);
					}
				}

				if (ability.needsSelfStatusObject)
				{
					var abilityType = ability.GetType();

					if (ability as Free != null)
					{
						var trackingFreeOfCage = new List<ICell<Cage>>();
						foreach (var targetStatus in ability.GetAllTargetStatuses())
						{
							var cage = targetStatus.Target as Cage;
							// Yields the cage only while this player is the one locked in it and a
							// Free ability targets it; otherwise it yields null.
							var cageFreeAttempt = cage.LockedPlayer.Merge(cage.level.LevelAbilities.IsTargetOfAbility<Free>(cage),
								(pl, free) => pl != player ? null : !free ? null : cage);
							
							player.tails.Add(cageFreeAttempt);
							trackingFreeOfCage.Add(cageFreeAttempt);
						}

						// should count only one free at the same time
						var anyCageFreeAttempt = CellReactiveApi.Merge(
							list =>
							{
								// Picks the first non-null cage in list order, so two simultaneous
								// frees show only the first one.
								for (int i = 0; i < list.Count; i++)
								{
									if (list[i].value != null)
										return list[i].value;
								}
								return null;
							}, trackingFreeOfCage);
						// Kept in the player's tails, so this binding lives as long as the player,
						// not until Reset.
						player.tails.Add(anyCageFreeAttempt);

						anyCageFreeAttempt.Bind(g =>
						{
							if (g != null)
							{
								currentPlayerStatusBar.IsTargetOfAbility.value = true;
								currentPlayerStatusBar.SetUpStatusForFree(g);
								
								// Raises the bar 100 units while the current player is locked.
								// SetCurrentPlayer must have been called before this fires.
								if (currentPlayer.isLocked.value)
								{
									currentPlayerStatusBarFollowComponent.offsetPosition = Vector3.up * 100;
								}
								else
								{
									currentPlayerStatusBarFollowComponent.offsetPosition = Vector3.up * 0;
								}
							}
							else
							{
								// With no active free attempt, only the flag is cleared and the
								// offset stays as it was.
								currentPlayerStatusBar.IsTargetOfAbility.value = false;
							}
						}).AddTo(player.tails);
					}
					else
					{
						// One binding per ability type; all of them write the same flag, so the
						// last one to emit wins.
						player.level.LevelAbilities.IsTargetOfAbility(abilityType, player)
							.Bind(isTarget =>
							{
								currentPlayerStatusBar.IsTargetOfAbility.value = isTarget;

								if (isTarget)
								{
									currentPlayerStatusBar.SetUpStatusForAbility(abilityType, player);
									if (currentPlayer.isLocked.value)
									{
										currentPlayerStatusBarFollowComponent.offsetPosition = Vector3.up * 100;
									}
									else
									{
										currentPlayerStatusBarFollowComponent.offsetPosition = Vector3.up * 0;
									}
								}
							}).AddTo(tails);
					}
				}
			});

			// Status setup runs only when recovery starts; a false value just clears the flag.
			player.PlayerRecover.Recovering
				.Bind((recovering) =>
					{
						currentPlayerStatusBar.IsRecovering.value = recovering;
						if (recovering)
						{
							currentPlayerStatusBar.SetUpStatusForRecover(player);
						}
					})
				.AddTo(tails);
		}
	}
}
