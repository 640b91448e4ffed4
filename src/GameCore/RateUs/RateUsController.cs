/*
 * Stores in PlayerPrefs whether the rate-us popup has been shown, and queues the popup while that
 * flag is unset. ShowRateUs adds the popup to ActionQueueController only when RateUsShown is
 * false, and does not set the flag itself. ResetRateUs deletes the key, which then reads back as
 * not shown.
 */
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Data;
using GameCore.UI.Common;

namespace GameCore.RateUs
{
    public class RateUsController
    {
		public const string RATE_US_SHOWN = "RateUs_shown";

	    public static bool RateUsShown
	    {
		    get
		    {
				// Any stored value above 0 counts as shown; a missing key reads as 0.
				return PlayerPrefs.GetInt(RATE_US_SHOWN, 0) > 0;
		    }
		    set
		    {
				PlayerPrefs.SetInt(RATE_US_SHOWN, value ? 1 : 0);
		    }
	    }
		
		public static void ShowRateUs()
        {
            if (!RateUsShown)
                ActionQueueController.Inst.AddAction(() => 
                    PopupManager.Instance.InitializeDialog<UIRateUs>(PopupType.Unique, PriorityOfPopupDialog.Normal));
        }
		
		public static void ResetRateUs()
		{
			PlayerPrefs.DeleteKey(RATE_US_SHOWN);
		}	
    }
}
