/*
 * Drives one equipment slot on the character selection screen. It shows the item in one inventory
 * slot of the selected character, with its count and lock state, and it accepts drops of dragged
 * items. The first anchor to wake takes the parent's first four children as positions 0 to 3,
 * initializes each one and adds it to the static anchorList. Init creates the item prefab and
 * subscribes to the selected character frame, whose character's level, slot count and slot item
 * feed UpdateState and OnItemChanged. During a drag, each anchor's Update sets a proximity flag,
 * and the static OnCancelDragItem reads that flag to choose the drop target and send the profile
 * request.
 */
using System.Collections.Generic;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.UI.Common;
using Galvaro.Tools;
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using Assets.Scripts.GameCore.UI.PopupManager;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_ItemAnchor : MonoBehaviour
    {
        public UIWidget objLight;

        /// <summary>
        /// The cached child lookups below are resolved on first access and search under itemObj, so
        /// they need Init to have created it first. PlusIcon searches itemObj's parent, which is
        /// this anchor, and LockIcon and LockLabel search this anchor directly.
        /// </summary>
        private UI2DSprite _sprIcoDrag;
        public UI2DSprite sprIcoDrag
        {
            get
            {
                return _sprIcoDrag ?? (_sprIcoDrag = itemObj.transform.Find("Ico_drag").GetComponent<UI2DSprite>());
            }
        }

        private UI2DSprite _sprIco;
        public UI2DSprite sprIco
        {
            get
            {
                return _sprIco ?? (_sprIco = itemObj.transform.Find("Ico").GetComponent<UI2DSprite>());
            }
        }

        private UI2DSprite _sprFrame;
        public UI2DSprite sprFrame
        {
            get
            {
                return _sprFrame ?? (_sprFrame = itemObj.transform.Find("Frame").GetComponent<UI2DSprite>());
            }
        }

        private UI2DSprite _sprProgress;
        public UI2DSprite sprProgress
        {
            get
            {
                return _sprProgress ?? (_sprProgress = itemObj.transform.Find("ProgressBar").GetComponent<UI2DSprite>());
            }
        }

        private Transform _counterBG;
        public Transform CounterBG
        {
            get
            {
                return _counterBG ?? (_counterBG = itemObj.transform.Find("CounterBg"));
            }
        }

        private Transform _counterLabel;
        public Transform CounterLabel
        {
            get
            {
                return _counterLabel ?? (_counterLabel = itemObj.transform.Find("CounterLabel"));
            }
        }

        private Transform _plusIcon;
        public Transform PlusIcon
        {
            get
            {
                return _plusIcon ?? (_plusIcon = itemObj.transform.parent.Find("PlusIcon"));
            }
        }

        private Transform _bg;
        public Transform BG
        {
            get
            {
                return _bg ?? (_bg = itemObj.transform.Find("BG"));
            }
        }

        private Transform _lockIcon;
        public Transform LockIcon
        {
            get
            {
                return _lockIcon ?? (_lockIcon = transform.Find("LockIcon"));
            }
        }

        private UILabel _lockLable;
        public UILabel LockLabel
        {
            get
            {
                return _lockLable ?? (_lockLable = transform.Find("LabelLevel").GetComponent<UILabel>());
            }
        }

        /// <summary>
        /// Highlight strength set by Update: 0 with no drag, 0.25 while something is being dragged
        /// elsewhere, and 1 when the dragged icon is within range.
        /// </summary>
        private float lightAlpha;

        private GameObject itemObj;

        /// <summary>
        /// Enabled means the position is below the character's slot count. Locked means it is not
        /// yet open but the character's level already meets the unlock level, so a tap opens the
        /// unlock popup. Disabled means the level is still too low.
        /// </summary>
        private enum ItemAnchorFrame
        {
            Enabled = 0,
            Locked = 1,
            Disabled = 2,
        }

        /// <summary>
        /// Shared by every anchor and filled once, in position order, by the first anchor to wake.
        /// </summary>
        public static List<UICharacterSelection_ItemAnchor> anchorList = new List<UICharacterSelection_ItemAnchor>();

        private int itemPos;

        private ItemAnchorFrame state;

        /// <summary>
        /// Rewritten each frame during a drag by IsNearDraggingItem and read by OnCancelDragItem to
        /// find the drop target.
        /// </summary>
        private bool isItemDragNear;

        public float count;

        /// <summary>
        /// Set only when a drag starts from an anchor that holds an item, and cleared in
        /// LocalCancelDrag.
        /// </summary>
        public static UICharacterSelection_ItemAnchor draggedAnchor = null;

        /// <summary>
        /// Holds the highlighted anchor; every anchor subscribes to it and shows its frame only
        /// when it is the selected one.
        /// </summary>
        static readonly Cell<UICharacterSelection_ItemAnchor> selectedElement = new Cell<UICharacterSelection_ItemAnchor>();

        /// <summary>
        /// Takes the first anchor in list order whose proximity flag is set, so when two anchors
        /// are both within range the lower position wins. A drag from the inventory list puts that
        /// item into the target slot. A drag from another anchor moves the item across instantly,
        /// passing the source slot id along.
        /// </summary>
        public static void OnCancelDragItem()
        {
            bool canPutItem = false;
            UICharacterSelection_InventoryElement.SelectElement(null);
            foreach (UICharacterSelection_ItemAnchor anchor in anchorList)
            {
                if (anchor.isItemDragNear)
                {
                    anchor._plusIcon.SetActiveSafe(false);
                    canPutItem = true;
                    AudioManager.Play("menu_item_drop");

                    IItemSlot targetSlot = anchor.Slot;

                    if (UICharacterSelection_InventoryElement.draggingElement != null)
                    {
                        UICharacterSelection_InventoryElement source = UICharacterSelection_InventoryElement.draggingElement;
                        source.ReturnDragSpr();
                        Profile.Inst.value.RequestSetItem(targetSlot.Character.Id, targetSlot.Id, source.ItemId);
                    }
                    else
                    {
                        UICharacterSelection_ItemAnchor source = draggedAnchor;
                        // Dropping onto the anchor the drag came from leaves its plus icon alone;
                        // any other source has its plus icon hidden.
                        if (source != anchor)
                        {
                            source.PlusIcon.SetActiveSafe(false);
                        }

                        Profile.Inst.value.RequestSetItemInstant(targetSlot.Character.Id, targetSlot.Id, draggedAnchor.itemId, source.Slot.Id);
                    }

                    break;
                }
            }
            // With no target in range and an anchor as the source, the source slot is cleared by
            // setting item id 0. This happens only if the inventory for the item's role reports an
            // empty slot. That slot is only checked and is not passed on.
            if (!canPutItem)
            {
                AudioManager.Play("menu_item_fly");
                if (draggedAnchor != null)
                {
                    ItemData config = draggedAnchor.Item.Config;
                    IInventory inventory = config.role == Role.Survivor ? Profile.Inst.value.InventorySurvivor : Profile.Inst.value.InventoryManiac;
                    IItemSlot firstEmptySlot = inventory.GetFirstEmptySlot();
                    if (firstEmptySlot != null)
                    {
                        UICharacterSelection_ItemAnchor source = draggedAnchor;
                        Profile.Inst.value.RequestSetItem(source.Slot.Character.Id, source.Slot.Id, 0);
                    }
                }

                selectedElement.value = null;
            }
        }

        /// <summary>
        /// Selecting an anchor clears the inventory list's selection, so only one of the two lists
        /// shows a selection at a time.
        /// </summary>
        public static void SelectElement(UICharacterSelection_ItemAnchor element)
        {
            selectedElement.value = element;

            if (element != null)
            {
                UICharacterSelection_InventoryElement.SelectElement(null);
            }
        }

        /// <summary>
        /// Assigned in OnCharacterChanged and stays null until a character has been bound.
        /// </summary>
        public IItemSlot Slot { get; private set; }

        public IItem Item
        {
            get
            {
                return Slot == null ? null : Slot.Object.value;
            }
        }

        /// <summary>
        /// Returns -1 when there is no slot or the slot is empty. Most checks in this class use
        /// itemId &gt;= 0 to mean the slot holds an item.
        /// </summary>
        public int itemId
        {
            get
            {
                return Item == null ? -1 : Item.Id;
            }
        }

        public int posNum
        {
            get
            {
                return itemPos;
            }
        }

        /// <summary>
        /// Only the first anchor whose Awake runs while anchorList is empty sets up the group.
        /// Anchors that wake later return without doing anything.
        /// </summary>
        public void Awake()
        {
            if (isAwaked)
            {
                return;
            }
            isAwaked = true;
            if (anchorList.Count == 0)
            {
                AddElement(0);
                AddElement(1);
                AddElement(2);
                AddElement(3);

                Init();
            }
        }

        private bool isAwaked;

        bool _wasInited;
        /// <summary>
        /// When the waking anchor is among the first four children, it reaches Init twice: once
        /// through AddElement and once directly from Awake. The flag turns the second call into a
        /// no-op.
        /// </summary>
        void Init()
        {
            if (_wasInited) return;

            _wasInited = true;

            objLight.alpha = 0;

            // The prefab is added as a child of this anchor and must exist before the lazy lookups
            // below run.
            itemObj = NGUITools.AddChild(gameObject, UICharacterSelection.instance.objPrefabItemElement);
            itemObj.transform.localPosition = Vector3.zero;

            sprIco.sprite2D = null;
            sprIcoDrag.sprite2D = null;
            sprIcoDrag.SetActiveSafe(false);
            // Points the drag component at the icon itself, so a drag moves the icon away from its
            // resting place and ReturnSprIco later snaps it back.
            sprIco.GetComponent<UIDragObject>().target = sprIco.transform;

            sprFrame.SetActiveSafe(false);
            CounterBG.SetActiveSafe(false);
            CounterLabel.SetActiveSafe(false);
            // UpdateState has not run yet at this point, so state still holds its default of
            // Enabled.
            PlusIcon.SetActiveSafe(state == ItemAnchorFrame.Enabled);
            BG.SetActiveSafe(false);
            LockLabel.SetActiveSafe(false);
            LockIcon.SetActiveSafe(false);

            // Drags that start on an empty slot are ignored; otherwise this anchor becomes the
            // drag source and its counter is hidden while the drag lasts.
            EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragStart, delegate
            {
                if(itemId < 0) return;

                AudioManager.Play("menu_item_drag");

                draggedAnchor = this;

                CounterLabel.SetActiveSafe(false);
            });

            EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragEnd, LocalCancelDrag);

            EventDelegate.Add(sprIco.GetComponent<GalvaroSimpleButton>().onPress, OnPressItem);

            EventDelegate.Add(sprIco.GetComponent<GalvaroSimpleButton>().onClick, OnClickItem);

            gameObject.name = "ItemAnchor_" + itemPos;

            UICharacterSelection.characterSelected.Bind(OnSelectedCharFrameChanged).AddTo(_connections);
            selectedElement.Bind(OnSelectedSlotChanged).AddTo(_connections);
        }

        readonly ConnectionCollector _connections = new ConnectionCollector();

        ConnectionCollector _frameCharacterConnections = new ConnectionCollector();

        public void ReturnSprIco()
        {
            sprIco.transform.localPosition = sprIcoDrag.transform.localPosition;
        }

        /// <summary>
        /// Drops the previous frame's subscription before binding to the new frame's character, so
        /// only the current frame drives this slot.
        /// </summary>
        void OnSelectedCharFrameChanged(UICharacterSelection_CharacterFrame frame)
        {
            _frameCharacterConnections.Dispose();

            frame.Character.Bind(OnCharacterChanged).AddTo(_frameCharacterConnections);
        }

        ConnectionCollector _characterConnections = new ConnectionCollector();

        /// <summary>
        /// A null character only removes the old subscriptions and leaves Slot pointing at the
        /// previous slot. Level changes and slot-count changes both rerun UpdateState. The anchor
        /// is shown or hidden according to whether the character is unlocked.
        /// </summary>
        void OnCharacterChanged(ICharacter character)
        {
            _characterConnections.Dispose();

            if (character == null) return;

            character.Unlocked.Bind(val => { gameObject.SetActiveSafe(val); }).AddTo(_characterConnections);

            character.Level.Bind(level => { UpdateState(character); }).AddTo(_characterConnections);

            character.Slots.Map(val => itemPos < val).Bind(val => { UpdateState(character); }).AddTo(_characterConnections);

            // The inventory index is one above the position: position 0 reads slot 1 and position
            // 3 reads slot 4.
            Slot = character.Inventory.Get(itemPos + 1);

            Slot.Object.Bind(OnItemChanged).AddTo(_characterConnections);
        }

        ConnectionCollector _itemConnections = new ConnectionCollector();

        /// <summary>
        /// Returns early unless the state is Enabled. UpdateState calls this with null before it
        /// switches the state away from Enabled, so the clearing branch still runs at that point.
        /// </summary>
        void OnItemChanged(IItem item)
        {
            _itemConnections.Dispose();

            if (state != ItemAnchorFrame.Enabled) return;

            if (item == null)
            {
                sprIco.sprite2D = null;

                BG.SetActiveSafe(false);
                sprProgress.gameObject.SetActive(false);
                sprIco.alpha = 1;

                PlusIcon.SetActiveSafe(true);
                CounterLabel.SetActiveSafe(false);
            }
            else
            {
                PlusIcon.SetActiveSafe(false);
                _sprFrame.SetActiveSafe(false);

                sprIco.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(item.Config, false);

                sprIco.GetComponent<Galvaro_SimpleDragObject>().enabled = true;
                sprIco.GetComponent<UIDragObject>().enabled = true;

                // Counts of zero or below dim the icon and counter, for example to 0.3 for a count
                // of 0 and 1 for a count of 2.
                float alpha = item.Count.value <= 0 ? 0.3f : 1;

                sprIco.alpha = alpha;
                UILabel counterLabel = CounterLabel.GetComponent<UILabel>();
                counterLabel.alpha = alpha;

                BG.SetActiveSafe(false);
                sprProgress.gameObject.SetActive(false);

                // Unlimited items hide the counter.
                item.Unlimited.Bind(unlimited => { CounterLabel.SetActiveSafe(!unlimited); }).AddTo(_itemConnections);

                counterLabel.color = UICharacterSelection.instance.ItemCounterColor;

                // Keeps the dimming and counter text in step with later count changes.
                item.Count.Bind(count =>
                    {
                        float itemAlpha = count <= 0 ? 0.3f : 1;
                        sprIco.alpha = itemAlpha;
                        UILabel counter = CounterLabel.GetComponent<UILabel>();
                        counter.alpha = itemAlpha;
                        counter.text = count.ToString();
                    }).AddTo(_itemConnections);
            }

            // Receives -1 when the slot is empty.
            sprIco.GetComponent<GalvaroLongPress>().itemId = itemId;
        }

        /// <summary>
        /// Only Enabled anchors change their frame in response to selection.
        /// </summary>
        void OnSelectedSlotChanged(UICharacterSelection_ItemAnchor slot)
        {
            if (state != ItemAnchorFrame.Enabled)
                return;

            sprFrame.SetActiveSafe(slot == this);
        }

        /// <summary>
        /// The forwarded cancel runs before draggedAnchor is cleared, so it still sees this anchor
        /// as the drag source. The counter comes back only if the slot holds an item.
        /// </summary>
        void LocalCancelDrag()
        {
            if (itemId >= 0) UICharacterSelection_InventoryElement.OnCancelDragItem();

            draggedAnchor = null;
            ReturnSprIco();

            if (itemId >= 0)
            {
                CounterLabel.SetActiveSafe(true);
            }
        }

        /// <summary>
        /// The argument is both the child index and the position. It is set before Init so the
        /// object name and slot index use it.
        /// </summary>
        void AddElement(int count)
        {
            UICharacterSelection_ItemAnchor anchor = gameObject.transform.parent.GetChild(count).GetComponent<UICharacterSelection_ItemAnchor>();
            anchor.itemPos = count;
            anchor.Init();
            anchorList.Add(anchor);
        }

        /// <summary>
        /// The description appears only if the press is still held after 0.2 seconds. A click
        /// (OnClickItem) or an active drag (Update) calls CancelInvoke and stops it.
        /// </summary>
        void OnPressItem()
        {
            Invoke("InitItemDescription", 0.2f);
        }

        void InitItemDescription()
        {
            // This test requires an id strictly above zero. The tooltip is placed 50 units right
            // and 75 up from the anchor.
            if (itemId > 0 && state == ItemAnchorFrame.Enabled)
            {
                int currentItemID = itemId;
                TooltipManager.instance.objPressDescription = itemObj;
                TooltipManager.instance.ShowItemDescription(currentItemID, itemObj.transform.parent.position + Vector3.right * 50 + Vector3.up * 75, false);
            }
        }

        /// <summary>
        /// A click always cancels a pending press tooltip. A Locked slot opens the unlock popup for
        /// the selected character, an empty Enabled slot shows a hint bubble, and a Disabled slot
        /// shows the level it needs.
        /// </summary>
        void OnClickItem()
        {
            CancelInvoke();
            TooltipManager.instance.objPressDescription = null;

            if (state == ItemAnchorFrame.Locked)
            {
                AudioManager.Play("menu_click");

                var popupManager = PopupManager.Instance;
                var dto = new UnlockPopupDTO();
                dto.CharId = UICharacterSelection.characterSelected.value.charId;
                popupManager.InitializeDialog<UIUnlockPopup>(PopupType.Unique, PriorityOfPopupDialog.Normal, null, dto);
            }
            else if (itemId < 0 && state == ItemAnchorFrame.Enabled)
            {
                AudioManager.Play("menu_blocked");
                string speachText = UII2Localize.Inst.GetLocalization("CharacterSelection_ItemAnchor_isEmpty");
                TooltipManager.instance.SetSpeachText(gameObject, speachText, 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65, false);
            }

            if (state == ItemAnchorFrame.Disabled)
            {
                // Prices use the same index shift as the inventory, so position 2 reads
                // SlotPrices[3].
                SlotPrice slotPrice = Config.Inst.SlotPrices[itemPos + 1];
                AudioManager.Play("menu_blocked");
                string speachText = UII2Localize.Inst.GetLocalization("CharactreSelection_Slot_Tooltip_LevelRequired");
                speachText = string.Format(speachText, slotPrice.unlockLevel);
                TooltipManager.instance.SetSpeachText(gameObject, speachText, 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65, false);
            }
        }

        /// <summary>
        /// Runs on every anchor each frame. While anything is being dragged, it cancels pending
        /// press tooltips and refreshes the proximity flag that the drop logic reads.
        /// </summary>
        void Update()
        {
            if (UICharacterSelection_InventoryElement.draggingElement == null && draggedAnchor == null)
            {
                lightAlpha = 0;
                return;
            }

            CancelInvoke();
            TooltipManager.instance.objPressDescription = null;

            if (IsNearDraggingItem())
            {
                lightAlpha = 1;
                PlusIcon.SetActiveSafe(state == ItemAnchorFrame.Enabled);
                return;
            }

            lightAlpha = 0.25f;
        }

        private void OnDestroy()
        {
            _connections.Dispose();
            _frameCharacterConnections.Dispose();
            _characterConnections.Dispose();
            _itemConnections.Dispose();
        }

        /// <summary>
        /// A drag from the inventory list is checked before a drag from an anchor. The inventory
        /// element is measured by its drag sprite, while an anchor is measured by its icon, which
        /// is what its drag component moves.
        /// </summary>
        bool IsNearDraggingItem()
        {
            if (UICharacterSelection_InventoryElement.draggingElement != null)
            {
                isItemDragNear = IsNear(UICharacterSelection_InventoryElement.draggingElement.sprIcoDrag.transform);
            }
            else if (draggedAnchor != null)
            {
                isItemDragNear = IsNear(draggedAnchor.sprIco.transform);
            }
            else
            {
                isItemDragNear = false;
            }

            return isItemDragNear;
        }

        bool IsNear(Transform item)
        {
            // Near means within 100 units, with both positions taken relative to the selection
            // screen; an offset of (60, 80) is exactly 100 and still counts.
            return Vector3.Distance(UICharacterSelection.GetRelativeLocalPosition(transform), UICharacterSelection.GetRelativeLocalPosition(item)) <= 100;
        }

        /// <summary>
        /// With a slot count of 2, positions 0 and 1 are Enabled. For positions 2 and 3, the slot's
        /// unlock level is compared with the character's level to choose Locked, which shows the
        /// lock icon, or Disabled, which shows the required level as text.
        /// </summary>
        void UpdateState(ICharacter character)
        {
            if (itemPos < character.Slots.value)
            {
                state = ItemAnchorFrame.Enabled;

                LockLabel.SetActiveSafe(false);
                LockIcon.SetActiveSafe(false);
                PlusIcon.SetActiveSafe(itemId < 0);
            }
            else
            {
                OnItemChanged(null);

                SlotPrice slotPrice = Config.Inst.SlotPrices[itemPos + 1];

                bool canUnlock = slotPrice.unlockLevel <= character.Level.value;
                state = canUnlock ? ItemAnchorFrame.Locked : ItemAnchorFrame.Disabled;

                LockIcon.SetActiveSafe(canUnlock);

                PlusIcon.SetActiveSafe(false);

                LockLabel.SetActiveSafe(!canUnlock);
                LockLabel.text = string.Empty + slotPrice.unlockLevel;
            }
        }
    }
}
