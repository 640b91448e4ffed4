/*
 * Drives the workshop screen. On startup it caches each role's item list sorted by unlock level,
 * builds a 2×3 grid of workbench slots if none were assigned, and wires the close and collect-all
 * buttons. Init then switches the screen to one role: it initializes every machine, swaps
 * backgrounds and headers, and lays out that role's recipe tiles from a pool that grows on demand.
 * Tiles and slots are clones of template objects that stay active only while cloning.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using static GameCore.Common.StateMachine;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using GameCore.UI.Shop;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIWorkShop : MonoBehaviour, IUIRootNode
    {
        #region [ ПОЛЯ И СВОЙСТВА ]
        [Header("Префаб предмета", order = 1)]
        [SerializeField] private GameObject itemPref;
        [Header("Префаб верстака", order = 1)]
        [SerializeField] private GameObject workbenchPref;

        [Header("Кнопки", order = 1)]
        [SerializeField] private UIButton btnTakeToWarehouse;
        [SerializeField] private UIButton btnClouseSur;
        [SerializeField] private UIButton btnClouseMan;
        [SerializeField] private UIButton btnHelp;

        [Header("Заголовки")]
        [SerializeField] private GameObject _survHeader;
        [SerializeField] private GameObject _manHeader;

        [Header("Задний фон", order = 1)]
        [SerializeField] private GameObject backgroundSurvivor;
        [SerializeField] private GameObject backgroundManiac;
        [SerializeField] private UIScrollView _scrollView;


        [Header("Слоты верстаков", order = 1), SerializeField]
        private List<UIWorkShop_Machine> machines = new List<UIWorkShop_Machine>();
        private List<UIWorkShop_Item> Items = new List<UIWorkShop_Item>();

        [Header("Спрайты", order = 1)]
        public Sprite sprButtonSurvivor;
        public Sprite sprButtonManiac;
        public Sprite sprCrossSurvivor;
        public Sprite sprCrossManiac;

        [Header("DragObject", order = 1)]
        public GameObject dragObj;

        [Header("Контейнер для предметов", order = 1)]
        [SerializeField] private GameObject parentRecipe;

        [Header("Контейнер для верстаков", order = 1)]
        [SerializeField] private GameObject parentWorkbench;

        [Header("ССылка на попап", order = 1)]
        [SerializeField] private Vector2 offset;
        /// <summary>
        /// Column and row spacing for the workbench grid built in FillWorkbenchsList; the
        /// serialized offset field spaces the recipe tiles instead.
        /// </summary>
        private float offsetX = 254f;
        private float offsetY = 318f;
        public Role currentRole;

        /// <summary>
        /// Local position of the tile template, read in Awake. It is the origin of the tile grid
        /// and the spot hidden tiles return to.
        /// </summary>
        private Vector2 startPosItem;
        public List<ItemData> survivorItems = new List<ItemData>();
        public List<ItemData> maniacItems = new List<ItemData>();

        /// <summary>
        /// Set by Awake so Init can tell whether setup has already run.
        /// </summary>
        private bool _isAwake = false;
        private Role _role = Role.Survivor;

        public const float nearDistance = 100f;

        /// <summary>
        /// Returns whatever PanelPool holds for this type, not a field set on this object.
        /// </summary>
        public static UIWorkShop instance {
            get { return PanelPool.Get<UIWorkShop>(); }
        }
        #endregion

        #region [ СТАТИК ]
        /// <summary>
        /// Builds the message from the workshop upgrade group. An item upgrade names the localized
        /// item title; the two workbench upgrades fill the shared workbench text with the speed or
        /// weight word. Any other upgrade type leaves the message empty, and the bubble is still
        /// shown on the target.
        /// </summary>
        public static void SetSpeechText(GameObject targer)
        {

            var upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
            var upgradeType = (UpgradeType)upgrade.Type.value;
            string msg = string.Empty;
            switch (upgradeType)
            {
                case UpgradeType.ItemLevelUpgradeType:
                    ItemData item = Config.Inst.GetItemById(upgrade.Data.value);
                    string itemTitle = UII2Localize.Inst.GetLocalization(item.title);
                    var loc_item = UII2Localize.Inst.GetLocalization("workshop_BusyUpgrade_item");
                    msg = string.Format(loc_item, itemTitle);
                    break;

                case UpgradeType.WorkbenchSpeedUpgradeType:
                    var loc_speed = UII2Localize.Inst.GetLocalization("workshop_BusyUpgrade_workbench");
                    string speed = UII2Localize.Inst.GetLocalization("workshop_BusyUpgrade_speed");
                    msg = string.Format(loc_speed, speed);
                    break;

                case UpgradeType.WorkbenchWeightUpgradeType:
                    var loc_weight = UII2Localize.Inst.GetLocalization("workshop_BusyUpgrade_workbench");
                    string weight = UII2Localize.Inst.GetLocalization("workshop_BusyUpgrade_weight");
                    msg = string.Format(loc_weight, weight);
                    break;
            }

            global::TooltipManager.instance.SetSpeachText(targer, msg, 0f,
                global::TooltipManager.BubbleDir.Up_HorizontalAuto);
        }

        public static Vector3 GetRelativeLocalPosition(Transform item)
        {
            // Position of the given transform relative to the pooled workshop panel.
            return GalvaroComonTool.GetRelativeLocalPosition(item, instance.transform);
        }

        #endregion

        private void Awake()
        {
            _isAwake = true;
            survivorItems = GetItemListByRole(Role.Survivor);
            maniacItems = GetItemListByRole(Role.Maniac);



            #region Слоты верстаков

            // Slots placed in the inspector are kept; the grid is generated only when the list is
            // empty.
            if (machines.Count == 0)
            {
                FillWorkbenchsList();
            }

            #endregion

            #region Кнопки

            EventDelegate.Add(btnClouseSur.onClick, () =>
            {
                AudioManager.Play("menu_click");
                GameCore.Common.StateMachine.State = GameState.MainMenu;
            });

            EventDelegate.Add(btnClouseMan.onClick, () =>
            {
                AudioManager.Play("menu_click");
                GameCore.Common.StateMachine.State = GameState.MainMenu;
            });

            // Sums ready items over all machines and plays each machine's number animation even
            // when the sum is zero. The collect request goes out only for a positive total, and it
            // uses the role last passed to Init.
            EventDelegate.Add(btnTakeToWarehouse.onClick, () =>
            {
                int countItems = 0;
                foreach (var machine in machines)
                {
                    countItems += machine.Workbench.ItemsCount.value;
                    machine.NumericAnimation();
                }

                if (countItems > 0)
                {
                    AudioManager.Play("menu_success");
                    RestClient.Inst.CallCollectAllItems(_role);
                }
                else
                {
                    AudioManager.Play("menu_error");
                }
            });

            #endregion

            startPosItem = itemPref.transform.localPosition;


        }

        public void Init(Role role)
        {
            // Init may run before Unity has called Awake, so it runs setup itself first; otherwise
            // the item lists and button handlers would not exist yet.
            if (!_isAwake)
            {
                Awake();
            }

            const bool isManiac = true;

            _role = role;

            var isFavoriteUi = (_role == Role.Maniac);
            int count = 0;
            foreach (var machine in machines)
            {
                // Machines are numbered from 1 in list order, so the first slot receives 1 and the
                // sixth receives 6.
                machine.Init(role, ++count);
            }

            backgroundSurvivor.SetActiveSafe(!isFavoriteUi);
            backgroundManiac.SetActiveSafe(isFavoriteUi);
            currentRole = role;
            // Every pooled tile is hidden and moved back to the origin first, so when the new role
            // has fewer items than the last one, the leftover tiles stay hidden.
            Items.ForEach(DisableElement);
            SetItem(role);

            GameCore.Common.StateMachine.State = GameState.Workhouse;

            StartCoroutine(WaitScroll());

            _survHeader.SetActive(!isFavoriteUi);
            // isManiac is the constant true, so this shows the maniac header exactly when
            // isFavoriteUi is true.
            _manHeader.SetActive(isFavoriteUi == isManiac);
        }

        /// <summary>
        /// The element pool only ever grows: extra elements stay hidden. The template is switched on
        /// for cloning and turned off at the end so it never shows as an item.
        /// </summary>
        private void SetItem(Role role)
        {
            itemPref.SetActiveSafe(true);
            var isFavoriteUi = (role == Role.Maniac);
            // Sort works in place, so this also reorders the cached survivorItems or maniacItems
            // list itself.
            var list = (isFavoriteUi) ? maniacItems : survivorItems;
            list = Sort(list);
            int count = 0;
            foreach (var element in list)
            {
                // No pooled tile exists yet at this index, so one is cloned. With 8 items and 5
                // pooled tiles, tiles 5, 6 and 7 are created.
                if (Items.Count <= count)
                {
                    AddNewElement();
                }

                SetElement(count, element);
                count++;
            }
            itemPref.SetActiveSafe(false);
        }


        /// <summary>
        /// Clones the workbench template under the workbench container, names it by slot index and
        /// registers its machine component in machines.
        /// </summary>
        private GameObject AddNewWorkbench(int count)
        {
            var newObject = parentWorkbench.AddChild(workbenchPref);
            newObject.name = "Slot_" + count;
            var newMachine = newObject.GetComponent<UIWorkShop_Machine>();
            machines.Add(newMachine);
            return newObject;
        }

        private void AddNewElement()
        {

            // The name uses the pool size before the add, so the first clone is Item_0.
            GameObject newObject = parentRecipe.AddChild(itemPref);
            newObject.name = "Item_" + Items.Count;

            UIWorkShop_Item newItem = newObject.GetComponent<UIWorkShop_Item>();
            Items.Add(newItem);
        }

        private void SetElement(int listID, ItemData itemData)
        {
            Items[listID].InitItem(itemData);
            Items[listID].SetActiveSafe(true);
            SetElementPosition(listID);
        }

        /// <summary>
        /// Lays tiles out three per row. listID 4 gives column 1 and row 1, so the tile sits at
        /// startPosItem plus (offset.x, offset.y).
        /// </summary>
        private void SetElementPosition(int listID)
        {
            UIWorkShop_Item element = Items[listID];
            element.transform.localPosition =
                new Vector2((listID % 3) * offset.x, (listID / 3) * offset.y) + startPosItem;
        }

        private void DisableElement(UIWorkShop_Item element)
        {
            element.SetActiveSafe(false);
            element.transform.localPosition = startPosItem;
        }


        public void FillWorkbenchsList()
        {
            workbenchPref.SetActiveSafe(true);

            // Two rows of three slots, numbered row by row as x + 3y. For example, x = 2, y = 1
            // becomes Slot_5 at the template position plus (508, -318).
            for (int y = 0; y <= 1; y++)
                for (int x = 0; x <= 2; x++)
                {
                    GameObject workbench = AddNewWorkbench(x + 3 * y);
                    workbench.transform.localPosition = workbenchPref.transform.localPosition +
                                                        new Vector3(offsetX * x, -offsetY * y);
                }
            workbenchPref.SetActiveSafe(false);
        }

        /// <summary>
        /// Filters every configured item by role into a new list sorted by unlockLevel. An empty
        /// config gives an empty list.
        /// </summary>
        public List<ItemData> GetItemListByRole(Role role)
        {
            List<ItemData> itemsByRole = new List<ItemData>();
            var itemList = Config.Inst.Items.Values.ToList();
            foreach (var item in itemList)
            {
                
                if (role == item.role)
                {
                    itemsByRole.Add(item);
                }
            }
            itemsByRole = Sort(itemsByRole);
            return itemsByRole;
        }

        /// <summary>
        /// Runs as a coroutine from Init, so the final scrollbar assignment happens two frames
        /// after the reset instead of in the same call.
        /// </summary>
        private IEnumerator WaitScroll()
        {
            _scrollView.ResetPosition();
            _scrollView.verticalScrollBar.Start();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // к сожалению, только таким извращенным способом удалось сымитировать скролл вниз. Сорри.
            _scrollView.verticalScrollBar.Set(0f, true);
        }

        /// <summary>
        /// Sorts the given list in place by ascending unlockLevel and returns the same instance.
        /// List.Sort is not stable, so items with equal levels may come in any order.
        /// </summary>
        private List<ItemData> Sort(List<ItemData> list)
        {
            list.Sort((data1, data2) => data1.unlockLevel.CompareTo(data2.unlockLevel));
            return list;
        }
    }
}
