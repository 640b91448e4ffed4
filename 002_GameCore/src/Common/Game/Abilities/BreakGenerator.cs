namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The maniac's hit on a generator, which takes repair progress off it.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Abilities/Utils.cs:478 (the older version, on the older BaseAbility); port them onto this base.
    public class BreakGenerator : BaseHit
    {
        public BreakGenerator(AbilityData data) : base(data)
        {
        }
    }
}
