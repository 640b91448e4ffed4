using System;
using GameCore.Common.Game.Items;
using GameCore.Data.MapObjects;

namespace GameCore.Data
{
    /// <summary>
    /// What a player brings (an item, count and level) as a game instance of the level: shown on the
    /// ground until collected, carried by the player who holds its item.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Data/DropObject.cs:5 (the older version, on IMapObject);
    // port them onto this form.
    public class DropObject : GameInstance
    {
        public GameInstanceState<int> count = new GameInstanceState<int>();
        public GameInstanceState<int> itemLevel = new GameInstanceState<int>();
        public readonly Cell<BaseItem> entity = new Cell<BaseItem>();

        public BaseItem Item
        {
            get { return entity.value; }
        }

        public ICell<bool> collected
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<Point> position
        {
            get { throw new NotImplementedException(); }
        }

        public override ICell<Point> Position
        {
            get { return position; }
        }
    }
}
