using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore;
using GameCore.Data;
using ProfileModel = GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using GameCore.UI.Shop;
using ModestTree;
using Galvaro.Tools;
using System.Collections.Generic;
using UnityEngine;
using ZergRush.ReactiveCore;

namespace GameCore.UI.Shop
{
    /// <summary>
    /// Drives one workbench slot in the workshop UI. Init picks a profile workbench by role and id,
    /// and reactive bindings switch the slot between its locked, free, busy and upgrade visuals and
    /// keep its icon, count, timer and level current. Clicks on the slot open popups or send a
    /// collect request. Drag and drop is shared by all slots: the slot being dragged sets the
    /// static draggingElement, each slot's Update adds itself to draggingSlots while it is near the
    /// drag object, and on release the source slot chooses to return, move or remove the item from
    /// that list. Awake caches the shared drag object from UIWorkShop.instance.
    /// </summary>
    public class UIWorkShop_Machine : MonoBehaviour
    {
        #region Variables

        #region Управление блокировкой

        [Header("Замок", order = 1)]
        [SerializeField]
        private GameObject locked;

        [SerializeField]
        private GameObject free;

        [SerializeField]
        private GameObject item;

        [SerializeField]
        private GameObject upgrade;

        [SerializeField]
        private GameObject timer;

        #endregion Управление блокировкой

        #region Объект верстака

        [Header("Предмет", order = 1)]
        [SerializeField]
        private UI2DSprite icon;

        [SerializeField]
        private UILabel time;

        [SerializeField]
        private UILabel count;

        [SerializeField]
        private UILabel levelMachine;

        #endregion Объект верстака

        #region Кнопки 

        [Header("Кнопка", order = 1)]
        [SerializeField]
        private UIButton machineUpgrade;

        public GalvaroSimpleButton btnIcon;

        #endregion Кнопки 

        #region Перетаскиваемый объект

        [Header("Перетаскиваемый объект")]
        [SerializeField]
        private Galvaro_SimpleDragObject dragndropObj;

        [SerializeField]
        private Transform slot;

        #endregion Перетаскиваемый объект

        private GameObject dragObj;

        private UI2DSprite dragSpr;

        /// <summary>
        /// Used only to place the "free slot" tooltip, at 125 - 60 = 65 units up; drop proximity
        /// uses the separate 100-unit limit in IsNear.
        /// </summary>
        private const float _distanceToPlaceItem = 125f;

        private static Transform __rootPanelTransform;

        #endregion Variables

        /// <summary>
        /// Looks up UIWorkShop.instance's transform once and caches it in the static field on first
        /// access.
        /// </summary>
        private static Transform _rootPanelTransform
        {
            get
            {
                return __rootPanelTransform ?? (__rootPanelTransform = UIWorkShop.instance.transform);
            }
        }

        /// <summary>
        /// Non-null only between OnStartDrag and OnEndDrag; every slot's Update tracks the drag
        /// object while it is set.
        /// </summary>
        public static GameObject draggingElement;
        /// <summary>
        /// Holds one list per role, indexed by (sbyte)role, so the role's numeric value must be 0
        /// or 1.
        /// </summary>
        static List<UIWorkShop_Machine>[] _slots
            = {
                new List<UIWorkShop_Machine>(6),
                new List<UIWorkShop_Machine>(6),

            };

        /// <summary>
        /// Shared by all slots and cleared at the start of each drag; it holds the unlocked slots
        /// currently near the dragged item, in the order they were entered.
        /// </summary>
        public static List<UIWorkShop_Machine> draggingSlots = new List<UIWorkShop_Machine>();

        /// <summary>
        /// Holds the subscriptions made in Init. _itemConnections holds only the item count and
        /// timer bindings, which AddItemToMachine rebuilds whenever the item changes.
        /// </summary>
        private ConnectionCollector _connections = new ConnectionCollector();

        private ConnectionCollector _itemConnections = new ConnectionCollector();

