/*
 * Builds and tears down the scene side of a match by reacting to game events: Output handles
 * round-level actions (spawn, start, drop, drop removal, end) and Do applies per-player actions to
 * the CharController registered for the target map object. StartLevel binds map objects to their
 * scene controllers and wires minimap notifications, and CreateCharController spawns a character
 * view per player and subscribes it to the shared step and notification streams with role-specific
 * filtering. A state change reruns the last-survivor speed-up check and the end-of-round check,
 * and either check can call GameLogic.Quit. The End action runs the EndLevel coroutine, which
 * raises the static gameFinalization flag so the death and escape listeners stop quitting, then
 * calls Reset to clear registries, destroy tracked objects and dispose subscriptions. Update
 * prunes drops whose views report destroyed and handles development-only key shortcuts.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Controller.AI;
using GameCore.Common.Game.Controller.Player;
using GameCore.Common.Game.Effects;
using GameCore.Common.Lobby;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Enums;
using GameCore.Server.Game;
using GameCore.Tools;
using GameCore.UI.Common;
using GameCore.UI.Map;
using GameCore.UI.Map.Minimap;
using GameCore.UI.Prefab;
using GameCore.UI.Rewards;
using GameAction = GameCore.Common.ActionManager.GameAction;
using PlayerAction = GameCore.Common.ActionManager.PlayerAction;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level : MonoBehaviour
{
    public const float lowFearLevel = 0.2f;
    /// <summary>
    /// Radius around the maniac spawn point (stored in _center) inside which steps are dropped for
    /// every listener, so no footprints appear near that spawn.
    /// </summary>
    public const float noStepsDistance = 7.5F;

    /// <summary>
    /// Cached result of the lazy lookup in the instance property; it is filled on first access and
    /// not cleared here.
    /// </summary>
    private static Level instanceValue;

    public Material emptyMaterial;

    public LevelData levelData;

    public CameraController cameraController;

    public CharController characterController;

    /// <summary>
    /// Maps each spawned player's map object to its character view; Reset casts every key to
    /// PlayerObject, so only PlayerObject keys are expected.
    /// </summary>
    public Dictionary<IMapObject, CharController> characters = new Dictionary<IMapObject, CharController>();
    /// <summary>
    /// Role lists filled in CreateCharController from the player's role at spawn;
    /// GetCharacterByPlayerObject and the maniac-side finish check read them.
    /// </summary>
    public List<CharController> survivors = new List<CharController>();
    public List<CharController> maniacs = new List<CharController>();

    /// <summary>
    /// Replaced wholesale in StartLevel by a dictionary that maps each object to itself.
    /// </summary>
    public Dictionary<IMapObject, MapObject> mapObjects = new Dictionary<IMapObject, MapObject>();
    /// <summary>
    /// Live drop views keyed by their DropObject; entries are removed on collection, on the
    /// DropDisappeared action, or in Update once the view reports destroyed.
    /// </summary>
    public Dictionary<IMapObject, DropView> drops = new Dictionary<IMapObject, DropView>();

    public Transform container;

    /// <summary>
    /// Scene objects created during the match (character instances and drop views) that Reset
    /// destroys in one pass; RemoveCharacter takes out the ones it destroys itself so none is
    /// destroyed twice.
    /// </summary>
    public List<GameObject> toDestroy = new List<GameObject>();

    /// <summary>
    /// Set true for the whole EndLevel coroutine; while set, the death and escape listeners in
    /// InitCharacter do not quit again and the End action skips the light tween.
    /// </summary>
    public static bool gameFinalization = false;
    public static List<CharController> listOfChars = new List<CharController>();

    /// <summary>
    /// Minimap notifications raised by gates, generators and screams; each maniac's subscription
    /// forwards them to that maniac's player object.
    /// </summary>
    public Stream<MinimapNotification> notifications = new Stream<MinimapNotification>();
    /// <summary>
    /// Footprints fanned out to every character's subscription, which decides per role whether to
    /// keep the step and how long it lasts.
    /// </summary>
    public Stream<Step> steps = new Stream<Step>();

    /// <summary>
    /// Collects subscriptions added with AddTo(tails) so Reset can dispose them together.
    /// </summary>
    private ConnectionCollector tails = new ConnectionCollector();

    /// <summary>
    /// Maniac spawn position, captured in StartLevel; used only as the centre of the no-steps
    /// radius.
    /// </summary>
    private Point _center;

    /// <summary>
    /// True between the end of StartLevel and the start of Reset.
    /// </summary>
    public bool inited = false;

    /// <summary>
    /// Lazily looks up the Level component under the root object named Map; if no such object
    /// exists, GameObject.Find returns null and the call throws.
    /// </summary>
    public static Level instance
    {
        get
        {
            if (instanceValue == null)
            {
                instanceValue = GameObject.Find("/Map").GetComponentInChildren<Level>();
            }

            return instanceValue;
        }
    }

    public static CharController playerCharacter { get { return instance.characterController; } }

    /// <summary>
    /// Searches survivors first and then maniacs using ==, returning null when neither list holds a
    /// character for that player object.
    /// </summary>
    public static CharController GetCharacterByPlayerObject(PlayerObject po)
    {
        foreach (CharController survivor in instance.survivors)
        {
            if (survivor.playerObject == po)
            {
                return survivor;
            }
        }

        foreach (CharController maniac in instance.maniacs)
        {
            if (maniac.playerObject == po)
            {
                return maniac;
            }
        }

        return null;
    }

    /// <summary>
    /// Dispatcher for round-level actions; each case casts parameters by position, so a missing
    /// argument or one of the wrong type throws rather than being ignored.
    /// </summary>
    public void Output(GameAction action, params object[] parameters)
    {
        switch (action)
        {
            case GameAction.Spawn:
                SpawnPlayer((PlayerObject)parameters[0]);
                break;
            case GameAction.Start:
                StartLevel((List<MapObject>)parameters[0]);
                break;
            case GameAction.Drop:
                DropItem((DropObject)parameters[0]);
                break;
            // Same removal as in CollectDrop but without crediting any character; an unknown or
            // null drop is ignored.
            case GameAction.DropDisappeared:
                DropObject drop = (DropObject)parameters[0];
                if (drop != null && drops.ContainsKey(drop))
                {
                    DropView view = drops[drop];
                    Destroy(view.gameObject);
                    drops.Remove(drop);
                }

                break;
            case GameAction.End:
                // The light tween runs only when our player escaped and no finalization is already
                // in progress; the end coroutine starts in every case.
                if (!gameFinalization && PlayerObject.ourPlayerObject.state.isEscaped.value)
                {
                    UIMap.inst.TweenLight(2);
                }
                // First argument is the force flag (skip the result screen and go to the main
                // menu), second is the win flag.
                StartCoroutine(EndLevel((bool)parameters[0], (bool)parameters[1]));
                break;
        }
    }

    /// <summary>
    /// Applies a per-player action to that player's character view; a target with no registered
    /// character is silently ignored.
    /// </summary>
    public void Do(IMapObject target, PlayerAction action, params object[] parameters)
    {
        if (!characters.ContainsKey(target))
        {
            return;
        }

        switch (action)
        {
            case PlayerAction.Move:
                characters[target].Move((Point)parameters[0]);
                break;
            case PlayerAction.SetState:
                // The old state is read before SetState, so the hang animation plays only on the
                // Locked to Wounded transition; calling SetState first would hide that transition.
                if (characters[target].state.state.value == PlayerState.Locked && (PlayerState)parameters[0] == PlayerState.Wounded)
                {
                    characters[target].ShowHangAnimation();
                }
                characters[target].SetState((PlayerState)parameters[0]);
                // Both checks read the state just set: the last-survivor effect is rebalanced
                // before deciding whether the round is over.
                CheckLastSurvivalEffect();
                CheckFinish();
                break;
            case PlayerAction.SetActivity:
                characters[target].SetActivity((PlayerActivity)parameters[0]);
                break;
            case PlayerAction.CollectDrop:
                DropObject drop = (DropObject)parameters[0];
                // The view is destroyed and unregistered before the character collects the drop; a
                // drop that is already gone is not collected a second time.
                if (drop != null && drops.ContainsKey(drop))
                {
                    DropView view = drops[drop];
                    Destroy(view.gameObject);
                    drops.Remove(drop);

                    characters[target].CollectDrop(drop);
                }

                break;
            case PlayerAction.Hang:
                characters[target].Hang((SpawnPoint)parameters[0]);
                break;
            case PlayerAction.Scream:
                // Assumes the target of a scream is a PlayerObject; the scream is pushed to that
                // player's stream, where StartLevel's survivor listeners react to it.
                var po = (PlayerObject)target;
                po.screamStream.Send((Scream)parameters[0]);
                break;
            case PlayerAction.Heal:
                break;
            case PlayerAction.Free:
                break;
            case PlayerAction.Repair:
                break;
            case PlayerAction.Unlock:
                break;
            case PlayerAction.Death:
                characters[target].SetDeathProgress((float)parameters[0]);
                break;
        }
    }

    public void Act(IMapObject actor, IMapObject target, PlayerAction action, params object[] parameters) { }

    /// <summary>
    /// Sets up the scene for a new round from the server's object list and marks the level as
    /// inited. The order matters at the end: mapObjects is filled and the game state switched
    /// before inited becomes true.
    /// </summary>
    private void StartLevel(List<MapObject> objects)
    {
        _center = GameLogic.maniacSpawn.position;

        // The character record is fetched before RankDown and the heart energy decrement, so the
        // reward preparation sees the character as it was before this round's cost is taken.
        StoragePlayerData_Character currentCharacter = StoragePlayerData.inst.dictionaryCharacters[LobbyController.currentUser.characterId];

        UIRewards.instance.Prepare(LobbyController.currentUser.characterId);
        StoragePlayerDataOperations.RankDown(currentCharacter.id);

        StoragePlayerData.inst.heartEnergy--;

        var pointObjects = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().ToList();
        // Hidden spawn points are removed from the scene, and cage spawn points make their cage
        // controller (on the parent object) non-walkable.
        pointObjects.ForEach(sp =>
        {
            if (sp.hidden)
            {
                Destroy(sp.gameObject);
            }
            else if (sp.type == SpawnType.Cage)
            {
                sp.transform.parent.GetComponent<CageController>().DisableWalkability();
            }
        });

        /* Init doors */
        var doors = objects.OfType<Door>().ToList();
        doors.ForEach(door =>
        {
            // Each door is matched to its scene controller through the spawn point key; the
            // dictionary indexer throws if no controller was registered for that key.
            DoorController controller = DoorController.doors[door.spawnPoint];
            if (controller == null)
                return;

            controller.door = door;

            PlayerStatusbarManager.inst.InitTarget(door, controller.spawn.gameObject);
        });

        var gates = objects.OfType<Gate>().ToList();
        gates.ForEach(gate =>
        {
            GameCore.Common.Game.Objects.GateController controller = GameCore.Common.Game.Objects.GateController.gates[gate.spawnPoint];
            if (controller == null)
                return;

            controller.gate = gate;
            controller.DisableWalkability();

            PlayerStatusbarManager.inst.InitTarget(gate, controller.spawn.gameObject);

            // Each time a gate starts opening, a door-type minimap notification targeting that
            // gate is sent, and the maniacs' subscriptions relay it.
            gate.openStartStream.Listen(() =>
            {
                var notification = new MinimapNotification
                {
                    minimapEvent = MinimapEvent.Door,
                    target = gate,
                    text = "Выжившие открывают дверь"
                };

                notifications.Send(notification);
            });
        });

        /* Init chests */
        var chests = objects.OfType<Chest>().ToList();
        chests.ForEach(chest =>
        {
            ChestController controller = ChestController.chests[chest.spawnPoint];
            if (controller == null)
                return;

            controller.chest = chest;
            controller.DisableWalkability();

            PlayerStatusbarManager.inst.InitTarget(chest, controller.gameObject);
        });

        /* Init generators */
        var generators = objects.OfType<Generator>().ToList();
        generators.ForEach(generator =>
        {
            GameCore.Common.Game.Objects.GeneratorController controller = GameCore.Common.Game.Objects.GeneratorController.generators[generator.spawnPoint];
            if (controller == null)
                return;

            controller.generator = generator;
            controller.DisableWalkability();

            PlayerStatusbarManager.inst.InitTarget(generator, controller.gameObject);

            // Each generator explosion sends an explode-type minimap notification targeting that
            // generator.
            generator.explodeStream.Listen(() =>
            {
                var notification = new MinimapNotification
                {
                    minimapEvent = MinimapEvent.Explode,
                    target = generator,
                    text = "Генератор взорвался"
                };

                notifications.Send(notification);
            });
        });

        GameLogic.survivors.ForEach(player =>
        {
            // Failed screams are ignored. A successful scream forwards its notification, if any,
            // and only our own player gets a top-line message, one text for fear screams and
            // another for any other scream type, with the duration argument 3.
            player.screamStream.Listen((scream) =>
            {
                if (!scream.success)
                    return;

                var notification = scream.notification;
                if (notification != null)
                {
                    notifications.Send(notification);
                }

                if (player.isOurPlayerObject)
                {
                    if (scream.type == Scream.FEAR)
                    {
                        UIMapTopLine.inst.SetInfo("[A5A5A5FF]Вы кричите от страха", 3);
                    }
                    else
                    {
                        UIMapTopLine.inst.SetInfo("[A5A5A5FF]Вы кричите от боли", 3);
                    }
                }
            }).AddTo(tails);
        });

        // ToDictionary throws on duplicate keys, so the object list must hold each map object
        // once.
        mapObjects = objects.ToDictionary(obj => (IMapObject)obj);

        GameCore.Common.StateMachine.State = GameCore.Common.StateMachine.GameState.Game;

        UIMap.inst.Set(LobbyController.currentUser.role);

        inited = true;
    }

    /// <summary>
    /// A non-AI player becomes the local player: the static ourPlayerObject is set and the full
    /// local setup runs. AI players get a plain character view, and a repeated spawn for one that
    /// already has a view is ignored.
    /// </summary>
    private void SpawnPlayer(PlayerObject player)
    {
        if (!player.state.ai)
        {
            PlayerObject.ourPlayerObject = player;
            player.isOurPlayerObject = true;
            InitCharacter(player);
        }
        else
        {
            CreateCharacter(player);
        }
    }

    /// <summary>
    /// Raises gameFinalization for the whole teardown. A normal end plays a win or loss sound,
    /// waits 2.5 seconds and opens the rewards; a forced end switches straight to the main menu.
    /// Both paths then close dialogs, reset GameLogic, wait a quarter second, reset the scene side,
    /// wait again and destroy the game. The flag is lowered only after DestroyGame.
    /// </summary>
    IEnumerator EndLevel(bool force, bool win)
    {
        gameFinalization = true;

        if (!force)
        {
            AudioManager.Play(win ? "Jingle_Win_00" : "Laugh_Evil_00");

            var relativeResult = LobbyController.currentUser == null ? win : (LobbyController.currentUser.role == Role.Survivor) == win;

            yield return new WaitForSeconds(2.5f);

            UIRewards.instance.Init();
        }
        else
        {
            GameCore.Common.StateMachine.State = GameCore.Common.StateMachine.GameState.MainMenu;
        }

        UIDialogs.inst.ForcedFinish();

        GameLogic.Reset();
        yield return new WaitForSeconds(0.25f);

        Reset();

        yield return new WaitForSeconds(0.25f);

        GameCore.Common.StateMachine.Instance.DestroyGame();

        gameFinalization = false;
    }

    /// <summary>
    /// Clears all per-round state. Characters are removed one by one through RemoveCharacter before
    /// toDestroy is processed, so their objects leave toDestroy first and are not destroyed twice.
    /// </summary>
    void Reset()
    {
        inited = false;

        cameraController.Reset();

        UIMinimap.ClearNotifications();

        listOfChars.Clear();

        survivors.Clear();
        maniacs.Clear();

        levelData.steps.Clear();

        // RemoveCharacter deletes the key it is given, so taking the first key each pass ends once
        // the dictionary is empty.
        while (characters.Count > 0)
        {
            RemoveCharacter((PlayerObject)characters.Keys.First(), false);
        }

        toDestroy.ForEach(Destroy);
        toDestroy.Clear();

        PlayerStatusbarManager.inst.Reset();

        // Destroying the component here removes only the CharController component, not its
        // GameObject.
        if (characterController != null)
        {
            Destroy(characterController);
        }

        // Disposes every subscription collected with AddTo(tails), including the step and
        // notification listeners from CreateCharController and the scream listeners from
        // StartLevel.
        tails.Dispose();
    }

    /// <summary>
    /// Setup for the local player: builds the shared character view, then adds what only the local
    /// player needs, namely camera follow, quit on death or escape, step recording, camera opacity
    /// and one input component.
    /// </summary>
    private void InitCharacter(PlayerObject playerObject)
    {
        CreateCharController(playerObject);

        characterController = characters[playerObject];

        // The camera returns to the local player whenever its state becomes Normal or Wounded;
        // this subscription is tied to the character's own tails, not the level's.
        characterController.state.state.Bind(state =>
        {
            switch (state)
            {
                case PlayerState.Normal:
                    cameraController.ShowPlayer(characterController);
                    break;
                case PlayerState.Wounded:
                    cameraController.ShowPlayer(characterController);
                    break;
            }
        }).AddTo(characterController.tails);

        cameraController.ShowPlayer(characterController);

        // ListenUpdates reacts to changes of the flag; a true value quits with a loss or a win,
        // unless finalization is already running.
        playerObject.state.isDead.ListenUpdates(val =>
        {
            if (val && !gameFinalization)
            {
                PlayerDeadFinish();
            }
        }).AddTo(tails);

        playerObject.state.isEscaped.ListenUpdates(val =>
        {
            if (val && !gameFinalization)
            {
                PlayerEscapedFinish();
            }
        }).AddTo(tails);

        // Footprints added to the local player are forwarded to levelData.steps.CreateStep; Reset
        // clears levelData.steps at the end of the round.
        playerObject.steps.addStream.Listen(levelData.steps.CreateStep).AddTo(tails);

        characterController.gameObject.AddComponent<CameraOpacity>();

        // The playerAI setting replaces manual input with an AIController; otherwise the control
        // type picks touch or joystick input, and any other control type adds no input component.
        if (SettingsController.instance.playerAI)
        {
            characterController.gameObject.AddComponent<AIController>();
        }
        else
        {
            switch (SettingsController.instance.controlType)
            {
                case ControlType.Touch:
                    characterController.gameObject.AddComponent<PlayerTouchController>();
                    break;
                case ControlType.Joystick:
                    characterController.gameObject.AddComponent<PlayerJoystickController>();
                    break;
            }
        }
    }

    /// <summary>
    /// Quit with force false, so EndLevel later shows the result screen; win is false here.
    /// </summary>
    private void PlayerDeadFinish()
    {
        GameLogic.Quit(false, false);
    }

    private void PlayerEscapedFinish()
    {
        GameLogic.Quit(false, true);
    }

    /// <summary>
    /// Creates the scene character for any player: instantiates its prefab under container,
    /// registers it in characters, listOfChars and the matching role list, and subscribes it to the
    /// step and notification streams. The instance is added to toDestroy so Reset cleans it up even
    /// if it is never removed on its own.
    /// </summary>
    private void CreateCharController(PlayerObject playerObject)
    {
        playerObject.timeBeforeStartGame = UIMap.GetTimerBeforeStart();

        /* Init character */
        GameObject characterInstance = PrefabObject.InstantiatePrefab(playerObject.data.prefabTag, container);
        characterInstance.SetActiveSafe(true);
        characterInstance.name = playerObject.state.username;

        toDestroy.Add(characterInstance);

        PlayerStatusbarManager.inst.InitPlayer(playerObject);

        var controller = characterInstance.AddComponent<CharController>();
        controller.Init(playerObject);
        characters[playerObject] = controller;
        listOfChars.Add(controller);

        // On Locked, a caught message is posted naming the player, or a second-person message if
        // the camera currently follows this character.
        controller.state.state.Bind(state =>
        {
            switch (state)
            {
                case PlayerState.Locked:
                    if (instance.cameraController.currentPlayer != controller)
                    {
                        UIDialogs.AddMessageToList("[F43D3DFF]Маньяк поймал " + controller.state.shortUsername);
                    }
                    else
                    {
                        UIDialogs.AddMessageToList("[F43D3DFF]Маньяк поймал вас.\nЖдите помощи.");
                    }
                    break;
            }
        }).AddTo(controller.tails);

        switch (playerObject.state.role)
        {
            case Role.Survivor:
                survivors.Add(controller);
                break;
            case Role.Maniac:
                maniacs.Add(controller);
                break;
        }

        /* Init AIController */
        if (playerObject.state.ai && SettingsController.instance.bots)
        {
            characterInstance.AddComponent<AIController>();
        }

        /* Init Steps */
        if (playerObject.state.role == Role.Maniac)
        {
            notifications.Listen(notification =>
            {
                playerObject.SendNotification(notification);
            }).AddTo(tails);

            // Maniac filter: outside the spawn radius, any player's Normal or Wounded step is
            // kept. Its time is 4 times the stepper's wounded modifier or 2.5 times the normal
            // modifier, times the maniac's steps modifier. Example: a wounded step with modifiers
            // 1.5 and 0.8 gives 4 × 1.5 × 0.8 = 4.8.
            steps.Listen(step =>
            {
                if (step.position.Distance(_center) < noStepsDistance)
                    return;

                if (step.state != PlayerState.Normal && step.state != PlayerState.Wounded)
                    return;

                bool wounded = step.state == PlayerState.Wounded;
                step.time = (wounded ? 4 * step.player.GetModifier("stepWounded.duration") : 2.5F * step.player.GetModifier("stepNormal.duration")) *
                            playerObject.GetModifier("steps.duration");

                playerObject.AddStep(step);
            }).AddTo(tails);
        }
        else
        {
            // Non-maniac filter: only this player's own Wounded steps outside the spawn radius are
            // kept, always with time 2.5.
            steps.Listen(step =>
            {
                if (step.position.Distance(_center) < noStepsDistance)
                    return;

                if (step.state != PlayerState.Wounded)
                    return;

                if (playerObject != step.player)
                    return;

                step.time = 2.5F;

                playerObject.AddStep(step);
            }).AddTo(tails);
        }

        cameraController.AddPlayer(controller);

        PlayerStatusbarManager.inst.InitTarget(playerObject, characterInstance);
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
    /// With dead true the view stays in the scene and in toDestroy and is only unregistered;
    /// otherwise the object is destroyed now and dropped from toDestroy.
    /// </summary>
    private void RemoveCharacter(PlayerObject playerObject, bool dead)
    {
        if (!characters.ContainsKey(playerObject))
        {
            return;
        }

        if (!dead)
        {
            GameObject target = characters[playerObject].gameObject;
            toDestroy.Remove(target);
            Destroy(target);
        }

        characters.Remove(playerObject);
    }

    /// <summary>
    /// Chooses the visual from the drop's contents: the item's prefab by name, else gold when
    /// goldCount is positive, else a heart. The heart is reparented under an extra node offset 0.25
    /// up and 0.5 forward and tilted -25 degrees about x.
    /// </summary>
    private void DropItem(DropObject item)
    {
        var drop = Instantiate(levelData.drop, container);

        if (item.item != null)
        {
            PrefabObject.InstantiatePrefab(item.item.item.name, drop.item);
        }
        else if (item.goldCount > 0)
        {
            PrefabObject.InstantiatePrefab("Gold", drop.item);
        }
        else
        {
            PrefabObject.InstantiatePrefab("Heart", drop.item);

            var additionaltr = NGUITools.AddChild(drop.item.parent.gameObject).transform;
            drop.item.parent = additionaltr;
            additionaltr.localPosition = Vector3.up * 0.25F + Vector3.forward * 0.5F;
            additionaltr.localEulerAngles = Vector3.right * -25F;
        }

        drops.Add(item, drop);

        GoToButton.Init(item, drop);

        // AddSound3D reads lastUsedSource, so it has to follow the Play call to attach the sound
        // just started to this drop.
        AudioManager.Play("water-drop03");
        AudioManager.AddSound3D(AudioManager.lastUsedSource, drop.transform);

        drop.Init(item.removeByTimer);

        toDestroy.Add(drop.gameObject);

        // The drop flies in an arc from 0.5 above the ground at item.position to 0.05 above the
        // ground at GetPosition(), over the drop's appear duration; its glow is switched on only
        // when the tween finishes.
        var twp = drop.gameObject.AddComponent<TweenPosition>();
        twp.from = GeomUtils.HeightRaycast(item.position) + Vector3.up * 0.5F;
        twp.to = GeomUtils.HeightRaycast(item.GetPosition()) + Vector3.up * 0.05F;
        twp.arcDisplacement = Vector3.up * 1F;
        twp.duration = item.appear;
        EventDelegate.Add(twp.onFinished, () => drop.glow.gameObject.SetActive(true));
    }

    /// <summary>
    /// Returns the closest registered character with the given role, or null if none; OrderBy is
    /// stable, so ties keep the dictionary's enumeration order.
    /// </summary>
    public CharController GetNearestTarget(Point from, Role role)
    {
        return characters.Values
            .Where(val => val.state.role == role)
            .OrderBy(val => val.state.position.value.Distance(from))
            .FirstOrDefault();
    }

    /// <summary>
    /// Gives LastSurvivalSpeedUp to a survivor only when it is the single survivor not Dead or
    /// Locked, and removes the effect from every other character. Example: with three survivors,
    /// two locked and one wounded, the wounded one gets the effect; once another is freed, the loop
    /// finds two, clears the pick and the effect is removed from both.
    /// </summary>
    private void CheckLastSurvivalEffect()
    {
        CharController survivor = null;
        foreach (CharController controller in characters.Keys.ToList().Select(mapObject => characters[mapObject]))
        {
            if (controller.playerObject.state.role != Role.Survivor)
            {
                continue;
            }

            var state = controller.playerObject.state.state.value;
            if (state != PlayerState.Dead && state != PlayerState.Locked)
            {
                if (survivor == null)
                {
                    survivor = controller;
                }
                else
                {
                    survivor = null;
                    break;
                }
            }
        }

        // The effect is applied only if missing and removed only if present, so repeated calls
        // after each state change do not stack it.
        foreach (CharController controller in characters.Keys.ToList().Select(mapObject => characters[mapObject]))
        {
            bool found = survivor == controller;
            if (found && !controller.playerObject.HasEffect<LastSurvivalSpeedUp>())
            {
                EffectProcessor.ApplyEffect(survivor.playerObject, new LastSurvivalSpeedUp(1,
                    new[]
                    {
                        "repair",
                        "openDoor"
                    }), 100000, 0);
            }

            if (!found && controller.playerObject.HasEffect<LastSurvivalSpeedUp>())
            {
                EffectProcessor.RemoveEffect<LastSurvivalSpeedUp>(controller.playerObject);
            }
        }
    }

    /// <summary>
    /// Nothing happens until the camera follows a player. A survivor counts as still playing if its
    /// state is not Dead, Locked or Escaped, or if it is Locked with a positive free-activity
    /// timer.
    /// </summary>
    private void CheckFinish()
    {
        if (cameraController == null)
            return;

        if (cameraController.currentPlayer == null)
            return;

        bool playersFound = false;
        for (int i = 0; i < characters.Keys.Count; i++)
        {
            IMapObject count = characters.Keys.ToList()[i];
            if (characters[count].playerObject.state.role != Role.Survivor)
            {
                continue;
            }

            var state = characters[count].playerObject.state.state.value;
            if (state != PlayerState.Dead && state != PlayerState.Locked && state != PlayerState.Escaped)
            {
                playersFound = true;
                break;
            }
            
            if (state == PlayerState.Locked)
            {
                if (characters[count].playerObject.freeActivityTimer.value > 0)
                {
                    playersFound = true;
                    break;
                }
            }
        }

        // When no survivor can still act the round ends; for the maniac it counts as a survivor
        // win if every survivor not dead has escaped.
        if (cameraController.currentPlayer.playerObject.state.role == Role.Survivor)
        {
            if (!playersFound)
            {
                PlayerDeadFinish();
            }
        }
        else
        {
            if (!playersFound)
            {
                // The Any check means a round in which every survivor died goes to the loss
                // branch; for example, one escaped and two dead gives a win, three dead gives a
                // loss.
                if (survivors.Any(s => s.playerObject.state.state.value == PlayerState.Escaped) &&
                    survivors.All(s => s.playerObject.state.state.value == PlayerState.Dead || s.playerObject.state.state.value == PlayerState.Escaped))
                {
                    PlayerEscapedFinish();
                }
                else
                {
                    PlayerDeadFinish();
                }
            }
        }
    }

    void Update()
    {
        // Iterates a copy so entries can be removed mid-loop; entries whose view already compares
        // equal to null are skipped and stay registered.
        foreach (KeyValuePair<IMapObject, DropView> drop in drops.ToList())
        {
            if (drop.Value == null)
                continue;

            if (drop.Value.destroyed)
            {
                drops.Remove(drop.Key);
            }
        }

        // Development shortcuts, active only while ActionManager reports a non-release build: hold
        // Space and press Z, X, C, V, N or B; Z stuns, locks and hangs our player in a random cage
        // spawn point, X adds 0.35 to death progress, and the rest act on bots or apply test
        // effects.
        if (Input.GetKey(KeyCode.Space) && !ActionManager.Instance.isReleaseVersion)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                ActionManager.Do(PlayerObject.ourPlayerObject, PlayerAction.SetState, PlayerState.Stunned);
                PlayerObject.ourPlayerObject.ResetCalculationHeal();
                ActionManager.Do(PlayerObject.ourPlayerObject, PlayerAction.SetState, PlayerState.Locked);

                var p = GameLogic.GetRandomSpawnPoint(SpawnType.Cage, true);
                ActionManager.Do(PlayerObject.ourPlayerObject, PlayerAction.Hang, p);
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                playerCharacter.playerObject.deathProgress.value += 0.35F;
            }

            if (Input.GetKeyDown(KeyCode.C))
            {
                GameLogic.KillAllBots(PlayerState.Locked);
            }

            if (Input.GetKeyDown(KeyCode.V))
            {
                GameLogic.KillAllBots(PlayerState.Wounded);
            }

            if (Input.GetKeyDown(KeyCode.N))
            {
                GameLogic.FreeAllBots();
            }

            if (Input.GetKeyDown(KeyCode.B))
            {
                EffectProcessor.ApplyEffect(PlayerObject.ourPlayerObject, new StunEffect(), 12);
                EffectProcessor.ApplyEffect(PlayerObject.ourPlayerObject, new PoisonKnifeEffect(-0.5f,
                    new[] { "normal", "wounded" }), 15);
            }
        }

        // With Right Shift held, C and V call KillOurChar without and with true, and B applies
        // holy water and skill-disabling effects to the first maniac that FirstMatch(null) returns
        // from GameLogic.maniacs.
        if (Input.GetKey(KeyCode.RightShift) && !ActionManager.Instance.isReleaseVersion)
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                GameLogic.KillOurChar();
            }

            if (Input.GetKeyDown(KeyCode.V))
            {
                GameLogic.KillOurChar(true);
            }

            if (Input.GetKeyDown(KeyCode.B))
            {
                var maniac = GameLogic.maniacs.FirstMatch(null);
                EffectProcessor.ApplyEffect(maniac, new HolyWaterEffect(0.5f), 5);
                EffectProcessor.ApplyEffect(maniac, new SkillsDisablingEffect(), 5);
            }
        }
    }
}
