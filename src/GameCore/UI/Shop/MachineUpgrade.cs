namespace GameCore.UI.Shop
{
	/// <summary>
	/// Speed is zero and Weight one, matching the workbench speed and weight levels by name only.
	/// </summary>
	public enum MachineUpgrade
	{
		Speed,
		Weight
	}
}
