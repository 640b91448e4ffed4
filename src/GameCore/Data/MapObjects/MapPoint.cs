namespace GameCore.Data.MapObjects
{
    using ZergRush;

    /***
    * Точка карты как цель бота (куда идти): стоит на своей точке, ни к какому уровню не привязана.
    */

    public class MapPoint : GameInstance
    {
        private Point _point;
        private StaticCell<Point> _position;

        public override ICell<Point> Position
        {
            get { return _position ?? (_position = new StaticCell<Point>(_point)); }
        }

        public override Point GetPosition()
        {
            return _point;
        }

        public static MapPoint Spawn(Point point)
        {
            return new MapPoint { _point = point };
        }
    }
}
