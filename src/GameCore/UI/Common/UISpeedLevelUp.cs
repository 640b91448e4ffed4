/*
 * Shows a popup for the active character level upgrade, where the player can finish it early by
 * paying or by watching an ad. Awake wires both buttons and the sprite that shows whether ads are
 * available. Start looks up the upgrade and its character, then fills the header, the attribute
 * cells, the title timer and the price, and plays the opening tween. Every binding goes into
 * _tails, which OnDestroy disposes, and the popup closes itself through PopupDialog once the
 * upgrade stops being active.
 */
using System.Collections.Generic;
using Assets.Scripts.GameCore.UI.Helpers;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
public class UISpeedLevelUp : MonoBehaviour, IUIRootNode, Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialogInfo
{
    /// <summary>
    /// Set in Start from the upgrade's Data value, which holds the character id, so the click
    /// handlers rely on Start having run.
    /// </summary>
    private ICharacter _character;
    private IUpgrade _upgrade;

    public UI2DSprite sprCharacterImage;

    public TweenScale tweenScale;

    [Header("Текстовые поля", order = 1)]
    public UILabel headerLabel;
    public UILabel titleLable;

    [Header("Кнопки", order = 1)]
    public UIButton btnClouse;
    public UIButton btnWatchADS;
    public UIButton btnSkipTime;

    [SerializeField]
    [Header("Спрайты для кнопки рекламы", order = 1)]
    private Sprite enableBtn;

    [SerializeField]
    private Sprite disabledBtn;

    public List<UICharacterSelection_Parametr_InvetarCell> paramsCells;

    private UIUniversalButton buyBtnLabel;
    private UIUniversalButton adsBtnLabel;

    /// <summary>
    /// Holds every binding and every cell subscription so they are all released together when the
    /// popup is destroyed.
    /// </summary>
    private ConnectionCollector _tails = new ConnectionCollector();

    public Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialog PopupDialog { private get; set; }
    public object DTO { private get; set; }

    public void Awake()
    {
        // Cached in Awake because SetLable and the timer binding in Start write to these labels,
        // so Awake must run first.
        buyBtnLabel = btnSkipTime.GetComponent<UIUniversalButton>();
        adsBtnLabel = btnWatchADS.GetComponent<UIUniversalButton>();

        EventDelegate.Add(btnSkipTime.onClick, delegate
		{
			AudioManager.Play("menu_click");
			// The speed-up request is sent only from the purchase callback, so nothing is sped up
			// unless the purchase completes.
			PurchaseController.Inst.PurchaseSpeedUpUpgrade(_upgrade, delegate
			{
				UpgradesController.Inst.SpeedUp(UpgradeType.CharacterLevelUpgradeType, _character.Id);
			});
        });

        EventDelegate.Add(btnWatchADS.onClick, delegate
		{
			if (!Profile.Inst.value.AdsAvailable.value)
			{
				AudioManager.Play("menu_blocked");
                string text = UII2Localize.Inst.GetLocalization("Tooltip_ADS_Lock");
                TooltipManager.instance.SetSpeachText(btnWatchADS.gameObject, text);
				// The ad label is refreshed even when ads are locked, so the button text stays
				// current after a blocked click.
				UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _upgrade, true);
				return;
			}

			AudioManager.Play("menu_click");
			AdsController.Show(AdsPlacement.CharacterLevelBoost, Config.Inst.GetCommonProp(CommonProp.CooldownAfterAds), delegate
			{
                UpgradesController.Inst.SpeedUpAds(UpgradeType.CharacterLevelUpgradeType, _character.Id);
			});
			UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _upgrade, true);
		});
        // This binding is added to _tails, so OnDestroy disposes it.
        Profile.Inst.value.AdsAvailable.Bind(delegate (bool val)
        {
            btnWatchADS.normalSprite2D = val ? enableBtn : disabledBtn;
        }).AddTo(_tails);
    }

    private void Start()
    {
        _upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.CharacterUpgradeGroup);
		_character = Profile.Inst.value.Characters.Get(_upgrade.Data.value);
		
		SetLable(_character);

		// Cells are filled in the order of the role's attribute list, so paramsCells needs at
		// least as many entries as that list has, or the index runs past its end.
		int i = 0;
		List<CharacterAttribute> list = Config.Inst.GetCharacterAttributesByRole(_character.Role);
		foreach (CharacterAttribute item in list)
		{
			paramsCells[i].InitCell(item, _character, _tails);
			i++;
		}

        // When the upgrade finishes or is skipped, IsActive turns false and the popup closes
        // itself, so PopupDialog must be assigned by then.
        _upgrade.IsActive.Bind(delegate(bool val)
        {
            if(!val)
                PopupDialog.Destroy();
        }).AddTo(_tails);

	    _upgrade.TimeLeft.Bind(delegate(int val)
	    {
		    string timeText = val.SecondsToCooldownLocalize();
		    // NGUI colour tags draw the localized title in grey and the remaining time in white,
		    // and the skip price label is rewritten on each tick together with the time.
		    titleLable.text = "[6A6A6AFF]" + UII2Localize.Inst.GetLocalization("UISpeedLevelUp_Title") + " [FFFFFFFF]" + timeText;
		    buyBtnLabel.SetContent("Workshop_SpeedWith", _upgrade.SkipPrice + string.Empty);
	    }).AddTo(_tails);

		ResourceCollection.MainResourcesCollection.GetCharacterImageHd(_character.Id, sprCharacterImage);
		tweenScale.PlayFormStart();
    }

    private void SetLable(ICharacter character)
    {
        string formatString = UII2Localize.Inst.GetLocalization("UISpeedLevelUp_Header");
        string characterName = ResourceCollection.CharacterDescription.GetCharShortNameLocalize(_upgrade);
        // The second format argument is the level the character will reach: at level 4 the header
        // gets 5.
        string str = string.Format(formatString, characterName, character.Level.value + 1);
        headerLabel.text = str;
        UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _upgrade, false);
    }

    private void OnDestroy()
    {
        _tails.Dispose();
    }
}
}
