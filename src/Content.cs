/// <summary>
/// Values follow declaration order from zero, so reordering changes any stored or compared number.
/// </summary>
public enum Content
{
	Item,
	Character,
	Gold,
	Silver,
	Fragment,
	Exp,
}
