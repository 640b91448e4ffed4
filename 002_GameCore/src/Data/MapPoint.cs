using GameCore.Data.MapObjects;

namespace GameCore.Data
{
    /// <summary>
    /// A bare point of the map as a game instance, for bots to walk to.
    /// </summary>
    public class MapPoint : GameInstance
    {
        private Point _position;

        public static MapPoint Spawn(Point position)
        {
            return new MapPoint { _position = position };
        }

        public override ICell<Point> Position
        {
            get { return new StaticCell<Point>(_position); }
        }

        public override Point GetPosition()
        {
            return _position;
        }
    }
}
