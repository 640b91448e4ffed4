/*
 * Connects a Level simulation to the Unity scene it is shown in. PreInit builds a fresh Level with
 * its loggers. Output then receives game actions: Start deserializes the start message and runs
 * Init, End shows rewards and disconnects, and Quit ends the multiplayer game. Init binds each
 * level object to the scene controller registered under its uniqueId, spawns the local player
 * before the others, subscribes to player streams and starts visibility polling. The static level
 * and me are shared with other code, and Reset tears down the characters, views and subscriptions
 * collected in tails.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Movement;
using GameCore.Common.Game.Objects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using GameCore.UI.Lobby;
using GameCore.UI.Map;
using GameCore.UI.Map.Minimap;
using GameCore.UI.Prefab;
using GameCore.UI.Rewards;
using GameSimulation.Utils;
using UnityEngine;
using GameAction = GameCore.Common.ActionManager.GameAction;

public class LevelController : MonoBehaviour
{
	public bool DebugMovement;

	/// <summary>
	/// Used in Init as a minimum move distance: a watched player's position change of 0.2 units or
	/// less does not refresh roof states.
	/// </summary>
	public const float lowFearLevel = 0.2f;
	/// <summary>
	/// Replaced by PreInit, and by Init's argument only in offline simulation.
	/// </summary>
	public static Level level;
	/// <summary>
	/// The local player, set by SpawnPlayer and cleared by Reset.
	/// </summary>
	public static PlayerObject me;
	public MoveController ManiacMoveController;
	/// <summary>
	/// Holds the last EndGameMessage that arrived through Output's End case.
	/// </summary>
	public static EndGameMessage gameResult;
	private static LevelController instanceValue;
	public Material emptyMaterial;
	public Shader mobileDiffuse;
	public Shader mobileDiffuseAlpha;
	public LevelBehaviour levelData;
	public CameraController cameraController;
	public MoveController characterController;
	public Transform container;
	public GameObject[] Roofs;

	[SerializeField]
	private ClientRaycaster _raycaster;

	public int VisibleCharacterLayer;
	public int InvisibleCharacterLayer;
	public bool inited;
	/// <summary>
	/// Collects subscriptions made in Init, InitCharacter and InitDrops; Reset disposes them in one
	/// call.
	/// </summary>
	private readonly ConnectionCollector tails = new ConnectionCollector();

	/// <summary>
	/// True from the Start action until the prepare-to-start screen invokes its callback.
	/// </summary>
	public Cell<bool> preparingToStart = new Cell<bool>();

	/// <summary>
	/// One MoveController per spawned player, keyed by its PlayerObject; Reset empties it through
	/// RemoveCharacter.
	/// </summary>
	public Dictionary<GameInstance, MoveController> characters = new Dictionary<GameInstance, MoveController>();

	/// <summary>
	/// A view per drop, created lazily by InitDrops; Update removes entries whose view reports
	/// destroyed.
	/// </summary>
	public Dictionary<GameInstance, DropView> drops = new Dictionary<GameInstance, DropView>();
	/// <summary>
	/// Objects created for this level, destroyed together in Reset.
	/// </summary>
	public List<GameObject> toDestroy = new List<GameObject>();

	[System.NonSerialized]
	public Stream<Step> steps = new Stream<Step>();
	/// <summary>
	/// Sent when the application pauses or quits.
	/// </summary>
	private EmptyStream writeLog = new EmptyStream();

	/// <summary>
	/// Set true by Quit and false by PreInit and End; EndLevel waits 2 seconds first when it is
	/// true.
	/// </summary>
	private bool isForceQuit = false;

	public static LevelController instance
	{
		get
		{
			if (instanceValue == null)
			{
				// Unity's null check also treats a destroyed component as null, so a destroyed
				// instance is looked up again under the root object named Map.
				instanceValue = GameObject.Find("/Map").GetComponentInChildren<LevelController>();
			}

			return instanceValue;
		}
	}

	/// <summary>
	/// Searched linearly by GetMoveController; cleared by Reset.
	/// </summary>
	public static List<MoveController> listOfChars = new List<MoveController>();

	/// <summary>
	/// Must run before the Start action, because Output deserializes the start message into the
	/// level created here.
	/// </summary>
	public void PreInit()
	{
		level = new Level();
        level.GameHost = new GameHost();
		// Both logger streams are given the new level's scheduler.
		GameSimulation.Utils.ConsoleLoggerStream logger = new GameSimulation.Utils.ConsoleLoggerStream(new GameCore.Tools.ClientConsole(), 0.2f) {
			Scheduler = level.scheduler
		};

		GameSimulation.Utils.FileLoggerStream fileLogger = new GameSimulation.Utils.FileLoggerStream(System.IO.Path.Combine(Application.persistentDataPath, "log.txt"), 5f) {
			Scheduler = level.scheduler
		};
		// The combined logger starts disabled.
		level.Logger = new GameSimulation.Utils.Logger(logger, fileLogger) {
			Disabled = true
		};
		level.InitStates(0);
		isForceQuit = false;
	}

	private void OnApplicationPause(bool pause)
	{
		// Only the transition into pause sends the log; resuming does nothing.
		if (pause)
		{
			writeLog.Send();
		}
	}

	private void OnApplicationQuit()
	{
		writeLog.Send();
	}

	/// <summary>
	/// For Start and End, parameters[0] must be the matching message type, or the cast throws.
	/// </summary>
	public void Output(GameAction action, params object[] parameters)
	{
		switch (action)
		{
			case GameAction.Start:
				level.Deserialize((StartGameMessage)parameters[0]);
				// Passing null keeps the level just deserialized, even in offline simulation.
				Init(null);
				preparingToStart.value = true;
				// The screen variant depends on whether the local player, set during Init, is the
				// maniac.
				UIPrepareToStart.instance.InitScreen(me.playerData.role == Role.Maniac, () => { preparingToStart.value = false; });
				break;
			case GameAction.Update:
				break;
			case GameAction.End:
				gameResult = (EndGameMessage)parameters[0];
				// StartCoroutine runs EndLevel up to its first yield before the next line
				// executes, so EndLevel still sees a true isForceQuit left by an earlier Quit and
				// waits 2 seconds.
				StartCoroutine(EndLevel(gameResult.Win));
				isForceQuit = false;
				break;
			case GameAction.Quit:
				// Only ends the multiplayer game and marks the quit; the rewards flow still starts
				// from a later End action.
				MultiplayerCarrier.instance.EndGame();
				isForceQuit = true;
				break;
		}
	}

	/// <summary>
	/// serverLevel replaces the current level only when offline simulation is on and it is not
	/// null.
	/// </summary>
	public void Init(Level serverLevel = null)
	{
		UILoadingScreen.instance.Hide();
		AudioManager.SetGameState(true);
		if (GameCore.Data.Config.IsOfflineSimulation && serverLevel != null)
		{
			level = serverLevel;
		}

        GameCore.Common.Game.Movement.PlayerMovement.movementValidator = new CharacterControllerMovementValidator();
        // The raycaster must hold the current level before InitDistancesAndVisibility uses it
        // further down.
        _raycaster.level = level;
        LevelVisibility.Raycaster = _raycaster;
        // Spawn data is gathered from every SpawnPoint component in the scene.
        level.spawnPoints = FindObjectsOfType<SpawnPoint>().Select(val => val.spawnData).ToList();
		// isLocal must be set before SpawnPlayer, because that is what decides whether the player
		// becomes me; me spawns first, as the other players' views read it.
		level.players.ForEach(player => player.isLocal = player.playerData.userId == Profile.Inst.value.UserId.value);
		level.players.OrderByDescending(player => player.isLocal).ToList().ForEach(SpawnPlayer);

		level.doors.ForEach(door =>
		{
			// Entries that are null are skipped, leaving that door without a controller.
			DoorController controller = DoorController.doors[door.uniqueId];
			if (controller == null)
			{
				return;
			}
			controller.door = door;
			PlayerStatusbarManager.inst.InitTarget(door, controller.spawnPoint.gameObject);
		});
		level.gates.ForEach(gate =>
		{
			GateController controller = GateController.gates[gate.uniqueId];
			if (controller == null)
			{
				return;
			}
			controller.gate = gate;
			// The gate's sound type follows the current map.
			controller.gateType = AudioList.GetMapGateType(StateMachine.currentMap);
			controller.DisableWalkability();
			PlayerStatusbarManager.inst.InitTarget(gate, controller.spawnPoint.gameObject);
		});
		level.generators.ForEach(generator =>
		{
			GeneratorController controller = GeneratorController.generators[generator.uniqueId];
			if (controller == null)
			{
				return;
			}
			controller.generator = generator;
			PlayerStatusbarManager.inst.InitTarget(generator, controller.gameObject);
		});
		level.cages.ForEach(cage =>
		{
			CageController controller = CageController.cages[cage.uniqueId];
			if (controller == null)
			{
				return;
			}
			controller.cage = cage;
			controller.DisableWalkability();
			PlayerStatusbarManager.inst.InitTarget(controller.cage, controller.gameObject);
		});
		level.exits.ForEach(exit =>
		{
			ExitController controller = ExitController.exits[exit.uniqueId];
			if (controller == null)
			{
				return;
			}
			controller.exit = exit;
		});
		// When a drop is collected its view is hidden, if InitDrops has made a view for that
		// drop.
		level.drops.ForEach(drop => { drop.collected.ListenUpdates(val => { DropView view; if (val && drops.TryGetValue(drop, out view)) { view.SetActiveSafe(false); } }).AddTo(tails); });

		// A survivor's scream forwards any minimap notification; for the local player it also
		// shows a top-line message for 3 seconds, fear or pain by type. It is relayed on
		// screamInternalStream, and Return is called last, after every use of scream in this
		// handler.
		level.survivors.ForEach(player => player.screamStream.Listen(scream =>
		{
            MinimapNotification notification = scream.notification;
            if (notification != null)
            {
                level.SendNotification(notification);
            }

            if (player == me)
			{
				if (scream.type == ScreamType.Fear)
				{
                    GameCore.UI.Map.UIMapTopLine.inst.SetInfo($"[A5A5A5FF]{UII2Localize.Inst.GetLocalization("Map_message_youScreamForFear")}", 3f);
				}
				else
				{
                    GameCore.UI.Map.UIMapTopLine.inst.SetInfo($"[A5A5A5FF]{UII2Localize.Inst.GetLocalization("Map_message_youScreamPain")}", 3f);
				}
			}

			player.screamInternalStream.Send(scream);
			scream.Return();
		}).AddTo(tails));

		StateMachine.State = StateMachine.GameState.Game;

		// In offline simulation distance, visibility and object initialization are skipped here.
		if (!GameCore.Data.Config.IsOfflineSimulation)
		{
			level.InitDistancesAndVisibility(level.instances, raycaster: _raycaster);
			level.InitAll();
		}

		// Runs after every player has been spawned, so each controller is ready only once all of
		// them exist.
		foreach (KeyValuePair<GameInstance, MoveController> pair in characters)
		{
			pair.Value.Ready();
		}

		// Only the local player gets a pathfinder.
		me.PlayerMovement.pathfinder = new AStarPathfinder();

		EmotionController.Inst.BindPlayers();
		EmotionController.Inst.SetActive(me.playerData.role == Role.Survivor);
		UIMap.inst.Set(me.playerData.role);

		PlayerStatusbarManager.inst.InitPlayer(me);

		// Drops are set up after me is known, and the visibility coroutine below loops only while
		// inited is true.
		InitDrops(level.drops);
		inited = true;
		// The loop ends once Reset clears inited or me.
		StartCoroutine(UpdateVisibility());
		Roofs = GameObject.FindGameObjectsWithTag("Roof");

		// A null inspected player means the local player. When the watched player changes, the old
		// controller's position subscription is disposed and a new one is bound, and roof states
		// are refreshed at once and again on each larger move. Example: a move from (0,0) to
		// (0.1,0) is 0.1, at most 0.2, so it is ignored.
		me.inspectingPlayer.BindHistoric((oldPlayer, newPlayer) =>
		{
			if (oldPlayer == null)
			{
				oldPlayer = me;
			}

			if (newPlayer == null)
			{
				newPlayer = me;
			}

			MoveController moveCtrl;
			if (oldPlayer != newPlayer)
			{
				moveCtrl = GetMoveController(oldPlayer.instanceId);
				moveCtrl.flingSub.DisposeSafe(ref moveCtrl.flingSub);
			}

			moveCtrl = GetMoveController(newPlayer.instanceId);
			moveCtrl.flingSub = newPlayer.PlayerMovement.localPosition.BindHistoric((prev, now) =>
			{
				if (prev.Distance(now) <= lowFearLevel)
					return;
				if (Roofs != null && Roofs.Length > 0)
				{
					RoofController.UpdateRoofStates(Roofs);
				}
				});

			if (Roofs != null && Roofs.Length > 0)
			{
				RoofController.UpdateRoofStates(Roofs);
			}
		}).AddTo(me.tails);

        // Each chase layer fades in over its own fear band. Example: fear 0.65 gives chase1 1,
        // chase2 (0.65-0.6)/0.1 = 0.5, and chase3 and chase4 0.
        me.fear.Bind(val =>
        {
            AudioManager.SetVolume("chase1", GetPowerInsideInterval(val, 0.4f, 0.6f));
            AudioManager.SetVolume("chase2", GetPowerInsideInterval(val, 0.6f, 0.7f));
            AudioManager.SetVolume("chase3", GetPowerInsideInterval(val, 0.7f, 0.8f));
            AudioManager.SetVolume("chase4", GetPowerInsideInterval(val, 0.8f, 0.9f));
        }).AddTo(tails);
    }

    /// <summary>
    /// Linear ramp clamped to 0..1: 0 at or below min, 1 at or above max. If min equals max, one of
    /// the two early returns always applies, so the division is never reached.
    /// </summary>
    float GetPowerInsideInterval(float value, float min, float max)
    {
        if(value <= min)
        {
            return 0f;
        }
        if(value >= max)
        {
            return 1f;
        }

        return (value - min) / (max - min);
    }

    /// <summary>
    /// The local player takes its skill level from the profile's character and gets the full
    /// InitCharacter setup; other players only get a controller, and duplicates are skipped.
    /// </summary>
    private void SpawnPlayer(PlayerObject player)
	{
		if (player.isLocal)
		{
			me = player;
            me.playerData.skillLevel = Profile.Inst.value.Characters.Get(me.playerData.characterId).SkillLevel.value;
            InitCharacter(player);
		}
		else
		{
			CreateCharacter(player);
		}
	}

	/// <summary>
	/// Shows rewards, closes dialogs and UI blockers, then disconnects 0.25 seconds later.
	/// </summary>
	private IEnumerator EndLevel(bool win)
	{
		if (isForceQuit)
		{
			yield return new WaitForSeconds(2f);
		}
		UIRewards.instance.GotInjured = me.EverWasInjured;
		UIRewards.instance.Init();

		UIDialogs.inst.ForcedFinish();
		UIMap.inst.TweenReloadAnimation();
		UIMap.inst.blockerUI.SetActiveSafe(false);
		yield return new WaitForSeconds(0.25f);
		MultiplayerCarrier.instance.Disconnect();
	}

	public void Reset()
	{
		// Audio, roofs and game destruction are reset even if Init never ran; the rest is undone
		// only after Init.
		AudioManager.SetGameState(false);
		Roofs = null;
		StateMachine.Instance.DestroyGame();
		if (!inited)
		{
			return;
		}
		inited = false;
		cameraController.Reset();
		UIMinimap.ClearNotifications();
		listOfChars.Clear();
		// Each call removes the first key, because dead is false and the key is present, so the
		// loop shrinks the dictionary to empty.
		while (characters.Count > 0)
		{
			RemoveCharacter((PlayerObject)characters.Keys.First(), false);
		}
		me = null;
		level.Dispose();
		levelData.steps.Clear();
		EmotionController.Inst.Clear();
		toDestroy.ForEach(Destroy);
		toDestroy.Clear();
		PlayerStatusbarManager.inst.Reset();
		if (characterController != null)
		{
			// Destroy on a component removes only that component.
			Destroy(characterController);
		}

		tails.Dispose();
	}

	/// <summary>
	/// Sets up the local player: camera following, step tracking, role-specific hit feedback,
	/// dialog messages, current effects and experience popups.
	/// </summary>
	private void InitCharacter(PlayerObject playerObject)
	{
		CreateCharController(playerObject);
		characterController = characters[playerObject];
		cameraController.NeedSetStartPosition = true;

		// The camera snaps back to the local character when its state becomes Normal or Escaped;
		// other states leave the camera as it is.
		characterController.playerObject.state.Bind(state =>
		{
			switch (state)
			{
				case PlayerState.Normal:
					cameraController.ShowPlayer(characterController);
					break;
				case PlayerState.Escaped:
					cameraController.ShowPlayer(characterController);
					break;
			}
			
		}).AddTo(characterController.tails);
		characterController.gameObject.AddComponent<CameraOpacity>();

		cameraController.ShowPlayer(characterController);

		// Steps from the local player are forwarded to the level's step display.
		playerObject.steps.addStream.Listen(levelData.steps.CreateStep).AddTo(tails);
		if (me.playerData.role == Role.Maniac)
		{
			playerObject.successAttack.Listen(hit =>
			{
				switch (hit)
				{
					case HitResultTypes.Miss:
                        string missLoc = UII2Localize.Inst.GetLocalization("Map_HitResult_Miss");
                        UIMapNumericAnimationHit.inst.Init(missLoc, false);

						break;
					case HitResultTypes.CriticalHit:
                        string critLoc = UII2Localize.Inst.GetLocalization("Map_HitResult_Critical");
                        UIMapImageAnimationCriticalHit.inst.Init();
						break;
				}
			}).AddTo(tails);

			// The maniac keeps steps of other players that are at least 7.5 units from the maniac
			// spawn, are in Normal or Escaped state, and have neither adrenaline nor energy drink
			// active. The step time comes from that player's steps property and must be positive.
			steps.Listen(step =>
            {
                if (step.position.Distance(level.maniacSpawn.position) < 7.5f)
                    return;
				if (step.player.state.value != PlayerState.Normal &&
				    step.player.state.value != PlayerState.Escaped)
					return;
				if (step.player.PlayerEffects.GetEffect<AdrenalineEffect>().active.value)
					return;

				if (step.player.PlayerEffects.GetEffect<EnergyDrinkEffect>().active.value)
					return;

				step.time = step.player.PlayerProperties.steps.value;
				if (step.time <= 0)
					return;

				playerObject.AddStep(step);

			}).AddTo(tails);
		}
		else
		{
			me.isEscaped.ListenUpdates(val =>
			{
				if (val)
					UIMap.inst.TweenLight(2);
			}).AddTo(tails);

			playerObject.attackedStream.Listen(hit =>
			{
				switch (hit)
				{
					case HitResultTypes.Miss:
                        string missLoc = UII2Localize.Inst.GetLocalization("Map_HitResult_Miss");
                        UIMapNumericAnimationHit.inst.Init(missLoc, true);

						break;
					case HitResultTypes.CriticalHit:
                        string critLoc = UII2Localize.Inst.GetLocalization("Map_HitResult_Critical");
                        UIMapImageAnimationCriticalHit.inst.Init();
						break;
				}
			}).AddTo(tails);

			steps.Listen(step =>
            {
                if (step.position.Distance(level.maniacSpawn.position) < 7.5f)
                    return;
				// A survivor keeps only its own steps, taken in Escaped state and under the same
				// spawn-distance, effect and positive-time checks.
				if (step.state != PlayerState.Escaped)
					return;
				if (step.player.PlayerEffects.GetEffect<AdrenalineEffect>().active.value)
					return;

				if (step.player.PlayerEffects.GetEffect<EnergyDrinkEffect>().active.value)
					return;
				if (playerObject != step.player)
					return;
				step.time = step.player.PlayerProperties.steps.value;
				if (step.time <= 0)
					return;

				playerObject.AddStep(step);
			}).AddTo(tails);

		}

		playerObject.messagesStream.Listen(UIDialogs.AddMessageToList).AddTo(tails);
		// Effects already on the player when it spawns are applied to the new controller.
		foreach (BaseEffect playerEffect in playerObject.PlayerEffects)
		{
			characterController.CheckEffect(playerEffect);
		}

		playerObject.expStream.Listen(exp =>
		{
			UIMapNumericAnimationExp.inst.Init(exp);
		}).AddTo(tails);
	}

	/// <summary>
	/// Returns null when no listed controller has that instanceId.
	/// </summary>
	public static MoveController GetMoveController(short instanceId)
	{
		for (int i = 0, n = listOfChars.Count; i < n; i++)
		{
			if (listOfChars[i].playerObject.instanceId == instanceId)
			{
				return listOfChars[i];
			}
		}
		return null;
	}
	
    /// <summary>
    /// Creates a GameObject named after the player under container. For the maniac it also passes
    /// the view types of every survivor, and it registers the controller with characters,
    /// listOfChars, the camera, emotions and the status bar.
    /// </summary>
    private void CreateCharController(PlayerObject playerObject)
    {
	    playerObject.level = level;
	    GameObject go = new GameObject(playerObject.playerData.username);
	    go.transform.SetParent(container);
	    toDestroy.Add(go);
	    // The second argument tells the factory whether this is the local player.
	    MoveController controller = MoveControllerFactory.Create(go, playerObject == me);
	    List<CharacterViewTypes> views = null;
	    if (playerObject.data.role == Role.Maniac)
	    {
		    ManiacMoveController = controller;
		    views = new List<CharacterViewTypes>();
		    PlayerObject player;
		    for (int i = 0, n = level.players.Count; i < n; i++)
		    {
			    player = level.players[i];
			    if(player.data.role != Role.Survivor)
				    continue;
			    views.Add(player.data.id.ToCharacterViewType());
		    }
	    }
	    controller.Init(playerObject, playerObject.data.id.ToCharacterViewType(), views);
	    characters[playerObject] = controller;
	    // With showAstralBody on, a separate debug controller object is created and destroyed with
	    // the level.
	    if (SettingsController.instance.showAstralBody)
	    {
		    GameObject dcGO = new GameObject(playerObject.playerData.username + "-debug");
		    dcGO.SetActiveSafe(true);
		    toDestroy.Add(dcGO);
		    DebugMoveController debugController = dcGO.AddComponent<DebugMoveController>();
		    debugController.Init(playerObject);
	    }
	    listOfChars.Add(controller);
	    controller.playerObject.state.Bind(state =>
	    {
		    // The death message names the player unless the camera is currently showing that
		    // player, in which case the "you" variant is used.
		    if (state == PlayerState.Dead)
		    {
			    if (cameraController.currentPlayer != controller)
			    {
                    string message = UII2Localize.Inst.GetLocalization("Map_message_МaniacСaught");
                    UIDialogs.AddMessageToList($"[F43D3DFF]{message} " + controller.playerData.username);
			    }
			    else
			    {
                    string message = UII2Localize.Inst.GetLocalization("Map_message_МaniacСaught_You");
                    UIDialogs.AddMessageToList($"[F43D3DFF]{message}");
			    }
		    }

	    }).AddTo(controller.tails);
		if (playerObject.data.role == Role.Maniac)
        {
			playerObject.PlayerEffects.HolyWaterEffect.active.ListenUpdates(val => HolyWaterFireEffect.SetEffectState(controller, val)).AddTo(playerObject.tails);
        }
		else
		{
			// A survivor's energy-drink glow shows only while the drink is active and the player
			// is not invisible. Example: active true and invisible true gives false.
			playerObject.PlayerEffects.EnergyDrinkEffect.active.Merge(playerObject.PlayerProperties.invisibility, (act, invis) => act && !invis).ListenUpdates(val => HighEnergyEffect.SetEffectState(controller, val)).AddTo(playerObject.tails);
		}
	    cameraController.AddPlayer(controller);
	    EmotionController.Inst.AddPlayer(controller);
	    PlayerStatusbarManager.inst.InitTarget(playerObject, go);
    }

    private void CreateCharacter(PlayerObject playerObject)
    {
        if (characters.ContainsKey(playerObject))
        {
            return;
        }
        CreateCharController(playerObject);
    }

    /// <summary>
    /// With dead true the GameObject is kept and only the dictionary entry is removed.
    /// </summary>
    private void RemoveCharacter(PlayerObject playerObject, bool dead)
    {
        if (!characters.ContainsKey(playerObject))
        {
            return;
        }
        if (!dead)
        {
            GameObject go = characters[playerObject].gameObject;
            toDestroy.Remove(go);
            Destroy(go);
        }
        characters.Remove(playerObject);
    }

	private void InitDrops(IEnumerable<DropObject> dropsCollection)
	{
		foreach (DropObject drop in dropsCollection)
		{
			// Drops whose item already has a carrier get no view.
			if(drop.Item != null && drop.Item.carrier.value != null)
				continue;
			DropObject thisDrop = drop;

			// A view is created once, when the drop first has a non-null entity, and starts
			// hidden.
			drop.entity.Bind(entity =>
			{
				if (entity == null)
				{
					return;
				}

				if (drops.ContainsKey(thisDrop))
				{
					return;
				}

				DropView view = Instantiate(levelData.drop, container);

				switch (entity.Type)
				{
					case DropEntityTypes.Item:
						PrefabObject.InstantiatePrefab(thisDrop.Item.item.name, view.item);

						break;

					case DropEntityTypes.Gold:
						PrefabObject.InstantiatePrefab("Gold", view.item);

						break;
				}
				
				view.SetActiveSafe(false);

				drops.Add(thisDrop, view);

				GoToButton.Init(thisDrop, view);
				toDestroy.Add(view.gameObject);
			}).AddTo(this.tails);

		}
	}

	/// <summary>
	/// Returns the single maniac controller, whatever the from point is.
	/// </summary>
	public MoveController GetNearestManiac(Point from)
	{
		return ManiacMoveController;
	}

	/// <summary>
	/// Returns null for every role other than Maniac.
	/// </summary>
	public MoveController GetNearestTarget(Point from, Role role)
	{
		if (role == Role.Maniac)
		{
			return GetNearestManiac(from);
		}
		return null;
	}

	private void Update()
	{
		foreach (KeyValuePair<GameInstance, DropView> pair in drops)
		{
			DropView dropView = pair.Value;
			if (dropView == null)
			{
				continue;
			}
			if (dropView.destroyed)
			{
				// Removing from a dictionary during foreach breaks its enumerator, so the loop
				// stops after the first removal and handles at most one destroyed view per frame.
				drops.Remove(pair.Key);
				break;
			}
		}
		if (!inited)
		{
			return;
		}
		if (me == null)
		{
			return;
		}
		if (level == null)
		{
			return;
		}
		if (level.timer == null)
		{
			return;
		}

		// Outside offline simulation the level timer ticks and the scheduler advances by the
		// frame's delta time.
		if (!GameCore.Data.Config.IsOfflineSimulation)
		{
			level.timer.Tick();
			level.scheduler.Update(Time.deltaTime);
		}
	}

    private IEnumerator UpdateVisibility()
	{
		while (inited && me != null)
		{
			// Step visibility is checked every 0.1 seconds instead of every frame.
			levelData.steps.CheckVisibility();
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void ShowNextPlayer(Role role, bool force = false)
	{
		// While the local player is active and force is false, inspection returns to the local
		// player.
		if (me.isActive.value && !force)
		{
			me.PlayerRelay.AddInspectPlayerInput(me);
			cameraController.ShowPlayer(characterController);
			return;
		}
		// Otherwise the first camera player of the given role that is observable is inspected; if
		// none matches, nothing changes.
		MoveController player = cameraController.players.FirstMatch(val => val != null && val.playerData.role == role && val.playerObject.isObservable.value);
		if (player != null)
		{
			PlayerObject playerRelay = player.playerObject;
			me.PlayerRelay.AddInspectPlayerInput(playerRelay);
			cameraController.ShowPlayer(player);
		}
	}

	public void MixRelayPlayer()
	{
        if (me.PlayerRelay == null)
            return;

		// Adds inspect inputs in camera order up to and including the local player, then stops; if
		// the local player is not listed, every camera player is added.
		foreach (MoveController item in cameraController.players)
		{
            me.PlayerRelay.AddInspectPlayerInput(item.playerObject);
            if (item.playerObject == me)
            {
                return;
            }
        }
    }
}
