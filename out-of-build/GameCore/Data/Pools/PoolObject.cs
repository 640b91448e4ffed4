/*
 * Each derived type keeps its own static pool; FromPool returns the first unlocked instance, or
 * creates, initializes and stores a new one.
 */
namespace GameCore.Data.Pools {
	using System.Collections.Generic;
	public class PoolObject<T> where T : PoolObject<T>, new() {
		private static List<T> pool = new List<T>();

		private bool inUse;

		/// <summary>
		/// FromPool does not lock the instance; callers must call Lock themselves.
		/// </summary>
		public static T FromPool() {
			var size = pool.Count;
			for (int i = 0; i < size; ++i) {
				var item = pool[i];
				if (!item.inUse) {
					return item;
				}
			}
			var obj = new T();
			obj.Init();
			pool.Add(obj);
			return obj;
		}

		public bool isLocked {
			get {
				return inUse;
			}
		}

		protected virtual void Init() {
		}

		public void Lock() {
			inUse = true;
		}

		public void Unlock() {
			inUse = false;
		}
	}
}
