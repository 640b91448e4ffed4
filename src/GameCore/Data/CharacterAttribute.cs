using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A character attribute of the config (GameConfig.CharacterAttribute); id is its
    /// CharacterAttributeEnum value.
    /// </summary>
    public class CharacterAttribute
    {
        public readonly int id;
        public readonly string name;

        public CharacterAttribute(int id, GameConfig.Types.CharacterAttribute row)
        {
            this.id = id;
            name = row.Name;
        }
    }
}
