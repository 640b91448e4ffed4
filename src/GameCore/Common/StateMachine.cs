using System;
using System.Collections;
using Assets.Scripts.GameCore.NotificationManager;
using Assets.Scripts.GameCore.Statistics;
using Assets.Scripts.GameCore.UI.PopupManager;
using GameCore.Data;
using GameCore.Multiplayer;
using GameCore.Net.Rest;
using GameCore.UI;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using GameCore.UI.Lobby;
using GameCore.UI.MainMenu;
using GameCore.UI.Rewards;
using GameCore.UI.Shop;
using UnityEngine;
using UnityEngine.SceneManagement;
using UIMap = GameCore.UI.Map.UIMap;

namespace GameCore.Common
{
    /// <summary>
    /// The app's flow, created by the main scene: loads the screens, logs in and waits for the
    /// profile, then shows the main menu; each GameState shows its own panels. It also loads and
    /// unloads the map scene of a match, and tells of pause, resume and quit.
    /// </summary>
    public class StateMachine : MonoBehaviour
    {
        public enum GameState
        {
            MainMenu,
            Loading,
            Lobby,
            CharacterSelection,
            Shop,
            Workhouse,
            Settings,
            Ready,
            Game,
            PortalBattle
        }

        private static GameState _state = GameState.Loading;

        private static StateMachine _instance;

        /// <summary>
        /// Set when the object wakes, or found in the scene by whoever asks first.
        /// </summary>
        public static StateMachine Instance
        {
            get { return _instance ?? (_instance = FindObjectOfType<StateMachine>()); }
        }

        /// <summary>
        /// The map of the match being joined or played (a Map value).
        /// </summary>
        public static int currentMap;

        /// <summary>
        /// Set when the app was opened from an offer's notification, which opens the offer itself.
        /// </summary>
        public static bool IgnoreOfferPopup;

        /// <summary>
        /// True once the start is over: screens and pop-ups loaded, profile synced.
        /// </summary>
        public static bool GameIsLoaded { get; private set; }

        public PanelPool panel_pool;

        public event Action OnPause;
        public event Action OnUnpause;
        public event Action onQuit;

        private readonly Cell<bool> _connectedSN = new Cell<bool>();
        private string _mapScene;

        public static PanelPool PanelPool
        {
            get { return Instance.panel_pool; }
        }

        /// <summary>
        /// Whether the player is signed in to the social network (Google Play Games).
        /// </summary>
        public ICell<bool> ConnectedSN
        {
            get { return _connectedSN; }
        }

        /// <summary>
        /// Setting a state shows its panels and hides the other screens (pop-ups keep their
        /// state); Settings opens over the current screen and changes none. The shop goes back to
        /// the menu screen it was opened from.
        /// </summary>
        public static GameState State
        {
            get { return _state; }
            set
            {
                _state = value;
                StateHistory.UpdateState(value);
                if (value == GameState.Shop)
                    UIShop.lastState = StateHistory.GetLastState(GameState.MainMenu, GameState.Ready,
                        GameState.CharacterSelection, GameState.PortalBattle, GameState.Workhouse);

                var panels = Panels(value);
                if (panels != null)
                {
                    PanelPool.DoNotDeactivate(PanelPool.not_deactivate);
                    PanelPool.Activate(panels);
                }
                if (value == GameState.MainMenu || value == GameState.Ready)
                    UIMainMenu.instance.Init();
            }
        }

        private static Type[] Panels(GameState state)
        {
            switch (state)
            {
                case GameState.MainMenu:
                case GameState.Ready:
                    return new[] { typeof(UIMainMenu), typeof(UIReferenceResources) };
                case GameState.CharacterSelection:
                case GameState.PortalBattle:
                    return new[] { typeof(UICharacterSelection), typeof(UIReferenceResources) };
                case GameState.Shop:
                    return new[] { typeof(UIShop), typeof(UIReferenceResources) };
                case GameState.Workhouse:
                    return new[] { typeof(UIWorkShop), typeof(UIReferenceResources) };
                case GameState.Lobby:
                    return new[] { typeof(UILobby) };
                case GameState.Loading:
                    return new[] { typeof(UILoadingScreen) };
                case GameState.Game:
                    return new[] { typeof(UIMap) };
                default:
                    return null;
            }
        }

        /// <summary>
        /// The device's back key: closes the open pop-ups, or else does the current screen's back.
        /// </summary>
        public static void BackButtonAction()
        {
            if (PanelPool.BackActionCheckPopup())
                return;

            switch (State)
            {
                case GameState.MainMenu:
                case GameState.Ready:
                    UIMainMenu.ShowQuiteDialog();
                    break;
                case GameState.CharacterSelection:
                    UICharacterSelection.BackButtonAction();
                    break;
                case GameState.Shop:
                    UIShop.BackButtonAction();
                    break;
                case GameState.Workhouse:
                    State = GameState.MainMenu;
                    break;
                case GameState.Lobby:
                    if (UILobby.instance.BtnBack.gameObject.activeInHierarchy)
                        UILobby.instance.ButtonBack();
                    break;
                case GameState.PortalBattle:
                    UIRewards.BackButtonAction();
                    break;
            }
        }

