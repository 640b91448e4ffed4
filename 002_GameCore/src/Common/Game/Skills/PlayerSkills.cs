using System;
using GameCore.Data;

namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// A player's skills, those of its character up to its skill level (its state fields, synced
    /// with it); started with the player.
    /// </summary>
    public class PlayerSkills : GameInstanceStateComplex
    {
        public PlayerSkills(PlayerObject carrier)
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public override void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
