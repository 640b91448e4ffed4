/*
 * Extension method that sets a button's ads text. It reads a minute count from config and formats
 * it into the localized CutTime_WatchADS text. If the upgrade's remaining time fits within one
 * reduction, it shows Complited_WatchADS instead. A click subtracts one reduction first.
 */
using GameCore.Data;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using UnityEngine;

namespace Assets.Scripts.GameCore.UI.Helpers
{
	public static class UIUniversalButtonHelper
	{
		public static void SetWatchADSLabel(this UIUniversalButton uIUniversalButton, IUpgrade upgrade, bool isButtonClick = false, CommonProp commonProp = CommonProp.AdsBoostTouchKoef)
			{
				int reductionMinutes = Config.Inst.GetCommonProp(commonProp);
				string reductionText = reductionMinutes.ValueToMinLocalize();
				string secondText = string.Format(UII2Localize.Inst.GetLocalization("CutTime_WatchADS"), reductionText);
				if (upgrade != null)
				{
					int timeLeft = upgrade.TimeLeft.value;
                    int reductionSeconds = reductionMinutes * 60;
					if (isButtonClick)
						timeLeft -= reductionSeconds;
					// Example: 5 minutes gives 300 s. With TimeLeft 500 and a click, 500 - 300 =
					// 200, and 200 ≤ 300, so the completed text is shown.
					if (timeLeft <= reductionSeconds)
					{
						secondText = UII2Localize.Inst.GetLocalization("Complited_WatchADS");
					}
				}
				uIUniversalButton.SetContent(secondText, null);
			}
	}
}
