using System;
using UnityEngine;
using I2.Loc;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Common;
using GameCore.UI;
using Galvaro.Tools;
using System.Collections;

/// <summary>
/// Singleton owning three popups: the speech bubble under anchor, the item description and the
/// progress bubble. A tap release closes them.
/// </summary>
public class TooltipManager : MonoBehaviour {

    // направление "пузыря" слева, справа, вверх, вниз с левым или правым хвостом и т.д.
    public enum BubbleDir
    {
        UpRight,
        UpLeft,
        DownRight,
        DownLeft,
        Up,
        Down,
        Right,
        Left,
        Up_HorizontalAuto,
        Down_HorizontalAuto
    }


    public enum ItemDescriptionDirection
    {
        LeftRight, Top
    }

    // статнадартное время в пузыре 
    public const float standardTime = 2f;

    // локальная переменная для хранения направления
    private BubbleDir mDir;

    // признак того, что в строке есть тэги ВВ кодов
    private bool with_BBcode = false;

    // Управление пузырем разговора
    public UI2DSprite bubble_sprite;
    public UILabel bubble_text;
    public UI2DSprite bubble_tail;
    public Transform anchor;
    public Sprite WhiteSpriteBubble;
    public Sprite WhiteSpriteTail;
    public Sprite GreySpriteBubble;
    public Sprite GreySpriteTail;
    public Font arial;
    public Font practicum;

    const int _fps_before_close = 1;
    int fps_before_close = 1;

    // Привязка подсказки к объекту
    private Coroutine speach_routine;
    private UIWidget target_widget;
    private GameObject target_object;
    private int currentItemId = -1;
    /// <summary>
    /// Set in Awake. Static members and isActive need an instance to exist.
    /// </summary>
    public static TooltipManager instance;

	//Признак того, что открывали этот пузырь, а не закрывали
	bool isClick = false;

    // признак того что пузырь открыт
    bool isInit = false;
    
    /// <summary>
    /// The release check is skipped for two LateUpdates after opening, so the release of the tap
    /// that opened a popup does not close it at once.
    /// </summary>
    int skippedFrames = 0;
    const int skipFramesAfterInit = 2;

    public static bool isActive
    {
        get
        {
            return instance.anchor.gameObject.activeSelf;
        }
    }
    void Awake()
    {
        instance = this;
    }


    public UIWidget itemDescriptionWidget;
    public Transform itemDescriptionAnchor
    {
        get
        {
            return itemDescriptionWidget.transform.parent;
        }
    }
    public UIWidget wgtLinear;
    public UILabel labelItemName;
    public UILabel labelItemDescription;
    bool _isClick = false;
    bool isFirstClick = true;

    public ItemDescriptionDirection itemDescriptionWay = ItemDescriptionDirection.Top;

