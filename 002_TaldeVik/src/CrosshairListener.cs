/*
 * Registers each enabled listener in a static map keyed by its collider. A caller holding only a
 * hit collider, such as Crosshair, can then look up its listeners with TryGetListener and raise
 * their click and hover events. Several listeners may share one collider, and all of them are in
 * that collider's list.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CrosshairListener : Photon.MonoBehaviour
{
    public event System.Action<MagicWindowActions> onClick;
    public event System.Action<MagicWindowActions> onHoverStart;
    public event System.Action<MagicWindowActions> onHoverEnd;

    public event System.Action onDisable;

    [SerializeField]
    private bool isXRayCollider;
    
    /// <summary>
    /// Shared by every listener. A collider's entry exists only while at least one of its listeners
    /// is enabled.
    /// </summary>
    static Dictionary<Collider, List<CrosshairListener>> instances = new Dictionary<Collider, List<CrosshairListener>>();
    private Collider _crosshairCollider;
    
    [SerializeField]
    private int xRayLayer = 9;

    [SerializeField]
    public bool showCrosshair = true;

    /// <summary>
    /// Returns false with a null list for a collider that has no enabled listeners.
    /// </summary>
    public static bool TryGetListener(Collider collider, out List<CrosshairListener> outListener)
    {
        bool hasListener = instances.ContainsKey(collider);
        if (hasListener)
        {
            outListener = instances[collider];
        }
        else
        {
            outListener = null;
        }
        return hasListener;
    }

    public bool IsXRayCollider()
    {
        return isXRayCollider;
    }

    /// <summary>
    /// Looked up once and cached; RequireComponent ensures a Collider is present.
    /// </summary>
    private Collider crosshairCollider
    {
        get
        {
            if (_crosshairCollider == null)
            {
                _crosshairCollider = GetComponent<Collider>();
            }
            return _crosshairCollider;
        }
    }

    private void OnEnable()
    {
        if(!instances.ContainsKey( crosshairCollider))
        {
            instances.Add(crosshairCollider, new List<CrosshairListener>());
        }
        instances[crosshairCollider].Add(this);

        // Moves the object onto xRayLayer when it is marked as a pass-through target.
        if (isXRayCollider)
        {
            gameObject.layer = xRayLayer;
        }
    }
    
    private void OnDisable()
    {
        instances[crosshairCollider].Remove(this);
        // Empty lists are dropped, so TryGetListener reports false rather than returning an empty
        // list.
        if (instances[crosshairCollider].Count == 0)
        {
            instances.Remove(crosshairCollider);
        }

        if (onDisable != null)
        {
            onDisable();
        }
    }

    /// <summary>
    /// Each Invoke method raises its event only if it has subscribers. They are virtual so
    /// subclasses can change the response.
    /// </summary>
    public virtual void InvokeClick(MagicWindowActions curMWAction)
    {
        if (onClick != null)
        {
            onClick(curMWAction);
        }
    }

    public virtual void InvokeHoverStart(MagicWindowActions curMWAction)
    {
        if (onHoverStart != null)
        {
            onHoverStart(curMWAction);
        }
    }

    public virtual void InvokeHoverEnd(MagicWindowActions curMWAction)
    {
        if (onHoverEnd != null)
        {
            onHoverEnd(curMWAction);
        }
    }

    public void BecomeXrayCollider()
    {
        isXRayCollider = true;
        gameObject.layer = xRayLayer;
    }
}
