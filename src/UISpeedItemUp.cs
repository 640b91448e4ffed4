/*
 * Shows a workshop item popup in one of two modes: finishing an item level upgrade early, or
 * finishing a workbench's item production early. Start picks the mode from DTO: a SpeedItemUpDTO
 * carrying a workbench means production, and no DTO means the active workshop upgrade. The State
 * property switches which controls are visible, and the ad button's click handler branches on it
 * to use a different ad placement and reward. Bindings from both modes go into _tails, which
 * OnDestroy disposes.
 */
using UnityEngine;
using Assets.Scripts.GameCore.UI.Helpers;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using Galvaro.Tools;

public class UISpeedItemUp : MonoBehaviour, GameCore.UI.Common.IUIRootNode, Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialogInfo
{
	private IWorkbench _workbench;
	private Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialog popupDialog;
	public Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialog PopupDialog { private get { return popupDialog; } set { popupDialog = value; } }
	
	public UI2DSprite sprItemIcon;
	public UI2DSprite sprback;
	
	public TweenScale tweenScale;

	[Header("Текстовые поля", order = 1)]
	[SerializeField]
	private UILabel header;
	[SerializeField]
	private UILabel headerLabel;
	[SerializeField]
	private UILabel descriptionLable;
	[SerializeField]
	private UILabel timer;

	[Header("Кнопки", order = 1)]
	[SerializeField]
	private UIButton btnWatchADS;
	[SerializeField]
	private UIButton btnSkipTime;

	[SerializeField]
	[Header("Иконка часов", order = 1)]
	private GameObject clock;

	private ItemData _item;
	
	private IUpgrade _upgrade;
	/// <summary>
	/// Localization keys for the header text in each mode.
	/// </summary>
	private string tagUpgrade = "workshop_item_upgrade_header";
	private string tagProduction = "workshop_item_production_header";
	
	private StatePopup _state;
	
	/// <summary>
	/// Setting the state shows the paid skip button only for upgrades and the clock icon only for
	/// production, so it must be set before the popup is shown.
	/// </summary>
	private StatePopup State
	{
		get { return _state; }
		set{
			_state = value;
			btnSkipTime.SetActiveSafe(value == StatePopup.SkipUpgrade);
			clock.SetActiveSafe(value == StatePopup.SkipProduction);
		}
	}
	
	private enum StatePopup
	{
		SkipUpgrade,
		SkipProduction
	}
	
	[Header("Спрайты для кнопки рекламы", order = 1)]
	[SerializeField]
	private Sprite enableBtn;
	[SerializeField]
	private Sprite disabledBtn;
	private UIUniversalButton adsBtnLabel;

	[SerializeField]
	private Sprite sprManiacBack;
	[SerializeField]
	private Sprite sprSurvivorBack;
	
	private ConnectionCollector _tails = new ConnectionCollector();

	public object DTO { private get; set; }
	
