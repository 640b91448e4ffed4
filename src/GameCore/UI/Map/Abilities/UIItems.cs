/*
 * Builds one item button per slot container and later ties the buttons to the local player's item
 * slots. Init waits one second, then InitInternal binds each button to its slot and shows only as
 * many as playerData.slots allows. Hide and Show switch the bar for the cage. Hide leaves visible
 * only items marked ShownInCage that still have a count or are unlimited, through bindings in
 * _hideTails that Show and Init dispose.
 */
using GameCore.Common;
using GameCore.UI.Prefab;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UIItems : MonoBehaviour
    {
        #region fields

        public GameObject[] slots;
        /// <summary>
        /// Must have at least as many entries as slots; each button gets the key at its own index.
        /// </summary>
        public KeyCode[] keys;
        private UIItemButton[] _slots;

        private bool isAwaked;
        private ConnectionCollector _hideTails = new ConnectionCollector();
        #endregion

        #region methods

        private void Awake()
        {
            if (isAwaked)
            {
                return;
            }
            isAwaked = true;
            _hideTails.Dispose();

            _slots = new UIItemButton[slots.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                var slotContainer = slots[i];
                _slots[i] = NGUITools.AddChild(slotContainer, PrefabCollection.GetPrefab<UIItemButton>()).GetComponent<UIItemButton>();
                _slots[i].GetComponent<UIItemButton>().keyCode = keys[i];
            }
        }

        private void OnDestroy()
        {
            _hideTails.Dispose();
        }

        public void Init()
        {
            _hideTails.Dispose();
            Awake();
            // Invoked by method name after 1 second, so renaming InitInternal breaks this call.
            Invoke("InitInternal", 1f);
        }

        private void InitInternal()
        {
            var playerObject = LevelController.me;
            if (playerObject == null)
            {
                return;
            }
            var amountOfActiveSlots = LevelController.me.playerData.slots;
            for (int i = 0; i < _slots.Length; i++)
            {
                // PlayerItems.slots must hold at least as many cells as there are buttons.
                _slots[i].Init(playerObject.PlayerItems.slots[i]);
                _slots[i].SetActiveSafe(i < amountOfActiveSlots);
            }
        }

        public void ClearItem()
        {
            for (int i = 0; i < _slots.Length; i++)
            {
                _slots[i].ClearPos();
            }
        }

        public void Show()
        {
            _hideTails.Dispose();
            // Shows up to playerData.slots buttons and leaves the rest as they are.
            for (var i = 0; i < _slots.Length && i < LevelController.me.playerData.slots; i++)
            {
                _slots[i].SetActiveSafe(true);
            }
        }

        public void Hide()
        {
            for (var i = 0; i < _slots.Length; i++)
            {
                var slot = _slots[i];
                if (slot.item == null || !slot.item.ShownInCage)
                {
                    slot.SetActiveSafe(false);
                    continue;
                }

                // The condition also requires the button to be active already, so this binding can
                // hide a button when its count drops to 0 but never shows a hidden one again.
                slot.item.count.Bind(count => slot.SetActiveSafe((count > 0 || slot.item.unlimited.value) && slot.gameObject.activeSelf))
                    .AddTo(_hideTails);
            }
        }
        #endregion
    }
}
