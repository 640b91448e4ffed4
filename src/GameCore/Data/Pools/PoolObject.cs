using System.Collections.Generic;

namespace GameCore.Data.Pools
{
    // Help class for object pooling system
    public class PoolObject<T> where T : PoolObject<T>, new()
    {
        // pooling
        static object sync = new object();
        static List<T> pool = new List<T>();

        // state of object in concurency
        bool inUse;

        /// <summary>
        /// Returns the first pooled object that is not in use, or else creates, initialises and
        /// keeps a new one. The object is marked as used under the lock, so no other call gets it
        /// before Unlock.
        /// </summary>
        public static T FromPool()
        {
            lock (sync)
            {
                int count = pool.Count;
                for (int i = 0; i < count; i++)
                {
                    T e = pool[i];
                    if (!e.inUse)
                    {
                        e.inUse = true;
                        return e;
                    }
                }

                T ee = new T();
                ee.Init();
                ee.inUse = true;
                pool.Add(ee);
                return ee;
            }
        }

        public bool isLocked
        {
            get { return inUse; }
        }

        protected virtual void Init()
        {

        }

        public void Lock()
        {
            inUse = true;
        }

        public void Unlock()
        {
            inUse = false;
        }
    }
}
