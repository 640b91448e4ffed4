/// <summary>
/// Values follow declaration order from zero; reordering changes any stored number.
/// </summary>
public enum DoorType
{
	wood,
	metal,
	gate
}
