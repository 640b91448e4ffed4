// The two scenes of the client, as their scene files would list them: which objects, named as the code finds them,
// with which of the project's components and settings. Missing art is left to the engine stand-in's placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Assets.Scripts.GameCore.UI.PopupManager;
using Galvaro.Tools;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Objects;
using GameCore.Data;
using Particles;
using GameCore.Common.AudioSystem;
using GameCore.Multiplayer;
using GameCore.Tools;
using GameCore.Tools.Physic;
using GameCore.Net.Rest;
using GameCore.UI;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using GameCore.UI.Lobby;
using GameCore.UI.MainMenu;
using GameCore.UI.LevelUp;
using GameCore.UI.Map;
using GameCore.UI.Map.Abilities;
using GameCore.UI.Map.Minimap;
using GameCore.UI.PlayerProfile;
using GameCore.UI.Shop.LimitOffer;
using GameCore.UI.Prefab;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.ImageEffects;
using GameCore.UI.Rewards;
using GameCore.UI.Shop;
using I2.Loc;
using Net;
using ResourceCollection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Scenes
    {
        public const string First = "Preloader";
        public const string Main = "Main";

        /// <summary>
        /// The folder PopupManager loads the unique pop-ups' prefabs from.
        /// </summary>
        const string UniquePopups = "Prefabs/UI/Popups/Unique/";

        /// <summary>
        /// The UI camera of the main scene ("UI Root/Camera"), which holds the screens, and the parent of the
        /// pop-up dialogs; null until the main scene is built.
        /// </summary>
        public static Transform UICamera { get; private set; }

        public static Transform PopupParent { get; private set; }

        /// <summary>
        /// True once the start is over and the loader is hidden.
        /// </summary>
        public static bool LoaderDone()
        {
            return StateMachine.GameIsLoaded && !UILoader.Inst.gameObject.activeSelf;
        }

        /// <summary>
        /// The screens the panel pool serves (children of "UI Root/Camera"): panels, then pop-ups.
        /// </summary>
        static readonly Type[] Screens =
        {
            typeof(UIMainMenu), typeof(UIReferenceResources),
            typeof(UIShop), typeof(UIWorkShop), typeof(UILobby), typeof(UILoadingScreen), typeof(UIPrepareToStart),
            typeof(UIMap), typeof(UIConnectionMessage), typeof(UISpecialOffer), typeof(UILogList), typeof(AdsController),
            typeof(UIRewards), typeof(UIBlocker), typeof(UIInternetConnectionError),
        };

        /// <summary>
        /// The unique pop-up dialogs PopupManager loads by name (its prefab list), each prefab with its dialog.
        /// </summary>
        static readonly Type[] Popups =
        {
            typeof(UIPlayerProfile), typeof(UIHelp), typeof(UIHelpReference), typeof(UIRateUs), typeof(UIFeedback),
            typeof(UIPremiumPopup), typeof(UILimitOffer), typeof(UISpecialOffer_Stock), typeof(UIDialog_BuyGold),
            typeof(UIDialog_NeedGold), typeof(UIDialog_NeedSilver), typeof(UIUnlockPopup), typeof(UILevelUp_Character),
            typeof(UIOtherProgressResearch), typeof(UISpeedLevelUp), typeof(UISpeedSkillUp), typeof(UISpeedItemUp),
            typeof(UISpeedMachineUp), typeof(UIWorkShop_ItemInfo), typeof(UIWorkShop_UpgradeMachine),
        };

        /// <summary>
        /// Registers the first scene (build index 0) and the main scene, whose REST calls go to apiUrl, of a release
        /// build or a developer build.
        /// </summary>
        public static void Register(string apiUrl, bool release)
        {
            SceneManager.RegisterScene(First, BuildFirst);
            SceneManager.RegisterScene(Main, () => BuildMain(apiUrl, release));
            foreach (var map in EnumUtil.GetValues<Map>())
            {
                var name = map.ToString("G");
                SceneManager.RegisterScene(name, () => BuildMap(name));
            }
        }

        static void BuildFirst()
        {
            var preloader = Make<Preloader>(null, "Preloader");
            Set(preloader, "_mainSceneName", Main);
            Fill(preloader);
            Fill(Make<UILoader>(preloader.transform, "UILoader"));
            Fill(Make<AudioManager>(preloader.transform, "AudioManager"));
            BuildMatchSounds(preloader.transform.Find("AudioManager"));
        }

        static void BuildMain(string apiUrl, bool release)
        {
            Fill(Make<ActionManager>(null, "ActionManager")).isReleaseVersion = release;
            Fill(Make<NetSystem>(null, "NetSystem"));
            var rest = Fill(Make<RestClientCarrier>(null, "RestClient"));
            rest.RestClient.apiUrl = apiUrl;

            var stateMachine = Make<StateMachine>(null, "StateMachine");
            stateMachine.panel_pool = Fill(stateMachine.gameObject.AddComponent<PanelPool>());
            Fill(stateMachine);
            Fill(stateMachine.gameObject.AddComponent<SettingsController>());
            stateMachine.gameObject.AddComponent<BackButtonAction>();

            var resources = Fill(Make<MainResourcesCollection>(null, "ResourceCollection"));
            Art(resources.defaultSurvivalsAvatars, 3);
            Art(resources.defaultManiaksAvatars, 2);
            Art(resources.uiMapCharacterStatusManiac, 4);
            Art(resources.uiMapCharacterStatusSurvivor, 6);
            Art(resources.uiworkbenchIcon, 4);
            Fill(resources.gameObject.AddComponent<ColorCollection>());
            resources.gameObject.AddComponent<TweensCollection>();
            Fill(resources.gameObject.AddComponent<CharcaterDescription>());
            Fill(resources.gameObject.AddComponent<AttributionDescription>());

            Fill(Make<MultiplayerCarrier>(null, "Multiplayer"));
            Fill(Make<SocialPlatformsController>(null, "SocialPlatformsController"));
            Fill(Make<UpgradesController>(null, "UpgradesController"));
            Fill(Make<PrefabsLoader>(null, "PrefabsLoader"));
            Fill(Make<UII2Localize>(null, "Localization"));

            var uiRoot = Make<UIRoot>(null, "UI Root");
            var uiCamera = Make<Camera>(uiRoot.transform, "Camera");
            // An orthographic view of the root's 720 units of height: a unit is a pixel of the 1280x720 screen
            // (the stand-in's root is not scaled to the screen, so the camera's size is in its units).
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = 360f;
            var camera = uiCamera.transform;
            camera.gameObject.AddComponent<UICamera>();
            var prefabs = new GameObject("Prefabs").transform;
            prefabs.SetParent(camera, false);
            new GameObject("Effects").transform.SetParent(prefabs, false);
            new GameObject("Maniacs").transform.SetParent(Child(prefabs, "Characters"), false);
            new GameObject("Survivors").transform.SetParent(prefabs.Find("Characters"), false);

            UICamera = camera;
            var popups = PopupParent = Child(camera, "Popups");
            var popupManager = Make<PopupManager>(camera, "PopupManager");
            Set(popupManager, "parentGOTransform", popups);
            Set(popupManager, "standByScreenName", "StandbyScreen");
            Set(popupManager, "errorDialogName", "ErrorDialog");
            Set(popupManager, "simpleDialogTypeOneName", "SimpleDialog");
            var popupNames = new List<string> { "SettingsAndroid" };
            Resources.RegisterPrefab(UniquePopups + "SettingsAndroid", typeof(UISettings));
            foreach (var popup in Popups)
            {
                popupNames.Add(popup.Name);
                Resources.RegisterPrefab(UniquePopups + popup.Name, popup);
            }
            Set(popupManager, "prefabsOfUniquePopupDialogsNames", popupNames);
            Fill(popupManager);
            Fill(Make<UIDialogs>(camera, "Dialogs"));
            Fill(Make<TooltipManager>(camera, "Tooltips"));

            foreach (var screen in Screens)
                Screen(camera, screen);
            BuildMatch(camera);
            BuildWorkshop(camera);
            BuildShop(camera);
            BuildCharacterSelection(camera);
            BuildMenuExtras(camera, resources);
        }

        // ---- The match (lobby, map scenes, match screen, rewards) ----

        /// <summary>
        /// The parts of the match screen (UIMap's object) that the views find on it.
        /// </summary>
        static readonly Type[] MatchScreenParts =
        {
            typeof(PlayerStatusbarManager), typeof(EmotionController), typeof(UIMapEffectsIcons), typeof(UIMapEmotionAnimation),
            typeof(UIMapImageAnimationCriticalHit), typeof(UIMapNumericAnimation), typeof(UIMapNumericAnimationExp),
            typeof(UIMapNumericAnimationHit), typeof(UIMapPlayerName), typeof(UIMapTopLine), typeof(UIMapBottomLine), typeof(UIMinimap),
        };

        /// <summary>
        /// What the match screens hold in their prefabs and the match's prefabs: the lobby's four survivor places,
        /// the match screen's parts, the bots' names.
        /// </summary>
        static void BuildMatch(Transform camera)
        {
            Make<Usernames>(null, "Usernames").names = new[] { "Hunter", "Shadow", "Lucky", "Raven", "Ghost", "Fox", "Mole", "Sparrow" };
            var lobby = camera.Find("UILobby").GetComponent<UILobby>();
            for (var i = 0; i < lobby.playerSurvivals.Length; i++)
                lobby.playerSurvivals[i] = Fill(Make<UILobby_CharAnimator>(lobby.transform, "Survivor" + i));
            var map = camera.Find("UIMap");
            foreach (var part in MatchScreenParts)
                Fill(map.gameObject.AddComponent(part));
            // The maniac's flashlight: a clipped panel over the match, narrowed while the flashlight effect lasts.
            Make<UIPanel>(camera, "Flashlight").gameObject.AddComponent<FlashlightCameraEffect>();
            // The emotions the survivor can show, each a button of the emotion panel.
            var emotions = map.GetComponent<EmotionController>();
            for (var id = 1; id <= 4; id++)
            {
                var emotion = Make<Emotion>(map, "Emotion" + id);
                emotion.emotionId = id;
                emotion.str = "Emotion_" + id;
                emotion.gameObject.AddComponent<GalvaroSimpleButton>();
                emotion.gameObject.AddComponent<TweenScale>();
                emotions.emotionsData.Add(Fill(emotion));
            }
            // The bubble that the emotion pool copies under its anchor for an emotion shown: its sprites and term as
            // children, following the player who shows it.
            var bubbles = map.GetComponent<UIMapEmotionAnimation>().pool;
            var bubble = Make<EmotionBubble>(bubbles.transform, "EmotionBubble");
            bubble.gameObject.AddComponent<UIFollowTarget>();
            bubbles.prefab = Fill(bubble).gameObject;
            bubbles.prefab.SetActive(false);
            // The minimap's two alert places, and a colour and an icon for each kind of alert.
            var minimap = map.GetComponent<UIMinimap>();
            minimap.actions = new[] { Fill(Make<ArrowAngleDistancer>(map, "Alert0")), Fill(Make<ArrowAngleDistancer>(map, "Alert1")) };
            minimap.texts = minimap.actions.Select(alert => Make<UILabel>(alert.transform, "Text")).ToArray();
            foreach (var text in minimap.texts)
                Make<UI2DSprite>(text.transform, "Ico");
            foreach (var alert in EnumUtil.GetValues<MinimapEvent>())
                minimap.colors.Add(Color.white);
            Art(minimap.icons, EnumUtil.GetValues<MinimapEvent>().Count());

            // The match's prefabs that PrefabsLoader loads, each with its id: effects, characters, match widgets,
            // kept in the prefab collection.
            Make<PrefabCollection>(camera.Find("Prefabs"), "Collection");
            var loader = Object.FindObjectOfType<PrefabsLoader>();
            var sparks = GamePrefab(loader, "_effectPrefabNames", "Prefabs/Effects/", "effect_GeneratorNotWorking", typeof(GeneratorEffectsController));
            sparks.GetComponent<GeneratorEffectsController>().listOfEffects.Add(Make<ParticleSystem>(sparks.transform, "Sparks"));
            foreach (var effect in new[] { "effect_Explode", "effect_Dust", "HighEnergyEffect", "effect_HolyWaterFireMain", "Flashbang", "DarkCloudPlayerTeleportation", "effect_InvisibleStart", "Heart" })
                GamePrefab(loader, "_effectPrefabNames", "Prefabs/Effects/", effect);
            foreach (var view in EnumUtil.GetValues<CharacterViewTypes>())
            {
                if (view == CharacterViewTypes.None)
                    continue;
                var maniac = (int) view > 100;
                GamePrefab(loader, maniac ? "_maniacPrefabNames" : "_survivorPrefabNames", maniac ? "Prefabs/Characters/Maniacs/" : "Prefabs/Characters/Survivors/",
                    view.ToPrefabTag(), typeof(CharacterController), typeof(AnimationController), typeof(Animator), typeof(SkinnedMeshRenderer));
            }
            GamePrefab(loader, "_gameUIPrefabNames", "Prefabs/UI/", "ObjectStatusbarPlayer", typeof(UIStatusBarPlayer));
            GamePrefab(loader, "_gameUIPrefabNames", "Prefabs/UI/", "ObjectMoveToButton", typeof(GoToButton)).SetActive(false);
            GamePrefab(loader, "_gameUIPrefabNames", "Prefabs/UI/", "Gold");
            // Each item's model, shown as a drop and as a thrown thing, is named after the item.
            foreach (var item in typeof(BaseItem).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseItem)) && !t.IsAbstract))
                GamePrefab(loader, "_effectPrefabNames", "Prefabs/Effects/", item.Name, typeof(ItemAnimateController));
            // The match widgets that the views copy by their component (PrefabCollection.GetPrefab<T>), with their
            // parts as children: the ability button (hidden whole when its target is out of reach), the item button,
            // the top line's character status (its name bubble is the survivor's, set as the status is made).
            var ability = MatchTemplate<UIAbilityButton>(camera.Find("Prefabs"), "ObjectAbilityButton", typeof(UIFollowTarget));
            ability.container = ability.gameObject;
            Fill(ability);
            // Its completion tweens (a second each, played as its ability is done) bind it to its status again as the
            // main one ends.
            ability.tweenAlphaMain.onFinished.Add(new EventDelegate(ability, nameof(UIAbilityButton.FinishingTweens)));
            Fill(MatchTemplate<UIItemButton>(camera.Find("Prefabs"), "ObjectItemButton", typeof(TweenScale)));
            Unset(Fill(MatchTemplate<UIMapCharacterStatus>(camera.Find("Prefabs"), "ObjectCharacterStatus")), typeof(NameBubble));
            // The item slots of the bottom line, one for each slot a character can open (no keys on a touch screen).
            var items = map.GetComponent<UIMapBottomLine>().Items;
            items.slots = Enumerable.Range(0, 4).Select(i => Child(items.transform, "Slot" + i).gameObject).ToArray();
            items.keys = new KeyCode[items.slots.Length];
            var popup = GamePrefab(loader, "_gameUIPrefabNames", "Prefabs/UI/", "Popup", typeof(TweenAlpha));
            Make<UILabel>(popup.transform, "Text");
            foreach (var widget in new[] { "Poison", "Blood" })
                GamePrefab(loader, "_gameUIPrefabNames", "Prefabs/UI/", widget);

            // The rewards screen's tile, the first of the grid that it copies into twelve: its icon, labels and
            // blackout are its own children, so each copy shows its own reward.
            var rewards = camera.Find("UIRewards").GetComponent<UIRewards>();
            Object.DestroyImmediate(rewards.prefabRewardElement);
            var tile = Make<UIRewards_Element>(rewards.grid.transform, "RewardElement");
            tile.gameObject.AddComponent<UI2DSprite>();
            tile.gameObject.AddComponent<TweenScale>();
            tile.gameObject.AddComponent<GalvaroSimpleButton>();
            rewards.prefabRewardElement = Fill(tile).gameObject;
            // The rating rows, the survivor's and the maniac's: three stars each (their tile copies them), and the glow
            // played as the rank falls or rises.
            foreach (var row in new[] { "survivalRang", "maniakRang" })
            {
                var rang = Get<UIRewardsRangElement>(rewards, row);
                rang.isManiak = row == "maniakRang";
                for (var i = 0; i < 3; i++)
                    rang.stars.ratingStats.Add(new UIRatingStar { activeStar = Make<UI2DSprite>(rang.stars.transform, "Star" + i).gameObject, backStar = Child(rang.stars.transform, "Back" + i).gameObject });
                foreach (var list in new[] { "loseAnimationList", "winAnimationList" })
                    Get<List<GalvaroAnimationGlowSparks>>(rang, list).Add(Fill(Make<GalvaroAnimationGlowSparks>(rang.transform, list)));
            }
        }

        /// <summary>
        /// A template of the match's interface kept with the scene's prefabs, registered under its PrefabObject id
        /// as it wakes, before the match's prefabs are loaded; its follower (if any) starts off, as the views turn it on.
        /// </summary>
        static T MatchTemplate<T>(Transform prefabs, string id, params Type[] components) where T : Component
        {
            var template = Make<T>(prefabs, id);
            template.gameObject.AddComponent<PrefabObject>().id = id;
            foreach (var component in components)
                template.gameObject.AddComponent(component);
            var follow = template.GetComponent<UIFollowTarget>();
            if (follow != null)
                follow.enabled = false;
            return template;
        }

        /// <summary>
        /// A prefab of the match that PrefabsLoader loads by name from its folder, carrying its PrefabObject id.
        /// </summary>
        static GameObject GamePrefab(PrefabsLoader loader, string list, string folder, string name, params Type[] components)
        {
            var prefab = Prefab(folder + name, new[] { typeof(PrefabObject) }.Concat(components).ToArray());
            prefab.GetComponent<PrefabObject>().id = name;
            var names = Get<List<string>>(loader, list);
            names.Add(name);
            return prefab;
        }

        /// <summary>
        /// Leaves the component's references of type T unset, as the scene file has them (set at run time): their
        /// blanks go, with the blank parts made for them beside them.
        /// </summary>
        static T Unset<T>(T component, Type type) where T : Component
        {
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var placeholder = field.FieldType == type ? field.GetValue(component) as Component : null;
                if (placeholder == null)
                    continue;
                field.SetValue(component, null);
                foreach (var part in type.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.GetValue(placeholder)).OfType<Component>())
                    if (part != null && part.transform.parent == component.transform)
                        Object.DestroyImmediate(part.gameObject);
                Object.DestroyImmediate(placeholder.gameObject);
            }
            return component;
        }

        /// <summary>
        /// The sounds the audio manager holds (blank clips named as the game plays them): the sound list's names and
        /// the match's sounds named by item and footstep, whose playing source the match views go on to set; and its music.
        /// </summary>
        static void BuildMatchSounds(Transform audioManager)
        {
            var names = typeof(AudioList).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral && f.FieldType == typeof(string)).Select(f => (string) f.GetRawConstantValue())
                .Where(name => !name.Contains("{") && !name.EndsWith("_music")).ToList();
            names.Add("game_item_holywater_hit_fireloop");
            foreach (var item in new[] { "heart", "cloak", "mask", "maniac_compass" })
                names.Add("game_item_" + item + "_use");
            foreach (var walker in new[] { "mary", "jack" })
                foreach (var ground in new[] { "wood", "grass", "stone", "ground" })
                    names.Add(walker + "_foot_" + ground);
            var sounds = audioManager.gameObject.AddComponent<AudioGroup>();
            sounds.sounds = names.Distinct().Select(name => Resources.Load<AudioClip>("Sounds/" + name)).ToArray();
            // The music: the menu's and each map's battle music.
            var music = audioManager.gameObject.AddComponent<AudioGroup>();
            music.isMusic = true;
            music.sounds = EnumUtil.GetValues<Map>().Select(map => AudioList.GetBackgroundMusic((int) map)).Prepend(AudioList.BackgroundMain)
                .Select(name => Resources.Load<AudioClip>("Sounds/" + name)).ToArray();
        }

        /// <summary>
        /// A map scene, named after the map: "/Map" with the level's views (LevelController, its LevelBehaviour and
        /// camera), the spawn points and the map objects' controllers where the map's level file (exported from this
        /// scene) puts them; each object's id is the hash of its spawn point's path, as in the level file.
        /// </summary>
        static void BuildMap(string map)
        {
            // The scene holds no character yet: the controllers of players are made when the match starts.
            var level = Make<LevelController>(null, "Map");
            level.levelData = Fill(level.gameObject.AddComponent<LevelBehaviour>());
            level.cameraController = Unset(Fill(Make<CameraController>(level.transform, "Camera")), typeof(MoveController));
            level.container = Child(level.transform, "Container");
            Make<GameSceneInitializator>(level.transform, "GameSceneInitializator");
            Unset(Fill(level), typeof(MoveController));
            // The quality levels that the match screen's settings button steps through, the lowest without grass, see-through
            // shaders or the ground's own shader; of the map's blank art, one ground and one see-through renderer.
            var quality = Make<QualityController>(level.transform, "QualityController");
            quality.levels = 3;
            quality.grassVisibility = new[] { false, true, true };
            quality.transparentShaderMode = new[] { false, true, true };
            quality.groundShaderMode = new[] { false, false, true };
            quality.groundShaders = new[] { new Shader() };
            Fill(quality);
            Make<MeshRenderer>(quality.Root.transform, "Ground").sharedMaterial = new Material(quality.groundShaders[0]);
            Make<MeshRenderer>(quality.Root.transform, "Glass").sharedMaterial = new Material(quality.TransparentShader);

            using (var file = JsonDocument.Parse(Resources.Load<TextAsset>("Config/" + map).text))
            {
                var data = file.RootElement;
                var counts = new Dictionary<SpawnType, int>();
                var points = Child(level.transform, "SpawnPoints");
                foreach (var spawn in data.GetProperty("spawnPoints").EnumerateArray())
                {
                    var type = (SpawnType) spawn.GetProperty("type").GetInt32();
                    counts[type] = counts.TryGetValue(type, out var n) ? n + 1 : 1;
                    Spawn(points, type.ToString("G") + counts[type], type, spawn);
                }
                MapObjects<GeneratorController>(level.transform, data, "generators", "Generator", SpawnType.Generator);
                MapObjects<DoorController>(level.transform, data, "doors", "Door", SpawnType.Door);
                MapObjects<CageController>(level.transform, data, "cages", "Cage", SpawnType.Cage);
                MapObjects<GateController>(level.transform, data, "gates", "Gate", SpawnType.Gate);
                MapObjects<ExitController>(level.transform, data, "exits", "Exit", SpawnType.Exit);
            }
        }

        /// <summary>
        /// The map objects of one kind: "/Map/Doors/Door1" with its controller, its spawn point "SpawnPoint" and
        /// its anchor points.
        /// </summary>
        static void MapObjects<T>(Transform map, JsonElement data, string list, string name, SpawnType type) where T : MonoBehaviour
        {
            var parent = Child(map, name + "s");
            var i = 0;
            foreach (var item in data.GetProperty(list).EnumerateArray())
            {
                var spawn = item.GetProperty("spawnPoint");
                var controller = Make<T>(parent, name + ++i);
                controller.transform.position = Position(spawn);
                Set(controller, "spawnPoint", Spawn(controller.transform, "SpawnPoint", type, spawn));
                var anchors = spawn.GetProperty("anchorsRaw").EnumerateArray().Select(a => a.GetSingle()).ToList();
                for (var a = 0; a + 1 < anchors.Count; a += 2)
                    Make<AnchorPoint>(controller.transform, "Anchor" + a / 2).transform.position = new Vector3(anchors[a], 0f, -anchors[a + 1]);
                Fill(controller);
            }
        }

        static SpawnPoint Spawn(Transform parent, string name, SpawnType type, JsonElement spawn)
        {
            var point = Make<SpawnPoint>(parent, name);
            point.transform.position = Position(spawn);
            point.type = type;
            return point;
        }

        /// <summary>
        /// A spawn point's place in the scene: the level's 2D point (x, y) lies at (x, 0, -y).
        /// </summary>
        static Vector3 Position(JsonElement spawn)
        {
            var position = spawn.GetProperty("position");
            return new Vector3(position.GetProperty("x").GetSingle(), 0f, -position.GetProperty("y").GetSingle());
        }

        /// <summary>
        /// The shop screen's tabs, as its prefab held them: on the screen's object the silver and gold tabs, each
        /// laying its pack tiles (a tile prefab, an icon per product) in its frame; the premium panel prefab with
        /// its three lots; the special offer tab; and the universal pop-ups that the store's purchases open.
        /// </summary>
        static void BuildShop(Transform camera)
        {
            var shop = camera.Find(nameof(UIShop)).GetComponent<UIShop>();
            var silver = shop.GetComponent<UIShop_Silver>();
            Set(silver, "GoldParent", shop.objFrameSilver);
            Set(silver, "GoldElevemntPrefab", Prefab("Prefabs/UI/Shop/SilverElement", typeof(UIShop_SilverElement)));
            Set(silver, "ShopIcon", Sprites(3));
            var gold = shop.GetComponent<UIShop_Gold>();
            gold.GoldParent = shop.objFrameGold;
            gold.GoldElevemntPrefab = Prefab("Prefabs/UI/Shop/GoldElement", typeof(UIShop_GoldElement));
            gold.ShopIcon = Sprites(3);
            // The premium panel is a prefab, copied into its frame at Awake: no blank panel stands in the scene.
            Object.DestroyImmediate(shop.Premium_pref.gameObject);
            Object.DestroyImmediate(shop.UIShop_CurrentPremium.gameObject);
            shop.Premium_pref = Prefab("Prefabs/UI/Shop/Premium", typeof(UIShop_Premium)).GetComponent<UIShop_Premium>();
            foreach (var lot in new[] { shop.Premium_pref._btnDayPremium, shop.Premium_pref._btnWeekPremium, shop.Premium_pref._btnMonthPremium })
            {
                lot.btn = lot.gameObject.AddComponent<UIButton>();
                lot.UniversalButton = lot.gameObject.AddComponent<UIUniversalButton>();
                Set(lot.UniversalButton, "firstLabel", Make<UILabel>(lot.transform, "firstLabel"));
                Set(lot.UniversalButton, "secondLabel", Make<UILabel>(lot.transform, "secondLabel"));
                Set(lot.UniversalButton, "icon", Make<UI2DSprite>(lot.transform, "icon"));
            }
            // Its timer stands in the timer's object, which the panel hides while no premium runs.
            Get<UILabel>(shop.Premium_pref, "timer").transform.SetParent(Get<GameObject>(shop.Premium_pref, "timerGO").transform, false);
            // The premium pop-up holds the same panel prefab.
            var premiumPopup = Resources.Load<GameObject>(UniquePopups + nameof(UIPremiumPopup)).GetComponent<UIPremiumPopup>();
            Object.DestroyImmediate(Get<UIShop_Premium>(premiumPopup, "prefab").gameObject);
            Set(premiumPopup, "prefab", shop.Premium_pref);

            // The special offer tab: the daily bonus card and the paid offer cards, laid in a grid in its frame, with
            // the art of each offer group.
            var offers = shop.GetComponent<Shop_SpecialOffer>();
            Set(offers, "_prefab", Prefab("Prefabs/UI/Shop/PaidOffer", typeof(UIPaidOffer)));
            Set(offers, "_prefabDaily", Prefab("Prefabs/UI/Shop/DailyOffer", typeof(UIDailyOffer)));
            Set(offers, "_grid", Make<UIGrid>(shop.objSpecialOffer.transform, "grid").gameObject);
            var images = new List<Shop_SpecialOffer.ShopOfferData>();
            for (var group = 0; group < 3; group++)
                images.Add(new Shop_SpecialOffer.ShopOfferData { background = Sprites(1)[0], gradient = Sprites(1)[0] });
            Set(offers, "_images", images);
            // The offer's pop-up closes with its own close button, which PopupDialogBase finds by tag.
            Get<UIButton>(Resources.Load<GameObject>(UniquePopups + nameof(UISpecialOffer_Stock)).GetComponent<UISpecialOffer_Stock>(), "_btnclouse").tag = "ButtonExit";
            // The pool of the rising reward numbers: a template with its number and icon.
            var pool = Make<SimpleObjectPool>(shop.objSpecialOffer.transform, "numericAnimations");
            pool.anchor = pool.gameObject;
            pool.prefab = Child(pool.transform, "numeric").gameObject;
            Make<UILabel>(pool.prefab.transform, "NumericAnimation");
            Make<UI2DSprite>(pool.prefab.transform, "Icon");
            shop.GetComponent<UIShopNumericAnimation>().pool = pool;

            // The universal pop-ups (the store's standby screen, error and simple dialogs) as their prefabs held
            // them: a header and a description label and, but for the standby screen, the exit, positive and
            // negative buttons, which PopupDialogBase finds by tag.
            foreach (var name in new[] { "StandbyScreen", "ErrorDialog", "SimpleDialog" })
            {
                var dialog = Resources.Load<GameObject>("Prefabs/UI/Popups/Universal/" + name).transform;
                Make<UILabel>(dialog, "header").tag = "PopupDialogHeader";
                Make<UILabel>(dialog, "description").tag = "PopupDialogDescription";
                if (name == "StandbyScreen")
                    continue;
                foreach (var tag in new[] { "ButtonExit", "ButtonPositive", "ButtonNegative" })
                {
                    var button = Make<UIButton>(dialog, tag);
                    button.tag = tag;
                    Make<UILabel>(button.transform, "label");
                }
            }
        }

        /// <summary>
        /// The workshop screen's prefab: its recipe and workbench templates carry their components with their
        /// widgets (the screen copies a template for each recipe and workbench slot and fills the copy at once), and
        /// the pop-ups of the workshop and the upgrades as their prefabs held them.
        /// </summary>
        static void BuildWorkshop(Transform camera)
        {
            var workshop = camera.Find(typeof(UIWorkShop).Name).GetComponent<UIWorkShop>();
            var recipe = Fill(Get<GameObject>(workshop, "itemPref").AddComponent<UIWorkShop_Item>());
            var bench = Fill(Get<GameObject>(workshop, "workbenchPref").AddComponent<UIWorkShop_Machine>());
            // Dragging a recipe or a workbench's item moves the screen's drag sprite (which their drags put on them).
            foreach (Component template in new Component[] { recipe, bench })
                Get<Component>(template, "dragndropObj").GetComponent<UIDragObject>().target = workshop.dragObj.transform;
            Fill(workshop.gameObject.AddComponent<UIWorkshopAnimation>());
            var scene = camera.gameObject.scene;
            PopupParts<UIWorkShop_UpgradeMachine>(scene, "speedUpgrade", "weightUpgrade");
            PopupParts<UIOtherProgressResearch>(scene, "currentResearch", "nextResearch");
            // The character level pop-up's attribute cells, as many as the character screen's parameters tab has.
            var levelUp = Resources.Load<GameObject>(UniquePopups + nameof(UISpeedLevelUp)).GetComponent<UISpeedLevelUp>();
            for (var i = 0; i < 3; i++)
            {
                var cell = Make<UICharacterSelection_Parametr_InvetarCell>(levelUp.transform, "Parametr_" + i);
                cell.btn = cell.gameObject.AddComponent<GalvaroSimpleButton>();
                levelUp.paramsCells.Add(Fill(cell, scene));
            }
            // Their close buttons, which PopupDialogBase finds by tag (UISpeedSkillUp closes itself with its own).
            foreach (var popup in new[] { typeof(UIWorkShop_ItemInfo), typeof(UISpeedLevelUp), typeof(UISpeedItemUp), typeof(UISpeedMachineUp),
                typeof(UIUnlockPopup), typeof(UIWorkShop_UpgradeMachine), typeof(UIOtherProgressResearch) })
            {
                var prefab = Resources.Load<GameObject>(UniquePopups + popup.Name);
                var own = popup.GetField("btnClouse", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var close = own != null ? (UIButton) own.GetValue(prefab.GetComponent(popup)) : Make<UIButton>(prefab.transform, "btnClouse");
                close.tag = "ButtonExit";
            }
        }

        /// <summary>
        /// The parts of a pop-up prefab (components of its children) get their blank widgets, made in the scene
        /// being built and made children of each part.
        /// </summary>
        static void PopupParts<T>(Scene scene, params string[] parts) where T : Component
        {
            var dialog = Resources.Load<GameObject>(UniquePopups + typeof(T).Name).GetComponent<T>();
            foreach (var part in parts)
                Fill(Get<Component>(dialog, part), scene);
        }

        static T Get<T>(object target, string field)
        {
            return (T) target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        static GameObject Prefab(string path, params Type[] components)
        {
            Resources.RegisterPrefab(path, components);
            return Resources.Load<GameObject>(path);
        }

        static Sprite[] Sprites(int count)
        {
            var list = new List<Sprite>();
            Art(list, count);
            return list.ToArray();
        }

        /// <summary>
        /// Menu scene data: the grey shader the locked buttons take; the unique pop-ups' exit buttons (tagged
        /// "ButtonExit", which PopupDialogBase wires to close), the help's scroll bars, the settings' language button
        /// and the rate-us stars; the main menu's locked buttons with their labels and locks; the tooltips' speech
        /// bubble (its sprite, tail and text under its anchor, hidden until a bubble is shown) and progress bubble (its
        /// sprite under an anchor of its own, which the manager hides), which stand with the pop-ups.
        /// </summary>
        static void BuildMenuExtras(Transform camera, MainResourcesCollection resources)
        {
            Fill(resources.gameObject.AddComponent<ShadersCollection>());
            var scene = camera.gameObject.scene;
            var settings = Resources.Load<GameObject>(UniquePopups + "SettingsAndroid").GetComponent<UISettings>();
            Make<UIButton>(settings.transform, "btnClose").tag = "ButtonExit";
            // The debug toggles, from the log display on, are admin widgets.
            foreach (var admin in new Component[] { settings.btnLogsDisplay, settings.btnLogs, settings.btnBotsOn, settings.btnOffline,
                settings.btnShowAstralBody, settings.btnUnlockAll, settings.btnPayments, settings.btnReset, settings.btnEnableFlashlight,
                settings.btnADS, settings.btnClouseAdmBtn, settings.btnOpenPremiumPopup, settings.btnResetRateUs, settings.btnOpenRateUs })
                admin.gameObject.AddComponent<HideAdminElements>();
            Fill(settings.bntPref, scene);
            // The language list stands on its background, which opens and closes it.
            settings.grid.transform.SetParent(settings.backgound.transform, false);
            var help = Resources.Load<GameObject>(UniquePopups + "UIHelp").GetComponent<UIHelp>();
            help.closeBtn.tag = "ButtonExit";
            Fill(help.GetComponentInChildren<UIScrollView>(true), scene);
            var rateUs = Resources.Load<GameObject>(UniquePopups + "UIRateUs").GetComponent<UIRateUs>();
            rateUs.btnStars = new UIRateUsBtn[5];
            for (var i = 0; i < rateUs.btnStars.Length; i++)
                rateUs.btnStars[i] = Fill(Make<UIRateUsBtn>(rateUs.transform, "star" + (i + 1)), scene);
            // The frame-rate meter, an admin widget in the corner of the resources bar.
            var fps = Make<UILabel>(camera.Find("UIReferenceResources"), "FPSMeter");
            fps.gameObject.AddComponent<GameCore.Tests.FPSMeter>().label = fps;
            fps.gameObject.AddComponent<HideAdminElements>();
            // So is its gold cheat (/admin/addCurrency).
            camera.Find("UIReferenceResources").GetComponent<UIReferenceResources>().btnAddGold.gameObject.AddComponent<HideAdminElements>();
            // The main menu's locked buttons, each in its own frame with its own label and lock (tapped, it tells why).
            var menu = camera.Find("UIMainMenu").GetComponent<UIMainMenu>();
            foreach (var button in new[] { menu.questsButton, menu.playWithFriendsButton, menu.ratings })
            {
                var frame = Child(menu.transform, button.name);
                button.name = "Button";
                button.transform.SetParent(frame, false);
                Make<UILabel>(frame, "Label");
                Make<GalvaroSimpleButton>(frame, "Lock");
            }
            var tooltips = camera.Find("Tooltips").GetComponent<TooltipManager>();
            tooltips.anchor.name = "Tooltip";
            tooltips.anchor.SetParent(PopupParent, false);
            tooltips.bubble_sprite.transform.SetParent(tooltips.anchor, false);
            tooltips.bubble_tail.transform.SetParent(tooltips.anchor, false);
            tooltips.bubble_text.transform.SetParent(tooltips.bubble_sprite.transform, false);
            tooltips.anchor.gameObject.SetActive(false);
            var progress = Child(PopupParent, "TooltipProgress");
            tooltips.bubbleProgress_sprite.transform.SetParent(progress, false);
            progress.gameObject.SetActive(false);
        }

        /// <summary>
        /// A screen as its prefab makes it: a copy of the (blank) prefab under the camera, with the screen's
        /// component. Screens start hidden (they wake when the panel pool first shows them, once the profile is
        /// there), but for those the pool never switches.
        /// </summary>
        static void Screen(Transform camera, Type type)
        {
            HideAdmin(Fill(ScreenObject(camera, type).AddComponent(type)));
        }

        /// <summary>
        /// A screen's object: the copy of its blank prefab under the camera, named after it, hidden but for those
        /// the pool never switches.
        /// </summary>
        static GameObject ScreenObject(Transform camera, Type type)
        {
            var go = (GameObject) Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/" + type.Name), camera);
            go.name = type.Name;
            go.SetActive(Array.IndexOf(PanelPool.not_deactivate, type) >= 0);
            return go;
        }

        /// <summary>
        /// The admin widgets of a screen (named so) carry HideAdminElements, which hides them in a release build.
        /// </summary>
        static void HideAdmin(Component screen)
        {
            foreach (var field in screen.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var widget = field.GetValue(screen) as Component;
                if (widget != null && field.Name.IndexOf("admin", StringComparison.OrdinalIgnoreCase) >= 0)
                    widget.gameObject.AddComponent<HideAdminElements>();
            }
        }

        // ---- Character selection: UICharacterSelection as its prefab held it ----

        /// <summary>
        /// The character screen (hidden until the panel pool shows it): the character frame that it copies into
        /// seven, the two rating panels, and the tab switcher on the screen with its four tabs and their objects:
        /// items (the inventory cell it copies into a 4x4 grid, the four equipment anchors), parameters (the
        /// attribute cells), skills (the skill tree panel, tagged as UIWorkShop_ItemInfo finds it) and info;
        /// and the item element prefab that the cells and anchors copy.
        /// </summary>
        static void BuildCharacterSelection(Transform camera)
        {
            var go = ScreenObject(camera, typeof(UICharacterSelection));
            var screen = go.AddComponent<UICharacterSelection>();
            var t = go.transform;

            var frame = Make<UIWidget>(Child(t, "Frames"), "CharFrame");
            frame.gameObject.AddComponent<GalvaroSimpleButton>();
            Fill(frame.gameObject.AddComponent<UICharacterSelection_CharacterFrame>());
            screen.wgtFrameSelection = frame;
            screen.ratingSurvivor = Fill(Make<UICharacterSelection_Rating>(t, "RatingSurvivor"));
            screen.ratingManiac = Fill(Make<UICharacterSelection_Rating>(t, "RatingManiac"));
            screen.objPrefabItemElement = ItemElementPrefab();

            // Items tab: the cells in a grid and the anchors in a column beside it, further apart than the
            // 100 units within which a dragged item counts as dropped on them.
            var inventory = Make<UIGrid>(t, "Inventory");
            inventory.maxPerLine = 4;
            inventory.cellWidth = inventory.cellHeight = 150f;
            inventory.transform.localPosition = new Vector3(200f, 0f, 0f);
            screen.objItemFrameElement = Make<UICharacterSelection_InventoryElement>(inventory.transform, "InventoryElement").gameObject;
            var anchors = Child(t, "ItemAnchors");
            anchors.localPosition = new Vector3(-600f, 0f, 0f);
            for (var i = 0; i < 4; i++)
            {
                var anchor = Make<UICharacterSelection_ItemAnchor>(anchors, "ItemAnchor");
                anchor.transform.localPosition = new Vector3(0f, -150f * i, 0f);
                Child(anchor.transform, "LockIcon");
                Make<UILabel>(anchor.transform, "LabelLevel");
                Child(anchor.transform, "PlusIcon");
                Fill(anchor);
            }

            // Parameters tab: a cell for each attribute a role has (one each in the config), and spares.
            var parametrs = Make<UICharacterSelection_Parametrs>(t, "Parametrs");
            for (var i = 0; i < 3; i++)
            {
                var cell = Make<UICharacterSelection_Parametr_InvetarCell>(parametrs.transform, "Parametr_" + i);
                cell.btn = cell.gameObject.AddComponent<GalvaroSimpleButton>();
                parametrs.listLabelItems.Add(Fill(cell));
            }
            Fill(parametrs);

            var skills = Make<UICharacterSelection_Skills>(t, nameof(UICharacterSelection_Skills));
            skills.gameObject.tag = "CharacterSkills";
            var popup = Make<UICharacterSelection_Popup>(skills.transform, "Popup");
            popup._tweeners.Add(popup.gameObject.AddComponent<TweenScale>());
            // The skill the popup shows is a serialized field: a blank one until an icon is pressed.
            popup.skill = new CharacterSkillData(0, 0, new GameConfig.Types.Character.Types.CharacterSkill());
            skills.popup = Fill(popup);
            popup.gameObject.SetActive(false);
            var icons = Child(skills.transform, "Icons");
            for (var i = 0; i < 10; i++)
            {
                var icon = Make<UICharacterSelection_SkillsIcon>(icons, "Skill_" + (i + 1));
                icon.gameObject.AddComponent<GalvaroSimpleButton>();
                icon.gameObject.AddComponent<TweenScale>();
                skills.listSkillIcons.Add(Fill(icon));
            }
            Fill(skills);

            var info = Fill(Make<UICharacterSelection_Info>(t, "Info"));

            // The attribute names and texts the parameter cells look up (the attributes of the config).
            var attributes = GameObject.Find("ResourceCollection").GetComponent<AttributionDescription>();
            attributes.survivorAttribution.Add(new AttributionDescription.Description("SurvivorMedicine",
                "CharacterAttribute_SurvivorMedicine", "CharacterAttribute_SurvivorMedicine_description"));
            attributes.maniacAttribution.Add(new AttributionDescription.Description("ManiacStrength",
                "CharacterAttribute_ManiacStrength", "CharacterAttribute_ManiacStrength_description"));

            var switcher = go.AddComponent<UICharacterSelection_CategorySwitcher>();
            var tabs = Child(t, "Tabs");
            switcher.btnItems = Tab(tabs, "Items");
            switcher.btnParameters = Tab(tabs, "Parameters");
            switcher.btnSkills = Tab(tabs, "Skills");
            switcher.btnInfo = Tab(tabs, "Info");
            switcher.headerLabel = Make<UILabel>(t, "Header");
            switcher.headerLabel.gameObject.AddComponent<Localize>();
            switcher.listElementsItems.Add(inventory.gameObject);
            switcher.listElementsItems.Add(anchors.gameObject);
            switcher.listElementsParametrs.Add(parametrs.gameObject);
            switcher.listElementsSkills.Add(skills.gameObject);
            switcher.listElementsInfo.Add(info.gameObject);
            // The tabs' objects start hidden: the switcher shows those of the tab it opens.
            foreach (var element in new[] { inventory.gameObject, anchors.gameObject, parametrs.gameObject, skills.gameObject, info.gameObject })
                element.SetActive(false);
            Fill(switcher);
            HideAdmin(Fill(screen));
        }

        /// <summary>
        /// A tab of the switcher: its folder sprite with the two icons and the label, and the button in it.
        /// </summary>
        static GalvaroSimpleButton Tab(Transform tabs, string name)
        {
            var tab = Make<UI2DSprite>(tabs, name);
            Child(tab.transform, "EnableIco");
            Child(tab.transform, "DisableIco");
            Make<UILabel>(tab.transform, "Label").text = name;
            return Make<GalvaroSimpleButton>(tab.transform, "Button");
        }

        /// <summary>
        /// The item element prefab (kept in an inactive holder outside the UI, so only its copies wake): the
        /// icon that is pressed and dragged (dragging moves Ico_drag), its frame, progress bar, counter and
        /// background.
        /// </summary>
        static GameObject ItemElementPrefab()
        {
            var holder = new GameObject("CharacterSelectionPrefabs");
            holder.SetActive(false);
            var item = Child(holder.transform, "ItemElement");
            var ico = Make<UI2DSprite>(item, "Ico");
            var drag = Make<UI2DSprite>(item, "Ico_drag");
            ico.gameObject.AddComponent<UIDragObject>().target = drag.transform;
            ico.gameObject.AddComponent<Galvaro_SimpleDragObject>();
            ico.gameObject.AddComponent<GalvaroSimpleButton>();
            ico.gameObject.AddComponent<GalvaroLongPress>();
            ico.gameObject.AddComponent<BoxCollider>();
            Make<UI2DSprite>(item, "Frame");
            Make<UI2DSprite>(item, "ProgressBar");
            Child(item, "CounterBg");
            Make<UILabel>(item, "CounterLabel");
            Make<UI2DSprite>(item, "BG");
            return item.gameObject;
        }

        // ---- end of character selection ----

        static T Make<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>
        /// Fills a list of art that the scene file held with blank sprites.
        /// </summary>
        static void Art(List<Sprite> list, int count)
        {
            for (var i = 0; i < count; i++)
                list.Add(Resources.Load<Sprite>("Art/" + i));
        }

        /// <summary>
        /// Sets a serialized field, as the scene file does.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Gives the component's unset references blank objects, made children of its object as a prefab's
        /// widgets are.
        /// </summary>
        static T Fill<T>(T component) where T : Component
        {
            return Fill(component, component.gameObject.scene);
        }

        /// <summary>
        /// Gives the component's unset references blank objects made in the scene (the scene being built, for a
        /// part of a prefab, which is in no scene), made children of its object.
        /// </summary>
        static T Fill<T>(T component, Scene scene) where T : Component
        {
            Placeholders.Fill(component, scene);
            return component;
        }
    }
}
