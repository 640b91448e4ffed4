public enum DialogInterface
{
	/// <summary>
	/// Every code is negative, so none of them equals zero or any positive number.
	/// </summary>
	Positive = -1,
	Negative = -2,
	Neutral = -3,
}
