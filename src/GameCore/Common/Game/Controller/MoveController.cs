/*
 * Drives a character's scene object from its PlayerObject data. Init adds the Seeker,
 * TransparentObject, ViewsController and a kinematic Rigidbody, and Ready must follow it to
 * subscribe to the player's reactive cells and streams. Those subscriptions place the object from
 * movement updates, set a target yaw that Update eases toward each frame, play 3D sounds and
 * damage effects, switch layers and transparency for invisibility, and register the Seeker for
 * pathfinding. Most subscriptions are collected either in this controller's tails, which OnDestroy
 * disposes, or in the player's tails. For the local player, Ready also publishes ping to Photon
 * and fills a debug list with live property values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Movement;
using GameCore.Common.Game.Properties;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Prefabs;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.ImageEffects;
using GameCore.UI.Map;
using GameCore.UI.Prefab;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace GameCore.Common.Game.Controller
{
    /// <summary>
    /// AfterInit and Update are virtual, so a subclass can hook in after Ready's subscriptions and
    /// extend the per-frame work.
    /// </summary>
    public class MoveController : MonoBehaviour
    {
        #region Private fields

        /// <summary>
        /// Reused for every ping update, so each SetCustomProperties call sends only the single
        /// "ping" key.
        /// </summary>
        private Hashtable _hashtable;

        #endregion

        #region Constants

        public const float LOCAL_PLAYER_SLOPE_LIMIT = 35.0f;

        #endregion

        #region Public fields

        [NonSerialized]
        public IDisposable flingSub;

        [NonSerialized]
        public GameCore.Data.PlayerObject playerObject;

        /// <summary>
        /// Base turn rate that Ready's rotation binding turns into speedCoefficient, the per-second
        /// Lerp factor used by Rotation.
        /// </summary>
        public float speedRotation = 7;

        private float speedCoefficient;

        /// <summary>
        /// Subscriptions owned by this component. OnDestroy disposes them and then nulls the field,
        /// so a second call does nothing.
        /// </summary>
        [NonSerialized]
        public ConnectionCollector tails = new ConnectionCollector();

        #endregion

        #region Private fields

        private Rigidbody RigidBody;

        /// <summary>
        /// Target yaw in degrees, equal to the movement rotation plus 90, which Rotation approaches
        /// each frame.
        /// </summary>
        private float currentRotationAngle;

        private AudioSource audioSource;

        /// <summary>
        /// Countdown in seconds until the maniac warning may play again. It starts at 0, so the
        /// first approach plays the warning at once.
        /// </summary>
        private float lastManiakEvent = 0;

        /// <summary>
        /// A survivor hears the maniac warning when the maniac is closer than this, measured in the
        /// same units as the position points.
        /// </summary>
        private const float distanceWarningSound = 6.0f;

        private const float timeBetweenWarningSound = 6.0f;

        #endregion

        #region Properties

        public PlayerData playerData
        {
            get { return playerObject.playerData; }
        }

        public Seeker Seeker { get; private set; }

        public TransparentObject TransparentObject { get; private set; }

        public ViewsController ViewsController { get; private set; }

        public SkinnedMeshRenderer MeshRenderer { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Must run before Ready, which relies on the ViewsController, TransparentObject and Seeker
        /// created here. The Rigidbody is kinematic, so physics never moves it, and remote players
        /// get a near-zero mass.
        /// </summary>
        public void Init(PlayerObject playerObject, CharacterViewTypes defaultView, List<CharacterViewTypes> otherViews = null)
        {
            this.playerObject = playerObject;

            Seeker = gameObject.AddComponent<Seeker>();
            TransparentObject = gameObject.AddComponent<TransparentObject>();
            TransparentObject.Init();

            ViewsController = gameObject.AddComponent<ViewsController>();
            ViewsController.Init(this, defaultView, otherViews);

            RigidBody = gameObject.AddComponent<Rigidbody>();
            RigidBody.isKinematic = true;

            if (playerObject.isRemote)
            {
                RigidBody.mass = 0.001f;
            }

            MeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>(); // временное решение (для подсветки дезу)
        }

        /// <summary>
        /// Ready - не сбрасывает состояние перса (не на что смотреть - идет процесс загрузки матча)
        /// Этот метод решает все стартовые проблемы.
        /// </summary>
        public void Ready()
        {
            // Only the local player's own instance publishes ping, reports self-free results and,
            // as maniac, initialises the flashlight effect.
            if (playerObject == LevelController.me)
            {
                _hashtable = new Hashtable ();
                // Seeded with the current RTT. The binding below then overwrites it with an int
                // and pushes it to the Photon player's custom properties on every change.
                _hashtable.Add("ping", playerObject.PlayerRelay.RTT.value);

                playerObject.PlayerRelay.RTT.Bind(rtt =>
                {
                    _hashtable["ping"] = (int)rtt;
                    PhotonNetwork.player.SetCustomProperties(_hashtable);
                }).AddTo(playerObject.tails);
                
                #region Free Self Rected

                // When the local player's self-free attempt resolves, shows a floating localized
                // success or failure text at this character. The 50 and the bool are passed
                // straight to UIMapNumericAnimation.
                playerObject.freeSelfResultStream.Listen(success =>
                {
                    if (success)
                    {
                        var txt = UII2Localize.Inst.GetLocalization("UIMapNumericAnimation_luck");
                        UIMapNumericAnimation.inst.Init(txt, 50, 
                            transform,
                            true);
                    }
                    else
                    {
                        var txt = UII2Localize.Inst.GetLocalization("UIMapNumericAnimation_FAILURE");
                        UIMapNumericAnimation.inst.Init(txt, 50,
                            transform, 
                            false);
                    }
                }).AddTo(playerObject.tails);

                #endregion

                if (playerObject.playerData.role == Role.Maniac)
                    FlashlightCameraEffect.Inst.Init(playerObject);
            }

            // Initial placement at the point GeomUtils.HeightRaycast returns for the current
            // movement position. The forceUpdate listener below repeats this for every forced
            // position.
            transform.position = GeomUtils.HeightRaycast(playerObject.PlayerMovement.localPosition.value);

            #region Rotation

            playerObject.PlayerMovement.localRotation.Bind(rotation =>
            {
                // The +90 offsets the movement angle into this transform's yaw. With speedRotation
                // 7 and rotation 100, the angle 190 gives 190/70 ≈ 2.71, which is above 1, so the
                // coefficient becomes 2.71 × 7 ≈ 19. With rotation -30, 60/70 ≈ 0.86, so the
                // coefficient falls back to 7.
                currentRotationAngle = rotation + 90f;

                speedCoefficient = currentRotationAngle / (speedRotation * 10.0f);
                if (speedCoefficient > 1.0f)
                    speedCoefficient *= speedRotation;
                else
                    speedCoefficient = speedRotation;
            }).AddTo(tails);
            
            playerObject.PlayerMovement.forceUpdate.Listen(position =>
            {
                transform.position = GeomUtils.HeightRaycast(position);
            }).AddTo(tails);

            #endregion

            #region SoundStream

            playerObject.soundStream.Listen((soundName, delay) =>
            {
                AudioManager.PlayIn3D(soundName, transform, delay);
            }).AddTo(tails);

            #endregion

            #region teleportProgress scale

            playerObject.teleportProgress.ListenUpdates(progressValue => 
            {

                // The dark-cloud effect stays on while progress is positive. At zero or below it
                // is also force-disabled, not just toggled off.
                ParticleEffect.SetEffectState(this, "DarkCloudPlayerTeleportation", progressValue > 0f);
                if (progressValue <= 0f)
                    ParticleEffect.EffectForceDisable(this, "DarkCloudPlayerTeleportation");
            }).AddTo(tails);

            #endregion

            #region Show_Blood_and_Effects_ than attacked

            playerObject.damageStream.Listen(damageT =>
            {
                // Spawns the Poison or Blood prefab as a child at this character's origin. Other
                // damage types show nothing here.
                if (damageT == DamageType.Poison)
                {
                    GameObject bloodGO = gameObject.AddChild(PrefabCollection.GetPrefab("Poison"));
                    bloodGO.transform.localPosition = Vector3.zero;
                }
                else if (damageT == DamageType.Blood)
                {
                    GameObject bloodGO = gameObject.AddChild(PrefabCollection.GetPrefab("Blood"));
                    bloodGO.transform.localPosition = Vector3.zero;
                }
            }).AddTo(tails);


            // Shared by both branches of the binding, so the looping source started when healing
            // begins can be stopped when it ends.
            AudioSource healingSource = null;
            // Healing counts as on while this player is the target of either Heal or HealSelf,
            // because the merge ORs the two flags.
            playerObject.level.LevelAbilities.IsTargetOfAbility<Heal>(playerObject)
                .Merge(playerObject.level.LevelAbilities.IsTargetOfAbility<HealSelf>(playerObject), (heal, healSelf) => heal || healSelf)
                .Bind(val =>
                {
                    if (val)
                    {
                       
                        AudioManager.PlayIn3D("game_heal", transform);
                        // Must be read right after PlayIn3D, since lastUsedSource is the source
                        // that call just used. Looping keeps it playing until the false branch
                        // stops it.
                        healingSource = AudioManager.lastUsedSource;
                        healingSource.loop = true;
                    }
                    else
                    {
                        if (healingSource != null)
                        {
                            healingSource.Stop();
							healingSource = null;
                        }
                    }
                }
            ).AddTo(tails);

            #endregion

            
            // Registers this Seeker under the player's instanceId, replacing any earlier one.
            // AStarPathfinder.FindPath looks the Seeker up here when the player has none cached.
            if(!Level.PathfindingControllers.ContainsKey(playerObject.instanceId))
            {
                Level.PathfindingControllers.Add(playerObject.instanceId, Seeker);
            }
            else
            {
                Level.PathfindingControllers[playerObject.instanceId] = Seeker;
            }

            #region Handle invisibility buff

            // For the local player, invisibility moves the character to the invisible layer and
            // fades it to 20% alpha.
            if (playerObject.isLocal)
            {                
                playerObject.PlayerProperties.invisibility.Bind(val =>
                {
                    ViewsController.SetPhysicalLayer(val ? LevelController.instance.InvisibleCharacterLayer : LevelController.instance.VisibleCharacterLayer);
                    TransparentObject.targetAlpha = val ? 0.2f : 1.0f;
                }).AddTo(playerObject.tails);
            }

            // A maniac plays its own "<character>_smite" sound whenever any other listed
            // character's isDead turns true.
            if (playerData.role == Role.Maniac)
            {
                // subscribing to all survivors deaths
                foreach (var pc in LevelController.listOfChars)
                {
                    if (pc.playerObject == playerObject)
                        continue;

                    pc.playerObject.isDead.Bind(isDead =>
                    {
                        if (isDead)
                        {
                            var smiteAudioName = string.Format("{0}_smite", AudioList.GetCharacterString(playerObject.data.id));
                            AudioManager.PlayIn3D(smiteAudioName, transform, 0.0f, false);
                        }


                    }).AddTo(playerObject.tails);
                }
            }


            // For remote players and bots, while invisible the mesh renders only for a local
            // player of the same role. When visible again, alpha follows whether the position is
            // known.
            if (playerObject.isRemote || playerObject.IsBot)
            {
                playerObject.PlayerProperties.invisibility.Bind(val =>
                {
                    ViewsController.SetPhysicalLayer(val ? LevelController.instance.InvisibleCharacterLayer : LevelController.instance.VisibleCharacterLayer);

                    if (val)
                    {   
                        MeshRenderer.enabled = LevelController.me.data.role == playerObject.data.role ? true : false;
                        TransparentObject.targetAlpha = 0.2f;
                    }
                    else
                    {
                        MeshRenderer.enabled = true;
                        TransparentObject.targetAlpha = playerObject.PlayerMovement.KnowPosition.value ? 1f : 0f;
                    }
                }).AddTo(playerObject.tails);

                playerObject.PlayerMovement.KnowPosition.Bind(knownPos =>
                {
                    // Fully transparent unless the position is known and the player is not
                    // invisible. Known and visible gives 1, and every other case gives 0.
                    TransparentObject.targetAlpha = !knownPos ? 0.0f
                        : !playerObject.PlayerProperties.invisibility.value ? 1.0f
                        : 0.0f;
                }).AddTo(playerObject.tails);
            }
            #endregion




            // After escaping, SetActiveCharacter deactivates the child carrying the
            // AnimationController three seconds later.
            playerObject.isEscaped.Bind(isEscaped =>
            {
                if (isEscaped)
                {
                    StartCoroutine(SetActiveCharacter(gameObject.GetComponentInChildren<AnimationController>().transform.gameObject));
                }
            });

            #region Morph

            // Morphing switches the view to the character id stored in the mask effect, and ending
            // it returns to the default view.
            playerObject.PlayerEffects.GetEffect<AncientMaskEffect>().active.Bind(act =>
            {
                OnMorph(act, playerObject.PlayerEffects.GetEffect<AncientMaskEffect>().charaId.value);
            }).AddTo(tails);

            #endregion

            // Subclass hook, run after every subscription above and before the bot layer change
            // and debug setup.
            AfterInit();

            if (playerObject.IsBot)
            {
                ViewsController.ChangeLayer((int)GeomUtils.CollisionLayers.pathfindingObstacle);
            }

            InitDebugInfo();
        }

        /// <summary>
        /// Refreshes the distance to the maniac every half second until the level starts disposing.
        /// </summary>
        private IEnumerator UpdateToManiacDistanceDebug()
        {
            while (!playerObject.level.Disposing)
            {
                UIDebugListInfo.Inst.AddOrUpdate("ДИСТ МАН", playerObject.level.maniac.Distance(playerObject).ToString());
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Runs only for the local player and only when the debug list exists. Speed is always
        /// shown. Survivors then get their task and chance properties plus the maniac distance,
        /// while any other role gets the door, generator and repression properties and the
        /// speed-difference row.
        /// </summary>
        private void InitDebugInfo()
        {
            if (playerObject != LevelController.me)
                return;
            if (UIDebugListInfo.Inst == null)
                return;

            UIDebugListInfo.Inst.Clear();
            InitPropertyDebugInfo(CharacterPropertyEnum.speed);
			if(playerObject.playerData.role == Role.Survivor)
			{
                StartCoroutine(UpdateToManiacDistanceDebug());
				InitPropertyDebugInfo(CharacterPropertyEnum.free);
				InitPropertyDebugInfo(CharacterPropertyEnum.open_gate);
				InitPropertyDebugInfo(CharacterPropertyEnum.TrailInterval);
				InitPropertyDebugInfo(CharacterPropertyEnum.TrailWounedInterval);
				InitPropertyDebugInfo(CharacterPropertyEnum.repair);
				InitPropertyDebugInfo(CharacterPropertyEnum.heal);
				InitPropertyDebugInfo(CharacterPropertyEnum.heal_self);
				InitPropertyDebugInfo(CharacterPropertyEnum.death_time);
				InitPropertyDebugInfo(CharacterPropertyEnum.scream_pain_chance);
				InitPropertyDebugInfo(CharacterPropertyEnum.scream_fear_chance);
				InitPropertyDebugInfo(CharacterPropertyEnum.explosion_chance);
			}
			else
			{
				InitPropertyDebugInfo(CharacterPropertyEnum.break_door);
				InitPropertyDebugInfo(CharacterPropertyEnum.CriticalGen);
				InitPropertyDebugInfo(CharacterPropertyEnum.CriticalDoor);

				var sb = new System.Text.StringBuilder();
				// The "КРИТ" row shows the maniac's speed minus each survivor's speed, joined
				// with "/": 5 and 3, 4 gives "2/1/".
				var maniacSpeed = playerObject.GetProperty(CharacterPropertyEnum.speed).value;
				foreach (var p in playerObject.level.survivors)
				{
					var pSpeed = p.GetProperty(CharacterPropertyEnum.speed).value;
					sb.Append((maniacSpeed - pSpeed).ToString() + "/");
				}
                UIDebugListInfo.Inst.AddOrUpdate("КРИТ", sb.ToString());

				InitPropertyDebugInfo(CharacterPropertyEnum.DeathIntervalBonus);
				InitPropertyDebugInfo(CharacterPropertyEnum.RepressionTime);
				InitPropertyDebugInfo(CharacterPropertyEnum.RepressionCooldown);
				InitPropertyDebugInfo(CharacterPropertyEnum.RepressionRangeMultiplier);
				InitPropertyDebugInfo(CharacterPropertyEnum.ReducedTrailInterval);
			}

            // Repositions the list half a second later, after the rows above have been added.
            StartCoroutine(InitDebugInfoCoro());
		}

        private IEnumerator InitDebugInfoCoro()
        {
            yield return new WaitForSeconds(0.5f);
            UIDebugListInfo.Inst.Reposition();
        }

        /// <summary>
        /// Short labels for the debug list. Properties without an entry fall back to their enum
        /// name.
        /// </summary>
        private static Dictionary<CharacterPropertyEnum, string> _propNameDic = new Dictionary<CharacterPropertyEnum, string>()
        {
            {CharacterPropertyEnum.speed, "СКОР"},
			{CharacterPropertyEnum.open_gate, "ВОРОТА"},
			{CharacterPropertyEnum.free, "ОСВОБОЖ"},
			{CharacterPropertyEnum.repair, "ПОЧИНКА"},
			{CharacterPropertyEnum.heal, "ЛЕЧ"},
			{CharacterPropertyEnum.heal_self, "САМОЛЕЧ"},
			{CharacterPropertyEnum.TrailInterval, "ВРМ СЛЕДА"},
			{CharacterPropertyEnum.TrailWounedInterval, "ВРМ РАН СЛЕДА"},
			{CharacterPropertyEnum.death_time, "ВРМ СМЕРТИ"},
			{CharacterPropertyEnum.scream_pain_chance, "ШНС КР БОЛЬ"},
			{CharacterPropertyEnum.scream_fear_chance, "ШНС КР СТРХ"},
			{CharacterPropertyEnum.explosion_chance, "ШНС ВЗРЫВ"},
			{CharacterPropertyEnum.adrenaline_speed, "СКР АДРН"},
			{CharacterPropertyEnum.HealHealthAmount, "СКР РАН"},
			{CharacterPropertyEnum.GenHealthResist, "ВРМ ВОССТН"},//восстановления здоровья при починке генераторов
			{CharacterPropertyEnum.break_door, "УДР ДВЕР"},
			{CharacterPropertyEnum.CriticalGen, "УДР ГЕН"},
			{CharacterPropertyEnum.CriticalDoor, "УДР ВРТ"},
			{CharacterPropertyEnum.StunReductionCritical, "КРИТ"},
			{CharacterPropertyEnum.DeathIntervalBonus, "ВРМ СМЕРТ БНС"},
			{CharacterPropertyEnum.RepressionTime, "РЕПРЕССИЯ"},
			{CharacterPropertyEnum.ReducedTrailInterval, "УСКР СЛЕД"},
			{CharacterPropertyEnum.StealthIfNotTrail, "ЗАМДЛ БЕЗ СЛЕД"},
			{CharacterPropertyEnum.AttackCooldown, "КД УДАР"},
			{CharacterPropertyEnum.HideCooldown, "ВРМ ТЕЛЕПОРТ"},
        };

        /// <summary>
        /// Binds the property's cell so its row updates on every change. When the setup's min and
        /// max are both 0 the row shows just the value; otherwise it adds the range, so value 5
        /// with min 1 and max 10 reads "5(1/10)".
        /// </summary>
        private void InitPropertyDebugInfo(CharacterPropertyEnum property)
        {
			var setup = playerObject.PlayerProperties.GetPropertySetup(property);
			var cell = playerObject.PlayerProperties.GetProperty(property);
            var name = string.Empty;
            if (!_propNameDic.TryGetValue(property, out name))
            { 
                name = property.ToString();
            }

            cell.Bind(cur => {
                if (setup._min == 0f && setup._max == 0f)
                {
                    UIDebugListInfo.Inst.AddOrUpdate(name, string.Empty + cur); 
                }
                else 
                {
                    UIDebugListInfo.Inst.AddOrUpdate(name, string.Empty + cur + "(" + setup._min + "/" + setup._max + ")");
                }
            }).AddTo(playerObject.tails);
        }

        private void OnMorph(bool morph, int charId)
        {
            // ViewTypeExt maps the character id to the view type to switch to.
            ViewsController.ChangeView(!morph ? ViewsController.DefaultViewType : ViewTypeExt.ToCharacterViewType(charId));
        }

        /// <summary>
        /// Public coroutine that waits three seconds, then deactivates obj through SetActiveSafe.
        /// </summary>
        public IEnumerator SetActiveCharacter(GameObject obj)
        {
            yield return new WaitForSeconds(3.0f);
            obj.SetActiveSafe(false);
        }

        protected virtual void AfterInit()
        {
        }

        /// <summary>
        /// Shows the effect's map icon with its progress while IsShown is true, and with 1
        /// otherwise. The merged binding is disposed with tails.
        /// </summary>
        public void CheckEffect(BaseEffect effect)
        {
            effect.IsShown.Merge(effect.progress, (shown, progress) => shown ? progress : 1f).Bind(val =>
            {
                UIMapEffectsIcons.inst.Show(effect, val);
            }).AddTo(tails);
        }

        /// <summary>
        /// flingSub is disposed through DisposeSafe, which takes the field by ref.
        /// </summary>
        private void OnDestroy()
        {
            flingSub.DisposeSafe(ref flingSub);
            if (tails != null)
            {
                tails.Dispose();
                tails = null;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// UpdateSounds runs as cancel-all whenever the view, its AnimationController or its avatar
        /// is missing. Rotation runs even before playerObject is set, and escaped or dead
        /// characters skip the drift check.
        /// </summary>
        protected virtual void Update()
        {
            UpdateSounds((ViewsController == null || ViewsController.CurrentView == null || ViewsController.CurrentView.AnimationController == null || ViewsController.CurrentView.AnimationController.avatar == null));

            Rotation();

            if (playerObject == null)
            {
                return;
            }

            if (playerObject.isEscaped.value || playerObject.isDead.value)
            {
                return;
            }
            //check collisions in its place
            
            var pos = playerObject.PlayerMovement.localPosition.value;            
            // If the view has drifted more than 0.5 units from the movement position, the
            // CharacterController is reset to its parent's origin and the whole object is placed
            // back at the movement position.
            if (pos.Distance(ViewsController.Position) > 0.5f)
            {
                Debug.LogError(playerObject.playerData.username + "check collisions in its place");
                ViewsController.CurrentView.CharacterController.transform.localPosition = Vector3.zero;
                transform.position = GeomUtils.HeightRaycast(playerObject.PlayerMovement.localPosition.value);
            }
        }

        

        private void Rotation()
        {
            // Eases only the yaw toward currentRotationAngle by speedCoefficient × deltaTime per
            // frame. LerpAngle takes the shorter way around 360 degrees.
            var angle = transform.localEulerAngles;
            angle.y = Mathf.LerpAngle(angle.y, currentRotationAngle, speedCoefficient * Time.deltaTime);
            transform.localEulerAngles = angle;
        }

        private void UpdateSounds(bool isCancelAll)
        {
            // Being idle counts as cancel-all, which stops and clears any current audioSource.
            if (!isCancelAll && playerObject.activity.value == PlayerActivity.Idle)
            {
                isCancelAll = true;
            }
         
            if (isCancelAll && audioSource != null)
            {
                audioSource.loop = false;
                audioSource.Stop();
                audioSource = null;
            }


            // calculate maniac distance for warning sound
            if (LevelController.instance.characterController == this && playerData.role == Role.Survivor)
            {
                // Only the survivor controlled through LevelController runs the warning. The
                // countdown drops by fixedDeltaTime per call and is reset to 6 on every call while
                // the first maniac is within 6 units. So the warning plays on entering range, and
                // plays again only after the maniac stays away until the countdown reaches 0. A
                // stealthed maniac returns early without touching the countdown, and with no
                // maniac the countdown is set to 1.
                lastManiakEvent -= Time.fixedDeltaTime;
                var maniac = playerObject.level.maniacs.FirstMatch();
                var distance = maniac == null ? 0f : maniac.position.value.Distance(playerObject.position.value);

                if (maniac != null && distance < distanceWarningSound)
                {
                    if (maniac.PlayerProperties.stealth.value)
                    {
                        return;
                    }
                    if (lastManiakEvent <= 0)
                    {
                        AudioManager.PlayIn3D(string.Format("{0}_detected", AudioList.GetCharacterString(maniac.data.id)), transform);
                    }                   

                    lastManiakEvent = timeBetweenWarningSound;
                    return;
                }

                if (maniac == null)
                {
                    lastManiakEvent = 1.0f;
                }
            }
        }
        #endregion
    }
}
