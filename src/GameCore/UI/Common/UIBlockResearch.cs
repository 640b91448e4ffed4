/*
 * Fills one entry of an upgrade list, either a character upgrade or a workshop upgrade, and wires
 * its button to pay for skipping the upgrade's remaining time. Init hides all three groups and
 * hands over to the group initializer. A null upgrade means the profile's current upgrade of that
 * group; otherwise the given one is shown. Skip-price bindings are stored in the owning
 * UIOtherProgressResearch's tails collection, so the owner controls their lifetime. After a paid
 * skip, the current upgrade is sped up, any other is force-completed, and the owner's popup is
 * closed.
 */
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using ResourceCollection;
using System;
using UnityEngine;

namespace GameCore.UI.Common
{
  public class UIBlockResearch : MonoBehaviour
  {
    [Header("Текстовые поля", order = 1)]
    [SerializeField]
    private UILabel stateLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UILabel countGoldTextLabel;
    [SerializeField]
    private UILabel countGoldLabel;
    [Header("Улучшения персонажа")]
    public GameObject characterGroup;
    public global::UI2DSprite photo;
    [Header("Улучшение мастерской", order = 1)]
    [SerializeField]
    private global::UnityEngine.GameObject itemObj;
    [SerializeField]
    private global::UnityEngine.GameObject worcbench;
    [SerializeField]
    private global::UILabel itemName;
    [SerializeField]
    private global::UI2DSprite sprItem;
    [SerializeField]
    private global::UI2DSprite sprWorkbenchUpgrade;
    [Header("Кнопки", order = 1)]
    public UIButton btnForceResearch;
    public IUpgrade upgrade;
    /// <summary>
    /// True when the entry shows the profile's current upgrade; decides between SpeedUp and
    /// ForceComplete after payment.
    /// </summary>
    private bool _isCurrent;
    /// <summary>
    /// Localization key for the button caption; the price binding reads it each time it fires.
    /// </summary>
    private string tag = string.Empty;
    /// <summary>
    /// Owner passed to Init: its tails hold this entry's bindings and its popup is closed after a
    /// purchase, so Init must run before the button is used.
    /// </summary>
    private UIOtherProgressResearch uIOtherProgressResearch;

    private void Awake()
    {
      // The upgrade is completed only inside the callback handed to PurchaseSpeedUpUpgrade.
      EventDelegate.Add(this.btnForceResearch.onClick, () => PurchaseController.Inst.PurchaseSpeedUpUpgrade(this.upgrade, () =>
      {
        if (this._isCurrent)
          UpgradesController.Inst.SpeedUp((global::GameCore.Net.Rest.UpgradeType) this.upgrade.Type.value, this.upgrade.Data.value);
        else
          UpgradesController.Inst.ForceComplete((global::GameCore.Net.Rest.UpgradeType) this.upgrade.Type.value, this.upgrade.Data.value);
        this.uIOtherProgressResearch.ClousePopup();
      }));
    }

    /// <summary>
    /// Every group object is hidden first; a group other than character or workshop leaves all of
    /// them hidden.
    /// </summary>
    public void Init(UIOtherProgressResearch uIOtherProgressResearch, GameCore.Net.Rest.UpgradeGroup upgradeGroup, IUpgrade upgrade = null)
    {
      this.uIOtherProgressResearch = uIOtherProgressResearch;
      this.itemObj.SetActiveSafe(false);
      this.worcbench.SetActiveSafe(false);
      this.characterGroup.SetActiveSafe(false);
      switch (upgradeGroup)
      {
        case GameCore.Net.Rest.UpgradeGroup.CharacterUpgradeGroup:
          this.InitCharacterGroup(upgrade);
          break;
        case GameCore.Net.Rest.UpgradeGroup.WorkshopUpgradeGroup:
          this.InitWorkbenchGroup(upgrade);
          break;
      }
    }

    /// <summary>
    /// upgrade.Data is used as the character id here; that character's HD portrait fills photo.
    /// </summary>
    private void InitCharacterGroup(IUpgrade _upgrade = null)
    {
      this.characterGroup.SetActiveSafe(true);
      string stateText;
      if (_upgrade == null)
      {
        this.upgrade = Profile.Inst.value.Upgrades.GetUpgrade(global::GameCore.Net.Rest.UpgradeGroup.CharacterUpgradeGroup);
        this._isCurrent = true;
        stateText = UII2Localize.Inst.GetLocalization("OtherProgressResearch_holdCurrent");
        this.tag = "OtherProgressResearch_Complited";
      }
      else
      {
        this.upgrade = _upgrade;
        this._isCurrent = false;
        stateText = UII2Localize.Inst.GetLocalization("OtherProgressResearch_trainImmediately");
        this.tag = "OtherProgressResearch_train";
      }
      GameCore.Data.ICharacter characterById = Profile.Inst.value.Characters.Get(this.upgrade.Data.value);
      MainResourcesCollection.GetCharacterImageHd(characterById.Id, this.photo);
      this.stateLabel.text = stateText;
      this.stateLabel.transform.localPosition = new Vector2(0.0f, -134.5f);
      // The caption pairs the localized tag with the skip price as text; e.g. a price of 40 gives
      // "40".
      this.upgrade.SkipPrice.Bind(val =>
      {
        string localization = UII2Localize.Inst.GetLocalization(this.tag);
        this.btnForceResearch.GetComponent<UIUniversalButton>().SetContent(localization, val.ToString() + string.Empty, null);
      }, Priority.High).AddTo(this.uIOtherProgressResearch.tails);
      this.descriptionLabel.text = this.GetDescriptionCharacterGroup(this.upgrade);
    }

