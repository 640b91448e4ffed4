/// <summary>
/// Active is zero, so a default StateActive is Active.
/// </summary>
public enum StateActive
{
	Active, Deactivate
}
