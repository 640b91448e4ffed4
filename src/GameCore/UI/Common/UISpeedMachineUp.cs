/*
 * A popup that offers to shorten a workshop machine upgrade already in progress, either by paying
 * its skip price or by watching an ad. Awake wires both buttons and ties the ad button's sprite to
 * ad availability. Start then finds the current workshop upgrade and the workbench it belongs to
 * for the workshop's current role, fills in the description and icon, and binds the countdown. All
 * bindings are gathered in one collector that OnDestroy disposes, and the popup closes itself once
 * the upgrade is no longer active.
 */
using Assets.Scripts.GameCore.UI.Helpers;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Shop;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
public class UISpeedMachineUp : MonoBehaviour, IUIRootNode, Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialogInfo
{
	private IWorkbench _workbench;
	private Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialog popupDialog;
	public Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.IPopupDialog PopupDialog { private get { return popupDialog; } set { popupDialog = value; } }
	
	public UI2DSprite sprMachine;
	public UI2DSprite sprBackground;
	
	public TweenScale tweenScale;

	[SerializeField]
	private UILabel descriptionLable;
	[SerializeField]
	private UILabel timer;

	[Header("Кнопки", order = 1)]
	[SerializeField]
	private UIButton btnWatchADS;
	[SerializeField]
	private UIButton btnSkipTime;

	[Header("Спрайты заднего фона", order = 1)]
	[SerializeField]
	private Sprite maniacBg;
	[SerializeField]
	private Sprite survivorBg;

	[Header("Спрайты для кнопки рекламы", order = 1)]
	[SerializeField]
	private Sprite enableBtn;
	[SerializeField]
	private Sprite disabledBtn;

	[Header("Спрайты иконок", order = 1)]
	[SerializeField]
	private Sprite survivorWeight;
	[SerializeField]
	private Sprite survivorSpeed;
	[SerializeField]
	private Sprite maniacWeight;
	[SerializeField]
	private Sprite ManiacSpeed;
	
	private IUpgrade _upgrade;
	
	/// <summary>
	/// Set only by SetState, for the speed and weight types, and passed with the workbench id to
	/// both speed-up calls.
	/// </summary>
	private UpgradeType _type;
	
	private UIUniversalButton adsBtnLabel;

	private bool isManiac;
	
	/// <summary>
	/// Holds every Bind subscription made here so they can all be released together in OnDestroy.
	/// </summary>
	private ConnectionCollector _tails = new ConnectionCollector();

	public object DTO { private get; set; }

