/*
 * Fills one unlock entry of the level-up list with a character's or item's name, description and
 * picture. It then sets the picture size and sizeX, which the list uses as the vertical step to
 * the next entry.
 */
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.UI;
using UnityEngine;


public class UIProfileUnlockFeature : MonoBehaviour
{
    #region Имя
    [Header("Имя", order = 1)]
    [SerializeField] private UILabel name;
    #endregion
    
    #region Описание
    [Header("Описание", order = 1)]
    [SerializeField] private UILabel description;
    #endregion

    #region Фотокарточка
    [Header("Фотокарточка", order = 1)]
    [SerializeField] private UI2DSprite photoCard;
    #endregion

    /// <summary>
    /// Keeps its earlier value unless the description is taller than 200.
    /// </summary>
    public float sizeX;

    public void Init(CharacterData character)
    {
        name.text = ResourceCollection.CharacterDescription.GetCharShortNameToId(character.id);
        description.text = ResourceCollection.CharacterDescription.GetCharDescriptionToId(character.id);

        ResourceCollection.MainResourcesCollection.GetCharacterPhotoCard(character.id, photoCard);
        SetSizeX();
        // Characters use a 195 by 244 picture, items a 200 by 200 one.
        SetSizeImage(photoCard, new Vector2(195, 244));
    }

    public void Init(ItemData item) 
    {
        name.text = UII2Localize.Inst.GetLocalization(item.title);
        description.text = TooltipManager.instance.GetItemDescription(item,string.Empty,string.Empty); 
        photoCard.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(item, false);

        SetSizeX();
        SetSizeImage(photoCard, new Vector2(200, 200));
    }

    private void SetSizeImage(UI2DSprite image, Vector2 newSize) 
    {
        image.height = (int)newSize.y;
        image.width = (int)newSize.x;
    }

    private void SetSizeX() 
    {
        Vector2 sizeBtn = description.localSize;
        if (sizeBtn.y > 200)
        {
            // Grows with the description height, e.g. 260 gives 250 + 260 - 115 = 395.
            sizeX = 250 + description.localSize.y - 115;
        }
    }
}
