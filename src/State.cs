/// <summary>
/// NotUsed is zero, so a default State is NotUsed.
/// </summary>
public enum State
{
    NotUsed,
    Used
}
