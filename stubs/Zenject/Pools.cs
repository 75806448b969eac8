// Stand-in for Zenject's MemoryPool<T> and BindMemoryPool: a pool keeps the items it made; Spawn
// hands out an inactive one (or makes a new one the way the binding says) and Despawn takes it back,
// with the OnCreated / Reinitialize / OnDespawned hooks the app's pools override.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public abstract class MemoryPool<TValue>
    {
        readonly Stack<TValue> inactive = new Stack<TValue>();

        /// <summary>Set by BindMemoryPool: makes one new item.</summary>
        internal Func<TValue> make;

        internal void Prefill(int count)
        {
            for (int i = 0; i < count; i++) inactive.Push(CreateItem());
        }

        TValue CreateItem()
        {
            var item = make();
            OnCreated(item);
            return item;
        }

        public TValue Spawn()
        {
            var item = inactive.Count > 0 ? inactive.Pop() : CreateItem();
            Reinitialize(item);
            return item;
        }

        public void Despawn(TValue item)
        {
            if (inactive.Contains(item)) throw new ZenjectException("Tried to return an item to the pool twice: " + item);
            OnDespawned(item);
            inactive.Push(item);
        }

        protected virtual void OnCreated(TValue item)
        {
        }

        protected virtual void OnDespawned(TValue item)
        {
        }

        protected virtual void Reinitialize(TValue item)
        {
        }
    }

    /// <summary>Says how a bound pool makes its items (new, or copies of a prefab) and where they go.</summary>
    public class MemoryPoolBinder<TItem>
    {
        readonly Binding binding;
        internal int InitialSize;
        internal Object Prefab;
        internal Func<DiContainer, Transform> Parent = c => c.DefaultParent;

        internal MemoryPoolBinder(Binding binding)
        {
            this.binding = binding;
        }

        public MemoryPoolBinder<TItem> WithId(object id)
        {
            binding.Id = id;
            return this;
        }

        public MemoryPoolBinder<TItem> WithInitialSize(int size)
        {
            InitialSize = size;
            return this;
        }

        public MemoryPoolBinder<TItem> FromComponentInNewPrefab(Object prefab)
        {
            Prefab = prefab;
            return this;
        }

        public MemoryPoolBinder<TItem> UnderTransform(Transform parent)
        {
            Parent = c => parent;
            return this;
        }

        /// <summary>Puts the items under a new object of that name, made with the pool.</summary>
        public MemoryPoolBinder<TItem> UnderTransformGroup(string groupName)
        {
            Transform group = null;
            Parent = c =>
            {
                if (group == null) group = c.CreateEmptyGameObject(groupName).transform;
                return group;
            };
            return this;
        }
    }

    public partial class DiContainer
    {
        /// <summary>Binds the pool once (cached); its initial items are made with it.</summary>
        public MemoryPoolBinder<TItem> BindMemoryPool<TItem, TPool>() where TPool : MemoryPool<TItem>
        {
            var binding = AddBinding(new[] { typeof(TPool) }, typeof(TPool));
            binding.Scope = BindScope.Cached;
            var binder = new MemoryPoolBinder<TItem>(binding);
            binding.Create = ctx =>
            {
                var pool = (TPool)Instantiate(typeof(TPool));
                pool.make = () => binder.Prefab != null
                    ? InstantiatePrefabForComponent<TItem>(binder.Prefab, binder.Parent(this))
                    : Instantiate<TItem>();
                pool.Prefill(binder.InitialSize);
                return pool;
            };
            return binder;
        }
    }
}
