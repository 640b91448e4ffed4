// Stand-in for the ZergRush reactive library (not available): the order in which listeners are called.
// Higher values are called first; listeners of the same priority are called in subscription order.
// The members are the ones the game names.

public enum Priority
{
    AnticipatePassivePriority = -20,
    Low = -10,
    Normal = 0,
    Default = 0,
    High = 10,
    Higher = 20,
    VeryHigh = 30,
    highest = 100,
    Max = 1000,
}
