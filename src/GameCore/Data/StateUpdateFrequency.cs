using System;

namespace GameCore.Data
{
    /// <summary>
    /// How often a state is sent, and which states a send round covers. A state is sent in a round
    /// when the round's mask holds all of its bits. The match sends Highest every tick, Normal
    /// every 2nd tick and Medium every 4th; each mask holds the smaller ones, so HighFrequency
    /// states go every tick, MediumFrequency every 2nd and MinFrequency every 4th, and a Medium
    /// round (also the forced update) covers all of them.
    /// </summary>
    [Flags]
    public enum StateUpdateFrequency
    {
        None = 0,
        HighFrequency = 1,
        MediumFrequency = 2,
        MinFrequency = 4,

        Highest = HighFrequency,
        Normal = Highest | MediumFrequency,
        Medium = Normal | MinFrequency
    }
}
