using System.Collections.ObjectModel;

// Stand-in for the ZergRush reactive library (not available): a list that tells of its changes. addStream
// sends each added item; updateStream sends the list after every change (add, remove, replace, clear).
namespace PluginsRoot.ZergRush
{
    public class CellList<T> : Collection<T>
    {
        public readonly Stream<T> addStream = new Stream<T>();
        public readonly Stream<CellList<T>> updateStream = new Stream<CellList<T>>();

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            addStream.Send(item);
            updateStream.Send(this);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            updateStream.Send(this);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            updateStream.Send(this);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            updateStream.Send(this);
        }
    }
}
