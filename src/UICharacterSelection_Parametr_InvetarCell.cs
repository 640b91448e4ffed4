/*
 * Shows one character attribute with its current value and its increase at the next level, and on
 * click shows a localized description bubble. InitCell binds to the attribute's value cell and
 * adds the binding to the caller's collector, so the caller controls its lifetime. The binding
 * also stores the attribute name in messageOnServer, which the click handler uses to look up the
 * description for the current role.
 */
using GameCore.Data;
using GameCore.UI;
using GameCore.UI.CharacterSelection;
using Galvaro.Tools;
using UnityEngine;

public class UICharacterSelection_Parametr_InvetarCell : MonoBehaviour {

    public UILabel labelParametrName;
    public UILabel labelCurrentValue;
    public UILabel labelNextValue;

    public UI2DSprite gradient;

    public string message;

    public GalvaroSimpleButton btn;

    /// <summary>
    /// Stays empty until InitCell's binding has run at least once.
    /// </summary>
    [System.NonSerialized] public string messageOnServer = string.Empty;
    private ResourceCollection.AttributionDescription descriptionAtt;

    private Role role;

    void Awake() 
    {
        descriptionAtt = ResourceCollection.AttributionDescription.Instace;
        // Replaces whatever button was assigned in the inspector with the one on this object.
        btn = GetComponent<GalvaroSimpleButton>();
        EventDelegate.Add(btn.onClick, OnClick);
    }

    public void InitCell(CharacterAttribute attribute, ICharacter character, ConnectionCollector tails)
    {
        ICell<int> attributeCell = character.GetAttributeCell((CharacterAttributeEnum)attribute.id);
        attributeCell.Bind(val =>
        {
            string name = GetAttributeDescription(character.Role, attribute);
            labelParametrName.text = UII2Localize.Inst.GetLocalization(name);
            messageOnServer = attribute.name;
            labelCurrentValue.text = string.Empty + val;
            // The increase compares the current level with the next one, for example 10 to 12
            // shows "+2". A zero or negative difference shows nothing.
            int from = character.Config.GetAttribute(character.Level.value, (CharacterAttributeEnum)attribute.id);
            int to = character.Config.GetAttribute(character.Level.value + 1, (CharacterAttributeEnum)attribute.id);

            int count = to - from;
            labelNextValue.text = count <= 0 ? string.Empty : "+" + count;
        }).AddTo(tails);
    }

    /// <summary>
    /// Takes the role from UICharacterSelection_Parametrs.currentRole, not from the character.
    /// Roles other than Survivor and Maniac return an empty string.
    /// </summary>
    public string UpdateDescriptionSpeachText()
    {
        Role role = GameCore.UI.CharacterSelection.UICharacterSelection_Parametrs.currentRole;
        string descriptionText = string.Empty;

        if (role == Role.Survivor)
        {
            descriptionText = descriptionAtt.survivorAttribution.Find((des) => des.name == messageOnServer).tagDescription;
            descriptionText = UII2Localize.Inst.GetLocalization(descriptionText);
        }
        else if (role == Role.Maniac)
        {
            descriptionText = descriptionAtt.maniacAttribution.Find((des) => des.name == messageOnServer).tagDescription;
            descriptionText = UII2Localize.Inst.GetLocalization(descriptionText);
        }

        return descriptionText;
    }

    /// <summary>
    /// Any role that is not Survivor falls through to the maniac table, unlike
    /// UpdateDescriptionSpeachText.
    /// </summary>
    public string GetAttributeDescription(Role role, CharacterAttribute attribute)
    {
        string description = string.Empty;

        if (role == Role.Survivor)
        {
            description = ResourceCollection.AttributionDescription.Instace.survivorAttribution.Find((att) => att.name == attribute.name).tagName;
        }
        else
        {
            description = ResourceCollection.AttributionDescription.Instace.maniacAttribution.Find((att) => att.name == attribute.name).tagName;
        }

        return description;
    }

    public void SetVisibleNextAttribute(bool isActive)
    {
        labelNextValue.SetActiveSafe(isActive);
    }

    void OnClick()
    {
        GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
        // The bubble is placed 10 units up and 250 left of the cell.
        TooltipManager.instance.SetSpeachText(gameObject, UpdateDescriptionSpeachText(), 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 10 + Vector3.left * 250);
    }
}