    /// <summary>
    /// Builds "name: detail" with NGUI colour tags. Type 1 shows the next level, e.g. level 4 fills
    /// the level format with "5". Type 2 shows the quoted title of the skill at SkillLevel + 1. Any
    /// other type returns an empty string.
    /// </summary>
    private string GetDescriptionCharacterGroup(IUpgrade upgrade)
    {
      GameCore.Data.ICharacter characterById = Profile.Inst.value.Characters.Get(upgrade.Data.value);
      CharacterSkillData skill = characterById.Config.GetSkill(characterById.SkillLevel.value + 1);
      string charName = "[6b6b6b]" + CharacterDescription.GetCharShortNameLocalize(upgrade);
      string description;
      if (upgrade.Type.value == 1)
      {
        string localization = UII2Localize.Inst.GetLocalization("UIBlockResearch_upgradeLevel");
        description = charName + ": " + string.Format("[b7b7b7]" + localization, characterById.Level.value + 1 + string.Empty);
      }
      else
      {
        if (upgrade.Type.value != 2)
          return string.Empty;
        string localization = UII2Localize.Inst.GetLocalization(skill.title);
        description = charName + ": " + (" [b7b7b7]\"" + localization + "\"");
      }
      return description;
    }

    /// <summary>
    /// Unlike the character path, this shows no group object itself; UpdateIconWorknechGroup shows
    /// the item or workbench object that fits the upgrade type.
    /// </summary>
    private void InitWorkbenchGroup(IUpgrade _upgrade = null)
    {
      string stateText;
      if (_upgrade == null)
      {
        this.upgrade = Profile.Inst.value.Upgrades.GetUpgrade(global::GameCore.Net.Rest.UpgradeGroup.WorkshopUpgradeGroup);
        this._isCurrent = true;
        stateText = UII2Localize.Inst.GetLocalization("OtherProgressResearch_holdCurrent");
        this.tag = "OtherProgressResearch_Complited";
      }
      else
      {
        this.upgrade = _upgrade;
        this._isCurrent = false;
        stateText = UII2Localize.Inst.GetLocalization("otherprogress_upgradeNow");
        this.tag = "OtherProgressResearch_improve";
      }
      this.stateLabel.text = stateText;
      this.stateLabel.transform.localPosition = new Vector2(0.0f, -155f);
      UIUniversalButton button = this.btnForceResearch.GetComponent<UIUniversalButton>();
      this.upgrade.SkipPrice.Bind(val =>
      {
        string localization = UII2Localize.Inst.GetLocalization(this.tag);
        Debug.Log(localization + "     " + this.gameObject.name);
        // A missing UIUniversalButton only skips the caption update; the log line above still
        // runs.
        if (button == null)
          return;
        button.SetContent(localization, val.ToString() + string.Empty, null);
      }, Priority.High).AddTo(this.uIOtherProgressResearch.tails);
      this.UpdateIconWorknechGroup(this.upgrade);
    }

    /// <summary>
    /// Item level upgrades show the item's recipe sprite. Workbench speed and weight upgrades show a
    /// workbench icon. The description is always cleared.
    /// </summary>
    public void UpdateIconWorknechGroup(IUpgrade upgrade)
    {
      this.itemName.text = string.Empty;
      switch ((GameCore.Net.Rest.UpgradeType) upgrade.Type.value)
      {
        case global::GameCore.Net.Rest.UpgradeType.ItemLevelUpgradeType:
          this.itemObj.SetActiveSafe(true);
          GameCore.Common.Game.Items.ItemData itemById = Config.Inst.GetItemById(upgrade.Data.value);
          this.itemName.text = UII2Localize.Inst.GetLocalization(itemById.title);
          this.sprItem.sprite2D = MainResourcesCollection.GetRecipe(itemById.id);
          break;
        case global::GameCore.Net.Rest.UpgradeType.WorkbenchSpeedUpgradeType:
          this.worcbench.SetActiveSafe(true);
          IWorkbench workbench = this.getWorkbench(upgrade.Data.value);
          this.sprWorkbenchUpgrade.sprite2D = this.getWorkbenchIcon(global::GameCore.Net.Rest.UpgradeType.WorkbenchSpeedUpgradeType, workbench.Id);
          break;
        case global::GameCore.Net.Rest.UpgradeType.WorkbenchWeightUpgradeType:
          this.worcbench.SetActiveSafe(true);
          IWorkbench workbench1 = this.getWorkbench(upgrade.Data.value);
          this.sprWorkbenchUpgrade.sprite2D = this.getWorkbenchIcon(global::GameCore.Net.Rest.UpgradeType.WorkbenchWeightUpgradeType, workbench1.Id);
          break;
      }
      this.descriptionLabel.text = string.Empty;
    }

    /// <summary>
    /// Ids above 100 get the Maniac workbench art, all others the Survivor art.
    /// </summary>
    private Sprite getWorkbenchIcon(global::GameCore.Net.Rest.UpgradeType type, int id)
    {
      Role role = Role.Survivor;
      if (id > 100)
        role = Role.Maniac;
      return MainResourcesCollection.inst.GetWorkbench(type, role);
    }

    /// <summary>
    /// Ids above 100 are looked up among the maniac workbenches, the rest among the survivor ones.
    /// </summary>
    private IWorkbench getWorkbench(int id)
    {
      IProfile profile = Profile.Inst.value;
      bool flag = id > 100;
      IWorkbenches workbenches = !flag ? profile.SurvivorWorkbenches : profile.ManiacWorkbenches;
      IWorkbench workbench = workbenches.Get(id);
      return workbench;
    }
  }
}
