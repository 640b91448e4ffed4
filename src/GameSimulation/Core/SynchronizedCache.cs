using System.Collections.Generic;

namespace GameSimulation.Core
{
    /// <summary>
    /// A cache of T by id shared between the host's threads (UsersStatesCache keeps the users' states by
    /// user id).
    /// </summary>
    public class SynchronizedCache<T>
    {
        private readonly Dictionary<long, T> _items = new Dictionary<long, T>();

        public void Set(long id, T item)
        {
            lock (_items)
                _items[id] = item;
        }

        /// <summary>
        /// The item of the id, or default(T) when the cache has none.
        /// </summary>
        public T Get(long id)
        {
            lock (_items)
            {
                T item;
                return _items.TryGetValue(id, out item) ? item : default(T);
            }
        }
    }
}
