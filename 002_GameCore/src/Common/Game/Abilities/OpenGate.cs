namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Opens a gate: the gate's openProgress fills with the open_gate property of the players at it.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Abilities/BaseAbility.cs:891 (the older version, on the older BaseAbility); port them onto this base.
    public class OpenGate : BaseProgressAbility
    {
        public OpenGate(AbilityData data) : base(data)
        {
        }
    }
}
