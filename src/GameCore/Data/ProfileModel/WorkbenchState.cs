namespace GameCore.Data.ProfileModel
{
	/// <summary>
	/// Locked is zero, so a default WorkbenchState is Locked.
	/// </summary>
	public enum WorkbenchState
	{
		Locked,
		Free,
		Busy,
		Upgrade
	}
}
