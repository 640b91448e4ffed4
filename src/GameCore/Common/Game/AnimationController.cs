/*
 * Drives a character's Animator and sounds from the reactive streams of a PlayerObject. Init must
 * run first: it stores the player, subscribes handlers for attacks, damage, screams, state,
 * activity, speed, special actions and stun, and adds StepController and ThrowController to the
 * Animator's object. Handlers ignore events while the object is inactive in the hierarchy, and
 * many of them behave differently for each Role. Animation subscriptions live in tails and
 * item-sound subscriptions live in _audioDisps; OnDestroy disposes both and stops any looping item
 * sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using GameCore.UI.Prefab;
using UnityEngine;
using GameCore.Common.Game.Effects;
using GameCore.Common;
using GameCore.Common.AudioSystem;

namespace GameCore.Common.Game
{
	/// <summary>
	///   Управление анимацией и звуком
	/// </summary>
	public class AnimationController : MonoBehaviour
	{
		/// <summary>
		/// Holds the item-effect sound subscriptions. It is created once, emptied by Init before
		/// Init subscribes again, and disposed in OnDestroy.
		/// </summary>
		private ConnectionCollector _audioDisps = new ConnectionCollector();
		private Animator _animator;
		public PlayerObject playerObject;
		public Transform head; // Анимируемая голова
		public Transform footLeft; // Левая нога
		public Transform footRight; // Правая нога
		public Transform handThrow; // Кисть, метающая предметы
		public Transform pelvis; // Таз
		[System.NonSerialized]
		public Dictionary<string, GameObject> particles = new Dictionary<string, GameObject>();
		/// <summary>
		/// Scale applied to the incoming movement speed before it reaches the Animator's speed
		/// parameter.
		/// </summary>
		private float speedMultiplyer = 1.2f;
		private ConnectionCollector tails;

		/// <summary>
		/// Finds a character's head bone through the current view of its move controller, looked up
		/// by instance id.
		/// </summary>
		public static Transform GetHead(GameInstance character)
		{
			return LevelController.GetMoveController(character.instanceId).ViewsController.CurrentView.AnimationController.head;
		}

		public Animator animator
		{
			// Looks up the Animator among the children on first use and caches it for later calls.
			get { return _animator ?? (_animator = GetComponentInChildren<Animator>()); }
		}

		public GameObject avatar
		{
			get { return animator.gameObject; }
		}

		public bool active
		{
			get { return gameObject.activeInHierarchy; }
		}

		public void Init(PlayerObject player, bool debug = false)
		{
			playerObject = player;
			tails = new ConnectionCollector();
			playerObject.attackStream
				.Listen(OnAttack)
				.AddTo(tails);
			playerObject.damageStream
			            .Listen(OnHit)
			            .AddTo(tails);
			playerObject.screamInternalStream
						.Listen(OnScream)
						.AddTo(tails);

			// While the adrenaline effect is active, the reported state is Adrenaline whatever the
			// base state is; BindHistoric passes the previous and the new combined state to
			// OnChangeState.
			playerObject.state
			            .Merge(playerObject.PlayerEffects.AdrenalineEffect.active, (state, adrenaline) => adrenaline ? PlayerState.Adrenaline : state)
			            .BindHistoric(OnChangeState)
			            .AddTo(tails);
			playerObject.activity
			            .Bind(OnChangeActivity)
			            .AddTo(tails);
			playerObject.speedStream
			            .Listen(OnChangeSpeed)
			            .AddTo(tails);
			playerObject.abilitySpeed
			            .Bind(OnChangeAbilitySpeed)
			            .AddTo(tails);
			playerObject.specialActionStream
			            .Listen(OnSpecialAction)
			            .AddTo(tails);
			playerObject.stunned
			            .ListenUpdates(OnStunned)
			            .AddTo(tails);
			// Only a maniac's attacks report hit results, so OnSuccessAttack is wired for that
			// role alone.
			if (playerObject.data.role == Role.Maniac)
			{
				playerObject.successAttack
				            .Listen(OnSuccessAttack)
				            .AddTo(tails);
			}

			// Both helpers are added to the Animator's object and receive this controller through
			// Init.
			var step = animator.gameObject.AddComponent<StepController>();
			step.Init(this);
			var animThrowController = animator.gameObject.AddComponent<ThrowController>();
			animThrowController.Init(this);

			// Звуки при использовании предметов
			_audioDisps.Dispose();
			// Survivors and maniacs hear different item sounds. Each listener fires when an
			// effect's active flag changes, and the boolean argument picks 3D playback at this
			// transform or plain 2D playback.
			if (playerObject.data.role == Role.Survivor)
			{
				playerObject.PlayerEffects.InvisibilityEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "invisibility", true))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.HealItemEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "medkit", true))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.RepairItemEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "repairkit", true))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.EnergyDrinkEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "drink", true))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.ShowManiacEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "compass", true))
					.AddTo(_audioDisps);
			}
			else
			{
				playerObject.PlayerEffects.MadnessEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "potion", true))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.BrokenHeartEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "heart", false))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.DrakulaCloakEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "cloak", false))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.AncientMaskEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "mask", false))
					.AddTo(_audioDisps);

				playerObject.PlayerEffects.ShowSurvivorEffect.active
					.ListenUpdates(val => PlaySoundOnItemUse(val, "maniac_compass", true))
					.AddTo(_audioDisps);

				// Holy water uses a looping sound that keeps playing until the effect turns off.
				playerObject.PlayerEffects.HolyWaterEffect.active
					.ListenUpdates(val => PlaySoundLoopItemUse(val, "game_item_holywater_hit_fireloop"))
					.AddTo(_audioDisps);
			}
		}

		/// <summary>
		/// Looping item sound started by PlaySoundLoopItemUse. It is stopped when the effect ends
		/// or when this object is destroyed.
		/// </summary>
		AudioSource source = null;
	    static int counter = 0;
		/// <summary>
		/// On activation it plays the sound in 3D, takes AudioManager.lastUsedSource as the source
		/// just started, and marks that source as looping. On deactivation it stops that source.
		/// Only one source is tracked, so a second activation replaces the reference.
		/// </summary>
		private void PlaySoundLoopItemUse(bool val, string sound)
		{
			if (val)
			{
                if (!gameObject.activeInHierarchy)
                    return;

				if (sound == "game_item_holywater_hit_fireloop")
				{
				    counter++;
                    Debug.Log("HOLY_WATER_FIRE_SOUND_PLAY times:" + counter);
                }

				AudioManager.PlayIn3D(sound, this.transform);

				source = AudioManager.lastUsedSource;
				source.loop = true;
			}
			else if (source != null)
			{
				source.Stop();
				source = null;
			}
		}

		/// <summary>
		/// Builds the key from the short name: "medkit" gives "game_item_medkit_use". Nothing plays
		/// when the effect turns off.
		/// </summary>
		private void PlaySoundOnItemUse(bool val, string sound, bool is3d)
		{
			if (val)
			{
				if (is3d)
				{
					AudioManager.PlayIn3D(string.Format("game_item_{0}_use", sound), transform);
				}
				else
				{
					AudioManager.Play(string.Format("game_item_{0}_use", sound));
				}
			}
		}

		private void OnDestroy()
		{
			if (source != null)
			{
				source.Stop();
				source = null;
			}

			if (tails != null)
			{
				tails.Dispose();
				tails = null;
			}

			_audioDisps.Dispose();
		}

		/// <summary>
		/// Passes both states to the Animator as integers, so transitions can depend on the state
		/// the character came from.
		/// </summary>
		private void OnChangeState(PlayerState previousState, PlayerState state)
		{
			if (!active) return;
			animator.SetInteger("previousState", (int)previousState);
			animator.SetInteger("state", (int)state);

            // Dead, Stunned, and moving from Normal into Locked play no status sound. The sound
            // choice compares enum order from the local player's role, not this character's. For a
            // survivor a higher state value counts as a status change, and for the hunter a lower
            // one does.
            if (state != PlayerState.Dead && state != PlayerState.Stunned && (state != PlayerState.Locked || previousState != PlayerState.Normal))
			    if (LevelController.me.playerData.role == Role.Survivor ? (int)state - (int)previousState > 0 : (int)state - (int)previousState < 0)
			        AudioManager.Play("game_player_status_change");
                else
				    AudioManager.Play("menu_click");

            // A stunned survivor plays the Fall animation and its stun scream.
            if (state == PlayerState.Stunned&&playerObject.playerData.role == Role.Survivor)
			{
			    StartCoroutine(Fall());
				PlaySoundScreamStun();
			}
		}

		private void OnChangeActivity(PlayerActivity activity)
		{
			if (!active) return;
			// Only survivors drive the activity parameter; a maniac's animator is left unchanged.
			if (playerObject.playerData.role == Role.Survivor)
				animator.SetInteger("activity", (int)activity);
		}

		private void OnChangeSpeed(float speed)
		{
			if (!active) return;
			// A stunned or dead character is forced to speed 0, whatever the stream reports.
			if (playerObject.stunned.value || playerObject.isDead.value)
			{
				animator.SetFloat("speed", 0);
				return;
			}
			// With the 1.2 multiplier, an incoming speed of 5 reaches the Animator as 6.
			speed = speed * speedMultiplyer;
			animator.SetFloat("speed", speed);
		}

		private void OnChangeAbilitySpeed(float speed)
		{
			if (!active) return;
			animator.SetFloat("abilitySpeed", speed);
		}

		private void OnSpecialAction(string action)
		{
			if (!active) return;
			// "Evil Lift" adds a teleport sound. Every action string is then played as an Animator
			// state name.
			if (action == "Evil Lift")
			{
				AudioManager.PlayIn3D("game_teleport_start", transform);
			}
			Play(action);
		}

		private void OnSuccessAttack(HitResultTypes value)
		{
			if (!active) return;

			// Hit sounds are keyed by the attacker's character string from AudioList plus "_hit"
			// or "_critical_hit". Misses and dodges use shared sounds.
			switch (value)
			{
				case HitResultTypes.SimpleHit:
					AudioManager.PlayIn3D(string.Format("{0}_hit", AudioList.GetCharacterString(playerObject.data.id)), transform);
					break;
				case HitResultTypes.CriticalHit:
					AudioManager.PlayIn3D(string.Format("{0}_critical_hit", AudioList.GetCharacterString(playerObject.data.id)), transform);
					break;
				case HitResultTypes.Miss:
					AudioManager.PlayIn3D("game_hit_player_miss", transform);
					break;
				case HitResultTypes.Dodge:
					AudioManager.PlayIn3D("game_hit_player_dodge", transform);
					break;
			}

			// Miss, Dodge and any other result fall through to the hitMiss trigger.
			if (value == HitResultTypes.CriticalHit || value == HitResultTypes.SimpleHit)
				animator.SetTrigger("hitSuccess");
			else
				animator.SetTrigger("hitMiss");
		}

		private void OnStunned(bool value)
		{
			if (!active) return;
			// Only a maniac's animator gets the stunned bool; survivor stuns go through state in
			// OnChangeState.
			if (playerObject.playerData.role == Role.Maniac)
				animator.SetBool("stunned", value);
		}

		private void OnAttack(GameInstance target)
		{
			if (!active) return;
			// Hitting a player plays one of the numbered attack states, and only for a maniac: a
			// random 2 gives "Attack02". Any other target plays Slam.
			if (target is PlayerObject)
			{
				if (playerObject.playerData.role == Role.Maniac) 
					Play("Attack0" + LevelController.level.random.GetRandomFromRange(1,3)); 
			}
			else
			{
				Play("Slam");
			}
		}

		private void OnHit(DamageType type)
		{
			if (!active) return;
			// A hit taken in the Normal or Adrenaline state resets the survivor's activity
			// parameter to Idle.
			if (playerObject.state.value == PlayerState.Normal || playerObject.state.value == PlayerState.Adrenaline)
				OnChangeActivity(PlayerActivity.Idle);
            // The damage scream is sent for every damage type, including poison and electrical
            // hits, which show no particle.
            PlaySoundScreamTakeDamage();

			switch (type)
			{
				case DamageType.Poison:
					return;
				case DamageType.Electrical:
					return;
			}

			// The enum member name serves both as the prefab name and as the cache key.
			var particleName = type.ToString("G");
			GameObject particle;
			if (!particles.ContainsKey(particleName))
			{
				particle = NGUITools.AddChild(gameObject, PrefabCollection.GetPrefab(particleName));
				// New particles sit 2 units above the character's origin.
				particle.transform.localPosition = Vector3.up * 2f;
				particles.Add(particleName, particle);
			}
			var go = particles[particleName];
			// Turning the object off and on again restarts the particle effect, even if it is
			// still playing.
			go.SetActive(false);
			go.SetActive(true);
		}

		private void OnScream(Scream scream)
		{
			if (!active)
				return;

			if (scream.type == ScreamType.Fear)
				PlaySoundScreamFear();
			else
				PlaySoundScreamPain();
		}

		/// <summary>
		/// Plays the Fall state in its first step and then ends.
		/// </summary>
		IEnumerator Fall() {
		    Play("Fall");
			yield break;
		}

		/// <summary>
		/// Jumps the Animator straight to the named state. For survivors it also sets busy, which
		/// stays set until WaitForAnimationEnd clears it.
		/// </summary>
		private void Play(string state)
		{
			if (!active)
				return;

			if (playerObject.playerData.role == Role.Survivor)
				animator.SetBool("busy", true);

			animator.Play(state);
			StartCoroutine(WaitForAnimationEnd());
		}

		public void PlayDeadAnim()
		{
			// Skips a restart if layer 0 is already in the Death state, so repeated calls do not
			// replay it.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Death"))
				return;
			Play("Death");
		}

		/// <summary>
		/// Polls each frame until layer 0 begins a transition, which is taken as the end of the
		/// played state, then clears busy for survivors.
		/// </summary>
		private IEnumerator WaitForAnimationEnd()
		{
			while (!animator.IsInTransition(0))
				yield return null;
			if (playerObject.playerData.role == Role.Survivor)
				animator.SetBool("busy", false);
		}

		/// <summary>
		/// The scream sounds are not played here. Each method looks up the character config by
		/// characterId and sends a key, such as the character string plus "_pain", with 0 on the
		/// player's soundStream.
		/// </summary>
		private void PlaySoundScreamPain()
		{
			var config = Profile.Inst.value.Config.Characters[playerObject.playerData.characterId];
			playerObject.soundStream.Send(string.Format("{0}_pain", AudioList.GetCharacterString(config.id)), 0f);
		}

		private void PlaySoundScreamFear()
		{
			var config = Profile.Inst.value.Config.Characters[playerObject.playerData.characterId];
			playerObject.soundStream.Send(string.Format("{0}_fear", AudioList.GetCharacterString(config.id)), 0f);
		}

        private void PlaySoundScreamTakeDamage()
        {
            var config = Profile.Inst.value.Config.Characters[playerObject.playerData.characterId];
            playerObject.soundStream.Send(string.Format("{0}_take_damage", AudioList.GetCharacterString(config.id)), 0f);
        }

        /// <summary>
        /// Sent when a survivor becomes stunned.
        /// </summary>
        private void PlaySoundScreamStun()
        {
            var config = Profile.Inst.value.Config.Characters[playerObject.playerData.characterId];
            playerObject.soundStream.Send(string.Format("{0}_stun", AudioList.GetCharacterString(config.id)), 0f);
        }
	}
}
