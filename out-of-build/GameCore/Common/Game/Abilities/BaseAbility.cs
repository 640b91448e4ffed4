/*
 * Runs timed player abilities against map objects. A caller runs Analyze, which asks the subclass
 * for candidate targets and checks the carrier, the target and the cooldown. It then either
 * triggers the ability at once or publishes an AbilityCheckResult status on the carrier's ability
 * stream. Trigger starts the Process coroutine on ActionManager; Process waits out any cooldown,
 * reloads it and runs the subclass's ProcessInner, then reports through interruptedStream and, if
 * CheckDone holds, through doneStream. Activate must run first, because it sets the carrier, fills
 * the allowed states and hooks the timer that counts the cooldown down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Data.Pools;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Abilities
{
	public class BaseAbility
	{
		/// <summary>
		/// Fixed-time stamp of the current cache contents; when Time.fixedTime moves past it, the
		/// cache is cleared.
		/// </summary>
		private float lastCacheTime;
		/// <summary>
		/// Per-target result of the full auto-use check. It is reused for every call within one
		/// fixed step, so repeated Analyze calls in the same step do not re-run the checks.
		/// </summary>
		private Dictionary<IMapObject, bool> cacheAnalyzeForceAbility = new Dictionary<IMapObject, bool>();
		
		public EmptyStream triggerStream = new EmptyStream();
		public Stream<float> recoverStream = new Stream<float>();
		public EmptyStream interruptedStream = new EmptyStream();
		public EmptyStream doneStream = new EmptyStream();
		
		public float speed = 1f;
		
		public bool isActiveAutocast;

		public int skillId;
		public int skillLevel;

		public AbilityData ability;
		public PlayerObject carrier;
		public IMapObject target;
		public float range;
		public float duration;
		public float prepare;
		public float recover;
		public float cooldown;
		
		protected List<PlayerState> carrierAllowedStates = new List<PlayerState>();
		/// <summary>
		/// Remaining cooldown in seconds. Trigger loads it and the game timer lowers it; it keeps
		/// falling below zero, and CheckAbility treats any value at or below zero as ready.
		/// </summary>
		protected Cell<float> cooldownTime = new Cell<float>();
		
		private Coroutine mainCoro;
		private Coroutine innerCoro;
		
		/// <summary>
		/// Connections that Cancel disposes together.
		/// </summary>
		private ConnectionCollector tails = new ConnectionCollector();
		
		/// <summary>
		/// Works only on the local player's object; on other carriers it returns false and changes
		/// nothing. When activating, it switches on the first slot item of type T and returns true,
		/// so callers can fall back to another item type. When deactivating, it switches off every
		/// matching item and still returns false.
		/// </summary>
		public static bool SetItemActive<T>(PlayerObject carrier, bool isActive)
		{
			if(!carrier.isOurPlayerObject)
			{
				return false;
			}
			
			if(isActive)
			{
				for(int i = 0; i < carrier.slots.Count; i++)
				{
					if(carrier.slots[i].value == null)
					{
						continue;
					}
					
					if(carrier.slots[i].value is T)
					{
						carrier.slots[i].value.active.value = isActive;
						return true;
					}
				}
			}
			else
			{
				for(int i = 0; i < carrier.slots.Count; i++)
				{
					if(carrier.slots[i].value == null)
					{
						continue;
					}
					
					if(carrier.slots[i].value is T)
					{
						carrier.slots[i].value.active.value = isActive;
					}
				}
			}
			
			return false;
		}
		
		public virtual bool active
		{
			get { return true; }
		}
		
		public virtual bool showWhenDisabled
		{
			get { return false; }
		}
		
		public virtual string disabledText
		{
			get { return string.Empty; }
		}

		public virtual bool interactable
		{
			get { return true; }
		}

		public virtual bool checkVisibility
		{
			get { return true; }
		}

		public virtual bool special
		{
			get{ return false; }
		}
		
		public virtual bool allowMovement
		{
			get{ return false; }
		}
		
		public virtual bool repeatable
		{
			get { return false; }
		}

		/// <summary>
		/// Set by Trigger and cleared when Process ends or Cancel runs. While it is set,
		/// CheckCarrier(true) fails and a second Trigger is refused.
		/// </summary>
		public bool busy
		{
			get;
			private set;
		}
		
		public bool inProcess
		{
			get;
			private set;
		}

		/// <summary>
		/// Null here; subclasses return the progress cell of their target type.
		/// </summary>
		public virtual ICell<float> GetProgressCell(IMapObject target)
		{
			return null;
		}

		public ICell<float> cooldownCell
		{
			// Normalises the remaining cooldown against its full length. Example: prepare 1,
			// cooldown 3 and speed 1 load 4 s, so the cell reads 1 and falls to 0 as time passes.
			// With speed 2 the load is 2 s, so the cell starts at 0.5.
			get { return cooldownTime.Select(val => val / (prepare + cooldown)); }
		}

		public BaseAbility(AbilityData data)
		{
			ability = data;
		}

		/// <summary>
		/// Appends rather than replaces, so each Activate call adds the states again.
		/// </summary>
		protected virtual void SetAllowedStates()
		{
			carrierAllowedStates.Add(PlayerState.Normal);
			carrierAllowedStates.Add(PlayerState.Adrenaline);
			carrierAllowedStates.Add(PlayerState.Wounded);
		}

		/// <summary>
		/// Each call also registers another timer listener, so calling Activate twice on one
		/// ability makes the cooldown run down twice as fast.
		/// </summary>
		public void Activate(PlayerObject carrier)
		{
			this.carrier = carrier;
			carrier.abilities.Add(this);
			
			SetAllowedStates();
			
			GameLogic.gameTimer.time.diff.Listen(val => cooldownTime.value -= val);
		}

		/// <summary>
		/// An invalid target leaves the previous target in place rather than clearing it.
		/// </summary>
		public void SetTarget(IMapObject target)
		{
			if (!CheckTarget(target, true))
			{
				return;
			}

			this.target = target;
		}

		/// <summary>
		/// На каждом update проверяется может ли карриер использовать выбранную способность на цели.
		/// После проверки если аутоюз, то выполняеться Trigger и способность начинает работать
		/// </summary>
		public bool Analyze(bool forceAuto = false, bool useIt = true)
		{
			// GetTargets builds a new list on each call. Every target is analysed, even after one
			// succeeds, so the interactable path sends a status for each of them.
			var list = GetTargets();
			int count = list.Count;

			bool result = false;
			for(int i = 0; i < count; i++)
			{
				if(AnalyzeAbilityTarget(list[i], forceAuto, useIt))
				{
					result = true;
				}
			}

			return result;
		}

		public bool AnalyzeAbilityTarget(IMapObject tar, bool forceAuto, bool useIt = true)
		{
			// Auto path: the result uses the strict use checks (not busy, not recovering, within
			// range) and triggers at once when useIt is set. Calls with useIt false share the same
			// cache entries.
			if (ability.auto || forceAuto)
			{
				if(Time.fixedTime > lastCacheTime)
				{
					cacheAnalyzeForceAbility.Clear();
					lastCacheTime = Time.fixedTime;
				}

				if(!cacheAnalyzeForceAbility.ContainsKey(tar))
				{
					var result = active && CheckCarrier(true) && CheckTarget(tar, true) && CheckAbility();
					cacheAnalyzeForceAbility.Add(tar, result);
				}
				if(cacheAnalyzeForceAbility[tar])
				{
					if (useIt)
					{
						SetTarget(tar);
						Trigger();
					}
				}
				return cacheAnalyzeForceAbility[tar];
			}

			// UI path: it never triggers, it only reports a status. The branches are ranked: a
			// MapEffect on the carrier gives OutOfReach, then a finished target gives IsDone, then
			// running work gives Active, then a usable ability gives Available. A disabled ability
			// that shows when disabled gives NotReady if the target is reachable; anything else
			// stays OutOfReach.
			if (interactable)
			{
				var act = active;
				// CheckTarget with false limits distance to 5 units instead of the ability range.
				var car = CheckCarrier() && CheckTarget(tar, false);
				var ab = CheckAbility();
				AbilityStatus status = AbilityStatus.OutOfReach;

				var mapEff = carrier.HasEffect<MapEffect>();
				if(mapEff)
				{
					status = AbilityStatus.OutOfReach;
				}
				else if (CheckDone(tar))
				{
					status = AbilityStatus.IsDone;
				}
				else if (busy && car != false)
				{
					status = AbilityStatus.Active;
				}
				else if (act && car != false && ab != false)
				{
					status = AbilityStatus.Available;
				}
				else if (showWhenDisabled)
				{
					if (car)
					{
						status = AbilityStatus.NotReady;
					}
				}

				// The pooled event is locked while listeners see it and unlocked after Send
				// returns; listeners must not keep it.
				var eventObj = PoolObject<AbilityCheckResult>.FromPool();
				eventObj.Lock();
				eventObj.ability = this;
				eventObj.target = tar;
				eventObj.status = status;
				carrier.abilityStream.Send(eventObj);
				eventObj.Unlock();
				
				// Returns false if the ability is inactive or the carrier or target check failed;
				// otherwise it returns the cooldown readiness.
				return act == false || car == false ? false : ab;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Запускается, когда view отсылает в контроллер абилей затригерить способность,
		/// после затригеренной способности запускается coroutine Process, который в цикле крутит ProcessInner
		/// </summary>
		public bool Trigger()
		{
			// Uses the target stored by SetTarget, checked again with the real range.
			if (busy || !CheckTarget(target, true) || !CheckAbility())
			{
				return false;
			}

			busy = true;

			// Unity runs a new coroutine up to its first yield inside StartCoroutine. Process
			// therefore sends abilityStartStream and may begin ProcessInner before triggerStream
			// fires and before inProcess is set.
			mainCoro = ActionManager.Instance.StartCoroutine(Process());

			triggerStream.Send();

			inProcess = true;
			
			return true;
		}

		/// <summary>
		/// Обёртка СпидАпа
		/// </summary>
		public void SpeedUp()
		{
			// Half the time it also advances the target through the subclass hook.
			if (GameLogic.random.RollFiftyFifty())
			{
				SpeedUp(0.005f, 0.01f);
			}

			// Example: a stored speed of 1 gives min(1.1, 1) = 1, so the new value is 1 + 1 × 0.2
			// = 1.2.
			carrier.abilitySpeed.value = 1f + Mathf.Min(carrier.abilitySpeed.value + 0.1f, 1f) * 0.2f;
		}
		
		protected virtual void SpeedUp(float delta, float visualDelta = 0f)
		{
		}

		protected void Recover(float time)
		{
			if(time > 0)
			{
				recoverStream.Send(time);
			}
		}
		
		/// <summary>
		/// The inner coroutine is stopped before the outer one that waits on it. Unlike a normal
		/// finish, this sends neither interruptedStream nor doneStream.
		/// </summary>
		public void Cancel()
		{
			if (innerCoro != null)
			{
				ActionManager.Instance.StopCoroutine(innerCoro);
				innerCoro = null;
			}
			
			if (mainCoro != null)
			{
				ActionManager.Instance.StopCoroutine(mainCoro);
				mainCoro = null;
			}

			CancelInner();

			busy = false;

			inProcess = false;

			tails.Dispose();
		}
		
		protected virtual void CancelInner()
		{
		}

		public bool Check()
		{
			// Movement blocks the ability only when allowMovement is false.
			return CheckCarrier() && CheckTarget(target, true) && (allowMovement || CheckMovement());
		}

		public virtual bool CheckCarrier(bool forUse = false)
		{
			// With forUse set, the carrier must also not be busy and not recovering. In both cases
			// it needs an allowed state and no stun effect.
			return ((forUse == false) || ((busy == false) && (carrier.isRecovering == false))) && carrier.CheckState(carrierAllowedStates) && !carrier.HasEffect<StunEffect>();
		}

		public bool CheckMovement()
		{
			return !carrier.moved.value;
		}

		public bool CheckAbility()
		{
			return cooldownTime.value <= 0f;
		}

		/// <summary>
		/// Without visibility a target fails at any distance. The override replaces the ability
		/// range with a fixed 5 units.
		/// </summary>
		public bool CheckRange(IMapObject target, bool overrideDistance = false)
		{
			if(checkVisibility && !carrier.GetVisible(target))
			{
				return false;
			}

			var rangeLim = overrideDistance ? 5f : range;

			return carrier.Distance(target) <= rangeLim;
		}

		/// <summary>
		/// checkDistance false does not skip the distance test; it swaps in the 5-unit limit.
		/// </summary>
		public virtual bool CheckTarget(IMapObject target, bool checkDistance)
		{
			return target != null && CheckRange(target, !checkDistance);
		}

		public virtual bool CheckDone(IMapObject target)
		{
			return target != null;
		}

		protected virtual List<IMapObject> GetTargets()
		{
			var list = new List<IMapObject>();
			list.Add(carrier);
			return list;
		}

		private IEnumerator Process()
		{
			carrier.abilityStartStream.Send(this);
			bool isRepeat = false;
			// The first pass always runs while the target is valid; later passes run only for
			// repeatable abilities.
			while (CheckTarget(target, true) && (!isRepeat || repeatable))
			{
				if(cooldownTime.value > 0f)
				{
					// If the cooldown is still running, it waits and loops to re-check the target
					// rather than running the work.
					yield return new WaitForSeconds(cooldownTime.value / speed);
				}
				else
				{
					// Example: prepare 0.5, cooldown 1.5 and speed 2 load a cooldown of 1 s before
					// the inner work starts.
					cooldownTime.value = (prepare + cooldown) / speed;

					innerCoro = ActionManager.Instance.StartCoroutine(ProcessInner());
					yield return innerCoro;
					isRepeat = true;
				}
			}
			// Reached whether the target became invalid or a non-repeatable ability finished its
			// one pass. interruptedStream fires in both cases, before the done check.
			busy = false;
			inProcess = false;
			interruptedStream.Send();

			if(CheckDone(target))
			{
				DoneAction();
				doneStream.Send();
			}
		}
		
		protected virtual void DoneAction()
		{
		}

		protected virtual IEnumerator ProcessInner()
		{
			yield break;
		}
		
		public void Dispose()
		{
			Cancel();

			carrier.abilities.Remove(this);
        }
    }
	
	public class Heal : BaseAbility
	{
		public Heal(AbilityData data)
			: base(data)
		{
		}
		
		public override ICell<float> GetProgressCell(IMapObject target)
		{
			// Progress lives on the wounded player, so every healer of that player shares it.
			return (target as PlayerObject).healProgress;
		}
		
		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Heal);
			while(Check())
			{
				// It shows a first-aid kit if the local carrier has one and falls back to a
				// bandage otherwise; this runs again every frame.
				if(!SetItemActive<FirstAid>(carrier, true))
				{
					SetItemActive<Bandage>(carrier, true);
				}

				var player = target as PlayerObject;
				// Example: duration 8, a heal.speed modifier of 1 and 60 fps give a delta of about
				// 0.0021 per frame, so progress goes from 0 to 1 in about 8 s.
				float delta = Time.deltaTime / duration * carrier.GetModifier("heal.speed", 1f);

				carrier.abilityProgressDeltaStream.Send(this, delta);
				if(player.healProgress.value < 1f)
				{
					player.HealByCharacter(carrier, delta, 0f);
					ActionManager.Act(carrier, target, ActionManager.PlayerAction.Heal);

					// Statistics are sent only in the frame where progress first reaches 1.
					// Earlier frames, when the local carrier heals someone else, call
					// UserUseAction instead.
					if(player.healProgress.value >= 1f)
					{
						if(player.isOurPlayerObject)
						{
							global::Net.StatisticRequest.Send(global::Net.StatisticRequest.WorkStatusType.StatusSelfHeal);
						}
						else if(Server.Game.Actions.HealAction.CheckUserUseAction(player))
						{
							global::Net.StatisticRequest.Send(global::Net.StatisticRequest.WorkStatusType.StatusHeal);
						}
					}
					else if(carrier.isOurPlayerObject && player != carrier)
					{
						Server.Game.Actions.HealAction.UserUseAction(player);
					}
				}
				yield return new WaitForEndOfFrame();
			}

			// Both item types are switched off, since either one may have been shown.
			SetItemActive<FirstAid>(carrier, false);
			SetItemActive<Bandage>(carrier, false);
		}

		protected override void SpeedUp(float delta, float visualDelta = 0f)
		{
			var player = target as PlayerObject;
			if(player != null)
			{
				player.HealByCharacter(carrier, delta, visualDelta);
				player.HealSpeedUpCheck(carrier);
			}
		}

		/// <summary>
		/// Valid targets are other players who are not busy and are Wounded, in Adrenaline or
		/// Stunned, and who have no self-heal timer or heal block running.
		/// </summary>
		public override bool CheckTarget(IMapObject target, bool checkDistance)
		{
			var player = target as PlayerObject;
			if(player.timerHealSelf > 0f || player.healBlocked > 0f)
			{
				return false;
			}
			return base.CheckTarget(player, checkDistance) && player != carrier && !player.isBusy && player.CheckState(new PlayerState[]{PlayerState.Wounded, PlayerState.Adrenaline, PlayerState.Stunned});
		}
		
		public override bool CheckDone(IMapObject target)
		{
			var player = target as PlayerObject;
			// Healing counts as finished once the target is back in the Normal state.
			return base.CheckDone(target) && player.CheckState(new PlayerState[]{PlayerState.Normal});
		}

		protected override List<IMapObject> GetTargets()
		{
			return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
		}
	}
	
	public class Free : BaseAbility
	{
		public Free(AbilityData data)
			: base(data)
		{
		}
		
		public override ICell<float> GetProgressCell(IMapObject target)
		{
			return (target as PlayerObject).freeProgress;
		}
		
		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Free);
			while(Check())
			{
				// Any invisibility effect on the carrier is cancelled every frame while freeing.
				EffectProcessor.CancelEffect<InvisibleSurvivalEffect>(carrier);
				SetItemActive<Lockpick>(carrier, true);
				var player = target as PlayerObject;
				float delta = Time.deltaTime / duration * carrier.GetModifier("free.speed", 1f);

				carrier.abilityProgressDeltaStream.Send(this, delta);
				if(player.freeProgress.value < 1f)
				{
					player.FreeByCharacter(carrier, delta, 0f);
					ActionManager.Act(carrier, target, ActionManager.PlayerAction.Free);

					if(player.freeProgress.value >= 1f)
					{
						if(player.isOurPlayerObject)
						{
							global::Net.StatisticRequest.Send(global::Net.StatisticRequest.WorkStatusType.StatusSelfUnlock);
						}
						else if(Server.Game.Actions.FreeAction.CheckUserUseAction(player))
						{
							global::Net.StatisticRequest.Send(global::Net.StatisticRequest.WorkStatusType.StatusUnlock);
						}
					}
					else if(carrier.isOurPlayerObject && player != carrier)
					{
						Server.Game.Actions.FreeAction.UserUseAction(player);
					}
				}
				yield return new WaitForEndOfFrame();
			}

			SetItemActive<Lockpick>(carrier, false);
		}

		protected override void SpeedUp(float delta, float visualDelta = 0f)
		{
			var player = target as PlayerObject;
			if(player != null)
			{
				player.FreeByCharacter(this.carrier, delta, visualDelta);
				player.FreeSpeedUpCheck(this.carrier);
			}
		}

		/// <summary>
		/// Valid targets are other players who are Locked and not moving, with no self-heal timer
		/// or free block running.
		/// </summary>
		public override bool CheckTarget(IMapObject target, bool checkDistance)
		{
			var player = target as PlayerObject;
			if(player.timerHealSelf > 0f || player.freeBlocked > 0f)
			{
				return false;
			}
			return base.CheckTarget(player, checkDistance) && player != carrier && !player.moved.value && player.CheckState(new PlayerState[]{PlayerState.Locked});
		}
		
		public override bool CheckDone(IMapObject target)
		{
			var player = target as PlayerObject;
			// Freeing counts as finished once the target is Wounded.
			return base.CheckDone(target) && player.CheckState(new PlayerState[]{PlayerState.Wounded});
		}

		protected override List<IMapObject> GetTargets()
		{
			return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
		}
	}
	
	public class Recover : BaseAbility
	{
		private float distance = 5f;
		/// <summary>
		/// Local 0-to-1 progress, reset each time the inner work starts.
		/// </summary>
		private Cell<float> progress = new Cell<float>();

		public Recover(AbilityData data)
			: base(data)
		{
		}

		/// <summary>
		/// Not interactable, so Analyze yields a result only through the auto or forced path.
		/// </summary>
		public override bool interactable
		{
			get { return false; }
		}
		
		public override ICell<float> GetProgressCell(IMapObject target)
		{
			return progress;
		}

		/// <summary>
		/// Replaces the base states: the carrier can act only while Stunned.
		/// </summary>
		protected override void SetAllowedStates()
		{
			carrierAllowedStates.Add(PlayerState.Stunned);
		}

		protected override IEnumerator ProcessInner()
		{
			progress.value = 0f;
			while(Check())
			{
				if(PlayerObject.ourPlayerObject == target)
				{
					(target as PlayerObject).recoverProgress.Send(progress.value);
				}
				// Progress grows once per frame. After it passes 1, each pass requests the Wounded
				// state; the loop then continues only while the carrier still passes CheckTarget,
				// which requires Stunned.
				if(progress.value <= 1f)
				{
					progress.value += Time.deltaTime / duration;
					yield return null;
				}
				else
				{
					ActionManager.Do(carrier, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
				}
			}
		}

		public override bool CheckTarget(IMapObject target, bool checkDistance)
		{
			var player = target as PlayerObject;
			// The target must be the carrier itself, Stunned, and with no heal-by-other or
			// teleportation timer running.
			return base.CheckTarget(player, checkDistance) &&
				player == carrier &&
				player.timerHealByOther <= 0f &&
				player.CheckState(new PlayerState[]{PlayerState.Stunned}) &&
				player.timerTeleportation <= 0f;
		}

		public override bool CheckDone(IMapObject target)
		{
			var player = target as PlayerObject;
			return base.CheckDone(target) && player.CheckState(new PlayerState[]{PlayerState.Wounded});
		}
		
		protected override List<IMapObject> GetTargets()
		{
			return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
		}
	}
	
	public class Repair : BaseAbility
	{
		public Repair(AbilityData data) :
			base(data)
		{
		}
		
		public override bool active
		{
			// Repairing is offered only while the power is off.
			get { return !GameCore.Server.Game.GameLogic.powerOn.value; }
		}


		public override ICell<float> GetProgressCell(IMapObject target)
		{
			return (target as Generator).repairProgress;
		}
		
		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Repair);
			var generator = target as Generator;
			while(Check())
			{
				EffectProcessor.CancelEffect<InvisibleSurvivalEffect>(carrier);
				
				if(!SetItemActive<ToolBox>(carrier, true))
				{
					SetItemActive<Nippers>(carrier, true);
				}
				var delta = Time.deltaTime / duration * carrier.GetModifier("repair.speed", 1f);

				carrier.abilityProgressDeltaStream.Send(this, delta);
				generator.RepairByCharacter(carrier, delta, 0f);
				ActionManager.Act(carrier, target, ActionManager.PlayerAction.Repair);
				
				// The statistic is sent on each frame in which the generator reports repaired and
				// the reward check passes.
				if(generator.repaired.value && carrier.isOurPlayerObject && UI.Rewards.PlayerRewardFinishing.CheckState(carrier, generator))
				{
					global::Net.StatisticRequest.Send(global::Net.StatisticRequest.WorkStatusType.StatusRepair);
				}
				yield return new WaitForEndOfFrame();
			}
			
			SetItemActive<ToolBox>(carrier, false);
			SetItemActive<Nippers>(carrier, false);
		}

		protected override void SpeedUp(float delta, float visualDelta = 0f)
		{
			var generator = target as Generator;
			if(generator != null)
			{
				generator.RepairByCharacter(carrier, delta, visualDelta);
				generator.SpeedUpCheck(this.carrier);
			}
		}

		public override bool CheckTarget(IMapObject target, bool checkDistance)
		{
			Generator generator = target as Generator;
			// A blocked generator fails before the range and visibility checks.
			if(generator.repairBlocked > 0)
			{
				return false;
			}
			
			return base.CheckTarget(generator, checkDistance) && !generator.repaired.value;
		}
		
		public override bool CheckDone(IMapObject target)
		{
			var generator = target as Generator;
			return base.CheckDone(target) && generator.repaired.value;
		}
		
		protected override List<IMapObject> GetTargets()
		{
			return GameLogic.generators.ConvertAll<IMapObject>(val => val);
		}
	}
	
	public class Unlock : BaseAbility
	{
		public Unlock(AbilityData data)
			: base(data)
		{
		}
		
		public override ICell<float> GetProgressCell(IMapObject target)
		{
			return (target as Chest).unlockProgress;
		}
		
		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Open);
			var chest = target as Chest;
			while(Check())
			{
				EffectProcessor.CancelEffect<InvisibleSurvivalEffect>(carrier);
				
				SetItemActive<Lockpick>(carrier, true);
				var delta = Time.deltaTime / duration * carrier.GetModifier("unlock.speed", 1f);

				carrier.abilityProgressDeltaStream.Send(this, delta);
				// Progress is written straight onto the chest. Completion depends on the chest's
				// opened flag, which is not set here.
				chest.unlockProgress.value += delta;
				ActionManager.Act(carrier, target, ActionManager.PlayerAction.Unlock);
				yield return new WaitForEndOfFrame();
			}

			SetItemActive<Lockpick>(carrier, false);
		}
		
		public override bool CheckTarget(IMapObject target, bool checkDistance)
		{
			var chest = target as Chest;
			return base.CheckTarget(chest, checkDistance) && !chest.opened;
		}
		
		public override bool CheckDone(IMapObject target)
		{
			var chest = target as Chest;
			return base.CheckDone(target) && chest.opened;
		}

		protected override List<IMapObject> GetTargets()
		{
			return GameLogic.chests.ConvertAll<IMapObject>(val=>val);
		}
	}
	
	public class OpenGate : BaseAbility
	{
		public OpenGate(AbilityData data) :
			base(data)
		{
		}
		
		public override bool active
		{
			// Opening gates is offered only while the power is on. Because showWhenDisabled is
			// true, the UI gets NotReady with disabledText when the power is off.
			get { return Server.Game.GameLogic.powerOn.value; }
		}
		
		public override bool showWhenDisabled
		{
			get { return true; }
		}
		
		public override string disabledText
		{
			get { return "Нет электричества. Почините генераторы"; }
		}
		
		public override ICell<float> GetProgressCell(IMapObject target)
		{
			return (target as Gate).openProgress;
		}
		
		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Open);
			var gate = target as Gate;
			// Sent once per inner run, before the per-frame loop.
			gate.openStartStream.Send();
			while(Check())
			{
				EffectProcessor.CancelEffect<InvisibleSurvivalEffect>(carrier);
				
				SetItemActive<Lockpick>(carrier, true);
				var delta = Time.deltaTime / duration * carrier.GetModifier("openDoor.speed", 1f);

				carrier.abilityProgressDeltaStream.Send(this, delta);
				gate.openProgress.value += delta;
				ActionManager.Act(carrier, target, ActionManager.PlayerAction.Unlock);
				yield return new WaitForEndOfFrame();
			}

			SetItemActive<Lockpick>(carrier, false);
		}
		
		public override bool CheckTarget(IMapObject target, bool checkDistance)
		{
			var gate = target as Gate;
			return base.CheckTarget(gate, checkDistance) && !gate.opened.value;
		}
		
		public override bool CheckDone(IMapObject target)
		{
			var gate = target as Gate;
			return base.CheckDone(target) && gate.opened.value;
		}
		
		protected override List<IMapObject> GetTargets()
		{
			return GameLogic.gates.ConvertAll<IMapObject>(val => val);
		}
	}
	
	public class Collect : BaseAbility
	{
		/// <summary>
		/// The work completes in a single step with no per-frame progress. A drop holding an item
		/// needs an empty slot, otherwise the carrier only gets a message; a drop without an item
		/// is always collected.
		/// </summary>
		protected override IEnumerator ProcessInner()
		{
			DropObject drop = target as DropObject;
			if(CheckCarrier())
			{
				if((drop.item != null) && !carrier.HasEmptySlot())
				{
					carrier.messagesStream.Send("[8F8F8FFF]Нет свободных слотов. Выбросьте что-нибудь.");
				}
				else
				{
					drop.collected = true;
					ActionManager.Do(carrier, ActionManager.PlayerAction.CollectDrop, drop);
				}
			}
			yield break;
		}
		
		public Collect(AbilityData data) :
			base(data)
		{
		}
		
		public override bool interactable
		{
			get { return false; }
		}
		
		/// <summary>
		/// Movement is allowed, so Check skips the movement test.
		/// </summary>
		public override bool allowMovement
		{
			get{ return true; }
		}
		
		public override bool CheckTarget(IMapObject target, bool checkDistance)
		{
			DropObject drop = target as DropObject;
			// A drop is collectable only if it is not yet collected and its appear timer has run
			// out.
			return base.CheckTarget(drop, checkDistance) && !drop.collected && drop.appear <= 0f;
		}
		
		public override bool CheckDone(IMapObject target)
		{
			DropObject drop = target as DropObject;
			return base.CheckDone(target) && drop.collected;
		}
		
		protected override List<IMapObject> GetTargets()
		{
			return  GameLogic.drops.ConvertAll<IMapObject>(val => val);
		}
	}
}
