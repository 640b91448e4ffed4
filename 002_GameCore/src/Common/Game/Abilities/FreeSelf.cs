namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// A caged survivor's attempt to free itself (freeSelfProgress of its cage).
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Abilities/Utils.cs:82 (the older version, on the older BaseAbility); port them onto this base.
    public class FreeSelf : Free
    {
        public FreeSelf(AbilityData data) : base(data)
        {
        }
    }
}