	public void Awake()
	{
		adsBtnLabel = btnWatchADS.GetComponent<UIUniversalButton>();

		// Used only in upgrade mode, since the setter of State hides this button in production
		// mode.
		EventDelegate.Add(btnSkipTime.onClick, delegate
		{
			AudioManager.Play("menu_click");
			PurchaseController.Inst.PurchaseSpeedUpUpgrade(_upgrade, delegate
			{
				UpgradesController.Inst.SpeedUp(UpgradeType.ItemLevelUpgradeType, _item.id);
			});
		});

		EventDelegate.Add(btnWatchADS.onClick, delegate
		{
			if (!Profile.Inst.value.AdsAvailable.value)
			{
				AudioManager.Play("menu_blocked");
				string text = UII2Localize.Inst.GetLocalization("Tooltip_ADS_Lock");
				TooltipManager.instance.SetSpeachText(btnWatchADS.gameObject, text);
				UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _upgrade, true);
				return;
			}

			AudioManager.Play("menu_click");
			
			// Upgrade mode passes the common cooldown after the ad. Production mode passes 0, asks
			// the server to build the item for the workbench and closes the popup itself, because
			// no upgrade binding exists in that mode to close it.
			if (State == StatePopup.SkipUpgrade)
				AdsController.Show(AdsPlacement.ItemLevelBoost, Config.Inst.GetCommonProp(CommonProp.CooldownAfterAds),
					delegate
					{
						UpgradesController.Inst.SpeedUpAds(UpgradeType.ItemLevelUpgradeType, _item.id);
					});
			else if (State == StatePopup.SkipProduction)
				AdsController.Show(AdsPlacement.ItemBoost, 0, delegate
				{
					RestClient.Inst.CallWorkbenchBuildItemForAds(_workbench.Id);
					PopupDialog.Destroy();
				});
			UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _upgrade, true);
		});
		// This binding is added to _tails, so OnDestroy disposes it.
		Profile.Inst.value.AdsAvailable.Bind(delegate(bool val)
		{
			btnWatchADS.normalSprite2D = val ? enableBtn : disabledBtn;
		}).AddTo(_tails);
	}

	private void Start()
	{
		// Any non-null DTO is cast to SpeedItemUpDTO, so callers must pass that type or nothing.
		if (DTO != null)
			InitSkipProduction(((Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO.SpeedItemUpDTO) DTO).Workbench);
		else
			InitSkipUpgrade();
	}

	private void InitSkipUpgrade()
	{
		_upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
		// The upgrade's Data value is the item id, and the null check below leaves the popup
		// unfilled when the item or the upgrade is not found.
		_item = Config.Inst.GetItemById(_upgrade.Data.value);

		if (_item != null && _upgrade != null)
		{
			State = StatePopup.SkipUpgrade;

			sprback.sprite2D = _item.role == Role.Maniac ? sprManiacBack : sprSurvivorBack;
			
			tweenScale.onFinished.Clear();
			tweenScale.PlayFormStart();
			gameObject.SetActiveSafe(true);
			
			header.text = UII2Localize.Inst.GetLocalization(tagUpgrade);
			
			sprItemIcon.sprite2D = ResourceCollection.MainResourcesCollection.GetRecipe(_item.id);
			headerLabel.text = UII2Localize.Inst.GetLocalization(_item.title);
			UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _upgrade, false);
			descriptionLable.text = TooltipManager.instance.GetItemDescription(_item);

			// Closes the popup once the upgrade ends, so PopupDialog must be set by then.
			_upgrade.IsActive.Bind(delegate(bool val)
			{
				if(!val)
					PopupDialog.Destroy();
			}).AddTo(_tails);

			UIUniversalButton btnLabelsBuy = btnSkipTime.GetComponent<UIUniversalButton>();

			// NGUI colour tags draw the title in grey and the time in white, and the skip price
			// label is rewritten on each tick.
			_upgrade.TimeLeft.Bind(delegate(int val)
			{
				string timeText = val.SecondsToCooldownLocalize();
				timer.text = "[6A6A6AFF]" + UII2Localize.Inst.GetLocalization("UISpeedLevelUp_Title") + " [FFFFFFFF]" + timeText;
				btnLabelsBuy.SetContent("Workshop_SpeedWith", _upgrade.SkipPrice.ToString());
			}).AddTo(_tails);
	    }
	}

	private void InitSkipProduction(IWorkbench workbench)
	{
		_workbench = workbench;
		// Production mode reads the item id from the workbench, and unlike the upgrade path _item
		// is not null-checked, so the id must exist in the config.
		int itemId = _workbench.ItemId.value;
		_item = Config.Inst.GetItemById(itemId);

		State = StatePopup.SkipProduction;

		sprback.sprite2D = _item.role == Role.Maniac ? sprManiacBack : sprSurvivorBack;
		tweenScale.onFinished.Clear();
		tweenScale.PlayFormStart();
		gameObject.SetActiveSafe(true);
		header.text = UII2Localize.Inst.GetLocalization(tagProduction);
		sprItemIcon.sprite2D = ResourceCollection.MainResourcesCollection.GetRecipe(_item.id);
		headerLabel.text = UII2Localize.Inst.GetLocalization(_item.title);
		descriptionLable.text = TooltipManager.instance.GetItemDescription(_item);
		workbench.TimeLeft.Bind(delegate(int seconds)
		{
			// Production mode shows only the time left, with no title and no colour tags.
			timer.text = seconds.SecondsToCooldownLocalize();
		}).AddTo(_tails);

        // The ad button's label is replaced with the production text instead of the ad label used
        // in upgrade mode.
        string text = UII2Localize.Inst.GetLocalization("workshop_item_production_botton");
        UIUniversalButton btnLabelsBuy = btnWatchADS.GetComponent<UIUniversalButton>();

		btnLabelsBuy.SetContent(text);
	}

	private void OnDestroy()
	{
		_tails.Dispose();
	}
}
