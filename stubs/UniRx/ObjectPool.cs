// Stand-in for UniRx.Toolkit.ObjectPool<T>: a pool of components made by CreateInstance; Rent takes one
// (made when the pool is empty) and shows it, Return hides it and keeps it; PreloadAsync fills the pool
// ahead, a few a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> : IDisposable where T : Component
    {
        readonly Queue<T> pooled = new Queue<T>();

        public int Count { get { return pooled.Count; } }

        protected abstract T CreateInstance();

        protected virtual void OnBeforeRent(T instance)
        {
            instance.gameObject.SetActive(true);
        }

        protected virtual void OnBeforeReturn(T instance)
        {
            instance.gameObject.SetActive(false);
        }

        public T Rent()
        {
            var instance = pooled.Count > 0 ? pooled.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (instance == null) throw new ArgumentNullException("instance");
            OnBeforeReturn(instance);
            pooled.Enqueue(instance);
        }

        /// <summary>Makes instances until the pool holds preloadCount, threshold of them each frame.</summary>
        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold)
        {
            return Observable.FromCoroutine(() => Preload(preloadCount, threshold));
        }

        System.Collections.IEnumerator Preload(int preloadCount, int threshold)
        {
            while (pooled.Count < preloadCount)
            {
                var count = Math.Min(threshold, preloadCount - pooled.Count);
                for (var i = 0; i < count; i++)
                {
                    Return(CreateInstance());
                }
                yield return null;
            }
        }

        public void Clear()
        {
            while (pooled.Count > 0)
            {
                var instance = pooled.Dequeue();
                if (instance != null) UnityEngine.Object.Destroy(instance.gameObject);
            }
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