        private bool isManiac;

        private bool isUpgrade;

        private IUpgrade _upgrade;

        private IWorkbench _workbench;

        public IWorkbench Workbench
        {
            get
            {
                return _workbench;
            }
        }

        private Role _role;

        private static void RegisterSlot(UIWorkShop_Machine slot, Role role)
        {
            var list = _slots[(sbyte)role];
            // Ignoring duplicates keeps a slot listed once even when Init is called again.
            if (list.Contains(slot))
                return;
            list.Add(slot);
        }

        private static void UnregisterSlot(UIWorkShop_Machine slot, Role role)
        {
            var list = _slots[(sbyte)role];
            list.Remove(slot);
        }

        public static List<UIWorkShop_Machine> GetSlots(Role role)
        {
            return _slots[(sbyte)role];
        }

        private void Awake()
        {
            EventDelegate.Add(machineUpgrade.onClick, () =>
            {
                GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
                PopupManager.Instance.InitializeDialog<UIWorkShop_UpgradeMachine>(
                    PopupType.WorkShopUpgradeMachine,
                    PriorityOfPopupDialog.Normal,
                    dto: new WorkShopUpgradeMachineDTO() { PlayerRole = this._role, Workbench = this._workbench });
            });

            // Feedback only: in the Free state the icon button is hidden, so the tooltip is shown
            // from this button instead.
            EventDelegate.Add(free.GetComponent<GalvaroSimpleButton>().onClick, () =>
            {
                if (Workbench.CurrentState.value == ProfileModel.WorkbenchState.Free)
                {
                    GameCore.Common.AudioSystem.AudioManager.Play("menu_blocked");
                    var free = UII2Localize.Inst.GetLocalization("workshop_machine_freeSlot");
                    TooltipManager.instance.SetSpeachText(gameObject, free, 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * (_distanceToPlaceItem - 60), false);
                }
            });

            EventDelegate.Add(btnIcon.onClick, () =>
            {
                // In the Busy state with a count of 0 the item is still in production, so a click
                // offers the speed-up popup; with a count above 0 the click collects the items
                // through the REST call instead.
                if (Workbench.CurrentState.value == ProfileModel.WorkbenchState.Busy)
                    if (Workbench.ItemsCount.value == 0)
                    {
                        GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
                        PopupManager.Instance.InitializeDialog<UISpeedItemUp>(
                            PopupType.Unique,
                            PriorityOfPopupDialog.Normal,
                            dto: new SpeedItemUpDTO() { Workbench = this.Workbench });
                    }
                    else
                    {
                        GameCore.Common.AudioSystem.AudioManager.Play("menu_success");
                        Debug.Log("Должно работать");
                        RestClient.Inst.CallCollectItem(Workbench.Id);
                        NumericAnimation();
                    }
                else if (Workbench.CurrentState.value == ProfileModel.WorkbenchState.Locked)
                {
                    PopupManager.Instance.InitializeDialog<UIUnlockPopup>(
                        PopupType.Unique,
                        PriorityOfPopupDialog.Normal, dto: new UnlockPopupDTO() { PlayerRole = this._role });
                }
                else if (Workbench.CurrentState.value == ProfileModel.WorkbenchState.Upgrade)
                    PopupManager.Instance.InitializeDialog<UISpeedMachineUp>(PopupType.Unique, PriorityOfPopupDialog.Normal);
                // Only the Busy branches play their own sound, so the generic click plays for
                // every other state.
                if (Workbench.CurrentState.value != ProfileModel.WorkbenchState.Busy)
                    GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
            });

            dragObj = UIWorkShop.instance.dragObj;
            dragSpr = dragObj.GetComponentInChildren<UI2DSprite>();
        }

