/*
 * Lobby screen that waits for players. InitScreen locks the action queue, resets all slot
 * animators and subscribes to the multiplayer connected stream. It then reserves a game slot over
 * REST and connects when that succeeds. Once connected, it joins the lobby and binds every player
 * slot. Each slot update redraws that slot's animator and the player counter. Subscriptions go
 * into _tails and are disposed on disable or destroy. ButtonBack leaves the lobby and unlocks the
 * queue.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Multiplayer;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using I2.Loc;
using UniRx;
using UnityEngine;

namespace GameCore.UI.Lobby
{
    /// <summary>
    /// Лобби: ожидание игроков
    /// </summary>
    public class UILobby : MonoBehaviour, IUIRootNode
    {
        public UILobby_CharAnimator playerManiakAnimator;
        /// <summary>
        /// Slots 0 to 3 map to these survivor animators; slot 4 maps to playerManiakAnimator.
        /// </summary>
        public UILobby_CharAnimator[] playerSurvivals = new UILobby_CharAnimator[4];

        public UILabel labelCounter;

        public UIButton BtnBack;
        public UIButton BtnStart;

        /// <summary>
        /// InitScreen calls Awake directly, so this flag keeps the click handlers from being added
        /// twice.
        /// </summary>
        private bool isAwaked;

        /// <summary>
        /// Holds the stream and slot subscriptions so they can all be disposed together.
        /// </summary>
        ConnectionCollector _tails = new ConnectionCollector();

        public static UILobby instance
        {
            get
            {
                return StateMachine.PanelPool.Get<UILobby>();
            }
        }

        void Awake()
        {
            if (isAwaked)
            {
                return;
            }
            isAwaked = true;

            EventDelegate.Add(BtnBack.onClick, ButtonBack);
            EventDelegate.Add(BtnStart.onClick, () =>
            {
                AudioManager.Play("menu_click");
                var multiplayer = MultiplayerCarrier.instance;
                multiplayer.StartGame();
            });
        }

        public void InitScreen()
        {
            Awake();
            // Paired with the Unlock in ButtonBack.
            ActionQueueController.Inst.Lock();
            BtnBack.SetActiveSafe(true);
            BtnStart.SetActiveSafe(false);
            SetNull();
            UpdateCounter(0);

            MultiplayerCarrier multiplayer = MultiplayerCarrier.instance;
            string token = RestClient.Inst.AuthToken;
            long userId = Profile.Inst.value.UserId.value;
            string username = Profile.Inst.value.UserName.value;

            ICharacter character = Profile.Inst.value.Characters.SelectedCharacter.value;
            int rank = Profile.Inst.value.Characters.Get(character.Id).Rating.value;
            int level = character.Level.value;
            int skillLevel = character.SkillLevel.value;
            // Joining the lobby and binding the slots waits until the connected stream fires,
            // after the Connect call in the reserve-slot callback below.
            multiplayer.connectedStream
                .Listen(delegate
                {
                    multiplayer.JoinLobby(token, userId, username, character.Id, rank, level, skillLevel);
                    multiplayer.slots.ForEach(delegate (PlayerSlot slot)
                    {
                        slot.Bind(delegate (PlayerData player)
                        {
                            InitCharacter(player, slot.id);
                            UpdateCounter(multiplayer.total);
                            // In release builds the start button stays hidden; other builds show
                            // it once any slot updates.
                            if (ActionManager.Instance.isReleaseVersion) return;
                            BtnStart.SetActiveSafe(true);
                        })
                        .AddTo(_tails);
                    });
                })
                .AddTo(_tails);

            // Connect runs only from the success callback, after the server has reserved the slot
            // for this character.
            RestClient.Inst.CallGameReserveSlot(
                character.Id,
                delegate
                {
                    multiplayer.Connect(userId, false);
                }
            );

            StateMachine.State = StateMachine.GameState.Lobby;
        }

        void InitCharacter(PlayerData player, int slot)
        {
            // Slot 4 is the maniac; any other id indexes playerSurvivals, so an id outside 0 to 4
            // would be out of range.
            UILobby_CharAnimator animator = slot == 4 ? playerManiakAnimator : playerSurvivals[slot];

            if (player == null)
            {
                // The leave sound plays only if the slot previously held a player.
                if (animator.playerData != null)
                {
                    AudioManager.Play("lobby_player_leave");
                }

                animator.SetNull();
                return;
            }

            animator.InitParams(player);

            AudioManager.Play("lobby_player_enter");
            AudioManager.Play("lobby_player_enter_name", 1f);
            animator.PlayFormStart();
        }

        public void ButtonBack()
        {
            AudioManager.Play("menu_click");
            BtnBack.SetActiveSafe(false);
            MultiplayerCarrier multiplayer = MultiplayerCarrier.instance;
            multiplayer.LeaveLobby();
            ActionQueueController.Inst.Unlock();
        }

        public void SetNull()
        {
            for (int i = 0; i < playerSurvivals.Length; i++)
            {
                playerSurvivals[i].SetNull();
            }
            playerManiakAnimator.SetNull();
        }

        private void UpdateCounter(int totalPlayers)
        {
            var text = UII2Localize.Inst.GetLocalization("Lobby_CountPlayer");
            var add_text = UII2Localize.Inst.GetLocalization("Lobby_CountPlayer_postfix");

            // With 3 players this gives the localized count label, ": 3 ", the postfix, and then
            // the fixed second value 5.
            labelCounter.text = string.Format(text + ": {0} " + add_text + " {1}", totalPlayers, 5);
        }

        private void OnDisable()
        {
            _tails.Dispose();
        }

        private void OnDestroy()
        {
            _tails.Dispose();
        }
    }
}
