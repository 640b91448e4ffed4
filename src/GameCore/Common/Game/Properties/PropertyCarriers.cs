using System;
using System.Collections;
using System.Collections.Generic;

namespace GameCore.Common.Game.Properties
{
    /// <summary>
    /// The property carriers of type T among a player's carriers (its active effects, its skills,
    /// its items), as they come and go: the source is read again on every change.
    /// </summary>
    public class PropertyCarriers<T> : IEnumerable<T> where T : class, IPropertyCarrier
    {
        private readonly Func<IEnumerable<IPropertyCarrier>> _source;
        private readonly IEmptyStream _changed;

        public PropertyCarriers(Func<IEnumerable<IPropertyCarrier>> source, IEmptyStream changed)
        {
            _source = source;
            _changed = changed;
        }

        /// <summary>
        /// The greatest value of func over the carriers, or defaultValue while there are none.
        /// </summary>
        public ICell<float> MergeMaxNullable(Func<T, float> func, float defaultValue)
        {
            return Follow(() =>
            {
                var found = false;
                var max = defaultValue;
                foreach (var carrier in this)
                {
                    var value = func(carrier);
                    if (!found || value > max) max = value;
                    found = true;
                }
                return max;
            });
        }

        /// <summary>
        /// True while some carrier passes the predicate (or, without one, while there is one).
        /// </summary>
        public ICell<bool> Any(Func<T, bool> predicate = null)
        {
            return Follow(() =>
            {
                foreach (var carrier in this)
                {
                    if (predicate == null || predicate(carrier)) return true;
                }
                return false;
            });
        }

        /// <summary>
        /// A value of the carriers, computed again as they come and go.
        /// </summary>
        internal ICell<TR> Merge<TR>(Func<IEnumerable<T>, TR> func)
        {
            return Follow(() => func(this));
        }

        private ICell<TR> Follow<TR>(Func<TR> compute)
        {
            var cell = new Cell<TR>(compute());
            _changed.Listen(() =>
            {
                if (!cell.Disposed) cell.value = compute();
            });
            return cell;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var carrier in _source())
            {
                var typed = carrier as T;
                if (typed != null) yield return typed;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