        public void Init(Role role, int id)
        {
            // Reactive subscriptions from a previous Init are dropped before binding again.
            _connections.Dispose();
            var isManiac = (role == Role.Maniac);
            _role = role;
            var profile = Profile.Inst.value;
            var workbenches = (_role == Role.Survivor ? profile.SurvivorWorkbenches : profile.ManiacWorkbenches);
            // Maniac workbench ids are offset by 100; for example, a maniac slot with id 3 binds
            // workbench 103, and a survivor slot with id 3 binds workbench 3.
            _workbench = workbenches.Get(((isManiac) ? 100 : 0) + id);

            _workbench.CurrentState.Bind(
                val =>
                    {
                        locked.SetActiveFast(val == ProfileModel.WorkbenchState.Locked);
                        // Dragging is allowed only in the Free and Busy states.
                        dragndropObj.GetComponent<Galvaro_SimpleDragObject>().enabled = val != ProfileModel.WorkbenchState.Locked && val != ProfileModel.WorkbenchState.Upgrade;
                        free.SetActiveFast(val == ProfileModel.WorkbenchState.Free);
                        item.SetActiveFast(val == ProfileModel.WorkbenchState.Busy);
                        btnIcon.SetActiveSafe(val != ProfileModel.WorkbenchState.Free);
                        upgrade.SetActiveFast(val == ProfileModel.WorkbenchState.Upgrade);
                        // IsProducingItem also sets the timer's visibility, so whichever of the
                        // two bindings fires last decides it.
                        timer.SetActiveSafe(val == ProfileModel.WorkbenchState.Upgrade || val == ProfileModel.WorkbenchState.Busy);
                        if (val == ProfileModel.WorkbenchState.Upgrade)
                        {
                            _upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
                            // The upgrade countdown subscription goes into _connections, so it is
                            // released on the next Init together with the other bindings.
                            if (!_upgrade.IsMatching(UpgradeType.WorkbenchSpeedUpgradeType, _workbench.Id) || !_upgrade.IsMatching(UpgradeType.WorkbenchWeightUpgradeType, _workbench.Id))
                                _upgrade.TimeLeft.Bind(seconds => time.text = StringTools.SecondsToCooldownLocalize(seconds)).AddTo(_connections);
                        }
                    }).AddTo(_connections);

            // Added to _connections, so this binding is released on the next Init.
            _workbench.ItemId.Bind(AddItemToMachine).AddTo(_connections);

            _workbench.IsProducingItem.Bind(
                val =>
                {
                    timer.SetActiveSafe(val || (_workbench.CurrentState.value == ProfileModel.WorkbenchState.Upgrade));
                }).AddTo(_connections);

            var instance = UIWorkShop.instance;

            machineUpgrade.normalSprite2D = !isManiac ? instance.sprButtonSurvivor : instance.sprButtonManiac;
            free.transform.Find("Cross").GetComponent<UI2DSprite>().sprite2D = !isManiac ? instance.sprCrossSurvivor : instance.sprCrossManiac;

            RegisterSlot(this, role);

            // Each Init call adds these drag handlers through EventDelegate.Add.
            if (dragndropObj != null)
            {
                EventDelegate.Add(dragndropObj.onDragStart, OnStartDrag);
                EventDelegate.Add(dragndropObj.onDragEnd, OnEndDrag);
            }

            _workbench.CurrentLevel.Bind(val =>
            {
                levelMachine.text = string.Format(UII2Localize.Inst.GetLocalization("UIBlockResearch_upgradeLevel"), val);
            }).AddTo(_connections);
        }

        #region Анимации числа на иконке

        /// <summary>
        /// Exits without animating when the slot has no item (id ≤ 0) or its count is ≤ 0;
        /// otherwise it passes the count label, the item's config entry and the count as it is at
        /// call time.
        /// </summary>
        public void NumericAnimation()
        {
            if (_workbench.ItemId.value <= 0) return;
            var value = Config.Inst.Items[_workbench.ItemId.value];
            var oldValue = _workbench.ItemsCount.value;
            if (oldValue <= 0) return;
            UIWorkshopAnimation.inst.Init(count.transform, value, oldValue);
        }

        #endregion Анимации числа на иконке

