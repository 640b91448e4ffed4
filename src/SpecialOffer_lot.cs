/*
 * Shows one reward cell inside an offer. Render picks the icon, count text and tooltip description
 * from a content kind and an id. The two size setters set the background width for the shop or
 * popup layout and switch the click button off or on, and State dims or restores the cell.
 * Clicking an item opens the item tooltip; any other content opens a speech bubble with the stored
 * description. GetIconWithContext is static so that other panels can fetch the same icons without
 * a cell.
 */
using ResourceCollection;
using UnityEngine;
using GameCore.Data;
using I2.Loc;
using Galvaro.Tools;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Net.Rest;
using GameCore.Tools;

public class SpecialOffer_lot : MonoBehaviour
{
    [SerializeField]
    public UI2DSprite _background;
    [SerializeField]
    public UILabel countField;
    [SerializeField]
    private UI2DSprite _icon;
    [SerializeField]
    private UI2DSprite _plusIcon;
    private BoxCollider _collider;
    private GalvaroSimpleButton _btn;

    private string description;

    private LotSize _lotSize;

    private Content _content;
    /// <summary>
    /// Stays -100 until Render assigns a real id.
    /// </summary>
    private int _id = -100;
    private StateActive _state;
    private bool _isDailyOffer = false;

    public int Id
    {
        get { return _id; }
    }

    public bool IsDailyOffer
    {
        get { return _isDailyOffer; }
        // Also toggles the plus marker; State re-applies this flag whenever the cell becomes
        // active.
        set
        {
            ReactiveUI.SetActiveSafe(_plusIcon, value);
            _isDailyOffer = value;
        }
    }

    public Content Content { 
        get { return _content; }
    }


    /// <summary>
    /// Shop layout widths are Small 88, Middle 111 and Big 160. This setter also turns the button
    /// off, so callers that want clicks, such as UIDailyOffer.ActiveBtnLot, enable it afterwards.
    /// It shares _lotSize with SetShopPopupLotSize.
    /// </summary>
    public LotSize SetShopLotSize
    {
        get { return _lotSize; }
        set
        {
            switch (value)
            {
                case LotSize.Small:
                    _background.width = 88;                    
                    break;
                case LotSize.Middle:
                    _background.width = 111;
                    break;
                case LotSize.Big:
                    _background.width = 160;
                    break;
            }
            EnableButton(false);
            _lotSize = value;
        }
    }
    public StateActive State
    {
        get { return _state; }
        // Deactivate greys out the icon and count and hides the plus marker. Active restores white
        // and shows the marker only for daily offers.
        set
        {
            switch (value)
            {
                case StateActive.Active:
                    _icon.color = Color.white;
                    countField.color = Color.white;
                    ReactiveUI.SetActiveSafe(_plusIcon, IsDailyOffer);
                    break;
                case StateActive.Deactivate:
                    _icon.color = new Color(0.38f, 0.38f, 0.38f, 0.73f);
                    countField.color = new Color(0.38f, 0.38f, 0.38f);
                    ReactiveUI.SetActiveSafe(_plusIcon, false);
                    break;
            }
            _state = value;
        }
    }
    /// <summary>
    /// The popup layout uses wider cells (180, 220, 280) and leaves the button enabled.
    /// </summary>
    public LotSize SetShopPopupLotSize
    {
        get { return _lotSize; }
        set
        {
            switch (value)
            {
                case LotSize.Small:
                    _background.width = 180;
                    break;
                case LotSize.Middle:
                    _background.width = 220;
                    break;
                case LotSize.Big:
                    _background.width = 280;
                    break;
            }
            EnableButton(true);
            _lotSize = value;
        }
    }

    void Awake()
    {
        // The collider and button sit on the background object, and the collider takes the
        // sprite's size as it is at Awake.
        _collider = _background.GetComponent<BoxCollider>();
        _btn = _background.GetComponent<GalvaroSimpleButton>();        
        var size = _background.GetComponent<UI2DSprite>().localSize;       
        _collider.size = size;

        EventDelegate.Add(_btn.onClick, () =>
        {
            if (_content == Content.Item)
            {
                // The tooltip position is computed relative to the ancestor six levels up, so it
                // depends on how deep the cell sits in the hierarchy.
                TooltipManager.instance.ShowItemDescription(_id, GalvaroComonTool.GetRelativeLocalPosition
                    (transform, transform.parent.parent.parent.parent.parent.parent));
                TooltipManager.instance.objPressDescription = gameObject;
            }           
            else
            {
                TooltipManager.instance.SetSpeachText(_background, description);
            }
        });
    }

