/*
 * Shows up to two minimap notifications at a time, each with a direction arrow, distance text,
 * icon and optional sound. Init subscribes to the player's notification stream, and every arrival
 * runs ShowNotification. That coroutine waits out the delay, inserts the notification into a list
 * sorted by priority and refills both slots from the top of the list. When its time runs out it
 * hides its slot and drops it from the list. Reset ends the subscription and hides both slots.
 */
namespace GameCore.UI.Map.Minimap
{
    using GameCore.Common.AudioSystem;
    using GameCore.Common.Game.Controller;
    using static GameCore.Common.StateMachine;
    using GameCore.Data;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIMinimap : MonoBehaviour
    {
        public ArrowAngleDistancer[] actions;
        public UILabel[] texts;
        public List<Color> colors = new List<Color>();
        public List<Sprite> icons = new List<Sprite>();
        List<MinimapNotification> notifications = new List<MinimapNotification>();

        /// <summary>
        /// Looked up through the pooled UIMap panel on every access.
        /// </summary>
        public static UIMinimap instance
        {
            get
            {
                return PanelPool.Get<UIMap>().GetComponent<UIMinimap>();
            }
        }

        public static void ClearNotifications()
        {
            instance.notifications.Clear();
        }

        PlayerObject _player = null;
        NotificationController firstNotification;
        NotificationController lastNotification;
        ConnectionCollector tails = new ConnectionCollector();

        void Awake()
        {
            // Needs at least two entries in actions and texts; both slots start hidden until a
            // notification arrives.
            firstNotification = new NotificationController(actions[0], texts[0]);
            lastNotification = new NotificationController(actions[1], texts[1]);

            firstNotification.DisposeNotification();
            lastNotification.DisposeNotification();
        }
        public void Init(PlayerObject player)
        {
            player.notifications.addStream.Listen(notification =>
            {
                StartCoroutine(ShowNotification(notification));
            }).AddTo(tails);
        }


        public void Reset()
        {
            _player = null;
            tails.Dispose();
            firstNotification.DisposeNotification();
            lastNotification.DisposeNotification();
        }

        IEnumerator ShowNotification(MinimapNotification notification)
        {
            // Cached lazily because the distance and direction cells are computed relative to the
            // local player.
            if (_player == null)
            {
                _player = LevelController.instance.characterController.playerObject;
            }


            // Checks once per frame until delay is zero or below; nothing in this class lowers it.
            while (notification.delay > 0)
            {
                yield return null;
            }

            notifications.Add(notification);
            // Sorts by descending Priority, e.g. priorities 1, 3, 2 become 3, 2, 1, so the two
            // highest are shown and the rest wait in the list.
            notifications.Sort((p1, p2) =>
            {
                return p2.Priority - p1.Priority;
            });

            SetNotification(firstNotification, lastNotification);


            while (notification.time > 0)
                yield return null;

            // Only a slot still showing this notification is hidden; one pushed out by higher
            // priorities is no longer in a slot.
            if (notification == firstNotification.Notification)
                firstNotification.DisposeNotification();
            else if (notification == lastNotification.Notification)
                lastNotification.DisposeNotification();

            // The list may have been emptied by ClearNotifications while waiting.
            if (notifications.Contains(notification) == false)
                yield break;

            notifications.Remove(notification);
        }

        void SetNotification(params NotificationController[] notificationControllers)
        {
            int index = 0;
            foreach (NotificationController notificationController in notificationControllers)
            {
                // Index 0 fills the first slot and 1 the second; when the list is shorter, that
                // slot is left as it was.
                MinimapNotification notification = notifications.Count <= index ? null : notifications[index];
                if (notification != null)
                {
                    // Drops the previous notification's bindings so its direction and distance no
                    // longer drive this slot.
                    notificationController.localTails.Dispose();
                    notificationController.SetVisibleArrow(true);
                    // Indexed by the minimapEvent enum value, so colors and icons need an entry
                    // for every value used.
                    Color color = colors[(int)notification.minimapEvent];
                    Sprite sprIcone = icons[(int)notification.minimapEvent];
                    string message = UII2Localize.Inst.GetLocalization(notification.tag);
                    string distance = GetDistance(notification);
                    notificationController.Init(color, message + distance, sprIcone);
                    notificationController.Notification = notification;


                    float direction = 0f;
                    notification.GetDirectionCell(_player).Bind(dir =>
                    {
                        direction = dir;
                        // The arrow angle is 135 minus the direction; a direction of 45 gives 90,
                        // which ArrowAngleDistancer places straight above the origin.
                        notificationController.UpdateAngle(135 - direction);
                    }).AddTo(notificationController.localTails);



                    //default value
                    string sound = null;
                    float playTime = 5f;

                    switch (notification.minimapEvent)
                    {
                        case MinimapEvent.Explode:
                            sound = "game_repair_generator_explosion";
                            playTime = 4f;
                            break;

                        case MinimapEvent.PlayerIsScared:
                            sound = AudioList.GetCharacterString((int)notification.info) + "_fear";
                            playTime = 6f;
                            break;

                        case MinimapEvent.PlayerIsTorturing:
                            sound = AudioList.GetCharacterString((int)notification.info) + "_pain";
                            playTime = 6f;
                            break;
                    }

                    // Only explosions and scared or tortured players have a sound; the direction
                    // passed is whatever the binding above last wrote, or 0 if it has not fired.
                    if (sound != null)
                    {
                        MoveController mc = LevelController.instance.characterController;
                        AudioManager.PlayInPseudo3D(sound, mc.transform, direction, notification.GetDistanceCell(_player).value);
                    }

                    notification.GetDistanceCell(_player).Bind(dist =>
                    {
                        // The arrow hides within 5 units (5 hides it, 5.1 shows it), and the
                        // distance text is rebuilt on every change.
                        notificationController.SetVisibleArrow(dist > 5f);
                        notificationController.UpdateText(message + GetDistance(notification));
                    }).AddTo(notificationController.localTails);
                }
                index++;
            }
        }
        string GetDistance(MinimapNotification notification)
        {
            MinimapDistanceMode distanceMode = notification.distanceMode;
            string resultDistance = string.Empty;
            switch (distanceMode)
            {
                // Turns the minimap distance value into a localized "Map_message_" key in
                // parentheses; DistanceInUnits instead truncates, so 12.9 shows as 12 plus the
                // localized unit.
                case MinimapDistanceMode.MinimapDistance:
                    resultDistance = notification.GetMinimapDistanceCell(_player).value.ToString();
                    resultDistance = "(" + UII2Localize.Inst.GetLocalization("Map_message_" + resultDistance) + ")";
                    break;
                case MinimapDistanceMode.DistanceInUnits:
                    string Map_message_unit = UII2Localize.Inst.GetLocalization("Map_message_unit");
                    resultDistance = "(" + (int)notification.GetDistanceCell(_player).value + " " + Map_message_unit + ")";
                    break;

                // Any other mode yields an empty string, so the message appears without a
                // distance.
                default:
                    break;
            }
            return resultDistance;
        }

    }
}