        /// <summary>
        /// An id of 0 means the slot is empty: the earlier item bindings are dropped and nothing
        /// new is bound. The icon keeps its last sprite, and OnItemRemoved hides it.
        /// </summary>
        public void AddItemToMachine(int itemID)
        {
            _itemConnections.Dispose();
            if (itemID == 0) return;
            var itemData = Config.Inst.GetItemById(itemID);
            _workbench.ItemsCount.Bind(counts =>
            {
                count.text = counts + string.Empty;
                // A count of 0 shows the recipe sprite at 256×256; any higher count shows the item
                // icon at 196×196.
                if (counts == 0)
                {
                    icon.sprite2D = ResourceCollection.MainResourcesCollection.GetRecipe(itemData.id);
                    icon.width = 256;
                    icon.height = 256;
                }
                else
                {
                    icon.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(itemData);
                    icon.width = 196;
                    icon.height = 196;
                }
                icon.SetActiveSafe(true);
            }).AddTo(_itemConnections);
            _workbench.TimeLeft.Bind(seconds => time.text = StringTools.SecondsToCooldownLocalize(seconds)).AddTo(_itemConnections);
        }

        /// <summary>
        /// The real icon is hidden with a clear color instead of being deactivated, while the
        /// shared drag object shows a copy of its sprite at the same position.
        /// </summary>
        void OnStartDrag()
        {
            GameCore.Common.AudioSystem.AudioManager.Play("menu_item_drag");
            dragObj.transform.position = icon.transform.position;
            dragSpr.sprite2D = icon.sprite2D;
            icon.color = Color.clear;
            draggingElement = dragObj;
            draggingSlots.Clear();
        }

        void OnEndDrag()
        {
            icon.color = Color.white;
            dragSpr.sprite2D = null;
            TooltipManager.instance.objPressDescription = null;
            // No nearby unlocked slot at release counts as a removal. If the source slot is in the
            // list, the item was returned; otherwise it moves to the first slot in the list.
            if (draggingSlots.Count > 0)
                if (draggingSlots.Contains(this))
                    OnItemReturned();
                else
                    OnItemMoved();
            else
                OnItemRemoved();
            // Cleared last, so the Update calls on all slots stop tracking only after the decision
            // above is made.
            draggingElement = null;
        }

        void OnItemReturned()
        {
            GameCore.Common.AudioSystem.AudioManager.Play("menu_item_drop");
        }

        void OnItemMoved()
        {
            GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
            // Sends the move from this workbench to the target's workbench, then runs the count
            // animation on both slots.
            RestClient.Inst.CallWorkbenchMoveItem(Workbench.Id, draggingSlots[0].Workbench.Id);
            NumericAnimation();
            draggingSlots[0].NumericAnimation();
        }

        void OnItemRemoved()
        {
            GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
            // Requests item 0, the same value AddItemToMachine treats as an empty slot, and hides
            // the icon right away.
            RestClient.Inst.CallBuildItem(Workbench.Id, 0);
            icon.SetActiveSafe(false);
            NumericAnimation();
        }

        /// <summary>
        /// Runs on every slot each frame during a drag: a slot joins draggingSlots when it is near
        /// and unlocked, and leaves the list when the item moves away.
        /// </summary>
        void Update()
        {
            if (draggingElement == null)
                return;
            if (IsNear((draggingElement).transform))
            {
                if (Workbench.Unlocked.value && !draggingSlots.Contains(this))
                    draggingSlots.Add(this);
            }
            else if (draggingSlots.Contains(this))
                draggingSlots.Remove(this);
        }

        bool IsNear(Transform item)
        {
            // Both positions are converted with UIWorkShop.GetRelativeLocalPosition so they share
            // one space; the limit is 100 units.
            return (Vector3.Distance(UIWorkShop.GetRelativeLocalPosition(transform), UIWorkShop.GetRelativeLocalPosition(item)) <= 100f);
        }
    }
}
