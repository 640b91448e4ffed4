namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// What the config says of an ability: its id (sent in the match events), its name (also the
    /// name of its icon), its localization term and whether it runs by itself.
    /// </summary>
    public class AbilityData
    {
        public short id;
        public string name;
        public string title;
        public bool auto;

        public AbilityData(short id)
        {
            this.id = id;
        }
    }
}
