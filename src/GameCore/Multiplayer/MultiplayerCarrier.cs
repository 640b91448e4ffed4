/*
 * Fronts a multiplayer session. At connect time it picks an offline or Photon-based IMultiplayer
 * component and then forwards lobby, room and game calls to it. It also keeps five player slots,
 * four survivor and one maniac, which are filled and freed by user id. Connect must come before
 * the forwarding calls, which use _multiplayer directly. Disconnect tears the component down, and
 * SwitchToOffline replaces a Photon session with an offline one, carrying the slotted players over
 * if the connected stream has fired.
 */
using GameCore.Data;
using GameCore.Tools;
using PluginsRoot.ZergRush;
using System;
using System.Linq;
using UnityEngine;

namespace GameCore.Multiplayer
{
    public class MultiplayerCarrier : Photon.MonoBehaviour
    {
        public static MultiplayerCarrier instance { get; private set; }

        [NonSerialized]
        public EmptyStream connectedStream = new EmptyStream();
        /// <summary>
        /// Disposed at the end of Disconnect.
        /// </summary>
        public ConnectionCollector tails = new ConnectionCollector();
        
        
        // ReSharper disable once InconsistentNaming
        [NonSerialized]
        public CellList<PlayerSlot> slots = new CellList<PlayerSlot>();
        public ICell<bool> badConnection { get { return _multiplayer.badConnection; } }
        /// <summary>
        /// Counts occupied slots, not the five slot objects.
        /// </summary>
        public int total { get { return slots.Count(slot => slot.value != null); } }

        IMultiplayer _multiplayer;
        
        /// <summary>
        /// Set when connectedStream fires and reset by Disconnect; SwitchToOffline reads it to
        /// decide whether players must be carried over.
        /// </summary>
        bool _connected;

        void Awake()
        {
            connectedStream.Listen(() => { _connected = true; });
        }

        void Start()
        {
            // Assigned in Start, so instance stays null until this component's Start has run.
            instance = this;
        }

        public bool Connect(long userId, bool reconnect = false)
        {
            // A reconnect needs a stored Photon room id; without one nothing is created and false
            // is returned.
            if (reconnect && string.IsNullOrEmpty(PhotonMultiplayer.roomId))
                return false;

            // The offline mode is read again from settings on every connect.
            Config.IsOfflineSimulation = Common.SettingsController.instance.isOffline;

            if (Config.IsOfflineSimulation)
            {
                // Reconnecting is refused in offline mode.
                if (reconnect)
                    return false;
            }
            
            if (Config.IsOfflineSimulation)
                _multiplayer = gameObject.AddComponent<OfflineMultiplayer>();
            else
                _multiplayer = gameObject.AddComponent<PhotonMultiplayer>();
            // Each successful call adds a new component, which Disconnect later destroys.
            _multiplayer.Connect(userId, reconnect);
            return true;
        }

        public void JoinLobby(string token, long userId, string username, int characterId, int rank, int level, int skillLevel)
        {
            // Five slots are added: ids 0 to 3 for survivors and id 4 for the maniac. Disconnect clears
            // them, so repeated joins without it would add more slots.
            for (int i = 0; i < 5; i++)
                slots.Add(new PlayerSlot
                {
                    id = i,
                    role = i >= 4 ? Role.Maniac : Role.Survivor
                });

            _multiplayer.JoinLobby(token, userId, username, characterId, rank, level, skillLevel);
        }

        public void LeaveLobby()
        {
            _multiplayer.LeaveLobby(false);
        }

        public void FillSlot(PlayerData player)
        {
            // A user who is already slotted is not added twice.
            PlayerSlot exist = slots.FirstMatch(slot => slot.value != null && slot.value.userId == player.userId);
            if (exist != null)
                return;

            // Takes the first empty slot of the player's role; if all are taken, the player is not
            // slotted.
            PlayerSlot free = slots.FirstMatch(slot => slot.value == null && slot.role == player.role);
            if (free == null)
                return;

            free.value = player;
        }

        public void FreeSlot(long userId)
        {
            PlayerSlot str = slots.FirstMatch(slot => slot.value != null && slot.value.userId == userId);
            if (str == null)
                return;

            // The slot object stays in the list and only its value is cleared, so ids and roles
            // are kept.
            str.value = null;
        }

        public void LeaveRoom()
        {
            _multiplayer.LeaveRoom();
        }

        public void PlayerReady()
        {
            _multiplayer.PlayerReady();
        }

        public void StartGame()
        {
            // The offline simulation needs no start call.
            if (Config.IsOfflineSimulation)
                return;

            _multiplayer.StartGame();
        }

        public void SendInput(Action<byte, Google.Protobuf.IMessage, int, bool> callback)
        {
            // Input is sent only when the local player, its relay and the level all exist;
            // otherwise the callback is not used.
            if (LevelController.me != null && LevelController.me.PlayerRelay != null && LevelController.level != null)
                LevelController.me.PlayerRelay.SendInput(callback);
        }

        public void EndGame()
        {
            _multiplayer.EndGame();
        }

        public void Disconnect()
        {
            _connected = false;
            // Slots are cleared before teardown so the next JoinLobby adds a fresh five.
            slots.Clear();

            if (_multiplayer != null)
            {
                _multiplayer.Disconnect();
                // Disconnect, dispose and destroy the component, then drop the reference so a
                // later Connect starts clean.
                _multiplayer.Dispose();
                Destroy(_multiplayer as Component);
                _multiplayer = null;
            }

            tails.Dispose();
        }

        public void SwitchToOffline()
        {
            // Captured before the component is replaced.
            bool inRoom = _connected;

            PhotonMultiplayer photonMp = _multiplayer as PhotonMultiplayer;
            photonMp.Disconnect(true);
            Destroy(_multiplayer as Component);

            Config.IsOfflineSimulation = true;
            _multiplayer = gameObject.AddComponent<OfflineMultiplayer>();

            if (!inRoom)
            {
                // Outside a room, the offline component only connects with the profile's user id.
                _multiplayer.Connect(Profile.Inst.value.UserId.value);
                return;
            }

            // Inside a room, the players in occupied slots are handed over in slot order.
            var players = slots.Where(slot => slot.value != null).Select(slot => slot.value).ToList();
            ((OfflineMultiplayer) _multiplayer).SwitchFromOnline(players);
        }
    }

    /// <summary>
    /// Cell holding the player in one slot; a null value means the slot is free.
    /// </summary>
    public class PlayerSlot : Cell<PlayerData>
    {
        // ReSharper disable once InconsistentNaming
        public int id;
        public Role role;
    }
}
