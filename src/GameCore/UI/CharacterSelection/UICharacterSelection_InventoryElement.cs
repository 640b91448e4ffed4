/*
 * Shows one inventory cell on the character selection screen, holding the item from a slot of the
 * current role's inventory, and handles dragging, dropping, selection and long-press descriptions.
 * InitByNum builds the item visual from a prefab, registers the element in a static list and wires
 * the drag, click and press handlers; the CurrentRole binding then picks the slot from the
 * survivor or maniac inventory. Three pieces of static state are shared by all elements: the list
 * used for drop hit-tests, the element being dragged, and the selected-element cell each element
 * binds to show its frame.
 */
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Data;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_InventoryElement : MonoBehaviour
    {
        public const float distanceToReplaceItem = 75f;

        /// <summary>
        /// Set when a drag starts and cleared on drag end only after OnCancelDragItem has read it,
        /// so the drop test can still see the source element.
        /// </summary>
        public static UICharacterSelection_InventoryElement draggingElement;

        private int cellIndex;

        private GameObject objItem;

        private UI2DSprite _sprIco;

        private Vector3 _dragLocPos;

        private UI2DSprite _sprIcoDrag;

        private UI2DSprite _sprFrame;

        private UI2DSprite _sprProgress;

        private Transform _frame;

        private Transform _counterBG;

        private Transform _counterLabel;

        private Transform _bg;

        /// <summary>
        /// Filled by InitByNum. OnCancelDragItem hit-tests every element in it when a drag ends.
        /// </summary>
        private static List<UICharacterSelection_InventoryElement> listOfElements = new List<UICharacterSelection_InventoryElement>();

        /// <summary>
        /// A single selection shared by all elements. Each element binds to it and shows its frame
        /// only when it is the selected one.
        /// </summary>
        private static readonly Cell<UICharacterSelection_InventoryElement> selectedElement = new Cell<UICharacterSelection_InventoryElement>();

        private bool isInited;

        private ConnectionCollector _connections = new ConnectionCollector();

        private ConnectionCollector _itemConnections = new ConnectionCollector();

        public IItemSlot Slot { get; private set; }

        public ItemData ItemConfig { get; private set; }

        public IItem Item
        {
            get
            {
                IItemSlot slot = Slot;
                if (slot == null)
                {
                    return null;
                }
                return slot.Object.value;
            }
        }

        public int ItemId
        {
            get
            {
                IItem item = Item;
                if (item == null)
                {
                    return -1;
                }
                return item.Id;
            }
        }

        public UI2DSprite sprIco
        {
            get
            {
                // These lookups are cached lazily and read objItem, so they are valid only after
                // InitByNum has created it.
                return _sprIco ?? (_sprIco = objItem.transform.Find("Ico").GetComponent<UI2DSprite>());
            }
        }

        public UI2DSprite sprIcoDrag
        {
            get
            {
                return _sprIcoDrag ?? (_sprIcoDrag = objItem.transform.Find("Ico_drag").GetComponent<UI2DSprite>());
            }
        }

        public UI2DSprite sprFrame
        {
            get
            {
                return _sprFrame ?? (_sprFrame = objItem.transform.Find("Frame").GetComponent<UI2DSprite>());
            }
        }

        public UI2DSprite sprProgress
        {
            get
            {
                return _sprProgress ?? (_sprProgress = objItem.transform.Find("ProgressBar").GetComponent<UI2DSprite>());
            }
        }

        public Transform frame
        {
            get
            {
                return _frame ?? (_frame = objItem.transform.Find("Frame"));
            }
        }

        public Transform CounterBG
        {
            get
            {
                return _counterBG ?? (_counterBG = objItem.transform.Find("CounterBg"));
            }
        }

        public Transform CounterLabel
        {
            get
            {
                return _counterLabel ?? (_counterLabel = objItem.transform.Find("CounterLabel"));
            }
        }

        public Transform BG
        {
            get
            {
                return _bg ?? (_bg = objItem.transform.Find("BG"));
            }
        }

        public int getPosNum
        {
            get
            {
                return cellIndex;
            }
        }

        public void InitByNum(int numValue)
        {
            // Later calls do nothing, so the first cell number and the handlers are kept.
            if (isInited)
            {
                return;
            }
            isInited = true;
            cellIndex = numValue;
            base.gameObject.name = "InventoryElement_" + cellIndex;
            objItem = NGUITools.AddChild(base.gameObject, UICharacterSelection.instance.objPrefabItemElement);
            if (!listOfElements.Contains(this))
            {
                listOfElements.Add(this);
            }
            EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragStart, delegate
            {
                AudioManager.Play("menu_item_drag", 0f, true);
                // The counter label's depth is raised by depthChange here and lowered by the same
                // amount on drag end, which keeps the two steps balanced.
                CounterLabel.GetComponent<UIWidget>().depth += sprIco.GetComponent<Galvaro_SimpleDragObject>().depthChange;
                // Saved so that ReturnDragSpr can put the drag icon back in place.
                _dragLocPos = sprIcoDrag.transform.localPosition;
                TooltipManager.instance.objPressDescription = null;
                selectedElement.value = null;
                // Cancels any OpenItemDescription still pending from the press, so no description
                // opens in the middle of a drag.
                CancelInvoke();
                draggingElement = this;
            });
            EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragEnd, delegate
            {
                TooltipManager.instance.objPressDescription = null;
                OnCancelDragItem();
                draggingElement = null;
                CounterLabel.GetComponent<UIWidget>().depth -= sprIco.GetComponent<Galvaro_SimpleDragObject>().depthChange;
            });
            EventDelegate.Add(sprIco.GetComponent<GalvaroSimpleButton>().onClick, delegate
            {
                TooltipManager.instance.objPressDescription = null;
                // A press schedules the description for 0.2 s later. A click that arrives sooner
                // cancels it, so only holding for 0.2 s shows the description.
                CancelInvoke();
                AudioManager.Play("menu_click", 0f, true);
            });
            EventDelegate.Add(sprIco.GetComponent<GalvaroSimpleButton>().onPress, delegate
            {
                if (selectedElement.value != this)
                {
                    SelectElement(this);
                }
                Invoke("OpenItemDescription", 0.2f);
            });
            // Binding the role assigns Slot and the item bindings through OnRoleChanged.
            UICharacterSelection.CurrentRole.Bind(OnRoleChanged);
        }

        public static void OnCancelDragItem()
        {
            bool dropped = false;
            foreach (UICharacterSelection_InventoryElement element in listOfElements)
            {
                if (draggingElement != null)
                {
                    // Skips the dragged element itself and any element that is not near it. The
                    // first near element that remains becomes the drop target.
                    if (!(element != draggingElement) || !UICharacterSelection.ChecknearDistance(element.sprIcoDrag.transform, draggingElement.sprIcoDrag.transform))
                    {
                        continue;
                    }
                    dropped = true;
                    // A copy is captured so the callback still selects the source after
                    // draggingElement is cleared.
                    UICharacterSelection_InventoryElement from = draggingElement;
                    // Moves the item from the source slot to the target slot within the current
                    // role's inventory. The callback then selects the source element.
                    Profile.Inst.value.RequestMoveItem(UICharacterSelection.CurrentRole.value, from.Slot, element.Slot, delegate
                    {
                        SelectElement(from);
                    });
                    AudioManager.Play("menu_item_drop", 0f, true);
                    break;
                }
                // This check is reached only when no inventory element is being dragged, since
                // that branch always continues or breaks. It handles an item anchor dropped near
                // this cell by calling RequestSetItem for the anchor's character and slot with 0.
                if (UICharacterSelection_ItemAnchor.draggedAnchor != null && UICharacterSelection.ChecknearDistance(element.transform, UICharacterSelection_ItemAnchor.draggedAnchor.sprIco.transform))
                {
                    dropped = true;
                    UICharacterSelection_ItemAnchor draggedAnchor = UICharacterSelection_ItemAnchor.draggedAnchor;
                    Profile.Inst.value.RequestSetItem(draggedAnchor.Slot.Character.Id, draggedAnchor.Slot.Id, 0);
                    AudioManager.Play("menu_item_drop", 0f, true);
                    break;
                }
            }
            // When no target is hit, control passes to the anchor class's own cancel logic.
            if (!dropped)
            {
                UICharacterSelection_ItemAnchor.OnCancelDragItem();
            }
        }

        public void ReturnDragSpr()
        {
            sprIcoDrag.transform.localPosition = _dragLocPos;
        }

        public static void SelectElement(UICharacterSelection_InventoryElement element)
        {
            selectedElement.value = element;
            // Selecting an element clears the anchor selection, so only one selection exists
            // across both kinds. Passing null leaves the anchors untouched.
            if (element != null)
            {
                UICharacterSelection_ItemAnchor.SelectElement(null);
            }
        }

        private void OpenItemDescription()
        {
            if (objItem != null)
            {
                UI2DSprite bgSprite = BG.GetComponent<UI2DSprite>();
                // The tooltip is placed left by the background width plus 550 and up by 1.8 times
                // its height from the parent position. For example, a 100x100 background gives 650
                // left and 180 up.
                Vector3 leftOffset = Vector3.left * bgSprite.width + Vector3.left * 550f;
                TooltipManager.instance.objPressDescription = objItem;
                TooltipManager.instance.ShowItemDescription(ItemId, objItem.transform.parent.transform.localPosition + (float)bgSprite.height * Vector3.up * 1.8f + leftOffset);
            }
        }

        private void OnRoleChanged(Role role)
        {
            // Drops the previous slot and selection bindings before rebinding, so a role switch
            // leaves a single pair of bindings.
            _connections.Dispose();
            // Any role other than Survivor reads the maniac inventory.
            IInventory inventory = ((role != Role.Survivor) ? Profile.Inst.value.InventoryManiac : Profile.Inst.value.InventorySurvivor);
            // Inventory slots are numbered from 1, so cell 0 maps to slot 1.
            Slot = inventory.Get(cellIndex + 1);
            Slot.Object.Bind(OnItemChanged).AddTo(_connections);
            selectedElement.Bind(OnSelectedChanged).AddTo(_connections);
        }

        private void OnItemChanged(IItem item)
        {
            _itemConnections.Dispose();
            int itemCount = ((item != null) ? item.Count.value : 0);
            // The item visual is shown only when there is an item with a count above 0.
            ReactiveUI.SetActiveSafe(objItem, item != null && itemCount > 0);
            ReactiveUI.SetActiveSafe(CounterBG, false);
            ReactiveUI.SetActiveSafe(CounterLabel, itemCount >= 1);
            // The drag icon is synced before the null return, so an emptied cell keeps its drag
            // icon matched to the last icon shown.
            sprIcoDrag.sprite2D = sprIco.sprite2D;
            if (item == null)
            {
                return;
            }
            sprIco.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(Item.Config);
            sprIcoDrag.sprite2D = sprIco.sprite2D;
            ReactiveUI.SetActiveSafe(BG, false);
            item.Count.Bind(delegate (int count)
            {
                // Unlimited items show no count number.
                CounterLabel.GetComponent<UILabel>().text = ((!item.Unlimited.value) ? count.ToString() : string.Empty);
            }).AddTo(_itemConnections);
            sprIco.GetComponent<GalvaroLongPress>().itemId = ItemId;
        }

        private void OnSelectedChanged(UICharacterSelection_InventoryElement element)
        {
            ReactiveUI.SetActiveSafe(frame, this == element);
        }

        private void OnDestroy()
        {
            _connections.Dispose();
            _itemConnections.Dispose();
        }
    }
}
