/*
 * Character ids resolve to localized names and descriptions through a lazily created singleton
 * that keeps a dictionary of DescriptionChar entries keyed by id. The static helpers get an id
 * either directly or from the profile's character for an upgrade. They fetch or create its entry
 * through GetCharInfoToId, then pass one of its term keys to UII2Localize or set it on an I2
 * Localize component. Each key is a fixed prefix plus the id, so an entry holds nothing but that
 * id.
 */
using System.Collections.Generic;
using GameCore.Data;
using GameCore.UI;

namespace ResourceCollection
{
    /// <summary>
    /// Builds localization term keys from character ids, creating an entry on demand for any id.
    /// </summary>
    public class CharacterDescription
    {
        private static CharacterDescription instace;

        /// <summary>
        /// Grows by one entry for each distinct id ever requested; nothing removes entries.
        /// </summary>
        private Dictionary<int, DescriptionChar> chars = new Dictionary<int, DescriptionChar>();
        public static CharacterDescription Instance
        {
            get
            { 
                // The first access creates the instance and every later access returns that same
                // object.
                return instace ?? (instace = new CharacterDescription());
            }
        }

        public static string GetCharShortNameLocalize(IUpgrade upgrade)
        {
            // The character is resolved from the profile through the upgrade's data value, so a
            // profile must be loaded.
            ICharacter c = Profile.Inst.value.Characters.Get((upgrade.Data.value));
            DescriptionChar character = Instance.GetCharInfoToId(c.Id);
            return UII2Localize.Inst.GetLocalization(character.tagShortName);

        }

        public static string GetCharShortNameToId(int id)
        {
            DescriptionChar character = Instance.GetCharInfoToId(id);
            return UII2Localize.Inst.GetLocalization(character.tagShortName);
        }

        /// <summary>
        /// Sets the term key rather than a translated string, so the Localize component resolves
        /// the text itself.
        /// </summary>
        public static void SetTearmNameById(int id, I2.Loc.Localize localize)
        {
            DescriptionChar character = Instance.GetCharInfoToId(id);
            localize.SetTerm(character.tagShortName);
        }

        public static string GetCharFullNameLocalize(IUpgrade upgrade)
        {
            // Same profile lookup as the short-name helper, but the full-name term is returned.
            ICharacter c = Profile.Inst.value.Characters.Get((upgrade.Data.value));

            DescriptionChar character = Instance.GetCharInfoToId(c.Id);
            return UII2Localize.Inst.GetLocalization(character.tagFullName);
        }

        public static string GetCharFullNameToId(int id)
        {
            DescriptionChar character = Instance.GetCharInfoToId(id);
            return UII2Localize.Inst.GetLocalization(character.tagFullName);
        }


        public static string GetCharDescriptionToId(int id)
        {
            DescriptionChar character = Instance.GetCharInfoToId(id);
            return UII2Localize.Inst.GetLocalization(character.tagDescription);
        } 

        /// <summary>
        /// Never fails: unknown ids get a new entry, and localization decides whether the term
        /// exists.
        /// </summary>
        public DescriptionChar GetCharInfoToId(int id)
        {
            // Checking before Add keeps one entry per id, so a repeated id returns the same
            // object.
            if(!chars.ContainsKey(id))
            {
                chars.Add(id, new DescriptionChar() { id = id });
            }
            return chars[id];
        } 

        [System.Serializable]
        public class DescriptionChar
        {
            public int id;

            public string tagShortName
            {
                get
                {
                    // For id 7 the key is "Character_shortName_7".
                    return "Character_shortName_" + id;
                }
            }
            public string tagFullName
            {
                get
                {
                    return "Character_fullName_" + id;
                }
            }
            public string tagProfession
            {
                get
                {
                    return "Character_profession_" + id;
                }
            }
            public string tagDescription
            {
                get
                {
                    // The key uses the info prefix, so id 3 gives "Character_info_3".
                    return "Character_info_" + id;
                }
            }
        }
    }
}
