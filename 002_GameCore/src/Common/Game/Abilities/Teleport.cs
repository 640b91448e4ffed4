namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The maniac carries a stunned survivor off to a cage: the survivor's teleportProgress fills, then the survivor is locked.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Abilities/Teleport.cs:16 (the older version, on the older BaseAbility); port them onto this base.
    public class Teleport : BaseProgressAbility
    {
        public Teleport(AbilityData data) : base(data)
        {
        }
    }
}
