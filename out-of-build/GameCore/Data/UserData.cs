/*
 * Holds one match participant's role, name, character and AI settings, either left empty or filled
 * from a session player record.
 */
using GameCore.Common.Game.Controller.AI;

namespace GameCore.Data
{
    public class UserData
    {
        public Role role;
        public string username;
        public int characterId;
        public bool ai;
        public AIRole aiRole;
        public int aiLevel;

        public UserData()
        {

        }

        public UserData( GameSessionData.PlayerData pl )
        {
            // A true isManiak flag gives the Maniac role, and any other player becomes a Survivor.
            if( pl.isManiak ) role = Role.Maniac;else role = Role.Survivor;
            username = pl.playerName;
            characterId = pl.characterId;
            // Only the current player is marked human; every other session player is treated as
            // AI.
            ai = !pl.isCurrentPlayer;
            aiRole = pl.aiRole;
            aiLevel = pl.aiLevel;
        }
    }
}
