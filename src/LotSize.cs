/// <summary>
/// Declared from smallest to biggest, so comparing values follows size order.
/// </summary>
public enum LotSize
{
	Small,
	Middle,
	Big
}