	private void Awake()
	{
		adsBtnLabel = btnWatchADS.GetComponent<UIUniversalButton>();

		EventDelegate.Add(btnSkipTime.onClick, delegate
		{
			// The speed-up request is sent only from the purchase callback.
			PurchaseController.Inst.PurchaseSpeedUpUpgrade(_upgrade, delegate
			{
				UpgradesController.Inst.SpeedUp(_type, _workbench.Id);
			});
		});

		EventDelegate.Add(btnWatchADS.onClick, delegate
		{
			// When ads are unavailable, the click plays the blocked sound, shows a localized
			// tooltip over the button, refreshes the label and returns without showing an ad.
			if (!Profile.Inst.value.AdsAvailable.value)
			{
				AudioManager.Play("menu_blocked");
				string text = UII2Localize.Inst.GetLocalization("Tooltip_ADS_Lock");
				TooltipManager.instance.SetSpeachText(btnWatchADS.gameObject, text);
				UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _workbench.CurrentUpgrade.value, true);
				return;
			}
			
			AudioManager.Play("menu_click");
			// The ad is shown with the configured post-ad cooldown, and the speed-up request runs
			// only in its completion callback.
			AdsController.Show(AdsPlacement.CraftLevelBoost, Config.Inst.GetCommonProp(CommonProp.CooldownAfterAds), delegate
			{
				UpgradesController.Inst.SpeedUpAds(_type, _workbench.Id);
			});
			UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _workbench.CurrentUpgrade.value, true);
		});
		Profile.Inst.value.AdsAvailable.Bind(delegate (bool val)
        {
            // Runs on every change of ad availability, swapping the button between its enabled and
            // disabled sprites.
            btnWatchADS.normalSprite2D = val ? enableBtn : disabledBtn;
        }).AddTo(_tails);
	}

	public void Start()
	{
		_upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
		isManiac = UIWorkShop.instance.currentRole == Role.Maniac;
		
		IProfile profile = Profile.Inst.value;
		_upgrade = profile.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
		// The upgrade's Data value is the workbench key, looked up in the survivor or maniac
		// collection according to the role.
		_workbench = !isManiac ? profile.SurvivorWorkbenches.Get(_upgrade.Data.value) :
					 profile.ManiacWorkbenches.Get(_upgrade.Data.value);

		sprBackground.sprite2D = !isManiac ? survivorBg : maniacBg;

		// If either lookup fails, the content is not filled in and no bindings are made.
		if (_workbench != null && _upgrade != null)
		{
			int type = _upgrade.Type.value;
			SetState((UpgradeType)type);

			// Earlier finish callbacks are cleared so replaying the scale tween from the start
			// triggers none of them.
			tweenScale.onFinished.Clear();
			tweenScale.PlayFormStart();
			gameObject.SetActiveSafe(true);

			UIUniversalButtonHelper.SetWatchADSLabel(adsBtnLabel, _workbench.CurrentUpgrade.value, false);

			_upgrade.IsActive.Bind(delegate(bool val)
			{
				// Once the upgrade turns inactive, the dialog is destroyed, which also reaches
				// OnDestroy and disposes the bindings.
				if (!val) 
					PopupDialog.Destroy();

			}).AddTo(_tails);

			UIUniversalButton btnUpgradeLabels = btnSkipTime.GetComponent<UIUniversalButton>();

			// Each change of the remaining seconds rewrites the timer as a grey title plus the
			// time in white, and refreshes the skip price shown on the skip button.
			_workbench.CurrentUpgrade.value.TimeLeft.Bind(delegate(int secondsToCluse)
			{
				string time = secondsToCluse.SecondsToCooldownLocalize();
				timer.text = "[6A6A6AFF]" + UII2Localize.Inst.GetLocalization("UISpeedLevelUp_Title") + " [FFFFFFFF]" + time;
				btnUpgradeLabels.SetContent("Workshop_SpeedWith", _upgrade.SkipPrice.ToString());
			}).AddTo(_tails);
		}
	}

	private void SetState(UpgradeType machineUpgrade)
	{
		switch (machineUpgrade)
		{
			case UpgradeType.WorkbenchSpeedUpgradeType:
				WorkbenchLevel nextLevelSpeed;
				// TryGetValue leaves the next level null at the top level, which gives an empty
				// description; the current level is read with the indexer, so it must exist. For
				// example, current value 10 and next value 15 format the text with 5.
				Config.Inst.WorkbenchSpeedLevels.TryGetValue(_workbench.SpeedLevel.value + 1, out nextLevelSpeed);
				WorkbenchLevel currentSpeedLevel = Config.Inst.WorkbenchSpeedLevels[_workbench.SpeedLevel.value];
				string formatSting = UII2Localize.Inst.GetLocalization("workshop_machine_upgrade_description_speed");
				descriptionLable.text = nextLevelSpeed == null
					? string.Empty
					: string.Format(formatSting, nextLevelSpeed.value - currentSpeedLevel.value);
				_type = machineUpgrade;
				sprMachine.sprite2D = !isManiac? survivorSpeed : ManiacSpeed;
				break;

			case UpgradeType.WorkbenchWeightUpgradeType:
				WorkbenchLevel nextLevelWeight;
                Config.Inst.WorkbenchWeightLevels.TryGetValue(_workbench.WeightLevel.value + 1, out nextLevelWeight);
				WorkbenchLevel currentWeightLevel = Config.Inst.WorkbenchWeightLevels[_workbench.WeightLevel.value];
				formatSting = UII2Localize.Inst.GetLocalization("workshop_machine_upgrade_description_weight");
				descriptionLable.text = nextLevelWeight == null
					? string.Empty
					: string.Format(formatSting, nextLevelWeight.value - currentWeightLevel.value);
				_type = machineUpgrade;
				sprMachine.sprite2D = !isManiac ? survivorWeight : maniacWeight;
				break;
		}
	}
	
	private void OnDestroy()
	{
		// Releases every subscription made in Awake and Start.
		_tails.Dispose();
	}

}
}
