namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// A footstep a player left: where, facing where, which foot, in which state, and how long it
    /// still shows.
    /// </summary>
    public class Step : GameInstance
    {
        public PlayerObject player;
        public PlayerState state;
        public Point position;
        public float rotation;
        public bool flip;
        public float time;

        public override ICell<Point> Position
        {
            get { return new StaticCell<Point>(position); }
        }

        public override Point GetPosition()
        {
            return position;
        }
    }
}
