/*
 * Drives one minimap notification slot made of an ArrowAngleDistancer and a label with an icon
 * child. Init colors and shows the big arrow and text, the Update methods refresh angle and text,
 * and DisposeNotification hides the slot, clears the icon and ends the subscriptions held in
 * localTails.
 */
namespace GameCore.UI.Map.Minimap
{
    using GameCore.Common.AudioSystem;
    using GameCore.Common.Game.Controller;
    using GameCore.Data;
    using UnityEngine;

    class NotificationController : MonoBehaviour
    {
        /// <summary>
        /// The notification this slot currently shows; UIMinimap compares against it to decide
        /// which slot to hide.
        /// </summary>
        public MinimapNotification Notification = null;
        ArrowAngleDistancer action = null;
        UILabel text = null;
        public ConnectionCollector localTails;
        UI2DSprite sprite2D;

        public NotificationController(ArrowAngleDistancer _action, UILabel _uiLabel)
        {
            action = _action;
            text = _uiLabel;
            // Requires a child named "Ico" with a UI2DSprite under the label.
            sprite2D = text.transform.Find("Ico").GetComponent<UI2DSprite>();
            localTails = new ConnectionCollector();
        }

        public void Init(Color color, string mes, Sprite sprIco)
        {
            action.sprArrowBig.color = color;
            action.sprArrowBig.gameObject.SetActiveSafe(true);
            action.sprArrowSmall.gameObject.SetActiveSafe(false);
            text.text = mes;
            text.color = color;
            sprite2D.sprite2D = sprIco;
            text.gameObject.SetActiveSafe(true);
        }

        public void SetVisibleArrow(bool isActive)
        {
            action.SetActiveSafe(isActive);
        }

        public void UpdateText(string mes)
        {
            text.text = mes;
        }

        public void UpdateAngle(float angle)
        {
            action.SetAngle(angle);
        }

        public void DisposeNotification()
        {
            action.SetActiveSafe(false);
            text.gameObject.SetActiveSafe(false);
            sprite2D.sprite2D = null;
            localTails.Dispose();
        }
    }
}
