using System;

namespace GameCore.Data
{
    /// <summary>
    /// How far an AllInRange state is delivered, and how far a viewer is from the instance
    /// (below 15, below 30, beyond). A state goes to a viewer whose distance mask holds all of the
    /// state's bits: a near viewer (SmallRange) gets every range, a far one (BigRange) only the
    /// BigRange states.
    /// </summary>
    [Flags]
    public enum StateDeliveryDistances
    {
        None = 0,
        BigRange = 1,
        MediumRange = BigRange | 2,
        SmallRange = MediumRange | 4
    }
}
