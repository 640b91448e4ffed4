/*
 * Drives one recipe tile in the workshop list. InitItem binds the tile to an item and to reactive
 * profile cells, so changes in the item's level or the workshop upgrade rerun SetStateItem, which
 * picks Lock, Unlcok or Upgrade. The state setter then updates the visuals and allows dragging
 * only in Unlcok. On release of a drag, the tile looks for an unlocked workbench of the item's
 * role near the pointer and requests a build there.
 */
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.Common;

namespace GameCore.UI.Shop
{
    using System;
    using System.Collections.Generic;
    using Assets.Scripts.GameCore.UI.PopupManager;
    using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
    using UnityEngine;
    using Galvaro.Tools;
    using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;

    public class UIWorkShop_Item : MonoBehaviour
    {
        private static Transform __rootPanelTransform;

        /// <summary>
        /// Largest distance between the pointer and a workbench icon's collider centre, as a screen
        /// point, that still counts as a drop.
        /// </summary>
        private const float _distanceToPlaceItem = 125f;

        [SerializeField] private UILabel unlockLevel;
        [SerializeField] private UILabel name;
        [SerializeField] private GameObject levelItem;
        [SerializeField] private GameObject colorMask;
        [SerializeField] private GalvaroSimpleButton btnOpenInfo;
        [SerializeField] private Galvaro_SimpleDragObject dragndropObj;

        [SerializeField] private UILabel timer;
        [SerializeField] private GameObject timerObj;

        private ItemData _item;
        private IUpgrade _upgrade;
        private CurrentItemState _state;

        private GameObject dragObj;
        private UI2DSprite dragSpr;
        private UI2DSprite iconItem;

        private static Transform _rootPanelTransform => __rootPanelTransform ?? (__rootPanelTransform = UIWorkShop.instance.transform);
        /// <summary>
        /// Falls back to Survivor while no item is bound.
        /// </summary>
        private Role _role => _item == null ? Role.Survivor : _item.role;


        /// <summary>
        /// _connectionsRole holds the bindings made in each InitItem call. _connectionsItem holds
        /// only the upgrade timer binding, which SetStateItem replaces on every state change.
        /// </summary>
        private readonly ConnectionCollector _connectionsRole = new ConnectionCollector();
        private readonly ConnectionCollector _connectionsItem = new ConnectionCollector();

        public void Awake()
        {
            iconItem = dragndropObj.GetComponent<UI2DSprite>();
            dragObj = UIWorkShop.instance.dragObj;
            dragSpr = dragObj.GetComponentInChildren<UI2DSprite>();

            // An item targeted by the current workshop upgrade opens the speed-up popup; any other
            // item opens its info popup.
            EventDelegate.Add(btnOpenInfo.onClick, () =>
            {
                AudioManager.Play("menu_click");
                if (_item != null && !_upgrade.IsMatching(UpgradeType.ItemLevelUpgradeType, _item.id))
                {
                    PopupManager.Instance.InitializeDialog<UIWorkShop_ItemInfo>(PopupType.WorkshopItemInfo, PriorityOfPopupDialog.Normal, null, new WorkShopItemInfoDTO { ItemData = _item });
                }
                else if (_item != null && _upgrade.IsMatching(UpgradeType.ItemLevelUpgradeType, _item.id))
                {
                    PopupManager.Instance.InitializeDialog<UISpeedItemUp>(PopupType.Unique, PriorityOfPopupDialog.Normal);
                }
            });
        }


        float startY = 115f;

        /// <summary>
        /// Owned items (level above 0) show the level, hide the mask and shift the name 25 units
        /// right. The drag components are enabled only in Unlcok, and the timer shows only in
        /// Upgrade.
        /// </summary>
        private CurrentItemState CurrentItemState
        {
            get { return _state; }
            set
            {
                _state = value;

                var havItm = Profile.Inst.value.GetItemLevelCell(_item.id).value > 0;
                levelItem.SetActiveSafe(havItm);
                colorMask.SetActiveSafe(!havItm);

                dragndropObj.enabled = _state == CurrentItemState.Unlcok;
                dragndropObj.GetComponent<UIDragObject>().enabled = _state == CurrentItemState.Unlcok;

                name.transform.localPosition = havItm ? new Vector2(25f, startY) : new Vector2(0f, startY);

                timerObj.SetActiveSafe(_state == CurrentItemState.Upgrade);
                unlockLevel.text = Profile.Inst.value.GetItemLevelCell(_item.id) + string.Empty;
            }
        }

        public void InitItem(ItemData itemData)
        {

            // Drops bindings left from a previous item, since pooled tiles are rebound to other
            // items.
            _connectionsRole.Dispose();

            _item = itemData;
            _upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);

