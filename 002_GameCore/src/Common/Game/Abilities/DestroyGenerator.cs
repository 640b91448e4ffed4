namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The maniac's hit that destroys a generator (destroyProgress), allowed by the Destruct skill.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Abilities/Utils.cs:649 (the older version, on the older BaseAbility); port them onto this base.
    public class DestroyGenerator : BaseHit
    {
        public DestroyGenerator(AbilityData data) : base(data)
        {
        }
    }
}