    /// <summary>
    /// The description's visibility is refreshed every frame, before the skip check.
    /// </summary>
    void LateUpdate()
    {
        UpdateitemDescription();

        if (skippedFrames < skipFramesAfterInit)
        {
            skippedFrames++;
            return;
        }

        // Any touch ending this frame counts as a release, just like the mouse button.
        bool speed_hack = false;
        for (int i = 0, c = Input.touchCount; i < c; ++i)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Ended)
            {
                speed_hack = true;
                break;
            }
        }

        // In non-click mode the first release closes the popup. In click mode the first release
        // after showing is swallowed and the second one closes it.
        if (!_isClick)
        {
            if (isInit == true)
            {

                if (Input.GetMouseButtonUp(0) || speed_hack)
                {
                    isInit = false;
                    objPressDescription = null;
                    // Invoked by name, so renaming CloseBubble breaks this without a compile
                    // error. A CancelInvoke in between drops the close.
                    instance.Invoke("CloseBubble", 0.1f);
                }
            }
        }
        else
        {
            if (isInit == true && Input.GetMouseButtonUp(0) && isFirstClick)
            {
                isFirstClick = false;
            }
            else if (isInit == true && Input.GetMouseButtonUp(0) && !isFirstClick)
            {
                isInit = false;
                objPressDescription = null;
                instance.Invoke("CloseBubble", 0.1f);
            }
        }
    }
    #region Speech
    [NonSerialized]
    public GameObject objPressDescription = null;
    /// <summary>
    /// Does nothing when there is no instance. Otherwise forwards with zero offset.
    /// </summary>
    public void SetSpeachText(UnityEngine.Object target, string text, float time, BubbleDir dir)
    {
        if (instance == null)
        {
            return;
        }

        instance.SetSpeachText(target, text, time, dir, Vector3.zero);
    }
    public void SetSpeachText(UnityEngine.Object target, string text, float time = 0f, BubbleDir bubbleDir = BubbleDir.Up_HorizontalAuto, Vector3 offset = default(Vector3), bool isRating = false)
    {
        // Only one popup is shown at a time. Closing the description also cancels a pending
        // delayed CloseBubble, so it cannot hide this new bubble.
        CloseBubble();
        ClouseItemDescription();
        if (target == null)
        {
            return;
        }
        if (target is GameObject)
        {
            target_object = target as GameObject;
            target_widget = null;
        }
        else if (target is UIWidget)
        {
            target_widget = target as UIWidget;
            target_object = target_widget.gameObject;
        }
        else
        {
            Debug.Log("********* Bubble нацелен на непонятный объект *********");
            return;
        }

        // The marker is stripped before the text is measured so it takes no space.
        with_BBcode = false;
        if (text.Contains("[bb]"))
        {
            text = text.Replace("[bb]", string.Empty);
            with_BBcode = true;
        }


        mDir = bubbleDir;
        bubble_sprite.sprite2D = !isRating ? GreySpriteBubble : WhiteSpriteBubble;
        bubble_tail.sprite2D = !isRating ? GreySpriteTail : WhiteSpriteTail;

        // The size is zeroed, then the label resizes freely to fit the text. The bubble then gets
        // a 30 margin on each side: a 200x40 text gives a 260x100 bubble.
        bubble_sprite.height = 0;

        bubble_sprite.width = 0;
		bubble_sprite.transform.localScale = Vector3.one;
        bubble_sprite.transform.localPosition = Vector3.zero;

        text = text.Replace("[br]", "\n");
        bubble_text.overflowMethod = UILabel.Overflow.ResizeFreely;
        bubble_text.text = text;
        bubble_text.trueTypeFont = !isRating ? practicum : arial;
        bubble_text.fontSize = !isRating ? 32 : 42;

        bubble_sprite.height = bubble_text.height + 60;
        bubble_sprite.width = bubble_text.width + 60;

        if (speach_routine != null)
        {
            StopCoroutine(speach_routine);
        }

        // Order matters. Position from the target first, then add the caller's offset, then clamp
        // to the screen edges, and only then show and apply anchors.
        SetBubblePosition();

        anchor.localPosition += offset;

        FixBubbleHorizontalPosition();

        instance.anchor.gameObject.SetActiveSafe(true);

        bubble_sprite.rightAnchor.absolute = bubble_sprite.topAnchor.absolute = 20;
        bubble_sprite.leftAnchor.absolute = bubble_sprite.bottomAnchor.absolute = -20;
        bubble_sprite.UpdateAnchors();

        isInit = true;
        skippedFrames = 0;
    }

    /// <summary>
    /// Hides the speech and progress bubbles but not the item description.
    /// </summary>
    public void CloseBubble()
    {
        isInit = false;
        skippedFrames = 0;
		instance.bubbleProgressAnchor.gameObject.SetActiveSafe(false);
        instance.anchor.gameObject.SetActiveSafe(false);
    }
    #endregion

    /// <summary>
    /// horzOffset keeps the tail 60 in from the bubble edge. vertOffset clears half the bubble,
    /// half the target widget and the 20 tail. With a 260x100 bubble and an 80-high target that
    /// gives 70 and 110. Both are in the target's local space, so its scale applies.
    /// </summary>
    private void SetBubblePosition()
    {
        int bound = 60;
        int tail_height = 20;
        int target_height = (target_widget != null) ? target_widget.height : 0;
        float horzOffset = bubble_sprite.width / 2 - bound;
        float vertOffset = bubble_sprite.height / 2 + target_height / 2 + tail_height;

        // Only the four corner directions and the two Auto ones move the anchor. Other values
        // leave it where it was.
        switch (mDir)
        {
            case BubbleDir.UpRight:
                anchor.position = target_object.transform.TransformPoint(new Vector3(horzOffset, vertOffset));

                bubble_tail.flip = UIBasicSprite.Flip.Nothing;

                bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
                    new Vector3(-horzOffset + 8, -bubble_sprite.height / 2 + 3);
                break;
            case BubbleDir.UpLeft:
                anchor.position = target_object.transform.TransformPoint(new Vector3(-horzOffset, vertOffset));
                bubble_tail.flip = UIBasicSprite.Flip.Horizontally;

                bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
                    new Vector3(horzOffset - 11, -bubble_sprite.height / 2 + 3);
                break;
            case BubbleDir.DownRight:
                anchor.position = target_object.transform.TransformPoint(new Vector3(horzOffset, -vertOffset));
                bubble_tail.flip = UIBasicSprite.Flip.Vertically;

                bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
                    new Vector3(-horzOffset + 8, bubble_sprite.height / 2 + 1);
                break;
            case BubbleDir.DownLeft:
                anchor.position = target_object.transform.TransformPoint(new Vector3(-horzOffset, -vertOffset));
                bubble_tail.flip = UIBasicSprite.Flip.Both;

                bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
                    new Vector3(horzOffset - 11, bubble_sprite.height / 2 + 1);
                break;

            // A target at or left of world x 0 gets UpRight, otherwise UpLeft. mDir is
            // overwritten, so the recursion runs once.
            case BubbleDir.Up_HorizontalAuto:
                Vector3 TargetPos = target_object.transform.position;

                if (TargetPos.x <= 0)
                {
                    mDir = BubbleDir.UpRight;
                }
                else
                {
                    mDir = BubbleDir.UpLeft;
                }

                SetBubblePosition();

                break;

            case BubbleDir.Down_HorizontalAuto:
                if (target_object.transform.position.x <= 0)
                {
                    mDir = BubbleDir.DownRight;
                }
                else
                {
                    mDir = BubbleDir.DownLeft;
                }

                SetBubblePosition();

                break;
        }
    }

    /// <summary>
    /// Keeps the bubble between world x -0.55 and 0.55 by shifting the sprite inside the anchor.
    /// The right edge is checked last, so a bubble wider than that range ends up flush right.
    /// </summary>
    private void FixBubbleHorizontalPosition()
    {
        float left = -0.55f;
        float right = 0.55f;
        Vector3 localPosition;
        
        Vector3 corner1 = anchor.TransformPoint(
            new Vector3(
                bubble_sprite.transform.localPosition.x - bubble_sprite.width / 2,
                base.transform.localPosition.y,
                0)
        );

        if (corner1.x < left)
        {
            localPosition = anchor.InverseTransformPoint(left, anchor.position.y, anchor.position.z);
            bubble_sprite.transform.localPosition = new Vector3(
                localPosition.x + bubble_sprite.width / 2,
                localPosition.y,
                localPosition.z
                );
        }

        Vector3 corner2 = anchor.TransformPoint(
            new Vector3(
                bubble_sprite.transform.localPosition.x + bubble_sprite.width / 2,
                base.transform.localPosition.y,
                0
            )
        );

        if (corner2.x > right)
        {
            localPosition = anchor.InverseTransformPoint(right, anchor.position.y, anchor.position.z);
            bubble_sprite.transform.localPosition = new Vector3(
                localPosition.x - bubble_sprite.width / 2,
                localPosition.y,
                localPosition.z
                );
        }
    }

    private IEnumerator ProcessSpeachText(float duration)
    {
        yield return new WaitForSeconds(duration);

        CloseBubble();
    }

    /// <summary>
    /// Text is rebuilt only when itemId changes. A repeat call for the same item with another
    /// itemLevel keeps the earlier text.
    /// </summary>
    public void ShowItemDescription(int itemId, Vector3 positionOfFinger, bool isClick = false, int itemLevel = 0)
    {
        CloseBubble();

        _isClick = isClick;

        itemDescriptionAnchor.gameObject.SetActiveSafe(true);
        if (currentItemId != itemId)
        {
            ItemData itemData = Profile.Inst.value.Config.Items[itemId];

            currentItemId = itemId;
            labelItemName.text = UII2Localize.Inst.GetLocalization(itemData.title);

            //Ставим стиль лэйбла в привычное для описания вещей состоние
            {
                // Restores the long-text layout because the short-text branch below changes pivot,
                // overflow and height.
                labelItemDescription.pivot = UIWidget.Pivot.Top;
                labelItemDescription.overflowMethod = UILabel.Overflow.ResizeHeight;
            }

            if (itemLevel != 0)
            {
                labelItemDescription.text = GetItemDescription(itemData, itemLevel: itemLevel);
            }
            else
            {
                labelItemDescription.text = GetItemDescription(itemData);
            }
            
            labelItemDescription.transform.localPosition = Vector3.down * 35f;

            
            labelItemDescription.UpdateNGUIText();
            //Если вышло меньше 100(высоту окна подсказки), выключаем костыли
            //и сбрасываем положение на дефолтное
            if (labelItemDescription.height < 100)
            {
                labelItemDescription.overflowMethod = UILabel.Overflow.ShrinkContent;
                labelItemDescription.pivot = UIWidget.Pivot.Center;
                labelItemDescription.height = 100;
                labelItemDescription.transform.localPosition = Vector3.down * 85f;
            }
        }

        // Half the widget height, plus 210 in Top mode, then clamped to ±0.499 of screen height.
        // With height 1080, finger y 400 and offset 300: 700 > 538.9, so offset becomes 138.9.
        float offset = 0.5f * wgtLinear.height;

        if(itemDescriptionWay == ItemDescriptionDirection.Top)
        {
            offset += 210f;
        }

        if (positionOfFinger.y + offset > 0.499f * GalvaroComonTool.screenHeight)
        {
            offset = 0.499f * GalvaroComonTool.screenHeight - positionOfFinger.y;
        }
        else if (positionOfFinger.y - offset < -0.499f * GalvaroComonTool.screenHeight )
        {
            offset = -0.499f * GalvaroComonTool.screenHeight + offset * 2 - positionOfFinger.y;
        }


        // Top anchors the widget's bottom at the point. LeftRight puts the pivot corner on the
        // finger's side, so the box extends toward screen centre.
        if (itemDescriptionWay == ItemDescriptionDirection.Top)
        {
            itemDescriptionWidget.pivot = UIWidget.Pivot.Bottom;
        }
        else
        {
            if (positionOfFinger.x > 0)
            {
                itemDescriptionWidget.pivot = UIWidget.Pivot.TopRight;
            }
            else
            {
                itemDescriptionWidget.pivot = UIWidget.Pivot.TopLeft;
            }
        }

        itemDescriptionWidget.transform.localPosition = positionOfFinger + Vector3.up * offset;

        // Resetting isFirstClick makes click mode need one extra release before closing.
        isFirstClick = true;
        isInit = true;
    }


    /// <summary>
    /// Level 0 means the profile's level for the item, and a profile level of 0 falls back to 1.
    /// The format placeholders are {0} duration, {1} param1, {2} param2, {3} color1 and {4} color2.
    /// A higher index throws FormatException.
    /// </summary>
    public string GetItemDescription(ItemData data, string color1 = "", string color2 = "", int itemLevel = 0)
    {
        int itemlevel = itemLevel;
        if (itemLevel == 0)
        {
            itemlevel = Profile.Inst.value.GetItemLevelCell(data.id).value;
        }
        itemlevel = itemlevel != 0 ? itemlevel : 1;
        ItemLevel lvl = data.levels[itemlevel];
        string localized = color2 + UII2Localize.Inst.GetLocalization(data.description);
        localized = string.Format(localized, lvl.duration, lvl.param1, lvl.param2, color1, color2);
        return localized;
    }

    /// <summary>
    /// The widget shows only while objPressDescription is set and active in the hierarchy. If the
    /// caller leaves it null, the description hides on the next LateUpdate.
    /// </summary>
    private void UpdateitemDescription()
    {
        itemDescriptionWidget.gameObject.SetActiveSafe(objPressDescription != null && objPressDescription.activeInHierarchy);
    }


    /// <summary>
    /// CancelInvoke cancels every pending Invoke on this component, including a delayed
    /// CloseBubble.
    /// </summary>
    void ClouseItemDescription()
    {
        instance.objPressDescription = null;
        instance.itemDescriptionWidget.SetActiveSafe(false);
        base.CancelInvoke();
    }

        #region Прогресс
        int offsetOnBoard = 60;
        int indentation = 10;

        [Header("==========RewardBubble==========", order = 1)]

        public UILabel bubbleProgress_labelXp;
        public UILabel bubbleProgress_labelGold;
        public UILabel bubbleProgress_labelDiscription;
        public UILabel bubbleProgress_labelReward;
        public UI2DSprite bubbleProgress_spriteXp;
        public UI2DSprite bubbleProgress_spriteGold;
        public UI2DSprite bubbleProgress_sprite;

    #region SpecialProggres
    public Transform bubbleProgressAnchor
    {
        get
        {
            return bubbleProgress_sprite.transform.parent;
        }
    }

    /// <summary>
    /// The width is the larger of description + 60 and the reward row. The row is reward label + xp
    /// label + xp sprite + 60, plus gold sprite + gold label + 15 when goldPoint &gt; 0. Example
    /// with no gold: 120 + 40 + 30 + 60 = 250, against a 300 description giving 360, so the width
    /// is 360.
    /// </summary>
    public void SetProgressText(UnityEngine.Object target, string text, int point, Vector3 offset, int goldPoint = 0)
    {
        CloseBubble();

        if (target == null)
        {
            return;
        }
        if (target is GameObject)
        {
            target_object = target as GameObject;
            target_widget = null;
        }
        else if (target is UIWidget)
        {
            target_widget = target as UIWidget;
            target_object = target_widget.gameObject;
        }
        else
        {
            Debug.Log("********* Bubble нацелен на непонятный объект *********");
            return;
        }

        bubbleProgress_sprite.transform.localScale = Vector3.one;
        bubbleProgress_sprite.transform.localPosition = Vector3.zero;

        text = text.Replace("[br]", "\n");

        ResizeText(bubbleProgress_labelDiscription, text);
        ResizeText(bubbleProgress_labelXp, point.ToString());

        bubbleProgress_labelGold.text = string.Empty;

        bubbleProgress_spriteGold.gameObject.SetActiveSafe((goldPoint > 0));
        bubbleProgress_labelGold.gameObject.SetActiveSafe((goldPoint > 0));

        float widthAdd = 0;

        if (goldPoint > 0)
        {
            ResizeText(bubbleProgress_labelGold, goldPoint.ToString());
            widthAdd = bubbleProgress_spriteGold.width + bubbleProgress_labelGold.width + 15f;
        }
        else
        {
            widthAdd = 0;
        }

        int trash = bubbleProgress_labelReward.width + bubbleProgress_labelXp.width + bubbleProgress_spriteXp.width + offsetOnBoard + (int)widthAdd;

        bubbleProgress_sprite.width = ((bubbleProgress_labelDiscription.width + offsetOnBoard) < trash) ? trash : bubbleProgress_labelDiscription.width + offsetOnBoard;
        bubbleProgress_sprite.height = bubbleProgress_labelDiscription.height + offsetOnBoard + (int)bubbleProgress_labelReward.height;
		ActiveGold( goldPoint != 0);

        int bound = 60;
        int tail_height = 20;
        int target_height = (target_widget != null) ? target_widget.height : 0;
        float horzOffset = bubbleProgress_sprite.width / 2 - bound;
        float vertOffset = bubbleProgress_sprite.height / 2 + target_height / 2 + tail_height;
        // Always placed up and to the right of the target. There is no direction choice here.
        this.bubbleProgressAnchor.position = target_object.transform.TransformPoint(new Vector3(horzOffset, vertOffset));
        this.bubbleProgressAnchor.localPosition += offset;
        
        // Children are laid out left to right, starting 30 inside the left edge, after the next
        // fixed update.
        StartCoroutine(SetPositionTextBubbleProggress());

        instance.bubbleProgressAnchor.gameObject.SetActiveSafe(true);

        isInit = true;
    }
	
	public void ActiveGold(bool isVisibleGold)
	{
        bubbleProgress_labelGold.gameObject.SetActiveSafe(isVisibleGold);
        bubbleProgress_spriteGold.gameObject.SetActiveSafe(isVisibleGold);
    }
    public IEnumerator SetPositionTextBubbleProggress()
    {
        yield return new WaitForFixedUpdate();
        bubbleProgress_labelReward.transform.localPosition = new Vector3(offsetOnBoard / 2f - bubbleProgress_sprite.width / 2f,
                                                                         bubbleProgress_labelReward.transform.localPosition.y);

        bubbleProgress_labelDiscription.transform.localPosition = new Vector3(offsetOnBoard / 2f - bubbleProgress_sprite.width / 2f, bubbleProgress_labelDiscription.transform.localPosition.y);
        bubbleProgress_spriteXp.transform.localPosition = new Vector3(bubbleProgress_labelReward.transform.localPosition.x + bubbleProgress_labelReward.width, bubbleProgress_spriteXp.transform.localPosition.y);
        bubbleProgress_labelXp.transform.localPosition = new Vector3(bubbleProgress_spriteXp.transform.localPosition.x + bubbleProgress_spriteXp.width + 5, bubbleProgress_labelXp.transform.localPosition.y);
        bubbleProgress_spriteGold.transform.localPosition = new Vector3(bubbleProgress_labelXp.transform.localPosition.x + bubbleProgress_labelXp.width + 15, bubbleProgress_spriteXp.transform.localPosition.y);
        bubbleProgress_labelGold.transform.localPosition = new Vector3(bubbleProgress_spriteGold.transform.localPosition.x + bubbleProgress_spriteGold.width + 5, bubbleProgress_labelGold.transform.localPosition.y);
    }

    /// <summary>
    /// Overflow is set before the text so the label's size follows the text, which the callers read
    /// right after.
    /// </summary>
    public void ResizeText(UILabel label, string message)
    {
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
        label.text = message;
    }

    void CloseSpecthProgressText()
    {
        instance.bubbleProgressAnchor.gameObject.SetActiveSafe(false);
    }
    #endregion
    #endregion
}
