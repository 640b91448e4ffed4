
/*
 * Converts CharacterViewTypes to and from byte and character-id integers, and maps each view type
 * to a prefab tag string. ToViewType and ToByte are plain casts, while ToCharacterViewType and
 * ToPrefabTag use switches that fall back to Runner for anything unlisted.
 */
namespace GameCore.Data
{
    public static class ViewTypeExt
    {
        /// <summary>
        /// The cast accepts any byte, even one with no named member, without checking.
        /// </summary>
        public static CharacterViewTypes ToViewType(this byte type)
        {
            return (CharacterViewTypes) type;
        }

        /// <summary>
        /// An unchecked cast keeps only the low eight bits, so any member valued above 255 would
        /// not round-trip through ToViewType.
        /// </summary>
        public static byte ToByte(this CharacterViewTypes type)
        {
            return (byte) type;
        }

        public static CharacterViewTypes ToCharacterViewType(this int charId)
        {
            // Only ids 1 to 6 and 101 to 102 are mapped; for example, 101 gives Butcher, while 0
            // or 7 falls through to the default below.
            switch (charId)
            {
                case 1:
                    return CharacterViewTypes.Runner;
                case 2:
                    return CharacterViewTypes.Medic;
                case 3:
                    return CharacterViewTypes.Hunter;
                case 4:
                    return CharacterViewTypes.Rogue;
                case 5:
                    return CharacterViewTypes.Soldier;
                case 6:
                    return CharacterViewTypes.Scientist;
                case 101:
                    return CharacterViewTypes.Butcher;
                case 102:
                    return CharacterViewTypes.Cultist;
            }

            return CharacterViewTypes.Runner;
        }

        /// <summary>
        /// Any value not listed, such as an undefined byte from ToViewType, gets the Runner tag
        /// below.
        /// </summary>
        public static string ToPrefabTag(this CharacterViewTypes type)
        {
            switch (type)
            {
                case CharacterViewTypes.Runner:
                    return "char_Jeck";
                case CharacterViewTypes.Hunter:
                    return "char_Hunter";
                case CharacterViewTypes.Rogue:
                    return "char_Thief";
                case CharacterViewTypes.Soldier:
                    return "char_Soldier";
                case CharacterViewTypes.Medic:
                    return "char_Mery";
                case CharacterViewTypes.Scientist:
                    return "char_Scientist";
                case CharacterViewTypes.Butcher:
                    return "char_Butcher";
                case CharacterViewTypes.Cultist:
                    return "char_Cultist";
            }

            return "char_Jeck";
        }
    }
}
