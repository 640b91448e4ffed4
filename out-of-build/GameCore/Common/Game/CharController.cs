/*
 * Binds a scene character to its server-side PlayerObject. Init registers it in a static lookup,
 * subscribes to the player's streams and cells to drive effects, sounds, item clearing and, for
 * the local player, UI, and caches its CharacterController and renderers. Move, Magnet and Hang
 * set targets that FixedUpdate applies each physics step through UpdatePosition, which moves the
 * controller, turns the body and writes position and rotation back into the player state. Most
 * members dereference playerObject, so Init must run first. Subscriptions gathered in tails are
 * disposed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;
using GameCore.UI.Common;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Map;
using GameCore.UI.Map.Abilities;
using GameCore.UI.Prefab;

using Net;

using Galvaro.Tools;

using UnityEngine;

using Action = System.Action;

namespace GameCore.Common.Game
{
	partial class CharController : MonoBehaviour
	{
		/// <summary>
		/// Set by Init for the player whose isOurPlayerObject is true; a later Init for such a
		/// player replaces it.
		/// </summary>
		public static CharController ourCharController;

		/// <summary>
		/// Filled by Init with Dictionary.Add, which throws if the same PlayerObject is initialised
		/// twice.
		/// </summary>
		private static Dictionary<PlayerObject, CharController> characters =
			new Dictionary<PlayerObject, CharController>();

		/// <summary>
		/// Returns null for a player that never went through Init.
		/// </summary>
		public static CharController GetCharController(PlayerObject player)
		{
			return (characters.ContainsKey(player)) ? characters[player] : null;
		}

		/// <summary>
		/// данные персонажа на сервере
		/// связаны с этим игроком
		/// </summary>
		public PlayerObject playerObject;
		/// <summary>
		/// These pass-throughs read the bound playerObject on every access, so they fail before
		/// Init.
		/// </summary>
		public PlayerData state { get { return playerObject.state; } }
		public CharactersStorage.CharacterData data { get { return playerObject.data; } }
		public List<Cell<BaseItem>> slots { get { return playerObject.slots; } }
		public List<BaseAbility> abilities { get { return playerObject.abilities; } }

		/// <summary>
		/// Taken from AnimationController in Init; while it is null, FixedUpdate stops sounds and
		/// skips movement.
		/// </summary>
		public GameObject avatar;

		/// <summary>
		/// магниттим к этому геометрическому объекту (каркасу вместо клетки)
		/// </summary>
		private Point _magnetPoint = Point.Empty;

		/// <summary>
		/// Each child renderer is paired with its shared material at Init, so CheckVisibility
		/// always blends from the original look.
		/// </summary>
		private MaterialRenderer[] _meshRenderers;

		/// <summary>
		/// 'вешаем' персонажа на этот объект, пока не соскочим
		/// </summary>
		SpawnPoint _hang;

		/// <summary>
		/// целевая скорость - вектор нашего движения
		/// </summary>
		float _targetVelocity;
		/// <summary>
		/// целевой угол поворота лицевой части
		/// в сторону цели
		/// </summary>
		float _targetRotation;

		/// <summary>
		/// контроллер просчитывает движение и 
		/// столкновения с препятствиями
		/// </summary>
		CharacterController _charController;
		Pathfinding.GraphUpdateObject _graphUpdate;

		/// <summary>
		/// коэффициент притяжения к цели магнита
		/// </summary>
		public float magnetDamping = 10f;
		/// <summary>
		/// коэффициент скорости поворота лицевой части
		/// в сторону цели
		/// </summary>
		public float rotationDamping = 10f;
		/// <summary>
		/// коэффициент затухания альфы объекта
		/// для полупрозрачности, если заслонен
		/// видимой геометрией
		/// </summary>
		public float alphaDamping = 5f;

		/// <summary>
		/// Init binds this to _targetAlpha (true → 1, false → 0). UpdateSounds of other characters
		/// also reads it for the maniac warning.
		/// </summary>
		public Cell<bool> visible = new Cell<bool>();

		/// <summary>
		/// время еще движемся
		/// перебиваем скорость при заворачивании
		/// в походке
		/// </summary>
		float stillMoving;
		/// <summary>
		/// Countdown in seconds; when it crosses to zero or below, CheckEscapedState shows or hides
		/// the game object once.
		/// </summary>
		float timerToCheckEscaped;

		/// <summary>
		/// _alpha starts at 0 while the target is 1, so CheckVisibility fades the character in from
		/// fully blended.
		/// </summary>
		float _alpha;
		float _targetAlpha = 1f;

		/// <summary>
		/// The looping activity sound this character owns, or null when nothing loops.
		/// </summary>
		AudioSource audioSource;

		/// <summary>
		/// Collects subscriptions from Init so OnDestroy can dispose them together.
		/// </summary>
		public ConnectionCollector tails = new ConnectionCollector();

		public void Init(PlayerObject playerObject)
		{
			// Registration comes first so GetCharController can find this instance while the
			// subscriptions below are set up.
			CharController.characters.Add(playerObject, this);
			this.playerObject = playerObject;

			if (playerObject.isOurPlayerObject)
				ourCharController = this;

			// Every ability's recover request feeds Recover, which keeps the longer of the current
			// and requested recovery time.
			playerObject.abilities.ToList().ForEach(ability =>
				ability.recoverStream.Listen(Recover));

			// When the player stops hanging, the spawn point is released for reuse and the hang
			// reference is cleared.
			playerObject.state.isHanged.ListenUpdates(val =>
			{
				if (val == false)
				{
					if (_hang != null)
					{
						_hang.ignore = false;
						_hang = null;
					}
				}
			}).AddTo(tails);

			// On death, every filled slot is emptied and each removed item id is logged.
			playerObject.state.isDead.ListenUpdates(val =>
			{
				if (val == true)
					playerObject.slots.ForEach(slot =>
					{
						if (slot.value == null)
							return;
						Debug.LogWarning("Delete item " + slot.value.item.id);
						slot.value = null;
					});
			}).AddTo(tails);

			// AudioManager.lastUsedSource is read right after Play, so the sound just started is
			// the one attached to this transform in 3D.
			playerObject.soundStream.Listen((soundName, dealy) =>
			{
				AudioManager.Play(soundName, dealy);
				AudioManager.AddSound3D(AudioManager.lastUsedSource, transform);
			}).AddTo(tails);

			// The teleport cloud shows while progress is above 0 and is force-disabled at 0; any
			// positive progress sets timerTeleportation to 1.
			playerObject.teleportProgress.ListenUpdates(progressValue =>
			{
				ParticleEffect.SetEffectState(this, "DarkCloudPlayerTeleportation", progressValue > 0f, true);
				if (progressValue <= 0f)
				{
					ParticleEffect.EffectForceDisable(this, "DarkCloudPlayerTeleportation");
				}
				else
				{
					playerObject.timerTeleportation = 1f;
				}
			}).AddTo(tails);

			// Only Poison and Blood spawn a prefab at the character's origin and play a 3D sound;
			// other damage types do nothing here.
			playerObject.damageStream.Listen(damageT =>
			{
				if (damageT == DamageType.Poison)
				{
					var obj = NGUITools.AddChild(gameObject, PrefabCollection.GetPrefab("Poison"));
					obj.transform.localPosition = Vector3.zero;

					AudioManager.Play("Stab_Knife_01");
					AudioManager.AddSound3D(AudioManager.lastUsedSource, transform);
				}
				else if (damageT == DamageType.Blood)
				{
					var obj = NGUITools.AddChild(gameObject, PrefabCollection.GetPrefab("Blood"));
					obj.transform.localPosition = Vector3.zero;

					AudioManager.Play("pvp_attack");
					AudioManager.AddSound3D(AudioManager.lastUsedSource, transform);
				}
			}).AddTo(tails);
			//Модельки бафов и дебафов
			playerObject.effects.updateStream.Listen(val =>
			{
				// Despite its name, this local is true when an invisibility effect is present. The
				// renderer is switched only when its state differs, and each switch, in either
				// direction, spawns the start prefab.
				var visible = playerObject.effects.OfType<InvisibleSurvivalEffect>().Any();

				if (GetComponent<AnimationController>().charRenderer.enabled != !visible)
				{
					GetComponent<AnimationController>().charRenderer.enabled = !visible;
					PrefabObject.InstantiatePrefabTransfromPrepare("effect_InvisibleStart", transform);
				}

				// Buff visuals show only while the character is visible and the matching effect is
				// applied.
				HighEnergyEffect.SetEffectState(this, !visible && CheckEffectApply<EnergyDrinkEffect>());
				ManiakRageEffect.SetEffectState(this, !visible && CheckEffectApply<ChainsawEffect>());
				HolyWaterFireEffect.SetEffectState(this, !visible && CheckEffectApply<HolyWaterEffect>());
			});

			{
				// These subscriptions apply to the local player only.
				if (playerObject.isOurPlayerObject)
				{
					playerObject.messagesStream.Listen(message => UIDialogs.AddMessageToList(message)).AddTo(tails);

					playerObject.effects.updateStream.Listen(val =>
					{
						var visible = playerObject.effects.OfType<InvisibleSurvivalEffect>().Any();
						VisualEffectSetter.SetEffectState("effect_Invisible", this, visible);

						// Each icon receives the first matching effect's duration, or -1 when no
						// such effect is present.
						CheckEffect<LastSurvivalSpeedUp>(UIMapEffectsIcons.EffectType.LastSurvival);
						CheckEffect<EnergyDrinkEffect>(UIMapEffectsIcons.EffectType.EnergyDrink);
						CheckEffect<Adrenaline>(UIMapEffectsIcons.EffectType.Adrenaline);
						CheckEffect<ChainsawEffect>(UIMapEffectsIcons.EffectType.Rage);
						CheckEffect<PoisonKnifeEffect>(UIMapEffectsIcons.EffectType.Poison);
						CheckEffect<StunEffect>(UIMapEffectsIcons.EffectType.Stun);
						CheckEffect<HolyWaterEffect>(UIMapEffectsIcons.EffectType.HolyWater);
						CheckEffect<InvisibleSurvivalEffect>(UIMapEffectsIcons.EffectType.InvisiblePotion);
					});

					playerObject.recoverProgress.Listen(progressValue => PlayerStatusbarManager.inst.UpdateCurrentPlayerStatusBarRecover(progressValue)).AddTo(tails);

					// Hearts take priority: with heart 2 and gold 50, heartEnergy gains 1 and the
					// gold is ignored. Gold is added in full and saved through
					// CharactersStorage.Save.
					playerObject.notBaseItemStream.Listen((gold, heart) =>
					{
						if(heart > 0)
						{
							if (this == ourCharController)
								StoragePlayerData.inst.heartEnergy += 1;
							UIMapTopLine.inst.SetInfo("[A5A5A5FF]Найдена [-] жизнь[A5A5A5FF]", 3f);
							StatisticRequest.Send(8);
						}
						else if(gold > 0)
						{
							if (this == ourCharController)
							{
								StoragePlayerData.inst.gold += gold;
								CharactersStorage.Save();
							}
							UIMapTopLine.inst.SetInfo("[A5A5A5FF]Найдено [-]" + gold.ToString() + " золота[A5A5A5FF]", 3f);
							StatisticRequest.Send(8);
						}
					}).AddTo(tails);


					playerObject.speedUpStream.Listen((target, value) =>
					{
						UIAbilityButton.PlayNumericAnimation(target, value);
					}).AddTo(tails);

					// Experience animates only when the flag matches the local role: survival
					// experience for survivors, other experience for the maniac.
					playerObject.expStream.Listen((value, isSurvival) =>
					{
						if (isSurvival)
						{
							if (playerObject.state.role == Role.Survivor)
								UIMapNumericAnimationExp.inst.Init(value);
						}
						else if (playerObject.state.role == Role.Maniac)
						{
							UIMapNumericAnimationExp.inst.Init(value);
						}
					}).AddTo(tails);

					// Each slot gets a listener that announces a newly placed item; clearing a
					// slot to null shows nothing.
					foreach (var slot in slots)
					{
						var i = slot;
						i.ListenUpdates(item =>
						{
							if (item != null)
								if (item.item != null)
								{
									UIMapTopLine.inst.SetInfo("[A5A5A5FF]Найден предмет \"[-]" + item.item.title +
										"[A5A5A5FF]\"", 3f);
									StatisticRequest.Send(8);
								}
						});
					}
				}
			}

			// Components are looked up after the subscriptions, then the transform is placed at
			// the stored position.
			_charController = GetComponent<CharacterController>();
			avatar = GetComponent<AnimationController>().avatar;

			SetPosition(state.position.value);

			// A survivor's controller ignores collisions with every object tagged Exit that exists
			// at Init time; a maniac keeps colliding with them.
			if (playerObject.state.role == Role.Survivor)
			{
				var _gates = GameObject.FindGameObjectsWithTag("Exit");
				for (var i = 0; i < _gates.Length; ++i)
					Physics.IgnoreCollision(_charController, _gates[i].GetComponent<Collider>());
			}

			_meshRenderers = GetComponentsInChildren<Renderer>().Select(val =>
				new MaterialRenderer { renderer = val, material = val.sharedMaterial }).ToArray();

			visible.Bind(val =>
			{
				_targetAlpha = val ? 1.0f : 0.0f;
			}).AddTo(tails);
		}

		private void CheckEffect<T>(UIMapEffectsIcons.EffectType effectType)
		{
			var effect = playerObject.effects.OfType<T>().FirstOrDefault();

			if (effect != null)
				UIMapEffectsIcons.inst.Show(effectType, (effect as BaseEffect).duration);
			else
				UIMapEffectsIcons.inst.Show(effectType, -1f);
		}

		private bool CheckEffectApply<T>()
		{
			var effect = playerObject.effects.OfType<T>().FirstOrDefault();
			return effect == null ? false : (effect as BaseEffect) == null ? false : (effect as BaseEffect).applied;
		}

		void OnDestroy()
		{
			if (tails != null)
			{
				tails.Dispose();
				tails = null;
			}
		}

		public void SetPosition(Point position)
		{
			transform.position = GeomUtils.Convert2DToTopDown(position);
		}

		public void Move(Point move)
		{
			// Any non-zero input sets the target speed, cancels the magnet and sets the heading;
			// zero input only stops, keeping the last facing.
			_targetVelocity = move.Length() > 0f ? speed : 0f;

			if (move.Length() > 0f)
				_magnetPoint = Point.Empty;

			if (move.Length() > 0f)
				_targetRotation = move.Direction();
		}

		public void Magnet(Point point)
		{
			// UpdatePosition pulls the body toward this point until it is within 0.15, and the
			// next non-zero Move cancels the pull.
			_magnetPoint = point;
		}

		public void Hang(SpawnPoint spawnPoint)
		{
			var cageController = spawnPoint.transform.parent.GetComponent<CageController>();
			cageController.PrepareCage();
			SetPosition(spawnPoint.position);
			// Only the height changes: at y 2 with the cage at y 0, the offset is -2 + 0 + 0.05,
			// leaving the body 0.05 above the cage.
			transform.position += Vector3.up * (-transform.position.y + cageController.transform.position.y + 0.05f);
			_hang = spawnPoint;
			// The spawn point stays ignored until isHanged turns false.
			_hang.ignore = true;
		}

		public void SetDeathProgress(float value)
		{
			// The value is not stored here; it is only forwarded on the player's deathStream.
			playerObject.deathStream.Send(value);
		}

		public void SetState(PlayerState st)
		{
			// For a survivor, a stun sets the teleport timer to 2, and the escape timer is then
			// rescheduled.
			state.state.value = st;

			if (st == PlayerState.Stunned)
				if (state.role == Role.Survivor)
					playerObject.timerTeleportation = 2;

			if (state.role == Role.Survivor)
			{
				if (st == PlayerState.Escaped)
				{
					// An escaped survivor stays visible for 2 seconds of fixed steps before
					// CheckEscapedState hides it.
					timerToCheckEscaped = 2;
				}
				else
				{
					// For any other state the timer is set to 0.1 and checked at once with dt 1,
					// leaving -0.9, so the object is reactivated immediately.
					timerToCheckEscaped = 0.1f;
					CheckEscapedState(1);
				}
			}
		}

		private void CheckEscapedState(float dt)
		{
			// It counts down only while positive, so after firing once it stays idle until
			// SetState sets it again.
			if (timerToCheckEscaped > 0)
			{
				timerToCheckEscaped -= dt;
				if (timerToCheckEscaped <= 0)
					gameObject.SetActiveSafe(state.state.value != PlayerState.Escaped);
			}
		}
		public void SetActivity(PlayerActivity activity)
		{
			state.activity.value = activity;
		}

		public void CollectDrop(DropObject item)
		{
			playerObject.soundStream.Send("water-drop03", 0f);

			// Gold or hearts go through notBaseItemStream; only a drop with neither is added as an
			// item.
			if (item.goldCount > 0 || item.heartCount > 0)
				playerObject.notBaseItemStream.Send(item.goldCount, item.heartCount);
			else
				ItemProcessor.AddItem(playerObject, item.item);
		}

		public void Recover(float time)
		{
			// With recovery at 0.5, Recover(2) sets it to 2, while Recover(0.3) leaves 0.5;
			// UpdatePosition then lowers it each step.
			state.recovery.value = Math.Max(time, state.recovery.value);
		}

		/// <summary>
		/// основная функция - перемещение,
		/// заворачивание тела
		/// </summary>
		void FixedUpdate()
		{
			// The escape timer runs even without an avatar, while sounds stop and movement is
			// skipped.
			CheckEscapedState(Time.fixedDeltaTime);

			UpdateSounds(avatar == null);
			if (avatar == null)
				return;

			UpdatePosition(Time.fixedDeltaTime);

			// It can end slightly below zero on its last decrement.
			if (playerObject.freeActivityTimer.value > 0f)
				playerObject.freeActivityTimer.value -= Time.fixedDeltaTime;
		}

		private float CheckCollision()
		{
			// Only survivors steer around each other.
			if (state.role == Role.Maniac)
				return 0f;

			// A survivor counts as blocking when it is another player within 3 units whose
			// direction is within 15 degrees of the target heading. The returned 15 is added to
			// the heading every step, so the character keeps turning until nobody is ahead.
			var nearestPlayer = GameLogic.survivors.FirstMatch(pl =>
				pl != playerObject &&
				playerObject.Distance(pl) < 3f &&
				Mathf.Abs(playerObject.Direction(pl) - _targetRotation) < 15f);

			if (nearestPlayer != null)
				return 15f;

			return 0f;
		}

		/// <summary>
		/// перемещение тела и поворот
		/// </summary>
		/// <param name="delta"></param>
		void UpdatePosition(float delta)
		{
			// Recovery keeps falling below zero when idle, so a later Recover simply takes the new
			// time.
			state.recovery.value -= delta;
			stillMoving -= delta;

			_targetRotation += CheckCollision();

			// Players turn by rotationDamping × delta of the remaining angle each step (10 × 0.02
			// = 0.2); AI players snap to the heading.
			var currentRotation = !playerObject.state.ai ? // отключить плавный поворот бота
				Mathf.LerpAngle(state.rotation.value, _targetRotation, rotationDamping * delta) :
				_targetRotation;

			var move = Point.FromAngle(currentRotation) * _targetVelocity;
			// The direction comes from the heading, and its length is reset to the current speed
			// value, which effects can change between Move calls.
			var moveModified = move.SetLength(speed);
			var toPosition = transform.position;

			if (!playerObject.isRecovering)
			{
				// The step offset and gravity are added each step and scaled by delta; while
				// recovering, no move is made at all.
				var moveTopDown = ((GeomUtils.Convert2DToTopDown(moveModified) +
						Vector3.up * _charController.stepOffset + Physics.gravity) * delta);
				_charController.Move(moveTopDown);
			}
			var moveVector = (transform.position - toPosition);
			// Movement is judged from the actual displacement after collisions, so walking into a
			// wall counts as standing still.
			var moving = moveVector.magnitude > 0.000001f;

			if (moving)
			{
				currentRotation = moveModified.Direction();
				// Keeps the reported speed non-zero for 0.1 seconds after stopping, which smooths
				// brief pauses when turning.
				stillMoving = 0.1f;
			}
			else
			{
				// While standing, the body faces the target of an in-process ability aimed at
				// someone else; if several qualify, the last one wins.
				foreach (var abil in playerObject.abilities)
					if (abil.inProcess && abil.target != null && abil.target != abil.carrier)
					{
						currentRotation = playerObject.Direction(abil.target);
					}
			}

			playerObject.speedStream.Send(moving || stillMoving > 0f ? speed : 0f);
			playerObject.moved.value = moving;

			// магнит притягивает
			if (!_magnetPoint.empty)
			{
				// The magnet target is raised to ground height by raycast, and the lerp is applied
				// after the controller move, so it overrides that step's position.
				var _toHeight = GeomUtils.HeightRaycast(_magnetPoint);
				var _lerpedPosition = Vector3.Lerp(transform.position, _toHeight, magnetDamping * delta);

				transform.position = _lerpedPosition;

				if ((_toHeight - transform.position).magnitude < 0.15f)
					_magnetPoint = Point.Empty;
			}

			// Position and rotation are written back only at the end, and the model's yaw is the
			// stored rotation plus 90 degrees.
			state.position.value = GeomUtils.ConvertTopDownTo2D(transform.position);
			state.rotation.value = currentRotation;

			Vector3 localEulerAngles = transform.localEulerAngles;
			localEulerAngles.y = state.rotation.value + 90f;
			transform.localEulerAngles = localEulerAngles;
		}

		public static void SetLayerRecursively(GameObject go, int layerNumber)
		{
			// Includes inactive descendants and the root object itself.
			foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
				trans.gameObject.layer = layerNumber;
		}

		/// <summary>
		/// Runs forever once started. Each renderer's instance material blends toward Level's
		/// emptyMaterial by 1 − alpha, so alpha 0.25 gives 75% empty. Updates stop once alpha is
		/// within 0.01 of the target.
		/// </summary>
		public IEnumerator CheckVisibility()
		{
			while (true)
			{
				if (Mathf.Abs(_targetAlpha - _alpha) > 0.01f)
				{
					_alpha = Mathf.Lerp(_alpha, _targetAlpha, alphaDamping * Time.deltaTime);
					foreach (var _renderer in _meshRenderers)
						_renderer.renderer.material.Lerp(_renderer.material, Level.instance.emptyMaterial, 1f - _alpha);
				}

				yield return null;
			}
		}

		void UpdateSounds(bool isCancelAll)
		{
			// An Idle activity or a missing avatar stops the loop.
			if (!isCancelAll && state.activity.value == PlayerActivity.Idle)
				isCancelAll = true;

			if (isCancelAll && audioSource != null)
			{
				audioSource.loop = false;
				audioSource.Stop();
				audioSource = null;
			}
			else if (state.activity.value == PlayerActivity.Heal || state.activity.value == PlayerActivity.Free ||
				state.activity.value == PlayerActivity.Repair || state.activity.value == PlayerActivity.Open)
			{
				// A new loop starts only when none is playing, so a running loop is kept when
				// switching between these four activities.
				if (audioSource == null || !audioSource.isPlaying || audioSource.loop == false)
				{
					float pitch = 1f;
					switch (state.activity.value)
					{
						case PlayerActivity.Free:
						case PlayerActivity.Heal:
							AudioManager.Play("action-squelch02");
							pitch = 0.6f;
							break;
						case PlayerActivity.Repair:
							AudioManager.Play("Bonecrack_03");
							pitch = 0.5f;
							break;
						case PlayerActivity.Open:
							AudioManager.Play("arena_item_drop");
							pitch = 0.4f;
							break;
					}
					audioSource = AudioManager.lastUsedSource;
					AudioManager.AddSound3D(audioSource, transform);

					audioSource.loop = true;
					audioSource.pitch = pitch;
				}
			}

			// Only the level's controlled survivor hears the warning. While a visible maniac
			// within 6 units stays on screen, the cooldown is reset to 6 each step, so the laugh
			// plays when it first appears and again only after it has been out of view or range
			// for over 6 seconds.
			if (Level.instance.characterController == this && state.role == Role.Survivor)
			{
				lastManiakEvent -= Time.fixedDeltaTime;

				var chr = Level.instance.GetNearestTarget(state.position.value, Role.Maniac);
				var distance = chr != null ? chr.state.position.value.Distance(state.position.value) : 0f;

				if (chr != null && chr.visible.value && distance < distanceWarningSound)
				{
					if (chr.CheckCharacterOnScreen())
					{
						if (lastManiakEvent <= 0)
						{
							StatisticRequest.Send(12);
							AudioManager.Play("Laugh_Evil_02");
						}
						lastManiakEvent = timeBetweenWarningSound;
					}
				}
				else if (chr == null)
					lastManiakEvent = 1f;
			}
		}

		/// <summary>
		/// Distance in map units and time in seconds, used by the maniac warning in UpdateSounds.
		/// </summary>
		private const float distanceWarningSound = 6f;
		private const float timeBetweenWarningSound = 6f;
		private float lastManiakEvent;

		public bool CheckCharacterOnScreen()
		{
			return CheckCharacterOnScreen(this);
		}

		public static bool CheckCharacterOnScreen(CharController character)
		{
			var pos = UIFollowTarget.GetActualPosition(character.transform);

			var hScreen = GalvaroComonTool.screenHeight;
			var wScreen = GalvaroComonTool.screenWidth;

			// On 1920×1080 this accepts x in (100, 1820) and y in (0, 880).
			if (pos.x > 100f && pos.x < wScreen - 100f && pos.y > 0f && pos.y < hScreen - 200f)
				return true;
			return false;
		}
	}
}
