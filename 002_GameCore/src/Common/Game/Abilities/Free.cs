namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Frees a survivor locked in a cage: the cage's freeProgress fills with the free property of the players at it.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Abilities/BaseAbility.cs:594 (the older version, on the older BaseAbility); port them onto this base.
    public class Free : BaseProgressAbility
    {
        public Free(AbilityData data) : base(data)
        {
        }
    }
}
