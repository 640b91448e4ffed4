namespace GameCore.Data
{
    /// <summary>
    /// A map of the game as the profile's map list sees it.
    /// </summary>
    public class MapData
    {
        public readonly int id;

        public MapData(int id)
        {
            this.id = id;
        }
    }
}