    public void Render(Content content, int id, int count)
    {
        _id = id;
        // The count is turned into text by concatenation; character cells clear it again below.
        countField.text = count + string.Empty;
        _content = content;

        _icon.sprite2D = GetIconWithContext(content, id);
     
        switch (content)
        {
            case Content.Gold:
                description = LocalizationManager.GetTranslation("Rewords_Gold");
                break;
            case Content.Silver:
                description = LocalizationManager.GetTranslation("Rewords_Silver");
                break;
            case Content.Fragment:
                description = LocalizationManager.GetTranslation("Shop_SpecialOffer_Fragment");
                break;
            case Content.Exp:
                description = LocalizationManager.GetTranslation("Rewords_Exp");
                break;
            case Content.Character:
                countField.text = string.Empty;
                var surIcon = _icon.transform.Find("Survivor");
                var maniIcon = _icon.transform.Find("Maniac");

                // Ids 0, 100 and 1000 stand for a random survivor, a random maniac and any random
                // character; any other id is a specific character.
                switch (id)
                {
                    case 0:description = LocalizationManager.GetTranslation("Shop_SpecialOffer_RandomSur");
                        break;
                    case 100: description = LocalizationManager.GetTranslation("Shop_SpecialOffer_RandomMan");
                        break;
                    case 1000: description = LocalizationManager.GetTranslation("Shop_SpecialOffer_RandomChar");
                        break;
                    default:
                        description = ResourceCollection.CharacterDescription.GetCharShortNameToId(id);
                        // A specific character shows the survivor marker when its id is below 100
                        // and the maniac marker when it is above 100. For example, id 5 shows
                        // Survivor and id 105 shows Maniac. The three random ids leave both
                        // markers untouched.
                        ReactiveUI.SetActiveSafe(surIcon, id < 100);
                        ReactiveUI.SetActiveSafe(maniIcon, id > 100);
                        break;
                }                
                break;
            // Items set no description, because clicks on items open the item tooltip instead of
            // the speech bubble.
            case Content.Item:
                break;
        }
    }

    public void EnableButton(bool isEnable)
    {
        // The null checks let the size setters call this before Awake has cached these components.
        if (_collider != null)
        {
            _collider.enabled = isEnable;
        }

        if (_btn != null)
        {
            _btn.isEnabled = isEnable;
        }
    }

    /// <summary>
    /// Returns null for content kinds not listed. Character ids follow the same 0/100/1000 rule as
    /// Render, and those three read their sprites from Shop_SpecialOffer.inst, which requires the
    /// shop to exist. Items are resolved by id through the config item lookup.
    /// </summary>
    public static Sprite GetIconWithContext(Content content, int id)
    {
        var collection = MainResourcesCollection.inst;
        Sprite icon = null;

        switch (content)
        {
            case Content.Gold:
                icon = collection.Gold;
                break;
            case Content.Silver:
                icon = collection.Silver;
                break;
            case Content.Fragment:
                icon = collection.Fragments;
                break;
            case Content.Exp:
                icon = collection.Exp;
                break;
            case Content.Character:
                switch (id)
                {
                    case 0: icon = Shop_SpecialOffer.inst.sprRandomSurv; 
                        break;
                    case 100: icon = Shop_SpecialOffer.inst.sprRandomManiac; 
                        break;
                    case 1000: icon = Shop_SpecialOffer.inst.sprAllRandomChar; 
                        break;
                    default: icon = MainResourcesCollection.GetCharacterPhotoCard(id); 
                        break;
                }
                break;
            case Content.Item:
                var item = Config.Inst.GetItemById(id);
                icon = MainResourcesCollection.GetItem_Icon(item);
                break;
        }

        return icon;
    }
}
