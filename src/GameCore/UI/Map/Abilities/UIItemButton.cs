/*
 * Shows one inventory slot as a button. Init binds the slot cell to Fill, which clears the
 * previous item's subscriptions and then binds the new item's count and cooldown to the int and
 * float Fill overloads. Clicking triggers the item through the level controller unless the start
 * countdown is running or the item is cooling down.
 */
using System;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using Galvaro.Tools;
using ResourceCollection;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public partial class UIItemButton : MonoBehaviour
    {
        #region fields

        /// <summary>
        /// Not serialized; set by Init.
        /// </summary>
        [NonSerialized] public Cell<BaseItem> slot;
        public BaseItem item;
        public UI2DSprite backFrame;
        public UI2DSprite back;
        public UI2DSprite icon;
        public UI2DSprite selection;
        public UI2DSprite cooldownPanel;
        public UI2DSprite cooldownBackFrame;
        public UIButton button;
        public UILabel amount;
        public UIItemResourceBar progressBar;

        /// <summary>
        /// Count and cooldown subscriptions of the shown item, disposed by Clear whenever the slot
        /// changes.
        /// </summary>
        private ConnectionCollector tails;

        public KeyCode keyCode;
        /// <summary>
        /// Guard so Init can run Awake before Unity does while the click handler is still added
        /// only once.
        /// </summary>
        private bool isAwaked;

        #endregion

        #region methods

        private void Awake()
        {
            if (isAwaked)
            {
                return;
            }
            isAwaked = true;

            EventDelegate.Add(button.onClick, OnClick);
            tails = new ConnectionCollector();
        }

        public void Init(Cell<BaseItem> slot)
        {
            Awake();
            this.slot = slot;
            slot.Bind(Fill);
        }

        /// <summary>
        /// Dims and blanks the slot visuals without touching item or its subscriptions, so a later
        /// count or cooldown change writes the text and fills again.
        /// </summary>
        public void ClearPos()
        {
            var t = backFrame.color;
            // Keeps the frame's colour and only lowers alpha to 0.35.
            backFrame.color = new Color(t.r, backFrame.color.g,backFrame.color.b,0.35f);
            back.SetActiveSafe(false);
            button.GetComponent<UI2DSprite>().sprite2D = null;
            icon.sprite2D = null;
            cooldownPanel.fillAmount = 0f;
            cooldownBackFrame.fillAmount = 0f;
            amount.text = String.Empty;
        }

        private void Clear()
        {
            // Runs before every new item is shown, so the previous item's bindings stop updating
            // this button.
            if (tails != null)
            {
                tails.Dispose();
            }
            item = null;
            back.SetActiveSafe(false);
            selection.SetActiveSafe(false);
            button.SetActiveSafe(false);
            amount.SetActiveSafe(false);
            progressBar.SetActiveSafe(false);
            backFrame.alpha = 0.35f;
        }

        private void OnClick()
        {
            if (LevelController.me.startTimer.value > 0f)
            {
                return;
            }
            // Clear hides the button while the slot is empty, so item is set when a click arrives;
            // a positive cooldown only plays a sound.
            if (item.GetCooldown.value > 0f)
            {
                AudioManager.Play("menu_item_fly");
                return;
            }
            AudioManager.Play("menu_click");
            LevelController.me.PlayerItems.TriggerItem(item);
        }

        private void Update()
        {
        }

        /// <summary>
        /// Shows the item of the slot: its icon and quality back, its count (hidden when unlimited) and
        /// its cooldown; an empty slot is cleared.
        /// </summary>
        private void Fill(BaseItem newItem)
        {
            Clear();
            if (newItem == null)
            {
                return;
            }
            item = newItem;
            backFrame.alpha = 1f;
            back.sprite2D = MainResourcesCollection.GetItem_BackGround(newItem.level, newItem.item.role);
            back.SetActiveSafe(true);
            icon.sprite2D = MainResourcesCollection.GetItem_Icon(newItem.item);
            button.SetActiveSafe(true);
            amount.SetActiveSafe(!newItem.unlimited.value);
            newItem.count.Bind(Fill).AddTo(tails);
            newItem.GetCooldown.Bind(Fill).AddTo(tails);
        }

        private void Fill(float val)
        {
            // The ready cue plays when the panel was below full before this update and is now at 0
            // or less: 0.1 then 0 plays it, but a jump from 1 straight to 0 does not.
            var b = cooldownPanel.fillAmount < 1f;
            cooldownPanel.fillAmount = val;
            cooldownBackFrame.fillAmount = cooldownPanel.fillAmount;
            if (b && cooldownPanel.GetComponent<UI2DSprite>().fillAmount <= 0f)
            {
                AudioManager.Play("menu_click");
                // Raises the pitch of the click just started to mark the item as ready.
                AudioManager.lastUsedSource.pitch = 1.25f;
                GalvaroTweensAnimator.PlayFormStart(GetComponent<TweenScale>());
            }
        }

        private void Fill(int val)
        {
            // Every count change also pulses the button's scale.
            GalvaroTweensAnimator.PlayFormStart(GetComponent<TweenScale>());
            amount.text = string.Empty + val;
        }
        #endregion
    }
}
