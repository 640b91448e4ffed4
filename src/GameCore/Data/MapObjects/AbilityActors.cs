using System;
using System.Collections.Generic;
using ZergRush;

namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// Lookup of ability actors by property. The search is linear, and the first entry with a
    /// matching property wins.
    /// </summary>
    public class AbilityActorsCollection : IDisposable
    {
        List<Map> _maps = new List<Map>();

        class Map
        {
            public CharacterPropertyEnum Property;
            public AbilityActors AbilityActors;
        }

        public AbilityActors AddAbilityActors(AbilityActors abilityActors)
        {
            _maps.Add(new Map() { Property = abilityActors.Property, AbilityActors = abilityActors});
            return abilityActors;
        }

        public AbilityActors GetAbilityActors(CharacterPropertyEnum property)
        {
            for (int i = 0, l = _maps.Count; i < l; i++)
            {
                if (_maps[i].Property == property)
                    return _maps[i].AbilityActors;
            }
            return null;
        }

        public bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            for (int i = 0, l = _maps.Count; i < l; i++)
            {
                // Disposing the collection also disposes every AbilityActors it holds.
                _maps[i].AbilityActors.Dispose();
                _maps[i].AbilityActors = null;
            }
            _maps.Clear();
            _maps = null;
        }
    }

    // Помошник для хранения перса/перков и мощи по определенному проперти
    public class AbilityActors : IDisposable
    {
        // Поулинг персов
        static object sync = new object();
        /// <summary>
        /// The actor pool is shared by all instances and guarded by sync. Actor.Return pushes
        /// entries back into it.
        /// </summary>
        static Stack<Actor> _pool = new Stack<Actor>();

        private static Actor GetActor()
        {
            lock (sync)
            {
                if (_pool.Count > 0)
                    return _pool.Pop();

                return new Actor();
            }
        }

        // Сортиртровщик для акторов
        private static ActorComparer _comparer;
        private static ActorComparer comparer
        {
            get
            {
                lock (sync)
                {
                    // Created lazily under the same lock as the pool.
                    return _comparer ?? (_comparer = new ActorComparer());
                }
            }
        }

        class ActorComparer : IComparer<Actor>
        {
            public int Compare(Actor x, Actor y)
            {
                // Sorts by descending property power, so the highest power gets index 0.
                int s = Math.Sign(x.PropertyPower.value - y.PropertyPower.value);
                return -s;
            }
        }

        // Кэш эвента для изменения прогресса перка/перса
        private Action<float> _powerChangedCallback;
        /// <summary>
        /// The delegate is cached so every actor's listener gets the same instance.
        /// </summary>
        private Action<float> powerChangedCallback => _powerChangedCallback ?? (_powerChangedCallback = OnActorPropertyPowerChanged);
        
        // Мощь активного использования перка, цифра - его порядок в лисе персов
        // индекс -> мощь
        public static float GetPower(int index)
        {
            // Ranks 0 to 3 get 1, 0.75, 0.5 and 0.25. A fifth actor or later gets 0.
            switch (index)
            {
                case 0:
                    return 1f;
                case 1:
                    return 0.75f;
                case 2:
                    return 0.5f;
                case 3:
                    return 0.25f;
                default:
                    return 0;
            }
        }

        public CharacterPropertyEnum Property { get; private set; }

        List<Actor> actors = new List<Actor>();
        public int Count => actors.Count;

        public Actor this[int index] => actors[index];

        public AbilityActors(CharacterPropertyEnum property)
        {
            Property = property;
        }

        // Индекс для пользователя в списке
        private int GetIndex(PlayerObject player)
        {
            for (int i = 0, l = actors.Count; i < l; i++)
            {
                if (actors[i].Player == player) return i;
            }
            return -1;
        }

        private bool Contains(PlayerObject player)
        {
            for (int i = 0, l = actors.Count; i < l; i++)
            {
                if (actors[i].Player == player) return true;
            }
            return false;
        }

        public void AddActor(PlayerObject player)
        {
            // A player is added only once. Repeat calls do nothing.
            if (Contains(player)) return;

            int index = actors.Count;
            var cell = player.GetProperty(Property);
            // The new actor goes in before the first actor with strictly lower power, so ties go
            // after existing entries. Example: powers [5, 3] and a new 4 give index 1, which is
            // power 0.75.
            for (int i = 0, l = actors.Count; i < l; i++)
            {
                if (actors[i].PropertyPower.value < cell.value)
                {
                    index = i;
                    break;
                }
            }
            Actor actor = GetActor();
            actor.Player = player;
            actor.PropertyPower = cell;
            actor.Power = GetPower(index);
            actors.Insert(index, actor);
            for (int i = index + 1, l = actors.Count; i < l; i++)
                actors[i].Power = GetPower(i);
            // The listener is attached only after the actor is in the list, so a re-sort triggered
            // by a change includes it.
            actor.PropertyPowerListener = actor.PropertyPower.ListenUpdates(powerChangedCallback);
        }

        public void RemoveActor(PlayerObject player)
        {
            for (int i = 0, l = actors.Count; i < l; i++)
            {
                if (actors[i].Player == player)
                {
                    // Return releases the listener and pools the actor before the list entry is
                    // removed.
                    actors[i].Return();
                    actors.RemoveAt(i);
                    for (int j = i; j < actors.Count; j++)
                        actors[j].Power = GetPower(j);
                    return;
                }
            }
        }

        public void ClearActors()
        {
            actors.Clear();
        }

        /// <summary>
        /// Any power change re-sorts and reassigns every rank. The new value itself is not read.
        /// </summary>
        void OnActorPropertyPowerChanged(float power)
        {
            Sort();
        }

        void Sort()
        {
            // List.Sort is unstable, so actors with equal power may swap places between sorts.
            actors.Sort(comparer);
            for (int i = 0, l = actors.Count; i < l; i++)
            {
                actors[i].Power = GetPower(i);
            }
        }

        public bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            for (int i = 0, l = actors.Count; i < l; i++)
            {
                actors[i].Return();
            }
            actors.Clear();
            actors = null;
        }

        /// <summary>
        /// Pooled entry. Return clears it and pushes it back under the shared lock, so it must not
        /// be used after Return.
        /// </summary>
        public class Actor
        {
            public PlayerObject Player;
            public float Power;
            public ICell<float> PropertyPower;
            public IDisposable PropertyPowerListener;

            public void Return()
            {
                lock (sync)
                {
                    Player = null;
                    Power = 0;
                    PropertyPower = null;
                    if (PropertyPowerListener != null)
                    {
                        PropertyPowerListener.Dispose();
                        PropertyPowerListener = null;
                    }
                    _pool.Push(this);
                }
            }
        }
    }
}
