/*
 * Zenject memory pool for scroll elements that exposes spawning and despawning through
 * IScrollElement. Created and despawned elements are parked inactive and reset under a shared
 * parent object. Spawned ones are detached and activated, and despawning also clears an element's
 * content.
 */
using TaldeVik.Utils;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI
{
  public abstract class ScrollElementPool<T> : MemoryPool<T>, IScrollElementPool
    where T : class, IScrollElement, IPoolable
  {
    Transform poolParent;
    /// <summary>
    /// The parking object is created on first use and reused for this pool afterwards.
    /// </summary>
    Transform PoolParent => poolParent =  poolParent ??  new GameObject("ScrollElementPool").transform;

    public new IScrollElement Spawn()
    {
      return base.Spawn();
    }

    public void Despawn(IScrollElement element)
    {
      // An element that is not of type T reaches the base pool as null.
      base.Despawn(element as T);
    }
    
    protected override void OnCreated(T element)
    {
      element.RectTransform.SetParent(PoolParent);
      element.RectTransform.Reset();
      element.RectTransform.gameObject.SetActive(false);
    }

    protected override void OnDespawned(T element)
    {
      element.RectTransform.SetParent(PoolParent);
      element.RectTransform.Reset();
      element.RectTransform.gameObject.SetActive(false);
      element.Clear();
    }

    protected override void Reinitialize(T element)
    {
      // A spawned element has no parent, so the caller must attach it to the list.
      element.RectTransform.SetParent(null);
      element.RectTransform.Reset();
      element.RectTransform.gameObject.SetActive(true);
    }
  }
}
