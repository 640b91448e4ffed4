using GameCore.Common.Game.Items;
using GameCore.Data.MapObjects;

namespace GameCore.Data
{
    /// <summary>
    /// What a player brings (an item, count and level) as a game instance of the level: shown on the
    /// ground until collected, carried by the player who holds its item. It counts as collected from
    /// the moment one holds it; on each tick it takes the position of that player. It goes to the clients
    /// as an instance of no type whose sub type is its item's id.
    /// </summary>
    public class DropObject : GameInstance
    {
        public GameInstanceState<int> count = new GameInstanceState<int>();
        public GameInstanceState<int> itemLevel = new GameInstanceState<int>();
        public readonly Cell<BaseItem> entity = new Cell<BaseItem>();

        public BaseItem Item
        {
            get { return entity.value; }
        }

        private readonly Cell<bool> _collected = new Cell<bool>();
        private readonly Cell<Point> _position = new Cell<Point>();

        public DropObject()
        {
            entity.Bind(item =>
            {
                if (item != null)
                    item.carrier.Bind(holder => _collected.value = holder != null);
            });
        }

        public ICell<bool> collected
        {
            get { return _collected; }
        }

        public ICell<Point> position
        {
            get { return _position; }
        }

        public override ICell<Point> Position
        {
            get { return position; }
        }

        public override Point GetPosition()
        {
            return _position.value;
        }

        public override int GetInstanceSubType()
        {
            return Item != null ? Item.item.id : 0;
        }

        public override int GetInstanceCount()
        {
            return count.value;
        }

        public override void Update(float delta)
        {
            if (Disposed) return;
            base.Update(delta);
            var holder = Item != null && Item.carrier != null ? Item.carrier.value : null;
            _collected.value = holder != null;
            if (holder != null && !holder.Disposed) _position.value = holder.position.value;
        }
    }
}
