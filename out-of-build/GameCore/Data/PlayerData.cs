/*
 * Holds one player's observable state, activity, position, rotation, recovery and fear cells,
 * along with character, name and AI settings. Derived properties build boolean cells from the
 * state cell, and shortUsername trims long usernames.
 */
using UnityEngine;
using System.Linq;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller.AI;

namespace GameCore.Data
{
    public class PlayerData
    {
        public const int shortNameMinLength = 3;
        public const int shortNameMaxLength = 10;
        public Cell<PlayerState> state = new Cell<PlayerState>(PlayerState.Normal);
        public Cell<PlayerActivity> activity = new Cell<PlayerActivity>(PlayerActivity.Idle);
        public Cell<Point> position = new Cell<Point>();
        public FloatCell rotation = new FloatCell();
        public FloatCell recovery = new FloatCell();
        public FloatCell fear = new FloatCell();
        public StoragePlayerData_Character character;
        public string username;
        public bool ai;
        public AIRole aiRole;
        public int aiLevel;

        /// <summary>
        /// Names shorter than 10 characters pass through unchanged. Longer ones are cut at the
        /// first space at or after index 3, then cut to 10 characters; for example, 'Abcdefghijkl
        /// Mn' is cut at 12 to 'Abcdefghijkl' and then to 'Abcdefghij'. username must not be null.
        /// </summary>
        public string shortUsername
        {
            get
            {
                if (username.Length < shortNameMaxLength)
                {
                    return username;
                }
                string result = username;
                int index = result.IndexOf(' ', shortNameMinLength);
                if (index > 0 && index < username.Length)
                {
                    result = username.Substring(0, index);
                }
                if (result.Length > shortNameMaxLength)
                {
                    result = result.Substring(0, shortNameMaxLength);
                }
                return result;
            }
        }

        public Role role
        {
            get
            {
                // Looks up the role by character id, so character must be set and its id must be
                // present in CharactersStorage.Characters.
                return CharactersStorage.Characters[character.id].role;
            }
        }

        public ICell<bool> isWounded
        {
            get
            {
                // Each read builds a new cell derived from state through Select.
                return state.Select((val) => val == PlayerState.Wounded);
            }
        }

        public ICell<bool> isDead
        {
            get
            {
                return state.Select((val) => val == PlayerState.Dead);
            }
        }

        public ICell<bool> isEscaped
        {
            get
            {
                return state.Select((val) => val == PlayerState.Escaped);
            }
        }

        public ICell<bool> isHanged
        {
            get
            {
                // True for Locked and also for Dead.
                return state.Select((val) => val == PlayerState.Locked || val == PlayerState.Dead);
            }
        }

	    public ICell<bool> isActiveState
	    {
		    get
		    {
			    // Normal, Adrenaline and Wounded count as active; every other state does not.
			    return state.Select((val) => val == PlayerState.Normal || val == PlayerState.Adrenaline || val == PlayerState.Wounded);
		    }
	    }
	}
}
