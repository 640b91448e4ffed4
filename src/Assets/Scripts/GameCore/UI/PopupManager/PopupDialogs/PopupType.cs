namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	/// <summary>
	/// Values follow declaration order; inserting a member shifts every later value, Unique
	/// included.
	/// </summary>
	public enum PopupType
	{
		Standby,
		StandbyOfConnectionToServer,
		StandbyOfProcessingRequestToStore,
		Error,
		ErrorOfAds,
		ErrorOfNoConnection,
		ErrorOfBreakConnection,
		ErrorOfGameVersion,
		ErrorOfReloadServer,
		ErrorOfServerUpdate,
		ErrorOfQuit,
		ErrorOfBrokenPartner,
		SimpleDialog,
		SimpleDialogOfQuit,
		SimpleDialogOfQuitMatch,
		SimpleDialogOfNewVersion,
		HelpOfLevel,
		HelpOfRank,
		Unique,
		WorkshopItemInfo,
		WorkShopUpgradeMachine,
	}
}