            // Re-evaluates the state whenever the upgrade's type or data changes, tracking whether
            // the upgrade targets this item.
            CellReactiveApi.Merge(_upgrade.Type, _upgrade.Data, (type, data) => type == (int)UpgradeType.ItemLevelUpgradeType && data == itemData.id)
                .Bind(val =>
                {
                    SetStateItem();
                })
                .AddTo(_connectionsRole);

            // Only a locked tile also follows the item's level cell, so a first level can move it
            // out of Lock.
            if (this.CurrentItemState == CurrentItemState.Lock)
            {
                Profile.Inst.value.GetItemLevelCell(_item.id).Bind(level =>
                {
                    SetStateItem();
                }).AddTo(_connectionsRole);
            }


            name.text = UII2Localize.Inst.GetLocalization(itemData.title);

            Profile.Inst.value.GetItemLevelCell(itemData.id).Bind((level) =>
            {
                unlockLevel.text = level + string.Empty;
            }).AddTo(_connectionsRole);

            iconItem.sprite2D = ResourceCollection.MainResourcesCollection.GetRecipe(itemData.id);


            if (dragndropObj != null)
            {
                EventDelegate.Add(dragndropObj.onDragStart, OnStartDrag);
                EventDelegate.Add(dragndropObj.onDragEnd, OnEndDrag);
            }
        }

        private void SetStateItem()
        {
            _connectionsItem.Dispose();
            // Level 0 means Lock. A positive level means Upgrade when the workshop upgrade targets
            // this item, and Unlcok otherwise.
            int level = Profile.Inst.value.GetItemLevelCell(_item.id).value;
            if (level > 0)
            {
                if (_upgrade.IsMatching(UpgradeType.ItemLevelUpgradeType, _item.id))
                {
                    CurrentItemState = CurrentItemState.Upgrade;

                    _upgrade.TimeLeft.Bind(seconds => timer.text = seconds.SecondsToCooldownLocalize()).AddTo(_connectionsItem);
                }
                else
                {
                    CurrentItemState = CurrentItemState.Unlcok;
                }
            }
            else
            {
                CurrentItemState = CurrentItemState.Lock;
            }

            // Tiles that cannot be dragged pass the drag to the scroll view, so the list still
            // scrolls from them.
            dragndropObj.GetComponent<UIDragScrollView>().enabled = CurrentItemState != CurrentItemState.Unlcok;
        }


        /// <summary>
        /// Shows this icon on the shared drag object at the tile's position and dims the tile to
        /// 70% while dragging.
        /// </summary>
        private void OnStartDrag()
        {
            AudioManager.Play("menu_item_drag");
            TooltipManager.instance.objPressDescription = null;
            dragSpr.sprite2D = iconItem.sprite2D;
            dragObj.transform.position = dragndropObj.transform.position;
            iconItem.alpha = 0.7f;
        }

        private void OnEndDrag()
        {
            TooltipManager.instance.objPressDescription = null;
            iconItem.alpha = 1f;
            dragSpr.sprite2D = null;
            bool isMatch = false;


            // Only unlocked workbenches of the item's role are candidates, and the first in range
            // in GetSlots order wins. For example, a screen point (400, 300, 0) and a pointer at
            // (480, 360, 0) are 100 apart, within 125, so the item goes to that workbench.
            List<UIWorkShop_Machine> allMachinesByRole = UIWorkShop_Machine.GetSlots(_role);

            for (int i = 0; i < allMachinesByRole.Count; i++)
            {
                UIWorkShop_Machine machine = allMachinesByRole[i];
                if (!machine.Workbench.Unlocked.value)
                    continue;
                BoxCollider machineBoxCollider = machine.btnIcon.GetComponent<BoxCollider>();
                Vector3 pos1 = machineBoxCollider.transform.TransformPoint(machineBoxCollider.center);
                Vector3 pos2 = UICamera.currentCamera.WorldToScreenPoint(pos1);

                var distance = Vector3.Distance(pos2, Input.mousePosition);
                if (distance <= _distanceToPlaceItem)
                {
                    isMatch = true;
                    OnItemPlacedInMachine(machine);
                    break;
                }
            }

            if (!isMatch)
            {
                OnItemDroppedNowhere();
            }
        }

        private void OnItemPlacedInMachine(UIWorkShop_Machine machine)
        {
            AudioManager.Play("menu_item_drop");
            // Sends the workbench id and item id to the server; the tile itself changes nothing
            // here.
            RestClient.Inst.CallBuildItem(machine.Workbench.Id, _item.id);
        }

        private void OnItemDroppedNowhere()
        {
            AudioManager.Play("menu_click");
        }
    }
}