        void Awake()
        {
            _instance = this;
            Profile.Startup();
        }

        void Start()
        {
            StartCoroutine(Load());
        }

        void OnDestroy()
        {
            if (_instance == this)
                GameIsLoaded = false;
        }

        /// <summary>
        /// The start after the main scene has woken: sprites, pop-ups and screens are loaded, the
        /// device logs in, and once the profile has come the main menu is shown (or the match the
        /// app was closed in is rejoined).
        /// </summary>
        private IEnumerator Load()
        {
            yield return SpriteLoader.LoadAllSprites(progress => UILoader.SetStage(UILoader.Stages.LoadingTextures, progress));
            yield return PopupManager.Instance.LoadPrefabsAsync(progress => UILoader.SetStage(UILoader.Stages.LoadingPopupsPrefabs, progress));
            yield return PrefabsLoader.Inst.LoadMenuPrefabs(progress => UILoader.SetStage(UILoader.Stages.LoadingPrefabs, progress * 0.5f));
            yield return PrefabsLoader.Inst.LoadGamePrefabs(progress => UILoader.SetStage(UILoader.Stages.LoadingPrefabs, 0.5f + progress * 0.5f));
            var screens = FindObjectOfType<UIRoot>().transform.Find("Camera");
            panel_pool.RegisterAll(screens.gameObject);

            UILoader.SetStage(UILoader.Stages.WaitingProfile);
            SocialPlatformsController.Init();
            SocialPlatformsController.SilentAuthenticate(OnSignedInSN, () => _connectedSN.value = false);
            RestClient.Inst.CallAuthCreate();
            while (Profile.Inst.value == null)
                yield return null;

            UpgradesController.Inst.Init();
            Statistic.SetSubscriptions();
            // The screens bind to the profile when they wake, so they wake now; the state then shows its own.
            foreach (Transform screen in screens)
            {
                if (screen.GetComponent<IUIRootNode>() != null)
                    screen.gameObject.SetActive(true);
            }
            GameIsLoaded = true;

            if (!RejoinMatch())
                State = GameState.MainMenu;
            NotificationConfiguration.Initialize();
            Preloader.FinishLoadingAnim();
        }

        /// <summary>
        /// A match the app was closed in (its room kept in PlayerPrefs) is rejoined; false when
        /// there is none or it can't be rejoined.
        /// </summary>
        private bool RejoinMatch()
        {
            PhotonMultiplayer.ReconnectMode = PhotonMultiplayer.ReconnectModes.OnStart;
            if (MultiplayerCarrier.instance.Connect(Profile.Inst.value.UserId.value, true))
                return true;
            PhotonMultiplayer.ReconnectMode = PhotonMultiplayer.ReconnectModes.None;
            return false;
        }

        /// <summary>
        /// Loads the map scene of currentMap (named after the map) behind the loading screen,
        /// prepares the level and tells the match that this player is ready.
        /// </summary>
        public void InitGame()
        {
            StartCoroutine(LoadGame());
        }

        private IEnumerator LoadGame()
        {
            UILoadingScreen.instance.Prepare(currentMap);
            State = GameState.Loading;
            _mapScene = ((Map)currentMap).ToString("G");
            yield return SceneManager.LoadSceneAsync(_mapScene, LoadSceneMode.Additive);

            LevelController.instance.PreInit();
            MultiplayerCarrier.instance.PlayerReady();
        }

        /// <summary>
        /// Unloads the map scene of the match, if one is loaded.
        /// </summary>
        public void DestroyGame()
        {
            if (_mapScene == null)
                return;
            SceneManager.UnloadSceneAsync(_mapScene);
            _mapScene = null;
        }

        /// <summary>
        /// Shows the pop-up of that type and hides the other pop-ups.
        /// </summary>
        public void ActivatePopup(Type popup)
        {
            panel_pool.SetActivePopup(popup.FullName);
        }

        /// <summary>
        /// Signs in to the social network and binds the account to it.
        /// </summary>
        public void TryConnectSN()
        {
            SocialPlatformsController.Authenticate(() =>
            {
                OnSignedInSN();
                RestClient.Inst.CallAuthSave();
            }, () => _connectedSN.value = false);
        }

        public void TryDisconnectSN()
        {
            SocialPlatformsController.SignOut();
            _connectedSN.value = false;
        }

        private void OnSignedInSN()
        {
            RestClient.Inst.googleId = Social.localUser.id;
            _connectedSN.value = true;
        }

        void OnApplicationPause(bool pause)
        {
            var handler = pause ? OnPause : OnUnpause;
            if (handler != null)
                handler();
        }

        void OnApplicationQuit()
        {
            if (onQuit != null)
                onQuit();
        }
    }
}
