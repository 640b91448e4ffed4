using System;

/// <summary>
/// Carries the gold shortfall and a callback for success.
/// </summary>
public class NeededGoldDTO
{
    public int NeedGold { get; set; }
    public Action OnSuccess { get; set; }
}
