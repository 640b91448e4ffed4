/*
 * Static session setup holding four survivor slots, one maniac slot, and the AI roles and levels
 * that bots draw from. GenerateRandom fills a slot as a bot: it marks the slot as not the current
 * player, sets the side from its argument, picks a role from the matching list and assigns a
 * random avatar.
 */
using UnityEngine;
using GameCore.Common.Game.Controller.AI;
using GameCore.Tools;

public class GameSessionData : MonoBehaviour {
    public class PlayerData
    {
        public bool isCurrentPlayer;
        public string playerName;
        public Sprite playerAvatar;

        public bool isManiak = false;
        public int characterId = 0; 
        private int avatarNum = 0;
        
        public AIRole aiRole;
        public int aiLevel = 1;

        public int rank = 0;

        public void GenerateRandom(bool isManiakValue)
        {
            isCurrentPlayer = false;

            isManiak = isManiakValue;
            
            if (isManiak)
            {
                // Maniacs use character id 100; survivors get a random id from
                // NGUITools.RandomRange(0, 3).
                characterId = 100;
                aiRole = maniacRoles.Random();
            }
            else
            {
                characterId = NGUITools.RandomRange(0, 3);
                aiRole = survivorRoles.Random();
            }

            // The name and the image come from the same avatar number, so they match.
            avatarNum = ResourceCollection.MainResourcesCollection.GetRandomAvatarNum();
            playerName = ResourceCollection.MainResourcesCollection.GetAvatarName(avatarNum);
            playerAvatar = ResourceCollection.MainResourcesCollection.GetAvatarImage(avatarNum);
        }
    }

    public static PlayerData[] survivors = new PlayerData[] { new PlayerData(), new PlayerData(), new PlayerData(), new PlayerData() };
    public static PlayerData maniac = new PlayerData();

    public static AIRole[] survivorRoles = new AIRole[] { AIRole.Doctor, AIRole.Engineer, AIRole.Rogue, AIRole.Savior };
    /// <summary>
    /// One element, left at the enum's default value.
    /// </summary>
    public static AIRole[] maniacRoles = new AIRole[1];

    public static int[] survivorLevels = new int[] { 1, 2, 3 };
    public static int[] maniacLevels = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

}
