namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Repairs a generator: its repairProgress fills with the repair property of the players at it.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Abilities/BaseAbility.cs:755 (the older version, on the older BaseAbility); port them onto this base.
    public class Repair : BaseProgressAbility
    {
        public Repair(AbilityData data) : base(data)
        {
        }
    }
}
